using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.Logic.Enums;
using Privevex.Noah.Modules;
using WPFLocalizeExtension.Engine;
using Xunit;
using Action = Privevex.Noah.Modules.Action;

// The journal logic (008) on the module-host stand-in; the test class is the journal's callback handler.
public class JournalTests : ICallbackHandler, IDisposable
{
    private const int JournalModuleId = (1 << 16) + 40;
    private readonly Patient patient = new Patient { Id = 1, FirstName = "Anna", LastName = "Berg", Address1 = "Main St 1", Address2 = "Oslo", Number = "P-7", BirthDate = new DateTime(1950, 3, 4) };
    private readonly string folder = Path.Combine(Path.GetTempPath(), "JournalTests" + Guid.NewGuid());
    private bool canSwitch = true;
    private bool acceptDisconnect = true;

    public JournalTests()
    {
        ModuleHost.Instance = new ModuleHost();
        ModuleHost.Instance.Patients.Add(patient);
        ModuleHost.Instance.CurrentPatient = patient;
        JournalModuleLogic.SortingColumn = null;
        JournalModuleLogic.SortingDirection = ListSortDirection.Descending;
        JournalModuleLogic.FilterString = string.Empty;
        JournalModuleLogic.ShowArchivedEntries = false;
        JournalModuleLogic.ConnectNoah(this);
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    public bool CanSwitchPatient()
    {
        return canSwitch;
    }

    public bool AcceptToDisconnect()
    {
        return acceptDisconnect;
    }

    private static JournalEntry Save(string subject, string body, DateTime date, params string[] files)
    {
        JournalEntry entry = new JournalEntry { Subject = subject, Body = body, Date = date };
        foreach (string file in files)
        {
            entry.AttachFile(file);
        }
        JournalModuleLogic.SaveJournalEntry(entry);
        return entry;
    }

    private static List<JournalEntry> Load()
    {
        JournalModuleLogic.LoadJournalForCurrentPatient();
        return JournalModuleLogic.JournalEntries.Select(pair => pair.Value).ToList();
    }

    private static string[] Subjects()
    {
        return Load().Select(entry => entry.Subject).ToArray();
    }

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
        Action other = new Action { DataType = new DataType { Code = 1, Format = 100 }, Description = "Audiogram" };
        other.SetPublicData(new byte[0]);
        ModuleHost.Instance.CurrentPatient.Sessions[0].Actions.Add(other);

        List<JournalEntry> entries = Load();
        Assert.Equal(new[] { "Control", "Fitting" }, entries.Select(entry => entry.Subject).ToArray());
        Assert.Equal("first fitting", entries[1].Body);
        Assert.Equal(DateTime.Today.AddDays(-10), entries[1].Date);

        ModuleHost.Instance.CurrentPatient = new Patient { Id = 2 };
        Assert.Empty(Load());
        ModuleHost.Instance.CurrentPatient = null;
        Assert.Throws<Exception>(() => JournalModuleLogic.LoadJournalForCurrentPatient());
    }

    [Fact]
    public void SaveAddsTodaysEntryToTheCurrentSessionAndAPastOneToTheSessionOfItsDate()
    {
        JournalEntry today = Save("Today", "body", DateTime.Today);
        DateTime past = DateTime.Today.AddDays(-3).AddHours(9);
        JournalEntry earlier = Save("Earlier", "body", past);

        Assert.Same(JournalModuleLogic.ModuleAPI.CurrentSession.Actions.Last(), today.Action);
        Assert.Equal(JournalModuleId, today.Action.ModuleId);
        Assert.Equal(JournalModuleLogic.JournalEntryCode, today.Action.DataType.Code);
        Assert.Equal(JournalModuleLogic.JournalEntryFormat, today.Action.DataType.Format);
        Assert.Equal(past, earlier.Action.CreateDate);
        Assert.Equal(new[] { DateTime.Today.AddDays(-3), DateTime.Today }, patient.Sessions.Select(session => session.Date).ToArray());
        Assert.Same(patient.Sessions[0].Actions[0], earlier.Action);
    }

