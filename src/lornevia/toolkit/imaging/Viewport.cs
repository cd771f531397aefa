/*
 * Viewport stands in for a remote display node. Its inputs (raster, pixel table, 2D transform,
 * text, geometry) are wired through numbered setInput slots. Each scalar setting is cached in a
 * public field and pushed to the server as a Specific message holding one packed value. The
 * shutter mask and its gray background are sent as named properties, using atom ids that the
 * shared Names object looks up once per connection. Orientation data arrives either as events
 * after addOrientationListener or as a reply after queryOrientation, and constructEvent and
 * constructReply decode both into row and column vectors.
 */
using System;
using System.Text;
using lornevia.toolkit.utility;
using lornevia.toolkit.imaging;

namespace lornevia.toolkit.imaging
{
	public sealed class Viewport : Proxy, Topology.DisplayExporter
	{


		public static Viewport newInstance ( ImagingConnection connection )
		{
			return new Viewport ( connection );
		}
		//-------------------------------------------------------------------
		//--private 
		//-------------------------------------------------------------------
		private class Names : Atoms
		{
			/// <summary>
			/// Key under which the connection's association keeps its single Names instance, built
			/// on demand by FACTORY.
			/// </summary>
			private const string KEY = "..oereserved.Viewport.Names";
			private static readonly Association.Factory FACTORY = new NamesFactory ();

			/// <summary>
			/// These three names are preloaded in the constructor; the IAP_* names are not in this
			/// list and are fetched only in init.
			/// </summary>
			private static readonly string[] names = new string[]{_GEOM2_MASK, _BACKGROUND, _COLOR};

			/// <summary>
			/// Atom ids, where zero means not yet looked up.
			/// </summary>
			public int IAP_FLOAT;
			public int IAP_FLOATS;
			public int IAP_INTEGER;
			public int IAP_INTEGERS;
			public int IAP_BOOLEAN;

			public int COLOR;
			public int BACKGROUND;
			public int GEOM2_MASK;
			/// <summary>
			/// Only fields still zero are looked up, so calling init again on the shared instance
			/// repeats no lookup for a field already filled.
			/// </summary>
			public virtual void  init ()
			{
				if (BACKGROUND == 0)
					BACKGROUND = @get(_BACKGROUND);
				if (GEOM2_MASK == 0)
					GEOM2_MASK = @get(_GEOM2_MASK);
				if (IAP_FLOAT == 0)
					IAP_FLOAT = @get("IAP_FLOAT");
				if (IAP_FLOATS == 0)
					IAP_FLOATS = @get("IAP_FLOATS");
				if (IAP_INTEGER == 0)
					IAP_INTEGER = @get("IAP_INTEGER");
				if (IAP_INTEGERS == 0)
					IAP_INTEGERS = @get("IAP_INTEGERS");
				if (IAP_BOOLEAN == 0)
					IAP_BOOLEAN = @get("IAP_BOOLEAN");
				if (COLOR == 0)
					COLOR = @get(_COLOR);
			}
			private const string _GEOM2_MASK = "V2.Geom2Mask";
			private const string _BACKGROUND = "V2.Property.OutBg";
			/// <summary>
			/// Property type describing three byte values R, G and B, matching the three-byte array
			/// that updateBackground sends.
			/// </summary>
			private const string _COLOR = @"<property inputFormat=""Byte""><value>R</value><value>G</value><value>B</value></property>";

			/// <summary>
			/// Private, so instances are made only through NamesFactory, which getInstance hands to
			/// the association.
			/// </summary>
			private Names ( Connection connection )
				: base(connection)
			{
				this.preload(names);
			}

			public static Names getInstance ( Connection connection )
			{
				// Passes KEY, FACTORY and the connection as args; NamesFactory casts those args
				// back to Connection to build the instance.
				return (Names) connection.getAssociation ().@get (KEY, FACTORY, connection);
			}

