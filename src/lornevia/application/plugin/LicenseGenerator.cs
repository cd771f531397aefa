using com.ms.vjsharp.lang;

namespace lornevia.application.plugin
{
	/// <summary>
	/// Makes the licence records of one licence type: from the XML a licence service answers
	/// with, from checkout data, and invalid ones. The key comes from the licence manager (a
	/// licence file it holds) and is never made here.
	/// </summary>
	public abstract class LicenseGenerator
	{
		public LicenseGenerator()
		{
		}

		public abstract License generate(System.String xmlLicense);

		public abstract License generate(System.String[] args);

		public abstract License generate(System.String[] args, System.String path);

		public abstract License generateInvalid(System.String[] args);

		public abstract System.String generateServerCode(System.String hostname);

		/// <summary>
		/// Fills the licence from the XML that CLicense.ToXMLString writes (license, connection,
		/// user, host and feature ids, start, expiry, timeout, key and included features). A key
		/// that the licence manager does not accept invalidates the licence; text that is not such
		/// a document ("License.Null" among them) gives an invalid licence.
		/// </summary>
		protected internal virtual License parse(System.String xmlLicense, License license)
		{
			CLicense record = (CLicense) license;
			System.Xml.XmlDocument document = new System.Xml.XmlDocument();
			try
			{
				document.LoadXml(xmlLicense);
			}
			catch (System.Exception)
			{
				record.invalidate();
				return record;
			}
			System.Xml.XmlElement root = document.DocumentElement;
			if (root == null || root.Name != "license")
			{
				record.invalidate();
				return record;
			}
			record.setLicenseID(root.GetAttribute("id"));
			record.setConnectionID(attribute(root, "connection", "id"));
			record.setUserID(attribute(root, "user", "id"));
			record.setHostID(attribute(root, "host", "id"));
			record.setFeatureID(attribute(root, "feature", "id"));
			record.setStartTimestamp(new java.util.Date(attribute(root, "start", "value")));
			record.setExpiryTimestamp(new java.util.Date(attribute(root, "expiry", "value")));
			record.setTimeoutSeconds(java.lang.Double.parseDouble(attribute(root, "timeout", "value")));
			System.String features = "";
			System.Xml.XmlNodeList included = root.SelectNodes("included_features/feature");
			for (int i = 0; i < included.Count; i++)
			{
				features = features + (features.Length > 0 ? ";" : "") + ((System.Xml.XmlElement) included[i]).GetAttribute("id");
			}
			record.setIncludedFeatures(features);
			System.Xml.XmlNode key = root.SelectSingleNode("key");
			System.String keyText = "";
			if (key != null)
			{
				for (int i = 0; i < key.ChildNodes.Count; i++)
				{
					if (key.ChildNodes[i] is System.Xml.XmlCDataSection)
					{
						keyText = key.ChildNodes[i].Value;
					}
				}
			}
			if (!record.setLicenseKey(keyText))
			{
				record.invalidate();
			}
			return record;
		}

		private static System.String attribute(System.Xml.XmlElement root, System.String element, System.String name)
		{
			System.Xml.XmlElement child = (System.Xml.XmlElement) root.SelectSingleNode(element);
			return child != null ? child.GetAttribute(name) : "";
		}

		/// <summary>
		/// Fills the licence from checkout data: 1 connection, 2 licence id, 3 feature, 4 user,
		/// 5 host, 6 start, 7 expiry, 8 timeout in seconds, 9 included features, 10 key. A key that
		/// the licence manager does not accept invalidates the licence.
		/// </summary>
		protected internal virtual void set(System.String[] args, License license)
		{
			CLicense record = (CLicense) license;
			record.setConnectionID(args[1] != null ? args[1] : "");
			record.setLicenseID(args[2] != null ? args[2] : "");
			record.setFeatureID(args[3] != null ? args[3] : "");
			record.setUserID(args[4] != null ? args[4] : "");
			record.setHostID(args[5] != null ? args[5] : "");
			if (args[6] != null && !StringImpl.equals(args[6], ""))
			{
				record.setStartTimestamp(new java.util.Date(args[6]));
			}
			if (args[7] != null && !StringImpl.equals(args[7], ""))
			{
				record.setExpiryTimestamp(new java.util.Date(args[7]));
			}
			if (args[8] != null && !StringImpl.equals(args[8], ""))
			{
				record.setTimeoutSeconds(java.lang.Double.parseDouble(args[8]));
			}
			record.setIncludedFeatures(args[9] != null ? args[9] : "");
			if (!record.setLicenseKey(args[10]))
			{
				record.invalidate();
			}
		}
	}
}
