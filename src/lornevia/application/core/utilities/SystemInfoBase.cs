using com.ms.vjsharp.lang;

namespace lornevia.application.core.utilities
{
	/// <summary>
	/// Facts about the machine the program runs on.
	/// </summary>
	public class SystemInfoBase
    {

        public SystemInfoBase()
        {
        }

        /// <summary>The host name of this machine.</summary>
        public static System.String getMachineName()
        {
            return System.Net.Dns.GetHostName();
        }
    }
}
