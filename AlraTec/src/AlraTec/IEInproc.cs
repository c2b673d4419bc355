/*
 * Binds two parameterless native functions, InstallHooks and RemoveHooks, exported by an unmanaged
 * DLL.
 */
using System.Runtime.InteropServices;

namespace AlraTec
{
	internal static class IEInproc
	{
		[DllImport("ZenrolioIEInproc_2.dll")]
		public static extern void InstallHooks();

		[DllImport("ZenrolioIEInproc_2.dll")]
		public static extern void RemoveHooks();
	}
}
