using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.util;

namespace com.quadazo.apptoolkit.shared.webapi
{
	/// <summary>
	/// The web service as the app sees it: requests carry the client's extra headers, and the
	/// login state is the stored access token.
	/// </summary>
	public interface ApiClient
	{
		Cancelable performRequest(Request request);

		bool isLoggedIn();

		/// <summary>
		/// On success the token is stored, login listeners run, then listener gets null.
		/// </summary>
		Cancelable logIn(string username, string password, Response.Listener listener, Response.ErrorListener errorListener);

		java.util.Map getExtraRequestHeaders();

		void addOnLogoutListener(ApiClient.OnLogoutListener listener);

		public interface OnLoginListener
		{
			void onLogin(ApiClient client);
		}

		public interface OnLogoutListener
		{
			void onLogout(ApiClient client);
		}
	}
}
