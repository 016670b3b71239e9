/*
 * Code-behind that passes the collapse and expand routed events from its XAML to the
 * CommentBoxControlViewModel in DataContext, handing the sender through so the view model can act
 * on that element.
 */
namespace BusinessSystemControlsLibrary.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using BusinessSystemControlsLibrary.ViewModel;

    /// <summary>The active patient's comments (view of CommentBoxControlViewModel).</summary>
    public partial class CommentBoxControl : UserControl
    {
        public CommentBoxControl()
        {
            InitializeComponent();
        }

        private void OnCollapsed(object sender, RoutedEventArgs e)
        {
            // When DataContext is unset or of another type, the as cast yields null and the event
            // is dropped instead of throwing.
            CommentBoxControlViewModel viewModel = DataContext as CommentBoxControlViewModel;
            if (viewModel != null)
            {
                viewModel.OnCollapsedAction(sender);
            }
        }

        private void OnExpanded(object sender, RoutedEventArgs e)
        {
            CommentBoxControlViewModel viewModel = DataContext as CommentBoxControlViewModel;
            if (viewModel != null)
            {
                viewModel.OnExpandedAction(sender);
            }
        }
    }
}
