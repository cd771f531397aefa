/*
 * Shared state for the phase in which the current image is being reformatted. When opFinished
 * arrives, capture of that image starts and the capture state takes over. Pause stops the render
 * and waits in the reformat-pause state, and stop stops the render, completes the reformat and
 * returns to idle. Start and captureFinished are ignored.
 */
using com.ms.vjsharp.cor;
namespace lornevia.application.imaging.utilities.mprimagegenerator
{
	/// <summary>
	/// Reformatting the current image: a finished operation starts capture of that image.
	/// </summary>
	[JavaInterfaces("1;lornevia/application/imaging/utilities/mprimagegenerator/MPRSeqActState;")]
	public class MPRSeqActReformatState : lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActState
	{
		/// <summary>
		/// Lazily created shared instance; the check and the creation are not synchronized.
		/// </summary>
		private static lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatState myself;
		
		private MPRSeqActReformatState() : base()
		{
		}
		public static lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatState instance()
		{
			if (lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatState.myself == null)
			{
				lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatState.myself = new MPRSeqActReformatState();
			}
			return lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatState.myself;
		}
		/// <summary>
		/// Ignored, since a run is already under way in this state.
		/// </summary>
		public virtual void start(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
		}
		public virtual void pause(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
			// The render is stopped before switching, so no opFinished arrives while paused.
			strategy.stopRender();
			strategy.setState(lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActReformatPauseState.instance());
		}
		public virtual void stop(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
			// Unlike pause, stop also completes the reformat and returns to idle, which ends the
			// run; a later start from idle resets the position.
			strategy.stopRender();
			strategy.reformatComplete();
			strategy.setState(lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActIdleState.instance());
		}
		public virtual void opFinished(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
			// Capture starts before the state changes, so a synchronous captureFinished would
			// reach this state and be dropped.
			strategy.startCapture();
			strategy.setState(lornevia.application.imaging.utilities.mprimagegenerator.MPRSeqActCaptureState.instance());
		}
		/// <summary>
		/// Dropped here; the capture state is the one that advances the index when a capture
		/// completes.
		/// </summary>
		public virtual void captureFinished(lornevia.application.imaging.utilities.mprimagegenerator.MPRSequentialActivationStrategy strategy)
		{
		}
	}
}
