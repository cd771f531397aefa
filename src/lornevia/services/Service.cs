/*
 * Base for bus services. The constructor reads the service's settings, builds a Bus.Address from
 * the context domain and the configured address string, and takes the configured name or else the
 * address name. It then subscribes the service as the listener for that address. Sender collects
 * outbound packets under its own mutex. When the context runs it, it sends them in order over the
 * address's connection, retries after reconnectPace if that fails, and then posts its relay.
 */
using lornevia.data.model;
using lornevia.services.messaging;
using lornevia.services.utility;
using lornevia.util;

using com.ms.vjsharp.lang;
using java.lang;
using java.util;

namespace lornevia.services
{
    public abstract partial class Service:Bus.Listener
    {
        /// <summary>
        /// The Service definition and these tags are looked up on the Bus when Model is first
        /// initialized; def and tag do the same lookup for other names.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class Model
        {
            public static readonly DataSetDefinition definition =
                Bus.def("Service");

            public static readonly int name =
                Bus.tag("name");
            public static readonly int klass =
                Bus.tag("klass");
            public static readonly int address =
                Bus.tag("address");
            public static readonly int capacity =
                Bus.tag("capacity");

            public static DataSetDefinition def(string name)
            {
                DataSetDefinition value = Bus.def(name);

                return (value);
            }

            public static int tag(string name)
            {
                int value = Bus.tag(name);
                return (value);
            }
        }

         // Service descriptor
         // The default name is the address name
        private string page = null;

		 // Configuration instance
		 [com.ms.vjsharp.cor.JavaFlags(20)]
		 public readonly Configurator config;

		// Foundation entities
		[com.ms.vjsharp.cor.JavaFlags(20)]
		public readonly ServiceContext context;

		[com.ms.vjsharp.cor.JavaFlags(20)]
		public readonly Bus.Address address;

        // Utility entities
		[com.ms.vjsharp.cor.JavaFlags(20)]
		public readonly Logger logger;

         /// <summary>
         /// Milliseconds a Sender waits before retrying after a failed flush.
         /// </summary>
         [com.ms.vjsharp.cor.JavaFlags(4)]
		 public int reconnectPace = 1000;

		/// <summary>
		/// The subscription is made inside this base constructor, so the service is registered as a
		/// listener before any subclass constructor body has run.
		/// </summary>
		public Service(ServiceContext context, DataSet config)
        {
            this.logger = Logger.getLogger(ObjectImpl.getClass(this));
            this.context = context;
            this.config = new Configurator(config);

            // Get the service address
			this.address = new Bus.Address(context.domain(),
					config.getStringAt(Model.address, 0));

            // Get the service descriptor
            this.page = config.getStringAt(Model.name, 0,
                        this.address.name());

            // Listen for inbound messages
			context.subscribe(this.address, this);
        }

        /// <summary>
        /// The configured name, or the address name when the config has none.
        /// </summary>
        public virtual string name()
        {
            string name = this.page;

            return name;
        }

        public abstract void pending(object sender);


		/// <summary>
		/// Track Sender state.
		/// </summary>
      [com.ms.vjsharp.cor.InnerAttribute]
      [com.ms.vjsharp.cor.JavaFlags(36)]
      [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
      public partial class Sender : Runnable
      {
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private Service owner;
        public Sender(Service service, Bus.Address address)
            : this(service, address, null)
        {
            owner = service;
            if (((object)service) == null)
                ObjectImpl.getClass(((object)service));
        }

        Bus.Address address;
        /// <summary>
        /// Packets waiting to be sent, oldest first; run and reset empty it.
        /// </summary>
        LinkedList respond;
        /// <summary>
        /// Runnable posted after a complete flush; anchor replaces it.
        /// </summary>
        Runnable relay;
        /// <summary>
        /// Guards respond and relay. getMutex exposes it so a caller can make several calls as one
        /// atomic step.
        /// </summary>
        readonly object mutex;


        public Sender(Service service, Bus.Address address, Runnable relay)
        {
            owner = service;
            if (((object)service) == null)
                ObjectImpl.getClass(((object)service));

            this.mutex = new object();
            this.address = address;
            this.relay = relay;

            this.respond = new LinkedList();
        }

        public virtual object getMutex()
        {
            object mutex = this.mutex;

            return mutex;
        }

        public virtual Service.Sender anchor(Runnable relay)
        {
            lock (this.mutex) {
                this.relay = relay;
                return this;
            }
        }

        public virtual Service.Sender send(string target, DataSet message)
        {
            lock (this.mutex)
            {
                // Each message gets a fresh msgid and this sender's address name as its source;
                // the given DataSet itself is stamped and queued.
                string uid = Bus.newUID();

                message.set(Message.msgid, uid);
                message.set(Message.target, target);
                message.set(Packet.source, this.address.name());

                this.respond.addLast(message);

                return this;
            }
        }

        public virtual Service.Sender complete(DataSet message)
        {
            lock (this.mutex)
            {
                // The Complete packet refers to the answered message by that message's msgid.
                DataSet response = new DataSet(Packet.Complete.def);

                response.set(Packet.Complete.refid,
                    message.getStringAt(Message.msgid, 0));
                response.set(Packet.source, this.address.name());

                this.respond.addLast(response);

                return this;
            }
        }

        /// <summary>
        /// Sends the queued packets, in order, through the connection of the service address;
        /// afterwards the anchored relay runs. When the bus can't be reached, it tries again
        /// after the service's reconnect pace.
        /// </summary>
        public virtual void run()
        {
            Runnable next;
            lock (this.mutex)
            {
                try
                {
                    Connection connection = owner.context.connection(this.address);
                    while (!this.respond.isEmpty())
                    {
                        // A packet is removed only after transact returns. If transact throws,
                        // that packet stays at the head and is sent first on the retry, while
                        // packets already sent are not sent again.
                        connection.transact((DataSet)this.respond.getFirst());
                        this.respond.removeFirst();
                    }
                }
                catch (java.lang.Exception e)
                {
                    // On failure the relay is not run; this sender keeps its queue and is posted
                    // again after reconnectPace ms.
                    owner.logger.warn(e);
                    owner.context.post(this, owner.reconnectPace);
                    return;
                }
                // The relay is read under the lock but posted after the lock is released.
                next = this.relay;
            }
            if (next != null)
            {
                owner.context.post(next);
            }
        }

        public virtual Service.Sender reset()
        {
            lock (this.mutex)
            {
                // Drops unsent packets; the anchored relay is kept.
                this.respond.clear();

                return this;
            }
        }
    }
}
}
