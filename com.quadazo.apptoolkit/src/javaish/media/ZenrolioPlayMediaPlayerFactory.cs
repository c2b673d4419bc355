namespace com.quadazo.apptoolkit.javaish.media
{
    /// <summary>
    /// Builds one player per URL, all sharing the executor given at construction; the key
    /// registration methods act on static state of ZenrolioPlayMediaPlayer, so keys are shared by
    /// every player.
    /// </summary>
    public sealed class ZenrolioPlayMediaPlayerFactory : java.lang.Object, com.quadazo.apptoolkit.shared.media.MediaPlayerFactory
    {
        private readonly java.util.concurrent.Executor mMainThreadExecutor;

        public ZenrolioPlayMediaPlayerFactory(java.util.concurrent.Executor mainThreadExecutor)
        {
            this.mMainThreadExecutor = mainThreadExecutor;
        }

        public com.quadazo.apptoolkit.shared.media.MediaPlayer newMediaPlayer(string url)
        {
            ZenrolioPlayMediaPlayer p = new ZenrolioPlayMediaPlayer(this.mMainThreadExecutor);
            try
            {
                p.setDataSource(url);
                return p;
            }
            catch (java.io.IOException x)
            {
                x.printStackTrace();
                // A failed setDataSource leaves no player returned; callers see an unchecked
                // RuntimeException wrapping the IOException.
                throw new java.lang.RuntimeException(x);
            }
        }

        public void addUserKeyEncryptedDer(string name, string deviceKeyName, byte[] encryptedDer)
        {
            // Registers a user key under name, encrypted with the device key named deviceKeyName.
            ZenrolioPlayMediaPlayer.addUserKeyEncryptedDER(name, deviceKeyName, encryptedDer);
        }

        public void addContentKeyEncrypted(string name, string userKeyName, byte[] encrypted)
        {
            // Registers a content key under name, encrypted with the user key named userKeyName.
            ZenrolioPlayMediaPlayer.addContentKeyEncrypted(name, userKeyName, encrypted);
        }
    }
}
