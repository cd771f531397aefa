namespace lornevia.toolkit.imaging
{
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;

	/// <summary>
	/// Proxy that sends display-mapping settings for a remote node; each setter only sends a
	/// message and keeps no local state.
	/// </summary>
	[JavaInterfaces("1;lornevia/toolkit/imaging/Topology+PixelTableExporter;")]
	public class PixelValueTransformer:Proxy, Topology.PixelTableExporter
	{
		/// <summary>
		/// Message type codes the server uses to tell a centre/width setting from a piecewise
		/// curve.
		/// </summary>
		private const int PVX_SET = 580;
		private const int PVX_SET_PWL = 582;

		/// <summary>
		/// Factory method for creating a new PixelValueTransform class
		/// </summary>
		/// <param name="connection">Imaging Connection</param>
		/// <returns>An instance of the PixelValueTransform class</returns>
		public static PixelValueTransformer newInstance(ImagingConnection connection)
		{
			return new PixelValueTransformer(connection);
		}

		/// <summary>
		/// Instances of this class are factory produced through the
		/// newInstance method.
		/// </summary>
		[JavaFlags(0)]
		public PixelValueTransformer(Connection connection):base(connection, 109)
		{

		}

		/// <summary>
		/// Maps pixel values around the given centre over the given width; the two values are
		/// packed in that order.
		/// </summary>
		public virtual void set(int center, int width)
		{
			Specific msg = new Specific(this, PVX_SET);
			msg.pack(center).pack(width).send();
		}

		/// <summary>
		/// Replaces the mapping with the piecewise curve held in the given profile.
		/// </summary>
		public virtual void set(lornevia.toolkit.utility.Profile pwl)
		{
			Specific msg = new Specific(this, PVX_SET_PWL);
			msg.pack(pwl).send();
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
			public Specific(PixelValueTransformer __that, int type):base(__that.me(), type)
			{
			}
		}
	}
}
