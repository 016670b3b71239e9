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
        private GridLength _commentBoxControlHeight;
        private GridLength _contactInfoControlHeight;
        private GridLength _devicesControlHeight;
        private GridLength _patientListColumnWidth;
        private GridLength _contentAreaColumnWidth;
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
        private Visibility _isContentAreaVisible;
        private Visibility _isWelcomeScreenVisible;
        private Rect _restoreBounds;
        private WindowState _winState;
        private int _startPageWidth;

        /// <summary>
        /// True once any of the view's properties has changed.
        /// </summary>
        public bool IsViewChanged { get; set; }

        public GridLength CommentBoxControlHeight
        {
            get { return _commentBoxControlHeight; }
            set { SetProperty(ref _commentBoxControlHeight, value, "CommentBoxControlHeight"); }
        }

        public GridLength ContactInfoControlHeight
        {
            get { return _contactInfoControlHeight; }
            set { SetProperty(ref _contactInfoControlHeight, value, "ContactInfoControlHeight"); }
        }

        public GridLength DevicesControlHeight
        {
            get { return _devicesControlHeight; }
            set { SetProperty(ref _devicesControlHeight, value, "DevicesControlHeight"); }
        }

        public GridLength PatientListColumnWidth
        {
            get { return _patientListColumnWidth; }
            set { SetProperty(ref _patientListColumnWidth, value, "PatientListColumnWidth"); }
        }

        public GridLength ContentAreaColumnWidth
        {
            get { return _contentAreaColumnWidth; }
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
            get { return _isContentAreaVisible; }
            set { SetProperty(ref _isContentAreaVisible, value, "IsContentAreaVisible"); }
        }

        public Visibility IsWelcomeScreenVisible
        {
            get { return _isWelcomeScreenVisible; }
            set { SetProperty(ref _isWelcomeScreenVisible, value, "IsWelcomeScreenVisible"); }
        }

        public Rect RestoreBounds
        {
            get { return _restoreBounds; }
            set { SetProperty(ref _restoreBounds, value, "RestoreBounds"); }
        }

        public WindowState WinState
        {
            get { return _winState; }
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
