/*
 * Gives COM interop access to one member, item, of the MSHTML frames collection.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSHTML
{
	[DefaultMember("item")]
	[ComImport]
	[TypeIdentifier]
	[Guid("332C4426-26CB-11D0-B483-00C04FD90119")]
	public interface IHTMLFramesCollection2
	{
		/// <summary>
		/// Dispatch ID 0 is the COM default member, matching DefaultMember; the index goes by
		/// reference as a VARIANT.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(0)]
		object item([In][MarshalAs(UnmanagedType.Struct)] ref object pvarIndex);
	}
}
