/*
 * Wraps an HTTP client so that a session is set up before requests are sent. The first request,
 * and the first one after the set-up flag is cleared, also sends a client authentication request.
 * If a stored token exists, a token login is sent as well, and only then the caller's own request.
 * Login stores the server's token in the token store, and logout removes it. Both notify the
 * registered listeners. A shared error parser for API requests tries two JSON error shapes before
 * falling back to the raw network error.
 */
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.json.exception;
using com.quadazo.apptoolkit.shared.json.stream;
using com.quadazo.apptoolkit.shared.util;
using IKVM.Attributes;
using IKVM.Runtime;
using System;
using System.Runtime.CompilerServices;

namespace com.quadazo.apptoolkit.shared.webapi
{
    /// <summary>
    /// Base for API requests whose failed responses may carry a JSON error body; subclasses inherit
    /// the error parsing below.
    /// </summary>
    [Signature("<T:Ljava/lang/Object;>Lcom/quadazo/apptoolkit/shared/http/client/Request<TT;>;")]
    public abstract class ApiRequest : com.quadazo.apptoolkit.shared.http.client.Request
    {
        [LineNumberTable(new byte[] { 159, 154, 107 }), MethodImpl(MethodImplOptions.NoInlining)]
        public ApiRequest(int method, string url, Response.ErrorListener listener) : base(method, url, listener)
        {
        }

        /// <summary>
        /// Turns a failed response into a richer error when possible: first as Detour, then as
        /// ApiError, else the original error unchanged.
        /// </summary>
        [LineNumberTable(new byte[] 
        {
            159, 159, 159, 22, 118, 110, 127, 0, 
            161, 118, 110, 127, 0, 161
        }), MethodImpl(MethodImplOptions.NoInlining)]
        public override HttpClientError parseNetworkError(HttpClientError error)
        {
            // All three checks must pass. The match is a plain substring test, so
            // "application/json; charset=utf-8" qualifies, while "text/html" or a missing header
            // skips parsing and returns the error as is.
            if (error.networkResponse != null && error.networkResponse.headers.get("Content-Type") != null && ((string)error.networkResponse.headers.get("Content-Type")).IndexOf("json") >= 0)
            {
                try
                {
                    NonBufferedJsonReader nonBufferedJsonReader;
                    NonBufferedJsonReader.initEscapes();
                    nonBufferedJsonReader = new NonBufferedJsonReader(error.networkResponse.getBodyString());
                    return Detour.fromJson(nonBufferedJsonReader, error.networkResponse);
                }
                catch (Exception ex)
                {
                    // Only Java exceptions lead to the ApiError attempt; any other exception is
                    // rethrown to the caller.
                    if (ByteCodeHelper.MapException<java.lang.Exception>(ex, ByteCodeHelper.MapFlags.Unused) == null)
                    {
                        throw;
                    }
                    // A new reader is built so this parse starts again from the beginning of the
                    // body rather than where the first attempt stopped.
                    try
                    {
                        NonBufferedJsonReader nonBufferedJsonReader;
                        NonBufferedJsonReader.initEscapes();
                        nonBufferedJsonReader = new NonBufferedJsonReader(error.networkResponse.getBodyString());
                        return ApiError.fromJson(nonBufferedJsonReader, error.networkResponse);
                    }
                    catch (Exception ex2)
                    {
                        // If this parse also fails with a Java exception, the method falls through
                        // and returns the unparsed error.
                        if (ByteCodeHelper.MapException<java.lang.Exception>(ex2, ByteCodeHelper.MapFlags.Unused) == null)
                        {
                            throw;
                        }
                    }
                }
            }
            return error;
        }
    }

    /// <summary>
    /// Keeps the session flag and two listener lists. All nested listener classes act on this
    /// instance's state through their mClient reference.
    /// </summary>
    public sealed class CookieSessionApiClient : java.lang.Object, ApiClient
    {
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private HttpClient mHttpClient;

        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private string mUserAgent;

        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private AccessTokenStore mAccessTokenStore;

        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private string mClientName;

        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private string mClientVersion;

