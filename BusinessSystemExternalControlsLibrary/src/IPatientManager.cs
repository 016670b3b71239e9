/*
 * Declares the operations a patient store offers: reading patients, counting them, saving one,
 * deleting one by ID, and fetching patient comments into a DataRow.
 */
using System.Collections.Generic;
using System.Data;

namespace BusinessSystemExternalControlsLibrary
{
    public interface IPatientManager
    {
        void GetPatient(int patientID, ref Patient patient);

        void GetPatients(out List<Patient> patients);

        int GetPatientCount();

        void PutPatient(ref Patient patient);

        void DeletePatient(int patientID);

        void GetPatientComments(int patientID, int format, ref DataRow dr);
    }
}
