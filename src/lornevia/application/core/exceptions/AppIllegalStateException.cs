/*
 * Defines the unchecked exception type for an invalid state under AppRuntimeException. Each
 * constructor forwards unchanged to the base, which captures the stack and logs.
 */
namespace lornevia.application.core.exceptions
{
	public class AppIllegalStateException:AppRuntimeException
	{
		#region Constructors
		public AppIllegalStateException():base()
		{			
		}

		public AppIllegalStateException(System.String message):base(message)
		{			
		}

		public AppIllegalStateException(java.lang.Exception inner):base(inner)
		{			
		}

		public AppIllegalStateException(System.String message, java.lang.Exception inner):base(message, inner)
		{			
		}
		#endregion
	}
}
