namespace java.lang.@ref
{
	/// <summary>
	/// Holds a weak reference to an object. The referent may be garbage
	/// collected according to the weak references mechanism.
	/// </summary>
	public class  WeakReference:global::System.WeakReference
	{
		/// <summary>
		/// Constructs a new instance of this class referring to the specified object.
		/// </summary>
		/// <param name="referent">
		/// The object that the new weak reference refers to.
		/// </param>
		public WeakReference(object referent):base(referent)
		{
		}

		/// <summary>
		/// Returns the referent, or null once it has been collected.
		/// </summary>
		public virtual object get()
		{
			return Target;
		}
	}
}
