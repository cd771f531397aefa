/*
 * Names the ports a contour controls component exposes, from the model and viewer ports to the
 * manager and sync scroller ports. Model holds two attribute tags and a template data set loaded
 * once and copied on each call, and Infoset loads the attribute definitions that supply those tags
 * by name.
 */
namespace lornevia.application.mirror.ui.contourcontrols
{
    using data = lornevia.data;
    using core = lornevia.core;

    public interface ContourControls : core.Actor, core.Portal
    {
        #region Members

        /**
          * The name for the data model port.
          */

        const string MODEL = "#ModelPort";

        /**
          * The name for the interactor port.
          */
        const string INTERACTOR = "#InteractorPort";

        /**
          * The name for the viewer port.
          */
        const string VIEWER = "#ViewerPort";

        /**
          * The name for the lesion manager port.
          */
        const string LESIONMANAGER = "#LesionManagerPort";

        /**
          * The name for the layer manager port.
          */

        const string LAYERMANAGER = "#LayerManagerPort";

        /// <summary>
        /// The name for the sync scroller port.
        /// </summary>
        const string SYNCSCROLLER = "#SyncScrollerPort";

        #endregion

        public sealed class Model
        {
            public static readonly int hideControls = ContourControls.Infoset.tag("hideControls");
            public static readonly int disableControls = ContourControls.Infoset.tag("disableControls");
            /// <summary>
            /// A one-element array that serves both as the lock and as the cache slot for the
            /// loaded template.
            /// </summary>
            private static readonly data.model.DataSet[] _template = new data.model.DataSet[1];

            /// <summary>
            /// Loads the template under the lock on the first call only; each caller gets its own
            /// copy, so changing one does not change the cached template.
            /// </summary>
            public static data.model.DataSet template()
            {
                lock (_template)
                {
                    if (_template[0] == null)
                    {
                        _template[0] = lornevia.util.Preference.getTemplate(ContourControls.Infoset.klass(), "ContourControls.template", "ContourControls.graft", "contourcontrols.xml");
                    }
                }
                return (data.model.DataSet)_template[0].copy();
            }
        }

        public sealed class Infoset
        {
            /// <summary>
            /// Loaded once when the class is first used; the tags in Model depend on it.
            /// </summary>
            private static readonly data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "ContourControlsInfoset.xml");

            public static java.lang.Class klass()
            {
                return java.lang.Class.FromType(typeof(ContourControls.Infoset));
            }

            public static string prefix()
            {
                return "contourcontrols";
            }

            public static int tag(string name)
            {
                // The tag number comes from the attribute definition registered under the given
                // name.
                return instance.getAttributeDefinition(name).getTag();
            }
        }
    }
}
