/*
 * Mirrors one server-side cross-reference object, which links geometries to the rasters, cut
 * surfaces or plain integer ids they intersect, and sends every change to the server as a typed
 * property or a coded command message. Setters keep a local copy of each value and push it under a
 * property tag. The tags are resolved per connection by the nested Names cache, which the
 * constructor and the static helpers initialise before use. Each (geometry, geometryID) pair added
 * through addIntersection is recorded in a locked map, so removeIntersection can later undo the
 * input wiring and send the same intersection id back. Marker and update calls name an
 * intersection by an id, and for exporters that id is the proxy handle, the same value
 * addIntersection sent.
 */
using System;
using lornevia.toolkit.utility;
using java.lang;
namespace lornevia.toolkit.imaging
{
	
	/// <summary>
	/// Each public mutator either writes a property through the inherited
	/// setProperty/removeProperty or builds a Specific message, packs arguments in a fixed order
	/// and sends it; nothing is batched.
	/// </summary>
	public class CrossReference:Proxy
	{
		/// <summary>
		/// Static factory that passes the connection straight to the constructor.
		/// </summary>
		public static CrossReference newInstance(ImagingConnection connection)
		{
			return new CrossReference(connection);
		}
		/// <summary>
		/// The defaults below match what the getters report before any setter runs, but none of
		/// them is sent to the server here; only later setter calls push values.
		/// </summary>
		public CrossReference(Connection connection):base(connection, 1006)
		{
			
			m_basis = null;
			m_basisPixelSize = new double[]{1.0, 1.0};
			m_crossHairGap = 0.0;
			m_crossHairMarkSize = 0.0;
			m_frozen = false;
			xns = new java.util.HashMap();
			
			// Names is shared per connection, and init fills only tags that are still zero, so
			// building a second instance does not repeat resolved lookups.
			names = Names.getInstance(connection);
			names.init();
		}
		/// <summary>
		/// Lets callers set a raster's pixel size without a CrossReference instance; the double
		/// array is handed to the raster as given, unlike setBasisPixelSize, which narrows to
		/// floats.
		/// </summary>
		public static void setRasterPixelSize(Raster raster, double[] pixelSize)
		{
			raster.setProperty(Names.getInstance(raster.connection).init().XREF_PROP_SET_RASTER_PIXEL_SIZE, 0, pixelSize);
		}
		
		/// <summary>
		/// Exposes the resolved tag so callers can set the thickness property on rasters
		/// themselves.
		/// </summary>
		public static int getRasterThicknessTag(Connection connection)
		{
			return Names.getInstance(connection).init().XREF_PROP_SET_RASTER_THICKNESS;
		}
		
		public static int getStackPixelSizeTag(Connection connection)
		{
			return Names.getInstance(connection).init().XREF_PROP_SET_STACK_PIXEL_SIZE;
		}
		
		public virtual double[] getBasisPixelSize()
		{
			// Returns the stored array itself, so a caller writing into it changes the cached
			// value without anything being sent.
			return this.m_basisPixelSize;
		}
		
		/// <summary>
		/// Copies only the first two entries, so size must hold at least two; the values are
		/// narrowed to float when sent.
		/// </summary>
		public virtual void  setBasisPixelSize(double[] size)
		{
			m_basisPixelSize = new double[]{size[0], size[1]};
			// With no basis the property is removed rather than sent; setBasis replays the stored
			// size once a basis exists, so the value is not lost.
			if (m_basis != null)
			{
				setProperty(names.XREF_PROP_SET_BASIS_PIXEL_SIZE, names.IAP_FLOAT, new float[]{(float) size[0], (float) size[1]});
			}
			else
			{
				removeProperty(names.XREF_PROP_SET_BASIS_PIXEL_SIZE);
			}
		}
		
		public virtual Topology.RasterExporter getBasis()
		{
			return this.m_basis;
		}
		
		public virtual void  setBasis(Topology.RasterExporter raster)
		{
			// setInput swaps the old basis for the new one on input 1, and its result becomes
			// m_basis; passing null leaves no basis and sends no basis property.
			m_basis = (Topology.RasterExporter) setInput((Proxy) m_basis, (Proxy) raster, 1);
			
			if (m_basis != null)
			{
				// The basis handle goes first because setBasisPixelSize only sends the size while
				// m_basis is non-null.
				setProperty(names.XREF_PROP_SET_BASIS, names.IAP_INTEGER, new int[]{((Proxy) m_basis).handle});
				setBasisPixelSize(m_basisPixelSize);
			}
		}
		
