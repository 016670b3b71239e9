using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Text;
using System.Globalization;
using PRIVEVEX.Velnelin.CommonUtil;
using Privevex.Velnelin.JournalModule.Logic;
using Privevex.Velnelin.JournalModule.Logic.Enums;


namespace Privevex.Velnelin.JournalModule.UI
{
    public partial class JournalWindow : Window, Privevex.Velnelin.Modules.ICallbackHandler
    {
        private void ComposeMode()
        {
            btnAdvSearch.Margin = new Thickness(212, 29, 0, 0);
            if (HideAdvancedSearch)
            {
                btnAdvSearch.Visibility = Visibility.Hidden;
                btnReset.Margin = btnAdvSearch.Margin;
            }
            else
            {
                btnAdvSearch.Visibility = Visibility.Visible;
            }

            bool hasText = !string.IsNullOrEmpty(txtSearch.Text);
            if (hasText)
            {
                btnReset.Visibility = Visibility.Visible;
                btnAdvSearch.IsEnabled = true;
            }
            else
            {
                btnReset.Visibility = Visibility.Hidden;
                btnAdvSearch.IsEnabled = false;
            }
        }

        private void rtbBody_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(6246), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                if (!rtbBody.IsReadOnly)
                {
                    UpdateSendButton();
                }
            }
            catch (Exception ex)
            {
                JournalWindow.log.Error(ex);
                throw;
            }
            finally
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(6270), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        private void txtSubject_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(6294), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                if (txtSubject.IsFocused)
                {
                    UpdateSendButton();
                }
            }
            catch (Exception ex)
            {
                JournalWindow.log.Error(ex);
                throw;
            }
            finally
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(6318), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        private void btnAdvSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(6342), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                if (WindowMode == JournalWindowMode.NewEntry ||
                    WindowMode == JournalWindowMode.NewInvoiceDispute ||
                    WindowMode == JournalWindowMode.Archived ||
                    WindowMode == JournalWindowMode.Active)
                {
                    if (MessageBox.Show(getJournalResources.GetString(StringTable.Get(6366)), getJournalResources.GetString(StringTable.Get(6430)), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                    {
                        return;
                    }
                }

                txtSearch.Text = string.Empty;
                CurrentFilterText = string.Empty;
                LoadJournalEntriesWithCurrentSettings();

                FillListBox();
                // Initialize selection if there are items
                if (lstJournalEntries.Items.Count > 0 && lstJournalEntries.SelectedIndex < 0)
                {
                    lstJournalEntries.SelectedIndex = 0;
                }

                if (lstJournalEntries.Items.Count == 0)
                {
                    ClearEntryView();
                }
            }
            catch (Exception ex)
            {
                JournalWindow.log.Error(StringTable.Get(6492), ex);
                int JournalWindowErrorNo;
                string JournalWindowErrorName;
                string JournalWindowErrorSuperior;

                getJournalResources.GetError2(StringTable.Get(6530), out JournalWindowErrorNo, out JournalWindowErrorName, out JournalWindowErrorSuperior);

                string JournalWindowErrorMsg = String.Format(StringTable.Get(6560), JournalWindowErrorNo, JournalWindowErrorSuperior);

                string CaptionMsgJournalWindowError = String.Format(StringTable.Get(6578), this.Title);
                MessageBox.Show(JournalWindowErrorMsg, CaptionMsgJournalWindowError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(6630), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CultureInfo culture = new CultureInfo(LanguageSettings.Current.Iso3166LanguageCode);
                WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = culture;

                if (!HelpUtil.ShowHelp(HelpTextID.Journal, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, culture.Name), StringTable.Get(6714)))
                {
                    MessageBox.Show(getJournalResources.GetString(StringTable.Get(6748)), getJournalResources.GetString(StringTable.Get(6812)), MessageBoxButton.OK, MessageBoxImage.Error);
                    HelpUtil.ShowHelp(HelpTextID.Journal, AppDomain.CurrentDomain.BaseDirectory, StringTable.Get(6858));
                }
            }
            catch (System.Exception)
            {
                MessageBox.Show(getJournalResources.GetString(StringTable.Get(6896)), getJournalResources.GetString(StringTable.Get(6954)), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(7000), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                if (ValidateEntry())
                {
                    JournalEntry newEntry = CreateJournalEntryFromInput();
                    newEntry.Save();
                    DGPBGJPOCKLKMEALEEIMDKDMDFFLOBHLPHGM = false;
                    LoadJournalEntriesWithCurrentSettings();
                    FillListBox();
                }
            }
            catch (ArgumentException ex)
            {
                JournalWindow.log.Error(StringTable.Get(7024), ex);
                int JournalWindowErrorNo;
                string JournalWindowErrorName;
                string JournalWindowErrorSuperior;

                getJournalResources.GetError2(StringTable.Get(7072), out JournalWindowErrorNo, out JournalWindowErrorName, out JournalWindowErrorSuperior);

                string JournalWindowErrorMsg = String.Format(StringTable.Get(7132), JournalWindowErrorNo, JournalWindowErrorSuperior);

                string CaptionMsgJournalWindowError = String.Format(StringTable.Get(7150), this.Title);
                MessageBox.Show(JournalWindowErrorMsg, CaptionMsgJournalWindowError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                JournalWindow.log.Error(StringTable.Get(7202), ex);
                int JournalWindowErrorNo;
                string JournalWindowErrorName;
                string JournalWindowErrorSuperior;

                getJournalResources.GetError2(StringTable.Get(7250), out JournalWindowErrorNo, out JournalWindowErrorName, out JournalWindowErrorSuperior);

                string JournalWindowErrorMsg = String.Format(StringTable.Get(7298), JournalWindowErrorNo, JournalWindowErrorSuperior);

                string CaptionMsgJournalWindowError = String.Format(StringTable.Get(7316), this.Title);
                MessageBox.Show(JournalWindowErrorMsg, CaptionMsgJournalWindowError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(7368), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(7392), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                if (lstJournalEntries.SelectedItem != null)
                {
                    JournalEntry selectedEntry = ((KeyValuePair<int, JournalEntry>)lstJournalEntries.SelectedItem).Value;

                    if (MessageBox.Show(this, String.Format(getJournalResources.GetString(StringTable.Get(7416)), selectedEntry.Subject, selectedEntry.DateTime), getJournalResources.GetString(StringTable.Get(7476)), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        selectedEntry.Delete();
                        int intSelectedIndex = lstJournalEntries.SelectedIndex;
                        LoadJournalEntriesWithCurrentSettings();

                        if (intSelectedIndex >= lstJournalEntries.Items.Count)
                        {
                            // If the selected item was the last one, select the new last item
                            intSelectedIndex = lstJournalEntries.Items.Count - 1;
                        }
                        lstJournalEntries.SelectedIndex = intSelectedIndex;
                        if (lstJournalEntries.Items.Count == 0)
                        {
                            WindowMode = JournalWindowMode.Browse;
                        }

                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                JournalWindow.log.Warn(StringTable.Get(7532), ex);
                int JournalWindowErrorNo;
                string JournalWindowErrorName;
                string JournalWindowErrorSuperior;

                getJournalResources.GetError2(StringTable.Get(7644), out JournalWindowErrorNo, out JournalWindowErrorName, out JournalWindowErrorSuperior);

                string JournalWindowErrorMsg = String.Format(StringTable.Get(7692), JournalWindowErrorNo, JournalWindowErrorSuperior);

                string CaptionMsgJournalWindowError = String.Format(StringTable.Get(7710), this.Title);
                MessageBox.Show(JournalWindowErrorMsg, CaptionMsgJournalWindowError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                JournalWindow.log.Error(StringTable.Get(7762), ex);
                int JournalWindowErrorNo;
                string JournalWindowErrorName;
                string JournalWindowErrorSuperior;

                getJournalResources.GetError2(StringTable.Get(7812), out JournalWindowErrorNo, out JournalWindowErrorName, out JournalWindowErrorSuperior);

                string JournalWindowErrorMsg = String.Format(StringTable.Get(7842), JournalWindowErrorNo, JournalWindowErrorSuperior);

                string CaptionMsgJournalWindowError = String.Format(StringTable.Get(7860), this.Title);
                MessageBox.Show(JournalWindowErrorMsg, CaptionMsgJournalWindowError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(7912), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            txtSearch.Text = string.Empty;
            CurrentFilterText = string.Empty;
            LoadJournalEntriesWithCurrentSettings();
            if (lstJournalEntries.Items.Count > 0)
            {
                lstJournalEntries.SelectedIndex = 0;
            }
        }

        private void ChkShowArchivedActions_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(7936), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                JournalSettings.ShowArchivedActions = chkShowArchivedActions.IsChecked;

                LoadJournalEntriesWithCurrentSettings();
                if (lstJournalEntries.Items.Count > 0)
                {
                    lstJournalEntries.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                JournalWindow.log.Error(ex);
                throw;
            }
            finally
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(7960), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }
    }
}