        [Modifiers(Modifiers.Private | Modifiers.Final), Signature("Ljava/lang/Iterable<Ljava/lang/String;>;")]
        private java.lang.Iterable mClientCapabilities;

        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private string mDeviceId;

        /// <summary>
        /// Passed unchanged to every client authentication request this instance sends.
        /// </summary>
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private byte[] mClientAuthKey;

        /// <summary>
        /// ArrayList keeps duplicates and registration order, so a listener added twice is called
        /// twice, in the order added.
        /// </summary>
        [Modifiers(Modifiers.Private | Modifiers.Final), Signature("Ljava/util/ArrayList<Lcom/quadazo/apptoolkit/shared/webapi/ApiClient$OnLoginListener;>;")]
        private java.util.ArrayList mOnLoginListeners;

        [Modifiers(Modifiers.Private | Modifiers.Final), Signature("Ljava/util/ArrayList<Lcom/quadazo/apptoolkit/shared/webapi/ApiClient$OnLogoutListener;>;")]
        private java.util.ArrayList mOnLogoutListeners;

        /// <summary>
        /// True once session set-up has been sent. It is cleared by a set-up error, an error in a
        /// token login response, or logOut, and the next performRequest then sends set-up again.
        /// </summary>
        bool mSessionSetUpStarted = false;

        [LineNumberTable(new byte[] { 159, 177, 232, 59, 107, 107, 199, 103, 103, 103, 104, 104, 104, 104, 104 }), Signature("(Lcom/quadazo/apptoolkit/shared/http/client/HttpClient;Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/webapi/AccessTokenStore;Ljava/lang/String;Ljava/lang/String;Ljava/lang/Iterable<Ljava/lang/String;>;Ljava/lang/String;[B)V"), MethodImpl(MethodImplOptions.NoInlining)]
        public CookieSessionApiClient(HttpClient httpClient, string userAgent, AccessTokenStore accessTokenStore, string clientName, string clientVersion, java.lang.Iterable clientCapabilities, string deviceId, byte[] clientAuthKey)
        {
            this.mOnLoginListeners = new java.util.ArrayList();
            this.mOnLogoutListeners = new java.util.ArrayList();
            this.mHttpClient = httpClient;
            this.mUserAgent = userAgent;
            this.mAccessTokenStore = accessTokenStore;
            this.mClientName = clientName;
            this.mClientVersion = clientVersion;
            this.mClientCapabilities = clientCapabilities;
            this.mDeviceId = deviceId;
            this.mClientAuthKey = clientAuthKey;
        }

        /// <summary>
        /// Builds a new map on each call. When no user agent was given it is empty, so requests
        /// carry no extra headers.
        /// </summary>
        [LineNumberTable(new byte[] { 159, 190, 102, 104, 146 }), Signature("()Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;"), MethodImpl(MethodImplOptions.NoInlining)]
        public java.util.Map getExtraRequestHeaders()
        {
            java.util.HashMap hashMap = new java.util.HashMap();
            if (this.mUserAgent != null)
            {
                hashMap.put("User-Agent", this.mUserAgent);
            }
            return hashMap;
        }

