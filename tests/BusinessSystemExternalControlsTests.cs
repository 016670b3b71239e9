/*
 * Tests the external controls' settings file, server-profile editor, module-bar order, session
 * browser, patient banner and locale texts. Each test gets its own temporary folder: the
 * constructor creates it, Dispose deletes it with its contents, and the settings objects are
 * redirected into it by reflection. A new settings object over the same folder reads the file
 * again, which is how the tests check what was saved. The session-browser test fills a fresh
 * server directly and follows the browser through a reload and its add and update events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Implementation;
using BusinessSystemExternalControlsLibrary.ViewModel;
using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;
using Xunit;
using Module = Privevex.Noah.BusinessAPI.Module;

public class BusinessSystemExternalControlsTests : IDisposable
{
    /// <summary>
    /// A GUID in "N" form, 32 hex digits, keeps each test's folder apart from the others and from
    /// earlier runs.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "noah-settings-" + Guid.NewGuid().ToString("N"));

    public BusinessSystemExternalControlsTests()
    {
        Directory.CreateDirectory(_folder);
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }

    // The settings file lives in the machine's common application data folder; the tests point it at a temporary one.
    private T InFolder<T>(T settings) where T : BusinessSystemSettings
    {
        // Writes the private path field by name. If that field is renamed, GetField returns null
        // and the call throws, so this line must follow the field.
        typeof(BusinessSystemSettings).GetField("_fullFileName", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(settings, Path.Combine(_folder, "BusinessSystemSettings.xml"));
        return settings;
    }

    [Fact]
    public void SettingsKeepServerProfilesAndLanguage()
    {
        BusinessSystemSettings settings = InFolder(new BusinessSystemSettings());
        settings.AddServerProfile("Clinic", "server1:8200", false, false);
        settings.AddServerProfile("Home", "server2", true, true);
        // Renames Clinic and gives it a new address; the last argument turns the login system on,
        // as profiles[0] shows below.
        settings.UpdateServerProfile("Clinic", "Clinic A", "server3:8300", null, true);
        settings.UpdateLastUsedProfile(settings.GetServerProfiles().First(p => p.ProfileName == "Clinic A"));
        settings.UpdateLanguageID(1031);

        BusinessSystemSettings readBack = InFolder(new BusinessSystemSettings());
        List<ServerProfile> profiles = readBack.GetServerProfiles();
        // The renamed profile keeps its place ahead of Home, and the address is split at the colon
        // into server name and port.
        Assert.Equal(new[] { "Clinic A", "Home" }, profiles.Select(p => p.ProfileName));
        Assert.Equal("server3", profiles[0].ServerName);
        Assert.Equal("8300", profiles[0].PortNo);
        Assert.True(profiles[0].IsLoginSystemEnabled);
        Assert.Equal("Clinic A", readBack.GetLastUsedProfile().ProfileName);
        Assert.True(readBack.IsProfileAlreadyExists("Home"));
        Assert.Equal(1031, readBack.GetLanguageID());

        readBack.UpdateServerProfile("Clinic A", "Clinic A", "server4", null, null);
        // An address without a colon stores an empty port, not the earlier 8300.
        Assert.Equal("", InFolder(new BusinessSystemSettings()).GetServerProfiles()[0].PortNo);
    }

    [Fact]
    public void SettingsWithoutUserNameGiveTheDefaultAndKeepANewOne()
    {
        File.WriteAllText(Path.Combine(_folder, "BusinessSystemSettings.xml"), "<Settings><ServerProfiles /></Settings>");
        BusinessSystemSettings settings = InFolder(new BusinessSystemSettings());
        // A file with no user-name entry gives the default ABC. After UpdateUserName, a fresh
        // reader sees the new name.
        Assert.Equal("ABC", settings.GetUserName());

        settings.UpdateUserName("IB");
        Assert.Equal("IB", InFolder(new BusinessSystemSettings()).GetUserName());
    }

    // 021's "create new profile" opens the server-profile editor on this view model; the login then reloads the profiles.
    [Fact]
    public void ServerProfileEditorAddsEditsAndDeletesProfiles()
    {
        UserManager.ServerProfilesControlViewModel editor = new UserManager.ServerProfilesControlViewModel(InFolder(new BusinessSystemSettings()));
        editor.ProfileName = "Clinic";
        editor.ServerName = "server1";
        editor.PortNo = "8200";
        editor.AddCommand.Execute(null);
        editor.ProfileName = "Home";
        editor.AddCommand.Execute(null);
        editor.ServerName = "server2";
        // Adding Home a second time, now with server2, adds no second entry; the list keeps each
        // name once.
        editor.AddCommand.Execute(null);
        Assert.Equal(new[] { "Clinic", "Home" }, editor.ServerProfiles.Select(p => p.ProfileName));

        editor.SelectedServerProfile = editor.ServerProfiles[0];
        editor.ProfileName = "Clinic A";
        editor.PortNo = "";
        editor.IsLoginSystemEnabled = true;
        editor.SaveCommand.Execute(null);
        editor.SelectedServerProfile = editor.ServerProfiles[1];
        editor.DeleteCommand.Execute(null);
        editor.SelectedServerProfile = editor.ServerProfiles[0];
        // This second delete leaves the one remaining profile in place, as the final check shows:
        // Clinic A, with server1 and an empty port.
        editor.DeleteCommand.Execute(null);

        ServerProfile profile = InFolder(new BusinessSystemSettings()).GetServerProfiles().Single();
        Assert.Equal(new[] { "Clinic A", "server1", "" }, new[] { profile.ProfileName, profile.ServerName, profile.PortNo });
        Assert.True(profile.IsLoginSystemEnabled);
    }

    // ModuleBarConfigControlViewModel is a WPF DependencyObject (PresentationCore, which Mono lacks): this follows
    // what its save command hands on, the modules' new positions and the user defined order.
    [Fact]
    public void ModuleBarSavedPositionsGiveNewOrder()
    {
        ModuleBarConfiguration settings = InFolder(new ModuleBarConfiguration("anna"));
        // A file with no entry for this user is not user defined and lists no modules.
        Assert.False(settings.IsUserDefined());
        Assert.Empty(settings.GetSortedModules());
        foreach (int id in new[] { 11, 22, 33 })
        {
            settings.AddModule(id, 1000, "Module " + id);
        }

        // The id and position arrays pair by index: 22 at 0, 33 at 1, 11 at 2. So the sorted list
        // reads 22, 33, 11.
        settings.UpdateModulesPosition(new[] { 22, 33, 11 }, new[] { 0, 1, 2 }, ModuleOrderType.UserDefined);

        ModuleBarConfiguration readBack = InFolder(new ModuleBarConfiguration("anna"));
        Assert.True(readBack.IsUserDefined());
        Assert.Equal(new[] { "22", "33", "11" }, readBack.GetSortedModules().Select(m => m.Attribute("ID").Value));
        // The order is kept per user: ben has none in the same file.
        Assert.False(InFolder(new ModuleBarConfiguration("ben")).IsUserDefined());
    }

    [Fact]
    public void SessionBrowserShowsSessionsWithVisibleActionsNewestFirst()
    {
        NoahServer.Instance = new NoahServer();
        NoahServer server = NoahServer.Instance;
        server.Patients.Add(new Noah4Patient { ID = 1, ActivePatient = 1, FirstName = "Ida" });
        server.Sessions.Add(new Noah4Session { ID = 10, PatientID = 1, CreateDate = new DateTime(2020, 1, 1) });
        server.Sessions.Add(new Noah4Session { ID = 20, PatientID = 1, CreateDate = new DateTime(2021, 1, 1) });
        server.Sessions.Add(new Noah4Session { ID = 30, PatientID = 1, CreateDate = new DateTime(2022, 1, 1) });
        server.Actions.Add(new Noah4Action { ID = 100, SessionID = 10 });
        // Session 20 holds only a removed action and a hidden action, so it does not appear in the
        // lists below.
        server.Actions.Add(new Noah4Action { ID = 200, SessionID = 20, Removed = true });
        server.Actions.Add(new Noah4Action { ID = 201, SessionID = 20, Hidden = true });
        server.Actions.Add(new Noah4Action { ID = 300, SessionID = 30 });
        BusinessAPI api = new BusinessAPI();
        int userID;
        Assert.True(api.SetCurrentPatientID(1, out userID));

        SessionBrowserControlViewModel browser = new SessionBrowserControlViewModel();
        browser.Init(api, true, true, true);
        // With the three flags the list runs newest first, 30 before 10; the extra fourth true
        // turns it oldest first.
        Assert.Equal(new[] { 30, 10 }, browser.SessionList.Select(s => s.ID));

        browser.Init(api, true, true, true, true);
        Assert.Equal(new[] { 10, 30 }, browser.SessionList.Select(s => s.ID));

        server.Sessions.Add(new Noah4Session { ID = 40, PatientID = 1, CreateDate = new DateTime(2023, 1, 1) });
        server.Actions.Add(new Noah4Action { ID = 400, SessionID = 40 });
        // The added-action event for session 40 brings that session in at the end of the current
        // oldest-first list.
        browser.ActionAdded(new BusinessAPIEventArg(BusinessAPI.NOAHEventType.NoahEvtActionAdded) { SessionId = 40 });
        Assert.Equal(new[] { 10, 30, 40 }, browser.SessionList.Select(s => s.ID));

        server.Actions.Single(a => a.ID == 300).Description = "Changed";
        // After the server's action gets a new description, the update event for it makes the
        // browser's copy show that description.
        browser.ActionUpdated(new BusinessAPIEventArg(BusinessAPI.NOAHEventType.EventTypeActionUpdated) { SessionId = 30, ActionId = 300 }, api.CurrentPatient.Sessions.Single(s => s.ID == 30).Actions.Single());
        Assert.Equal("Changed", browser.SessionList.Single(s => s.ID == 30).Actions.Single().Description);
    }

    [Fact]
    public void PatientBannerShowsNameGenderAndAge()
    {
        // A birth date 40 years back plus one day means the birthday is still ahead, so the age
        // shown is 39.
        DateTime birthDate = DateTime.Today.AddYears(-40).AddDays(1);
        PatientBannerControlViewModel banner = new PatientBannerControlViewModel();
        banner.Init(new BusinessSystemExternalControlsLibrary.Patient { FirstName = "Ida", LastName = "Berg", Title = "Dr", Gender = 2, BirthDate = birthDate, SSNumber = "123" });

        Assert.Equal("Ida", banner.FirstName);
        Assert.Equal("Berg", banner.LastName);
        Assert.Equal("Female", banner.Gender);
        Assert.Equal("39", banner.Age);
        Assert.Equal("123", banner.PIN);

        // Gender 1 shows Male and 2 shows Female; with no birth date given, the age is an empty
        // string.
        banner.Init(new BusinessSystemExternalControlsLibrary.Patient { FirstName = "Ola", Gender = 1 });
        Assert.Equal("Male", banner.Gender);
        Assert.Equal("", banner.Age);
    }

    // GetResourceByName hands its lookup to WPF's Application (not in Mono); here the lookup itself runs,
    // with the key it builds ("Noah4LocaleResource:" + the caller's "<dictionary>:<key>"): the locale
    // assembly, which no code loads, is loaded by its name and read in its en-US satellite.
    [Fact]
    public void LocaleTextsOfEachDictionaryComeFromTheLocaleAssembly()
    {
        LocalizeDictionary.Instance.Culture = new CultureInfo("en-US");
        Func<string, string> text = fieldID =>
        {
            string value;
            // ResolveLocalizedValue hands the text back through its out argument. The culture is
            // set first so that the en-US satellite is the one read.
            new LocTextExtension { ResourceIdentifierKey = "Noah4LocaleResource:" + fieldID }.ResolveLocalizedValue(out value);
            return value;
        };

        Assert.Equal("Import the patients of {0}?", text("MiscRes:tbConfirmImport"));
        Assert.Equal("Wrong user name or password.", text("ErrorMessagesRes:tbInvalidLogin"));
        Assert.Equal("Last name", text("PatientDataRes:field" + "LastName"));
        Assert.Equal("English (United States)", text("LanguageRes:tbEnglishUS"));
    }

    // The module bar's paging buttons and the session browser's journal button take their tooltips
    // (ModuleBarNextToolTipConverter, JournalModuleToolTipConverter) from 004's own en-US locale texts.
    [Fact]
    public void PagingAndJournalTooltipsComeFromTheEmbeddedLocaleTexts()
    {
        LocalizeDictionary.Instance.Culture = new CultureInfo("en-US");
        Assert.Equal(new[] { "Next", "Previous", "View this journal entry", "Add a journal entry" },
            new[] { "cmdNext", "cmdPrevious", "ViewThisJournalEntry", "AddAJournalEntry" }.Select(key => DefaultConfigurationData.GetEmbeddedResourceByName(key)));
    }
}