    [Fact]
    public void EditingAnEntryNeedsTheRightToEditOldActionsAndKeepsTheFormerVersionArchived()
    {
        Save("Fitting", "first", DateTime.Today);
        JournalEntry entry = Load()[0];
        entry.Subject = "Fitting, changed";
        JournalModuleLogic.SaveJournalEntry(entry);
        Assert.Equal(new[] { "Fitting" }, Subjects());

        ModuleHost.Instance.EditOldActionsAllowed = true;
        entry = Load()[0];
        entry.Subject = "Fitting, changed";
        JournalModuleLogic.SaveJournalEntry(entry);
        Assert.Equal(new[] { "Fitting, changed" }, Subjects());
        Assert.Single(patient.Sessions[0].Actions);

        JournalModuleLogic.ShowArchivedEntries = true;
        List<JournalEntry> entries = Load();
        Assert.Equal(new[] { "Fitting, changed", "Fitting" }, entries.Select(e => e.Subject).ToArray());
        Assert.Equal(new[] { false, true }, entries.Select(e => e.IsArchived).ToArray());
    }

    [Fact]
    public void DeletingAnEntryDeletesItsAttachedFiles()
    {
        Save("Report", "see file", DateTime.Today, File("report.txt", "hearing report"));
        Save("Other", "stays", DateTime.Today);
        JournalEntry entry = Load().Single(e => e.Subject == "Report");
        Assert.Equal(3, patient.Sessions[0].Actions.Count);

        JournalModuleLogic.DeleteJournalEntry(entry);

        Assert.Equal(new[] { "Other" }, patient.Sessions[0].Actions.Select(action => action.Description).ToArray());
    }

    [Fact]
    public void AttachedFileIsStoredSavedAsAndRemovedFromItsOwnEntryOnly()
    {
        ModuleHost.Instance.EditOldActionsAllowed = true;
        Save("First", "body", DateTime.Today, File("scan.txt", "scan one"));
        Save("Second", "body", DateTime.Today, File("scan.txt", "scan two"));
        JournalEntry first = Load().Single(e => e.Subject == "First");
        AttachedFile file = first.AttachedFiles.Single();
        Assert.Equal("scan.txt", file.FileName);
        Assert.Equal(AttachedFile.AttachedFileCode, file.FileAction.DataType.Code);

        string copy = Path.Combine(folder, "copy.txt");
        file.SaveAs(copy);
        Assert.Equal("scan one", System.IO.File.ReadAllText(copy));

        JournalModuleLogic.DeleteUnusedActions(file);
        first.AttachedFiles = first.AttachedFiles.Where(f => f != file);
        JournalModuleLogic.SaveJournalEntry(first);

        List<JournalEntry> entries = Load();
        Assert.Empty(entries.Single(e => e.Subject == "First").AttachedFiles);
        Assert.Equal("scan two", System.Text.Encoding.Default.GetString(entries.Single(e => e.Subject == "Second").AttachedFiles.Single().Data));
    }

    [Fact]
    public void ReportObjectCarriesThePatientHeaderAndTheEntry()
    {
        Save("Fitting", "body", DateTime.Today, File("b.txt", "b"), File("a.txt", "a"));

        JournalEntryReportObject report = new JournalEntryReportObject(Load()[0]);

        Assert.Equal("Anna Berg", report.PatientName);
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

        JournalModuleLogic.FilterString = "FITTING";
        Assert.Equal(new[] { "Fitting both", "fitting left", "Fitting right" }, Subjects());
        JournalModuleLogic.SortingColumn = SortField.Subject;
        Assert.Equal(new[] { "Fitting right", "fitting left", "Fitting both" }, Subjects());
        JournalModuleLogic.SortingDirection = ListSortDirection.Ascending;
        Assert.Equal(new[] { "Fitting both", "fitting left", "Fitting right" }, Subjects());
        JournalModuleLogic.SortingColumn = SortField.Date;
        Assert.Equal(new[] { "Fitting right", "fitting left", "Fitting both" }, Subjects());
    }

    [Fact]
    public void HostAsksTheJournalBeforeSwitchingPatientOrDisconnecting()
    {
        Patient next = new Patient { Id = 2 };
        ModuleHost.Instance.Patients.Add(next);
        Save("Anna's entry", "body", DateTime.Today);

        canSwitch = false;
        Assert.False(ModuleHost.Instance.SwitchPatient(next));
        Assert.Equal(new[] { "Anna's entry" }, Subjects());
        canSwitch = true;
        Assert.True(ModuleHost.Instance.SwitchPatient(next));
        Assert.Empty(Load());

        ModuleHost.Instance.ChangeLanguage(1031);
        Assert.Equal(new CultureInfo(1031), LocalizeDictionary.Instance.Culture);

        acceptDisconnect = false;
        Assert.False(ModuleHost.Instance.Exit());
        Assert.NotNull(JournalModuleLogic.ModuleAPI);
        acceptDisconnect = true;
        Assert.True(ModuleHost.Instance.Exit());
        Assert.Null(JournalModuleLogic.ModuleAPI);
    }
}
