/*
 * Wraps a flow document's paginator so that every page it hands out comes back with a bold text
 * header block and a page-number footer drawn over the original content. Either constructor keeps
 * one paginator, and the count, size and source members all pass straight through to it. GetPage
 * fetches the inner page, nests its visual in a new container, then adds a header filled from
 * resource lookups and the static PrintDataHolder values, and a footer. PrintDataHolder must
 * already hold the values to print when pages are requested, because GetPage reads them again on
 * every call.
 */
namespace Journal{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Globalization;
    using Privevex.Noah.JournalModule.Logic;
    
    public class HeaderedFlowDocumentPaginator: System.Windows.Documents.DocumentPaginator{
        
        /// <summary>
        /// The paginator that every override delegates to; in the array constructor it is the first
        /// document's paginator.
        /// </summary>
        private DocumentPaginator _docPaginator;
        
        /// <summary>
        /// One paginator per input document, in array order; only element 0 is read, when it
        /// becomes _docPaginator.
        /// </summary>
        private DocumentPaginator[] _docPaginators;
        
        /// <summary>
        /// The cast through IDocumentPaginatorSource reaches the paginator the FlowDocument itself
        /// owns, so pagination state is shared with the document rather than built here.
        /// </summary>
        public HeaderedFlowDocumentPaginator(FlowDocument document) {
            this._docPaginator = ((DocumentPaginator)(((IDocumentPaginatorSource)(document)).DocumentPaginator));
        }
        
        public HeaderedFlowDocumentPaginator(FlowDocument[] documents) {
            // A null array throws on documents.Length before anything is stored.
            int index = 0;
            this._docPaginators = new DocumentPaginator[documents.Length];
            foreach (FlowDocument document in documents) {
                this._docPaginators[index] = ((DocumentPaginator)(((IDocumentPaginatorSource)(document)).DocumentPaginator));
                index = (index + 1);
            }
            // With an empty array _docPaginator stays null, so any later member call on this
            // object throws a NullReferenceException.
            if ((this._docPaginators.Length > 0)) {
                this._docPaginator = this._docPaginators[0];
            }
        }
        
        /// <summary>
        /// Forwarded unchanged, so the page count reported here is exactly that of the inner
        /// paginator; decorating pages adds none.
        /// </summary>
        public override bool IsPageCountValid {
            get {
                return this._docPaginator.IsPageCountValid;
            }
        }
        
        public override int PageCount {
            get {
                return this._docPaginator.PageCount;
            }
        }
        
        /// <summary>
        /// Setting the size changes how the inner paginator lays out content, but the header
        /// offsets in GetPage are fixed numbers and do not scale with it.
        /// </summary>
        public override Size PageSize {
            get {
                return this._docPaginator.PageSize;
            }
            set {
                this._docPaginator.PageSize = value;
            }
        }
        
        public override IDocumentPaginatorSource Source {
            get {
                return this._docPaginator.Source;
            }
        }
        
