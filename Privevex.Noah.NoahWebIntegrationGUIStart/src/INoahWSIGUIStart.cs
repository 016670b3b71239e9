using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Configuration;
using System.ServiceModel.Web;

namespace Privevex.Noah.NoahWebIntegrationGUIStart
{
    [ServiceContract]
    public interface INoahWSIGUIStart
    {
        /// <summary>
        /// Returns back all bespids
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
           UriTemplate = "patient/firstlastname",
           RequestFormat = WebMessageFormat.Json,
           ResponseFormat = WebMessageFormat.Json,
           BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        PatientsBespid GetPatientByFirstLastName(string firstname, string lastname);
        /// <summary>
        /// if Noah4 is not in smartlaunch mode this method will return status code -1 in patient id
        /// </summary>
        [WebGet(UriTemplate = "noah4/patient({bespid})")]
        [OperationContract]
        Patient SetPatientByBESPID(string bespid);
        /// <summary>
        /// If patient is already loaded in Noah Smartlaunch mode, Noah will not clear the patient and will not launch a new GUI
        /// </summary>
        [WebGet(UriTemplate = "noah4/bespid({bespid})")]
        [OperationContract]
        Patient SetPatientByBESPIDAandStartsGUI(string bespid);
        /// <summary>
        ///  starts the Noah4 GUI
        /// </summary>
        [OperationContract]
        [WebGet(
          UriTemplate = "noah4",
          RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json)]
        StartResult StartsGUI();
    }
}
