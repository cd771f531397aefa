using System;

namespace lornevia.application.core.utilities
{
    public sealed partial class RegistryUtil
    {
        ///
        /// Returns the hive named by baseKey ("HKEY_CURRENT_USER" ...), ignoring case; null for
        /// any other name.
        ///
        private static Microsoft.Win32.RegistryKey createBaseKey(System.String baseKey)
        {
            switch (baseKey.ToUpper())
            {
                case "HKEY_CLASSES_ROOT":
                    return Microsoft.Win32.Registry.ClassesRoot;
                case "HKEY_CURRENT_USER":
                    return Microsoft.Win32.Registry.CurrentUser;
                case "HKEY_LOCAL_MACHINE":
                    return Microsoft.Win32.Registry.LocalMachine;
                case "HKEY_USERS":
                    return Microsoft.Win32.Registry.Users;
                case "HKEY_CURRENT_CONFIG":
                    return Microsoft.Win32.Registry.CurrentConfig;
            }
            return null;
        }

        ///
        /// Opens the key at path under the hive for reading; an empty path opens the hive itself.
        /// Null when the hive name is not valid or the key does not exist.
        ///
        private static Microsoft.Win32.RegistryKey openKey(System.String baseKey, System.String path)
        {
            Microsoft.Win32.RegistryKey reg = createBaseKey(baseKey);
            if (reg == null || path == null || path.Length == 0)
            {
                return reg;
            }
            return reg.OpenSubKey(path);
        }
    }
}
