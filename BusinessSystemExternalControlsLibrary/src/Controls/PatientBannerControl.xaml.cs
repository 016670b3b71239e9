using System.Windows.Controls;

namespace BusinessSystemExternalControlsLibrary.Controls
{
    /// <summary>
    /// Interaction logic for PatientBannerControl.xaml: the active patient's name, birth date, age, gender and PIN.
    /// </summary>
    public partial class PatientBannerControl : UserControl
    {
        public PatientBannerControl()
        {
            InitializeComponent();
        }
    }
}
