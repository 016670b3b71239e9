/*
 * Drives the view models and helpers of the business-system controls against the in-process
 * NoahServer: admin e-mail, about box, comment box, contact info, devices, latest audiogram and
 * the news page. Each test stores its data through the business API and patient manager, or
 * straight into the server's lists, then builds a view model and checks what it shows. Tests that
 * need WPF use NotUnderMonoFact, with the reason stated. The news test serves pages from a local
 * HTTP listener and swaps the configured news address for it, restoring the address afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Audiogram100;
using BusinessSystemControlsLibrary.Implementation;
using BusinessSystemControlsLibrary.ViewModel;
using BusinessSystemExternalControlsLibrary.Implementation;
using CommonControlsLibrary.Model;
using NoahDataInterfaces;
using NoahSystemCS_SharedLib;
using PatientManagerServer;
using Privevex.Noah.BusinessAPI;
using Xunit;
using Action = Privevex.Noah.BusinessAPI.Action;
using Patient = BusinessSystemExternalControlsLibrary.Patient;

public class BusinessSystemControlsTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own API object and a fresh
    /// server in the shared NoahServer.Instance; this is why the tests must not run in parallel.
    /// </summary>
    private readonly BusinessAPI api = new BusinessAPI();
    private readonly NoahServer server = NoahServer.Instance = new NoahServer();

    private PatientManager NewPatientManager()
    {
        PatientManager manager = new PatientManager();
        manager.Init(api, new Dictionary<int, string>());
        return manager;
    }

    /// <summary>
    /// Saves a fixed patient through the manager, then makes the ID the patient holds after that
    /// save the current patient. The middle name of one space serves the contact-info test, which
    /// expects such a blank field to be left out.
    /// </summary>
    private Patient PutCurrentPatient(PatientManager manager)
    {
        Patient patient = new Patient { FirstName = "Ida", LastName = "Berg", City = "Lund", MiddleName = " " };
        manager.PutPatient(ref patient, null);
        int userID;
        Assert.True(api.SetCurrentPatientID(patient.ID, out userID));
        return patient;
    }

    // The OK command needs WPF (the window, the texts of GetResourceByName), which Mono lacks: under Mono
    // this follows the save it hands on; its refusal of an invalid address runs on .NET Framework below.
    [Fact]
    public void AdminEmailIsSavedAndReadBack()
    {
        AdminEmailWindowViewModel viewModel = new AdminEmailWindowViewModel(api);
        Assert.Null(viewModel.AdminEmail);
        // A new view model with no stored address shows none and keeps OK disabled; typing an
        // address enables OK.
        Assert.False(viewModel.IsOkButtonEnabled);

        viewModel.AdminEmail = "admin@clinic.example";
        Assert.True(viewModel.IsOkButtonEnabled);
        // Saves as the OK command would, under scope AdminEmailScope and property AdminEmail. A
        // second view model then loads the stored address, and the test expects OK to be disabled
        // for an address just loaded.
        viewModel.PutConfigData("AdminEmailScope", "AdminEmail", viewModel.AdminEmail);

        AdminEmailWindowViewModel reopened = new AdminEmailWindowViewModel(api);
        Assert.Equal("admin@clinic.example", reopened.AdminEmail);
        Assert.False(reopened.IsOkButtonEnabled);
    }

    [NotUnderMonoFact("the OK command needs WPF's Window and texts, which Mono lacks")]
    public void AdminEmailRefusesAnInvalidAddress()
    {
        AdminEmailWindowViewModel viewModel = new AdminEmailWindowViewModel(api);
        viewModel.AdminEmail = "no address";
        // The text is not an address, so the command sets Message and writes no configuration
        // value to the server.
        viewModel.OkCommand.Execute(null);
        Assert.NotNull(viewModel.Message);
        Assert.Empty(server.ConfigPropertyValues);
    }

    [NotUnderMonoFact("the texts come through WPF's Application, which Mono lacks")]
    public void AboutShowsTheRefusedLicence()
    {
        // Initialize with no licence data throws the invalid-licence error, yet LicenseInfo can
        // still be read afterwards. The about box then shows a Demo licence, an empty name and no
        // days left.
        NoahException refusal = Assert.Throws<NoahException>(() => api.Initialize(null, NoahAppType.NoahClient));
        Assert.Equal(NoahExceptionType.NOAH_E_NS_INVALID_LICENCE, refusal.Error);

        AboutNoahWindowViewModel viewModel = new AboutNoahWindowViewModel(api.LicenseInfo);
        Assert.EndsWith(": Demo", viewModel.LicenseType);
        Assert.EndsWith(":  ", viewModel.Name);
        Assert.Null(viewModel.DaysLeft);
    }

    [Fact]
    public void CommentBoxSavesAndLoadsTheCurrentPatientsComments()
    {
        PatientManager manager = NewPatientManager();
        PutCurrentPatient(manager);
        CommentBoxControlViewModel viewModel = new CommentBoxControlViewModel(api, manager, null);
        viewModel.Comments = "Prefers the left ear";
        // Editing the text marks it unsaved, and the save command clears that mark.
        Assert.True(viewModel.IsDataUnSaved);
        viewModel.SavePatientCommentsCommand.Execute(null);
        Assert.False(viewModel.IsDataUnSaved);

        CommentBoxControlViewModel reloaded = new CommentBoxControlViewModel(api, manager, null);
        reloaded.LoadComments();
        Assert.Equal("Prefers the left ear", reloaded.Comments);
        // A freshly loaded view model is marked saved. A second load followed by an edit marks it
        // unsaved again.
        Assert.False(reloaded.IsDataUnSaved);

        reloaded.LoadComments();
        reloaded.Comments = "Prefers the right ear";
        Assert.True(reloaded.IsDataUnSaved);
    }

    [Fact]
    public void ContactInfoListsTheFilledFieldsOfThePatient()
    {
        PatientManager manager = NewPatientManager();
        Patient stored = null;
        manager.GetPatient(PutCurrentPatient(manager).ID, ref stored);
        ContactInfoControlViewModel viewModel = new ContactInfoControlViewModel(null);
        viewModel.ActivePatient = stored;

        viewModel.GetFieldsValues(new ObservableCollection<PatientField>
        {
            new PatientField { ID = "FirstName" }, new PatientField { ID = "PatientNo" }, new PatientField { ID = "LastName" },
            new PatientField { ID = "MiddleName" }, new PatientField { ID = "City" }, new PatientField { ID = "Comments" }
        });
        // Fields come out in the order given, each filled one followed by a newline. PatientNo and
        // Comments are unset and the one-space middle name counts as empty, so only three lines
        // remain.
        Assert.Equal("Ida\nBerg\nLund\n", viewModel.ContactInfo);
    }

    /// <summary>
    /// Builds a zero-filled public blob of the given length, with the ASCII type name at offset 0
    /// and the serial number at serialIndex. The devices view reads them there: at 112 in a
    /// 140-byte blob and at 41 in a 70-byte one.
    /// </summary>
    private static byte[] DeviceData(int length, string typeName, int serialIndex, string serialNumber)
    {
        byte[] data = new byte[length];
        Encoding.ASCII.GetBytes(typeName).CopyTo(data, 0);
        Encoding.ASCII.GetBytes(serialNumber).CopyTo(data, serialIndex);
        return data;
    }

    private void AddAction(int sessionID, short code, short format, DateTime created, byte[] data)
    {
        // Adds the action straight to the server's list with an ID from NextId, bypassing the
        // business API.
        server.Actions.Add(new Noah4Action { ID = server.NextId(), SessionID = sessionID, DataTypeCode = code, DataFmtStd = format, CreateDate = created, PublicBlob = data });
    }

    [Fact]
    public void DevicesShowTheLatestSelectionsAndRemoteControlFromTheirPublicData()
    {
        Patient patient = PutCurrentPatient(NewPatientManager());
        Noah4Session session = new Noah4Session { ID = server.NextId(), PatientID = patient.ID, CreateDate = DateTime.Now };
        server.Sessions.Add(session);
        // Of the two code-129 actions, the one created a day ago must win over the nine-day-old
        // one, so the view takes the newest action of each code. Codes 129, 130 and 133 come out
        // as the left, right and remote-control selections.
        AddAction(session.ID, 129, 100, DateTime.Now.AddDays(-9), DeviceData(140, "Old left", 112, "L-0"));
        AddAction(session.ID, 129, 100, DateTime.Now.AddDays(-1), DeviceData(140, "Aria 312", 112, "L-1234"));
        AddAction(session.ID, 130, 101, DateTime.Now.AddDays(-2), DeviceData(140, "Aria 212", 112, "R-5678"));
        AddAction(session.ID, 133, 100, DateTime.Now.AddDays(-3), DeviceData(70, "Remote 3", 41, "RC-42"));

        LatestActions latestActions = new LatestActions();
        latestActions.Init(api.CurrentPatient, false);
        DevicesControlViewModel viewModel = new DevicesControlViewModel(null);
        viewModel.InitDevices(latestActions);

        Assert.Equal("Aria 312", viewModel.LeftSelectionAction.TypeName);
        Assert.Equal("L-1234", viewModel.LeftSelectionAction.SerialNumber);
        Assert.Equal("Aria 212", viewModel.RightSelectionAction.TypeName);
        Assert.Equal("R-5678", viewModel.RightSelectionAction.SerialNumber);
        Assert.Equal("Remote 3", viewModel.RemoteControlAction.TypeName);
        Assert.Equal("RC-42", viewModel.RemoteControlAction.SerialNumber);
    }

    [Fact]
    public void LatestAudiogramDecodesFormat100And200WithTheirOwnParsers()
    {
        TAudioSession100 session100 = new TAudioSession100();
        session100.ToneTHRAudiogram[1].Curve[2].Freq1 = 1000;
        session100.ToneTHRAudiogram[1].Curve[2].Intensity1 = 35;
        Audiogram200.TAudioSession200 session200 = new Audiogram200.TAudioSession200();
        session200.ToneTHRAudiogram[7].Curve[3].Intensity1 = 55;
        LatestAudiogramControlViewModel viewModel = new LatestAudiogramControlViewModel(api);

        viewModel.LatestAudiogramAction = new Action { DataType = new DataType { Code = 1, Format = 100 }, PublicData = ParseAudiogramActionData100.EncodeData(session100) };
        Assert.True(viewModel.CanShowTop);
        // A format-100 blob is converted into a format-200 session, and the curve point comes
        // through at the same indices.
        Assert.Equal(1000, viewModel.LatestAudiogramActionTAudioSession200.ToneTHRAudiogram[1].Curve[2].Freq1);
        Assert.Equal(35, viewModel.LatestAudiogramActionTAudioSession200.ToneTHRAudiogram[1].Curve[2].Intensity1);
        // Only what format 100 holds: six threshold audiograms, no notes, no transducer description.
        Assert.Equal(6, Array.FindAll(viewModel.LatestAudiogramActionTAudioSession200.ToneTHRAudiogram, a => a != null).Length);
        Assert.Null(viewModel.LatestAudiogramActionTAudioSession200.ToneNotes);
        Assert.Null(viewModel.LatestAudiogramActionTAudioSession200.ToneTHRAudiogram[1].MeasCond.TransDescr);

        viewModel.LatestAudiogramAction = new Action { DataType = new DataType { Code = 1, Format = 200 }, PublicData = Audiogram200.ParseAudiogramActionData200.EncodeData(session200) };
        // Format 200 is parsed as is; index 7 is used here because format 100 fills only six
        // audiograms.
        Assert.Equal(55, viewModel.LatestAudiogramActionTAudioSession200.ToneTHRAudiogram[7].Curve[3].Intensity1);

        viewModel.LatestAudiogramAction = new Action { DataType = new DataType { Code = 129, Format = 100 }, PublicData = new byte[10] };
        // With code 129 the session is null, even though a blob is present.
        Assert.Null(viewModel.LatestAudiogramActionTAudioSession200);
    }

    // 010 sizes the contact info by its control's width and hands it the patient's categories (005's
    // PatientFieldsSetupControlViewModel, which needs WPF's PresentationFramework, reads them from the server).
    [Fact]
    public void ContactInfoSharesItsWidthAmongThePatientsCategoriesAndShowsTheDetailsBelowThem()
    {
        ContactInfoControlViewModel viewModel = new ContactInfoControlViewModel(null) { UserControlSize = 420 };

        viewModel.CategoriesSelected = new[] { "VIP", "Tinnitus", "Recall" }.Select(name => new PatientCategory { Name = name, Color = "Red", IsSelected = true }).ToList();
        // With a width of 420 and three categories, the test expects rectangles of 130 and the
        // contact details on row 1. With no categories the details move to row 0.
        Assert.Equal(130, viewModel.RectSize);
        Assert.Equal(1, viewModel.RowToShowContactDetails);

        viewModel.CategoriesSelected = new List<PatientCategory>();
        Assert.Equal(0, viewModel.RowToShowContactDetails);
    }

    [Fact]
    public void NewsPageComesFromTheConfiguredServerOnlyWithTheNewsIdentifier()
    {
        // Binding a listener to port 0 lets the system pick a free loopback port. The listener is
        // stopped at once so HttpListener can take that port for the /news/ prefix.
        System.Net.Sockets.TcpListener portFinder = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        portFinder.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)portFinder.LocalEndpoint).Port + "/news/";
        portFinder.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        string page = "<html>" + NoahNewsIdentifierConstants.PRIVEVEX_NEWS_IDENTIFIER + "</html>";
        // Serves one request with a page that contains the news identifier; each BeginGetContext
        // answers exactly one request.
        listener.BeginGetContext(result => Answer(listener.EndGetContext(result), page), null);
        // The global setting is overwritten for this test and put back in the finally block, so
        // later tests see the configured address.
        string configuredUrl = BusinessSystemControlsLibrary.Properties.Settings.Default.NoahNewsUrl;
        BusinessSystemControlsLibrary.Properties.Settings.Default["NoahNewsUrl"] = url;
        try
        {
            NoahNewsAddress address = new NoahNewsAddress(1033);
            // Locale 1033 selects the English (United States) file name, which is appended to the
            // configured URL.
            Assert.Equal(url + NoahNewsFileNameConstants.ENGLISH_UNITED_STATES, address.LiveNewsUrl);
            using (StreamReader reader = new StreamReader(new NoahNewsWebRequest().RequestStream(address.LiveNewsUrl, NoahNewsIdentifierConstants.PRIVEVEX_NEWS_IDENTIFIER)))
            {
                Assert.Equal(page, reader.ReadToEnd());
            }

            // A second request needs its own BeginGetContext, this time answered with a page
            // lacking the identifier.
            listener.BeginGetContext(result => Answer(listener.EndGetContext(result), "<html>Login</html>"), null);
            // A page without the news identifier gives null rather than a stream.
            Assert.Null(new NoahNewsWebRequest().RequestStream(address.LiveNewsUrl, NoahNewsIdentifierConstants.PRIVEVEX_NEWS_IDENTIFIER));
        }
        finally
        {
            listener.Close();
            BusinessSystemControlsLibrary.Properties.Settings.Default["NoahNewsUrl"] = configuredUrl;
        }
    }

    /// <summary>
    /// Writes the page as UTF-8 and closes the response, which sends it and ends the request.
    /// </summary>
    private static void Answer(HttpListenerContext context, string page)
    {
        byte[] body = Encoding.UTF8.GetBytes(page);
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }
}
