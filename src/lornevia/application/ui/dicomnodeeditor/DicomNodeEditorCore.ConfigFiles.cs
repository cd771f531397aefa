using lornevia.application.core.utilities;
using lornevia.application.ui.studylistbrowser;
using lornevia.util;
using Class = java.lang.Class;

namespace lornevia.application.ui.dicomnodeeditor
{
	public partial class DicomNodeEditorCore
	{
		/// <summary>
		/// With reload, reads the nodes, the local AE title and the archive node afresh from the
		/// DcConfig file and the preferences; then has the UI show the nodes in memory.
		/// </summary>
		public virtual void updateDicomNodes(bool reload)
		{
			if (reload)
			{
				titles.clear();
				aliases.clear();
				descriptions.clear();
				ports.clear();
				hosts.clear();
				levels.clear();
				string[] all = DicomNodeUtility.getAllTitles();
				DicomNode[] nodes = DicomNodeUtility.getDicomNodes(configFile(CONFIGFILE), all);
				for (int i = 0; i < all.Length; i++)
				{
					for (int j = 0; j < nodes.Length; j++)
					{
						if (!nodes[j].getTitle().Equals(all[i]))
							continue;
						titles.add(all[i]);
						aliases.put(all[i], nodes[j].getAlias());
						descriptions.put(all[i], nodes[j].getDescription());
						hosts.put(all[i], nodes[j].getHost());
						ports.put(all[i], System.Convert.ToString(nodes[j].getPort()));
						levels.put(all[i], System.Convert.ToString(nodes[j].getLevel()));
					}
				}
				localAETitle = DicomNodeUtility.getLocalAETitle();
				archive = Preference.getString(Class.FromType(typeof(CStudyListForm)), "archive", "");
				if (ui != null && localAETitle != null)
					ui.setLocalAETitle(localAETitle);
				modified = false;
			}
			if (ui != null)
				ui.updateNodeList();
		}

		/// <summary>The archive node is the one the study list archives to.</summary>
		private void saveArchiveInfo()
		{
			Preference.setString(Class.FromType(typeof(CStudyListForm)), "archive", archive == null ? "" : archive);
		}

		/// <summary>The DcConfig file of the DICOM server, with the nodes in memory.</summary>
		private void modifyDcConfig()
		{
			rewriteConfig(configFile(CONFIGFILE));
		}

		/// <summary>The base configuration that the DICOM server's set-up starts from, when there is one.</summary>
		private void modifyDcConfigBase()
		{
			string file = configFile(CONFIGBASEFILE);
			if (System.IO.File.Exists(file))
				rewriteConfig(file);
		}

		/// <summary>
		/// The application entries of the DICOM services file: one for each node in memory (host
		/// and port), none for nodes gone, and the local AE title.
		/// </summary>
		private void modifyDcmServices()
		{
			string file = Locator.getAbsolutePath(Preference.getString(Class.FromType(typeof(DicomNodeEditorCore)), DCMSERVICES_PREFERENCE, DCMSERVICES_DEFAULT));
			if (file.StartsWith("urn:") || !System.IO.File.Exists(file))
			{
				logger.warning("DICOM services file [" + file + "] is not writable.");
				return;
			}
			DcmServicesXML services = new DcmServicesXML(file);
			string[] old = services.getTitles();
			for (int i = 0; i < old.Length; i++)
				if (!titles.contains(old[i]))
					services.removeTitle(old[i]);
			java.util.Iterator iterator = titles.iterator();
			while (iterator.hasNext())
			{
				string title = (string) iterator.next();
				services.updateTitle(title, (string) hosts.get(title), (string) ports.get(title));
			}
			if (localAETitle != null)
				services.updateServicesAETitle(localAETitle);
			services.save();
		}

		/// <summary>
		/// The DICOM server's send-all script, when there is one: its other lines are kept, and
		/// each node in memory other than the local one gets a line of its title, host and port.
		/// </summary>
		private void modifySendAllScript()
		{
			string file = configFile(SENDALLFILE);
			if (configPath.StartsWith("urn:") || !System.IO.File.Exists(file))
				return;
			java.util.List old = new java.util.ArrayList(java.util.Arrays.asList(DicomNodeUtility.getAllTitles()));
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			foreach (string line in System.IO.File.ReadAllLines(file))
			{
				string[] tokens = line.Trim().Split(' ');
				if (titles.contains(tokens[0]) || old.contains(tokens[0]))
					continue;
				text.Append(line).Append(NEWLINE);
			}
			java.util.Iterator iterator = titles.iterator();
			while (iterator.hasNext())
			{
				string title = (string) iterator.next();
				if (title.Equals(localAETitle))
					continue;
				text.Append(title).Append(SPACE).Append(hosts.get(title)).Append(SPACE).Append(ports.get(title)).Append(NEWLINE);
			}
			System.IO.File.WriteAllText(file, text.ToString());
		}

