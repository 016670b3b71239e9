/*
 * Runs the app registration commands in process and checks their console output, with the per-user
 * config folder redirected to a temp folder for each test. `Run` connects, executes one command,
 * disconnects and returns everything the command wrote to `Console.Out`. A later `Run` in the same
 * test sees the registrations an earlier one left behind.
 */
using System;
using System.IO;
using NoahAppsRegister;
using Xunit;

public class NoahAppsRegisterTests : IDisposable
{
    private readonly string configHome = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    /// <summary>
    /// Saved so that `Dispose` can restore the caller's setting, which may be null.
    /// </summary>
    private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly string exeFolder;

    // The client service stand-in keeps its registrations under the user's application data folder,
    // which under Mono follows XDG_CONFIG_HOME; the folder of exe files holds two of the five apps.
    public NoahAppsRegisterTests()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
        exeFolder = Directory.CreateDirectory(Path.Combine(configHome, "apps")).FullName;
        File.WriteAllText(Path.Combine(exeFolder, "Noah4.exe"), "");
        File.WriteAllText(Path.Combine(exeFolder, "NoahConsole.exe"), "");
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
        Directory.Delete(configHome, true);
    }

    /// <summary>
    /// Standard output is swapped before connecting and restored in the finally block, even when
    /// the command throws.
    /// </summary>
    private static string Run(Action<RegisterlApp> command)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        RegisterlApp app = new RegisterlApp();
        try
        {
            app.Connect();
            command(app);
        }
        finally
        {
            // Disconnect runs even when the command throws.
            app.Disconnect();
            Console.SetOut(console);
        }
        return output.ToString();
    }

    [Fact]
    public void RegisterThenUnregisterTheAppsPresent()
    {
        string registered = Run(app => app.Register(true, exeFolder, true));
        Assert.Contains("Application 'Noah4' registered", registered);
        Assert.Contains("Application 'NoahConsole' registered", registered);
        // An app whose exe is missing from the folder is reported rather than registered.
        Assert.Contains("PatientManagerGUI.exe do not exist", registered);

        string unregistered = Run(app => app.Uninstall());
        Assert.Contains("Application 'Noah4' unregistered", unregistered);
        // An app that was never registered is reported as not unregistered.
        Assert.Contains("Application 'PatientManagerGUI' not unregistered", unregistered);
    }

    [Fact]
    public void SecondRegisterAnswersAlreadyRegistered()
    {
        Run(app => app.Register(true, exeFolder, true));
        // The second call, with its first argument false, reports the app as already registered
        // instead of registering it again.
        Assert.Contains("Application 'Noah4' already registered", Run(app => app.Register(false, exeFolder, true)));
    }
}
