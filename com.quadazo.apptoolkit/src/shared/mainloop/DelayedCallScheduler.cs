namespace com.quadazo.apptoolkit.shared.mainloop
{
	public interface DelayedCallScheduler
	{
		/// <summary>
		/// Runs r on the main loop after delayMs; never before this returns, even with 0. The
		/// returned handle stops a run that has not happened yet.
		/// </summary>
		com.quadazo.apptoolkit.shared.util.Cancelable callAfterDelay(int delayMs, java.lang.Runnable r);
	}
}
