/*
 * Runs one endpoint on the messaging bus. It keeps two lists of message data sets, pending and
 * suspended, inside its host data set and answers the packets sent to it. transact validates a
 * packet, and execute routes it by definition to query, forward, complete, suspend or resume; each
 * returns an ack or respond packet built by packet(). Changes to the lists happen under the lock
 * returned by syncRoot. raise advances serial and posts a Raiser to the bus so listeners learn of
 * pending work, holding the notice while a beginUpdate/endUpdate bracket is open. A suspended
 * message returns to pending when its delayed Reposter runs, and the Reposter is stored as an
 * aspect on the message so a newer suspend or a resume can supersede it.
 */
using client = lornevia.services.messaging.Endpoint;

namespace lornevia.services.messaging
{
    using java.io;
    using java.lang;
    using java.security;
    using java.util;
    using lornevia.data.model;
    using lornevia.util;
    using lornevia.xml;
    using lornevia.xml.xpath;
    using java.lang.reflect;
    using lornevia.core;
    using com.ms.vjsharp.cor;
    
    public partial class Endpoint : Context, AtomicUpdateable
    {
        /// <summary>
        /// Read once from the host's name attribute in the constructor; name() returns it.
        /// </summary>
        private readonly string endpointName;
        
        [JavaFlags(20)]
        public readonly Provider bus;
        
        /// <summary>
        /// The host data set; pending and suspended are set on it as attributes, and query
        /// evaluates XPath against it.
        /// </summary>
        private readonly DataSet data;
        
        /// <summary>
        /// Messages waiting for delivery, ordered by post; the same object is the lock for all
        /// endpoint state.
        /// </summary>
        private readonly SequenceAttribute pending;
        
        /// <summary>
        /// Messages taken out of pending by suspend, held until their Reposter runs or until resume
        /// or complete removes them.
        /// </summary>
        private readonly SequenceAttribute suspended;
        
        /// <summary>
        /// Holds the bus-namespace functions bound in setContext; query compiles its expressions
        /// against it.
        /// </summary>
        private XPathContext context;
        
        private const bool trace = true;
        
        [JavaFlags(66)]
        private volatile Bus.Listener multicaster;
        
        [JavaFlags(66)]
        private volatile bool changed;
        
        [JavaFlags(66)]
        private volatile int serial;
        
        [JavaFlags(66)]
        private volatile int updating;
        
        /// <summary>
        /// One Runnable reused for every notice posted to the bus.
        /// </summary>
        private readonly Runnable raiser;
        
        private static readonly string secureHash = Bus.DEFAULT_DIGEST;
        
        private static readonly string encryptor = Bus.DEFAULT_ENCRYPTION;
        
        /// <summary>
        /// Starts null, and while it stays null verify accepts any reader unchecked.
        /// </summary>
        private PublicKey publicKey;
        
        /// <summary>
        /// Starts null, and while it stays null write produces unsigned output.
        /// </summary>
        private PrivateKey privateKey;
        
        /// <summary>
        /// Definition and attribute tags for an endpoint host; for example, klass names the class
        /// that newInstance loads.
        /// </summary>
        public class Model : Provider.Model
        {
            public static readonly DataSetDefinition def = Bus.def("Endpoint");
            public static readonly int name = Bus.tag("name");
            public static readonly int klass = Bus.tag("klass");
            public static readonly int description = Bus.tag("description");
            public static readonly int rights = Bus.tag("rights");
            public static readonly int pending = Bus.tag("pending");
            public static readonly int suspended = Bus.tag("suspended");
            public Model()
            {
            }
        }
        
        /// <summary>
        /// Loads the class named in the host's klass attribute, defaulting to Endpoint itself, and
        /// calls its (Provider, DataSet) constructor by reflection; a class without that
        /// constructor, or one that is not an Endpoint, makes the lookup or the cast throw.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/Exception;")]
        [JavaFlags(8)]
        public static Endpoint newInstance(Provider broker, DataSet host)
        {
            Class klass = Class.forName(host.getStringAt(client.Model.klass, 0, Class.FromType(typeof(client)).getName()));
            Constructor constructor = klass.getConstructor(new Class[] { Class.FromType(typeof(Provider)), Class.FromType(typeof(DataSet)) });
            return (Endpoint)constructor.newInstance(new object[] { broker, host });
        }
        
