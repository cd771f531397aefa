using com.ms.vjsharp.cor;
using static com.ms.vjsharp.lang.ObjectImpl;

namespace lornevia.application.ui.hotspot
{
    /// <summary>
    /// Groups the hotspot data-model tag constants and the infoset prefix under one outer type; it
    /// holds no state of its own.
    /// </summary>
    public  class HotSpotUI
    {
        /// <summary>
        /// Creates a new generic "MemberwiseClone" that is the same type as the calling object
        /// </summary>
        public virtual new object MemberwiseClone()
        {
            // The J# clone check runs first so a type that does not allow cloning fails before any
            // shallow copy is made.
            clone(this);
            return base.MemberwiseClone();
        }
        public override string ToString()
        {
            // Uses the J# object string form, so the text follows the Java class-name and hash
            // style rather than the CLR type name.
            return jloToString(this);
        } /*ToString*/
        /// <summary>
        /// Nested holder for attribute tags; the constants are integer tags, and their values must
        /// stay unique across the model.
        /// </summary>
        [JavaFlags(57)]
        public sealed class Model
        {
            private static lornevia.data.model.DataSet templateData;
            /// <summary>
            /// A copy of the model template that connected models are completed from; its defaults
            /// are those of the infoset's empty data set.
            /// </summary>
            public static lornevia.data.model.DataSet template()
            {
                if (templateData == null)
                    templateData = new lornevia.data.model.DataSet(lornevia.core.ContextBroker.infospace().nullDataSet);
                return new lornevia.data.model.DataSet(templateData);
            }

            /// <summary>
            /// The defaults of a model as the named template resource beside this class holds
            /// them; preferences "&lt;resource&gt;.model" and "&lt;resource&gt;.graft" may name others.
            /// </summary>
            public static lornevia.data.model.DataSet template(string resource)
            {
                return lornevia.util.Preference.getTemplate(java.lang.Class.FromType(typeof(HotSpotUI)), resource + ".model", resource + ".graft", resource);
            }

            /// <summary>
            /// Default constructor - creates an empty instance of Model.
            /// </summary>
            public Model()
            {
            }
            /// <summary>
            /// Creates a new generic "MemberwiseClone" that is the same type as the calling object
            /// </summary>
            public new object MemberwiseClone()
            {
                clone(this);
                return base.MemberwiseClone();
            }
            public override string ToString()
            {
                return jloToString(this);
            } /*ToString*/
            /// <summary>
            /// Tags for hotspot-manager attributes; a changed value no longer matches data already
            /// tagged with the old one.
            /// </summary>
            [JavaFlags(57)]
            public sealed class HotSpotManager
            {
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int accelerators = 1695093063;
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int enable = 1695093064;
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int participant = 1695093065;
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int hotSpotValueGroup = 1695093265;
                /// <summary>
                /// Default constructor - creates an empty instance of HotSpotManager.
                /// </summary>
                public HotSpotManager()
                {
                }
                /// <summary>
                /// Creates a new generic "MemberwiseClone" that is the same type as the calling object
                /// </summary>
                public new object MemberwiseClone()
                {
                    clone(this);
                    return base.MemberwiseClone();
                }
                public override string ToString()
                {
                    return jloToString(this);
                } /*ToString*/ 
                /// <summary>
                /// Tags for a single participant entry; name, pin and point sit in a run of
                /// consecutive values.
                /// </summary>
                [JavaFlags(57)]
                public sealed class Participant
                {
                    /// <summary>
                    /// Static variable.
                    /// </summary>
                    public const int name = 1695093084;
                    /// <summary>
                    /// Static variable.
                    /// </summary>
                    public const int pin = 1695093085;
                    /// <summary>
                    /// Static variable.
                    /// </summary>
                    public const int point = 1695093086;
                    /// <summary>
                    /// Default constructor - creates an empty instance of Participant.
                    /// </summary>
                    public Participant()
                    {
                    }
                    /// <summary>
                    /// Creates a new generic "MemberwiseClone" that is the same type as the calling object
                    /// </summary>
                    public new object MemberwiseClone()
                    {
                        clone(this);
                        return base.MemberwiseClone();
                    }
                    public override string ToString()
                    {
                        return jloToString(this);
                    } /*ToString*/ 
                }
            }
            /// <summary>
            /// Tags for review settings; the values are not in declaration order, so match on the
            /// constant, never on its position.
            /// </summary>
            [JavaFlags(57)]
            public sealed class HotSpotReview
            {
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int alwaysActive = 1695093035;
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int minSources = 1695093032;
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int maxSources = 1695093033;
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int rows = 1695093066;
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int cols = 1695093067;
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int pinsRequired = 1695093034;
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int pinPriority = 1695093068;
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int registration = 1695093069;
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int activations = 1695093070;
                /// <summary>
                /// Static variable.
                /// </summary>
                public const int views = 1695093071;
                /// <summary>
                /// Default constructor - creates an empty instance of HotSpotReview.
                /// </summary>
                public HotSpotReview()
                {
                }
                /// <summary>
                /// Creates a new generic "MemberwiseClone" that is the same type as the calling object
                /// </summary>
                public new object MemberwiseClone()
                {
                    clone(this);
                    return base.MemberwiseClone();
                }
                public override string ToString()
                {
                    return jloToString(this);
                } /*ToString*/ 
            }
        }
        /// <summary>
        /// Infoset whose prefix namespaces the hotspot attributes; init has no body, so calling it
        /// only makes sure the class is loaded.
        /// </summary>
        [JavaFlags(57)]
        public sealed class Infoset
        {
            /// <summary>
            /// Static variable.
            /// </summary>
            public const string prefix = "hotspotui";
            public static void init()
            {
            }
            /// <summary>
            /// Default constructor - creates an empty instance of Infoset.
            /// </summary>
            public Infoset()
            {
            }
            /// <summary>
            /// Creates a new generic "MemberwiseClone" that is the same type as the calling object
            /// </summary>
            public new object MemberwiseClone()
            {
                clone(this);
                return base.MemberwiseClone();
            }
            public override string ToString()
            {
                return jloToString(this);
            } /*ToString*/
        }
    }
}
