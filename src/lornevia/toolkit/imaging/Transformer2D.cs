/*
 * Client-side proxy for a 2D transform object of server type 108 that keeps the full transform
 * locally and resends all of it on each change. Every setter, and Reset, writes its fields and
 * then calls Set. Set packs orientation, zoom, shift, rotation and a 3x3 matrix into one TX2_SET
 * request, so the server always receives the whole state, never a single field.
 */
using System.ComponentModel;
namespace lornevia.toolkit.imaging
{
	public sealed class Transformer2D:Proxy, Topology.Transform2Exporter
	{
		public static Transformer2D newInstance(ImagingConnection connection)
		{
			return new Transformer2D(connection);
		}

		public lornevia.toolkit.utility.Orientation orientation;

		public double xzoom;

		public double yzoom;

		public double xshift;

		public double yshift;

		public double rotation;

		/// <summary>
		/// The nine matrix entries, row by row, start at zero and are packed after rotation in
		/// every Set.
		/// </summary>
		public double m00;

		public double m01;

		public double m02;

		public double m10;

		public double m11;

		public double m12;

		public double m20;

		public double m21;

		public double m22;

		private const int TX2_SET = 550;

		private const int TX2_SET_PARMS = 0;
		
		/// <summary>
		/// The constructor only initialises fields; nothing is sent until a setter or Reset runs.
		/// </summary>
		public Transformer2D(Connection connection):base(connection, 108)
		{
			orientation = lornevia.toolkit.utility.Orientation.Identity;
			this.xzoom = 1.0;
			this.yzoom = 1.0;
			this.xshift = 0.0;
			this.yshift = 0.0;
			this.rotation = 0.0;
			this.m00 = 0;
			this.m01 = 0;
			this.m02 = 0;
			this.m10 = 0;
			this.m11 = 0;
			this.m12 = 0;
			this.m20 = 0;
			this.m21 = 0;
			this.m22 = 0;
		}

		private void  Set()
		{
			// The order of the pack calls is the layout of the request, with TX2_SET_PARMS as its
			// first value.
			new Transformer2D.Specific(this, TX2_SET).pack(TX2_SET_PARMS).pack(orientation.value).pack(xzoom).pack(yzoom).pack(xshift).pack(yshift).pack(rotation).pack(m00).pack(m01).pack(m02).pack(m10).pack(m11).pack(m12).pack(m20).pack(m21).pack(m22).send();
		}

		public void  Reset()
		{
			Transformer2D p = this;
			orientation = lornevia.toolkit.utility.Orientation.Identity;
			// Reset restores orientation, zoom, shift and rotation but leaves the m entries as
			// they are before sending.
			this.xzoom = this.yzoom = 1.0;
			this.xshift = this.yshift = rotation = 0.0;
			p.Set();
		}

		public void setOrientation(lornevia.toolkit.utility.Orientation orientation)
		{
			Transformer2D p = this;
			this.orientation = orientation;
			p.Set();
		}

		public lornevia.toolkit.utility.Orientation getOrientation()
		{
			return this.orientation;
		}

		public void setZoom(double zoom)
		{
			Transformer2D p = this;
			xzoom = zoom;
			yzoom = zoom;
			p.Set();
		}

		/// <summary>
		/// Returns only xzoom. After setZoom(2) then setYZoom(3), getZoom still gives 2 while
		/// getYZoom gives 3.
		/// </summary>
		public double getZoom()
		{
			return this.xzoom;
		}

		public void setXZoom(double xzoom)
		{
			Transformer2D p = this;
			this.xzoom = xzoom;
			p.Set();
		}

		public double getXZoom()
		{
			return this.xzoom;
		}

		public void setYZoom(double yzoom)
		{
			Transformer2D p = this;
			this.yzoom = yzoom;
			p.Set();
		}

		public double getYZoom()
		{
			return this.yzoom;
		}

		public void setXShift(double xshift)
		{
			Transformer2D p = this;
			this.xshift = xshift;
			p.Set();
		}

		public double getXShift()
		{
			return this.xshift;
		}

		public void setYShift(double yshift)
		{
			Transformer2D p = this;
			this.yshift = yshift;
			p.Set();
		}

		public double getYShift()
		{
			return this.yshift;
		}

		public void setRotation(double rotation)
		{
			Transformer2D p = this;
			this.rotation = rotation;
			p.Set();
		}

		public double getRotation()
		{
			return this.rotation;
		}

		private class Specific:Proxy.Specific
		{
			[EditorBrowsableAttribute(EditorBrowsableState.Never)]
			private Transformer2D owner;
			public Specific(Transformer2D owner, int type):base(owner.me(), type)
			{
			    this.owner = owner;
			}

		}
	}
}
