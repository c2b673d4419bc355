using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AlraTec {
	/// <summary>
	/// Hidden window a second launch finds by its caption; it asks this instance to show its UI
	/// (WM_USER) or to open a URL (WM_COPYDATA).
	/// </summary>
	internal sealed class SingleInstanceGuardWindow : NativeWindow {
		const int WM_USER = 0x400;
		const int WM_COPYDATA = 0x4A;

		public SingleInstanceGuardWindow() {
			// Message-only (parent HWND_MESSAGE) on Windows; other platforms have no such windows.
			CreateHandle(new CreateParams { Caption = "ZenrolioSingleInstanceGuard", Parent = new IntPtr(Environment.OSVersion.Platform == PlatformID.Win32NT ? -3 : 0) });
		}

		protected override void WndProc(ref Message m) {
			if (m.Msg == WM_USER)
				Program.StartOrActivateForegroundApp();
			else if (m.Msg == WM_COPYDATA)
				Program.HandleUrl(((CopyData) Marshal.PtrToStructure(m.LParam, typeof(CopyData))).AsAnsiString);
			else
				base.WndProc(ref m);
		}
	}
}
