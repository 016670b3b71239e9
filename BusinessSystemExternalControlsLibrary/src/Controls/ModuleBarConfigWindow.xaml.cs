using System.Windows;

namespace BusinessSystemExternalControlsLibrary.Controls
{
    /// <summary>
    /// Interaction logic for ModuleBarConfigWindow.xaml
    /// </summary>
    public partial class ModuleBarConfigWindow : Window
    {
        public ModuleBarConfigWindow()
        {
            InitializeComponent();
        }
    }
}
