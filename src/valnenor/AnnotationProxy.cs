using System;
using System.Xml;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{   
    /// <summary>
    /// Wraps an AIM Annotation element. Only derived classes construct it, and they must set m_annotation
    /// first, since every getter reads it unchecked.
    /// </summary>
    public class AnnotationProxy
    {
        protected internal XmlElement m_annotation;
        public string GetAimVersion()
        {
            System.String ret = null;
            ret = m_annotation.GetAttribute("aimVersion");
            return ret;
        }
        public string GetComment()
        {
            System.String ret = m_annotation.GetAttribute("comment");
            return ret;
        }
        public string GetName()
        {
            System.String ret = null;
            ret = m_annotation.GetAttribute("name");
            return ret;
        }
        public string GetUID()
        {
            System.String ret = m_annotation.GetAttribute("uniqueIdentifier");
            return ret;
        }
        public void SetComment(string comment)
        {
            m_annotation.SetAttribute("comment", comment);
        }
        public void SetName(string name)
        {
            m_annotation.SetAttribute("name", name);
        }
        public void SetUID(string uid)
        {
            m_annotation.SetAttribute("uniqueIdentifier", uid);
        }
        /// <summary>
        /// Hands out the same element, not a copy.
        /// </summary>
        public XmlElement GetAnnotation()
        {
            return m_annotation;
        }
        protected AnnotationProxy()
        {
        }
    }
}