			public class NamesFactory : Association.Factory
			{
				public virtual object newInstance ( string key, object args )
				{
					return new Names((Connection) args);
				}
			}
		}

		//-------------------------------------------------------------------

		private class Specific : Proxy.Specific
		{
			private Viewport outer;

			/// <summary>
			/// Addresses the message to the viewport's own id from me(), with the opcode as type;
			/// callers pack one value and then send.
			/// </summary>
			public Specific ( Viewport viewport, int type )
				: base(viewport.me(), type)
			{
				outer = viewport;
			}

		}

		private readonly Names names;
		/// <summary>
		/// Unlike the other inputs, the raster is kept as an int handle returned by setInput, and
		/// getRasterInput turns it back with fromHandle.
		/// </summary>
		public int raster = 0;
		public Topology.PixelTableExporter lut = null;
		public Topology.Transform2Exporter transform = null;
		public Topology.TextExporter text = null;
		public Topology.GeometryExporter geometry = null;
		/// <summary>
		/// Event type of orientation events, used both to build them in constructEvent and to
		/// register listeners.
		/// </summary>
		private const int PRE_V2VECTOR = 45;

		//-------------------------------------------------------------------
		//--private 
		//-------------------------------------------------------------------
		private const int V2_DELTA_PRIORITY = 590;
		/// <summary>
		/// Each of these fields caches the last value sent; the getters return the cache and do not
		/// query the server.
		/// </summary>
		public int delta = 0;

		private const int V2_OVERLAY = 593;
		public Viewport.OverlayPolicy overlay = Viewport.OverlayPolicy.Idle;

		private const int V2_OPT_HINT = 1005;
		public Viewport.OptimizePolicy optimize = Viewport.OptimizePolicy.Interaction;

		private const int V2_INTERACTIVE = 591;
		public float interactivity = (float)(1.0);

		private const int V2_INTERP = 592;
		public Interpolation interpolation = Interpolation.Bilinear;

		private const int V2_BG = 598;
		/// <summary>
		/// Stays negative infinity until setRasterBackground is called.
		/// </summary>
		public double background = java.lang.Double.NEGATIVE_INFINITY;

		/// <summary>
		/// Null means no mask properties are set.
		/// </summary>
		public Viewport.Shape shutter = null;

		/// <summary>
		/// V2_QVECTOR is the request opcode sent by queryOrientation; V2_RVECTOR is the reply type
		/// matched in constructReply.
		/// </summary>
		private const int V2_QVECTOR = 595;
		private const int V2_RVECTOR = 265;

		public Viewport ( Connection connection )
			: base(connection, 107)
		{
			// The atoms must be filled here, before setShutter or updateBackground use
			// names.BACKGROUND, GEOM2_MASK, COLOR or IAP_INTEGERS.
			names = Names.getInstance(connection);
			names.init();
		}

		/// <summary>
		/// Only PRE_V2VECTOR yields an event; every other type gives null.
		/// </summary>
		public override Event constructEvent ( int type , ReadBuffer message )
		{
			switch (type)
			{
				case PRE_V2VECTOR:
					return new Viewport.OrientationEvent(this, message);
			}
			return null;
		}

		/// <summary>
		/// Only V2_RVECTOR yields a reply; every other type gives null.
		/// </summary>
		public override Reply constructReply ( int type , ReadBuffer message )
		{
			switch (type)
			{
				case V2_RVECTOR:
					return new Viewport.OrientationReply(this, message);
			}
			return null;
		}

		public void setRasterInput ( Topology.RasterExporter raster )
		{
			// Slot 1; the old handle is passed in so setInput can replace that input.
			this.raster = setInput(this.raster, (Proxy) raster, 1);
		}

		public Topology.RasterExporter getRasterInput ()
		{
			return ((Topology.RasterExporter) fromHandle(raster));
		}

