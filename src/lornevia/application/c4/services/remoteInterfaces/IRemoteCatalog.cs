/*
 * Declares a remote product-catalog contract. setCatalogDirectory takes only a directory string
 * and declares no exception. The three lookups each take a token and are marked as throwing
 * java.lang.Exception. getProductInformation returns one string per productId, and
 * getAllProductInformation returns an array.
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
    public interface IRemoteCatalog
	{
		void setCatalogDirectory(string catalogDirectory);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string[] getProductIds(string token);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string getProductInformation(string token, string productId);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		string[] getAllProductInformation(string token);
	}
}