        /// <summary>
        /// pageNumber is zero-based and goes unchanged to the inner paginator, whose page supplies
        /// both the content visual and the Size used to place the footer.
        /// </summary>
        public override DocumentPage GetPage(int pageNumber) {
            DocumentPage page = this._docPaginator.GetPage(pageNumber);
            ContainerVisual newPage = new ContainerVisual();
            // The content goes in first, so the header and footer visuals added after it render on
            // top of it.
            newPage.Children.Add(page.Visual);
            DrawingVisual childVisual = new DrawingVisual();
            using (DrawingContext drawingContext = childVisual.RenderOpen()) {
                // Create an emphasized text string
                FontFamily arial = new System.Windows.Media.FontFamily(OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9374));
                // The same typeface, built from the three helpers below, serves every header line,
                // so all header text is bold.
                Typeface typeface = new Typeface(arial, GetFontStyle(), GetFontWeight(), GetFontStretch());
                // The first line is 16 units tall and every later one is 12, making the top line
                // the most prominent.
                FormattedText text = new FormattedText(getJournalResources.GetResourceByName(OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9402)), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 16D, Brushes.Black);
                // Each offset of the form Width - (Width - n) works out to n, so positions are
                // fixed from the top-left corner whatever the page size; on an 816-wide page, 816
                // - 786 gives x = 30, and the y part likewise gives 30.
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 30)), (page.Size.Height - (page.Size.Height - 30))));
                text = new FormattedText(getJournalResources.GetResourceByName(OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9460)), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 30)), (page.Size.Height - (page.Size.Height - 50))));
                text = new FormattedText(getJournalResources.GetResourceByName(OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9518)), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 30)), (page.Size.Height - (page.Size.Height - 65))));
                text = new FormattedText(getJournalResources.GetResourceByName(OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9568)), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 30)), (page.Size.Height - (page.Size.Height - 80))));
                text = new FormattedText(getJournalResources.GetResourceByName(OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9622)), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                // x = 460 at y = 50 starts a column to the right of the labels; together with x =
                // 140 and x = 550 the header has four columns, with rows at y = 50, 65 and 80.
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 460)), (page.Size.Height - (page.Size.Height - 50))));
                // Rows at y = 110, 125 and 140 fall below the bordered box drawn further down,
                // which ends at y = 109.
                text = new FormattedText((OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9664) + getJournalResources.GetResourceByName(OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9672))), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 30)), (page.Size.Height - (page.Size.Height - 110))));
                text = new FormattedText((OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9714) + getJournalResources.GetResourceByName(OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9722))), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 30)), (page.Size.Height - (page.Size.Height - 140))));
                text = new FormattedText((OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9784) + getJournalResources.GetResourceByName(OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9792))), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 30)), (page.Size.Height - (page.Size.Height - 125))));
                // The two name parts are joined by a looked-up separator string, then drawn in the
                // value column at x = 140 beside the first label.
                text = new FormattedText((PrintDataHolder.FirstName + OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9852) + PrintDataHolder.LastName), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 140)), (page.Size.Height - (page.Size.Height - 50))));
                text = new FormattedText(PrintDataHolder.Address, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 140)), (page.Size.Height - (page.Size.Height - 65))));
                text = new FormattedText(PrintDataHolder.PatientNo, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 140)), (page.Size.Height - (page.Size.Height - 80))));
                text = new FormattedText(PrintDataHolder.DOB, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                // The date of birth sits on the top row at x = 550, to the right of the label
                // drawn at x = 460.
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 550)), (page.Size.Height - (page.Size.Height - 50))));
                text = new FormattedText((OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9858) + PrintDataHolder.DOE), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 140)), (page.Size.Height - (page.Size.Height - 110))));
                text = new FormattedText((OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9866) + PrintDataHolder.Attachements), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 140)), (page.Size.Height - (page.Size.Height - 140))));
                text = new FormattedText((OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9874) + PrintDataHolder.Subject), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12D, Brushes.Black);
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - (page.Size.Width - 140)), (page.Size.Height - (page.Size.Height - 125))));
                // Draw a solid line in the header of each page
                Double left = 24;
                // With left = 24, the box runs from (24, 24) with height 85; on an 816-wide page
                // its width is 816 - 72 = 744, so it ends at x = 768 and y = 109, enclosing the
                // text rows at y = 30 to 80.
                drawingContext.DrawRectangle(null, new Pen(Brushes.Black, 1), new Rect(left, left, (page.Size.Width - (3 * left)), 85));
                // The line at y = 170 runs from x = 24 to Width - 48, which on an 816-wide page is
                // 768, the same right edge as the box, so it underlines the rows at 110 to 140.
                drawingContext.DrawLine(new Pen(Brushes.Black, 1), new System.Windows.Point(left, 170), new System.Windows.Point((page.Size.Width - (2 * left)), 170));
            }
            // Adding the header only after the using block has closed the DrawingContext means the
            // visual's content is complete when it joins the container.
            newPage.Children.Add(childVisual);
            // Draw the page number in the footer of each page
            DrawingVisual footerVisual = new DrawingVisual();
            using (DrawingContext drawingContext = footerVisual.RenderOpen()) {
                FontFamily footerFont = new System.Windows.Media.FontFamily(OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9882));
                Typeface typeface = new Typeface(footerFont, GetFontStyle(), GetFontWeight(), GetFontStretch());
                // pageNumber + 1 turns the zero-based index into the printed number, so the first
                // page reads 1; the label and separator come before it.
                FormattedText text = new FormattedText((getJournalResources.GetResourceByName(OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9910)) + OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM.DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF.GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(9954) + (pageNumber + 1).ToString()), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, 14D, Brushes.Black);
                // Unlike the header, the footer is placed from the bottom-right corner; on an 816
                // by 1056 page it starts at (716, 1026).
                drawingContext.DrawText(text, new System.Windows.Point((page.Size.Width - 100), (page.Size.Height - 30)));
            }
            newPage.Children.Add(footerVisual);
            // The returned page wraps only the combined container; the inner page's size and boxes
            // are not passed to this constructor.
            return new DocumentPage(newPage);
        }
        
        /// <summary>
        /// These three helpers fix header and footer text at normal style, bold weight and normal
        /// stretch.
        /// </summary>
        private FontStyle GetFontStyle() {
            return FontStyles.Normal;
        }
        
        private FontWeight GetFontWeight() {
            return FontWeights.Bold;
        }
        
        private FontStretch GetFontStretch() {
            return FontStretches.Normal;
        }
    }
}
