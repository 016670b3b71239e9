/*
 * Backs the patient list view: it loads patients through the patient manager, tracks the
 * highlighted, active and previously active patient, and runs the add, edit, delete, import and
 * export commands. Init must hand over the patient manager first; until then a reload returns
 * without loading anything. Changes of search text, ID filter or 'show all' state, and saves,
 * deletes and imports, reload through OnListViewCollectionChanged, which rebuilds Patients and
 * re-finds the highlighted patient by ID. Selecting raises ActivePatientChanged for listeners, and
 * a refused selection is undone from the saved previous patient. Edits go through the patient
 * window, and values are copied between Patient and BindablePatient by matching property names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Controls;
using BusinessSystemExternalControlsLibrary.Implementation;
using BusinessSystemExternalControlsLibrary.Model;
using CommonControlsLibrary.Implementation;
using CommonControlsLibrary.Model;
using CommonControlsLibrary.ViewModel;
using NoahSystemCS_SharedLib;
using PatientManagerServer;
using PatientManagerServer.ImportExport;
using Privevex.Noah.BusinessAPI;
using Patient = BusinessSystemExternalControlsLibrary.Patient;

namespace PatientManagerControlsLibrary.ViewModel
{
    /// <summary>
    /// The patient list: search, select, add, edit, delete, import and export of patients,
    /// all through the patient manager and PatientManagerServer's import and export classes.
    /// </summary>
    public class PatientListControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Logger for the errors that the loaders and command handlers catch and do not pass on.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(PatientListControlViewModel));

        /// <summary>
        /// These handlers get their value through the sender parameter: a count string for
        /// NumberOfPatientsChanged and a bool for the other two, as the raise sites show.
        /// </summary>
        public delegate void NumberOfPatientsChanged(object sender);

        public delegate void IsSearchingChanged(object sender);

        public delegate void IsShowAllPatientsChanged(object sender);

        /// <summary>
        /// Column list used when no list field setup is given or the setup has no active fields;
        /// GetVisibleColumns returns it unchanged.
        /// </summary>
        private const string DefaultColumns = "PatientNo,FirstName,LastName,BirthDate";

        private readonly Privevex.Noah.BusinessAPI.BusinessAPI _businessServer;
        private readonly PatientListFieldsSetupConfiguration _patientListFieldsSetupConfiguration;
        private PatientManager _patientManager;
        /// <summary>
        /// Optional ID filter handed to every patient query, the advanced search included; null
        /// means no ID filter.
        /// </summary>
        private int[] _inIDs;
        // Kept as objects so that the list's plain logic loads where WPF is missing (Mono).
        private object _window;
        /// <summary>
        /// Same idea as the window: View casts this with 'as', so an object of any other type reads
        /// back as null.
        /// </summary>
        private object _view;

        /// <summary>
        /// Starts empty so bindings and the FirstOrDefault lookups work before Init loads anything;
        /// each reload replaces the whole collection.
        /// </summary>
        private ObservableCollection<Patient> _patients = new ObservableCollection<Patient>();
        /// <summary>
        /// Active and highlighted patients are kept apart: a highlight only leads to activation
        /// through the SelectedPatient setter, and the previously active patient is kept for
        /// RaiseRollbackPatientSelectionEvent.
        /// </summary>
        private Patient _activePatient;
        private Patient _previousActivePatient;
        private Patient _highlightedPatient;
        private string _searchText;
        private AdvancedSearchControlViewModel _advancedSearchControlViewModel;

        private ICommand _addPatientCommand;
        private ICommand _editPatientCommand;
        private ICommand _deletePatientCommand;
        private ICommand _importPatientsCommand;
        private ICommand _exportPatientsCommand;
        private ICommand _showAdvancedCommand;

        public event PMActivePatientChanged ActivePatientChanged;
        public event ViewChanged ViewChanged;
        public event PMPatientsDeleted PatientsDeletedEvent;
        public event NumberOfPatientsChanged NumberOfPatiensChangedEvent;
        public event IsSearchingChanged IsSearchingChangedEvent;
        public event IsShowAllPatientsChanged IsShowAllPatientsChangedEvent;
        public event RollbackPatientSelection RollbackPatientSelectionEvent;

        public PatientListControlViewModel(Privevex.Noah.BusinessAPI.BusinessAPI businessServer, PatientListFieldsSetupConfiguration patientListFieldsSetupConfiguration)
        {
            _businessServer = businessServer;
            _patientListFieldsSetupConfiguration = patientListFieldsSetupConfiguration;
            // Bound to the view's multi-selection; the delete and export handlers read it and keep
            // only the Patient items.
            _selectedPatients = new ObservableCollection<object>();
        }

        #region Properties

        public ViewProperties View
        {
            get { return _view as ViewProperties; }
            set { _view = value; }
        }

        public PatientManagerStyleProperties StyleProperties { get; set; }

        public BindableUserRights NoahUserRights { get; set; }

        /// <summary>The advanced search shown above the list; its search fills the list.</summary>
        public AdvancedSearchControlViewModel AdvancedSearchControlViewModel
        {
            get { return _advancedSearchControlViewModel; }
            set
            {
                _advancedSearchControlViewModel = value;
                // A null view model is stored without a subscription; a non-null one has its
                // advanced search routed to OnAdvancedSearch.
                if (value != null)
                {
                    value.AdvancedSearchEvent += OnAdvancedSearch;
                }
                OnPropertyChanged("AdvancedSearchControlViewModel");
            }
        }

        /// <summary>
        /// Read and cleared by OnShowAdvancedCommand, where it forces the advanced search visible
        /// instead of toggling it.
        /// </summary>
        public bool IsComingFromMoreRecentPatient { get; set; }

        /// <summary>The window that holds the list (dialogs are owned by it).</summary>
        public Window _Window
        {
            get { return _window as Window; }
            set { _window = value; }
        }

        /// <summary>When set, the list shows only the patients with these IDs; a change shows the list again.</summary>
        public int[] inIDs
        {
            get { return _inIDs; }
            set
            {
                // Any assignment, null included, reloads at once; with null the list fills only
                // when searching, when 'show all' is checked or when no view is set.
                _inIDs = value;
                OnListViewCollectionChanged();
            }
        }

        public ObservableCollection<object> _selectedPatients { get; set; }

        public ICommand DetailViewCommand { get; set; }

        public ICommand MixedViewCommand { get; set; }

        public ObservableCollection<Patient> Patients
        {
            get { return _patients; }
            private set
            {
                _patients = value;
                OnPropertyChanged("Patients");
            }
        }

        public Patient ActivePatient
        {
            get { return _activePatient; }
            set
            {
                _activePatient = value;
                OnPropertyChanged("ActivePatient");
            }
        }

        /// <summary>The patient highlighted in the list; a new one chosen by the user becomes the active patient.</summary>
        public Patient SelectedPatient
        {
            get { return _highlightedPatient; }
            set
            {
                // Setting the same value again returns here, so a binding echo neither raises the
                // change again nor re-selects.
                if (_highlightedPatient == value)
                {
                    return;
                }
                _highlightedPatient = value;
                OnPropertyChanged("SelectedPatient");
                // Activation only happens for a real patient that differs by ID from the active
                // one, so highlighting the already active patient fires no new selection. Example:
                // active ID 5, user clicks ID 7, SelectPatient runs for 7; setting 7 again changes
                // nothing.
                if (value != null && (_activePatient == null || _activePatient.ID != value.ID))
                {
                    SelectPatient(value);
                }
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (_searchText == value)
                {
                    return;
                }
                _searchText = value;
                OnPropertyChanged("SearchText");
                // The handler receives a bool through its sender parameter, true when the new text
                // has non-whitespace characters; listeners hear this before the list reloads.
                IsSearchingChanged handler = IsSearchingChangedEvent;
                if (handler != null)
                {
                    handler(!string.IsNullOrWhiteSpace(_searchText));
                }
                OnListViewCollectionChanged();
            }
        }

        public ICommand AddPatientCommand
        {
            // Each command is created on first read and then reused, so bindings always see the
            // same instance.
            get { return _addPatientCommand ?? (_addPatientCommand = new DelegateCommand<object>(OnAddPatientCommand)); }
        }

        public ICommand EditPatientCommand
        {
            // The command parameter is ignored; editing always targets the current ActivePatient.
            get { return _editPatientCommand ?? (_editPatientCommand = new DelegateCommand<object>(o => OnEditPatientCommand(ActivePatient))); }
        }

        public ICommand DeletePatientCommand
        {
            get { return _deletePatientCommand ?? (_deletePatientCommand = new DelegateCommand<object>(OnDeletePatientCommand)); }
        }

        public ICommand ImportPatientsCommand
        {
            get { return _importPatientsCommand ?? (_importPatientsCommand = new DelegateCommand<object>(OnImportPatientsCommand)); }
        }

        public ICommand ExportPatientsCommand
        {
            get { return _exportPatientsCommand ?? (_exportPatientsCommand = new DelegateCommand<object>(OnExportPatientsCommand)); }
        }

        public ICommand ShowAdvancedCommand
        {
            get { return _showAdvancedCommand ?? (_showAdvancedCommand = new DelegateCommand<object>(OnShowAdvancedCommand)); }
        }

        #endregion // Properties

        #region Public methods

        public void Init(PatientManager patientManager)
        {
            // Delegates with a client ID of 0.
            Init(patientManager, 0);
        }

        public void Init(PatientManager patientManager, int clientID)
        {
            // OnListViewCollectionChanged returns without loading while the manager is null;
            // setting it here loads the list once.
            _patientManager = patientManager;
            OnListViewCollectionChanged();
        }

        /// <summary>
        /// Fills the list: the patients whose fields start with the search text, or, with no search
        /// text, all patients when 'show all' is checked (or the patients of inIDs).
        /// </summary>
        public void OnListViewCollectionChanged()
        {
            // Before Init nothing is loaded and no event is raised.
            if (_patientManager == null)
            {
                return;
            }

            try
            {
                List<Patient> patients = new List<Patient>();
                bool isSearching = !string.IsNullOrWhiteSpace(SearchText);
                // The list is only queried when there is something to show: a search, an ID
                // filter, no attached view, or 'show all' checked. Otherwise patients stays empty
                // and the list is cleared. Example: no search text, no inIDs, view attached, 'show
                // all' unchecked gives an empty list.
                if (isSearching || inIDs != null || _view == null || IsShowAllPatientsChecked())
                {
                    // The search text is trimmed, so " Sm " searches for "Sm"; the false flag and
                    // 0 here differ from the advanced search, which passes true and a user ID.
                    _patientManager.GetPatientBySearchField(GetVisibleColumns(), null, isSearching ? SearchText.Trim() : null, GetSortInfo(), out patients, false, 0, inIDs);
                }
                // A new collection is assigned each time, so the Patients change is raised once
                // instead of once per item.
                Patients = new ObservableCollection<Patient>(patients);
                if (_highlightedPatient != null)
                {
                    // The highlighted patient is re-found by ID in the new list so the view can
                    // select the new instance; if that patient is no longer listed the highlight
                    // becomes null.
                    _highlightedPatient = patients.FirstOrDefault(p => p.ID == _highlightedPatient.ID);
                    OnPropertyChanged("SelectedPatient");
                }

                NumberOfPatientsChanged handler = NumberOfPatiensChangedEvent;
                if (handler != null)
                {
                    // The count goes to the handler as a string through the sender parameter; this
                    // count query gets null arguments, not the search text or ID filter used for
                    // the list above.
                    handler(_patientManager.GetPatientCountBySearchField(null, null).ToString());
                }
            }
            catch (Exception ex)
            {
                // A failing query leaves Patients as it was; a failing count only skips the event
                // after Patients has been replaced.
                log.Error("PatientManagerControlsLibrary.ViewModel.PatientListControlViewModel.OnListViewCollectionChanged() " + ex);
            }
        }

        public void OnRefreshPatientList()
        {
            OnListViewCollectionChanged();
        }

        /// <summary>Makes the patient the active one and tells the listeners, who set it on the server.</summary>
        public void SelectPatient(Patient patient)
        {
            // Saved before the change so RaiseRollbackPatientSelectionEvent can restore it if the
            // selection is refused.
            _previousActivePatient = _activePatient;
            ActivePatient = patient;
            PMActivePatientChanged handler = ActivePatientChanged;
            if (handler != null)
            {
                // Listeners receive the new patient, which may be the ID 0 patient from
                // SetNoActivePatient.
                handler(this, new PatientManagerEventArgs(patient));
            }
        }

        public void SetHighlightedPatient(Patient patient)
        {
            // Looked up by ID in Patients so the highlight is the list's own instance, which the
            // view can select; null, or a patient not in the list, clears the highlight.
            _highlightedPatient = patient == null ? null : Patients.FirstOrDefault(p => p.ID == patient.ID);
            OnPropertyChanged("SelectedPatient");
        }

        public void SetNoActivePatient()
        {
            // A patient with ID 0 means no active patient: editing ignores ID 0 and the rollback
            // does not highlight it.
            SelectPatient(new Patient { ID = 0 });
        }

        /// <summary>The server refused the selection: the list goes back to the patient active before it.</summary>
        public void RaiseRollbackPatientSelectionEvent()
        {
            // Restores the saved patient without raising ActivePatientChanged, then highlights it
            // only if it is non-null with an ID other than 0. Example: previous active was the ID
            // 0 patient, so it becomes active again and the highlight is cleared.
            ActivePatient = _previousActivePatient;
            SetHighlightedPatient(ActivePatient != null && ActivePatient.ID != 0 ? ActivePatient : null);
            RollbackPatientSelection handler = RollbackPatientSelectionEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public void ShowAllCheckBoxCheckedAction(object obj)
        {
            SetShowAllPatients(true);
        }

        public void ShowAllCheckBoxUncheckedAction(object obj)
        {
            SetShowAllPatients(false);
        }

        public void LanguageChanged()
        {
            // Re-raising the change makes bound views read the list again without reloading it, so
            // displayed texts can follow the new language.
            OnPropertyChanged("Patients");
        }

        /// <summary>Takes in the patients that the web service integration imported and that wait to be resolved.</summary>
        public void ResolveFromLogin()
        {
            // The server returns the pending actions as the command's result; SkipSendEvent is set
            // on this read. Any result that is not a list of actions ends the method without a
            // reload.
            List<Noah4WSIPatientActions> toResolve = DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPatientsToResolve, SkipSendEvent = true }) as List<Noah4WSIPatientActions>;
            if (toResolve == null)
            {
                return;
            }

            // Entries without a patient are skipped. For each other entry the patient is stored
            // first and takes the returned ID, then UpdateResolvedPatientInWSI is sent with the
            // entry now holding that ID, so the order of the two calls matters.
            foreach (Noah4WSIPatientActions patientActions in toResolve.Where(p => p.Noah4Patient != null))
            {
                patientActions.Noah4Patient.ID = Convert.ToInt32(DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.PutPatient, Data = patientActions.Noah4Patient }));
                DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.UpdateResolvedPatientInWSI, Data = patientActions });
            }
            OnListViewCollectionChanged();
        }

        public void OnEditPatientCommand(Patient patient)
        {
            // Null and the ID 0 patient have nothing to edit.
            if (patient == null || patient.ID == 0)
            {
                return;
            }

            try
            {
                Patient thePatient = null;
                // The patient is loaded again by ID from the manager instead of using the list's
                // instance, and that loaded object is what the window edits and saves.
                _patientManager.GetPatient(patient.ID, ref thePatient);
                // Only a confirmed window re-selects the patient, so listeners see the saved
                // values; cancel changes nothing.
                if (ShowPatientWindow(thePatient))
                {
                    SelectPatient(thePatient);
                }
            }
            catch (Exception ex)
            {
                log.Error("PatientManagerControlsLibrary.ViewModel.PatientListControlViewModel.OnEditPatientCommand() " + ex);
                // ShowMessage looks up this resource name and shows the name itself when no text
                // is found.
                ShowMessage("ErrorMessagesRes:tbFatalError");
            }
        }

        /// <summary>Stores the patient (a new one gets its ID) and shows the list again.</summary>
        public void SavePatient(Patient patient)
        {
            _patientManager.PutPatient(ref patient, null);
            OnListViewCollectionChanged();
        }

        /// <summary>
        /// The patient's values as the fields of the patient window bind them: its fields, gender,
        /// active state, comments and all categories (those it is put in selected).
        /// </summary>
        public BindablePatient GetBindablePatient(Patient patient)
        {
            object comments = null;
            // Comments of type 1 are read; only a SimpleTextComment result fills Comments, any
            // other result leaves it null.
            _patientManager.GetPatientComments(patient.ID, 1, ref comments);
            // The patient's category links are read once and checked for each category below.
            Noah4CategoryReference[] references = GetCategoryReferences(patient.ID);
            // Gender 1 and 2 and ActivePatient 1 and 0 become pairs of flags for option buttons;
            // any other value leaves both flags of its pair false. Every category is listed,
            // selected when a link with its id exists.
            BindablePatient bindablePatient = new BindablePatient
            {
                IsAutomaticNumbering = _patientManager.isAutomaticNumbering,
                IsMale = patient.Gender == 1,
                IsFemale = patient.Gender == 2,
                IsActive = patient.ActivePatient == 1,
                IsNotActive = patient.ActivePatient == 0,
                Comments = comments is SimpleTextComment ? ((SimpleTextComment)comments).Comments : null,
                Category = GetCategories().Select(c => new PatientCategory { Name = c.Name, Color = c.Color, IsSelected = references.Any(r => r.CategoryId == c.id) }).ToArray()
            };
            // Copies every property that BindablePatient shares by name with Patient; the two
            // property types must be assignable, or SetValue throws.
            foreach (PropertyInfo property in GetPatientFieldProperties())
            {
                property.SetValue(bindablePatient, typeof(Patient).GetProperty(property.Name).GetValue(patient, null), null);
            }
            // DateTime.MinValue means no birth date and is shown as an empty field.
            if (patient.BirthDate == DateTime.MinValue)
            {
                bindablePatient.BirthDate = null;
            }
            return bindablePatient;
        }

        /// <summary>
        /// Stores the patient with the values of the patient window (a new one gets its ID), its
        /// comments and the categories it is put in.
        /// </summary>
        public void SavePatient(Patient patient, BindablePatient bindablePatient)
        {
            // Copies the shared properties back before gender and active state are mapped, so the
            // flag mapping below decides those two. A null birth date goes back as
            // DateTime.MinValue, because reflection passes a value type's default for null,
            // mirroring GetBindablePatient.
            foreach (PropertyInfo property in GetPatientFieldProperties())
            {
                typeof(Patient).GetProperty(property.Name).SetValue(patient, property.GetValue(bindablePatient, null), null);
            }
            // Neither flag set keeps the stored value. Example: Gender 0 loads as two false flags
            // and is still 0 when saved.
            patient.Gender = bindablePatient.IsMale ? (short)1 : bindablePatient.IsFemale ? (short)2 : patient.Gender;
            patient.ActivePatient = bindablePatient.IsActive ? (short)1 : bindablePatient.IsNotActive ? (short)0 : patient.ActivePatient;
            // Saved first so a new patient has its ID before the comments and category links use
            // patient.ID.
            SavePatient(patient);

            if (bindablePatient.Comments != null)
            {
                int version;
                // Stored as UTF-16 bytes (Encoding.Unicode) under type 1, the type
                // GetBindablePatient reads; null Comments leaves the stored comments untouched.
                _patientManager.PutPatientComments(patient.ID, 1, System.Text.Encoding.Unicode.GetBytes(bindablePatient.Comments), out version);
            }
            // Links are synced by difference: a selected category without a link gets one, an
            // unselected one with a link loses it, and the rest are left alone. Window entries are
            // matched by Name, so categories sharing a name share one choice. Example: links {A},
            // window selects only B, so B is linked and A's link is deleted.
            Noah4CategoryReference[] references = GetCategoryReferences(patient.ID);
            foreach (Noah4Category category in GetCategories())
            {
                Noah4CategoryReference reference = references.FirstOrDefault(r => r.CategoryId == category.id);
                bool isSelected = bindablePatient.Category != null && bindablePatient.Category.Any(c => c.Name == category.Name && c.IsSelected);
                if (isSelected && reference == null)
                {
                    DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.PutCategoryRefeence, Data = new Noah4CategoryReference { PatientId = patient.ID, CategoryId = category.id } });
                }
                else if (!isSelected && reference != null)
                {
                    DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.DeleteCategoryReference, Data = reference });
                }
            }
        }

        /// <summary>The required fields (of the patient field setup) that the patient window shows, being active, and leaves empty.</summary>
        public static List<PatientField> GetEmptyRequiredFields(IEnumerable<PatientField> requiredFields, BindablePatient bindablePatient)
        {
            // Only active required fields count. Gender and ActivePatient are empty when neither
            // flag of the pair is set, Category when no category is selected.
            return requiredFields.Where(field => field.IsActive).Where(field =>
            {
                switch (field.ID)
                {
                    case "Gender":
                        return !bindablePatient.IsMale && !bindablePatient.IsFemale;
                    case "ActivePatient":
                        return !bindablePatient.IsActive && !bindablePatient.IsNotActive;
                    case "Category":
                        return bindablePatient.Category == null || !bindablePatient.Category.Any(c => c.IsSelected);
                }
                // Any other field ID must name a public BindablePatient property. Null and
                // whitespace-only strings count as empty, every other non-null value as filled;
                // example: FirstName "  " is listed, an int field holding 0 is not.
                object value = typeof(BindablePatient).GetProperty(field.ID).GetValue(bindablePatient, null);
                return value == null || value is string && string.IsNullOrWhiteSpace((string)value);
            }).ToList();
        }

        /// <summary>Fills the list with the patients of the advanced search: the most recent activity of the chosen user (of any user when none) first.</summary>
        public void OnAdvancedSearch(object sender, PatientManagerEventArgs args)
        {
            try
            {
                List<Patient> patients;
                // The user chosen in the advanced search limits the query, and no user passes 0.
                // Unlike a normal reload this sets no highlight and raises no count event, while
                // the ID filter still applies.
                NoahUser user = AdvancedSearchControlViewModel.SelectedUser;
                _patientManager.GetPatientBySearchField(GetVisibleColumns(), null, null, GetSortInfo(), out patients, true, user == null ? 0 : user.ID, inIDs);
                Patients = new ObservableCollection<Patient>(patients);
            }
            catch (Exception ex)
            {
                log.Error("PatientManagerControlsLibrary.ViewModel.PatientListControlViewModel.OnAdvancedSearch() " + ex);
            }
        }

        /// <summary>Deletes the patients; the active patient among them is unset.</summary>
        public void DeletePatients(IEnumerable<Patient> patients)
        {
            // Materialized once so the source is enumerated a single time for both the deletes and
            // the active-patient check.
            List<Patient> deleted = patients.ToList();
            foreach (Patient patient in deleted)
            {
                _patientManager.DeletePatient(patient);
            }

            // Deleting the active patient switches to the ID 0 patient before the reload, which
            // raises ActivePatientChanged.
            if (ActivePatient != null && deleted.Any(p => p.ID == ActivePatient.ID))
            {
                SetNoActivePatient();
            }
            OnListViewCollectionChanged();

            PMPatientsDeleted handler = PatientsDeletedEvent;
            if (handler != null)
            {
                // The event carries ActivePatient after the delete: the ID 0 patient when the
                // active one was among the deleted.
                handler(this, new PatientManagerEventArgs(ActivePatient));
            }
        }

        /// <summary>
        /// Imports a Noah file (.nha, .nhax) or a CSV file into the server and shows the list again;
        /// returns the number of patients imported.
        /// </summary>
        public int ImportFile(string fileName)
        {
            int imported = 0;
            // Each importer receives the manager's automatic numbering setting.
            bool useAutoNumbering = _patientManager.isAutomaticNumbering;
            // The extension is lower-cased, so "A.NHAX" counts as .nhax; .nha and every unmatched
            // extension go to the NHA importer.
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".nhax":
                    using (Nhax_Import import = new Nhax_Import(fileName, _businessServer, useAutoNumbering))
                    {
                        import.NHAx_ImportUserSection();
                        // Each importer runs in the same order: user section first where there is
                        // one, then each patient, then finalize. The count is the number of
                        // directory entries passed to ImportPatient.
                        foreach (Noah4PatientDirectory patient in import.GetPatientDirectory())
                        {
                            import.ImportPatient(patient);
                            imported++;
                        }
                        import.NHAx_ImportFinalize();
                    }
                    break;
                case ".csv":
                    using (CSV_Import import = new CSV_Import(fileName, _businessServer, useAutoNumbering))
                    {
                        foreach (Noah4PatientDirectory patient in import.readCSV())
                        {
                            import.ImportPatient(patient);
                            imported++;
                        }
                        import.CSV_ImportFinalize();
                    }
                    break;
                default:
                    using (NHA_Import import = new NHA_Import(fileName, _businessServer, useAutoNumbering))
                    {
                        import.NHA_ImportUserSection();
                        // The NHA importer takes the server's region and language both for reading
                        // the directory and for importing each patient.
                        foreach (Noah4PatientDirectory patient in import.GetNoah4PatientDirectory(_businessServer.RegionID, _businessServer.LanguageID, null))
                        {
                            import.ImportPatient(patient, _businessServer.RegionID, _businessServer.LanguageID);
                            imported++;
                        }
                        import.NHA_ImportFinalize();
                    }
                    break;
            }
            // Reloads only after a complete import; an exception from an importer skips the reload
            // and reaches the caller.
            OnListViewCollectionChanged();
            return imported;
        }

        /// <summary>Exports the patients to a file whose extension gives the format: .nha, .nhax, .csv or .xml.</summary>
        public void ExportFile(string fileName, IEnumerable<Patient> patients)
        {
            // Materialized once because the NHA branch needs Count and index access.
            List<Patient> toExport = patients.ToList();
            // The lower-cased extension decides the format; .nha and any other extension produce
            // NHA.
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".nhax":
                    using (Nhax_Export export = new Nhax_Export(fileName, _businessServer))
                    {
                        foreach (Patient patient in toExport)
                        {
                            export.ExportPatient(patient.ID);
                        }
                        export.ExportUsers();
                        export.NHA_Finalize();
                    }
                    break;
                case ".csv":
                    using (CSV_Export export = new CSV_Export(_businessServer))
                    {
                        export.CSV_Initialize(fileName, false, true);
                        foreach (Patient patient in toExport)
                        {
                            export.ExportPatient(patient.ID);
                        }
                        export.CSV_Finalize();
                    }
                    break;
                case ".xml":
                    using (PatientsDataXML export = new PatientsDataXML(fileName, _businessServer))
                    {
                        foreach (Patient patient in toExport)
                        {
                            export.ExportPatient(patient.ID);
                        }
                        export.XML_Finalize();
                    }
                    break;
                default:
                    using (NHA_Writer export = new NHA_Writer(fileName, _businessServer.RegionID, _businessServer.LanguageID, _businessServer))
                    {
                        // The writer hands back one client info per patient, sized by the count;
                        // each gets the patient's number, names, birth day as eight digits in
                        // yyyyMMdd form and the offset ExportPatient returns, cast to int.
                        PatientSectionClientInfo[] clientInfos = export.InitalizeNhaFile(toExport.Count);
                        for (int index = 0; index < toExport.Count; index++)
                        {
                            clientInfos[index].PatientNo = toExport[index].PatientNo;
                            clientInfos[index].FirstName = toExport[index].FirstName;
                            clientInfos[index].LastName = toExport[index].LastName;
                            clientInfos[index].BirthDay = toExport[index].BirthDate.ToString("yyyyMMdd");
                            clientInfos[index].FileOffset = (int)export.ExportPatient(toExport[index].ID);
                        }
                        export.ExportUsers();
                        // The client infos are written only after every patient is exported,
                        // because their offsets come from ExportPatient.
                        export.WriteClientInfo(clientInfos);
                        export.NHA_Finalize();
                    }
                    break;
            }
        }

        #endregion // Public methods

        #region Command handlers

        private void OnAddPatientCommand(object obj)
        {
            try
            {
                // A new patient has ID 0, so the window opens in add mode; it starts with today's
                // birth date, the current time as creation date and active state 1.
                Patient patient = new Patient { BirthDate = DateTime.Today, CreateDate = DateTime.Now, ActivePatient = 1 };
                if (ShowPatientWindow(patient))
                {
                    // After OK, SavePatient has stored the patient and reloaded the list, so it
                    // can be selected and then found again by ID for the highlight.
                    SelectPatient(patient);
                    SetHighlightedPatient(patient);
                }
            }
            catch (Exception ex)
            {
                log.Error("PatientManagerControlsLibrary.ViewModel.PatientListControlViewModel.OnAddPatientCommand() " + ex);
                ShowMessage("ErrorMessagesRes:tbFatalError");
            }
        }

        private void OnDeletePatientCommand(object obj)
        {
            // Only the Patient items of the view's selection are deleted; an empty selection does
            // nothing.
            List<Patient> patients = _selectedPatients.OfType<Patient>().ToList();
            if (patients.Count == 0)
            {
                return;
            }

            string message = DefaultConfigurationData.GetResourceByName("MiscRes:tbConfirmDeletePatient");
            // Falls back to an English text when the resource is missing; any answer but OK
            // cancels.
            if (CustomMessageBox.Show(string.IsNullOrEmpty(message) ? "Delete the selected patients?" : message, "Noah 4", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                return;
            }

            try
            {
                DeletePatients(patients);
            }
            catch (Exception ex)
            {
                log.Error("PatientManagerControlsLibrary.ViewModel.PatientListControlViewModel.OnDeletePatientCommand() " + ex);
                ShowMessage("ErrorMessagesRes:tbFatalError");
            }
        }

        /// <summary>
        /// Imports the file given at start (-import) or chosen by the user.
        /// </summary>
        private void OnImportPatientsCommand(object obj)
        {
            string fileName;
            // A file given at start is imported once: the flag is cleared first, so the next run
            // opens the file dialog.
            if (View != null && View.IsImportLaunchMode)
            {
                View.IsImportLaunchMode = false;
                fileName = View.FileNameToImport;
            }
            else
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Noah (*.nha;*.nhax)|*.nha;*.nhax|CSV (*.csv)|*.csv" };
                if (dialog.ShowDialog() != true)
                {
                    return;
                }
                fileName = dialog.FileName;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                ImportFile(fileName);
            }
            catch (ArgumentException ex)
            {
                // ArgumentException texts are shown as they are, since ShowMessage shows its
                // argument itself when no resource of that name exists.
                log.Error("PatientManagerControlsLibrary.ViewModel.PatientListControlViewModel.OnImportPatientsCommand() " + ex);
                ShowMessage(ex.Message);
            }
            catch (Exception ex)
            {
                log.Error("PatientManagerControlsLibrary.ViewModel.PatientListControlViewModel.OnImportPatientsCommand() " + ex);
                ShowMessage("ErrorMessagesRes:tbFatalError");
            }
            finally
            {
                // The wait cursor is reset whether the import succeeds or fails.
                Mouse.OverrideCursor = null;
            }
        }

        private void OnExportPatientsCommand(object obj)
        {
            List<Patient> patients = _selectedPatients.OfType<Patient>().ToList();
            // With nothing selected, every listed patient is exported.
            if (patients.Count == 0)
            {
                patients = Patients.ToList();
            }

            // The chosen name's extension, not the filter index, decides the format in ExportFile.
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog { Filter = "NHAX (*.nhax)|*.nhax|NHA (*.nha)|*.nha|CSV (*.csv)|*.csv|XML (*.xml)|*.xml" };
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                ExportFile(dialog.FileName, patients);
            }
            catch (Exception ex)
            {
                log.Error("PatientManagerControlsLibrary.ViewModel.PatientListControlViewModel.OnExportPatientsCommand() " + ex);
                ShowMessage("ErrorMessagesRes:tbFatalError");
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void OnShowAdvancedCommand(object obj)
        {
            if (AdvancedSearchControlViewModel != null)
            {
                // Toggles visibility, but forces it on while the flag is set; the flag is cleared
                // on every call. Example: visible with flag set stays visible; visible with flag
                // clear becomes hidden.
                AdvancedSearchControlViewModel.IsVisible = !AdvancedSearchControlViewModel.IsVisible || IsComingFromMoreRecentPatient;
            }
            IsComingFromMoreRecentPatient = false;
        }

        #endregion // Command handlers

        #region Private methods

        private bool IsShowAllPatientsChecked()
        {
            return View.IsShowAllPatientsChecked;
        }

        private void SetShowAllPatients(bool showAll)
        {
            // The view's checkbox state is updated when a view exists; the handler then gets the
            // bool through its sender parameter, and the list reloads with the new state.
            if (View != null)
            {
                View.IsShowAllPatientsChecked = showAll;
            }
            IsShowAllPatientsChanged handler = IsShowAllPatientsChangedEvent;
            if (handler != null)
            {
                handler(showAll);
            }
            OnListViewCollectionChanged();
        }

        /// <summary>
        /// Shows the patient window with the fields of the patient field setup (normal and advanced
        /// view); on OK stores the patient with the window's values and the picture chosen.
        /// </summary>
        private bool ShowPatientWindow(Patient patient)
        {
            // The setup builds the window's fields for this patient; IsEdit is true for a stored
            // patient, one whose ID is not 0.
            PatientFieldsSetupConfiguration setup = new PatientFieldsSetupConfiguration(_businessServer, null, NoahUserRights) { PatientId = patient.ID, IsEdit = patient.ID != 0, ObjButtonBackground = new ButtonBackground() };
            BindablePatient bindablePatient = GetBindablePatient(patient);
            // The lambda is the window's check: when required fields are empty it shows their
            // translated names and returns false, otherwise it returns true.
            AddEditPatientWindow window = new AddEditPatientWindow(setup.GetNormalViewFieldsUI(bindablePatient), setup.GetAdvancedViewFieldsUI(bindablePatient), () =>
            {
                List<PatientField> emptyFields = GetEmptyRequiredFields(setup.GetRequiredFields(), bindablePatient);
                if (emptyFields.Count > 0)
                {
                    CustomMessageBox.Show("Fill in the required fields: " + string.Join(", ", emptyFields.Select(f => f.TranslatedName)), "Noah 4", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                return emptyFields.Count == 0;
            });
            // Set once the fields are built: the picture's control first shows its 'no image' picture.
            Noah4PatientData picture = _patientManager.GetPatientData(patient.ID, PatientDataTypesEnum.Picture);
            if (picture != null && picture.Data != null && picture.Data.Length > 0)
            {
                bindablePatient.Image = ImageUtility.GetThumbnail(new MemoryStream(picture.Data));
            }
            // The host window becomes the owner only once it is loaded.
            if (_Window != null && _Window.IsLoaded)
            {
                window.Owner = _Window;
            }
            // Cancel or close returns false before anything is stored.
            if (window.ShowDialog() != true)
            {
                return false;
            }

            // The patient is saved before the picture so a new patient has its ID for
            // PutPatientData.
            SavePatient(patient, bindablePatient);
            if (setup.IsImageChanged)
            {
                // The chosen picture, as ImageUtility keeps it: decoded from its JPEG stream.
                _patientManager.PutPatientData(patient.ID, PatientDataTypesEnum.Picture, ((MemoryStream)((BitmapImage)setup.ImageToSave.Source).StreamSource).ToArray());
            }
            return true;
        }

        private void ShowMessage(string resourceName)
        {
            string text = DefaultConfigurationData.GetResourceByName(resourceName);
            // Resource names and plain texts both work: an empty lookup result shows the argument
            // itself.
            CustomMessageBox.Show(string.IsNullOrEmpty(text) ? resourceName : text, "Noah 4", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private string GetVisibleColumns()
        {
            List<PatientField> fields = _patientListFieldsSetupConfiguration == null ? new List<PatientField>() : _patientListFieldsSetupConfiguration.GetActiveFields();
            // Example: active fields FirstName and LastName give "FirstName,LastName"; no setup or
            // no active field gives the default columns.
            return fields.Count == 0 ? DefaultColumns : string.Join(",", fields.Select(f => f.ID));
        }

        private string GetSortInfo()
        {
            PatientField sorted = _patientListFieldsSetupConfiguration == null ? null : _patientListFieldsSetupConfiguration.GetSortedField();
            // Example: BirthDate sorted Descending gives "BirthDate DESC", any other sort value
            // gives "BirthDate"; without a sorted field the list sorts by "LastName".
            return sorted == null ? "LastName" : sorted.ID + (sorted.SortValue == "Descending" ? " DESC" : "");
        }

        private Noah4Category[] GetCategories()
        {
            // A null or differently typed result becomes an empty array, so callers can iterate
            // without checks.
            return DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetCategories }) as Noah4Category[] ?? new Noah4Category[0];
        }

        private Noah4CategoryReference[] GetCategoryReferences(int patientID)
        {
            return DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetCategoryReferenceBypatientId, Data = patientID }) as Noah4CategoryReference[] ?? new Noah4CategoryReference[0];
        }

        /// <summary>The patient window's fields that are the client patient's own fields, by name.</summary>
        private static IEnumerable<PropertyInfo> GetPatientFieldProperties()
        {
            // Public BindablePatient properties that have a same-named Patient property; their
            // types are not compared.
            return typeof(BindablePatient).GetProperties().Where(p => typeof(Patient).GetProperty(p.Name) != null);
        }

        private object DatabaseCommandHandler(object cmd)
        {
            // The command goes in by reference and whatever the server leaves in the variable is
            // returned, so the result replaces the command; callers cast it with 'as'.
            object command = cmd;
            _businessServer.HandleNoahDataWrapper(ref command);
            return command;
        }

        #endregion // Private methods
    }
}
