using System.Windows;
using System.Windows.Media;
using BusinessSystemExternalControlsLibrary;

namespace CommonControlsLibrary.Model
{
    /// <summary>
    /// The colours and font of the patient manager's windows; a module may bring its own
    /// (ModuleStyleReader), else the Noah defaults of the application's resources apply.
    /// </summary>
    public class PatientManagerStyleProperties : ViewModelBase
    {
        private LinearGradientBrush _windowsBackground;
        private SolidColorBrush _highlighedPatient;
        private Color _selectedPatientBackgroundGradient;
        private LinearGradientBrush _statusBarBackgroundGradient;
        private double _fontSize;
        private Brush _fontColor;

        public LinearGradientBrush WindowsBackground
        {
            get { return _windowsBackground; }
            set
            {
                _windowsBackground = value;
                OnPropertyChanged("WindowsBackground");
            }
        }

        public SolidColorBrush HighlighedPatient
        {
            get { return _highlighedPatient; }
            set
            {
                _highlighedPatient = value;
                OnPropertyChanged("HighlighedPatient");
            }
        }

        public Color SelectedPatientBackgroundGradient
        {
            get { return _selectedPatientBackgroundGradient; }
            set
            {
                _selectedPatientBackgroundGradient = value;
                OnPropertyChanged("SelectedPatientBackgroundGradient");
            }
        }

        public LinearGradientBrush StatusBarBackgroundGradient
        {
            get { return _statusBarBackgroundGradient; }
            set
            {
                _statusBarBackgroundGradient = value;
                OnPropertyChanged("StatusBarBackgroundGradient");
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }

        public Brush FontColor
        {
            get { return _fontColor; }
            set
            {
                _fontColor = value;
                OnPropertyChanged("FontColor");
            }
        }

        /// <summary>
        /// Sets the Noah defaults from the application's resources (the same ones ModuleStyleReader
        /// falls back on).
        /// </summary>
        public void SetDefaultNoahStyleProperties()
        {
            ResourceDictionary resources = Application.Current.Resources;
            WindowsBackground = resources["ListViewBackgroundGradientBrush"] as LinearGradientBrush;
            HighlighedPatient = resources["_White"] as SolidColorBrush;
            SelectedPatientBackgroundGradient = Colors.Orange;
            StatusBarBackgroundGradient = resources["StatusBarBackgroundGradientBrush"] as LinearGradientBrush;
            FontSize = resources["FontSize12"] is double ? (double)resources["FontSize12"] : 12;
            FontColor = resources["_DarkBlue"] as SolidColorBrush;
        }
    }
}
