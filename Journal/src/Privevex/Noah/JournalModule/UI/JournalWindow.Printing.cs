/*
 * Prints and previews journal entries, and handles a few other clicks in the journal window. The
 * list print reads the selected entries and asks GetPrintQueue for a printer. It then loads each
 * entry's RTF body into one reused FlowDocument, puts a tab-separated header line for the patient
 * and entry into the document's Tag, and writes each entry to the queue through a
 * HeaderedFlowDocumentPaginator. The current-entry print hands off to the list print when the
 * archive list is shown. Otherwise it renders the selected entry into a local XPS package and
 * opens it in a modal PrintPreview. Both print paths catch every exception, log it and show a
 * resource-built error box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Printing;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml.XPath;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Dialog_and_MessageBox;
using CommonUtil;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.UI;
using Privevex.Noah.Modules;
using Patient = Privevex.Noah.Modules.Patient;
using Journal;
using log4net;

namespace Privevex.Noah.JournalModule.UI
{
    /// <summary>
    /// JournalWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class JournalWindow : Window, ICallbackHandler
    {

        /// <summary>
        /// Prints each selected entry as its own print job. It returns silently when nothing is
        /// selected, and shows an information box when the printer dialog is cancelled.
        /// </summary>
        private void lnkPrintList_Click(object sender, RoutedEventArgs e2)
        {
            try
            {
                if (log.IsDebugEnabled) { log.Debug(String.Format("start")); }


                // The patient is read once and reused in the header of every entry.
                Patient pinfo = (Patient)((IAccessor)this).GetProperty("patient");

                if (lstJournalEntries.SelectedItems.Count == 0)
                {
                    return;
                }



                // List items are KeyValuePair<int, JournalEntry>, and the array keeps the order in
                // which SelectedItems yields them. Items of any other type make the foreach cast
                // throw, and the outer catch reports that as a print failure.
                JournalEntry[] entries = new JournalEntry[lstJournalEntries.SelectedItems.Count];
                int idx = 0;

                foreach (KeyValuePair<int, JournalEntry> kvp in lstJournalEntries.SelectedItems)
                {
                    entries[idx++] = kvp.Value;
                }

                // This dialog is never shown; only its PrintableAreaWidth and PrintableAreaHeight
                // are read.
                PrintDialog printDialog = new PrintDialog();


                //印刷プレビューへ
                if (log.IsDebugEnabled) { log.Debug(String.Format("印刷プレビュー開始")); }
                //XPSドキュメントの作成


                PrintQueue queue = GetPrintQueue();
                // GetPrintQueue returns null when the user did not confirm, so nothing is opened
                // or printed.
                if (queue == null)
                {
                    System.Windows.MessageBox.Show(resourceReader.getJournalResorces("PRINT_DIALOG_NO_POINTER_TITLE").Title, resourceReader.getJournalResorces("PRINT_DIALOG_NO_POINTER_TITLE").Message, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // The package is open for the whole loop and closed in the finally block. The
                // writers in the loop target the print queue, not this package.
                XpsDocument xpsDocument = new XpsDocument(@"FixedDocumentSequence.xps", FileAccess.ReadWrite);

                try
                {


                    // One FlowDocument is reused for all entries. Each Load replaces the range
                    // from ContentStart to ContentEnd, so each job holds only the current entry's
                    // body.
                    System.Windows.Documents.FlowDocument osDoc = new System.Windows.Documents.FlowDocument();



                    //本文の作成


                    for (int i = 0; i < entries.Length; i++)
                    {
                        //指定したジャーナルの本文を取得（rtf形式） 
                        MemoryStream body = new MemoryStream(Encoding.Default.GetBytes(entries[i].Body));

                        //拇印文書から本文を出力
                        TextRange ftrange = new TextRange(osDoc.ContentStart, osDoc.ContentEnd);
                        // The body string is turned into bytes with Encoding.Default, the system
                        // ANSI code page, and then parsed as RTF.
                        ftrange.Load(body, System.Windows.DataFormats.Rtf);

                        //使用したメモリストリームを初期化
                        body.Dispose();
                        // Margin 24 gives padding of 24 on the left, 160 at the top, 48 on the
                        // right and 45 at the bottom, in device-independent units. ColumnWidth
                        // equal to the printable width keeps the text in a single column.
                        double margin;                        //余白サイズ

                        //本文の表示サイズを設定
                        margin = 24;
                        osDoc.ColumnWidth = printDialog.PrintableAreaWidth;
                        osDoc.PagePadding = new System.Windows.Thickness(margin, 160, margin * 2, 45);
                        Point center = new Point(margin, printDialog.PrintableAreaHeight - (margin + 300));

                        //患者情報の印刷
                        osDoc.Tag = pinfo.Number;            //患者番号
                        // The plain assignment on the line before resets Tag on every pass, so
                        // earlier entries' headers don't pile up. Fields are then appended with
                        // tabs between them: number, name, full birth date, short birth date,
                        // entry date, attachment names, and a closing CRLF.
                        osDoc.Tag += "\t";
                        osDoc.Tag += pinfo.PatientName;        //患者名 氏名の間にスペース入るかも
                        osDoc.Tag += "\t";

                        // Both date forms follow the thread's current culture, which the
                        // constructor sets to ja-JP.
                        osDoc.Tag += pinfo.BirthDate.ToString();            //患者生年月日
                        osDoc.Tag += "\t";
                        osDoc.Tag += pinfo.BirthDate.ToShortDateString();
                        osDoc.Tag += "\t";

                        osDoc.Tag += entries[i].Date.ToShortDateString();
                        osDoc.Tag += "\t";

                        string where = "";
                        // A null attachment list is treated as having no attachments. Names are
                        // joined with no separator, so "a.jpg" and "b.png" become "a.jpgb.png".
                        if (entries[i].AttachedFiles != null)
                        {
                            foreach (AttachedFile attachedFile in entries[i].AttachedFiles)
                            {
                                where += attachedFile.FileNameForList;    //撮影部位
                            }
                        }
                        osDoc.Tag += where;                //撮影部位
                        osDoc.Tag += "\r\n";
                        SetPrintData(entries[i]);

                        HeaderedFlowDocumentPaginator paginator = new HeaderedFlowDocumentPaginator(osDoc);

                        // A new writer per entry sends each entry to the queue as a separate
                        // document.
                        XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(queue);

                        writer.Write(paginator);
                    }
                }
                finally
                {
                    // The package is closed even when an entry fails, and the exception still
                    // reaches the outer catch.
                    if (xpsDocument != null)
                    {
                        xpsDocument.Close();
                    }
                }


            }

            catch (Exception e)
            {
                // The full exception is logged, then the message ID is put after a literal " P0".
                // For example, ID 12 shows as "title P012".
                log.Error(String.Format("印刷処理に失敗しました。 原因:" + e.ToString()));
                int msgID = 0;
                string title, message;

                getJournalResources.GetError2("JOURNAL_PRINT_DIALOG_CLOSED", out msgID, out title, out message); //印刷に失敗しました。

                // The title resource is used as a format string, with this class's name as
                // argument {0}.
                string errmsgType = string.Format(resourceReader.getJournalResorces("PRINT_ERROR_TITLE").Title, this.GetType().Name);
                System.Windows.MessageBox.Show(title + " P0" + msgID + "\r\n" + message, errmsgType, MessageBoxButton.OK, MessageBoxImage.Hand);


            }



        }

        /// <summary>
        /// Shows a printer dialog and returns the queue chosen there, or null if the dialog returns
        /// false or null. The default queue read first is overwritten in both branches, so only the
        /// dialog decides the result. The page-range settings are not read back by the callers.
        /// </summary>
        private PrintQueue GetPrintQueue()
        {
            var LocalPrintServer = new LocalPrintServer();
            PrintQueue printQueue = LocalPrintServer.DefaultPrintQueue;
            PrintDialog pd = new PrintDialog();//設定用
            pd.PageRangeSelection = PageRangeSelection.AllPages;
            pd.UserPageRangeEnabled = true;
            bool? resultPd = pd.ShowDialog();
            if (resultPd == true)
            {
                printQueue = pd.PrintQueue;
            }
            else
            {
                printQueue = null;
            }

            return printQueue;
        }

        /// <summary>
        /// When IsHandler matches the shown-list marker to "Archivelst_Click", this hands off to
        /// the list print. Otherwise it previews the selected entry instead of printing it
        /// directly.
        /// </summary>
        private void lnkPrintCurrent_Click(object sender, RoutedEventArgs e2)
        {

            try
            {
                if (log.IsDebugEnabled) { log.Debug(String.Format("start")); }

                // The handler value is cast to string, and a value of any other type throws into
                // the catch below.
                string flg = (string)this.GetShownListHandler();
                if (IsHandler(flg, "Archivelst_Click"))
                {
                    //アーカイブ
                    lnkPrintList_Click(sender, e2);


                }
                else
                {

                    if (log.IsDebugEnabled) { log.Debug(String.Format("ジャーナル印刷")); }
                    Patient pinfo = (Patient)GetProperty("patient");
                    // If no entry comes back, the Body access below throws and is reported as a
                    // print failure.
                    JournalEntry currentEntry = (JournalEntry)getSelectedJournalEntry();
                    PrintDialog printDialog = new PrintDialog();
                    PrintQueue printQueue = printDialog.PrintQueue;

                    //XPSドキュメントの作成
                    if (File.Exists(@"FixedDocumentSequence.xps"))
                    {
                        // The earlier preview file is deleted so the new package holds only this
                        // document.
                        File.Delete(@"FixedDocumentSequence.xps");
                    }
                    // The package stays open until the preview closes, because the preview reads
                    // its FixedDocumentSequence.
                    XpsDocument xpsDocument = new XpsDocument(@"FixedDocumentSequence.xps", FileAccess.ReadWrite);
                    try
                    {

                        System.Windows.Documents.FlowDocument osDoc = new System.Windows.Documents.FlowDocument();

                        //本文の作成
                        MemoryStream body = new MemoryStream(Encoding.Default.GetBytes(currentEntry.Body));
                        TextRange ftrange = new TextRange(osDoc.ContentStart, osDoc.ContentEnd);
                        ftrange.Load(body, System.Windows.DataFormats.Rtf);
                        body.Dispose();

                        double margin;

                        margin = 24;
                        osDoc.ColumnWidth = printDialog.PrintableAreaWidth;
                        // The top padding is 180 here, compared with 160 in the list print. The
                        // other sides match it: 24 left, 48 right, 45 bottom.
                        osDoc.PagePadding = new System.Windows.Thickness(margin, 180, margin * 2, 45);

                        //患者情報の印刷
                        osDoc.Tag += pinfo.Number;
                        // A fresh FlowDocument has a null Tag, and string concatenation treats
                        // null as empty, so the header starts with the patient number.
                        osDoc.Tag += "\t";
                        osDoc.Tag += pinfo.PatientName;
                        osDoc.Tag += "\t";

                        osDoc.Tag += pinfo.BirthDate.ToString();
                        osDoc.Tag += "\t";
                        // A DateTime.MinValue birth date leaves the short-date field empty, but
                        // the full ToString field above is still written.
                        if (pinfo.BirthDate == DateTime.MinValue)
                        {
                            osDoc.Tag += string.Empty;
                        }
                        else
                        {
                            osDoc.Tag += pinfo.BirthDate.ToShortDateString();
                        }
                        osDoc.Tag += "\t";

                        osDoc.Tag += currentEntry.Date.ToShortDateString();
                        osDoc.Tag += "\t";


                        string where = "";
                        if (currentEntry.AttachedFiles != null)
                        {
                            foreach (AttachedFile attachedFile in currentEntry.AttachedFiles)
                            {
                                where += attachedFile.FileNameForList;
                            }
                        }
                        osDoc.Tag += where;
                        osDoc.Tag += "\r\n";
                        SetPrintData(currentEntry);


                        HeaderedFlowDocumentPaginator paginator = new HeaderedFlowDocumentPaginator(osDoc);
                        if (log.IsDebugEnabled) { log.Debug(String.Format("start XPS封印機能")); }
                        // This writer targets the XPS package, not a printer, so the paginated
                        // output is kept in the file for the preview.
                        XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                        if (log.IsDebugEnabled) { log.Debug(String.Format("end XPS封印機能")); }
                        writer.Write(paginator);
                        PrintPreview pp = new PrintPreview { Document = xpsDocument.GetFixedDocumentSequence() };
                        if (log.IsDebugEnabled) { log.Debug(String.Format("印刷プレビュー開始")); }
                        // The preview is modal. The finally block closes the package only after
                        // the preview window is closed.
                        pp.ShowDialog();
                    }
                    finally
                    {
                        if (xpsDocument != null)
                        {
                            xpsDocument.Close();
                        }
                    }

                }

            }
            catch (Exception e)
            {
                // Reports errors the same way as the list print: the full exception is logged and
                // the message box shows "title P0<id>".
                log.Error(String.Format("印刷処理に失敗しました。 原因:" + e.ToString()));
                int msgID = 0;
                string title, message;

                getJournalResources.GetError2("JOURNAL_PRINT_DIALOG_CLOSED", out msgID, out title, out message); //印刷に失敗しました。

                string errmsgType = string.Format(resourceReader.getJournalResorces("PRINT_ERROR_TITLE").Title, this.GetType().Name);
                System.Windows.MessageBox.Show(title + " P0" + msgID + "\r\n" + message, errmsgType, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void rtxtExitSave_Click(object sender, RoutedEventArgs e)
        {



            // Closing raises the window's Closing event, so any Window_Closing handling still
            // runs.
            this.Close();




        }

        /*	FONT選択のキーハンドラー
         * ----------------------------------------------------------------------------*/
        private void btnChangeFont_Click(object sender, RoutedEventArgs e2)
        {
            // This is the Windows Forms font dialog; ShowColor adds a colour picker to it.
            System.Windows.Forms.FontDialog fontd = new System.Windows.Forms.FontDialog();
            fontd.ShowColor = true;

            if (fontd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }


            try
            {
                // When nothing is selected, the whole body is selected, so the font applies to all
                // of the text.
                if (rtbBody.Selection.IsEmpty)
                {
                    rtbBody.SelectAll();
                }
                // The System.Drawing colour is copied channel by channel, alpha included, into a
                // WPF colour.
                rtbBody.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(System.Windows.Media.Color.FromArgb(fontd.Color.A, fontd.Color.R, fontd.Color.G, fontd.Color.B)));
                rtbBody.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, fontd.Font.FontFamily.Name.ToString());
                // Family and size are passed as strings and converted by each property's type
                // converter.
                rtbBody.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, fontd.Font.Size.ToString());
                rtbBody.Selection.ApplyPropertyValue(TextElement.FontStyleProperty, fontd.Font.Italic ? FontStyles.Italic : FontStyles.Normal);
                rtbBody.Selection.ApplyPropertyValue(TextElement.FontWeightProperty, fontd.Font.Bold ? FontWeights.Bold : FontWeights.Normal);

            }
            catch
            {

            }

        }

        private void lstJournalEntries_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A tunnelling preview event fires before the list box handles the click, so this
            // records what GetSelectedIndex returns before the selection changes.
            clickedIndexes.Add(GetSelectedIndex());

        }
        private void Archivelst_Click(object sender, RoutedEventArgs e)
        {

            // The archive menu is placed relative to the whole window, not the button that was
            // clicked.
            ArchivedContextmenu.PlacementTarget = this;

            ArchivedContextmenu.IsOpen = true;



        }



        private void rtxtEditRegister_Click(object sender, RoutedEventArgs e)
        {




            rtbBody.ScrollToHome();

            // The flag is set before loadFromRtfFile runs, so anything that reads
            // bodyLoadedFromFile during the load already sees it as true.
            bodyLoadedFromFile = true;

            loadFromRtfFile();

        }

        private void JournalTooltip_Opened(object sender, ToolTipEventArgs e)
        {

        }

        private void window_Closed(object sender, ExceptionRoutedEventArgs e)
        {

        }
    }
}
