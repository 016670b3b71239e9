/*
 * Exercises the configuration database by wrapping each request in an engine command object and
 * reading the reply back from the same reference. A static constructor points the database folder
 * at a unique temp folder before creating the one shared interface. Every test in the class
 * therefore works on the same database file and keeps apart by using its own data type or scope
 * names. Tests cover keyed and scoped configuration data, backup to zip and restore, upgrade of an
 * older database, reading log files in chunks, and the module update list.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CoreUtil;
using ICSharpCode.SharpZipLib.Zip;
using NoahCfgDatabaseInterface;
using NoahDataInterfaces;
using NoahDataInterfacesExt;
using NoahSystemCS_SharedLib;
using Xunit;

/// <summary>
/// The configuration database (012) on a database file in a temporary folder, through its engine commands.
/// </summary>
public class NoahCfgDatabaseTests
{
    /// <summary>
    /// A unique name per run, so files left by earlier runs are not seen.
    /// </summary>
    static readonly string Folder = Path.Combine(Path.GetTempPath(), "NoahCfgDatabaseTests-" + Guid.NewGuid().ToString("N"));
    static readonly NoahCfgDatabaseIF Db;

    static NoahCfgDatabaseTests()
    {
        // Set before the interface is created, so the live file lies under this temp folder, as
        // `LiveFile` shows.
        ServerSettings.Instance.NoahDatabaseFolder = Path.Combine(Folder, "live");
        Db = new NoahCfgDatabaseIF();
    }

    static object Send(Noah4EngineCommandEnum command, object data)
    {
        object o = new Noah4EngineCommand { Command = command, Data = data };
        // The interface replaces the object behind the reference with the command's result, which
        // `Send` returns; a non-command object is left unchanged, as the last test checks.
        Db.HandleNoahEngineDataObject(ref o);
        return o;
    }

    static Noah4ConfigData Config(string dataType, int key1, int key2, byte[] data = null)
    {
        return new Noah4ConfigData { DataType = dataType, Key1 = key1, Key2 = key2, Data = data };
    }

    static Noah4ConfigurationDataByPropertyValue Property(string scope, string property = null, string value = null)
    {
        return new Noah4ConfigurationDataByPropertyValue { Scope = scope, Property = property, Value = value };
    }

    static string NewFolder(string name)
    {
        return Directory.CreateDirectory(Path.Combine(Folder, name)).FullName;
    }

    static string LiveFile
    {
        get { return Path.Combine(ServerSettings.Instance.GetNoahDatabaseFolder(), "NOAHCfgDatabase.sdf"); }
    }

    [Fact]
    public void ConfigurationDataIsPutReadByKeyOrderAndDeleted()
    {
        Send(Noah4EngineCommandEnum.PutConfigurationData, Config("Job1", 1, 0, new byte[] { 1 }));
        Send(Noah4EngineCommandEnum.PutConfigurationData, Config("Job1", 1, 2, new byte[] { 9 }));
        // Putting the same keys again overwrites the value: (1,2) ends up holding 2, not 9.
        Send(Noah4EngineCommandEnum.PutConfigurationData, Config("Job1", 1, 2, new byte[] { 2 }));

        Assert.Equal(new byte[] { 2 }, Send(Noah4EngineCommandEnum.GetConfigurationData, Config("Job1", 1, 2)));
        // Key2 0 acts as the fallback for its Key1: (1,3) gets the (1,0) value, while Key1 4 has
        // nothing stored and gives null.
        Assert.Equal(new byte[] { 1 }, Send(Noah4EngineCommandEnum.GetConfigurationData, Config("Job1", 1, 3)));
        Assert.Null(Send(Noah4EngineCommandEnum.GetConfigurationData, Config("Job1", 4, 2)));

        // Deleting (1,2) brings back the fallback value for that key.
        Send(Noah4EngineCommandEnum.DeleteConfigurationData, Config("Job1", 1, 2));
        Assert.Equal(new byte[] { 1 }, Send(Noah4EngineCommandEnum.GetConfigurationData, Config("Job1", 1, 2)));
    }

    [Fact]
    public void ScopesArePutReadFoundByPropertyAndDeleted()
    {
        Send(Noah4EngineCommandEnum.PutConfigurationDataByPropertyValue, Property("Job2", "Language", "en"));
        Send(Noah4EngineCommandEnum.PutConfigurationDataByPropertyValue, Property("Job2", "Country", "DK"));
        // A second put of the same property replaces its value, and the property keeps its place
        // before Country in the list.
        Send(Noah4EngineCommandEnum.PutConfigurationDataByPropertyValue, Property("Job2", "Language", "da"));

        var found = (Noah4ConfigurationDataByPropertyValue[])Send(Noah4EngineCommandEnum.GetConfigurationDataObjects, Property("Job2"));
        Assert.Equal(new[] { "Language=da", "Country=DK" }, found.Select(p => p.Property + "=" + p.Value));

        Send(Noah4EngineCommandEnum.DeleteConfigurationDatabyScope, Property("Job2"));
        // A scope with nothing left reads back as null, not as an empty array.
        Assert.Null(Send(Noah4EngineCommandEnum.GetConfigurationDataObjects, Property("Job2")));

        // Stores a list of values under one scope; reading the scope back returns the id of each
        // stored value.
        Send(Noah4EngineCommandEnum.PutConfigurationdataByScope, new CfgScopeValues("Job2All", new List<byte[]> { new byte[] { 1 }, new byte[] { 2 } }, null, null));
        var all = (CfgScopeValues)Send(Noah4EngineCommandEnum.GetAllConfigurationDataByScope, new CfgScopeValues("Job2All", null, null, null));
        Assert.Equal(2, all.Ids.Count);

        // Update and delete by id: the first value becomes 3 and the second is gone.
        Send(Noah4EngineCommandEnum.UpdateConfigurrationDataById, Config(null, all.Ids[0], 0, new byte[] { 3 }));
        Send(Noah4EngineCommandEnum.DeleteConfigurationById, all.Ids[1]);
        all = (CfgScopeValues)Send(Noah4EngineCommandEnum.GetAllConfigurationDataByScope, new CfgScopeValues("Job2All", null, null, null));
        Assert.Equal(new[] { new byte[] { 3 } }, all.Values);
    }

    [Fact]
    public void BackupZipHoldsTheDatabaseAndRestoreBringsItsDataBack()
    {
        Send(Noah4EngineCommandEnum.PutConfigurationData, Config("Job3", 0, 0, new byte[] { 1 }));
        string backup = NewFolder("backup");
        string zip = Path.Combine(backup, "NOAHCfgDatabase.sdf.zip");
        string zipTemp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"PRIVEVEX\Noah\NoahBackupTemp2\");
        if (Directory.Exists(zipTemp))
            Directory.Delete(zipTemp, true); // left by a backup that was cut short, it would make this one fail

        // The backup finishes on its own, so the test polls for up to 30 seconds until the zip
        // exists and the temporary folder is gone.
        Send(Noah4EngineCommandEnum.CreateCFGBackup, backup);
        Stopwatch watch = Stopwatch.StartNew();
        while ((!File.Exists(zip) || Directory.Exists(zipTemp)) && watch.Elapsed.TotalSeconds < 30)
            Thread.Sleep(50);

        string restored = Path.Combine(NewFolder("restore"), "NOAHCfgDatabase.sdf");
        // The zip's first entry is the database file, extracted here under its own name so it can
        // be restored from.
        using (var zipFile = new ZipFile(zip))
        using (Stream entry = zipFile.GetInputStream(zipFile[0]))
        using (FileStream file = File.Create(restored))
            entry.CopyTo(file);

        // Changes the live value after the backup, so a successful restore shows up as 1 coming
        // back.
        Send(Noah4EngineCommandEnum.PutConfigurationData, Config("Job3", 0, 0, new byte[] { 2 }));
        Assert.True(Db.DbRestore(restored));
        Assert.Equal(new byte[] { 1 }, Send(Noah4EngineCommandEnum.GetConfigurationData, Config("Job3", 0, 0)));
        // Restoring from a path where no file exists returns false.
        Assert.False(Db.DbRestore(Path.Combine(NewFolder("norestore"), "NOAHCfgDatabase.sdf")));

        Send(Noah4EngineCommandEnum.CreateCFGBackup, backup); // a second backup to the same folder replaces the zip
        watch.Restart();
        // Only the removal of the temporary folder is awaited, since the zip already exists from
        // the first backup.
        while (Directory.Exists(zipTemp) && watch.Elapsed.TotalSeconds < 30)
            Thread.Sleep(50);
        Assert.False(Directory.Exists(zipTemp));
    }

    [Fact]
    public void AnOlderDatabaseIsUpgradedToTheCurrentVersion()
    {
        // A first command, so that the live database file is there to copy.
        Send(Noah4EngineCommandEnum.GetConfigurationData, Config("Job4", 0, 0));
        string old = Path.Combine(NewFolder("old"), "NOAHCfgDatabase.sdf");
        File.Copy(LiveFile, old);
        using (var connection = new SqlCeConnection("Data Source='" + old + "'"))
        {
            connection.Open();
            // Turns the copy into an older layout, with no `ClientVersion` column and version 400.
            new SqlCeCommand("ALTER TABLE [Version] DROP COLUMN [ClientVersion]", connection).ExecuteNonQuery();
            new SqlCeCommand("UPDATE [Version] SET [Version] = 400", connection).ExecuteNonQuery();
        }

        // Restoring the old file upgrades it, so the live database then has version 402 with
        // `ClientVersion` 1.
        Db.DbRestore(old);

        using (var connection = new SqlCeConnection("Data Source='" + LiveFile + "'"))
        {
            connection.Open();
            Assert.Equal(1, new SqlCeCommand("SELECT [ClientVersion] FROM [Version] WHERE [Version] = 402", connection).ExecuteScalar());
        }
    }

    [Fact]
    public void LogFileIsSplitIntoChunksReadByIndex()
    {
        string logs = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PRIVEVEX", "Noah", "Logs")).FullName;
        string log = Path.Combine(logs, "client-" + Guid.NewGuid().ToString("N") + ".log");
        string small = Path.Combine(logs, "small-" + Guid.NewGuid().ToString("N") + ".log");
        string beside = Path.Combine(Path.GetDirectoryName(logs), "beside-" + Guid.NewGuid().ToString("N") + ".log");
        try
        {
            // Two full 64 KiB chunks plus 100 bytes, so the file splits into three chunks and the
            // last one holds 100 bytes.
            byte[] bytes = Enumerable.Range(0, 2 * 64 * 1024 + 100).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(log, bytes);

            Assert.Equal(3, Send(Noah4EngineCommandEnum.GetNumberOfChuncksFromFile, log));
            // The request is "index;path"; chunk 2 here is the final 100 bytes.
            Assert.Equal(bytes.Skip(2 * 64 * 1024).ToArray(), Send(Noah4EngineCommandEnum.GetChunckFromFile, "2;" + log));
            string name = Path.GetFileName(log);
            // The collect command is a binary copy that joins name.0, name.1 and name.2 back into
            // the file's name.
            Assert.Equal("Copy /b \"" + name + ".0\"+\"" + name + ".1\"+\"" + name + ".2\" \"" + name + "\"", Send(Noah4EngineCommandEnum.GetCollectComand, log));

            // A bare file name is looked up in the log folder.
            File.WriteAllBytes(small, new byte[] { 1, 2, 3 });
            using (new FileStream(small, FileMode.Open, FileAccess.Read, FileShare.Read)) // open elsewhere, so no one may write it
                Assert.Equal(new byte[] { 1, 2, 3 }, Send(Noah4EngineCommandEnum.GetChunckFromFile, "0;" + Path.GetFileName(small)));

            // only the server's log folder is read
            string outside = Path.Combine(NewFolder("logs"), "other.log");
            File.WriteAllBytes(outside, new byte[] { 4 });
            // A file in another folder, a path that climbs out of the log folder with "..", and a
            // request with no path all give null.
            Assert.Null(Send(Noah4EngineCommandEnum.GetChunckFromFile, "0;" + outside));
            File.Copy(outside, beside);
            Assert.Null(Send(Noah4EngineCommandEnum.GetChunckFromFile, "0;" + Path.Combine(logs, "..", Path.GetFileName(beside))));
            Assert.Null(Send(Noah4EngineCommandEnum.GetNumberOfChuncksFromFile, outside));
            Assert.Null(Send(Noah4EngineCommandEnum.GetChunckFromFile, "0"));
        }
        finally
        {
            File.Delete(log);
            File.Delete(small);
            File.Delete(beside);
        }
    }

    [Fact]
    public void ModuleUpdateListHoldsModulesWithANewerBuild()
    {
        // A module's update record is four scoped values named after the module: product name,
        // file name, build number and a new-version flag.
        Send(Noah4EngineCommandEnum.PutConfigurationDataByPropertyValue, Property("Fit_ProductName", "Value", "Fit"));
        Send(Noah4EngineCommandEnum.PutConfigurationDataByPropertyValue, Property("Fit_FileName", "Value", "Fit.exe"));
        Send(Noah4EngineCommandEnum.PutConfigurationDataByPropertyValue, Property("Fit_BuildNumber", "Value", "2.0.0.1"));
        Send(Noah4EngineCommandEnum.PutConfigurationDataByPropertyValue, Property("Fit_NewVersion", "Value", "1"));

        Assert.Equal("Fit", Db.GetUnInstalledModulesDef(new[] { new Noah4Module { Name = "Fit", BuildNo = "1.10.0.1" } }).Single().Name);
        Assert.Null(Db.GetUnInstalledModulesDef(new[] { new Noah4Module { Name = "Fit", BuildNo = "10.0.0.1" } }));
    }

    [Fact]
    public void MissingPayloadsGiveTheCodesExceptions()
    {
        // A config item without a data type throws the null-argument exception, and a scope lookup
        // without a scope throws a database exception.
        Assert.Throws<Noah_E_NullArgumentPassedException>(() => Send(Noah4EngineCommandEnum.PutConfigurationData, Config(null, 1, 1)));
        Assert.Throws<NoahDatabaseException>(() => Send(Noah4EngineCommandEnum.GetConfigurationDataObjects, Property(null)));

        object notACommand = "not a command";
        Db.HandleNoahEngineDataObject(ref notACommand);
        Assert.Equal("not a command", notACommand);
    }
}
