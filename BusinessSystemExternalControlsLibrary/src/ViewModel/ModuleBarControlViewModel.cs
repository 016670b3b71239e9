/*
 * Drives a paged, width-sized bar of module buttons for a WPF view. It keeps the full ordered list
 * of modules from the business API and settings, and shows one page of it through a bindable
 * window that next/previous commands and width changes move or resize. Setup runs in this order:
 * construct with a configuration, call Init with the API (which subscribes to its events and
 * builds the lists), then let size-change callbacks fix how many buttons fit. API events keep
 * button active states, settings entries and paging indicators in sync. Button clicks are
 * debounced on a background thread before the module is launched on the UI thread.
 */
namespace BusinessSystemExternalControlsLibrary.ViewModel
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Threading;
  using BusinessSystemExternalControlsLibrary.Controls;
  using BusinessSystemExternalControlsLibrary.Implementation;
  using Privevex.Noah.BusinessAPI;
  using Privevex.Noah.Exceptions;
  using log4net;
  using System.Threading;
  using System.Windows.Forms;
  using CultureInfo = System.Globalization.CultureInfo;
  using LocalizeDictionary = WPFLocalizeExtension.Engine.LocalizeDictionary;
  using Module = Privevex.Noah.BusinessAPI.Module;


  public class ModuleBarControlViewModel : ViewModelBase
  {
        /// <summary>
        /// Callback for the bar panel's size changes. The constructor wires it to
        /// OnSizeChangedAction, and the argument must be a WrapPanel.
        /// </summary>
        public Action<object> SizeChangedAction { get; private set; }

        /// <summary>
        /// Working copy of the modules being shown. Each rebuild clears it and refills it before
        /// NoahModule wrappers are made from it.
        /// </summary>
        private Modules _modules = new Modules();

        /// <summary>
        /// Page size used before any width has been measured.
        /// </summary>
        private const int MODULE_COUNT = 8;
        /// <summary>
        /// Width given to one button, in the same units as the panel's ActualWidth. All slot counts
        /// come from dividing or multiplying by this value.
        /// </summary>
        private const int BUTTON_SIZE = 119;

        /// <summary>
        /// How far past zero the leftover width may go before a slot is removed. With 8 buttons
        /// (952 wide) on a 950-wide panel the overflow is -2, so nothing changes; at 900 wide it is
        /// -52 and the page shrinks.
        /// </summary>
        private const double SCALING_DIFF = -9;
        /// <summary>
        /// Position written to settings for modules that have no saved entry yet.
        /// </summary>
        private const int DEFAULT_POSITION = 1000;
        private BusinessAPI _businessApi;

        /// <summary>
        /// Shared by every instance, so clicks on any module bar in the process are debounced
        /// together. It is non-null only while a click is waiting out the double-click interval.
        /// </summary>
        private static AutoResetEvent _resetEvent = null;

        /// <summary>
        /// Guards creating and tearing down _resetEvent, so only one waiting thread owns a given
        /// event.
        /// </summary>
        private static object _resetEventLock = new object(); 

        private ModuleBarConfiguration _settings;
        /// <summary>
        /// Index in NoahModules just past the last module put on the page. Next paging starts from
        /// it.
        /// </summary>
        private int _nextIndex;
        /// <summary>
        /// Start index that previous paging reads from. It drops below zero only briefly and is
        /// then reset to 0.
        /// </summary>
        private int _previousIndex;

        /// <summary>
        /// When true, the next size change recomputes the page size from scratch instead of growing
        /// or shrinking by one. It starts true and is set again when the window is maximized.
        /// </summary>
        private bool _isSuppressed;
        /// <summary>
        /// Slot count waiting to be applied by the next InitModuleBarData. Zero means there is
        /// nothing to apply, and that call always resets it to zero.
        /// </summary>
        private int _count;
        /// <summary>
        /// ModuleCount as it was before InitModuleBarData last overrode it. Restoring the window
        /// and adding modules read it.
        /// </summary>
        private int _oldCount = 0;
        /// <summary>
        /// Written by the debounce thread on each wait. It is true while more clicks keep arriving
        /// inside the double-click interval.
        /// </summary>
        private bool _isSignelled;


        private string _dummyReload;

    
        
        /// <summary>
        /// Number of button slots on a page. Paging, GetRange calls and the enable rules all assume
        /// it does not exceed NoahModules.Count once InitModuleBarData has run.
        /// </summary>
        public int ModuleCount { get; set; }

        public BusinessAPI BusinessAPI { get; set; }

        /// <summary>
        /// Taken from the current WPF application when the object is built, so construction needs a
        /// running Application. Every UI-bound update is marshalled through it.
        /// </summary>
        private readonly Dispatcher _dispatcher = System.Windows.Application.Current.Dispatcher;

        /// <summary>
        /// Window onto NoahModules that the view binds to. Paging clears it and refills it in place
        /// rather than replacing the collection.
        /// </summary>
        private ObservableCollection<NoahModule> _visibleModules;
        public ObservableCollection<NoahModule> VisibleModules
        {
          get { return _visibleModules; }
          set
          {
            if (_visibleModules != value)
            {
              _visibleModules = value;
              OnPropertyChanged("VisibleModules");
            }
          }
        }


        private bool _isNextButtonEnabled;
        public bool IsNextButtonEnabled
        {
          get { return _isNextButtonEnabled; }
          set
          {
            if (_isNextButtonEnabled != value)
            {
              _isNextButtonEnabled = value;
              OnPropertyChanged("IsNextButtonEnabled");
            }
          }
        }

        /// <summary>
        /// Holds ButtonStateEnum values. Disabled and Enabled follow the plain next button, and
        /// Opened is set when an active module sits beyond the current page.
        /// </summary>
        private Enum _isNextActiveButtonEnabled;
        public Enum IsNextActiveButtonEnabled
        {
          get { return _isNextActiveButtonEnabled; }
          set
          {
            if (_isNextActiveButtonEnabled != value)
            {
              _isNextActiveButtonEnabled = value;
              OnPropertyChanged("IsNextActiveButtonEnabled");
            }
          }
        }


        private bool _isPreviousButtonEnabled;
        public bool IsPreviousButtonEnabled
        {
          get { return _isPreviousButtonEnabled; }
          set
          {
            if (_isPreviousButtonEnabled != value)
            {
              _isPreviousButtonEnabled = value;
              OnPropertyChanged("IsPreviousButtonEnabled");
            }
          }
        }

        /// <summary>
        /// Counterpart of IsNextActiveButtonEnabled for modules before the current page. It becomes
        /// Opened when paging hides an active module behind the previous button.
        /// </summary>
        private Enum _isPreviousActiveButtonEnabled;
        public Enum IsPreviousActiveButtonEnabled
        {
          get { return _isPreviousActiveButtonEnabled; }
          set
          {
            if (_isPreviousActiveButtonEnabled != value)
            {
              _isPreviousActiveButtonEnabled = value;
              OnPropertyChanged("IsPreviousActiveButtonEnabled");
            }
          }
        }

        /// <summary>
        /// Holds the localized text found by resource name for the current language ID.
        /// Init(BusinessAPI) sets it on the UI thread.
        /// </summary>
        public string DummyReload
        {
          get { return _dummyReload; }
          set
          {
            if (_dummyReload != value)
            {
              _dummyReload = value;
              OnPropertyChanged("DummyReload");
            }
          }
        }


        private ICommand _contextMenuConfigModuleBarCommand;
        /// <summary>
        /// Each command is created on first access and reused afterwards.
        /// </summary>
        public ICommand ContextMenuConfigModuleBarCommand
        {
          get
          {
            if (_contextMenuConfigModuleBarCommand == null)
            {
              _contextMenuConfigModuleBarCommand = new DelegateCommand<object>(OnContextMenuConfigModuleBarCommand);
            }
            return _contextMenuConfigModuleBarCommand;
          }
        }

        private ICommand _previousButtonCommand;
        public ICommand PreviousButtonCommand
        {
          get
          {
            if (_previousButtonCommand == null)
            {
              _previousButtonCommand = new DelegateCommand<object>(OnPreviousButtonCommand);
            }
            return _previousButtonCommand;
          }
        }

        private ICommand _nextButtonCommand;
        public ICommand NextButtonCommand
        {
            get
            {
                if (_nextButtonCommand == null)
                {
                    _nextButtonCommand = new DelegateCommand<object>(OnNextButtonCommand);
                }
                return _nextButtonCommand;
            }
        }

        /// <summary>
        /// Full ordered list of module wrappers that pages are cut from. In the user-defined case a
        /// rebuild replaces it with a new list, so anything holding the old reference keeps the old
        /// order.
        /// </summary>
        public List<NoahModule> NoahModules = new List<NoahModule>();


        /// <summary>
        /// Only stores state. Data loading waits for Init(BusinessAPI), which needs _settings set
        /// here. Any exception is logged and swallowed, leaving a partly built object.
        /// </summary>
        public ModuleBarControlViewModel(ModuleBarConfiguration settings)
        {
            try
            {
              VisibleModules = new ObservableCollection<NoahModule>();
              ModuleCount = MODULE_COUNT;

              // Adding to a null delegate yields just this handler, so the callback exists even
              // though the setter is private.
              this.SizeChangedAction += this.OnSizeChangedAction;
              _isSuppressed = true;

              _settings = settings;
            }
            catch (Exception ex)
            {
              log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.ctr() " + ex, new object[0]);
            }
        }

        /// <summary>
        /// Rebuilds everything from the API's module list, keeping only modules whose Show flag is
        /// set. It is also the handler the configuration dialog raises after a change. _nextIndex
        /// is reset so the page restarts at the first module.
        /// </summary>
        private void Init()
        {
            List<Module> modules;

            Modules tempModules = _businessApi.Modules;

            _nextIndex = 0;

            List<Module> notHiddenModules =
                tempModules.Where(fm => fm.Show).ToList();

            // When the settings report a user-defined order, API order is kept here and
            // InitNoahModulesCollection later sorts by saved Position. Otherwise modules are
            // ordered by registration date.
            var useDefaultValue = _settings.IsUserDefined();

            if (useDefaultValue)
                modules = notHiddenModules;
            else
                modules = notHiddenModules.OrderBy(m => m.RegistrationDate).ToList();
          
            InitNoahModulesCollection(modules, useDefaultValue);
            
            InitModuleBarData();
            InitModuleBarControls();
        }

        /// <summary>
        /// Opens the configuration dialog modally over the current module list and settings. A
        /// fresh dialog view model is made on each call, so its update handler is attached only
        /// once per dialog. Failures are logged and rethrown.
        /// </summary>
        private void OnContextMenuConfigModuleBarCommand(object obj)
        {
                
          try
          {
            var w = new ModuleBarConfigWindow();

            var moduleBar = new ModuleBarConfigControlViewModel(NoahModules, _settings);
            moduleBar.MuduleBarUpdated += this.Init;
            w.DataContext = moduleBar;

            w.ShowDialog();
          }
          catch (Exception ex)
          {
            log.Error("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.OnMenuConfigModuleBarCommand() " + ex);
            throw;
          }
        }

        /// <summary>
        /// Fits the page to the panel width. In suppressed mode it derives the slot count directly,
        /// for example a 1000-wide panel gives 1000/119 = 8 slots. Otherwise it compares the
        /// leftover width with one button: it grows one slot at a time and recurses until no full
        /// button fits or all modules show, and it shrinks one slot per call once the overflow
        /// reaches SCALING_DIFF. Every resize restarts paging at the first module.
        /// </summary>
        private void OnSizeChangedAction(object obj)
        {
          try
          {
            var actualWidth =   ((System.Windows.Controls.WrapPanel) obj).ActualWidth;

            if (this._isSuppressed) 
            {
           
              // The width is cast to int first, so this is integer division and always rounds
              // down.
              this._count = (int)actualWidth / BUTTON_SIZE;
           
              this._nextIndex = 0;
              InitModuleBarData();
              InitModuleBarControls();
              
              this._isSuppressed = false;
              return;
            }

            var visibleModulesCount = this.VisibleModules.Count;
            var noahModulesCount = this.NoahModules.Count;

            double visibleModulesWidth = (visibleModulesCount) * BUTTON_SIZE;
            double remainedWidth = (actualWidth) - visibleModulesWidth;

            // Grows only when at least one whole button fits. Shrinks only when the overflow is 9
            // or more, which keeps small jitters from toggling the page size.
            var raiseChanged =  remainedWidth >= BUTTON_SIZE;
            var lowerChanged =   remainedWidth <= SCALING_DIFF;
            
            if (raiseChanged && visibleModulesCount < noahModulesCount)
            {
              ModuleCount += 1;
              this._nextIndex = 0;
              InitModuleBarData();
              InitModuleBarControls();
              // Recursion adds another slot if there is still room. It stops once remainedWidth
              // drops below BUTTON_SIZE or every module is visible.
              this.OnSizeChangedAction(obj);
            }

            if (remainedWidth < 0)
            {
              if (lowerChanged)
              {
                ModuleCount -= 1;
                this._nextIndex = 0;
                InitModuleBarData();
                InitModuleBarControls();
              }
            }
            
          }
          catch (Exception ex)
          {
            log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel::OnSizeChangedAction() " + ex, new object[0]);
          }
        }

        /// <summary>
        /// Shows the ModuleCount modules starting at _previousIndex and moves both indices back by
        /// one per shown item. Example with 20 modules and 8 slots after reaching the last page
        /// (indices 8 and 24): it shows 8..15 and leaves the indices at 0 and 16. The next call
        /// shows 0..7, drives _previousIndex to -8, which disables previous, and leaves _nextIndex
        /// at 8. It then re-enables next and marks it Opened if an active module is no longer
        /// visible.
        /// </summary>
        public void OnPreviousButtonCommand(object obj, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
          try
          {
            // Active modules are captured before the page is cleared. This lets the code tell
            // whether paging hid any of them.
            var activeNoahModules = VisibleModules.Where(m => m.IsActive).ToList();

            VisibleModules.Clear();

            var prewRange = NoahModules.GetRange(_previousIndex , ModuleCount);

            foreach (var noahModul in prewRange)
            {
              _previousIndex--;
              _nextIndex--;
              VisibleModules.Add(noahModul);
            }

            if (_previousIndex < 0)
            {
              IsPreviousButtonEnabled = false;
              IsPreviousActiveButtonEnabled = ButtonStateEnum.Disabled;
              _previousIndex = 0;
            }
        
                // Keeps _nextIndex at least one page in, so the next command never re-reads from
                // before the first page.
                if (_nextIndex < ModuleCount)
                {
                    _nextIndex = ModuleCount;
                }
        
                IsNextButtonEnabled = true;
                IsNextActiveButtonEnabled = ButtonStateEnum.Enabled;

                foreach (var noahModul in activeNoahModules)
                {
                    if (!VisibleModules.Contains(noahModul))
                    {
                        IsNextActiveButtonEnabled = ButtonStateEnum.Opened;
                    }
                }
            }
          catch (Exception ex)
          {
            log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel::OnPreviousButtonCommand(obj,e) " + ex, new object[0]);
          }
        }

        /// <summary>
        /// Command entry point with no routed event args. The overloads are kept apart so both
        /// delegate and routed commands can call the same logic.
        /// </summary>
        public void OnPreviousButtonCommand(object obj)
        {
            try
            {
              this.OnPreviousButtonCommand(obj, null);
            }
            catch (Exception ex)
            {
              log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel::OnPreviousButtonCommand(obj) " + ex, new object[0]);
            }
        }

        /// <summary>
        /// Moves forward one page. Pages are taken from _nextIndex, and _previousIndex is set one
        /// page behind the old _nextIndex. When no more than a page is left, the range is shifted
        /// left so the last page is always full. With 20 modules, 8 slots and _nextIndex 16, four
        /// remain, the deficit is 4 and modules 12..19 are shown, repeating 12..15, while
        /// _nextIndex runs on to 24. That branch also disables next.
        /// </summary>
        public void OnNextButtonCommand(object obj, ExecutedRoutedEventArgs e)
        {
            try
            {
                var activeNoahModules = VisibleModules.Where(m => m.IsActive).ToList();
                 
                VisibleModules.Clear();

                // True when the rest of the list fits on one page. That makes this the final page.
                if (NoahModules.Count - _nextIndex <= ModuleCount)
                {
                    _previousIndex = _nextIndex - ModuleCount;
                    int deficit = ModuleCount - (NoahModules.Count - _nextIndex);
                    var inputedNoahModules = NoahModules.GetRange(_nextIndex - deficit, ModuleCount);

                    foreach (var noahModul in inputedNoahModules)
                    {
                        _nextIndex++;
                        VisibleModules.Add(noahModul);
                    }

                    IsNextButtonEnabled = false;
                    IsNextActiveButtonEnabled = ButtonStateEnum.Disabled;
                    IsPreviousButtonEnabled = true;
                    IsPreviousActiveButtonEnabled = ButtonStateEnum.Enabled;

                    foreach (var noahModul in activeNoahModules)
                    {
                        if (!VisibleModules.Contains(noahModul))
                        {
                            IsPreviousActiveButtonEnabled = ButtonStateEnum.Opened;
                        }
                    }
                }
                else
                {
                    // Middle page: next stays enabled because modules remain past this page.
                    // Example: from _nextIndex 8 this shows 8..15 and moves _nextIndex to 16.
                    _previousIndex = _nextIndex - ModuleCount;

                    var inputedNoahModules = NoahModules.GetRange(_nextIndex, ModuleCount);

                    foreach (var noahModul in inputedNoahModules)
                    {
                        _nextIndex++;
                        VisibleModules.Add(noahModul);
                    }

                    IsPreviousButtonEnabled = true;
                    IsPreviousActiveButtonEnabled = ButtonStateEnum.Enabled;

                    foreach (var noahModul in activeNoahModules)
                    {
                        if (!VisibleModules.Contains(noahModul))
                        {
                            IsPreviousActiveButtonEnabled = ButtonStateEnum.Opened;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
              log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel::OnNextButtonCommand(obj,e) " + ex, new object[0]);
            }
        }


        private void OnNextButtonCommand(object obj)
        {
            try
            {
                this.OnNextButtonCommand(obj, null);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel::OnNextButtonCommand(obj) " + ex, new object[0]);
            }
        }


        /// <summary>
        /// Routed-command handlers mirror the bound enable flags. Marking the args handled stops
        /// WPF from routing the query further.
        /// </summary>
        public void CanPreviousPageCommandExecute(object sender,CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsPreviousButtonEnabled;
            e.Handled = true;
        }

        public void CanNextPageCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsNextButtonEnabled;
            e.Handled = true;
        }

        /// <summary>
        /// Debounces clicks. The first click creates the shared event and starts waiting. Any click
        /// within the system double-click interval sets the event and exits, and each set restarts
        /// the wait. The launch runs only after one full quiet interval, using the sender of the
        /// click that started the wait. Later clicks' senders are dropped.
        /// </summary>
        public void OnModuleBarButtonClick(object sender)
        {
            if (log.IsDebugEnabled)
            {
              NoahModule module = sender as NoahModule;
              if (module != null)
                log.DebugFormat("Module Bar Button for module {0} clicked ", module.Module.Name);
              else
                log.DebugFormat("Module Bar Button for module 'Null' clicked ");
            }

            Thread thr = new Thread(() =>
            {
                bool lockTaken = false;

                try
                {
                    // Checking and creating the event inside the lock lets exactly one thread
                    // become the waiter. Others only signal it.
                    Monitor.Enter(_resetEventLock, ref lockTaken);

                    if (_resetEvent == null)
                    {
                        _resetEvent = new AutoResetEvent(false);
                    }
                    else
                    {
                        _resetEvent.Set();
                        return;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_resetEventLock);
                    }
                }

                // WaitOne returns true when signalled before the timeout. The loop therefore ends
                // only after a full DoubleClickTime with no new click.
                do
                {
                    _isSignelled = _resetEvent.WaitOne(SystemInformation.DoubleClickTime);
                } while (_isSignelled);

                bool lockReleased = false;

                try
                {
                    // Tearing down under the same lock means a click arriving now either signals
                    // before the teardown or finds null and starts a new wait.
                    Monitor.Enter(_resetEventLock, ref lockReleased);
                    _resetEvent.Close();
                    _resetEvent = null;
                }
                finally
                {
                    if (lockReleased)
                    {
                        Monitor.Exit(_resetEventLock);
                    }
                }
                
                // Launching happens on the UI thread because the error dialogs and module launch
                // must run there. Already-launched errors show a localized message from embedded
                // resources; any other error shows its message.
                _dispatcher.InvokeIfRequired(
                    () =>
                    {
                        if (sender is NoahModule)
                        {
                            NoahModule module = sender as NoahModule;
                            var m = module.Module;
                            try
                            {
                                m.LaunchWithAction(null); 
                            }
                            catch (Noah_E_Module_Already_LaunchedException ex)
                            {
                                int number;
                                string message;
                                string caption;
                                DefaultConfigurationData.GetEmbeddedError("Noah_E_Module_Already_LaunchedException",
                                    out number, out message, out caption, _businessApi.LanguageID);
                                CustomMessageBox.Show(caption, message, MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                            catch (Noah_E_Module_OfSameType_Already_LaunchedException ex)
                            {
                                int number;
                                string message;
                                string caption;
                                DefaultConfigurationData.GetEmbeddedError(
                                    "Noah_E_Module_OfSameType_Already_LaunchedException", out number, out message,
                                    out caption, _businessApi.LanguageID);
                                CustomMessageBox.Show(caption, message, MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                            catch (Exception ex)
                            {
                                CustomMessageBox.Show(ex.Message);
                            }
                        }
                    });
            });

            thr.Start();
        }

        /// <summary>
        /// Rebuilds NoahModules from the given modules. It adds a settings entry at
        /// DEFAULT_POSITION for any module the settings lack, or for every module when the settings
        /// return null. It then copies each saved Position onto the matching wrapper and sorts by
        /// Position only in the user-defined case. Malformed ID or Position text makes int.Parse
        /// throw out of this method.
        /// </summary>
        private void InitNoahModulesCollection(List<Module> sortedModules, bool isUserDefined)
        {
            this._modules.Clear();

            foreach (Module module in sortedModules)
            {
                this._modules.Add(module);
            }
            
            NoahModules.Clear();

            this.InitNoahModulesCollection();

            var modules = _settings.GetSortedModules();
            
            if (modules != null)
              foreach (NoahModule module in NoahModules)
              {
                 // A module counts as known when some settings entry's ID attribute equals its
                 // ModuleID written as text.
                 var count = modules.Where(m => m.Attribute("ID").Value == module.Module.ModuleID.ToString()).ToList().Count;
                 
                 if (count == 0)
                 {
                     this._settings.AddModule(module.Module.ModuleID, DEFAULT_POSITION, module.Module.Name);
                 }
              } 
            else
              foreach (NoahModule module in NoahModules)
              {
                this._settings.AddModule(module.Module.ModuleID, DEFAULT_POSITION, module.Module.Name);
              }

            // Read again so the entries added just above are included when positions are copied.
            modules = _settings.GetSortedModules();
            
            foreach (var m in modules)
            {
                int mID = int.Parse(m.Attribute("ID").Value);
                int pos = int.Parse(m.Attribute("Position").Value);
                var module = NoahModules.Find(o => o.Module.ModuleID == mID);
                if (module != null)
                    module.Position = pos;
            }
            if (isUserDefined) 
              {
              // OrderBy is stable, so modules sharing a position, such as several at
              // DEFAULT_POSITION, keep their earlier relative order.
              var orderedList = NoahModules.OrderBy(el => el.Position).Select(m => m).ToList();
              NoahModules = orderedList;
            }
        }

        /// <summary>
        /// Wraps every module in _modules as an inactive, displayable button. Each button opens the
        /// configuration dialog and reports clicks to the debounce logic.
        /// </summary>
        private void InitNoahModulesCollection()
        {
            foreach (var module in this._modules)
            {
                NoahModule tmpModule = new NoahModule
                {
                    Module = module,
                    IsActive = false,
                    IsDisplayable = true,
                    MenuConfigModuleBarCommand = new DelegateCommand<object>(OnContextMenuConfigModuleBarCommand),
                    ModuleBarButtonClickAction = OnModuleBarButtonClick
                }; 

                NoahModules.Add(tmpModule);
            }
        }
        
        /// <summary>
        /// Fills the first page from _nextIndex on the UI thread. Any pending _count is applied
        /// first: it becomes the page size, capped at the module count, and the old size is saved
        /// in _oldCount. Then up to ModuleCount modules are copied in and _nextIndex is advanced. A
        /// range running past the list end makes GetRange throw, and that is only logged.
        /// </summary>
        private void InitModuleBarData()
        {
            try
            {
              this._dispatcher.InvokeIfRequired(() =>
              {
              VisibleModules.Clear();

              // When every module fits, the page size becomes the module count. For example, 12
              // slots' worth of width with 5 modules gives ModuleCount 5.
              if (this._count >= NoahModules.Count)
              {
                  this._oldCount = this.ModuleCount;
                  this.ModuleCount = NoahModules.Count;
              }
              else
              {
                if (this._count != 0)
                {
                  this._oldCount = ModuleCount;
                  this.ModuleCount = this._count;
                }
              }
           
              this._count = 0;
              int count = this.ModuleCount;
              
              if (NoahModules.Count <= ModuleCount)
                count = NoahModules.Count;
              List<NoahModule> modules = NoahModules.GetRange(_nextIndex, count);
              _previousIndex = _nextIndex;

              foreach (var noahModul in modules)
              {
                _nextIndex++;
                VisibleModules.Add(noahModul);
              }
             });
            }
            catch (Exception ex)
            {
              log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.InitModuleBarData() " + ex, new object[0]);
            }
        }

        /// <summary>
        /// Sets the paging buttons for a freshly filled first page. Next is enabled only when
        /// modules outnumber slots. Previous is only ever disabled here, never enabled. An active
        /// module at an index past the first page marks next as Opened.
        /// </summary>
        private void InitModuleBarControls()
        {
          this.IsNextButtonEnabled = NoahModules.Count > ModuleCount;
          this.IsNextActiveButtonEnabled = NoahModules.Count > ModuleCount ? new ButtonStateEnum() : ButtonStateEnum.Disabled;

          if (NoahModules.Count == VisibleModules.Count || _previousIndex <=0)
            {
                this.IsPreviousButtonEnabled = false;
                this.IsPreviousActiveButtonEnabled = ButtonStateEnum.Disabled;
            }

            var activeModules = NoahModules.Where(m => m.IsActive).ToList();

            foreach (var noahModule in activeModules)
            {
              var index = NoahModules.IndexOf(noahModule);
              if (index >= ModuleCount)
                this.IsNextActiveButtonEnabled = ButtonStateEnum.Opened;
            }
        }

        public void Init(BusinessAPI businessServer, bool canSetUserCnfOptions)
        {
            Init(businessServer);
        }

        /// <summary>
        /// Stores the API, re-subscribes to its events and rebuilds the bar. Removing the handler
        /// before adding it keeps repeated calls, such as on language change, from attaching it
        /// twice. Failures are logged and rethrown.
        /// </summary>
        public void Init(BusinessAPI businessServer)
        {
            try
            {
                this._businessApi = businessServer;
                this._businessApi.BusinessAPIEvent -= OnNoahBusinessAPIEvent;
                this._businessApi.BusinessAPIEvent += OnNoahBusinessAPIEvent;
                this.BusinessAPI = businessServer;

                this._dispatcher.InvokeIfRequired(() =>
                {
                    this.DummyReload = DefaultConfigurationData.GetEmbeddedResourceByName("mnuConfigureModuleOrder", this.BusinessAPI.LanguageID);
                });
                this.Init();

            }
            catch (Exception ex)
            {
                log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.Init(BusinessAPI businessServer) " + ex, new object[0]);
                throw;
            }

        }

        /// <summary>
        /// Maximizing makes the next size change recompute the page size from width. Returning to
        /// normal queues the size saved in _oldCount for the next InitModuleBarData. Other states
        /// change nothing.
        /// </summary>
        public void Init(WindowState windowState)
        {
            try
            {
                switch (windowState)
                {
                    case WindowState.Maximized:
                        this._isSuppressed = true;
                        break;
                    case WindowState.Normal:
                        this._count = this._oldCount;
                        break;
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.Init(WindowState windowState) " + ex, new object[0]);
                throw;
            }
        }
      
        /// <summary>
        /// Frame and document events need no bar update and are ignored. Module and language events
        /// go to their handlers.
        /// </summary>
        public void OnNoahBusinessAPIEvent(IBusinessAPIEventArg arg)
        {
            switch (arg.EventType)
            {
                case BusinessAPI.NOAHEventType.FRAME_ADD:
                case BusinessAPI.NOAHEventType.FRAME_REMOVE:
                case BusinessAPI.NOAHEventType.DOCUMENT_NEW:
                case BusinessAPI.NOAHEventType.DOCUMENT_ADD:
                case BusinessAPI.NOAHEventType.DOCUMENT_REMOVE:
                    break;
                case BusinessAPI.NOAHEventType.MODULE_DISCONNECTED:
                    OnModuleDisconnected(arg);
                    break;
                case BusinessAPI.NOAHEventType.MODULE_CONNECTED:
                    OnModuleConnected(arg);
                    break;
                case BusinessAPI.NOAHEventType.LANGUAGE_CHANGED:
                    OnLanguageChanged();
                    break;
                case BusinessAPI.NOAHEventType.MODULE_ADDED:
                    OnModuleAdded(arg);
                    break;
                case BusinessAPI.NOAHEventType.MODULE_REMOVED:
                    OnModuleRemoved(arg);
                    break;
                case BusinessAPI.NOAHEventType.MODULE_UPDATED:
                    OnModuleUpdated(arg);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Marks a module's button inactive only when its last running instance has gone. If
        /// several API modules share the ID, the last match's running list is used. The paging
        /// indicators are then rechecked on the UI thread.
        /// </summary>
        private void OnModuleDisconnected(IBusinessAPIEventArg args)
        {
            if (args == null)
                return;
            if (args.ModuleId <= 0)
                return;

            try
            {
                RunningModules modules = null;

                foreach (var module in _businessApi.Modules)
                {
                    if (module.ModuleID == args.ModuleId)
                        modules = module.RunningModules;
                }

                if (modules != null && modules.Count == 0)
                {
                    _dispatcher.InvokeIfRequired(
                        () =>
                        {
                            SetModuleButtonStyle(args.ModuleId, false);
                            SetPagingButtonsStyle(args.ModuleId);
                        });
                }
            }
            catch (Exception ex)
            {
              log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.OnModuleDisconnected() " + ex, new object[0]);
            }
        }
        
        /// <summary>
        /// Module additions always run on the UI thread because they rebuild bound collections.
        /// Failures are logged and rethrown.
        /// </summary>
        private void OnModuleAdded(IBusinessAPIEventArg args)
        {
            try
            {
                this._dispatcher.InvokeIfRequired(
                                       () =>
                                       {
                                       this.ModuleAdded(args.ModuleId);
                                       });
            }
            catch (Exception ex)
            {
                log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.OnModuleAdded() " + ex, new object[0]);
                throw;
            }
        }

        /// <summary>
        /// Ignores missing args and non-positive IDs, then removes and rebuilds on the UI thread.
        /// </summary>
        private void OnModuleRemoved(IBusinessAPIEventArg args)
        {
            try
            {
                if (args == null)
                    return;
                if (args.ModuleId <= 0)
                    return;

                this._dispatcher.InvokeIfRequired(() => 
                                                  this.ModuleRemoved(args.ModuleId));
            }
            catch (Exception ex)
            {
              log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.OnModuleRemoved() " + ex, new object[0]);
              throw;
            }
        }

        private void OnModuleUpdated(IBusinessAPIEventArg args)
        {
            try
            {
              if (args == null)
                return;
              if (args.ModuleId <= 0)
                return;
            }
            catch (Exception ex)
            {
              log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.OnModuleUpdated() " + ex, new object[0]);
              throw;
            }
        }
  
        /// <summary>
        /// Marks the button active only on the first running instance (count exactly 1). Later
        /// instances leave it unchanged. SetModuleButtonStyle marshals the change to the UI thread
        /// itself.
        /// </summary>
        private void OnModuleConnected(IBusinessAPIEventArg args)
        {
            if (args == null)
                return;
            if (args.ModuleId <= 0)
                return;
            try
            {
                RunningModules modules = null;

                foreach (var module in _businessApi.Modules)
                {
                    if (module.ModuleID == args.ModuleId)
                        modules = module.RunningModules;
                }

                if (modules != null && modules.Count == 1)
                {
                    this.SetModuleButtonStyle(args.ModuleId, true);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.OnModuleConnected() " + ex, new object[0]);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the bar and switches the localization culture on the UI thread at data-binding
        /// priority. A LanguageID of 0 is replaced by a fixed identifier first. An identifier that
        /// CultureInfo rejects throws before anything is dispatched, and the error is only logged.
        /// </summary>
        private void OnLanguageChanged()
        {
          int language;
            try
            {
              language = 0;
                if (this._businessApi.LanguageID == 0)
                    language = 1033;
                else
                   language = this._businessApi.LanguageID;
                
                var ci = new CultureInfo(language);

                this._dispatcher.InvokeIfRequired(
                        () =>
                        {
                          this.Init(_businessApi);
                          LocalizeDictionary.Instance.Culture = ci;
                        }, DispatcherPriority.DataBind);
            }
            catch (Exception ex)
            {
              log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.OnLanguageChanged() " + ex, new object[0]);
            }
        }
  
        /// <summary>
        /// Takes the API's current module set and adds a settings entry at DEFAULT_POSITION for the
        /// new module, then rebuilds. An unknown ID does nothing. The page grows to the new total
        /// only while that total still fits in the earlier saved size: with _oldCount 8,
        /// ModuleCount 6 and 7 modules, ModuleCount becomes 7.
        /// </summary>
        private void ModuleAdded(int moduleID)
        {
            try
            {
                _modules = _businessApi.Modules;

                Module newModule = null;

                foreach (var module in this._modules)
                {
                    if (module.ModuleID == moduleID)
                        newModule = module;
                }

                if (newModule != null)
                {
                    _settings.AddModule(moduleID, DEFAULT_POSITION, newModule.Name);

                    if (_modules.Count <= _oldCount && _modules.Count > ModuleCount)
                    {
                        ModuleCount = _modules.Count;
                    }

                   Init();
                  }
            }

            catch (Exception ex)
            {
              log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.ModuleAdded() " + ex, new object[0]);
              throw;
            }
        }

        /// <summary>
        /// The settings entry is removed before the rebuild, so the rebuild does not add it back
        /// for a module the API still lists.
        /// </summary>
        private void ModuleRemoved(int moduleID)
        {
            try
            {
                _settings.RemoveModule(moduleID);
                Init();
            }
            catch (Exception ex)
            {
              log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.ModuleRemoved() " + ex, new object[0]);
              throw;
            }
        }

        /// <summary>
        /// Sets the active flag on the first wrapper with this ID, on the UI thread. An unknown ID
        /// does nothing.
        /// </summary>
        private void SetModuleButtonStyle(int moduleID, bool isActive)
        {
            try
            {
                NoahModule module = null;
                List<NoahModule> modulesList = NoahModules.Where(p => p.Module.ModuleID == moduleID).ToList();
                if (modulesList.Count != 0)
                {
                    module = modulesList[0];
                }

                this._dispatcher.InvokeIfRequired(() =>
                {
                  if (module != null)
                    {
                      module.IsActive = isActive;
                    }
                });

            }
            catch (Exception ex)
            {
                log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.SetModuleButtonStyle() " + ex, new object[0]);
            }
        }

        /// <summary>
        /// Called after a module stops. If the module sits on an earlier page and no module there
        /// is still active, the previous indicator drops from Opened back to Enabled. The same
        /// check is run on the later pages for the next indicator. An empty page makes
        /// VisibleModules[0] throw, and that is only logged.
        /// </summary>
        private void SetPagingButtonsStyle(int moduleID)
        {
            try
            {
                NoahModule module = NoahModules.Find(m => m.Module.ModuleID == moduleID);
              
                if (module == null)
                  return;
              
                int currModelIndex = NoahModules.IndexOf(VisibleModules[0]);
              
                // Index 0 means nothing lies before the page. Only when it is greater than 0 are
                // modules 0..index-1 checked.
                if (currModelIndex > 0)
                {
                    List<NoahModule> prevModules = NoahModules.GetRange(0, currModelIndex);
                    bool isContains = prevModules.Contains(module);
                    if (isContains)
                    {
                        this._dispatcher.InvokeIfRequired(
                            () =>
                            {
                                if (prevModules.Find(m => m.IsActive) == null)
                                {
                                    IsPreviousActiveButtonEnabled = ButtonStateEnum.Enabled;
                                }
                            });
                    }
                }

                {
                    // Covers modules after the last visible one. With 20 modules and the last
                    // visible at 19, offset is 1 and the range is empty, so nothing changes.
                    currModelIndex = NoahModules.IndexOf(VisibleModules.Last());
                    int offset = NoahModules.Count - currModelIndex;
                    List<NoahModule> nexModules = NoahModules.GetRange(currModelIndex + 1, offset - 1);
                    bool isContains = nexModules.Contains(module);
                    if (isContains)
                    {
                        this._dispatcher.InvokeIfRequired(() =>
                        {
                            if (nexModules.Find(m => m.IsActive) == null)
                            {
                                IsNextActiveButtonEnabled = ButtonStateEnum.Enabled;
                            }
                        });
                    }
                }
            }

            catch (Exception ex)
            {
                log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.ModuleBarControlViewModel.SetPagingButtonsStyle() " + ex, new object[0]);
            }
        }   
   }
}
