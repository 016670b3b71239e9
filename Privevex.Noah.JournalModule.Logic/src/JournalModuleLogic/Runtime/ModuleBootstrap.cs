/*
 * ModuleBootstrap has an empty static constructor and an empty EnsureLoaded, both marked
 * NoInlining. Its instance constructor passes each new instance to the partial hook
 * AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL.
 */
using System.Runtime.CompilerServices;

namespace Privevex.Noah.JournalModule.Logic.Runtime
{
	internal partial class ModuleBootstrap
	{
		private static bool isInitialized;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnsureLoaded()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ModuleBootstrap()
		{
			AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ModuleBootstrap()
		{
		}

	}

}
