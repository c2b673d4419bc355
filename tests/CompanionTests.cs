/*
 * Checks the messages the program exchanges with companion windows. Companions sets
 * ZENROLIO_STUB_WINDOWS to the names the stub should report as present, and Received reads back
 * the stub's log, one line per message posted or copied to them. Incoming messages are either
 * posted to the window titled "AlraTec" or delivered at once by Send, which calls
 * NativeWindow.WndProc through reflection on the UI thread so that the window's result can be
 * read. Dispose clears both variables, so by default no companion is present and nothing is
 * logged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using AlraTec;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.webapi;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The program and its companions as Program.Main joins them. Companion windows are those the user32 stand-in
	/// offers in ZENROLIO_STUB_WINDOWS; what they receive is read from its log. Messages come in as real
	/// PostMessage and WM_COPYDATA messages to the program's own windows.
	/// </summary>
	[Collection("Program")]
	public class CompanionTests : IDisposable
	{
		const int WM_USER = 0x400;
		readonly ProgramFixture f;
		readonly string log = Path.GetTempFileName();

		public CompanionTests(ProgramFixture fixture)
		{
			f = fixture;
			Environment.SetEnvironmentVariable("ZENROLIO_STUB_LOG", log);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("ZENROLIO_STUB_WINDOWS", null);
			Environment.SetEnvironmentVariable("ZENROLIO_STUB_LOG", null);
			File.Delete(log);
		}

		static void Companions(string names)
		{
			Environment.SetEnvironmentVariable("ZENROLIO_STUB_WINDOWS", names);
		}

		string[] Received()
		{
			return File.ReadAllLines(log);
		}

		static IntPtr MessageWindow
		{
			get { return User32.FindWindow(null, "AlraTec"); }
		}

		/// <summary>Delivers msg to the window at once, as SendMessage does, and returns its answer.</summary>
		int Send(IntPtr hwnd, int msg, IntPtr lParam)
		{
			return f.Ui(() => {
				var args = new object[] { Message.Create(hwnd, msg, IntPtr.Zero, lParam) };
				// Message is a struct passed by ref, so reflection writes the changed copy back
				// into args, and the result is read from args[0] and not from a local.
				typeof(NativeWindow).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(NativeWindow.FromHandle(hwnd), args);
				return (int)((Message)args[0]).Result;
			});
		}

		void SendText(string text)
		{
			// cbData counts the ANSI bytes without the terminating NUL that StringToHGlobalAnsi
			// adds.
			var data = new CopyData { cbData = Encoding.Default.GetByteCount(text), lpData = Marshal.StringToHGlobalAnsi(text) };
			var lParam = Marshal.AllocHGlobal(Marshal.SizeOf(data));
			Marshal.StructureToPtr(data, lParam, false);
			// Delivery is synchronous, so both unmanaged blocks can be freed as soon as it
			// returns.
			Send(MessageWindow, 0x4A, lParam);
			Marshal.FreeHGlobal(lParam);
			Marshal.FreeHGlobal(data.lpData);
		}

		[Fact]
		public void SecondLaunchRestartsTheClosedUiWhichShowsTheIntroAndOpensTheUrl()
		{
			var url = f.Serve("later", "Later", "", "Item|x");
			// The current main form is saved and cleared, which makes the UI look closed; the
			// finally block puts it back.
			var first = f.Ui(() => Program.MainForm);
			f.Ui(() => Program.MainForm = null);
			Companions("Quadazo:SAMNDesktopForm");
			Environment.SetEnvironmentVariable("SHOW_ZENROLIO_INTRO", "true");
			try {
				// The guard window from the running instance exists, so calling the entry point
				// again acts as a second launch.
				Assert.NotEqual(IntPtr.Zero, User32.FindWindow(null, "ZenrolioSingleInstanceGuard"));
				typeof(Program).Assembly.EntryPoint.Invoke(null, null);
				// The target_url inside the escaped al_applink_data JSON is what the new main
				// window must load.
				f.Ui(() => Program.HandleUrl("quadazo-zenrolio://open?al_applink_data=" + Uri.EscapeDataString("{\"target_url\":\"" + url + "\"}")));
				f.WaitFor(() => Program.MainForm != null && Program.MainForm.Text == "Later", "the URL in the new main window");
				// With the intro variable set, the intro request is copied to the companion
				// desktop.
				Assert.Contains("Quadazo:SAMNDesktopForm WM_COPYDATA serointro", Received());
			} finally {
				Environment.SetEnvironmentVariable("SHOW_ZENROLIO_INTRO", null);
				f.Ui(() => {
					var second = Program.MainForm;
					Program.MainForm = first;
					// Closes only the window the second launch opened, after the original has been
					// restored.
					if (second != null)
						second.Close();
				});
			}
		}

		[Fact]
		public void PlayMessageOpensAPlayerThatAnswersCanPause()
		{
			f.Pages["c3.mp3"] = new string(' ', 160000);
			// The text after "|" is the playlist JSON for the player.
			SendText("play:" + f.Root + "c3.mp3|{\"autoPlay\":true,\"items\":[{\"url\":\"" + f.Root + "c3.mp3\"}]}");
			f.WaitFor(() => Program.PlayerForm != null && Program.PlayerForm.CanPause, "the player");
			// WM_USER + 4 answers 1 while a player exists that can pause, and 0 once it has been
			// closed.
			Assert.Equal(1, Send(MessageWindow, WM_USER + 4, IntPtr.Zero));
			f.Ui(Program.PlayerForm.Close);
			Assert.Equal(0, Send(MessageWindow, WM_USER + 4, IntPtr.Zero));
		}

		[Fact]
		public void DeviceListMessageIsTakenAndAPlayMessageWithoutBarIsDropped()
		{
			// A play message without the "|" part opens no player.
			SendText("play:" + f.Root + "c3.mp3");
			Assert.Null(f.Ui(() => Program.PlayerForm));
			SendText("pdsyncDeviceList:[{\"product_id\":\"p7\",\"name\":\"Reader\"}]");
			// Send is synchronous, so the list is already parsed when it returns.
			Assert.Equal("Reader", Program.PdsyncDeviceList.Single().Name);
		}

		[Fact]
		public void DeviceListSkipsUnknownKeysAndBadJsonKeepsTheOldList()
		{
			IList<PdsyncDeviceEntry> changed = null;
			PdsyncDeviceListChangedHandler handler = list => changed = list;
			Program.PdsyncDeviceListChanged += handler;
			// Unknown keys are skipped, including ones with nested values. Missing keys
			// concatenate as nothing, which gives "|Two|".
			Program.GotPdsyncDeviceListJson("[{\"product_id\":\"p1\",\"extra\":{\"a\":[1]},\"name\":\"One\",\"parameters\":\"x=1\"},{\"name\":\"Two\"}]");
			Program.PdsyncDeviceListChanged -= handler;
			// The event hands out the same list object that PdsyncDeviceList now holds.
			Assert.Same(Program.PdsyncDeviceList, changed);
			Assert.Equal(new[] { "p1|One|x=1", "|Two|" }, changed.Select(e => e.ProductId + "|" + e.Name + "|" + e.Parameters));
			// Truncated JSON throws, and the previously stored list stays in place.
			Assert.ThrowsAny<Exception>(() => Program.GotPdsyncDeviceListJson("[{\"name\":"));
			Assert.Same(changed, Program.PdsyncDeviceList);
		}

		[Fact]
		public void CopyDataIsReadAsAnsiTextWithoutItsEndingNuls()
		{
			// cbData is 10, covering "share:{}" (8 bytes) and both NULs; AsAnsiString drops the
			// trailing NULs and never reads "rest".
			var bytes = Encoding.Default.GetBytes("share:{}\0\0rest");
			var data = new CopyData { cbData = 10, lpData = Marshal.AllocHGlobal(bytes.Length) };
			Marshal.Copy(bytes, 0, data.lpData, bytes.Length);
			Assert.Equal("share:{}", data.AsAnsiString);
			Marshal.FreeHGlobal(data.lpData);
		}

		[Fact]
		public void DetourGoesToTheCompanionDesktopAndDoneRetriesTheLoad()
		{
			// The served error carries detour fields, which send the load to the companion
			// desktop.
			f.Errors["terms"] = "{\"error\":\"Read the terms first.\",\"detour_title\":\"Terms\",\"detour_url\":\"" + f.Root + "terms.html\"}";
			Companions("Quadazo:SAMNDesktopForm");
			var form = f.Ui(() => {
				var list = new ListForm(new LinkList("Start", f.Root, new java.util.ArrayList()));
				list.Show();
				list.LoadItem(new Link("", f.Root + "terms"));
				return list;
			});
			var sent = "Quadazo:SAMNDesktopForm WM_COPYDATA " + f.Root + "terms.html";
			f.WaitFor(() => Received().Contains(sent), "the detour");
			f.Serve("terms", "Terms accepted", "");
			// WM_USER + 2 from the companion means the detour is done, so the load is retried and
			// now gets the served page.
			User32.PostMessage(MessageWindow, WM_USER + 2, 0, 0);
			f.WaitFor(() => form.Text == "Terms accepted", "the retry");
			bool retried = false, gaveUp = false;
			f.Ui(() => Program.HandleDetour(new Detour("Read first", "Terms", f.Root + "terms.html", null), () => retried = true, () => gaveUp = true));
			// WM_USER + 3 cancels the pending detour, which calls only the give-up callback.
			User32.PostMessage(MessageWindow, WM_USER + 3, 0, 0);
			f.WaitFor(() => gaveUp, "the cancel");
			Assert.False(retried);
			// Two copies in total: one from the list load and one from the direct HandleDetour
			// call.
			Assert.Equal(2, Received().Count(line => line == sent));

			// Without the companion desktop the detour is canceled after a while instead of waiting for ever.
			Companions("");
			bool canceled = false;
			// Runs on a pool task so that the test thread can limit its wait to 15 seconds while
			// the UI thread is blocked in HandleDetour.
			var detour = System.Threading.Tasks.Task.Run(() => f.Ui(() => Program.HandleDetour(new Detour("Read first", "Terms", f.Root + "terms.html", null), () => retried = true, () => canceled = true)));
			bool ended = detour.Wait(15000);
			Companions("Quadazo:SAMNDesktopForm");
			detour.Wait();
			// The detour must have ended within the limit through its cancel callback.
			Assert.True(ended && canceled);
			Assert.False(retried);
			f.Ui(form.Close);
		}

		[Fact]
		public void ShareSendsTheItemToTheCompanionMessenger()
		{
			// The served item gets share_message and share_url added after its name and URL.
			var url = f.Serve("shelf", "Shelf", "", "Song|x|,\"share_message\":\"Hear this\",\"share_url\":\"http://share.example/song\"");
			var form = f.Ui(() => {
				var list = new ListForm(new LinkList("Start", f.Root, new java.util.ArrayList()));
				list.Show();
				list.LoadItem(new Link("", url));
				return list;
			});
			f.WaitFor(() => form.Text == "Shelf", "the list");
			// The messenger is made present only after the list has loaded, so the log holds
			// nothing but the share.
			Companions("Quadazo:MasterIMForm");
			f.Ui(() => form.ProcessKey(Keys.Control | Keys.S));
			// The shared JSON carries the item's name, message and URL.
			Assert.Equal(new[] { "Quadazo:MasterIMForm WM_COPYDATA share:{\"name\":\"Song\",\"message\":\"Hear this\",\"url\":\"http://share.example/song\"}" }, Received());
			f.Ui(form.Close);
		}

		[Fact]
		public void F7InTheSearchBoxAndTheWebPagePostsToTheCompanionDesktop()
		{
			Companions("Quadazo:SAMNDesktopForm");
			// The search box sits inside the main form's only FlowLayoutPanel.
			var box = f.Ui(() => Program.MainForm.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<ListFormSearchBox>().Single().Handle);
			var page = f.Ui(() => {
				var form = new WebForm();
				form.Show();
				return form;
			});
			User32.PostMessage(box, 0x100, (int)Keys.F7, 0);
			User32.PostMessage(f.Ui(() => page.Browser.Handle), 0x100, (int)Keys.F7, 0);
			f.WaitFor(() => Received().Length == 2, "both F7 keys");
			// F7 in either place posts the same message to the companion desktop.
			Assert.All(Received(), line => Assert.Equal("Quadazo:SAMNDesktopForm PostMessage 1025 0 0", line));
			f.Ui(page.Close);
		}

		[Fact]
		public void WorkingSoundGoesToTheScreenReaderHelperWhenItRuns()
		{
			Companions("FBSAHiddenWindow");
			WorkingSound.Start();
			WorkingSound.Stop();
			// Start and Stop each post one message to the helper window when it is present.
			Assert.Equal(new[] { "FBSAHiddenWindow PostMessage 1059 0 0", "FBSAHiddenWindow PostMessage 1060 0 0" }, Received());
		}

		[Fact]
		public void SessionEndingLetsTheMainWindowCloseWithoutAsking()
		{
			var main = f.Ui(() => Program.MainForm);
			// Delivered synchronously before the close, so the flag it sets is already in effect.
			Send(f.Ui(() => main.Handle), 0x11, IntPtr.Zero);
			bool closing = false;
			// Records that Closing was reached and cancels it; if the main window asked a question
			// instead, the wait below would time out.
			CancelEventHandler keepOpen = (sender, e) => e.Cancel = closing = true;
			f.Ui(() => {
				main.Closing += keepOpen;
				// BeginInvoke runs Close after f.Ui returns, so the UI thread is not blocked
				// inside this call.
				main.BeginInvoke((Action)main.Close);
			});
			f.WaitFor(() => closing, "closing without a question");
			// The session goes on here: the main window asks again.
			f.Ui(() => {
				main.Closing -= keepOpen;
				// Resets the private static flag the session-ending message set, so later tests
				// get the normal close prompt.
				typeof(Program).GetField("systemShuttingDown", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
				Program.MainForm = null;
				Program.MainForm = main;
			});
		}
	}
}
