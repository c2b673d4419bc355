/*
 * Shows a fixed dialog with a prompt and one full-width button per choice. Clicking a button
 * closes the dialog and then posts the handler with that choice's zero-based index. Row 0 holds
 * the prompt at 64 pixels, and each choice adds a 32-pixel row, so three choices give a 500×160
 * client area. With no choices, only the prompt row is shown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace AlraTec {
	internal sealed class SimpleChoiceForm : Form {
		SimpleChoiceHandler handler;
		TableLayoutPanel mainPanel;

		public SimpleChoiceForm(string title, string prompt, IList<string> choices, SimpleChoiceHandler handler) {
			this.handler = handler;
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			AutoScaleDimensions = new System.Drawing.SizeF(6, 13);

			// main panel holds the label and the buttons
			mainPanel = new TableLayoutPanel();
			mainPanel.ColumnCount = 1;
			mainPanel.Dock = DockStyle.Fill;
			mainPanel.RowCount = 1 + choices.Count;
			mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 64));
			for (var i = 0; i < choices.Count; i++) {
				mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32));
			}

			// first thing is the prompt at the top
			var label = new Label();
			label.Text = prompt;
			label.Size = new System.Drawing.Size(500, label.Size.Height);
			mainPanel.SetRow(label, 0);
			mainPanel.SetColumn(label, 0);
			mainPanel.Controls.Add(label);

			// followed by a button for each choice
			for (var i = 0; i < choices.Count; i++) {
				var choice = choices[i];
				// A separate method gives each click lambda its own copy of i, whereas the for
				// loop variable is shared across iterations.
				AddChoiceButton(i, choice);
			}

			// join the main panel to the window
			Controls.Add(mainPanel);

			// set the window size
			ClientSize = new System.Drawing.Size(500, 64 + 32 * choices.Count);
			StartPosition = FormStartPosition.CenterScreen;
		}

		private void AddChoiceButton(int i, string choice) {
			var button = new Button();
			button.Text = choice;
			button.Click += (sender, e) => {
				Close();
				// The handler is posted, so it runs after Close and the click event have
				// completed.
				SynchronizationContext.Current.Post(state => {
					handler(i);
				}, null);
			};
			button.Size = new System.Drawing.Size(500, button.Size.Height);
			// Choices start at row 1 because row 0 holds the prompt.
			mainPanel.SetRow(button, i + 1);
			mainPanel.SetColumn(button, 0);
			mainPanel.Controls.Add(button);
		}
	}
}
