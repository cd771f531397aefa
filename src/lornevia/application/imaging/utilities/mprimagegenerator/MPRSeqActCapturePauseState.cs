/*
 * Pause state entered from capture in the sequential activation state machine; a single shared
 * instance is created on first request and returned thereafter. Only start and stop act: start
 * resumes capture and returns to the capture state, stop finishes the reformat and goes idle;
 * pause, opFinished and captureFinished are ignored.
 */
using com.ms.vjsharp.cor;
namespace lornevia.application.imaging.utilities.mprimagegenerator
{
	[JavaInterfaces("1;lornevia/application/imaging/utilities/mprimagegenerator/MPRSeqActState;")]
	public class MPRSeqActCapturePauseState : lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActState
	{
		private static lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCapturePauseState myself;
		
		private MPRSeqActCapturePauseState() : base()
		{
		}
		public static lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCapturePauseState instance()
		{
			if (lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCapturePauseState.myself == null)
			{
				lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCapturePauseState.myself = new MPRSeqActCapturePauseState();
			}
			return lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCapturePauseState.myself;
		}
		public virtual void start(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
			// startCapture runs before the state switch, so the capture state becomes current only
			// after capture has been restarted.
			strategy.startCapture();
			strategy.setState(lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCaptureState.instance());
		}
		public virtual void pause(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
		}
		public virtual void stop(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
			// Unlike the capture state's stop, no stopCapture is called here; entry through the
			// capture state's pause has already stopped capture.
			strategy.reformatComplete();
			strategy.setState(lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActIdleState.instance());
		}
		public virtual void opFinished(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
		}
		public virtual void captureFinished(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
		}
	}
}
