using System;
using System.Runtime.InteropServices;

namespace Tests
{
	/// <summary>The user32 calls tests make to reach the program's windows as another program would.</summary>
	static class User32
	{
		[DllImport("user32.dll")]
		public static extern IntPtr FindWindow(string className, string windowName);

		[DllImport("user32.dll")]
		public static extern int PostMessage(IntPtr hwnd, int msg, int wParam, int lParam);
	}
}
