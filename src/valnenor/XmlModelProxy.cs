using System;
using System.Linq;
using System.Xml;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class XmlModelProxy : BaseModelProxy
    {
        /// <summary>
        /// The annotation as an AIM XML document, with its XML declaration.
        /// </summary>
        public string WriteAnnotationToString(AnnotationProxy annotationProxy) {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));
            document.AppendChild(document.ImportNode(annotationProxy.GetAnnotation(), true));
            return document.OuterXml;
        }
        /// <summary>
        /// Takes the annotation, whole, from an AIM XML document.
        /// </summary>
        public void ReadFromXmlString(AnnotationProxy annotationProxy, string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            annotationProxy.m_annotation = document.DocumentElement;
        }
    }
}
