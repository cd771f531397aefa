/*
 * Keeps a local copy of every compositing-projector setting and, on each setter call, sends the
 * new value over the connection as a CPROJ_SET message built by the inner Specific class. Volume
 * and light inputs live in two LinkMaps, and the single scene, constrainer, transformer and
 * ambient links go through the Proxy base's setInput, whose result becomes the stored field.
 * Incoming messages come back through constructEvent and constructReply, which turn a type code
 * into a ComputeEvent, a PixelFormatEvent or a coordinate reply, each read from the ReadBuffer in
 * a fixed field order. Getters only return the cached copy and never read a value back. The nested
 * Ordinal subclasses supply the numbers packed for enumerated settings and decoded from replies.
 */
namespace lornevia.toolkit.imaging
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	
	using java.awt;
	using java.lang;
	using System = global::System;
	using java.util;
	using com.ms.vjsharp.cor;
	using lornevia.toolkit.utility;
	using com.ms.vjsharp.lang;
	using com.ms.vjsharp.util;

	
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/imaging/Topology+RasterExporter;")]
	public class CompositeProjector : lornevia.toolkit.Proxy, lornevia.toolkit.imaging.Topology.RasterExporter
	{
		public static CompositeProjector newInstance(ImagingConnection connection)
		{
			return new CompositeProjector(connection);
		}

		/// <summary>
		/// These four report the ranges that setZoom and setQuality clamp into: zoom 0.1 to 10 and
		/// quality 0 to 2. The quality bounds are written here as literals, so they must be kept
		/// equal to MIN_QUALITY and MAX_QUALITY by hand.
		/// </summary>
		public static double getMinimumZoom()
		{
			return MIN_ZOOM;
		}

		public static double getMaximumZoom()
		{
			return MAX_ZOOM;
		}

		public static double getMinimumQuality()
		{
			return 0.0;
		}

		public static double getMaximumQuality()
		{
			return 2.0;
		}

		/// <summary>
		/// None of these assignments sends a property message. The defaults (256 by 256 output,
		/// zoom 1, Volume scene mode, Monochrome colour, quality 0, preprocess 1, background 0) are
		/// only what the getters report until a setter sends a value.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public CompositeProjector(lornevia.toolkit.Connection connection) : base(connection, 134)
		{
			this.volInputs = new lornevia.toolkit.Proxy.LinkMap(this, 18);
			this.lightInputs = new lornevia.toolkit.Proxy.LinkMap(this, 6);
			this.lim3 = null;
			this.xform = null;
			this.ambient = null;
			this.size = new java.awt.Dimension(256, 256);
			this.delta = 0;
			this.policy = lornevia.toolkit.imaging.CompositeProjector.SceneMode.Volume;
			this.zoom = 1.0;
			this.atomic = false;
			// Because Monochrome is the default, constructReply parses coordinate replies as
			// MonochromeCoordinateReply until setColorMode changes the field.
			this.color = lornevia.toolkit.imaging.CompositeProjector.ColorMode.Monochrome;
			this.quality = 0.0;
			this.preprocess = 1.0;
			this.background = 0;
		}

        /// <summary>
        /// Maps an incoming event type to the class that parses the rest of the message:
        /// PRE_CPROJCOMPUTE gives a ComputeEvent and PRE_CPROJPIXCHANGE gives a PixelFormatEvent.
        /// Any other type yields null.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
		public override lornevia.toolkit.Proxy.Event constructEvent(int type, lornevia.toolkit.ReadBuffer message)
		{
			switch (type)
			{
				case PRE_CPROJCOMPUTE:
				{
					return new lornevia.toolkit.imaging.CompositeProjector.ComputeEvent(this, message);
				}

				case PRE_CPROJPIXCHANGE:
				{
					return new lornevia.toolkit.imaging.CompositeProjector.PixelFormatEvent(this, message);
				}

				default:
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Only COORDREPLY is handled here, and any other type yields null. The subclass is chosen
		/// from the colour mode in force when the reply is parsed, not when coordinateQuery was
		/// sent, so a setColorMode call in between changes which accessors the reply offers.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override lornevia.toolkit.Proxy.Reply constructReply(int type, lornevia.toolkit.ReadBuffer message)
		{
			switch (type)
			{
				case COORDREPLY:
				{
					// This is a reference comparison against the Monochrome singleton, so every
					// other ColorMode value, which is only Color, selects ColorCoordinateReply.
					if ((object) this.color == (object) lornevia.toolkit.imaging.CompositeProjector.ColorMode.Monochrome)
					{
						return new lornevia.toolkit.imaging.CompositeProjector.MonochromeCoordinateReply(this, message);
					}
					else
					{
						return new lornevia.toolkit.imaging.CompositeProjector.ColorCoordinateReply(this, message);
					}
				}

				default:
				{
					return null;
				}
			}
		}
		/// <summary>
		/// Like most setters, this caches the value first and then sends a CPROJ_SET message packed
		/// as the property number, a zero word, and then the setting. getDeltaPriority returns that
		/// cached value.
		/// </summary>
		public virtual void  setDeltaPriority(int delta)
		{
			this.delta = delta;
			new CompositeProjector.Specific(this, CPROJ_SET).pack(CompositeProjector.Property.SET_DELTA_PRIORITY.value).pack(0).pack(delta).send();
		}

		public virtual int getDeltaPriority()
		{
			return this.delta;
		}

		/// <summary>
		/// A null volume throws NullPointerException before the map is touched. Duplicates and
		/// ordering are left to LinkMap.put, and getVolume later indexes in the map's key order.
		/// </summary>
		public virtual void  addVolume(lornevia.toolkit.imaging.Topology.VolumeExporter vol)
		{
			if (vol == null)
				throw new java.lang.NullPointerException();
			this.volInputs.put(vol);
		}

		/// <summary>
		/// A null volume is ignored silently rather than thrown on, which differs from addVolume.
		/// </summary>
		public virtual void  removeVolume(lornevia.toolkit.imaging.Topology.VolumeExporter vol)
		{
			if (vol == null)
				return ;
			this.volInputs.remove(vol);
		}

		public virtual void  clearVolume()
		{
			this.volInputs.clear();
		}

		/// <summary>
		/// A null source always gives false without querying the map.
		/// </summary>
		public virtual bool containsVolume(lornevia.toolkit.imaging.Topology.VolumeExporter source)
		{
			return source != null?this.volInputs.containsKey(source):false;
		}

		public virtual int getVolumeCount()
		{
			return this.volInputs.size();
		}

		/// <summary>
		/// An index outside 0 to getVolumeCount()-1, or any index on an empty map, returns null
		/// instead of throwing. For example, with two volumes, index 2 or -1 gives null, and index
		/// 1 gives the second key by getKeyAt order.
		/// </summary>
		public virtual lornevia.toolkit.imaging.Topology.VolumeExporter getVolume(int index)
		{
			lornevia.toolkit.imaging.Topology.VolumeExporter result;
			if (this.volInputs.size() == 0 || index < 0 || index >= this.volInputs.size())
				result = null;
			else
				result = (lornevia.toolkit.imaging.Topology.VolumeExporter) this.volInputs.getKeyAt(index);
			return result;
		}

		/// <summary>
		/// The value setInput returns becomes the stored scene, so the field always holds what the
		/// base accepted rather than the raw argument. Writing the public scene field directly
		/// skips this step.
		/// </summary>
		public virtual void  setScene(lornevia.toolkit.imaging.Topology.RasterExporter raster)
		{
			this.scene = (lornevia.toolkit.imaging.Topology.RasterExporter) setInput((lornevia.toolkit.Proxy) this.scene, (lornevia.toolkit.Proxy) raster, 1);
		}

		public virtual lornevia.toolkit.imaging.Topology.RasterExporter getScene()
		{
			return this.scene;
		}

		public virtual void  setSceneMode(lornevia.toolkit.imaging.CompositeProjector.SceneMode policy)
		{
			this.policy = policy;
			new CompositeProjector.Specific(this, CPROJ_SET).pack(CompositeProjector.Property.SET_EXT_REND_POLICY.value).pack(0).pack(policy.value).send();
		}

		public virtual lornevia.toolkit.imaging.CompositeProjector.SceneMode getSceneMode()
		{
			return this.policy;
		}

		/// <summary>
		/// This follows the same pattern as setScene: the previous link and the new one are handed
		/// to setInput, and its result is kept in lim3.
		/// </summary>
		public virtual void  setConstrainer(lornevia.toolkit.imaging.Topology.ConstraintExporter lim3)
		{
			this.lim3 = (lornevia.toolkit.imaging.Topology.ConstraintExporter) setInput((lornevia.toolkit.Proxy) this.lim3, (lornevia.toolkit.Proxy) lim3, 16);
		}

		public virtual lornevia.toolkit.imaging.Topology.ConstraintExporter getConstrainer()
		{
			return this.lim3;
		}

		/// <summary>
		/// This also links through setInput like setScene, and the returned proxy is kept in xform.
		/// </summary>
		public virtual void  setTransformer3D(lornevia.toolkit.imaging.Topology.Transform3Exporter value)
		{
			this.xform = (lornevia.toolkit.imaging.Topology.Transform3Exporter) setInput((lornevia.toolkit.Proxy) this.xform, (lornevia.toolkit.Proxy) value, 5);
		}

		public virtual lornevia.toolkit.imaging.Topology.Transform3Exporter getTransformer3D()
		{
			return this.xform;
		}

		/// <summary>
		/// The same null rules as the volume methods apply: adding null throws, while removing or
		/// testing null is a no-op or false.
		/// </summary>
		public virtual void  addLight(lornevia.toolkit.imaging.Topology.LightExporter directionalLight)
		{
			if (directionalLight == null)
				throw new java.lang.NullPointerException();
			this.lightInputs.put(directionalLight);
		}

		public virtual void  removeLight(lornevia.toolkit.imaging.Topology.LightExporter directionalLight)
		{
			if (directionalLight == null)
				return ;
			this.lightInputs.remove(directionalLight);
		}

		public virtual void  clearLight()
		{
			this.lightInputs.clear();
		}

		public virtual bool containsLight(lornevia.toolkit.imaging.Topology.LightExporter source)
		{
			return source != null?this.lightInputs.containsKey(source):false;
		}

		public virtual int getLightCount()
		{
			return this.lightInputs.size();
		}

		/// <summary>
		/// An out-of-range index, or any index when no lights are attached, returns null. Valid
		/// indexes follow the LinkMap key order.
		/// </summary>
		public virtual lornevia.toolkit.imaging.Topology.LightExporter getLight(int index)
		{
			lornevia.toolkit.imaging.Topology.LightExporter result;
			if (this.lightInputs.size() == 0 || index < 0 || index >= this.lightInputs.size())
				result = null;
			else
				result = (lornevia.toolkit.imaging.Topology.LightExporter) this.lightInputs.getKeyAt(index);
			return result;
		}

		public virtual lornevia.toolkit.imaging.Topology.LightExporter getAmbient()
		{
			return this.ambient;
		}

		/// <summary>
		/// The ambient light is linked through setInput, and only a non-null result is also
		/// announced with SET_AMBIENT_LIGHT and the light's handle. Clearing it to null sends no
		/// property message.
		/// </summary>
		public virtual void  setAmbient(lornevia.toolkit.imaging.Topology.LightExporter value)
		{
			// Passing the same reference again returns before setInput, so the link is not redone
			// and no message is resent.
			if (this.ambient == value)
				return ;
			this.ambient = (lornevia.toolkit.imaging.Topology.LightExporter) setInput((lornevia.toolkit.Proxy) this.ambient, (lornevia.toolkit.Proxy) value, 6);
			if (this.ambient != null)
			{
				new CompositeProjector.Specific(this, CPROJ_SET).pack(CompositeProjector.Property.SET_AMBIENT_LIGHT.value).pack(0).pack(((lornevia.toolkit.Proxy) value).handle).send();
			}
		}

		/// <summary>
		/// The caller's Dimension object is kept, not copied, so later changes to it alter what
		/// getSize reports without anything being resent. The width and height go out after the
		/// zero word.
		/// </summary>
		public virtual void  setSize(java.awt.Dimension s)
		{
			this.size = s;
			new CompositeProjector.Specific(this, CPROJ_SET).pack(CompositeProjector.Property.SET_OUTPUT_SIZE.value).pack(0).pack(s.width).pack(s.height).send();
		}

		/// <summary>
		/// Builds a fresh Dimension, so this overload shares nothing with the caller. For example,
		/// setSize(512, 384) sends SET_OUTPUT_SIZE, 0, 512, 384.
		/// </summary>
		public virtual void  setSize(int width, int height)
		{
			this.size = new java.awt.Dimension(width, height);
			new CompositeProjector.Specific(this, CPROJ_SET).pack(CompositeProjector.Property.SET_OUTPUT_SIZE.value).pack(0).pack(this.size.width).pack(this.size.height).send();
		}

		/// <summary>
		/// A copy is returned, so changing the result does not touch the cached size or cause a
		/// resend.
		/// </summary>
		public virtual java.awt.Dimension getSize()
		{
			return new java.awt.Dimension(this.size);
		}

		/// <summary>
		/// This is the message builder used by every setter and by coordinateQuery. It is
		/// constructed with a message type, then pack is chained and send is called last, and the
		/// order of the pack calls is the order the values go out. It keeps a reference to the
		/// projector in owner.
		/// </summary>
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		private class Specific : lornevia.toolkit.Proxy.Specific
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private CompositeProjector owner;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public Specific(CompositeProjector a, int type) : base(a.me(), type)
			{
				this.owner = a;
				if (a == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass(a);
			}
		}

		/// <summary>
		/// The value is clamped to 0.1 to 10 before it is cached and sent, so 25 becomes 10 and
		/// 0.01 becomes 0.1. NaN fails both comparisons and passes through unchanged.
		/// </summary>
		public virtual void  setZoom(double value)
		{
			this.zoom = (value > MAX_ZOOM)?MAX_ZOOM:((value < MIN_ZOOM)?MIN_ZOOM:value);
			// Unlike the integer settings, no zero word follows the property number; the clamped
			// double is packed directly.
			new CompositeProjector.Specific(this, CPROJ_SET).pack(CompositeProjector.Property.SET_ZOOM.value).pack(this.zoom).send();
		}

		public virtual double getZoom()
		{
			return this.zoom;
		}

		/// <summary>
		/// The bool is packed as it is after the property number and the zero word.
		/// </summary>
		public virtual void  setAtomic(bool value)
		{
			this.atomic = value;
			new CompositeProjector.Specific(this, CPROJ_SET).pack(CompositeProjector.Property.SET_ATOMIC.value).pack(0).pack(this.atomic).send();
		}

		public virtual bool getAtomic()
		{
			return this.atomic;
		}

		/// <summary>
		/// Sends nothing at all when the volume is not in volInputs, including when it is null, so
		/// a volume must be added before its compositing can be set. Otherwise the packet is the
		/// property number, 0, the volume's handle, the CompositingType number and the order.
		/// </summary>
		public virtual void  setCompositing(lornevia.toolkit.imaging.Topology.VolumeExporter vol, lornevia.toolkit.imaging.CompositeProjector.CompositingType comp, int order)
		{
			if (containsVolume(vol))
			{
				new CompositeProjector.Specific(this, CPROJ_SET).pack(CompositeProjector.Property.SET_COMP.value).pack(0).pack(((lornevia.toolkit.Proxy) vol).handle).pack(comp.value).pack(order).send();
			}
		}

		/// <summary>
		/// These are the property identifiers that lead every CPROJ_SET message. They are created
		/// without an explicit number and registered into ordinals in the order listed, so any
		/// number they carry comes from the Ordinal base.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(58)]
		private sealed class Property : lornevia.toolkit.utility.Ordinal
		{
            public static readonly Property SET_COMP;
            public static readonly Property SET_ALGORITHM;

            public static readonly Property SET_DELTA_PRIORITY;
            public static readonly Property SET_PROJ_DATA;
            public static readonly Property SET_ATOMIC;
            public static readonly Property SET_ZOOM;
            public static readonly Property SET_DEBUG;
            public static readonly Property SET_OUTPUT_SIZE;
            public static readonly Property SET_COLOUR_MODE;
            public static readonly Property SET_AMBIENT_LIGHT;
            public static readonly Property SET_PREPROCESS;
            public static readonly Property SET_QUALITY;
            public static readonly Property SET_EXT_REND_POLICY;
            public static readonly Property SET_PROJECTION_MODE;
            public static readonly Property SET_BACKGROUND;
            /// <summary>
            /// In C#, static field initializers run before the static constructor body, so this
            /// vector already exists when the constructor registers each member into it, even
            /// though it is declared after them.
            /// </summary>
            private static java.util.Vector ordinals = new java.util.Vector();

            static Property()
            {
                SET_COMP = new Property("SET_COMP");
                SET_ALGORITHM = new Property("SET_ALGORITHM");
                SET_DELTA_PRIORITY = new Property("SET_DELTA_PRIORITY");
                SET_PROJ_DATA = new Property("SET_PROJ_DATA");
                SET_ATOMIC = new Property("SET_ATOMIC");
                SET_ZOOM = new Property("SET_ZOOM");
                SET_DEBUG = new Property("SET_DEBUG");
                SET_OUTPUT_SIZE = new Property("SET_OUTPUT_SIZE");
                SET_COLOUR_MODE = new Property("SET_COLOUR_MODE");
                SET_AMBIENT_LIGHT = new Property("SET_AMBIENT_LIGHT");
                SET_PREPROCESS = new Property("SET_PREPROCESS");
                SET_QUALITY = new Property("SET_QUALITY");
                SET_EXT_REND_POLICY = new Property("SET_EXT_REND_POLICY");
                SET_PROJECTION_MODE = new Property("SET_PROJECTION_MODE");
                SET_BACKGROUND = new Property("SET_BACKGROUND");
            }

			private Property(string name) : base(name, CompositeProjector.Property.ordinals)
			{
			}

			/// <summary>
			/// Maps a number back to its Property through the shared ordinals vector. What happens
			/// for an unknown number is decided by Ordinal.lookup.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public static CompositeProjector.Property lookup(int value)
			{
				return (CompositeProjector.Property) lornevia.toolkit.utility.Ordinal.lookup(value, CompositeProjector.Property.ordinals);
			}
			
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public override object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

		}


		/// <summary>
		/// The cached colour mode also decides which coordinate-reply subclass constructReply
		/// builds, so it affects local parsing and not only the remote setting.
		/// </summary>
		public virtual void  setColorMode(lornevia.toolkit.imaging.CompositeProjector.ColorMode value)
		{
			this.color = value;
			new CompositeProjector.Specific(this, CPROJ_SET).pack(CompositeProjector.Property.SET_COLOUR_MODE.value).pack(0).pack(this.color.value).send();
		}

		public virtual lornevia.toolkit.imaging.CompositeProjector.ColorMode getColorMode()
		{
			return this.color;
		}

		/// <summary>
		/// The value is clamped to 0 to 2, so -1 becomes 0 and 3.5 becomes 2. Like zoom, the double
		/// is packed right after the property number with no zero word.
		/// </summary>
		public virtual void  setQuality(double value)
		{
			this.quality = (value > MAX_QUALITY)?MAX_QUALITY:((value < MIN_QUALITY)?MIN_QUALITY:value);
			new CompositeProjector.Specific(this, CPROJ_SET).pack(CompositeProjector.Property.SET_QUALITY.value).pack(this.quality).send();
		}

		public virtual double getQuality()
		{
			return this.quality;
		}

		/// <summary>
		/// The cached value is the caller's double, unclamped, but the packet carries it as an
		/// integer scaled by MAX_ZOOM. For example, 0.5 is sent as 5 and the default 1.0 as 10.
		/// Fractions below one tenth are lost in the conversion, although getPreprocess still
		/// returns the exact value.
		/// </summary>
		public virtual void  setPreprocess(double value)
		{
			this.preprocess = value;
			new CompositeProjector.Specific(this, CPROJ_SET).pack(CompositeProjector.Property.SET_PREPROCESS.value).pack(0).pack(com.ms.vjsharp.util.Utilities.doubleToInt(this.preprocess * MAX_ZOOM)).send();
		}

		public virtual double getPreprocess()
		{
			return this.preprocess;
		}

        /// <summary>
        /// The int is sent as it is after the zero word, with no range check.
        /// </summary>
        public virtual void setBackground(int value)
		{
			this.background = value;
			new CompositeProjector.Specific(this, CPROJ_SET).pack(CompositeProjector.Property.SET_BACKGROUND.value).pack(0).pack(this.background).send();
		}

		public virtual int getBackground()
		{
			return this.background;
		}

		public virtual int getClassification(int volume, int point)
		{
			int result = 1;
			{
				return result;
			}
		}

		/// <summary>
		/// Registers the listener together with the token and packs whatever addListener returns
		/// ahead of the point, then sends a COORDQUERY message. The answer arrives later through
		/// constructReply as a COORDREPLY.
		/// </summary>
		public virtual void  coordinateQuery(lornevia.toolkit.utility.Coordinate point, lornevia.toolkit.Proxy.Listener listener, object token)
		{
			new CompositeProjector.Specific(this, COORDQUERY).pack(addListener(listener, token)).pack(point).send();
		}

		/// <summary>
		/// Parses a coordinate reply. The layout is one skipped int, then the point count, the
		/// status number and the volume count, then four ints (argb, x, y, z) per point, then for
		/// each volume three ints (dens, orgb, csfc) per point. For 2 points and 3 volumes that is
		/// 4 + 8 + 18 = 30 ints. The read order must match the sender exactly.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class CoordinateReply : lornevia.toolkit.Proxy.Reply
		{
			public readonly int num_points;
			public readonly lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.ReplyStatus status;
			public readonly int vol_n;
			public readonly lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqAxyz[] axyz;
			public readonly java.util.Vector vdos;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public CoordinateReply(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message) : base(source, message)
			{
				// The first int is consumed here and not stored. Dropping this call would shift
				// every later field by one.
				message.skipInt();
				this.num_points = message.getInt();
				this.status = lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.ReplyStatus.lookup(message.getInt());
				this.vol_n = message.getInt();
				int num_pts;
				num_pts = this.num_points;
				// A negative point count makes this array allocation throw, so the whole reply
				// fails to parse.
				this.axyz = new lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqAxyz[num_pts];
				for (int cnt00 = 0; cnt00 < this.num_points; cnt00++)
				{
					this.axyz[cnt00] = new lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqAxyz(message.getInt(), message.getInt(), message.getInt(), message.getInt());
				}

				// vdos holds one cqVdos array per volume, each num_points long, in the order the
				// volumes arrive.
				this.vdos = new java.util.Vector(this.vol_n);
				for (int vol = 0; vol < this.vol_n; vol++)
				{
					num_pts = this.num_points;
					lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqVdos[] vp = new lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqVdos[num_pts];
					for (int cnt01 = 0; cnt01 < this.num_points; cnt01++)
					{
						vp[cnt01] = new lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqVdos(message.getInt(), message.getInt(), message.getInt());
					}

					this.vdos.addElement(vp);
				}
			}

			/// <summary>
			/// Indexes the volume first and then the point. Either index out of range throws rather
			/// than returning null, unlike the projector's getVolume.
			/// </summary>
			public virtual lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqVdos getVdos(int volume, int point)
			{
				lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqVdos[] cqvp = (lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqVdos[])this.vdos.elementAt(volume);
				return cqvp[point];
			}

			public virtual int getVolumeCount()
			{
				return this.vol_n;
			}

			public virtual int getPointCount()
			{
				return this.num_points;
			}

			public virtual lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.ReplyStatus getStatus()
			{
				return this.status;
			}

			/// <summary>
			/// Returns the raw density as it was received; decodeDensity turns it into the stored
			/// value.
			/// </summary>
			public virtual int getDensity(int volume, int point)
			{
				lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqVdos temp = getVdos(volume, point);
				return temp.dens;
			}

			/// <summary>
			/// A sample's density as the volume stores it: shaded rendering keeps it in the low 16
			/// bits, and signed 16-bit volumes give it back with its sign.
			/// </summary>
			public static int decodeDensity(int density, lornevia.toolkit.imaging.CompositeProjector.CompositingType mode, lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.PixelFormat format)
			{
				// For example, a density of 0x1FFFF with Shaded keeps 0xFFFF. With Signed16,
				// casting to short then turns that into -1, whereas an Unsigned16 format leaves it
				// as 65535.
				int result = mode == lornevia.toolkit.imaging.CompositeProjector.CompositingType.Shaded ? density & 0xFFFF : density;
				if (format == lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.PixelFormat.Signed16)
				{
					result = (short)result;
				}
				return result;
			}

			/// <summary>
			/// The integer x, y and z of the sample are widened to doubles without any scaling.
			/// </summary>
			public virtual lornevia.toolkit.utility.Vector getCoordinate(int sampleNumber)
			{
				lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqAxyz temp = this.axyz[sampleNumber];
				return new lornevia.toolkit.utility.Vector((double) temp.x, (double) temp.y, (double) temp.z);
			}

			/// <summary>
			/// Maps the status int of a coordinate reply. The members get their numbers from the
			/// Ordinal base in the order they are registered here, and ReplyStatus.lookup is what
			/// CoordinateReply calls.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class ReplyStatus : lornevia.toolkit.utility.Ordinal
			{
                public static readonly ReplyStatus NoPath;
                public static readonly ReplyStatus Unresolved;
                public static readonly ReplyStatus Okay;

                private static java.util.Vector ordinals = new java.util.Vector();

                static ReplyStatus()
                {
                    NoPath = new ReplyStatus("No path");
                    Unresolved = new ReplyStatus("Unresolved");
                    Okay = new ReplyStatus("Okay");
                }

				private ReplyStatus(string name) : base(name, CompositeProjector.CoordinateReply.ReplyStatus.ordinals)
				{
				}

				[com.ms.vjsharp.cor.JavaFlags(24)]
				public static CompositeProjector.CoordinateReply.ReplyStatus lookup(int value)
				{
					return (CompositeProjector.CoordinateReply.ReplyStatus) lornevia.toolkit.utility.Ordinal.lookup(value, CompositeProjector.CoordinateReply.ReplyStatus.ordinals);
				}

				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public override object MemberwiseClone()
				{
					com.ms.vjsharp.lang.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
			}


			/// <summary>
			/// These pixel formats carry explicit numbers 0 to 3. Only Signed16 changes the result
			/// of decodeDensity.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class PixelFormat : lornevia.toolkit.utility.Ordinal
			{
                public static readonly PixelFormat Unsigned8;
                public static readonly PixelFormat Unsigned12;
                public static readonly PixelFormat Unsigned16;
                public static readonly PixelFormat Signed16;

                private static java.util.Vector ordinals = new java.util.Vector();

                static PixelFormat()
                {
                    Unsigned8 = new PixelFormat("Unsigned 8-bit", 0);
                    Unsigned12 = new PixelFormat("Unsigned 12-bit", 1);
                    Unsigned16 = new PixelFormat("Unsigned 16-bit", 2);
                    Signed16 = new PixelFormat("Signed 16-bit", 3);
                }

				private PixelFormat(string name, int value) : base(name, value, CompositeProjector.CoordinateReply.PixelFormat.ordinals)
				{
				}

				[com.ms.vjsharp.cor.JavaFlags(24)]
				public static CompositeProjector.CoordinateReply.PixelFormat lookup(int value)
				{
					return (CompositeProjector.CoordinateReply.PixelFormat) lornevia.toolkit.utility.Ordinal.lookup(value, CompositeProjector.CoordinateReply.PixelFormat.ordinals);
				}

				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public override object MemberwiseClone()
				{
					com.ms.vjsharp.lang.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
			}


			/// <summary>
			/// Holds one point's accumulated argb and its integer position, in the same order the
			/// reply reads them.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class cqAxyz
			{
				public readonly int argb;
				public readonly int x;
				public readonly int y;
				public readonly int z;

				[com.ms.vjsharp.cor.JavaFlags(0)]
				public cqAxyz(int argb, int x, int y, int z)
				{
					this.argb = argb;
					this.x = x;
					this.y = y;
					this.z = z;
				}
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public object MemberwiseClone()
				{
					com.ms.vjsharp.lang.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override string ToString()
				{
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				}
			}


			/// <summary>
			/// Holds one point's per-volume density, orgb and csfc values, in the order they are
			/// read.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class cqVdos
			{
				public readonly int dens;
				public readonly int orgb;
				public readonly int csfc;

				public cqVdos(int dens, int orgb, int csfc)
				{
					this.dens = dens;
					this.orgb = orgb;
					this.csfc = csfc;
				}
				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public object MemberwiseClone()
				{
					com.ms.vjsharp.lang.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				[com.ms.vjsharp.cor.JavaFlags(4227073)]
				public override string ToString()
				{
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				}
			}

		}


		/// <summary>
		/// Compositing modes with explicit numbers 0 to 3, which setCompositing packs as
		/// comp.value. Shaded also makes decodeDensity keep only the low 16 bits.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class CompositingType : lornevia.toolkit.utility.Ordinal
		{
            public static readonly CompositingType MaxIP;
            public static readonly CompositingType MinIP;
            public static readonly CompositingType Unshaded;
            public static readonly CompositingType Shaded;

            private static java.util.Vector ordinals = new java.util.Vector();

            static CompositingType()
            {
                MaxIP = new CompositingType("Maximum IP", 0);
                MinIP = new CompositingType("Minimum IP", 1);
                Unshaded = new CompositingType("Unshaded", 2);
                Shaded = new CompositingType("Shaded", 3);
            }

			private CompositingType(string name, int value) : base(name, value, CompositeProjector.CompositingType.ordinals)
			{
			}

			[com.ms.vjsharp.cor.JavaFlags(24)]
			public static CompositeProjector.CompositingType lookup(int value)
			{
                return (CompositeProjector.CompositingType) lornevia.toolkit.utility.Ordinal.lookup(value, CompositeProjector.CompositingType.ordinals);
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public override object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		/// <summary>
		/// The two colour modes, registered without an explicit number. Apart from being sent by
		/// setColorMode, the cached value is compared by reference in constructReply.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class ColorMode : lornevia.toolkit.utility.Ordinal
		{
            public static readonly ColorMode Color;
            public static readonly ColorMode Monochrome;

            private static java.util.Vector ordinals = new java.util.Vector();

            static ColorMode()
            {
                Color = new ColorMode("Color");
                Monochrome = new ColorMode("Monochrome");
            }

			private ColorMode(string name) : base(name, lornevia.toolkit.imaging.CompositeProjector.ColorMode.ordinals)
			{
			}

			[com.ms.vjsharp.cor.JavaFlags(24)]
			public static CompositeProjector.ColorMode lookup(int value)
			{
                return (CompositeProjector.ColorMode)lornevia.toolkit.utility.Ordinal.lookup(value, ColorMode.ordinals);
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public override object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}


		/// <summary>
		/// Holds four channel ints with no range check.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Color
		{
			public readonly int alpha;
			public readonly int red;
			public readonly int green;
			public readonly int blue;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public Color(int alpha, int red, int green, int blue)
			{
				this.alpha = alpha;
				this.red = red;
				this.green = green;
				this.blue = blue;
			}

			public override string ToString()
			{
				// For example, this produces "Color [A=255, R=0, G=128, B=64]".
				return new java.lang.StringBuffer().append("Color [A=").append(java.lang.Integer.toString(this.alpha)).append(", R=").append(java.lang.Integer.toString(this.red)).append(", G=").append(java.lang.Integer.toString(this.green)).append(", B=").append(java.lang.Integer.toString(this.blue)).append("]").ToString();
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}


		/// <summary>
		/// The listener is registered under the PRE_CPROJCOMPUTE event type, so it receives the
		/// ComputeEvents that constructEvent builds.
		/// </summary>
		public virtual void  addComputeListener(lornevia.toolkit.Proxy.Listener listener)
		{
			addEventListener(PRE_CPROJCOMPUTE, listener);
		}

		public virtual void  removeComputeListener(lornevia.toolkit.Proxy.Listener listener)
		{
			removeEventListener(PRE_CPROJCOMPUTE, listener);
		}

		/// <summary>
		/// Progress event read as four ints in order: current warp, total passes, current pass and
		/// percentage complete.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class ComputeEvent : lornevia.toolkit.Proxy.Event
		{
			public readonly int current_warp;
			public readonly int total_passes;
			public readonly int current_pass;
			public readonly int percentage_complete;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public ComputeEvent(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message) : base(source, message)
			{
				this.current_warp = message.getInt();
				this.total_passes = message.getInt();
				this.current_pass = message.getInt();
				this.percentage_complete = message.getInt();
			}

			/// <summary>
			/// Both conditions must hold for a pass to count as complete. For example, pass 2 of 3
			/// at 100 gives false, and pass 3 of 3 at 99 also gives false; only pass 3 of 3 at 100
			/// gives true.
			/// </summary>
			public bool isComplete()
			{
				int result;
				if (this.percentage_complete != 100 || this.current_pass != this.total_passes)
					result = 0;
				else
					result = 1;
				return result != 0;
			}
		}

		/// <summary>
		/// The listener is registered under PRE_CPROJPIXCHANGE and receives PixelFormatEvents.
		/// </summary>
		public virtual void  addPixelFormatListener(lornevia.toolkit.Proxy.Listener listener)
		{
			addEventListener(PRE_CPROJPIXCHANGE, listener);
		}

		public virtual void  removePixelFormatListener(lornevia.toolkit.Proxy.Listener listener)
		{
			removeEventListener(PRE_CPROJPIXCHANGE, listener);
		}

		/// <summary>
		/// Announces a change of pixel format. The fields are public and writable, and the
		/// constructor fills them from the message.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class PixelFormatEvent : lornevia.toolkit.Proxy.Event
		{
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public lornevia.toolkit.imaging.CompositeProjector.PixelFormatEvent.Format format;
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public int bits_per_pixel;
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public int bits_skip;
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public float scalar;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public PixelFormatEvent(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer mess) : base(source, mess)
			{
				this.format = lornevia.toolkit.imaging.CompositeProjector.PixelFormatEvent.Format.Grey;
				// The read order is the type code, bits per pixel, bits skipped, and then a float
				// scalar, and it must match the sender.
				int type = mess.getInt();
				this.bits_per_pixel = mess.getInt();
				this.bits_skip = mess.getInt();
				this.scalar = mess.getFloat();
				// The wire codes differ from the Format numbers: code 1 gives TrueColor (1), code
				// 3 gives GreyScalar (2) and code 5 gives GreySigned (3). Every other code,
				// including 0, 2 and 4, falls back to Grey.
				if (type == 1)
				{
					this.format = lornevia.toolkit.imaging.CompositeProjector.PixelFormatEvent.Format.TrueColor;
				}
				else if (type == 3)
				{
					this.format = lornevia.toolkit.imaging.CompositeProjector.PixelFormatEvent.Format.GreyScalar;
				}
				else if (type == 5)
				{
					this.format = lornevia.toolkit.imaging.CompositeProjector.PixelFormatEvent.Format.GreySigned;
				}
				else
				{
					this.format = lornevia.toolkit.imaging.CompositeProjector.PixelFormatEvent.Format.Grey;
				}
			}

			public lornevia.toolkit.imaging.CompositeProjector.PixelFormatEvent.Format getFormat()
			{
				return this.format;
			}

			public int getBitsPerPixel()
			{
				return this.bits_per_pixel;
			}

			public int getBitsSkipped()
			{
				return this.bits_skip;
			}

			public float getScalar()
			{
				return this.scalar;
			}

			[com.ms.vjsharp.cor.JavaFlags(57)]
			public sealed class Format : lornevia.toolkit.utility.Ordinal
			{
                public static readonly Format Grey;
                public static readonly Format TrueColor;
                public static readonly Format GreyScalar;
                public static readonly Format GreySigned;

                private static java.util.Vector ordinals = new java.util.Vector();

                static Format()
                {
                    Grey = new Format("Grey", 0);
                    TrueColor = new Format("True color", 1);
                    GreyScalar = new Format("Grey scalar", 2);
                    GreySigned = new Format("Grey signed", 3);
                }

				private Format(string name, int value) : base(name, value, CompositeProjector.PixelFormatEvent.Format.ordinals)
				{
				}

				[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[com.ms.vjsharp.cor.JavaFlags(4227077)]
				public override object MemberwiseClone()
				{
					com.ms.vjsharp.lang.ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
			}
		}

		/// <summary>
		/// Interprets each point's argb as four 8-bit channels.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class ColorCoordinateReply : lornevia.toolkit.imaging.CompositeProjector.CoordinateReply
		{
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public ColorCoordinateReply(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message) : base(source, message)
			{
			}

			/// <summary>
			/// The colour accumulated along the ray, argb as four 8-bit channels.
			/// </summary>
			public lornevia.toolkit.imaging.PerspectiveProjector.Color getAccumulatedColor(int point)
			{
				lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqAxyz temp = this.axyz[point];
				// For example, argb 0x80FF4020 gives A=128, R=255, G=64 and B=32. The mask after
				// each shift also removes the sign bits that the arithmetic shift copies in for a
				// negative argb.
				return new lornevia.toolkit.imaging.PerspectiveProjector.Color((temp.argb >> 24) & 0xFF, (temp.argb >> 16) & 0xFF, (temp.argb >> 8) & 0xFF, temp.argb & 0xFF);
			}
		}

		/// <summary>
		/// Splits each point's argb into two 16-bit halves: intensity in the low half and opacity
		/// in the high half.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class MonochromeCoordinateReply : lornevia.toolkit.imaging.CompositeProjector.CoordinateReply
		{
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public MonochromeCoordinateReply(lornevia.toolkit.Proxy source, lornevia.toolkit.ReadBuffer message) : base(source, message)
			{
			}

			public int getAccumulatedIntensity(int point)
			{
				lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqAxyz temp = this.axyz[point];
                // For example, argb 0x12345678 gives an intensity of 0x5678.
                System.Int32 intRet = (Int32)temp.argb & (Int32)0xFFFF;
                return (int)intRet;
			}

			/// <summary>
			/// The opacity accumulated along the ray, the high 16 bits of argb.
			/// </summary>
			public int getAccumulatedOpacity(int point)
			{
				lornevia.toolkit.imaging.CompositeProjector.CoordinateReply.cqAxyz temp = this.axyz[point];
				// For example, argb 0xFFFF0010 gives 0xFFFF, that is 65535, not -1, because the
				// mask removes the sign extension of the shift.
				return (temp.argb >> 16) & 0xFFFF;
			}
		}

		/// <summary>
		/// Zoom bounds used by setZoom. MAX_ZOOM is also the scale factor that setPreprocess uses
		/// before converting to an int.
		/// </summary>
		private const double MIN_ZOOM = 0.1;

		private const double MAX_ZOOM = 10.0;

		private const double MIN_QUALITY = 0.0;

		private const double MAX_QUALITY = 2.0;

		private const double EPSILON = 1.0E-6;

		/// <summary>
		/// These maps hold attached volumes and lights keyed by the input itself; the indexed
		/// getters use their key order.
		/// </summary>
		private lornevia.toolkit.Proxy.LinkMap volInputs;

		private lornevia.toolkit.Proxy.LinkMap lightInputs;

		private lornevia.toolkit.imaging.Topology.ConstraintExporter lim3;

		private lornevia.toolkit.imaging.Topology.Transform3Exporter xform;

		private lornevia.toolkit.imaging.Topology.LightExporter ambient;

		private java.awt.Dimension size;

		/// <summary>
		/// The message type of every property-setting packet built by Specific.
		/// </summary>
		private const int CPROJ_SET = 850;

		private int delta;

		/// <summary>
		/// This field is public, but assigning it directly bypasses setInput; setScene is the path
		/// that links the input.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public lornevia.toolkit.imaging.Topology.RasterExporter scene;

		private lornevia.toolkit.imaging.CompositeProjector.SceneMode policy;

		private double zoom;

		private bool atomic;

		private lornevia.toolkit.imaging.CompositeProjector.ColorMode color;

		private double quality;

		private double preprocess;

		private int background;

		/// <summary>
		/// The type sent by coordinateQuery, and the reply type that constructReply parses.
		/// </summary>
		private const int COORDQUERY = 852;

		private const int COORDREPLY = 216;

		/// <summary>
		/// Scene-mode values with explicit numbers 0 to 2, which setSceneMode sends as
		/// SET_EXT_REND_POLICY. Volume is the default.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class SceneMode : lornevia.toolkit.utility.Ordinal
		{
            public static readonly SceneMode Volume;
            public static readonly SceneMode Scene;
            public static readonly SceneMode Mixed;

            private static java.util.Vector ordinals = new java.util.Vector();

            static SceneMode()
            {
                Volume = new SceneMode("Volume", 0);
                Scene = new SceneMode("Scene", 1);
                Mixed = new SceneMode("Mixed", 2);
            }

			private SceneMode(string name, int value) : base(name, value, CompositeProjector.SceneMode.ordinals)
			{
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public override object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		/// <summary>
		/// The event types that constructEvent switches on and that the listener methods register
		/// under.
		/// </summary>
		private const int PRE_CPROJCOMPUTE = 138;

		private const int PRE_CPROJPIXCHANGE = 133;
	}
}
