/*
 * Extends the WPF DatePicker so that its inner text box shows the current thread culture's short
 * date pattern as its watermark. On each render it reads the private text box field and the
 * non-public Watermark property through reflection and sets the pattern. It also hooks LostFocus
 * so the pattern is set again whenever the box loses focus. If either reflected member is not
 * found, that step is skipped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Threading;

namespace CommonControlsLibrary.Implementation
{
    public class DatePickerControl : DatePicker
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            FieldInfo fieldInfo = typeof(DatePicker).GetField("_textBox", BindingFlags.NonPublic | BindingFlags.Instance);

            if (fieldInfo != null)
            {
                DatePickerTextBox dateTextBox = (DatePickerTextBox)fieldInfo.GetValue(this);
                // Removing the handler before adding it keeps a single subscription attached,
                // because OnRender runs on every render pass and would otherwise add the same
                // handler again each time.
                dateTextBox.LostFocus -= new RoutedEventHandler(dateTextBox_LostFocus);
                dateTextBox.LostFocus += new RoutedEventHandler(dateTextBox_LostFocus);

                PropertyInfo propInfo = typeof(DatePickerTextBox).GetProperty("Watermark", BindingFlags.NonPublic | BindingFlags.Instance);

                if (propInfo != null)
                {
                    propInfo.SetValue(dateTextBox, Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern, null);
                }
            }
        }

        void dateTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            PropertyInfo propInfo = typeof(DatePickerTextBox).GetProperty("Watermark", BindingFlags.NonPublic | BindingFlags.Instance);

            if (propInfo != null)
            {
                propInfo.SetValue(e.Source, Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern, null);
            }
        }
    }
}
