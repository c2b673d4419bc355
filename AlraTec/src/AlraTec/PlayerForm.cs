/*
 * Builds the player window for one playlist and makes it the program's only player, closing any
 * earlier one. Each button and its shortcut share one action in the commands dictionary, and
 * ProcessKey dispatches keys from there. The player's listeners keep the play button text, error
 * messages and the resume prompt up to date, and completion closes the window. The Closed handler
 * removes both listeners and stops playback. The preset state starts from an asynchronous check
 * and flips on each toggle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.util;

namespace AlraTec {
	/// <summary>
	/// The player: transport buttons over a HighLevelPlayer, the resume offer, presets, and, when
	/// asked for, the playlist's detail page.
	/// </summary>
	internal sealed class PlayerForm : BaseWebForm {
		HighLevelPlayer player;
		HighLevelPlayer.OnStateChangeListener stateChangeListener;
		HighLevelPlayer.OnCompletionListener completionListener;
		/// <summary>
		/// The last resume offer shown, so further state changes with the same offer do not open
		/// the prompt again.
		/// </summary>
		HighLevelPlayer.ResumeOffer offeredResume;
		bool hasPreset;
		/// <summary>
		/// Keys mapped to actions, filled by AddButton and by the download shortcut; ProcessKey
		/// looks keys up here.
		/// </summary>
		Dictionary<Keys, Action> commands = new Dictionary<Keys, Action>();

		FlowLayoutPanel buttonPanel = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Top, FlowDirection = FlowDirection.LeftToRight };
		PlayerButton playPauseButton;
		PlayerButton presetButton;

		/// <summary>
		/// showDetails shows the playlist's embedded page or inline details in a browser above the
		/// buttons; the companion, which shows its own page, and a finished download do without.
		/// </summary>
		public PlayerForm(Playlist playlist, bool showDetails) {
			// Only one player plays at a time.
			if (Program.PlayerForm != null)
				Program.PlayerForm.Close();
			Program.PlayerForm = this;
			player = Program.PlayerFactory.newPlayer(playlist);
			// The listeners are kept in fields because the Closed handler must remove the same
			// instances.
			player.addOnStateChangeListener(stateChangeListener = new PlayerStateChangeHandlerAdapter(Player_StateChange));
			player.addOnCompletionListener(completionListener = new PlayerCompletionHandlerAdapter(p => Close()));
			Text = playlist.getLink().getName();
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			Program.ApplyDisplaySettings(this);
			string pageUrl = playlist.getPlayerEmbeddedPageUrl(), detailHtml = playlist.getInlineDetailHtml();
			if (showDetails && (pageUrl != null || detailHtml != null)) {
				// The inline details become a page in the profile folder.
				if (pageUrl == null) {
					var path = Path.Combine(Program.LocalApplicationDirectoryPath, "details.html");
					// Every player with inline details overwrites the same details.html file.
					File.WriteAllText(path, "<html><head><meta charset=\"utf-8\"></head><body>" + detailHtml + "</body></html>");
					// The file path becomes a file URI that the browser can navigate to.
					pageUrl = new Uri(path).AbsoluteUri;
				}
				var browser = new MyWebBrowser { Dock = DockStyle.Fill };
				((ISupportInitialize) browser).BeginInit();
				browser.NewWindow3 += Browser_NewWindow3;
				Controls.Add(browser);
				((ISupportInitialize) browser).EndInit();
				// Navigate takes its optional arguments by reference, so one null variable fills
				// all four.
				object none = null;
				browser.Navigate(pageUrl, ref none, ref none, ref none, ref none);
				// Only a window that shows details is maximized, and that state later decides
				// whether the window is sized to its buttons.
				WindowState = FormWindowState.Maximized;
			}
			playPauseButton = AddButton("Play", Keys.Control | Keys.Space, () => player.playOrPause());
			AddButton("Previous", Keys.Control | Keys.Up, () => {
				if (player.canSeek())
					player.previousTrack();
			});
			// 30000 ms is 30 seconds; Seek clamps the result to the item.
			AddButton("Back", Keys.Control | Keys.Left, () => Seek(-30000));
			AddButton("Forward", Keys.Control | Keys.Right, () => Seek(30000));
			AddButton("Next", Keys.Control | Keys.Down, () => {
				if (player.canSeek())
					player.nextTrack();
			});
			// The button flips the preset at once, without waiting for the preset manager.
			presetButton = AddButton("Add to Presets", Keys.Control | Keys.P, () => {
				if (hasPreset)
					Program.PresetManager.remove(playlist.getLink());
				else
					Program.PresetManager.add(playlist.getLink());
				SetHasPreset(!hasPreset);
			});
			commands[Keys.Control | Keys.D] = () => DownloadForm.Open(playlist.getLink(), playlist.getLinkList());
			Program.ApplyDisplaySettings(buttonPanel);
			// A window without details shrinks to the button row and is centered on screen.
			if (WindowState != FormWindowState.Maximized) {
				ClientSize = buttonPanel.Size;
				StartPosition = FormStartPosition.CenterScreen;
			}
			Controls.Add(buttonPanel);
			ActiveControl = playPauseButton;
			Closed += (sender, e) => {
				player.removeOnStateChangeListener(stateChangeListener);
				player.removeOnCompletionListener(completionListener);
				player.stopPlayback();
			};
			// Until this check answers, hasPreset is false and the button reads Add to Presets.
			Program.PresetManager.check(playlist.getLink(), new PresetCheckResultHandlerAdapter(SetHasPreset));
			// A recording sequence opened at one of its items starts there.
			if (playlist.getSelectedItemIndex() >= 0)
				player.startPlaybackAtPlaylistPosition(playlist.getSelectedItemIndex());
			else if (playlist.shouldAutoPlay())
				player.play();
		}

		public bool CanPause {
			get { return player.canPause(); }
		}

		public Playlist Playlist {
			get { return player.getPlaylist(); }
		}

		/// <summary>
		/// The button's Click and the shortcut key run the same action; a key added twice keeps the
		/// last action.
		/// </summary>
		PlayerButton AddButton(string text, Keys key, Action action) {
			var button = new PlayerButton { Text = text };
			button.Click += (sender, e) => action();
			commands[key] = action;
			Program.ApplyDisplaySettings(button);
			buttonPanel.Controls.Add(button);
			return button;
		}

		void SetText(Button button, string text) {
			// Unchanged text returns early, which skips the relayout on state changes that do not
			// change the text.
			if (button.Text == text)
				return;
			button.Text = text;
			Program.ApplyDisplaySettings(button);
			Program.ApplyDisplaySettings(buttonPanel);
			// A window sized to its buttons grows or shrinks with the new text.
			if (WindowState != FormWindowState.Maximized)
				ClientSize = buttonPanel.PreferredSize;
		}

		void SetHasPreset(bool hasPreset) {
			this.hasPreset = hasPreset;
			// The check may answer after the window has closed; the field is still set, but the
			// button is left alone.
			if (!IsDisposed)
				SetText(presetButton, hasPreset ? "Remove from Presets" : "Add to Presets");
		}

		void Seek(int offset) {
			// Clamps the new position between 0 and the duration: at 10000 ms into a 25000 ms
			// item, Back goes to 0 and Forward goes to 25000.
			if (player.canSeek())
				player.seekTo(Math.Max(0, Math.Min(player.getCurrentPosition() + offset, player.getDuration())));
		}

		void Player_StateChange(HighLevelPlayer player) {
			// The button offers Pause while the player can pause, and Play otherwise.
			SetText(playPauseButton, player.canPause() ? "Pause" : "Play");
			var message = player.getErrorMessage();
			if (message != null) {
				// The message is consumed before it is shown, so the next state change does not
				// show it again.
				player.consumeErrorMessage();
				MessageBox.Show(this, message, "Zenrolio");
			}
			// Playback waits until the user picks how to go on from the saved position.
			var offer = player.getResumeOffer();
			if (offer != null && offer != offeredResume) {
				offeredResume = offer;
				var prompt = "You were " + TimeFormat.formatTimeSpanMillis(offer.getItemPosition()) + " into this item. Where do you want to continue?";
				new SimpleChoiceForm(Text, prompt, new[] { "Resume where I left off", "Start from the beginning", "Cancel" }, choice => {
					if (choice == 0)
						offer.resume();
					else if (choice == 1)
						offer.restart();
					else
						offer.cancel();
				}).Show(this);
			}
		}

		public override bool ProcessBrowserCmdKey(Keys keyData) {
			// Keys caught by the embedded browser come here, so the shortcuts also work while the
			// page has focus.
			return ProcessKey(keyData);
		}

		/// <summary>
		/// The transport keys; Escape closes the player.
		/// </summary>
		public bool ProcessKey(Keys keyData) {
			Action command;
			if (!commands.TryGetValue(keyData, out command))
				return base.ProcessBrowserCmdKey(keyData);
			command();
			return true;
		}
	}
}