        /// <summary>
        /// Every request made through this client passes here, so each one gets the same extra
        /// headers and may trigger session set-up first.
        /// </summary>
        [LineNumberTable(new byte[] { 7, 107, 103, 231, 70, 231, 69, 127, 29, 109, 231, 72, 191, 10 }), Signature("<T:Ljava/lang/Object;>(Lcom/quadazo/apptoolkit/shared/http/client/Request<TT;>;)Lcom/quadazo/apptoolkit/shared/util/Cancelable;"), MethodImpl(MethodImplOptions.NoInlining)]
        public Cancelable performRequest(Request request)
        {
            if (!this.mSessionSetUpStarted)
            {
                // The flag is set before anything is sent, so a call made while set-up is in
                // flight does not send set-up a second time.
                this.mSessionSetUpStarted = true;
                CookieSessionApiClient.SessionErrorListener sessionErrorListener = new CookieSessionApiClient.SessionErrorListener(this);
                CookieSessionApiClient.ClientAuthListener clientAuthListener = new CookieSessionApiClient.ClientAuthListener(this);
                // Both set-up requests share one error listener, so a failure in either clears the
                // flag.
                this.mHttpClient.performRequest(new CookieSessionClientAuthRequest("https://secure.sessionhost.example/client_auth", this.mClientName, this.mClientVersion, this.mClientCapabilities, this.mDeviceId, this.mClientAuthKey, clientAuthListener, sessionErrorListener), this.getExtraRequestHeaders());
                // The token login is sent only when a token is stored. With an empty store, only
                // client authentication precedes the caller's request.
                if (this.mAccessTokenStore.exists())
                {
                    CookieSessionApiClient.TokenLoginListener tokenLoginListener = new CookieSessionApiClient.TokenLoginListener(this);
                    this.mHttpClient.performRequest(new CookieSessionAuthTokenLoginRequest("https://secure.sessionhost.example/login.json", this.mAccessTokenStore.get(), tokenLoginListener, sessionErrorListener), this.getExtraRequestHeaders());
                }
            }
            // The caller's request is sent even if set-up has not finished or has failed. Its
            // Cancelable covers only this request, not the set-up requests.
            return this.mHttpClient.performRequest(request, this.getExtraRequestHeaders());
        }

        /// <summary>
        /// Reports only whether a token is stored locally, not whether the server session is valid.
        /// </summary>
        [LineNumberTable(88), MethodImpl(MethodImplOptions.NoInlining)]
        public bool isLoggedIn()
        {
            return this.mAccessTokenStore.exists();
        }

        /// <summary>
        /// Does nothing when no token is stored. Otherwise it notifies listeners, drops the token,
        /// tells the server, and clears the set-up flag.
        /// </summary>
        [LineNumberTable(new byte[] { 85, 104, 129, 127, 1, 103, 98, 107, 231, 69, 231, 69, 116, 103 }), MethodImpl(MethodImplOptions.NoInlining)]
        public void logOut()
        {
            if (!this.isLoggedIn())
            {
                return;
            }
            // Listeners run before the token is removed, so isLoggedIn still returns true inside
            // onLogout. Adding or removing logout listeners from inside the callback makes the
            // ArrayList iterator throw.
            java.util.Iterator iterator = this.mOnLogoutListeners.iterator();
            while (iterator.hasNext())
            {
                ApiClient.OnLogoutListener onLogoutListener;
                onLogoutListener = (ApiClient.OnLogoutListener)iterator.next();
                onLogoutListener.onLogout(this);
            }
            this.mAccessTokenStore.remove();
            CookieSessionApiClient.LogoutListener logoutListener = new CookieSessionApiClient.LogoutListener(this);
            CookieSessionApiClient.LogoutErrorListener logoutErrorListener = new CookieSessionApiClient.LogoutErrorListener(this);
            // Sent through performRequest, so it gets the extra headers. Its response and any
            // error are both ignored.
            this.performRequest(new VoidRequest(Request.Method.POST, "https://secure.sessionhost.example/logout", logoutListener, logoutErrorListener));
            // Cleared after the logout request is sent, so the next request sets up a new session.
            this.mSessionSetUpStarted = false;
        }

        [LineNumberTable(new byte[] { 43, 109 }), MethodImpl(MethodImplOptions.NoInlining)]
        public void addOnLoginListener(ApiClient.OnLoginListener listener)
        {
            this.mOnLoginListeners.add(listener);
        }