		public virtual double getCrossHairGap()
		{
			return this.m_crossHairGap;
		}
		
		public virtual void  setCrossHairGap(double gap)
		{
			// The gap is stored and sent unclamped, unlike the mark size.
			m_crossHairGap = gap;
			setProperty(names.XREF_PROP_SET_CROSSHAIR_GAP, names.IAP_FLOAT, new float[]{(float) m_crossHairGap});
		}
		
		public virtual void  setCrossHairMarkSize(double size)
		{
			// Clamps to [0, 1] before storing, so 1.5 becomes 1 and -0.2 becomes 0, and the getter
			// returns the clamped value.
			if (size < 0)
				size = 0;
			if (size > 1)
				size = 1;
			m_crossHairMarkSize = size;
			setProperty(names.XREF_PROP_SET_CROSSHAIR_MARK_SIZE, names.IAP_FLOAT, new float[]{(float) m_crossHairMarkSize});
		}
		
		public virtual double getCrossHairMarkSize()
		{
			return this.m_crossHairMarkSize;
		}
		
		public virtual bool isFrozen()
		{
			return this.m_frozen;
		}
		
		public virtual void  setFrozen(bool frozen)
		{
			// Sends only on a change, so setFrozen(false) on a fresh instance sends nothing; true
			// is encoded as 1 and false as 0.
			if (m_frozen != frozen)
			{
				m_frozen = frozen;
				setProperty(names.XREF_PROP_SET_FROZEN, names.IAP_INTEGER, new int[]{m_frozen ? 1 : 0});
			}
		}
		
		public virtual void  addIntersection(Topology.RasterExporter raster, Topology.GeometryExporter geometry, int geometryID)
		{
			if (raster == null)
				return ;
			
			lock (xns)
			{
                // Key is the (geometry, geometryID) pair; if it is already registered the call
                // does nothing, even when a different raster is given.
                Placeholder placeholder = new Placeholder(geometry, geometryID);
				if (!xns.containsKey(placeholder))
				{
					xns.put(placeholder, raster);
					// Adds the raster on input 1 without removing anything (old input is null);
					// removeIntersection later disconnects it from the same input.
					setInput(null, (Proxy) raster, 1);
					// The raster's handle is sent as the intersection id, with numPoints
					// defaulting to 0 in xrefElement.
					new Specific(this, XREF_INSERT_GEOMID).pack(new xrefElement(((Proxy) raster).handle, ((Proxy) geometry).handle, geometryID)).send();
				}
			}
		}
		
		public virtual void  addIntersection(Topology.CutSurfaceExporter cutSurface, Topology.GeometryExporter geometry, int geometryID)
		{
            // Same as the four-argument form with numPoints 0.
            addIntersection(cutSurface, geometry, geometryID, 0);
		}

		public virtual void addIntersection(Topology.CutSurfaceExporter cutSurface, Topology.GeometryExporter geometry, int geometryID, int numPoints)
		{
			if (cutSurface == null)
				return ;
			
			lock (xns)
			{
                Placeholder placeholder = new Placeholder(geometry, geometryID);
				if (!xns.containsKey(placeholder))
				{
					xns.put(placeholder, cutSurface);
					// Cut surfaces use input 13; removeIntersection picks 1 or 13 by the stored
					// exporter's type, so the two must stay in step.
					setInput(null, (Proxy) cutSurface, 13);
					new Specific(this, XREF_INSERT_GEOMID).pack(new xrefElement(((Proxy) cutSurface).handle, ((Proxy) geometry).handle, geometryID, numPoints)).send();
				}
			}
		}

		public virtual void addIntersection(int intersectionID, Topology.GeometryExporter geometry, int geometryID)
		{
            // Same as the four-argument form with numPoints 0.
            addIntersection(intersectionID, geometry, geometryID, 0);
		}

		public virtual void addIntersection(int intersectionID, Topology.GeometryExporter geometry, int geometryID, int numPoints)
		{
            Placeholder placeholder = new Placeholder(geometry, geometryID);

            if (xns.containsKey(placeholder))
				return ;
			
			lock (xns)
			{
				// The id is stored boxed so removeIntersection can tell it apart from an exporter
				// and send it back unchanged; no input is wired because there is no proxy.
				xns.put(placeholder, new java.lang.Integer(intersectionID));
				new Specific(this, XREF_INSERT_GEOMID).pack(new xrefElement(intersectionID, ((Proxy) geometry).handle, geometryID, numPoints)).send();
			}
		}
		
