/*
 * Declares a component whose only calls are start and stop.
 */
namespace lornevia.application.core.interfaces
{
	public interface Service
	{
		void start();
		void stop();
	}
}
