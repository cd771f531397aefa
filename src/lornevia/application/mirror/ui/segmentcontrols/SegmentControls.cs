using System;

namespace lornevia.application.mirror.ui.segmentcontrols
{
	/// <summary>
	/// Contract for the segmentation panel: port names, preference keys and defaults, and model
	/// keywords shared by the CLR control and its core.
	/// </summary>
	public interface SegmentControls : lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Viewable
	{
		sealed class Aspect : System.Object
		{
			/** Port role for image loading. */
			
			public const System.Int32 IMAGE = 0;
			
			/** Port role for overlay image loading. */
			
			public const System.Int32 OVERLAYIMAGE = 1;
			
		}
		
		/** The MODEL constant declares the port denoting the source of the model. */
		const System.String MODEL = "#ModelPort";
		
		/** The VIEWER1 constant declares the port denoting the first image viewer. */
		const System.String VIEWER1 = "#ViewerPort";
		
		/** The VIEWER2 constant declares the port denoting the second image viewer. */
		const System.String VIEWER2 = "#ViewerPort2";
		
		/** The INPUT constant declares the port to read grayscale values coming from the viewer. */
		const System.String INPUT = "#InputPort";
		
		/** DATAVIEW1 constant declares the port to list imaging data coming from the viewer. */
		const System.String DATAVIEW1 = "#DataViewPort1";
		
		/** DATAVIEW2 constant declares the port to list imaging data coming from the viewer. */
		const System.String DATAVIEW2 = "#DataViewPort2";
		
		/** LAYERMANAGER constant declares the port to list imaging layers coming from the viewer. */
		const System.String LAYERMANAGER = "#LayerManagerPort";
		
		/** RENDERER3D constant declares the port to figure out volume measurement. */
		const System.String RENDERER3D = "#Renderer3DPort";
		
		/** OUPUTPIXELDATA_PREFERENCE constant declares a preference flag for the output format.
		*   No tag yet.
		*/
		const System.String OUPUTPIXELDATA_PREFERENCE = "OutputPixelData";
		
		//
		// PIXELDATADIRECTORY
		//
		
		/** PIXELDATADIRECTORY_PREFERENCE constant declares a string preference for the destination
		*   directory for all output pixel data. No tag yet.
		*/
		const System.String PIXELDATADIRECTORY_PREFERENCE = "PixelDataDirectory";
		/// <summary>
		/// Used when OUPUTPIXELDATA_PREFERENCE has no stored value.
		/// </summary>
		const bool OUPUTPIXELDATA_DEFAULT = true;
		
		/// <summary>
		/// The ${ProductDataPath} placeholder is kept literally here and must be expanded by
		/// whoever reads the preference.
		/// </summary>
		const System.String PIXELDATADIRECTORY_DEFAULT = "${ProductDataPath}/PixelDataRoot";
		//
		// DIFFUSIONTRESHOLD
		//
		
		/** DIFFUSIONTRESHOLD_PREFERENCE constant declares an integer preference for constant
		*   DIFFUSIONTRESHOLD. No tag yet.
		*/
		const System.String DIFFUSIONTRESHOLD_PREFERENCE = "DiffusionThreshold";
		
		//
		// SUVDECIMALS
		//
		
		/** SUVDECIMALS_PREFERENCE constant declares an integer preference for constant
		*   SUVDECIMALS. No tag yet.
		*/
		const System.String SUVDECIMALS_PREFERENCE = "SuvDecimals";
		
		//
		// SUVCHANGETHRESHOLD
		//
		
		/** SUVCHANGETHRESHOLD_PREFERENCE constant declares a double preference for constant
		*   SUVCHANGETHRESHOLD. No tag yet.
		*/
		const System.String SUVCHANGETHRESHOLD_PREFERENCE = "SuvChangeThreshold";
		/// <summary>
		/// Default for DIFFUSIONTRESHOLD_PREFERENCE; the preference name is spelled
		/// "DiffusionThreshold" while the constants keep "TRESHOLD".
		/// </summary>
		const int DIFFUSIONTRESHOLD_DEFAULT = 55;
		/// <summary>
		/// Double default for SUVCHANGETHRESHOLD_PREFERENCE.
		/// </summary>
		const double SUVCHANGETHRESHOLD_DEFAULT = 2;
		/// <summary>
		/// Integer default for SUVDECIMALS_PREFERENCE.
		/// </summary>
		const int SUVDECIMALS_DEFAULT = 2;
		sealed class Infoset
		{
			/// <summary>
			/// Read once per type load from SegmentControlsInfoset.xml beside the class (the model's
			/// attributes, with the four Single compare_date_offset attributes); the prefix string
			/// must match prefix().
			/// </summary>
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "SegmentControlsInfoset.xml");
			
			//
			// Methods:
			//
			public static System.String prefix()
			{
				
				return "segmentcontrols";
			}
			
			/// <summary>
			/// Returns a java.lang.Class view of the Infoset type, the form the J# preference API
			/// expects.
			/// </summary>
			public static java.lang.Class klass()
			{
				
				return java.lang.Class.FromType(typeof(SegmentControls.Infoset));
			}
			
			/** Transforms a symbolic name of a keyword into its numeric tag.
			*/
			public static System.Int32 tag(System.String name)
			{
				
				// Looks up a keyword's numeric tag through instance, so any name not listed in the
				// infoset fails at lookup.
				return instance.getAttributeDefinition(name).getTag();
			}
			
		}
		/// <summary>
		/// Holds measurement keyword tags and lazy access to the DataSet template loaded from
		/// segmentcontrols.xml.
		/// </summary>
		sealed class Model : System.Object
		{
			/** Reference to static template in preferences. */
			
