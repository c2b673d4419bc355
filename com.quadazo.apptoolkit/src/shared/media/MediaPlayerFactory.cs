namespace com.quadazo.apptoolkit.shared.media
{
	/// <summary>
	/// Makes players and registers the DRM keys they need before a protected URL is played.
	/// </summary>
	public interface MediaPlayerFactory
	{
		MediaPlayer newMediaPlayer(string url);

		void addUserKeyEncryptedDer(string name, string deviceKeyName, byte[] encryptedDer);

		void addContentKeyEncrypted(string name, string userKeyName, byte[] encrypted);
	}
}
