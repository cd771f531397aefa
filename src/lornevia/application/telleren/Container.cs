/*
 * Builds a product container from Telleren's java.lang.Class handle and a fixed string.
 */
using lornevia.application.plugin;

namespace lornevia.application.telleren
{
	public class Container : ProductContainer
	{
		public Container() : base(java.lang.Class.FromType(typeof(Telleren)), "Talvetro I-Response™ CS")
		{
		}
	}
}
