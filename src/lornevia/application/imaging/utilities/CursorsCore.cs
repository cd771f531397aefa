/*
 * Serves cursors as a resource bundle keyed by "cursor." plus a cursor name. The constructor fills
 * a fixed table of references, and a lookup scans it for the key and asks the matching reference
 * for its cursor. Resource-backed references load a ".cur" resource once through the subclass's
 * newCursor and keep the result. Stock references call newStockCursor on every request.
 */
using System;
using java.io;
using java.util;
using lornevia.imaging.viewer;

namespace lornevia.application.imaging.utilities
{
	public abstract partial class CursorsCore : ResourceBundle, CursorProvider
	{
		/// <summary>
		/// These are the names that Cursors.newStockCursor recognises and that the
		/// StockCursorReference entries use.
		/// </summary>
		public sealed class Stock
		{
		
			public const  String		HAND = "Hand";
			public const  String		ARROW = "Arrow";
			public const  String		SIZEALL = "SizeAll";
			public const  String		SIZEN = "SizeN";
			public const  String		SIZEE = "SizeE";
			public const  String		SIZEW = "SizeW";
			public const  String		SIZES = "SizeS";
			public const  String		CROSS = "Cross";
		}

		partial class CursorReference
		{
			protected readonly CursorsCore		owner;
			public readonly String				name;
			readonly int				x;
			readonly int				y;
			/// <summary>
			/// Stays null when the resource is missing or newCursor gives null, so those cases are
			/// retried on every call.
			/// </summary>
			Object				cached;
			public CursorReference(CursorsCore owner, String name, int x, int y)
			{
				this.owner = owner;
				this.name = name;
				this.x = x;
				this.y = y;
			}
			/// <summary>
			/// The default hotspot is (15, 15).
			/// </summary>
			public CursorReference(CursorsCore owner, String name) : this(owner, name, 15, 15)
			{
			}
			public String key()
			{
				return "cursor." + name;
			}

			/// <summary>
			/// The cursor made from the resource "cursors/" + name + ".cur" beside the cursor
			/// class, with this reference's hotspot; made once. A missing resource gives null.
			/// </summary>
			public virtual Object cursor()
			{
				if (cached == null)
				{
					// The resource is looked up relative to the runtime class of owner, which is
					// the concrete subclass.
					InputStream stream = lornevia.util.Platform.getResourceStream(com.ms.vjsharp.lang.ObjectImpl.getClass(owner), "cursors/" + name + ".cur");
					if (stream != null)
					{
						try
						{
							cached = owner.newCursor(stream, x, y);
						}
						finally
						{
							// The stream is closed even if newCursor throws. The exception still
							// propagates and nothing is cached.
							stream.close();
						}
					}
				}
				return cached;
			}
		}
		
		class StockCursorReference: CursorReference
		{
			public StockCursorReference(CursorsCore owner, String name) : base(owner, name)
			{
			}
			/// <summary>
			/// Nothing is cached, so each call asks newStockCursor again.
			/// </summary>
			public override Object cursor()
			{
				return owner.newStockCursor(name);
			}
		}

		private readonly CursorReference[]		cursors;

		public CursorsCore()
		{
			// Array order is the order getKeys reports. Names must match the ".cur" resource names
			// or the stock names.
			cursors = new CursorReference[] {
				new CursorReference(this, "BatchReformat"),
				new CursorReference(this, "Clipping"),
				new CursorReference(this, "ClippingCorners1", 12, 12),
				new CursorReference(this, "ClippingCorners2", 12, 12),
				new CursorReference(this, "ClippingHorizontal", 16, 9),
				new CursorReference(this, "ClippingPan"),
				new CursorReference(this, "ClippingVertical", 8, 15),
				new CursorReference(this, "DefaultCursor", 1, 1),
				new CursorReference(this, "Density", 7, 6),
				new CursorReference(this, "Direction", 12, 12),
				new CursorReference(this, "GraphicDraw"),
				new CursorReference(this, "GraphicMove"),
				new CursorReference(this, "Link", 10, 3),
				new CursorReference(this, "Pan"),
				new CursorReference(this, "Rotation", 15, 8),
				new CursorReference(this, "Shift"),
				new CursorReference(this, "TextEdit", 6, 15),
				new CursorReference(this, "Tilt", 15, 8),
				new CursorReference(this, "WhereSelect", 15, 5),
				new CursorReference(this, "WindowLevel"),
				new CursorReference(this, "Zoom", 15, 9),
				new CursorReference(this, "ZoomToRoi", 15, 9),
				new CursorReference(this, "Points"),
				new CursorReference(this, "PixelValue"),
				new CursorReference(this, "Rotation"),
				new StockCursorReference(this, "Hand"),
				new StockCursorReference(this, "Arrow"),
				new StockCursorReference(this, "Cross"),
				new StockCursorReference(this, "SizeAll"),
				new StockCursorReference(this, "SizeN"),
				new StockCursorReference(this, "SizeE"),
				new StockCursorReference(this, "SizeW"),
				new StockCursorReference(this, "SizeS")
			};

		}
	
		public abstract Object newCursor(InputStream @is, int x, int y);
	
		public abstract Object newStockCursor(String name);
	
		public override Enumeration getKeys()
		{
			return new KeyEnumeration(this);
		}
	
		public override Object handleGetObject(String key)
		{
			return getCursor(key);
		}

		public virtual Object getCursor(String key)
		{
			Object result = null;
            
			// The scan stops at the first matching key, so when two entries share a name the
			// earlier one answers. An unknown key gives null.
			for (int i = 0; i < this.cursors.Length; i++)
			{
				if (String.Equals(cursors[i].key(), key))
				{
					result = cursors[i].cursor();
					break;
				}
			}
            
			return result;
		}

		/// <summary>
		/// Walks the reference array in order. Calling nextElement after hasMoreElements returns
		/// false throws an index error.
		/// </summary>
		public class KeyEnumeration : Enumeration
		{
			private int						posn;
			private readonly CursorsCore	owner;
			public virtual bool hasMoreElements()
			{
				return posn < owner.cursors.Length;
			}
			public virtual Object nextElement()
			{
				return owner.cursors[posn++].key();
			}
			public KeyEnumeration(CursorsCore owner)
			{
				this.owner = owner;
				posn = 0;
			}
		}

	}
}
