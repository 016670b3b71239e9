/*
 * Answers callbacks from the module host for one journal window. Register hands this handler to
 * JournalModuleLogic.ConnectNoah. AcceptToDisconnect asks the user in a message box and returns
 * true only when OK is chosen. CanSwitchPatient lets the window decide on the UI thread and passes
 * its answer back to the caller.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using BusinessSystemExternalControlsLibrary.Controls;
using Privevex.Velnelin.JournalModule.UI.ExternalMeetingHandler;
using Privevex.Noah.JournalModule;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.UI;
using Privevex.Noah.Modules;
using Action = System.Action;

namespace Journal
{
    /// <summary>
    /// Defines the <see cref="CallbackHandler" />.
    /// </summary>
    public class CallbackHandler : ICallbackHandler
    {
        readonly JournalWindow journalWindow;

        public CallbackHandler(JournalWindow journalWindow) => this.journalWindow = journalWindow;

        /// <summary>
        /// Connects the journal to the module host with this handler.
        /// </summary>
        public void Register() => JournalModuleLogic.ConnectNoah(this);

        /// <inheritdoc />
        public bool AcceptToDisconnect() => CustomMessageBox.Show(getJournalResources.GetResourceByName("Journal_AcceptDisconnectMessage"),
                getJournalResources.GetResourceByName("Journal_ConfirmDisconnect"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;

        /// <inheritdoc />
        public bool CanSwitchPatient()
        {
            // Starts as false, so the answer is no unless SwitchPatient sets it to true through
            // the ref argument.
            bool canSwitch = false;

            // Dispatcher.Invoke blocks until the delegate has run on the window's thread, so
            // canSwitch holds the window's decision before it is returned.
            journalWindow.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    if (journalWindow != null)
                        journalWindow.SwitchPatient(ref canSwitch);
                }));
            return canSwitch;
        }
    }
}
