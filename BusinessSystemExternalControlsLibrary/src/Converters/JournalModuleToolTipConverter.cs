/*
 * Multi-value converter that picks the journal button tooltip text through
 * DefaultConfigurationData.GetEmbeddedResourceByName. Only values[0] is used. It is filtered to
 * actions with data type code 256, and the first match decides between the view text and the add
 * text. Exceptions are logged and give null; ConvertBack is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using BusinessSystemExternalControlsLibrary.Implementation;

using Privevex.Noah.BusinessAPI;

using Action = Privevex.Noah.BusinessAPI.Action;

namespace BusinessSystemExternalControlsLibrary.Converters
{
    [ValueConversion(typeof(Action), typeof(String))]
    public class JournalModuleToolTipConverter : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                // There is no null check before this call, so a null or non-Actions first value
                // ends in the catch and the tooltip becomes null.
                List<Action> journalActions = GetJournalAction(values[0]);

                if (journalActions.Count > 0)
                {
                    Boolean isAccessed = journalActions.First().CreateDate.Date < DateTime.Now.Date;

                    // A match created before today gives the view text; a match created today
                    // gives the add text, which is the same text used when nothing matches.
                    return (isAccessed) ? DefaultConfigurationData.GetEmbeddedResourceByName("ViewThisJournalEntry") : DefaultConfigurationData.GetEmbeddedResourceByName("AddAJournalEntry");
                }
                else
                    return DefaultConfigurationData.GetEmbeddedResourceByName("AddAJournalEntry");
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("BusinessSystemExternalControlsLibrary.Converters.JournalModuleToolTipConverter.Convert: " + ex);
            }
            return null;
        }

        private List<Action> GetJournalAction(Object value)
        {
            Actions actions = value as Actions;

            return actions.Select(action => new { action, dt = action.DataType.Code }).Where(a => a.dt == 256).Select(a => a.action).ToList();
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
