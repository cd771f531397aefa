/*
 * Attribute store of string name and value pairs in which every operation, listener registration
 * included, answers with an AsyncResult rather than a direct value.
 */
namespace lornevia.c4
{
	using System;
	
	public interface Context
	{
		AsyncResult put(System.String attribute, System.String value);
		
		AsyncResult get(System.String attribute);
		
		AsyncResult attributes();
		
		AsyncResult clear();
		
		AsyncResult addListener(Listener listener);
		
		AsyncResult removeListener(Listener listener);

        public interface Listener
        {
            /// <summary>
            /// Called with the context, the attribute name and its new value.
            /// </summary>
            AsyncResult attributeChanged(Context context, System.String attribute, System.String value);
        }
    }
} 
