/*
 * Holds the message bus's shared lookups and its address type. The bus infoset and namespace are
 * resolved once from the context broker under the "dsb" prefix, and def and tag look up data set
 * and attribute definitions in that infoset. Address pairs a URI with an optional name and a
 * property map, compares by URI and name, and renders the properties as a query string. A native
 * call produces 16-byte GUIDs.
 */
using lornevia.data.model;
using System;
using System.Runtime.InteropServices;

namespace lornevia.services.messaging
{
    public abstract partial class Bus
    {
        public const string prefix = "dsb";
        /// <summary>
        /// These static fields are initialised together with the type, so the context broker's
        /// infospace must be available before Bus is first used.
        /// </summary>
        public static readonly Infoset infoset = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix);
        public static readonly string @namespace = lornevia.core.ContextBroker.infospace().getNamespace(prefix);
        public sealed partial class Address
        {

            /// <summary>
            /// Delegates to the two-argument constructor with null as its first argument.
            /// </summary>
            public Address(string str) : this(null, str) { }

            public java.net.URI uri()
            {
                return _uri;
            }

            public string name()
            {
                return _name;
            }

            public override int GetHashCode()
            {
                // Returns the stored hashCode field instead of computing it on each call.
                return hashCode;
            }

            public override bool Equals(object obj)
            {
                // Two addresses are equal when their URIs are equal and their names are both null
                // or equal; properties are never compared, so addresses that differ only in
                // properties count as equal.
                if (this == obj)
                    return true;
                if (obj is Address)
                {
                    var that = (Address)obj;
                    if (!_uri.Equals(that.uri()))
                        return false;
                    if ((object)_name == (object)that._name || _name != null && _name.Equals(that._name))
                        return true;
                    return false;
                }

                return false;
            }

            public override string ToString()
            {
                string addr;
                // Properties are appended as a query string in map iteration order. For example, a
                // URI "q" with a=1 and b set to null renders as "q?a=1&b".
                if (properties.isEmpty())
                    addr = _uri.ToString();
                else
                {
                    java.lang.StringBuffer sb = new java.lang.StringBuffer(_uri.ToString());
                    char sep = '?';
                    var _I0 = properties.entrySet().iterator();
                    while (_I0.hasNext())
                    {
                        sb.append(sep);
                        java.util.Map.Entry ent = (java.util.Map.Entry)_I0.next();
                        sb.append(ent.getKey());
                        if (ent.getValue() != null)
                            sb.append('=').append(ent.getValue());
                        sep = '&';
                    }

                    addr = sb.ToString();
                }

                return addr;
            }

            public string property(string name)
            {
                // Returns the property's value cast to string, or null when the map has no such
                // key.
                return (string)properties.get(name);
            }
            private java.net.URI _uri;
            private string _name;
            private java.util.Map properties;
            private int hashCode;
        }

        public const string DEFAULT_ENCRYPTION = "DSA";
        public const string DEFAULT_DIGEST = "SHA1";
        [DllImport("ixtevio.dll", EntryPoint = "Bus_niNewGuid")]
        private static extern void niNewGuid([Out] sbyte[] guid);

        // Mono has no SAFEARRAY return: the 16 bytes come back through the array handed in.
        private static sbyte[] niNewGuid()
        {
            // A 16-byte buffer is allocated here and the native call fills it in place.
            sbyte[] guid = new sbyte[16];
            niNewGuid(guid);
            return guid;
        }

        /// <summary>
        /// Delegate for definition lookup
        /// </summary>
        public static DataSetDefinition def(string name)
        {
            return infoset.getDataSetDefinition(name);
        }

        /// <summary>
        /// Delegate for definition lookup
        /// </summary>
        public static int tag(string name)
        {
            // Returns the numeric tag of the attribute definition with this name in the bus
            // infoset.
            return infoset.getAttributeDefinition(name).getTag();
        }

        public static void init()
        {
        }

        private static char[] hexDigits = "0123456789abcdef".ToCharArray();
        public interface Listener : java.util.EventListener
        {
            void pending(object sender);
        }
    }
}
