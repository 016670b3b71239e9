using System;
using System.Collections.Generic;
using System.Linq;
using BusinessSystemExternalControlsLibrary.Implementation;
using CommonControlsLibrary.Implementation;
using NoahSystemCS_SharedLib;
using PatientManagerControlsLibrary.ViewModel;
using PatientManagerGUI;
using PatientManagerServer;
using Privevex.Noah.BusinessAPI;
using Xunit;

public class PatientManagerGUITests
{
    public PatientManagerGUITests()
    {
        NoahServer.Instance = new NoahServer();
    }

    [NotUnderMonoFact("App is WPF's Application, which Mono lacks")]
    public void InstallRegistersTheProgramAndUninstallRemovesIt()
    {
        // The switches' methods on an App whose constructor didn't run: a constructed one would become
        // the process's WPF Application, which the other tests' texts go through.
        App app = (App)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(App));
        app.Install(true);
        NoahApp registered = NoahServer.Instance.Apps.Single();
        Assert.Equal("PatientManagerGUI", registered.AppName);
        Assert.Equal(NoahAppType.PatientManager, registered.AppType);

        app.Uninstall();
        Assert.Empty(NoahServer.Instance.Apps);
    }

    [Fact]
    public void OneCandidateIsTheChoice()
    {
        // One id is handed back before any window is touched; the hidden window opened and closed after
        // it needs a WPF application: Application.Current is null on .NET Framework, Mono lacks WPF.
        int chosen = 0;
        try
        {
            new BSCallBackImp(new PatientManager()).SetPatientIDByInfo(new[] { 42 }, out chosen);
        }
        catch (Exception e) when (e is NullReferenceException || e is System.IO.FileNotFoundException)
        {
        }
        Assert.Equal(42, chosen);
    }

    [Fact]
    public void SeveralCandidatesFilterThePickersList()
    {
        // 018's WinHelper (WPF) hands the candidates to the picker's list as its inIDs, to the open list
        // too, with no refresh of its own, and takes them back once a patient is chosen.
        BusinessAPI client = new BusinessAPI();
        NoahServer.Instance.Users.Add(new Noah4User { ID = 7, Name = "Anna Berg", Initials = "AB", UserName = "AB" });
        client.SetCurrentUserID(7);
        // Fields with no TranslatedName attribute: that text comes through WPF's dispatcher, which Mono lacks.
        NoahServer.Instance.ConfigData.Add(new Noah4ConfigData { DataType = "PLFS", Key1 = 7, Key2 = 0, Data = System.Text.Encoding.ASCII.GetBytes("<Patients><Patient><Fields><Field ID='LastName' Active='True' Visible='True' IsSorted='False' SortValue='' Index='0' Customizable='False'/></Fields></Patient></Patients>") });
        foreach (string lastName in new[] { "Baker", "Cole", "Dunn" })
        {
            NoahServer.Instance.Patients.Add(new Noah4Patient { ID = NoahServer.Instance.NextId(), LastName = lastName, FirstName = "Ann", ActivePatient = 1 });
        }
        PatientManager patientManager = new PatientManager();
        patientManager.Init(client, new Dictionary<int, string> { { 7, "AB" } });
        PatientListControlViewModel patientList = new PatientListControlViewModel(client, new PatientListFieldsSetupConfiguration(client));
        patientList.Init(patientManager, 0);
        Assert.Equal(3, patientList.Patients.Count);

        patientList.inIDs = NoahServer.Instance.Patients.Where(p => p.LastName != "Cole").Select(p => p.ID).ToArray();
        Assert.Equal(new[] { "Baker", "Dunn" }, patientList.Patients.Select(p => p.LastName).OrderBy(n => n));

        patientList.inIDs = null;
        Assert.Equal(3, patientList.Patients.Count);
    }

    [NotUnderMonoFact("AppMutex keeps the server in App, WPF's Application, which Mono lacks")]
    public void DesktopStartEndsAtTheRefusedLicence()
    {
        AppMutex appMutex = new AppMutex(new BusinessSystemSettings());
        try
        {
            // The refusal in AppMutex.Initialize is only logged, but the refused client is answered nothing:
            // reading the modules fails, so Start releases its lock and rethrows, with no user logged in.
            Assert.Throws<InvalidOperationException>(() => appMutex.Start(new string[0]));
            Assert.False(GlobalAppSettings.IsLaunchedFromNoah);
            Assert.Null(App._businessServer.CurrentUser);
        }
        finally
        {
            appMutex.Dispose();
            App._businessServer = null;
            App._patientManager = null;
        }
    }
}
