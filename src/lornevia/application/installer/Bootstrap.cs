/*
 * An Installer that the setup framework picks up through RunInstaller(true); Install and Uninstall
 * call the base step first, then doIt with a flag and the state dictionary. getProperty reads a
 * named value from the install Context and, while installing, copies it into the saved state.
 * Uninstall can then recover values that were passed only at install time. pushDir and popDir
 * switch the working directory to TARGETDIR and back and are meant to be used in pairs. debug
 * shows message boxes only when DEBUGINSTALL is non-empty.
 */
using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

namespace lornevia.application.installer
{
  [System.ComponentModel.RunInstaller(true)]
  public partial class Bootstrap : Installer
  {
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// getProperty saves values only while install is true and stateSaver is non-null; the
    /// constructor sets them to false and null.
    /// </summary>
    private bool install;
    private IDictionary stateSaver;

    /// <summary>
    /// Directory saved by pushDir; null means no push is outstanding, so a repeated push or pop
    /// does nothing.
    /// </summary>
    private String originalDir;

    public Bootstrap()
    {
      components = new System.ComponentModel.Container();
      install = false;
      stateSaver = null;
      originalDir = null;
    }

    /// <summary>
    /// Win32 call that reads one value from an INI-style file into the buffer, up to nSize
    /// characters.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
    private static extern int GetPrivateProfileString(string lpAppName,
        string lpKeyName, string lpDefault,
        StringBuilder lpReturnedString, int nSize,
                          string lpFileName);

    /// <summary>
    /// The key is never looked up; the caller's default is returned as given.
    /// </summary>
    private string getStringResource(string key, string def)
    {
      string returnString = def;
      return returnString;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    public override void Install(System.Collections.IDictionary stateSaver)
    {
      base.Install(stateSaver);

      doIt(true, stateSaver);
    }

    public override void Uninstall(System.Collections.IDictionary stateSaver)
    {
      base.Uninstall(stateSaver);

      doIt(false, stateSaver);
    }

    /// <summary>
    /// If TARGETDIR is missing, getProperty returns "" and SetCurrentDirectory throws.
    /// </summary>
    private void pushDir()
    {
      if (originalDir == null)
      {
        originalDir = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(getProperty("TARGETDIR"));
        debug("Changed from " + originalDir + " to " + Directory.GetCurrentDirectory());
      }
      else
      {
        debug("No directory change made as push had already been done.");
      }
    }

    private void popDir()
    {
      if (originalDir != null)
      {
        debug("Changed from " + Directory.GetCurrentDirectory() + " to " +  originalDir);
        Directory.SetCurrentDirectory(originalDir);
        originalDir = null;
      }
      else
      {
        debug("No directory change made as we're still in the original directory.");
      }
    }

    /// <summary>
    /// Example: at install with TARGETDIR=X, this returns X and stores it unless the name is
    /// already saved, so the first stored value wins. At uninstall without the parameter, it
    /// returns the saved X. A name found in neither place gives "".
    /// </summary>
    private string getProperty(string name)
    {
      string returnString = "";
      if (Context.Parameters.ContainsKey(name))
      {
        returnString = Context.Parameters[name];
        if (install && (stateSaver != null))
        {
          if (!stateSaver.Contains(name))
          {
            stateSaver.Add(name, returnString);
          }
        }
      }
      else
      {
        if (stateSaver != null)
        {
          if (stateSaver.Contains(name))
          {
            returnString = stateSaver[name].ToString();
          }
        }
      }
      return returnString;
    }

    /// <summary>
    /// The check goes through getProperty, so during install DEBUGINSTALL is also saved into the
    /// state.
    /// </summary>
    private void debug(string text)
    {
      if (getProperty("DEBUGINSTALL") != "")
      {
        MessageBox.Show(text, getStringResource("DebugTitle", "Installer Bootsrap"));
      }

    }

    /// <summary>
    /// Unlike debug, this shows the box whatever DEBUGINSTALL is.
    /// </summary>
    private void error(string text)
    {

      MessageBox.Show(text, getStringResource("ErrorTitle", "Installer Bootsrap"));
    }
  }
}
