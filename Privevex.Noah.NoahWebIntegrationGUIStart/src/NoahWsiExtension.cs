using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using log4net;
using Privevex.Noah.NoahAPI;

namespace Privevex.Noah.NoahWebIntegrationGUIStart
{
    public class NoahWsiExtension : MarshalByRefObject
    {
        private NoahWSIGUIStartHost _Host;

        public void StartWebSerice()
        {
#if DEBUG
            System.Diagnostics.Debugger.Launch();
#endif
            _Host = new NoahWSIGUIStartHost();
            _Host.Open();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void StopWebSerice()
        {
            _Host.Close();
            _Host = null;
        }
    }
}
