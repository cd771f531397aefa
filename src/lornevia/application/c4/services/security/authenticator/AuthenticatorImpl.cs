/*
 * Backend contract behind an Authenticator: given a user name and password, an implementation
 * returns an AccessToken on success. It reports failure by throwing, as JSLDBAuthenticatorImpl
 * does for disabled accounts and wrong passwords.
 */
using System;
using System.Net.Security;
using vjslib = com.ms.vjsharp;
using collections = java.util;
using lang = com.ms.vjsharp.lang;

namespace lornevia.application.c4.services.security.authenticator
{
	public abstract class AuthenticatorImpl: System.Object
	{
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		public abstract AccessToken authenticate(System.String userName, System.String userPassword);
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual System.Object MemberwiseClone()
		{
			lang.ObjectImpl.clone(this);
			{
				return base.MemberwiseClone();
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			{
				return lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
