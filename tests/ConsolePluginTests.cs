using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using NoahMessagePlugin.DatabaseAccessLayer;
using NoahMessagePlugin.Model;
using NoahMessagePlugin.ViewModel;
using NoahServerAdministration.ViewModel;
using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;
using Privevex.Noah.ClientIF;
using Xunit;

// 013 and 015 are WPF controls (PresentationFramework, which Mono lacks): these follow what their view
// models and handlers hand on to the business server and the client service.
public class ConsolePluginTests
{
    private readonly BusinessAPI _api = new BusinessAPI();

    public ConsolePluginTests()
    {
        NoahServer.Instance = new NoahServer();
    }

    private static void AddMessage(string messageID, NoahMessageGroupEnum group, NoahMessageSeverityEnum severity)
    {
        NoahServer.Instance.Messages.Add(new Noah4Message { ID = NoahServer.Instance.NextId(), MessageID = messageID, ReportDateTime = DateTime.Now, MessageGroup = (int)group, Severity = (int)severity });
    }

    // Stands for WPF's collection view of the message list: keeps the filter the view model sets.
    private class FilterView : RealProxy
    {
        public Predicate<object> Filter;

        public FilterView(Type collectionView) : base(collectionView) { }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            if (call.MethodName == "set_Filter")
                Filter = (Predicate<object>)call.Args[0];
            return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
        }
    }

    [Fact]
    public void MessagesFilteredByGroupAndSeverity()
    {
        AddMessage("a", NoahMessageGroupEnum.DatabaseSize, NoahMessageSeverityEnum.Critical);
        AddMessage("b", NoahMessageGroupEnum.DatabaseSize, NoahMessageSeverityEnum.Severe);
        AddMessage("c", NoahMessageGroupEnum.DatabaseSize, NoahMessageSeverityEnum.Info);
        AddMessage("d", NoahMessageGroupEnum.SoftwareUpdates, NoahMessageSeverityEnum.Critical);
        List<Noah4MessageModel> models = new MessageGPDPManager(_api).GetAllMessages()
            .Select(m => new Noah4MessageModel { ID = m.ID, MessageID = m.MessageID, MessageGroup = m.MessageGroup, Severity = m.Severity }).ToList();
        NoahMessageViewModel viewModel = new NoahMessageViewModel();
        PropertyInfo collection = typeof(NoahMessageViewModel).GetProperty("MessagesCollection");
        FilterView view = new FilterView(collection.PropertyType);
        collection.SetValue(viewModel, view.GetTransparentProxy());
        MethodInfo selectionChanged = typeof(NoahMessageViewModel).GetMethod("OnMessageGroupSelectionChangedAction", BindingFlags.NonPublic | BindingFlags.Instance);
        Func<NoahMessageGroupEnum, NoahMessageSeverityEnum, string> shown = (group, severity) =>
        {
            viewModel.SelectedMessageGroup = group;
            viewModel.SelectedSeverity = severity;
            selectionChanged.Invoke(viewModel, new object[] { null });
            return string.Concat(models.Where(m => view.Filter == null || view.Filter(m)).Select(m => m.MessageID));
        };

        Assert.Equal("ab", shown(NoahMessageGroupEnum.DatabaseSize, NoahMessageSeverityEnum.Severe));
        Assert.Equal("abc", shown(NoahMessageGroupEnum.DatabaseSize, NoahMessageSeverityEnum.Info));
        Assert.Equal("ad", shown(NoahMessageGroupEnum.None, NoahMessageSeverityEnum.Critical));
        Assert.Equal("d", shown(NoahMessageGroupEnum.SoftwareUpdates, NoahMessageSeverityEnum.None));
        Assert.Equal("abcd", shown(NoahMessageGroupEnum.None, NoahMessageSeverityEnum.None));
    }

    [Fact]
    public void DeletedMessageIsGoneFromTheServer()
    {
        AddMessage("a", NoahMessageGroupEnum.DatabaseBackup, NoahMessageSeverityEnum.Info);
        AddMessage("b", NoahMessageGroupEnum.DatabaseBackup, NoahMessageSeverityEnum.Info);
        MessageGPDPManager messages = new MessageGPDPManager(_api);

        messages.DeleteMessage(messages.GetAllMessages()[0].ID);

        Assert.Equal("b", messages.GetAllMessages().Single().MessageID);
        Assert.Single(NoahServer.Instance.Messages);
    }

    [Fact]
    public void MessageTextsFillValueAndLinkFromTheServersConfigFile()
    {
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PRIVEVEX", "Noah", "ConfigFiles");
        string config = Path.Combine(folder, "NoahServerService.exe.config");
        Directory.CreateDirectory(folder);
        byte[] before = File.Exists(config) ? File.ReadAllBytes(config) : null;
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NoahServerService.exe.config"), config, true);
        try
        {
            MethodInfo getText = typeof(NoahMessageViewModel).GetMethod("GetText", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<string, object> text = id => getText.Invoke(new NoahMessageViewModel(), new object[] { id });

            Assert.Equal("The database has reached 80% of its maximum size.", text("tbDatabaseSize"));
            Assert.Equal("A software update is available at http://localhost/noah/updates.", text("tbSoftwareUpdate"));
        }
        finally
        {
            if (before == null)
                File.Delete(config);
            else
                File.WriteAllBytes(config, before);
        }
    }

    [Fact]
    public void ConnectedPcsWithTheirCurrentPatientsNames()
    {
        Noah4Patient ann = new Noah4Patient { ID = NoahServer.Instance.NextId(), FirstName = "Ann", LastName = "Berg" };
        Noah4Patient bo = new Noah4Patient { ID = NoahServer.Instance.NextId(), FirstName = "Bo", LastName = "Lund" };
        NoahServer.Instance.Patients.AddRange(new[] { ann, bo });
        _api.AddConnectedClient();
        int userID;
        _api.SetCurrentPatientID(ann.ID, out userID);
        NoahServer.Instance.ConnectedClients.Add(new ConnectedPcClientInfo { ComputerName = "ROOM2", IpAddress = "room2", ProcessId = 12, PatientId = bo.ID });
        NoahServer.Instance.ConnectedClients.Add(new ConnectedPcClientInfo { ComputerName = "ROOM3", IpAddress = "room3", ProcessId = 13 });

        List<ConnectedPcClientInfo> clients = new BusinessAPI().GetListOfConnectedPcClients();

        Assert.Equal(new[] { Environment.MachineName, "ROOM2", "ROOM3" }, clients.Select(c => c.ComputerName));
        Assert.Equal(new[] { ann.ID, bo.ID, -1 }, clients.Select(c => c.PatientId));
        int id, index;
        string birthDate, name, information;
        bool? errorShown;
        new NoahClientConnect().GetNoahClientDataNoConnectCall(out id, out birthDate, out index, out name, out information, false, out errorShown);
        Assert.Equal("Ann Berg", name);
        object reply = new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPatient, Data = bo.ID };
        _api.HandleNoahDataWrapper(ref reply);
        Assert.Equal("Lund", ((Noah4Patient)reply).LastName);

        _api.Dispose();
        Assert.Equal(2, new BusinessAPI().GetListOfConnectedPcClients().Count);
    }

    [Fact]
    public void PatientNumberingChangedOnlyByAnAdministrator()
    {
        UserManager.UserManager users = new UserManager.UserManager(_api);
        foreach (RoleID role in new[] { RoleID.Administrator, RoleID.Level1 })
            users.PutUser(new UserManager.User { Initials = role.ToString(), UserName = role.ToString(), Name = role.ToString(), Password = "Secret12", UserActive = true, CreateDate = DateTime.Now, LastChangedPswd = DateTime.Now, Role = users.GetUserRole(role) });
        PNViewModel numbering = new PNViewModel(_api);
        numbering.updateRadioButton();
        Assert.True(numbering.PatientNumberingManuallySelected);
        Assert.False(numbering.getDBValue());

        Assert.Null(users.ValidateUser("Administrator", "wrong", true));
        Assert.Equal(RoleID.Level1, users.GetUserRoleFromUserID(users.ValidateUser("Level1", "Secret12", true).Id).RoleID);
        Assert.Equal(RoleID.Administrator, users.GetUserRoleFromUserID(users.ValidateUser("Administrator", "Secret12", true).Id).RoleID);
        numbering.changepatientNumbering(true);
        numbering.updateRadioButton();

        Assert.True(numbering.getDBValue());
        Assert.True(numbering.PatientNumberingAutoSelected);
        Assert.False(numbering.PatientNumberingManuallySelected);
    }
}
