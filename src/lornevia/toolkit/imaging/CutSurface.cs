/*
 * Drives a remote cutting-plane surface through a Proxy of type 124. Each setter stores its value
 * locally where a getter exists, then sends one Specific message to the connection. setPlanar,
 * setExtruded and setPolar all pass through setShape. setShape packs a shape code, four numbers
 * and a byte blob into one message, and fills in its length headers after packing. The transformer
 * is attached as an input link instead of a message, and every getter returns a stored field
 * without querying the connection.
 */
using System;

namespace lornevia.toolkit.imaging
{
	
	using com.ms.vjsharp;
	using lornevia.toolkit.utility;
	using java.util;
	
	/// <summary>  Use a cutting plane to define a surface in Cartesian space.
	/// 
	/// </summary>
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/imaging/Topology+CutSurfaceExporter;")]
	public class CutSurface : Proxy, Topology.CutSurfaceExporter
	{
		/// <summary>
		/// Holds the current transformer input so that setTransformer can pass the previous one to
		/// setInput when replacing it.
		/// </summary>
		private Topology.Transform3Exporter tx3;
		
		private const int CS_SET_SURFACE = 675;
		
		/// <summary>
		/// An empty particulars blob, used by the planar and polar shapes, which carry no extra
		/// data.
		/// </summary>
		private sbyte[] NIL;
		
		// thickness
		private double thickness;
		private const int CS_THICKNESS = 670;
		
		// zoom
		private double zoom;
		private const int CS_SET_ZOOM = 671;
		
		public static CutSurface newInstance(ImagingConnection connection)
		{
			return new CutSurface(connection);
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public CutSurface(Connection connection) : base(connection, 124)
		{
			this.tx3 = null;
			NIL = new sbyte[0];
			// These are what getThickness and getZoom return until a setter runs; nothing is sent
			// to the connection here.
			this.thickness = 0.0;
			this.zoom = 1.0;
		}
		
		public virtual Topology.Transform3Exporter getTransformer()
		{
			return this.tx3;
		}
		
		public virtual void  setTransformer(Topology.Transform3Exporter tx3)
		{
			// The old field value must be read before it is overwritten, so that setInput receives
			// both the previous and the new proxy for slot 5.
			setInput((Proxy) this.tx3, (Proxy) tx3, 5);
			this.tx3 = tx3;
		}
		
		public virtual void  setPlanar(double width, double height, double horizontal, double vertical)
		{
			CutSurface surf = this;
			surf.setShape(Shape.Planar, width, height, horizontal, vertical, NIL);
		}
		
		public virtual void  setExtruded(double length, Spline3D extrusion)
		{
			CutSurface surf = this;
			// Only length carries meaning for an extrusion; the other three numeric slots are sent
			// as zero and the spline travels as its packed bytes.
			surf.setShape(Shape.Extruded, length, 0.0, 0.0, 0.0, extrusion.pack());
		}
		
		public virtual void  setPolar(double radial, double angular, double horizontal, double vertical)
		{
			CutSurface surf = this;
			// A negative value throws IllegalArgumentException; zero passes the check.
			if (radial < 0.0)
			{
				throw new java.lang.IllegalArgumentException("radial must be positive");
			}
			else if (angular < 0.0)
			{
				throw new java.lang.IllegalArgumentException("angular must be positive");
			}
			else
			{
				surf.setShape(Shape.Polar, radial, angular, horizontal, vertical, NIL);
				return ;
			}
		}
		
		private void  setShape(Shape shape, double width, double height, double horizontal, double vertical, sbyte[] particulars)
		{
			Specific specific = new Specific(this, CS_SET_SURFACE);
			// Two pairs of ints are reserved as placeholders, and i and j record where each pair
			// starts so they can be filled once the payload size is known.
			int i = specific.length();
			specific.pack((int) (0));
			specific.pack((int) (0));
			int j = specific.length();
			specific.pack((int) (0));
			specific.pack((int) (0));
			int k = specific.length();
			specific.pack(shape.value);
			specific.packFloat(width);
			specific.packFloat(height);
			specific.packFloat(horizontal);
			specific.packFloat(vertical);
			specific.pack(particulars);
			// l covers everything packed from the shape code through the particulars; it is
			// written into the first word of both reserved pairs, while the second word of each
			// pair stays zero.
			int l = specific.length() - k;
			specific.putInt(i, l);
			specific.putInt(j, l);
			specific.send();
		}
		
		public virtual void  setThickness(double thickness)
		{
			this.thickness = thickness;
			new Specific(this, CS_THICKNESS).pack(thickness).send();
		}
		
		public virtual double getThickness()
		{
			return this.thickness;
		}
		
		public virtual void  setZoom(double zoom)
		{
			this.zoom = zoom;
			// The value is narrowed to float before packing, so the stored zoom can be more exact
			// than what the connection receives.
			new Specific(this, CS_SET_ZOOM).pack((float) zoom).send();
		}
		
		public virtual double getZoom()
		{
			return this.zoom;
		}
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		private class Specific:Proxy.Specific
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private CutSurface enclosing;
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public Specific(CutSurface enclosing_instance, int type):base(enclosing_instance.me(), type)
			{
				this.enclosing = enclosing_instance;
				if ((System.Object) enclosing_instance == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass((object) enclosing_instance);
			}
			
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public virtual void  packFloat(double value)
			{
				// Narrowing to float loses precision for values that a float cannot represent
				// exactly.
				pack((float) value);
			}
		}
		
		/// <summary>Surface shape.
		/// 
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(58)]
		private sealed class Shape:Ordinal
		{
			/// <summary>
			/// This must be declared before the Shape instances, because static initializers run in
			/// textual order and each constructor registers itself into this vector.
			/// </summary>
			private static readonly java.util.Vector ordinals = new java.util.Vector();
			
			public static readonly Shape Planar = new Shape("Planar", 0);
			
			public static readonly Shape Polar = new Shape("Polar", 1);

			public static readonly Shape Extruded = new Shape("Extruded", 2);
			
			private Shape(System.String name, int value):base(name, value, ordinals)
			{
			}
			
			/// <summary>Look up a descriptor given an integer value. </summary>
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public static Shape lookup(int value)
			{
				// Looks up the same integer that setShape packs as the shape code.
				return (Shape) Ordinal.lookup(value, ordinals);
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public override System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
				return base.MemberwiseClone();
			}
		}
	}
	
	
}
