using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.util;
[assembly: AssemblyVersionAttribute("5.0.4.0")]
namespace lornevia.core
{
    /// <summary> A Port is the access point to a network - i.e., the node in a 1-to-n
    /// association of peers (which could include the trivial 1-to-1 association).
    /// This interface serves as standard point of control for the management and
    /// maintenance of connections to a network. <p>
    /// An analogy between an electrical circuit board and a port is very
    /// straightforward: each port represents a socket on the board and pins are
    /// used to connect one port to another, or to some other type of specifically
    /// compatible device. <p>
    /// A Port is described by a Definition which can be used to control how
    /// connections are permitted to be made and how the access itself behaves. To
    /// conform with all of these specifications a port may not provide direct
    /// access to its internal connection table and instead takes responsibility for
    /// validating, adding, and removing connections itself. In particular, common
    /// design patterns such as 1-to-n association (registration) and privileged
    /// access (restricted by application-defined lock) are crafted into the
    /// package.
    /// </summary>
    /// <seealso cref="Portal">
    /// </seealso>
    /// <seealso cref="Port.Definition">
    ///
    /// </seealso>
    public class Port : PortBase, Iterable, System.Collections.IEnumerable
    {
        /// <summary> Returns the application component hosting this port on behalf of the
        /// implementation.
        ///
        /// </summary>
        /// <*** requirements>
        /// 4.3
        /// </*****/
        /// <returns> the hosting object or <code>null</code> if the application does
        /// not wish to expose any implementation object
        ///
        /// </returns>
        public Portal Portal
        {
            get
            {
                // The value is the actor passed to the constructor, which PortalImpl replaces with
                // the portal itself when it is given null.
                return actor;
            }
            
        }
        
        /// <summary> Returns the definition of this port.
        ///
        /// </summary>
        /// <*** requirements>
        /// 4.4
        /// </*****/
        /// <returns> the provided port definition (may not be <code>null</code>)
        ///
        /// </returns>
        public Port.Definition PortDefinition
        {
            get
            {
                return defn;
            }
            
        }
        public readonly Portal actor;
        private readonly Port.Definition defn;
        /// <summary>
        /// Guarded by its own monitor for lookups and in attach, but detach and clear modify it
        /// without taking that lock.
        /// </summary>
        private readonly java.util.List connections = new java.util.ArrayList();
        private readonly EventMulticaster multi = new EventMulticaster();
        /// <summary>
        /// Always null. Passing it to checkSeal succeeds only on a port that is not privileged, so
        /// the public mutators work only on general-access ports.
        /// </summary>
        private static readonly Port.Key NULL_KEY;
        /// <summary>
        /// The single key issued by acquireKey. It is never reset here, so a privileged port hands
        /// out at most one key for its whole life.
        /// </summary>
        private Port.Key key = null;
        /// <summary>
        /// Zero-length typed array passed to toArray, so the snapshot in clear comes back as a
        /// Pin[] rather than an Object[].
        /// </summary>
        private static readonly Pin[] empty;
        
        /// <summary> Same as specified in Hasher.
        /// 
        /// </summary>
        /// <returns> a reference to an Iterator over the connections (never
        /// <code>null</code>) in no guaranteed order
        /// 
        ///</returns>
        public virtual Iterator iterator()
        {
            return pins().iterator();
        }
        
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return new Enumerator(iterator());
        }
        
        /// <summary> Creates a port with the given actor hosting and definition.
        /// 
        /// </summary>
        /// <*** requirements>
        /// 4.3
        /// <br/>
        /// 4.4
        /// </*****/
        /// <param name="actor">the hosting application component
        /// </param>
        /// <param name="defn">the port definition
        /// </param>
        public Port(Portal actor, Port.Definition defn) : base()
        {
            this.actor = actor;
            // The definition is copied, and that copy copies the obligations array, so later
            // changes to the caller's array do not affect this port.
            this.defn = new Port.Definition(defn);
        }
        
