/*
 * A user control whose whole content is one multi-line, wrapping text box for the note; the window
 * reads and clears the note through the public field.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privevex.Noah.JournalModule.UI
{
    /// <summary>
    /// The panel a note is written in
    /// </summary>
    public class JournalPanel : UserControl
    {
        public readonly TextBox tbxNote = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap };

        public JournalPanel()
        {
            Content = tbxNote;
        }

        public void CleanJournalPanel()
        {
            tbxNote.Clear();
        }
    }
}
