/*
 * Shared idle state of the sequential reformat-and-capture cycle. A start call prepares the
 * strategy for a new run and hands control to the reformat state, which later passes each image to
 * capture. Every other call is a no-op, so late completion callbacks that arrive after a stop land
 * here and are dropped.
 */
using com.ms.vjsharp.cor;
namespace lornevia.application.imaging.utilities.mprimagegenerator
{
	/// <summary>
	/// Not running: only start has an effect, and pause or stop while idle does nothing.
	/// </summary>
	[JavaInterfaces("1;lornevia/application/imaging/utilities/mprimagegenerator/MPRSeqActState;")]
	public class MPRSeqActIdleState : lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActState
	{
		/// <summary>
		/// Single shared instance, created on the first call to instance; the check and the
		/// creation are not synchronized.
		/// </summary>
		private static lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActIdleState myself;
		
		private MPRSeqActIdleState() : base()
		{
		}
		public static lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActIdleState instance()
		{
			if (lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActIdleState.myself == null)
			{
				lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActIdleState.myself = new MPRSeqActIdleState();
			}
			return lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActIdleState.myself;
		}
		public virtual void start(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
			// Order matters: the generator is started, the position reset and the render view
			// created before the first image is reformatted.
			strategy.imageGenerator().startReformat();
			strategy.reset();
			strategy.createRenderDataView();
			strategy.reformatNextImage();
			// The state changes only after reformatNextImage returns, so an opFinished raised
			// synchronously inside it reaches this idle state and is ignored.
			strategy.setState(lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatState.instance());
		}
		public virtual void pause(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
		}
		public virtual void stop(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
		}
		/// <summary>
		/// A completion that arrives after the run has ended is dropped here rather than restarting
		/// anything.
		/// </summary>
		public virtual void opFinished(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
		}
		public virtual void captureFinished(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
		}
	}
}
