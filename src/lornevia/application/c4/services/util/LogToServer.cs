using System;

namespace lornevia.application.c4.services.util
{
    /// <summary>
    /// This class provides utility methods to write error messages to
    /// the server side log file.<br>
    /// This methods should be used only by the server side code.
    /// 
    /// </summary>
    public partial class LogToServer
    {

        #region Methods to send a log to the server side
        /// <summary>
        /// Each method forwards to log with the level name as a string; log is declared in the
        /// other part of this partial class.
        /// </summary>
        public static void debug(System.Object client, System.Object message)
        {
            log(client, message, "debug");
        }

        public static void info(System.Object client, System.Object message)
        {
            log(client, message, "info");
        }

        public static void audit(System.Object client, System.Object message)
        {
            log(client, message, "audit");
        }

        public static void warning(System.Object client, System.Object message)
        {
            log(client, message, "warning");
        }

        public static void error(System.Object client, System.Object message)
        {
            log(client, message, "error");
        }
        
        public static void fatal(System.Object client, System.Object message)
        {
            log(client, message, "fatal");
        }
        
        public static void performance(System.Object client, System.Object message)
        {
            log(client, message, "performance");
        }
        #endregion
    } // END class LogToServer
} // END namespace lornevia.application.c4.services.util
