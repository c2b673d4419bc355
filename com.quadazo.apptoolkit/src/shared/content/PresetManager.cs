/*
 * Keeps preset links in a local store and, while the API client reports a logged-in session,
 * mirrors changes to a remote presets service. add always writes locally and then posts the link
 * remotely; when that post succeeds the local copy is dropped, so the local store holds links not
 * yet on the server. remove deletes locally and sends a remote delete, check answers from the
 * local store first and otherwise fetches the remote list, and migrateLocalToRemote pushes every
 * local link up. Each remote call is asynchronous and reports back through a small listener object
 * that holds this manager.
 */
namespace com.quadazo.apptoolkit.shared.content {
    using System;
    
    
    public sealed class PresetManager : java.lang.Object {
        
        /// <summary>
        /// Performs every network request, and its isLoggedIn result decides whether any remote
        /// operation runs.
        /// </summary>
        [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Private | IKVM.Attributes.Modifiers.Final)]
        private com.quadazo.apptoolkit.shared.webapi.ApiClient mApiClient;
        
        /// <summary>
        /// Local holding store; entries are added by add and removed by remove or by a successful
        /// remote add.
        /// </summary>
        [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Private | IKVM.Attributes.Modifiers.Final)]
        private PresetStore mLocalStore;
        
        /// <summary>
        /// Endpoint for PresetDeleteRequest; the link's URL travels as a parameter, not as part of
        /// this path.
        /// </summary>
        private const string REMOTE_PRESET_DELETE_URL = "https://secure.presets.example/content/api/presets/delete/";
        
        /// <summary>
        /// Used both as the target for adding presets and as the list that check fetches.
        /// </summary>
        private const string REMOTE_PRESETS_URL = "https://secure.presets.example/content/api/presets/";
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.Signature("()Ljava/lang/Iterable<Lcom/quadazo/apptoolkit/shared/content/Link;>;")]
        [IKVM.Attributes.LineNumberTable(30)]
        public java.lang.Iterable getAllLocalLinks() {
            // Returns only links still held locally, so a link whose remote add has succeeded is
            // no longer included.
            return this.mLocalStore.getAllLinks();
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.LineNumberTable(25)]
        public bool isRemoteAvailable() {
            // Remote work is gated only on the login state; no network check is made here.
            return this.mApiClient.isLoggedIn();
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.LineNumberTable(new byte[] {
                159, 177, 104, 130})]
        public string getRemotePresetsUrl() {
            // While logged out, callers get null instead of the URL and must handle that.
            if (!this.isRemoteAvailable()) {
                return null;
            }
            return REMOTE_PRESETS_URL;
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.LineNumberTable(new byte[] {
                19, 110, 140, 104, 129, 231, 69, 231, 69, 126})]
        public void remove(com.quadazo.apptoolkit.shared.content.Link link) {
            // The has check guards only the local removal; a link absent locally still goes on to
            // the remote delete below.
            if (this.mLocalStore.has(link)) {
                this.mLocalStore.remove(link);
            }
            // When logged out the removal is local only, and nothing is queued for later.
            if (!this.isRemoteAvailable()) {
                return;
            }
            com.quadazo.apptoolkit.shared.content.PresetManager.DeleteSuccessListener listener = new com.quadazo.apptoolkit.shared.content.PresetManager.DeleteSuccessListener(this);
            com.quadazo.apptoolkit.shared.content.PresetManager.DeleteErrorListener errorListener = new com.quadazo.apptoolkit.shared.content.PresetManager.DeleteErrorListener(this);
            // Both listeners ignore their result, so a failed remote delete is not retried and the
            // caller is not told; the local removal above stands either way.
            this.mApiClient.performRequest(new com.quadazo.apptoolkit.shared.content.PresetDeleteRequest(REMOTE_PRESET_DELETE_URL, link.getUrl(), listener, errorListener));
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.LineNumberTable(new byte[] {
                39, 104, 129, 127, 6, 103, 98})]
        public void migrateLocalToRemote() {
            // Nothing happens while logged out; the local links stay until a later call.
            if (!this.isRemoteAvailable()) {
                return;
            }
            // Sends each local link through addRemote, one request per link; each success then
            // removes that link from the local store.
            java.util.Iterator iterator = this.mLocalStore.getAllLinks().iterator();
            while (true) {
                if (!iterator.hasNext()) {
                    break;
                }
                com.quadazo.apptoolkit.shared.content.Link link = ((com.quadazo.apptoolkit.shared.content.Link)iterator.next());
                this.addRemote(link);
            }
        }
        
        [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Static | IKVM.Attributes.Modifiers.Synthetic)]
        [IKVM.Attributes.LineNumberTable(11)]
        internal static PresetStore getLocalStore(com.quadazo.apptoolkit.shared.content.PresetManager manager) {
            // Static accessor through which the nested listeners reach the private local store of
            // the manager they hold.
            return manager.mLocalStore;
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.LineNumberTable(new byte[] {
                1, 232, 72, 231, 69, 127, 5})]
        private void addRemote(com.quadazo.apptoolkit.shared.content.Link link) {
            // The success listener keeps the link so that it can remove exactly that link locally
            // once the server accepts it.
            com.quadazo.apptoolkit.shared.content.PresetManager.AddSuccessListener listener = new com.quadazo.apptoolkit.shared.content.PresetManager.AddSuccessListener(this, link);
            com.quadazo.apptoolkit.shared.content.PresetManager.AddErrorListener errorListener = new com.quadazo.apptoolkit.shared.content.PresetManager.AddErrorListener(this);
            // The request carries the link's name and URL; the error listener does nothing, so on
            // failure the link simply remains in the local store.
            this.mApiClient.performRequest(new com.quadazo.apptoolkit.shared.content.PresetAddRequest(REMOTE_PRESETS_URL, link.getName(), link.getUrl(), listener, errorListener));
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.LineNumberTable(new byte[] {
                159, 161, 104, 103, 103})]
        public PresetManager(com.quadazo.apptoolkit.shared.webapi.ApiClient apiClient, PresetStore localStore) {
            // Neither argument is checked; a null surfaces later as an exception in the first
            // method that uses it.
            this.mApiClient = apiClient;
            this.mLocalStore = localStore;
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.LineNumberTable(new byte[] {
                159, 185, 108, 104, 129, 105})]
        public void add(com.quadazo.apptoolkit.shared.content.Link link) {
            // The link is stored locally first, even when logged in, so it is kept if the remote
            // add fails or never runs.
            this.mLocalStore.add(link);
            if (!this.isRemoteAvailable()) {
                return;
            }
            // On success AddSuccessListener removes the link from the local store again, leaving
            // it only on the server.
            this.addRemote(link);
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.LineNumberTable(new byte[] {
                54, 110, 105, 129, 104, 105, 129, 233, 77, 232, 70, 112, 
                124})]
        public void check(Link link, com.quadazo.apptoolkit.shared.content.PresetManager.CheckCallback callback) {
            // A local hit answers true at once, synchronously, without any request.
            if (this.mLocalStore.has(link)) {
                callback.onPresetCheckResult(true);
                return;
            }
            if (!this.isRemoteAvailable()) {
                // Logged out and not stored locally gives false synchronously; on the remote path
                // the callback fires later from a listener.
                callback.onPresetCheckResult(false);
                return;
            }
            com.quadazo.apptoolkit.shared.content.PresetManager.CheckSuccessListener listener = new com.quadazo.apptoolkit.shared.content.PresetManager.CheckSuccessListener(this, link, callback);
            com.quadazo.apptoolkit.shared.content.PresetManager.CheckErrorListener errorListener = new com.quadazo.apptoolkit.shared.content.PresetManager.CheckErrorListener(this, callback);
            // A throwaway Link pointing at the remote list gives ContentRequest the link it takes;
            // the two nulls pass no extra values.
            com.quadazo.apptoolkit.shared.content.Link presetsLink = new com.quadazo.apptoolkit.shared.content.Link("Presets", REMOTE_PRESETS_URL);
            // The fetched result is expected to be a LinkList, which CheckSuccessListener casts
            // and scans.
            this.mApiClient.performRequest(new com.quadazo.apptoolkit.shared.content.ContentRequest(presetsLink, presetsLink.getUrl(), null, null, listener, errorListener));
        }
        
        /// <summary>
        /// Success handler for addRemote: once the server accepts the link, it deletes the same
        /// link from the local store so it is not kept in both places.
        /// </summary>
        [IKVM.Attributes.Signature("Ljava/lang/Object;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Vo" +
            "id;>;")]
        [IKVM.Attributes.EnclosingMethod(null, "addRemote", "(Lcom.quadazo.apptoolkit.shared.content.Link;)V")]
        internal class AddSuccessListener : java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.Listener {
            
            [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Synthetic)]
            internal Link link;
            
            [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Synthetic)]
            internal PresetManager manager;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [IKVM.Attributes.LineNumberTable(new byte[] {
                    4, 120, 152})]
            public virtual void onResponse(java.lang.Void response) {
                // The has check keeps this harmless if the link was already removed locally, for
                // example by remove while the request was pending.
                if (PresetManager.getLocalStore(this.manager).has(this.link)) {
                    PresetManager.getLocalStore(this.manager).remove(this.link);
                }
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [IKVM.Attributes.LineNumberTable(51)]
            internal AddSuccessListener(PresetManager manager, Link link) {
                this.manager = manager;
                this.link = link;
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Bridge | 
                IKVM.Attributes.Modifiers.Synthetic)]
            [IKVM.Attributes.LineNumberTable(51)]
            public virtual void onResponse(object response) {
                // Object-typed overload used by the request; it casts and forwards to the Void
                // overload.
                this.onResponse(((java.lang.Void)response));
            }
        }
        
        /// <summary>
        /// Error handler for addRemote; it keeps the manager reference but takes no action, so a
        /// failed add leaves the link stored locally, where a later migrateLocalToRemote picks it
        /// up again.
        /// </summary>
        [IKVM.Attributes.EnclosingMethod(null, "addRemote", "(Lcom.quadazo.apptoolkit.shared.content.Link;)V")]
        internal class AddErrorListener : java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener {
            
            [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Synthetic)]
            internal PresetManager manager;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [IKVM.Attributes.LineNumberTable(59)]
            internal AddErrorListener(PresetManager manager) {
                this.manager = manager;
            }

            public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError error) {
            }
        }
        
        /// <summary>
        /// Success handler for remove's delete request; the local entry was already removed before
        /// sending, so nothing is left to do.
        /// </summary>
        [IKVM.Attributes.Signature("Ljava/lang/Object;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Vo" +
            "id;>;")]
        [IKVM.Attributes.EnclosingMethod(null, "remove", "(Lcom.quadazo.apptoolkit.shared.content.Link;)V")]
        internal class DeleteSuccessListener : java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.Listener {
            
            [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Synthetic)]
            internal PresetManager manager;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [IKVM.Attributes.LineNumberTable(75)]
            internal DeleteSuccessListener(PresetManager manager) {
                this.manager = manager;
            }

            public virtual void onResponse(java.lang.Void response) {
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Bridge | 
                IKVM.Attributes.Modifiers.Synthetic)]
            [IKVM.Attributes.LineNumberTable(75)]
            public virtual void onResponse(object response) {
                this.onResponse(((java.lang.Void)response));
            }
        }

        /// <summary>
        /// Error handler for the delete request; it takes no action and the caller is not informed.
        /// </summary>
        [IKVM.Attributes.EnclosingMethod(null, "remove", "(Lcom.quadazo.apptoolkit.shared.content.Link;)V")]
        internal class DeleteErrorListener : java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener {
            
            [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Synthetic)]
            internal PresetManager manager;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [IKVM.Attributes.LineNumberTable(80)]
            internal DeleteErrorListener(PresetManager manager) {
                this.manager = manager;
            }

            public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError error) {
            }
        }
        
        /// <summary>
        /// Completion handler for check's fetch of the remote list; it holds the link being looked
        /// for and the caller's callback.
        /// </summary>
        [IKVM.Attributes.Signature("Ljava/lang/Object;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Ob" +
            "ject;>;")]
        [IKVM.Attributes.EnclosingMethod(null, "check", "(Lcom.quadazo.apptoolkit.shared.content.Link;Lcom.quadazo.apptoolkit.shared.content.Pre" +
            "setManager$CheckCallback;)V")]
        internal class CheckSuccessListener : java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.Listener {
            
            [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Synthetic)]
            internal Link link;
            
            [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Synthetic)]
            internal com.quadazo.apptoolkit.shared.content.PresetManager.CheckCallback callback;
            
            [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Synthetic)]
            internal PresetManager manager;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [IKVM.Attributes.LineNumberTable(112)]
            internal CheckSuccessListener(PresetManager manager, Link link, com.quadazo.apptoolkit.shared.content.PresetManager.CheckCallback callback) {
                this.manager = manager;
                this.link = link;
                this.callback = callback;
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [IKVM.Attributes.LineNumberTable(new byte[] {
                    65, 103, 127, 4, 127, 38, 110, 129, 101, 110})]
            public virtual void onResponse(object response) {
                // The cast assumes ContentRequest produced a LinkList; any other result type fails
                // here with a cast exception.
                com.quadazo.apptoolkit.shared.content.LinkList list = ((com.quadazo.apptoolkit.shared.content.LinkList)response);
                java.util.Iterator iterator = list.getItems().iterator();
                while (true) {
                    if (!iterator.hasNext()) {
                        break;
                    }
                    com.quadazo.apptoolkit.shared.content.Link item = ((com.quadazo.apptoolkit.shared.content.Link)iterator.next());
                    // A match is equal URLs, or equal playlist URLs when both sides have one.
                    // Example: item URL a, link URL b, both playlist URLs p gives true; if the
                    // link's playlist URL is null only the plain URLs are compared, so the result
                    // is false.
                    if (java.lang.String.instancehelper_equals(item.getUrl(), this.link.getUrl()) || item.getPlaylistUrl() != null && this.link.getPlaylistUrl() != null && java.lang.String.instancehelper_equals(item.getPlaylistUrl(), this.link.getPlaylistUrl())) {
                        // Returns at the first match so that the callback fires only once.
                        this.callback.onPresetCheckResult(true);
                        return;
                    }
                }
                // Reached for an empty list or when no item matched.
                this.callback.onPresetCheckResult(false);
            }
        }
        
        /// <summary>
        /// Turns any failure of the list request into a negative answer.
        /// </summary>
        [IKVM.Attributes.EnclosingMethod(null, "check", "(Lcom.quadazo.apptoolkit.shared.content.Link;Lcom.quadazo.apptoolkit.shared.content.Pre" +
            "setManager$CheckCallback;)V")]
        internal class CheckErrorListener : java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener {
            
            [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Synthetic)]
            internal com.quadazo.apptoolkit.shared.content.PresetManager.CheckCallback callback;
            
            [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Synthetic)]
            internal PresetManager manager;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [IKVM.Attributes.LineNumberTable(125)]
            internal CheckErrorListener(PresetManager manager, com.quadazo.apptoolkit.shared.content.PresetManager.CheckCallback callback) {
                this.manager = manager;
                this.callback = callback;
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [IKVM.Attributes.LineNumberTable(new byte[] {
                    78, 110})]
            public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError error) {
                // A network error is reported the same way as not found, so callers cannot tell
                // the two apart.
                this.callback.onPresetCheckResult(false);
            }
        }
        
        /// <summary>
        /// Receives check's answer, either synchronously inside check or later from the request
        /// listeners; each path through check ends in one call.
        /// </summary>
        public interface CheckCallback {
            
            void onPresetCheckResult(bool hasPreset);
        }
    }
}
