using System;
using java.lang;
using java.nio;
using talvetro.jsharp.nio;

namespace lornevia.util
{
    public partial class Platform
    {
        sealed partial class Shutdown
        {
            /// <summary>
            /// Runs each registered hook once, in the order they were added.
            /// </summary>
            void shutdownHook(Object sender, EventArgs e)
            {
                Object[] hooks;
                lock(pending)
                {
                    hooks = pending.toArray();
                    pending.clear();
                }
                for (int i = 0; i < hooks.Length; i++)
                {
                    ((Runnable)hooks[i]).run();
                }
            }
        } // end of nested class: Shutdown

        public sealed partial class Nio
        {
            /// <summary>
            /// A direct buffer over count bytes of native memory at the address; disposing the
            /// buffer runs the disposer (none: the memory stays with its owner).
            /// </summary>
            public static ByteBuffer wrap(long address, int count, Runnable disposer) {
                return new JsNativeByteBuffer(new JsRuntime.HGlobalNativeBuffer(new IntPtr(address), count, disposer));
            } //wrap
        }
    }
}
