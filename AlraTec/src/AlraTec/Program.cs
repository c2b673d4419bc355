/*
 * Starts the desktop client as a single instance, builds its shared services, and runs a message
 * loop that keeps going while downloads remain queued. Main either hands activation and any URL to
 * an already running instance through its message-only guard window and quits, or builds the API
 * client, stores, download manager, content loader and player factory that the rest of the app
 * reads through the static properties. The foreground session then runs a callback chain: optional
 * login from environment variables, settings download, a first mail check, then loading and
 * showing the root list, replaying any parked URL at the end. Static form properties move close
 * handlers between forms, and closing the main form tears the session down, leaving the loop only
 * when no downloads are queued. Other helpers pass URLs, detours, the intro and shares to separate
 * windows found by class name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using java.util.concurrent;
using com.quadazo.apptoolkit.shared.webapi;
using System.IO;
using com.quadazo.apptoolkit.javaish;
using com.quadazo.apptoolkit.javaish.http.client;
using com.quadazo.apptoolkit.javaish.util;
using com.quadazo.apptoolkit.javaish.download;
using com.quadazo.apptoolkit.javaish.drm;
using com.quadazo.apptoolkit.javaish.content;
using com.quadazo.apptoolkit.javaish.webapi;
using com.quadazo.apptoolkit.shared.mainloop;
using com.quadazo.apptoolkit.teamtalk;
using com.quadazo.apptoolkit.javaish.media;
using Rivets;
using com.quadazo.apptoolkit.shared.chat;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.json.stream;
using System.Runtime.InteropServices;
using System.Threading;
using com.quadazo.apptoolkit.shared.mail;
using System.Drawing;
using AlraTec.Properties;
using com.quadazo.apptoolkit.shared.util;
using com.quadazo.apptoolkit.shared;
using System.IO.Compression;

namespace AlraTec
{
    /// <summary>
    /// Static hub for the services built once in Main; UI code reaches them through the read-only
    /// properties, and the form properties, timer and detour callbacks below share its static
    /// state.
    /// </summary>
    static class Program
    {
        [DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
        static extern IntPtr FindWindow([MarshalAs(UnmanagedType.LPTStr)] string lpszClass, [MarshalAs(UnmanagedType.LPTStr)] string lpszWindow);

        [DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
        static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, [MarshalAs(UnmanagedType.LPTStr)] string lpszClass, [MarshalAs(UnmanagedType.LPTStr)] string lpszWindow);

        [DllImport("user32.dll", SetLastError=true)]
        static extern bool SetForegroundWindow(IntPtr hwnd);

        [DllImport("user32.dll")]
        static extern int GetWindowThreadProcessId(IntPtr hwnd, out int lpdwProcessId);

        [DllImport("user32.dll")]
        static extern bool AllowSetForegroundWindow(int dwProcessId);

        [DllImport("user32.dll")]
        static extern int PostMessage(IntPtr hwnd, int msg, int wParam, int lParam);

        /// <summary>
        /// WM_USER is the first message number free for private use; Main posts it with both
        /// parameters zero as the activate request to the running instance.
        /// </summary>
        private const int WM_USER = 0x400;

        /// <summary>
        /// Held in a static field so the guard window object stays referenced for the whole
        /// process.
        /// </summary>
        static SingleInstanceGuardWindow singleInstanceGuardWindow = null;

        private const string AppName = "AlraTec";

        private const string AppReleasesUrl = "http://download.example/AlraTec/";

        private const string OAuthClientId = "YOUR_OAUTH_CLIENT_ID";

        /// <summary>
        /// Exists only during a foreground session: created in StartForegroundApp, disposed and
        /// cleared in ShutdownForegroundApp.
        /// </summary>
        private static MessageWindow messageWindow = null;

        /// <summary>
        /// Set once in Main and shared by every component; the fields below are set there too,
        /// except mailChecker, which lives only with the foreground session.
        /// </summary>
        private static ApiClient apiClient;
        private static PresetManager presetManager;
        private static com.quadazo.apptoolkit.shared.content.DownloadManager downloadManager;
        private static DownloadNotifier downloadNotifier;
        private static ChatSession.Factory chatSessionFactory;
        private static ContentLoader contentLoader;
        private static HighLevelPlayer.Factory playerFactory;
        private static MailChecker mailChecker;

        [STAThread]
        static void Main()
        {
            // Every argument goes through both tests, so when several URL-like arguments are given
            // the last one wins; e.g. "-background quadazo-zenrolio:x" sets background to true and
            // url to the second argument.
            bool background = false;
            string url = null;

            // Parse command-line arguments.
            foreach (string arg in Environment.GetCommandLineArgs())
            {
                if (arg == "-background")
                    background = true;
                else if (arg.StartsWith("http") || arg.StartsWith("quadazo-zenrolio:"))
                    url = arg;
            }

            // Find the "single instance guard" window.
            IntPtr guardWindowHandle = FindWindowEx((IntPtr)(-3), IntPtr.Zero, null, "ZenrolioSingleInstanceGuard");

            // Did we find one?
            if (guardWindowHandle != IntPtr.Zero)
            {
                // (IntPtr)(-3) is HWND_MESSAGE, so the lookup above searches only message-only
                // windows by title. When one exists, a background launch quits without contacting
                // it, while a normal launch grants it foreground rights and posts the activate
                // message.
                if (!background)
                {
                    // Give the app we've found permission to activate itself.
                    AllowSetForegroundWindowByTargetAppWindow(guardWindowHandle);

                    // Ask an existing instance to activate its UI.
                    PostMessage(guardWindowHandle, WM_USER, 0, 0);

                    // If we have a URL to open, try to pass it to an existing app instance so we don't have to.
                    if (url != null)
                    {
                        // Send the url
                        AllowSetForegroundWindowByTargetAppWindow(guardWindowHandle);
                        // The URL reaches the running instance as a string payload; this process
                        // never opens it itself.
                        CopyData.Send(guardWindowHandle, 0, url, 1000, false);
                    }
                }

                // Every path through this branch ends here, so a second process never reaches the
                // registry write or any service setup.
                return;
            }

            // Writes this value to the current user's registry on every launch so embedded
            // WebBrowser controls in AlraTec.exe use IE11 rendering, not the legacy default
            // mode.
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", "AlraTec.exe", 11000, Microsoft.Win32.RegistryValueKind.DWord);
            // Visual styles and text rendering must be configured before any control or window
            // exists, which is why they precede the throwaway Control below.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Create some controls so that WinForms initializes the main thread's SynchronizationContext, which we need to make our Executor.
            new Control().Dispose();

            // Created only after the lookup found no running instance.
            singleInstanceGuardWindow = new SingleInstanceGuardWindow();

            // Perform shared-component initialization.
            // ******************************************************************************************

            if (!Directory.Exists(LocalApplicationDirectoryPath))
                Directory.CreateDirectory(LocalApplicationDirectoryPath);

            // Every file-backed store below lives inside LocalApplicationDirectoryPath, so the
            // directory check above must run first. This one scheduler is shared by the download
            // manager, chat factory, content loader and player factory.
            WindowsFormsDelayedCallScheduler delayedCallScheduler = new WindowsFormsDelayedCallScheduler();

            // Depends on the WinForms context installed by the throwaway Control above; before
            // that, SynchronizationContext.Current would be null on this thread.
            SynchronizationContextExecutor uiThreadExecutor = new SynchronizationContextExecutor(SynchronizationContext.Current);
            // The HTTP client is handed two executors: one that starts a thread per task and the
            // UI-thread one.
            HttpClient httpClient = new JavaishHttpClient(new ThreadPerTaskExecutor(), uiThreadExecutor);

            string userAgent = "Zenrolio-Windows/" + Application.ProductVersion + " Windows";

            // Tokens are stored in auth.json, so isLoggedIn in StartForegroundApp can already be
            // true on a later launch.
            apiClient = new OAuthCapableApiClient(httpClient, userAgent, new BareFileAccessTokenStore(Path.Combine(LocalApplicationDirectoryPath, "auth.json")), OAuthClientId, null);
            // Each store is file-backed under the app directory; stores given a file name use that
            // single file, the others receive only the directory.
            var downloadIndex = new FilesystemDownloadIndex(Path.Combine(LocalApplicationDirectoryPath, "downloads.json"), LocalApplicationDirectoryPath);
            var itemPlaybackPositionStore = new FilesystemItemPlaybackPositionStore(Path.Combine(LocalApplicationDirectoryPath, "itemPlaybackPositions.json"));
            var keyExchangeStore = new FilesystemKeyExchangeStore(Path.Combine(LocalApplicationDirectoryPath, "userkey.kxo"));
            var pdtbStore = new FilesystemPdtbAuthorizationStore(LocalApplicationDirectoryPath);
            var presetStore = new FilesystemPresetStore(Path.Combine(LocalApplicationDirectoryPath, "presets.json"));
            presetManager = new PresetManager(apiClient, presetStore);
            var mediaPlayerFactory = new ZenrolioPlayMediaPlayerFactory(uiThreadExecutor);
            var downloaderFactory = new JavaishDownloaderFactory(uiThreadExecutor, LocalApplicationDirectoryPath);

            var itemDataStore = new FilesystemLinkListStore(LocalApplicationDirectoryPath);
            var sequenceStore = new FilesystemLinkSequenceStore(Path.Combine(LocalApplicationDirectoryPath, "pendingDownloads.json"));
            // The download manager gets the same key exchange, link list and authorization store
            // instances that the content loader and player factory receive below, so all three
            // work from shared objects.
            downloadManager = new com.quadazo.apptoolkit.shared.content.DownloadManager(apiClient, downloaderFactory, downloadIndex, keyExchangeStore, itemDataStore, pdtbStore, sequenceStore, delayedCallScheduler);

            downloadNotifier = new DownloadNotifier();
            // Attached once here; the notifier is disposed only after the message loop returns.
            downloadManager.addListener(downloadNotifier);

            chatSessionFactory = new TeamTalkChatSession.Factory(delayedCallScheduler, 2);

            contentLoader = new ContentLoader(apiClient, chatSessionFactory, downloadManager, itemPlaybackPositionStore, keyExchangeStore, itemDataStore, presetManager, delayedCallScheduler);
            // The loader is given URL prefixes one at a time; the plain-HTTP and HTTPS forms of
            // the same host are separate entries.
            contentLoader.addInternalWebLinkUrlPrefix("http://localhost:35843/");
            contentLoader.addInternalWebLinkUrlPrefix("http://localhost:17872/");
            contentLoader.addInternalWebLinkUrlPrefix("http://localhost:7668/");
            contentLoader.addInternalWebLinkUrlPrefix("https://nlsbard.loc.gov/");
            contentLoader.addInternalWebLinkUrlPrefix("http://nlsbard.loc.gov/");

            playerFactory = new HighLevelPlayer.Factory(apiClient, downloadManager, itemPlaybackPositionStore, keyExchangeStore, mediaPlayerFactory, pdtbStore, delayedCallScheduler);

            if (background)
            {
                // A background launch with an empty queue returns before Application.Run, so the
                // shutdown and dispose steps at the end of Main never run on that path.
                if (downloadManager.getQueueSize() == 0)
                    return; // No downloads; nothing to do but go home.
            }
            else
            {
                // The foreground chain is asynchronous, so the main form may not exist yet when
                // HandleUrl runs; the URL then waits in pendingUrl until LoadRootList's success
                // handler sends it back through HandleUrl.
                StartForegroundApp();

                if (url != null)
                    HandleUrl(url);
            }

            // Runs with no main form, so closing a window doesn't end it; this class ends it with
            // Application.ExitThread in ShutdownForegroundApp and in LoadRootList's error path.
            Application.Run();

            // Downloads are shut down only after the loop ends, so queued downloads keep running
            // after the last window closes.
            downloadManager.shutdown();

            downloadNotifier.Dispose();
            downloadNotifier = null;
        }

        /// <summary>
        /// Read-only views of the fields set in Main; MailChecker is non-null only between
        /// StartForegroundApp and ShutdownForegroundApp.
        /// </summary>
        public static ApiClient ApiClient { get { return apiClient; } }

        public static PresetManager PresetManager { get { return presetManager; } }

        public static com.quadazo.apptoolkit.shared.content.DownloadManager DownloadManager { get { return downloadManager; } }

        public static ChatSession.Factory ChatSessionFactory { get { return chatSessionFactory; } }

        public static ContentLoader ContentLoader { get { return contentLoader; } }

        public static HighLevelPlayer.Factory PlayerFactory { get { return playerFactory; } }

        public static MailChecker MailChecker { get { return mailChecker; } }

        /// <summary>
        /// The ZENROLIO_APPDATA_DIR environment variable overrides the per-user folder, e.g. to isolate
        /// a test profile; it is read again on every access.
        /// </summary>
        public static string LocalApplicationDirectoryPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("ZENROLIO_APPDATA_DIR");

                // A set but empty variable still counts, giving an empty path rather than the
                // LocalApplicationData\AlraTec default.
                if (path != null)
                    return path;
                else
                    return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), AppName);
            }
        }

        private static ListForm mainForm = null;

        public static ListForm MainForm
        {
            get { return mainForm; }
            set
            {
                // Only a different form loses the handlers and only a different non-null form
                // gains them, so reassigning the same form never subscribes twice; setting null
                // just detaches.
                if (mainForm != null && mainForm != value)
                {
                    mainForm.Closing -= MainForm_Closing;
                    mainForm.Closed -= MainForm_Closed;
                }

                if (value != null && value != mainForm)
                {
                    value.Closing += MainForm_Closing;
                    value.Closed += MainForm_Closed;
                }

                mainForm = value;
            }
        }

        /// <summary>
        /// Clears the field directly rather than through the setter, so the handler is not detached
        /// from the closed form.
        /// </summary>
        private static void NetworkHomeForm_Closed(object sender, EventArgs e)
        {
            networkHomeForm = null;
        }

        private static ListForm networkHomeForm = null;

        /// <summary>
        /// Same handler-swapping pattern as MainForm, but only Closed is tracked, so closing this
        /// form asks no confirmation.
        /// </summary>
        public static ListForm NetworkHomeForm
        {
            get { return networkHomeForm; }
            set
            {
                if (networkHomeForm != null && networkHomeForm != value)
                    networkHomeForm.Closed -= NetworkHomeForm_Closed;

                if (value != null && value != networkHomeForm)
                    value.Closed += NetworkHomeForm_Closed;

                networkHomeForm = value;
            }
        }

        static void PlayerForm_Closed(object sender, EventArgs e)
        {
            playerForm = null;
        }

        private static PlayerForm playerForm = null;

        /// <summary>
        /// Same pattern again; the field going null on close is what MailCheckTimer_Tick's
        /// PlayerForm check sees.
        /// </summary>
        public static PlayerForm PlayerForm
        {
            get { return playerForm; }
            set
            {
                if (playerForm != null && playerForm != value)
                    playerForm.Closed -= PlayerForm_Closed;

                if (value != null && value != playerForm)
                    value.Closed += PlayerForm_Closed;

                playerForm = value;
            }
        }

        /// <summary>
        /// Replaced wholesale by GotPdsyncDeviceListJson rather than edited, so a caller that kept
        /// an earlier PdsyncDeviceList reference still sees the old entries.
        /// </summary>
        private static List<PdsyncDeviceEntry> pdsyncDeviceList = new List<PdsyncDeviceEntry>();
        public static IList<PdsyncDeviceEntry> PdsyncDeviceList { get { return pdsyncDeviceList; } }
        public static event PdsyncDeviceListChangedHandler PdsyncDeviceListChanged;

        /// <summary>
        /// Expects a JSON array of objects and maps product_id, name and parameters onto each
        /// entry; e.g. [{"product_id":"a","name":"b","x":1}] yields one entry with ProductId "a",
        /// Name "b" and Parameters left unset.
        /// </summary>
        public static void GotPdsyncDeviceListJson(string json)
        {
            var reader = new NonBufferedJsonReader(json);

            List<PdsyncDeviceEntry> list = new List<PdsyncDeviceEntry>();

            // Nothing is published until endArray succeeds, so if any reader call throws partway,
            // the previous list stays and no event fires.
            reader.beginArray();

            while (reader.hasNext())
            {
                var entry = new PdsyncDeviceEntry();

                reader.beginObject();

                while (reader.hasNext())
                {
                    string n = reader.nextName();

                    // Unknown keys are skipped; a missing key leaves that property at its default.
                    if (n.Equals("product_id"))
                        entry.ProductId = reader.nextString();
                    else if (n.Equals("name"))
                        entry.Name = reader.nextString();
                    else if (n.Equals("parameters"))
                        entry.Parameters = reader.nextString();
                    else
                        reader.skipValue();
                }

                reader.endObject();

                list.Add(entry);
            }

            reader.endArray();

            pdsyncDeviceList = list;

            // Handlers receive the new list itself, the same object PdsyncDeviceList now returns.
            if (PdsyncDeviceListChanged != null)
                PdsyncDeviceListChanged(pdsyncDeviceList);
        }

        /// <summary>
        /// Nothing in this class adds or removes entries; DownloadForms exposes this live
        /// dictionary, not a copy.
        /// </summary>
        private static Dictionary<ContentDownload, DownloadForm> downloadForms = new Dictionary<ContentDownload, DownloadForm>();

        public static IDictionary<ContentDownload, DownloadForm> DownloadForms
        {
            get { return downloadForms; }
        }

        /// <summary>
        /// Order matters: replacing \r\n first turns "a\r\nb\rc" into "a\nb\nc", whereas replacing
        /// lone \r first would give "a\n\nb\nc".
        /// </summary>
        private static void DownloadSettingsPart2(object response, Action callback)
        {
            string settingsText = (string)response;
            settingsText = settingsText.Replace("\r\n", "\n").Replace("\r", "\n");

            // The file is overwritten before Load, so the reload reads the downloaded text, and
            // the callback runs only after that.
            File.WriteAllText(LegacySettings.FilePath, settingsText);
            LegacySettings.Load();

            if (callback != null)
                callback();
        }

        /// <summary>
        /// Calls back on success and failure alike, so the startup chain keeps going when the fetch
        /// fails, using whatever settings file is already on disk.
        /// </summary>
        public static void DownloadSettings(Action callback = null)
        {
            Response.Listener responseListener = new ResponseHandlerAdapter(new ResponseHandler((response) => {
                DownloadSettingsPart2(response, callback);
            }));

            Response.ErrorListener errorListener = new ErrorResponseHandlerAdapter(new ErrorResponseHandler((error) => {
                if (callback != null)
                    callback();
            }));

            apiClient.performRequest(new StringRequest(Request.Method.GET, "https://secure.example/profile/sa.cfg", responseListener, errorListener));
        }

        /// <summary>
        /// Loaded from the embedded email resource at class initialization and shared by the timer,
        /// the first list load and PlayEmailSound.
        /// </summary>
        private static System.Media.SoundPlayer emailSoundPlayer = new System.Media.SoundPlayer(Resources.email);
        private static System.Windows.Forms.Timer mailCheckTimer = null;
        /// <summary>
        /// Holds at most one URL; a later HandleUrl before the main form exists overwrites it.
        /// </summary>
        private static string pendingUrl = null;

        /// <summary>
        /// Looks up the process owning hwnd and lets it take the foreground, which Windows
        /// otherwise restricts; callers do this before sending a message that asks that window to
        /// come forward.
        /// </summary>
        public static void AllowSetForegroundWindowByTargetAppWindow(IntPtr hwnd)
        {
            int pid;
            GetWindowThreadProcessId(hwnd, out pid);
            AllowSetForegroundWindow(pid);
        }

        private static bool systemShuttingDown = false;

        /// <summary>
        /// The flag is never cleared, so MainForm_Closing lets every later close through; unhooking
        /// covers the current main form, while the flag also covers a form assigned afterwards.
        /// </summary>
        public static void SystemSessionEnding()
        {
            systemShuttingDown = true;

            // We currently have no way to cancel a shutdown on Windows 7,
            // so don't show a confirmation dialog at shutdown. Just forget
            // about the UI and let things get going.
            if (mainForm != null)
                mainForm.Closing -= MainForm_Closing;
        }

        /// <summary>
        /// Any answer but Yes cancels the close; Yes lets MainForm_Closed run the teardown.
        /// </summary>
        static void MainForm_Closing(object sender, CancelEventArgs e)
        {
            if (systemShuttingDown)
                return; // Let the close go through without asking. We only involve the UI
                        // because we want to take advantage of the higher reliability of
                        // UI cleanup.

            Form childForm = (Form)sender;

            string text = "Do you want to close Zenrolio now?";

            DialogResult result = MessageBox.Show(childForm, text, "Zenrolio", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);

            if (result != DialogResult.Yes)
                e.Cancel = true;
        }

        /// <summary>
        /// Clears the field without the setter, then posts the teardown so it runs after this
        /// Closed event has finished rather than inside it.
        /// </summary>
        static void MainForm_Closed(object sender, EventArgs e)
        {
            mainForm = null;

            SynchronizationContext.Current.Post(delegate {
                ShutdownForegroundApp();
            }, null);
        }

        /// <summary>
        /// Runs after the main form closes or when a startup detour is canceled. Closing playerForm
        /// fires its Closed handler, which clears that field; the loop is left running while
        /// downloads are queued so they can finish with no window.
        /// </summary>
        private static void ShutdownForegroundApp()
        {
            if (playerForm != null)
                playerForm.Close();

            StopMailCheckTimer();
            mailChecker = null;

            IEInproc.RemoveHooks();

            messageWindow.Dispose();
            messageWindow = null;

            if (downloadManager.getQueueSize() == 0)
                Application.ExitThread(); // No downloads; go home.
        }
        /// <summary>
        /// One detour at a time: HandleDetour replaces both callbacks, and DetourDone and
        /// DetourCanceled each run and clear their own.
        /// </summary>
        private static Action detourDoneCallback = null, detourCancelCallback = null;

        /// <summary>
        /// Checks on every tick; the sound plays only for new mail while no player form exists or
        /// the open one reports that it can't pause.
        /// </summary>
        private static void MailCheckTimer_Tick(object sender, EventArgs e)
        {
            mailChecker.check(new MailCheckResultHandlerAdapter(new MailCheckResultHandler((hasNewMail) => {
                if (hasNewMail && (PlayerForm == null || !PlayerForm.CanPause))
                    emailSoundPlayer.Play();
            })));
        }

        /// <summary>
        /// hasNewMail is carried through so the sound plays only after the list shows; a detour
        /// retry passes the same flag again.
        /// </summary>
        private static void LoadRootList(bool hasNewMail)
        {
            Link entryPointLink = contentLoader.getEntryPointLink();

            Response.Listener responseListener = new ResponseHandlerAdapter(new ResponseHandler((response) => {
                WorkingSound.Stop();

                LinkList rootList = (LinkList)response;

                if (rootList.getPopupMessage() != null)
                    MessageBox.Show(rootList.getPopupMessage(), "Zenrolio");

                ListForm listForm = new ListForm(rootList);
                listForm.Show();

                if (Environment.GetEnvironmentVariable("SHOW_ZENROLIO_INTRO") == "true")
                    OpenIntro();

                if (hasNewMail)
                    emailSoundPlayer.Play();

                // A URL parked by HandleUrl while no main form existed is opened now and then
                // forgotten.
                if (pendingUrl != null)
                {
                    HandleUrl(pendingUrl);
                    pendingUrl = null;
                }
            }));

            Response.ErrorListener errorListener = new ErrorResponseHandlerAdapter(new ErrorResponseHandler((error) => {
                // A detour is not treated as failure: finishing it reruns the whole list load, and
                // canceling it tears the session down.
                if (error is Detour)
                {
                    HandleDetour((Detour)error, () => LoadRootList(hasNewMail), () => ShutdownForegroundApp());
                    return;
                }

                WorkingSound.Stop();

                // Generic text by default; an ApiError's own message replaces it. Either way the
                // message loop exits, since the session has no root list to show.
                string message = "Zenrolio was unable to start. Please make sure you're connected to the Internet, then try again.";

                if (error is ApiError)
                    message = ((ApiError)error).getMessage();

                MessageBox.Show(message, "Zenrolio");
                Application.ExitThread();
            }));

            contentLoader.loadContent(entryPointLink, responseListener, errorListener);
        }

        /// <summary>
        /// The first mail check runs before the list loads and its result is handed to
        /// LoadRootList; the timer is started only here, so a session that skips login never gets
        /// periodic checks.
        /// </summary>
        private static void AfterDownloadSettings()
        {
            mailChecker.check(new MailCheckResultHandlerAdapter(new MailCheckResultHandler((hasNewMail) => {
                StartMailCheckTimer();
                LoadRootList(hasNewMail);
            })));
        }

        /// <summary>
        /// Reached only with a logged-in client, either directly from StartForegroundApp or after
        /// the environment-variable login succeeds.
        /// </summary>
        private static void AfterLogin()
        {
            DownloadSettings(AfterDownloadSettings);
        }

        /// <summary>
        /// An already logged-in client goes to AfterLogin. Otherwise QUADAZO_USERNAME and
        /// QUADAZO_PASSWORD, both non-empty, trigger a login whose success leads to AfterLogin; its
        /// failure, like missing credentials, goes straight to LoadRootList(false), skipping the
        /// settings download and mail check.
        /// </summary>
        private static void StartForegroundApp()
        {
            // Loads the settings file already on disk first; DownloadSettings reloads it after the
            // fresh copy is written.
            LegacySettings.Load();
            WorkingSound.Start();

            // Both are per-session; ShutdownForegroundApp disposes the window, removes the hooks
            // installed below and drops mailChecker.
            messageWindow = new MessageWindow();
            mailChecker = new MailChecker(apiClient);

            IEInproc.InstallHooks();

            if (!apiClient.isLoggedIn())
            {
                string username = Environment.GetEnvironmentVariable("QUADAZO_USERNAME");
                string password = Environment.GetEnvironmentVariable("QUADAZO_PASSWORD");

                if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                {
                    Response.Listener responseListener = new ResponseHandlerAdapter(new ResponseHandler((response) => AfterLogin()));
                    Response.ErrorListener errorListener = new ErrorResponseHandlerAdapter(new ErrorResponseHandler((error) => LoadRootList(false)));

                    apiClient.logIn(username, password, responseListener, errorListener);
                }
                else
                {
                    LoadRootList(false);
                }
            }
            else
            {
                AfterLogin();
            }
        }

        /// <summary>
        /// Applies the current colors and font, then resizes text controls to measured text plus
        /// padding. MeasureString returns floats that are truncated, e.g. a label measuring 50.7 by
        /// 13.2 becomes 58 by 17.
        /// </summary>
        public static void ApplyDisplaySettings(Control control)
        {
            LegacySettings settings = LegacySettings.Current;

            control.BackColor = settings.BackgroundColor;
            control.ForeColor = settings.ForegroundColor;
            control.Font = new Font(new FontFamily(settings.FontFamily), settings.FontSize);

            if (control is Label)
            {
                Label label = (Label)control;
                Graphics g = label.CreateGraphics();
                SizeF size = g.MeasureString(label.Text, label.Font);
                g.Dispose();
                label.Size = new Size((int)size.Width + 8, (int)size.Height + 4);
            }

            if (control is Button)
            {
                Button button = (Button)control;
                Graphics g = button.CreateGraphics();
                SizeF size = g.MeasureString(button.Text, button.Font);
                g.Dispose();
                button.Size = new Size((int)size.Width + 16, (int)size.Height + 8);
            }

            if (control is CheckBox)
            {
                CheckBox checkbox = (CheckBox)control;
                Graphics g = checkbox.CreateGraphics();
                SizeF size = g.MeasureString(checkbox.Text, checkbox.Font);
                g.Dispose();
                checkbox.Size = new Size((int)size.Width + 16, (int)size.Height + 4);
            }

            if (control is ComboBox)
            {
                ComboBox combobox = (ComboBox)control;
                Graphics g = combobox.CreateGraphics();
                // Width follows the selected item's text plus 16; the height stays as the combo
                // box set it.
                SizeF size = g.MeasureString(combobox.Items[combobox.SelectedIndex].ToString(), combobox.Font);
                g.Dispose();
                combobox.Size = new Size((int)size.Width + 16, combobox.Size.Height);
            }

            if (control is TextBox)
            {
                TextBox textbox = (TextBox)control;
                Graphics g = textbox.CreateGraphics();
                // Width comes from twenty X characters rather than the contents, so empty and full
                // boxes get the same width.
                SizeF size = g.MeasureString("XXXXXXXXXXXXXXXXXXXX", textbox.Font);
                g.Dispose();
                textbox.Size = new Size((int)size.Width + 16, textbox.Size.Height);
            }

            // Treats children as one row: each adds its width plus 8 and the tallest sets the
            // height, e.g. children 58 and 40 wide give 114. Children must be sized first, and an
            // empty panel becomes 0 by 0.
            if (control is FlowLayoutPanel)
            {
                FlowLayoutPanel panel = (FlowLayoutPanel)control;
                int width = 0;
                int height = 0;
                foreach (Control child in panel.Controls)
                {
                    width += child.Size.Width + 8;
                    if (child.Size.Height > height)
                        height = child.Size.Height;
                }
                panel.Size = new Size(width, height);
            }
        }

        public static void StartMailCheckTimer()
        {
            // Stopping first leaves a single timer; the Windows Forms timer raises Tick on the UI
            // thread.
            StopMailCheckTimer();

            mailCheckTimer = new System.Windows.Forms.Timer();
            mailCheckTimer.Interval = 180000; // 3 minutes * 60 seconds * 1000 milliseconds
            mailCheckTimer.Tick += MailCheckTimer_Tick;

            mailCheckTimer.Start();
        }

        public static void StopMailCheckTimer()
        {
            // Dispose also stops the timer; with no timer this does nothing.
            if (mailCheckTimer != null)
            {
                mailCheckTimer.Dispose();
                mailCheckTimer = null;
            }
        }

        public static void PlayEmailSound()
        {
            emailSoundPlayer.Play();
        }

        public static void HandleUrl(string url)
        {
            // Custom-scheme URLs are converted to their target URL only when a main form exists; a
            // parked URL stays raw until LoadRootList sends it back through here. The resulting
            // link gets an empty name.
            if (mainForm != null)
            {
                if (url.StartsWith("quadazo-zenrolio:"))
                    url = new AppLinkUrl(url).TargetUrl.ToString(); // We get URLs with a custom protocol from the OS, but our item-list parser only understands standard protocols.

                mainForm.LoadItem(new Link("", url));
            }
            else
            {
                pendingUrl = url;
            }
        }

        /// <summary>
        /// Activates the open main form; otherwise reruns the whole startup chain from
        /// StartForegroundApp.
        /// </summary>
        public static void StartOrActivateForegroundApp()
        {
            if (mainForm != null)
                mainForm.Activate();
            else
                StartForegroundApp();
        }

        /// <summary>
        /// Reloads the network home form once the customization page closes, provided it is still
        /// open.
        /// </summary>
        private static void CustomizeNetworkHomeForm_Closed(object sender, EventArgs e)
        {
            if (NetworkHomeForm != null)
                NetworkHomeForm.Reload();
        }

        /// <summary>
        /// Starts the working sound before opening the customization page; the helpers below stop
        /// it when they pass a URL to the SAMNDesktopForm window.
        /// </summary>
        public static void CustomizeNetworkHome()
        {
            WorkingSound.Start();

            WebForm form = new WebForm(new ContentLoader.InternalWebLink("Personalize Your SAMNet Home Page", "https://secure.example/home.html?customizing=1"));
            form.Closed += CustomizeNetworkHomeForm_Closed;
            form.Show();
            SetForegroundWindow(form.Handle);
        }

        /// <summary>
        /// Prefers the SAMNDesktopForm window: when it exists the URL goes there and the working
        /// sound stops; otherwise a local WebForm opens the link and the sound keeps playing.
        /// </summary>
        public static void OpenInternalWebLink(ContentLoader.InternalWebLink link)
        {
            IntPtr hwnd = FindWindow("Quadazo:SAMNDesktopForm", null);

            if (hwnd != IntPtr.Zero)
            {
                // Send the URL
                AllowSetForegroundWindowByTargetAppWindow(hwnd);
                CopyData.Send(hwnd, 0, link.getUrl(), 1000, false);

                WorkingSound.Stop(); // In case we started it for the Network Home.
            }
            else
            {
                // Spawn the page ourselves
                WebForm webForm = new WebForm(link);
                webForm.Show();
            }
        }

        /// <summary>
        /// The intro is shown only through the SAMNDesktopForm window; this sends it a fixed
        /// command string and returns silently if the window never appears.
        /// </summary>
        public static void OpenIntro()
        {
            IntPtr hwnd = IntPtr.Zero;

            // Blocks the UI thread, polling every 100 ms for up to 5 s, until the companion
            // browser window appears; without it there is no intro.
            for (int tries = 0; tries < 50; tries++)
            {
                // Wait for the webbrowser to come up
                hwnd = FindWindow("Quadazo:SAMNDesktopForm", null);
                if (hwnd != IntPtr.Zero)
                    break;
                java.lang.Thread.sleep(100);
            }
            if (hwnd == IntPtr.Zero)
                return;

            // Give the window permission to take focus away from us
            AllowSetForegroundWindowByTargetAppWindow(hwnd);

            // Send the URL
            CopyData.Send(hwnd, 0, "serointro", 1000, false);
        }

        /// <summary>
        /// Callbacks are stored before the wait so the no-window branch can run the cancel callback
        /// at once. When the window is found, this returns right after sending the detour URL; the
        /// outcome arrives later through DetourDone or DetourCanceled.
        /// </summary>
        public static void HandleDetour(Detour detour, Action doneCallback, Action cancelCallback)
        {
            detourDoneCallback = doneCallback;
            detourCancelCallback = cancelCallback;

            IntPtr hwnd = IntPtr.Zero;

            // Waits up to 5 s, as OpenIntro does, for the companion browser window; without it
            // the detour can't be taken and counts as canceled.
            for (int tries = 0; tries < 50; tries++)
            {
                hwnd = FindWindow("Quadazo:SAMNDesktopForm", null);
                if (hwnd != IntPtr.Zero)
                    break;
                java.lang.Thread.sleep(100);
            }
            if (hwnd == IntPtr.Zero)
            {
                WorkingSound.Stop();
                DetourCanceled();
                return;
            }

            // Give the window permission to take focus away from us
            AllowSetForegroundWindowByTargetAppWindow(hwnd);

            // Send the URL
            CopyData.Send(hwnd, 0, detour.getDetourUrl(), 1000, false);

            WorkingSound.Stop(); // In case we started it for the Network Home.
        }

        /// <summary>
        /// Runs the stored done callback once, then clears it; the cancel callback stays set until
        /// DetourCanceled or the next HandleDetour.
        /// </summary>
        public static void DetourDone()
        {
            if (detourDoneCallback != null)
                detourDoneCallback();
            detourDoneCallback = null;
        }

        /// <summary>
        /// Counterpart of DetourDone for the cancel callback; with nothing stored it does nothing.
        /// </summary>
        public static void DetourCanceled()
        {
            if (detourCancelCallback != null)
                detourCancelCallback();
            detourCancelCallback = null;
        }

        /// <summary>
        /// Returns true only when the SAMNDesktopForm window existed and was sent the URL; on false
        /// the caller must open it some other way.
        /// </summary>
        public static bool OpenUrlInOldBrowser(string url)
        {
            IntPtr hwnd = FindWindow("Quadazo:SAMNDesktopForm", null);

            if (hwnd != IntPtr.Zero)
            {
                // Send the URL
                AllowSetForegroundWindowByTargetAppWindow(hwnd);
                CopyData.Send(hwnd, 0, url, 1000, false);
                WorkingSound.Stop(); // In case we started it for the Network Home.
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sharing needs both a share message and a share URL; the name isn't checked.
        /// </summary>
        public static bool CanShareItem(Link item)
        {
            return (item.getShareMessage() != null && item.getShareUrl() != null);
        }

        public static void ShareItem(Link item)
        {
            Share(item.getName(), item.getShareMessage(), item.getShareUrl());
        }

        /// <summary>
        /// Builds a JSON object and sends it with a "share:" prefix to the MasterIMForm window;
        /// e.g. ("Song", "Hear this", "u") gives share:{"name":"Song","message":"Hear
        /// this","url":"u"}. With no such window nothing is sent and the caller isn't told.
        /// </summary>
        public static void Share(string itemName, string message, string url)
        {
            // Create the cargo JSON object
            java.lang.StringBuilder jsonBuffer = new java.lang.StringBuilder();
            DefaultJsonWriter json = new DefaultJsonWriter(jsonBuffer);
            json.beginObject();
            json.name("name");
            json.value(itemName);
            json.name("message");
            json.value(message);
            json.name("url");
            json.value(url);
            json.endObject();
            json.close();
            string jsonStr = jsonBuffer.toString();

            IntPtr hwnd = FindWindow("Quadazo:MasterIMForm", null);

            if (hwnd != IntPtr.Zero)
            {
                AllowSetForegroundWindowByTargetAppWindow(hwnd);
                CopyData.Send(hwnd, 0, "share:" + jsonStr, 1000, false);
            }
        }
    }
}
