/*
 * Active-capture state of the sequential activation state machine, held as a lazily created shared
 * instance. pause stops capture and parks in the capture pause state; stop stops capture,
 * completes the reformat and goes idle. When a capture finishes it advances the index and either
 * ends the run or starts reformatting the next image; start and opFinished do nothing.
 */
using com.ms.vjsharp.cor;
namespace lornevia.application.imaging.utilities.mprimagegenerator
{
	[JavaInterfaces("1;lornevia/application/imaging/utilities/mprimagegenerator/MPRSeqActState;")]
	public class MPRSeqActCaptureState : lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActState
	{
		private static lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCaptureState myself;
		
		private MPRSeqActCaptureState() : base()
		{
		}
		public static lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCaptureState instance()
		{
			if (lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCaptureState.myself == null)
			{
				lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCaptureState.myself = new MPRSeqActCaptureState();
			}
			return lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCaptureState.myself;
		}
		public virtual void start(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
		}
		public virtual void pause(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
			strategy.stopCapture();
			strategy.setState(lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCapturePauseState.instance());
		}
		public virtual void stop(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
			// Capture is stopped before reformatComplete, the same stopCapture step pause takes
			// before parking.
			strategy.stopCapture();
			strategy.reformatComplete();
			strategy.setState(lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActIdleState.instance());
		}
		public virtual void opFinished(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
		}
		public virtual void captureFinished(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
			// The index is advanced before the completion check, so processingComplete judges the
			// position after the image just captured.
			strategy.incrementCurrentIndex();
			
			if (strategy.processingComplete())
			{
				strategy.reformatComplete();
				strategy.setState(lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActIdleState.instance());
			}
			else
			{
				// Otherwise the next image's reformat is requested before switching to the
				// reformat state.
				strategy.reformatNextImage();
				strategy.setState(lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatState.instance());
			}
		}
	}
}
