// Stand-in for the WPF Toolkit (the XML namespace http://schemas.microsoft.com/wpf/2008/toolkit and
// the CLR namespace Microsoft.Windows.Controls), which no registry here serves: its DataGrid and
// DatePicker came into WPF 4 itself, so these types hand on to WPF's own controls.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public class DataGrid : System.Windows.Controls.DataGrid
    {
        static DataGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGrid), new FrameworkPropertyMetadata(typeof(System.Windows.Controls.DataGrid)));
        }
    }

    public class DataGridTextColumn : System.Windows.Controls.DataGridTextColumn
    {
    }

    public class DatePicker : System.Windows.Controls.DatePicker
    {
        static DatePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DatePicker), new FrameworkPropertyMetadata(typeof(System.Windows.Controls.DatePicker)));
        }
    }
}
