/*
 * Turns a module assembly path into a localized module description read from that assembly's
 * embedded resources. Convert builds a key from the LCID of the current LocalizeDictionary culture
 * and looks it up in a cache keyed by file name. On a miss it calls LoadModuleDescription, which
 * loads the assembly and reads the string through its static ResourceManager property. The key is
 * passed only through the resourceKey field, so Convert must set it before LoadModuleDescription
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Data;

using Privevex.Noah.BusinessAPI;

using WPFLocalizeExtension.Engine;
using BusinessSystemExternalControlsLibrary.Implementation;

namespace BusinessSystemExternalControlsLibrary.Converters
{
    [ValueConversion(typeof(String), typeof(String))]
    public class ModuleDescriptionConverter : IValueConverter
    {
        const String ResourceManagerName = "ResourceManager";

        const String ResourceFileExtension = ".resources";

        const BindingFlags ResourceBindingFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Shared instance state: Convert writes it before each lookup and LoadModuleDescription
        /// reads it.
        /// </summary>
        private String resourceKey;
        private String resourceDictionary = "Properties.Resources";
        private String assemblyExtension = ".exe";

        /// <summary>
        /// Per-instance cache mapping a file name, without folder or .exe, to the descriptions
        /// found so far, one entry per culture key.
        /// </summary>
        Dictionary<String, List<ModuleDescription>> _moduleTranslationDict = new Dictionary<String, List<ModuleDescription>>();

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return null;

                String moduleAssemblyFile = value.ToString();

                if (String.IsNullOrEmpty(moduleAssemblyFile))
                    return null;

                if (moduleAssemblyFile.EndsWith(".dll") || moduleAssemblyFile.EndsWith(".DLL"))
                    return null;

                resourceKey = "moduleDescription";

                String lcid = LocalizeDictionary.Instance.Culture.LCID.ToString();

                // For a culture with LCID 1033 the key becomes moduleDescription1033.
                resourceKey += lcid;

                // LastIndexOf gives -1 when there is no backslash, so adding 1 starts the name at
                // 0; for C:\Mods\Foo.exe the index is 8, which gives Foo.exe and then Foo.
                Int32 lastBackSlashIndex = moduleAssemblyFile.LastIndexOf("\\") + 1;

                String dictionaryName = moduleAssemblyFile.Substring(lastBackSlashIndex, moduleAssemblyFile.Length - lastBackSlashIndex);

                // Only a lowercase .exe is removed; any other extension stays part of the cache
                // key.
                dictionaryName = (dictionaryName.EndsWith(assemblyExtension)) ? dictionaryName.Substring(0, dictionaryName.Length - assemblyExtension.Length) : dictionaryName;

                if (_moduleTranslationDict.ContainsKey(dictionaryName))
                {
                    List<ModuleDescription> moduleTranslationList = _moduleTranslationDict[dictionaryName];

                    var translationModule = moduleTranslationList.Find(x => x.ID == resourceKey);

                    if (translationModule != null)
                        return translationModule.Value;
                    else
                    {
                        // The module is known but not for this culture, so the assembly is read
                        // again; an empty result is not cached, so the read repeats on later
                        // calls.
                        var moduleDesc = LoadModuleDescription(moduleAssemblyFile);

                        if (!String.IsNullOrEmpty(moduleDesc))
                            moduleTranslationList.Add(new ModuleDescription() { ID = resourceKey, Value = moduleDesc });

                        return moduleDesc;
                    }
                }
                else
                {
                    // First time this module is seen: the result is cached even when empty, so
                    // later calls for this culture return it without reloading the assembly.
                    var moduleDesc = LoadModuleDescription(moduleAssemblyFile);

                    ModuleDescription moduleDescription = new ModuleDescription() { ID = resourceKey, Value = moduleDesc };

                    List<ModuleDescription> newModTransList = new List<ModuleDescription>();

                    newModTransList.Add(moduleDescription);

                    _moduleTranslationDict.Add(dictionaryName, newModTransList);

                    return moduleDesc;
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("BusinessSystemExternalControlsLibrary.Converters.ModuleDescriptionConverter.Convert() " + ex);
            }

            // Reached only after a logged exception, so callers see an empty string rather than
            // null.
            return String.Empty;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Finds the first manifest resource that starts with the assembly name plus a dot and ends
        /// with .Properties.Resources.resources. It strips .resources to get a type name such as
        /// Foo.Properties.Resources, then invokes that type's static ResourceManager getter by
        /// reflection.
        /// </summary>
        String LoadModuleDescription(String moduleAssemblyFile)
        {
            String assemblyResourceName = null;

            String assemblyName = null;

            String postFix = "." + resourceDictionary + ResourceFileExtension;

            Assembly moduleAssemlby = Assembly.LoadFrom(moduleAssemblyFile);

            assemblyName = moduleAssemlby.GetName().Name;

            String[] resourceNames = moduleAssemlby.GetManifestResourceNames();

            for (Int32 i = 0; i < resourceNames.Length; ++i)
            {
                if (resourceNames[i].StartsWith(assemblyName + ".") && resourceNames[i].EndsWith(postFix))
                {
                    assemblyResourceName = resourceNames[i];
                    break;
                }
            }

            // An assembly without such a resource gives an empty description.
            if (assemblyResourceName == null)
                return String.Empty;

            assemblyResourceName = assemblyResourceName.Substring(0, assemblyResourceName.Length - ResourceFileExtension.Length);

            PropertyInfo RMPropertyInfo = moduleAssemlby.GetType(assemblyResourceName).GetProperty(ResourceManagerName, ResourceBindingFlags);

            MethodInfo methodInfo = RMPropertyInfo.GetGetMethod(true);

            Object result = methodInfo.Invoke(null, null);

            ResourceManager manager = (ResourceManager)result;

            // The culture is carried by the LCID inside resourceKey, so the string is read with
            // the invariant culture rather than the current one.
            return manager.GetString(resourceKey, CultureInfo.InvariantCulture);
        }
    }


    class ModuleDescription
    {
        public String ID { get; set; }
        public String Value { get; set; }
    }
}
