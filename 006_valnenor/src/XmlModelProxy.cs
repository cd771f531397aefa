using System;
using System.Linq;
using aim_lib;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace valnenor
{
    public class XmlModelProxy : BaseModelProxy
    {
        unsafe public string WriteAnnotationToString(AnnotationProxy annotationProxy) {
            // This is the first-try buffer size in bytes. A larger result gets one retry.
            int maxlen = 501200;
            sbyte* ret = (sbyte*)System.Runtime.InteropServices.Marshal.AllocHGlobal((int)maxlen);
            int retval = ((XmlModel*)m_model)->WriteAnnotationToString(annotationProxy.GetAnnotation(), ret, maxlen);
            // A larger return is taken as the size needed, so 600000 gives a 600010-byte buffer.
            if (retval > maxlen)
            {
                maxlen = Math.Max(retval + 10, maxlen);
                System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)ret);
                ret = (sbyte*)System.Runtime.InteropServices.Marshal.AllocHGlobal((int)maxlen);
                retval = ((XmlModel*)m_model)->WriteAnnotationToString(annotationProxy.GetAnnotation(), ret, maxlen);
            }
            // Copy the text before freeing the buffer. The copy stops at the first zero byte.
            System.String s = (new String(ret));
            System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)ret);
            System.String result = s;
            return result;
        }
    }
}
