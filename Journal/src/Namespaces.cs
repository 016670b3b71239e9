/*
 * Namespaces that the journal's files import with nothing of theirs in them; an empty namespace isn't
 * written into an assembly, so those of other assemblies are declared here, where they are imported.
 */
namespace BusinessSystemExternalControlsLibrary.Dialog_and_MessageBox
{
}

namespace Privevex.Noah.DataBinding
{
}

namespace Privevex.Noah.JournalModule.Entities
{
}

namespace Privevex.Noah.JournalModule.UI.XAML.Fragments
{
}

namespace Privevex.Noah.Util
{
}

namespace Privevex.Velnelin.CommonUtil.ExtensionMethods
{
}

namespace Privevex.Velnelin.JournalModule.Logic.Entities
{
}

namespace Privevex.Velnelin.JournalModule.Logic.ExtensionMethods
{
}

namespace Privevex.Velnelin.JournalModule.UI.ExternalMeetingHandler
{
}
