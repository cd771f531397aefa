/*
 * Handle for an operation that finishes later: callers poll isComplete or register a Listener with
 * notify, then read the outcome from getState.
 */
namespace lornevia.c4
{
	using System;
	
	public interface AsyncResult
	{
		System.Object getIdentity();
		
		System.Object getState();
		
		bool isComplete();
		
		void notify(AsyncResult.Listener listener);

        public interface Listener
        {
            void complete(lornevia.c4.AsyncResult result);
        }
    }
} 
