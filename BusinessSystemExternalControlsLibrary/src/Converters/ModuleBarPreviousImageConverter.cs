/*
 * Converts a ButtonStateEnum into the pack URI of the left-pointing paging button icon. Disabled
 * selects the disabled image, while Enabled and every other state select the enabled image. A null
 * or non-enum value throws on unboxing, is logged, and gives null.
 */
using BusinessSystemExternalControlsLibrary.Implementation;
using System;
using System.Globalization;
using System.Windows.Data;

namespace BusinessSystemExternalControlsLibrary.Converters
{
    [ValueConversion(typeof(ButtonStateEnum), typeof(String))]
    public class ModuleBarPreviousImageConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                // Unboxing needs the boxed value to be exactly a ButtonStateEnum; anything else
                // jumps to the catch.
                ButtonStateEnum buttonState = (ButtonStateEnum)value;

                switch (buttonState)
                {
                    case ButtonStateEnum.Disabled: return "pack://application:,,,/BusinessSystemExternalControlsLibrary;component/Icons/Privevex_NOAH_paging button left disabled.png";
                    case ButtonStateEnum.Enabled: return "pack://application:,,,/BusinessSystemExternalControlsLibrary;component/Icons/Privevex_NOAH_paging button left enabled.png";
                    // Unknown states fall back to the enabled image.
                    default: return "pack://application:,,,/BusinessSystemExternalControlsLibrary;component/Icons/Privevex_NOAH_paging button left enabled.png";
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("BusinessSystemExternalControlsLibrary.Converters.ModuleBarPreviousImageConverter.Convert() " + ex);
            }

            return null;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
