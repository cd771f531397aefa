/*
 * Declares the label control contract and its data model: attribute tags for background colour,
 * foreground colour and text, resolved through an XML infoset, plus a lazily loaded template that
 * each caller receives as a copy.
 */
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.mirror.ui.labelcontrol
{
    public interface LabelControl : Actor, Portal {

        public const string MODEL = "#ModelPort";

        /**
         * The data model infoset.
         */
        public sealed class Model {

            public static readonly int backgroundColor = Infoset.tag("backgroundColor");
            public static readonly int foregroundColor = Infoset.tag("foregroundColor");
            public static readonly int text = Infoset.tag("text");

            /// <summary>
            /// Loaded once under a lock on the holder array. Each call returns a copy, so callers
            /// can change it without altering the cached original.
            /// </summary>
            public static DataSet template() {

                lock (_template) {
                    if (_template[0] == null) {
                        _template[0]
                                = Preference.getTemplate((Infoset
                                        .klass()), "LabelControl.template", "LabelControl.graft", "labelcontrol.xml"
                                );
                    }
                }

                return (DataSet) (_template[0].copy());
            }

            /// <summary>
            /// One-slot array used as both mutable holder and lock object, since the field itself
            /// is readonly.
            /// </summary>
            private static readonly DataSet[] _template = new DataSet[1];
        }


        /**
         * The data model infoset.
         */
        public sealed class Infoset {

            /// <summary>
            /// Loaded when Infoset is first used, which the tag lookups above trigger.
            /// </summary>
            private static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "LabelControlInfoset.xml");

            public static java.lang.Class
                    klass() {
                return java.lang.Class.FromType(typeof(Infoset));
            }

            public static string
                    prefix() {
                return "labelcontrol";
            }

            public static int
                    tag(string name) {
                return Infoset.instance.getAttributeDefinition(name).getTag();
            }
        }

    }
}
