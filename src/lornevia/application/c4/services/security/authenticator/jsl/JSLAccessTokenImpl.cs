/*
 * AccessTokenImpl that parses the token XML and copies the text of the first UserName element into
 * the given token's user ID.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using Microsoft.Web.Services3;
using Microsoft.Web.Services3.Security;
using Microsoft.Web.Services3.Security.Cryptography;
using Microsoft.Web.Services3.Security.Tokens;
using com.ms.vjsharp.lang;
using com.ms.vjsharp;
using lornevia.application.c4.services.security.authenticator;
using lornevia.application.c4.services.security.authenticator.jsl;

namespace lornevia.application.c4.services.security.authenticator.jsl
{
	public class JSLAccessTokenImpl : AccessTokenImpl
	{
		public virtual System.Object MemberwiseClone()
		{
			return null;
		}
		public override System.String ToString()
		{
			System.String str = null;
			return str;
		}

		public override void loadAccessTokenFromXmlString(AccessToken accToken, System.String xmlString)
		{
			// 读入xml文档
			
			XmlDocument doc = new System.Xml.XmlDocument();
			// With a null resolver, the document does not fetch external entities or DTDs named in
			// the string.
			doc.XmlResolver = null;
			doc.LoadXml(xmlString);
	
			// 读取UserName
			XmlNode node = doc.SelectSingleNode("descendant::UserName");
			accToken.set_UserID(node.InnerText);
		}
	}
}
