/*
 * Holds a SamlToken and converts it to and from XML. get_SamlTokenXmlString writes the assertion
 * under Body and its symmetric proof key as Base64 under ProofKey, both inside a SamlToken
 * element. load_SamlTokenXmlString reads that layout back, rebuilds the token, restores the key
 * and checks the token's validity period.
 */
using System;
using System.Xml;
using Microsoft.Web.Services3;
using Microsoft.Web.Services3.Security;
using Microsoft.Web.Services3.Security.Cryptography;
using Microsoft.Web.Services3.Security.Tokens;
using com.ms.vjsharp.lang;
using lornevia.application.c4.services.security.authenticator;
using lornevia.application.c4.services.security.authenticator.jsl;
using lornevia.application.c4.services.security.samlAssertion;
using lornevia.application.c4.services.util;

namespace lornevia.application.c4.services.security.authenticator.jsl
{


	
	public class JSLSamlAccessTokenImpl : SamlAccessTokenImpl
	{
 
		private SamlToken m_SamlToken;
		public JSLSamlAccessTokenImpl(SamlToken samlToken)
		{
			m_SamlToken = samlToken;
		}
		public virtual System.Object MemberwiseClone()
		{
			return null;
		}
		public override System.String ToString()
		{
			System.String str = ObjectImpl.getClass(this).ToString();
			return str;
		}

		public override System.String get_UserName()
		{
			System.String str = m_SamlToken.Identity.Name;
			return str;
		}
		public override System.Object get_SamlToken()
		{
			return m_SamlToken;
		}
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		public override void load_SamlTokenXmlString(System.String xmlString)
		{
			// 读入xml文档
			XmlDocument doc = new System.Xml.XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xmlString);
		
			try
			{
				// The path expects the layout that SamlAccessToken's getXmlString produces:
				// AccessToken, then SamlToken, then Body. It takes the first child under Body as
				// the assertion element.
				XmlNode node = doc.SelectSingleNode("AccessToken//SamlToken//Body").FirstChild;
				
				m_SamlToken = new SamlToken( (System.Xml.XmlElement)node);
				// 构造校验所采用的key
				SymmetricKeyAlgorithm alog = (SymmetricKeyAlgorithm) SecurityTokenManager.CreateTokenKeyAlgorithm(
					"urn:oasis:names:tc:SAML:1.0:assertion#Assertion", typeof( SymmetricKeyAlgorithm));
		
				XmlNode node2 = doc.SelectSingleNode("AccessToken//SamlToken//ProofKey");
				System.String strKey = node2.InnerText;
				// A malformed ProofKey makes FromBase64String throw FormatException. That is not
				// an ArgumentException, so the catch below does not wrap it.
				byte[] keyBytes = Convert.FromBase64String( strKey );
				alog.KeyBytes =  keyBytes ;
				m_SamlToken.ProofKey =alog;
		
				// 检查SAML Token时间的有效性
				m_SamlToken.CheckValid();
			}catch(System.ArgumentException ae){
				// Argument errors from parsing or validation are logged and thrown again as a
				// java.lang.Exception that carries their text.
				LogToServer.error(this, ae);
				throw new java.lang.Exception("Attempt to load invalid SamlToken: "+ae.ToString());
			}
		}
		public override System.String get_SamlTokenXmlString()
		{
			XmlDocument doc = new System.Xml.XmlDocument();
			System.String samlString = m_SamlToken.GetXml(doc).OuterXml;
			// 取得Saml Token校验密钥的Base64字符串表示
			SymmetricKeyAlgorithm tempSymmetricKeyAlgorithm = (SymmetricKeyAlgorithm) m_SamlToken.ProofKey;
			// The cast expects the proof key to be a SymmetricKeyAlgorithm, which is the type
			// load_SamlTokenXmlString assigns.
			System.String keystr = Convert.ToBase64String( tempSymmetricKeyAlgorithm.KeyBytes );
			System.String tempXmlString = StringImpl.createString();
					
			tempXmlString = "<SamlToken>" + "<Body>" + samlString + "</Body>" +
				"<ProofKey>" + keystr + "</ProofKey>" + "</SamlToken>";
			return tempXmlString;
		}
	}
}
