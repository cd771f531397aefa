using System;
using System.Windows.Forms;
using System.Xml;
using com.ms.vjsharp;
using java;
using java.lang;
using java.util;
using lornevia.application.data;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;


namespace lornevia.application.ui.studylistbrowser
{
	///<summary>
	///
	/// Utility functions for the StudyListControl XML
	/// 
	///</summary>
	
	public class StudyListXmlUtil
	{
		/// <summary>
		/// Single-slot array used both as the lazy holder and as the lock object for the
		/// double-checked initialisation below.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];

		private static LocaleResourceManager getLrmInstance()
		{
			// Double-checked: the unlocked test avoids locking once bound, the locked test stops
			// two threads both binding the manager.
			if (null == lrm[0])
			{
				lock (lrm)
				{
					if (null == lrm[0])
					{
						lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}

		private static Map resourceMap;

		///<summary>
		/// Get the Map of localised resources resources
		///</summary>
		private static Map getResourceMap()
		{
			// Not locked; concurrent first calls may each fetch the map, and the last assignment
			// wins.
			if (null == resourceMap)
			{
				resourceMap = getLrmInstance().getResourceMap();
			}
			return resourceMap;
		}

		///<summary>
		/// Resolve the named attribute of the given node, modify the DOM and return the resolved value.
		///</summary>
		public static String resolveItem(XmlNode node, String itemName)
		{
			XmlNode att;
			att = node.Attributes.GetNamedItem(itemName);
			String resolvedValue;
			resolvedValue = getItem(node, itemName);
			// Writes the resolved text back into the DOM, so a later call sees plain text and no
			// longer looks the key up.
			att.Value = resolvedValue;
			return resolvedValue;
		}

		///<summary>
		/// Get the named attribute of the given node and return the resolved value.
		///</summary>
		public static String getItem(XmlNode node, String itemName)
		{
			XmlNode att;
			// Throws if the node has no attribute of that name; callers must pass names that
			// exist.
			att = node.Attributes.GetNamedItem(itemName);
			String originalValue;
			originalValue = att.Value;
			String resolvedValue;
			String value;
			String[] tokens;
			// Only values starting with "${" are placeholders; anything else, including an empty
			// string, is returned unchanged.
			if (!originalValue.StartsWith(PREFIX, StringComparison.Ordinal))
			{
				resolvedValue = originalValue;
			}
			else
			{
				value = originalValue;

				// The first token is the resource key and the second the fallback text used when
				// the key is absent from the resource map.
				tokens = lornevia.util.Preference.ExtractorImpl.extract(value, 0, new int[2]);
				resolvedValue = tokens[1];
				if (getResourceMap().containsKey(tokens[0]))
				{
					// Reads the field directly, relying on the containsKey call just above having
					// loaded it.
					resolvedValue = (String)resourceMap.get(tokens[0]);
				}
			}
			return resolvedValue;
		}

		///<summary>
		/// Get the named attribute of the given node and return its default value.
		///</summary>
		public static String getDefaultItem(XmlNode node, String itemName)
		{
			XmlNode att;
			att = node.Attributes.GetNamedItem(itemName);
			String originalValue;
			originalValue = att.Value;
			String resolvedValue;
			String[] tokens;
			if (!originalValue.StartsWith(PREFIX, StringComparison.Ordinal))
			{
				resolvedValue = originalValue;
			}
			else
			{
				// Same extraction as getItem but never consults the resource map, so only the
				// fallback text is returned.
				tokens = lornevia.util.Preference.ExtractorImpl.extract(originalValue, 0, new int[2]);
				resolvedValue = tokens[1];
			}
			return resolvedValue;
		}

		public new virtual System.Object MemberwiseClone()
		{
			global::com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		public override String ToString()
		{
			return global::com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}

		public StudyListXmlUtil()
		{
		}

		/// <summary>
		/// Ordinal comparison keeps this match independent of the current culture.
		/// </summary>
		private const String PREFIX = "${";
	}
}
