/*
 * Output service that writes to one output target and reports progress and status to the given
 * OutputStatus listener.
 */
namespace lornevia.c4.services
{
	using System;
	
	public interface DICOMOutService : OutputService
	{
		public const System.String SERVICE_NAME = "DicomOutputService";

		AsyncResult output(System.String output, OutputService.OutputStatus.Listener progressListener);
	}
} 
