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
    private readonly BusinessAPI api = new BusinessAPI();
    private readonly string file = Path.GetTempFileName();
    private NoahServer server = NoahServer.Instance = new NoahServer();

    public void Dispose()
    {
        File.Delete(file);
        File.Delete(file + "x");
    }

    private PatientManager NewPatientManager()
    {
        PatientManager manager = new PatientManager();
        manager.Init(api, new Dictionary<int, string>());
        return manager;
    }

    [Fact]
    public void PatientManagerPutsGetsSearchesPagesCountsAndDeletesPatients()
    {
        PatientManager manager = NewPatientManager();
        Patient patient = null;
        foreach (string lastName in new[] { "Cole", "Adams", "Baker" })
        {
            patient = new Patient { FirstName = "Ann", LastName = lastName, BirthDate = new DateTime(1960, 1, 1) };
            manager.PutPatient(ref patient, null);
        }
        Patient baker = null;
        manager.GetPatient(patient.ID, ref baker);
        Assert.Equal("Baker", baker.LastName);
        Assert.Equal(patient.ID.ToString("D7"), baker.PatientNo);

        Assert.Equal(3, manager.GetPatientCountBySearchField(null, null));
        Assert.Equal(1, manager.GetPatientCountBySearchField("LastName", "ad"));
        List<Patient> page;
        manager.GetPatientSorted(2, 1, "LastName", "LastName DESC", out page, false, 0, null);
        Assert.Equal(new[] { "Cole", "Baker" }, page.Select(p => p.LastName));
        manager.GetPatientSorted(2, 2, "LastName", "LastName DESC", out page, false, 0, null);
        Assert.Equal(new[] { "Adams" }, page.Select(p => p.LastName));
        manager.GetPatientBySearchField("LastName", "LastName", "b", "LastName", out page, false, 0, null);
        Assert.Equal(new[] { "Baker" }, page.Select(p => p.LastName));
        Assert.Equal(new[] { "Adams", "Baker", "Cole" }, manager.GetPatientList(0, "LastName", "LastName", false, 0).patientsToAdd.Select(p => p.LastName));

        manager.DeletePatient(baker);
        Assert.Equal(2, manager.GetPatientCountBySearchField(null, null));
    }

    [Fact]
    public void PatientManagerKeepsCommentsAndFindsDuplicates()
    {
        PatientManager manager = NewPatientManager();
        Patient patient = new Patient { FirstName = "Ann", LastName = "Baker" };
        manager.PutPatient(ref patient, null);
        int version;
        manager.PutPatientComments(patient.ID, 1, Encoding.Unicode.GetBytes("Hears well"), out version);

        object comments = null;
        manager.GetPatientComments(patient.ID, 1, ref comments);
        Assert.Equal("Hears well", ((SimpleTextComment)comments).Comments);
        Assert.True(manager.CheckDuplicatePatient("ann", "Baker"));
        Assert.False(manager.CheckDuplicatePatient("Ann", "Cole"));
    }

    [Fact]
    public void ImportOfAFileThatIsNoNhaOrNhaxFileIsRefused()
    {
        File.WriteAllText(file + "x", "no");
        Assert.Equal("ErrorMessagesRes:tbInvalidImportFile", Assert.Throws<ArgumentException>(() => new NHA_Import(file + "x", api, false)).Message);
        using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
        {
            writer.Write(40);
            writer.Write(513);
            writer.Write(new byte[32]);
        }
        Assert.Equal("ErrorMessagesRes:tbInvalidImportFile", Assert.Throws<ArgumentException>(() => new Nhax_Import(file, api, false)).Message);
    }

    [Fact]
    public void CsvImportTakesEveryRowOfAFileWithFewColumns()
    {
        File.WriteAllLines(file, new[] { "LastName,FirstName", "A,a", "B,b", "C,c", "D,d", "E,e" });
        CSV_Import import = new CSV_Import(file, api, false);
        foreach (Noah4PatientDirectory patient in import.readCSV())
        {
            import.ImportPatient(patient);
        }
        Assert.Equal(new[] { "a A", "b B", "c C", "d D", "e E" }, server.Patients.Select(p => p.FirstName + " " + p.LastName));
    }
}
