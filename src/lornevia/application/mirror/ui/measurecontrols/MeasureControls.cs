/*
 * Collects the string keys that the measurement controls use for their ports and for the
 * table-layout preference, with nested Model and Infoset classes for the data model. Infoset loads
 * an attribute infoset from an XML resource during type initialization and turns attribute names
 * into integer tags. Model resolves two of its tags through Infoset, lazily builds one shared
 * template DataSet, and hands each caller a copy of it.
 */
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.mirror.ui.measurecontrols {


	public interface MeasureControls : Actor, Portal {

		public const string MODEL = "#ModelPort";

		public const string VIEWER = "#ViewerPort";

		public const string LESIONMANAGER = "#LesionManagerPort";

		public const string SYNCSCROLLER = "#SyncScrollerPort";

		public const string INPUT = "#InputPort";
		public const string LAYERMANAGER = "#LayerManagerPort";

		public const string MEASUREMENTTABLELAYOUT_PREFERENCE = "MeasureControlsLayout";

		public const string MEASUREMENTTABLELAYOUT_DEFAULT = "position";

		/**
		 * Defines data model.
		 */
		public sealed class Model {

			public const int measurementSequence = 0x65091801;

			public const int measurementType = 0x65091802;

			public const int measurmentValue = 0x65091803;

			/// <summary>
			/// Resolved by name through Infoset once, when Model is first initialized, so
			/// Infoset.instance must already have loaded.
			/// </summary>
			public static readonly int lesions2d = MeasureControls.Infoset.tag("lesions2d");

			public static readonly int compareAll = MeasureControls.Infoset.tag("compareAll");

			/// <summary>
			/// One-slot array that serves both as the lock object and as the cached template,
			/// filled on the first call to template().
			/// </summary>
			private static readonly DataSet[] _template = new DataSet[1];

			

			/**
			 * Returns model template instance.
			 * @return model template instance.
			 */
			public static DataSet template() 
			{
				lock(_template)
				{
					// Only the first caller loads the template from preferences, under the lock;
					// later calls reuse the cached one.
					if (_template[0] == null) {
						_template[0] =
							Preference.getTemplate(
							Infoset.klass(),
							"MeasureControls.template",
							"MeasureControls.graft",
							"measurecontrols.xml");
					}
				}
				// Callers receive copy() of the cached template, never the cached instance itself.
				DataSet m = (DataSet) _template[0].copy();
				return m;
			}
		}

		/**
		 * Introspective data model.
		 */
		public sealed class Infoset {

			/**
			 * Returns prefix for tags and attribute names.
			 * @return prefix.
			 */
			public static string prefix() {
				return "measurecontrols";
			}

			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "MeasureControlsInfoset.xml");

			/**
			 * Returns java.lang.Class instance of self.
			 * @return class.
			 */
			public static java.lang.Class klass() {
				return java.lang.Class.FromType(typeof(Infoset));
			}

			/**
			 * Returns tag for given name.
			 * @param name name.
			 * @return tag.
			 */
			public static int tag(string name) {
				return instance.getAttributeDefinition(name).getTag();
			}

		}
	}
}
