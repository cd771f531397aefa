/*
 * Service that answers asynchronously whether an access token permits a named operation;
 * SERVICE_NAME is its name as a string.
 */
namespace lornevia.c4.services
{
	using System;
	
	public interface AuthorizationService : Service
	{
		public const System.String SERVICE_NAME = "AuthorizationService";
		
		AsyncResult isAuthorized(System.String accessToken, System.String operation);
	}
} 
