/*
 * Client-side proxy for a remote resampling node of object kind 141. It links a raster source and
 * a 2-D transform source as numbered inputs. It forwards size, interpolation, background,
 * compute-mode and priority settings as one-off Specific messages. It turns incoming finish
 * notifications into FinishEvent objects for registered listeners. Only the two inputs and the
 * priority delta are kept locally; the other settings are sent but not stored here.
 */
using lornevia.toolkit.utility;
using com.ms.vjsharp.lang;
using java.awt;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.cor;
using System.ComponentModel;

namespace lornevia.toolkit.imaging
{
	[JavaInterfaces("1;lornevia/toolkit/imaging/Topology+RasterExporter;")]
	public sealed class Resampler : Proxy, Topology.RasterExporter
	{
		[JavaFlags(0)]
		public Topology.RasterExporter input;

		[JavaFlags(0)]
		public Topology.Transform2Exporter transformer;

		private const int RS2_DELTA_PRIORITY = 891;

		/// <summary>
		/// Last value passed to setDeltaPriority, starting at 0; it is stored before the message
		/// goes out, so getDeltaPriority returns the requested value.
		/// </summary>
		[JavaFlags(0)]
		public int delta;

		private const int RS2_SET_SIZE = 892;

		private const int RS2_SET_INTERP = 893;

		private const int RS2_SET_RAS_BG = 894;

		private const int RS2_SET_COMPUTE_MODE = 895;

		private const int PRE_RS2_FINISH = 144;

		[InnerAttribute][JavaFlags(34)]
		private class Specific : Proxy.Specific
		{
			[EditorBrowsable(EditorBrowsableState.Never)][JavaFlags(32770)]
			private Resampler resampler;

			[JavaFlags(0)]
			public Specific(Resampler a, int type) : base(a.me(), type)
			{
				this.resampler=a;
				if (a==null)
				{
					ObjectImpl.getClass(a);
				}
			}
		}

		[JavaFlags(57)]
		public sealed class FinishEvent : Proxy.Event
		{
			public readonly double xzoom;

			public readonly double yzoom;

			public readonly double xshift;

			public readonly double yshift;

			public readonly double rotation;

			public readonly Orientation orientation;

			public readonly Interpolation interpolation;

			public readonly Dimension size;

			[JavaFlags(0)]
			public FinishEvent(Proxy source, ReadBuffer message) : base(source, message)
			{
				this.xzoom=message.getDouble();
				this.yzoom=message.getDouble();
				this.xshift=message.getDouble();
				this.yshift=message.getDouble();
				this.rotation=message.getDouble();
				this.orientation=Orientation.lookup(message.getInt());
				this.interpolation=Interpolation.lookup(message.getInt());
				this.size=new Dimension(message.getInt(), message.getInt());
			}
		}

		public static Resampler newInstance(ImagingConnection connection)
		{
			return new Resampler(connection);
		}

		[JavaFlags(0)]
		public Resampler(Connection connection) : base(connection, 141)
		{
			this.delta=0;
		}

		[JavaFlags(4)]
		public override Proxy.Event constructEvent(int type, ReadBuffer message)
		{
			int a=type;
			Proxy.Event result;
			if (a != PRE_RS2_FINISH)
			{
			}
			else
			{
				result=new Resampler.FinishEvent(this, message);
				return result;
			}
			result=null;
			return result;
		}

		public void setInput(Topology.RasterExporter input)
		{
			// Proxy.setInput gets the old proxy, the new proxy and the input slot (1 for raster, 3
			// for the transform), and its return value becomes the cached field that the matching
			// getter reads back.
			this.input=(Topology.RasterExporter) this.setInput((Proxy) this.input, (Proxy) input, 1);
		}

		public Topology.RasterExporter getInput()
		{
			return this.input;
		}

		public void setTransformer(Topology.Transform2Exporter transformer)
		{
			this.transformer=(Topology.Transform2Exporter) this.setInput((Proxy) this.transformer, (Proxy) transformer, 3);
		}

		public Topology.Transform2Exporter getTransformer()
		{
			return this.transformer;
		}

		public void setDeltaPriority(int delta)
		{
			this.delta=delta;
			new Resampler.Specific(this, RS2_DELTA_PRIORITY).pack(delta).send();
		}

		public int getDeltaPriority()
		{
			return this.delta;
		}

		public void setSize(Dimension size)
		{
			// Width is packed before height; size is dereferenced, so it must not be null.
			new Resampler.Specific(this, RS2_SET_SIZE).pack(size.width).pack(size.height).send();
		}

		public void setInterpolation(Interpolation policy)
		{
			// Only the numeric code of the policy, from its value field, is sent.
			new Resampler.Specific(this, RS2_SET_INTERP).pack(policy.value).send();
		}

		public void setRasterBackground(double value)
		{
			new Resampler.Specific(this, RS2_SET_RAS_BG).pack(value).send();
		}

		public void setComputeMode(ComputeMode policy)
		{
			new Resampler.Specific(this, RS2_SET_COMPUTE_MODE).pack(policy.value).send();
		}

		public void addFinishListener(Proxy.Listener listener)
		{
			// Registers against the same code that constructEvent recognises, so these listeners
			// receive FinishEvent instances.
			this.addEventListener(PRE_RS2_FINISH, listener);
		}

		public void removeFinishListener(Proxy.Listener listener)
		{
			this.removeEventListener(PRE_RS2_FINISH, listener);
		}
	}
}