		/// <summary>
		/// The model of the hub's DICOM output service (the StoreSCU file), when one is set: its
		/// destination is the local AE title, at the local node's port when that node is configured.
		/// </summary>
		private void modifyC4DicomOutModel()
		{
			string file = Preference.getString(Class.FromType(typeof(DicomNodeEditorCore)), STORAGESERVICES_PREFERENCE, null);
			if (file == null || localAETitle == null || !System.IO.File.Exists(file))
				return;
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.Load(file);
			System.Xml.XmlElement model = doc.DocumentElement;
			setChildText(model, "destinationAE", localAETitle);
			if (ports.get(localAETitle) != null)
				setChildText(model, "destinationAddress", "localhost:" + ports.get(localAETitle));
			doc.Save(file);
		}

		private static void setChildText(System.Xml.XmlElement parent, string name, string text)
		{
			System.Xml.XmlElement child = null;
			foreach (System.Xml.XmlNode node in parent.ChildNodes)
				if (node.LocalName.Equals(name))
					child = (System.Xml.XmlElement) node;
			if (child == null)
				child = (System.Xml.XmlElement) parent.AppendChild(parent.OwnerDocument.CreateElement(name, parent.NamespaceURI));
			child.InnerText = text;
		}

		private string configFile(string name)
		{
			return configPath + "/" + name;
		}

		/// <summary>
		/// Keeps the file's other lines and writes the local AE title, the titles line and one
		/// block for each node in memory in place of the old ones.
		/// </summary>
		private void rewriteConfig(string file)
		{
			if (configPath.StartsWith("urn:"))
			{
				logger.warning("Cannot save changes to DICOM nodes, [" + configPath + "] is not writable.");
				return;
			}
			java.util.List old = new java.util.ArrayList(java.util.Arrays.asList(DicomNodeUtility.getAllTitles()));
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			if (System.IO.File.Exists(file))
			{
				foreach (string line in System.IO.File.ReadAllLines(file))
				{
					if (line.StartsWith(TITLES) || line.StartsWith(AETITLE) || line.StartsWith(COMMENTLINE) || line.Trim().Equals(COMMENTCHAR) || isNodeLine(line, old))
						continue;
					text.Append(line).Append(NEWLINE);
				}
			}
			if (localAETitle != null)
				text.Append(AETITLE).Append(SPACE).Append(localAETitle).Append(NEWLINE);
			System.String[] all = new System.String[titles.size()];
			for (int i = 0; i < all.Length; i++)
				all[i] = (string) titles.get(i);
			text.Append(TITLES).Append(SPACE).Append(combine(all)).Append(NEWLINE);
			for (int i = 0; i < all.Length; i++)
			{
				string title = all[i];
				text.Append(COMMENTCHAR).Append(NEWLINE).Append(COMMENTLINE).Append(title).Append(NEWLINE).Append(COMMENTCHAR).Append(NEWLINE);
				text.Append(title).Append(ALIAS).Append(SPACE).Append(aliases.get(title)).Append(NEWLINE);
				text.Append(title).Append(DESCRIPTION).Append(SPACE).Append(descriptions.get(title)).Append(NEWLINE);
				text.Append(title).Append(HOST).Append(SPACE).Append(hosts.get(title)).Append(NEWLINE);
				text.Append(title).Append(PORT).Append(SPACE).Append(ports.get(title)).Append(NEWLINE);
				text.Append(title).Append(LEVEL).Append(SPACE).Append(levels.get(title)).Append(NEWLINE);
			}
			string temp = configFile(CONFIGFILETEMP);
			System.IO.File.WriteAllText(temp, text.ToString());
			if (System.IO.File.Exists(file))
				System.IO.File.Delete(file);
			System.IO.File.Move(temp, file);
		}

		/// <summary>A "TITLE.Key:" line of a node that is or was configured.</summary>
		private bool isNodeLine(string line, java.util.List old)
		{
			int dot = line.IndexOf('.');
			if (dot <= 0)
				return false;
			string title = line.Substring(0, dot);
			return titles.contains(title) || old.contains(title);
		}
	}
}
