using System;
using Bulk = lornevia.data.model.Bulk;
using AttributeCollection = lornevia.data.AttributeCollection;
using lornevia.util;

namespace lornevia.data.dicom
{
	
	
	
	
	
	/// <summary>  A BulkTranscoder converts the pixel data of a buffer of bytes into another transfer
	/// syntax. This service is usually provided by an ImageIO plug-in, but may be provided
	/// by other services, such as an external DLL.
	/// 
	/// </summary>
	
	public interface BulkTranscoder
	{
		
		/// <summary>  Construct an async result of an ungoing transcoding process to another transfer syntax instance of the pixel attribute </summary>
        /// <remarks>
        /// 8.4.  Transfer Syntax in the DICOM standard is given in section PS 3.5 8 (that is Part 5, Chapter 8) 
        /// </remarks>
		
        AsyncResult transcode(Bulk source, System.String destTransferSyntax, AttributeCollection attributeCollection);
	}
}
