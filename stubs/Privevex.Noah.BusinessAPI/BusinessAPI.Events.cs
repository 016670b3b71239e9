// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the
// events the server and the module host send to their clients, and the client's language and
// region. Every BusinessAPI of the process hears every event, as all talk to the one server.
namespace Privevex.Noah.BusinessAPI
{
    using System.Globalization;

    public delegate void BusinessAPIEventDelegate(IBusinessAPIEventArg arg);

    public interface IBusinessAPIEventArg
    {
        BusinessAPI.NOAHEventType EventType { get; }

        int PatientId { get; }

        int SessionId { get; }

        int ActionId { get; }

        int ModuleId { get; }

        object CustomEventData { get; }
    }

    public class BusinessAPIEventArg : IBusinessAPIEventArg
    {
        public BusinessAPIEventArg(BusinessAPI.NOAHEventType eventType)
        {
            EventType = eventType;
        }

        public BusinessAPI.NOAHEventType EventType { get; private set; }

        public int PatientId { get; set; }

        public int SessionId { get; set; }

        public int ActionId { get; set; }

        public int ModuleId { get; set; }

        public object CustomEventData { get; set; }
    }

    public partial class BusinessAPI
    {
        public enum NOAHEventType
        {
            FRAME_ADD,
            FRAME_REMOVE,
            DOCUMENT_NEW,
            DOCUMENT_ADD,
            DOCUMENT_REMOVE,
            MODULE_CONNECTED,
            MODULE_DISCONNECTED,
            MODULE_ADDED,
            MODULE_REMOVED,
            MODULE_UPDATED,
            LANGUAGE_CHANGED,
            NoahEvtActionAdded,
            GPDP_SENDEVENT,
            EventTypeActionRemoved,
            EventTypeActionUpdated,
            EventTypeSessionDeleted,
            EventTypeChangedPatient,
            EventTypePatientDeleted,
            EventTypeNone,
            EventTypeNoahInitialized,
            EventTypeNoahTerminating,
            EventTypeNewPatientCreated,
            EventTypeRecordSetModified,
            EventTypeActionIDChanged,
            EventTypePatientsExported,
            EventTypePatientsImported,
            EventTypePatientIMPortFail,
            EventTypeFinishSound,
            EventTypeClearLeftAudiogram,
            EventTypeClearRightAudiogram,
            EventTypeUpdateAction104,
            EventTypeMeasurementMarkerSet,
            EventTypeModuleCount,
            EventTypeModuleInfo,
            EventTypeNodeLockRegistered,
            EventTypeLEDFlashed,
            EventTypeLEDClosed,
            EventTypeSimulateSaveAudiogramData,
            EventTypeSessionChanged,
            EventTypeModuleTerminating,
            EventTypeUpdateMode,
            EventTypeUpdateModeCompleted,
            EventTypeRemoteControlData,
            EventTypeStartingPatientRefit,
            EventTypeRemovingPatient,
            EventTypePartitionTableUpdateSimulation,
            EventTypeChangedSelPartition,
            EventTypeNewAudiogramAdded,
            EventTypeImportAddSingle,
            EventTypeImportUpdateSingle,
            EventTypeImportPatientODBData,
            EventTypeExportPatientODBData,
            MustDisconnectNoah,
            CaseChanged,
            InstallationChanged,
            ExaminationChanged,
            TreatmentChanged
        }

        private static BusinessAPIEventDelegate _listeners;
        private int _languageID = CultureInfo.CurrentUICulture.LCID;

        public event BusinessAPIEventDelegate BusinessAPIEvent
        {
            add { lock (typeof(BusinessAPI)) { _listeners += value; } }
            remove { lock (typeof(BusinessAPI)) { _listeners -= value; } }
        }

        /// <summary>The client's language (an LCID); a change is sent as LANGUAGE_CHANGED.</summary>
        public int LanguageID
        {
            get { return _languageID; }
            set
            {
                if (_languageID != value)
                {
                    _languageID = value;
                    RaiseEvent(new BusinessAPIEventArg(NOAHEventType.LANGUAGE_CHANGED));
                }
            }
        }

        /// <summary>The client's country (an LCID).</summary>
        public int RegionID { get; set; } = CultureInfo.CurrentCulture.LCID;

        internal static void RaiseEvent(IBusinessAPIEventArg arg)
        {
            BusinessAPIEventDelegate listeners = _listeners;
            if (listeners != null)
            {
                listeners(arg);
            }
        }
    }
}
