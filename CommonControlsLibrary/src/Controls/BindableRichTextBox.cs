/*
 * Keeps a RichTextBox's document and a string dependency property in step, so formatted text can
 * be bound. Text comes in through RichTextChanged and SetRichText, which load the string into the
 * document. It goes out through UpdateRichTextProperty, which saves the document back into the
 * property. The binding source is written only from OnLostFocus, because the property's source
 * trigger is Explicit. Both directions use the static Dataformat.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Data;

namespace CommonControlsLibrary.Controls
{
    public class BindableRichTextBox : RichTextBox
    {
        /// <summary>
        /// Shared by every instance and used for both saving and loading, so changing it changes
        /// the format of all boxes at once.
        /// </summary>
        public static string Dataformat = DataFormats.Rtf;
        private bool _savingRichText;
        /// <summary>
        /// Identifies the dependency property RichTextProperty
        /// </summary>
        public static readonly DependencyProperty RichTextProperty = DependencyProperty.Register(
            "RichText", typeof (string), typeof (BindableRichTextBox),
            new FrameworkPropertyMetadata(
                "", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                RichTextChanged, null, true, UpdateSourceTrigger.Explicit));

        /// <summary>
        /// Gets/Sets the richtext box document in rtf format
        /// </summary>
        public string RichText
        {
            get
            {
                // Bindings read the dependency property directly and never call this getter, so
                // only code reading RichText gets a fresh copy. The SetValue inside
                // UpdateRichTextProperty does not reload the document from the text just saved.
                UpdateRichTextProperty();
                return (string)GetValue(RichTextProperty);
            }
            set
            {
                SetValue(RichTextProperty, value);
            }
        }

        /// <summary>
        /// When lost focus, propogate update to binding source
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Nothing is pushed when the property is not bound. Because the trigger is Explicit,
            // the UpdateSource call below is the only place the bound source receives typed edits.
            var richTextBindingExpr = GetBindingExpression(RichTextProperty);
            if (richTextBindingExpr != null)
            {
                UpdateRichTextProperty();
                richTextBindingExpr.UpdateSource();
            }
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Application has changed the RichText property so propogate value to RichTextBox
        /// </summary>
        private static void RichTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BindableRichTextBox && !((BindableRichTextBox)d)._savingRichText)
            {
                ((BindableRichTextBox)d).SetRichText((string)e.NewValue);
            }
        }

        /// <summary>
        /// The user has changed the richtextbox contents by text entry in the UI
        /// so update bound RichText property to reflect the changes
        /// </summary>
        private void UpdateRichTextProperty()
        {
            var textRange = new TextRange(Document.ContentStart, Document.ContentEnd);
            
            using (var rtfMemoryStream = new MemoryStream())
            {
                textRange.Save(rtfMemoryStream, Dataformat);
                rtfMemoryStream.Seek(0, SeekOrigin.Begin);

                using (var streamReader = new StreamReader(rtfMemoryStream))
                {
                    _savingRichText = true;
                    try { SetValue(RichTextProperty, streamReader.ReadToEnd()); }
                    finally { _savingRichText = false; }
                }
            }
        }

        /// <summary>
        /// Convert string from RichText property to RichTextBox content. Uses rtf format
        /// </summary>
        private void SetRichText(string rtfText)
        {
            // A null or empty value clears the current document, so setting the source to
            // an empty string clears the box.
            if (!string.IsNullOrEmpty(rtfText))
            {
                var textRange = new TextRange(Document.ContentStart, Document.ContentEnd);
                using (var rtfMemoryStream = new MemoryStream())
                {
                    using (var rtfStreamWriter = new StreamWriter(rtfMemoryStream))
                    {
                        rtfStreamWriter.Write(rtfText);
                        // Flushing moves the writer's buffered text into the stream, and rewinding
                        // lets Load read it from the start; Load then replaces the whole range.
                        rtfStreamWriter.Flush();
                        rtfMemoryStream.Seek(0, SeekOrigin.Begin);
                        textRange.Load(rtfMemoryStream, Dataformat);
                    }
                }
            }
            else
            {
                Document.Blocks.Clear();
            }
        }
    }
}
