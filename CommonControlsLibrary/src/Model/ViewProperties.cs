using System.Collections.Generic;
using System.Windows;
using BusinessSystemExternalControlsLibrary;

namespace CommonControlsLibrary.Model
{
    /// <summary>
    /// The state of the main window's view that its parts bind to: the chosen view, the sizes of
    /// the columns and boxes, which boxes are expanded and the window's place. IsViewChanged tells
    /// whether any of it has changed, so that it is worth saving.
    /// </summary>
    public class ViewProperties : ViewModelBase
    {
        // The values of WPF types are held boxed, so that the class (and every view model that keeps
        // one) loads where WPF is missing, as under Mono, which runs the plain logic beside them.
        private object _commentBoxControlHeight;
        private object _contactInfoControlHeight;
        private object _devicesControlHeight;
        private object _patientListColumnWidth;
        private object _contentAreaColumnWidth;
        private bool _isBusinessSystemMode;
        private bool _isPatientManagerMode;
        private bool _isCheckedListView;
        private bool _isCheckedMixedView;
        private bool _isCheckedDetailView;
        private bool _isCheckedCompactListView;
        private bool _isCheckedNormalListView;
        private bool _isCommentsControlExpanded;
        private bool _isContactInfoControlExpanded;
        private bool _isDevicesControlExpanded;
        private bool _isShowAllPatientsChecked;
        private bool _isProcessing;
        private object _isContentAreaVisible;
        private object _isWelcomeScreenVisible;
        private Rect _restoreBounds;
        private object _winState;
        private int _startPageWidth;

        /// <summary>
        /// True once any of the view's properties has changed.
        /// </summary>
        public bool IsViewChanged { get; set; }

        public GridLength CommentBoxControlHeight
        {
            get { return (GridLength)(_commentBoxControlHeight ?? new GridLength()); }
            set { SetProperty(ref _commentBoxControlHeight, value, "CommentBoxControlHeight"); }
        }

        public GridLength ContactInfoControlHeight
        {
            get { return (GridLength)(_contactInfoControlHeight ?? new GridLength()); }
            set { SetProperty(ref _contactInfoControlHeight, value, "ContactInfoControlHeight"); }
        }

        public GridLength DevicesControlHeight
        {
            get { return (GridLength)(_devicesControlHeight ?? new GridLength()); }
            set { SetProperty(ref _devicesControlHeight, value, "DevicesControlHeight"); }
        }

        public GridLength PatientListColumnWidth
        {
            get { return (GridLength)(_patientListColumnWidth ?? new GridLength()); }
            set { SetProperty(ref _patientListColumnWidth, value, "PatientListColumnWidth"); }
        }

        public GridLength ContentAreaColumnWidth
        {
            get { return (GridLength)(_contentAreaColumnWidth ?? new GridLength()); }
            set { SetProperty(ref _contentAreaColumnWidth, value, "ContentAreaColumnWidth"); }
        }

        public bool IsBusinessSystemMode
        {
            get { return _isBusinessSystemMode; }
            set { SetProperty(ref _isBusinessSystemMode, value, "IsBusinessSystemMode"); }
        }

        public bool IsPatientManagerMode
        {
            get { return _isPatientManagerMode; }
            set { SetProperty(ref _isPatientManagerMode, value, "IsPatientManagerMode"); }
        }

        public bool IsCheckedListView
        {
            get { return _isCheckedListView; }
            set { SetViewChecked(ref _isCheckedListView, value, "IsCheckedListView"); }
        }

        public bool IsCheckedMixedView
        {
            get { return _isCheckedMixedView; }
            set { SetViewChecked(ref _isCheckedMixedView, value, "IsCheckedMixedView"); }
        }

        public bool IsCheckedDetailView
        {
            get { return _isCheckedDetailView; }
            set { SetViewChecked(ref _isCheckedDetailView, value, "IsCheckedDetailView"); }
        }

        public bool IsCheckedCompactListView
        {
            get { return _isCheckedCompactListView; }
            set { SetProperty(ref _isCheckedCompactListView, value, "IsCheckedCompactListView"); }
        }

        public bool IsCheckedNormalListView
        {
            get { return _isCheckedNormalListView; }
            set { SetProperty(ref _isCheckedNormalListView, value, "IsCheckedNormalListView"); }
        }

        public bool IsCommentsControlExpanded
        {
            get { return _isCommentsControlExpanded; }
            set { SetProperty(ref _isCommentsControlExpanded, value, "IsCommentsControlExpanded"); }
        }

        public bool IsContactInfoControlExpanded
        {
            get { return _isContactInfoControlExpanded; }
            set { SetProperty(ref _isContactInfoControlExpanded, value, "IsContactInfoControlExpanded"); }
        }

        public bool IsDevicesControlExpanded
        {
            get { return _isDevicesControlExpanded; }
            set { SetProperty(ref _isDevicesControlExpanded, value, "IsDevicesControlExpanded"); }
        }

        public bool IsShowAllPatientsChecked
        {
            get { return _isShowAllPatientsChecked; }
            set { SetProperty(ref _isShowAllPatientsChecked, value, "IsShowAllPatientsChecked"); }
        }

        public bool IsProcessing
        {
            get { return _isProcessing; }
            set { SetProperty(ref _isProcessing, value, "IsProcessing"); }
        }

        public Visibility IsContentAreaVisible
        {
            get { return (Visibility)(_isContentAreaVisible ?? new Visibility()); }
            set { SetProperty(ref _isContentAreaVisible, value, "IsContentAreaVisible"); }
        }

        public Visibility IsWelcomeScreenVisible
        {
            get { return (Visibility)(_isWelcomeScreenVisible ?? new Visibility()); }
            set { SetProperty(ref _isWelcomeScreenVisible, value, "IsWelcomeScreenVisible"); }
        }

        public Rect RestoreBounds
        {
            get { return _restoreBounds; }
            set { SetProperty(ref _restoreBounds, value, "RestoreBounds"); }
        }

        public WindowState WinState
        {
            get { return (WindowState)(_winState ?? new WindowState()); }
            set { SetProperty(ref _winState, value, "WinState"); }
        }

        public int StartPageWidth
        {
            get { return _startPageWidth; }
            set { SetProperty(ref _startPageWidth, value, "StartPageWidth"); }
        }

        /// <summary>
        /// True when the program was started to import a file (-import); the patient list's import
        /// then takes FileNameToImport instead of asking for a file.
        /// </summary>
        public bool IsImportLaunchMode { get; set; }

        public string FileNameToImport { get; set; }

        /// <summary>
        /// The list, mixed and detail views are one choice: checking one unchecks the others.
        /// </summary>
        private void SetViewChecked(ref bool field, bool value, string propertyName)
        {
            if (value)
            {
                IsCheckedListView = IsCheckedMixedView = IsCheckedDetailView = false;
            }
            SetProperty(ref field, value, propertyName);
        }

        private void SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                IsViewChanged = true;
                OnPropertyChanged(propertyName);
            }
        }
    }
}
