/*
 * Finds a translated string inside XML resource files embedded in the executing assembly.
 * GetEmbeddedResource loads the assembly's resource set for the given culture and asks GetResxFile
 * which entry key belongs to the numeric culture code. If that entry is absent, it looks for the
 * key for code 1033 instead. The chosen entry is read as a stream and parsed as XML, and the first
 * data element whose name attribute equals the requested key supplies the trimmed text. Nothing is
 * cached, so every call rebuilds the resource manager and parses the file again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Resources;
using System.Xml.Linq;
using System.Globalization;
using System.Reflection;
using System.IO;


namespace BusinessSystemExternalControlsLibrary.Implementation
{
    public class LocaleResourceReader
    {
        public static string GetEmbeddedResource(string resourceId, int cultureId)
        {
            string sValue = "";
            // Throws for a code the runtime does not recognise, before any lookup is attempted.
            CultureInfo cultureInfo = new CultureInfo(cultureId);
            Assembly resources = System.Reflection.Assembly.GetExecutingAssembly();
            // The base name is the assembly's simple name plus ".g", and the set's keys are
            // compared against the paths returned by GetResxFile.
            string resourceName = resources.GetName().Name + ".g";
            ResourceManager resourceManager = new ResourceManager(resourceName, resources);
            // Both flags are true, so the set is loaded if needed and parent cultures are tried,
            // which yields a set even when no satellite exists for this culture.
            ResourceSet resourceSet = resourceManager.GetResourceSet(cultureInfo, true, true);
            string resXFile = GetResxFile(cultureId);
            Stream stream = null;
            foreach (DictionaryEntry resource in resourceSet)
            {
                // Keys are compared by exact, case-sensitive equality, so the lower-case paths in
                // GetResxFile must match the stored keys character for character. The loop does
                // not stop at a match.
                if (resource.Key.ToString() == resXFile)
                {
                    stream = (Stream)resource.Value;
                }
            }

            // otherwise fall back on default english
            if (stream == null)
            {
                // For example, code 1028 gives the zh-tw path; if no entry has that key, the en-us
                // path for 1033 is searched in the same set.
                resXFile = GetResxFile(1033);
                foreach (DictionaryEntry resource in resourceSet)
                {
                    if (resource.Key.ToString() == resXFile)
                    {
                        stream = (Stream)resource.Value;
                    }
                }
            }

            using (StreamReader reader = new StreamReader(stream))
            {
                string content = reader.ReadToEnd();
                XDocument xDoc = XDocument.Parse(content);
                // Only elements named data that carry a name attribute equal to resourceId match;
                // other elements and data elements without a name are skipped.
                List<XElement> dataElements = xDoc.Descendants("data").Where(e => e.Attribute("name") != null && e.Attribute("name").Value == resourceId).ToList();

                if (dataElements.Count > 0)
                {
                    // When several data elements share the key, the first one in document order
                    // wins.
                    XElement dataElement = dataElements.First();
                    if (dataElement != null)
                    {
                        // The text of the nested value child is used when present, otherwise all text
                        // under the element, and Trim removes the surrounding whitespace and line breaks.
                        XElement valueElement = dataElement.Element("value");
                        sValue = (valueElement != null ? valueElement.Value : dataElement.Value).Trim();
                        return sValue;
                    }
                }
            }

            // Reached when no data element matches, returning the empty string assigned at the
            // start.
            return sValue;
        }

        /// <summary>
        /// Maps a culture code to a resource entry path; any code not listed falls to the default
        /// and gets the culture-neutral localeresources.resx.
        /// </summary>
        private static string GetResxFile(int cultureId)
        {
            string result;
            switch (cultureId)
            {
                case 1028:
                    result = "localeresources/localeresources.zh-tw.resx";
                    break;
                // All codes in this group share the neutral file rather than a culture-specific
                // one.
                case 1029:
                case 1032:
                case 1037:
                case 1039:
                case 1047:
                case 1048:
                case 1050:
                case 1052:
                case 1054:
                case 1056:
                case 1057:
                case 1058:
                case 1059:
                case 1060:
                case 1061:
                case 1062:
                    result = "localeresources/localeresources.resx";
                    break;
                case 1030:
                    result = "localeresources/localeresources.da-dk.resx";
                    break;
                // Several codes can share one file; for example, 2055 also resolves to the de-de
                // path.
                case 1031:
                case 2055:
                    result = "localeresources/localeresources.de-de.resx";
                    break;
                case 1033:
                    result = "localeresources/localeresources.en-us.resx";
                    break;
                case 1034:
                case 3082:
                    result = "localeresources/localeresources.es-es.resx";
                    break;
                case 1035:
                    result = "localeresources/localeresources.fi-fi.resx";
                    break;
                case 1036:
                // Codes 3084 and 4108 reuse the fr-fr file just like 1036.
                case 3084:
                case 4108:
                    result = "localeresources/localeresources.fr-fr.resx";
                    break;
                case 1038:
                    result = "localeresources/localeresources.hu-hu.resx";
                    break;
                case 1040:
                case 2064:
                    result = "localeresources/localeresources.it-it.resx";
                    break;
                case 1041:
                    result = "localeresources/localeresources.ja-jp.resx";
                    break;
                case 1042:
                    result = "localeresources/localeresources.ko-kr.resx";
                    break;
                case 1043:
                    result = "localeresources/localeresources.nl-nl.resx";
                    break;
                case 1044:
                    result = "localeresources/localeresources.nb-no.resx";
                    break;
                case 1045:
                    result = "localeresources/localeresources.pl-pl.resx";
                    break;
                case 1046:
                case 2070:
                    result = "localeresources/localeresources.pt-pt.resx";
                    break;
                case 1049:
                    result = "localeresources/localeresources.ru-ru.resx";
                    break;
                case 1051:
                    result = "localeresources/localeresources.sk-sk.resx";
                    break;
                case 1053:
                    result = "localeresources/localeresources.sv-se.resx";
                    break;
                case 1055:
                    result = "localeresources/localeresources.tr-tr.resx";
                    break;
                case 1063:
                    result = "localeresources/localeresources.lt-lt.resx";
                    break;
                case 2052:
                    result = "localeresources/localeresources.zh-cn.resx";
                    break;
                case 3081:
                    result = "localeresources/localeresources.en-au.resx";
                    break;
                case 5129:
                    result = "localeresources/localeresources.en-nz.resx";
                    break;
                case 4105:
                    result = "localeresources/localeresources.en-ca.resx";
                    break;
                case 2057:
                    result = "localeresources/localeresources.en-gb.resx";
                    break;
                default:
                    result = "localeresources/localeresources.resx";
                    break;
            }
            return result;
        }
    }
}
