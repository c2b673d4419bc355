/*
 * Creates a hidden message-only window that receives commands from other windows and processes.
 * Messages in the WM_USER range call into Program directly. WM_COPYDATA carries text commands
 * prefixed "play:", "chat:" or "pdsyncDeviceList:". Any other message goes to the default
 * handling.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using com.quadazo.apptoolkit.shared.chat;
using com.quadazo.apptoolkit.shared.json.stream;
using java.util;

namespace AlraTec {
	internal sealed class MessageWindow: NativeWindow {
		const int WM_USER = 1024;
		const int WM_COPYDATA = 74;

		[System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
		extern static bool SetForegroundWindow(IntPtr hwnd);

		/// Creates the window with no parent.
		public MessageWindow() {
			// -3 is HWND_MESSAGE, which makes this a message-only window
			var HWND_MESSAGE = new IntPtr(Environment.OSVersion.Platform == PlatformID.Win32NT ? -3 : 0);
			// Using HWND_MESSAGE as the parent keeps the window out of view; off Windows a zero
			// parent is used.
			var cp = new CreateParams { Caption = "AlraTec", Parent = HWND_MESSAGE };
			CreateHandle(cp);
		}

		public void Dispose() {
			// Mono's DestroyHandle throws for a window of no control, so there the window lives on with the process.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				DestroyHandle();
		}

		protected override void WndProc(ref Message m) {
			switch (m.Msg) {
				case WM_USER: // -> interthread:downloadSettings
					Program.DownloadSettings(null);
					break;
				case WM_USER + 1: // -> interthread:customizeNetworkHome
					Program.CustomizeNetworkHome();
					break;
				case WM_USER + 2: // -> !detourDone
					Program.DetourDone();
					break;
				case WM_USER + 3: // -> !detourCanceled
					Program.DetourCanceled();
					break;
				case WM_USER + 4: // -> player:canPause
					// Result is what the sender's SendMessage call gets back, 1 meaning the player
					// form exists and can pause.
					m.Result = new IntPtr((Program.PlayerForm != null && Program.PlayerForm.CanPause) ? 1 : 0);
					break;

				// Data from other applications
				case WM_COPYDATA: {
					var cds = (CopyData) System.Runtime.InteropServices.Marshal.PtrToStructure(m.LParam, typeof(CopyData));
					var cdsStr = cds.AsAnsiString;
					if (cdsStr.StartsWith("play:")) {
						// After the five-character "play:" prefix, the text before the first "|"
						// is the URL and the rest is playlist JSON. Text with no "|" is ignored.
						var playStr = cdsStr.Substring(5);
						var idx = playStr.IndexOf("|");
						if (idx < 0) {
							break;
						}
						var url = playStr.Substring(0, idx);
						var json = playStr.Substring(idx + 1);
						var link = new com.quadazo.apptoolkit.shared.content.Link("", url);
						var form = new PlayerForm(com.quadazo.apptoolkit.shared.content.Playlist.fromJson(new NonBufferedJsonReader(json), link), false);
						form.Show();
						SetForegroundWindow(form.Handle);
					} else if (cdsStr.StartsWith("chat:")) {
						var reader = new NonBufferedJsonReader(cdsStr.Substring(5));
						var parameters = Program.ChatSessionFactory.chatSessionParametersFromJson(reader);
						// Creating the chat form is deferred until this message has returned.
						SynchronizationContext.Current.Post(state => {
							new ChatForm(parameters).Show();
						}, null);
					} else if (cdsStr.StartsWith("pdsyncDeviceList:")) {
						// The 17 characters skipped are the "pdsyncDeviceList:" prefix.
						Program.GotPdsyncDeviceListJson(cdsStr.Substring(17));
					}
					break;
				}

				default:
					base.WndProc(ref m);
					break;
			}
		}
	}
}
