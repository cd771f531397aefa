/*
 * Declares a remote licensing contract whose data travels entirely as strings, mostly XML.
 * serviceOperation and connect take a security token. disconnect and the feature and license calls
 * take an XML connect-context string instead. getFeatureUsage and getLicenses take no arguments.
 * Every method is marked as throwing java.lang.Exception.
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
    public interface IRemoteLicenseService
	{
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void serviceOperation(string securityToken, string[] operations);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string connect(string securityToken);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void disconnect(string xmlConnectContext);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string hasFeature(string xmlConnectContext, string xmlFeature);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string hasLicense(string xmlConnectContext, string xmlFeature);
		
		/// <summary>
		/// requestLicense alone takes extra userData, and it returns a string. releaseLicense and
		/// renewLicense take an xmlLicense string rather than a feature.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string requestLicense(string xmlConnectContext, string xmlFeature, string userData);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void releaseLicense(string xmlConnectContext, string xmlLicense);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string renewLicense(string xmlConnectContext, string xmlLicense);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string getFeatureUsage();
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string getLicenses();
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string getLicensesUsed(string userID, string hostname);
	}
}
