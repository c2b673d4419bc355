/*
 * ListViewWithLessSuck sends WM_GETOBJECT straight to the default window procedure. It also
 * answers custom-draw notifications with zero, so the native control does its default drawing.
 * UpdateListViewInPlace diffs the old and new name lists with SequenceMatcher and applies each
 * insert, delete or replace to the existing items instead of rebuilding them. It keeps the
 * selection near any removed range and leaves some item selected whenever the list is not empty.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.util;
using java.util;

namespace AlraTec {
	internal class ListViewWithLessSuck: ListView {
		const uint NM_CUSTOMDRAW = 0xFFFFFFF4; // -12
		const uint WM_GETOBJECT = 0x3d;

		[DllImport("user32")]
		extern static bool SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

		protected override void WndProc(ref Message m) {
			// See: http://www.codeproject.com/KB/list/listview_kb_revival.aspx
			if (m.Msg == WM_GETOBJECT) {
				DefWndProc(ref m);
				return;
			}

			// handle WM_NOTIFY
			if (m.Msg == 0x204E) {
				// The LParam of this message points to a native NMHDR, and only its code field is
				// examined.
				var nmhdr = (NMHDR) m.GetLParam(typeof(NMHDR));
				if (nmhdr.code == NM_CUSTOMDRAW) {
					m.Result = IntPtr.Zero;
					return;
				}
			}

			base.WndProc(ref m);
		}

		/// <summary>
		/// The field order and types must match the native NMHDR header, because the struct is
		/// filled by marshaling.
		/// </summary>
		struct NMHDR {
			public IntPtr hwndFrom;
			public UIntPtr idFrom;
			public uint code;
		}
	}

	/// Helpers around ListView.
	/// These helpers support updating a ListView in place.
	static class ListViewUpdater {
		public static void UpdateListViewInPlace(ListView listView, ArrayList oldItemNames, ArrayList itemNames) {
			// The Java lists are cast to object so the generic matcher can compare the names.
			var operations = new SequenceMatcher<object>(oldItemNames.Cast<object>().ToList(), itemNames.Cast<object>().ToList()).getOperations();
			// Mono lays out no rows while updating, so FocusedItem would look up stale positions there.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				listView.BeginUpdate();
			foreach (var operation in operations) {
				switch (operation.type) {
					case SequenceMatcher<object>.Operation.INSERT:
						// Indices blo to bhi refer to the new list, and earlier operations have
						// already made the view match the new list before blo.
						for (var i = operation.blo; i < operation.bhi; i++) {
							var name = (string) ((AbstractList) itemNames).get(i);
							// Insert inside the current range; append once i reaches the end.
							if (i < listView.Items.Count) {
								listView.Items.Insert(i, name);
							} else {
								listView.Items.Add(name);
							}
						}
						break;
					case SequenceMatcher<object>.Operation.DELETE: {
						var isSelected = false;
						if (listView.SelectedIndices.Count > 0) {
							var index = listView.SelectedIndices[0];
							// The selected index is tested against the span the deleted items
							// currently occupy, which starts at blo.
							isSelected = index >= operation.blo && index < operation.blo + (operation.ahi - operation.alo);
						}
						for (var i = operation.alo; i < operation.ahi; i++) {
							// Removing at blo repeatedly shifts the next doomed item into place.
							// For example, old [a,b,c] and new [a,c] give alo=1, ahi=2, blo=1, so
							// one RemoveAt(1) drops b.
							listView.Items.RemoveAt(operation.blo);
						}
						if (isSelected) {
							listView.SelectedIndices.Clear();
							// The item that slid into blo gets the selection. If the deletion
							// emptied the list's tail, the new last item gets it instead, and an
							// empty list gets none.
							if (operation.blo < listView.Items.Count) {
								listView.SelectedIndices.Add(operation.blo);
							} else {
								if (listView.Items.Count > 0) {
									listView.SelectedIndices.Add(listView.Items.Count - 1);
								}
							}
							if (listView.SelectedIndices.Count > 0) {
								listView.FocusedItem = listView.Items[listView.SelectedIndices[0]];
							}
						}
						break;
					}
					case SequenceMatcher<object>.Operation.REPLACE: {
						var isSelected = false;
						if (listView.SelectedIndices.Count > 0) {
							var index = listView.SelectedIndices[0];
							isSelected = index >= operation.blo && index < operation.blo + (operation.ahi - operation.alo);
						}
						for (var i = operation.alo; i < operation.ahi; i++) {
							listView.Items.RemoveAt(operation.blo);
						}
						for (var i = operation.blo; i < operation.bhi; i++) {
							var name = (string) ((AbstractList) itemNames).get(i);
							if (i < listView.Items.Count) {
								listView.Items.Insert(i, name);
							} else {
								listView.Items.Add(name);
							}
						}
						if (isSelected) {
							listView.SelectedIndices.Clear();
							// When a replaced item was selected, the first item inserted at blo
							// takes over the selection.
							listView.SelectedIndices.Add(operation.blo);
							listView.FocusedItem = listView.Items[listView.SelectedIndices[0]];
						}
						break;
					}
				}
			}
			// always want something selected
			if (listView.Items.Count > 0 && listView.SelectedIndices.Count == 0) {
				listView.SelectedIndices.Add(0);
				listView.FocusedItem = listView.Items[0];
			}
			listView.EndUpdate();
		}
	}
}
