using System.Windows.Controls;

namespace CommonControlsLibrary.Controls
{
    /// <summary>
    /// AddEditServerProfileControl
    /// </summary>
    public partial class AddEditServerProfileControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddEditServerProfileControl"/> class.
        /// </summary>
        public AddEditServerProfileControl()
        {
            InitializeComponent();
        }
    }
}
