/*
 * Declares the partial hook AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL that the ModuleBootstrap
 * constructor calls.
 */
namespace Privevex.Noah.JournalModule.Logic.Runtime
{
	internal partial class ModuleBootstrap
	{
		static partial void AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(ModuleBootstrap bootstrap);
	}
}
