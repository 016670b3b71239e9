/*
 * Drives the patient list view model against the in-memory NoahServer singleton and checks both
 * the list's Patients and the server's stores. Most tests replace NoahServer.Instance and then
 * call NewPatientList, which seeds user 7 and a four-column field setup into whichever server is
 * current, so that order matters. The tests cover export and import round trips, search and
 * selection against the server's patient lock, the values the patient window edits, required-field
 * checks, the recent-activity search and closing the current patient. Each test instance gets its
 * own temp folder for exported files, created in the constructor and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BusinessSystemExternalControlsLibrary.Implementation;
using CommonControlsLibrary.Implementation;
using CommonControlsLibrary.Model;
using CommonControlsLibrary.ViewModel;
using NoahSystemCS_SharedLib;
using PatientManagerControlsLibrary.ViewModel;
using PatientManagerServer;
using PRIVEVEX.Noah.CommonUtil;
using Privevex.Noah.BusinessAPI;
using Xunit;
using Patient = BusinessSystemExternalControlsLibrary.Patient;

public class PatientBrowserTests : IDisposable
{
    /// <summary>
    /// A new GUID under the temp path for each instance, and xUnit builds one instance per test, so
    /// no two tests share export files.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public PatientBrowserTests()
    {
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        // The recursive delete also removes the .nha and .nhax files written by the import test.
        Directory.Delete(folder, true);
    }

    // The patient list as 010 joins it: the list view model on a logged in client's patient manager.
    private static PatientListControlViewModel NewPatientList(BusinessAPI client)
    {
        // Added before SetCurrentUserID(7) so the client's current user, the initials map and the
        // PLFS record's Key1 all name a user the server holds.
        NoahServer.Instance.Users.Add(new Noah4User { ID = 7, Name = "Anna Berg", Initials = "AB", UserName = "AB" });
        client.SetCurrentUserID(7);
        // Fields with no TranslatedName attribute: that text comes through WPF's dispatcher, which Mono doesn't have.
        string fields = string.Join("", new[] { "PatientNo", "LastName", "FirstName", "BirthDate" }.Select((id, index) => "<Field ID='" + id + "' Active='True' Visible='True' IsSorted='False' SortValue='' Index='" + index + "' Customizable='False'/>"));
        // Stored as ASCII bytes under DataType PLFS for user 7 (Key1) with Key2 0; each field's
        // Index is its position in the array, so PatientNo gets '0' and BirthDate '3'.
        NoahServer.Instance.ConfigData.Add(new Noah4ConfigData { DataType = "PLFS", Key1 = 7, Key2 = 0, Data = System.Text.Encoding.ASCII.GetBytes("<Patients><Patient><Fields>" + fields + "</Fields></Patient></Patients>") });
        PatientManager patientManager = new PatientManager();
        patientManager.Init(client, new Dictionary<int, string> { { 7, "AB" } });
        PatientListControlViewModel patientList = new PatientListControlViewModel(client, new PatientListFieldsSetupConfiguration(client));
        // Init runs last, after the user, the PLFS record and the manager are all in place.
        patientList.Init(patientManager);
        return patientList;
    }

    [Fact]
    public void ImportOfAFileMadeByTheExportFillsTheStore()
    {
        // The two passes differ only in the extension of the exported file's name.
        foreach (string extension in new[] { ".nhax", ".nha" })
        {
            // Each pass starts from an empty server, so the second pass doesn't export the first
            // pass's patients.
            NoahServer.Instance = new NoahServer();
            BusinessAPI client = new BusinessAPI();
            PatientListControlViewModel patientList = NewPatientList(client);
            patientList.SavePatient(new Patient { FirstName = "Ann", LastName = "Baker", BirthDate = new DateTime(1960, 5, 1) });
            patientList.SavePatient(new Patient { FirstName = "Bo", LastName = "Cole", BirthDate = new DateTime(1971, 2, 3) });
            string file = Path.Combine(folder, "patients" + extension);
            patientList.ExportFile(file, patientList.Patients);

            // The store is replaced before the import, so the patients counted afterwards can only
            // have come from the file; NewPatientList puts user 7 back into the new server.
            NoahServer.Instance = new NoahServer();
            patientList = NewPatientList(client);
            // ImportFile returns the number of patients it read, two here.
            Assert.Equal(2, patientList.ImportFile(file));

            // Ordered by last name so the check doesn't depend on the order the import adds
            // patients; the yyyy-MM-dd format leaves out any time part.
            Assert.Equal(new[] { "Ann Baker 1960-05-01", "Bo Cole 1971-02-03" }, NoahServer.Instance.Patients.OrderBy(p => p.LastName).Select(p => p.FirstName + " " + p.LastName + " " + p.BirthDate.ToString("yyyy-MM-dd")));
            // The list shows both imports without the test reloading it.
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
        // The handler keeps whatever patient the list announces; the calls to SetCurrentPatientID
        // below then use it as the window's handler would.
        patientList.ActivePatientChanged += (sender, args) => chosen = args.ActivePatient;

        // "co" keeps only Cole, so the match ignores case: the lowercase text finds "Cole".
        patientList.SearchText = "co";
        Assert.Equal(new[] { "Cole" }, patientList.Patients.Select(p => p.LastName));
        // Setting SelectedPatient raises ActivePatientChanged, which fills chosen.
        patientList.SelectedPatient = patientList.Patients[0];
        // No connected client holds Cole, so the server grants him and the client's current
        // patient becomes Cole.
        Assert.True(client.SetCurrentPatientID(chosen.ID, out holderID));
        Assert.Equal("Cole", client.CurrentPatient.LastName);

        int bakerID = NoahServer.Instance.Patients.Single(p => p.LastName == "Baker").ID;
        // ROOM2 is recorded as having Baker open, which makes Baker held by another client.
        NoahServer.Instance.ConnectedClients.Add(new ConnectedPcClientInfo { ComputerName = "ROOM2", PatientId = bakerID });

        patientList.SearchText = "ba";
        patientList.SelectedPatient = patientList.Patients[0];
        // The request for Baker is refused, holderID comes back 0 and the client keeps Cole as its
        // current patient.
        Assert.False(client.SetCurrentPatientID(chosen.ID, out holderID));
        Assert.Equal(0, holderID);
        Assert.Equal("Cole", client.CurrentPatient.LastName);
        // After a refusal the list is rolled back: its active patient stays Cole and the selection
        // is cleared rather than left on Baker.
        patientList.RaiseRollbackPatientSelectionEvent();
        Assert.Equal("Cole", patientList.ActivePatient.LastName);
        Assert.Null(patientList.SelectedPatient);
    }

    // The patient window's fields are built by 005's PatientFieldsSetupConfiguration, which holds WPF
    // controls and doesn't load under Mono: the tests cover the values its fields bind and its check.
    [Fact]
    public void PatientWindowValuesCarryThePatientThroughTheFieldsTheSetupNames()
    {
        NoahServer.Instance = new NoahServer();
        PatientListControlViewModel patientList = NewPatientList(new BusinessAPI());
        // Tinnitus has Order 1 and Child Order 2; the patient gets only the Tinnitus reference
        // below.
        NoahServer.Instance.Categories.AddRange(new[] { new Noah4Category { id = 1, Name = "Tinnitus", Order = 1 }, new Noah4Category { id = 2, Name = "Child", Order = 2 } });
        // Gender 2 and ActivePatient 1 come back as IsFemale and IsActive in the bindable values.
        Patient patient = new Patient { FirstName = "Ann", LastName = "Baker", Gender = 2, ActivePatient = 1, BirthDate = new DateTime(1960, 5, 1), City = "Oslo" };
        patientList.SavePatient(patient);
        // The reference uses the ID that SavePatient gave the patient.
        NoahServer.Instance.CategoryReferences.Add(new Noah4CategoryReference { PatientId = patient.ID, CategoryId = 1 });

        // The builder binds each field by its ID (gender and active patient through their radio buttons).
        string[] fieldIDs = Regex.Matches(DefaultConfigurationData.PatientFieldsSetupDefaultUnitedStates, "ID='(\\w+)'").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        // Any field ID in the default US setup, other than the two radio-button fields, that has
        // no public property on BindablePatient stays in the list and fails Assert.Empty.
        Assert.Empty(fieldIDs.Except(new[] { "Gender", "ActivePatient" }).Where(id => typeof(BindablePatient).GetProperty(id) == null));

        BindablePatient values = patientList.GetBindablePatient(patient);
        Assert.True(values.IsFemale && values.IsActive && !values.IsMale && !values.IsNotActive);
        Assert.Equal(new DateTime(1960, 5, 1), values.BirthDate);
        Assert.Equal(new[] { "Tinnitus" }, values.Category.Where(c => c.IsSelected).Select(c => c.Name));
        values.City = "Bergen";
        // Each radio pair is set both ways, as a pair of radio buttons would leave it.
        values.IsFemale = false;
        values.IsMale = true;
        values.IsActive = false;
        values.IsNotActive = true;
        values.Comments = "Hears well on the left";
        // Index 0 is Tinnitus and 1 is Child, as the reference to category 2 checked below shows.
        values.Category[0].IsSelected = false;
        values.Category[1].IsSelected = true;
        patientList.SavePatient(patient, values);

        Noah4Patient stored = NoahServer.Instance.Patients.Single();
        // IsMale is stored as Gender 1 and IsNotActive as ActivePatient 0, both as short; City
        // changes and the birth date stays as it was.
        Assert.Equal(new object[] { "Ann", "Baker", "Bergen", (short)1, (short)0, new DateTime(1960, 5, 1) }, new object[] { stored.FirstName, stored.LastName, stored.City, stored.Gender, stored.ActivePatient, stored.BirthDate });
        // The save replaces the patient's category reference rather than adding one: exactly one
        // is left, to category 2.
        Assert.Equal(2, NoahServer.Instance.CategoryReferences.Single().CategoryId);
        // The comments are read back through a fresh GetBindablePatient, so they were stored by
        // the save.
        Assert.Equal("Hears well on the left", patientList.GetBindablePatient(patient).Comments);
    }

    [Fact]
    public void PatientWindowRefusesWhileARequiredFieldIsEmpty()
    {
        List<PatientField> required = new[] { "LastName", "Gender", "BirthDate", "Category" }.Select(id => new PatientField { ID = id, IsRequired = true, IsActive = true }).ToList();
        // Made inactive in the setup with Required still ticked: the window doesn't show it.
        required.Add(new PatientField { ID = "FirstName", IsRequired = true });
        // A last name of one space counts as empty; the one category is unselected, and gender and
        // birth date are left unset.
        BindablePatient values = new BindablePatient { LastName = " ", Category = new[] { new PatientCategory { Name = "Tinnitus" } } };

        // Fields come back in the order of the required list; FirstName is left out because it is
        // inactive, although it is required and empty.
        Assert.Equal(new[] { "LastName", "Gender", "BirthDate", "Category" }, PatientListControlViewModel.GetEmptyRequiredFields(required, values).Select(f => f.ID));
        values.LastName = "Baker";
        values.IsMale = true;
        values.BirthDate = new DateTime(1960, 5, 1);
        values.Category[0].IsSelected = true;
        // With the four active fields filled the result is empty, even though FirstName is still
        // empty.
        Assert.Empty(PatientListControlViewModel.GetEmptyRequiredFields(required, values));
    }

    [Fact]
    public void MoreRecentPatientsListsThePatientsOfTheUsersMostRecentActivityFirst()
    {
        NoahServer.Instance = new NoahServer();
        BusinessAPI client = new BusinessAPI();
        PatientListControlViewModel patientList = NewPatientList(client);
        // User 7 (the current one) worked on Cole, then on Adams before; user 8 worked on Baker last of all.
        foreach (var activity in new[] { new { LastName = "Adams", UserID = 7, Day = 1 }, new { LastName = "Baker", UserID = 8, Day = 3 }, new { LastName = "Cole", UserID = 7, Day = 2 } })
        {
            Patient patient = new Patient { FirstName = "Ann", LastName = activity.LastName };
            patientList.SavePatient(patient);
            Noah4Session session = new Noah4Session { ID = NoahServer.Instance.NextId(), PatientID = patient.ID, CreateDate = new DateTime(2024, 5, activity.Day) };
            NoahServer.Instance.Sessions.Add(session);
            NoahServer.Instance.Actions.Add(new Noah4Action { ID = NoahServer.Instance.NextId(), SessionID = session.ID, UserID = activity.UserID, CreateDate = session.CreateDate });
        }
        // Both users' initials are given, so user 8's activity can be told apart from user 7's.
        patientList.AdvancedSearchControlViewModel = new AdvancedSearchControlViewModel(client, new Dictionary<int, string> { { 7, "AB" }, { 8, "CD" } });

        // What 010's MainWindowViewModel.OnMoreRecentPatients does, then the search button.
        AdvancedSearchControlViewModel search = patientList.AdvancedSearchControlViewModel;
        search.ClearButtonCommand.Execute("all");
        // Set before the advanced panel opens, as the recent-patients route does.
        patientList.IsComingFromMoreRecentPatient = true;
        patientList.ShowAdvancedCommand.Execute(null);
        search.TopNavigationCommand.Execute("UserActivity");
        // Picks user 7, the client's current user.
        search.SelectedUser = search.Users.Find(u => u.ID == client.CurrentUser.UserID);
        search.SelectedSessionDateType = search.SessionDateTypes[1];
        search.SearchCommand.Execute(null);

        Assert.True(search.IsVisible);
        // User 7's patients come first by latest activity, Cole (day 2) then Adams (day 1); Baker,
        // whose only action is user 8's, comes last even though day 3 is the latest of all.
        Assert.Equal(new[] { "Cole", "Adams", "Baker" }, patientList.Patients.Select(p => p.LastName));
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
        // Each result of SetCurrentPatientID is recorded, so the test sees every time the list
        // raises the event.
        patientList.ActivePatientChanged += (sender, args) => set.Add(client.SetCurrentPatientID(args.ActivePatient.ID, out holderID));

        patientList.SelectedPatient = patientList.Patients[0];
        Assert.Equal("Baker", client.CurrentPatient.LastName);
        // SetNoActivePatient raises ActivePatientChanged again with patient ID 0; the server
        // accepts it, giving the second true, and the client's current patient becomes null.
        patientList.SetNoActivePatient();
        Assert.Equal(new[] { true, true }, set);
        Assert.Null(client.CurrentPatient);
    }
}