		public virtual void  addIntersectionMarker(Topology.RasterExporter raster, int geometryID, int color, int size)
		{
			if (raster == null)
				return ;
			
			// Markers for a raster are addressed by its handle, the same id addIntersection sent
			// for it.
			addIntersectionMarker(((Proxy) raster).handle, geometryID, color, size);
		}

		public virtual void addIntersectionMarker(Topology.RasterExporter raster, int geometryID, Pixmap pixmap, int hotx, int hoty, string name, System.String transparent)
		{
			if (raster == null)
				return ;
			
			addIntersectionMarker(((Proxy) raster).handle, geometryID, pixmap, hotx, hoty, name, transparent);
		}
		
		public virtual void  addIntersectionMarker(int intersectionID, int geometryID, Pixmap pixmap, int hotx, int hoty, System.String name, System.String transparent)
		{
			if (pixmap == null)
			{
				throw new java.lang.IllegalArgumentException("pixmap is undefined");
			}
			
			// Writes name and hot spot into the caller's pixmap, so the caller's object is changed
			// as well.
			pixmap.setName(name);
			pixmap.setHotX(hotx);
			pixmap.setHotY(hoty);
			addIntersectionMarker(intersectionID, geometryID, pixmap, transparent);
		}
		
		public virtual void  addIntersectionMarker(int intersectionID, int geometryID, int color, int size)
		{
			Pixmap pixmap = new Pixmap(color, size);
			if (pixmap == null)
			{
				throw new java.lang.IllegalArgumentException("pixmap is undefined");
			}
			
			// Hot spot sits at size / 2 with integer division, so size 9 gives (4, 4); no
			// transparent value is passed.
			pixmap.setHotX(size / 2);
			pixmap.setHotY(size / 2);
			addIntersectionMarker(intersectionID, geometryID, pixmap, (System.String) null);
			return ;
		}
		
		public virtual void  addIntersectionMarker(int intersectionID, int geometryID, Pixmap pixmap, System.String transparent)
		{
			
			// The pixmap returned by Geometry.transparentPixmap, not the argument itself, is what
			// gets sent.
			addIntersectionMarker(intersectionID, geometryID, Geometry.transparentPixmap(pixmap, transparent, true));
		}
		
		public virtual void  addIntersectionMarker(int intersectionID, int geometryID, Pixmap map)
		{
			// Sends intersection id, geometry id, a byte count and then the pixmap body; with
			// map.Length() of 100 the count is 28 + 100 + 1 = 129.
			new Specific(this, XREF_ADD_MARKER).pack(intersectionID).pack(geometryID).pack(SIZE_PIXMAP + map.Length() + 1).pack(map).send();
		}
		
		public virtual void  removeIntersectionMarker(int intersectionID, int geometryID)
		{
			// A marker is identified only by the (intersectionID, geometryID) pair.
			new Specific(this, XREF_REMOVE_MARKER).pack(intersectionID).pack(geometryID).send();
		}
		
		public virtual void  removeIntersectionMarker(Topology.RasterExporter raster, int geometryID)
		{
			removeIntersectionMarker(((Proxy) raster).handle, geometryID);
		}
		
		public virtual void  updateMarkerLocation(int intersectionID, int geometryID, MarkerLocation type, int[] segmentIndices, float[] distances)
		{
			// Sends the pair count, then each segment index followed by its distance; two segments
			// give count 2, idx0, d0, idx1, d1. distances must be at least as long as
			// segmentIndices.
			Specific specific = new Specific(this, XREF_UPDATE_MARKER_LOCATION).pack(intersectionID).pack(geometryID).pack(type.value).pack(segmentIndices.Length);
			for (int i = 0; i < segmentIndices.Length; i++)
			{
				specific.pack(segmentIndices[i]).pack(distances[i]);
			}
			specific.send();
		}
		
		public virtual void  updateMarkerLocation(Topology.RasterExporter raster, int geometryID, MarkerLocation type, int[] segmentIndices, float[] distances)
		{
			updateMarkerLocation(((Proxy) raster).handle, geometryID, type, segmentIndices, distances);
		}
		
