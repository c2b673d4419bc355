/*
 * Shows a link list in a window and lets the user move through it. Each LinkList that loads
 * becomes the new current entry, and the entry it replaces goes onto backStack with its selection
 * so GoBack can restore it. All loads go through Load, which adds the working sound, detour
 * retries and error boxes. HandleResponse then opens the right window for each kind of answer.
 * ShowItems draws ShownItems plus a More items row. Paging, reloads and deletes edit the entry's
 * Items in place and keep OriginalListLength in step, so Reload can put appended pages back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.quadazo.apptoolkit.shared.chat;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.util;
using com.quadazo.apptoolkit.shared.webapi;

namespace AlraTec {
	/// <summary>
	/// Main window: shows a link list, drills into lists with a back stack, pages, searches the
	/// list's scopes, and hands every other answer to the window the program has for it.
	/// </summary>
	internal sealed class ListForm : Form, DownloadManager.Listener {
		/// <summary>
		/// The entry on screen; its Items list is the one that paging, reload and delete change.
		/// </summary>
		ListBackStackEntry current;
		/// <summary>
		/// Entries left behind when the user drills into a list; each keeps the selection it had,
		/// so GoBack can restore it.
		/// </summary>
		Stack<ListBackStackEntry> backStack = new Stack<ListBackStackEntry>();
		// Results of an instant search, shown in place of the list's items while the box has text.
		IList<Link> searchResults;
		/// <summary>
		/// The instant search in flight; it is canceled when the text changes again, so an old
		/// answer cannot replace newer results.
		/// </summary>
		Cancelable searchLoad;
		/// <summary>
		/// The names last given to the list view; ListViewUpdater compares them with the new names
		/// so rows are updated in place.
		/// </summary>
		java.util.ArrayList shownNames = new java.util.ArrayList();

		ListFormListView listView = new ListFormListView { Dock = DockStyle.Fill, View = View.List, MultiSelect = false, HideSelection = false };
		FlowLayoutPanel searchPanel = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Top, FlowDirection = FlowDirection.LeftToRight };
		ComboBox scopeBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", AccessibleName = "Search in" };
		ListFormSearchBox searchBox = new ListFormSearchBox { AccessibleName = "Search" };

		public ListForm(LinkList list) {
			current = Entry(list);
			// The root list's window is the main window, whose closing ends the UI.
			if (Program.ContentLoader.isRootList(list))
				Program.MainForm = this;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			WindowState = FormWindowState.Maximized;
			Program.ApplyDisplaySettings(this);
			Program.ApplyDisplaySettings(listView);
			// Not ItemActivate: Mono's list view raises it for the Enter that ProcessKey already handles.
			listView.MouseDoubleClick += (sender, e) => LoadSelected();
			Controls.Add(listView);
			var searchLabel = new Label { Text = "Search" };
			Program.ApplyDisplaySettings(searchLabel);
			Program.ApplyDisplaySettings(searchBox);
			searchBox.TextChanged += SearchBox_TextChanged;
			searchPanel.Controls.AddRange(new Control[] { searchLabel, scopeBox, searchBox });
			Controls.Add(searchPanel);
			ActiveControl = listView;
			// The window listens for download events while it is open; the Closed handler removes
			// it, so a closed window is never reloaded.
			Program.DownloadManager.addListener(this);
			Closed += (sender, e) => Program.DownloadManager.removeListener(this);
			ShowCurrent(0);
		}

		/// <summary>
		/// True only when a scope is selected and it is the list's own keyword search, the one
		/// scope ShowCurrent marks for instant search.
		/// </summary>
		public bool IsInstantSearchEnabled {
			get { return scopeBox.SelectedItem != null && ((SearchScope) scopeBox.SelectedItem).AllowsInstantSearch; }
		}

		IList<Link> ShownItems {
			// While search results are set they replace the list's items, so selection and row
			// names follow the results.
			get { return searchResults ?? current.Items; }
		}

		int SelectedIndex {
			// Returns -1 with no selection; MultiSelect is off, so the first index is the only
			// one.
			get { return listView.SelectedIndices.Count > 0 ? listView.SelectedIndices[0] : -1; }
		}

		Link SelectedLink {
			// Null with no selection and also on the More items row, whose index equals
			// ShownItems.Count; LoadSelected tells the two apart through SelectedIndex.
			get { return SelectedIndex >= 0 && SelectedIndex < ShownItems.Count ? ShownItems[SelectedIndex] : null; }
		}

		static ListBackStackEntry Entry(LinkList list) {
			// Copies the items into a list of its own, so later pages and deletes do not touch the
			// LinkList. OriginalListLength counts the first page's items, which Reload uses to
			// find the ones appended later.
			return new ListBackStackEntry { List = list, Items = list.getItems().Cast<Link>().ToList(), NextPageUrl = list.getNextPageUrl(), OriginalListLength = list.getItems().size() };
		}

		void ShowCurrent(int selectedIndex) {
			var list = current.List;
			Text = list.getName();
			// A list of type home registers this window as the network home window each time it is
			// shown.
			if ("home".Equals(list.getType()))
				Program.NetworkHomeForm = this;
			// Scopes: the list's own keyword search, then its search links.
			scopeBox.Items.Clear();
			// The keyword scope is added first, so it becomes the default selection below.
			if (list.getKeywordSearchUrl() != null)
				scopeBox.Items.Add(new SearchScope { Name = list.getName(), Url = list.getKeywordSearchUrl(), AllowsInstantSearch = true });
			foreach (var link in current.Items.Where(link => "search".Equals(link.getType())))
				scopeBox.Items.Add(new SearchScope { Name = link.getName(), Url = link.getUrl() });
			// Lists with no scopes hide the search row.
			searchPanel.Visible = scopeBox.Items.Count > 0;
			if (scopeBox.Items.Count > 0) {
				scopeBox.SelectedIndex = 0;
				Program.ApplyDisplaySettings(scopeBox);
				Program.ApplyDisplaySettings(searchPanel);
			}
			// If the box had text, clearing it raises TextChanged, which drops any search results
			// first, so the rows drawn below are the list's own items.
			searchBox.Text = "";
			ShowItems(selectedIndex);
		}

		void ShowItems(int selectedIndex) {
			var names = new java.util.ArrayList();
			string section = null;
			// Items A and B in section News, then C in Sports, give the rows News: A, B, Sports:
			// C.
			foreach (var link in ShownItems) {
				// The first item of each section carries the section's name.
				names.add(link.getSectionName() != null && link.getSectionName() != section ? link.getSectionName() + ": " + link.getName() : link.getName());
				// An item without a section resets the tracker, so the next item of a section gets
				// the prefix again.
				section = link.getSectionName();
			}
			// The More items row is added only to the list itself, never to search results, and
			// only while a next page is known.
			if (searchResults == null && current.NextPageUrl != null)
				names.add("More items");
			ListViewUpdater.UpdateListViewInPlace(listView, shownNames, names);
			shownNames = names;
			// An index past the rows is ignored, and the selection stays as it was.
			if (selectedIndex >= 0 && selectedIndex < listView.Items.Count) {
				listView.SelectedIndices.Clear();
				listView.SelectedIndices.Add(selectedIndex);
				listView.FocusedItem = listView.Items[selectedIndex];
				listView.EnsureVisible(selectedIndex);
			}
		}

		/// <summary>
		/// Loads content between the working sound's start and stop; a detour is visited first and
		/// the load then tried again.
		/// </summary>
		Cancelable Load(Link link, LinkList sourceList, bool isReload, Action<object> onResponse) {
			// On a detour the sound is left running while HandleDetour takes over; the retry it
			// gets is a fresh Load with the same arguments.
			WorkingSound.Start();
			return Program.ContentLoader.loadContent(link, sourceList, isReload, new ResponseHandlerAdapter(response => {
				// A web page keeps the sound going until its form has loaded it.
				if (!(response is ContentLoader.InternalWebLink))
					WorkingSound.Stop();
				// Answers can come after the window has closed; they are dropped then, but the
				// sound has already been stopped.
				if (!IsDisposed)
					onResponse(response);
			}), new ErrorResponseHandlerAdapter(error => {
				if (error is Detour) {
					// The second callback is empty, so if HandleDetour takes that path the load
					// ends without a message.
					Program.HandleDetour((Detour) error, () => Load(link, sourceList, isReload, onResponse), () => { });
					return;
				}
				WorkingSound.Stop();
				// API errors show their own message; any other failure gets the general connection
				// message.
				if (!IsDisposed)
					MessageBox.Show(this, error is ApiError ? error.getMessage() : "Zenrolio was unable to load the content you requested. Please make sure you're connected to the Internet, then try again.", "Zenrolio");
			}));
		}

		public void LoadItem(Link link) {
			// Search links open a search window of their own instead of loading into this list.
			if ("search".Equals(link.getType()))
				new SearchForm(link.getName(), link.getUrl()).Show();
			else
				Load(link, current.List, false, HandleResponse);
		}

		/// <summary>
		/// The More items row gives a null SelectedLink with an index of 0 or more, which makes it
		/// load the next page.
		/// </summary>
		void LoadSelected() {
			if (SelectedLink != null)
				LoadItem(SelectedLink);
			else if (SelectedIndex >= 0)
				LoadNextPage();
		}

		void HandleResponse(object response) {
			if (response is LinkList) {
				var list = (LinkList) response;
				if (list.getPopupMessage() != null)
					MessageBox.Show(this, list.getPopupMessage(), "Zenrolio");
				// Saves the position for GoBack. A search result's index does not point into the
				// list's items, so 0 is stored instead.
				current.SelectedIndex = searchResults == null ? SelectedIndex : 0;
				// ShowCurrent clears the search box for the new entry, so results from this list
				// do not carry over.
				backStack.Push(current);
				current = Entry(list);
				ShowCurrent(0);
				FocusListView();
			} else if (response is Playlist) {
				new PlayerForm((Playlist) response, true).Show();
			} else if (response is ContentLoader.InternalWebLink) {
				Program.OpenInternalWebLink((ContentLoader.InternalWebLink) response);
			} else if (response is ContentLoader.ExternalWebLink) {
				var url = ((ContentLoader.ExternalWebLink) response).getUrl();
				// Links that the old browser does not open go to the system browser, but only for
				// http, https and mailto; other schemes are ignored.
				if (!Program.OpenUrlInOldBrowser(url) && (url.StartsWith("http:") || url.StartsWith("https:") || url.StartsWith("mailto:")))
					BaseWebForm.StartInSystemBrowser(url);
			} else if (response is ContentLoader.LoginRequest) {
				var request = (ContentLoader.LoginRequest) response;
				// Logging in to the home page replaces the main window; other content opens beside it.
				new LoginForm(request, "home".Equals(request.getLink().getType()) ? Program.MainForm : null).Show();
			} else if (response is ChatSession.Parameters) {
				new ChatForm((ChatSession.Parameters) response).Show();
			}
		}

		void GoBack() {
			// Backspace in the first list does nothing.
			if (backStack.Count == 0)
				return;
			current = backStack.Pop();
			ShowCurrent(current.SelectedIndex);
		}

		void LoadNextPage() {
			// The entry is captured so that a page arriving after the user has moved to another
			// list is dropped, not added to the wrong list.
			var entry = current;
			// The next page URL loads as a link named after the list, with no source list.
			Load(new Link(entry.List.getName(), entry.NextPageUrl), null, false, response => {
				if (!(response is LinkList) || entry != current)
					return;
				var page = (LinkList) response;
				// first is the index of the first new item, where More items used to be: with 20
				// items shown, the new page starts at 20 and that row is selected.
				int first = entry.Items.Count;
				foreach (Link link in page.getItems())
					entry.Items.Add(link);
				entry.NextPageUrl = page.getNextPageUrl();
				// Items now reach past the first page, so Reload keeps the appended items.
				entry.ListSpansMultiplePages = true;
				ShowItems(first);
			});
		}

		/// <summary>
		/// Loads the list's first page again; pages appended after it are kept.
		/// </summary>
		public void Reload() {
			var entry = current;
			Load(entry.List.getLink(), null, true, response => {
				if (!(response is LinkList) || entry != current)
					return;
				// The reloaded first page becomes a new entry built from scratch.
				current = Entry((LinkList) response);
				if (entry.ListSpansMultiplePages) {
					// Items past OriginalListLength came from later pages. With a first page of 20
					// and 40 items held, items 20 to 39 are appended after the reloaded page,
					// whatever its new length.
					foreach (var link in entry.Items.Skip(entry.OriginalListLength))
						current.Items.Add(link);
					// The next page link goes on from the last appended page, not from the
					// reloaded first page.
					current.NextPageUrl = entry.NextPageUrl;
					current.ListSpansMultiplePages = true;
				}
				// SelectedIndex is read before ShowCurrent redraws the list, so the same row
				// position is selected again.
				ShowCurrent(SelectedIndex);
			});
		}

		string SearchUrl(bool instant) {
			// Puts the selected scope's URL on the current list and builds the full URL from the
			// box text; instant is true while typing and false for a full search.
			return current.List.withKeywordSearchUrl(((SearchScope) scopeBox.SelectedItem).Url).makeFullKeywordSearchUrl(searchBox.Text, instant);
		}

		void SearchBox_TextChanged(object sender, EventArgs e) {
			// Every keystroke cancels the earlier search, so only the answer for the latest text
			// is shown.
			if (searchLoad != null)
				searchLoad.cancel();
			searchLoad = null;
			// An empty box, or a scope without instant search, brings back the list's items; the
			// list is redrawn only if results were showing.
			if (searchBox.Text == "" || !IsInstantSearchEnabled) {
				if (searchResults != null) {
					searchResults = null;
					ShowItems(0);
				}
				return;
			}
			searchLoad = Program.ContentLoader.loadContent(new Link("Search: " + searchBox.Text, SearchUrl(true)), new ResponseHandlerAdapter(response => {
				// An answer that is not a LinkList leaves the earlier results in place; an error
				// clears only the handle.
				searchLoad = null;
				if (response is LinkList) {
					searchResults = ((LinkList) response).getItems().Cast<Link>().ToList();
					ShowItems(0);
				}
			}), new ErrorResponseHandlerAdapter(error => searchLoad = null));
		}

		public void LoadSelectedSearchResult() {
			// Enter in the search box loads the selected row only while results are shown.
			if (searchResults != null)
				LoadSelected();
		}

		public void LoadNonInstantSearch() {
			// The full search goes through LoadItem like any link, so a list it returns is pushed
			// onto the back stack.
			LoadItem(new Link("Search: " + searchBox.Text, SearchUrl(false)));
		}

		public void CancelSearch() {
			// Clearing the text goes through TextChanged, which cancels the load and brings back
			// the list's items.
			searchBox.Text = "";
		}

		public void FocusListView() {
			listView.Focus();
		}

		/// <summary>
		/// Returns true for keys handled here and false so the caller handles the rest.
		/// </summary>
		public bool ProcessKey(Keys keyData) {
			var link = SelectedLink;
			switch (keyData) {
				case Keys.Return:
					LoadSelected();
					return true;
				case Keys.Back:
					GoBack();
					return true;
				case Keys.Escape:
				case Keys.Control | Keys.W:
					Close();
					return true;
				case Keys.F5:
					Reload();
					return true;
				case Keys.Delete:
					// Deleting works only on the list's own items, never on search results, and
					// only where the content loader allows it.
					if (link != null && searchResults == null && Program.ContentLoader.canDeleteFromList(current.List)) {
						Program.ContentLoader.deleteItemFromList(link, current.List);
						// The item is found by reference in Items rather than by the selected
						// row's index.
						int index = current.Items.IndexOf(link);
						current.Items.RemoveAt(index);
						// Items before OriginalListLength belong to the first page, so removing
						// one shrinks it and Reload still skips exactly that page. Deleting an
						// item from a first page of 20 leaves 19.
						if (index < current.OriginalListLength)
							current.OriginalListLength--;
						// Selects the row that moved up into the deleted item's place.
						ShowItems(index);
					}
					return true;
				case Keys.Control | Keys.D:
					if (link != null)
						DownloadForm.Open(link, null);
					return true;
				case Keys.Control | Keys.Shift | Keys.D:
					DownloadForm.Open(current.List.getLink(), current.List);
					return true;
				case Keys.Control | Keys.P:
					if (link != null)
						Program.PresetManager.check(link, new PresetCheckResultHandlerAdapter(hasPreset => {
							if (hasPreset)
								Program.PresetManager.remove(link);
							else
								Program.PresetManager.add(link);
							MessageBox.Show(this, hasPreset ? "Removed from your presets." : "Added to your presets.", "Zenrolio");
						}));
					return true;
				case Keys.Control | Keys.S:
					// Shares the selected item if it can be shared, otherwise the list itself; if
					// neither can be shared, nothing happens.
					var shared = link != null && Program.CanShareItem(link) ? link : current.List.getLink();
					if (Program.CanShareItem(shared))
						Program.ShareItem(shared);
					return true;
				case Keys.Alt | Keys.D:
					LoadItem(Program.ContentLoader.getDownloadsLink("Downloads"));
					return true;
				case Keys.Alt | Keys.P:
					LoadItem(Program.ContentLoader.getPresetsLink("Presets"));
					return true;
				case Keys.Alt | Keys.R:
					LoadItem(Program.ContentLoader.getRecentlyPlayedLink("Recently Played"));
					return true;
			}
			return false;
		}

		public void onDownloadFailed(ContentDownload download) {
			// A failure is handled like a completion, since either one can change what the list
			// shows.
			onDownloadComplete(download);
		}

		public void onDownloadComplete(ContentDownload download) {
			// Only lists that the content loader marks as depending on download events are
			// reloaded.
			if (Program.ContentLoader.shouldReloadListOnDownloadEvent(current.List))
				Reload();
		}

		protected override void WndProc(ref Message m) {
			// WM_QUERYENDSESSION: Windows is shutting down, so the main window closes without asking.
			if (m.Msg == 0x11)
				Program.SystemSessionEnding();
			base.WndProc(ref m);
		}
	}
}
