// Stand-in for the J# runtime (vjslib): java.lang.Runtime, the running program's memory and garbage collector.
namespace java.lang
{
    public sealed class Runtime
    {
        private static readonly Runtime runtime = new Runtime();

        private Runtime()
        {
        }

        public static Runtime getRuntime()
        {
            return runtime;
        }

        public void gc()
        {
            global::System.GC.Collect();
        }
    }
}
