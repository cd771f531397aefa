/*
 * Constant names for installer setup properties, each in two forms: the bare name and the same
 * name with INSTALL_PREFIX in front. INSTALLER_PROPERTIES collects the bare names so callers can
 * loop over every known property and add the prefix themselves to get the preference key.
 */
namespace lornevia.application.installer
{
  public class BaseInstallerProperties
  {
    /// <summary>
    /// Prepended to a bare property name to form its preference key, so "TARGETDIR" becomes
    /// "Install_TARGETDIR".
    /// </summary>
    public const string INSTALL_PREFIX = "Install_";
    public const string DEBUGINSTALL_PROPERTY = "DEBUGINSTALL";
    public const string SOURCEDIR_PROPERTY = "SOURCEDIR";
    public const string TARGETDIR_PROPERTY = "TARGETDIR";
    public const string ALLUSERS_PROPERTY = "ALLUSERS";
    public const string UPDATEMODE_PROPERTY = "UPDATEMODE";
    public const string USERNAME_PROPERTY = "USERNAME";
    public const string APPDATAFOLDER_PROPERTY = "AppDataFolder";
    public const string COMMONAPPDATAFOLDER_PROPERTY = "CommonAppDataFolder";
    public const string COMMONPROGRAMFOLDER_PROPERTY = "CommonProgramFolder";
    public const string QUIETMODE_PROPERTY = "QUIETMODE";
    public const string RELEASEMODE_PROPERTY = "RELEASEMODE";
    public const string BANNER_PROPERTY = "BANNER";
    /// <summary>
    /// These values are written out as literals, not built from INSTALL_PREFIX, so changing the
    /// prefix means editing each one to match. They are static readonly rather than const, so other
    /// assemblies read them at run time instead of copying the values in when they compile.
    /// </summary>
    public static readonly string DEBUGINSTALL_IPROPERTY = "Install_DEBUGINSTALL";
    public static readonly string SOURCEDIR_IPROPERTY = "Install_SOURCEDIR";
    public static readonly string TARGETDIR_IPROPERTY = "Install_TARGETDIR";
    public static readonly string ALLUSERS_IPROPERTY = "Install_ALLUSERS";
    public static readonly string UPDATEMODE_IPROPERTY = "Install_UPDATEMODE";
    public static readonly string USERNAME_IPROPERTY = "Install_USERNAME";
    public static readonly string APPDATAFOLDER_IPROPERTY = "Install_AppDataFolder";
    public static readonly string COMMONAPPDATAFOLDER_IPROPERTY = "Install_CommonAppDataFolder";
    public static readonly string COMMONPROGRAMFOLDER_IPROPERTY = "Install_CommonProgramFolder";
    public static readonly string QUIETMODE_IPROPERTY = "Install_QUIETMODE";
    public static readonly string RELEASEMODE_IPROPERTY = "Install_RELEASEMODE";
    public static readonly string BANNER_IPROPERTY = "Install_BANNER";
    /// <summary>
    /// The array length is fixed at 12 and must match the number of entries listed; adding a
    /// property means adding it here and raising the size. These are the bare setup names; their
    /// preferences carry INSTALL_PREFIX in front.
    /// </summary>
    public static readonly string[] INSTALLER_PROPERTIES = new string[12]
    {
      BaseInstallerProperties.DEBUGINSTALL_PROPERTY,
      BaseInstallerProperties.SOURCEDIR_PROPERTY,
      BaseInstallerProperties.TARGETDIR_PROPERTY,
      BaseInstallerProperties.ALLUSERS_PROPERTY,
      BaseInstallerProperties.UPDATEMODE_PROPERTY,
      BaseInstallerProperties.USERNAME_PROPERTY,
      BaseInstallerProperties.APPDATAFOLDER_PROPERTY,
      BaseInstallerProperties.COMMONAPPDATAFOLDER_PROPERTY,
      BaseInstallerProperties.COMMONPROGRAMFOLDER_PROPERTY,
      BaseInstallerProperties.QUIETMODE_PROPERTY,
      BaseInstallerProperties.RELEASEMODE_PROPERTY,
      BaseInstallerProperties.BANNER_PROPERTY
    };
  }
}
