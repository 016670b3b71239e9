using System.Windows;

namespace UserManager
{
    /// <summary>
    /// Interaction logic for DemoLicenseInfoWindow.xaml
    /// </summary>
    public partial class DemoLicenseInfoWindow : Window
    {
        public DemoLicenseInfoWindow()
        {
            InitializeComponent();
        }
    }
}
