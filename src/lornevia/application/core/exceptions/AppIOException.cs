/*
 * Defines the exception type for I/O errors under AppException. It is also the base of
 * AppFileNotFoundException, and every constructor only forwards.
 */
namespace lornevia.application.core.exceptions
{
	public class AppIOException:AppException
	{
		#region Constructors
		public AppIOException():base()
		{			
		}
		
		public AppIOException(System.String message):base(message)
		{			
		}
		
		public AppIOException(java.lang.Exception inner):base(inner)
		{			
		}
		
		public AppIOException(System.String message, java.lang.Exception inner):base(message, inner)
		{			
		}
		#endregion
	}
}
