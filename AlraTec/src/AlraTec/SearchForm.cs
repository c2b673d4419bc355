using System;
using System.Windows.Forms;
using com.quadazo.apptoolkit.shared.content;

namespace AlraTec {
	internal sealed class SearchForm : Form {
		string baseUrl;
		TableLayoutPanel mainPanel;
		TextBox queryBox;
		FlowLayoutPanel buttonPanel;
		Button searchButton;
		Button cancelButton;

		public SearchForm(string name, string baseUrl) {
			// set our title and base URL
			Text = name;
			this.baseUrl = baseUrl;
			AutoScaleDimensions = new System.Drawing.SizeF(6, 13);

			// main panel holds the query edit box, the buttons, etc.
			mainPanel = new TableLayoutPanel();
			mainPanel.ColumnCount = 2;
			mainPanel.Dock = DockStyle.Fill;
			mainPanel.RowCount = 3;
			mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32));
			mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32));

			// query label goes top left
			var queryLabel = new Label();
			queryLabel.Anchor = AnchorStyles.Right;
			queryLabel.Text = "Search for";
			queryLabel.Size = new System.Drawing.Size(250, queryLabel.Size.Height);
			mainPanel.SetRow(queryLabel, 0);
			mainPanel.SetColumn(queryLabel, 0);
			mainPanel.Controls.Add(queryLabel);

			// query text box goes top right
			queryBox = new TextBox();
			queryBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			queryBox.TextChanged += TextBox_TextChanged;
			mainPanel.SetRow(queryBox, 0);
			mainPanel.SetColumn(queryBox, 1);
			mainPanel.Controls.Add(queryBox);

			// panel of buttons is centered below
			buttonPanel = new FlowLayoutPanel();
			buttonPanel.FlowDirection = FlowDirection.LeftToRight;
			searchButton = new Button();
			searchButton.Text = "Search";
			searchButton.Click += SearchButton_Click;
			// Starts disabled because the query box is empty; TextBox_TextChanged keeps it in step
			// with the text, so Enter cannot submit an empty query.
			searchButton.Enabled = false;
			AcceptButton = searchButton;
			buttonPanel.Controls.Add(searchButton);
			cancelButton = new Button();
			cancelButton.Text = "Cancel";
			cancelButton.Click += CancelButton_Click;
			CancelButton = cancelButton;
			buttonPanel.Controls.Add(cancelButton);
			mainPanel.SetRow(buttonPanel, 1);
			mainPanel.SetColumn(buttonPanel, 0);
			mainPanel.SetColumnSpan(buttonPanel, 2);
			mainPanel.Controls.Add(buttonPanel);

			// join the main panel to the window
			Controls.Add(mainPanel);

			// set the window size, and center
			ClientSize = new System.Drawing.Size(500, 64);
			StartPosition = FormStartPosition.CenterScreen;
		}

		void TextBox_TextChanged(object sender, EventArgs e) {
			// disable the OK button when there's no text
			searchButton.Enabled = queryBox.TextLength > 0;
		}

		string MakeFullUrl(string query) {
			// take the base URL and make it a search URL
			var url = baseUrl;
			// Picks "?" or "&" depending on whether the base URL already carries a query string,
			// so existing parameters are kept.
			if (url.IndexOf("?") < 0) {
				url += "?";
			} else {
				url += "&";
			}
			url += string.Format("keywords={0}&search_text={0}", Uri.EscapeDataString(query));
			return url;
		}

		void SearchButton_Click(object sender, EventArgs e) {
			var query = queryBox.Text;
			var url = MakeFullUrl(query);
			var link = new Link("Search: " + query, url);

			// start the working sound
			WorkingSound.Start();

			// create the AMN content loader infrastructure
			var amnResponse = new ResponseHandlerAdapter(delegate(object response) {
				// avoid stopping on internal weblinks
				if (!(response is ContentLoader.InternalWebLink)) {
					WorkingSound.Stop();
				}

				if (response is LinkList) {
					var form = new ListForm((LinkList) response);
					form.Show();
				} else if (response is ContentLoader.InternalWebLink) {
					Program.OpenInternalWebLink((ContentLoader.InternalWebLink) response);
				} else {
					// Any response other than a LinkList or an InternalWebLink throws before Close
					// runs, so the dialog stays open.
					throw new Exception("unsupported load response");
				}
				Close();
			});
			var amnError = new ErrorResponseHandlerAdapter(delegate(com.quadazo.apptoolkit.shared.http.client.HttpClientError response) {
				WorkingSound.Stop();
				var msg = "Zenrolio was unable to load the content you requested. Please make sure you're connected to the Internet, then try again.";
				// Only an ApiError carries a message meant for the user; any other HTTP failure
				// gets the generic connectivity text.
				if (response is com.quadazo.apptoolkit.shared.webapi.ApiError) {
					msg = response.getMessage();
				}
				MessageBox.Show(this, msg, "Zenrolio");
			});
			Program.ContentLoader.loadContent(link, amnResponse, amnError);
		}

		void CancelButton_Click(object sender, EventArgs e) {
			Close();
		}
	}
}
