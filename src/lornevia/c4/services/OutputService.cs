/*
 * Base contract for services that run output requests: requests lists the current ones, service
 * Listeners hear when a request's OutputStatus is added or removed, and each OutputStatus tracks
 * one request.
 */
namespace lornevia.c4.services
{
	using System;
	
	public interface OutputService : Service
	{
		AsyncResult requests();
		
		AsyncResult addListener(Listener listener);
		
		AsyncResult removeListener(Listener listener);

        public interface Listener
        {
            AsyncResult added(OutputService outputService, OutputStatus outputStatus);

            AsyncResult removed(OutputService outputService, OutputStatus outputStatus);
        }

        /// <summary>
        /// Handle for one request: progress, status text, cancellation and success, with its own
        /// Listener; unlike InputStatus it has no getData.
        /// </summary>
        public interface OutputStatus
        {
            AsyncResult getProgress();

            AsyncResult getStatus();

            AsyncResult cancel();

            AsyncResult isCancelled();

            AsyncResult succeeded();

            AsyncResult addListener(Listener listener);

            AsyncResult removeListener(Listener listener);
            
			public interface Listener
            {
                /// <summary>
                /// Progress arrives as an Int32 array rather than a single number.
                /// </summary>
                AsyncResult progress(OutputStatus outputStatus, System.Int32[] progress);

                AsyncResult status(OutputStatus outputStatus, System.String status);
            }
        }
    }
} 
