/*
 * Runs the BackupSettingsUtil executable and regedit as child processes through MonoProcess,
 * pointing HOME at a temporary directory per test. The first test writes a description XML naming
 * files, properties and a registry key. It backs them up, overwrites them as a new installation
 * would, restores, and checks the files, the merged properties and the registry value. The others
 * check that a comment among the described files is passed over and that bad arguments give usage
 * or an unknown-mode message.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace Lornevia.Tests
{
    public class BackupSettingsUtilTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a fresh home directory
        /// under the temp path.
        /// </summary>
        private readonly string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bsu-" + System.Guid.NewGuid())).FullName;

        /// <summary>
        /// Arguments go in the order description file, application directory, backup directory,
        /// mode. The environment keeps the tool's home and config inside the test directory.
        /// </summary>
        private int Run(string arguments, out string output)
        {
            Dictionary<string, string> environment = new Dictionary<string, string> { { "HOME", home }, { "XDG_CONFIG_HOME", Path.Combine(home, ".config") } };
            return MonoProcess.Run("BackupSettingsUtil.exe", arguments, out output, environment: environment);
        }

        [Fact]
        public void BackupThenRestoreCopiesFilesMergesPropertiesAndRoundTripsTheRegistry()
        {
            string app = Directory.CreateDirectory(Path.Combine(home, "app")).FullName;
            string backup = Path.Combine(home, "backup");
            Directory.CreateDirectory(Path.Combine(app, "cfg"));
            File.WriteAllText(Path.Combine(app, "cfg", "a.ini"), "old settings");
            File.WriteAllText(Path.Combine(app, "cfg", "install.properties"),
                "license=site.xml\nkept=old\nskipped=old\nonlyOld=1\n");
            string desc = Path.Combine(home, "desc.xml");
            // The description mirrors the cfg folder under FILES. For restore it also lists a
            // merge action per property and the registry key.
            File.WriteAllText(desc,
                "<APPLICATION name=\"Viewer\">" +
                "<BACKUP><FILES><cfg><FILE name=\"a.ini\"/><FILE name=\"install.properties\"/></cfg></FILES>" +
                "<REGISTRY><ENTRY key=\"HKEY_CURRENT_USER\\Software\\Talvetro\\Viewer\"/></REGISTRY></BACKUP>" +
                "<RESTORE><FILES><cfg><FILE name=\"a.ini\"/><FILE name=\"install.properties\"/></cfg></FILES>" +
                "<PROPERTIES><PROPERTY name=\"license\" action=\"ELMLicense\"/><PROPERTY name=\"kept\" action=\"keepOld\"/>" +
                "<PROPERTY name=\"skipped\" action=\"skipOld\"/></PROPERTIES>" +
                "<REGISTRY><ENTRY key=\"HKEY_CURRENT_USER\\Software\\Talvetro\\Viewer\"/></REGISTRY></RESTORE></APPLICATION>");
            string reg = Path.Combine(home, "set.reg");
            // A UTF-16 .reg file with the standard header that creates the key with Layout set to
            // 2x2. regedit runs with the same HOME as the tool, so both see one registry.
            File.WriteAllText(reg, "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_CURRENT_USER\\Software\\Talvetro\\Viewer]\r\n\"Layout\"=\"2x2\"\r\n", Encoding.Unicode);
            string output;
            Assert.Equal(0, MonoProcess.Run("regedit.exe", "/s \"" + reg + "\"", out output, environment: new Dictionary<string, string> { { "HOME", home } }));

            Assert.Equal(0, Run($"\"{desc}\" \"{app}\" \"{backup}\" backup", out output));
            Assert.Contains("Backup succeeded", output);
            // Files are copied under the backup directory into a folder named after the
            // application directory, app, keeping their cfg path.
            Assert.Equal("old settings", File.ReadAllText(Path.Combine(backup, "app", "cfg", "a.ini")));
            // The key is saved as a .reg file named after its path, with backslashes turned into
            // #.
            Assert.True(File.Exists(Path.Combine(backup, "HKEY_CURRENT_USER#Software#Talvetro#Viewer.reg")));

            // A new installation: new files, and the key gone.
            File.WriteAllText(Path.Combine(app, "cfg", "a.ini"), "new settings");
            File.WriteAllText(Path.Combine(app, "cfg", "install.properties"), "license=new.lic\nkept=new\nskipped=new\n");
            // A key name starting with a minus deletes the key, so the restore has to recreate it.
            File.WriteAllText(reg, "Windows Registry Editor Version 5.00\r\n\r\n[-HKEY_CURRENT_USER\\Software\\Talvetro\\Viewer]\r\n", Encoding.Unicode);
            Assert.Equal(0, MonoProcess.Run("regedit.exe", "/s \"" + reg + "\"", out output, environment: new Dictionary<string, string> { { "HOME", home } }));

            Assert.Equal(0, Run($"\"{desc}\" \"{app}\" \"{backup}\" restore", out output));
            Assert.Contains("Restore succeeded", output);
            // a.ini, listed under RESTORE, gets its backed-up content back.
            Assert.Equal("old settings", File.ReadAllText(Path.Combine(app, "cfg", "a.ini")));
            string merged = File.ReadAllText(Path.Combine(app, "cfg", "install.properties"));
            // The merge, old file against new: license keeps the old site.xml through its
            // ELMLicense action, kept keeps old, skipped takes new. onlyOld, missing from the new
            // file, is carried over.
            Assert.Contains("license=site.xml", merged);
            Assert.Contains("kept=old", merged);
            Assert.Contains("skipped=new", merged);
            Assert.Contains("onlyOld=1", merged);

            string export = Path.Combine(home, "check.reg");
            Assert.Equal(0, MonoProcess.Run("regedit.exe", $"/e \"{export}\" \"HKEY_CURRENT_USER\\Software\\Talvetro\\Viewer\"", out output, environment: new Dictionary<string, string> { { "HOME", home } }));
            // Exporting the key shows that the Layout value came back with the restore.
            Assert.Contains("\"Layout\"=\"2x2\"", File.ReadAllText(export));
        }

        [Fact]
        public void ACommentAmongTheFilesIsPassedOver()
        {
            // Creates app/cfg in one call, and Parent gives the app directory.
            string app = Directory.CreateDirectory(Path.Combine(home, "app", "cfg")).Parent.FullName;
            string backup = Path.Combine(home, "backup");
            File.WriteAllText(Path.Combine(app, "cfg", "a.ini"), "settings");
            string desc = Path.Combine(home, "desc.xml");
            File.WriteAllText(desc, "<APPLICATION name=\"Viewer\"><BACKUP><FILES><!-- the viewer's files -->" +
                "<cfg><FILE name=\"a.ini\"/></cfg></FILES></BACKUP></APPLICATION>");
            string output;
            // The exit code isn't asserted here. Success is judged by the message and the copied
            // file.
            MonoProcess.Run("BackupSettingsUtil.exe", $"\"{desc}\" \"{app}\" \"{backup}\" backup", out output,
                environment: new Dictionary<string, string> { { "HOME", home }, { "XDG_CONFIG_HOME", Path.Combine(home, ".config") } }, timeoutMs: 20000);
            Assert.Contains("Backup succeeded", output);
            Assert.Equal("settings", File.ReadAllText(Path.Combine(backup, "app", "cfg", "a.ini")));
        }

        [Fact]
        public void TooFewArgumentsPrintUsageAndAnUnknownModeIsNamed()
        {
            string output;
            // Two arguments are too few for the four the tool takes.
            Run("desc.xml base", out output);
            Assert.Contains("Usage: BackupSettingsUtil", output);
            // Four arguments with copy in the mode position: the count passes, and the mode is
            // rejected by name.
            Run("desc.xml base backup copy", out output);
            Assert.Contains("Unknown mode", output);
        }
    }
}
