// Stand-in for the J# runtime (vjslib): java.util.EventListener, the tag interface of event listeners.
namespace java.util
{
    public interface EventListener
    {
    }
}
