/*
 * Keeps per-user UI layout settings as an XML document stored through ConfigurationBase under the
 * data type "NBSUIS". These cover expander states, view toggles, window state and restore bounds.
 * The constructor gets the stored bytes from GetConfigData, parses them into _xDocument and copies
 * element values into the properties. View flags that are missing are added with defaults and
 * saved at once. Callers change the properties and call Save, which writes them back to the
 * existing elements and stores the whole document. The height getters turn each expander flag into
 * a grid row height.
 */
using System.Windows;
using BusinessSystemExternalControlsLibrary.Implementation;
using Privevex.Noah.BusinessAPI;
using System.Windows.Controls;
using System;
using System.Xml.Linq;
using System.Linq;
using System.Globalization;

namespace CommonControlsLibrary.Implementation
{
    public class NoahBusinessSystemUISettingsDB : ConfigurationBase
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(NoahBusinessSystemUISettingsDB));

        private const string DATA_TYPE = "NBSUIS";
        /// <summary>
        /// Stays null when no config data is returned. It is the one document that GetElementValue,
        /// SetElementValue, AddElement and Save read and write.
        /// </summary>
        XDocument _xDocument = null;
        
        public bool IsCommentBoxExpanded
        {
            get;
            set;
        }

        public bool IsContactInfoBoxExpanded
        {
            get;
            set;
        }

        public bool IsDevicesBoxExpanded
        {
            get;
            set;
        }

        public bool IsShowAllPatientsChecked
        {
            get;
            set;
        }

        public bool IsCheckedDetailView
        {
            get;
            set;
        }

        public bool IsCheckedListView
        {
            get;
            set;
        }
        
        public Rect RestoreBounds
        {
            get;
            set;
        }

        public WindowState WinState
        {
            get;
            set;
        }

        public NoahBusinessSystemUISettingsDB(BusinessAPI businessServer, int userID, int localeID)
            : base(businessServer, DATA_TYPE, userID, localeID)
        {
            try
            {
                // Load or parse failures are only logged. The object is still created, with
                // properties set before the failure kept and the rest left at their type defaults.
                Init();
            }
            catch (Exception ex)
            {
                log.Error("CommonControlsLibrary.Implementation.NoahBusinessSystemUISettingsDB.ctor() " + ex);
            }
        }

        private void Init()
        {
            byte[] configData = GetConfigData(DefaultConfigurationData.NoahGUISettingsDefault);

            if (configData == null)
                return;

            _xDocument = ObjectConverter.GetXDocument(configData);
            InitProperties();
        }

        private void InitProperties()
        {
            // The three expander flags must already hold "True" or "False" text. An empty or
            // missing element makes Boolean.Parse throw, which ends InitProperties.
            IsCommentBoxExpanded = Boolean.Parse(GetElementValue("IsCommentBoxExpanded"));
            IsContactInfoBoxExpanded = Boolean.Parse(GetElementValue("IsContactInfoBoxExpanded"));
            IsDevicesBoxExpanded = Boolean.Parse(GetElementValue("IsDevicesBoxExpanded"));

            // A missing flag is created with a default and the document is saved right away
            // through AddElement, so the Parse that follows gets a valid value.
            // IsShowAllPatientsChecked defaults to true, and both view flags default to False.
            if (String.IsNullOrWhiteSpace(GetElementValue("IsShowAllPatientsChecked")))
            {
                AddElement("IsShowAllPatientsChecked", "true");
            }

            IsShowAllPatientsChecked = Boolean.Parse(GetElementValue("IsShowAllPatientsChecked"));
            
            // The stored name is parsed case-insensitively, so "maximized" gives
            // WindowState.Maximized.
            WinState = (WindowState)Enum.Parse(typeof(WindowState), GetElementValue("WinState"), true);

            string value = GetElementValue("RestoreBounds");

            // An empty RestoreBounds value leaves the property at its default instead of calling
            // Rect.Parse.
            if (!string.IsNullOrEmpty(value))
            {
                RestoreBounds = Rect.Parse(value);
            }

            if (String.IsNullOrWhiteSpace(GetElementValue("IsCheckedDetailView")))
            {
                AddElement("IsCheckedDetailView", "False");
            }

            IsCheckedDetailView = Boolean.Parse(GetElementValue("IsCheckedDetailView"));

            if (String.IsNullOrWhiteSpace(GetElementValue("IsCheckedListView")))
            {
                AddElement("IsCheckedListView", "False");
            }
            IsCheckedListView = Boolean.Parse(GetElementValue("IsCheckedListView"));

        }

        private string GetElementValue(string elementName)
        {
            try
            {
                // Only the first element with this name anywhere in the document is used. A
                // missing element gives "" rather than null.
                var element = _xDocument.Descendants(elementName).FirstOrDefault();
                if (element != null)
                    return element.Value;
                else
                    return "";
            }
            catch (Exception ex)
            {
                log.Error("CommonControlsLibrary.Implementation.NoahBusinessSystemUISettingsDB.GetElementValue() " + ex);
                throw;
            }
        }

        private void SetElementValue(string elementName, string value)
        {
            try
            {
                var element = _xDocument.Descendants(elementName).FirstOrDefault();
                // A missing element is silently skipped here; AddElement is the path that creates
                // one.
                if (element != null)
                    element.Value = value;
            }
            catch (Exception ex)
            {
                log.Error("CommonControlsLibrary.Implementation.NoahBusinessSystemUISettingsDB.SetElementValue() " + ex);
                throw;
            }
        }

        public void AddElement(string name, string value)
        {
            // New elements go under the first ViewSettings element, and the document is stored at
            // once. An existing element is only updated in memory until Save runs.
            if (_xDocument.Descendants(name).FirstOrDefault() == null)
            {
                XElement element = new XElement(name, value);
                _xDocument.Descendants("ViewSettings").FirstOrDefault().Add(element);
                SaveConfigData(_xDocument.ToString());
            }
            else
            {
                SetElementValue(name, value);
            }
        }

        public void Save()
        {
            try
            {               
                // bool.ToString() writes "True" or "False", which Boolean.Parse reads back in
                // InitProperties.
                SetElementValue("IsCommentBoxExpanded", IsCommentBoxExpanded.ToString());
                SetElementValue("IsContactInfoBoxExpanded", IsContactInfoBoxExpanded.ToString());
                SetElementValue("IsDevicesBoxExpanded", IsDevicesBoxExpanded.ToString());
                SetElementValue("IsShowAllPatientsChecked", IsShowAllPatientsChecked.ToString());
                SetElementValue("IsCheckedDetailView", IsCheckedDetailView.ToString());
                SetElementValue("IsCheckedListView", IsCheckedListView.ToString());
                
                SetElementValue("WinState", WinState.ToString());
                // Bounds use the number format of culture 1033, so the stored text does not depend
                // on the user's culture.
                SetElementValue("RestoreBounds", RestoreBounds.ToString(CultureInfo.GetCultureInfo(1033).NumberFormat));
                // Only elements that already exist are written. A property whose element is absent
                // is not stored.
                SaveConfigData(_xDocument.ToString());
            }
            catch (Exception ex)
            {
                log.Error("CommonControlsLibrary.Implementation.NoahBusinessSystemUISettingsDB.Save() " + ex);
            }
        }

        public GridLength GetCommentBoxControlHeight()
        {
            try
            {
                // An expanded box gets a star row that shares the remaining space, and a collapsed
                // box gets a fixed 35-pixel row. For example, two expanded boxes and one collapsed
                // box split whatever height is left after 35 pixels evenly.
                return IsCommentBoxExpanded ? new GridLength(1, GridUnitType.Star) : new GridLength(35, GridUnitType.Pixel);
            }
            catch (Exception ex)
            {
                log.Error("CommonControlsLibrary.Implementation.NoahBusinessSystemUISettingsDB.GetCommentBoxControlHeight() " + ex);
            }
            return new GridLength(1, GridUnitType.Star);
        }

        public GridLength GetContactInfoControlHeight()
        {
            try
            {
                return IsContactInfoBoxExpanded ? new GridLength(1, GridUnitType.Star) : new GridLength(35, GridUnitType.Pixel);
            }
            catch (Exception ex)
            {
                log.Error("CommonControlsLibrary.Implementation.NoahBusinessSystemUISettingsDB.GetContactInfoControlHeight() " + ex);
            }
            return new GridLength(1, GridUnitType.Star);
        }

        public GridLength GetDevicesControlHeight()
        {
            try
            {
                return IsDevicesBoxExpanded ? new GridLength(1, GridUnitType.Star) : new GridLength(35, GridUnitType.Pixel);
            }
            catch (Exception ex)
            {
                log.Error("CommonControlsLibrary.Implementation.NoahBusinessSystemUISettingsDB.GetDevicesControlHeight() " + ex);
            }
            return new GridLength(1, GridUnitType.Star);
        }
    }
}
