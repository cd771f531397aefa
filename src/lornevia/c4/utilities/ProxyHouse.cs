/*
 * Exposes objects across a Channel and lets callers use remote objects through proxies. A local
 * house holds a head object and answers numbered requests (get head, get object, call method,
 * release, protocol version) that arrive on conversations; remote calls made through a proxy go
 * through proxyInvoked. Each exported or imported object is tracked as an Instance keyed by guid.
 * A strong instance keeps a list of references (conversation names or pending ProxyResult objects)
 * and is released once that list is empty; a weak instance is bound to one conversation. The
 * protocol map holds each conversation's version: conversationStarted sets it to 1,
 * respondToProtocolVersion overwrites it with the peer's value, and conversationEnded removes it.
 */
namespace lornevia.c4.utilities;

using java.lang;
using java.lang.@ref;
using java.util;
using lornevia.c4;

using InvocationHandler = java.lang.reflect.InvocationHandler;
using Method = java.lang.reflect.Method;
using Serializer = Serialization.Serializer;

public partial class ProxyHouse {
    private Logger logger;
    private Channel channel;
	/// <summary>
	/// Set to true only by the head-taking constructor; conversationStarted and respondToGetHead
	/// act only when it is true.
	/// </summary>
	private bool local = false;
    /// <summary>
    /// In a local house the head is added first, so index 0 is the head: respondToGetHead reads it
    /// there and purge starts at index 1 to skip it.
    /// </summary>
    private List instances;
    /// <summary>
    /// Maps an AsyncResult to the ChannelResult waiting on it; PendingListener removes the entry
    /// and copies the result's state bytes into the ChannelResult as the reply message.
    /// </summary>
    private Map pending;
    /// <summary>
    /// Conversation name to Integer protocol version; every read and write is done under
    /// lock(protocol).
    /// </summary>
    private Map protocol;
    /// <summary>
    /// Both forwarders are assigned before initialize(channel) is called in each constructor, so
    /// they are already set when it runs.
    /// </summary>
    private readonly Channel.ChannelHandler handler;
    private readonly InvocationHandler proxyInvocationHandler;
    /// <summary>
    /// Builds a remote house, leaving local false; logger is used only after initialize has run.
    /// </summary>
    public ProxyHouse(Channel channel) {
        handler = new HouseChannelHandler(this);
        proxyInvocationHandler = new ProxyHandler(this);
        initialize(channel);
        logger.log("trace", "ProxyHouse instantiated to connect to an Entity.");
    }
	/// <summary>
	/// Builds a local house around head; the null check comes before initialize, so a null head
	/// fails before the channel is touched.
	/// </summary>
	public ProxyHouse(object head, string guid, Channel channel) {
        handler = new HouseChannelHandler(this);
        proxyInvocationHandler = new ProxyHandler(this);
        if (head == null)
            throw new IllegalArgumentException("Cannot specify null head when constructing local ProxyHouse.");
		local = true;
		initialize(channel);
		// The three-argument constructor makes a strong instance with an empty reference list, and
		// it is added before any other instance, so it sits at index 0.
		Instance hi = new Instance(this, guid, head);
        // This is a bit of a hack to make sure the head instance is not eligible for release.
        hi.getReferences().add("...fake_reference...");
		instances.add(hi);
        logger.log("trace", "ProxyHouse instantiated to represent an Entity.");
    }

