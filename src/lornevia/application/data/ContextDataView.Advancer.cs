/*
 * Callback pair that a ContextDataView uses to hand pacing of a load to an outside driver.
 */
namespace lornevia.application.data
{
	public partial class ContextDataView
	{
		public interface Advancer
		{
			void start(ContextDataView source);
			
			void end(ContextDataView source);
		}
	}
}
