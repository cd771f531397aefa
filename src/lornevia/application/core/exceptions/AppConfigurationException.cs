/*
 * Defines the exception type for configuration errors under AppException. Each constructor only
 * forwards its message and cause to the base.
 */
namespace lornevia.application.core.exceptions
{
	public class AppConfigurationException:AppException
	{
		#region Constructors
		public AppConfigurationException():base()
		{
		}
		
		public AppConfigurationException(System.String message):base(message)
		{
		}
		
		public AppConfigurationException(java.lang.Exception inner):base(inner)
		{
		}
		
		public AppConfigurationException(System.String message, java.lang.Exception inner):base(message, inner)
		{
		}
		#endregion
	}
}