		public virtual void  updateMarkerLocation(Topology.CutSurfaceExporter cutSurface, int geometryID, MarkerLocation type, int[] segmentIndices, float[] distances)
		{
			updateMarkerLocation(((Proxy) cutSurface).handle, geometryID, type, segmentIndices, distances);
		}
		
		public virtual void  updateIntersection(int intersectionID, int width, int height, double thickness, Vector row, Vector column, Vector origin)
		{
			// Same as the eight-argument form with numPoints 0.
			updateIntersection(intersectionID, width, height, thickness, row, column, origin, 0);
		}
		
		public virtual void  updateIntersection(int intersectionID, int width, int height, double thickness, Vector row, Vector column, Vector origin, int numPoints)
		{
			// The fields go out in the order xrefIntersection is packed: id, width, height,
			// thickness, the three vectors, numPoints.
			new Specific(this, XREF_UPDATE_INTERSECTION).pack(new xrefIntersection(intersectionID, width, height, thickness, row, column, origin, numPoints)).send();
		}
		
		public virtual void  updateIntersection(Topology.RasterExporter raster, int width, int height, double thickness, Vector row, Vector column, Vector origin)
		{
			updateIntersection(((Proxy) raster).handle, width, height, thickness, row, column, origin);
		}
		
		public virtual void  updateIntersection(Topology.CutSurfaceExporter cutSurface, int width, int height, double thickness, Vector row, Vector column, Vector origin)
		{
			// Goes through the seven-argument overload, so numPoints is 0; the next overload
			// forwards an explicit count.
			updateIntersection(((Proxy) cutSurface).handle, width, height, thickness, row, column, origin);
		}

		public virtual void updateIntersection(Topology.CutSurfaceExporter cutSurface, int width, int height, double thickness, Vector row, Vector column, Vector origin, int numPoints)
		{
			updateIntersection(((Proxy) cutSurface).handle, width, height, thickness, row, column, origin, numPoints);
		}
		
		public virtual void  updateIntersectionType(int intersectionID, IntersectionType type)
		{
			// Only the type's integer value is sent.
			new Specific(this, XREF_UPDATE_INTERSECTION_TYPE).pack(intersectionID).pack(type.value).send();
		}
		
		public virtual void  updateIntersectionType(Topology.RasterExporter raster, IntersectionType type)
		{
			updateIntersectionType(((Proxy) raster).handle, type);
		}
		
		public virtual void  updateIntersectionType(Topology.CutSurfaceExporter cutSurface, IntersectionType type)
		{
			updateIntersectionType(((Proxy) cutSurface).handle, type);
		}
		
		public virtual void  updateIntersectionPixelSize(int intersectionID, double[] pixelSize)
		{
			// Sends only the first two entries, so pixelSize needs at least two, packed as
			// doubles.
			new Specific(this, XREF_UPDATE_INTERSECTION_PIXEL_SIZE).pack(intersectionID).pack(pixelSize[0]).pack(pixelSize[1]).send();
		}
		
		
		public virtual void  updateIntersectionPixelSize(Topology.RasterExporter raster, double[] pixelSize)
		{
			updateIntersectionPixelSize(((Proxy) raster).handle, pixelSize);
		}
		
		
		public virtual void  updateIntersectionPixelSize(Topology.CutSurfaceExporter cutSurface, double[] pixelSize)
		{
			updateIntersectionPixelSize(((Proxy) cutSurface).handle, pixelSize);
		}
		
		public virtual void  removeIntersection(Topology.GeometryExporter geometry, int geometryID)
		{
			Proxy exporter;
			int intersectionID;

            lock (xns)
			{
                Placeholder placeholder = new Placeholder(geometry, geometryID);

                // A pair that was never added, or was already removed, is ignored.
                if (xns.containsKey(placeholder))
				{
					if (xns.get(placeholder) is Topology.RasterExporter || xns.get(placeholder) is Topology.CutSurfaceExporter)
					{
						exporter = (Proxy) xns.get(placeholder);
						xns.remove(placeholder);
						// Disconnects the exporter from the input it was added on, 1 for rasters
						// and 13 otherwise, before the removal message is sent.
						setInput(exporter, null, (exporter is Topology.RasterExporter) ? 1 : 13);
						// The removal message carries the same intersection id as the insert (the
						// handle or the stored integer), with numPoints 0.
						new Specific(this, XREF_REMOVE_GEOMID).pack(new xrefElement(exporter.handle, ((Proxy) geometry).handle, geometryID)).send();
					}
					else
					{
						intersectionID = ((java.lang.Integer) xns.get(placeholder)).intValue();
						xns.remove(placeholder);
						new Specific(this, XREF_REMOVE_GEOMID).pack(new xrefElement(intersectionID, ((Proxy) geometry).handle, geometryID)).send();
					}
				}
			}
		}
		
