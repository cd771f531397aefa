/*
 * Declares a remote logging contract in which each of the five methods takes a token first and is
 * marked as throwing java.lang.Exception. Writing logs, deleting logs and updating log fields pass
 * a string buffer or filter and return an int. Reading logs or log fields returns a string.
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
    public interface IRemoteLogging
	{
		[JavaThrownExceptions("1;java/lang/Exception;")]
		int wsWriteLogs(string token, string buffer);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string wsGetLogs(string token, string filter);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		int wsDeleteLogs(string token, string filter);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string wsGetLogFields(string token);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		int wsUpdateLogFields(string token, string buffer);
	}
}
