using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;

namespace lornevia.application.ui.utilities
{
    public class HipaaUtilities
    {
        private static Logger logger;

        private HipaaUtilities()
        {
        }

        /// <summary>
        /// Creates the logger on first use. The check is unsynchronized, so two threads racing here
        /// may each create one.
        /// </summary>
        private static Logger getLogger()
        {
            if (logger == null)
            {
                logger = Log.getLogger(typeof(HipaaUtilities).FullName);
            }
            return logger;
        }
    }
}
