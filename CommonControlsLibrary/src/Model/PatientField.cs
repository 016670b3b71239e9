/*
 * Bindable description of one patient list column. Each setter stores a new value and raises
 * change notification under the property's name only when the value actually differs.
 * PatientListFieldsSetupConfiguration fills these from XML and writes IsActive, IsVisble,
 * IsSorted, SortValue and Index back.
 */
using System;
using BusinessSystemExternalControlsLibrary;

namespace CommonControlsLibrary.Model
{
	public class PatientField : ViewModelBase
	{
		private String _id;
		private String _translatedName;
		private bool _isActive;
		/// <summary>
		/// PatientListFieldsSetupConfiguration neither loads nor saves IsRequired, NormalView or
		/// AdvancedView.
		/// </summary>
		private bool _isRequired;
		private int _normalView;
		private int _advancedView;
		private Boolean _isVisble;
		private Boolean _isSorted;
		private String _sortValue;
		private int _index;
		private bool _isCustomizable;

		public String ID
		{
			get { return _id; }
			set
			{
				if (_id != value)
				{
					_id = value;
					OnPropertyChanged("ID");
				}
			}
		}

		public String TranslatedName
		{
			get
			{
				return _translatedName;
			}
			set
			{
				if (_translatedName != value)
				{
					_translatedName = value;
					OnPropertyChanged("TranslatedName");
				}
			}
		}

		public Boolean IsActive
		{
			get { return _isActive; }
			set
			{
				if (_isActive != value)
				{
					_isActive = value;

					// Deactivating also zeros NormalView and AdvancedView, whose own notifications
					// fire before IsActive's. Reactivating does not restore them.
					if(!IsActive)
						NormalView = AdvancedView = 0;

					OnPropertyChanged("IsActive");
				}
			}
		}

		public bool IsRequired
		{
			get { return _isRequired; }
			set
			{
				if (_isRequired != value)
				{
					_isRequired = value;
					OnPropertyChanged("IsRequired");
				}
			}
		}

		public int NormalView
		{
			get { return _normalView; }
			set
			{
				if (_normalView != value)
				{
					_normalView = value;
					OnPropertyChanged("NormalView");
				}
			}
		}

		public int AdvancedView
		{
			get { return _advancedView; }
			set
			{
				if (_advancedView != value)
				{
					_advancedView = value;
					OnPropertyChanged("AdvancedView");
				}
			}
		}

		/// <summary>
		/// The notification name keeps the property's spelling, so bindings must use IsVisble.
		/// </summary>
		public Boolean IsVisble
		{
			get { return _isVisble; }
			set
			{
				if (_isVisble != value)
				{
					_isVisble = value;
					OnPropertyChanged("IsVisble");
				}
			}
		}

		public Boolean IsSorted
		{
			get { return _isSorted; }
			set
			{
				if (_isSorted != value)
				{
					_isSorted = value;
					OnPropertyChanged("IsSorted");
				}
			}
		}

		/// <summary>
		/// Stored as text. ClearSortValues sets it to an empty string rather than null.
		/// </summary>
		public String SortValue
		{
			get { return _sortValue; }
			set
			{
				if (_sortValue != value)
				{
					_sortValue = value;
					OnPropertyChanged("SortValue");
				}
			}
		}

		/// <summary>
		/// GetActiveFields orders fields by this value, ascending.
		/// </summary>
		public int Index
		{
			get { return _index; }
			set
			{
				if (_index != value)
				{
					_index = value;
					OnPropertyChanged("Index");
				}
			}
		}

		public bool IsCustomizable
		{
			get { return _isCustomizable; }
			set
			{
				if (_isCustomizable != value)
				{
					_isCustomizable = value;
					OnPropertyChanged("IsCustomizable");
				}
			}
		}
	}
}
