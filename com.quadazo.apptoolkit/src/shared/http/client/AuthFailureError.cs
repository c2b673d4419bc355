namespace com.quadazo.apptoolkit.shared.http.client
{
	/// <summary>
	/// Thrown by Request.getBodyBytes when the request cannot be authorized.
	/// </summary>
	[global::System.Serializable]
	public class AuthFailureError : HttpClientError
	{
	}
}
