/*
 * Opens a window whose whole content is a DocumentViewer, so a document handed to Document can be
 * paged through on screen before printing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Privevex.Noah.JournalModule.UI
{
    /// <summary>
    /// Shows a document before it is printed
    /// </summary>
    public class PrintPreview : Window
    {
        public readonly DocumentViewer viewer = new DocumentViewer();

        public PrintPreview()
        {
            Content = viewer;
        }

        public IDocumentPaginatorSource Document
        {
            get { return viewer.Document; }
            set { viewer.Document = value; }
        }
    }
}