        /// <summary>
        /// ArrayList.remove drops only the first matching entry. A listener added twice stays
        /// registered once.
        /// </summary>
        [LineNumberTable(new byte[] { 48, 109 }), MethodImpl(MethodImplOptions.NoInlining)]
        public void removeOnLoginListener(ApiClient.OnLoginListener listener)
        {
            this.mOnLoginListeners.remove(listener);
        }

        /// <summary>
        /// Any existing session is logged out first, which notifies logout listeners before the new
        /// login is sent. The token is stored later by LoginListener, only on success.
        /// </summary>
        [LineNumberTable(new byte[] { 53, 104, 134, 234, 78 }), MethodImpl(MethodImplOptions.NoInlining)]
        public Cancelable logIn(string username, string password, Response.Listener clientListener, Response.ErrorListener clientErrorListener)
        {
            if (this.isLoggedIn())
            {
                this.logOut();
            }
            CookieSessionApiClient.LoginListener listener = new CookieSessionApiClient.LoginListener(this, clientErrorListener, clientListener);
            return this.performRequest(new CookieSessionUsernamePasswordLoginRequest("https://secure.sessionhost.example/login.json", username, password, listener, clientErrorListener));
        }

        [LineNumberTable(new byte[] { 75, 109 }), MethodImpl(MethodImplOptions.NoInlining)]
        public void addOnLogoutListener(ApiClient.OnLogoutListener listener)
        {
            this.mOnLogoutListeners.add(listener);
        }

        [LineNumberTable(new byte[] { 80, 109 }), MethodImpl(MethodImplOptions.NoInlining)]
        public void removeOnLogoutListener(ApiClient.OnLogoutListener listener)
        {
            this.mOnLogoutListeners.remove(listener);
        }

        /// <summary>
        /// Clears the set-up flag on failure, so the next performRequest sends client
        /// authentication and token login again.
        /// </summary>
        [SpecialName, EnclosingMethod(null, "performRequest", "(Lcom.quadazo.apptoolkit.shared.http.client.Request;)Lcom.quadazo.apptoolkit.shared.util.Cancelable;")]
        internal class SessionErrorListener : java.lang.Object, Response.ErrorListener
        {
            [Modifiers(Modifiers.Final | Modifiers.Synthetic)]
            internal CookieSessionApiClient mClient;
            [LineNumberTable(59), MethodImpl(MethodImplOptions.NoInlining)]
            internal SessionErrorListener(CookieSessionApiClient client)
            {
                this.mClient = client;
            }
            [LineNumberTable(new byte[] { 12, 109 }), MethodImpl(MethodImplOptions.NoInlining)]
            public void onErrorResponse(HttpClientError httpClientError)
            {
                this.mClient.mSessionSetUpStarted = false;
            }
        }

        /// <summary>
        /// Client authentication success needs no handling, so the result is ignored.
        /// </summary>
        internal class ClientAuthListener : java.lang.Object, Response.Listener
        {
            [Modifiers(Modifiers.Final | Modifiers.Synthetic)]
            internal CookieSessionApiClient mClient;

            [LineNumberTable(65), MethodImpl(MethodImplOptions.NoInlining)]
            internal ClientAuthListener(CookieSessionApiClient client)
            {
                this.mClient = client;
            }
            public void onResponse(object x0)
            {
                this.onResponse((java.lang.Void)x0);
            }

            public void onResponse(java.lang.Void result)
            {
            }
        }

        internal class TokenLoginListener : java.lang.Object, Response.Listener
        {
            [Modifiers(Modifiers.Final | Modifiers.Synthetic)]
            internal CookieSessionApiClient mClient;

