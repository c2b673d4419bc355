namespace com.quadazo.apptoolkit.shared.util
{
	/// <summary>
	/// A handle on pending work; after cancel() the work calls no listener.
	/// </summary>
	public interface Cancelable
	{
		void cancel();
	}
}
