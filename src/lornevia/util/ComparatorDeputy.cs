using lornevia.core;


namespace lornevia.util
{
	/// <summary>
	/// A deputy for an associated handler that implements the Compartor interface.
	/// </summary>
	public class ComparatorDeputy : AbstractEventDeputy, java.util.Comparator 
	{
		public ComparatorDeputy(ComparatorHandler handler) : base(handler) 
		{
		}
		
		/// <summary>
		/// Returns the result of the ComparatorHandler without changing it.
		/// </summary>
		public int compare(object o1, object o2) 
		{
			return ((ComparatorHandler) handler).Invoke(o1, o2);
		}
	}
}
