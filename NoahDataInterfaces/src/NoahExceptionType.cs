namespace NoahDataInterfaces
{
    /// <summary>
    /// The business server's error codes that a client tells apart: licence refusals and the
    /// notices of a client or module update waiting on the server.
    /// </summary>
    public enum NoahExceptionType
    {
        NOAH_E_NS_INVALID_LICENCE,
        NOAH_E_NS_LICENCE_EXPIRED,
        NOAH_E_NS_MAXUSERS_EXCEEDED,
        NOAH_E_NS_INVALID_LICENCE_FOR_NOAH_SYSTEM,
        NOAH_E_NS_LICENCE_ONLY_VALID_FOR_NOAH_SYSTEM,
        NOAH_E_NS_LICENCE_CLOCK_TURNED_BACK,
        NOAH_E_NS_LICENCE_WMISERVICE_NOT_STARTED,
        NOAH_E_NS_LICENCE_HARDWARE_CHANGED,
        NSA_NOAH_CLIENT_SOFTWARE_UPDATE_AVAILABLE,
        NSA_NOAH_CLIENT_MODULE_DOWNLOAD_PENDING
    }
}
