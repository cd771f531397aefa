/*
 * Holds what every transport shares: the owning provider, a Configurator over the transport's
 * DataSet, and a priority and capacity derived from it. The transport listens to its own
 * configuration, and each change, or a call to reconfigure, reruns occurred to recompute both
 * values. Until occurred first runs, priority and capacity read 0.
 */
namespace lornevia.services.messaging
{
    using System;
    using com.ms.vjsharp.cor;
    using lornevia.util;
    using lornevia.data.model;
    using lornevia.services;
    using lornevia.services.utility;

    [JavaInterfaces("2;lornevia/services/Startable;lornevia/data/model/StateChangeListener;")]
    public abstract class Transport : Startable, StateChangeListener
    {
        /// <summary>
        /// Capacity used when the configuration sets none.
        /// </summary>
        private const int DEFAULT_CAPACITY = 3;
        [JavaFlags(20)]
        public readonly Provider provider;
        [JavaFlags(20)]
        public readonly Configurator config;
        int priorityLevel;
        int capacityValue;
        public abstract void start();
        public abstract void stop();
        [JavaFlags(4)]
        public Transport(Provider provider, DataSet config)
        {
            this.provider = provider;
            // A missing config is replaced by a Transport DataSet whose name is the runtime class
            // name.
            if (config == null) { config = Bus.infoset.createDataSet(Model.kn); config.set(Model.name, com.ms.vjsharp.lang.ObjectImpl.getClass(this).getName()); }
            this.config = new Configurator(config);
            this.config.addListener(this);
        }
        public virtual string name()
        {
            return this.config.property(Model.name, com.ms.vjsharp.lang.ObjectImpl.getClass(this).getName());
        }
        [JavaFlags(4)]
        public virtual void reconfigure()
        {
            // Passes a null event; occurred does not use it and just rereads the configuration.
            occurred(this.config, null);
        }
        public virtual void occurred(object source, StateChangeEvent @event)
        {
            // The configured priority is an offset from 5, clamped to 1 through 10: offset 0 gives
            // 5, -7 gives -2 and so becomes 1, and 8 gives 13 and so becomes 10.
            this.priorityLevel = 5 + this.config.property(Model.priority, 0);
            if (priorityLevel < 1) priorityLevel = 1;
            else if (priorityLevel > 10) priorityLevel = 10;
            this.capacityValue = this.config.property(Model.capacity, DEFAULT_CAPACITY);
        }
        [JavaFlags(4)]
        public virtual int priority()
        {
            return this.priorityLevel;
        }
        [JavaFlags(4)]
        public virtual int capacity()
        {
            return this.capacityValue;
        }
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        [JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }

        #region Model

        [JavaFlags(41)]
        public class Model : Provider.Model
        {
            /// <summary>
            /// Extends the provider model with a Transport definition and tags for transport
            /// attributes; tag and def just forward to Bus.
            /// </summary>
            public new static readonly DataSetDefinition kn = Bus.def("Transport");
            public static readonly int name = Bus.tag("name");
            public static readonly int klass = Bus.tag("klass");
            public static readonly int address = Bus.tag("address");
            public static readonly int capacity = Bus.tag("capacity");
            public static readonly int priority = Bus.tag("priority");
            public new static int tag(string name)
            {
                return Bus.tag(name);
            }
            public new static DataSetDefinition def(string name)
            {
                return Bus.def(name);
            }
            public Model()
            {
            }
        }

        #endregion
    }
}
