using System.Windows;
using System.Windows.Controls.Primitives;
using Journal;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.Modules;

namespace Privevex.Noah.JournalModule.UI.Helper
{
    public static class JournalWindowHelper
    {
        /// <summary>
        /// When the journal was launched with an action, asks what to do with it (the journal's own
        /// action: change it or write a new entry; another module's: write a new entry or not) and
        /// starts that in the journal window.
        /// </summary>
        public static void ShowCorrespondingJournalDialog()
        {
            LaunchInfo launchInfo = JournalModuleLogic.GetLaunchInfo();
            JournalWindow window = Application.Current.MainWindow as JournalWindow;
            if (launchInfo == null || launchInfo.Action == null || window == null)
            {
                return;
            }

            string answer = JournalModuleLogic.IsNoah4Action(launchInfo.Action.ModuleId) ? EditMessageBox.ShowBox() : EditOtherJournalActions.ShowBox();
            if (answer == "{res:ChangeData}")
            {
                window.btnEdit.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
            else if (answer == "{res:CreateNewJournal}")
            {
                window.btnAdd.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }
    }
}
