/*
 * Declares the report page as an Actor and Portal, names its model port, and holds its model
 * helpers: integer constants for report kinds, a lazily loaded template DataSet read from
 * preferences, and an XML-backed infoset whose attribute definitions give tag numbers by name.
 * Template loading is guarded by a lock so the first caller loads it and later callers reuse it.
 */
namespace lornevia.application.mirror.ui.reportpage
{
    using java.lang;
    using java.util;

    using lornevia.core;
    using lornevia.data.model;
    using lornevia.util;

    using System;

    using System.Windows.Forms;
   

    using lornevia.application.mirror.imaging.utilities;

    public interface ReportPage : Actor, Portal
    {
        public const String MODEL = "#ModelPort";

        public sealed class Model
        {
            public Model()
            {
            }

            public sealed class ReportType
            {
                /// <summary>
                /// None is -1 so it stays apart from the report kinds, which count up from 0.
                /// </summary>
                public const int     None       = -1;
                public const int     Volume     =  0;
                public const int     Diffusion  =  1;
                public const int     DCE        =  2;
                public const int     Single     =  3;
                public const int     Lesion     =  4;
            }

            /// <summary>
            /// The one-element array is both the lock object and the slot for the cached template,
            /// which stays null until the first template() call.
            /// </summary>
            private static readonly DataSet[] _template = new DataSet[]{null};

            public static DataSet template()
            {
                lock (_template)
                {
                    if (_template[0] == null)
                    {
                        _template[0] = Preference.getTemplate(Infoset.klass(),
                                                              "ReportPage.template",
                                                              "ReportPage.graft",
                                                              "reportpage.xml");
                    }
                }
                // Callers receive the result of copy() rather than the cached template object
                // itself.
                return (DataSet)_template[0].copy();
            }
        }

        public sealed class Infoset
        {
            /// <summary>
            /// Loaded during static initialization from the XML resource, keyed by this class and
            /// the "reportpage" prefix.
            /// </summary>
            public static readonly lornevia.data.model.Infoset   instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "ReportPageInfoset.xml");

            public static String prefix()
            {
                return  "reportpage";
            }

            public static Class klass()
            {
                return  Class.FromType(typeof(Infoset));
            }

            public static int tag(String name)
            {
                // Looks up the attribute definition by name in the loaded infoset and returns its
                // tag.
                int     tag =  instance.getAttributeDefinition(name).getTag();
                return  tag;
            }
        }
    }
}
