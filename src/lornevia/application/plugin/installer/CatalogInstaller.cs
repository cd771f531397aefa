/*
 * Holds the single shared catalog installer and the helpers it uses. Repair runs install again,
 * with a debug line written before and after. One helper finds a child node by exact runtime class
 * and optional name. Another picks the user or the shared product catalog location from two system
 * properties.
 */
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.xml;
using lornevia.xml.xpath;
using lornevia.util;
using lornevia.core;
using lornevia.imaging;
using System;
using java.util;
using java.io;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.services;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using Product = lornevia.c4.Product;

namespace lornevia.application.plugin.installer
{
	public partial class CatalogInstaller : BaseInstaller
	{
		[JavaFlags(12)]public static lornevia.xml.XmlNamespaceManager xmlNSManager = new lornevia.xml.XmlNamespaceManager();

		/// <summary>
		/// Created when the class loads. getInstance always returns this object, so every caller
		/// shares one installer and its logger.
		/// </summary>
		private static CatalogInstaller instance = new CatalogInstaller();

		[JavaFlags(4)]public CatalogInstaller()
		{
		}

		public static CatalogInstaller getInstance()
		{
			return instance;
		}

		public override void repair(Product product)
		{
			string identifier = productIdentifier(product);
			logger.debug(new java.lang.StringBuffer().append("CatalogInstaller.repair() called with [").append(identifier).append("].").ToString());
			install(product);
			logger.debug(new java.lang.StringBuffer().append("CatalogInstaller.repair() for [").append(identifier).append("] complete.").ToString());
		}

		/// <summary>
		/// Scans the parent's children in order and returns the first one whose runtime class
		/// equals klass exactly, so subclasses don't match. A null name accepts any name. Returns
		/// null when nothing matches.
		/// </summary>
		[JavaFlags(12)]public static XPath.Node getNode(XPath.ParentNode parent, java.lang.Class klass, string name)
		{
			XPath.Node node = null;
			Iterator it = parent.children();
			while (it.hasNext())
			{
				XPath.Node item = (XPath.Node)it.next();
				if (ObjectImpl.getClass(item) == klass)
				{
					if (name == null || StringImpl.equals(item.name(), name))
					{
						node = item;
						break;
					}
				}
			}
			return node;
		}

		[JavaFlags(12)]public static string getCatalogInstallLocation()
		{
			string allUsers = java.lang.System.getProperty("lornevia/application/Install_ALLUSERS", "");
			bool releaseMode = java.lang.Boolean.getBoolean("lornevia/application/Install_RELEASEMODE");
			string destination;
			// The user catalog is chosen only when ALLUSERS is blank after trimming and
			// RELEASEMODE is set to "true". For example, an unset ALLUSERS with RELEASEMODE "true"
			// gives the user catalog. An ALLUSERS of "1", or a missing RELEASEMODE, gives the
			// shared catalog.
			if (StringImpl.equals(StringImpl.trim(allUsers), "") && releaseMode != false)
			{
				destination = ProductCatalog.getUserCatalogLocation();
			}
			else
			{
				destination = ProductCatalog.getSharedCatalogLocation();
			}
			return destination;
		}
	}
}
