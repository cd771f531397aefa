using System;
using java.lang;
using lornevia.util;
using lornevia.toolkit;

namespace lornevia.core
{
    public sealed partial class ContextBroker
    {
        /// <summary>
        /// The licence provider and the postmaster are bound from the start, through references
        /// that create them on first use; the window toolkit by its name (the program's windows
        /// are Windows Forms).
        /// </summary>
        static ContextBroker()
        {
            knownObjects.put(LICENSE_PROVIDER, _licreference);
            knownObjects.put(POSTMASTER, new PostmasterReference());
            knownObjects.put(WINDOW_TOOLKIT, FORMS_WINDOW_TOOLKIT);
        }

        /// <summary>
        /// The postmaster of the process, created on first use on the calling thread, which
        /// becomes its dispatch thread.
        /// </summary>
        private static Postable postmaster()
        {
            if (_postable == null)
                lock (knownObjects)
                {
                    if (_postable == null)
                        _postable = PostmasterImpl.newInstance(null);
                }
            return _postable;
        }

        /// <summary>
        /// Creates the object of an alias from the class the alias resolves to (see getClass).
        /// Failures are logged and give null, so the next bind tries again.
        /// </summary>
        public static Object construct(String moniker, Object[] args)
        {
            try
            {
                return construct(getClass(moniker), args);
            }
            catch (System.Exception e)
            {
                logger().error(new StringBuffer().append("unable to bind ").append(moniker).append(": ").append(Platform.toString(com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e))).ToString());
                return null;
            }
        }
    }
}
