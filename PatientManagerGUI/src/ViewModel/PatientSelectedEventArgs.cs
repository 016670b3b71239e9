/*
 * Event data carrying the ID of a patient the user picked; PatientId defaults to 0.
 */
using log4net;
using Privevex.Noah.BusinessAPI;
using System.Windows;

using CommonControlsLibrary.Model;
using PatientManagerControlsLibrary.Controls;


namespace PatientManagerGUI.ViewModel
{
    public class PatientSelectedEventArgs
    {
        public int PatientId;

        public PatientSelectedEventArgs()
        {
        }
    }
}
