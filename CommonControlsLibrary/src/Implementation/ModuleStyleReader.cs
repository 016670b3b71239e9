/*
 * Loads the module assembly named by the module's LogoDLLPath and reads optional style values from
 * its embedded Properties.Resources table. Those values become brushes, colors and a font size on
 * a PatientManagerStyleProperties object. GetResourceManager finds the matching manifest resource,
 * loads the generated resource type and invokes its static ResourceManager getter. ReadStyle then
 * looks up six fixed keys with the invariant culture. Each Get helper returns the supplied
 * application-resource default when the value is null or empty, and otherwise parses it with
 * BrushConverter. Any failure is logged and stops reading, so properties after the failing one
 * keep their previous values.
 */
using System;
using System.Reflection;
using PRIVEVEX.Noah.CommonUtil;
using System.Windows.Media;
using Privevex.Noah.BusinessAPI;
using System.Windows;
using System.Windows.Threading;
using System.Resources;
using CommonControlsLibrary.Model;
using System.Globalization;

namespace CommonControlsLibrary.Implementation
{
    public class ModuleStyleReader
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ModuleStyleReader));

        private string resourceDictionary = "Properties.Resources";
        private const string ResourceManagerName = "ResourceManager";
        private const string ResourceFileExtension = ".resources";
        private const BindingFlags ResourceBindingFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;

        private const string WINDOW_BACKGROUND = "windowBackgroundColor";
        private const string HIGHLIGHTED_PATIENT_COLOR = "highlightedPatientColor";
        private const string SELECTED_PATIENT_COLOR = "selectedPatientColor";
        private const string STATUS_BAR_COLOR = "statusBarBackgroundColor";
        private const string FONT_SIZE = "fontSize";
        private const string FONT_COLOR = "fontColor";

        /// <summary>
        /// Holds the manager of the most recently read module. It is replaced on each ReadStyle
        /// call that passes the path checks.
        /// </summary>
        private ResourceManager _resourceManager;

        #region Resource Reader
        private ResourceManager GetResourceManager(string moduleAssemblyFile)
        {
            Assembly moduleAssembly;
            String resourceName = null;
            string moduleName = null;
            // For an assembly named Mod, a resource such as "Mod.Properties.Resources.resources"
            // matches. The first match in manifest order wins.
            string expSuffix = "." + resourceDictionary + ResourceFileExtension;

            moduleAssembly = Assembly.LoadFrom(moduleAssemblyFile);
            // determine module name

            moduleName = moduleAssembly.GetName().Name;
            // determine resource to use

            string[] resourceNames = moduleAssembly.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; i++)
            {
                if (resourceNames[i].StartsWith(moduleName + ".") && resourceNames[i].EndsWith(expSuffix))
                {
                    resourceName = resourceNames[i];
                    break;
                }
            }
            if (resourceName == null)
            {
                // A module without such a resource yields null. ReadStyle then ends in its catch
                // block and sets no style values.
                return null;
            }
            // access resource

            resourceName = (resourceName.Substring(0, resourceName.Length - ResourceFileExtension.Length));
            Type resourceType = moduleAssembly.GetType(resourceName);
            PropertyInfo resourceMgr = resourceType.GetProperty(ResourceManagerName, ResourceBindingFlags);
            // GetGetMethod(true) returns the getter whether it is public or not. The property is
            // static, so Invoke gets a null target.
            MethodInfo mgrGetter = resourceMgr.GetGetMethod(true);

            return (ResourceManager)mgrGetter.Invoke(null, null);
        }
        #endregion

        #region Reading resource value
        private LinearGradientBrush GetLinearGradientBrush(string resourceValue, LinearGradientBrush defaultLinearGradientBrush)
        {
            LinearGradientBrush linearBrush;

            if (string.IsNullOrEmpty(resourceValue))
                return defaultLinearGradientBrush;

            else
            {
                BrushConverter converter = new BrushConverter();
                GradientStopCollection gradCollection = new GradientStopCollection();

                // The resource color becomes the top stop and WhiteSmoke the bottom stop. With the
                // axis running from (0.5,0) to (0.5,1), the brush fades from the resource color
                // down to WhiteSmoke.
                GradientStop gradStop = new GradientStop(((SolidColorBrush)converter.ConvertFromString(resourceValue)).Color, 0.0);
                gradCollection.Add(gradStop);
                gradStop = new GradientStop(Colors.WhiteSmoke, 1.0);
                gradCollection.Add(gradStop);

                linearBrush = new LinearGradientBrush(gradCollection);
                linearBrush.StartPoint = new Point(0.5, 0);
                linearBrush.EndPoint = new Point(0.5, 1);
            }

            return linearBrush;
        }

        private SolidColorBrush GetSolidColorBrush(string resourceValue, SolidColorBrush defaultSolidColorBrush)
        {
            if (string.IsNullOrEmpty(resourceValue))
                return defaultSolidColorBrush;
            else
            {
                BrushConverter converter = new BrushConverter();
                return converter.ConvertFromString(resourceValue) as SolidColorBrush;
            }
        }

        private Color GetColor(string resourceValue, Color defaultColor)
        {
            // Unlike the other helpers, the default is passed through the same parse:
            // Colors.Orange is turned into its hex string and converted back.
            if (string.IsNullOrEmpty(resourceValue))
                resourceValue = defaultColor.ToString();

            BrushConverter converter = new BrushConverter();
            SolidColorBrush brushColor = converter.ConvertFromString(resourceValue) as SolidColorBrush;
            return brushColor.Color;
        }

        private double GetFontSize(string resourceValue, double defaultFontSize)
        {
            if (string.IsNullOrEmpty(resourceValue))
                return defaultFontSize;

            // Parsed with the invariant culture, so the resource must use '.' as the decimal
            // separator, as in "13.5".
            return Convert.ToDouble(resourceValue, CultureInfo.InvariantCulture);
        }

        private Brush GetFontColor(string resourceValue, SolidColorBrush defaultFontColor)
        {
            if (string.IsNullOrEmpty(resourceValue))
                return defaultFontColor;

            BrushConverter converter = new BrushConverter();
            return converter.ConvertFromString(resourceValue) as SolidColorBrush;
        }
        
        #endregion


        /// <summary>
        /// Reads the style resources from the module.
        /// To be called on loading the module only.
        /// </summary>
        /// <param name="module"></param>
        public void ReadStyle(Privevex.Noah.BusinessAPI.Module module, PatientManagerStyleProperties styleProperties)
        {
            try
            {
                // Only paths ending in ".dll" or ".DLL" are read. Other cases, such as ".Dll",
                // return without touching styleProperties.
                if (module == null)
                    return;

                string moduleAssemblyFile = module.LogoDLLPath;

                if (string.IsNullOrEmpty(moduleAssemblyFile))
                    return;
                else if (!(moduleAssemblyFile.EndsWith(".dll") || moduleAssemblyFile.EndsWith(".DLL")))
                    return;

                #region Read Resources

                _resourceManager = GetResourceManager(moduleAssemblyFile);

                string resourceValue = _resourceManager.GetString(WINDOW_BACKGROUND, CultureInfo.InvariantCulture);
                styleProperties.WindowsBackground = GetLinearGradientBrush(resourceValue, System.Windows.Application.Current.Resources["ListViewBackgroundGradientBrush"] as System.Windows.Media.LinearGradientBrush);

                resourceValue = _resourceManager.GetString(HIGHLIGHTED_PATIENT_COLOR, CultureInfo.InvariantCulture);
                styleProperties.HighlighedPatient = GetSolidColorBrush(resourceValue, Application.Current.Resources["_White"] as SolidColorBrush);

                resourceValue = _resourceManager.GetString(SELECTED_PATIENT_COLOR, CultureInfo.InvariantCulture);
                styleProperties.SelectedPatientBackgroundGradient = GetColor(resourceValue, Colors.Orange);

                resourceValue = _resourceManager.GetString(STATUS_BAR_COLOR, CultureInfo.InvariantCulture);
                styleProperties.StatusBarBackgroundGradient = GetLinearGradientBrush(resourceValue, System.Windows.Application.Current.Resources["StatusBarBackgroundGradientBrush"] as System.Windows.Media.LinearGradientBrush);

                resourceValue = _resourceManager.GetString(FONT_SIZE, CultureInfo.InvariantCulture);
                // The FontSize12 application resource is unboxed directly, so it must exist as a
                // double. Otherwise the catch below logs the error, and FontColor keeps its
                // previous value.
                styleProperties.FontSize = GetFontSize(resourceValue, (double)System.Windows.Application.Current.Resources["FontSize12"]);

                resourceValue = _resourceManager.GetString(FONT_COLOR, CultureInfo.InvariantCulture);
                styleProperties.FontColor = GetFontColor(resourceValue, System.Windows.Application.Current.Resources["_DarkBlue"] as SolidColorBrush);
                #endregion
            }
            catch (Exception ex)
            {
                log.Error("CommonControlsLibrary.Implementation.ModuleStyleReader.ReadStyle() " + ex);
            }
        }
    }
}
