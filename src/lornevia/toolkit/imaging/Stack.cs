/*
 * Keeps an ordered map of raster inputs and their 3D offsets for a stack proxy, and reports each
 * change to the native side as SS_CONNECT messages. Additions go into one shared add message, the
 * envelope, which collects entries until the connection's postmaster runs it. Several addInput
 * calls in a row can therefore leave as a single message. Removals and clears first flush that
 * pending message through purge, then build and run their own drop message at once. That order
 * makes the native side receive adds before any drop that follows them.
 */
using java.io;
using java.lang;
using lornevia.toolkit.utility;
using lornevia.toolkit.imaging;

namespace lornevia.toolkit.imaging
{
    using Exporter = Topology.Exporter;
    using RasterExporter = Topology.RasterExporter;

	// * ************************************ *

	/// <summary>
	/// <para>imports any number of rasters as slices and exports the resulting raster stack </para>
	/// </summary>
    public sealed class Stack : Proxy, Topology.StackExporter
	{
		/// <summary>
		/// Input exporters mapped to their offset vectors; the index order of this map is what
		/// getInput, getOffset and clearInput walk.
		/// </summary>
		private readonly Proxy.LinkMap inputs;
		/// <summary>
		/// The one reusable add message: pack appends entries to it, and run sends it and resets
		/// it, so a single post can carry many inputs.
		/// </summary>
		private readonly Stack.SsConnect envelope;
        private const int SS_CONNECT = 680;
        private const int ofs_num = 4;
        /// <summary>
        /// Bytes after the header taken by the add flag and the entry count, both packed in inner()
        /// before any entry.
        /// </summary>
        private const int sz_ssInput = 8;
        /// <summary>
        /// Bytes per entry as packed in pack(): the handle plus three floats. With two entries the
        /// message is 16 + 8 + 32 = 56 bytes, and num() gives (56 - 16 - 8) / 16 = 2.
        /// </summary>
        private const int sz_ssEach = 16;
		/// <summary>
		/// When this is false, send() runs the message on the calling thread instead of handing it
		/// to the postmaster.
		/// </summary>
		private static readonly bool enablePosting = true;
	
		// construction
	
		public static Stack newInstance(ImagingConnection connection)
		{
			return new Stack (connection);
		} // ()
		
		public Stack( Connection connection) : base (connection, 123)
		{
			this.inputs = new Proxy.LinkMap(this, 1);
			this.envelope = new Stack.SsConnect(this, true);
		} // ( Connection )
		
		public static void configure( Configurator cfg)
		{
			cfg.putItem("Ss.Delay", "0");
		} // ( Configurator )

        public override void purge()
		{
			// Sends any add entries still queued in the envelope right away; with nothing queued,
			// run returns without sending.
			this.envelope.run();
		}

		// * **************** *
		// input selectors
		
		public void addInput( Topology.RasterExporter input, Vector v)
		{
			// The map is updated before the message goes out. send only posts the envelope once
			// until it runs, so later adds join that same pending message.
			this.inputs.put(input,v);
			this.envelope.pack((Proxy) input,v).send();
		} // ( Topology.RasterExporter, Vector )
		
		public void addInput( Topology.RasterExporter input)
		{
			this.addInput(input, Vector.Zero);
		} // ( Topology.RasterExporter )
		
		public void removeInput( Topology.RasterExporter input)
		{
			// Flushes pending adds first, so the native side cannot receive this drop before the
			// add it undoes.
			this.purge();
			// The drop is run directly rather than posted, and it carries a zero offset whatever
			// offset the input was added with.
			new Stack.SsConnect(this, false).pack((Proxy) input, Vector.Zero).run();
			this.inputs.remove(input);
		} // ( Topology.RasterExporter )
		
