/*
 * Holds the values the status bar binds to: user, server, active patient, patient count, messages
 * and the visibility of the patient count in the list. Each of these raises a change notification
 * under its own property name when set, so bound views refresh. The view, style and command
 * properties are plain auto-properties that raise no notification, so they must be assigned before
 * a binding first reads them.
 */
using System.Collections;
using System.Windows;
using System.Windows.Input;
using BusinessSystemExternalControlsLibrary;
using CommonControlsLibrary.Model;

namespace PatientManagerControlsLibrary.ViewModel
{
    /// <summary>
    /// The status bar: user, server, active patient, number of patients, the unresolved
    /// critical messages and the view buttons.
    /// </summary>
    public class StatusBarControlViewModel : ViewModelBase
    {
        private string _userName;
        private string _serverName;
        private string _patientName;
        private string _numberOfPatients;
        private IEnumerable _messages;
        /// <summary>
        /// Starts Hidden; the main window view model sets it Visible while a patient search is
        /// active and back to Hidden when the search ends.
        /// </summary>
        private Visibility _showPatientsInList = Visibility.Hidden;

        public ViewProperties View { get; set; }

        public PatientManagerStyleProperties StyleProperties { get; set; }

        public ICommand ListViewCommand { get; set; }

        public ICommand MixedViewCommand { get; set; }

        public ICommand DetailViewCommand { get; set; }

        public ICommand MessagePluginOpenCommand { get; set; }

        public string UserName
        {
            get { return _userName; }
            // The string given to OnPropertyChanged must match the property name exactly, or
            // bindings on this property will not refresh.
            set { _userName = value; OnPropertyChanged("UserName"); }
        }

        public string ServerName
        {
            get { return _serverName; }
            set { _serverName = value; OnPropertyChanged("ServerName"); }
        }

        public string PatientName
        {
            get { return _patientName; }
            set { _patientName = value; OnPropertyChanged("PatientName"); }
        }

        /// <summary>
        /// Kept as text. The main window view model fills it from the initial count and replaces it
        /// with the string carried by the patient list's count-changed event.
        /// </summary>
        public string NumberOfPatients
        {
            get { return _numberOfPatients; }
            set { _numberOfPatients = value; OnPropertyChanged("NumberOfPatients"); }
        }

        /// <summary>The last unresolved critical and severe messages of the server.</summary>
        public IEnumerable Messages
        {
            get { return _messages; }
            set { _messages = value; OnPropertyChanged("Messages"); }
        }

        public Visibility ShowPatientsInList
        {
            get { return _showPatientsInList; }
            set { _showPatientsInList = value; OnPropertyChanged("ShowPatientsInList"); }
        }
    }
}
