/*
 * Pause state for the reformat phase of the sequential activation state machine, shared through a
 * lazily created single instance. start resumes by reformatting the next image and returning to
 * the reformat state; stop completes the reformat and goes idle; pause, opFinished and
 * captureFinished do nothing, so completion notices arriving while paused are dropped.
 */
using com.ms.vjsharp.cor;
namespace lornevia.application.imaging.utilities.mprimagegenerator
{
	[JavaInterfaces("1;lornevia/application/imaging/utilities/mprimagegenerator/MPRSeqActState;")]
	public class MPRSeqActReformatPauseState : lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActState
	{
		private static lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatPauseState myself;
		
		private MPRSeqActReformatPauseState() : base()
		{
		}
		public static lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatPauseState instance()
		{
			if (lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatPauseState.myself == null)
			{
				lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatPauseState.myself = new MPRSeqActReformatPauseState();
			}
			return lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatPauseState.myself;
		}
		public virtual void start(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
			// Resuming calls reformatNextImage rather than continuing an earlier request, and the
			// current index is not advanced here.
			strategy.reformatNextImage();
			strategy.setState(lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatState.instance());
		}
		public virtual void pause(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
		}
		public virtual void stop(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
			// Unlike the capture state's stop, no stopCapture precedes reformatComplete.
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