		public void setPixelTransformer ( Topology.PixelTableExporter lut )
		{
			// The other inputs use slots 4, 3, 10 and 12; the old proxy is passed in and
			// setInput's result becomes the new cached value.
			this.lut = (Topology.PixelTableExporter) this.setInput((Proxy) this.lut, (Proxy) lut, 4);
		}

		public Topology.PixelTableExporter getPixelTransformer ()
		{

			return this.lut;
		}

		public void setTransformer ( Topology.Transform2Exporter transform )
		{
			this.transform = (Topology.Transform2Exporter) this.setInput((Proxy) this.transform, (Proxy) transform, 3);
		}

		public Topology.Transform2Exporter getTransformer ()
		{
			return this.transform;
		}

		public void setTextInput ( Topology.TextExporter text )
		{
			this.text = (Topology.TextExporter) this.setInput((Proxy) this.text, (Proxy) text, 10);
		}

		public Topology.TextExporter getTextInput ()
		{
			return this.text;
		}

		public void setGeometryInput ( Topology.GeometryExporter geometry )
		{
			this.geometry = (Topology.GeometryExporter) this.setInput((Proxy) this.geometry, (Proxy) geometry, 12);
		}

		public Topology.GeometryExporter getGeometryInput ()
		{
			return this.geometry;
		}

		public void setDeltaPriority ( int delta )
		{
			// The field is set before sending, so if send throws, the cache already holds the new
			// value.
			this.delta = delta;
			new Viewport.Specific(this, V2_DELTA_PRIORITY).pack(delta).send();
		}

		public int getDeltaPriority ()
		{
			return this.delta;
		}

		public void setOverlayPolicy ( Viewport.OverlayPolicy policy )
		{
			this.overlay = policy;
			// The policy's ordinal value is what goes on the wire, not its name.
			new Viewport.Specific(this, V2_OVERLAY).pack(policy.value).send();
		}

		public Viewport.OverlayPolicy getOverlayPolicy ()
		{
			return this.overlay;
		}

		public void setOptimizePolicy ( Viewport.OptimizePolicy policy )
		{
			this.optimize = policy;
			new Viewport.Specific(this, V2_OPT_HINT).pack(policy.value).send();
		}

		public Viewport.OptimizePolicy getOptimizePolicy ()
		{
			return this.optimize;
		}

		public void setInteractivity ( float value )
		{
			this.interactivity = value;
			// Packed as a float; setRasterBackground packs a double instead.
			new Viewport.Specific(this, V2_INTERACTIVE).pack(value).send();
		}

		public float getInteractivity ()
		{
			return this.interactivity;
		}

		public void setInterpolationPolicy ( Interpolation policy )
		{
			this.interpolation = policy;
			new Viewport.Specific(this, V2_INTERP).pack(policy.value).send();
		}

		public Interpolation getInterpolationPolicy ()
		{
			return this.interpolation;
		}

		public void setRasterBackground ( double value )
		{
			this.background = value;
			new Viewport.Specific(this, V2_BG).pack(value).send();
		}

		public double getRasterBackground ()
		{
			return this.background;
		}

		/// <summary>
		/// Keeps only the low 8 bits and repeats them for R, G and B. For example, 0x1A3 becomes
		/// 0xA3, sent as sbyte -93 in all three channels.
		/// </summary>
		private void updateBackground ( int background )
		{
			sbyte v = (sbyte) (background & 0xFF);
			this.setProperty(names.BACKGROUND, names.COLOR, new sbyte[]{v, v, v});
		}

		public void setShutter ( Viewport.Shape value )
		{
			// Compared by reference, so changes made to the same Shape object are not resent;
			// passing a copy() forces an update.
			if (this.shutter == value)
			{
				return ;
			}
			this.shutter = value;
			if (shutter == null)
			{
				// Clearing the shutter removes both the mask and its background property.
				this.removeProperty(names.GEOM2_MASK);
				this.removeProperty(names.BACKGROUND);
			}
			else
			{
				// A shape whose geom is null is stored, but no property is sent, so any mask
				// properties from an earlier shape stay set.
				if (shutter.geom != null)
				{
					// Four integers: the geometry handle, the shape id, 0, and 1 when complement
					// is set, else 0.
					this.setProperty(names.GEOM2_MASK, names.IAP_INTEGERS, new int[]{shutter.geom.handle, shutter.id, 0, !shutter.complement?0:1});
					this.updateBackground(shutter.background);
				}
			}
		}

