/*
 * Code-behind for the patient list, which forwards the ListView's selection and the show-all check
 * box events to the PatientListControlViewModel found on the root content's DataContext.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PatientManagerControlsLibrary.ViewModel;

namespace PatientManagerControlsLibrary.Controls
{
    /// <summary>
    /// The patient list with its search box (PART_SearchTextBox); its DataContext is the main window's
    /// view model, and it binds to that model's _PatientListControlViewModel.
    /// </summary>
    public partial class PatientListControl : UserControl
    {
        public PatientListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Yields null when the root content's DataContext is not a PatientListControlViewModel,
        /// and every handler checks for that.
        /// </summary>
        private PatientListControlViewModel ViewModel
        {
            get { return ((FrameworkElement)Content).DataContext as PatientListControlViewModel; }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                // Each change replaces the view model's collection with a fresh snapshot of the
                // current selection.
                ViewModel._selectedPatients = new ObservableCollection<object>(patientListView.SelectedItems.Cast<object>());
            }
        }

        private void OnShowAllChecked(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                // The actions are called directly with a null parameter, the same way a
                // parameterless command would call them.
                ViewModel.ShowAllCheckBoxCheckedAction(null);
            }
        }

        private void OnShowAllUnchecked(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.ShowAllCheckBoxUncheckedAction(null);
            }
        }
    }
}
