/*
 * Service that checks a user ID and password and answers asynchronously; SERVICE_NAME is its name
 * as a string.
 */
namespace lornevia.c4.services
{
	using System;
	
	public interface AuthenticationService : Service
	{
		public const System.String SERVICE_NAME = "AuthenticationService";

		AsyncResult authenticate(System.String userID, System.String password);
	}
} 
