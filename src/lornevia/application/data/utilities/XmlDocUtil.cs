/*
 * Loads an XML document from a stream found by path through Preference and rewrites placeholder
 * attribute values in place. XmlResolver is null, so external resources named by the document are
 * not fetched while it loads. Resolution visits every node recursively from the document's
 * top-level children and touches only attribute values starting with "${". Text content is left as
 * it is.
 */
namespace lornevia.application.data.utilities
{
	using System;
	using System.Collections;
	using Xml = System.Xml;
	
	/// <summary>  Utility class that provides access to .NET data document related functions.
	/// </summary>
	public sealed class XmlDocUtil
	{
		private const System.String PREFIX = "${";
		
		public static System.Xml.XmlDocument readModel(System.String path, java.util.Map resourceMap)
		{
			Xml.XmlDocument doc = new Xml.XmlDocument();
			doc.XmlResolver = null;
			lornevia.util.InputMemoryStream input = new lornevia.util.InputMemoryStream(lornevia.util.Preference.getInputStream((java.lang.Class) null, path));
			doc.Load(input);
			resolveXmlDocument(doc, resourceMap);
			return doc;
		}
		
		/// <summary>
		/// Recurses from each top-level child of the document, so every descendant is visited.
		/// </summary>
		public static void  resolveXmlDocument(System.Xml.XmlDocument doc, java.util.Map resourceMap)
		{
            System.Collections.IEnumerator it = doc.GetEnumerator( );
            while (it.MoveNext())
            {
                Xml.XmlNode current = (Xml.XmlNode) it.Current;
                resolveXmlNode(current, resourceMap);
            }
		}
		
		public static void  resolveXmlNode(System.Xml.XmlNode node, java.util.Map resourceMap)
		{
			// Attributes is null for non-element nodes; the attribute method returns early for
			// that case.
			resolveXmlNodeAttributes(node.Attributes, resourceMap);
			
			Xml.XmlNodeList nodeList = node.ChildNodes;
			if (nodeList == null || nodeList.Count == 0)
			{
				return ;
			}
			
			for (int i = 0; i < nodeList.Count; i++)
			{
				Xml.XmlNode child = nodeList.Item(i);
				resolveXmlNode(child, resourceMap);
			}
		}
		
		public static void  resolveXmlNodeAttributes(System.Xml.XmlAttributeCollection attrList, java.util.Map resourceMap)
		{
            if ( attrList == null || attrList.Count == 0 )
            {
                return ;
            }

            System.Collections.IEnumerator it = attrList.GetEnumerator( );
            while ( it.MoveNext() )
            {
                Xml.XmlNode current = ( Xml.XmlNode ) it.Current;
                System.String val = current.Value;
                if ( !val.StartsWith( PREFIX ) )
                {
                    continue;
                }

                // The extractor's first result is the map key. The second is the value kept when
                // the map has no such key, so every "${" value is replaced either way.
                String[] hit = lornevia.util.Preference.ExtractorImpl.extract( val, 0, new int[2] );
                String valKey = hit[1];
                if ( resourceMap.containsKey( hit[0] ) )
                {
                    valKey = ( System.String ) resourceMap.get( hit[0] );
                }
                current.Value = valKey;
            } // while
		}
	}
}
