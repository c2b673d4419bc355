/*
 * Gives COM interop access to the MSHTML window: indexed item access and running script text in
 * the page.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSHTML
{
	[DefaultMember("item")]
	[TypeIdentifier]
	[ComImport]
	[Guid("332C4427-26CB-11D0-B483-00C04FD90119")]
	public interface IHTMLWindow2 : IHTMLFramesCollection2
	{
		/// <summary>
		/// .NET COM interop does not lay out inherited members in a derived interface's vtable, so
		/// item is redeclared with new.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(0)]
		new object item([In][MarshalAs(UnmanagedType.Struct)] ref object pvarIndex);

		/// <summary>
		/// Both arguments go as BSTRs; an omitted language argument becomes JScript.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(1165)]
		object execScript([In][MarshalAs(UnmanagedType.BStr)] string code, [In][Optional][MarshalAs(UnmanagedType.BStr)][DefaultParameterValue("JScript")] string language);
	}
}
