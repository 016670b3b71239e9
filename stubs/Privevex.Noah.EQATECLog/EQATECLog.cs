// Stand-in for Privevex.Noah.EQATECLog, the product's wrapper of the EQATEC analytics service (an
// outside service, not in the files): the uses of features and errors that the product reports are
// written to the log instead of being sent.
namespace Privevex.Noah.EQATECLog
{
    public enum DataCollectorFeatureLog
    {
        GUI_LE_Menu,
        GUI_PrintBinauralReport,
        GUI_PrintSeparateReport,
        GUI_PrintSpeechReport,
        GUI_RD_Menu,
        GUI_RE_Menu,
        NOAH_INTERNETUPDATE_SETTING_OFF,
        NOAH_INTERNETUPDATE_SETTING_ON,
        NOAH_LOGIN_Admin,
        NOAH_LOGIN_Doctor,
        NOAH_LOGIN_Operator
    }

    public static class EQATECLog
    {
        /// <summary>Reports the use of a feature of the client's GUI.</summary>
        public static void NoahGUILog(DataCollectorFeatureLog feature, int userID = 0)
        {
            log4net.log.InfoFormat("EQATECLog: GUI feature {0}, user {1}", feature, userID);
        }

        /// <summary>Reports a setting of the server.</summary>
        public static void GenericServerLog(DataCollectorFeatureLog feature)
        {
            log4net.log.InfoFormat("EQATECLog: server feature {0}", feature);
        }

        /// <summary>Reports that an error text was shown; handed to Text.GetError.</summary>
        public static void Noah4ErrorLog(int errorID)
        {
            log4net.log.InfoFormat("EQATECLog: error {0}", errorID);
        }
    }
}
