/*
 * Streams an image's bulk data into a memory sink as the pieces behind it arrive through a shared
 * cache. When the sink asks for data, required records it and the Consumer either exports the
 * raster at once, if the cached State is complete and nonempty, or asks the cache to promote the
 * host so more data is fetched. Exports run one at a time: Consumer.engaged blocks new ones until
 * the Lander disposes the mapping, clears the flag and calls update again. Later calls to update,
 * while the sink is live, continue the export as the State grows.
 */
namespace lornevia.net.client
{
	using java.lang;
	using System = global::System;
	using java.util;
	
    using com.ms.vjsharp.lang;
	
	using lornevia.data;
	using lornevia.data.model;
    using lornevia.imaging;
	using lornevia.net.util.codecs;
	using lornevia.toolkit;
using lornevia.toolkit.imaging;
	using lornevia.util;

	public partial class TransientBulk:EncodedBulk,MemoryBulk.Supplier
	{
        private readonly Consumer consumer;
		/// <summary>
		/// True from required until disposed; while false, update does nothing, so a disposed sink
		/// is not exported to.
		/// </summary>
		private volatile bool engaged;

		public TransientBulk(Cache cache)
		{
			if (cache == null)throw new NullPointerException();

            this.consumer = new Consumer(cache);
		}
		
		public virtual System.String getTransferSyntax()
		{
			return "0.0.0.0.0.0.0";
		}
		
		public virtual bool required(MemoryBulk sink, DataSet host, DataSet options)
		{
			// The sink must be set before provide, because the Consumer reaches the host and
			// raster through it.
			this.engaged = true;
            this.consumer.sink = sink;
			
            this.consumer.provide();
			return true;
		}
		
		public virtual void  failure(MemoryBulk source, DataSet host)
		{
		}
		
		public virtual void  disposed(MemoryBulk source, DataSet host)
		{
			this.engaged = false;
		}

        public virtual Cache cache()
        {
            return this.consumer.cache;
        }

        /// <summary>
        /// Called from outside when the cached data may have grown; forwarded only while a sink is
        /// live.
        /// </summary>
        public virtual void update()
		{
			if ((this.engaged))
			{
                this.consumer.update();
			}
		}
		
		/// <summary>
		/// Cached data for one cipher; the cipher must be non-null because the cache files each
		/// State under it.
		/// </summary>
		public abstract class State : lornevia.net.util.codecs.EncodedImage
        {
            private readonly System.String cipher1;
            public State(System.String cipher)
            {
                if (cipher == null)
                    throw new NullPointerException();
                this.cipher1 = cipher;
            }
            public System.String cipher()
            {
                return cipher1;
            }
            public override System.String ToString()
            {
                // The cipher is shown URI-decoded after the base text.
                return new StringBuffer(base.ToString()).append("] ").append(UriQueryCodec.decode(this.cipher())).ToString();
            }
        }

		/// <summary>
		/// get returns the State for a host and promote asks for its missing pieces; the Consumer
		/// uses execute after a successful export and post for the Lander after a failed one.
		/// </summary>
		public interface Cache
		{
			bool contains(DataSet host);
			
			State get(DataSet host);
			void promote(DataSet host);
			
			void post(Runnable task);
            void execute(Runnable task);
		}

		/// <summary>
		/// newState builds the State for a cipher; provide receives the Requestor from which
		/// pending states are taken and to which finished ones are handed.
		/// </summary>
		public interface Provider
		{
			State newState(System.String cipher);
			
			void provide(Requestor requestor);
		}
		
		public interface Requestor
        {
            State pending();
            void consume(State state);
		}

        private partial class Consumer : Runnable, Proxy.Listener
        {
            /// <summary>
            /// Guards state, progress, mapping and engaged, and is shared with the Lander.
            /// </summary>
            private readonly System.Object monitor;
            public readonly Cache cache;
            public MemoryBulk sink;
            /// <summary>
            /// The State last exported from; progress is reset to 0 when the cache hands back a
            /// different State object.
            /// </summary>
            private State state;
            private int progress;
            /// <summary>
            /// True from the start of an export until the Lander runs, so only one export is
            /// outstanding at a time.
            /// </summary>
            private volatile bool engaged;
            private RasterOptions rasterOptions;
            private Mapping mapping;
            private readonly Runnable lander;

