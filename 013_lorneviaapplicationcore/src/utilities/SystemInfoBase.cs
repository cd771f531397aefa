using com.ms.vjsharp.lang;

namespace lornevia.application.core.utilities
{
	/// <summary>
	/// Has no members here.
	/// </summary>
	public class SystemInfoBase
    {

        public SystemInfoBase()
        {
        }
    }
}
