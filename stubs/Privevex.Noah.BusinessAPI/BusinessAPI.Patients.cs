// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the action
// categories and the action converters that the modules installed on this client bring (none are installed
// here: the host that loads them fills the lists), the conversion of public action data, and the HIPAA log
// of patient activity, written to the product's log.
namespace Privevex.Noah.BusinessAPI
{
    using System.Collections.Generic;
    using Privevex.Noah.Common;

    /// <summary>The patient activities written to the HIPAA log.</summary>
    public enum HIPAPatientActivityInf
    {
        NewPatient,
        PatientChanged,
        PatientDeleted
    }

    /// <summary>An installed converter of one data type's public data from one format to another.</summary>
    public class ActionConverter
    {
        public short DataType { get; set; }
        public short FromDataFmt { get; set; }
        public short ToDataFmt { get; set; }
    }

    public partial class BusinessAPI
    {
        private readonly ActionCategories actionCategories = new ActionCategories();
        private readonly List<ActionConverter> actionConverters = new List<ActionConverter>();

        /// <summary>The categories (data types) of actions the installed modules know.</summary>
        public ActionCategories ActionCategories
        {
            get { return actionCategories; }
        }

        /// <summary>The action converters of the installed modules.</summary>
        public List<ActionConverter> ActionConverters
        {
            get { return actionConverters; }
        }

        /// <summary>
        /// Public action data in another format: the data itself in its own format; null where no installed
        /// module converts it (the converters' code lives in the modules, which this stand-in does not run).
        /// </summary>
        public byte[] ConvertPublicData(short dataType, short fromDataFmt, int toDataFmt, byte[] data)
        {
            return fromDataFmt == toDataFmt ? data : null;
        }

        /// <summary>Whether patient activity is written to the HIPAA log.</summary>
        public bool HIPAALogEnabled { get; set; }

        public void HIPAALogPatientActivity(HIPAPatientActivityInf activity, string firstName, string lastName, int patientID, string notes, string details)
        {
            log4net.log.InfoFormat("HIPAA {0}: patient {1} {2} {3} {4} {5}", activity, patientID, firstName, lastName, notes, details);
        }
    }
}
