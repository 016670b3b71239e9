/*
 * Code-behind with no logic of its own; the constructor only builds the visual tree declared in
 * XAML.
 */
namespace BusinessSystemControlsLibrary.Controls
{
    using System.Windows.Controls;

    /// <summary>The welcome screen (view of WelcomeScreenControlViewModel).</summary>
    public partial class WelcomeScreenControl : UserControl
    {
        public WelcomeScreenControl()
        {
            InitializeComponent();
        }
    }
}
