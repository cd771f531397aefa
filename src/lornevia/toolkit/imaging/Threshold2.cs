/*
 * Client-side proxy for a thresholding object of server type 129. It links a raster input and a
 * pixel-table profile by handle, and forwards a delta priority setting. It also turns finish
 * messages and three server error codes into typed objects. Setters change local state first and
 * then send, so getters answer from the local copy without asking the server.
 */
using System.ComponentModel;
namespace lornevia.toolkit.imaging
{
	public sealed class Threshold2:Proxy, Topology.BinaryExporter
	{
		public static Threshold2 newInstance(ImagingConnection connection)
		{
			return new Threshold2(connection);
		}

		/// <summary>
		/// Server handle of the raster source. setInput replaces it with the handle the base
		/// returns for slot 1, and getInput maps it back to a proxy.
		/// </summary>
		public int input;

		/// <summary>
		/// Handle of the pixel table, kept in the same way as input but for slot 4.
		/// </summary>
		public int profile;

		const int THRESH2_DELTA_PRIORITY = 860;

		public int delta;

		const int PRE_THRESH2_FINISH = 71;

		public Threshold2(Connection connection):base(connection, 129)
		{
			delta = 0;
		}

		public override int getType()
		{
			return 129;
		}

		public override Proxy.Event constructEvent(int type, ReadBuffer message)
		{
			switch (type)
			{
				
				// Only finish messages become events; any other type yields null.
				case PRE_THRESH2_FINISH: 
					{
						return new Threshold2.FinishEvent(this, message);
					}
				
				default: 
					{
						return null;
					}
				
			}
		}

		public void setInput(Topology.RasterExporter input)
		{
			this.input = setInput(this.input, (Proxy) input, 1);
		}

		public Topology.RasterExporter getInput()
		{
			return (Topology.RasterExporter) fromHandle(this.input);
		}

		public void setProfile(Topology.PixelTableExporter input)
		{
			this.profile = setInput(this.profile, (Proxy) input, 4);
		}

		public Topology.PixelTableExporter getProfile()
		{
			return (Topology.PixelTableExporter) fromHandle(this.profile);
		}

		/// <summary>
		/// Stores the delta field and sends the request, so getDeltaPriority returns the value
		/// last set (zero from the constructor until then).
		/// </summary>
		public void setDeltaPriority(int delta)
		{
			this.delta = delta;
			new Threshold2.Specific(this, THRESH2_DELTA_PRIORITY).pack(delta).send();
		}

		public int getDeltaPriority()
		{
			return this.delta;
		}

		public override Proxy.Error constructError(int major, int minor, ReadBuffer message)
		{
			switch (major)
			{
				
				// Codes 1201 to 1203 resolve against the nested BaseError below. A raster error
				// gets its own warning text, format and conversion errors get the plain error, and
				// any other major code goes to the base.
				case BaseError.InvalidRaster: 
					{
						return new Threshold2.InvalidRasterWarning(this, message);
					}
				
				case BaseError.InvalidFormat: 
					{
						return new Threshold2.BaseError(this, message);
					}
				
				case BaseError.InvalidConversion: 
					{
						return new Threshold2.BaseError(this, message);
					}
				
				default: 
					{
						return base.constructError(major, minor, message);
					}
				
			}
		}

		public class BaseError:Proxy.BaseError
		{
			/// <summary>
			/// Base of this proxy's error range; the three codes follow it in order.
			/// </summary>
			private const int PR_ERR_THRESH2 = 1200;

			public const int InvalidRaster = PR_ERR_THRESH2 + 1;

			public const int InvalidFormat = PR_ERR_THRESH2 + 2;

			public const int InvalidConversion = PR_ERR_THRESH2 + 3;

			public BaseError(Threshold2 owner, ReadBuffer message):base(owner, message)
			{
			}
		}
        public class InvalidRasterWarning:Threshold2.BaseError
		{
			public InvalidRasterWarning(Threshold2 owner, ReadBuffer message):base(owner, message)
			{
			}

			public override string specific()
			{
				string message = "... invalid raster format conversion; is it color?";
				return message;
			}
		}
		private class Specific:Proxy.Specific
		{
			[EditorBrowsableAttribute(EditorBrowsableState.Never)]
			private Threshold2 owner;
			public Specific(Threshold2 owner, int type):base(owner.me(), type)
			{
				this.owner = owner;
			}

		}
		public sealed class FinishEvent:Proxy.Event
		{
			public readonly java.awt.Rectangle region;

			public FinishEvent(Proxy proxy, ReadBuffer message):base(proxy, message)
			{
				// C# evaluates arguments left to right, so the message must carry x, y, width and
				// height in that order.
				region = new java.awt.Rectangle(message.getInt(), message.getInt(), message.getInt(), message.getInt());
			}
		}
	}
}
