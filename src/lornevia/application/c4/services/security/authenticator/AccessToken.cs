/*
 * Holds a user ID and converts it to and from an XML string. Writing wraps the ID in a UserName
 * element inside an AccessToken element and then adds whatever the child hook returns. Loading
 * passes the string to the AccessTokenImpl, which sets the ID, and then to the child hook.
 * Subclasses add their own XML by overriding the two hook methods, which do nothing here.
 */
using System;
using System.Net.Security;
using vjslib = com.ms.vjsharp;
using collections = java.util;
using lang = com.ms.vjsharp.lang;

namespace lornevia.application.c4.services.security.authenticator
{
	public class AccessToken: System.Object
	{
		private System.String m_userID;
		private AccessTokenImpl m_AccessTokenImpl;
		public AccessToken(AccessTokenImpl accessTokenImpl){
			m_AccessTokenImpl = accessTokenImpl;
		}
		

		public virtual System.String get_UserID()
		{
			return m_userID;
		}
		public virtual void set_UserID(System.String userName)
		{
			m_userID = userName;
		}
		public virtual System.String getXmlString()
		{
			// When m_userID is null, the concatenation produces an empty UserName element, and any
			// child XML follows it inside AccessToken.
			return "<AccessToken>" + "<UserName>" + m_userID + "</UserName>" +
				getChildrenXmlString() + "</AccessToken>";
		}
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void loadXmlString(System.String xmlString)
		{
			// The impl sets the user ID before the child hook runs, so a subclass hook that loads
			// its own part already finds the ID in place.
			m_AccessTokenImpl.loadAccessTokenFromXmlString(this, xmlString);
			loadChildrenXmlString(xmlString);
		}
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void loadChildrenXmlString(System.String xmlString)
		{
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual System.String getChildrenXmlString()
		{
			return "";
		}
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
	}//ACCESSTOKEN

} //lornevia.application.c4.services.security.authenticator
