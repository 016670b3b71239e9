using System.Linq;
using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;

namespace BusinessSystemPrintLibrary
{
    /// <summary>
    /// The print settings kept as configuration data on the business server: the custom text
    /// that heads every report (CustomReportText edits it).
    /// </summary>
    public class PrintCfgManager
    {
        private const string Scope = "PrintConfiguration";
        private const string ReportTextProperty = "CustomReportText";

        private readonly BusinessAPI _businessServer;

        public PrintCfgManager(BusinessAPI businessServer)
        {
            _businessServer = businessServer;
            object command = new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetConfigurationDataByPropertyValue, Data = new Noah4ConfigurationDataByPropertyValue { Scope = Scope } };
            _businessServer.HandleNoahDataWrapper(ref command);
            Noah4ConfigurationDataByPropertyValue[] values = command as Noah4ConfigurationDataByPropertyValue[];
            Noah4ConfigurationDataByPropertyValue reportText = values == null ? null : values.FirstOrDefault(v => v.Property == ReportTextProperty);
            ReportText = reportText == null ? string.Empty : reportText.Value;
        }

        public string ReportText { get; set; }

        public void Save()
        {
            object command = new Noah4SystemCommand { Command = Noah4SystemCommandEnum.PutConfigurationDataByPropertyValue, Data = new Noah4ConfigurationDataByPropertyValue { Scope = Scope, Property = ReportTextProperty, Value = ReportText } };
            _businessServer.HandleNoahDataWrapper(ref command);
        }
    }
}
