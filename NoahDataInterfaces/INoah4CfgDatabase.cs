namespace NoahDataInterfaces
{
    /// <summary>
    /// The server's configuration database: answers the engine's configuration commands
    /// (a NoahSystemCS_SharedLib.Noah4EngineCommand in, its reply back in the same reference).
    /// </summary>
    public interface INoah4CfgDatabase
    {
        void HandleNoahEngineDataObject(ref object noahEngineDataObject);
    }
}
