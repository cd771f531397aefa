/*
 * Declares a remote preference-store contract keyed by a string key plus an array of context
 * values. get, set, remove and getPrefXML take a bool user flag first, and setSystemPreference
 * omits it. Only flush takes a security token, along with an XML string. Every method is marked as
 * throwing java.lang.Exception.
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
    public interface IRemotePreference
	{
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string get(bool user, string key, string[] contextValues);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		bool set(bool user, string key, string value, string[] contextValues);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		bool setSystemPreference(string key, string value, string[] contextValues);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string getPrefXML(bool user, string userid, string appid);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		bool remove(bool user, string key, string[] contextValues);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void flush(bool user, string userid, string appid, string securityToken, string xmlStr);
	}
}
