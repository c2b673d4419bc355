// Stand-in for the Java class library: java.lang.ref.Reference, WeakReference
namespace java.lang.@ref
{
	public abstract class Reference : Object
	{
		public abstract object get();
	}

	/// <summary>
	/// Unlike Java's WeakReference, this stub has no clear() and no reference queue.
	/// </summary>
	public class WeakReference : Reference
	{
		private readonly global::System.WeakReference referent;

		public WeakReference(object referent)
		{
			this.referent = new global::System.WeakReference(referent);
		}

		public override object get()
		{
			return referent.Target;
		}
	}
}