            public Consumer(Cache cache)
            {
                this.monitor = new object();
                this.lander = new Lander(this);
                this.cache = cache;
            }

            public virtual void provide()
            {
                object monitor = this.monitor;
                lock (monitor)
                {
                    TransientBulk.State state = this.cache.get(this.host());
                    if (state != null)
                    {
                        // Only a State with pieces and none missing is exported now; an empty or
                        // incomplete one is promoted, and export follows through a later update.
                        if (state.count() != 0 && !state.incomplete())
                        {
                            this.update();
                        }
                        else
                        {
                            this.cache.promote(this.host());
                        }
                    }
                    else
                    {
                        this.cache.promote(this.host());
                    }
                }
            }

            public virtual void update()
            {
                object monitor = this.monitor;
                lock (monitor)
                {
                    if (this.engaged)
                    {
                        return;
                    }
                    TransientBulk.State state = this.cache.get(this.host());
                    if (state == null)
                    {
                        return;
                    }
                    // Reference comparison: after an eviction the cache creates a new State for
                    // the same host, so options and progress are rebuilt for it.
                    if (this.state != state)
                    {
                        this.rasterOptions = this.options();
                        this.state = state;
                        this.progress = 0;
                    }
                    long num = this.state.count();
                    // For example, with count 3 and progress 3 there is nothing left to export.
                    if (num == 0 || this.progress == num)
                    {
                        return;
                    }
                    // Export starts only once the next piece lies within available data; with
                    // offset(progress) 4096 and available 2048, nothing happens until a later
                    // update sees more.
                    if (this.state.offset(this.progress) <= this.state.available())
                    {
                        this.engaged = true;
                        // The Consumer is the listener, so the reply arrives in occurred.
                        this.raster().export(this, 
                            null, 
                            this.rasterOptions, 
                            Memory.Access.WriteOnce);
                    }
                }
            }

            public virtual void occurred(Proxy.Message message)
            {
                Raster.ExportReply exportReply = (Raster.ExportReply)message;

                if (exportReply.status != Raster.ExportReply.Status.Okay)
                {
                    error(exportReply);
                }
                else
                {                    
                    // On success the reply's mapping is passed on to be written out.
                    transfer(exportReply.createMapping());
                }
            }

            public virtual void transfer(Mapping mapping)
            {
                this.mapping = mapping;
                // The mapping is kept on the Consumer and the Consumer itself is queued on the
                // cache's executor to use it.
                cache.execute(this);
            }

            public virtual void error(Raster.ExportReply reply)
            {
                this.logger().error(reply.status);
                // A failed export has no mapping, but the Lander still runs so engaged is cleared
                // and update can try again.
                this.cache.post(this.lander);
            }

            private ImagingAspect aspect()
            {
                // Valid only after required has set the sink.
                return (ImagingAspect)this.sink;
            }

            private DataSet host()
            {
                return this.aspect().host();
            }
            private Raster raster()
            {
                return (Raster)this.aspect().get(1074598148);
            }

            private RasterOptions options()
            {
                // Built from the raster and host with multi-load mode turned off; computed once
                // per new State, not on every export.
                return new ImageMarshaller
                    (
                    raster(),
                    host()
                    ).options("0.0.0.0.0.0.0").replaceMultiLoadMode(false);
            }

            private Logger logger()
            {
                return Logger.getLogger(Class.FromType(typeof(TransientBulk)));
            }

            public class Lander : java.lang.Runnable
            {
                private readonly Consumer owner;

                public virtual void run()
                {
                    object monitor = owner.monitor;
                    lock (monitor)
                    {
                        // The mapping is null when the export failed.
                        if (owner.mapping != null)
                        {
                            owner.mapping.dispose();
                        }
                        owner.mapping = null;
                        owner.engaged = false;
                    }
                    // Runs after the lock is released; with engaged now false, update may start
                    // the next export.
                    owner.update();
                }
                public Lander(Consumer instance)
                {
                    owner = instance;
                }
            }
        }
	}
}
