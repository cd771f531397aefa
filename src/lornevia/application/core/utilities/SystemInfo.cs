/*
 * Reports screen sizes and the system directory. The monitor count can be lowered, but not raised,
 * through a stored preference, and the display width depends on that count.
 */
namespace lornevia.application.core.utilities
{
    using System;
    using System.Windows.Forms;
    using java.lang;
    using System = global::System;
    using lornevia.util;

	public class SystemInfo : SystemInfoBase
    {
        /// <summary>
        /// The preference defaults to the real count and is capped at it: with 2 monitors and a
        /// preference of 3 the result is 2, and a preference of 1 gives 1. A zero or negative
        /// preference passes through unchanged.
        /// </summary>
        public static System.Int32 getMonitorCount()
        {
            int real = SystemInformation.MonitorCount;
            int overridden = real;
            
            overridden = Preference.getInt(Class.FromType(typeof(SystemInfo)), "MonitorCount", real);
            if (overridden > real)
            {
                overridden = real;
            }
            
            return (System.Int32) overridden;
        }
        
        /// <summary>
        /// Assumes every monitor is as wide as the primary one: two monitors 1920 pixels wide give
        /// 3840.
        /// </summary>
        public static System.Int32 getDisplayWidth()
        {
            System.Drawing.Size dispSize = SystemInformation.PrimaryMonitorSize;
            int width = dispSize.Width*getMonitorCount();
            return (System.Int32) width;
        }
        
        /// <summary>
        /// Uses the height of a maximized window on the primary monitor, not the full monitor
        /// height.
        /// </summary>
        public static System.Int32 getDisplayHeight()
        {
            System.Drawing.Size dispSize = SystemInformation.PrimaryMonitorMaximizedWindowSize;
            
            int height = dispSize.Height ;
            return (System.Int32) height;
        }
        
        /// <summary>
        /// Falls back to the fixed path only when Environment.SystemDirectory is null or empty.
        /// </summary>
        public static System.String getSystemPath()
        {
            System.String path = "C:\\Windows\\System32";
            System.String sysDir = System.Environment.SystemDirectory;
            if (sysDir != null && sysDir.Length > 0)
            {
                path = sysDir;
            }
            return path;
        }
    }
}
