using System;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class TextAnnotationProxy
    {
        protected unsafe aim_lib.TextAnnotation* m_textAnnotation;
        public unsafe aim_lib.TextAnnotation* GetTextAnnotation()
        {
            aim_lib.TextAnnotation* ret = m_textAnnotation;
            return ret;
        }
        public unsafe string GetText()
        {
            System.String ret = null;
            ret = new String(m_textAnnotation->GetText());
            return ret;
        }
        public unsafe void SetConnectorPoints(MultiPointProxy connectorPoints)
        {
            // Reinterprets the proxy's shape pointer as a MultiPoint, so connectorPoints must
            // actually wrap one.
            m_textAnnotation->SetConnectorLinePoints((aim_lib.MultiPoint*)(connectorPoints.GetGeometricShape()));
        }
    };
}
