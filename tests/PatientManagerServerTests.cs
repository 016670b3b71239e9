/*
 * Tests the server-side PatientManager and the import and export classes against the in-memory
 * NoahServer. Each test instance puts a new server into NoahServer.Instance through a field
 * initializer and takes a temp file name; Dispose deletes that file and the same name with "x"
 * appended. The seeding helpers write users, patients, sessions and actions straight into the
 * server's lists. The round-trip tests export from that store, swap in an empty server through
 * both the field and NoahServer.Instance, import the file and compare the result. Other tests
 * cover paging, sorting, searching, comments, duplicate checks, CSV parsing and the refusal of
 * files that are not NHA or NHAX.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BusinessSystemExternalControlsLibrary;
using NoahSystemCS_SharedLib;
using PatientManagerServer;
using PatientManagerServer.ImportExport;
using Privevex.Noah.BusinessAPI;
using Privevex.Noah.Common;
using Xunit;
using Patient = BusinessSystemExternalControlsLibrary.Patient;

public class PatientManagerServerTests : IDisposable
{
    /// <summary>
    /// One client is used by the manager and by every exporter and importer in a test, and it is
    /// kept when the server is swapped.
    /// </summary>
    private readonly BusinessAPI api = new BusinessAPI();
    /// <summary>
    /// GetTempFileName creates the empty file, so the name already exists before a test writes it.
    /// </summary>
    private readonly string file = Path.GetTempFileName();
    /// <summary>
    /// The field and the static instance point to the same server; tests that swap servers assign
    /// both again so they stay the same object.
    /// </summary>
    private NoahServer server = NoahServer.Instance = new NoahServer();

    public void Dispose()
    {
        File.Delete(file);
        // Only the bad-file test writes this second name; File.Delete does nothing when the file
        // is absent.
        File.Delete(file + "x");
    }

    private PatientManager NewPatientManager()
    {
        PatientManager manager = new PatientManager();
        manager.Init(api, new Dictionary<int, string>());
        return manager;
    }

    /// <summary>Two patients in the store, each with a session holding one action, made by user "JD".</summary>
    private int[] SeedTwoPatients()
    {
        // The user and all the records below take their IDs from server.NextId().
        Noah4User user = new Noah4User { ID = server.NextId(), Initials = "JD", Name = "J Doe", UserName = "jd" };
        server.Users.Add(user);
        return new[] { "Adams", "Baker" }.Select(lastName =>
        {
            // PatientNo, Address2 and the public blob all carry the last name, so each imported
            // record can be matched to its patient; the birth date and the other address lines are
            // the same for both.
            Noah4Patient patient = new Noah4Patient
            {
                ID = server.NextId(), PatientGUID = Guid.NewGuid(), PatientNo = "P-" + lastName, ActivePatient = 1, UserID = user.ID,
                FirstName = "Ann", LastName = lastName, BirthDate = new DateTime(1950, 3, 4), CreateDate = new DateTime(2020, 1, 2, 9, 30, 0),
                Address1 = "1 Main St", Address2 = "Suite " + lastName, Address3 = "North"
            };
            Noah4Session session = new Noah4Session { ID = server.NextId(), PatientID = patient.ID, CreateDate = new DateTime(2024, 5, 6) };
            server.Patients.Add(patient);
            server.Sessions.Add(session);
            // The public blob is UTF-8 text with the last name and the private blob is three fixed
            // bytes; both are compared byte for byte after an import.
            server.Actions.Add(new Noah4Action
            {
                ID = server.NextId(), SessionID = session.ID, UserID = user.ID, ModuleID = 7, Description = "Audiogram",
                DataTypeCode = 1, DataFmtStd = 500, CreateDate = new DateTime(2024, 5, 6, 10, 0, 0), LastModifiedDate = new DateTime(2024, 5, 6, 10, 5, 0),
                PublicBlob = Encoding.UTF8.GetBytes("<Audiogram>" + lastName + "</Audiogram>"), PrivateBlob = new byte[] { 1, 2, 3 }
            });
            // IDs are returned in seed order, Adams then Baker.
            return patient.ID;
        }).ToArray();
    }

    /// <summary>Patients "P1".."Pn" in that order, each with one action, the later patient's the more recent.</summary>
    private int[] SeedPatientsWithActions(int count)
    {
        return Enumerable.Range(1, count).Select(i =>
        {
            // Minimal patients: only a first and last name, with no birth date or PatientNo.
            Noah4Patient patient = new Noah4Patient { ID = server.NextId(), FirstName = "Ann", LastName = "P" + i };
            Noah4Session session = new Noah4Session { ID = server.NextId(), PatientID = patient.ID };
            server.Patients.Add(patient);
            server.Sessions.Add(session);
            // Patient Pi's action is dated January i, 2024, so with five patients P5 holds the
            // most recent action; the action has no user set.
            server.Actions.Add(new Noah4Action { ID = server.NextId(), SessionID = session.ID, CreateDate = new DateTime(2024, 1, i) });
            return patient.ID;
        }).ToArray();
    }

    /// <summary>The patients, their sessions and action data as seeded, checked in a store that imported them.</summary>
    private void AssertImportedTwoPatients()
    {
        // Ordered by name because the order the import adds patients is not checked.
        Assert.Equal(new[] { "Adams", "Baker" }, server.Patients.Select(p => p.LastName).OrderBy(n => n));
        foreach (Noah4Patient patient in server.Patients)
        {
            Assert.Equal(new DateTime(1950, 3, 4), patient.BirthDate);
            Assert.Equal("Suite " + patient.LastName, patient.Address2);
            Noah4Session session = server.Sessions.Single(s => s.PatientID == patient.ID);
            Assert.Equal(new DateTime(2024, 5, 6), session.CreateDate);
            Noah4Action action = server.Actions.Single(a => a.SessionID == session.ID);
            Assert.Equal("<Audiogram>" + patient.LastName + "</Audiogram>", Encoding.UTF8.GetString(action.PublicBlob));
            Assert.Equal(new byte[] { 1, 2, 3 }, action.PrivateBlob);
            // The user is found through the action's UserID, so the import has to bring both the
            // user and the action's link to it.
            Assert.Equal("JD", server.Users.Single(u => u.ID == action.UserID).Initials);
        }
    }

    [Fact]
    public void PatientManagerPutsGetsSearchesPagesCountsAndDeletesPatients()
    {
        PatientManager manager = NewPatientManager();
        Patient patient = null;
        // After the loop, patient holds the last one put, Baker, whose ID PutPatient filled in
        // through the ref.
        foreach (string lastName in new[] { "Cole", "Adams", "Baker" })
        {
            patient = new Patient { FirstName = "Ann", LastName = lastName, BirthDate = new DateTime(1960, 1, 1) };
            manager.PutPatient(ref patient, null);
        }
        Patient baker = null;
        manager.GetPatient(patient.ID, ref baker);
        Assert.Equal("Baker", baker.LastName);
        // PatientNo is the ID as seven zero-padded digits: ID 12 would give "0000012".
        Assert.Equal(patient.ID.ToString("D7"), baker.PatientNo);

        // With no search field or text, every patient is counted.
        Assert.Equal(3, manager.GetPatientCountBySearchField(null, null));
        // "ad" finds only Adams, so the search ignores case.
        Assert.Equal(1, manager.GetPatientCountBySearchField("LastName", "ad"));
        List<Patient> page;
        // Two patients per page with the LastName DESC sort: page 1 is Cole, Baker and page 2
        // holds the remaining Adams.
        manager.GetPatientSorted(2, 1, "LastName", "LastName DESC", out page, false, 0, null);
        Assert.Equal(new[] { "Cole", "Baker" }, page.Select(p => p.LastName));
        manager.GetPatientSorted(2, 2, "LastName", "LastName DESC", out page, false, 0, null);
        Assert.Equal(new[] { "Adams" }, page.Select(p => p.LastName));
        manager.GetPatientBySearchField("LastName", "LastName", "b", "LastName", out page, false, 0, null);
        Assert.Equal(new[] { "Baker" }, page.Select(p => p.LastName));
        // GetPatientList returns the loaded patients in patientsToAdd, here in ascending last-name
        // order.
        Assert.Equal(new[] { "Adams", "Baker", "Cole" }, manager.GetPatientList(0, "LastName", "LastName", false, 0).patientsToAdd.Select(p => p.LastName));

        manager.DeletePatient(baker);
        Assert.Equal(2, manager.GetPatientCountBySearchField(null, null));
    }

    [Fact]
    public void PatientManagerSortsByEachColumnAndFindsEveryRecentlyActivePatient()
    {
        int[] ids = SeedPatientsWithActions(5);
        // Renames P1 to Bob; the "FirstName, LastName DESC" sort then puts the four Anns first, P5
        // down to P2, and Bob's P1 last.
        server.Patients[0].FirstName = "Bob";
        PatientManager manager = NewPatientManager();
        // Even with a page size of 2, the call with page arguments 0, 0 returns all five.
        manager.PatientListPageSize = 2;
        List<Patient> found;
        manager.GetPatientSorted(0, 0, "LastName", "FirstName, LastName DESC", out found, false, 0, null);
        Assert.Equal(new[] { "P5", "P4", "P3", "P2", "P1" }, found.Select(p => p.LastName));
        // With the recent flag and all five IDs, patients come by most recent action, P5 (January
        // 5) first.
        manager.GetPatientBySearchField("LastName", null, null, null, out found, true, 0, ids);
        Assert.Equal(new[] { "P5", "P4", "P3", "P2", "P1" }, found.Select(p => p.LastName));
        // The last-name filter "P2" narrows that recent list to one patient.
        manager.GetPatientBySearchField("LastName", "LastName", "P2", null, out found, true, 0, ids);
        Assert.Equal(new[] { "P2" }, found.Select(p => p.LastName));
    }

    [Fact]
    public void PatientListSortedByRecentActionPagesOnInThatOrder()
    {
        SeedPatientsWithActions(7);
        // The list is read in batches: patientsToAdd holds the current batch, and
        // LoadFromBuffer(2) loads the next one, returning false once the list is used up.
        PatientList list = new PatientList(NewPatientManager(), 2, "LastName", "LastName", 2, true, 0);
        List<string> shown = new List<string>();
        do
        {
            shown.AddRange(list.patientsToAdd.Select(p => p.LastName));
        }
        while (list.LoadFromBuffer(2));
        // All seven patients appear once each, newest action first, across the batch boundaries.
        Assert.Equal(new[] { "P7", "P6", "P5", "P4", "P3", "P2", "P1" }, shown);
    }

    [Fact]
    public void PatientManagerKeepsCommentsAndFindsDuplicates()
    {
        PatientManager manager = NewPatientManager();
        Patient patient = new Patient { FirstName = "Ann", LastName = "Baker" };
        manager.PutPatient(ref patient, null);
        int version;
        // The comment is stored as UTF-16 bytes (Encoding.Unicode) with format 1.
        manager.PutPatientComments(patient.ID, 1, Encoding.Unicode.GetBytes("Hears well"), out version);

        object comments = null;
        manager.GetPatientComments(patient.ID, 1, ref comments);
        // Format 1 comes back as a SimpleTextComment holding the decoded text.
        Assert.Equal("Hears well", ((SimpleTextComment)comments).Comments);
        // "ann" matches the stored "Ann", so the duplicate check ignores case; no patient is named
        // Cole.
        Assert.True(manager.CheckDuplicatePatient("ann", "Baker"));
        Assert.False(manager.CheckDuplicatePatient("Ann", "Cole"));
    }

    [Fact]
    public void NhaExportImportsIntoAnEmptyStore()
    {
        int[] ids = SeedTwoPatients();
        // Baker's action, the second added, loses its create date; after the import it has its
        // session's date (checked below).
        server.Actions[1].CreateDate = DateTime.MinValue;
        using (NHA_Writer writer = new NHA_Writer(file, 1033, 1033, api))
        {
            // InitalizeNhaFile returns one directory entry per patient; each entry takes the
            // offset that ExportPatient returns, and the directory is written after the users.
            PatientSectionClientInfo[] directory = writer.InitalizeNhaFile(ids.Length);
            for (int i = 0; i < ids.Length; i++)
            {
                directory[i].FileOffset = (int)writer.ExportPatient(ids[i]);
            }
            writer.ExportUsers();
            writer.WriteClientInfo(directory);
            writer.NHA_Finalize();
        }

        // The import goes into an empty server, so everything checked afterwards came from the
        // file.
        server = NoahServer.Instance = new NoahServer();
        using (NHA_Import import = new NHA_Import(file, api, false))
        {
            import.NHA_ImportUserSection();
            foreach (Noah4PatientDirectory patient in import.GetNoah4PatientDirectory(1033, 1033, null))
            {
                import.ImportPatient(patient, 1033, 1033);
            }
            import.NHA_ImportFinalize();
        }
        AssertImportedTwoPatients();
        // The NHA round trip keeps each patient's PatientNo.
        Assert.Equal(new[] { "P-Adams", "P-Baker" }, server.Patients.Select(p => p.PatientNo).OrderBy(n => n));
        // The action exported with DateTime.MinValue comes back dated 6 May 2024, its session's
        // date.
        Assert.Equal(new DateTime(2024, 5, 6), server.Actions.Single(a => Encoding.UTF8.GetString(a.PublicBlob).Contains("Baker")).CreateDate);
    }

    [Fact]
    public void NhaxExportImportsIntoAnEmptyStore()
    {
        int[] ids = SeedTwoPatients();
        // A comment on Adams and a category referenced by Baker show that NHAX carries both and
        // links them to the right patient.
        server.Comments.Add(new Noah4PatientComment { PatientID = ids[0], Format = 1, Comment = new byte[] { 65, 0 } });
        server.Categories.Add(new Noah4Category { id = server.NextId(), Name = "VIP", Color = "Red" });
        server.CategoryReferences.Add(new Noah4CategoryReference { PatientId = ids[1], CategoryId = server.Categories[0].id });
        // Unlike NHA, NHAX export has no directory step: patients, then users, then finalize.
        using (Nhax_Export export = new Nhax_Export(file, api))
        {
            foreach (int id in ids)
            {
                export.ExportPatient(id);
            }
            export.ExportUsers();
            export.NHA_Finalize();
        }

        server = NoahServer.Instance = new NoahServer();
        using (Nhax_Import import = new Nhax_Import(file, api, false))
        {
            import.NHAx_ImportUserSection();
            foreach (Noah4PatientDirectory patient in import.GetPatientDirectory())
            {
                import.ImportPatient(patient);
            }
            import.NHAx_ImportFinalize();
        }
        AssertImportedTwoPatients();
        Assert.Equal("Adams", server.Patients.Single(p => p.ID == server.Comments.Single().PatientID).LastName);
        Assert.Equal("VIP", server.Categories.Single().Name);
        Assert.Equal("Baker", server.Patients.Single(p => p.ID == server.CategoryReferences.Single().PatientId).LastName);
    }

    [Fact]
    public void CsvExportImportsTheSamePatients()
    {
        int[] ids = SeedTwoPatients();
        CSV_Export export = new CSV_Export(api);
        export.CSV_Initialize(file, false, true);
        foreach (int id in ids)
        {
            export.ExportPatient(id);
        }
        export.CSV_Finalize();

        server = NoahServer.Instance = new NoahServer();
        CSV_Import import = new CSV_Import(file, api, false);
        foreach (Noah4PatientDirectory patient in import.readCSV())
        {
            import.ImportPatient(patient);
        }
        import.CSV_ImportFinalize();
        // The CSV round trip is checked on names, the three address lines and the birth date, in
        // seed order.
        Assert.Equal(new[] { "Ann Adams 1 Main St Suite Adams North 1950-03-04", "Ann Baker 1 Main St Suite Baker North 1950-03-04" },
            server.Patients.Select(p => String.Join(" ", p.FirstName, p.LastName, p.Address1, p.Address2, p.Address3, p.BirthDate.ToString("yyyy-MM-dd"))));
    }

    [Fact]
    public void CsvExportQuotesAFieldWithALineBreak()
    {
        int[] ids = SeedTwoPatients();
        // The first patient's address now holds a CRLF line break.
        server.Patients[0].Address1 = "1 Main St\r\nBack door";
        CSV_Export export = new CSV_Export(api);
        export.CSV_Initialize(file, false, true);
        export.ExportPatient(ids[0]);
        export.CSV_Finalize();
        // The field is wrapped in double quotes, comma-separated from its neighbours, with the
        // line break kept inside the quotes.
        Assert.Contains(",\"1 Main St\r\nBack door\",", File.ReadAllText(file));
    }

    [Fact]
    public void XmlExportHoldsThePatientsAndTheirActions()
    {
        int[] ids = SeedTwoPatients();
        // This category code and converter match the seeded actions' DataTypeCode 1 and DataFmtStd
        // 500.
        api.ActionCategories.Add(new ActionCategory { Code = 1 });
        api.ActionConverters.Add(new ActionConverter { DataType = 1, FromDataFmt = 100, ToDataFmt = 500 });
        using (PatientsDataXML export = new PatientsDataXML(file, api))
        {
            Assert.True(export.ExportPatient(ids[0]));
            Assert.True(export.ExportPatient(ids[1]));
            export.XML_Finalize();
        }
        string xml = File.ReadAllText(file);
        // Names are written as pt:LastName elements, and each action's public blob appears as XML
        // inside the file.
        Assert.Contains(">Adams</pt:LastName>", xml);
        Assert.Contains(">Baker</pt:LastName>", xml);
        Assert.Contains("<Audiogram>Adams</Audiogram>", xml);
        Assert.Contains("<Audiogram>Baker</Audiogram>", xml);
    }

    [Fact]
    public void ImportOfAFileThatIsNotNhaOrNhaxIsRefused()
    {
        File.WriteAllText(file + "x", "no");
        // A two-byte text file is refused with the resource key as the message.
        Assert.Equal("ErrorMessagesRes:tbInvalidImportFile", Assert.Throws<ArgumentException>(() => new NHA_Import(file + "x", api, false)).Message);
        // Opening with FileShare.None succeeds only if the failed constructor released its handle
        // on the file.
        File.Open(file + "x", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
        {
            // A short binary file of two integers and 32 zero bytes, which the NHAX importer also
            // refuses.
            writer.Write(40);
            writer.Write(513);
            writer.Write(new byte[32]);
        }
        Assert.Equal("ErrorMessagesRes:tbInvalidImportFile", Assert.Throws<ArgumentException>(() => new Nhax_Import(file, api, false)).Message);
        File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
    }

    [Fact]
    public void CsvImportOfAFileWithMissingColumnsTakesEveryRow()
    {
        // A header with only two columns; all five rows must still be imported.
        File.WriteAllLines(file, new[] { "LastName,FirstName", "A,a", "B,b", "C,c", "D,d", "E,e" });
        CSV_Import import = new CSV_Import(file, api, false);
        foreach (Noah4PatientDirectory patient in import.readCSV())
        {
            import.ImportPatient(patient);
        }
        Assert.Equal(new[] { "a A", "b B", "c C", "d D", "e E" }, server.Patients.Select(p => p.FirstName + " " + p.LastName));
    }

    [Fact]
    public void CsvImportReadsQuotedFieldsAndStartsAPatientOnEachRow()
    {
        // Rows check a quoted comma, a blank line, a short row, an extra column, and doubled
        // quotes plus a newline inside a quoted field.
        File.WriteAllLines(file, new[] { "LastName,FirstName,Address1", "Adams,Ann,\"1 Main St, Suite 2\"", "", "Baker,Bob", "Clark,Cy,Elm St,extra", "Dunn,Di,\"Back \"\"door\"\"\nYard\"" });
        CSV_Import import = new CSV_Import(file, api, false);
        foreach (Noah4PatientDirectory patient in import.readCSV())
        {
            import.ImportPatient(patient);
        }
        // The blank line adds no patient, Baker's missing Address1 is empty, Clark's extra column
        // is dropped, and Dunn's doubled quotes become single ones with the newline kept.
        Assert.Equal(new[] { "Ann Adams 1 Main St, Suite 2", "Bob Baker ", "Cy Clark Elm St", "Di Dunn Back \"door\"\nYard" },
            server.Patients.Select(p => p.FirstName + " " + p.LastName + " " + p.Address1));
    }
}
