/*
 * Declares the MPR segmentation actor: the roles of its ports, an orientation enum, and nested
 * classes for its infoset and model. Infoset loads an XML attribute set into a static field and
 * turns attribute names into numeric tags. The static tag fields in Model and ViewerGroup call
 * Infoset.tag during type initialization, which loads the infoset first. Model also hands out
 * copies of a template that is loaded on first use.
 */
using lornevia.core;
using lornevia.data.model;
using lornevia.data;
using lornevia.util;
using lornevia.data.dicom;
using lornevia.imaging;

namespace lornevia.application.mirror.ui.mprsegment
{
    public interface MPRSegment : Actor, Portal
    {
        /// <summary>
        /// Port role names used to look up the ports of this actor.
        /// </summary>
        public const string MODEL = "#ModelPort";
        public const string INTERACTOR = "#InteractorPort";
        public const string VIEWER = "#ViewerPort";
        public const string LESIONMANAGER = "#LesionManagerPort";

        public enum Orientation
        {
            Sagittal, Coronal, Axial
        }


        public sealed class Infoset
        {
            /// <summary>
            /// The infoset is loaded once, when the class is first used; klass() and prefix()
            /// supply the owner type and name prefix for that load.
            /// </summary>
            private static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "MPRSegmentInfoset.xml");

            public static java.lang.Class klass()
            {
                return java.lang.Class.FromType(typeof(MPRSegment.Infoset));
            }

            public static string prefix()
            {
                return "mprsegment";
            }

            public static int tag(string name)
            {
                // Looks up the attribute definition by name and returns its tag; every static tag
                // field in this file is filled this way.
                return Infoset.instance.getAttributeDefinition(name).getTag();
            }
        }


        public sealed class Model
        {
            public static readonly int viewerGroup = MPRSegment.Infoset.tag("viewerGroup");

            /// <summary>
            /// A one-element array is used so the fixed array reference can serve as the lock while
            /// its single slot is filled later.
            /// </summary>
            private static readonly DataSet[] _template = new DataSet[1];

            public static DataSet template()
            {
                // The template is loaded once on first use under the lock, and callers always get
                // a copy so they cannot change the shared instance.
                lock (_template)
                {
                    if (_template[0] == null)
                    {
                        _template[0] = Preference.getTemplate(MPRSegment.Infoset.klass(), "MPRSegment.template", "MPRSegment.graft", "mprsegment.xml");
                    }
                    return (DataSet)_template[0].copy();
                }
            }

            public sealed class ViewerGroup
            {
                /// <summary>
                /// The qualified name uses the same "mprsegment" prefix that the infoset is loaded
                /// with.
                /// </summary>
                public static readonly string Name = "mprsegment:ViewerGroup";

                public static readonly int twoDPin = MPRSegment.Infoset.tag("twoDPin");

                public static readonly int mprPin = MPRSegment.Infoset.tag("mprPin");
            }
        }
    }
}
