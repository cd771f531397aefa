/*
 * Input service that takes data for an array of identifiers, reporting through an InputStatus
 * listener, and deletes data by those identifiers.
 */
namespace lornevia.c4.services
{
	using System;
	
	public interface DataInService : InputService
	{
		public const System.String SERVICE_NAME = "DataInputService";

		AsyncResult input(System.String[] identifier, InputService.InputStatus.Listener progressListener);
		
		AsyncResult delete(System.String[] identifier);
	}
} 
