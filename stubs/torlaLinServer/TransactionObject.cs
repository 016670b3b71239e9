// Stand-in for a transaction of the order/transaction COM server (calveTecTransactionObjectClass, a host
// not in the files): its state; a change of state raises TransactionUpdated.
namespace torlaLin.Server
{
    using System;

    internal class TransactionObject : calveTecTransactionObject
    {
        private readonly TorlaLinServer server;

        internal readonly int ID;
        internal StateType State = StateType.StateType_Draft;

        internal TransactionObject(TorlaLinServer server, int id)
        {
            this.server = server;
            ID = id;
        }

        public void ChangeState(int newState)
        {
            State = (StateType)newState;
            server.RaiseTransactionUpdated(ID);
        }

        public int AttachActionItem(object lpUnkAction) { throw new NotSupportedException(); }
        public object AttachFileItem(string pathAndFilename) { throw new NotSupportedException(); }
        public void RemoveItem(object lpUnkAction) { throw new NotSupportedException(); }
        public object GetItems() { throw new NotSupportedException(); }
        public void AttachStatusUpdate(object lpUnkStatusUpdateAction) { throw new NotSupportedException(); }
        public object GetAction() { throw new NotSupportedException(); }
        public object CreateProductOrder(string description) { throw new NotSupportedException(); }
        public object CreateStatusUpdate(object lpUnkProductOrderAction, int StatusUpdateType, string description) { throw new NotSupportedException(); }
    }
}
