// Stand-in for the J# runtime (vjslib): java.lang.Runnable.
namespace java.lang
{
    public interface Runnable
    {
        void run();
    }
}