        /// <returns> This port's location within the host application using a
        /// stylized, intuitively descriptive string/keyword. This serves
        /// as the key for a port - i.e., in an array of ports, the element
        /// lookup function might match this routine and an argument of the
        /// "key" name or role to search for the element of interest.
        /// </returns>
        public string role()
        {
            return defn.role;
        }
        
        /// <seealso cref="#role">
        /// </seealso>
        public string Role
        {
            get
            {
                return role();
            }
            
        }
        
        /// <returns> the number of existing connections
        /// </returns>
        public int count()
        {
            return connections.size();
        }
        
        /// <seealso cref="#count">
        /// </seealso>
        public int Count
        {
            get
            {
                return count();
            }
            
        }
        
        /// <seealso cref="#count">
        /// </seealso>
        /// <self>
        /// </self>
        /// <memory> The number of resources allocated for this connection container.
        /// </memory>
        /// <returns> a positive value determining the maximum number of connections
        /// this port can have at any one time (minimum is 1)
        /// </returns>
        public int capacity()
        {
            return defn.capacity;
        }
        
        /// <seealso cref="#capacity">
        /// </seealso>
        public int Capacity
        {
            get
            {
                return capacity();
            }
            
        }
        
        /// <returns> <code>true</code> if this port is allowed to accept
        /// connections without formal names; <code>false</code>
        /// otherwise. Practically speaking, the existence of this port is
        /// known immediately.
        /// </returns>
        public bool anonymous()
        {
            return defn.anonymous;
        }
        
        /// <seealso cref="#anonymous">
        /// </seealso>
        public bool IsAnonymous
        {
            get
            {
                return anonymous();
            }
            
        }
        
        /// <summary> Returns whether this port allows general access or is privileged.<p>
        /// A privileged port allows certain distinguished connections to be
        /// established and terminated only if the proper key has been obtained (see
        /// Port#acquireKey()). <p>
        /// <b>NOTE:</b> read-only permission on privileged ports is left to the
        /// application's discretion.
        /// </summary>
        /// <*** requirements>
        /// 4.8
        /// </*****/
        /// <seealso cref="#acquireKey">
        ///
        /// </seealso>
        /// <returns> <code>true</code> if this port is privileged, otherwise
        /// <code>false</code>.
        ///
        /// </returns>
        public bool privileged()
        {
            return defn.privileged;
        }
        
        /// <seealso cref="#privileged">
        /// </seealso>
        public bool IsPrivileged
        {
            get
            {
                return privileged();
            }
            
        }
        
        /// <seealso cref="#isConnectable">
        /// </seealso>
        /// <returns> the list of {@link Port.Obligation}s required by this port for
        /// each connection, or <code>null</code> if no formal obligations
        /// are required from connections to this port.
        /// </returns>
        public Class[] obligations()
        {
            // A fresh copy is returned each time. Callers may modify it without altering the
            // port's requirements.
            Class[] arr = new java.lang.Class[defn.obligations.Length];
            {
                System.Array.Copy(defn.obligations, 0, arr, 0, defn.obligations.Length);
                return arr;
            }
        }
        
        /// <seealso cref="#obligations">
        /// </seealso>
        public Class[] Obligations
        {
            get
            {
                return obligations();
            }
            
        }
        
        /// <returns> <code>true</code> if a connection currently exists by the
        /// given name, else <code>false</code>.
        /// </returns>
        /// <param name="name">unique Tag of the desired connection
        ///
        /// </param>
        public bool contains(string name)
        {
            return pin(name) != null;
        }
        
        /// <param name="wire">the device (wire object) to find
        ///
        /// </param>
        /// <returns> <code>true</code> if the wire is found among the connections
        /// of this port.
        /// </returns>
        public bool containsWire(object wire)
        {
            bool flag = false;
            lock (this.connections)
            {
                Iterator it = connections.iterator();
                {
                    while (it.hasNext())
                    {
                        if (((Pin) it.next()).wire().Equals((System.Object) wire))
                        {
                            flag = true;
                            break;
                        }
                    }
                }
            }
            return flag;
        }
        