		public void clearInput()
		{
			this.purge();
			Stack.SsConnect drop = new Stack.SsConnect(this, false);
			for (int i = 0; i < this.getInputCount(); i++)
			{
				if (this.getInput(i) != null)
					drop.pack((Proxy) this.getInput(i), this.getOffset(i));
			}
			// If no input was packed, inner() was never reached, so run finds no message and
			// nothing is sent.
			drop.run();
			// Local entries are cleared only after the drop message has gone out.
			this.inputs.clear();
		} // ()
		
		public bool containsInput( Topology.RasterExporter ras)
		{
			return this.inputs.containsKey(ras);
		} // ( Topology.RasterExporter )
		
		public int getInputCount()
		{
			return this.inputs.size();
		} // ()
		
		public Vector getOffset( int index)
		{
			return (Vector) this.inputs.getValueAt(index);
		} // ( int )
		
		public Topology.RasterExporter getInput( int index)
		{
			return (Topology.RasterExporter) this.inputs.getKeyAt(index);
		} // ( int )
		
		public Raster[] getInputs()
		{
			int num = this.getInputCount();
			Raster[] r0 = new Raster[num];
			// The array is sized to the map count, so toArray fills it with the keys in map order.
			return (Raster[]) this.inputs.keySet().toArray(r0);
		} // ()
		
		// * **************** *
		// extended routines for packing data values
		
		private class Specific : Proxy.Specific
		{
			/// <summary>
			/// Header length in bytes, which num() subtracts before counting entries.
			/// </summary>
			public const int head = 16;
			private readonly Stack outer;

			public Specific( Stack outer, int type) : base (outer.me(), type)
			{
				this.outer = outer;
            } // ( Stack, int )
		} // class Specific
		
		// * **************** *
		// implementation for posting a single SS_CONNECT message
		
		public class SsConnect : Runnable
		{
			private readonly object mutex;
			private readonly bool add;
			/// <summary>
			/// Set when the envelope is handed to the postmaster and cleared by run, so repeated
			/// send calls before the post runs queue it only once.
			/// </summary>
			private bool posted;
			private Stack.Specific message;
			private readonly Stack outer;

			public SsConnect( Stack outer, bool add)
			{
				this.outer = outer;
                this.mutex = new object();
				this.posted = false;
				this.add = add;
			} // ( Stack, bool )
			
			private Stack.Specific inner()
			{
                if (this.message == null)
                {
                    // Created lazily on the first pack: the add flag, then a zero count that run
                    // later overwrites with the real entry count.
                    this.message = (Stack.Specific) new Stack.Specific(this.outer, SS_CONNECT).pack(this.add).pack(0);
                }
				return this.message;
			} // ()
			
			public virtual Stack.SsConnect pack( Proxy input, Vector v)
			{
                // Shares the mutex with run, so an entry lands either in the message being sent or
                // in a fresh one, never in between.
                lock (this.mutex)
                {
                    // Only the first field goes through inner(); the rest can use message directly
                    // because inner() has just set it.
                    this.inner().pack(input.handle);
				    this.message.pack((float) v.x());
				    this.message.pack((float) v.y());
				    this.message.pack((float) v.z());
				    return this;   
                }
			} // ( Proxy, Vector )
			
			private int num()
			{
				int length = this.message.length();
				length -= Stack.Specific.head;
				length -= sz_ssInput;
				return length / sz_ssEach;
			} // ()
			
			public virtual void run()
			{
                lock (this.mutex)
                {
				    if (this.message == null)
				    {
				    	return;
				    }
				    int num = this.num();
				    // Offset 20 is the count field after the 16-byte header and the add flag;
				    // writing there replaces the zero packed by inner().
				    this.message.poke(20, num);
                    this.message.send();
				    // Clearing the message lets the next pack start a fresh one, and clearing
				    // posted lets the next send post again.
				    this.message = null;
				    this.posted = false;
                }
			} // ()
			
			public virtual void send()
			{
                if (Stack.enablePosting)
                {
                    if (this.posted)
                    {
                        return;
                    }
                    this.posted = true;
                    this.outer.connection.postmaster.post(this);
                }
                else
                {
                    this.run();
                }
			} // ()
			
		} // class SsConnect
    } // Stack
}
