using System.Windows;

namespace BusinessSystemExternalControlsLibrary.Controls
{
    /// <summary>
    /// Interaction logic for SelectModuleWindow.xaml
    /// </summary>
    public partial class SelectModuleWindow : Window
    {
        public SelectModuleWindow()
        {
            InitializeComponent();
        }
    }
}
