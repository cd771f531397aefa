/*
 * Declares a demographic evaluator that adds no behaviour of its own to the base evaluator.
 */
namespace lornevia.application.imaging.utilities
{
	using lornevia.imaging.activator;
	using lornevia.data;
	
	public class DateEvaluator : lornevia.imaging.activator.Demographic.BaseEvaluator
	{
		public DateEvaluator()
		{
		}
	}
}
