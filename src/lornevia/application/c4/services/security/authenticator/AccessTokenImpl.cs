/*
 * Abstract strategy that an AccessToken calls when it loads from XML. An implementation parses the
 * string and writes the result back into the token it is given, for example through set_UserID.
 */
using System;
using com.ms.vjsharp.lang;
using com.ms.vjsharp;
using lornevia.application.c4.services.security.authenticator;

namespace lornevia.application.c4.services.security.authenticator
{
	public abstract class AccessTokenImpl
	{
		public abstract void loadAccessTokenFromXmlString(AccessToken accToken, System.String xmlString);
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
}
