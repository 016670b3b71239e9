/*
 * Binding converter that chooses a journal icon pack URI from an Actions collection. Convert
 * filters the actions to data type code 256 through GetJournalAction. It then picks an icon from
 * whether any such action exists and whether the first one was created before today. Null input,
 * or an exception that is logged, gives null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using Privevex.Noah.BusinessAPI;

using Action = Privevex.Noah.BusinessAPI.Action;

namespace BusinessSystemExternalControlsLibrary.Converters
{
    [ValueConversion(typeof(object), typeof(String))]
    public class JournalModuleImageConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            try
            {
                List<Action> journalActions = GetJournalAction(value);

                if (journalActions.Count > 0)
                {
                    // Compares calendar dates only, so an action created yesterday at 23:59 counts
                    // as earlier, while one created today at 00:01 does not.
                    Boolean isAccessed = journalActions.First().CreateDate.Date < DateTime.Now.Date;

                    // An earlier day gives the view icon and the same day gives the plain journal
                    // icon; with no matching action, the else branch gives the add-entry icon.
                    return (isAccessed) ? "pack://application:,,,/BusinessSystemExternalControlsLibrary;component/Icons/Noah_journal_view.png" : "pack://application:,,,/BusinessSystemExternalControlsLibrary;component/Icons/Noah_journal.png";
                }
                else
                    return "pack://application:,,,/BusinessSystemExternalControlsLibrary;component/Icons/Noah_add-journal-entry.png";
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("BusinessSystemExternalControlsLibrary.Converters.JournalModuleImageConverter.Convert: " + ex);
            }
            return null;
        }

        private List<Action> GetJournalAction(Object value)
        {
            Actions actions = value as Actions;

            return actions.Select(action => new { action, dt = action.DataType.Code }).Where(a => a.dt == 256).Select(a => a.action).ToList();
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
