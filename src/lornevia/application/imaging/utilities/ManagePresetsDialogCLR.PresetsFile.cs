namespace lornevia.application.imaging.utilities
{
	using System;
	using System.Xml;
	using lornevia.util;
	using lornevia.application.core.exceptions;

	/// <summary>
	/// The window/level presets file: a MODALITY element per modality (its id attribute declared
	/// as an ID), holding PRESET elements with id, level, width and read_only attributes.
	/// </summary>
	public partial class ManagePresetsDialogCLR
	{
		/// <summary>
		/// Reads the presets file named by the WLPresetsConfigFile preference (by default the
		/// resource beside this class) once. A file that is only a resource is saved, when changed,
		/// as a file of its own name in the working directory.
		/// </summary>
		private static XmlDocument presets()
		{
			lock (EMPTY_PRESETS)
			{
				if (presetsDocument == null)
				{
					String location = Preference.getString(klass, CONFIG_FILE_PREFERENCE, CONFIG_FILE_DEFAULT);
					java.io.Reader reader = Preference.getReader(klass, location);
					try
					{
						System.Text.StringBuilder text = new System.Text.StringBuilder();
						int c;
						while ((c = reader.read()) >= 0)
						{
							text.Append((char) c);
						}
						XmlDocument doc = new XmlDocument();
						XmlReaderSettings settings = new XmlReaderSettings();
						settings.DtdProcessing = DtdProcessing.Parse;
						doc.Load(XmlReader.Create(new System.IO.StringReader(text.ToString()), settings));
						presetsDocument = doc;
					}
					finally
					{
						reader.close();
					}
					fileName = location.StartsWith("urn:") ? location.Substring(location.LastIndexOf('/') + 1) : location;
				}
				return presetsDocument;
			}
		}

		private static XmlElement findPreset(String modality, String name)
		{
			XmlElement set = presets().GetElementById(modality);
			if (set != null)
			{
				foreach (XmlNode candidate in set.SelectNodes("child::PRESET"))
				{
					if (((XmlElement) candidate).GetAttribute("id") == name)
					{
						return (XmlElement) candidate;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The names of the presets of a modality, in file order.
		/// </summary>
		public static string[] getWLPresets(String modality)
		{
			XmlElement set = presets().GetElementById(modality);
			if (set == null)
			{
				return EMPTY_PRESETS;
			}
			XmlNodeList nodes = set.SelectNodes("child::PRESET");
			string[] names = new string[nodes.Count];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = ((XmlElement) nodes[i]).GetAttribute("id");
			}
			return names;
		}

		/// <summary>
		/// The level and width of a preset.
		/// </summary>
		public static double[] getWLPresetValues(String modality, String name)
		{
			XmlElement preset = findPreset(modality, name);
			if (preset == null)
			{
				throw new AppRuntimeException("No window/level preset [" + name + "] for modality [" + modality + "].");
			}
			return new double[] {
				Double.Parse(preset.GetAttribute("level"), System.Globalization.CultureInfo.InvariantCulture),
				Double.Parse(preset.GetAttribute("width"), System.Globalization.CultureInfo.InvariantCulture)};
		}

		/// <summary>
		/// Writes a new preset, or the edited one (renamed from oldName), to the file.
		/// </summary>
		private static void savePreset(String modality, String oldName, String newName, double level, double width, bool bNewPreset)
		{
			XmlDocument doc = presets();
			XmlElement set = doc.GetElementById(modality);
			if (set == null)
			{
				set = doc.CreateElement("MODALITY");
				set.SetAttribute("id", modality);
				doc.DocumentElement.AppendChild(set);
			}
			XmlElement preset = bNewPreset ? null : findPreset(modality, oldName);
			if (preset == null)
			{
				preset = doc.CreateElement("PRESET");
				preset.SetAttribute("read_only", "n");
				set.AppendChild(preset);
			}
			preset.SetAttribute("id", newName);
			preset.SetAttribute("level", level.ToString(System.Globalization.CultureInfo.InvariantCulture));
			preset.SetAttribute("width", width.ToString(System.Globalization.CultureInfo.InvariantCulture));
			doc.Save(fileName);
		}

		/// <summary>
		/// Applies the named preset of the current modality to the viewer.
		/// </summary>
		public virtual void setWLPreset(String name)
		{
			double[] wl = getWLPresetValues(core.getModality(), name);
			core.setWLPreset(name, wl[0], wl[1]);
		}
	}
}
