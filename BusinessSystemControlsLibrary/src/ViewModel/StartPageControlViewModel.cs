/*
 * Backs the start page. LoadPatients asks the patient manager for up to ten patients of the
 * current user and replaces RecentPatients with them. Setting HighlightedIndex to a row raises
 * ActivePatientChanged with that patient. The "more" command raises MoreRecentPatients for the
 * owner to handle. IsOnline, NewsPathOrUrl, StartPageWith and StyleProperties are set from outside
 * and only raise change notifications.
 */
using BusinessSystemExternalControlsLibrary;
using CommonControlsLibrary.Model;
using log4net;
using PatientManagerServer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace BusinessSystemControlsLibrary.ViewModel
{
    /// <summary>
    /// args is the command parameter, passed on unchanged.
    /// </summary>
    public delegate void MoreRecentPatientsEventHandler(object sender, object args);

    /// <summary>
    /// The start page: the patients the current user worked on most recently, and the news page
    /// (a file path offline, the fetched page's stream online).
    /// </summary>
    public class StartPageControlViewModel : ViewModelBase
    {
        /// <summary>
        /// The first is the most patients asked for; the second is the column list handed to
        /// GetPatientSorted.
        /// </summary>
        private const int RECENT_PATIENTS_COUNT = 10;
        private const string RECENT_PATIENTS_COLUMNS = "FirstName,LastName,BirthDate";

        private readonly PatientManager _patientManager;
        private readonly int _userID;
        /// <summary>
        /// Starts empty rather than null, so the range check in HighlightedIndex and the bindings
        /// work before LoadPatients runs.
        /// </summary>
        private ObservableCollection<Patient> _recentPatients = new ObservableCollection<Patient>();
        private int _highlightedIndex = -1;
        private bool _isOnline;
        /// <summary>
        /// Typed as object, so equality is by reference. Any new stream always notifies, and so
        /// does an equal path held in a different string instance.
        /// </summary>
        private object _newsPathOrUrl;
        private int _startPageWith;
        private PatientManagerStyleProperties _styleProperties;
        private ICommand _moreRecentPatientsCommand;

        public event EventHandler<PatientManagerEventArgs> ActivePatientChanged;

        public event MoreRecentPatientsEventHandler MoreRecentPatients;

        public ICommand MoreRecentPatientsCommand
        {
            get
            {
                if (_moreRecentPatientsCommand == null)
                {
                    _moreRecentPatientsCommand = new DelegateCommand<object>(OnMoreRecentPatientsCommand, false);
                }
                return _moreRecentPatientsCommand;
            }
        }

        public ObservableCollection<Patient> RecentPatients
        {
            get { return _recentPatients; }
            set
            {
                if (_recentPatients != value)
                {
                    _recentPatients = value;
                    OnPropertyChanged("RecentPatients");
                }
            }
        }

        /// <summary>The recent patient selected on the page; setting it makes that patient the active one, -1 selects none.</summary>
        public int HighlightedIndex
        {
            get { return _highlightedIndex; }
            set
            {
                if (_highlightedIndex != value)
                {
                    _highlightedIndex = value;
                    OnPropertyChanged("HighlightedIndex");

                    // Only an index inside the list raises the event. For example, with 10
                    // patients an index of 3 passes RecentPatients[3], while 10 or -1 raises
                    // nothing. Choosing the index that is already set raises nothing either,
                    // because of the change check above.
                    if (_highlightedIndex >= 0 && _highlightedIndex < RecentPatients.Count && ActivePatientChanged != null)
                    {
                        ActivePatientChanged(this, new PatientManagerEventArgs(RecentPatients[_highlightedIndex]));
                    }
                }
            }
        }

        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                if (_isOnline != value)
                {
                    _isOnline = value;
                    OnPropertyChanged("IsOnline");
                }
            }
        }

        public object NewsPathOrUrl
        {
            get { return _newsPathOrUrl; }
            set
            {
                if (_newsPathOrUrl != value)
                {
                    _newsPathOrUrl = value;
                    OnPropertyChanged("NewsPathOrUrl");
                }
            }
        }

        public int StartPageWith
        {
            get { return _startPageWith; }
            set
            {
                if (_startPageWith != value)
                {
                    _startPageWith = value;
                    OnPropertyChanged("StartPageWith");
                }
            }
        }

        public PatientManagerStyleProperties StyleProperties
        {
            get { return _styleProperties; }
            set
            {
                if (_styleProperties != value)
                {
                    _styleProperties = value;
                    OnPropertyChanged("StyleProperties");
                }
            }
        }

        public StartPageControlViewModel(PatientManager patientManager, int userID)
        {
            _patientManager = patientManager;
            _userID = userID;
        }

        public void LoadPatients()
        {
            try
            {
                List<Patient> patients;
                // The current user's ID is passed along. On an exception RecentPatients keeps its
                // old contents and the error is only logged.
                _patientManager.GetPatientSorted(RECENT_PATIENTS_COUNT, 1, RECENT_PATIENTS_COLUMNS, null, out patients, true, _userID, null);
                // A new collection is assigned instead of filling the old one, so a single
                // RecentPatients notification refreshes the list. HighlightedIndex is not reset,
                // so it may point at a different patient or past the end.
                RecentPatients = new ObservableCollection<Patient>(patients);
            }
            catch (Exception e)
            {
                l.log.Error("BusinessSystemControlsLibrary.ViewModel.StartPageControlViewModel.LoadPatients(): " + e);
            }
        }

        private void OnMoreRecentPatientsCommand(object obj)
        {
            // Raised only when something has subscribed, so the command does nothing otherwise.
            if (MoreRecentPatients != null)
            {
                MoreRecentPatients(this, obj);
            }
        }
    }
}
