/*
 * Base for named services, each bound to a Host and a Context that can be set and read back.
 */
namespace lornevia.c4
{
	public interface Service
	{
		AsyncResult getName();
		
		AsyncResult setHost(Host host);
		
		AsyncResult getHost();
		
		AsyncResult setContext(Context context);
		
		AsyncResult getContext();
	}
} 
