/*
 * Abstract contract for holding a SAML token: it exposes the token object and its user name,
 * writes the token to XML and rebuilds it from XML. SamlAccessToken calls get_SamlToken and
 * get_UserName in its constructor and the XML pair from its child hooks.
 */
using System;
using com.ms.vjsharp.lang;
using lornevia.application.c4.services.security.authenticator;
using lornevia.application.c4.services.security.authenticator.jsl;

namespace lornevia.application.c4.services.security.authenticator
{

	public abstract class SamlAccessTokenImpl
	{
		public abstract System.Object get_SamlToken();
		public abstract System.String get_SamlTokenXmlString();
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		public abstract void load_SamlTokenXmlString(System.String xmlString);
		public abstract System.String get_UserName();
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			{
				
				return base.MemberwiseClone();
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			{
				
				return ObjectImpl.jloToString(this);
			}
		}
	} 

}//lornevia.application.c4.services.security.authenticator
