using System;
using java.util;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using lornevia.util;
using lornevia.data.model;
//
//  PaletteUtility.java
//
//  Provides a utility class that permits LUT table reuse, so that we
//  can exploit ImagingToolkit RASTER_USER_LUT facility.

namespace lornevia.imaging
{
	public class PaletteUtility
	{
        /// <summary>
        /// Option code under which the registered table name is passed, so a canvas created with
        /// these options uses that LUT.
        /// </summary>
        private const int RAS_TABLE_USE = 29;
		
		private PaletteUtility()
		{
			//  Cannot construct a PaletteUtility, it's an utility class,
			//  which exports only static methods.
		}
		
        //  Adds the LUT-USE look-up table signature to the specified options
        //  collection. This determines the LUT to use based on the contents
        //  of the provided data-node.
        public static void  addOptions(lornevia.toolkit.imaging.ImagingConnection toolkit, DataNode node, Options options)
		{
            //  The LUT itself is registered with the toolkit (once per
            //  connection); the options only receive its name, so that
            //  when something is eventually created using the options,
            //  the newly created canvas will use that LUT.
			options.add(RAS_TABLE_USE, PaletteUtility.Tables.register(toolkit, node));
		}
		
        /// <summary>
        /// After this, the next addOptions on the same connection registers and resends its tables,
        /// with fresh names.
        /// </summary>
        public static void  clear(lornevia.toolkit.imaging.ImagingConnection toolkit)
		{
            //  This method destroys the LUT handler of the connection along
            //  with the LUT's it has registered; a new handler is created
            //  when a LUT is next needed.
            PaletteUtility.Tables.clear(toolkit);
        }

        //  The color component class stores the various table header-codes
        //  required by the canvas WindowControl to select a LUT for display
        //  of a canvas.

        private class Color : IntEnum
		{
			public readonly int descriptor;
			public readonly int data;
			/// <summary>
			/// Each colour carries two attribute tags: the LUT descriptor and the LUT data read
			/// from the node.
			/// </summary>
			public static readonly PaletteUtility.Color Red = new Color("Red", 1017, 1159);
			public static readonly PaletteUtility.Color Green = new Color("Green", 1018, 1160);
			public static readonly PaletteUtility.Color Blue = new Color("Blue", 1019, 1161);
			
			private Color(string name, int descriptor, int data) : base(name, descriptor)
			{
				this.descriptor = descriptor;
				this.data = data;
			}
		}
		
        //  The channel class represents the lookup entries of a single
        //  color component - red, green, or blue.
        private class Channel
		{
			public readonly ShortAttribute descriptor;
            public readonly ShortAttribute data;
			public readonly PaletteUtility.Color color;
			
			public Channel(DataNode node, PaletteUtility.Color color)
			{
                //  The color reference directly reads the data element from
                //  the node, and saves local copies of the attributes reference
                //  by the color RGB identifier.
                this.color = color;
                // Copies are kept so later changes to the node do not alter what this table was
                // registered with.
                descriptor = (ShortAttribute) node.get(color.descriptor).copy();
                this.data = (ShortAttribute) node.get(color.data).copy();
            }
			
            //  This method is used to determine if the channel has any
            //  semblance to the provided node. A channel is identical if
            //  the descriptor and data elements are the same, meaning that
            //  this method compares directly with both of them.
            public virtual bool  compareTo(DataNode node)
			{
				DataAttribute a
                    = node.get(color.descriptor);
				DataAttribute b;
				
				// Both descriptor and data must be equal for the channel to match; either
				// differing forces a new table.
				return descriptor.Equals(a) && data.Equals(b = node.get(color.data));
			}
			
            //  Returns the length of the LUT contained by this channel:
            //  the size of the descriptor plus the size of the data.
            public virtual int length()
			{
				// Used to compute the total length sent with the table: the sum over all three
				// channels.
				return descriptor.size() + data.size();
			}
		}
		
        //  The Table class is the central class to this utility. It
        //  encompasses -all- of the color channels, and provides a
        //  basic comparator so that two nodes can be compared to
        //  see if they offer the same LUT information.
        private class Table
		{
            /// <summary>
            /// Shared across all connections, so names are unique in the process and increase by
            /// one per table, starting at 1.
            /// </summary>
            private static int counter;

            //  The channels array contains each color-component LUT entry.
			public readonly PaletteUtility.Channel[] channels;
            //  The name is taken from a global counter.
			public readonly int name;
			
            //  Determines if the table is equal to the node. If so, then
            //  there's no reason to load a new LUT, since one of our
            //  copies can simply be reused. By avoid sending another LUT,
            //  we're keeping the net output to the canvas to an absolute
            //  minimum.
            public virtual bool  compareTo(DataNode node)
			{
				for (int i = 0; i < channels.Length; i++)
				{
					// A node matches only if all three channels match; the first mismatch ends the
					// search.
					if (!channels[i].compareTo(node))
                        return false;
                }
				return true;
			}
			
            //  Constructs a table reference using the color component data
            //  contained inside of the given data-node.
			public Table(DataNode node)
			{
				PaletteUtility.Channel[] array = new PaletteUtility.Channel[3];
				array[0] = new PaletteUtility.Channel(node, PaletteUtility.Color.Red);
				array[1] = new PaletteUtility.Channel(node, PaletteUtility.Color.Green);
				array[2] = new PaletteUtility.Channel(node, PaletteUtility.Color.Blue);
				channels = array;
				// Pre-increments the shared counter: the first table is named 1, the second 2, and
				// so on.
				name = counter = counter + 1;
			}
		}
		
