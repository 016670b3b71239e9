/*
 * Defines a public callback taking a sender and PatientSelectedEventArgs, imported from
 * PatientManagerGUI.ViewModel.
 */
using PatientManagerGUI.ViewModel;

namespace PatientBrowser.ViewModel
{
    public delegate void PatientSelectedDelegate(object sender, PatientSelectedEventArgs args);
}
