using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AlraTec {
	/// <summary>
	/// COPYDATASTRUCT, the payload of WM_COPYDATA, with which text goes to another window.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct CopyData {
		const int WM_COPYDATA = 0x4A;
		const int SMTO_ABORTIFHUNG = 2;

		public IntPtr dwData;
		public int cbData;
		public IntPtr lpData;

		[DllImport("user32.dll")]
		static extern IntPtr SendMessageTimeout(IntPtr hwnd, int msg, IntPtr wParam, ref CopyData lParam, int flags, int timeout, out IntPtr result);

		public string AsAnsiString {
			get { return Marshal.PtrToStringAnsi(lpData, cbData).TrimEnd('\0'); }
		}

		/// <summary>
		/// Sends text with its terminating NUL, as ANSI unless unicode is set, and waits at most
		/// timeoutMs for the receiver.
		/// </summary>
		public static bool Send(IntPtr hwnd, int dwData, string text, int timeoutMs, bool unicode) {
			var bytes = (unicode ? Encoding.Unicode : Encoding.Default).GetBytes(text + "\0");
			var data = new CopyData { dwData = new IntPtr(dwData), cbData = bytes.Length, lpData = Marshal.AllocHGlobal(bytes.Length) };
			try {
				Marshal.Copy(bytes, 0, data.lpData, bytes.Length);
				IntPtr result;
				return SendMessageTimeout(hwnd, WM_COPYDATA, IntPtr.Zero, ref data, SMTO_ABORTIFHUNG, timeoutMs, out result) != IntPtr.Zero;
			} finally {
				Marshal.FreeHGlobal(data.lpData);
			}
		}
	}
}
