namespace java.nio.channels
{
    /// <summary>
    /// A channel that is closed when a thread blocked in it is interrupted.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/nio/channels/Channel;")]
    public interface InterruptibleChannel : Channel
    {
    }
}
