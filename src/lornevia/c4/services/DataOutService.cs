/*
 * Output service that sends the data of an array of identifiers to an output along with a dicom
 * string, reporting through an OutputStatus listener.
 */
namespace lornevia.c4.services
{
	using System;
	
	public interface DataOutService : OutputService
	{
		public const System.String SERVICE_NAME = "DataOutputService";

		AsyncResult output(System.String[] identifier, System.String output, System.String dicom, OutputService.OutputStatus.Listener progressListener);
		
		AsyncResult delete(System.String[] identifier);
		
		/// <summary>
		/// Overload of delete that takes a single dicom string instead of an identifier array.
		/// </summary>
		AsyncResult delete(System.String dicom);
	}
} 
