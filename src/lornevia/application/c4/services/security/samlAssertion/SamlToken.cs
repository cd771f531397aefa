using System;
using System.Security.Principal;
using System.Xml;
using Microsoft.Web.Services3.Security.Cryptography;

namespace lornevia.application.c4.services.security.samlAssertion
{
	/// <summary>
	/// A SAML 1.0 assertion used as a security token: the user it names (the NameIdentifier of its subject),
	/// the time its Conditions allow, and the proof key that goes with it.
	/// </summary>
	public class SamlToken
	{
		public const System.String SAML_NAMESPACE = "urn:oasis:names:tc:SAML:1.0:assertion";

		private XmlElement m_Assertion;
		private IIdentity m_Identity;
		private KeyAlgorithm m_ProofKey;

		/// <summary>Reads a saml:Assertion element.</summary>
		public SamlToken(XmlElement element)
		{
			if (element == null || element.LocalName != "Assertion" || element.NamespaceURI != SAML_NAMESPACE)
				throw new System.ArgumentException("Not a SAML 1.0 assertion");
			XmlNamespaceManager ns = new XmlNamespaceManager(element.OwnerDocument.NameTable);
			ns.AddNamespace("saml", SAML_NAMESPACE);
			XmlNode name = element.SelectSingleNode("descendant::saml:Subject/saml:NameIdentifier", ns);
			if (name == null)
				throw new System.ArgumentException("The SAML assertion names no subject");
			XmlNode method = element.SelectSingleNode("saml:AuthenticationStatement/@AuthenticationMethod", ns);
			m_Identity = new GenericIdentity(name.InnerText.Trim(), method == null ? "" : method.Value);
			m_Assertion = (XmlElement) element.CloneNode(true);
		}

		public virtual IIdentity Identity
		{
			get { return m_Identity; }
		}

		public virtual KeyAlgorithm ProofKey
		{
			get { return m_ProofKey; }
			set { m_ProofKey = value; }
		}

		/// <summary>Throws when now is outside the NotBefore / NotOnOrAfter of the assertion's Conditions.</summary>
		public virtual void CheckValid()
		{
			XmlElement conditions = (XmlElement) m_Assertion.GetElementsByTagName("Conditions", SAML_NAMESPACE).Item(0);
			if (conditions == null)
				return;
			System.DateTime now = System.DateTime.UtcNow;
			if (conditions.HasAttribute("NotBefore")
				&& now < XmlConvert.ToDateTime(conditions.GetAttribute("NotBefore"), XmlDateTimeSerializationMode.Utc))
				throw new System.ArgumentException("The SAML token is not valid yet");
			if (conditions.HasAttribute("NotOnOrAfter")
				&& now >= XmlConvert.ToDateTime(conditions.GetAttribute("NotOnOrAfter"), XmlDateTimeSerializationMode.Utc))
				throw new System.ArgumentException("The SAML token has expired");
		}

		/// <summary>The assertion as an element of the given document.</summary>
		public virtual XmlElement GetXml(XmlDocument document)
		{
			return (XmlElement) document.ImportNode(m_Assertion, true);
		}
	}
}