            [LineNumberTable(72), MethodImpl(MethodImplOptions.NoInlining)]
            internal TokenLoginListener(CookieSessionApiClient client)
            {
                this.mClient = client;
            }
            /// <summary>
            /// When the result has no error, nothing changes and the stored token is kept.
            /// </summary>
            [LineNumberTable(new byte[] { 25, 104, 141 }), MethodImpl(MethodImplOptions.NoInlining)]
            public void onResponse(CookieSessionLoginResult response)
            {
                // The server can answer a token login with an error inside a successful response,
                // e.g. for an expired token. The client then logs out, dropping the token, and the
                // next request redoes set-up without it.
                if (response.getError() != null)
                {
                    this.mClient.logOut();
                    this.mClient.mSessionSetUpStarted = false;
                }
            }

            public void onResponse(object x0)
            {
                this.onResponse((CookieSessionLoginResult)x0);
            }
        }

        internal class LoginListener : java.lang.Object, Response.Listener
        {
            [Modifiers(Modifiers.Final | Modifiers.Synthetic)]
            internal CookieSessionApiClient mClient;

            [Modifiers(Modifiers.Final | Modifiers.Synthetic)]
            internal Response.ErrorListener mErrorListener;

            [Modifiers(Modifiers.Final | Modifiers.Synthetic)]
            internal Response.Listener mListener;

            [LineNumberTable(106), MethodImpl(MethodImplOptions.NoInlining)]
            internal LoginListener(CookieSessionApiClient client, Response.ErrorListener errorListener, Response.Listener listener)
            {
                this.mClient = client;
                this.mErrorListener = errorListener;
                this.mListener = listener;
            }

            /// <summary>
            /// Errors arrive inside a successful response. Such an error is wrapped in an ApiError
            /// for the caller's error listener, with no token stored and no login listeners called.
            /// </summary>
            [LineNumberTable(new byte[] { 59, 104, 123, 129, 118, 127, 6, 108, 98, 110 }), MethodImpl(MethodImplOptions.NoInlining)]
            public void onResponse(CookieSessionLoginResult response)
            {
                if (response.getError() != null)
                {
                    this.mErrorListener.onErrorResponse(new ApiError(response.getError(), null, null, null));
                    return;
                }
                // The token is stored before listeners run, so isLoggedIn is already true inside
                // onLogin and the caller's callback.
                this.mClient.mAccessTokenStore.put(response.getAuthToken());
                java.util.Iterator iterator = this.mClient.mOnLoginListeners.iterator();
                while (iterator.hasNext())
                {
                    ApiClient.OnLoginListener onLoginListener;
                    onLoginListener = (ApiClient.OnLoginListener)iterator.next();
                    onLoginListener.onLogin(this.mClient);
                }
                // The caller is told only that login succeeded. The result object is not passed
                // on.
                this.mListener.onResponse(null);
            }

            public void onResponse(object x0)
            {
                this.onResponse((CookieSessionLoginResult)x0);
            }
        }

        /// <summary>
        /// The logout response is not used; logOut has already removed the token locally.
        /// </summary>
        internal class LogoutListener : java.lang.Object, Response.Listener
        {
            [Modifiers(Modifiers.Final | Modifiers.Synthetic)]
            internal CookieSessionApiClient mClient;

            [LineNumberTable(142), MethodImpl(MethodImplOptions.NoInlining)]
            internal LogoutListener(CookieSessionApiClient client)
            {
                this.mClient = client;
            }
            public void onResponse(object x0)
            {
                this.onResponse((java.lang.Void)x0);
            }

            public void onResponse(java.lang.Void result)
            {
            }
        }

        /// <summary>
        /// Logout failures are ignored, so a failed server logout still leaves the client logged
        /// out locally.
        /// </summary>
        internal class LogoutErrorListener : java.lang.Object, Response.ErrorListener
        {
            [Modifiers(Modifiers.Final | Modifiers.Synthetic)]
            internal CookieSessionApiClient mClient;

            [LineNumberTable(147), MethodImpl(MethodImplOptions.NoInlining)]
            internal LogoutErrorListener(CookieSessionApiClient client)
            {
                this.mClient = client;
            }
            public void onErrorResponse(HttpClientError error)
            {
            }
        }
    }
}
