// Stand-in for the connection point of the order/transaction COM server (a host not in the files):
// it keeps the _ItorlaLinEvents sinks advised on it by cookie and calls them when the server raises an event.
namespace torlaLin.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices.ComTypes;

    internal class EventConnectionPoint : IConnectionPoint
    {
        private readonly Dictionary<int, _ItorlaLinEvents> sinks = new Dictionary<int, _ItorlaLinEvents>();
        private int lastCookie;

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (sinks)
            {
                pdwCookie = ++lastCookie;
                sinks.Add(pdwCookie, (_ItorlaLinEvents)pUnkSink);
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (sinks)
                sinks.Remove(dwCookie);
        }

        internal void Raise(Action<_ItorlaLinEvents> raise)
        {
            _ItorlaLinEvents[] advised;
            lock (sinks)
                advised = sinks.Values.ToArray();
            foreach (_ItorlaLinEvents sink in advised)
                raise(sink);
        }

        public void GetConnectionInterface(out Guid pIID) { throw new NotSupportedException(); }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { throw new NotSupportedException(); }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotSupportedException(); }
    }
}
