/*
 * Sends every request through the HttpClient with extra headers that carry the stored access token
 * and user agent, and keeps login state in the AccessTokenStore. logIn clears any existing session
 * and then sends a LoginRequest. On success, loginComplete stores the new token, notifies the
 * login listeners and calls the caller's listener. logOut notifies the logout listeners before it
 * removes the token. Both listener lists are plain ArrayLists that the inner class reads directly.
 */
namespace com.quadazo.apptoolkit.shared.webapi
{
using System.Runtime.CompilerServices;


public sealed class OAuthCapableApiClient : global::java.lang.Object, com.quadazo.apptoolkit.shared.webapi.ApiClient
{

private com.quadazo.apptoolkit.shared.http.client.HttpClient mHttpClient;

private string mUserAgent;

private com.quadazo.apptoolkit.shared.webapi.AccessTokenStore mAccessTokenStore;

private string mClientId;

private string mDeviceId;

private global::java.util.ArrayList mOnLoginListeners;

private global::java.util.ArrayList mOnLogoutListeners;

	/**
	 * Gets the headers we want to add to every request related to authorization/user status
	 */
	[MethodImpl(MethodImplOptions.NoInlining)]
public global::java.util.Map getExtraRequestHeaders()
{
			// The map is rebuilt on every call, so a token stored or removed takes effect on the
			// next request, for example "Authorization: Bearer abc" once the token abc is stored.
			global::java.util.Map map = new global::java.util.HashMap();
			if (this.mAccessTokenStore.exists()) {
				map.put("Authorization", new global::java.lang.StringBuilder().append("Bearer ").append(this.mAccessTokenStore.get()).toString());
			}
			// With a null user agent the header is left out entirely.
			if ((this.mUserAgent != null)) {
				map.put("User-Agent", this.mUserAgent);
			}
			return map;
		}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool isLoggedIn()
{
			// Being logged in means only that the store holds a token.
			return this.mAccessTokenStore.exists();
		}

[MethodImpl(MethodImplOptions.NoInlining)]
public void logOut()
{
			// Returning early means the logout listeners never fire when there is no token.
			if (!isLoggedIn()) {
				return;
			}
			global::java.util.Iterator it;
			// The listeners run before the token is removed, so isLoggedIn is still true inside
			// onLogout.
			for (it = this.mOnLogoutListeners.iterator(); it.hasNext(); ) {
				com.quadazo.apptoolkit.shared.webapi.ApiClient.OnLogoutListener listener;
				listener = (com.quadazo.apptoolkit.shared.webapi.ApiClient.OnLogoutListener) it.next();
				listener.onLogout(this);
			}
			this.mAccessTokenStore.remove();
		}

[MethodImpl(MethodImplOptions.NoInlining)]
public com.quadazo.apptoolkit.shared.util.Cancelable performRequest(com.quadazo.apptoolkit.shared.http.client.Request request)
{
			// The headers are computed when the request is sent, not when it is built.
			return this.mHttpClient.performRequest(request, getExtraRequestHeaders());
		}

[MethodImpl(MethodImplOptions.NoInlining)]
public OAuthCapableApiClient(com.quadazo.apptoolkit.shared.http.client.HttpClient httpClient, string userAgent, com.quadazo.apptoolkit.shared.webapi.AccessTokenStore accessTokenStore, string clientId, string deviceId){
			this.mOnLoginListeners = new global::java.util.ArrayList();
			this.mOnLogoutListeners = new global::java.util.ArrayList();
			this.mHttpClient = httpClient;
			this.mUserAgent = userAgent;
			this.mAccessTokenStore = accessTokenStore;
			this.mClientId = clientId;
			this.mDeviceId = deviceId;
		}

[MethodImpl(MethodImplOptions.NoInlining)]
public void addOnLoginListener(com.quadazo.apptoolkit.shared.webapi.ApiClient.OnLoginListener listener)
{
			// Duplicates are allowed, so a listener added twice is called twice. Each remove call
			// takes out only one occurrence.
			this.mOnLoginListeners.add(listener);
		}

[MethodImpl(MethodImplOptions.NoInlining)]
public void removeOnLoginListener(com.quadazo.apptoolkit.shared.webapi.ApiClient.OnLoginListener listener)
{
			this.mOnLoginListeners.remove(listener);
		}

	[MethodImpl(MethodImplOptions.NoInlining)]
public com.quadazo.apptoolkit.shared.util.Cancelable logIn(string username, string password, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener clientListener, com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener clientErrorListener)
{
			// The old session ends before the new credentials are sent. Its logout listeners fire
			// here, and a login that then fails leaves the client logged out.
			if (isLoggedIn()) {
				logOut();
			}
			com.quadazo.apptoolkit.shared.webapi.OAuthCapableApiClient.loginComplete loginListener = new com.quadazo.apptoolkit.shared.webapi.OAuthCapableApiClient.loginComplete(this, clientListener);
			// Since the client is now logged out, this request goes out without an Authorization
			// header.
			return performRequest(new com.quadazo.apptoolkit.shared.webapi.LoginRequest("https://secure.auth-service.example/oauth/token/", this.mClientId, this.mDeviceId, username, password, loginListener, clientErrorListener));
		}

[MethodImpl(MethodImplOptions.NoInlining)]
public void addOnLogoutListener(com.quadazo.apptoolkit.shared.webapi.ApiClient.OnLogoutListener listener)
{
			this.mOnLogoutListeners.add(listener);
		}

[MethodImpl(MethodImplOptions.NoInlining)]
public void removeOnLogoutListener(com.quadazo.apptoolkit.shared.webapi.ApiClient.OnLogoutListener listener)
{
			this.mOnLogoutListeners.remove(listener);
		}

		/// <summary>
		/// The success callback for logIn, which connects the LoginRequest result back to the
		/// owning client and to the caller's listener.
		/// </summary>
		internal class loginComplete : global::java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.Listener
		{

			internal com.quadazo.apptoolkit.shared.http.client.Response.Listener mClientListener;

			internal com.quadazo.apptoolkit.shared.webapi.OAuthCapableApiClient mApiClient;

	[MethodImpl(MethodImplOptions.NoInlining)]
public virtual void onResponse(com.quadazo.apptoolkit.shared.webapi.LoginResult response){
				// The token is stored before the listeners run, so they see isLoggedIn as true and
				// their own requests carry the new token.
				mApiClient.mAccessTokenStore.put(response.getAccessToken());
				global::java.util.Iterator it;
				for (it = mApiClient.mOnLoginListeners.iterator(); it.hasNext(); ) {
					com.quadazo.apptoolkit.shared.webapi.ApiClient.OnLoginListener listener;
					listener = (com.quadazo.apptoolkit.shared.webapi.ApiClient.OnLoginListener) it.next();
					listener.onLogin(mApiClient);
				}
				// The caller learns only that login succeeded, because it receives null instead of
				// the LoginResult.
				mClientListener.onResponse(null);
			}

[MethodImpl(MethodImplOptions.NoInlining)]
internal loginComplete(OAuthCapableApiClient apiClient, com.quadazo.apptoolkit.shared.http.client.Response.Listener clientListener){
				mApiClient = apiClient;
				mClientListener = clientListener;
			}

[MethodImpl(MethodImplOptions.NoInlining)]
public virtual void onResponse(object obj){onResponse((com.quadazo.apptoolkit.shared.webapi.LoginResult) obj);}
		}
}

}
