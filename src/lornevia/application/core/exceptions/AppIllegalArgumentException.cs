/*
 * Defines the unchecked exception type for bad arguments under AppRuntimeException. Construction
 * records the caller's stack trace and logs, all through the base.
 */
using System;
namespace lornevia.application.core.exceptions
{

	public class AppIllegalArgumentException:AppRuntimeException
	{
		#region Constructors
		public AppIllegalArgumentException():base()
		{
		}

		public AppIllegalArgumentException(System.String message):base(message)
		{
		}

		public AppIllegalArgumentException(java.lang.Exception inner):base(inner)
		{
		}

		public AppIllegalArgumentException(System.String message, java.lang.Exception inner):base(message, inner)
		{
		}
		#endregion
	}
}
