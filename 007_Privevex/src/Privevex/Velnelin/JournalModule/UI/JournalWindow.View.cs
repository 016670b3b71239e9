using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Printing;
using log4net;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Privevex.Velnelin.JournalModule.Logic;
using Privevex.Velnelin.JournalModule.Logic.ExtensionMethods;
using Privevex.Velnelin.JournalModule.Logic.Entities;
using System.ComponentModel;
using Privevex.Velnelin.JournalModule.Logic.Enums;
using Privevex.Velnelin.Modules;
using log4net.Util;
using Privevex.Velnelin.CommonUtil.ExtensionMethods;
using Privevex.Velnelin.CommonUtil;

namespace Privevex.Velnelin.JournalModule.UI
{
    /// <summary>
    /// Interaction logic for JournalWindow.xaml
    /// </summary>
    partial class JournalWindow : ICallbackHandler
    {
        #region Constructor
        #endregion Constructor

        #region Enums and Structs
        #endregion Enums and Structs

        #region Private Constants
        #endregion Private Constants

        #region Private Variables
        #endregion Private Variables

        #region Public Properties
        #endregion Public Properties

        #region Private Methods

        private void gvc_GVCHeaderMouseDown(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection _direction;
                Privevex.Velnelin.JournalModule.Logic.Enums.SortField? _sortingColumn = null;

                GridViewColumnHeader column = sender as GridViewColumnHeader;

                if (lastGVCHeaderMouseDown != null)
                {
                    AdornerLayer.GetAdornerLayer(lastGVCHeaderMouseDown).Remove(sortAdorner);
                }

                _direction = ListSortDirection.Ascending;
                if (lastGVCHeaderMouseDown == column && sortAdorner.Direction == _direction)
                {
                    _direction = ListSortDirection.Descending;
                }

                lastGVCHeaderMouseDown = column;
                sortAdorner = new SortAdorner(lastGVCHeaderMouseDown, _direction);
                AdornerLayer.GetAdornerLayer(lastGVCHeaderMouseDown).Add(sortAdorner);

                if (lastGVCHeaderMouseDown != null)
                {
                    if ((lastGVCHeaderMouseDown.Tag as string) == "PatientModule.StationName")
                    {
                        JournalModuleLogic.SortingColumn = Privevex.Velnelin.JournalModule.Logic.Enums.SortField.StationName;
                    }
                    else if ((lastGVCHeaderMouseDown.Tag as string) == "Common.Datetime")
                    {
                        JournalModuleLogic.SortingColumn = Privevex.Velnelin.JournalModule.Logic.Enums.SortField.DateTime;
                    }
                }
                else
                {
                    JournalModuleLogic.SortingColumn = _sortingColumn;
                }

                RefreshJournalEntries();

                if (lstJournalEntries.Items.Count > 0)
                {
                    lstJournalEntries.SelectedIndex = 0; //reset selection
                }
            }
            catch (Exception ex) { logger.Error("gvc_GVCHeaderMouseDown method failed" + ex); }
        }

        private void cbGVC_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;

            if ((string)cb.Tag == "EMR")
            {
                if (this.gridView.Columns[0].ActualWidth > 0)
                {
                    this.emrColumnWidthIfItHasWidth = this.gridView.Columns[0].ActualWidth;
                }

                if (cb.IsChecked == true)
                {
                    //restore the orginal width
                    this.gridView.Columns[0].Width = this.emrColumnWidthIfItHasWidth;
                }
                else if (this.gridView.Columns[1].ActualWidth > 0)
                {
                    this.gridView.Columns[0].Width = 0;
                }
                else
                {
                    cb.IsChecked = true;
                }
            }
            else if ((string)cb.Tag == "SettingStation")
            {
                if (this.gridView.Columns[1].ActualWidth > 0)
                {
                    this.settingStationColumnWidthIfItHasWidth = this.gridView.Columns[1].ActualWidth;
                }

                if (cb.IsChecked == true)
                {
                    //restore the orginal width
                    this.gridView.Columns[1].Width = this.settingStationColumnWidthIfItHasWidth;
                }
                else if (this.gridView.Columns[0].ActualWidth > 0)
                {
                    this.gridView.Columns[1].Width = 0;
                }
                else
                {
                    cb.IsChecked = true;
                }
            }
        }

        private void JournalWindow_ButtonSettingClick(object sender, RoutedEventArgs e)
        {
            popBackupSource.IsOpen = true;
        }

        private void btnAdvSearch_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtSearch.Text))
            {
                btnReset_Click(btnReset, null);
                return;
            }

            RefreshJournalEntries();

            if (lstJournalEntries.Items.Count > 0)
            {
                lstJournalEntries.SelectedIndex = 0; //reset selection
            }
            else
            {
                ShowNoEntriesFound();
            }
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetCallbackTimer();
            if (!this.suppressSearchTimer && IsAutoSearchEnabled())
            {
                timerTimeout.Start();
            }
        }

        private void msgBox_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            if (this.lstJournalEntries.IsLoaded)
            {
                btnAdvSearch_Click(btnAdvSearch, null);
            }
        }
        #endregion Private Methods

        #region Public Methods
        #endregion Public Methods
    }
}
