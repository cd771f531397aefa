/*
 * Moves values and calls between a ProxyHouse and the peer on a channel conversation. writeObject
 * picks a wire type for each outgoing value, and it registers an object exposed by interface as an
 * Instance with a guid and the conversations that refer to it. readObject rebuilds incoming values
 * and turns the peer's references into dynamic proxies kept in instances. hear dispatches incoming
 * requests, while getHead, callRealObject and release send them; a proxy's call ends in
 * ProxyResult.finish once the peer answers. The instances, pending and protocol collections are
 * shared between threads and are touched only under locks on themselves.
 */
namespace lornevia.c4.utilities
{
using java.lang;
using java.lang.@ref;
using java.util;
using lornevia.c4;

using Method = java.lang.reflect.Method;
using Serializer = Serialization.Serializer;
using Deserializer = Serialization.Deserializer;

/// <summary>
/// The wire form of an object is a type byte (Types) followed by its value: primitives and
/// strings as themselves (Boxed marks a Java wrapper), Null alone, an Array as its element type
/// name, length and elements, a C4Serializable as its class and bytes, a Serializable as .NET
/// serialized bytes, and an Interface as a reference: a flag telling whether the object is the
/// receiver's own, its guid and, when it is ours, the names of its lornevia.c4 interfaces.
/// </summary>
public partial class ProxyHouse {
    static ProxyHouse() {
        NO_RESULT = "NO_RESULT";
        EMPTY_CLASS_ARRAY = new Class[0];
        INTEGER_ONE = new Integer(1);
        PROTOCOL_VERSION = 2;
        postmaster = new Postmaster();
        // primitives holds the .NET primitive classes and primitiveBoxes holds the Java wrapper
        // classes, each mapped to its wire type code, so writeObject can also tell whether the
        // value has to be flagged as Boxed.
        primitives = new HashMap();
        primitives.put(Class.FromType(typeof(bool)), new java.lang.Byte(Types.Boolean));
        primitives.put(Class.FromType(typeof(sbyte)), new java.lang.Byte(Types.Byte));
        // sbyte and byte share one code, and readObject always gives back an sbyte.
        primitives.put(Class.FromType(typeof(byte)), new java.lang.Byte(Types.Byte));
        primitives.put(Class.FromType(typeof(char)), new java.lang.Byte(Types.Char));
        primitives.put(Class.FromType(typeof(double)), new java.lang.Byte(Types.Double));
        primitives.put(Class.FromType(typeof(float)), new java.lang.Byte(Types.Float));
        primitives.put(Class.FromType(typeof(int)), new java.lang.Byte(Types.Int));
        primitives.put(Class.FromType(typeof(long)), new java.lang.Byte(Types.Long));
        primitives.put(Class.FromType(typeof(short)), new java.lang.Byte(Types.Short));
        primitiveBoxes = new HashMap();
        primitiveBoxes.put(Class.FromType(typeof(java.lang.Boolean)), new java.lang.Byte(Types.Boolean));
        primitiveBoxes.put(Class.FromType(typeof(java.lang.Byte)), new java.lang.Byte(Types.Byte));
        primitiveBoxes.put(Class.FromType(typeof(Character)), new java.lang.Byte(Types.Char));
        primitiveBoxes.put(Class.FromType(typeof(java.lang.Double)), new java.lang.Byte(Types.Double));
        primitiveBoxes.put(Class.FromType(typeof(Float)), new java.lang.Byte(Types.Float));
        primitiveBoxes.put(Class.FromType(typeof(Integer)), new java.lang.Byte(Types.Int));
        primitiveBoxes.put(Class.FromType(typeof(Long)), new java.lang.Byte(Types.Long));
        primitiveBoxes.put(Class.FromType(typeof(Short)), new java.lang.Byte(Types.Short));
        // The product information never changes, so its answers are kept after the first call.
        cacheable = new HashMap();
        // Each class maps to a single space-separated string of method names.
        cacheable.put(Class.FromType(typeof(Information)), "getCompanyName getCompanyURL getCompanyPhone getProductFamily getProductIdentifier getProductName getProductDescription getProductVersion getProductLocation getProductClass getProductIcon getProductContainer getProductArguments getProductRemote getPlatformVersions");
        v10Interfaces = new HashSet();
        string[] v10 = new string[]{"lornevia.c4.AsyncResult", "lornevia.c4.AsyncResult$Listener", "lornevia.c4.Context", "lornevia.c4.Context$Listener", "lornevia.c4.Host", "lornevia.c4.Host$Listener", "lornevia.c4.Information", "lornevia.c4.Product", "lornevia.c4.Product$Listener", "lornevia.c4.Service", "lornevia.c4.Session", "lornevia.c4.Session$Listener"};
        for (int i = 0; i < v10.Length; i++)
            v10Interfaces.add(v10[i]);
        houses = new ArrayList();
        globalInstances = new HashMap();
    }
    /// <summary>
    /// Every house is listed (weakly) in houses, so an object can be found in any of them.
    /// </summary>
    private void initialize(Channel channel) {
        logger = new Logger(GetType().FullName);
        this.channel = channel;
        instances = new ArrayList();
        pending = new HashMap();
        protocol = new HashMap();
        channel.setHandler(handler);
        // A WeakReference keeps this shared list from holding the house alive; the list is locked
        // because every house adds to it.
        lock (houses) { houses.add(new WeakReference(this)); }
    }
    /// <summary>
    /// A local house gives its head object itself. A remote house first tells the entity its
    /// protocol version (once per conversation), then asks for the head and gives a proxy of it.
    /// </summary>
    public virtual object getHead() {
        if (local) {
            // The head is taken to be the first entry of instances.
            lock (instances) { return ((Instance)instances.get(0)).getObject(); }
        }
        // Only the first conversation is used.
        string[] conversations = channel.getConversations();
        if (conversations.Length == 0)
            throw new IllegalStateException("No conversation with the Entity.");
        string conversation = conversations[0];
        bool known;
        lock (protocol) { known = protocol.containsKey(conversation); }
        if (!known) {
            Serializer v = new Serializer();
            v.putInt(Request.ProtocolVersion);
            v.putInt(PROTOCOL_VERSION);
            // The answer starts with an int that is skipped, followed by the entity's version,
            // which is then recorded so that later calls on this conversation skip the exchange.
            Deserializer vd = new Deserializer((sbyte[])Result.resolve(channel.say(conversation, v.bytes())));
            vd.getInt();
            int version = vd.getInt();
            lock (protocol) { protocol.put(conversation, new Integer(version)); }
            logger.log("trace", "getHead(): Entity speaks protocol version [" + version + "].");
        }
        Serializer s = new Serializer();
        s.putInt(Request.GetHead);
        Deserializer d = new Deserializer((sbyte[])Result.resolve(channel.say(conversation, s.bytes())));
        d.getInt();
        Class[] parameterTypes = new Class[1];
        object[] parameters = new object[1];
        // The answer holds exactly one object; hold is set so that the head proxy is kept
        // strongly.
        readObjects(conversation, d, parameterTypes, parameters, true);
        return parameters[0];
    }
    /// <summary>
    /// Answers one request; a method call is answered when the method's AsyncResult completes.
    /// </summary>
    private ChannelResult hear(string conversation, sbyte[] message) {
        ChannelResult result = new ChannelResult(this);
        Deserializer d = new Deserializer(message);
        int request = d.getInt();
        logger.log("trace", "hear(): Request [" + request + "] on conversation [" + conversation + "].");
        switch (request) {
            case Request.GetHead:
                result.setMessage(respondToGetHead(conversation, d));
                break;
            case Request.CallMethod:
                // A call is not answered at once: its ChannelResult is parked in pending under the
                // method's AsyncResult. The entry is stored before notify, so it is already there
                // if the listener runs straight away.
                AsyncResult called = respondToCallMethod(conversation, d);
                lock (pending) { pending.put(called, result); }
                called.notify(new PendingListener(this));
                break;
            case Request.Release:
                result.setMessage(respondToRelease(conversation, d));
                break;
            case Request.ProtocolVersion:
                result.setMessage(respondToProtocolVersion(conversation, d));
                break;
            case Request.GetObject:
                result.setMessage(respondToGetObject(conversation, d));
                break;
            default:
                // The request has failed before any answer is set.
                throw new IllegalArgumentException("Unknown request [" + request + "].");
        }
        return result;
    }
    /// <summary>
    /// Sends the call to the peer that owns the instance; the returned result completes with the
    /// peer's answer (the state of the method's AsyncResult, or an InvokeFailure).
    /// </summary>
    private AsyncResult callRealObject(Instance instance, Method method, object[] args) {
        // ProxyResult collects every Instance written as a parameter, so that finish can update
        // their references once the answer arrives.
        ProxyResult result = new ProxyResult(this, instance, method);
        // Null args are sent as zero parameters.
        object[] parameters = args == null ? new object[0] : args;
        Serializer s = new Serializer();
        s.putInt(Request.CallMethod);
        s.putString(instance.getGuid());
        s.putString(method.getName());
        // Layout: request code, guid, method name, parameter count, then each parameter as written
        // by writeObject.
        s.putInt(parameters.Length);
        // The method's declared parameter types guide writeObject, for example when it unwraps an
        // AsyncResult parameter.
        writeObjects(instance.getConversation(), s, method.getParameterTypes(), parameters, result);
        result.say(s.bytes());
        return result;
    }
    /// <summary>
    /// Forgets the instance. A proxy's owner is told, so it can drop our reference to the real
    /// object, while the conversation lasts.
    /// </summary>
    private void release(Instance instance) {
        lock (instances) { instances.remove(instance); }
        // Only weak instances tell their conversation, and only while it is alive; the result of
        // say is not used.
        if (instance.isWeak() && isConversationAlive(instance.getConversation())) {
            Serializer s = new Serializer();
            s.putInt(Request.Release);
            s.putString(instance.getGuid());
            channel.say(instance.getConversation(), s.bytes());
        }
    }
    private void writeObjects(string conversation, Serializer s, Class[] parameterTypes, object[] parameters, ProxyResult result) {
        // parameterTypes may be null or shorter than parameters, and the missing types go as null,
        // so those values are written by their runtime class alone.
        for (int i = 0; i < parameters.Length; i++)
            writeObject(conversation, s, parameterTypes != null && i < parameterTypes.Length ? parameterTypes[i] : null, parameters[i], result);
    }
    private void writeObject(string conversation, Serializer s, Class type, object o, ProxyResult result) {
        // An AsyncResult travels as its state.
        if (type == Class.FromType(typeof(AsyncResult)) && o is AsyncResult) {
            o = ((AsyncResult)o).getState();
            // The type is cleared so that the state is written by its own class.
            type = null;
        }
        if (o == null) {
            s.putByte(Types.Null);
            return;
        }
        Class klass = com.ms.vjsharp.lang.ObjectImpl.getClass(o);
        // Arrays are checked first and written element by element, each element with no declared
        // type; an int[] {1, 2} becomes Array, "System.Int32", 2, Int 1, Int 2.
        if (o is global::System.Array) {
            global::System.Array array = (global::System.Array)o;
            s.putByte(Types.Array);
            s.putString(o.GetType().GetElementType().FullName);
            s.putInt(array.Length);
            for (int i = 0; i < array.Length; i++)
                writeObject(conversation, s, null, array.GetValue(i), result);
        } else if (primitives.containsKey(klass)) {
            putPrimitive(s, ((java.lang.Byte)primitives.get(klass)).byteValue(), 0, o);
        } else if (primitiveBoxes.containsKey(klass)) {
            putPrimitive(s, ((java.lang.Byte)primitiveBoxes.get(klass)).byteValue(), Types.Boxed, o);
        } else if (o is string) {
            s.putByte(Types.String);
            s.putString((string)o);
        } else if (o is lornevia.c4.Serializable) {
            s.putByte(Types.C4Serializable);
            s.putSerializable((lornevia.c4.Serializable)o);
        } else {
            // An object that the peer of this same conversation gave us goes back flagged true
            // with its guid, so the peer resolves it to its own object instead of a proxy.
            Instance theirs = getInstance(o, false, false, false, true);
            // A proxy from another conversation falls through and is exposed as if it were our own
            // object.
            if (theirs != null && theirs.getConversation().Equals(conversation)) {
                s.putByte(Types.Interface);
                s.putBoolean(true);
                s.putString(theirs.getGuid());
                return;
            }
            // The interfaces offered depend on the class, the declared type and the peer's
            // protocol version.
            List interfaces = getC4Interfaces(klass, type, peerVersion(conversation));
            if (!interfaces.isEmpty()) {
                // An existing strong Instance is reused, so the same object keeps the same guid on
                // every send.
                Instance instance = getStrongInstance(o);
                if (instance == null)
                    instance = newInstance(null, o);
                lock (instances) {
                    // Each conversation is added only once to the references, under the instances
                    // lock.
                    if (!instance.getReferences().contains(conversation))
                        instance.getReferences().add(conversation);
                }
                // result is null when the value is not a call parameter.
                if (result != null)
                    result.addParameter(instance);
                s.putByte(Types.Interface);
                s.putBoolean(false);
                s.putString(instance.getGuid());
                s.putInt(interfaces.size());
                for (int i = 0; i < interfaces.size(); i++)
                    s.putString(((Class)interfaces.get(i)).getName());
            } else if (o.GetType().IsSerializable) {
                global::System.IO.MemoryStream stream = new global::System.IO.MemoryStream();
                new global::System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, o);
                s.putByte(Types.Serializable);
                s.putBytes((sbyte[])(object)stream.ToArray());
            } else {
                // Anything else cannot be sent, and the whole message fails.
                throw new IllegalArgumentException("Cannot pass [" + klass.getName() + "] between processes.");
            }
        }
    }
    private static void putPrimitive(Serializer s, sbyte code, sbyte boxed, object o) {
        // The type code is ORed with the boxed flag, which is zero for .NET primitives; readObject
        // masks the flag off again to choose the value reader.
        s.putByte((sbyte)(code | boxed));
        // A Java wrapper is unboxed by Platform, a .NET box converted.
        bool wrapper = boxed != 0;
        switch (code) {
            case Types.Boolean: s.putBoolean(wrapper ? Platform.unboxBoolean(o) : global::System.Convert.ToBoolean(o)); break;
            // A .NET byte is cast through sbyte, so 200 travels as -56.
            case Types.Byte: s.putByte(wrapper ? Platform.unboxByte(o) : o is byte ? (sbyte)(byte)o : (sbyte)o); break;
            case Types.Char: s.putChar(wrapper ? Platform.unboxChar(o) : global::System.Convert.ToChar(o)); break;
            case Types.Double: s.putDouble(wrapper ? Platform.unboxDouble(o) : global::System.Convert.ToDouble(o)); break;
            case Types.Float: s.putFloat(wrapper ? Platform.unboxFloat(o) : global::System.Convert.ToSingle(o)); break;
            case Types.Int: s.putInt(wrapper ? Platform.unboxInt(o) : global::System.Convert.ToInt32(o)); break;
            case Types.Long: s.putLong(wrapper ? Platform.unboxLong(o) : global::System.Convert.ToInt64(o)); break;
            case Types.Short: s.putShort(wrapper ? Platform.unboxShort(o) : global::System.Convert.ToInt16(o)); break;
        }
    }
    /// <summary>
    /// Reads as many objects as parameters has room for, with the class each one stands for in
    /// parameterTypes (null for null). A proxy made here is held strongly when hold is set.
    /// </summary>
    private void readObjects(string conversation, Deserializer d, Class[] parameterTypes, object[] parameters, bool hold) {
        // The length of parameters decides how many objects are read; parameterTypes needs at
        // least that length.
        for (int i = 0; i < parameters.Length; i++) {
            // A fresh one-slot array is used to receive the class that readObject reports.
            Class[] type = new Class[1];
            parameters[i] = readObject(conversation, d, hold, type);
            parameterTypes[i] = type[0];
        }
    }
    private object readObject(string conversation, Deserializer d, bool hold, Class[] type) {
        object o = null;
        sbyte code = d.getByte();
        // The Boxed flag is split off so that it does not change which value reader is used.
        bool boxed = (code & Types.Boxed) != 0;
        switch (code & ~Types.Boxed) {
            case Types.Null:
                type[0] = null;
                break;
            // Platform's box calls receive !boxed, so the flag written by putPrimitive decides the
            // boxing; an unflagged Byte skips Platform and returns the raw sbyte.
            case Types.Boolean: o = Platform.boxBoolean(d.getBoolean(), !boxed); break;
            case Types.Byte: o = boxed ? Platform.boxByte(d.getByte(), false) : (object)d.getByte(); break;
            case Types.Char: o = Platform.boxChar(d.getChar(), !boxed); break;
            case Types.Double: o = Platform.boxDouble(d.getDouble(), !boxed); break;
            case Types.Float: o = Platform.boxFloat(d.getFloat(), !boxed); break;
            case Types.Int: o = Platform.boxInt(d.getInt(), !boxed); break;
            case Types.Long: o = Platform.boxLong(d.getLong(), !boxed); break;
            case Types.Short: o = Platform.boxShort(d.getShort(), !boxed); break;
            case Types.String: o = d.getString(); break;
            case Types.C4Serializable: o = d.getSerializable(); break;
            case Types.Serializable:
                o = new global::System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(new global::System.IO.MemoryStream((byte[])(object)d.getBytes()));
                break;
            case Types.Array: {
                // The element type is looked up from the .NET name written by writeObject; the
                // elements' classes are discarded, and the array's own class is filled in below.
                global::System.Type element = Class.ToType(Class.forName(d.getString()));
                global::System.Array array = global::System.Array.CreateInstance(element, d.getInt());
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(readObject(conversation, d, hold, new Class[1]), i);
                o = array;
                break;
            }
            case Types.Interface: {
                bool ours = d.getBoolean();
                string guid = d.getString();
                if (ours) {
                    // An object flagged as ours has to still be held strongly here, or the message
                    // fails.
                    Instance instance = getStrongInstance(guid);
                    if (instance == null)
                        throw new IllegalStateException("Unknown instance [" + guid + "] passed back.");
                    o = instance.getObject();
                    type[0] = com.ms.vjsharp.lang.ObjectImpl.getClass(o);
                } else {
                    int count = d.getInt();
                    Class[] interfaces = new Class[count];
                    for (int i = 0; i < count; i++)
                        interfaces[i] = Class.forName(d.getString());
                    // The existing proxy for a guid is reused, so each remote object gets one
                    // proxy.
                    Instance instance = getInstance(guid);
                    o = instance == null ? null : instance.getObject();
                    if (o == null) {
                        // The new proxy implements every listed interface and is registered with
                        // hold, which decides whether it is kept strongly.
                        o = java.lang.reflect.Proxy.newProxyInstance(null, interfaces, proxyInvocationHandler);
                        lock (instances) { instances.add(new Instance(this, guid, o, conversation, hold)); }
                    }
                    // With no interfaces the type stays null and is set below from the proxy's
                    // class.
                    type[0] = count > 0 ? interfaces[0] : null;
                }
                break;
            }
            default:
                throw new IllegalStateException("Unknown type [" + code + "] in message.");
        }
        // Any value whose class is still unset gets its runtime class.
        if (o != null && type[0] == null)
            type[0] = com.ms.vjsharp.lang.ObjectImpl.getClass(o);
        return o;
    }
    /// <summary>
    /// The peer's channel protocol version; a conversation we opened has not heard one, and
    /// counts as ours.
    /// </summary>
    private string peerVersion(string conversation) {
        string version = channel.getProtocolVersion(conversation);
        // The channel's own version is used when the conversation has none.
        return version == null ? channel.getProtocolVersion() : version;
    }
    private partial class CallMethodResult {
        public CallMethodResult(ProxyHouse house, string conversation) {
            this.house = house;
            this.conversation = conversation;
            result = null;
            state = null;
            s = new Serializer();
            // The reply begins with the request code, like the answers that getHead and finish
            // read, which skip that leading int.
            s.putInt(Request.CallMethod);
        }
    }
    private partial class ProxyResult {
        /// <summary>
        /// Reads the peer's answer once: the state of the method's result, which is kept when
        /// the method's result may be cached, or an InvokeFailure. An empty answer means the
        /// conversation ended first.
        /// </summary>
        public virtual void finish() {
            // The lock and the isComplete check make a second call return without reading the
            // answer again.
            lock (this) {
                if (base.isComplete())
                    return;
                try {
                    sbyte[] message = (sbyte[])result.getState();
                    // A null or empty message becomes an InvokeFailure instead of a read error.
                    if (message == null || message.Length == 0) {
                        state = new InvokeFailure(new IllegalStateException("Conversation ended before [" + method.getName() + "] returned."));
                    } else {
                        Deserializer d = new Deserializer(message);
                        d.getInt();
                        Class[] types = new Class[1];
                        object[] values = new object[1];
                        // hold is false, so proxies that arrive in a result are not kept strongly.
                        house.readObjects(getConversation(), d, types, values, false);
                        state = values[0];
                        Map cache = instance.getCachedResults();
                        // A result is cached only when the method's name is already a key in the
                        // cache, and never when it is null or a failure.
                        if (cache != null && state != null && !(state is InvokeFailure) && cache.containsKey(method.getName()))
                            cache.put(method.getName(), state);
                    }
                } catch (global::System.Exception e) {
                    // Any exception while reading still yields a state, so the result always
                    // completes.
                    state = new InvokeFailure(e);
                }
                // This runs after the state is set, under the same instances lock that writeObject
                // uses for references.
                Iterator iterator = parameters.iterator();
                while (iterator.hasNext()) {
                    Instance parameter = (Instance)iterator.next();
                    lock (house.instances) { parameter.getReferences().remove(this); }
                }
                // complete is called last and still inside the lock, after the state and the
                // references are settled.
                complete();
            }
        }
        public partial class NotifyTask {
            public virtual void run() {
                // The listener receives owner, not the task.
                listener.complete(owner);
            }
        }
    }
}
}