		public Viewport.Shape getShutter ()
		{
			return this.shutter;
		}

		/// <summary>
		/// Needs a shutter to be set, or reading shutter.background throws. This changes the Shape
		/// object shared with the caller and sends the background even when geom is null.
		/// </summary>
		public void setShutterBackground ( int background )
		{
			if (shutter.background == background)
				return ;
			shutter.background = background;
			this.updateBackground(shutter.background);
		}

		public void addOrientationListener ( Proxy.Listener listener )
		{
			// Listeners are kept under the same type that constructEvent decodes.
			this.addEventListener(PRE_V2VECTOR, listener);
		}

		public void removeOrientationListener ( Proxy.Listener listener )
		{
			this.removeEventListener(PRE_V2VECTOR, listener);
		}

		public void queryOrientation ( Proxy.Listener listener, object token )
		{
			// The only payload of the request is the value addListener returns for this listener
			// and token.
			new Viewport.Specific(this, V2_QVECTOR).pack(addListener(listener, token)).send();
		}

		/// <summary>
		/// Accepts "#RRGGBB" (7 chars) or a 13-char form with four hex digits per channel. Casting
		/// to sbyte keeps the low byte, so "#FF8000" gives -1, -128, 0, and a channel "1234" gives
		/// 0x34. Non-hex text makes parseInt throw.
		/// </summary>
		public static sbyte[] getRGB ( string color )
		{
			// Rejects null, any length other than 7 or 13, and text not starting with '#'.
			if ((null == color) || ((7 != color.Length) && (13 != color.Length)) || (0 != color.IndexOf('#')))
				throw new java.lang.IllegalArgumentException("Viewport.dicomRGB: invalid argument <" + color + ">");

			string hex = 7 != color.Length?color.Substring(1, (5) - (1)):color.Substring(1, (3) - (1));
			string heg = 7 != color.Length?color.Substring(5, (9) - (5)):color.Substring(3, (5) - (3));
			string heb = 7 != color.Length?color.Substring(9, (13) - (9)):color.Substring(5, (7) - (5));

			return new sbyte[]{(sbyte) java.lang.Integer.parseInt(hex, 16), (sbyte) java.lang.Integer.parseInt(heg, 16), (sbyte) java.lang.Integer.parseInt(heb, 16)};

		}

		//-------------------------------------------------------------------
		//--public 
		//-------------------------------------------------------------------




        public class OverlayPolicy : Ordinal
        {
            /// <summary>
            /// Declared before the instances so that it is already created when static
            /// initialisation, which runs in textual order, builds Off and the others.
            /// </summary>
            private static readonly java.util.Vector ordinals = new java.util.Vector();

            public static readonly Viewport.OverlayPolicy Off = new Viewport.OverlayPolicy("Off");
            public static readonly Viewport.OverlayPolicy Idle = new Viewport.OverlayPolicy("Idle");
            public static readonly Viewport.OverlayPolicy Last = new Viewport.OverlayPolicy("Last");
            public static readonly Viewport.OverlayPolicy Always = new Viewport.OverlayPolicy("Always");
            public static readonly Viewport.OverlayPolicy Interact = new Viewport.OverlayPolicy("Interact");

            private OverlayPolicy(System.String name)
                : base(name, ordinals)
            {
            }
        }
		//-------------------------------------------------------------------
		//--public 
		//-------------------------------------------------------------------
		public class OptimizePolicy : Ordinal
		{
            /// <summary>
            /// Must stay above the instances, for the same reason as in OverlayPolicy.
            /// </summary>
            private static readonly java.util.Vector ordinals = new java.util.Vector();

