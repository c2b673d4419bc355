using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSHTML
{
	/// <summary>
	/// Base of IHTMLDocument2; its one member is the document's script object.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
	public interface IHTMLDocument
	{
		[DispId(1001)]
		object Script
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			[DispId(1001)]
			get;
		}
	}
}
