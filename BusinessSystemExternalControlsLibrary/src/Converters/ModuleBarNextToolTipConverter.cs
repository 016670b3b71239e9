/*
 * Multi-value converter that gives a paging button its tooltip from the ButtonStateEnum in
 * values[0] and a direction string passed as the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using BusinessSystemExternalControlsLibrary.Implementation;

namespace BusinessSystemExternalControlsLibrary.Converters
{
    [ValueConversion(typeof(ButtonStateEnum), typeof(String))]
    public class ModuleBarNextToolTipConverter : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                // A null or non-enum first value throws on unboxing, is logged, and gives null.
                ButtonStateEnum buttonState = (ButtonStateEnum)values[0];
                

                // A disabled button gets no tooltip.
                if (buttonState == ButtonStateEnum.Disabled)
                    return null;

                var strParameter = parameter as String;
                // Only the exact string "Next" selects the cmdNext text; any other parameter,
                // including null or "next", selects cmdPrevious.
                return strParameter == "Next" ? DefaultConfigurationData.GetEmbeddedResourceByName("cmdNext") : DefaultConfigurationData.GetEmbeddedResourceByName("cmdPrevious");
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("BusinessSystemExternalControlsLibrary.Converters.ModuleBarPreviousImageConverter.Convert() " + ex);
            }

            return null;
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
