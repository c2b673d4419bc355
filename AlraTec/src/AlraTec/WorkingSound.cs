using System;
using System.Media;
using System.Runtime.InteropServices;

namespace AlraTec
{
	/// <summary>
	/// Plays the busy sound locally, or hands the job to the companion tool's hidden window when
	/// that window exists.
	/// </summary>
	internal static class WorkingSound
	{
		private const int WM_USER = 1024;

		private static SoundPlayer player = null;

		[DllImport("user32.dll", CharSet = CharSet.None, SetLastError = true, ExactSpelling = false)]
		private static extern IntPtr FindWindow(string lpszClass, string lpszWindow);

		[DllImport("user32.dll", CharSet = CharSet.None, SetLastError = false, ExactSpelling = false)]
		private static extern int PostMessage(IntPtr hwnd, int msg, int wParam, int lParam);

		public static void Start()
		{
			string soundType;
			// The companion tool's window takes priority; when it is found, no local player is
			// created.
			IntPtr hwnd = FindWindow("FBSAHiddenWindow", null);
			if (hwnd != IntPtr.Zero)
			{
				// Start message for the companion tool; Stop posts the paired message to the same
				// window.
				PostMessage(hwnd, WM_USER + 35, 0, 0);
			}
			else
			{
				// Only one local player at a time, so repeated Start calls do not stack loops.
				if (player != null)
				{
					return;
				}
				soundType = AlraTec.LegacySettings.Current.WorkingSound;
				// Any value other than "none" or "click" falls back to the working sound.
				if (soundType != "none")
				{
					if (soundType == "click")
					{
						player = new SoundPlayer(Properties.Resources.click);
					}
					else
					{
						player = new SoundPlayer(Properties.Resources.working);
					}
					// Mono's PlayLooping plays once, then loops on a pool thread whose own restart undoes a
					// Stop that came first, so it spins for good; there a single play stands in for the loop.
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						player.PlayLooping();
					}
					else
					{
						player.Play();
					}
				}
			}
		}

		public static void Stop()
		{
			IntPtr hwnd = FindWindow("FBSAHiddenWindow", null);
			if (hwnd != IntPtr.Zero)
			{
				PostMessage(hwnd, WM_USER + 36, 0, 0);
			}
			// Runs whether or not the companion window exists, so a local loop started earlier is
			// always ended here.
			if (player != null)
			{
				player.Stop();
				player.Dispose();
				// Clearing the field lets the next Start create a fresh player.
				player = null;
			}
		}
	}
}
