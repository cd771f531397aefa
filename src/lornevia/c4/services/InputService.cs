/*
 * Base contract for services that run input requests: requests lists the current ones, service
 * Listeners hear when a request's InputStatus is added or removed, and each InputStatus tracks one
 * request.
 */
namespace lornevia.c4.services
{
	using System;
	
	public interface InputService : Service
	{
		AsyncResult requests();
		
		AsyncResult addListener(Listener listener);
		
		AsyncResult removeListener(Listener listener);

        public interface Listener
        {
            AsyncResult added(InputService inputService, InputStatus inputStatus);

            AsyncResult removed(InputService inputService, InputStatus inputStatus);
        }

        /// <summary>
        /// Handle for one request: progress, status text, cancellation, success and its data, with
        /// its own Listener for updates.
        /// </summary>
        public interface InputStatus
        {
            AsyncResult getProgress();

            AsyncResult getStatus();

            AsyncResult cancel();

            AsyncResult isCancelled();

            AsyncResult succeeded();

            AsyncResult getData();

            AsyncResult addListener(Listener listener);

            AsyncResult removeListener(Listener listener);

            public interface Listener
            {
                /// <summary>
                /// Progress arrives as an Int32 array rather than a single number.
                /// </summary>
                AsyncResult progress(InputStatus inputStatus, System.Int32[] progress);

                /// <summary>
                /// Called with the new status text of the request.
                /// </summary>
                AsyncResult status(InputStatus inputStatus, System.String status);
            }
        }
    }
} 
