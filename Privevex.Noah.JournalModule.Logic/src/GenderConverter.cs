/*
 * Turns a gender code into a localized label for WPF data binding. A boxed short 0 gives the male
 * resource text and 1 gives the female text. Any other value gives an empty string, as does a null
 * or a value of another boxed type. The method name is debug-logged on entry and again on exit.
 * Unexpected exceptions are logged as fatal and rethrown. Converting back always yields null.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using log4net;

namespace Privevex.Noah.JournalModule.Logic
{
    /// <summary>
    /// 性別変換クラス
    /// </summary>
    [ValueConversion(typeof(System.Int16), typeof(string))]
    public class GenderConverter : IValueConverter
    {
        #region IValueConverter メンバ

        /// <summary>
        /// Convert処理
        /// </summary>
        /// <param name="value">入力値</param>
        /// <param name="targetType">出力型</param>
        /// <param name="parameter">パラメータ</param>
        /// <param name="culture">カルチャー</param>
        /// <returns>変換結果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (log.log.IsDebugEnabled) log.log.DebugFormat(MethodBase.GetCurrentMethod().Name);

                short sex;

                // 型変換
                try
                {
                    // Unboxing needs exactly a boxed Int16, so a boxed int 0 or a null throws here
                    // and falls to the catch.
                    sex = (short)value;
                }
                catch
                {
                    // -1 matches no case below, so bad input ends as an empty string.
                    sex = -1;
                }

                // 変数初期化
                var retSex = string.Empty;

                // 性別判定
                switch (sex)
                {
                    case 0:
                        // The resource text follows the resource culture, because the culture
                        // argument is not used.
                        retSex = i18n.Resources.Journal.Male;
                        break;
                    case 1:
                        retSex = i18n.Resources.Journal.Female;
                        break;
                    default:
                        retSex = string.Empty;
                        break;
                }

                return retSex;
            }
            catch (Exception ex)
            {
                log.log.Fatal(ex);
                // A bare throw keeps the original stack trace after the fatal log entry.
                throw;
            }
            finally
            {
                if (log.log.IsDebugEnabled) log.log.DebugFormat(MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// ConvertBack処理（未使用）
        /// </summary>
        /// <param name="value">入力値</param>
        /// <param name="targetType">出力型</param>
        /// <param name="parameter">パラメータ</param>
        /// <param name="culture">カルチャー</param>
        /// <returns>null</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings that write back get null whatever the label was.
            return null;
        }

        #endregion
    }
}
