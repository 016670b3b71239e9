// Stand-in for the business server: its web service integration (WSI) commands. The WSI configuration
// comes from the server's config file beside this stand-in (NoahServerService.exe.config, appSettings
// WSIManualTransmission and WSIExportDataTypeCodes; it names no custom metadata assembly). A web export
// records copies of the patient's listed actions as one export job; there is no back-end system here to
// transmit them to, so a job is done (progress 100) once recorded. The back-end imports waiting to be
// matched to a patient (PatientsToResolve) are only those stored there.
namespace Privevex.Noah.BusinessAPI
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using NoahSystemCS_SharedLib;

    /// <summary>A web export: the patient's actions handed on for the back-end system, as sent.</summary>
    public class WebExportJob
    {
        public string ID;
        public Noah4WebExportNoah4Action Export;
        public Noah4Action[] Actions;
        public int Progress;
        public bool Finished;
    }

    public partial class NoahServer
    {
        public readonly List<WebExportJob> WebExportJobs = new List<WebExportJob>();
        public readonly List<Noah4WSIPatientActions> PatientsToResolve = new List<Noah4WSIPatientActions>();

        partial void AddWebExportCommands()
        {
            Add(Noah4SystemCommandEnum.GetWSIConfiguration, data => ReadWSIConfiguration());
            // The configuration names no custom metadata assembly, so the server has none to send.
            Add(Noah4SystemCommandEnum.GetCustomMetaDataAssembly, data => null);
            Add(Noah4SystemCommandEnum.GetPatientsToResolve, data => PatientsToResolve.Select(CopyOf).ToList());
            Add(Noah4SystemCommandEnum.UpdateResolvedPatientInWSI, data => PatientsToResolve.RemoveAll(p => p.WSIDbId == ((Noah4WSIPatientActions)data).WSIDbId));
            Add(Noah4SystemCommandEnum.WebExportNoah4Action, data => StartWebExport((Noah4WebExportNoah4Action)data));
            Add(Noah4SystemCommandEnum.JobStatus, data => WebExportJobs.Single(j => j.ID == (string)data).Progress);
            Add(Noah4SystemCommandEnum.FinishJob, data => WebExportJobs.Single(j => j.ID == (string)data).Finished = true);
        }

        private static Noah4WSIConfiguration ReadWSIConfiguration()
        {
            // The build puts the file beside this stand-in in the program's folder.
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NoahServerService.exe.config") };
            KeyValueConfigurationCollection settings = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None).AppSettings.Settings;
            KeyValueConfigurationElement manual = settings["WSIManualTransmission"];
            KeyValueConfigurationElement codes = settings["WSIExportDataTypeCodes"];
            return new Noah4WSIConfiguration
            {
                IsManuelTransmissionEnabled = manual != null && bool.Parse(manual.Value),
                ValidExportDataTypeCodes = codes == null ? new int[0] : codes.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray()
            };
        }

        /// <summary>Records the patient's listed actions as one export job; returns its id.</summary>
        private string StartWebExport(Noah4WebExportNoah4Action export)
        {
            HashSet<int> sessionIDs = new HashSet<int>(Sessions.Where(s => s.PatientID == export.PatientID).Select(s => s.ID));
            WebExportJob job = new WebExportJob
            {
                ID = NextId().ToString(),
                Export = CopyOf(export),
                Actions = Actions.Where(a => !a.IsArchived && sessionIDs.Contains(a.SessionID) && export.ActionIDs.Contains(a.ID)).Select(CopyOf).ToArray(),
                Progress = 100
            };
            WebExportJobs.Add(job);
            return job.ID;
        }
    }
}
