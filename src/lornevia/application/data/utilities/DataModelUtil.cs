/*
 * Walks a DICOM data node tree upward from an image-level node to its image, series, study and
 * patient ancestors, and reads attributes, file names and patient ids from them. getImageFromImage
 * is the base step. The series, study and patient getters each add one getParent call to the
 * previous result, so a null at any level gives null for every higher one. Patient lookup tests
 * definition derivation instead of node names.
 */
using System;

using com.ms.vjsharp;

using lornevia;

using lornevia.application.core;
using lornevia.application.data.utilities;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;

using StringBuffer = java.lang.StringBuffer;

namespace lornevia.application.data.utilities
{

	public sealed partial class DataModelUtil
	{
		private static readonly Context p10LookupContext = new LookupContext();

		private const int P10IMAGE = 1;

		private static bool useChannelReader = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(DataModelUtil)), "UseChannelReader", false);

		public DataModelUtil()
		{
		}


		/// <summary>
		/// Climbs parents until it finds a node named Image, PresentationState, Document or
		/// RTStructureSet. Reaching a node with local name Root, or running out of parents, gives
		/// null.
		/// </summary>
		public static DataNode getImageFromImage(DataNode image)
		{
			DataNode ret = image;
			while (ret != null)
			{
				if (String.Equals(Dicom.Image, ret.name()) || String.Equals(Dicom.PresentationState, ret.name()) || String.Equals(Dicom.Document, ret.name()) || String.Equals(Dicom.RTStructureSet, ret.name()))
				{
					break;
				}
				else
				{
					if (Object.Equals(ret.localName(), "Root"))
					{
						ret = null;
						break;
					}
					else
					{
						ret = ret.getParent();
					}
				}
			}
			return ret;
		}


		public static DataNode getSeriesFromImage(DataNode image)
		{
			DataNode imgSet = getImageFromImage(image);
			return imgSet != null ? imgSet.getParent() : null;
		}


		public static DataView getSourceDataViewFromImage(DataNode image)
		{
			DataSet top;
			DataSet source = image.getDataSetAt(537350401,0,null);
			// Both nested data sets must exist; the view is then the aspect at index 1 of the
			// outer set's volume-context aspects.
			return source != null ? (top = source.getDataSetAt(537350400,0,null)) != null ? (DataView)top.aspects(lornevia.application.core.utilities.Singletons.getVolumeContext()).get(1) : null : null;
		}


		public static DataNode getSourceSeriesFromImage(DataNode image)
		{
			DataView sourceView = getSourceDataViewFromImage(image);
			if (sourceView != null)
			{
				java.util.Iterator content = sourceView.content().iterator();
				// A source view with no content gives null; only a missing view falls back to the
				// image's own series.
				return content.hasNext() ? getSeriesFromImage((DataNode)content.next()) : null;
			}
			return getSeriesFromImage(image);
		}


		public static DataNode getStudyFromImage(DataNode image)
		{
			DataNode ret = getSeriesFromImage(image);
			return ret != null ? ret.getParent() : null;
		}


		public static DataNode getPatientFromImage(DataNode image)
		{
			DataNode ret = getStudyFromImage(image);
			return ret != null ? ret.getParent() : null;
		}


		public static DataAttribute getAttributeFromImage(DataNode image, int tag)
		{
			// Searched from most specific to least: the node, its image level, series, study, then
			// patient. The first holder of the tag supplies the copied attribute, and null means
			// none has it.
			DataNode[] sets = new DataNode[]{image, getImageFromImage(image), getSeriesFromImage(image), getStudyFromImage(image), getPatientFromImage(image)};
			foreach (DataNode set in sets)
			{
				if (set != null && set.contains(tag))
				{
					return (DataAttribute)set.get(tag).copy();
				}
			}
			return null;
		}


		public static DataAttribute getAttributeFromImageOrP10(DataNode image, int tag)
		{
			DataAttribute[] values = getAttributeFromImageOrP10(image, new int[]{tag});
			return values != null && values.Length > 0 ? values[0] : null;
		}


		public static DataAttribute[] getAttributeFromImageOrP10(DataNode image, int[] tags)
		{
			return getAttributeFromImageOrP10(image,tags,(DicomContext)null);
		}


		public static string getP10FileName(DataNode image)
		{
			string ret = "";
			// Reads from the first child when there is one, else from the node itself under
			// another tag. Bulk kinds other than the three below leave the name empty.
			Bulk data = image.children().size() > 0 ? ((DataNode)image.children().get(0)).getBulkAt(536940669,0,null) : image.getBulkAt(2145386512,0,null);
			if (data != null)
			{
				if (data is BulkStreaming)
				{
					ret = ((BulkStreaming)data).getFileName();
				}
				else
				{
					if (data is BulkMapping)
					{
						ret = ((BulkMapping)data).getFileName();
					}
					else
					{
						if (data is DeferredBulk)
						{
							ret = ((DeferredBulk)data).getFileName();
						}
					}
				}
				if (ret == null)
				{
					return "";
				}
				else if (ret.Length == 0)
				{
					return ret;
				}
				// Turns backslashes into forward slashes, so a\b.dcm becomes a/b.dcm.
				ret = ret.Replace((char)0x5c, (char)0x2f);
				return ret;
			}
			return ret;
		}


		public static string generatePatientUid(DataNode node)
		{
			DataNode patient = getPatient(node);
			if (patient != null)
			{
				string patientId = patient.getStringAt(1048608,0,"");
				string issuer = patient.getStringAt(1048592,0,"");
				// Patient id 123 with no issuer gives 123\, and a node with no patient ancestor
				// gives an empty string.
				return new StringBuffer().append(patientId).append("\\").append(issuer).ToString();
			}
			return "";
		}


		public static DataNode getPatient(DataNode node)
		{
			if (node == null)
			{
				return null;
			}
			if (isDerivedFrom(node, Dicom.Patient))
			{
				return node;
			}
			DataNode parent = node.getParent();
			if (isDerivedFrom(parent, Dicom.Patient))
			{
				return parent;
			}
			// Each call climbs one level; a null parent ends the recursion with null.
			return getPatient(parent);
		}


		public static bool isDerivedFrom(DataNode node, string name)
		{
			return node == null ? false : node.definition().isDerivedFrom(node.infospace().getDataSetDefinition(name));
		}


		public static DcmWriter.DcmWriterStatus encodeImage(DataNode node, string filename, bool @readonly, bool truncate)
		{
			DcmWriter.DcmWriterStatus retVal = DcmWriter.encodeImage(node, new DcmIO(filename, @readonly, truncate));
			return retVal;
		}

		public class LookupContext : Context
		{
			public LookupContext()
			{
			}
		}
	}
}
