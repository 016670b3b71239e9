namespace BusinessSystemControlsLibrary.Controls
{
    using System.Windows;

    /// <summary>The administrator's e-mail address (view of AdminEmailWindowViewModel).</summary>
    public partial class AdminEmailWindow : Window
    {
        public AdminEmailWindow()
        {
            InitializeComponent();
        }
    }
}
