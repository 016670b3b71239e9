/*
 * Relays collapse and expand routed events of the devices panel to the DevicesControlViewModel in
 * DataContext, giving it the element that raised each event.
 */
namespace BusinessSystemControlsLibrary.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using BusinessSystemControlsLibrary.ViewModel;

    /// <summary>The active patient's hearing instruments and remote control (view of DevicesControlViewModel).</summary>
    public partial class DevicesControl : UserControl
    {
        public DevicesControl()
        {
            InitializeComponent();
        }

        private void OnCollapsed(object sender, RoutedEventArgs e)
        {
            // Null when DataContext is missing or not this view model; the handler then does
            // nothing rather than throwing, so the control also works unbound.
            DevicesControlViewModel viewModel = DataContext as DevicesControlViewModel;
            if (viewModel != null)
            {
                viewModel.OnCollapsedAction(sender);
            }
        }

        private void OnExpanded(object sender, RoutedEventArgs e)
        {
            DevicesControlViewModel viewModel = DataContext as DevicesControlViewModel;
            if (viewModel != null)
            {
                viewModel.OnExpandedAction(sender);
            }
        }
    }
}