    public virtual Channel getChannel() {
        return channel;
    }
	/// <summary>
	/// A version already present means respondToProtocolVersion got here first; that value is kept
	/// and only a warning is logged. Otherwise the conversation starts at version 1. For example, a
	/// new conversation "c7" with no entry becomes c7 -&gt; 1 until the peer reports its version.
	/// </summary>
	private void conversationStarted(string conversation) {
		if (local) {
            lock (protocol) {
                if (protocol.containsKey(conversation)) {
                    Integer version = (Integer)protocol.get(conversation);
                    logger.log("warning", "conversationStarted(): Called after protocol version placed in list with version [" + version.intValue() + "].");
                } else {
                    logger.log("trace", "conversationStarted(): Marking conversation [" + conversation + "] as protocol version 1 until we hear otherwise.");
                    protocol.put(conversation, INTEGER_ONE);               
                }
            }
        } else {
            logger.log("warning", "conversationStarted(): Unexpected on a remote house.");
        }
    }    
    /// <summary>
    /// Runs under the instances lock so lookups, purge and new instances cannot interleave with the
    /// cleanup.
    /// </summary>
    private void conversationEnded(string conversation) {
        lock (instances) {
            logger.log("trace", "conversationEnded(): Conversation [" + conversation + "] ended.");

            // Remove any weak instances associated with the conversation.
            // Remove conversation from references of strong instances, remove if no references remain.
            logger.log("trace", "conversationEnded(): Looking for instances only referenced by conversation...");
            // Loops over a copy of instances, so the loop is not disturbed if release changes the
            // live list.
            List remove = new ArrayList(instances);
            Iterator iterator = remove.iterator();
            while (iterator.hasNext()) {
                Instance instance = (Instance)iterator.next();
                if (instance.isWeak()) {
                    if (instance.getConversation().Equals(conversation)) {
                        logger.log("trace", "  conversationEnded(): Weak instance [" + instance.getGuid() + "] removed.");
                        release(instance);
                    }
                }
                else {
                    if (instance.getReferences().contains(conversation)) {
                        logger.log("trace", "  conversationEnded(): Removed reference to strong instance [" + instance.getGuid() + "].");
                        instance.getReferences().remove(conversation);
                    }
                    // This check runs even when the conversation was not in the list, so any
                    // strong instance with no references is released here too; the head survives
                    // because of its fake reference.
                    if (instance.getReferences().size() == (int)(0)) {
                        logger.log("trace", "  conversationEnded(): Strong instance [" + instance.getGuid() + "] removed.");
                        release(instance);
                    }
                }
            }
        }
            // The protocol entry is removed after the instances lock is released, so the two locks
            // are not held together here.
            lock (protocol) { protocol.remove(conversation); }
    }
    /// <summary>
    /// The reply is the Request.GetHead code followed by the head object written with writeObjects;
    /// the whole reply is built under the instances lock.
    /// </summary>
    private sbyte[] respondToGetHead(string conversation, Serialization.Deserializer d) {
        sbyte[] result;
        lock (instances) {
            logger.log("trace", "respondToGetHead(): Called for conversation [" + conversation + "].");

            Serializer s = new Serializer();
            s.putInt(Request.GetHead);
            logger.log("trace", "respondToGetHead(): Wrote Request.GetHead [" + Request.GetHead + "] to message.");

            // These checks run after the Serializer exists, but a thrown exception means the
            // partly written reply is never returned.
            if (!local)
                throw new IllegalStateException("Should not receive a request for head of a remote house.");
            if (instances.isEmpty())
                throw new IllegalStateException("Request for head when none present.");
            Instance hi = (Instance)instances.get(0);
            logger.log("trace", "respondToGetHead(): Found head [" + hi.getGuid() + "].");

            object[] parameters = new object[1];
			parameters[0] = hi.getObject();
            Class[] parameterTypes = new Class[1];
			// The head's declared wire type is Product when the head is a Product, and Host
			// otherwise.
			parameterTypes[0] = !(hi.getObject() is Product) ? Class.FromType(typeof(Host)) : Class.FromType(typeof(Product));
            writeObjects(conversation, s, parameterTypes, parameters, null);

            logger.log("trace", "respondToGetHead(): Returning a response.");
            result = s.bytes();
        }
        return result;
    }
    /// <summary>
    /// No lock is taken here; getInstance takes its own. If the guid is unknown, or the object
    /// implements no lornevia.c4 interface, the reply holds only the Request.GetObject code.
    /// </summary>
    private sbyte[] respondToGetObject(string conversation, Serialization.Deserializer d) {
		string guid = d.getString();
        logger.log("trace", "respondToGetObject(): Object requested for [" + guid + "].");
        Serializer s = new Serializer();
        s.putInt(Request.GetObject);
        logger.log("trace", "respondToGetObject(): Wrote Request.GetObject [" + Request.GetObject + "] to message.");

        Instance instance = getInstance(guid);

		object o = null;
		Class type = null;
        if (instance != null) {
            o = instance.getObject();
			logger.log("trace", "respondToGetObject(): Found object [" + guid + "].");
		} else {
			logger.log("warning", "respondToGetObject(): Could not find object [" + guid + "].");
		}
	
        if (o != null) {
            // first is null, so no interface is moved to the front and the type used is the first
            // one declared; the conversation's protocol version string decides whether 1.0
            // filtering applies.
            List interfaces = getC4Interfaces(Class.FromType(o.GetType()), null, channel.getProtocolVersion(conversation));
            if (!(interfaces.isEmpty()))
                type = (Class)interfaces.get(0);
        }

		if (type != null) {
			object[] parameters = new object[1];
			parameters[0] = o;

			Class[] parameterTypes = new Class[1];

			parameterTypes[0] = type;
			writeObjects(conversation, s, parameterTypes, parameters, null);
		}
        logger.log("trace", "respondToGetObject(): Returning a response.");
        return s.bytes();
    }
    /// <summary>
    /// Removes this conversation's reference to a strong instance, but only when no ProxyResult in
    /// the same reference list belongs to this conversation. Whatever happens, the reply is just
    /// the Request.Release code.
    /// </summary>
    private sbyte[] respondToRelease(string conversation, Serialization.Deserializer d) {
        logger.log("trace", "respondToRelease(): Called for conversation [" + conversation + "].");

        Serializer s = new Serializer();

        string guid = d.getString();
        logger.log("trace", "respondToRelease(): Release requested for [" + guid + "].");

        Instance instance = getInstance(guid);
        if (instance == null)
            logger.log("error", "respondToRelease(): Unknown instance [" + guid + "] to release.");
        else {
            if (instance.isWeak())
                logger.log("error", "respondToRelease(): Cannot process release request for weak referenced instances.");
            else {
                List references = instance.getReferences();
                // A ProxyResult sharing this conversation means a call that uses the instance as a
                // parameter is still outstanding, so the reference is kept until that call is
                // done.
                if (references.contains(conversation)) {
                    bool ok = true;
                    Iterator iterator = references.iterator();
                    while (iterator.hasNext()) {
                        object r = iterator.next();
                        if (r is ProxyResult && ((ProxyResult)r).getConversation().Equals(conversation)) {
                            ok = false;
                            break;
                        }
                    }
                    if (ok) {
                        logger.log("trace", "  respondToRelease(): Removed reference to strong instance [" + guid + "].");
                        instance.getReferences().remove(conversation);
                    }
                    else {
                        logger.log("trace", "  respondToRelease(): Not removing reference to strong instance [" + guid + "] as there are outstanding requests.");
                    }
                }
                // This runs whether or not a reference was removed above, so an instance whose
                // list was already empty is released on any release request.
                if (references.size() == (int)(0)) {
                    logger.log("trace", "  respondToRelease(): Strong instance [" + guid + "] removed.");
                    release(instance);
                }
            }
        }

        // The reply code is written only after processing, and no error status is added, so the
        // caller cannot tell a failed release from a successful one.
        s.putInt(Request.Release);
        logger.log("trace", "respondToRelease(): Wrote Request.Release [" + Request.Release + "] to message.");

        logger.log("trace", "respondToRelease(): Returning a response.");
        return s.bytes();
    }
    /// <summary>
    /// Reads in order the guid, method name, argument count and then count arguments. Every path
    /// ends in a CallMethodResult: a failure writes an InvokeFailure, and success waits for the
    /// method's own AsyncResult before writing it.
    /// </summary>
    private AsyncResult respondToCallMethod(string conversation, Serialization.Deserializer d) {
        CallMethodResult result = new CallMethodResult(this, conversation);

        string guid = d.getString();
        logger.log("trace", "respondToCallMethod(): Called for conversation [" + conversation + "].");
        logger.log("trace", "respondToCallMethod(): Call requested on [" + guid + "].");

        Instance instance = getInstance(guid);
        if (instance == null)
            result.failed("respondToCallMethod(): Received call method for unknown instance.");
        else {
            if (instance.isWeak())
                result.failed("respondToCallMethod(): Received call method for weak referenced instance.");
            else {
                object o = instance.getObject();
                if (o == null) {
                    result.failed("Unexpected null instance for concrete object.");
                }
                else {
                    string name = d.getString();
                    int count = d.getInt();
                    logger.log("trace", "respondToCallMethod(): Method [" + name + "] to be called with [" + count + "] arguments.");
					Class[] parameterTypes;
					// A negative count from the wire throws here instead of going to
					// result.failed.
					if (count < 0)
					{
						throw new NegativeArraySizeException();
					}

					parameterTypes = new Class[count];

					object[] parameters;
					parameters = new object[count];

                    object[] procedures;
					procedures = new object[1];
                    
                    // readObjects fills parameterTypes and parameters in place, so both arrays
                    // must already be sized to count.
                    readObjects(conversation, d, parameterTypes, parameters, false);
                    // Platform.invoke returns the result type and puts the returned value in
                    // procedures[0]; when the type is InvokeFailure, procedures[0] holds that
                    // failure.
                    Class resultType = Platform.invoke(o, name, parameterTypes, parameters, procedures);
                    if (resultType == null)
                        result.failed("respondToCallMethod(): The method (" + name + ") returned a null resultType.");
                    else if (resultType == Class.FromType(typeof(InvokeFailure)))
                        result.failed((InvokeFailure)procedures[0]);
                    else if (resultType != Class.FromType(typeof(AsyncResult)))
                        result.failed("respondToCallMethod(): The method (" + name + ") does not return an AsyncResult.");
                    else {
                        if (procedures[0] == null)
                            result.failed("respondToCallMethod(): The method (" + name + ") returned a null AsyncResult.");
                        else {
                            logger.log("trace", "respondToCallMethod(): The method (" + name + ") returned an AsyncResult.");
                            result.succeeded((AsyncResult)procedures[0]);
                        }
                    }
                }
            }
        }

        logger.log("trace", "respondToCallMethod(): Returning a result.");
        return result;
    }
    /// <summary>
    /// Stores the peer's version for the conversation, replacing the default of 1, and replies with
    /// the Request.ProtocolVersion code and then this side's PROTOCOL_VERSION. Holding the protocol
    /// lock keeps conversationStarted from running between the read and the write.
    /// </summary>
    private sbyte[] respondToProtocolVersion(string conversation, Serialization.Deserializer d) {
        lock (protocol) {
            // A missing entry means this request arrived before conversationStarted; the version
            // is stored anyway, and conversationStarted will then keep it.
            if (!protocol.containsKey(conversation)) {
                logger.log("warning", "respondToProtocolVersion():  Thought this was fixed eh?  Well if you're seeing this, I guess not.\r\n" + "The startConversation event for conversation [" + conversation + "] hasn't yet been received.");
            }

            logger.log("trace", "respondToProtocolVersion(): Called for conversation [" + conversation + "].");
            int version = d.getInt();
            protocol.put(conversation, new Integer(version));
            logger.log("trace", "respondToProtocolVersion(): Received version [" + version + "].");

            Serializer s = new Serializer();
            s.putInt(Request.ProtocolVersion);
            logger.log("trace", "respondToProtocolVersion(): Wrote Request.ProtocolVersion [" + Request.ProtocolVersion + "] to message.");
            s.putInt(PROTOCOL_VERSION);
            logger.log("trace", "respondToProtocolVersion(): Wrote Protocol Version [" + PROTOCOL_VERSION + "]. to message.");
            logger.log("trace", "respondToProtocolVersion(): Returning a response.");
            return s.bytes();
        }
    }
    /// <summary>
    /// Handles every method called on a proxy. purge runs first, so instances no longer in use are
    /// released before the lookup. equals, hashCode and toString are answered here without a
    /// message and return plain values instead of an AsyncResult.
    /// </summary>
    private object proxyInvoked(object proxy, Method method, object[] args) {
        AsyncResult result = null;
        logger.log("trace", "proxyInvoked(): Method [" + method.getName() + "] to be invoked.");
        purge();
        Instance instance = getInstance(proxy);
        if (instance == null)
            result = new CompletedResult(proxy, new InvokeFailure(new Exception("Unknown proxy invocation.")));
        else {
            if (instance.getObject() == null)
                result = new CompletedResult(proxy, new InvokeFailure(new Exception("Instance for proxy was unexpectedly null.")));
            else {
                logger.log("trace", "proxyInvoked(): Found instance with guid [" + instance.getGuid() + "].");
                object cachedResult = null;
                Map cache = instance.getCachedResults();
                string name = method.getName();

                // equals compares references, so a proxy equals only itself; hashCode is the hash
                // of the guid string, so it is the same for every proxy sharing one guid.
                if(name == "equals") return new Boolean(proxy == args[0]);
                if(name == "hashCode") return new Integer(instance.getGuid().GetHashCode());
                // For example, a proxy with guid g1 that implements lornevia.c4.A and
                // lornevia.c4.B gives "Proxy$g1: lornevia.c4.A lornevia.c4.B".
                if(name == "toString"){
                    StringBuffer buffer = new StringBuffer();
                    buffer.append("Proxy$");
                    buffer.append(instance.getGuid());
                    buffer.append(':');
                    Class []interfaces=Platform.getInterfaces(Class.FromType(proxy.GetType()));
                    for (int index=0; index<interfaces.Length; ++index){
                        buffer.append(' ');
                        buffer.append(interfaces[index].getName());
                    }
                    return buffer.ToString();
                }

                // Keys are filled in advance with NO_RESULT by the weak Instance constructor for
                // methods listed in cacheable. NO_RESULT is compared by reference and counts as
                // empty, so such a method still goes to the real object until a real value is
                // stored.
                bool useCache = cache.containsKey(method.getName());
                if (useCache) {
                    logger.log("trace", "Using cached result.");
                    cachedResult = cache.get(name);
                    if (cachedResult == (object)NO_RESULT)
                        cachedResult = null;
                }

                if (cachedResult == null) {
                    logger.log("trace", "No cached result -- calling real object");
                    result = callRealObject(instance, method, args);
                }
                else
                    result = new CompletedResult(proxy, cachedResult);
            }
        }
        return result;
    }
    /// <summary>
    /// Lists the lornevia.c4 interfaces of type, except lornevia.c4.Serializable, keeping their
    /// declared order. When first is given and present, it is moved to index 0. For a "1.0" peer,
    /// only names in v10Interfaces are kept.
    /// </summary>
    private List getC4Interfaces(Class type, Class first, string version) {
        // For example, interfaces [lornevia.c4.Serializable, lornevia.c4.A, lornevia.c4.B,
        // other.X] with first B and version "2.0" give [B, A]; other.X is skipped without a
        // warning.
        List result = new ArrayList();
        Class[] interfaces = Platform.getInterfaces(type);
        for (int i = (int)(0); i < interfaces.Length; i++) {
            string name = interfaces[i].getName();
            if (name.StartsWith("lornevia.c4.") && !name.Equals("lornevia.c4.Serializable")) {
                if (!version.Equals("1.0") || v10Interfaces.contains(name)) {
                    if (first != null && interfaces[i].getName().Equals(first.getName()))
                        result.add(0, interfaces[i]);
                    else
                        result.add(interfaces[i]);
                }
                else {
                    logger.log("warning", "Talking with v1.0 lornevia.c4.exe so dropping [" + name + "].");
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Matches by guid or by object, with no filter.
    /// </summary>
    private Instance getInstance(object search) {
        return getInstance(search, false, false, false, false);
    }
    /// <summary>
    /// Same search, but weak instances are skipped.
    /// </summary>
    private Instance getStrongInstance(object search) {
        return getInstance(search, false, false, true, false);
    }
    /// <summary>
    /// Gives the first instance in list order that matches search and passes every filter that is
    /// set; onlyHead and onlyNonHead compare against index 0 of the live list. Returns null when
    /// none matches.
    /// </summary>
    private Instance getInstance(object search, bool onlyHead, bool onlyNonHead, bool onlyStrong, bool onlyWeak) {
        Instance result = null;
        lock (instances) {
            List copy = new ArrayList(instances);
            Iterator iterator = copy.iterator();
            while (iterator.hasNext()) {
                Instance instance = (Instance)iterator.next();
                // A string search is treated as a guid, so a string object that was exported can
                // never be found by identity; any other search matches getObject by reference,
                // which for weak instances is the referent or, if that was collected, the held
                // object.
                if (search is string && instance.getGuid().Equals((string)search) || !(search is string) && instance.getObject() == search) {
                    if (!onlyHead || instances.get(0) == instance) {
                        if (!onlyNonHead || instances.get(0) != instance) {
                            if (!onlyStrong || !instance.isWeak()) {
                                if (!onlyWeak || instance.isWeak()) {
                                    result = instance;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// These search every live house through the static houses list; the local-only form skips
    /// remote houses, and the head form accepts only index 0 of each house.
    /// </summary>
    private Instance getInstanceFromAnyHouse(object search) {
        return getInstanceFromAnyHouse(search, false, false, false, false, false, false);
    }
    private Instance getInstanceFromAnyLocalHouse(object search) {
        return getInstanceFromAnyHouse(search, true, false, false, false, false, false);
    }
    private Instance getHeadInstanceFromAnyHouse(object search) {
        return getInstanceFromAnyHouse(search, false, false, true, false, false, false);
    }
    /// <summary>
    /// Returns the first match, in the order the houses were listed. Each house's instances lock is
    /// taken while the houses lock is held, so this code takes houses before instances.
    /// </summary>
    private Instance getInstanceFromAnyHouse(object search, bool onlyLocal, bool onlyRemote, bool onlyHead, bool onlyNonHead, bool onlyStrong, bool onlyWeak) {
        Instance instance = null;
        lock (houses) {
            Iterator iterator = houses.iterator();
            while (iterator.hasNext()) {
                WeakReference wr = (WeakReference)iterator.next();
                // The list holds WeakReference entries, so houses that were collected are skipped,
                // not removed.
                if (wr.get() != null) {
                    ProxyHouse house = (ProxyHouse)wr.get();
                    if (!onlyLocal || house.local) {
                        if (!onlyRemote || !house.local) {
                            instance = house.getInstance(search, onlyHead, onlyNonHead, onlyStrong, onlyWeak);
                            if (instance != null)
                                break;
                        }
                    }
                }
            }
        }
        return instance;
    }
    /// <summary>
    /// A null guid gets a newly generated one. The new instance is strong and has no references, so
    /// purge will release it unless a reference is added first.
    /// </summary>
    private Instance newInstance(string guid, object o) {
        if (guid == null)
            guid = Guid.generate();
        logger.log("trace", "newInstance(): Creating instance with guid [" + guid + "].");
        Instance result = new Instance(this, guid, o);
        lock (instances) { instances.add(result); }
        return result;
    }
    /// <summary>
    /// Releases every instance except index 0 that isInUse reports as unused, so the head is never
    /// purged even in a remote house.
    /// </summary>
    private void purge() {
        lock (instances) {
            List copy = new ArrayList(instances);
            for (int index = (int)(1); index < copy.size(); index++) {
                Instance instance = (Instance)copy.get(index);
                if (!instance.isInUse())
                    release(instance);
            }
        }
    }
    /// <summary>
    /// A linear scan of the channel's current conversations, using string equality.
    /// </summary>
    private bool isConversationAlive(string conversation) {
        bool result = false;
        foreach (string c in channel.getConversations()) {
            if (c.Equals(conversation)) {
                result = true;
                break;
            }
        }
        return result;
    }
    private partial class CallMethodResult : AsyncResultBase {
        private string conversation;
        private AsyncResult result;
        private sbyte[] state;
        private Serializer s;
        private ProxyHouse house;
        /// <summary>
        /// The call's own AsyncResult is kept and written out only when MethodResultListener sees
        /// it complete, not at this point.
        /// </summary>
        public virtual void succeeded(AsyncResult result) {
            this.result = result;
            this.result.notify(new CallMethodResult.MethodResultListener(this));
        }
        public virtual void failed(string error) {
            Exception exception = new IllegalStateException(error);
            failed(new InvokeFailure(exception));
        }
        public virtual void failed(InvokeFailure error) {
            Serializer serializer = s;
            Class[] parameterTypes = new Class[]{Class.FromType(typeof(InvokeFailure))};
            object[] parameters = new object[]{error};
            house.writeObjects(conversation, serializer, parameterTypes, parameters, null);
            state = s.bytes();
            complete();
        }
        public override object getIdentity() {
            return house;
        }
        public override object getState() {
            return state;
        }
        /// <summary>
        /// When the inner result completes, writes it as an AsyncResult, stores the bytes in
        /// owner.state and completes the owner.
        /// </summary>
        public class MethodResultListener : AsyncResult.Listener {
            private CallMethodResult owner;
            public virtual void complete(AsyncResult result) {
                Serializer serializer = owner.s;
                Class[] parameterTypes = new Class[]{Class.FromType(typeof(AsyncResult))};
                object[] parameters = new object[]{owner.result};
                owner.house.writeObjects(owner.conversation, serializer, parameterTypes, parameters, null);
            	owner.state = owner.s.bytes();
            	owner.complete();
            }
            public MethodResultListener(CallMethodResult owner) {
                    this.owner = owner;
            }
        }
    }
    private partial class ProxyResult : AsyncResultBase {
        private Instance instance;
        private Method method;
        private ChannelResult result;
        private object state;
        private List parameters;
        private ProxyHouse house;
        public ProxyResult(ProxyHouse house, Instance instance, Method method){
            this.house = house;
            this.instance = instance;
            this.method = method;
            parameters = new ArrayList();
            result = null;
            state = null;
        }
        public virtual void say(sbyte[] message) {
            result = house.channel.say(instance.getConversation(), message);
            result.notify(new ProxyResult.ChannelResultListener(this));
        }
        public virtual void addParameter(ProxyHouse.Instance parameter) {
            parameters.add(parameter);
            parameter.getReferences().add(this);
        }
        public virtual string getConversation() {
            return instance.getConversation();
        }
        /// <summary>
        /// Polls the channel result too, so a finished send is seen even if the listener has not
        /// run yet.
        /// </summary>
        public override bool isComplete() {
            if (!base.isComplete() && result != null && result.isComplete())
                finish();
            return base.isComplete();
        }
        public override object getIdentity() {
            return house;
        }
        public override object getState() {
            return state;
        }
        /// <summary>
        /// Posts each listener to the Toolkit instead of calling it inline, and iterates a copy of
        /// the listener list so changes to it during posting do not affect the loop.
        /// </summary>
        public override void invokeNotify() {

            List listeners = new ArrayList(getListeners());
            Iterator iterator = listeners.iterator();
            while (iterator.hasNext()) {
                AsyncResult.Listener listener = (AsyncResult.Listener)iterator.next();
                Toolkit.getInstance().post(new ProxyResult.NotifyTask(this,listener));
            }
        }
        public class ChannelResultListener : AsyncResult.Listener {
            private ProxyResult owner;
            public virtual void complete(AsyncResult result) {
                owner.finish();
            }
            public ChannelResultListener(ProxyResult owner) {
                this.owner = owner;
            }
        }
        public partial class NotifyTask : Runnable {
            private ProxyResult owner;
			public readonly AsyncResult.Listener listener;
			public NotifyTask (ProxyHouse.ProxyResult owner, AsyncResult.Listener listener) {
					this.owner = owner;
					this.listener = listener;
			}
        }
    }
    /// <summary>
    /// Two modes. Strong (three-argument constructor): the object is held directly, references is a
    /// list and results is null. Weak (five-argument constructor): the object is held through a
    /// WeakReference, optionally pinned by hold, tied to one conversation, with references null and
    /// a results cache.
    /// </summary>
    private class Instance {
        private string guid;
        private object @object;
        private object hold;
        private string conversation;
        private List references;
        private Map results;
        private ProxyHouse house;
        public Instance(ProxyHouse house, string guid, object @object){
            this.house = house;
            this.guid = guid;
            this.@object = @object;
            hold = null;
            conversation = null;
            references = new ArrayList();
            results = null;
        }
        public Instance(ProxyHouse house, string guid, object @object, string conversation, bool hold){
            this.house = house;
            this.guid = guid;
            // When hold is true the object is also kept in hold, so getObject can still return it
            // after the weak referent is cleared.
            this.@object = new WeakReference(@object);
            this.hold = !hold ? null : @object;
            this.conversation = conversation;
            references = null;
            results = new HashMap();
            // Caching is on unless the system property c4.cacheResults equals "false", ignoring
            // case. For every cacheable type the object can be assigned to, each space-separated
            // method name is added with the NO_RESULT placeholder; for example, a value "getName
            // getSize" adds two keys.
            if (@object != null && !java.lang.System.getProperty("c4.cacheResults", "true").ToLower().Equals("false")) {
                Iterator iterator = cacheable.entrySet().iterator();
                while (iterator.hasNext()) {
                    Map.Entry entry = (Map.Entry)iterator.next();
                    Class type = (Class)entry.getKey();
                    if (type.isAssignableFrom(Class.FromType(@object.GetType()))) {
                        string[] names = StringUtil.split(((string)entry.getValue()), " ");
                        for(int i=0; i<names.Length; ++i){
                            object noResult = ProxyHouse.NO_RESULT;
                            results.put(names[i],noResult);
                        }
                    }
                }
            }
        }
        public virtual ProxyHouse getProxyHouse() {
            return house;
        }
        public virtual string getGuid() {
            return guid;
        }
        public virtual object getObject() {
            object o = null;
            if (isWeak()) {
                o = ((WeakReference)@object).get();
                if (o == null)
                    o = hold;
            }
            else
                o = @object;
            return o;
        }
        /// <summary>
        /// Weakness depends only on a conversation being set, not on how the object is stored.
        /// </summary>
        public virtual bool isWeak() {
            return conversation != null;
        }
        public virtual string getConversation() {
            return conversation;
        }
        public virtual List getReferences() {
            return references;
        }
        /// <summary>
        /// A weak instance is unused once getObject gives null (the referent was collected and
        /// nothing is held); a strong one is unused when its reference list is empty.
        /// </summary>
        public virtual bool isInUse() {
            if (isWeak() && getObject() == null || !isWeak() && getReferences().size() <= (int)(0))
                return false;
            return true;
        }
        public virtual Map getCachedResults() {
            return results;
        }
    }
    /// <summary>
    /// Placeholder for a cacheable method with no stored value; proxyInvoked compares it by
    /// reference, not by string content.
    /// </summary>
    private static readonly string NO_RESULT;
    private static readonly Class[] EMPTY_CLASS_ARRAY;
    private static readonly Integer INTEGER_ONE;
    private static int PROTOCOL_VERSION;
    private static Postmaster postmaster;
    private static Map primitives;
    private static Map primitiveBoxes;
    private static Map cacheable;
    /// <summary>
    /// Interface names that may still be sent to a peer using protocol "1.0"; getC4Interfaces drops
    /// all others for such peers.
    /// </summary>
    private static Set v10Interfaces;
    /// <summary>
    /// Every house as a WeakReference, so this list does not keep a house alive; it is read under
    /// lock(houses).
    /// </summary>
    private static List houses;
    private static Map globalInstances;
    /// <summary>
    /// Forwards the channel's start, end and message events to the owning house's private methods.
    /// </summary>
    public class HouseChannelHandler : Channel.ChannelHandler {
        private ProxyHouse house;
        public virtual void conversationStarted(string conversation) {
            house.conversationStarted(conversation);
        }
        public virtual void conversationEnded(string conversation) {
            house.conversationEnded(conversation);
        }
        public virtual ChannelResult hear(string conversation, sbyte[] message) {
            return house.hear(conversation, message);
        }
        public HouseChannelHandler(ProxyHouse house) {
                this.house = house;
        }
    }
    /// <summary>
    /// Forwards every proxy call to proxyInvoked.
    /// </summary>
    public class ProxyHandler : InvocationHandler {
        private ProxyHouse house;
        public virtual object invoke(object proxy, Method method, object[] args) {
            return house.proxyInvoked(proxy, method, args);
        }
        public ProxyHandler(ProxyHouse house) {
                this.house = house;
        }
    }
    /// <summary>
    /// Only a result still present in pending is delivered, and it is removed first, so one
    /// result's state is set as a reply message at most once.
    /// </summary>
    public class PendingListener : AsyncResult.Listener {
        private ProxyHouse house;
        public virtual void complete(AsyncResult result) {
            if (house.pending.containsKey(result)) {
                ChannelResult cResult = (ChannelResult)house.pending.remove(result);
                cResult.setMessage((sbyte[])result.getState());
            }
        }
        public PendingListener(ProxyHouse house) {
                this.house = house;
        }
    }
    /// <summary>
    /// Request codes; every reply starts by writing back the code of the request it answers.
    /// </summary>
    private sealed class Request {
        public const int GetHead = 1;
        public const int CallMethod = 2;
        public const int Release = 3;
        public const int ProtocolVersion = 4;
        public const int GetObject = 5;
        private Request() {
        }
    }
    /// <summary>
    /// Type tags for the wire format. Unknown through C4Serializable use 0 to 12, while Boxed,
    /// Array and Null are the separate single bits 16, 32 and 64, all above that range.
    /// </summary>
    private sealed class Types {
        public const sbyte Unknown = 0;
        public const sbyte Boolean = 1;
        public const sbyte Byte = 2;
        public const sbyte Char = 3;
        public const sbyte Double = 4;
        public const sbyte Float = 5;
        public const sbyte Int = 6;
        public const sbyte Long = 7;
        public const sbyte Short = 8;
        public const sbyte String = 9;
        public const sbyte Interface = 10;
        public const sbyte Serializable = 11;
        public const sbyte C4Serializable = 12;
        public const sbyte Boxed = 16;
        public const sbyte Array = 32;
        public const sbyte Null = 64;
        private Types() {
        }
    }
}
