/*
 * Supplies the platform default folders that Locator uses when no preference overrides them. The
 * two common folders are the shared program-files and shared application-data folders, each with a
 * fixed subfolder; the base path is the application domain's base directory.
 */
using System;
using System.IO;

using com.ms.vjsharp.lang;

namespace lornevia.application.core.utilities
{
    public class LocatorHelper
    {
        public static System.String getCommonProgramPath()
        {
            String path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles);
            // Both helper folders add the fixed subfolder "Talvetro" to the platform folder.
            return Path.Combine(path, "Talvetro");
        }

        public static System.String getCommonDataPath()
        {
            System.String path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            return Path.Combine(path, "Talvetro");
        }

        public static System.String getBasePath()
        {
            // Backslashes are turned into forward slashes here, so Locator can append "/data" to
            // this value and formatPath can then fold any doubled slash.
            return StringImpl.replace(AppDomain.CurrentDomain.BaseDirectory, '\\', '/');
        }
    }
}
