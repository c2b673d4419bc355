/*
 * ListView and TextBox subclasses that send keys to their host form, cast to ListForm, so they
 * must sit inside a ListForm. The file also holds two plain property holders: a back-stack entry
 * and a search scope.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using com.quadazo.apptoolkit.shared.content;


namespace AlraTec {
class ListFormListView : ListView {
	const int WM_KEYDOWN = 0x100;

	public override bool PreProcessMessage(ref Message msg) {
		// Mono's ListView moves Left and Right by a whole column before ProcessCmdKey runs, so they go there first.
		if (Environment.OSVersion.Platform != PlatformID.Win32NT && msg.Msg == WM_KEYDOWN) {
			// The virtual-key code from WParam is combined with the current modifiers, so
			// Shift+Left does not equal Keys.Left and is passed on.
			Keys keyData = (Keys) msg.WParam.ToInt32() | ModifierKeys;
			if ((keyData == Keys.Left || keyData == Keys.Right) && ProcessCmdKey(ref msg, keyData)) {
				return true;
			}
		}
		return base.PreProcessMessage(ref msg);
	}

	protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
		// The form gets first claim on every key; only keys it does not take reach the arrow
		// handling below.
		if (((ListForm) FindForm()).ProcessKey(keyData)) {
			return true;
		}
		// Left selects the previous item, for example from index 3 to 2. At index 0 the key is
		// still consumed, so the selection stays where it is.
		if (keyData == Keys.Left && SelectedIndices.Count > 0) {
			int index = SelectedIndices[0];
			if (index > 0) {
				SelectedIndices.Clear();
				SelectedIndices.Add(index - 1);
				FocusedItem = Items[SelectedIndices[0]];
			}
			return true;
		}
		if (keyData == Keys.Right && SelectedIndices.Count > 0) {
			int index = SelectedIndices[0];
			if (index + 1 < Items.Count) {
				SelectedIndices.Clear();
				SelectedIndices.Add(index + 1);
				FocusedItem = Items[SelectedIndices[0]];
			}
			return true;
		}
		return base.ProcessCmdKey(ref msg, keyData);
	}
}

class ListFormSearchBox : TextBox {

	[DllImport("user32.dll", SetLastError = true)]
	static extern IntPtr FindWindow(string lpszClass, string lpszWindow);

	[DllImport("user32.dll")]
	static extern int PostMessage(IntPtr hwnd, int msg, int wParam, int lParam);

	const int WM_USER = 0x400;

	protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
		// Return acts only on non-empty text. With instant search it opens the selected result;
		// otherwise it runs the search.
		if (keyData == Keys.Return && Text != "") {
			ListForm listForm = (ListForm) FindForm();
			if (listForm.IsInstantSearchEnabled) listForm.LoadSelectedSearchResult();
			else listForm.LoadNonInstantSearch();
			return true;
		}
		// Down and Escape are taken only with instant search on; otherwise the TextBox handles
		// them as usual.
		if (keyData == Keys.Down) {
			ListForm listForm = (ListForm) FindForm();
			if (listForm.IsInstantSearchEnabled) {
				listForm.FocusListView();
				return true;
			}
		}
		if (keyData == Keys.Escape) {
			ListForm listForm = (ListForm) FindForm();
			if (listForm.IsInstantSearchEnabled) {
				listForm.CancelSearch();
				listForm.FocusListView();
				return true;
			}
		}
		if (keyData == Keys.F7) {
			// F7 looks up a window by its class name, lets that window take the foreground, and
			// posts it WM_USER + 1.
			IntPtr quadazoHwnd = FindWindow("Quadazo:SAMNDesktopForm", null);
			Program.AllowSetForegroundWindowByTargetAppWindow(quadazoHwnd);
			PostMessage(quadazoHwnd, WM_USER + 1, 0, 0);
			return true;
		}
		return base.ProcessCmdKey(ref msg, keyData);
	}
}

/// <summary>
/// Holds a list, its loaded items, its paging state and its selected index, with no check that
/// these agree with each other.
/// </summary>
class ListBackStackEntry {
	public LinkList List { get; set; }
	public IList<Link> Items { get; set; }
	public string NextPageUrl { get; set; }
	public int OriginalListLength { get; set; }
	public bool ListSpansMultiplePages { get; set; }
	public int SelectedIndex { get; set; }
}

class SearchScope {

	public string Name { get; set; }
	public string Url { get; set; }
	public bool AllowsInstantSearch { get; set; }

}

}