        /// <summary>
        /// Registers itself on the host as an aspect under the bus, then sets fresh empty pending
        /// and suspended sequences on the host, so a new endpoint starts with no queued messages.
        /// setContext must come after pending is assigned, because it locks on syncRoot, which
        /// returns pending.
        /// </summary>
        public Endpoint(Provider bus, DataSet host)
        {
            raiser = new Raiser(this);
            publicKey = null;
            privateKey = null;
            this.bus = bus;
            endpointName = host.getStringAt(Model.name, 0);
            this.data = host;
            host.setAspect(bus, 1074221059, this);
            pending = (SequenceAttribute)Bus.infoset.createDataAttribute(Model.pending);
            host.set(pending);
            suspended = (SequenceAttribute)Bus.infoset.createDataAttribute(Model.suspended);
            host.set(suspended);
            setContext();
        }
        
        public virtual string name()
        {
            return endpointName;
        }
        
        /// <summary>
        /// Returns pending; because that field is readonly, the lock object stays the same for the
        /// endpoint's whole life.
        /// </summary>
        [JavaFlags(20)]
        public object syncRoot()
        {
            return pending;
        }
        
        /// <summary>
        /// Builds a new XPath context and binds each bus function to this endpoint; the functions
        /// read the lists when they are invoked, not when they are bound.
        /// </summary>
        [JavaFlags(4)]
        public virtual void setContext()
        {
            context = ContextBroker.infospace().createXPathContext();
            object sync = syncRoot();
            lock(sync)
            {
                context.setFunction(Bus.@namespace, "next", new NextFunction(this));
                context.setFunction(Bus.@namespace, "pending", new PendingFunction(this));
                context.setFunction(Bus.@namespace, "suspended", new SuspendedFunction(this));
                context.setFunction(Bus.@namespace, "serial", new SerialFunction(this));
                context.setFunction(Bus.@namespace, "serial", new LatestSerialFunction(this));
            }
        }
        
        /// <summary>
        /// Swaps in a new chain under the lock, so Raiser always sees either the old chain or the
        /// new one.
        /// </summary>
        public virtual void addListener(Bus.Listener listener)
        {
            object sync = syncRoot();
            lock(sync)
            {
                multicaster = Multicaster.add(multicaster, listener);
            }
        }
        
        public virtual void removeListener(Bus.Listener listener)
        {
            object sync = syncRoot();
            lock(sync)
            {
                multicaster = Multicaster.remove(multicaster, listener);
            }
        }
        
        /// <summary>
        /// Opens an update bracket; each call must be matched by one endUpdate, or notices stay
        /// held.
        /// </summary>
        public virtual void beginUpdate()
        {
            object sync = syncRoot();
            lock(sync)
            {
                updating += 1;
            }
        }
        
        /// <summary>
        /// Throws when no bracket is open. For example, two beginUpdate calls followed by three
        /// posts leave updating at 2 and changed true; the first endUpdate brings updating to 1 and
        /// does nothing, and the second brings it to 0 and raises once, so serial rises by one and
        /// one Raiser is posted.
        /// </summary>
        public virtual void endUpdate()
        {
            object sync = syncRoot();
            lock(sync)
            {
                if (updating == 0)
                {
                    throw new IllegalStateException("atomic update");
                }
                if ((updating -= 1) == 0 && changed)
                {
                    raise();
                }
            }
        }
        /// <summary>
        /// Re-enters the lock, which the monitor allows, so callers that already hold it, such as
        /// endUpdate, can call raise.
        /// </summary>
        private void raise()
        {
            object sync = syncRoot();
            lock(sync)
            {
                if (updating > 0)
                {
                    changed = true;
                }
                else
                {
                    changed = false;
                    serial += 1;
                    // With no listener registered, serial still advances but no Raiser is posted.
                    if (multicaster != null)
                    {
                        bus.post(raiser);
                    }
                }
            }
        }
        
