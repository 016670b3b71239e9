using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BusinessSystemExternalControlsLibrary;

namespace CommonControlsLibrary.ViewModel
{
    /// <summary>
    /// The advanced search of the patient list: the tab shown (patient data or user activity), the
    /// user whose activity is searched and the period of the sessions.
    /// </summary>
    public class AdvancedSearchControlViewModel : ViewModelBase
    {
        private NoahUser _selectedUser;
        private SessionDateType _selectedSessionDateType;
        private string _selectedTab = "PatientData";
        private bool _isVisible;
        private ICommand _clearButtonCommand;
        private ICommand _topNavigationCommand;
        private ICommand _searchCommand;

        /// <summary>The search is asked for; the patient list runs it with the chosen criteria.</summary>
        public event PMAdvancedSearch AdvancedSearchEvent;

        public AdvancedSearchControlViewModel(Privevex.Noah.BusinessAPI.BusinessAPI businessServer, Dictionary<int, string> users)
        {
            Users = users.Select(u => new NoahUser { ID = u.Key, UserName = u.Value }).ToList();
            SessionDateTypes = new List<SessionDateType>
            {
                new SessionDateType { ID = 0, DisplayName = "All" },
                new SessionDateType { ID = 1, DisplayName = "Today" },
                new SessionDateType { ID = 7, DisplayName = "Last week" },
                new SessionDateType { ID = 30, DisplayName = "Last month" }
            };
        }

        public List<NoahUser> Users { get; private set; }

        public List<SessionDateType> SessionDateTypes { get; private set; }

        /// <summary>True while a search runs on the server.</summary>
        public bool IsWaiting { get; private set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; OnPropertyChanged("IsVisible"); }
        }

        public string SelectedTab
        {
            get { return _selectedTab; }
            private set { _selectedTab = value; OnPropertyChanged("SelectedTab"); }
        }

        public NoahUser SelectedUser
        {
            get { return _selectedUser; }
            set { _selectedUser = value; OnPropertyChanged("SelectedUser"); }
        }

        public SessionDateType SelectedSessionDateType
        {
            get { return _selectedSessionDateType; }
            set { _selectedSessionDateType = value; OnPropertyChanged("SelectedSessionDateType"); }
        }

        /// <summary>Clears the search criteria ("all": also goes back to the first tab).</summary>
        public ICommand ClearButtonCommand
        {
            get
            {
                return _clearButtonCommand ?? (_clearButtonCommand = new DelegateCommand<object>(o =>
                {
                    SelectedUser = null;
                    SelectedSessionDateType = null;
                    if ((o as string) == "all")
                    {
                        SelectedTab = "PatientData";
                    }
                }));
            }
        }

        /// <summary>Searches with the chosen criteria.</summary>
        public ICommand SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand = new DelegateCommand<object>(o =>
                {
                    PMAdvancedSearch handler = AdvancedSearchEvent;
                    if (handler != null)
                    {
                        handler(this, new PatientManagerEventArgs(SelectedTab));
                    }
                }));
            }
        }

        /// <summary>Shows the tab named by the parameter.</summary>
        public ICommand TopNavigationCommand
        {
            get { return _topNavigationCommand ?? (_topNavigationCommand = new DelegateCommand<object>(o => SelectedTab = o as string)); }
        }
    }
}
