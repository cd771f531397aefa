/*
 * Concrete Authenticator that passes the credentials straight to its AuthenticatorImpl and returns
 * that token unchanged. Any exception from the impl reaches the caller.
 */
using System;
using java.lang;
using lornevia.application.c4.services.security.authenticator;
namespace lornevia.application.c4.services.security.authenticator
{
	public class DBAuthenticator : Authenticator
	{
		public DBAuthenticator(AuthenticatorImpl authenticator) : base(authenticator){
		}

		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		public override AccessToken authenticate(System.String userName, System.String userPassword)
		{
		
			AccessToken token = m_AuthenticatorImpl.authenticate(userName, userPassword);
			
			return token;
			
		}
	}


}
