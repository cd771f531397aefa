using System;

namespace lornevia.util.cdr {

    /// <summary>
    /// Logging interface to CD layout session.
    /// </summary>
    public interface CDWriterLog {
        /// <summary>
        /// Logs a progress string into a target logger.
        /// </summary>
        /// <param name="logStr">the progress string to be logged.</param>
        void logProgress(String logStr);
        /// <summary>
        /// Logs an error string into a target logger.
        /// </summary>
        /// <param name="logStr">the error string to be logged.</param>
        void logError(String logStr);
    }
}
