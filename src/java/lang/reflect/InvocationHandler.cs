namespace java.lang.reflect
{
    using System = global::System;

	/// <summary> InvocationHandler is the interface implemented by the <i>invocation
	/// handler</i> of a proxy instance.
	/// </summary>
	public interface InvocationHandler
	{
		/// <summary> Dispatch an invocation of proxy.method(args) from
		/// within that instance.
		/// 
		/// </summary>
		/// <param name="method">represents the interface method that was invoked.
		/// </param>
		/// <param name="proxy">is the proxy instance.  It is never null.</param>
		/// <param name="args">is an array of objects containing the
		/// values of the arguments passed in the method invocation of the
		/// proxy instance, or null if the interface method has no arguments.
		/// </param>
		/// <returns> the value to return from the method invocation
		/// on the proxy instance.
		/// 
		/// </returns>
		global::System.Object invoke(global::System.Object proxy, Method method, global::System.Object[] args);
	}
}