		private Topology.RasterExporter m_basis;
		private double[] m_basisPixelSize;
		private double m_crossHairGap;
		private double m_crossHairMarkSize;
		private bool m_frozen;
		/// <summary>
		/// Keyed by Placeholder; a value is either the exporter proxy or a boxed integer id. Add
		/// and remove paths lock on it.
		/// </summary>
		private java.util.HashMap xns;
		/// <summary>
		/// Message type codes passed to Specific.
		/// </summary>
		private const int XREF_INSERT_GEOMID = 4010;
		private const int XREF_REMOVE_GEOMID = 4011;
		private const int XREF_UPDATE_INTERSECTION = 4012;
		private const int XREF_UPDATE_INTERSECTION_TYPE = 4013;
		private const int XREF_UPDATE_INTERSECTION_PIXEL_SIZE = 4014;
		private const int XREF_ADD_MARKER = 4015;
		private const int XREF_REMOVE_MARKER = 4016;
		private const int XREF_UPDATE_MARKER_LOCATION = 4017;
		private readonly Names names;
		private const int SIZE_INT = 4;
		private const int SIZE_PIXMAP = 28;
		
		/// <summary>
		/// Per-connection table that turns the fixed strings in names into integer tags; the
		/// constructor preloads them and init copies each into a public field.
		/// </summary>
		private class Names:Atoms
		{
			/// <summary>
			/// Each string here must match one of the get calls in init.
			/// </summary>
			private static readonly string[] names = { "CrossReference.setBasis", "CrossReference.setBasisPixelSize", "CrossReference.setCrossHairGap", "CrossReference.setCrossHairMarkSize", "CrossReference.setRasterPixelSize", "CrossReference.setRasterThickness", "CrossReference.setFrozen", "CrossReference.setStackPixelSize", "IAP_INTEGER", "IAP_FLOAT", "<property inputFormat=\"Float\"><value>x</value><value>y</value></property>" };
			/// <summary>
			/// Key under which the single Names for a connection is stored in its association.
			/// </summary>
			private static readonly System.String KEY = "..oereserved.CrossReference.Names";
			private static readonly Association.Factory FACTORY;
			public int XREF_PROP_SET_BASIS;
			public int XREF_PROP_SET_BASIS_PIXEL_SIZE;
			public int XREF_PROP_SET_CROSSHAIR_GAP;
			public int XREF_PROP_SET_CROSSHAIR_MARK_SIZE;
			public int XREF_PROP_SET_RASTER_PIXEL_SIZE;
			public int XREF_PROP_SET_RASTER_THICKNESS;
			public int XREF_PROP_SET_FROZEN;
			public int XREF_PROP_SET_STACK_PIXEL_SIZE;
			public int IAP_INTEGER;
			public int IAP_FLOAT;
			public int IAP_POINT;
			
			private Names(Connection connection):base(connection)
			{
				preload(names);
			}
			
