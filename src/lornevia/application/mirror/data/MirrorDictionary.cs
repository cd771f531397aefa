/*
 * Maps attribute names to integer tags through a single infoset, which is loaded from the resource
 * MirrorInfoset.xml under the prefix "main" and located relative to the MirrorDictionary type.
 * Attributes fills each named field by calling Infoset.tag during its type initialization. The
 * last six fields reuse tags from lornevia.data.dicom.Dicom instead of the infoset. Any exception
 * from loading or lookup is therefore raised while initializing whichever class first needs it.
 */
using System;
using lornevia.data.model;
namespace lornevia.application.mirror.data
{
	public sealed class MirrorDictionary
	{
		public sealed class Attributes
		{
			/// <summary>
			/// Reading Infoset.instance inside tag makes C# initialize Infoset before this field,
			/// so the infoset is always loaded before any name is resolved.
			/// </summary>
			public static readonly int reportType = Infoset.tag("report-type");
			public static readonly int showMainMenu = Infoset.tag("show-main-menu");
			public static readonly int activeLayer = Infoset.tag("active-layer");
			public static readonly int activeLayerName = Infoset.tag("active-layer-name");
			public static readonly int activeUserName = Infoset.tag("active-user-name");
			public static readonly int units = Infoset.tag("units");
			public static readonly int displayUnits = Infoset.tag("display-units");
			public static readonly int unitDecimals = Infoset.tag("unit-decimals");
			public static readonly int reviewPageName = Infoset.tag("review-page-name");
			public static readonly int dataPartition = Infoset.tag("data-partition");
			public static readonly int pixelChangeThreshold = Infoset.tag("pixel-change-threshold");
			public static readonly int calibrationUnits = Infoset.tag("calibration-units");
			public static readonly int showMPRViewName = Infoset.tag("show-mpr-view-name");
			public static readonly int cineFusedView = Infoset.tag("cine-fused-view");
			/// <summary>
			/// These six take their values from the DICOM dictionary, so they are equal to the
			/// corresponding lornevia.data.dicom.Dicom tags rather than to infoset entries.
			/// </summary>
			public static readonly int patientName = lornevia.data.dicom.Dicom.patientName;
			public static readonly int studyUID = lornevia.data.dicom.Dicom.studyInstanceUid;
			public static readonly int studyDate = lornevia.data.dicom.Dicom.studyDate;
			public static readonly int seriesUID = lornevia.data.dicom.Dicom.seriesInstanceUid;
			public static readonly int seriesDescription = lornevia.data.dicom.Dicom.seriesDescription;
			public static readonly int modality = lornevia.data.dicom.Dicom.modality;
			
		}
		
		public sealed class Infoset
		{
			/// <summary>
			/// Loaded once, when Infoset is first initialized, and shared by every tag lookup.
			/// </summary>
			private static lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(MirrorDictionary)), "main", "MirrorInfoset.xml");
			/// <java-name>
			/// prefix
			/// </java-name>
			public static System.String prefix()
			{
				// Matches the prefix passed to XmlInfoset.load for the instance.
				return "main";
			}
			/// <java-name>
			/// tag
			/// </java-name>
			public static int tag(System.String name)
			{
				// Relies on the name being defined in the loaded infoset; the tag comes from that
				// attribute's definition.
				return lornevia.application.mirror.data.MirrorDictionary.Infoset.instance.getAttributeDefinition(name).getTag();
			}
			/// <java-name>
			/// init
			/// </java-name>
			public static void  init()
			{
			}
		}
	}
}
