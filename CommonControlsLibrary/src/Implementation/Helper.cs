/*
 * Static helpers for the client UI. Some turn connection and version-mismatch exceptions into
 * localized, numbered error text, and others compare or pack dotted version strings. The rest do
 * small conversions: age from a birth date, a gender label from a sex code, a byte buffer to a
 * string, a file version lookup and an email syntax check. Error text comes from Text.GetError,
 * keyed by resource name. The overload that takes a connect exception and a ref bool reads the
 * client and server versions from the exception message. It then uses IsServerVersionNewer to pick
 * the mismatch text and to set update. The class logger is the only shared state.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVEVEX.Noah.CommonUtil;
using Privevex.Noah.EQATECLog;
using Privevex.Noah.BusinessAPI;
using System.Net.Mail;
using NoahDataInterfaces;
using BusinessSystemExternalControlsLibrary.Implementation;

namespace CommonControlsLibrary.Implementation
{
    public class Helper
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Helper));

        #region exception handling

        /// <summary>
        /// Parse Exceptions in case of connection error
        /// </summary>
        /// <param name="exception"><see cref="System.Exception"/></param>
        /// <returns></returns>
        public static string ParseNoahConnectionException(Exception exception)
        {
            string firstLine;
            int iD;
            string type;
            string message = string.Empty;
            // The message comes only from the resource entry, formatted as "<id>: <first line>".
            // It stays empty when GetError yields no text.
            Text.GetError("tbServerConnectionProblem", out iD, out type, out firstLine, EQATECLog.Noah4ErrorLog);

            if (firstLine != null)
                message = string.Format("{0}{1}{2}", iD, ": ", firstLine);
            return message;
        }

        public static string ParseNoahNewModuleException(Exception exception)
        {
            string firstLine;
            int iD;
            string type;
            string message = string.Empty;
            Text.GetError("tbNewModuleToBeDownlaoded", out iD, out type, out firstLine, EQATECLog.Noah4ErrorLog);
            if (firstLine != null)
                message = string.Format("{0}{1}{2}", iD, ": ", firstLine);
            return message;

        }

        public static string ParseNoahConnectionException(NoahConnectException exception, ref bool update)
        {
            string message = exception.Message;
            string clientVersion;
            string serverVersion;
            string errorMessage;
            int iD;
            string type;

            int index = message.IndexOf(')');
            index++;
            message = message.Substring(index);
            message = message.Trim();
            message = message.Substring(0, message.IndexOf(','));

            string[] versions = message.Split(new char[] { '/' });
            clientVersion = versions[0];
            serverVersion = versions[1];
            if (IsServerVersionNewer(serverVersion, clientVersion))
            {
                update = true;
                Text.GetError("tbServerClientMismatch", out iD, out type, out errorMessage, EQATECLog.Noah4ErrorLog);
            }
            else
            {
                update = false;
                Text.GetError("tbServerClientMismatchServer", out iD, out type, out errorMessage, EQATECLog.Noah4ErrorLog);
            }

            int idx = clientVersion.LastIndexOf('.');
            clientVersion = clientVersion.Substring(0, idx);

            idx = serverVersion.LastIndexOf('.');
            serverVersion = serverVersion.Substring(0, idx);

            string errMessage = string.Empty;
            // The resource text is a format string that takes the server version as {0} and the
            // client version as {1}. The result reads "<id> <type>. <text>".
            errMessage = string.Format("{0} {1}. {2}", iD, type, string.Format(errorMessage, serverVersion, clientVersion));
            if (log.IsDebugEnabled)
                log.DebugFormat("Message: errorID {0}, errorMsg: {1}, clientversion: {2}, serverversion: {3}", iD, errorMessage, serverVersion, clientVersion);
            return errMessage;
        }

        public static string GetTextForProgressBar(string resNameResId)
        {
           return Text.Get(resNameResId);
        }

        public static int GetVersionNofromString(string versionNo)
        {
            int numVersionNo = 0;
            int localVersionNo = 0;

            if (versionNo == null)
                return numVersionNo;

            string[] versions = versionNo.Split(new char[] { '.' }, 4);

            int i = 0;

            foreach (string part in versions)
            {
                if (Int32.TryParse(part, out localVersionNo))
                    numVersionNo = numVersionNo * 1000 + localVersionNo;
                i++;
                if (i == 3)
                    break;
            }

            return numVersionNo;
        }


        /// <summary>
        /// Returns true if current server version is newer than client version
        /// </summary>
        /// <param name="serverVersion"></param>
        /// <param name="clientVersion"></param>
        /// <returns></returns>
        private static bool IsServerVersionNewer(string serverVersion, string clientVersion)
        {
            bool result = true;

            char[] version = { '.' };
            string[] clientversion = clientVersion.Split(version);
            string[] serverversion = serverVersion.Split(version);
            int i = 0;
            int iserver = 0;
            int iclient = 0;
            foreach (string part in serverversion)
            {
                Int32.TryParse(serverversion[i], out iserver);
                Int32.TryParse(clientversion[i], out iclient);
                if (log.IsDebugEnabled)
                    log.DebugFormat("Part: {0} Downloaded: {1} Current {2}", i, iserver, iclient);
                switch (i)
                {
                    case 0:
                        {
                            if (iserver < iclient) return false;
                            if (iserver > iclient) return true;
                            break;
                        }
                    case 1:
                        {
                            if (iserver < iclient) return false;
                            if (iserver > iclient) return true;
                            break;
                        }
                    case 2:
                        {
                            if (iserver <= iclient) return false;
                            if (iserver > iclient) return true;
                            break;
                        }
                }
                i++;
            }
            if (log.IsDebugEnabled)
                log.DebugFormat("result: {0}", result);
            return result;
        }
        #endregion

        /// <summary>
        /// Calculate age from the birthdate
        /// </summary>
        /// <param name="birthDate">Birthdate</param>
        /// <returns>Age in a number</returns>
        public static int CalculateAge(DateTime birthDate)
        {
            DateTime today = DateTime.Today;

            // The year difference is reduced by one when this year's birthday has not come yet.
            // For example, someone born on day 15 of month 8 and checked on day 14 of month 8, 24
            // years later, is 23.
            int age = today.Year - birthDate.Year;

            if (today.Month < birthDate.Month || (today.Month == birthDate.Month && today.Day < birthDate.Day))
                age--;

            return age;
        }

        /// <summary>
        /// To get the Noah error message in required format
        /// </summary>
        /// <param name="errmsg">errmsg from noah</param>
        /// <returns></returns>
        public static string GetTxtBlockFromErrorMessage(string errmsg)
        {
            // The split happens at the first '|' only, so the last element is everything after it:
            // "12|Text|more" gives "Text|more". Input without a '|' comes back whole.
            string[] errorMessage = errmsg.Split("|".ToCharArray(), 2);
            if (errorMessage.Length > 0)
            {
                return errorMessage[errorMessage.Length - 1];
            }
            return null;
        }

        /// <summary>
        /// Get the gender from the sex value of patient
        /// </summary>
        /// <param name="sex">sex of the patient</param>
        /// <returns></returns>
        public static string GetGender(short sex)
        {
            string gender = string.Empty;
            // Codes 1 and 2 map to the localized male and female labels. Code 0 and every other
            // value give an empty string.
            switch (sex)
            {
                case 0:
                    gender = string.Empty;
                    break;
                case 1:
                    gender = DefaultConfigurationData.GetResourceByName("PatientDataRes:fieldMale");
                    break;
                case 2:
                    gender = DefaultConfigurationData.GetResourceByName("PatientDataRes:fieldFemale");
                    break;
            }
            return gender;
        }

        /// <summary>
        /// To convert byte array into a string
        /// </summary>
        /// <param name="bytes">byte array</param>
        /// <returns></returns>
        public static string ByteArrayToString(byte[] bytes,int startIndex,int endIndex)
        {
            // Reads bytes from startIndex through endIndex inclusive, each taken as one character
            // code. It stops at the first zero byte, so a null-terminated fixed-width field yields
            // only its text. It returns empty when the array is shorter than startIndex.
            string name = string.Empty;
            if (bytes.Length < startIndex)
            {
                return "";
            }
            for (int i = startIndex; i <= endIndex;i++ )
            {
                char one = Convert.ToChar(bytes[i]);
                if (one == '\0')
                {
                    break;
                }
                else
                {
                    name = name + one.ToString();
                }
            }

            return name;
        }

        public static string GetFileVersion(string fileName)
        {
            // Lookup errors are logged and then rethrown, so callers still receive them.
            try
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(fileName);
                return versionInfo!=null? versionInfo.FileVersion : string.Empty;
            }
            catch (Exception ex)
            {
                log.Error("BusinessSystemControlsLibrary.Controls.MenuBarControlViewModel::GetFileVersion()" + ex);
                throw;
            }
        }

        /// <summary>
        /// To know whether the email address is valid or not
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static bool IsValidEmail(string email)
        {
            // Valid means only that MailAddress accepts the string. Any exception, including those
            // for null or empty input, gives false.
            try
            {
                MailAddress mail = new MailAddress(email);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
