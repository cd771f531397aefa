/*
 * Defines the lesion controls contract: port role names, plus nested classes whose static fields
 * hold integer attribute tags looked up by name in an infoset loaded from
 * LesionControlsInfoset.xml. Model also builds a shared template dataset on first request and
 * returns the result of copy() on it.
 */
using System;
using java.io;
using java.lang;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.mirror.ui.lesioncontrols
{
	public interface LesionControls : Actor, Portal, Viewable
	{
		public const System.String MODEL = "#ModelPort";
		public const System.String INPUT = "#InputPort";
		public const System.String VIEWER = "#ViewerPort";
		public const System.String LESIONMANAGER = "#LesionManagerPort";
		public const System.String INTERACTIONSCHEME = "#InteractionSchemePort";
		public const System.String MEASURECONTROLS = "#MeasureControlsPort";
		public const System.String LAYERMANAGER = "#LayerManagerPort";

		/// <summary>
		/// Model attribute identifiers.
		/// </summary>
		public sealed class Model
		{
			public static readonly System.String Name = "lesioncontrols:Model";

			public static readonly int hideControls = LesionControls.Infoset.tag("hideControls");
			public static readonly int disableControls = LesionControls.Infoset.tag("disableControls");
			public static readonly int lesions2d = LesionControls.Infoset.tag("lesions2d");
			public static readonly int reconfigure = LesionControls.Infoset.tag("reconfigure");
			public static readonly int recistSet = LesionControls.Infoset.tag("recistSet");
			public static readonly int crosshairSet = LesionControls.Infoset.tag("crosshairSet");
			public static readonly int nonTargetSet = LesionControls.Infoset.tag("nonTargetSet");
			public static readonly int volumeSet = LesionControls.Infoset.tag("volumeSet");

			/// <summary>
			/// One-slot array that acts both as the lock object and as the cached template; the
			/// slot stays null until the first template() call.
			/// </summary>
			private static readonly DataSet[] _template = new DataSet[1];

			public static DataSet template()
			{
				lock (_template)
				{
					// Only the first caller builds the template from preferences; later callers,
					// including any that waited on the lock, find the slot already filled.
					if (_template[0] == null)
					{
						_template[0] = Preference.getTemplate(
							LesionControls.Infoset.klass(),
							"LesionControls.template",
							"LesionControls.graft",
							"lesioncontrols.xml");
					}
				}
				// Read outside the lock; by this point the slot was filled above and nothing here
				// clears it.
				return (DataSet)_template[0].copy();
			}

			/// <summary>
			/// MeasurementSet attribute identifiers.
			/// </summary>
			public sealed class MeasurementSet
			{
				public static readonly System.String Name = "lesioncontrols:MeasurementSet";

				public static readonly int setId = LesionControls.Infoset.tag("setId");
				public static readonly int total = LesionControls.Infoset.tag("total");
				public static readonly int ids = LesionControls.Infoset.tag("ids");
				public static readonly int values = LesionControls.Infoset.tag("values");
			}
		}

		/// <summary>
		/// Infoset attribute descriptor.
		/// </summary>
		public sealed class Infoset
		{
			/// <summary>
			/// Built during this class's static initialization; every tag field in Model and
			/// MeasurementSet resolves through it, so first use of either class triggers this load.
			/// </summary>
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "LesionControlsInfoset.xml");

			public static System.String prefix()
			{
				return "lesioncontrols";
			}

			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(LesionControls.Infoset));
			}

			public static int tag(System.String name)
			{
				// Each name passed here, including every one above, must be defined in the infoset
				// file for its tag to resolve.
				return instance.getAttributeDefinition(name).getTag();
			}
		}
	}
}
