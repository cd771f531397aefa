/*
 * Declares the service manager contract as both an actor and a portal, and names its model port.
 * The nested Model class holds numeric field identifiers and lazily loads a template DataSet from
 * a preference or a bundled resource, caching it and handing out copies. Infoset carries the
 * namespace prefix and an init method that does nothing.
 */
namespace lornevia.application.services.servicemgr {
    [com.ms.vjsharp.cor.JavaInterface]
    [com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/core/Actor;lornevia/core/Portal;")]
    public interface ServiceMgr : lornevia.core.Actor, lornevia.core.Portal {
        /// <summary>
        /// Port name for the model DataSet; ServiceMgrImpl uses the same text literally, so a
        /// change here must be made there too.
        /// </summary>
        public const string MODEL = "#ModelPort";

        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Model {
            public const int service = 1695093120;

            /// <summary>
            /// Cached template shared by all callers; it is not locked, and a null lookup result is
            /// not remembered, so when no template is found every call to template looks it up
            /// again.
            /// </summary>
            private static lornevia.data.model.DataSet _template = null;

            /// <summary>
            /// The model template, from the "ServiceMgr.model" preference or the servicemgr.xml
            /// resource; callers get a copy, null when there is none.
            /// </summary>
            public static lornevia.data.model.DataSet template() {
                if ((object)_template == null) {
                    _template = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(ServiceMgr.Model)), "ServiceMgr.model", "ServiceMgr.graft", "servicemgr.xml");
                }
                // A copy is returned so a caller that modifies or completes its DataSet never
                // alters the cached template.
                return (object)_template == null ? null : (lornevia.data.model.DataSet)_template.copy();
            }

            public Model() {
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public object MemberwiseClone() {
                object clone;
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                clone = base.MemberwiseClone();
                return clone;
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            [com.ms.vjsharp.cor.JavaFlags(57)]
            public sealed class Service {
                /// <summary>
                /// Name uses the same prefix as Infoset.prefix.
                /// </summary>
                public const string Name = "servicemgr:Service";
                public const int name = 1695093121;
                public const int klass = 1695093122;
                public const int staticMethod = 1695093123;

                public Service() {
                }

                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public object MemberwiseClone() {
                    object clone;
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);
                    clone = base.MemberwiseClone();
                    return clone;
                }

                [com.ms.vjsharp.cor.JavaFlags(4227073)]
                public override string ToString() {
                    return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                }
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Infoset {
            public const string prefix = "servicemgr";

            /// <summary>
            /// Empty, so calling it, as the ServiceMgrImpl constructor does, has no effect.
            /// </summary>
            public static void init() {
            }

            public Infoset() {
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public object MemberwiseClone() {
                object clone;
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                clone = base.MemberwiseClone();
                return clone;
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
}
