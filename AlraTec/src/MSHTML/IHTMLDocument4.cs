/*
 * Gives COM interop access to the MSHTML document's focus method, called through dispatch ID 1089.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSHTML
{
	[ComImport]
	[TypeIdentifier]
	[Guid("3050F69A-98B5-11CF-BB82-00AA00BDCE0B")]
	public interface IHTMLDocument4
	{
		[DispId(1089)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void focus();
	}
}
