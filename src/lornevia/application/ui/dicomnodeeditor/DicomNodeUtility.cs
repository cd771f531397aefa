using lornevia.application.core.utilities;
using lornevia.application.services.iap;
using lornevia.util;
using Class = java.lang.Class;

namespace lornevia.application.ui.dicomnodeeditor
{
	
	/// <summary>A utility class used for reading & writing information in the
	/// <code>dicom.ini</code> file as well as all the configuration files in the
	/// c:\Toolkit\data\config directory. An instance of this class is not
	/// required, simply call the static methods. (The writing methods have not
	/// yet been implemented).
	/// </summary>
	/// <seealso cref="DicomNode">
	/// </seealso>
	public partial class DicomNodeUtility
	{
		/// <summary>key value to set in configuration file for finding storage services</summary>
		private const System.String STORAGESERVICES_PREFERENCE = "StoreSCUFile";
		
		/// <summary>key to set storage services file value
		/// </summary>
		public const System.String DCMSERVICES_PREFERENCE = "DcmServicesFile";
		
		/// <summary>default DICOM services file
		/// </summary>
		public const System.String DCMSERVICES_DEFAULT = "urn:lornevia.application.ui.dicomnodeeditor.DicomNodeEditorCore/resources/lornevia." + "application.dcmservices.xml";
		
		/// <summary>
		/// Character sequence that splits lines
		/// </summary>
		public const System.String NEWLINE = ("\r\n");
		
		/// <summary>
		/// Character sequence that splits tokens
		/// </summary>
		public const System.String SPACE = (" ");
		
		/// <summary>
		/// Character sequence that indicates a comment
		/// </summary>
		public const System.String COMMENTLINE = ("!        A configuration for ");
		
		/// <summary>
		/// Character sequence that indicates a comment
		/// </summary>
		public const System.String COMMENTCHAR = ("!");
		
		private const System.String CONFIGFILE = "DCconfig";
		
		private const System.String CONFIGBASEFILE = "DCconfig_base";
		
		private const System.String CONFIGFILETEMP = "DCconfigTemp";

		// ENTRIES IN DICOM FILES ...

		public const System.String TITLES = "Titles:";
		public const System.String AETITLE = "AETitle:";
		public const System.String ALIAS = ".Alias:";
		public const System.String DESCRIPTION = ".Description:";
		public const System.String PORT = ".Port:";
		public const System.String HOST = ".Host:";
		public const System.String LEVEL = ".Level:";
		
		// GENERAL AND STATIC VAR ...
		private static readonly System.String[] EMPTY_STRING_ARRAY = new System.String[0];
		private static readonly DicomNode[] EMPTY_DICOMNODE_ARRAY = new DicomNode[0];
		
		private static lornevia.application.core.interfaces.Logger getLogger()
			{
			if (logger == null)
				{
				logger = Log.getLogger(Class.FromType(typeof(DicomNodeUtility)).getName());
				}
			return logger;
			}
		
		private static System.String getConfigPath()
			{
			// The path is resolved once and cached in a static field; a null or empty value
			// triggers the lookup again.
			if (System.String.IsNullOrEmpty(configPath))
				{
				configPath = Preference.getString(Class.FromType(typeof(IAPMgr)), "DcConfigPath", "data/config");
				configPath = Locator.getAbsolutePath(configPath);
				
				if (configPath.StartsWith("urn:"))
					{
					getLogger().warning("Cannot save changes to DICOM nodes, [" + configPath + "] is not writable.");
					}
				}
			
			return configPath;
			}
		
		/// <summary> Returns the path and name of the file where DICOM configuration is stored.
		/// Included to keep direct dependencies on DICOM configuration to a minimum.
		/// </summary>
		/// <returns> The path and name of the file containing DICOM configuration.
		/// </returns>
		public static System.String getConfigFilePath()
			{
			return getConfigPath() + "/" + CONFIGFILE;
			}

		/// <summary> Gets the local AE configuration</summary>
		public static DicomNode getLocalAE()
			{
			return getDicomNode(getConfigFilePath(), getLocalAETitle());
			}

		private static System.String[] getMatchingLinesInFile(System.String filePath, LineChecker lineCheck)
			{
			// A limit of -1 is passed for the callers that want every matching line.
			return getMatchingLinesInFile(filePath, lineCheck, - 1);
			}

		/// <summary>Return the local AE Title from the config files</summary>
		public static System.String getLocalAETitle()
			{
			System.String localAETitle = null;
			LineChecker lineCheck = new LineStartChecker(AETITLE);
			System.String[] lines = getMatchingLinesInFile(getConfigFilePath(), lineCheck);
			if (lines.Length > 0)
				{
				System.String line = lines[0];
				System.String[] tokens = parseConfigLine(line);
				// parseConfigLine returns either no tokens or exactly two, so index 1 is safe once
				// the empty case has been handled.
				if (tokens.Length == 0)
					{
					getLogger().error("Invalid AE title configuration line: " + NEWLINE + line + NEWLINE + " in " + getConfigFilePath());
					return localAETitle;
					}
				// The text after the colon is trimmed, so "AETitle: LOCAL" gives "LOCAL".
				localAETitle = tokens[1].Trim();
				}
			else
				{
				getLogger().error(getConfigFilePath() + " does not contain a local AE title");
				}
			return localAETitle;
			}

