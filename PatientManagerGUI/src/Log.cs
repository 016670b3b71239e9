/*
 * The product's logger (NoahSystemCS_SharedLib's log4net.log) under the names the patient tool's files use: plain log
 * and LogHelper.log. App and MainWindow also import Privevex.Noah.StandardModule.Misc, a namespace
 * with nothing of theirs in it.
 */
namespace PatientManagerGUI
{
    internal class log : log4net.log { }

    internal class LogHelper
    {
        internal class log : log4net.log { }
    }
}

namespace Privevex.Noah.StandardModule.Misc
{
}
