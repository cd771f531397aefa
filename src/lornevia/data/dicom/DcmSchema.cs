/*
 * Maps each data set definition to the attribute tags that serve as its keys, and resolves SOP
 * class strings to modality definitions. Lookups go through getOrigin(), so derived definitions
 * share their origin's keys. Each instance starts with built-in keys, then overlays the
 * process-wide defaults registered through setDefaultKeys. relate walks a node's ancestors to find
 * the one an attribute belongs to.
 */
using HashMap = java.util.HashMap;
using Iterator = java.util.Iterator;
using Logger = lornevia.util.Logger;
using Map = java.util.Map;
using String = System.String;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;

namespace lornevia.data.dicom
{
	public class DcmSchema
	{

		public DcmSchema()
		{
			init(null);
		}

		public DcmSchema(Infoset infoset)
		{
			init(infoset);
		}

		public DcmSchema(DcmSchema other)
		{
			if (other != null)
			{
				this.infoset = other.infoset;
				// HashMap's copy constructor copies entries, so the key arrays themselves are
				// shared with the other schema.
				keymap = new HashMap(other.keymap);
			}
			else
			{
				init(null);
			}
		}

		private void init(Infoset infoset)
		{
			Infospace space = ContextBroker.infospace();
			if (infoset == null)
				infoset = space.getInfosetByPrefix("dicom");
			this.infoset = infoset;
			// Image, PresentationState, Document, Waveform, RTStructureSet and RTPlan all share
			// key 0x80018.
			keymap = new HashMap();
			keymap.put(space.getDataSetDefinition(Dicom.Patient), new int[1]{ 0x100020});
			keymap.put(space.getDataSetDefinition(Dicom.Study), new int[1]{ 0x20000D});
			keymap.put(space.getDataSetDefinition(Dicom.Series), new int[1]{ 0x20000E});
			keymap.put(space.getDataSetDefinition(Dicom.Image), new int[1]{ 0x80018});
			keymap.put(space.getDataSetDefinition(Dicom.Frame), new int[1]{ 0x2001107C});
			keymap.put(space.getDataSetDefinition(Dicom.PresentationState), new int[1]{ 0x80018});
			keymap.put(space.getDataSetDefinition(Dicom.Document), new int[1]{ 0x80018});
			keymap.put(space.getDataSetDefinition(Dicom.Waveform), new int[1]{ 0x80018});
			keymap.put(space.getDataSetDefinition(Dicom.RTStructureSet), new int[1]{ 0x80018});
			keymap.put(space.getDataSetDefinition(Dicom.RTPlan), new int[1]{ 0x80018});
			// Registered defaults go in after the built-ins, so they replace them. The lock guards
			// the static map against concurrent setDefaultKeys.
			lock (defaultKeys)
			{
				Iterator iterator = defaultKeys.keySet().iterator();
				while (iterator.hasNext())
				{
					DataSetDefinition dataSetNode = (DataSetDefinition) iterator.next();
					keymap.put(dataSetNode, defaultKeys.get(dataSetNode));
				}
			}
		}

		public static void setDefaultKeys(DataSetDefinition node, int[] keys)
		{
			// Keys are filed under the origin definition; only schemas built after this call see
			// them.
			node = node.getOrigin();
			lock (defaultKeys)
			{
				defaultKeys.put(node, keys);
			}
		}

		public Infoset getInfoset()
		{
			return infoset;
		}

		public virtual ModalityDefinition getModalityDefintion(String sopClass)
		{
			String name = "";
			String uid = sopClass;
			// Input is "uid" or "uid\name". For "1.2.3\CT", uid is "1.2.3" and name is "CT"; with
			// no backslash the name stays empty and no name search happens.
			int separator = sopClass.IndexOf('\\');
			if (separator >= 0)
			{
				name = sopClass.Substring(separator + 1);
				uid = sopClass.Substring(0, separator);
			}
			ModalityDefinition modality = infoset.getModalityDefinition(uid);
			if (modality == null && !name.Equals(""))
			{
				Iterator iterator = infoset.getModalityDefinitions().iterator();
				while (iterator.hasNext())
				{
					modality = (ModalityDefinition) iterator.next();
					if (modality.getName().Equals(name))
						break;
					modality = null;
				}
			}
			// Last resort is the UID the warning calls SC. A name of "OT" takes this fallback
			// without logging.
			if (modality == null)
			{
				if (!name.Equals("OT"))
					Logger.getLogger("lornevia.data.dicom").warn("Unrecognized IOD class '" + sopClass + "' is to be treated as an SC image.");
				modality = infoset.getModalityDefinition("1.2.840.10008.5.1.4.1.1.7");
			}
			return modality;
		}

		public void setKeys(DataSetDefinition node, int[] keys)
		{
			keymap.put(node.getOrigin(), keys);
		}

		public int[] getKeys(DataSetDefinition node)
		{
			return (int[]) keymap.get(node.getOrigin());
		}

		public void setPrimaryKey(DataSetDefinition node, int key)
		{
			keymap.put(node.getOrigin(), new int[1]{ key});
		}

		public int getPrimaryKey(DataSetDefinition node)
		{
			int[] keys = (int[]) keymap.get(node.getOrigin());
			// keys is null when nothing is registered for the origin, giving INVALID_KEY.
			return keys == null ? INVALID_KEY : keys[0];
		}

		public virtual DataNode relate(ModalityDefinition modality, DataNode element, AttributeDefinition definition)
		{
			DataNode candidate = null;
			if (definition.hasAffinityMapping())
			{
				// Climbs from element toward the root. Affinity 1 wins at once; the nearest node
				// with -1 is kept as a fallback. Without an affinity mapping the result is null.
				for (DataNode node = element; node != null; node = node.getParent())
				{
					int affinity = definition.getAffinity(modality, node.definition());
					if (affinity == 1)
						return node;
					if (affinity == -1 && candidate == null)
						candidate = node;
				}
			}
			return candidate;
		}

		public const int INVALID_KEY = -1;

		private Map keymap;

		private Infoset infoset;

		private static readonly Map defaultKeys = new HashMap();

	}
}
