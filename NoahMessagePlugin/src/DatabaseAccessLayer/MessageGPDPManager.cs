/*
 * Wraps a BusinessAPI so that reading and deleting messages both become Noah4SystemCommand objects
 * sent through one handler. The handler passes the command by reference to the API and returns
 * whatever that reference holds afterwards. GetAllMessages reads that result as the message list,
 * and DeleteMessage ignores it.
 */
using System.Collections.Generic;
using Privevex.Noah.BusinessAPI;
using NoahSystemCS_SharedLib;

namespace NoahMessagePlugin.DatabaseAccessLayer
{
    public class MessageGPDPManager
    {
        private BusinessAPI _businessApi;
        public MessageGPDPManager(BusinessAPI businessApi)
        {
            _businessApi = businessApi;
        }

        public List<Noah4Message> GetAllMessages()
        {
            var cmd = new Noah4SystemCommand
            {
                Command = Noah4SystemCommandEnum.GetAllMessages
            };
           // The as cast yields null when the handler returns null (no API) or returns anything
           // other than a message list.
           return DatabaseCommandHandler(cmd) as List<Noah4Message>;
        }

        public void DeleteMessage(int id)
        {
            var cmd = new Noah4SystemCommand
            {
                Command = Noah4SystemCommandEnum.DeleteMessage,
                Data = id,
                SkipSendEvent = false
            };
            DatabaseCommandHandler(cmd);
        }

        private  object DatabaseCommandHandler(object cmd)
        {
            if (_businessApi != null)
            {
                object cmdRef = cmd;
                _businessApi.HandleNoahDataWrapper(ref cmdRef);
                return cmdRef;
            }
            return null;
        }
    }
}
