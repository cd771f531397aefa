/*
 * Holds the six bounds of a viewing frustum (left, right, top, bottom, near and far planes) as
 * doubles nested in the projector, with get/set pairs for each. Instances can take values from
 * another frustum through copy, or be serialized by pack, which writes the six values into a
 * projector message in a fixed order. The default constructor sets both horizontal and vertical
 * bounds to ±1.428, near to 1.0 and far to the outer class's DEFAULT_FAR.
 */
using System;

namespace lornevia.toolkit.imaging
{
	
	public sealed partial class PerspectiveProjector : Proxy, Topology.RasterExporter
	{
		public sealed class Frustum
		{
			private double left;
			private double right;
			private double top;
			private double bottom;
			private double near;
			private double far;
			
			public Frustum()
			{
				left = - 1.428;
				right = 1.428;
				top = - 1.428;
				bottom = 1.428;
				near = 1.0;
				far = DEFAULT_FAR;
			}
			
			/// <summary>
			/// Parameters arrive as top, left, bottom, right, near, far, an order different from
			/// the field and pack order, so callers must match this signature; any value given here
			/// replaces the default.
			/// </summary>
			public Frustum(double top, double left, double bottom, double right, double near, double far)
			{
				this.left = - 1.428;
				this.right = 1.428;
				this.top = - 1.428;
				this.bottom = 1.428;
				this.near = 1.0;
				this.far = DEFAULT_FAR;
				this.top = top;
				this.left = left;
				this.bottom = bottom;
				this.right = right;
				this.near = near;
				this.far = far;
			}
			
			public void  setLeft(double value)
			{
				left = value;
			}
			
			
			public double getLeft()
			{
				return left;
			}
			
			public void  setRight(double value)
			{
				right = value;
			}
			
			public double getRight()
			{
				return right;
			}
			
			public void  setTop(double value)
			{
				top = value;
			}
			
			public double getTop()
			{
				return top;
			}
			
			public void  setBottom(double value)
			{
				bottom = value;
			}
			
			public double getBottom()
			{
				return bottom;
			}
			
			public void  setNear(double value)
			{
				near = value;
			}
			
			public double getNear()
			{
				return near;
			}
			
			public void  setFar(double value)
			{
				far = value;
			}
			
			public double getFar()
			{
				return far;
			}
			
			/// <summary>
			/// Reads all six bounds through the other frustum's getters, so later changes to either
			/// object do not affect the other.
			/// </summary>
			public void  copy(lornevia.toolkit.imaging.PerspectiveProjector.Frustum toCopy)
			{
				left = toCopy.getLeft();
				right = toCopy.getRight();
				top = toCopy.getTop();
				bottom = toCopy.getBottom();
				near = toCopy.getNear();
				far = toCopy.getFar();
			}
			
			/// <summary>
			/// A reader of this message must unpack in the same order: left, right, top, bottom,
			/// near, far; the passed message is returned so calls can be chained.
			/// </summary>
			internal lornevia.toolkit.imaging.PerspectiveProjector.Specific pack(lornevia.toolkit.imaging.PerspectiveProjector.Specific message)
			{
				message.pack(left);
				message.pack(right);
				message.pack(top);
				message.pack(bottom);
				message.pack(near);
				message.pack(far);
				return message;
			}
			
			
			/// <summary> create a clone of the current object.</summary>
			public System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone((System.Object) this);
				// Every field is a double, so this shallow copy shares no state with the original.
				return base.MemberwiseClone();
			}
			
			
			/// <summary> create a representation of the Frustum.</summary>
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString((System.Object) this);
			}
		}
	}
}
