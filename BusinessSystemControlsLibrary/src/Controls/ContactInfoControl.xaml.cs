/*
 * Forwards collapse and expand events from the contact panel's XAML to the
 * ContactInfoControlViewModel held in DataContext, with the sender passed on unchanged.
 */
namespace BusinessSystemControlsLibrary.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using BusinessSystemControlsLibrary.ViewModel;

    /// <summary>The active patient's contact details (view of ContactInfoControlViewModel).</summary>
    public partial class ContactInfoControl : UserControl
    {
        public ContactInfoControl()
        {
            InitializeComponent();
        }

        private void OnCollapsed(object sender, RoutedEventArgs e)
        {
            // The cast gives null before a view model is bound or if DataContext holds another
            // type; the event is then ignored, so binding order never causes an exception.
            ContactInfoControlViewModel viewModel = DataContext as ContactInfoControlViewModel;
            if (viewModel != null)
            {
                viewModel.OnCollapsedAction(sender);
            }
        }

        private void OnExpanded(object sender, RoutedEventArgs e)
        {
            ContactInfoControlViewModel viewModel = DataContext as ContactInfoControlViewModel;
            if (viewModel != null)
            {
                viewModel.OnExpandedAction(sender);
            }
        }
    }
}
