namespace BusinessSystemControlsLibrary.Controls
{
    using System.Windows;

    /// <summary>Version and licence of the Noah system (view of AboutNoahWindowViewModel).</summary>
    public partial class AboutNoahWindow : Window
    {
        public AboutNoahWindow()
        {
            InitializeComponent();
        }
    }
}
