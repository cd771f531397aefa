/*
 * Mirrors a remote visibility filter. The class keeps a local delta priority and position, and
 * sends each change or filter shape as a typed message built by the nested VFS writer. A shape is
 * encoded as a major ordinal (wedge, oblique or box) followed by a minor ordinal. Shape messages
 * pack the stored position, so setPosition must come first for a shape message to carry it. Box
 * and oblique messages reserve a header slot that VFS fills with the size of the data packed after
 * it.
 */
using System.ComponentModel;
using System.Text;
using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging
{
	public sealed class VisibilityFilter : Proxy, Topology.VisibilityFilterExporter
	{
		public class Minor : Ordinal
		{
			/// <summary>
			/// Wedge ordinals register in Minor's table rather than their own, so that table holds
			/// wedges, boxes and Minor.Empty together.
			/// </summary>
			public sealed class Wedge : Ordinal
			{
				public const int WEDGE = 10;

                /// <summary>
                /// Full uses the WEDGE constant as its value, and its name joins all eight sign
                /// codes.
                /// </summary>
                public static readonly Wedge Full = new Wedge("PPP|PNP|PPN|PNN|NPP|NNP|NPN|NNN", 
                    WEDGE);
	
                public static readonly Wedge NNN = new Wedge("NNN", 11);

                public static readonly Wedge NNP = new Wedge("NNP", 12);

                public static readonly Wedge NPN = new Wedge("NPN", 13);

                public static readonly Wedge NPP = new Wedge("NPP", 14);

                public static readonly Wedge PNN = new Wedge("PNN", 15);

                public static readonly Wedge PNP = new Wedge("PNP", 16);

                public static readonly Wedge PPN = new Wedge("PPN", 17);

                public static readonly Wedge PPP = new Wedge("PPP", 18);

                public static readonly Wedge Last = new Wedge("PPP", 18);


				private Wedge(string name, int value) : 
					base(name, value, VisibilityFilter.Minor.ordinals)
				{
				}

                /// <summary>
                /// Searches Minor's shared table by name, the same table the constructor registers
                /// into.
                /// </summary>
                public static Wedge lookup(string value)
				{
					return (Wedge) Ordinal.lookup(value, VisibilityFilter.Minor.ordinals);
				}
			}

			
			public sealed class Box : Ordinal
			{
				private const int BOX = 20;

				
                public static readonly Box Interior = new Box("REGION|FILTER", 20);

                public static readonly Box Exterior = new Box("MASK|NULL", 21);

		
				private Box(string name, int value)
					:  base(name, value, VisibilityFilter.Minor.ordinals)
				{
				}
			}

            /// <summary>
            /// Static initializers run in textual order, so this table must be declared before
            /// Empty, whose constructor registers into it.
            /// </summary>
            private static readonly java.util.Vector ordinals = new java.util.Vector();
            
            public static readonly Minor Empty = new Minor("", 0);



            private Minor(string name, int value)
                : base(name, value, ordinals)
            {
            }
		}

		sealed public class Major : Ordinal
		{
			/// <summary>
			/// Declared before the ordinals below for the same reason as Minor's table.
			/// </summary>
			private static readonly java.util.Vector ordinals = new java.util.Vector();
		
			public static readonly Major Empty = new Major("", 0);
		
			public static readonly Major Wedge = new Major("w|Wedge", 10);
			
			public static readonly Major Oblique = new Major("o|Oblique", 11);
			
			public static readonly Major Box = new Major("b|Box", 12);

			private Major(string name, int value) : base(name, value, ordinals)
			{
			}
		}

		private const int VF_SET = 630;
		private const int VF_GET = 631;
		/// <summary>
		/// Cached locally, so the getter returns the last value set rather than querying the remote
		/// side.
		/// </summary>
		private int delta;
		private const int VF_DELTA_PRIORITY = 633;
		private Vector position;
		private const int VF_POSITION = 632;

		public static VisibilityFilter newInstance(ImagingConnection connection)
		{
			return new VisibilityFilter(connection);
		}

		/// <summary>
		/// The initial zero priority and origin position are only stored and are not sent.
		/// </summary>
		public VisibilityFilter(Connection connection) : base(connection, 
			115)
		{
			delta = 0;
			position = new Vector(0.0, 0.0, 0.0);
		}

		public int getDeltaPriority()
		{
			return delta;
		}

		public void setDeltaPriority(int delta)
		{
			this.delta = delta;
            new VFS(this, VF_DELTA_PRIORITY).pack(delta).send();

		}

		public Vector getPosition()
		{
			return position;
		}

		public void setPosition(Vector position)
		{
			this.position = position;
            new VFS(this, VF_POSITION).pack(position).send();

		}
	
		public void clear()
		{
            // No mark is set, so send pokes nothing; the zero vector and two zero ints stand in
            // the position and header slots.
            new VFS(this, VF_SET).pack(Major.Empty.value).pack(Minor.Empty.value).pack(new Vector(0.0, 0.0, 0.0)).pack(0).pack(0).send();

		}

		public void setWedge(Vector direction)
		{
			// Zero counts as positive. For example, direction (-1, 2, 0) gives "NPP", which
			// resolves to value 14.
			StringBuilder sb = new StringBuilder().Append(direction.x() < 0 ? 
				"N" : "P").Append(direction.y() < 0 ? "N" : "P").Append(
				direction.z() < 0 ? "N" : "P");
            new VFS(this, VF_SET).pack(Major.Wedge.value).pack(Minor.Wedge.lookup(sb.ToString()).value).pack(position).pack(0).pack(0).send();

		}

		public void setBox(Vector dimension, Extents extents, bool interior)
		{
            // mark(0, 1) reserves the header slot before the dimension and the two corners; send
            // later overwrites it with their packed size.
            new VFS(this, VF_SET).pack(Major.Box.value).pack(interior ? Minor.Box.Interior.value : Minor.Box.Exterior.value).pack(position).mark(0, 1).pack(dimension).pack(extents.getCorner()).pack(extents.getOtherCorner()).send();

		}

		public void setObliqueWedge(Vector direction, Extents extents)
		{
			new VFS(this, VF_SET).pack(Major.Oblique.value).pack(Minor.Empty.value).pack(position).mark(0, 1).pack(direction).pack(extents.getCorner()).pack(extents.getOtherCorner()).send();

		}

		private class VFS
		{
			public Specific inner;
			private int offset;
			private int length;
			
			[EditorBrowsable(EditorBrowsableState.Never)]
			private VisibilityFilter owner;

			public VFS(VisibilityFilter a, int type)
			{
				
				owner = a;
				
				// A value of -1 means mark was never called, and send tests for exactly that.
				offset = -1;
				inner = new Specific(a.me(), type);
			}

			public virtual VFS mark(int placeholder, int force8Align)
			{
				// offset records where the placeholder sits. length is taken after both header
				// ints, so the later difference counts only the payload that follows.
				offset = inner.length();
				inner.pack(placeholder);
				inner.pack(force8Align);
				length = inner.length();
				return this;
			}

			public virtual VFS pack(int value)
			{
				inner.pack(value);
				return this;
			}

			public virtual VFS pack(Vector value)
			{
				inner.pack(value);
				return this;
			}

			public virtual void send()
			{
				if(offset > -1)
				{
					// If length was L at mark time and the payload grows the message to L+n, then
					// n is written at offset.
					inner.poke(offset, inner.length() - length);
				}
				
				inner.send();
			}
		}
	}
}
