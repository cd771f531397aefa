/*
 * Empty base class, with no members, that XmlModelProxy derives from.
 */
using System.Security.Permissions;
using System.Runtime.CompilerServices;


namespace valnenor
{
    public class BaseModelProxy
    {
        public BaseModelProxy()
        {
        }
    }
}
