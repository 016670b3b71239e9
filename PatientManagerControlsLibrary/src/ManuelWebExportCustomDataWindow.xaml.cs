using System;
using System.Reflection;
using System.Windows;

namespace PatientManagerControlsLibrary
{
    /// <summary>
    /// Asks for the business system's user ID of a manual web export and hosts the custom metadata
    /// control of the configured assembly; that control hands its data on through its CustomMetaData property.
    /// </summary>
    public partial class ManuelWebExportCustomDataWindow : Window
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ManuelWebExportCustomDataWindow));

        public ManuelWebExportCustomDataWindow()
        {
            InitializeComponent();
        }

        public string BusinessSystemUserID
        {
            get { return userIdTextBox.Text; }
            set { userIdTextBox.Text = value; }
        }

        public byte[] CustomMetaData
        {
            get
            {
                object control = customDataHost.Content;
                PropertyInfo property = control == null ? null : control.GetType().GetProperty("CustomMetaData");
                return property == null ? null : property.GetValue(control, null) as byte[];
            }
        }

        public void LoadCustomMetadataControl(string assemblyPath, string controlName)
        {
            try
            {
                customDataHost.Content = Assembly.LoadFrom(assemblyPath).CreateInstance(controlName);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ManuelWebExportCustomDataWindow.LoadCustomMetadataControl({0}, {1}) {2}", assemblyPath, controlName, ex);
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
