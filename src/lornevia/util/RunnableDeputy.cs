using lornevia.core;


namespace lornevia.util
{
	/// <summary>
	/// A deputy for an associated handler that implements the Runnable interface.
	/// </summary>
	public class RunnableDeputy : AbstractEventDeputy, java.lang.Runnable 
	{
		/// <summary>
		/// Stores the RunnableHandler that run() later calls.
		/// </summary>
		public RunnableDeputy(RunnableHandler handler) : base(handler) 
		{
		}
		
		public void run() 
		{
			((RunnableHandler) handler).Invoke();
		}
	}
}
