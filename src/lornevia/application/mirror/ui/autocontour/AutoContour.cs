/*
 * Defines the contract for the auto-contour view: the port names it uses, a lazily loaded model
 * template and an attribute definition set. Model.template loads the shared template once under a
 * lock and returns a copy of it on every call. Infoset loads its definitions from an XML file when
 * the class is initialized and maps attribute names to their numeric tags.
 */
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.mirror.ui.autocontour
{
	/// <summary>
	/// The interface for interacting with the view.
	/// </summary>
	public interface AutoContour : Actor, Portal, Viewable
	{
		public const string MODEL = "#ModelPort";
		public const string VIEWER1 = "#ViewerPort1";
		public const string VIEWER2 = "#ViewerPort2";
		public const string DATAVIEW = "#DataViewPort";
		public const string DATAVIEW2 = "#DataView2Port";
		public const string LAYERMANAGER = "#LayerManagerPort";

		public sealed class Model
		{
			/// <summary>
			/// One-element array that serves both as the lock object and as the lazily filled slot;
			/// the array reference never changes, so every caller locks on the same object.
			/// </summary>
			private static readonly DataSet[] _template = new DataSet[]{null};

			public static DataSet template() {
				lock (_template) {
					if (_template[0] == null) {
						_template[0] = Preference.getTemplate(AutoContour.Infoset.klass(), "AutoContour.template", "AutoContour.graft", "autocontour.xml");
					}
				}
				// The copy is taken outside the lock, and callers get the result of copy() rather
				// than the stored template.
				DataSet model = (DataSet)_template[0].copy();
				return model;

			}
		}

		public sealed class Infoset
		{
			public static readonly lornevia.data.model.Infoset instance =  lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "AutoContourInfoset.xml");
			public static string prefix() { return  "autocontour"; }
			public static java.lang.Class klass() { return java.lang.Class.FromType(typeof(AutoContour.Infoset)); }
			/// <summary>
			/// The name is looked up in the loaded definitions, and that definition's tag is
			/// returned.
			/// </summary>
			public static int tag(string name) { return instance.getAttributeDefinition(name).getTag(); }
		}
	}
}
