/*
 * Wraps a remote object reached through a Connection: the constructors resolve a class name to a
 * token id through the connection's Registrar and pass that id, with a handle that defaults to 0,
 * to the Proxy base. Links to a parent are sent as a message named by the "link" token.
 */
namespace lornevia.toolkit.imaging {
    using lornevia.toolkit;

    public class PropertySet : lornevia.toolkit.Proxy {
        private static readonly string KLASS = java.lang.Class.FromType(typeof(PropertySet)).getName();

        [com.ms.vjsharp.cor.JavaFlags(24)]
        public static readonly string LINK = "link";

        /// <summary>
        /// Uses this class's own Java name as the class token, so the base receives the Registrar
        /// id registered for PropertySet.
        /// </summary>
        public PropertySet(lornevia.toolkit.Connection connection) : this(connection, java.lang.Class.FromType(typeof(PropertySet)).getName(), 0) {
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public PropertySet(lornevia.toolkit.Connection connection, string klass) : this(connection, klass, 0) {
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public PropertySet(lornevia.toolkit.Connection connection, string klass, int handle) : base(connection, lornevia.toolkit.imaging.Registrar.getInstance(connection).token(klass).id(), handle) {
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual int name(string name) {
            return lornevia.toolkit.imaging.Registrar.getInstance(connection).token(name).id();
        }

        public virtual void link(lornevia.toolkit.Proxy parent, bool add) {
            // A null parent sends nothing; otherwise the parent's handle and the add flag are
            // packed, in that order, into one message.
            if (null == parent) {
                return;
            }
            new lornevia.toolkit.Proxy.Specific(this, name(LINK)).pack(parent.handle).pack(add).send();
        }
    }
}