			public virtual Names init()
			{
				// A tag of zero counts as unresolved, so each init call retries only the fields
				// still zero.
				if (XREF_PROP_SET_BASIS == 0)
					XREF_PROP_SET_BASIS = get("CrossReference.setBasis");
				if (XREF_PROP_SET_BASIS_PIXEL_SIZE == 0)
					XREF_PROP_SET_BASIS_PIXEL_SIZE = get("CrossReference.setBasisPixelSize");
				if (XREF_PROP_SET_CROSSHAIR_GAP == 0)
					XREF_PROP_SET_CROSSHAIR_GAP = get("CrossReference.setCrossHairGap");
				if (XREF_PROP_SET_CROSSHAIR_MARK_SIZE == 0)
					XREF_PROP_SET_CROSSHAIR_MARK_SIZE = get("CrossReference.setCrossHairMarkSize");
				if (XREF_PROP_SET_RASTER_PIXEL_SIZE == 0)
					XREF_PROP_SET_RASTER_PIXEL_SIZE = get("CrossReference.setRasterPixelSize");
				if (XREF_PROP_SET_RASTER_THICKNESS == 0)
					XREF_PROP_SET_RASTER_THICKNESS = get("CrossReference.setRasterThickness");
				if (XREF_PROP_SET_FROZEN == 0)
					XREF_PROP_SET_FROZEN = get("CrossReference.setFrozen");
				if (XREF_PROP_SET_STACK_PIXEL_SIZE == 0)
					XREF_PROP_SET_STACK_PIXEL_SIZE = get("CrossReference.setStackPixelSize");
				if (IAP_INTEGER == 0)
					IAP_INTEGER = get("IAP_INTEGER");
				if (IAP_FLOAT == 0)
					IAP_FLOAT = get("IAP_FLOAT");
				if (IAP_POINT == 0)
					IAP_POINT = get("<property inputFormat=\"Float\"><value>x</value><value>y</value></property>");
				return this;
			}
			
			public static Names getInstance(Connection connection)
			{
				// FACTORY builds a Names from the connection passed as args when the association
				// needs one.
				return (Names) connection.getAssociation().get(KEY, FACTORY, connection);
			}

			public class NamesFactory:Association.Factory
			{
				public virtual object newInstance(System.String key, System.Object args)
				{
					return new Names((Connection) args);
				}
				
				public NamesFactory():base()
				{
				}
			}
			static Names()
			{
				FACTORY = new NamesFactory();
			}
		}

		public class IntersectionType:HashOrdinal
		{
			/// <summary>
			/// Must be declared before the constants below, because C# runs static field
			/// initialisers in textual order and each constant registers itself in this vector.
			/// </summary>
			private static java.util.Vector ordinals = new java.util.Vector();
			public static readonly IntersectionType Line = new IntersectionType("line", 0);
			public static readonly IntersectionType Thickness = new IntersectionType("thickness", 1);
			public static readonly IntersectionType Surface = new IntersectionType("surface", 2);
			public static readonly IntersectionType CrossHair = new IntersectionType("crossHair", 3);

			public IntersectionType(System.String name, int value):base(name, value, ordinals)
			{
				
			}
			
			public static int lookup(System.String name)
			{
				return seek(name, ordinals);
			}
			
			/// <summary>
			/// An unknown value gives a new instance named by its digits, so 7 yields one named "7"
			/// with value 7.
			/// </summary>
			public static IntersectionType lookup(int value)
			{
				System.Object ordinal = seek(value, ordinals);
				if (ordinal is IntersectionType)
					return (IntersectionType) ordinal;
				return new IntersectionType(value.ToString(), value);
			}
		}

		/// <summary>
		/// Field order matches the four ints that Specific.pack(xrefElement) writes.
		/// </summary>
		private class xrefElement
		{
			public int intersectionID;
			public int geometry;
			public int geometryID;
			public int numPoints;

			public xrefElement(int intersectionID, int geometry, int geometryID)
			{
				this.intersectionID = intersectionID;
				this.geometry = geometry;
				this.geometryID = geometryID;
				numPoints = 0;
			}
			
			public xrefElement(int intersectionID, int geometry, int geometryID, int numPoints)
			{
				this.intersectionID = intersectionID;
				this.geometry = geometry;
				this.geometryID = geometryID;
                this.numPoints = numPoints;
			}
		}

		/// <summary>
		/// Holds one intersection update; Specific.pack(xrefIntersection) writes these fields in
		/// declaration order.
		/// </summary>
		private class xrefIntersection
		{
			internal int intersectionID;
			internal int width;
			internal int height;
			internal double thickness;
			internal Vector row;
			internal Vector column;
			internal Vector origin;
            internal int numPoints;

			public xrefIntersection(int intersectionID, int width, int height, double thickness, Vector row, Vector column, Vector origin)
			{
				this.intersectionID = intersectionID;
				this.width = width;
				this.height = height;
				this.thickness = thickness;
				this.row = row;
				this.column = column;
				this.origin = origin;
				numPoints = 0;
            }

			public xrefIntersection(int intersectionID, int width, int height, double thickness, Vector row, Vector column, Vector origin, int numPoints)
			{
				this.intersectionID = intersectionID;
				this.width = width;
				this.height = height;
				this.thickness = thickness;
				this.row = row;
				this.column = column;
				this.origin = origin;
                this.numPoints = numPoints;
            }
		}