        /// <returns> <code>true</code> if the given class can form a valid
        /// connection with this port; <code>false</code> otherwise.
        /// </returns>
        /// <param name="klass">the class to be tested for compliance to the port's
        /// definition.
        /// </param>
        /// <seealso cref="#obligations">
        ///
        /// </seealso>
        public bool isConnectable(Class klass)
        {
            return defn.compliant(klass);
        }
        
        /// <returns> a read-only list view of the current state (not a copy) of the
        /// connections resident with this port. Unless otherwise specified by
        /// the application within an implementation of a port, the ordering
        /// of connetions is not guaranteed by this method. Accordingly, ports
        /// that establish specific order over their connections must
        /// implement and use this data structure directly and not simply wrap
        /// this method with the kind of criteria desired. However, subclasses
        /// are free to extend this method to do that as long as the order and
        /// contents of the internal container structure are not compromised
        /// by the {@link Pin} instance(s) returned. <p>
        /// The reason for this design is the general mutability of the port
        /// container mechanism.
        /// </returns>
        /// <seealso cref="#join">
        ///
        /// </seealso>
        public List pins()
        {
            {
                // A live view, not a snapshot. Iterating it while another thread connects or
                // disconnects can fail, because the wrapper does not take the connections lock.
                return Collections.unmodifiableList(connections);
            }
        }
        
        /// <param name="index">the integer position of the connection in the internal
        /// array of stored connections; 0 &lt;= index &lt;= {@link
        /// #Count}-1
        /// </param>
        /// <returns> the Connection object found at the provided index or
        /// <code>null</code> if none was found.
        /// </returns>
        public Pin pin(int index)
        {
            Pin temp_Pin;
            // Out-of-range indexes give null rather than an exception, so a caller cannot tell "no
            // pin" from a bad index.
            if (index < 0 || index >= connections.size())
            {
                temp_Pin = null;
                return temp_Pin;
            }
            else
            {
                temp_Pin = (Pin) connections.get(index);
                return temp_Pin;
            }
        }
        
        [System.Runtime.CompilerServices.IndexerName("at")]
        public Pin this[int index]
        {
            get
            {
                return pin(index);
            }
            
        }
        
        /// <param name="name">the Tag of the connection to retrieve
        ///
        /// </param>
        /// <returns> the first connection by the given name, where "first" is
        /// based only on the ordering of connections within the internal
        /// container.
        /// </returns>
        public Pin pin(string name)
        {
            Pin temp_Pin;
            // An anonymous port also keeps the names of the pins connected by name, so they are
            // found by name as on a named port; its unnamed pins match no name.
            {
                Pin temp = null;
                lock (this.connections)
                {
                    Iterator it = connections.iterator();
                    {
                        while (it.hasNext())
                        {
                            temp_Pin = (Pin) it.next();
                            {
                                if (StringImpl.equals(name, temp_Pin.name()))
                                {
                                    temp = temp_Pin;
                                    break;
                                }
                            }
                        }
                    }
                }
                return temp;
            }
        }
        
        [System.Runtime.CompilerServices.IndexerName("at")]
        public Pin this[string name]
        {
            get
            {
                return pin(name);
            }
            
        }
        
        /// <summary> Adds a PortListener that will receive notification of changes made
        /// to this port, such as when a connection has been added or removed,
        /// either by means of a simple register-style management, or when
        /// sealed members allow for more rigid control over the organization
        /// of the port.
        /// </summary>
        /// <*** requirements>
        /// 4.7
        /// </*****/
        /// <param name="listener">which gets called when the port changes
        ///
        /// </param>
        /// <seealso cref="#removeListener">
        ///
        /// </seealso>
        public void addListener(Portal.Listener listener)
        {
            lock (this.multi)
            {
                multi.add(listener);
            }
        }
        
