using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace lornevia.application.installer
{
  public partial class Bootstrap
  {
    /// <summary>
    /// The settings file in TARGETDIR whose [Bootstrap] section names the Program that installs
    /// the product and the Arguments that start it.
    /// </summary>
    public const string BOOTSTRAP_FILE = "Bootstrap.ini";

    /// <summary>
    /// Runs the program named in TARGETDIR's Bootstrap.ini with the install action and every
    /// installer property as "-Dlornevia/application/..." system properties, and waits for it.
    /// The product's installers then install or uninstall it; a non-zero exit fails the step.
    /// </summary>
    private void doIt(bool install, IDictionary stateSaver)
    {
      this.install = install;
      this.stateSaver = stateSaver;
      pushDir();
      try
      {
        string ini = Path.Combine(Directory.GetCurrentDirectory(), BOOTSTRAP_FILE);
        string program = getProfileString(ini, "Program");
        StringBuilder arguments = new StringBuilder(getProfileString(ini, "Arguments"));
        arguments.Append(define("InstallAction", install ? "install" : "uninstall"));
        // The extra properties named in MsiProperties go along with the known ones.
        ArrayList names = new ArrayList(BaseInstallerProperties.INSTALLER_PROPERTIES);
        names.Add("MsiProperties");
        names.AddRange(getProperty("MsiProperties").Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries));
        foreach (string name in names)
        {
          string value = getProperty(name);
          if (value != "")
          {
            arguments.Append(define(BaseInstallerProperties.INSTALL_PREFIX + name, value));
          }
        }
        debug("Running " + program + " " + arguments);
        ProcessStartInfo info = new ProcessStartInfo(Path.GetFullPath(program), arguments.ToString().Trim());
        info.UseShellExecute = false;
        Process process = Process.Start(info);
        process.WaitForExit();
        if (process.ExitCode != 0)
        {
          string text = program + " ended with exit code " + process.ExitCode + ".";
          error(text);
          throw new InstallException(text);
        }
      }
      finally
      {
        popDir();
      }
    }

    private string getProfileString(string file, string key)
    {
      StringBuilder value = new StringBuilder(1024);
      GetPrivateProfileString("Bootstrap", key, "", value, value.Capacity, file);
      return value.ToString().Trim();
    }

    private static string define(string name, string value)
    {
      // A trailing backslash (as TARGETDIR has) would escape the closing quote.
      if (value.EndsWith("\\"))
      {
        value += "\\";
      }
      return " \"-Dlornevia/application/" + name + "=" + value + "\"";
    }
  }
}
