namespace lornevia.application.core.interfaces
{
	/// <summary> Workflow interface.  This defines the interface for workflow plugins.</summary>
	public interface Workflow
	{
		/// <summary> Run the code.</summary>
		/// <exception cref="lornevia.application.core.exceptions.AppConfigurationException">  if this workflow plugin is not ready to run. </exception>
		void run();
	}
}
