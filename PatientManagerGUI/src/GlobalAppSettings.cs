/*
 * Process-wide flags: one marks a server callback in progress, the other marks a Noah launch.
 */
namespace PatientManagerGUI
{
    public class GlobalAppSettings
    {
        /// <summary>
        /// Used to decide if UI for single patient is displayed
        /// </summary>
        public static bool IsCalledFromCallbackFunction;
        public static bool IsLaunchedFromNoah;
    }
}
