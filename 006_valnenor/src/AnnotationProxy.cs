using System;
using aim_lib;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{   
    /// <summary>
    /// Wraps a native Annotation. Only derived classes construct it, and they must set m_annotation
    /// first, since every getter dereferences it unchecked.
    /// </summary>
    public class AnnotationProxy
    {
        protected unsafe Annotation* m_annotation;
        public unsafe string GetAimVersion()
        {
            System.String ret = null;
            ret = new String(m_annotation->GetAimVersion());
            return ret;
        }
        public unsafe string GetComment()
        {
            System.String ret = new String(m_annotation->GetComment());
            return ret;
        }
        public unsafe string GetName()
        {
            System.String ret = null;
            ret = new String(m_annotation->GetName());
            return ret;
        }
        public unsafe string GetUID()
        {
            System.String ret = new String(m_annotation->GetUid());
            return ret;
        }
        /// <summary>
        /// Hands out the same native pointer, not a copy.
        /// </summary>
        public unsafe Annotation* GetAnnotation()
        {
            Annotation* ret = m_annotation;
            return ret;
        }
        protected AnnotationProxy()
        {
        }
    }
}