		public static System.String[] parseConfigLine(System.String line)
			{
			System.String[] result = EMPTY_STRING_ARRAY;

			if (line == null)
				return result;

			// Check to make sure that the line contains a leading token followed by
			// data to the end of the line

			int fieldBoundary = line.IndexOf(':');
			// A colon at position 0 or as the last character leaves no key or no value, so the
			// line is rejected with an empty array.
			if (fieldBoundary <= 0 || fieldBoundary == line.Length - 1)
				return result;
			
			// Break the line into a (up to) two element string array

			result = new System.String[2];

			// The key keeps its colon, for example "Titles: A B" gives "Titles:" and " A B".
			result[0] = line.Substring(0, (fieldBoundary + 1) - (0));
			result[1] = line.Substring(fieldBoundary + 1);
			
			return result;
			}

		/// <summary>Return the Titles of all DcServer archives</summary>
		public static System.String[] getAllTitles()
			{
			System.String[] result = EMPTY_STRING_ARRAY;
			LineChecker lineCheck = new LineStartChecker(TITLES);
			System.String[] lines = getMatchingLinesInFile(getConfigFilePath(), lineCheck);
			if (lines.Length > 0)
				{
				// Only the first Titles line is used; any later ones are ignored.
				System.String line = lines[0];
				System.String[] tokens = parseConfigLine(line);
				if (tokens.Length != 2)
					{
					getLogger().error("Invalid Title Line (" + line + ")in " + getConfigFilePath());
					return result;
					}
				System.String buffer = tokens[1];
				System.String[] temp = Platform.split(buffer, null, true);
				result = new System.String[temp.Length];
				for (int count = 0; count < result.Length; count++)
					{
					result[count] = temp[count].Trim();
					}
				}
			else
				{
				getLogger().error("No AE titles stored in " + getConfigFilePath());
				}
			return result;
			}
		
		/// <summary>Reads the requested node from file, returns null if not found </summary>
		public static DicomNode getDicomNode(System.String filePath, System.String title)
			{
			DicomNode result = null;
			DicomNode[] nodes = getDicomNodes(filePath, new System.String[]{title});
			if (nodes.Length == 1)
				{
				result = nodes[0];
				}
			return result;
			}
		
		/// <summary>Reads all the requested nodes from the file, will not return null
		/// elements, nodes that are not found are left out
		/// </summary>
		public static DicomNode[] getDicomNodes(System.String filePath, System.String[] titles)
			{
			DicomNode[] result = EMPTY_DICOMNODE_ARRAY;
			if (titles == null || titles.Length == 0)
				return EMPTY_DICOMNODE_ARRAY;
			
			// A load factor of 1 and a capacity of titles+1 hold every requested title without
			// rehashing.
			System.Collections.IDictionary map = new System.Collections.Hashtable(titles.Length + 1, 1f);
			for (int count = 0; count < titles.Length; count++)
				map[titles[count]] = DicomNode.NullNode;
			
			LineChecker lineCheck = new LineStartChecker(titles);
			System.String[] lines = getMatchingLinesInFile(filePath, lineCheck);
			for (int count = 0; count < lines.Length; count++)
				{
				System.String line = lines[count];
				// Node lines have the form "TITLE.Field:", so the text before the first dot is the
				// title, and a line starting with a dot is skipped.
				int index = line.IndexOf('.');
				if (index <= 0)
					continue;
				
				System.String prefix = line.Substring(0, (index) - (0));
				DicomNode node = (DicomNode) map[prefix];
				// A null lookup means the prefix matched a requested title only as a longer
				// string, for example "AB." matching "A", so the line is skipped.
				if (node == null)
					continue;
				
				if (node == DicomNode.NullNode)
					{
					// The first line seen for a title replaces its marker with a real node; later
					// lines add to that same node.
					map.Remove(prefix);
					node = new DicomNode(prefix);
					map[prefix] = node;
					}
				node.readConfigLine(line);
				}

			System.Collections.IEnumerator iterator = map.Values.GetEnumerator();
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			while (iterator.MoveNext())
				{
				DicomNode node = (DicomNode) iterator.Current;
				if (node != DicomNode.NullNode)
					{
					list.Add(node);
					}
				}

			if (list.Count > 0)
				{
				// The order of the result follows the hashtable, not the order of the titles
				// requested.
				result = (DicomNode[]) list.ToArray(typeof(DicomNode));
				}

			return result;
			}
		
		private DicomNodeUtility()
			{
			}
		
		/// <summary> Accepts lines that start with any of the given prefixes.</summary>
		private partial class LineStartChecker : LineChecker
			{
			public System.String[] prefixes;
			
			public LineStartChecker(System.String[] prefixes)
				{
				this.prefixes = prefixes;
				}
			
			public virtual bool lineMatch(System.String line)
				{
				bool result = false;
				// The loop stops at the first matching prefix; with an empty prefix array no line
				// matches.
				for (int count = 0; (!result) && count < prefixes.Length; result = line.StartsWith(prefixes[count]), count++)
					;
				return result;
				}
			}
		
		/// <summary> Provides an interface in which to decide if a line matches any criteria imposed.
		/// This assists to create generic utility methods and fore-goes a repetition of
		/// code where only one line is different between code sets.
		/// </summary>
		private interface LineChecker
			{
			
			/// <summary> Checks to see if an individual line is accepted</summary>
			bool lineMatch(System.String line);
			}

		private static lornevia.application.core.interfaces.Logger logger;
		private static System.String configPath;
		}
}
