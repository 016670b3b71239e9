/*
 * Backs the dialog that reorders the module bar. It holds the module list, mirrors it into an
 * observable collection for binding, and moves one module up or down by its index. Init reads from
 * the settings whether the user ordered the modules by hand, and either a move or a change of
 * IsDefault enables CanSave. Save writes every module's ID and Position with the order type
 * through the settings object, clears CanSave, raises MuduleBarUpdated and sets DialogResult on
 * the window passed as the command parameter, while Cancel only sets DialogResult. _modules is the
 * list that gets reordered, and ModulesCollection is rebuilt from it after each move.
 */
namespace BusinessSystemExternalControlsLibrary.ViewModel
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Windows;
	using System.Windows.Input;
	using BusinessSystemExternalControlsLibrary.Implementation;

	public class ModuleBarConfigControlViewModel : DependencyObject
	{
        #region Members

        /// <summary>
        /// Defaults to null, but Init replaces it with an empty collection before anything else, so
        /// InitModulesCollection can always Clear it.
        /// </summary>
        public static readonly DependencyProperty ModulesCollectionProperty = DependencyProperty.Register("ModulesCollection",
            typeof(ObservableCollection<NoahModule>), typeof(ModuleBarConfigControlViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// -1 means no selection. A move sets it to the moved module's new index, so the selection
        /// follows that module.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsIndexProperty = DependencyProperty.Register("SelectedItemsIndex",
            typeof(int), typeof(ModuleBarConfigControlViewModel), new UIPropertyMetadata(-1));

        /// <summary>
        /// Stays false until a move or a change of IsDefault, and Save sets it back to false.
        /// </summary>
        public static readonly DependencyProperty CanSaveProperty = DependencyProperty.Register("CanSave", 
            typeof(bool), typeof(ModuleBarConfigControlViewModel), new UIPropertyMetadata(false));

		/// <summary>
		/// Read from the settings in Init and turned into the order type on save: true saves
		/// UserDefined, false saves ByInstalledDate.
		/// </summary>
		public static readonly DependencyProperty IsUserDefinedProperty = DependencyProperty.Register("IsUserDefined",
			typeof(bool), typeof(ModuleBarConfigControlViewModel), new UIPropertyMetadata(false));

		public static readonly DependencyProperty IsDefaultProperty =
			DependencyProperty.Register("IsDefault",
			typeof(bool), typeof(ModuleBarConfigControlViewModel), new UIPropertyMetadata(false, new PropertyChangedCallback(OnIsDefaultChanged)));

        /// <summary>
        /// The working order. The Modules setter, the moves and Save all use this list, and
        /// ModulesCollection only mirrors it.
        /// </summary>
        List<NoahModule> _modules;
        ModuleBarConfiguration _settings;
        ICommand _moveUpButtonCommand;
        ICommand _moveDownButtonCommand;
        ICommand _saveCommand;
        ICommand _cancelButtonCommand;

        #endregion Members

		#region Properties

		public ObservableCollection<NoahModule> ModulesCollection
		{
			get { return (ObservableCollection<NoahModule>)GetValue(ModulesCollectionProperty); }
			set { SetValue(ModulesCollectionProperty, value); }
		}

        public int SelectedItemsIndex
        {
            get { return (int)GetValue(SelectedItemsIndexProperty); }
            set { SetValue(SelectedItemsIndexProperty, value); }
        }

        public bool CanSave
		{
			get { return (bool)GetValue(CanSaveProperty); }
			set { SetValue(CanSaveProperty, value); }
		}

		public bool IsUserDefined
		{
			get { return (bool)GetValue(IsUserDefinedProperty); }
			set { SetValue(IsUserDefinedProperty, value); }
		}

		public bool IsDefault
		{
			get { return (bool)GetValue(IsDefaultProperty); }
			set { SetValue(IsDefaultProperty, value); }
		}

		/// <summary>
		/// Dependency-property callbacks are static, so this one forwards to the instance's virtual
		/// handler.
		/// </summary>
		private static void OnIsDefaultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ModuleBarConfigControlViewModel)d).OnIsDefaultChanged(e);
		}

		/// <summary>
		/// Any change of IsDefault, to true or to false, enables saving.
		/// </summary>
		protected virtual void OnIsDefaultChanged(DependencyPropertyChangedEventArgs e)
		{
			if (!CanSave)
			{
				CanSave = true;
			}
		}

		#endregion Properties
        
		/// <summary>
		/// Errors from Init are logged and rethrown. A null settings object fails at IsUserDefined,
		/// and a null module list fails when the collection is filled.
		/// </summary>
		public ModuleBarConfigControlViewModel(List<NoahModule> modules, ModuleBarConfiguration settings)
		{
			try
			{
				this.Init(modules, settings);
            }
			catch (Exception ex)
			{
                log4net.l.log.Error("BusinessSystemControlsLibrary.ViewModel.ModuleBarConfigControlViewModel::ctor() " + ex);
				throw;
			}
        }


        /// <summary>
        /// Raised only at the end of a save, after the positions are written and CanSave is
        /// cleared. Handlers take no arguments.
        /// </summary>
        public event UpdateModuleBar MuduleBarUpdated;


        public List<NoahModule> Modules
        {
            get { return this._modules; }
            // Keeps the caller's list reference, so later moves reorder the caller's list as well,
            // then rebuilds the bound collection from it.
            set { this._modules = value; this.InitModulesCollection(value); }
        }
        
        public ICommand CancelButtonCommand
        {
            get 
            {
                // Each command is created on first read and then reused.
                if (this._cancelButtonCommand == null)
                {
                    this._cancelButtonCommand = new DelegateCommand<object>(this.OnCancelButtonCommand, false);
                }
                return this._cancelButtonCommand;
            }
        }

        public ICommand MoveUpButtonCommand
        {
            get
            {
                if (this._moveUpButtonCommand == null)
                {
                    this._moveUpButtonCommand = new DelegateCommand<object>(this.OnMoveUpButtonCommand, false);
                }
                return this._moveUpButtonCommand;
            }
        }

        public ICommand MoveDownButtonCommand
        {
            get
            {
                if (this._moveDownButtonCommand == null)
                {
                    this._moveDownButtonCommand = new DelegateCommand<object>(this.OnMoveDownButtonCommand, false);
                }
                return this._moveDownButtonCommand;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (this._saveCommand == null)
                {
                    this._saveCommand = new DelegateCommand<object>(this.OnSaveCommand, false);
                }
                return this._saveCommand;
            }
        }

        private void InvokeMuduleBarUpdated()
        {
            // Copying to a local keeps the null check and the call on the same delegate, even if a
            // handler unsubscribes in between.
            UpdateModuleBar handler = MuduleBarUpdated;
            if (handler != null) // Check for null before calling
            {
                handler();
            }
        }

        private void Init(List<NoahModule> modules, ModuleBarConfiguration settings)
        {
            // Must come first, because setting Modules at the end clears and refills this
            // collection.
            this.ModulesCollection = new ObservableCollection<NoahModule>();
            this._settings = settings;

			this.IsUserDefined = this._settings.IsUserDefined();
			
			if (!this.IsUserDefined)
			{
				this.IsDefault = true;
			}
			
			// Must follow the IsDefault assignment. Setting IsDefault to true fires
			// OnIsDefaultChanged, which turns CanSave on, so this reset keeps a freshly opened
			// dialog from starting with Save enabled.
			this.CanSave = false;
            this.Modules = modules;
        }

        private void InitModulesCollection(List<NoahModule> value)
        {
            // The whole collection is rebuilt from the list rather than moving a single item.
            this.ModulesCollection.Clear();
            foreach (NoahModule noahModule in value)
            {
                this.ModulesCollection.Add(noahModule);
            }
		}

        private void OnCancelButtonCommand(object obj)
        {
            // A null or non-window parameter leaves nothing to close.
            Window wnd = obj as Window;

            if (wnd != null)
            {
                wnd.DialogResult = false;
            }
        }

        private void OnSaveCommand(object obj)
        {
            try
            {
                Window wnd = obj as Window;

                // Parallel arrays: ids[i] and positions[i] belong to the same module. After any
                // move the positions are 0 to Count-1 in list order; otherwise they are the values
                // the modules were loaded with.
                int[] ids = new int[_modules.Count];
                int[] positions = new int[_modules.Count];

                int i;

                for (i = 0; i < _modules.Count; i++)
                {
                    ids[i] = _modules[i].Module.ModuleID;
                    positions[i] = _modules[i].Position;
                }

                ModuleOrderType orderType = IsUserDefined ? 
                    ModuleOrderType.UserDefined : ModuleOrderType.ByInstalledDate;

                // save modules position...

                _settings.UpdateModulesPosition(ids, positions, orderType);

                this.CanSave = false;

                this.InvokeMuduleBarUpdated();

                if (wnd != null)
                {
                    wnd.DialogResult = false;
                }
            }
            catch(Exception ex)
            {
                log4net.l.log.Error("BusinessSystemControlsLibrary.ViewModel.ModuleBarConfigControlViewModel::OnSaveCommand() " + ex);
                throw;
            }
        }

        private void OnMoveUpButtonCommand(object obj)
        {
            try
            {
                this.Dispatcher.InvokeIfRequired(() =>
                {
                    // The parameter must be a boxed int holding the selected index. A null or any
                    // other type throws here.
                    int index = (int)obj;

                    // Index 0 is already first, and -1 (nothing selected) also stops here.
                    if (index <= 0) { return; }

                    // Remove and reinsert one place earlier. For example, in [A,B,C] index 2
                    // removes C to give [A,B], then inserts it at 1 to give [A,C,B].
                    NoahModule module = this._modules[index];
                    this._modules.RemoveAt(index);
                    this._modules.Insert(index - 1, module);

                    module.Position = index - 1;

                    this.InitModulesCollection(this._modules);

                    // Set after the rebuild, so the selection lands on the moved module at its new
                    // place.
                    this.SelectedItemsIndex = index - 1;

                    // Renumbers every module to match the new order and enables Save.
                    this.SetModulesPositionByIndex();
                });
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("BusinessSystemControlsLibrary.ViewModel.ModuleBarConfigControlViewModel::OnMoveUpButtonCommand() " + ex);
                throw;
            }
        }

        private void OnMoveDownButtonCommand(object obj)
        {
            try
            {
                this.Dispatcher.InvokeIfRequired(() =>
                {
                    int index = (int)obj;

                    // The last index cannot move down. For example, in [A,B,C] index 1 gives
                    // [A,C,B], while index 2 returns here.
                    if (index < 0 || index >= this._modules.Count - 1) { return; }

                    NoahModule module = this._modules[index];
                    this._modules.RemoveAt(index);
                    this._modules.Insert(index + 1, module);

                    module.Position = index + 1;

                    this.InitModulesCollection(this._modules);

                    this.SelectedItemsIndex = index + 1;

                    this.SetModulesPositionByIndex();
                });
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("BusinessSystemControlsLibrary.ViewModel.ModuleBarConfigControlViewModel::OnMoveDownButtonCommand() " + ex);
                throw;
            }
        }

        /// <summary>
        /// Makes Position exactly the list index, so [A,C,B] gets A=0, C=1, B=2. These are the
        /// values Save writes and the settings later sort by.
        /// </summary>
        private void SetModulesPositionByIndex()
        {
            for (int i=0; i<this._modules.Count; i++)
            {
                this._modules[i].Position = i;
            }

            if (!this.CanSave)
            {
                this.CanSave = true;
            }
        }
	}
}
