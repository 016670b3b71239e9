// Stand-in for WPFLocalizeExtension 1.x (the localisation library; not served here), with only the
// members the project calls. A text is looked up in the embedded .resources named after its
// dictionary, in the loaded assemblies (or in the one assembly named, loaded by its name when it isn't
// loaded yet), for the dictionary's culture.
namespace WPFLocalizeExtension.Engine
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Resources;

    public class LocalizeDictionary
    {
        private static readonly LocalizeDictionary instance = new LocalizeDictionary();

        private LocalizeDictionary()
        {
            Culture = CultureInfo.CurrentUICulture;
        }

        public static LocalizeDictionary Instance
        {
            get { return instance; }
        }

        public CultureInfo Culture { get; set; }

        /// <summary>
        /// The value of resourceKey in the resources "resourceDictionary" of the assembly named
        /// resourceAssembly (any loaded assembly when it is empty; the named one is loaded when it isn't
        /// yet); null when there is none.
        /// </summary>
        public object GetLocalizedObject(string resourceAssembly, string resourceDictionary, string resourceKey, CultureInfo cultureToUse)
        {
            if (string.IsNullOrEmpty(resourceKey))
            {
                return null;
            }
            string suffix = "." + resourceDictionary + ".resources";
            IEnumerable<Assembly> assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
            if (!string.IsNullOrEmpty(resourceAssembly) && !assemblies.Any(a => a.GetName().Name == resourceAssembly))
            {
                assemblies = new[] { Assembly.Load(resourceAssembly) };
            }
            foreach (Assembly assembly in assemblies)
            {
                if (assembly.IsDynamic || (!string.IsNullOrEmpty(resourceAssembly) && assembly.GetName().Name != resourceAssembly))
                {
                    continue;
                }
                foreach (string name in assembly.GetManifestResourceNames())
                {
                    if (name.EndsWith(suffix))
                    {
                        ResourceManager resources = new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly);
                        object value = resources.GetObject(resourceKey, cultureToUse);
                        if (value != null)
                        {
                            return value;
                        }
                    }
                }
            }
            return null;
        }
    }
}

namespace WPFLocalizeExtension.Extensions
{
    using WPFLocalizeExtension.Engine;

    public class LocTextExtension
    {
        /// <summary>"Assembly:Dictionary:Key" or "Dictionary:Key".</summary>
        public string ResourceIdentifierKey { get; set; }

        /// <summary>The text of ResourceIdentifierKey in the current culture; empty when there is none.</summary>
        public void ResolveLocalizedValue(out string resolvedValue)
        {
            string[] parts = (ResourceIdentifierKey ?? string.Empty).Split(':');
            string assembly = parts.Length > 2 ? parts[0] : null;
            string dictionary = parts.Length > 1 ? parts[parts.Length - 2] : string.Empty;
            object value = LocalizeDictionary.Instance.GetLocalizedObject(assembly, dictionary, parts[parts.Length - 1], LocalizeDictionary.Instance.Culture);
            resolvedValue = value as string ?? string.Empty;
        }
    }
}
