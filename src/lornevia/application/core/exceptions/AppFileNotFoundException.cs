/*
 * Defines the exception type for missing files, one level below AppIOException. Its constructors
 * add nothing beyond forwarding message and cause.
 */
namespace lornevia.application.core.exceptions
{
	public class AppFileNotFoundException:AppIOException
	{
		#region Constructors
		public AppFileNotFoundException():base()
		{
		}
		
		public AppFileNotFoundException(System.String message):base(message)
		{
		}
		
		public AppFileNotFoundException(java.lang.Exception inner):base(inner)
		{
		}
		
		public AppFileNotFoundException(System.String message, java.lang.Exception inner):base(message, inner)
		{
		}
		#endregion
	}
}