		/// <summary>
		/// Wraps Proxy.Specific to add pack overloads for the local record types; every pack
		/// returns this for chaining, and nothing leaves until send.
		/// </summary>
		private class Specific
		{
			private readonly Proxy.Specific inner;
			
			public Specific(CrossReference enclosingInstance, int type)
			{
				inner = new Proxy.Specific(enclosingInstance.me(), type);
			}

			public virtual void  send()
			{
				inner.send();
			}

			public virtual Specific pack(int value)
			{
				inner.pack(value);
				return this;
			}

			public virtual Specific pack(Vector value)
			{
				inner.pack(value);
				return this;
			}

			public virtual Specific pack(float value)
			{
				inner.pack(value);
				return this;
			}

			public virtual Specific pack(double value)
			{
				inner.pack(value);
				return this;
			}

			public virtual Specific pack(System.String value)
			{
				inner.pack(value);
				return this;
			}

            public virtual Specific pack(xrefElement e)
            {
                // Always four ints: intersection id, geometry handle, geometry id, numPoints.
                pack(e.intersectionID);
                pack(e.geometry);
                pack(e.geometryID);
                pack((int)e.numPoints);
                return this;
            }
			
			public virtual Specific pack(xrefIntersection e)
			{
				pack(e.intersectionID);
				pack(e.width);
				pack(e.height);
				pack(e.thickness);
				pack(e.row);
				pack(e.column);
				pack(e.origin);
                pack((int)e.numPoints);
                return this;
			}
			
			public virtual Specific pack(Pixmap pixmap)
			{
				// Writes a leading 1, hot spot x and y, width, height, color count, depth and
				// name, then each color string and each picture row, then a trailing 0.
				pack(1).pack(pixmap.getHotX()).pack(pixmap.getHotY()).pack(pixmap.getWidth()).pack(pixmap.getHeight()).pack(pixmap.getNumberOfColors()).pack(pixmap.getDepth()).pack(pixmap.getName());
				{
					java.util.ArrayList colors = pixmap.getColors();
					for (int b = 0; b < colors.size(); b++)
					{
						pack((System.String) colors.get(b));
					}
				}
				{
					java.util.ArrayList map = pixmap.getPicture();
					for (int b = 0; b < map.size(); b++)
					{
						pack((System.String) map.get(b));
					}
				}
				
				pack(0);
				return this;
			}
		}

		/// <summary>
		/// Map key for a registered pair; two keys are equal when their geometries are Equals and
		/// their ids match.
		/// </summary>
		private class Placeholder:java.lang.Comparable
		{
			public Topology.GeometryExporter geometry;
			public int geometryID;
			
			public Placeholder(Topology.GeometryExporter geometry, int geometryID)
			{
				this.geometry = geometry;
				this.geometryID = geometryID;
			}
			
			public  override bool Equals(System.Object obj)
			{
				if (obj is Placeholder)
				{
					Placeholder placeholder = (Placeholder) obj;
					return geometry.Equals(placeholder.geometry) && geometryID == placeholder.geometryID;
				}
				return false;
			}
			
			public  override int GetHashCode()
			{
				// Sums the geometry hash and the id, so equal keys always give equal hashes.
				return geometry.GetHashCode() + geometryID;
			}
			
			public virtual int compareTo(System.Object obj)
			{
				Placeholder placeholder = (Placeholder) obj;
				if (geometry.Equals(placeholder.geometry))
				{
					// With the same geometry, ids 3 and 5 compare as 3 - 5 = -2; different
					// geometries order by handle difference.
					return geometryID - placeholder.geometryID;
				}
				return ((Proxy) geometry).handle - ((Proxy) placeholder.geometry).handle;
			}
		}

		/// <summary>
		/// Only Fractional and Index exist because the constructor is private; updateMarkerLocation
		/// sends the chosen one's value.
		/// </summary>
		public class MarkerLocation:Ordinal
		{
			private static readonly java.util.Vector ordinals = new java.util.Vector();
			public static readonly MarkerLocation Fractional = new MarkerLocation("fractional");
			public static readonly MarkerLocation Index = new MarkerLocation("index");
			
			private MarkerLocation(System.String name):base(name, ordinals)
			{
			}
		}
	}
}
