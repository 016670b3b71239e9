/*
 * Row object for the connected-clients grid, one instance per connected PC, filled from the
 * server's client info; the grid columns bind to its properties by name.
 */
using System;

namespace NoahServerAdministration
{
    [Serializable]
    class ConnectedClientPc
    {
        public ConnectedClientPc() { }

        private string _ComputerName;
        private string _IpAddress;
        private int _ProcessId;
        /// <summary>
        /// Starts empty rather than null, so a PC with no active patient shows a blank cell.
        /// </summary>
        private string _activePatient=string.Empty;
        private string _ProcessName=string.Empty;

        public string ComputerName
        {
            get { return _ComputerName; }
            set { _ComputerName = value; }
        }

        public string IpAddress
        {
            get { return _IpAddress; }
            set { _IpAddress = value; }
        }

        public int ProcessId
        {
            get { return _ProcessId; }
            set { _ProcessId = value; }
        }

        public string ActivePatient
        {
            get { return _activePatient; }
            set { _activePatient = value; }
        }

    }
}
