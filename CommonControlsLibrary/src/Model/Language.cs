/*
 * Finds which UI languages are installed by looking for a locale resource DLL in culture-named
 * subfolders next to the executing assembly, and exposes them as checkable Language items sorted
 * by display name. Display names come from language resources keyed by locale ID, with the
 * culture's English name as the fallback. A separate fixed list pairs region names with locale
 * IDs. LanguageComparer supplies the name ordering used for the installed list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Implementation;

namespace CommonControlsLibrary.Model
{
  /// <summary>
  /// Bindable item in which only IsChecked raises change notification. ID holds a locale ID
  /// (CultureInfo.LCID) and Name holds the display text.
  /// </summary>
  public class Language : ViewModelBase
  {
    private bool _isChecked;

    public int ID { get; set; }

    public string Name { get; set; }

    public bool IsChecked
    {
      get { return _isChecked; }
      set
      {
        if (_isChecked != value)
        {
          _isChecked = value;
          OnPropertyChanged("IsChecked");
        }
      }
    }
  }
  /// <summary>
  /// Builds and caches the installed language list the first time Languages is read.
  /// </summary>
  public class LanguageSettings
  {
    private List<Language> _languages;
    /// <summary>
    /// A subfolder counts as an installed language only if it contains a file with this name.
    /// </summary>
    private string _fileName = "Noah4LocaleResource.resources.dll";
    /// <summary>
    /// The getter builds the list lazily when it is null, so assigning null makes the next read
    /// rescan the disk. An empty result is cached and is not retried.
    /// </summary>
    public List<Language> Languages
    {
      get
      {
        if (_languages == null)
          GetInstalledLanguages();
        return _languages;
      }
      set
      {
        if (_languages != value)
        {
          _languages = value;
        }
      }
    }

    /// <summary>
    /// Clears and refills _languages in place, so a list obtained earlier from the getter sees the
    /// new contents.
    /// </summary>
    private void GetInstalledLanguages()
    {
      try
      {
        if (_languages == null)
          _languages = new List<Language>();
        _languages.Clear();

        // Scans the immediate subfolders of the folder holding the executing assembly, not the
        // process's current directory.
        string currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        var di = new DirectoryInfo(currentDirectory);

        foreach (DirectoryInfo localeDir in di.GetDirectories())
        {
          if (!File.Exists(Path.Combine(localeDir.FullName, _fileName))) continue;

          // The folder name must be a culture name; for example, a folder "de-DE" gives LCID 1031
          // and the German resource text. A name that CultureInfo does not recognize throws, and
          // the catch below then ends the scan, keeping the entries added so far, unsorted.
          var cultureInfo = new CultureInfo(localeDir.Name);
          _languages.Add(new Language
          {
            ID = cultureInfo.LCID,
            Name = GetTranslatedText(cultureInfo)
          });
        }

        // Sorted by translated display name, not by folder name or ID.
        _languages.Sort(new LanguageComparer());
      }

      catch (Exception ex)
      {
        // Errors are logged and swallowed, so Languages still returns the list, which may be empty
        // or partial.
        log4net.log.Error("CommonControlsLibrary.Model.Languages.GetInstalledLanguages() " + ex);
      }
    }

    /// <summary>
    /// Maps a locale ID to a resource key. Several IDs share one key; for example, 1036 and 4108
    /// both yield the tbFrench text. Any ID not listed falls back to the culture's English name.
    /// </summary>
    private string GetTranslatedText(CultureInfo cultureInfo)
    {
      string resourceValue;
      switch (cultureInfo.LCID)
      {
        case 1028:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbChineseTraditionalTaiwan");
            break;
          }
        case 2052:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbChinesePRC");
            break;
          }
        case 1030:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbDanish");
            break;
          }
        case 1043:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbDutch");
            break;
          }
        case 2057:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbEnglishUK");
            break;
          }
        case 1033:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbEnglishUS");
            break;
          }
        case 3081:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbEnglishAustralia");
            break;
          }
        case 4105:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbEnglishCanada");
            break;
          }
        case 5129:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbEnglishNZ");
            break;
          }
        case 1035:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbFinnish");
            break;
          }
        case 1036:
        case 4108:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbFrench");
            break;
          }
        case 3084:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbFrenchCanada");
            break;
          }
        case 1031:
        case 2055:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbGerman");
            break;
          }
        case 1038:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbHungarian");
            break;
          }
        case 1040:
        case 2064:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbItalian");
            break;
          }
        case 1041:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbJapanese");
            break;
          }
        case 1042:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbKorean");
            break;
          }
        case 1063:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbLithuanian");
            break;
          }
        case 1044:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbNorwegian");
            break;
          }
        case 1045:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbPolish");
            break;
          }
        case 1046:
        case 2070:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbPortuguese");
            break;
          }
        case 1049:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbRussian");
            break;
          }
        case 1051:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbSlovak");
            break;
          }
        case 1034:
        case 3082:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbSpanish");
            break;
          }
        case 1053:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbSwedish");
            break;
          }
        case 1055:
          {
            resourceValue = DefaultConfigurationData.GetResourceByName("LanguageRes:tbTurkish");
            break;
          }
        default:
          {
            resourceValue = cultureInfo.EnglishName;
            break;
          }
      }

      return resourceValue;
    }

    /// <summary>
    /// Returns a new list on every call: 27 entries in the written order, not sorted by display
    /// name. The IDs reuse locale IDs. For example, 1046 pairs with the Brazil text and 2070 with
    /// Portugal, while GetTranslatedText maps both to tbPortuguese; the Switzerland entry uses
    /// 4108, which GetTranslatedText treats as French.
    /// </summary>
    public List<Language> GetAllRegions()
    {
      return new List<Language>
      {
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbAustralia"), ID = 3081 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbBrazil"), ID = 1046 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbCanada"), ID = 4105 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbChina"), ID = 2052 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbDenmark"), ID = 1030 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbFinland"), ID = 1035 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbFrance"), ID = 1036 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbGermany"), ID = 1031 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbHungary"), ID = 1038 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbItaly"), ID = 1040 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbJapan"), ID = 1041 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbKorea"), ID = 1042 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbLithuania"), ID = 1063 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbNetherlands"), ID = 1043 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbNewZealand"), ID = 5129 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbNorway"), ID = 1044 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbPoland"), ID = 1045 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbPortugal"), ID = 2070 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbRussia"), ID = 1049 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbSlovakia"), ID = 1051 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbSpain"), ID = 1034 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbSweden"), ID = 1053 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbSwitzerland"), ID = 4108 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbTaiwan"), ID = 1028 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbTurkey"), ID = 1055 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbUnitedKingdom"), ID = 2057 },
        new Language { Name = DefaultConfigurationData.GetResourceByName("LanguageRes:tbUnitedStates"), ID = 1033 },
        

      };
    }

  }

  /// <summary>
  /// Orders languages by Name using string.CompareTo, which compares culture-sensitively under the
  /// current culture.
  /// </summary>
  public class LanguageComparer : IComparer<Language>
  {
    public int Compare(Language language1, Language language2)
    {
      // Whenever either argument is null the result is 1, which places the first argument after
      // the second. Both Names must be non-null, since CompareTo is called on the first.
      int compare = 1;
      if (language1 != null && language2 != null)
      {
        compare = language1.Name.CompareTo(language2.Name);
      }
      return compare;
    }
  }

}
