/*
 * Drives the journal module's static logic against a fresh server, with the test class registered
 * as a callback handler that agrees to every patient switch and disconnect. The constructor seeds
 * a patient, makes it current through the client, resets the static sort, filter and archive
 * settings, and connects. `Dispose` disconnects and removes the temp folder of attachment files.
 * Tests save entries with `Save`, read them back with `Load`, and check both the entries and the
 * current patient's sessions and actions. The logic keeps its settings in static members, which is
 * why they are reset on every construction, so one test's sort or filter does not carry into the
 * next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using NoahSystemCS_SharedLib;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.Logic.Enums;
using Privevex.Noah.Modules;
using WPFLocalizeExtension.Engine;
using Xunit;
using BusinessAPI = Privevex.Noah.BusinessAPI.BusinessAPI;
using ModuleHost = Privevex.Noah.BusinessAPI.ModuleHost;
using NoahServer = Privevex.Noah.BusinessAPI.NoahServer;

// The journal logic (008) on the module-host stand-in, whose client's current patient is seeded in the
// business server's store; the test class is the journal's callback handler.
public class JournalTests : ICallbackHandler, IDisposable
{
    /// <summary>
    /// This is the module id the journal stamps on its own actions: 1 &lt;&lt; 16 is 65536, plus 40
    /// gives 65576.
    /// </summary>
    private const int JournalModuleId = (1 << 16) + 40;
    private readonly BusinessAPI client = new BusinessAPI();
    /// <summary>
    /// A temp folder per test instance for files to attach; the GUID keeps runs apart.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "JournalTests" + Guid.NewGuid());

    public JournalTests()
    {
        // A new server per test, so sessions and actions hold only what `SelectPatient` and the
        // saves add.
        NoahServer.Instance = new NoahServer();
        SelectPatient(new Noah4Patient { FirstName = "Anna", LastName = "Berg", Address1 = "Main St 1", Address2 = "Oslo", PatientNo = "P-7", BirthDate = new DateTime(1950, 3, 4) });
        // Set before `ConnectNoah` below, so the connection goes through this client and sees the
        // seeded patient.
        ModuleHost.Client = client;
        // Editing old actions starts off; the edit test turns it on part way through.
        ModuleHost.EditOldActionsAllowed = false;
        // A null sorting column with the descending direction gives the newest-first order that
        // the first test checks.
        JournalModuleLogic.SortingColumn = null;
        JournalModuleLogic.SortingDirection = ListSortDirection.Descending;
        JournalModuleLogic.FilterString = string.Empty;
        JournalModuleLogic.ShowArchivedEntries = false;
        // Registers this object as the callback handler; `CanSwitchPatient` and
        // `AcceptToDisconnect` below always return true.
        JournalModuleLogic.ConnectNoah(this);
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        // Disconnects before the client is cleared, then deletes the folder together with any
        // files written to it.
        JournalModuleLogic.DisconnectNoah();
        ModuleHost.Client = null;
        Directory.Delete(folder, true);
    }

    public bool CanSwitchPatient()
    {
        return true;
    }

    public bool AcceptToDisconnect()
    {
        return true;
    }

    private static Patient Current
    {
        // The patient as the module sees it; the tests inspect its `Sessions` directly.
        get { return JournalModuleLogic.ModuleAPI.CurrentPatient; }
    }

    private void SelectPatient(Noah4Patient stored)
    {
        int userID;
        // Gives the patient a new server id and makes it the client's current patient; the user id
        // that comes back is not needed.
        stored.ID = NoahServer.Instance.NextId();
        NoahServer.Instance.Patients.Add(stored);
        client.SetCurrentPatientID(stored.ID, out userID);
    }

    private static JournalEntry Save(string subject, string body, DateTime date, params string[] files)
    {
        // Each file is attached before saving, and is stored as its own action beside the entry's
        // action, as the delete test's count of three shows.
        JournalEntry entry = new JournalEntry { Subject = subject, Body = body, Date = date };
        foreach (string file in files)
        {
            entry.AttachFile(file);
        }
        // Saving fills in `entry.Action`, which the tests compare with the actions in the
        // sessions.
        JournalModuleLogic.SaveJournalEntry(entry);
        return entry;
    }

    private static List<JournalEntry> Load()
    {
        JournalModuleLogic.LoadJournalForCurrentPatient();
        // Reloads from the server on every call, applying the static filter, sort and archive
        // settings, and returns the values of `JournalEntries` in their order.
        return JournalModuleLogic.JournalEntries.Select(pair => pair.Value).ToList();
    }

    private static string[] Subjects()
    {
        return Load().Select(entry => entry.Subject).ToArray();
    }

    /// <summary>
    /// Writes the text to a file in the test's folder and returns its full path for `Save` to
    /// attach.
    /// </summary>
    private string File(string name, string text)
    {
        string path = Path.Combine(folder, name);
        System.IO.File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void OpenJournalShowsTheCurrentPatientsEntriesNewestFirst()
    {
        Save("Fitting", "first fitting", DateTime.Today.AddDays(-10));
        Save("Control", "all fine", DateTime.Today);
        // An action of another data type in the same session must not appear as a journal entry.
        NoahServer.Instance.Actions.Add(new Noah4Action { ID = NoahServer.Instance.NextId(), SessionID = NoahServer.Instance.Sessions[0].ID, DataTypeCode = 1, DataFmtStd = 100, Description = "Audiogram", PublicBlob = new byte[0] });

        List<JournalEntry> entries = Load();
        // Newest first by default: today's Control comes before the Fitting from ten days ago.
        Assert.Equal(new[] { "Control", "Fitting" }, entries.Select(entry => entry.Subject).ToArray());
        Assert.Equal("first fitting", entries[1].Body);
        Assert.Equal(DateTime.Today.AddDays(-10), entries[1].Date);

        // A patient with no entries gives an empty list, and loading through a new client that has
        // selected no patient throws.
        SelectPatient(new Noah4Patient());
        Assert.Empty(Load());
        ModuleHost.Client = new BusinessAPI();
        Assert.Throws<Exception>(() => JournalModuleLogic.LoadJournalForCurrentPatient());
    }

    [Fact]
    public void SaveAddsTodaysEntryToTheCurrentSessionAndAPastOneToTheSessionOfItsDate()
    {
        JournalEntry today = Save("Today", "body", DateTime.Today);
        DateTime past = DateTime.Today.AddDays(-3).AddHours(9);
        JournalEntry earlier = Save("Earlier", "body", past);

        // An entry dated today is added to the current session as its latest action.
        Assert.Same(JournalModuleLogic.ModuleAPI.CurrentSession.Actions.Last(), today.Action);
        Assert.Equal(JournalModuleId, today.Action.ModuleId);
        Assert.Equal(JournalModuleLogic.JournalEntryCode, today.Action.DataType.Code);
        Assert.Equal(JournalModuleLogic.JournalEntryFormat, today.Action.DataType.Format);
        // A past entry keeps its full date and time as the action's creation date.
        Assert.Equal(past, earlier.Action.CreateDate);
        // Saving the past entry adds a session on that day, ordered before today's session.
        Assert.Equal(new[] { DateTime.Today.AddDays(-3), DateTime.Today }, Current.Sessions.Select(session => session.Date).ToArray());
        Assert.Same(Current.Sessions[0].Actions[0], earlier.Action);
    }

    [Fact]
    public void EditingAnEntryNeedsTheRightToEditOldActionsAndKeepsTheFormerVersionArchived()
    {
        Save("Fitting", "first", DateTime.Today);
        JournalEntry entry = Load()[0];
        entry.Subject = "Fitting, changed";
        // Without the right to edit old actions the change is not stored, so the old subject
        // stays.
        JournalModuleLogic.SaveJournalEntry(entry);
        Assert.Equal(new[] { "Fitting" }, Subjects());

        ModuleHost.EditOldActionsAllowed = true;
        entry = Load()[0];
        entry.Subject = "Fitting, changed";
        JournalModuleLogic.SaveJournalEntry(entry);
        Assert.Equal(new[] { "Fitting, changed" }, Subjects());
        // With the right, the edit replaces the action in the session instead of adding a second
        // one; the former version is kept as an archived entry.
        Assert.Single(Current.Sessions[0].Actions);

        JournalModuleLogic.ShowArchivedEntries = true;
        List<JournalEntry> entries = Load();
        Assert.Equal(new[] { "Fitting, changed", "Fitting" }, entries.Select(e => e.Subject).ToArray());
        // The current version comes first, then the archived one.
        Assert.Equal(new[] { false, true }, entries.Select(e => e.IsArchived).ToArray());
    }

    [Fact]
    public void DeletingAnEntryDeletesItsAttachedFiles()
    {
        Save("Report", "see file", DateTime.Today, File("report.txt", "hearing report"));
        Save("Other", "stays", DateTime.Today);
        JournalEntry entry = Load().Single(e => e.Subject == "Report");
        // Three actions: the two entries and the one attached file.
        Assert.Equal(3, Current.Sessions[0].Actions.Count);

        JournalModuleLogic.DeleteJournalEntry(entry);

        // Deleting the entry removes its file's action as well, leaving only the other entry.
        Assert.Equal(new[] { "Other" }, Current.Sessions[0].Actions.Select(action => action.Description).ToArray());
    }

    [Fact]
    public void AttachedFileIsStoredSavedAsAndRemovedFromItsOwnEntryOnly()
    {
        // Needed here because removing the file re-saves an entry that has already been saved.
        ModuleHost.EditOldActionsAllowed = true;
        Save("First", "body", DateTime.Today, File("scan.txt", "scan one"));
        // Both files have the same name, so the checks below show that each entry keeps its own
        // content.
        Save("Second", "body", DateTime.Today, File("scan.txt", "scan two"));
        JournalEntry first = Load().Single(e => e.Subject == "First");
        AttachedFile file = first.AttachedFiles.Single();
        Assert.Equal("scan.txt", file.FileName);
        Assert.Equal(AttachedFile.AttachedFileCode, file.FileAction.DataType.Code);

        string copy = Path.Combine(folder, "copy.txt");
        file.SaveAs(copy);
        Assert.Equal("scan one", System.IO.File.ReadAllText(copy));

        // Removes the file's action first, then saves the entry without the file; the second
        // entry's file of the same name is left alone.
        JournalModuleLogic.DeleteUnusedActions(file);
        first.AttachedFiles = first.AttachedFiles.Where(f => f != file);
        JournalModuleLogic.SaveJournalEntry(first);

        List<JournalEntry> entries = Load();
        Assert.Empty(entries.Single(e => e.Subject == "First").AttachedFiles);
        // `Encoding.Default` decodes this ASCII text the same as the UTF-8 that
        // `File.WriteAllText` wrote.
        Assert.Equal("scan two", System.Text.Encoding.Default.GetString(entries.Single(e => e.Subject == "Second").AttachedFiles.Single().Data));
    }

    [Fact]
    public void SavingAnEntryAgainKeepsOneCopyOfItsAttachedFile()
    {
        JournalEntry entry = Save("Report", "see file", DateTime.Today, File("report.txt", "hearing report"));
        // Saving the same entry a second time must not store its attached file again.
        JournalModuleLogic.SaveJournalEntry(entry);
        Assert.Single(Current.Sessions[0].Actions.Where(action => action.Description == "report.txt"));
    }

    private static JournalEntry OtherModulesNote(DateTime date, int sessionID)
    {
        // Adds an action under another module id, dated as given, whose description `Load` shows
        // as the subject Other.
        NoahServer.Instance.Actions.Add(new Noah4Action { ID = NoahServer.Instance.NextId(), SessionID = sessionID, ModuleID = (1 << 16) + 7, DataTypeCode = 0x100, DataFmtStd = 100, Description = "Other", PublicBlob = new byte[0], CreateDate = date });
        return Load().Single(e => e.Subject == "Other");
    }

    [Fact]
    public void ANoteOfAnotherModuleIsSavedAsANewNoteBesideAttachedFiles()
    {
        Save("Report", "see file", DateTime.Today, File("report.txt", "hearing report"));
        JournalEntry other = OtherModulesNote(DateTime.Today, NoahServer.Instance.Sessions[0].ID);
        other.Subject = "Other, copied";
        // Saving another module's entry creates the journal's own note, so the action now carries
        // the journal's module id.
        JournalModuleLogic.SaveJournalEntry(other);

        Assert.Equal(JournalModuleId, other.Action.ModuleId);
        Assert.Contains("Other, copied", Subjects());
    }

    [Fact]
    public void APastNoteOfAnotherModuleIsSavedAsANewNoteOfItsDate()
    {
        DateTime past = DateTime.Today.AddDays(-5).AddHours(9);
        Save("Earlier", "body", past);
        Save("Today", "body", DateTime.Today);
        // Dated an hour after the past entry, while placed in the server's first session.
        JournalEntry other = OtherModulesNote(past.AddHours(1), NoahServer.Instance.Sessions[0].ID);

        JournalModuleLogic.SaveJournalEntry(other);

        Assert.Equal(JournalModuleId, other.Action.ModuleId);
        // The new note keeps the original note's date instead of today's.
        Assert.Equal(past.AddHours(1), other.Action.CreateDate);
    }

    [Fact]
    public void ReportObjectCarriesThePatientHeaderAndTheEntry()
    {
        // b.txt is attached first, yet the report below lists a.txt first.
        Save("Fitting", "body", DateTime.Today, File("b.txt", "b"), File("a.txt", "a"));

        JournalEntryReportObject report = new JournalEntryReportObject(Load()[0]);

        Assert.Equal("Anna Berg", report.PatientName);
        // The address lines are joined by a space, and the birth date uses the current culture's
        // short date format.
        Assert.Equal("Main St 1 Oslo", report.PatientAddress);
        Assert.Equal("P-7", report.PatientNo);
        Assert.Equal(new DateTime(1950, 3, 4).ToShortDateString(), report.PatientDOB);
        Assert.Equal("Fitting", report.Subject);
        Assert.Equal("a.txt;b.txt", report.AttachedFiles);
    }

    // An entry whose subject does not match is searched in its body through a WinForms RichTextBox,
    // which Mono builds only with an X display: here every entry matches by its subject.
    [Fact]
    public void SearchMatchesTheSubjectIgnoringCaseAndSortingFollowsTheChosenColumn()
    {
        Save("Fitting right", "body", DateTime.Today.AddDays(-2));
        Save("fitting left", "body", DateTime.Today.AddDays(-1));
        Save("Fitting both", "body", DateTime.Today);

        // The upper-case filter still matches all three subjects, so matching ignores case.
        JournalModuleLogic.FilterString = "FITTING";
        Assert.Equal(new[] { "Fitting both", "fitting left", "Fitting right" }, Subjects());
        // Sorting by subject in descending order puts right, left, both, and the lower-case f does
        // not move its subject out of alphabetical place.
        JournalModuleLogic.SortingColumn = SortField.Subject;
        Assert.Equal(new[] { "Fitting right", "fitting left", "Fitting both" }, Subjects());
        JournalModuleLogic.SortingDirection = ListSortDirection.Ascending;
        Assert.Equal(new[] { "Fitting both", "fitting left", "Fitting right" }, Subjects());
        // Ascending by date puts the oldest entry, from two days back, first.
        JournalModuleLogic.SortingColumn = SortField.Date;
        Assert.Equal(new[] { "Fitting right", "fitting left", "Fitting both" }, Subjects());
    }

    [Fact]
    public void JournalFollowsTheClientsLanguageAndDisconnectsWhenTheHostExits()
    {
        // The client's language id is passed on to the culture of the localization engine.
        client.LanguageID = 1031;
        Assert.Equal(new CultureInfo(1031), LocalizeDictionary.Instance.Culture);

        // An exit notification makes the module disconnect, which leaves `ModuleAPI` null.
        JournalModuleLogic.EventPublisher_Notify(null, new NotifyEventArgs(NotificationType.NOTIFY_NOAH_EXIT));
        Assert.Null(JournalModuleLogic.ModuleAPI);
    }
}
