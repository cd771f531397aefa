// Stand-in for the J# runtime (vjslib): java.awt.ActiveEvent, an event that dispatches itself.
namespace java.awt
{
    public interface ActiveEvent
    {
        void dispatch();
    }
}