        //  The PaletteRaster class functions only to send the LUTs to the
        //  canvas that will be using the table. It's responsible for that
        //  single function, and doesn't add any value beyond that (which
        //  might be erroneously determined for its name).
		private sealed class PaletteRaster : lornevia.toolkit.imaging.Raster
		{
			public PaletteRaster(lornevia.toolkit.Connection connection) : base(connection)
			{
			}
			
			private const int RAS_SET_INFO = 298;
            
            //  Converts the attribute to an array of short-int's, trimmed
            //  to the size of the attribute.
            private static short[] toArray(ShortAttribute attr)
			{
				short[] array = (short[]) attr.getInnerArray();
				// The inner array may be larger than the attribute's size; only the first size()
				// entries are sent.
				if (array.Length > attr.size())
				{
					short[] array2 = new short[attr.size()];
					Array.Copy(array, 0, array2, 0, array2.Length);
					array = array2;
				}
				return array;
			}
			
            //  This is the only method that can actually send the LUT to the
            //  canvas, so that it can be used for future canvas's. Once sent,
            //  the palette will be associated with the name of the table.
            public void  register(PaletteUtility.Table table)
			{
                //  This packet type is used to transmit the LUT information
                //  to the canvas for later use: the table's name and total
                //  length, followed by the descriptor and data of each channel.
				Proxy.Specific proxy = new Proxy.Specific(this, RAS_SET_INFO);
				RasterOptions rasterOptions = new RasterOptions();
				// Option 26 carries the table name and option 28 the total length; the six arrays
				// follow in red, green, blue order, descriptor before data.
				rasterOptions.add(26, table.name);
				rasterOptions.add(28, table.channels[0].length() + table.channels[1].length() + table.channels[2].length());
				proxy.pack(rasterOptions);
				proxy.pack(PaletteUtility.PaletteRaster.toArray(table.channels[0].descriptor));
                proxy.pack(PaletteUtility.PaletteRaster.toArray(table.channels[0].data));
                proxy.pack(PaletteUtility.PaletteRaster.toArray(table.channels[1].descriptor));
				proxy.pack(PaletteUtility.PaletteRaster.toArray(table.channels[1].data));
                proxy.pack(PaletteUtility.PaletteRaster.toArray(table.channels[2].descriptor));
                proxy.pack(PaletteUtility.PaletteRaster.toArray(table.channels[2].data));

                proxy.send();
            }
		}
		
        //  The Tables class handles submission of LUT tables to the canvas.
        //  Whenever a node needs to load a LUT that hasn't been sent yet,
        //  it is sent down to imaging-toolkit for it to save and use to
        //  apply to the canvas.
        //
        //  To support this, each connection has a PaletteRaster that can transmit
        //  these LUT packets, kept together with the tables already sent in the
        //  association of the connection.
        private sealed class Tables
        {
            /// <summary>
            /// Tables are held in the connection's association under Identity, so each connection
            /// has its own list and raster.
            /// </summary>
            private static readonly Association.Factory Factory = new PaletteUtility.Tables.TablesFactory();
            private const string Identity = "..oereserved.PaletteUtility.Tables";
            private readonly ArrayList tables;
            private readonly PaletteUtility.PaletteRaster manager;

            public class TablesFactory : Association.Factory
            {
                public virtual System.Object newInstance(System.String key, System.Object arg)
                {
                    PaletteUtility.Tables result;

                    result = new PaletteUtility.Tables((lornevia.toolkit.imaging.ImagingConnection)arg);
                    return (System.Object)result;
                }
            }


            #region Instance constructors

            private Tables(lornevia.toolkit.imaging.ImagingConnection connection)
            {
                tables = new ArrayList();
                manager = new PaletteUtility.PaletteRaster(connection);
            }


            #endregion

            #region Public instance methods

            /// <summary>
            /// Linear search over tables already sent on this connection; a match is reused without
            /// sending anything.
            /// </summary>
            public PaletteUtility.Table register(DataNode node)
            {
                Iterator enumerator = tables.iterator();
                while (enumerator.hasNext())
                {
                    PaletteUtility.Table table = (PaletteUtility.Table) enumerator.next();
                    if (table.compareTo(node))
                        return table;
                }

                PaletteUtility.Table ret = new PaletteUtility.Table(node);
                // The table is sent before it is added, so a failed send leaves it out of the
                // reuse list.
                manager.register(ret);
                tables.add(ret);
                return ret;
            }

            #endregion

            #region Public static methods

            public static int register(lornevia.toolkit.imaging.ImagingConnection connection, DataNode node)
            {
                PaletteUtility.Tables tables = (PaletteUtility.Tables) connection.getAssociation().get(Identity, Factory, connection);
                return tables.register(node).name;
            }

            public static void clear(lornevia.toolkit.imaging.ImagingConnection connection)
            {
                Association association = connection.getAssociation();
                // Locked on the association so the lookup, dispose and removal happen together for
                // this connection.
                lock (association)
                {
                    if (association.containsKey(Identity))
                    {
                        PaletteUtility.Tables tables = (PaletteUtility.Tables) association.get(Identity);
                        // Disposing the raster along with removing the entry keeps a cleared
                        // connection from holding on to it.
                        tables.manager.dispose();
                        association.remove(Identity);
                    }
                }
            }
            #endregion
        }
    }
}