        /// <summary> Removes the specified port listener, so that it no longer receives
        /// the port event notifications
        /// </summary>
        /// <param name="listener">the listener to remove
        /// </param>
        /// <seealso cref="#addListener">
        ///
        /// </seealso>
        public void removeListener(Portal.Listener listener)
        {
            lock (this.multi)
            {
                multi.remove(listener);
            }
        }
        
        /// <summary> Notifies all listeners about the specified connection change
        /// and indicates whether it represents a "connect" or "disconnect" event
        /// </summary>
        /// <param name="pin">which is the connection where the event occured
        /// </param>
        /// <param name="connected">if <code>true</code> then a connection was made,
        /// <code>false</code> for a disconnect.
        /// </param>
        private void  raise(Pin pin, bool connected)
        {
            EventListener[] invocations;
            lock (this.multi)
            {
                // The listener array is copied under the lock and then called outside it.
                // Listeners may add or remove listeners during a callback, and a change takes
                // effect from the next event.
                invocations = multi.invocations();
            }
            for (int i = 0; i < invocations.Length; i++)
            {
                Portal.Listener l = (Portal.Listener) invocations[i];
                if (connected)
                    l.connected(pin);
                else
                    l.disconnected(pin);
            }
        }
        
        /// <summary> Returns a special access object that permits modification to the
        /// connections for this privileged port.
        /// </summary>
        /// <*** requirements>
        /// 4.8
        /// </*****/
        /// <returns> key instance issued to the caller for future changes to this
        /// port
        /// </returns>
        /// <throws>  IllegalStateException if either this port is not privileged [no</throws>
        /// <*****/
        /// <*** requirements>
        /// 4.9
        /// </*****/
        /// <throws>  IllegalStateException if a key is currently held by a caller</throws>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual Port.Key acquireKey()
        {
            if (!defn.privileged)
                throw new IllegalStateException(
                    "port is not sealed - no key required");
            if (key != null)
                throw new IllegalStateException(
                    "port is sealed - key is unavailable");
            key = new Key(this);
            return key;
        }
        
        /// <param name="key">the key previously issued by this port
        /// </param>
        /// <throws>  IllegalStateException if <code>key</code> is invalid for this port</throws>
        private void  checkSeal(Port.Key key)
        {
            // On a port that is not privileged, any key, including null, passes. On a privileged
            // port, only the exact instance from acquireKey passes.
            if (defn.privileged && (key == null || key != this.key))
                throw new IllegalStateException(
                    "port is sealed - proper key required for connection change");
        }
        
        /// <seealso cref="#connect">
        /// </seealso>
        public void  connect(System.Object wire)
        {
            connect(NULL_KEY, wire);
        }
        
        /// <seealso cref="#connect">
        /// </seealso>
        private void  connect(Port.Key key, System.Object wire)
        {
            attach(key, new Pin(this, null, wire));
        }
        
        /// <seealso cref="#connect">
        /// </seealso>
        public void  connect(string name, System.Object wire)
        {
            connect(NULL_KEY, name, wire);
        }
        
        /// <seealso cref="#connect">
        /// </seealso>
        private void  connect(Port.Key key, string name, System.Object wire)
        {
            attach(key, new Pin(this, name, wire));
        }
        
