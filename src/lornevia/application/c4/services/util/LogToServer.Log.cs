using System;

namespace lornevia.application.c4.services.util
{
    public partial class LogToServer
    {
        /// <summary>
        /// Writes the message to the server's log (log4net, as the server configures it) under the
        /// logger named after the client's class, at the level the name gives; audit and performance
        /// go to log4net's Notice and Trace, as the application's logger does.
        /// </summary>
        private static void log(System.Object client, System.Object message, System.String level)
        {
            log4net.Core.Level loggerLevel;
            if (level.Equals("performance"))
                loggerLevel = log4net.Core.Level.Trace;
            else if (level.Equals("debug"))
                loggerLevel = log4net.Core.Level.Debug;
            else if (level.Equals("info"))
                loggerLevel = log4net.Core.Level.Info;
            else if (level.Equals("audit"))
                loggerLevel = log4net.Core.Level.Notice;
            else if (level.Equals("warning"))
                loggerLevel = log4net.Core.Level.Warn;
            else if (level.Equals("error"))
                loggerLevel = log4net.Core.Level.Error;
            else
                loggerLevel = log4net.Core.Level.Fatal;
            log4net.ILog logger = log4net.LogManager.GetLogger(client.GetType());
            logger.Logger.Log(typeof(LogToServer), loggerLevel, message, message as System.Exception);
        }
    } // END class LogToServer
} // END namespace lornevia.application.c4.services.util
