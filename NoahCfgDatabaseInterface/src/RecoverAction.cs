namespace NoahCfgDatabaseInterface
{
    /// <summary>
    /// What the Windows service manager does when a service fails (the values of its SC_ACTION type).
    /// </summary>
    public enum RecoverAction
    {
        None = 0,
        Restart = 1,
        Reboot = 2,
        RunCommand = 3
    }
}