        /// <seealso cref="#isConnectable(Class)">
        /// </seealso>
        /// <seealso cref="#connect">
        /// </seealso>
        private void  attach(Port.Key key, Pin pin)
        {
            checkSeal(key);
            // Uses the wire's runtime class. A null wire fails here with a NullPointerException
            // before any other check runs.
            if (!isConnectable(ObjectImpl.getClass(pin.wire())))
                throw new IllegalArgumentException(
                    "connection must meet all " + "required obligations");
            Pin conn = null;
            lock (this.connections)
            {
                // Tested before the name lookup, so on a full port even a rename of an existing pin is
                // refused.
                if (connections.size() == defn.capacity)
                    throw new IndexOutOfBoundsException("port is at capacity");
                // A named port treats a pin with an existing name as a replacement. For example,
                // connect("a", w2) when "a" holds w1 rewires that pin to w2 and does not add a second
                // entry.
                if (!defn.anonymous)
                {
                    if (pin.name() == null)
                        throw new IllegalArgumentException(
                            "anonymous connection not allowed");
                    Iterator it = connections.iterator();
                    {
                        while (it.hasNext())
                        {
                            Pin p = (Pin) it.next();
                            if (StringImpl.equals(p.name(), pin.name()))
                            {
                                conn = p;
                                break;
                            }
                        }
                    }
                }
                if (conn == null)
                {
                    // Anonymous ports always append, so the same wire may occupy several slots.
                    connections.add(pin);
                }
            }
            if (conn != null)
            {
                // Reconnecting the same wire under the same name does nothing and raises no
                // events.
                if (conn.wire().Equals(pin.wire()))
                    return;
                if (conn.wire() is Attachable)
                    ((Attachable) conn.wire()).detached(conn);
                // The old wire receives detached and listeners hear a disconnect before rewire, so
                // they see the pin with its old wire one last time.
                raise(conn, false);
                conn.rewire(pin.wire());
                pin = conn;
            }
            // attached and the connect event fire for both new and rewired pins.
            if (pin.wire() is Attachable)
            {
                ((Attachable) pin.wire()).attached(pin);
            }
            raise(pin, true);
        }
        
        /// <seealso cref="#disconnect">
        /// </seealso>
        public void  disconnect(System.Object wire)
        {
            disconnect(NULL_KEY, wire);
        }
        
        /// <seealso cref="#disconnect">
        /// </seealso>
        private void  disconnect(Port.Key key, System.Object wire)
        {
            {
                java.util.Vector v;
                lock (this.connections)
                {
                    // Matches are gathered under the lock first and detached afterwards. Removing
                    // a pin while iterating would break the iterator, and detach calls out to
                    // listeners.
                    v = new java.util.Vector(connections.size());
                    Iterator it = connections.iterator();
                    {
                        while (it.hasNext())
                        {
                            Pin conn = (Pin) it.next();
                            // Calls Equals on each stored wire, so a stored null wire throws here.
                            if (conn.wire().Equals(wire))
                                v.addElement(conn);
                        }
                    }
                }
                for (int i = 0; i < v.size(); i++)
                    detach(key, (Pin)v.elementAt(i));
            }
        }
        
        /// <seealso cref="#disconnect">
        /// </seealso>
        public void  disconnect(string name)
        {
            disconnect(NULL_KEY, name);
        }
        
        /// <seealso cref="#disconnect">
        /// </seealso>
        private void  disconnect(Port.Key key, string name)
        {
            checkSeal(key);
            {
                java.util.Vector v;
                lock (this.connections)
                {
                    v = new java.util.Vector(connections.size());
                    Iterator it = connections.iterator();
                    {
                        while (it.hasNext())
                        {
                            Pin conn = (Pin) it.next();
                            // With anonymous pins, a null name matches every unnamed pin, so
                            // disconnect(null) removes all of them.
                            if (StringImpl.equals(conn.name(), name))
                                v.addElement(conn);
                        }
                    }
                }
                for (int i = 0; i < v.size(); i++)
                    detach(key, (Pin)v.elementAt(i));
            }
        }
        
        private void  detach(Port.Key key, Pin connection)
        {
            checkSeal(key);
            // Removes by equality. In clear the list has already been emptied, so this line does
            // nothing there while the callbacks still run.
            connections.remove(connection);
            if (connection.wire() is Attachable)
                ((Attachable) connection.wire()).detached(connection);
            raise(connection, false);
        }
        
