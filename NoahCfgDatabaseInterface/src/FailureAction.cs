/*
 * Holds one service recovery step: a recovery action type paired with a delay.
 * NoahCfgSetRecoveryActions turns each one into a single native SC_ACTION entry.
 */
using System;
using System.ServiceProcess;

namespace NoahCfgDatabaseInterface
{
    public class FailureAction
    {
        RecoverAction type;
        /// <summary>
        /// The delay before the action runs, in milliseconds, because the value is copied directly
        /// into the native entry's delay field.
        /// </summary>
        int delay ;

        public FailureAction()
        {
        }

        public FailureAction(RecoverAction actionType,int actionDelay)
        {
            type = actionType;
            delay = actionDelay;
        }

        public RecoverAction Type
        {
            set
            {
                type = value;
            }
            get
            {
                return type;
            }
        }
        public int Delay 
        {
            set { delay = value;}
            get { return delay; }
        }

    }
}
