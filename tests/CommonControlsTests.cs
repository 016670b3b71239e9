/*
 * Tests the common controls' helpers and settings: the patient-list field setup read from and
 * saved to the server, age and e-mail checks, installed languages, version messages, text
 * conversion and the thread-safe collection. The field-setup tests start a fresh server holding
 * one user and a stored setup for that user, then read it through
 * PatientListFieldsSetupConfiguration. A second configuration object reads the server again to
 * show what was saved.
 */
using System;
using System.Linq;
using System.Text;
using CommonControlsLibrary;
using CommonControlsLibrary.Implementation;
using CommonControlsLibrary.Model;
using NoahDataInterfaces;
using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;
using Xunit;

public class CommonControlsTests
{
    // The field setups below carry no TranslatedName attribute: its text comes through WPF's
    // dispatcher (DefaultConfigurationData.GetResourceByName), which Mono doesn't have.
    private static BusinessAPI LoggedInClientWithListSetup(string fields)
    {
        NoahServer.Instance = new NoahServer();
        NoahServer.Instance.Users.Add(new Noah4User { ID = 7, Name = "Anna Berg", Initials = "AB" });
        string setup = "<Patients><Patient><Fields>" + fields + "</Fields></Patient></Patients>";
        NoahServer.Instance.ConfigData.Add(new Noah4ConfigData { DataType = "PLFS", Key1 = 7, Key2 = 0, Data = Encoding.ASCII.GetBytes(setup) });
        BusinessAPI client = new BusinessAPI();
        client.SetCurrentUserID(7);
        return client;
    }

    [Fact]
    public void PatientListFieldChangeIsSavedThroughTheServerAndReadBack()
    {
        BusinessAPI client = LoggedInClientWithListSetup(
            "<Field ID='FirstName' Active='True' Visible='True' IsSorted='False' SortValue='' Index='0' Customizable='False'/>"
            + "<Field ID='LastName' Active='True' Visible='True' IsSorted='False' SortValue='' Index='1' Customizable='False'/>"
            + "<Field ID='City' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False'/>"
            + "<Field ID='Other1' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='True'/>");
        // A custom label stored under scope CustomLabels_Other1 becomes Other1's TranslatedName.
        NoahServer.Instance.ConfigPropertyValues.Add(new Noah4ConfigurationDataByPropertyValue { Scope = "CustomLabels_Other1", Property = "Other1", Value = "Hearing aid brand" });

        PatientListFieldsSetupConfiguration settings = new PatientListFieldsSetupConfiguration(client);
        PatientField city = settings.PatientFields.Single(f => f.ID == "City");
        city.IsVisble = true;
        city.IsSorted = true;
        city.SortValue = "Descending";
        city.Index = 2;
        // City goes from hidden to visible, sorted descending at index 2, and UpdateField writes
        // the change back to the server.
        settings.UpdateField(city);

        PatientListFieldsSetupConfiguration readBack = new PatientListFieldsSetupConfiguration(client);
        PatientField sorted = readBack.GetSortedField();
        Assert.Equal("City", sorted.ID);
        Assert.Equal("Descending", sorted.SortValue);
        // Visible active fields come in index order: FirstName 0, LastName 1, City 2. Other1 stays
        // hidden.
        Assert.Equal(new[] { "FirstName", "LastName", "City" }, readBack.GetActiveFields().Where(f => f.IsVisble).Select(f => f.ID));
        Assert.Equal("Hearing aid brand", readBack.PatientFields.Single(f => f.ID == "Other1").TranslatedName);
    }

