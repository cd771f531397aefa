using com.ms.vjsharp.cor;
using static com.ms.vjsharp.lang.ObjectImpl;

namespace lornevia.application.ui.login {
    /// <summary>
    /// Login component contract; MODEL and HOST are the port names that LoginCore registers and
    /// that callers connect to.
    /// </summary>
    [JavaInterface]
    [JavaInterfaces("3;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Viewable;")]
    public interface Login : lornevia.core.Actor,lornevia.core.Portal,lornevia.core.Viewable {
        /// <summary>
        /// Static variable.
        /// </summary>
        public const string MODEL = "#ModelPort";
        /// <summary>
        /// Static variable.
        /// </summary>
        public const string HOST = "#HostPort";
        /// <summary>
        /// The integer tags here are static readonly without initializers, so their values must be
        /// set when the type is initialized, before tags are compared.
        /// </summary>
        [JavaFlags(57)]
        public sealed class Model
        {
            /// <summary>
            /// Use to set background frame image.
            /// </summary>
            /// <remarks>
            /// Static variable.
            /// </remarks>
            public static readonly int backgroundImage = Infoset.tag("backgroundImage");
            /// <summary>
            /// Receiver of requests to perform Login.
            /// </summary>
            /// <remarks>
            /// Static variable.
            /// </remarks>
            public static readonly int action = Infoset.tag("action");
            /// <summary>
            /// Set and receive the userID.
            /// </summary>
            /// <remarks>
            /// Static variable.
            /// </remarks>
            public static readonly int userID = Infoset.tag("userID");
            /// <summary>
            /// Get the accepted token.
            /// </summary>
            /// <remarks>
            /// Static variable.
            /// </remarks>
            public static readonly int  accessToken = Infoset.tag("accessToken");
            /// <summary>
            /// Static variable.
            /// </summary>
            public const string loginMoniker = "login";
            /// <summary>
            /// Static variable.
            /// </summary>
            public const string shutdownMoniker = "shutdown";
            /// <summary>
            /// Shared prototype DataSet; template hands out copies so callers never change this
            /// instance.
            /// </summary>
            private static readonly lornevia.data.model.DataSet lx = lornevia.util.Preference.getTemplate(Infoset.klass(), "Login.template", "Login.graft", "login.xml");
            [JavaFlags(25)]
            public static lornevia.data.model.DataSet template()
            {
                // Copying keeps each connected model separate; changes to one copy do not reach
                // the prototype or other logins.
                return (lornevia.data.model.DataSet)lx.copy();
            } /*template*/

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
        }
        [JavaFlags(57)]
        public sealed class Infoset
        {
            /// <summary>
            /// Static variable.
            /// </summary>
            public const string prefix = "login";
            /// <summary>
            /// Static variable.
            /// </summary>
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix, "LoginInfoset.xml");
            /// <summary>
            /// Returns the J# Class object for this nested Infoset type.
            /// </summary>
            [JavaFlags(8)]
            public static java.lang.Class klass()
            {
                return java.lang.Class.FromType(typeof(Infoset));
            } /*klass*/

            [JavaFlags(8)]
            public static void init()
            {
            }
            /// <summary>
            /// Looks an attribute up by name in the infoset; a name with no definition makes
            /// getAttributeDefinition return nothing to call getTag on.
            /// </summary>
            public static int tag(string name)
            {
                return instance.getAttributeDefinition(name).getTag();
            } /*tag*/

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
