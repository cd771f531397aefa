// Java type: lornevia.application.ui.splashscreen.SplashScreen

namespace lornevia.application.ui.splashscreen
{
    /// <summary>
    /// Defines the splash screen contract, combining the basic splash screen operations with the
    /// actor, portal and viewable roles, and the vocabulary its data model uses. Model holds
    /// integer attribute keys that SplashScreenCore passes to DataSet getters and setters at index
    /// 0 to read the image, message, opacity, timing, progress and visibility. Model.template hands
    /// out a copy of a prototype data set, and the core completes each newly wired model from it.
    /// The nested classes name fixed alignment strings and a text element name. Infoset exposes the
    /// "splashscreen" prefix and turns attribute names into tags through its infoset instance.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("4;lornevia/application/ui/splashscreen/SplashScreenBasic;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Viewable;")]
    [com.ms.vjsharp.cor.JavaInterface]
    public interface SplashScreen
        : SplashScreenBasic, lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Viewable
    {
        /// <summary>
        /// Names the only port through which a DataSet model is wired. SplashScreenCore defines its
        /// port with the same literal but looks it up through this constant, so the two must stay
        /// equal.
        /// </summary>
        public const string MODEL = "#ModelPort";

        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Model
        {
            /// <summary>
            /// Each int in this class is an attribute key, not a value. SplashScreenCore reads it
            /// with getStringAt, getIntAt or getDoubleAt at index 0 and supplies its own default
            /// when the attribute is absent.
            /// </summary>
            public static readonly int image;

            /// <summary>
            /// Read as a whole int array rather than at index 0. When the attribute is missing, the
            /// window receives an empty array.
            /// </summary>
            public static readonly int messageLocation;

            public static readonly int message;

            /// <summary>
            /// Defaults used by updateSplashScreen when absent: opacity 1.0, opacityIncrement 1.0,
            /// opacityDecrement -1.0.
            /// </summary>
            public static readonly int opacity;

            public static readonly int opacityIncrement;

            public static readonly int opacityDecrement;

            /// <summary>
            /// Defaults to 50 when absent; progressPercent defaults to 0.
            /// </summary>
            public static readonly int updateInterval;

            public static readonly int progressPercent;

            /// <summary>
            /// The switch that drives the window. open() writes 1 and close() writes 0, and
            /// reconfigure opens the window for any nonzero value and closes it for 0.
            /// </summary>
            public static readonly int visible;

            public static readonly int text;

            public static readonly int fontSize;

            public static readonly int fontFamily;

            public static readonly int fontColor;

            public static readonly int fontBold;

            public static readonly int fontItalic;

            public static readonly int hAlign;

            public static readonly int vAlign;

            /// <summary>
            /// Source for template(); it is never returned itself, only through copy().
            /// </summary>
            private static readonly lornevia.data.model.DataSet prototype;

            [com.ms.vjsharp.cor.JavaFlags(25)]
            public static lornevia.data.model.DataSet template()
            {
                // Called on every connection of a model. The result is passed to DataSet.complete
                // so that the wired set is filled out from the template.
                return (lornevia.data.model.DataSet)prototype.copy();
            }

            [com.ms.vjsharp.cor.JavaFlags(57)]
            public sealed class HorizontalAlignment
            {
                public HorizontalAlignment()
                {
                }

                /// <summary>
                /// String values for horizontal alignment. The class holds only constants.
                /// </summary>
                public const string left = "left";

                public const string center = "center";

                public const string right = "right";

                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                public object MemberwiseClone()
                {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);
                	return base.MemberwiseClone();
                }

                [com.ms.vjsharp.cor.JavaFlags(4227073)]
                public override string ToString()
                {
                    string @string = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                    
                    return @string;
                }
            }

            [com.ms.vjsharp.cor.JavaFlags(57)]
            public sealed class VerticalAlignment
            {
                public VerticalAlignment()
                {
                }

                /// <summary>
                /// String values for vertical alignment, in the same form as HorizontalAlignment.
                /// </summary>
                public const string top = "top";

                public const string middle = "middle";

                public const string bottom = "bottom";

                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                public object MemberwiseClone()
                {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);
                	return base.MemberwiseClone();
                }

                [com.ms.vjsharp.cor.JavaFlags(4227073)]
                public override string ToString()
                {
                    string @string = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                    
                    return @string;
                }
            }

            [com.ms.vjsharp.cor.JavaFlags(57)]
            public sealed class Text
            {
                public Text()
                {
                }

                /// <summary>
                /// The name is the Infoset prefix "splashscreen" followed by a colon and the local
                /// name.
                /// </summary>
                public const string name = "splashscreen:Text";

                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                public object MemberwiseClone()
                {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);
                	return base.MemberwiseClone();
                }

                [com.ms.vjsharp.cor.JavaFlags(4227073)]
                public override string ToString()
                {
                    string @string = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                    
                    return @string;
                }
            }

            public Model()
            {
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
            	return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
                string @string = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                
                return @string;
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Infoset
        {
            /// <summary>
            /// Shared by the qualified names in this interface, such as Model.Text.name.
            /// </summary>
            public const string prefix = "splashscreen";

            public static readonly lornevia.data.model.Infoset instance;

            [com.ms.vjsharp.cor.JavaFlags(8)]
            public static java.lang.Class klass()
            {
                // Returns the Class object for this Infoset type itself, not for SplashScreen.
                java.lang.Class @class = java.lang.Class.FromType(typeof(SplashScreen.Infoset));
                
                return @class;
            }

            [com.ms.vjsharp.cor.JavaFlags(8)]
            public static void init()
            {
            }

            public static int tag(string name)
            {
                // Maps an attribute name to the tag of its definition in the shared instance.
                return instance.getAttributeDefinition(name).getTag();
            }

            public Infoset()
            {
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
            	return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
                string @string = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                
                return @string;
            }
        }
    }
}
