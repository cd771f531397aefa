/*
 * Declares a remote DICOM output contract. It has a token-based output call over a directory and a
 * set of file IDs, plus PushStart, PushFeed and PushEnd, which are keyed by userId, take no token
 * and declare no exception.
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
    public interface IRemoteDicomOutput
	{
		[JavaThrownExceptions("1;java/lang/Exception;")]
		int output(string token, string dirId, string[] fileId);
		
		string PushStart(string userId);
		
		/// <summary>
		/// buffer is sbyte[] because Java bytes are signed; offset and length select the slice of
		/// it passed in this call.
		/// </summary>
		string PushFeed(string userId, string dirId, string fileId, sbyte[] buffer, int offset, int length);
		
		void PushEnd(string userId, string dirId);
	}
}
