using System.Windows.Controls;

namespace BusinessSystemExternalControlsLibrary.Controls
{
    /// <summary>
    /// The text box of the patient search.
    /// </summary>
    public class SearchTextBox : TextBox
    {
    }
}
