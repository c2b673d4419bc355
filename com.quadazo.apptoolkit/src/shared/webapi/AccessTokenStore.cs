namespace com.quadazo.apptoolkit.shared.webapi
{
	/// <summary>
	/// Keeps the access token across launches; put(null) is the same as remove().
	/// </summary>
	public interface AccessTokenStore
	{
		bool exists();

		string get();

		void put(string token);

		void remove();
	}
}
