/*
 * Runs the web integration service inside the test process and talks to it with hand-written
 * HTTP/1.0 requests over sockets, checking both the replies and the static NoahAPI state the
 * service changes. NoahServer.Instance is replaced with a server holding one patient, and
 * NoahAPI's selected patient and started flag are reset, so no test sees another's state. Dispose
 * stops the manager and puts back, or deletes, the config file the constructor overwrote.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;
using Privevex.Noah.NoahAPI;
using Privevex.Noah.NoahWebIntegrationGUIStart;
using Xunit;

/// <summary>A test of a job that Mono's WCF can't serve (see README, 017); it runs on .NET Framework.</summary>
public sealed class NotUnderMonoFactAttribute : FactAttribute
{
    /// <summary>
    /// Setting Skip makes xUnit report the test as skipped with this reason; on other runtimes Skip
    /// stays unset and the test runs.
    /// </summary>
    public NotUnderMonoFactAttribute(string reason)
    {
        // Mono.Runtime is a type only Mono defines, so a non-null lookup means the tests run under
        // Mono.
        if (Type.GetType("Mono.Runtime") != null)
        {
            Skip = reason;
        }
    }
}

// Each test starts the service as the extension host does, on a free port written into the config file
// that NoahWSIGUIStartHost reads from the config folder, and sends real HTTP requests to 127.0.0.1.
public class WebIntegrationTests : IDisposable
{
    private const string ConfigName = "Privevex.Noah.NoahWebIntegrationGUIStart.dll.config";
    private static readonly string ConfigFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "PRIVEVEX", "Noah", "ConfigFiles", ConfigName);

    /// <summary>
    /// Field initialisers run before the constructor body, so this holds the file as it was before
    /// the constructor overwrites it.
    /// </summary>
    private readonly string installedConfig = File.Exists(ConfigFile) ? File.ReadAllText(ConfigFile) : null;
    private readonly NoahWSIGUIStartManager manager = new NoahWSIGUIStartManager();
    private readonly int port;
    private readonly Noah4Patient patient;

    public WebIntegrationTests()
    {
        // Binding to port 0 lets the system choose a free port; the listener is stopped at once so
        // the service can bind that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
        // Only the text ":8080/" in the shipped config is replaced, so the endpoint there must use
        // port 8080 for the test port to take effect.
        File.WriteAllText(ConfigFile, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigName)).Replace(":8080/", ":" + port + "/"));

        NoahServer.Instance = new NoahServer();
        patient = new Noah4Patient { ID = NoahServer.Instance.NextId(), FirstName = "Ann", LastName = "Lee", BackEndSystemPatientId = "B1" };
        NoahServer.Instance.Patients.Add(patient);
        // These statics are set by the service and read by the assertions, so they start from
        // known values.
        NoahAPI.SelectedPatientID = -1;
        NoahAPI.GUIStarted = false;
        manager.Start();
    }

    public void Dispose()
    {
        manager.Stop();
        // Null means there was no config file before the test, so the written one is deleted
        // rather than restored.
        if (installedConfig == null)
        {
            File.Delete(ConfigFile);
        }
        else
        {
            File.WriteAllText(ConfigFile, installedConfig);
        }
    }

    /// <summary>The whole HTTP response to one request sent from the address <paramref name="from"/>.</summary>
    private string Send(string method, string path, string jsonBody = "", string from = "127.0.0.1")
    {
        // Binding the client to the given local address makes it the remote address the service
        // sees; port 0 picks any free source port.
        using (TcpClient client = new TcpClient(new IPEndPoint(IPAddress.Parse(from), 0)))
        {
            client.Connect(IPAddress.Loopback, port);
            // HTTP/1.0 without keep-alive means the server closes the connection after its answer,
            // which lets ReadToEnd return; Content-Length counts UTF-8 bytes to match the encoding
            // used.
            byte[] request = Encoding.UTF8.GetBytes(string.Format(
                "{0} /NoahWebIntegrationGUIStart/{1} HTTP/1.0\r\nHost: 127.0.0.1:{2}\r\nContent-Type: application/json\r\nContent-Length: {3}\r\n\r\n{4}",
                method, path, port, Encoding.UTF8.GetByteCount(jsonBody), jsonBody));
            client.GetStream().Write(request, 0, request.Length);
            return new StreamReader(client.GetStream()).ReadToEnd();
        }
    }

    [NotUnderMonoFact("Mono's WCF hands a GET request no RemoteEndpointMessageProperty, so the local check refuses it")]
    public void Noah4StartsTheClientGUIAndReportsIt()
    {
        Assert.Contains("{\"IsStarted\":true}", Send("GET", "noah4"));
        Assert.True(NoahAPI.GUIStarted);
    }

    [NotUnderMonoFact("Mono's WCF reads only the first parameter of a wrapped request")]
    public void FirstLastNameAnswersTheBespidsOfThePatientsOfThatName()
    {
        Assert.Contains("\"Bespids\":[\"B1\"]", Send("POST", "patient/firstlastname", "{\"firstname\":\"Ann\",\"lastname\":\"Lee\"}"));
        Assert.Contains("\"Bespids\":[]", Send("POST", "patient/firstlastname", "{\"firstname\":\"Bob\",\"lastname\":\"Lee\"}"));
    }

    [NotUnderMonoFact("Mono's UriTemplate matches no literal text after a variable in a segment, as in patient({bespid})")]
    public void PatientSelectsByBespidAndBespidAlsoStartsTheGUI()
    {
        Assert.Contains("<ID>" + patient.ID + "</ID>", Send("GET", "noah4/patient(B1)"));
        Assert.Equal(patient.ID, NoahAPI.SelectedPatientID);
        Assert.False(NoahAPI.GUIStarted);

        // An unknown bespid answers ID -1 and leaves the GUI not started.
        Assert.Contains("<ID>-1</ID>", Send("GET", "noah4/bespid(X9)"));
        Assert.False(NoahAPI.GUIStarted);

        Assert.Contains("<ID>" + patient.ID + "</ID>", Send("GET", "noah4/bespid(B1)"));
        // Only the bespid route starts the GUI; the patient route only selects the patient.
        Assert.True(NoahAPI.GUIStarted);
    }

    // The check accepts only the remote addresses 127.0.0.1, ::1 and the host's first IPv6 address.
    [Fact]
    public void CallerOnAnotherAddressIsRefused()
    {
        Assert.Contains("{\"IsStarted\":false}", Send("GET", "noah4", from: "127.0.0.2"));
        Assert.False(NoahAPI.GUIStarted);
    }

    [Fact]
    public void StopClosesTheService()
    {
        Assert.StartsWith("HTTP/1.1 200", Send("GET", "noah4"));
        manager.Stop();
        // After Stop nothing listens on the port, so connecting throws; Start afterwards leaves a
        // running service for Dispose to stop.
        Assert.Throws<SocketException>(() => Send("GET", "noah4"));
        manager.Start();
    }
}