			private static readonly lornevia.data.model.DataSet[] _template = new lornevia.data.model.DataSet[] {null};
			
			/** Patient's name */
			public const System.Int32 patientName = 1695093760;
			
			/// <summary>
			/// These readonly fields have no initializer here, so they hold 0 unless assigned
			/// elsewhere.
			/// </summary>
			public static readonly System.Int32 referencePhysician = SegmentControls.Infoset.tag("referencePhysician");
			public static readonly System.Int32 referenceInstitution = SegmentControls.Infoset.tag("referenceInstitution");
			public static readonly System.Int32 referenceStudyDate = SegmentControls.Infoset.tag("referenceStudyDate");
			public static readonly System.Int32 referenceAccessionNum = SegmentControls.Infoset.tag("referenceAccessionNum");
			public static readonly System.Int32 referenceSeriesDescription = SegmentControls.Infoset.tag("referenceSeriesDescription");
			public static readonly System.Int32 referenceStudyDescription = SegmentControls.Infoset.tag("referenceStudyDescription");

			public static readonly System.Int32 comparePhysician = SegmentControls.Infoset.tag("comparePhysician");
			public static readonly System.Int32 compareInstitution = SegmentControls.Infoset.tag("compareInstitution");
			public static readonly System.Int32 compareStudyDate = SegmentControls.Infoset.tag("compareStudyDate");
			public static readonly System.Int32 compareAccessionNum = SegmentControls.Infoset.tag("compareAccessionNum");
			public static readonly System.Int32 compareSeriesDescription = SegmentControls.Infoset.tag("compareSeriesDescription");
			public static readonly System.Int32 compareStudyDescription = SegmentControls.Infoset.tag("compareStudyDescription");
			/** Meas Model Keyword "tumorVolume" bound to file "segmentcontrols.xml". */
			
			public static readonly System.Int32 tumorVolume = SegmentControls.Infoset.tag("tumorVolume");
			
			/** Meas Model Keyword "maxDiameter" bound to file "segmentcontrols.xml". */
			
			public static readonly System.Int32 maxDiameter = SegmentControls.Infoset.tag("maxDiameter");
			/** Meas Model Keyword "scatterPlotData" bound to file "segmentcontrols.xml". */
			
			public static readonly System.Int32 scatterPlotData = SegmentControls.Infoset.tag("scatterPlotData");
			/** Meas Model Keyword "scatterPlotValues" bound to file "segmentcontrols.xml". */
			
			public static readonly System.Int32 scatterPlotValues = SegmentControls.Infoset.tag("scatterPlotValues");
			/** Meas Model Keyword "scatterPlotOffsets" bound to file "segmentcontrols.xml". */
			
			public static readonly System.Int32 scatterPlotOffsets = SegmentControls.Infoset.tag("scatterPlotOffsets");
			/** Meas Model Keyword "increasingTumorValues" bound to file "segmentcontrols.xml". */
			
			public static readonly System.Int32 increasingTumorValues = SegmentControls.Infoset.tag("increasingTumorValues");
			/** Meas Model Keyword "stableTumorValues" bound to file "segmentcontrols.xml". */
			
			public static readonly System.Int32 stableTumorValues = SegmentControls.Infoset.tag("stableTumorValues");
			/** Meas Model Keyword "decreasingTumorValues" bound to file "segmentcontrols.xml". */
			
			public static readonly System.Int32 decreasingTumorValues = SegmentControls.Infoset.tag("decreasingTumorValues");
			/** Meas Model Keyword "histogramStart" bound to file "segmentcontrols.xml". */
			
			public static readonly System.Int32 histogramStart = SegmentControls.Infoset.tag("histogramStart");
			/** Meas Model Keyword "histogramStop" bound to file "segmentcontrols.xml". */
			
			public static readonly System.Int32 histogramStop = SegmentControls.Infoset.tag("histogramStop");
			/** Meas Model Keyword "histogramBins" bound to file "segmentcontrols.xml". */
			
			public static readonly System.Int32 histogramBins = SegmentControls.Infoset.tag("histogramBins");
			/** Meas Model Keyword "whoMeasurement" bound to file "segmentcontrols.xml". */
			
			public static readonly System.Int32 whoMeasurement = SegmentControls.Infoset.tag("whoMeasurement");
			
			/// <summary>
			/// min value to be displayed in GUI
			/// </summary>
			public static readonly System.Int32 min = SegmentControls.Infoset.tag("min");
			/// <summary>
			/// max value to be displayed in GUI
			/// </summary>
			public static readonly System.Int32 max = SegmentControls.Infoset.tag("max");
			/// <summary>
			/// mean value to be displayed in GUI
			/// </summary>
			public static readonly System.Int32 mean = SegmentControls.Infoset.tag("mean");
			/// <summary>
			/// std dev value to be displayed in GUI
			/// </summary>
			public static readonly System.Int32 standardDeviation = SegmentControls.Infoset.tag("standardDeviation");
			/** Access DataSet template.
			*/
			
			public static lornevia.data.model.DataSet template()
			{
				
				// The one-element array serves as both lock object and lazily filled slot, so the
				// template loads only once across threads.
				lock (_template)
				{
					if (_template[0] == null)
					{
						_template[0] = lornevia.util.Preference.getTemplate(SegmentControls.Infoset.klass(), "SegmentControls.template", "SegmentControls.graft", "segmentcontrols.xml");
					}
				}
				
				// Hands each caller a copy, so edits to a returned DataSet never alter the shared
				// template.
				return (lornevia.data.model.DataSet) _template[0].copy();
			}
		}
	}
}