        /// <summary> Removes all connections from this port
        ///
        /// </summary>
        /// <*** requirements>
        /// a) parity with C2
        /// </*****/
        public void  clear()
        {
            clear(NULL_KEY);
        }
        
        private void  clear(Port.Key key)
        {
            checkSeal(key);
            {
                Pin[] snapshot = (Pin[])connections.toArray(empty);
                // The list is emptied before any callback, so listeners that query the port during
                // the disconnect events already see it as empty.
                connections.clear();
                for (int i = 0; i < snapshot.Length; i++)
                    detach(key, snapshot[i]);
            }
        }
        
        /// <summary> Joins this port to another by importing (by reference) all the pin
        /// connections of this port into the port of the same name in the portal
        /// provided.  If the other portal does not contain an instance of the same
        /// named port as this one, then a new port instance will be created
        /// </summary>
        /// <param name="portal">the other portal whose port will be joined (may not be
        /// <code>null</code>)
        /// </param>
        public void  join(Portal portal)
        {
            // The new port is built from this port's definition, so it inherits this port's
            // capacity, obligations and privilege.
            if (!portal.containsPort(role()))
                portal.addPort(defn);
            Port other = portal.port(role());
            List list = pins();
            for (int i = 0; i < list.size(); i++)
            {
                Pin p = (Pin) list.get(i);
                // Wires already present on the other port are skipped, so joining twice does not
                // duplicate them. The other port's public connect is used, so joining into a
                // privileged port fails.
                if (other.containsWire(p.wire()))
                    continue;
                other.connect(p.name(), p.wire());
            }
        }
        
        public override string ToString()
        {
            StringBuffer toString = new StringBuffer(ObjectImpl.jloToString(this)).append(
                defn.ToString());
            for (int i = 0; i < connections.size(); i++)
                toString.append("\n").append(((Pin) connections.get(i)).ToString());
            return toString.ToString();
        }
        
        /// <summary>
        /// Static constructor so that NULL_KEY and empty are set before any instance uses them.
        /// </summary>
        static Port()
        {
            NULL_KEY = null;
            empty = new Pin[0];
        }
        
        /// <summary> Kinds given to a definition built from a role and its wire type: how
        /// many connections the port takes (SINGULAR, also named SINGLE, for one; COLLECTIVE for
        /// any number), and what the port is to its actor (OPTIONAL or REQUIRED, CONTROLLED by
        /// the actor, an INPUT, OUTPUT or SINK). Only the count changes how the port behaves.
        /// </summary>
        public const int SINGULAR = 1;
        public const int SINGLE = SINGULAR;
        public const int COLLECTIVE = 2;
        public const int OPTIONAL = 4;
        public const int REQUIRED = 8;
        public const int CONTROLLED = 16;
        public const int INPUT = 32;
        public const int OUTPUT = 64;
        public const int SINK = 128;
        
        public class Definition
        {
            /// <*** requirements>
            /// 4.8
            /// </*****/
            /// <param name="privileged">if <code>true</code> then this port will permit
            /// general
            /// read access to its connections, but modifications will require a
            /// special key kept privately by the port instance that created it.
            /// This is an attempt to control the proliferation of spurious
            /// change requests that may cheaply "hack" their way into a
            /// connection list. The actual specification of this method is left
            /// to implementation decisions.
            /// <br/>
            /// By default, ports are not privileged, meaning that connections
            /// can be easily added and removed given the definition and
            /// ability to get a reference to the constructed port from its
            /// actor host.
            /// </param>
            public readonly bool privileged;
            
            public readonly bool anonymous;
            
            public readonly string role;
            
            public readonly int capacity;
            
            public readonly Class[] obligations;
            
            /// <summary> A simple constant for the (default) case when ports have an empty list of obligations. </summary>
            public static readonly Class[] Anything;
            
