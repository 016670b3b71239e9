/*
 * Looks up localized strings through WPFLocalizeExtension's LocTextExtension by building a
 * resource key and resolving it, logging through log4net and returning an empty string or false
 * when resolution throws. The two GetResourceByName overloads share one static extension instance
 * and differ only in key format. GetError2 uses its own instance and splits the resolved text into
 * a numeric ID, a title and a message.
 */
using System;
using WPFLocalizeExtension.Extensions;
using System.Runtime.CompilerServices;

namespace Privevex.Noah.JournalModule.Logic
{
    public class getJournalResources
    {
        /// <summary>
        /// Both GetResourceByName overloads reuse this one instance, setting its key just before
        /// each resolve.
        /// </summary>
        static LocTextExtension lExtension = new LocTextExtension();

        /// <summary>
        /// 指定されたFieldIDのリソースを読み込む
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetResourceByName(string fieldID)
        {
            string tmpWord;
            string word;

            try
            {
                // For example, fieldID "Save" gives the key "$Resources:Save".
                lExtension.ResourceIdentifierKey = "$Resources:" + fieldID;

                lExtension.ResolveLocalizedValue(out tmpWord);
                word = tmpWord;
            }
            catch (Exception e)
            {
                log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType).Error("Failed at GetResourceByName2()" + e);
                return string.Empty;
            }

            return word;
        }

        /// <summary>
        /// 指定されたdllでリソースを開く場合は第１引数にdll名を指定する
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetResourceByName(string dllRes, string fieldID)
        {
            string tmpWord;
            string word;

            try
            {
                // For example, dllRes "Journal" and fieldID "Title" give the key
                // "Journal_dic:Title".
                lExtension.ResourceIdentifierKey = dllRes + "_dic:" + fieldID;

                lExtension.ResolveLocalizedValue(out tmpWord);
                word = tmpWord;
            }
            catch (Exception e)
            {
                log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType).Error("Failed at GetResourceByName2()" + e);
                return string.Empty;
            }

            return word;
        }

        /// <summary>
        /// リソース文字列をIDと分割して返す
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetError2(string ResID, out int ErrorID, out string Titel, out string Msg)
        {
            WPFLocalizeExtension.Extensions.LocTextExtension lExtension = new LocTextExtension();
            ErrorID = 0;
            Titel = "";
            Msg = "";

            try
            {
                lExtension.ResourceIdentifierKey = "$Resources:" + ResID;
                string tmpWord = "";
                lExtension.ResolveLocalizedValue(out tmpWord);

                char[] delimiters = new char[] { ' ' };
                // An empty trim array trims leading whitespace; the split stops at the first
                // space, so "102 Save failed|Disk full" gives "102" and "Save failed|Disk full".
                string[] strarry = tmpWord.TrimStart(new char[] { }).Split(delimiters, 2);

                if (strarry.Length >= 2)
                {
                    // A non-numeric first token throws FormatException, which the catch below
                    // turns into false.
                    ErrorID = Convert.ToInt32(strarry[0]);

                    delimiters[0] = '|';
                    // The rest splits at the first '|' into title and message; with no '|' it all
                    // becomes the title and Msg stays empty.
                    strarry = strarry[1].Split(delimiters, 2);

                    Titel = strarry[0].Trim();
                    if (strarry.Length >= 2)
                    {
                        Msg = strarry[1];
                        Msg = Msg.Trim();
                    }
                }
                else
                {
                    // Text without a space has no ID and title, so it is rejected.
                    log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType).ErrorFormat("Failed at GetError2() invalid resource: {0}", lExtension.ResourceIdentifierKey);
                    return false;
                }
            }
            catch (Exception e)
            {
                log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType).Error("Failed at GetError2()" + e);
                return false;
            }

            return true;
        }
    }
}
