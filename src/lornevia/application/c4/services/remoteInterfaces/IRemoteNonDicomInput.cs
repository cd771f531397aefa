/*
 * Declares a remote contract for importing non-DICOM files into a directory under data IDs and
 * deleting them by data ID. importFiles returns an InputFileIdInfo array. Both methods take a
 * token and are marked as throwing java.lang.Exception.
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
    public interface IRemoteNonDicomInput
	{
		[JavaThrownExceptions("1;java/lang/Exception;")]
		InputFileIdInfo[] importFiles(string token, string dirId, string[] dataID, string[] filesToImport);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void delete(string token, string[] dataID);
	}
}
