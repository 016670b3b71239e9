using System.Windows.Controls;

namespace CommonControlsLibrary.Controls
{
    /// <summary>
    /// AdvancedSearchControl
    /// </summary>
    public partial class AdvancedSearchControl: UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedSearchControl"/> class.
        /// </summary>
        public AdvancedSearchControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
