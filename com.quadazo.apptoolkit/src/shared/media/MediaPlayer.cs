namespace com.quadazo.apptoolkit.shared.media
{
	/// <summary>
	/// Plays one media URL. Times are in milliseconds; events arrive on the main thread.
	/// </summary>
	public interface MediaPlayer
	{
		void setOnPreparedListener(MediaPlayer.OnPreparedListener listener);

		void setOnCompletionListener(MediaPlayer.OnCompletionListener listener);

		void setOnErrorListener(MediaPlayer.OnErrorListener listener);

		void prepareAsync();

		void start();

		void pause();

		void stop();

		void reset();

		void release();

		bool isPlaying();

		int getDuration();

		int getCurrentPosition();

		void seekTo(int msec);

		void setVolume(float volume);

		public interface OnPreparedListener
		{
			void onPrepared(MediaPlayer mp);
		}

		public interface OnCompletionListener
		{
			void onCompletion(MediaPlayer mp);
		}

		/// <summary>
		/// Returns true when handled; otherwise the player reports completion next.
		/// </summary>
		public interface OnErrorListener
		{
			bool onError(MediaPlayer mp, int what, int extra);
		}

		public interface OnBufferingUpdateListener
		{
			void onBufferingUpdate(MediaPlayer mp, int percent);
		}

		public interface OnSeekCompleteListener
		{
			void onSeekComplete(MediaPlayer mp);
		}
	}
}
