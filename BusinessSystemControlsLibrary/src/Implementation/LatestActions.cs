/*
 * Walks every session of a patient and keeps, for each of four data-type codes, the action with
 * the latest CreateDate. Init resets all four results before scanning, so each call reflects only
 * the patient passed in. Removed actions take part only when includeRemovedActions is true.
 */
using Privevex.Noah.BusinessAPI;
using Action = Privevex.Noah.BusinessAPI.Action;

namespace BusinessSystemControlsLibrary.Implementation
{
    /// <summary>
    /// The most recent action of the current patient for each kind the main window shows:
    /// the audiogram and the hearing instrument selections and remote control of the devices view.
    /// </summary>
    public class LatestActions
    {
        /// <summary>
        /// Each action's DataType.Code is matched against these; actions with any other code are
        /// ignored.
        /// </summary>
        private const int AUDIOGRAM_DATA_TYPE_CODE = 1;
        private const int LEFT_SELECTION_DATA_TYPE_CODE = 129;
        private const int RIGHT_SELECTION_DATA_TYPE_CODE = 130;
        private const int REMOTE_CONTROL_DATA_TYPE_CODE = 133;

        public Action LatestAudiogramAction { get; set; }

        public Action LeftSelection { get; set; }

        public Action RightSelection { get; set; }

        public Action RemoteControl { get; set; }

        public void Init(Patient patient, bool includeRemovedActions)
        {
            // Cleared first so that a null patient, or one without an action of some kind, leaves
            // null there instead of the previous patient's action.
            LatestAudiogramAction = null;
            LeftSelection = null;
            RightSelection = null;
            RemoteControl = null;

            if (patient == null || patient.Sessions == null)
                return;

            foreach (Session session in patient.Sessions)
            {
                if (session.Actions == null)
                    continue;

                foreach (Action action in session.Actions)
                {
                    // An action without a data type has no code to match, so it is skipped along
                    // with removed ones.
                    if (action.DataType == null || (action.Removed && !includeRemovedActions))
                        continue;

                    switch (action.DataType.Code)
                    {
                        case AUDIOGRAM_DATA_TYPE_CODE:
                            LatestAudiogramAction = GetLater(LatestAudiogramAction, action);
                            break;
                        case LEFT_SELECTION_DATA_TYPE_CODE:
                            LeftSelection = GetLater(LeftSelection, action);
                            break;
                        case RIGHT_SELECTION_DATA_TYPE_CODE:
                            RightSelection = GetLater(RightSelection, action);
                            break;
                        case REMOTE_CONTROL_DATA_TYPE_CODE:
                            RemoteControl = GetLater(RemoteControl, action);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the new action when nothing is kept yet or when its CreateDate is equal or
        /// later. On a tie the action met later in the scan wins, so for two actions with the same
        /// CreateDate the second one visited is kept.
        /// </summary>
        private static Action GetLater(Action latest, Action action)
        {
            return (latest == null || action.CreateDate >= latest.CreateDate) ? action : latest;
        }
    }
}
