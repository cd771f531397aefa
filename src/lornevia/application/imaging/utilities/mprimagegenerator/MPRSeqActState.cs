/*
 * Declares the five events a sequential-activation state reacts to: start, pause, stop and the
 * ends of an operation and a capture; each receives the strategy to act on.
 */
namespace lornevia.application.imaging.utilities.mprimagegenerator
{
	/// <remarks>
	/// This MPRSeqActState interface represents all state in MPRSequentialActivationStrategy
	/// </remarks>
    [com.ms.vjsharp.cor.JavaInterface]
    public interface MPRSeqActState
    {
        void start(MPRSequentialActivationStrategy strategy);

        void pause(MPRSequentialActivationStrategy strategy);

        void stop(MPRSequentialActivationStrategy strategy);

        void opFinished(MPRSequentialActivationStrategy strategy);

        void captureFinished(MPRSequentialActivationStrategy strategy);
    }
}
