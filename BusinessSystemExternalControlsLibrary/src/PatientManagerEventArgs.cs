using System;

namespace BusinessSystemExternalControlsLibrary
{
    /// <summary>
    /// Carries the active patient, or a message, with the patient manager's events.
    /// </summary>
    public class PatientManagerEventArgs : EventArgs
    {
        public PatientManagerEventArgs(Patient activePatient)
        {
            ActivePatient = activePatient;
        }

        public PatientManagerEventArgs(string message)
        {
            Message = message;
        }

        public Patient ActivePatient { get; set; }

        public string Message { get; private set; }
    }
}
