/*
 * Logging service in which every message method takes a logger name and a message, one method for
 * each severity from debug to fatal.
 */
namespace lornevia.c4.services
{
	using System;
	
	public interface LoggingService : Service
	{
		public const System.String SERVICE_NAME = "LoggingService";

        AsyncResult debug(System.String name, System.String message);
        AsyncResult performance(System.String name, System.String message);
        AsyncResult info(System.String name, System.String message);
        AsyncResult audit(System.String name, System.String message);
        AsyncResult warning(System.String name, System.String message);
        AsyncResult error(System.String name, System.String message);
        AsyncResult fatal(System.String name, System.String message);
        /// <summary>
        /// Levels are set and read per logger name, as strings.
        /// </summary>
        AsyncResult setLevel(System.String name, System.String level);
        AsyncResult getLevel(System.String name);
        /// <summary>
        /// flush also takes a logger name, so flushing is per name.
        /// </summary>
        AsyncResult flush(System.String name);
    }
} 