            /// <summary> A constant for denoting an unlimited capacity port, which is
            /// actually bounded only by <code>Integer.MAX_VALUE</code>
            /// </summary>
            public const int Unlimited = 2147483647;
            
            /// <summary> The most basic form of a port definition, requiring a role for
            /// self-identification purposes.
            ///
            /// </summary>
            /// <param name="role">the unique role the port will play in its host context</param>
            public Definition(string role) : this(role, false)
            {
            }
            
            /// <summary> Constructs a definition with the given port role and specification
            /// for whether or not the port will identify connections by name.  This
            /// form creates a port with an unlimited capacity
            ///
            /// </summary>
            /// <param name="role">the port's unique role</param>
            /// <param name="anonymous">if <code>true</code> this port will allow connections
            /// with no name as long as they meet the other requirements for
            /// a connection, else <code>false</code>
            ///
            /// </param>
            public Definition(string role, bool anonymous) : this(role, anonymous, Unlimited, Port.Definition.Anything)
            {
            }
            
            /// <summary> Constructs a port with a given capacity bound.  By default, such a
            /// port is not anonymous and creates no formal requirements about its
            /// connections.
            /// </summary>
            /// <param name="role">the port's unique role
            /// </param>
            /// <param name="capacity">a value between 0 and Integer.MAX_VALUE that determines
            /// how many connections can be formed to this port at any one time
            /// </param>
            public Definition(string role, int capacity) : this(role, false, capacity, Port.Definition.Anything)
            {
            }
            
            /// <summary> Constructs a port definition with a given role and bounded capacity
            /// subject to a set of connection prerequisites in the form of a provided
            /// list of class objects that specify classes or interfaces that any
            /// connection must derive/implement in order to be considered valid to this
            /// port
            /// </summary>
            /// <param name="role">the port's unique role
            /// </param>
            /// <param name="anonymous">if <code>true</code> then connections may or may
            /// not specify a formal name, which will be left to the port to
            /// define
            /// </param>
            /// <param name="capacity">the maximum number of connections this port can form
            /// at any one time, which must be in the range 0 to Integer.MAX_VALUE
            /// </param>
            /// <param name="obligations">list of classes and/or interfaces that every
            /// connection to this port must meet to be considered a valid
            /// connection
            ///
            /// </param>
            public Definition(string role, bool anonymous, int capacity, Class[] obligations) : this(role, anonymous, capacity, obligations, false)
            {
            }
            
            /// <seealso cref="#privileged">
            /// </seealso>
            public Definition(string role, bool anonymous, int capacity, Class[] obligations, bool privileged) : base()
            {
                this.privileged = privileged;
                this.anonymous = anonymous;
                this.role = role;
                this.capacity = capacity;
                // A null obligations array becomes an empty one, so compliant then accepts every
                // class.
                int len = obligations == null?0:obligations.Length;
                this.obligations = new Class[len];
                if (this.obligations.Length > 0)
                    System.Array.Copy(obligations, 0, this.obligations, 0, obligations.Length);
            }
            
            /// <summary> Constructs an anonymous port definition for wires of the given class,
            /// with the given kinds (see Port.SINGULAR and its siblings); the capacity is one for
            /// a singular port and unlimited otherwise.
            /// </summary>
            public Definition(string role, Class wire, int kind) : this(role, true, (kind & SINGULAR) != 0 ? 1 : Unlimited, new Class[] { wire })
            {
            }
            
            /// <seealso cref="#Definition(string, Class, int)">
            /// </seealso>
            public Definition(string role, System.Type wire, int kind, int other) : this(role, Class.FromType(wire), kind | other)
            {
            }
            
            /// <summary> Constructs an anonymous port definition whose wires are described by
            /// name only; it sets no obligations.
            /// </summary>
            public Definition(string role, string wire, int kind, int other) : this(role, true, ((kind | other) & SINGULAR) != 0 ? 1 : Unlimited, Anything)
            {
            }

