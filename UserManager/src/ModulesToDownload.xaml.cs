/*
 * Shows the modules to download in a dialog whose bindings read the view model passed in.
 */
using System.Windows;

namespace UserManager
{
    /// <summary>
    /// Interaction logic for ModulesToDownload.xaml
    /// </summary>
    public partial class ModulesToDownload : Window
    {
        public ModulesToDownload(ModulesToDownloadViewModel viewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent, once the controls exist.
            DataContext = viewModel;
        }
    }
}
