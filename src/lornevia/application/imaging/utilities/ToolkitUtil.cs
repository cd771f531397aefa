/*
 * Looks up the imaging context and its toolkit connection on first use and keeps them in static
 * fields, then lets callers wait on that connection for the imaging server to go idle; waiting
 * does nothing when no connection is found.
 */
namespace lornevia.application.imaging.utilities
{
    using System.Windows;

    using com.ms.vjsharp.lang;

    using lornevia.core;
    using lornevia.toolkit.imaging;

    public class ToolkitUtil
    {
        private static ContextAspectFactory context;
        private static ImagingConnection connection;
        private const int QUIESCENT = 500;
        private const int FEEDBACK = 1;
        private const bool BLOCKUI = true;

        public static ContextAspectFactory contextAspect()
        {
            if (context == null)
            {
                context = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
            }

            return context;
        }

        public static ImagingConnection imagingConnection()
        {
            // The contextAspect() call also fills context, so context is non-null here; once
            // found, the connection is reused without another lookup.
            if ((contextAspect() != null) && (connection == null))
            {
                connection = (ImagingConnection)context.get("#Toolkit");
            }

            return connection;
        }

        public static void waitServer()
        {
            // Uses the class defaults, blocking the UI.
            waitServer(QUIESCENT, FEEDBACK, BLOCKUI);
        }

        public static void waitServer(int quiescent, int feedback, bool blockUI)
        {
            ImagingConnection conn = imagingConnection();
            if (conn == null)
                return;

            conn.idle(quiescent, feedback, blockUI);
        }
    }
}