    [Fact]
    public void OldPatientListSettingsGetTheCustomizableOtherFields()
    {
        BusinessAPI client = LoggedInClientWithListSetup(
            "<Field ID='LastName' Active='True' Visible='True' IsSorted='False' SortValue='' Index='1'/>"
            + "<Field ID='Other1' Active='False' Visible='False' IsSorted='False' SortValue='' Index='50'/>");

        PatientListFieldsSetupConfiguration settings = new PatientListFieldsSetupConfiguration(client);

        PatientField other = settings.PatientFields.Single(f => f.ID == "Other1");
        // Other1 is stored without a Customizable attribute and as inactive, yet it is read as
        // customizable and active; LastName is not customizable.
        Assert.True(other.IsCustomizable);
        Assert.True(other.IsActive);
        Assert.False(settings.PatientFields.Single(f => f.ID == "LastName").IsCustomizable);
        // The upgraded setup is written back in place of the old one, still a single entry, now
        // carrying Customizable="True".
        Assert.Contains("Customizable=\"True\"", Encoding.ASCII.GetString(NoahServer.Instance.ConfigData.Single().Data));
    }

    [Fact]
    public void AgeCountsOnlyTheBirthdaysPassed()
    {
        DateTime birthDate = DateTime.Today.AddYears(-40);

        Assert.Equal(40, Helper.CalculateAge(birthDate));
        // One day later the 40th birthday has not yet passed, so the age is 39.
        Assert.Equal(39, Helper.CalculateAge(birthDate.AddDays(1)));
    }

    [Fact]
    public void OnlyAnAddressIsAValidEmail()
    {
        Assert.True(Helper.IsValidEmail("anna.berg@clinic.example"));
        Assert.False(Helper.IsValidEmail("anna.berg at clinic"));
        Assert.False(Helper.IsValidEmail(""));
    }

    [Fact]
    public void InstalledLanguagesAreTheCultureFoldersHoldingTheLocaleSatellite()
    {
        // The build puts en-US/Noah4LocaleResource.resources.dll beside the tests, as beside each program;
        // the other culture folders there (the test packages') hold none. The language's name comes
        // through WPF's Application, which Mono lacks.
        Assert.Equal(new[] { 1033 }, new LanguageSettings().Languages.Select(l => l.ID));
    }

    [Fact]
    public void ANewerServerAsksForAClientUpdate()
    {
        bool update = false;
        // The text holds the client and server versions. Since the server's is newer, update is
        // set and the message names both versions in three parts.
        string message = Helper.ParseNoahConnectionException(new NoahConnectException("Version mismatch (client/server) 4.4.2.100/4.5.1.200, update available"), ref update);

        Assert.True(update);
        Assert.Contains("server has version 4.5.1 and this client version 4.4.2: the client must be updated", message);
        Assert.True(Helper.GetVersionNofromString("4.5.1.200") > Helper.GetVersionNofromString("4.1.5.200"));
    }

    [Fact]
    public void ConfigXmlKeepsTextBeyondAscii()
    {
        // Non-ASCII text must survive conversion to bytes and parsing back as XML.
        byte[] data = ObjectConverter.ConvertToByeArray("<Label>Høreapparat 助听器</Label>");

        Assert.Equal("Høreapparat 助听器", ObjectConverter.GetXDocument(data).Root.Value);
    }

    [Fact]
    public void LanguagesKeepTheAssignedListAndTheCheckedItems()
    {
        LanguageSettings settings = new LanguageSettings();
        // The only installed language, 1033, keeps the checked state set on it; assigning a new
        // list replaces it.
        settings.Languages.Single().IsChecked = true;
        Assert.True(settings.Languages.Single().IsChecked);

        settings.Languages = new System.Collections.Generic.List<Language> { new Language { ID = 1030 } };
        Assert.Equal(new[] { 1030 }, settings.Languages.Select(l => l.ID));
    }

    [Fact]
    public void AFailedAddRangeLeavesTheChangeEventsOn()
    {
        ThreadSafeObservableCollection<int> items = new ThreadSafeObservableCollection<int>();
        // The lazy sequence throws DivideByZeroException at its third item, 6/0. The test expects
        // AddRange to return anyway, with 6 and 3 already added.
        items.AddRange(new[] { 1, 2, 0 }.Select(i => 6 / i));
        int changes = 0;
        items.CollectionChanged += (sender, e) => changes++;

        items.Add(9);

        Assert.Equal(new[] { 6, 3, 9 }, items);
        // Exactly one change event for Add(9) shows that notifications were switched back on after
        // the failed range.
        Assert.Equal(1, changes);
    }
}
