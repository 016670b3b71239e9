/*
 * Chooses the WPF Stretch mode for a module image from the module's file path. For an existing
 * DLL, BitmapExtractor probes for the LOGO004 bitmap: when none is found the image is stretched
 * Uniform, otherwise None. Existing non-DLL files get None, and null, non-string or missing paths
 * give null.
 */
using ExtractBitmap;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;

namespace BusinessSystemExternalControlsLibrary.Converters
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class ModuleImageStretchConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                try
                {
                    String path = null;

                    if (value is String)
                        path = value.ToString();

                    // A non-string value leaves path null, and File.Exists(null) is false, so such
                    // input returns null here.
                    if (!File.Exists(path))
                        return null;

                    Stretch stretch = Stretch.None;

                    if (path != null && (path.EndsWith(".dll") || path.EndsWith(".DLL")))
                    {
                        Bitmap bitmap = BitmapExtractor.BitmapExtractorClass.GetBitmap(path, new[] { "LOGO004" });

                        // A found bitmap only serves as a presence test, so it is disposed at
                        // once.
                        if (bitmap == null)
                            stretch = Stretch.Uniform;
                        else
                            bitmap.Dispose();

                        return stretch;
                    }

                    return stretch;
                }
                catch (Exception ex)
                {
                    log4net.l.log.Error("BusinessSystemExternalControlsLibrary.Converters.ModuleImageStretchConverter.Convert() " + ex);
                }
            }

            return null;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
