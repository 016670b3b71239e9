/*
 * Handles the journal list's interactions. Clicking a column header toggles an ascending or
 * descending sort, marks it with an adorner, passes the sort field and direction to
 * JournalModuleLogic and reloads the entries. Two checkboxes hide or restore the first two grid
 * columns, and at least one of the two always stays visible. Search runs from the search button,
 * or from a timer that typing starts and whose tick clicks that button in code. State shared
 * across handlers includes the current sort header and its adorner, and the last visible width of
 * each of the two columns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Printing;
using log4net;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Privevex.Velnelin.JournalModule.Logic.ExtensionMethods;
using Privevex.Velnelin.JournalModule.Logic.Entities;
using Privevex.Noah.JournalModule.Logic;
using System.ComponentModel;
using Privevex.Noah.JournalModule.Logic.Enums;
using Privevex.Noah.Modules;
using log4net.Util;
using Privevex.Velnelin.CommonUtil.ExtensionMethods;
using Privevex.Velnelin.CommonUtil;

namespace Privevex.Noah.JournalModule.UI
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
                Privevex.Noah.JournalModule.Logic.Enums.SortField? _sortingColumn = null;

                GridViewColumnHeader column = sender as GridViewColumnHeader;

                // The adorner on the previously sorted header is removed before a new one is
                // created, so only the current sort column shows an arrow.
                if (_mCurSortColumn != null)
                {
                    AdornerLayer.GetAdornerLayer(_mCurSortColumn).Remove(sortAdorner);
                }

                _direction = ListSortDirection.Ascending;
                // Only a second click on the same header while it is ascending gives descending.
                // Clicking Date three times gives ascending, descending, then ascending again, and
                // switching to another header always starts ascending.
                if (_mCurSortColumn == column && sortAdorner.Direction == _direction)
                {
                    _direction = ListSortDirection.Descending;
                }

                _mCurSortColumn = column;
                sortAdorner = new SortAdorner(_mCurSortColumn, _direction);
                AdornerLayer.GetAdornerLayer(_mCurSortColumn).Add(sortAdorner);

                if (_mCurSortColumn != null)
                {
                    // Only these two tags map to a sort field. A header with any other tag leaves
                    // the previous SortingColumn as it was, while the direction is still updated.
                    if ((_mCurSortColumn.Tag as string) == "PatientModule.StationName")
                    {
                        JournalModuleLogic.SortingColumn = Privevex.Noah.JournalModule.Logic.Enums.SortField.Subject;
                    }
                    else if ((_mCurSortColumn.Tag as string) == "Common.Datetime")
                    {
                        JournalModuleLogic.SortingColumn = Privevex.Noah.JournalModule.Logic.Enums.SortField.Date;
                    }
                }
                else
                {
                    JournalModuleLogic.SortingColumn = _sortingColumn;
                }
                JournalModuleLogic.SortingDirection = _direction;

                // The reload runs after both sort properties are set, so it uses the new field and
                // direction.
                LoadJournalEntries();

                // Selecting the first row points the selection at the top of the re-sorted list.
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
                // The width is remembered only while the column is visible, so a restore brings
                // back the last non-zero width rather than zero.
                if (this.gvJournalEntries.Columns[0].ActualWidth > 0)
                {
                    this.emrColumnWidthIfItHasWidth = this.gvJournalEntries.Columns[0].ActualWidth;
                }

                if (cb.IsChecked == true)
                {
                    //restore the orginal width
                    this.gvJournalEntries.Columns[0].Width = this.emrColumnWidthIfItHasWidth;
                }
                else if (this.gvJournalEntries.Columns[1].ActualWidth > 0)
                {
                    this.gvJournalEntries.Columns[0].Width = 0;
                }
                else
                {
                    // Re-checking the box undoes the click, so both columns can never be hidden at
                    // once.
                    cb.IsChecked = true;
                }
            }
            else if ((string)cb.Tag == "SettingStation")
            {
                if (this.gvJournalEntries.Columns[1].ActualWidth > 0)
                {
                    this.settingStationColumnWidthIfItHasWidth = this.gvJournalEntries.Columns[1].ActualWidth;
                }

                if (cb.IsChecked == true)
                {
                    //restore the orginal width
                    this.gvJournalEntries.Columns[1].Width = this.settingStationColumnWidthIfItHasWidth;
                }
                else if (this.gvJournalEntries.Columns[0].ActualWidth > 0)
                {
                    this.gvJournalEntries.Columns[1].Width = 0;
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
            // An empty search box acts like the reset button and skips filtering.
            if (string.IsNullOrEmpty(txtSearch.Text))
            {
                btnReset_Click(btnReset, null);
                return;
            }

            ApplySearchFilter(txtSearch.Text);

            if (lstJournalEntries.Items.Count > 0)
            {
                lstJournalEntries.SelectedIndex = 0; //reset selection
            }
            else
            {
                // A filter that matches nothing shows a notice instead of leaving an empty list
                // with no feedback.
                ShowNoEntriesFound();
            }
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetCallbackTimer();
            // The timer starts only when auto search is enabled and the text change is not
            // suppressed, so text changes made with suppressSearchTimer set do not trigger a
            // search.
            if (!this.suppressSearchTimer && IsAutoSearchEnabled())
            {
                timerTimeout.Start();
            }
        }

        private void msgBox_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            // The search is skipped if the list is not loaded.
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
