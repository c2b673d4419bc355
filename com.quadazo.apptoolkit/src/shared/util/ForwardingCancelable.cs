namespace com.quadazo.apptoolkit.shared.util
{
	/// <summary>
	/// Handed out before the work exists; forwards cancel() to the handle set last. A cancel that
	/// comes first cancels each handle as it is set.
	/// </summary>
	public sealed class ForwardingCancelable : java.lang.Object, Cancelable
	{
		private Cancelable mUnderlying;

		private bool mCanceled;

		public void setUnderlyingCancelable(Cancelable underlying)
		{
			mUnderlying = underlying;
			if (mCanceled)
			{
				underlying.cancel();
			}
		}

		public void cancel()
		{
			mCanceled = true;
			if (mUnderlying != null)
			{
				mUnderlying.cancel();
			}
		}
	}
}