        /// <summary>
        /// Searches both lists by msgid; the cost grows with their combined length.
        /// </summary>
        public virtual bool contains(string msgid)
        {
            object sync = syncRoot();
            lock(sync)
            {
                return envelopeIndex(pending, msgid) >= 0 || envelopeIndex(suspended, msgid) >= 0;
            }
        }
        /// <summary>
        /// post stores each envelope on its message as an aspect keyed by this endpoint, and this
        /// call reads it back.
        /// </summary>
        private Envelope envelope(DataSet message)
        {
            return (Envelope)message.getAspect(this, 1074221059);
        }
        private Envelope envelope(SequenceAttribute sequence, string refid)
        {
            int index = envelopeIndex(sequence, refid);
            return index >= 0 ? envelope(sequence.get(index)) : null;
        }
        /// <summary>
        /// Linear scan that returns the first index whose envelope msgid equals refid, or -1 when
        /// none matches.
        /// </summary>
        private int envelopeIndex(SequenceAttribute sequence, string refid)
        {
            int size = sequence.size();
            for (int index = 0; index < size; index += 1)
            {
                Envelope candidate = envelope(sequence.get(index));
                if (candidate.msgid().Equals(refid))
                {
                    return index;
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Inserts while keeping pending sorted by Envelope.compareTo, and an envelope equal to one
        /// already queued is dropped without a notice. The scan stops at the first element the new
        /// envelope sorts strictly before, so ties go after the existing entries. For example, with
        /// ranks [1,3,3] a new rank-3 envelope lands at index 3 and a rank-2 envelope at index 1.
        /// </summary>
        [JavaFlags(4)]
        public virtual void post(Envelope envelope)
        {
            object sync = syncRoot();
            lock(sync)
            {
                int index = 0;
                int count = pending.size();
                index = 0;
                for (; index < count; index += 1)
                {
                    DataSet message = pending.get(index);
                    Envelope element = (Envelope)message.getAspect(this, 1074221059);
                    if (envelope.Equals((object)element))
                    {
                        return;
                    }
                    if (envelope.compareTo(element) < 0)
                    {
                        break;
                    }
                }
                // Attaches the envelope to its message so later lookups can recover it from the
                // bare data set.
                envelope.message().setAspect(this, 1074221059, envelope);

                pending.insert(index, envelope.message());
            }
            // Called after the block; raise takes the lock itself.
            raise();
        }
        
        /// <summary>
        /// Drops the Reposter aspect, then removes the message from suspended if it is there; a
        /// message that is only in pending is left alone.
        /// </summary>
        [JavaFlags(4)]
        public virtual void cancel(Envelope envelope)
        {
            envelope.message().aspects(this).remove(1074221071);
            int index = suspended.indexOf(envelope.message());
            if (index < 0)
            {
                return;
            }
            suspended.remove(index);
        }
        
        /// <summary>
        /// Looks up refid in suspended only. It clears the Reposter so a later run does nothing,
        /// removes the message, and returns its envelope, or null when it was not suspended.
        /// </summary>
        [JavaFlags(4)]
        public virtual Envelope cancel(DataSet input)
        {
            string refid = input.getStringAt(Packet.Resume.refid, 0);
            Envelope envelope = this.envelope(suspended, refid);
            if (envelope != null)
            {
                Reposter reposter = (Reposter)envelope.message().aspects(this).get(1074221071);
                if (reposter != null)
                {
                    reposter.cancel();
                }
                cancel(envelope);
            }
            return envelope;
        }
        
        /// <summary>
        /// Cancel and repost happen inside one lock hold, so a Reposter that runs at the same time
        /// cannot post the same message a second time. The ack carries the refid even when nothing
        /// was suspended.
        /// </summary>
        [JavaFlags(4)]
        public virtual DataSet resume(DataSet input)
        {
            object sync = syncRoot();
            lock(sync)
            {
                Envelope envelope = cancel(input);
                if (envelope != null)
                {
                    post(envelope);
                }
            }
            return ack(input.getStringAt(Packet.Resume.refid, 0));
        }
        
        /// <summary>
        /// delay is 1000 when the packet carries none. A pending message moves to suspended. For an
        /// already suspended message, the old Reposter is cancelled and a new one armed, so the
        /// latest delay wins: suspending m1 for 500 and then again for 2000 before the first fires
        /// reposts m1 only once, from the second Reposter. An unknown refid throws
        /// ProtocolException.
        /// </summary>
        [JavaFlags(4)]
        [JavaThrownExceptions("1;lornevia/services/messaging/ProtocolException;")]
        public virtual DataSet suspend(DataSet input)
        {
            string refid = input.getStringAt(Packet.Suspend.refid, 0);
            int delay = input.getIntAt(Packet.Suspend.delay, 0, 1000);
            Envelope envelope;
            object sync = syncRoot();
            lock(sync)
            {
                int index = envelopeIndex(pending, refid);
                if (index >= 0)
                {
                    envelope = this.envelope(pending.get(index));
                    pending.remove(index);
                    suspended.add(envelope.message());
                }
                else
                {
                    envelope = this.envelope(suspended, refid);
                    if (envelope != null)
                    {
                        Reposter rp = (Reposter)envelope.message().aspects(this).get(1074221071);
                        if (rp != null)
                        {
                            rp.cancel();
                        }
                    }
                }
                if (envelope != null)
                {
                    Reposter rp = new Reposter(this, envelope);
                    // Recording the new Reposter on the message is what makes any older Reposter's
                    // run() find a mismatch and return.
                    envelope.message().aspects(this).set(1074221071, rp);
                    
                    bus.post(rp, delay);
                }
                else
                {
                    throw new ProtocolException("message not found.");
                }
            }
            return ack(refid);
        }
        
        /// <summary>
        /// Each outgoing packet carries the bus name as its source.
        /// </summary>
        [JavaFlags(4)]
        public virtual DataSet packet(DataSetDefinition def)
        {
            DataSet packet = Packet.create(def);
            packet.set(Packet.source, bus.name());
            return packet;
        }
        
        [JavaFlags(4)]
        public virtual DataSet ack(string refid)
        {
            DataSet ack = packet(Packet.Ack.def);
            ack.set(Packet.Ack.refid, refid);
            return ack;
        }
        
        /// <summary>
        /// A missing query string becomes the empty string. Compiling happens outside the lock and
        /// evaluation inside it, so the lists cannot change during evaluation. A string result goes
        /// into text, a List into set entries, a Number into number and a Boolean into bool as 1 or
        /// 0; a value of any other kind yields a respond packet with none of these filled.
        /// </summary>
        [JavaFlags(4)]
        public virtual DataSet query(DataSet input)
        {
            string query = input.getStringAt(Packet.Query.query, 0, "");
            XPathExpression cp = data.compile(query, context);
            object value;
            object sync = syncRoot();
            lock(sync)
            {
                value = data.evaluate(cp);
            }
            DataSet result = packet(Packet.Respond.def);
            if (value is string)
            {
                result.set(Packet.Respond.text, (string)value);
            }
            else
            {
                if (value is List)
                {
                    List list = (List)value;
                    // The set attribute is created before the loop, so an empty list still
                    // produces an empty set.
                    result.set(Bus.infoset.createDataAttribute(Packet.Respond.@set));
                    for (int i = 0; i < list.size(); i += 1)
                    {
                        DataEntity entity = (DataEntity)list.get(i);
                        // Each attribute is wrapped in its own Set data set, data sets are added
                        // as they are, and other entity kinds are skipped.
                        if (entity is DataAttribute)
                        {
                            DataSet set = ContextBroker.infospace().createDataSet(Packet.Respond.Set.def);
                            set.set((DataAttribute)entity);
                            result.add(Packet.Respond.@set, set);
                        }
                        else
                        {
                            if (entity is DataSet)
                            {
                                result.add(Packet.Respond.@set, entity);
                            }
                        }
                    }
                }
                else
                {
                    if (value is Number)
                    {
                        result.set(Packet.Respond.number, (Number)value);
                    }
                    else
                    {
                        if (value is Boolean)
                        {
                            result.setAt(Packet.Respond.@bool, 0, !((Boolean)value).booleanValue() ? 0 : 1);
                        }
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Wraps the incoming message in an envelope stamped with the current time, the priority
        /// from its priority attribute (normal by default) and pending status, then hands it to the
        /// target endpoint found on the bus; the target may be this endpoint. An unknown target
        /// throws ProtocolException.
        /// </summary>
        [JavaFlags(4)]
        [JavaThrownExceptions("1;lornevia/services/messaging/ProtocolException;")]
        public virtual DataSet forward(DataSet input)
        {
            Envelope envelope = new Envelope(input, java.lang.System.currentTimeMillis(), Message.Priority.fromString(input.getStringAt(Message.priority, 0, Message.Priority.normal.ToString())), Message.Status.pending);
            Endpoint ep = bus.endpoint(envelope.target());
            if (ep == null)
            {
                throw new ProtocolException(new StringBuffer().append("unknown target '").append(envelope.target()).append("'.").ToString());
            }
            return ep.receive(envelope);
        }
        
        /// <summary>
        /// A resent message whose msgid is already pending or suspended is acknowledged without
        /// being stored or queued again.
        /// </summary>
        [JavaFlags(4)]
        public virtual DataSet receive(Envelope envelope)
        {
            if (!contains(envelope.msgid()))
            {
                bus.store(envelope);
                post(envelope);
            }
            return ack(envelope.msgid());
        }
        
        /// <summary>
        /// Searches pending first, removing a match in place through the iterator, and then
        /// searches suspended. The bus records the completion before the message leaves the list. A
        /// refid found in neither list throws ProtocolException.
        /// </summary>
        [JavaFlags(4)]
        [JavaThrownExceptions("1;lornevia/services/messaging/ProtocolException;")]
        public virtual DataSet complete(DataSet input)
        {
            string refid = input.getStringAt(Packet.Complete.refid, 0);
            object sync = syncRoot();
            lock(sync)
            {
                Iterator iterator = pending.iterator();
                while (iterator.hasNext())
                {
                    Envelope envelope = this.envelope((DataSet)iterator.next());
                    if (refid.Equals(envelope.msgid()))
                    {
                        bus.complete(envelope);
                        iterator.remove();
                        return ack(refid);
                    }
                }
                Envelope suspendedEnvelope = this.envelope(suspended, refid);
                if (suspendedEnvelope != null)
                {
                    bus.complete(suspendedEnvelope);
                    cancel(input);
                    return ack(refid);
                }
            }
            throw new ProtocolException("unknown message");
        }
        
        /// <summary>
        /// Tests definitions in a fixed order and the first match wins: Query, Message, Complete,
        /// Suspend, Resume. A packet of any other kind returns null.
        /// </summary>
        [JavaThrownExceptions("1;java/rmi/RemoteException;")]
        [JavaFlags(4)]
        public virtual DataSet execute(DataSet input)
        {
            DataSetDefinition def = input.definition();
            DataSet result;
            if (def.isDerivedFrom(Packet.Query.def))
            {
                result = query(input);
            }
            else
            {
                if (def.isDerivedFrom(Message.def))
                {
                    result = forward(input);
                }
                else
                {
                    if (def.isDerivedFrom(Packet.Complete.def))
                    {
                        result = complete(input);
                    }
                    else
                    {
                        if (def.isDerivedFrom(Packet.Suspend.def))
                        {
                            result = suspend(input);
                        }
                        else
                        {
                            if (def.isDerivedFrom(Packet.Resume.def))
                            {
                                result = resume(input);
                            }
                            else
                            {
                                result = null;
                            }
                        }
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Carries out a packet sent to this endpoint: the packet is checked against its
        /// definition and executed; the response packet is returned.
        /// </summary>
        [JavaThrownExceptions("1;java/rmi/RemoteException;")]
        public virtual DataSet transact(DataSet input)
        {
            try
            {
                Packet.validate(input);
                return execute(input);
            }
            catch (java.lang.Exception e)
            {
                throw Provider.remote(e);
            }
        }

        [JavaFlags(8)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public static XmlSecureReader reader(string input)
        {
            // The digest algorithm comes from the bus default, so readers and writers agree on it.
            return new XmlSecureReader(new StringReader(input), MessageDigest.getInstance(secureHash));
        }
        
        [JavaFlags(4)]
        public virtual void verify(XmlSecureReader reader)
        {
            // A null key skips verification entirely.
            if (publicKey != null)
            {
                reader.verify(publicKey);
            }
        }
        
        [JavaFlags(4)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public virtual string write(DataSet message)
        {
            Signature signature;
            if (privateKey != null)
            {
                // The algorithm name joins the digest and encryption names around "with", which is
                // the naming form java.security.Signature expects.
                signature = Signature.getInstance(new StringBuffer().append(secureHash).append("with").append(encryptor).ToString());

                signature.initSign(privateKey);
            }
            else
            {
                signature = null;
            }
            StringWriter text = new StringWriter();
            // With a null signature the writer is given nothing to sign with.
            message.navigator().writeInnerXml(new XmlSecureWriter(text, signature));
            return text.ToString();
        }
        #region nested classes
        [Inner, JavaFlags(32), JavaInterfaces("1;java/lang/Runnable;")]
        public partial class Raiser : Runnable
        {
            [JavaFlags(32770), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            private client owner;

            public Raiser(client enclosing_instance)
            {
                owner = enclosing_instance;
            }

            /// <summary>
            /// Tells the listeners (on the bus's thread) that messages are pending.
            /// </summary>
            public virtual void run()
            {
                // Reads the volatile chain once into a local, so a removal that happens
                // concurrently cannot null it between the check and the call.
                Bus.Listener listener = owner.multicaster;
                if (listener != null)
                {
                    listener.pending(owner);
                }
            }
        }

        [Inner, JavaFlags(32), JavaInterfaces("1;lornevia/xml/xpath/XPathExpression+Function;")]
        public class NextFunction : XPathExpression.Function
        {
            [JavaFlags(32770), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            private client owner;

            public virtual object invoke(XPathContext context, List args, object node)
            {
                object sync = owner.syncRoot();
                lock(sync)
                {
                    // Returns the head of pending, which is first in post's ordering, or null when
                    // pending is empty.
                    return owner.pending.size() != 0 ? owner.pending.get(0) : null;
                }
            }

            public NextFunction(client enclosing_instance)
            {
                owner = enclosing_instance;
            }
        }

        [Inner, JavaFlags(32), JavaInterfaces("1;lornevia/xml/xpath/XPathExpression+Function;")]
        public class PendingFunction : XPathExpression.Function
        {
            [JavaFlags(32770), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            private client owner;

            public virtual object invoke(XPathContext context, List args, object node)
            {
                // Returns the live sequence; query evaluates it while holding the lock.
                return owner.pending;
            }

            public PendingFunction(client enclosing_instance)
            {
                owner = enclosing_instance;
            }
        }

        [Inner, JavaFlags(32), JavaInterfaces("1;lornevia/xml/xpath/XPathExpression+Function;")]
        public class SuspendedFunction : XPathExpression.Function
        {
            [JavaFlags(32770), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            private client owner;

            public virtual object invoke(XPathContext context, List args, object node)
            {
                return owner.suspended;
            }

            public SuspendedFunction(client enclosing_instance)
            {
                owner = enclosing_instance;
            }
        }

        [Inner, JavaFlags(32), JavaInterfaces("1;lornevia/xml/xpath/XPathExpression+Function;")]
        public class SerialFunction : XPathExpression.Function
        {
            [JavaFlags(32770), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            private client owner;

            public virtual object invoke(XPathContext context, List args, object node)
            {
                // Renders serial in hex; for example, a serial of 26 gives "1a".
                return Integer.toHexString(owner.serial);
            }

            public SerialFunction(client enclosing_instance)
            {
                owner = enclosing_instance;
            }
        }

        [Inner, JavaFlags(32), JavaInterfaces("1;lornevia/xml/xpath/XPathExpression+Function;")]
        public class LatestSerialFunction : XPathExpression.Function
        {
            [JavaFlags(32770), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            private client owner;

            public virtual object invoke(XPathContext context, List args, object node)
            {
                // Same value as SerialFunction, in hex.
                return Integer.toHexString(owner.serial);
            }

            public LatestSerialFunction(client enclosing_instance)
            {
                owner = enclosing_instance;
            }
        }

        [JavaFlags(34), JavaInterfaces("1;java/lang/Runnable;"), Inner]
        private class Reposter : java.lang.Runnable
        {
            private Envelope envelope;

            [JavaFlags(32770), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            private client owner;

            public Reposter(client enclosing_instance, Envelope envelope)
            {
                owner = enclosing_instance;
                this.envelope = envelope;
            }

            /// <summary>
            /// Returns early in two cases: cancel() has cleared envelope, or the message's aspect
            /// names a newer Reposter; either way this run is stale. Otherwise it moves the message
            /// from suspended back into pending, and post raises a notice.
            /// </summary>
            public virtual void run()
            {
                object sync = owner.syncRoot();
                lock(sync)
                {
                    if (envelope == null)
                    {
                        return;
                    }
                    if (envelope.message().aspects(owner).get(1074221071) != (object)this)
                    {
                        return;
                    }
                    owner.cancel(envelope);
                    owner.post(envelope);
                }
            }

            /// <summary>
            /// Clears envelope under the lock, so a run that has not yet taken the lock will see
            /// null and return.
            /// </summary>
            public virtual void cancel()
            {
                object sync = owner.syncRoot();
                lock(sync)
                {
                    envelope = null;
                }
            }
        }
        #endregion
    }
}
