using aim_lib;
using System.Security.Permissions;
using System.Runtime.CompilerServices;


namespace valnenor
{
    public class BaseModelProxy
    {
        /// <summary>
        /// XmlModelProxy casts this pointer to its concrete XmlModel type before use.
        /// </summary>
        unsafe protected BaseModel* m_model;
        public BaseModelProxy()
        {
        }
    }
}
