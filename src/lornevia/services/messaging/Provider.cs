/*
 * Serves as the base for message providers, each holding its settings in a root DataSet, a
 * name-to-endpoint map and the postmaster that runs queued work. newInstance picks the concrete
 * class from the configuration, builds it through its DataSet constructor and only then calls
 * bootstrap. Endpoints are registered with addEndpoint and looked up by name, both under a lock on
 * the root DataSet, which also records each endpoint's host definition.
 */
namespace lornevia.services.messaging
{
    using System;
    using com.ms.vjsharp.cor;
    using java.util;
    using java.lang.reflect;
    using lornevia.util;
    using lornevia.toolkit;
    using lornevia.xml;
    using lornevia.data.model;
    using lornevia.core;

    [JavaInterfaces("1;lornevia/data/model/Context;")]
    public abstract class Provider : Bus, Context
    {
        readonly string providerName;
        readonly DataSet root;
        readonly HashMap name2endpoint = new HashMap();
        readonly Postmaster postmaster;
        [JavaThrownExceptions("1;java/lang/Exception;")]
        [JavaFlags(1028)]
        public abstract Endpoint newEndpoint(DataSet host);
        [JavaFlags(1028)]
        public abstract void bootstrap(DataSet config);
        [JavaFlags(1028)]
        public abstract void store(Envelope envelope);
        [JavaFlags(1028)]
        public abstract void complete(Envelope envelope);
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public static Provider newInstance(DataSet config)
        {
            // Without a klass attribute MemProvider is used; the named class needs a public
            // constructor taking a single DataSet, or getConstructor throws.
            string klass = config.getStringAt(Provider.Model.klass, 0, java.lang.Class.FromType(typeof(lornevia.services.messaging.provider.MemProvider)).getName());
            java.lang.Class p = Platform.getClass(klass);
            Constructor c;
            Provider result;
            java.lang.Class[] paramTypes = new java.lang.Class[1];
            paramTypes[0] = java.lang.Class.FromType(typeof(lornevia.data.model.DataSet));
            c = p.getConstructor(paramTypes);
            Constructor ctr = c;
            object[] parms = new object[1];
            parms[0] = config;
            result = (Provider)ctr.newInstance(parms);
            // bootstrap runs after construction finishes, so it can rely on the settings the
            // constructor copied into the root.
            result.bootstrap(config);
            return result;
        }
        [JavaFlags(4)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public Provider(DataSet config)
        {
            // Without a name attribute, the runtime class name of the concrete subclass becomes
            // the provider name.
            this.providerName = config.getStringAt(Provider.Model.name, 0, com.ms.vjsharp.lang.ObjectImpl.getClass(this).getName());
            this.root = Bus.infoset.createDataSet(Provider.Model.def);
            // The postmaster is fetched from ContextBroker once here; a bound object of another
            // type fails the cast.
            this.postmaster = (Postmaster)ContextBroker.bindToObject("#Postmaster");
            java.util.Iterator i = config.iterator();
            while (i.hasNext())
            {
                DataAttribute attr = (DataAttribute)i.next();
                // Endpoint entries are skipped so that only addEndpoint puts endpoints into the
                // root, keeping the root and the map in step; all other attributes are copied one
                // by one.
                if (attr.tag() == Provider.Model.endpoint) continue;
                this.root.set((DataAttribute)attr.copy());
            }
        }
        [JavaFlags(20)]
        public object syncRoot()
        {
            return this.root;
        }
        public virtual string name()
        {
            return this.providerName;
        }
        [JavaFlags(4)]
        public virtual void post(java.lang.Runnable runnable)
        {
            this.postmaster.post(runnable);
        }
        [JavaFlags(4)]
        public virtual void post(java.lang.Runnable runnable, int msec)
        {
            this.postmaster.post(runnable, msec);
        }
        [JavaFlags(4)]
        public virtual DataSet data()
        {
            return this.root;
        }
        public virtual Endpoint endpoint(string name)
        {
            // Locks the root so lookups do not overlap addEndpoint or suspend; an unknown name
            // returns null.
            object __lock = syncRoot();
            lock (__lock)
            {
                return (Endpoint)this.name2endpoint.get(name);
            }
        }
        [JavaThrownExceptions("1;java/lang/Exception;")]
        [JavaFlags(4)]
        public virtual Endpoint addEndpoint(DataSet host)
        {
            object __lock = syncRoot();
            lock (__lock)
            {
                string name = host.getStringAt(Endpoint.Model.name, 0);
                // endpoint takes the same lock again, which a C# lock allows on the thread that
                // already holds it.
                Endpoint db = endpoint(name);
                if (db != null) throw new java.lang.IllegalArgumentException("Endpoint '" + name + "' already exits.");
                // The endpoint is created before anything is recorded, so if newInstance throws,
                // neither the root nor the map changes.
                db = Endpoint.newInstance(this, host);
                this.root.add(Provider.Model.endpoint, host);
                // The map key is the name the endpoint reports, not the one read from host.
                this.name2endpoint.put(db.name(), db);
                return db;
            }
        }
        [JavaFlags(4)]
        public virtual void post(Endpoint endpoint, Envelope envelope)
        {
            endpoint.post(envelope);
        }
        [JavaFlags(4)]
        public virtual void suspend()
        {
            object __lock = syncRoot();
            lock (__lock)
            {
                java.util.Iterator i = this.name2endpoint.values().iterator();
                while (i.hasNext()) ((Endpoint)i.next()).beginUpdate();
            }
        }
        [JavaThrownExceptions("1;java/text/ParseException;")]
        public virtual DataSet read(XmlReader reader)
        {
            return (DataSet)lornevia.data.model.DataReader.read(reader, ContextBroker.infospace());
        }
        [JavaFlags(12)]
        public static java.rmi.RemoteException remote(java.lang.Exception e)
        {
            // A RemoteException is returned as the same object; any other exception becomes the
            // cause of a new RemoteException with an empty message.
            return !(e is java.rmi.RemoteException) ? new java.rmi.RemoteException("", e) : (java.rmi.RemoteException)e;
        }
        [JavaFlags(41)]
        public class Model
        {
            /// <summary>
            /// Holds the Provider DataSet definition and the tag numbers used to read its
            /// attributes, such as klass, name and endpoint.
            /// </summary>
            public new static readonly DataSetDefinition def = Bus.def("Provider");
            public static readonly int name = Bus.tag("name");
            public static readonly int klass = Bus.tag("klass");
            public static readonly int description = Bus.tag("description");
            public static readonly int endpoint = Bus.tag("endpoint");
            public static readonly int reader = Bus.tag("reader");
            public static readonly int driver = Bus.tag("driver");
            public static readonly int dsn = Bus.tag("dsn");
            public Model()
            {
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this); Object result = base.MemberwiseClone();
                return result;
            }
            [JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
}
