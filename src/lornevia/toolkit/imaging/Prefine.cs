namespace lornevia.toolkit.imaging
{
    using System.Runtime.CompilerServices;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;
	using java.util;

	/// <summary>
	/// Proxy for a remote node with numbered raster inputs, mirroring each link locally and
	/// reporting changes to the server.
	/// </summary>
	[JavaInterfaces("1;lornevia/toolkit/imaging/Topology+RasterExporter;")]
	public class Prefine:Proxy, Topology.RasterExporter
	{
		private const int PREF_INPUT_NUM = 780;

		/// <summary>
		/// Mapping of rasters generating them
		/// </summary>
		[JavaFlags(0)]
		public Proxy.LinkMap inputs;

		/// <summary>
		/// Factory method for creating a new Prefine class
		/// </summary>
		/// <param name="connection">Imaging Connection</param>
		/// <returns>An instance of the Prefine class</returns>
		public static Prefine newInstance(ImagingConnection connection)
		{
			return new Prefine(connection);
		}

		/// <summary>
		/// Instances of this class are factory produced through the
		/// newInstance method.
		/// </summary>
		[JavaFlags(0)]
		public Prefine(Connection connection):base(connection, 130)
		{
			// Keys are source rasters and values are their input numbers, so one source can feed
			// only one input.
			inputs = new Proxy.LinkMap(this, 1);
		}

		/// <summary>
		/// Linear scan by value; returns null when no source is linked to input i.
		/// </summary>
		public virtual Topology.RasterExporter getRaster(int i)
		{
			Iterator iter = inputs.entrySet().iterator();
			Map.Entry holder;

			while (iter.hasNext())
			{
				holder = (Map.Entry) iter.next();
				if (((java.lang.Integer) holder.getValue()).intValue() == i)
				{
					return (Topology.RasterExporter) holder.getKey();
				}
			}
			return null;
		}

		public virtual void setRaster(int i, Topology.RasterExporter value)
		{
			// Re-linking a source to the input it already has sends nothing, while moving it to
			// another input is refused.
			if (value != null && inputs.containsKey(value))
			{
				int index = ((java.lang.Integer) inputs.get(value)).intValue();
				if (index != i)
				{
					throw new java.lang.IllegalArgumentException("The raster exists in map but has a different index");
				}
			}
			else
			{
				// An input holds one source, so the old link is dropped and reported with flag 0
				// before the new one is added.
				Topology.RasterExporter previous = getRaster(i);
				if (previous != null)
				{
					removeRaster(i);
					connect((Proxy) previous, 0, i);
				}
				if (value != null)
				{
					inputs.put(value, new java.lang.Integer(i));
					// Looked up again from the map, so the message reports the entry actually
					// stored.
					Topology.RasterExporter current = getRaster(i);
					if (current != null)
					{
						connect((Proxy) current, 1, i);
					}
				}
			}
		}

		/// <summary>
		/// Remove a raster associated with a slot number from the inputs map.
		/// </summary>
		/// <param name="i">slot number to remove</param>
		private void removeRaster(int i)
		{
			// Nothing to remove when the input is empty.
			if (!inputs.containsValue(new java.lang.Integer(i)))
			{
				return;
			}

			Iterator iter = inputs.entrySet().iterator();
			Map.Entry holder;
			while (iter.hasNext())
			{
				holder = (Map.Entry) iter.next();
				if (((java.lang.Integer) holder.getValue()).intValue() == i)
				{
					iter.remove();
					// Stops after the first match, since each input number is stored once.
					break;
				}
			}
		}

		private void connect(Proxy rasSrc, int add, int indx)
		{
			Specific msg = new Specific(this, PREF_INPUT_NUM);
			// The source is named by its hash code; the flag is 1 for a new link and 0 for a
			// removed one.
			msg.pack(rasSrc.GetHashCode()).pack(add).pack(indx).send();
		}

		/// <summary>
		/// Defines messages as objects with type-safe name and parameters
		/// </summary>
		[JavaFlags(34)]
		private class Specific:Proxy.Specific
		{
			/// <summary>
			/// Constructs a message of a specific message type
			/// To create a message to an inner class Q of an outer class P, P.this.new Specific(a) will make the constructor a part of P, hence calling super(a) will create an instance of class Q inside an instance of class P
			/// </summary>
			public Specific(Prefine __that, int type):base(__that.me(), type)
			{
			}

		}
	}
}
