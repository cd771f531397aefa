/*
 * Backs up or restores an application's settings files and registry keys, driven by an XML
 * description file named on the command line. Main stores the arguments and the per-user and
 * shared data paths in static fields, then calls DoBackup or DoRestore on a new instance. Each
 * mode reads the description, walks its FILES tree to fill two parallel lists of live and backup
 * paths, copies between them, then exports or imports each listed registry key through regedit.
 * During restore, a file whose backup path contains the install properties name is merged key by
 * key rather than copied, using PROPERTY rules loaded beforehand.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace BackupSettingsUtil
{
    /// <summary>
    /// One instance runs one mode; the static fields are set by Main before the instance is created
    /// and are read by every instance method.
    /// </summary>
    class BackupSettingsUtil
    {
        /// <summary>
        /// Matched as a substring of the backup path in restoreFile, so any file whose path
        /// contains this text is merged instead of copied.
        /// </summary>
        const String INSTALLPROPERTIESFILE = @"install.properties";
        static string _fileDesc;
        static string _dirBase;
        /// <summary>
        /// Gets the application name appended by DoBackup or DoRestore before the file lists are
        /// built.
        /// </summary>
        static string _userDataPath;         // Per user
        static string _allDataPath;          // Shared between users
        /// <summary>
        /// Root of the backup tree; files go under its app, usr or all subfolders and registry
        /// exports sit directly in it.
        /// </summary>
        static string _dirBackup;
        static string _mode;
        /// <summary>
        /// Kept parallel with fileListRestore: entry x of one is always paired with entry x of the
        /// other, because TraverseFileList adds to both together.
        /// </summary>
        private ArrayList fileListBackup = new ArrayList(); // array of strings
        private ArrayList fileListRestore = new ArrayList(); // array of strings
        /// <summary>
        /// Maps a property name to its PropertyAction; filled by populatePropertyActions before any
        /// file is restored.
        /// </summary>
        private SortedList propertyActions = new SortedList();

        /// <summary>
        /// Windows Forms expects a single-threaded apartment for the message boxes shown by Warning
        /// and Error.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Arguments past the fourth are ignored.
            if (args.Length < 4)
            {
                System.Console.WriteLine("Usage: BackupSettingsUtil <DescFileName.xml> <BaseDir> <BackupDir> <backup|restore>");
                // Waits for input so the usage text stays visible before the program exits.
                System.Console.Read();
                return;
            }

            _fileDesc = args[0];
            _dirBase = args[1];
            _dirBackup = args[2];
            // Both data paths end with a backslash so the application name can be appended
            // directly.
            _userDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Talvetro\";
            _allDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Talvetro\";
            _mode = args[3];

            BackupSettingsUtil bsu = new BackupSettingsUtil();

            // Mode matching ignores case, so "Backup" and "BACKUP" are accepted.
            switch (_mode.ToLower())
            {
            case "backup":
                bsu.DoBackup();
                break;

            case "restore":
                bsu.DoRestore();
                break;

            default:
                System.Console.WriteLine("Unknown mode: must be \"backup\" or \"restore\"");
                break;
            }
        }


        /// <summary>
        /// Copies each live file found through the FILES tree into the backup tree, then exports
        /// each registry key; an IOException is reported separately, and any other failure, such as
        /// a missing APPLICATION root, is reported as a description-file error.
        /// </summary>
        internal void DoBackup()
        {
            try
            {
                XmlDocument fileDesc = new XmlDocument();
                // Stops the load from fetching external DTDs or entities referenced by the
                // description file.
                fileDesc.XmlResolver = null;
                try
                {
                    fileDesc.Load(_fileDesc);
                }
                catch (Exception e)
                {
                    Error("Fail to load file " + _fileDesc + ":" + e.Message);
                    return;
                }
                new XmlNodeReader(fileDesc);

                // Selects the root element; if it is not named APPLICATION this is null and the
                // next line throws, landing in the outer catch.
                XmlNode appNode = fileDesc.SelectSingleNode("APPLICATION");
                XmlNode appName = appNode.Attributes.GetNamedItem("name");
                string appNameStr = appName == null ? "<Unknown Name>" : appName.Value;
                System.Console.WriteLine("Backing up user settings for " + appNameStr + " to " + _dirBackup + "...");
                // Appending the name here means both data paths point at the application's own
                // folder only for the rest of this run.
                _userDataPath += appNameStr;
                _allDataPath += appNameStr;

                // Takes the first FILES element under any BACKUP element; without one, no files
                // are backed up but registry keys still are.
                XmlNode backupFiles = fileDesc.SelectSingleNode("descendant::BACKUP//descendant::FILES");
                if (backupFiles != null)
                {
                    PopulateFileList(ref backupFiles, _dirBase, true);
                }

                // A file can vanish between listing and copying, so existence is checked again;
                // the matching backup path shares index x.
                for (int x = 0; x < fileListRestore.Count; x++)
                {
                    if (File.Exists((string)fileListRestore[x]))
                    {
                        string backupDir = Path.GetDirectoryName((string)fileListBackup[x]);
                        // Create the backup directory if it doesn't exist
                        if (!Directory.Exists(backupDir))
                        {
                            Directory.CreateDirectory(backupDir);
                        }
                        // Overwrite is allowed, so a repeat backup replaces older copies.
                        File.Copy((string)fileListRestore[x], (string)fileListBackup[x], true);
                    }
                }

                // Each ENTRY without a key attribute is skipped.
                XmlNode backupRegistry = fileDesc.SelectSingleNode("descendant::BACKUP//descendant::REGISTRY");
                if (backupRegistry != null)
                {
                    XmlNodeList regList = backupRegistry.SelectNodes("descendant::ENTRY");
                    foreach (XmlNode n in regList)
                    {
                        XmlNode regPath = n.Attributes.GetNamedItem("key");
                        // Backslashes in the key become '#' to make a flat file name, e.g. key
                        // HKCU\Software\X is written to <BackupDir>\HKCU#Software#X.reg; DoRestore
                        // builds the same name to find it.
                        if (regPath != null)
                            ExportRegistry(_dirBackup + @"\" + regPath.Value.Replace(@"\", "#") + ".reg", regPath.Value);
                    }
                }
                System.Console.WriteLine("Backup succeeded");
            } 
            catch (IOException e)
            {
                // A failed copy stops the remaining files and all registry exports.
                Error("IO exceprion: " + e.Message);
            }
            catch (Exception e)
            {
                Error("Fail to parse description file " + _fileDesc + ":" + e.Message);
            }
        }


        /// <summary>
        /// Mirrors DoBackup in the other direction, but loads the PROPERTY rules first so that
        /// restoreFile can merge properties files while copying.
        /// </summary>
        internal void DoRestore()
        {
            try
            {
                XmlDocument fileDesc = new XmlDocument();
                fileDesc.XmlResolver = null;
                // Unlike DoBackup, a load failure here reaches the generic catch below.
                fileDesc.Load(_fileDesc);
                new XmlNodeReader(fileDesc);

                XmlNode appNode = fileDesc.SelectSingleNode("APPLICATION");
                XmlNode appName = appNode.Attributes.GetNamedItem("name");
                string appNameStr = appName == null ? "<Unknown Name>" : appName.Value;
                System.Console.WriteLine("Restoring user settings for " + appNameStr + " from " + _dirBackup + "...");
                _userDataPath += appNameStr;
                _allDataPath += appNameStr;

                // Only the RESTORE section is read, so a file is restored only if it is listed
                // there and a backup of it exists.
                XmlNode restoreFiles = fileDesc.SelectSingleNode("descendant::RESTORE//descendant::FILES");
                if (restoreFiles != null)
                {
                    PopulateFileList(ref restoreFiles, _dirBase, false);
                }

                // May be null; populatePropertyActions then leaves the rule table empty and every
                // property falls back to the default merge.
                XmlNode restoreProperties = fileDesc.SelectSingleNode("descendant::RESTORE//descendant::PROPERTIES");
                populatePropertyActions(restoreProperties);

                // Index x pairs the backup copy with the live path it was taken from.
                for (int x = 0; x < fileListRestore.Count; x++)
                {
                    if (File.Exists((string)fileListBackup[x]))
                    {
                        string restoreDir = Path.GetDirectoryName((string)fileListRestore[x]);
                        // Create the restore directory if it doesn't exist
                        if (!Directory.Exists(restoreDir)) 
                        {
                            Directory.CreateDirectory(restoreDir);
                        }
                        // restoreFile reports merge failures itself, so one bad properties file
                        // does not stop the loop.
                        restoreFile((string) fileListBackup[x], (string) fileListRestore[x]);
                    }
                }

                XmlNode restoreRegistry = fileDesc.SelectSingleNode("descendant::RESTORE//descendant::REGISTRY");
                if (restoreRegistry != null)
                {
                    XmlNodeList regList = restoreRegistry.SelectNodes("descendant::ENTRY");
                    foreach (XmlNode n in regList)
                    {
                        XmlNode regPath = n.Attributes.GetNamedItem("key");
                        if (regPath != null)
                        {
                            // Only keys whose exported .reg file exists in the backup folder are
                            // imported.
                            string regFile = _dirBackup + @"\" + regPath.Value.Replace(@"\", "#") + ".reg";
                            if (File.Exists(regFile))
                            {
                                ImportRegistry(regFile);
                            }
                        }
                    }
                }
                System.Console.WriteLine("Restore succeeded");
            } 
            catch (IOException e)
            {
                Error("IO exceprion: " + e.Message);
            }
            catch (Exception e)
            {
                Error("Fail to parse description file " + _fileDesc + ":" + e.Message);
            }
        }


        /// <summary>
        /// Reads each PROPERTY child into a rule keyed by property name; children that are not
        /// valid PROPERTY elements yield null and are skipped.
        /// </summary>
        private void populatePropertyActions(XmlNode node)
        {
            if ( node != null && node.HasChildNodes )
            {
                XmlNodeList childList = node.ChildNodes;
                for ( int i = 0; i < childList.Count; i++ )
                {
                    PropertyAction newAction = PropertyAction.createPropertyAction(childList.Item(i));
                    if ( newAction != null )
                    {
                        string propertyName = newAction.getPropertyName();
                        if ( propertyActions.ContainsKey(propertyName) )
                        {
                            Warning("Restore Process Property Action (" + propertyActions[propertyName] + 
                                ") is being overwritten by (" + newAction + ")");
                        }
                        // For a duplicate name the later element wins, after a warning naming both
                        // rules.
                        propertyActions[propertyName] = newAction;
                    }
                }
            }
        }


        /// <summary>
        /// Dispatches on the source path: a match on the install properties name is merged into the
        /// existing destination, anything else overwrites it.
        /// </summary>
        private void restoreFile(string src, string dst)
        {
            if ( src.Contains(INSTALLPROPERTIESFILE))
            {
                try
                {
                    mergePropertiesFile(src, dst);
                }
                catch ( Exception e )
                {
                    Error("Failed to properly restore " + dst + " {" + e + ")");
                }
            }
            else
            {
                File.Copy(src, dst, true);
            }
        }


        /// <summary>
        /// Java-style properties loader; a missing file yields an empty set, so a first restore
        /// merges into nothing.
        /// </summary>
        static java.util.Properties getProperties(string filename)
        {
            java.util.Properties properties = new java.util.Properties();

            // The stream is closed in finally so a parse error does not leave the file open.
            if ( File.Exists(filename))
            {
                java.io.FileInputStream fis = new java.io.FileInputStream(filename);
                try
                {
                    properties.load(fis);
                }
                finally
                {
                    fis.close();
                }
            }

            return properties;
        }


        /// <summary>
        /// Starts from the current destination values and walks the backup's keys: with no rule, a
        /// backup value is added only where the destination lacks the key; with a rule,
        /// performAction decides, and a null result leaves the destination value alone. Example, no
        /// rules: backup a=1,b=2 and destination a=5 give a=5,b=2.
        /// </summary>
        private void mergePropertiesFile(string src, string dst)
        {
            java.util.Properties srcProps = getProperties(src);
            java.util.Properties dstProps = getProperties(dst);
            java.util.Enumeration srcEnum = srcProps.propertyNames();

            while (srcEnum.hasMoreElements())
            {
                String propertyName = (String) srcEnum.nextElement();
                // Keys only in the destination are never visited, so they are always kept.
                if ( propertyActions.Contains(propertyName) )
                {
                    PropertyAction propertyAction = (PropertyAction)propertyActions[propertyName];
                    string oldProperty = srcProps.getProperty(propertyName);
                    string newProperty = dstProps.getProperty(propertyName);
                    string actionResult = propertyAction.performAction(oldProperty, newProperty);
                    if ( actionResult != null )
                        dstProps.setProperty(propertyName, actionResult);
                }
                else if ( dstProps.getProperty(propertyName) == null )
                    dstProps.setProperty(propertyName, srcProps.getProperty(propertyName));

            }
            // The merged set overwrites the destination file with an empty header comment.
            java.io.FileOutputStream fos = new java.io.FileOutputStream(dst);
            try
            {
                dstProps.store(fos, "");
            }
            finally
            {
                fos.close();
            }
        }


        /// <summary>
        /// Starts a walk from each child of FILES with an empty relative path, so the FILES
        /// element's own name never appears in paths.
        /// </summary>
        private void PopulateFileList(ref XmlNode inXmlNode, string path, bool backup)
        {
            if (inXmlNode.HasChildNodes)
            {
                XmlNode xNode;
                XmlNodeList xNodeList = inXmlNode.ChildNodes;
                for (int x = 0; x <= xNodeList.Count - 1; x++)
                {
                    xNode = inXmlNode.ChildNodes[x];
                    TraverseFileList(ref xNode, path, "", backup);
                }
            }
        }


        /// <summary>
        /// Elements with children add their name as a folder; a childless node with a name
        /// attribute adds a file. Example: FILES &gt; conf &gt; FILE name="a.ini" gives
        /// \conf\a.ini; the childless FILE's own name is not used.
        /// </summary>
        private void TraverseFileList(ref XmlNode inXmlNode, string appPath, string relativePath, bool backup)
        {
            if (inXmlNode.HasChildNodes)
            {
                XmlNode xNode;
                XmlNodeList xNodeList = inXmlNode.ChildNodes;
                // Assigned to the parameter, so the extended path reaches only this node's
                // descendants.
                relativePath = relativePath + @"\" + inXmlNode.Name;
                for (int x = 0; x <= xNodeList.Count - 1; x++)
                {
                    xNode = inXmlNode.ChildNodes[x];
                    TraverseFileList(ref xNode, appPath, relativePath, backup);
                }
            }
            else
            {
                // Text and comment nodes have no attributes, so this check lets them end the walk
                // without adding anything.
                XmlNode xName = inXmlNode.Attributes == null ? null : inXmlNode.Attributes.GetNamedItem("name");
                if (xName != null)
                {
                    relativePath = relativePath + @"\";
                    relativePath = relativePath + xName.Value; // This is the file name bit
                    // Each file is added at most once: the first location found wins, and files
                    // found nowhere are silently left out.
                    if (backup)
                    {
                        // Look for the file first in app data dir, then in user data dir, then in shared data dir
                        if (File.Exists(appPath + relativePath))
                        {
                            fileListRestore.Add(appPath + relativePath);
                            fileListBackup.Add(_dirBackup + @"\app" + relativePath);
                        }
                        else if (File.Exists(_userDataPath + relativePath))
                        {
                            fileListRestore.Add(_userDataPath + relativePath);
                            fileListBackup.Add(_dirBackup + @"\usr" + relativePath);
                        }
                        else if (File.Exists(_allDataPath + relativePath))
                        {
                            fileListRestore.Add(_allDataPath + relativePath);
                            fileListBackup.Add(_dirBackup + @"\all" + relativePath);
                        }
                    }
                    else
                    {
                        // Look for the file in the backup folders
                        if (File.Exists(_dirBackup + @"\app" + relativePath))
                        {
                            // The backup subfolder picks the destination: app maps back under
                            // BaseDir, usr to the per-user path, all to the shared path.
                            fileListRestore.Add(appPath + relativePath);
                            fileListBackup.Add(_dirBackup + @"\app" + relativePath);
                        }
                        else if (File.Exists(_dirBackup + @"\usr" + relativePath))
                        {
                            fileListRestore.Add(_userDataPath + relativePath);
                            fileListBackup.Add(_dirBackup + @"\usr" + relativePath);
                        }
                        else if (File.Exists(_dirBackup + @"\all" + relativePath))
                        {
                            fileListRestore.Add(_allDataPath + relativePath);
                            fileListBackup.Add(_dirBackup + @"\all" + relativePath);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Runs regedit's export switch and waits for it, so exports finish one at a time; a
        /// failure gives a warning and the next key is still tried.
        /// </summary>
        private void ExportRegistry(string regFile, string registryKey)
        {
            try
            {
                string regProgram = "regedit.exe";
                // Both arguments are quoted because the file and key names may contain spaces.
                Process regProcess = Process.Start(regProgram, @"/e """ + regFile + @""" """ + registryKey + @"""");
                regProcess.WaitForExit();
            }
            catch (Exception e)
            {
                Warning("Could not export registry key: " + e.Message);
            }
        }


        private void ImportRegistry(string regFile)
        {
            try
            {
                // The /s switch imports without regedit's confirmation prompt; waiting keeps
                // imports in order.
                Process regProcess = Process.Start("regedit.exe", @"/s  """ + regFile + @"""");
                regProcess.WaitForExit();
            }
            catch (Exception e)
            {
                Warning("Could not import registry key: " + e.Message);
            }
        }


        /// <summary>
        /// Both helpers show a modal message box, so the run pauses until the user dismisses it.
        /// </summary>
        protected void Warning(string text)
        {
            MessageBox.Show(text, "BackupSettingsUtil", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        protected void Error(string text)
        {
            MessageBox.Show(text, "BackupSettingsUtil", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
    
    /// <summary>
    /// Holds one restore rule: a property name and an action string, built only through the factory
    /// methods.
    /// </summary>
    class PropertyAction
    {
        /// <summary>
        /// Action strings recognised by performAction; matching is case-sensitive.
        /// </summary>
        internal static class Action
        {
            internal const String ELMLicense = "ELMLicense";
            internal const String KeepOld = "keepOld";
            internal const String SkipOld = "skipOld";
        }
	
        const String NAMEATTRIBUTE = "name";
        const String ACTIONATTRIBUTE = "action";
        const String PROPERTYACTION = "PROPERTY";

        String name;
        String action;

        private PropertyAction()
        {
        }

        /// <summary>
        /// Returns null unless the node is a PROPERTY element with attributes; a missing name or
        /// action becomes empty and is then rejected by the overload below.
        /// </summary>
        public static PropertyAction createPropertyAction(XmlNode node)
        {

            // Matching on LocalName ignores any namespace prefix on the element.
            if (node == null || !node.LocalName.Equals(PROPERTYACTION) || node.Attributes == null)
            {
                return null;
            }

            XmlAttributeCollection attributes = node.Attributes;
            XmlAttribute nameNode;
            XmlAttribute actionNode;
            
            try 
            {
                nameNode = (XmlAttribute) attributes.GetNamedItem(NAMEATTRIBUTE);
                actionNode = (XmlAttribute) attributes.GetNamedItem(ACTIONATTRIBUTE);
            } 
            catch (InvalidCastException) 
            {
                return null;
            }

            string name = (nameNode == null) ? "" : nameNode.Value;
            string action = (actionNode == null) ? "" : actionNode.Value;

            return createPropertyAction(name, action);
        }

        /// <summary>
        /// Any non-empty action string is accepted, including ones performAction does not know.
        /// </summary>
        public static PropertyAction createPropertyAction(String name, String action)
        {
            if ( !isValidName(name) || !isValidAction(action) )
            {
                return null;
            } 
            
            PropertyAction pa = new PropertyAction();
            pa.name = name;
            pa.action = action;
            return pa;
        }

        private static bool isValidName(String name)
        {
            return name != null && name != "";
        }
        
        private static bool isValidAction(String action)
        {
            return action != null && action != "";
        }

        public String getPropertyName()
        {
            return name;
        }

        public String getActionType()
        {
            return action;
        }

        public override String ToString()
        {
            String result = name;
            result += " action: " + action;
            return result;
        }

        /// <summary>
        /// oldValue comes from the backup and newValue from the current destination; a null result
        /// tells mergePropertiesFile to leave the destination untouched.
        /// </summary>
        public String performAction(String oldValue, String newValue)
        {
            String actionResult = newValue;
            switch ( action )
            {
            // Keeps the backup value only when it ends with .xml in any case, e.g. old "lic.XML"
            // over new "x" gives "lic.XML"; otherwise the destination value stays.
            case PropertyAction.Action.ELMLicense:
                if ( oldValue != null && oldValue.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) )
                    actionResult = oldValue;
                break;

            // Prefers the backup value, falling back to the destination value when the backup has
            // none.
            case PropertyAction.Action.KeepOld:
                actionResult = ( oldValue == null ) ? newValue : oldValue;
                break;

            // Null means the destination value, or its absence, is kept as is.
            case PropertyAction.Action.SkipOld:
                actionResult = null;
                break;

            // Unknown actions return the destination value, which leaves it unchanged.
            default:
                break;
            }
            
            return actionResult;
        }



    }
}
