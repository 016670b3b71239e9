using BusinessSystemExternalControlsLibrary.ViewModel;
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Windows.Interop;

namespace BusinessSystemExternalControlsLibrary
{
    public delegate void PMListViewCollectionChanged(object sender, PatientManagerEventArgs args);

    public delegate void PMSortInfoChanged(object sender, PatientManagerEventArgs args);

    public delegate void PMAdvancedSearch(object sender, PatientManagerEventArgs args);

    public delegate void PMValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> args);

    // external events
    public delegate void PMActivePatientChanged(object sender, PatientManagerEventArgs args);

    public delegate void PMPatientsDeleted(object sender, PatientManagerEventArgs args);

    public delegate void PMPatientDataChanged(object sender, PatientManagerEventArgs args);

    // internal events
    /// <summary>
    /// This delegate is passed to the User Management Form
    /// </summary>
    /// <param name="sender"></param>
    public delegate void CloseUserLogin(object sender);

    /// <summary>
    /// Used to raise event to unselect previously selected patient when user cancels closing the active patient.
    /// </summary>
    public delegate void RollbackPatientSelection();


    /// <summary>
    /// Used to raise event to update the module bar when Launch event is caught.
    /// </summary>
    public delegate void UpdateModuleBar();

    /// <summary>
    /// Used to raise event to update the patient list.
    /// </summary>
    public delegate void UpdatePatientList();
    #region PATIENT MANAGER VIEW ENUM  

    public enum ViewTypeEnum
    {
        MixedView = 0,
        ListView = 1,
        DetailView = 2
    }

    public delegate void ViewChanged(ViewTypeEnum viewEnum);

    #endregion

    public enum ModuleOrderType
    {
        ByInstalledDate,
        UserDefined

    }

    public delegate void BSLanguageChanged();

    #region UTILITIES

    public static class WPFControlThreadingExtensions
    {
        public static void InvokeIfRequired(this Dispatcher disp, Action dotIt, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            if (disp.Thread != System.Threading.Thread.CurrentThread)
                disp.Invoke(priority, dotIt);
            else
                dotIt();
        }
    }

    #endregion
}
