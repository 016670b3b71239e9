namespace BusinessSystemControlsLibrary.Controls
{
    using System.Windows.Controls;

    /// <summary>The main window's menu bar (view of MenuBarControlViewModel).</summary>
    public partial class MenuBarControl : UserControl
    {
        public MenuBarControl()
        {
            InitializeComponent();
        }
    }
}
