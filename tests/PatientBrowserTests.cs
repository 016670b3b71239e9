using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonControlsLibrary.Implementation;
using NoahSystemCS_SharedLib;
using PatientManagerControlsLibrary.ViewModel;
using PatientManagerServer;
using PRIVEVEX.Noah.CommonUtil;
using Privevex.Noah.BusinessAPI;
using Xunit;
using Patient = BusinessSystemExternalControlsLibrary.Patient;

public class PatientBrowserTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public PatientBrowserTests()
    {
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    // The patient list as 010 joins it: the list view model on a logged in client's patient manager.
    private static PatientListControlViewModel NewPatientList(BusinessAPI client)
    {
        NoahServer.Instance.Users.Add(new Noah4User { ID = 7, Name = "Anna Berg", Initials = "AB", UserName = "AB" });
        client.SetCurrentUserID(7);
        // Fields with no TranslatedName attribute: that text comes through WPF's dispatcher, which Mono doesn't have.
        string fields = string.Join("", new[] { "PatientNo", "LastName", "FirstName", "BirthDate" }.Select((id, index) => "<Field ID='" + id + "' Active='True' Visible='True' IsSorted='False' SortValue='' Index='" + index + "' Customizable='False'/>"));
        NoahServer.Instance.ConfigData.Add(new Noah4ConfigData { DataType = "PLFS", Key1 = 7, Key2 = 0, Data = System.Text.Encoding.ASCII.GetBytes("<Patients><Patient><Fields>" + fields + "</Fields></Patient></Patients>") });
        PatientManager patientManager = new PatientManager();
        patientManager.Init(client, new Dictionary<int, string> { { 7, "AB" } });
        PatientListControlViewModel patientList = new PatientListControlViewModel(client, new PatientListFieldsSetupConfiguration(client));
        patientList.Init(patientManager);
        return patientList;
    }

    [Fact]
    public void ImportOfAFileMadeByTheExportFillsTheStore()
    {
        foreach (string extension in new[] { ".nhax", ".nha" })
        {
            NoahServer.Instance = new NoahServer();
            BusinessAPI client = new BusinessAPI();
            PatientListControlViewModel patientList = NewPatientList(client);
            patientList.SavePatient(new Patient { FirstName = "Ann", LastName = "Baker", BirthDate = new DateTime(1960, 5, 1) });
            patientList.SavePatient(new Patient { FirstName = "Bo", LastName = "Cole", BirthDate = new DateTime(1971, 2, 3) });
            string file = Path.Combine(folder, "patients" + extension);
            patientList.ExportFile(file, patientList.Patients);

            NoahServer.Instance = new NoahServer();
            patientList = NewPatientList(client);
            Assert.Equal(2, patientList.ImportFile(file));

            Assert.Equal(new[] { "Ann Baker 1960-05-01", "Bo Cole 1971-02-03" }, NoahServer.Instance.Patients.OrderBy(p => p.LastName).Select(p => p.FirstName + " " + p.LastName + " " + p.BirthDate.ToString("yyyy-MM-dd")));
            Assert.Equal(new[] { "Baker", "Cole" }, patientList.Patients.Select(p => p.LastName));
        }
    }

    [Fact]
    public void SearchAndSelectSetTheCurrentPatientUnlessAConnectedClientHoldsIt()
    {
        NoahServer.Instance = new NoahServer();
        BusinessAPI client = new BusinessAPI();
        PatientListControlViewModel patientList = NewPatientList(client);
        patientList.SavePatient(new Patient { FirstName = "Ann", LastName = "Baker" });
        patientList.SavePatient(new Patient { FirstName = "Bo", LastName = "Cole" });
        // 010's handler of the choice lives in its WPF main window view model, which Mono can't run:
        // the test covers the list view model's choice and the server's lock that the handler asks.
        Patient chosen = null;
        int holderID;
        patientList.ActivePatientChanged += (sender, args) => chosen = args.ActivePatient;

        patientList.SearchText = "co";
        Assert.Equal(new[] { "Cole" }, patientList.Patients.Select(p => p.LastName));
        patientList.SelectedPatient = patientList.Patients[0];
        Assert.True(client.SetCurrentPatientID(chosen.ID, out holderID));
        Assert.Equal("Cole", client.CurrentPatient.LastName);

        int bakerID = NoahServer.Instance.Patients.Single(p => p.LastName == "Baker").ID;
        NoahServer.Instance.ConnectedClients.Add(new ConnectedPcClientInfo { ComputerName = "ROOM2", PatientId = bakerID });

        patientList.SearchText = "ba";
        patientList.SelectedPatient = patientList.Patients[0];
        Assert.False(client.SetCurrentPatientID(chosen.ID, out holderID));
        Assert.Equal(0, holderID);
        Assert.Equal("Cole", client.CurrentPatient.LastName);
        patientList.RaiseRollbackPatientSelectionEvent();
        Assert.Equal("Cole", patientList.ActivePatient.LastName);
        Assert.Null(patientList.SelectedPatient);
    }

    [Fact]
    public void ClosingThePatientLeavesNoCurrentPatient()
    {
        NoahServer.Instance = new NoahServer();
        BusinessAPI client = new BusinessAPI();
        PatientListControlViewModel patientList = NewPatientList(client);
        patientList.SavePatient(new Patient { FirstName = "Ann", LastName = "Baker" });
        // As 010's handler does with the list's choice; the banner's close hands it patient 0 (SetNoActivePatient).
        List<bool> set = new List<bool>();
        int holderID;
        patientList.ActivePatientChanged += (sender, args) => set.Add(client.SetCurrentPatientID(args.ActivePatient.ID, out holderID));

        patientList.SelectedPatient = patientList.Patients[0];
        Assert.Equal("Baker", client.CurrentPatient.LastName);
        patientList.SetNoActivePatient();
        Assert.Equal(new[] { true, true }, set);
        Assert.Null(client.CurrentPatient);
    }
}