            /// <summary> The same, with the kinds given as flags: whether the port is required and
            /// whether it is singular (else collective).
            /// </summary>
            public Definition(string role, string wire, bool required, bool singular) : this(role, wire, singular ? SINGULAR : COLLECTIVE, required ? REQUIRED : OPTIONAL)
            {
            }
            
            /// <returns> a copy of this definition with the given kinds applied: SINGULAR makes
            /// its capacity one, COLLECTIVE unlimited.
            /// </returns>
            public virtual Definition with(int kind)
            {
                int count = (kind & SINGULAR) != 0 ? 1 : (kind & COLLECTIVE) != 0 ? Unlimited : capacity;
                return new Definition(role, anonymous, count, obligations, privileged);
            }
            
            /// <summary> Copy constructor for port definitions
            /// </summary>
            /// <param name="defn">the original port definition (prototype)
            /// </param>
            public Definition(Definition defn) : this(defn.role, defn.anonymous, defn.capacity, defn.obligations, defn.privileged)
            {
            }
            
            /// <returns> <code>true</code> if the provided class is compatible with
            /// every obligation (prerequisite) asserted by this port; <code>false</code>
            /// otherwise.
            /// </returns>
            /// <param name="klass">the class whose compliance is to be tested
            ///
            /// </param>
            public virtual bool compliant(Class klass)
            {
                bool ok = true;
                // A class is compliant only if every obligation is assignable from it. With no
                // obligations, every class is compliant.
                for (int i = 0; i < obligations.Length; i++)
                {
                    if (!obligations[i].isAssignableFrom(klass))
                    {
                        ok = false;
                        break;
                    }
                }
                return ok;
            }
            
            public override string ToString()
            {
                StringBuffer toString = new StringBuffer("[Port: ").append(role).append("]").append(
                    !anonymous?"":", <anonymous>").append(!privileged?"":", <privileged>");
                if (capacity == Unlimited)
                    toString.append("Unlimited");
                else
                    toString.append("Max: ").append(capacity);
                return toString.ToString();
            }
            
            static Definition()
            {
                {
                    Anything = new Class[0];
                }
            }
        }
        
        /// <summary>
        /// Holds only a back-reference. Its power comes from being the same instance the port
        /// stored in acquireKey.
        /// </summary>
        public sealed class Key
        {
            private Port owner;
            
            /// <summary> Gets the port this key has access rights to.
            /// </summary>
            /// <returns> The port the key was acquired from
            ///
            /// </returns>
            public Port port()
            {
                Port outerInstance = this.owner;
                {
                    return outerInstance;
                }
            }
            
            /// <summary> Authorized addition of a connection to the port without using a name.
            /// </summary>
            /// <seealso cref="#connect">
            /// </seealso>
            public void  connect(System.Object wire)
            {
                owner.connect(this, wire);
            }
            
            /// <summary> Authorized addition of a connection to the port using a name.
            /// </summary>
            /// <seealso cref="#connect">
            /// </seealso>
            public void  connect(string name, System.Object wire)
            {
                owner.connect(this, name, wire);
            }
            
            /// <summary> Authorized disconnection of a connection to the port, without using a name.
            /// </summary>
            /// <seealso cref="#disconnect">
            /// </seealso>
            public void  disconnect(System.Object wire)
            {
                owner.disconnect(this, wire);
            }
            
            /// <summary> Authorized disconnection of a connection to the port, using a name.
            /// </summary>
            /// <seealso cref="#disconnect">
            /// </seealso>
            public void  disconnect(string name)
            {
                owner.disconnect(this, name);
            }
            
            /// <summary> Authorized clearing of all connections to port.
            /// </summary>
            public void  clear()
            {
                owner.clear(this);
            }
            
            public Key(Port owner)
                : base()
            {
                this.owner = owner;
            }
        }
    }
}