			public static readonly Viewport.OptimizePolicy Interaction = new Viewport.OptimizePolicy("Interaction");
            public static readonly Viewport.OptimizePolicy Cine = new Viewport.OptimizePolicy("Cine");
            public static readonly Viewport.OptimizePolicy MinimumMemory= new Viewport.OptimizePolicy("MinimumMemory");
			public static readonly Viewport.OptimizePolicy LowMemory = new Viewport.OptimizePolicy("LowMemory");

            private OptimizePolicy(System.String name)
                : base(name, ordinals)
            {
			}
		}
        //-------------------------------------------------------------------
        //--public 
        //-------------------------------------------------------------------

        public class Shape
        {
            /// <summary>
            /// id and geom are fixed; complement and background can change, and
            /// setShutterBackground writes background.
            /// </summary>
            public readonly int id;
            public readonly Proxy geom;
            public bool complement = false;
            public int background;
            public Shape(Proxy geom, int id, int background)
            {
                this.geom = geom;
                this.id = id;
                complement = false;
                this.background = background;
            }

            public Shape(Proxy geom, int id, bool complement, int background)
            {
                this.geom = geom;
                this.id = id;
                this.complement = complement;
                this.background = background;
            }

            /// <summary>
            /// Copies share the same geom reference but are distinct objects, so setShutter treats
            /// a copy as a change.
            /// </summary>
            public virtual Viewport.Shape copy()
            {
                return new Viewport.Shape(geom, id, complement, background);
            }

        }

		//-------------------------------------------------------------------
		//--public 
		//-------------------------------------------------------------------
		sealed public class OrientationEvent:Proxy.Event
		{
			public readonly Vector row;
			public readonly Vector column;
			public OrientationEvent ( Proxy source, ReadBuffer message )
				: base(source, message)
			{
				// The constructor reads row then column after the base header; the decoder below
				// must read in the same order.
				this.row = Vector.unpack(message);
				this.column = Vector.unpack(message);
			}

			sealed public class Decoder:Proxy.EventDecoder
			{


				/// <summary>
				/// Reads the message in the same order as the constructor so it can print it
				/// without building an event.
				/// </summary>
				public override java.lang.StringBuffer decode ( ReadBuffer message, java.lang.StringBuffer sb )
				{
		   			sb = base.decode(message, sb);
					sb.append(": ").append(java.lang.Class.FromType(typeof (Viewport.OrientationEvent)).getName()).append(" ... ");
					Vector row = Vector.unpack(message);
					sb.append("row: ").append(row).append(", ");
					Vector column = Vector.unpack(message);
					sb.append("col: ").append(column);
					return sb;
				}
			}
		}
        //-------------------------------------------------------------------
        //--public 
        //-------------------------------------------------------------------
        public class OrientationReply : Proxy.Reply
        {
            public readonly Vector row;
            public readonly Vector column;
            public OrientationReply(Proxy source, ReadBuffer message)
                : base(source, message)
            {
                // Two ints are skipped before the vectors; the decoder skips the same two to stay
                // aligned.
                message.skipInt();
                message.skipInt();
                this.row = Vector.unpack(message);
                this.column = Vector.unpack(message);
            }

            sealed public class Decoder : Proxy.ReplyDecoder
            {

                public override java.lang.StringBuffer decode(ReadBuffer message, java.lang.StringBuffer sb)
                {
                    sb = base.decode(message, sb);
                    sb.append(": ").append(java.lang.Class.FromType(typeof(Viewport.OrientationReply)).getName()).append(" ... ");
                    message.skipInt();
                    message.skipInt();
                    Vector row = Vector.unpack(message);
                    sb.append("row: ").append(row).append(", ");
                    Vector column = Vector.unpack(message);
                    sb.append("col: ").append(column);
                    return sb;
                }
            }
        }
	}
}
