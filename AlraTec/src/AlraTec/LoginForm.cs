/*
 * A login window that sends the entered username and password to Program.ApiClient.logIn and, on
 * success, chains further steps through callbacks: download settings, check mail, start the
 * mail-check timer, then load the content for the request's link. That content is shown in a new
 * ListForm, after which this form and the optional formToClose are closed. WorkingSound starts on
 * the Log In click and is stopped only by an error handler or by the final list response. Any
 * failure shows a message box and leaves this form open, so the user can try again.
 */
using com.quadazo.apptoolkit.shared.content;
using System;
using System.Windows.Forms;

namespace AlraTec
{
    sealed class LoginForm : Form
    {
        /// <summary>
        /// Supplies the link that LoadList fetches once login and the follow-up steps succeed.
        /// </summary>
        private ContentLoader.LoginRequest request;
        /// <summary>
        /// May be null; it is closed only after the ListForm has been shown.
        /// </summary>
        private Form formToClose;

        /// <summary>
        /// Three rows of 32 pixels each hold the username, the password and the buttons; 3 × 32 =
        /// 96 matches the client height set at the end of the constructor.
        /// </summary>
        private TableLayoutPanel mainPanel = new TableLayoutPanel { ColumnCount = 2, Dock=DockStyle.Fill, RowCount = 3 };
        private TextBox usernameBox = new TextBox { Anchor = AnchorStyles.Left | AnchorStyles.Right };
        private TextBox passwordBox = new TextBox { Anchor = AnchorStyles.Left | AnchorStyles.Right, UseSystemPasswordChar = true };
        private FlowLayoutPanel buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight };
        private Button loginButton = new Button { Text = "Log In" };
        private Button cancelButton = new Button { Text = "Cancel" };

        public LoginForm(ContentLoader.LoginRequest request, Form formToClose)
        {
            this.request = request;
            this.formToClose = formToClose;
            Text = "Log In";

            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);

            mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32));
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32));
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32));

            var label1 = new Label { Anchor = AnchorStyles.Right, Text = "Quadazo username or account number" };
            // Fixes the width at 250 and keeps the label's default height, so the right-anchored
            // text has room beside its box.
            label1.Size = new System.Drawing.Size(250, label1.Size.Height);
            mainPanel.SetRow(label1, 0);
            mainPanel.SetColumn(label1, 0);
            mainPanel.Controls.Add(label1);

            usernameBox.TextChanged += TextBox_TextChanged;
            mainPanel.SetRow(usernameBox, 0);
            mainPanel.SetColumn(usernameBox, 1);
            mainPanel.Controls.Add(usernameBox);

            var label2 = new Label { Anchor = AnchorStyles.Right, Text = "Password or PIN" };
            label2.Size = new System.Drawing.Size(250, label2.Size.Height);
            mainPanel.SetRow(label2, 1);
            mainPanel.SetColumn(label2, 0);
            mainPanel.Controls.Add(label2);
            passwordBox.TextChanged += TextBox_TextChanged;
            mainPanel.SetRow(passwordBox, 1);
            mainPanel.SetColumn(passwordBox, 1);
            mainPanel.Controls.Add(passwordBox);

            loginButton.Click += LoginButton_Click;
            // Starts disabled, because both boxes are empty; TextBox_TextChanged turns it on.
            loginButton.Enabled = false;
            this.AcceptButton = loginButton;
            buttonPanel.Controls.Add(loginButton);

            cancelButton.Click += CancelButton_Click;
            // Pressing Escape clicks Cancel, which closes the form.
            this.CancelButton = cancelButton;
            buttonPanel.Controls.Add(cancelButton);

            mainPanel.SetRow(buttonPanel, 2);
            mainPanel.SetColumn(buttonPanel, 0);
            // Spans both columns, so the buttons sit under the labels and the boxes alike.
            mainPanel.SetColumnSpan(buttonPanel, 2);
            mainPanel.Controls.Add(buttonPanel);

            Controls.Add(mainPanel);

            ClientSize = new System.Drawing.Size(500, 96);
            StartPosition = FormStartPosition.CenterScreen;
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            // Both boxes must be non-empty: username "a" with an empty password keeps the button
            // disabled, and typing one password character enables it.
            loginButton.Enabled = usernameBox.TextLength > 0 && passwordBox.TextLength > 0;
        }

        /// <summary>
        /// hasNewMail comes from the mail check in AfterDownloadSettings and only decides whether
        /// the email sound plays.
        /// </summary>
        private void LoadList(bool hasNewMail)
        {
            ResponseHandlerAdapter onResponse = new ResponseHandlerAdapter(response =>
            {
                WorkingSound.Stop();
                if (hasNewMail)
                {
                    Program.PlayEmailSound();
                }
                // The response is cast directly to LinkList, so a response of any other type
                // throws here.
                com.quadazo.apptoolkit.shared.content.LinkList linkList = (com.quadazo.apptoolkit.shared.content.LinkList)response;
                if (linkList.getPopupMessage() != null)
                {
                    // The message box is modal, so the ListForm opens only after the user
                    // dismisses the popup.
                    MessageBox.Show(this, linkList.getPopupMessage(), "Zenrolio");
                }
                new ListForm(linkList).Show();
                if (formToClose != null)
                {
                    formToClose.Close();
                }
                Close();
            });

            ErrorResponseHandlerAdapter onError = new ErrorResponseHandlerAdapter(response =>
            {
                WorkingSound.Stop();
                // This general connectivity message is used unless the error is an ApiError, which
                // supplies its own text.
                string message = "Zenrolio was unable to load the content you requested. Please make sure you're connected to the Internet, then try again.";
                if (response is com.quadazo.apptoolkit.shared.webapi.ApiError)
                {
                    message = response.getMessage();
                }
                MessageBox.Show(this, message, "Zenrolio");
            });

            Program.ContentLoader.loadContent(request.getLink(), onResponse, onError);

        }

        void AfterDownloadSettings()
        {
            // The timer is started only after this first mail check has reported back; the list is
            // loaded after that.
            Program.MailChecker.check(new MailCheckResultHandlerAdapter(hasNewMail =>
            {
                Program.StartMailCheckTimer();

                LoadList(hasNewMail);
            }));
        }

        void AfterLogin()
        {
            // Settings are downloaded before the mail check and the list load.
            Program.DownloadSettings(() => AfterDownloadSettings());
        }

        private void LoginButton_Click(object sender, EventArgs e)
        {
            WorkingSound.Start();
            string username = usernameBox.Text;
            string password = passwordBox.Text;
            // Success does not stop WorkingSound; it keeps playing through the settings download,
            // the mail check and the list load.
            com.quadazo.apptoolkit.shared.http.client.Response.Listener onResponse =
                new ResponseHandlerAdapter(response =>
                {
                    AfterLogin();
                });

            com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener onError =
                new ErrorResponseHandlerAdapter(response =>
                {
                    WorkingSound.Stop();
                    // Used for any failure that is not an ApiError, such as a failed connection.
                    string message = "The username and password you entered are incorrect.";
                    if (response is com.quadazo.apptoolkit.shared.webapi.ApiError)
                    {
                        message = response.getMessage();
                    }
                    MessageBox.Show(this, message, "Zenrolio");
                });

            Program.ApiClient.logIn(username, password, onResponse, onError);
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
