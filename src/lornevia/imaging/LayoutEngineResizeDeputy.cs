/*
 * Adapts a LayoutEngineResizeHandler to the LayoutEngine.Resizer interface: the handler is passed
 * to the AbstractEventDeputy base, and each resize call invokes it with the engine, cell and
 * bounds unchanged.
 */
using Debug = System.Diagnostics.Debug;
using lornevia.imaging;
using java.awt;
using com.ms.vjsharp.cor;
using lornevia.util;

namespace lornevia.imaging
{
	[JavaInterfaces("1;lornevia/imaging/LayoutEngine+Resizer;")]
	public class LayoutEngineResizeDeputy : AbstractEventDeputy, LayoutEngine.Resizer
	{
		////////////////
		#region Constructors
		////////////////

		public LayoutEngineResizeDeputy(LayoutEngineResizeHandler handler) : base(handler)
		{
		}

		#endregion

		////////////////
		#region Public Methods
		////////////////

		public virtual void resize(LayoutEngine engine, string cell, Rectangle bounds)
		{
			((LayoutEngineResizeHandler)(object)this.handler).Invoke(engine, cell, bounds);
		}
		#endregion
	}

}
