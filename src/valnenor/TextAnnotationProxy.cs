/*
 * Holds an AIM TextAnnotation element whose text attribute is read and written directly, and whose
 * connector points come from a MultiPointProxy shape.
 */
using System;
using System.Xml;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class TextAnnotationProxy
    {
        protected XmlElement m_textAnnotation = AimElement.add(new XmlDocument(), "TextAnnotation", null, "text");
        public XmlElement GetTextAnnotation()
        {
            return m_textAnnotation;
        }
        public string GetText()
        {
            System.String ret = null;
            // GetAttribute gives an empty string, not null, when the attribute is absent.
            ret = m_textAnnotation.GetAttribute("text");
            return ret;
        }
        public void SetText(string text)
        {
            m_textAnnotation.SetAttribute("text", text);
        }
        public void SetConnectorPoints(MultiPointProxy connectorPoints)
        {
            // Only the proxy's GeometricShape element is passed, as a single item.
            AimElement.setCollection(m_textAnnotation, "multiPoint", "MultiPoint", new XmlElement[] { connectorPoints.GetGeometricShape() });
        }
    };
}
