/*
 * Gives COM interop access to the MSHTML document's parentWindow property, read through dispatch
 * ID 1034 and returned as an IHTMLWindow2.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSHTML
{
	[ComImport]
	[TypeIdentifier]
	[Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
	public interface IHTMLDocument2 : IHTMLDocument
	{
		[DispId(1034)]
		IHTMLWindow2 parentWindow
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(1034)]
			get;
		}
	}
}
