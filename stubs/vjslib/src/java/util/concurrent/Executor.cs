// Stand-in for the J# runtime (vjslib): java.util.concurrent.Executor, something that runs submitted tasks.
namespace java.util.concurrent
{
    public interface Executor
    {
        void execute(java.lang.Runnable command);
    }
}
