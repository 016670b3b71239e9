/*
 * Builds a printable report as a WPF flow document. The constructor writes the header, the Add
 * methods append lines, tables and UI elements in call order, and Print paginates the whole
 * document to the chosen printer. Audiogram data comes from the action's public data, parsed into
 * a TAudioSession200 each time it is needed. A parse failure is logged and treated like missing
 * data, so the tone and speech sections come out empty instead of stopping the print.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Audiogram200;
using BusinessSystemExternalControlsLibrary;

namespace BusinessSystemPrintLibrary
{
    /// <summary>
    /// A report as a flow document: the custom report text, the patient, the user, the comment and tables;
    /// printed through the print dialog the user confirmed.
    /// </summary>
    internal class ReportDocument
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ReportDocument));

        /// <summary>
        /// Every block added inherits Segoe UI at size 12 unless it sets its own size, as the title
        /// does.
        /// </summary>
        private readonly FlowDocument _document = new FlowDocument { FontFamily = new System.Windows.Media.FontFamily("Segoe UI"), FontSize = 12 };

        internal ReportDocument(string title, string headerText, Patient patient, string userName, string comment)
        {
            // The custom report text comes first and is left out when it is null or empty.
            if (!string.IsNullOrEmpty(headerText))
            {
                _document.Blocks.Add(new Paragraph(new Run(headerText)));
            }
            _document.Blocks.Add(new Paragraph(new Bold(new Run(title))) { FontSize = 16 });
            // patient must not be null, since its name, number and birth date are always printed.
            AddLine(string.Format("{0}, {1}  ({2})", patient.LastName, patient.FirstName, patient.PatientNo));
            AddLine(patient.BirthDate.ToShortDateString());
            // Only null skips the user and date line. An empty user name still prints the line
            // with just the date.
            if (userName != null)
            {
                AddLine(string.Format("{0}  {1}", userName, DateTime.Now.ToShortDateString()));
            }
            if (!string.IsNullOrEmpty(comment))
            {
                AddLine(comment);
            }
        }

        internal void AddLine(string text)
        {
            // Null text prints as an empty line. The 2-unit top and bottom margins keep the header
            // lines close together.
            _document.Blocks.Add(new Paragraph(new Run(text ?? string.Empty)) { Margin = new Thickness(0, 2, 0, 2) });
        }

        internal void AddTable(string[] header, IEnumerable<string[]> rows)
        {
            Table table = new Table { CellSpacing = 4 };
            TableRowGroup group = new TableRowGroup();
            table.RowGroups.Add(group);
            // The header row is bold. Each row gets as many cells as its array has, with no
            // padding to the header's width.
            group.Rows.Add(CreateRow(header, true));
            foreach (string[] row in rows)
            {
                group.Rows.Add(CreateRow(row, false));
            }
            _document.Blocks.Add(table);
        }

        /// <summary>The tone thresholds of the audiogram, per signal output (ear), as frequency and level.</summary>
        internal void AddToneThresholds(Privevex.Noah.BusinessAPI.Action action, Func<TSignalOutput, bool> includeOutput)
        {
            // Each call parses the action again.
            TAudioSession200 session = Parse(action);
            if (session == null || session.ToneTHRAudiogram == null)
            {
                return;
            }
            foreach (TToneTHRAudiogram audiogram in session.ToneTHRAudiogram)
            {
                // Skips curves that lack data or measurement conditions, and curves whose
                // SignalOutput1 the filter rejects. The filter sees only that first output.
                if (audiogram == null || audiogram.Curve == null || audiogram.MeasCond == null || !includeOutput(audiogram.MeasCond.SignalOutput1))
                {
                    continue;
                }
                // The signal output's enum name heads each curve's table.
                AddLine(audiogram.MeasCond.SignalOutput1.ToString());
                List<string[]> rows = new List<string[]>();
                foreach (TTonePoint point in audiogram.Curve)
                {
                    // Points without a positive frequency are dropped. A curve with no points left
                    // still gets a table with only its header row.
                    if (point != null && point.Freq1 > 0)
                    {
                        rows.Add(new[] { point.Freq1 + " Hz", point.Intensity1 + " dB HL" });
                    }
                }
                AddTable(new[] { "Frequency", "Threshold" }, rows);
            }
        }

        /// <summary>The speech scores of the audiogram's speech discrimination curves, as level and score.</summary>
        internal List<TSpeechPoint> GetSpeechPoints(Privevex.Noah.BusinessAPI.Action action)
        {
            // Returns an empty list, never null, when the data is missing or cannot be parsed, so
            // callers can sort or select without checks.
            List<TSpeechPoint> points = new List<TSpeechPoint>();
            TAudioSession200 session = Parse(action);
            if (session != null && session.SpeechDLAudiogram != null)
            {
                foreach (TSpeechDLAudiogram audiogram in session.SpeechDLAudiogram)
                {
                    if (audiogram != null && audiogram.Curve != null)
                    {
                        // Points of all speech curves are appended in curve order, with nothing
                        // marking where one curve ends.
                        points.AddRange(audiogram.Curve);
                    }
                }
            }
            return points;
        }

        internal void AddElement(UIElement element)
        {
            _document.Blocks.Add(new BlockUIContainer(element));
        }

        internal void Print(PrintDialog printDialog, string description)
        {
            // Page size comes from the printer's printable area. Setting ColumnWidth to the full
            // width keeps the flow document from splitting the page into columns.
            _document.PageHeight = printDialog.PrintableAreaHeight;
            _document.PageWidth = printDialog.PrintableAreaWidth;
            // 48 device-independent units is half an inch at 96 units per inch.
            _document.PagePadding = new Thickness(48);
            _document.ColumnWidth = printDialog.PrintableAreaWidth;
            // description names the print job, which is the patient's last name for every caller
            // here.
            printDialog.PrintDocument(((IDocumentPaginatorSource)_document).DocumentPaginator, description);
        }

        private static TAudioSession200 Parse(Privevex.Noah.BusinessAPI.Action action)
        {
            try
            {
                // Null public data returns null without calling the parser. Otherwise the action's
                // data type code and format are passed to the parser along with the data.
                return action.PublicData == null ? null : Privevex.Noah.ExternalComponents.TAudioSession200.Create(action.DataType.Code, action.DataType.Format, action.PublicData);
            }
            catch (Exception ex)
            {
                log.Error("BusinessSystemPrintLibrary.ReportDocument.Parse() " + ex);
                return null;
            }
        }

        private static TableRow CreateRow(string[] cells, bool isHeader)
        {
            TableRow row = new TableRow();
            foreach (string cell in cells)
            {
                Run run = new Run(cell);
                // The Inline cast gives both branches of the conditional one type.
                row.Cells.Add(new TableCell(new Paragraph(isHeader ? (Inline)new Bold(run) : run)));
            }
            return row;
        }
    }
}
