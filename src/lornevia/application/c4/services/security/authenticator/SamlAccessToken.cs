/*
 * AccessToken that carries a SAML token through a SamlAccessTokenImpl. The child XML hooks call
 * that impl, so the written XML gains a SAML part after UserName, and loading fills both parts.
 */
using com.ms.vjsharp.lang;
using lornevia.application.c4.services.security.authenticator;
using lornevia.application.c4.services.security.authenticator.jsl;
using System;

namespace lornevia.application.c4.services.security.authenticator
{
	
	public class SamlAccessToken : AccessToken
	{
		/// <summary>
		/// This is a separate field from the base class's private field of the same name. The base
		/// one still parses UserName, and this one handles the SAML part.
		/// </summary>
		private SamlAccessTokenImpl m_AccessTokenImpl;
		public SamlAccessToken(AccessTokenImpl accessTokenImpl, SamlAccessTokenImpl samlAccessTokenImpl)
		: base(accessTokenImpl)
		{
			m_AccessTokenImpl = null;
			m_AccessTokenImpl = samlAccessTokenImpl;
			// The user ID is copied from the SAML identity only when the impl already holds a
			// token.
			if (get_SamlToken() != null)
			{
				set_UserID(m_AccessTokenImpl.get_UserName());
			}
		}
		public virtual System.Object get_SamlToken()
		{
			return m_AccessTokenImpl.get_SamlToken();
		}
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void loadChildrenXmlString(System.String xmlString)
		{
			m_AccessTokenImpl.load_SamlTokenXmlString(xmlString);
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override System.String getChildrenXmlString()
		{
			return m_AccessTokenImpl.get_SamlTokenXmlString();
		}

	} //SamlAccessToken

} //lornevia.application.c4.services.security.authenticator
