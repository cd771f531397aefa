/*
 * Declares a remote contract for exporting non-DICOM data described by OutputFileIdInfo entries
 * and for deleting it. Every method takes a token first and is marked as throwing
 * java.lang.Exception.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.c4.services;

namespace lornevia.application.c4.services.remoteInterfaces
{
	[JavaInterface]
    public interface IRemoteNonDicomOutput
	{
		[JavaThrownExceptions("1;java/lang/Exception;")]
		int exportFiles(string token, string dirId, string fileId, string[] dataID, OutputFileIdInfo[] fileInfo);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void delete(string token, string[] dataID);
		
		/// <summary>
		/// This overload of delete takes a single string named dicom instead of an array of data
		/// IDs.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void delete(string token, string dicom);
	}
}
