/*
 * Service whose only calls of its own are listener registration; Listeners are told when the
 * session service starts and stops.
 */
namespace lornevia.c4.services
{
	using System;
	
	public interface SessionService : Service
	{
		public const System.String SERVICE_NAME = "SessionService";
		
		AsyncResult addListener(Listener listener);
		
		AsyncResult removeListener(Listener listener);

        public interface Listener
        {
            AsyncResult started(SessionService sessionService);
            AsyncResult stopped(SessionService sessionService);
        }
    }
} 
