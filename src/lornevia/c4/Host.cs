/*
 * Host side of the framework: it describes itself, lists its services and returns one by name for
 * a given Context.
 */
namespace lornevia.c4
{
	using System;
	using lornevia.c4.services;
	
	public interface Host
	{
		AsyncResult getDescription();
		
		AsyncResult getServices();
		
		AsyncResult getService(System.String name, Context context);
		
		AsyncResult getContext();
		
		AsyncResult addListener(Listener listener);
		
		AsyncResult removeListener(Listener listener);

        public interface Listener
        {
            /// <summary>
            /// Called with the host whose context changed.
            /// </summary>
            AsyncResult contextChanged(Host host);
        }
    }
} 
