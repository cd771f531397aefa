/*
 * Reads a packed binary volume from a ByteBuffer and exposes it as Z planes, each plane as Y lines
 * and each line as X runs, all read lazily through sliced views of the same bytes. The constructor
 * checks the header and keeps a view bounded by the stored size. Planes are found through a table
 * of offsets after the volume header, lines through a per-plane table of run counts, and runs as
 * pairs of shorts. Iterators and traversal wrappers walk each level in order, and empty input
 * falls back to a shared zero-length buffer.
 */
using java.nio;
using java.util;
using java.lang;
using com.ms.vjsharp.@lang;

namespace lornevia.toolkit.imaging {

	public sealed partial class BinaryVolumeBulk {
	
		const int BV_MAGIC = 0x42566276;
		const int BV_1K_VERSION = 2;
		const int BV_64K_VERSION = 3;

		private readonly ByteBuffer volume;
		private readonly int _count;
	
		const int SZ_SHORT = 2;
		const int SZ_INT   = 4;
		const int SZ_RUN   = 4;

		/// <summary>
		/// 22 bytes: size, magic and version take 10 bytes and the six X, Y and Z bounds take 12;
		/// the plane offset table starts here.
		/// </summary>
		const int SZ_BITVOL_HEADER = 2 * 3 * SZ_SHORT + 10;			// bytes
		/// <summary>
		/// 12 bytes: the size as two shorts, then Xmin, Xmax, Ymin and Ymax; the per-line count
		/// table starts here.
		/// </summary>
		const int SZ_PLANE_HEADER  = 4 * SZ_SHORT + SZ_INT;			// bytes

		private static readonly ByteBuffer NIL = ByteBuffer.wrap(new sbyte[0]); 

		public BinaryVolumeBulk(ByteBuffer data) {
			// Buffers no longer than the header are treated as an empty volume rather than
			// rejected.
			if(data.capacity() > SZ_BITVOL_HEADER) {
				// The stored size counts shorts, so a value of 100 bounds the view to 200 bytes.
				int size = data.getInt(0) * SZ_SHORT;
				volume = slice(data, 0, size);
				int magic = volume.getInt(4);			// Size(4), Magic(4)
				if(magic != BV_MAGIC) throw new java.lang.IllegalArgumentException("illegal bulk identifier");
				int version = volume.getShort(8);		// Size(4), Magic(4), Version(2)
				if(version != BV_64K_VERSION) throw new java.lang.IllegalArgumentException("unsupported bulk version");
				
				int min = volume.getShort(18);			// Size(4), Magic(4), Version(2), 2 x X(2), 2 x Y(2), Zmin
				int max = volume.getShort(20); 			// Size(4), Magic(4), Version(2), 2 x X(2), 2 x Y(2), Zmin(2), Zmax
				// Number of planes; Zmin 3 and Zmax 7 give 5.
				_count = max - min + 1;
			}
			else {
				volume = NIL;
				_count = 0;
			}
		}

		public override string ToString() {
			return new StringBuffer(ObjectImpl.jloToString(this)).
				append("..").
				append("Z:[").append(Zmin).append(", ").append(Zmax).append("] ").
				append("Y:[").append(Ymin).append(", ").append(Ymax).append("] ").
				append("X:[").append(Xmin).append(", ").append(Xmax).append("] ").
				append("..").append(volume).ToString();
		}

		public int Xmin {
			// The bounds are header shorts in the order Xmin, Xmax, Ymin, Ymax, Zmin, Zmax from
			// byte 10; an empty volume reports int.MinValue instead.
			get {return _count > 0 ? volume.getShort(5 * SZ_SHORT) : int.MinValue;}
		}

		public int Xmax {
			get {return _count > 0 ? volume.getShort(6 * SZ_SHORT) : int.MinValue;}
		}

		public int Ymin {
			get {return _count > 0 ? volume.getShort(7 * SZ_SHORT) : int.MinValue;}
		}
	
		public int Ymax {
			get {return _count > 0 ? volume.getShort(8 * SZ_SHORT) : int.MinValue;}
		}
	
		public int Zmin {
			get {return _count > 0 ? volume.getShort(9 * SZ_SHORT) : int.MinValue;}
		}

		public int Zmax {
			get {return _count > 0 ? volume.getShort(10 * SZ_SHORT) : int.MinValue;}
		}
		
		private static int promote(short s) {
			// Reads a short as unsigned, so -1 becomes 65535.
			return s & 0xFFFF;
		}
		
		/// <summary>
		/// Joins two unsigned shorts into one int, the first as the low half.
		/// </summary>
		private static int promote(int lo, int hi) {
			return ((hi & 0xFFFF) << 16) | (lo & 0xFFFF);
		}
		
		private static ByteBuffer slice(ByteBuffer buf, int ofs, int size) {
			ByteBuffer data;
			// A zero size returns the shared empty buffer instead of a new view.
			if(size == 0)
				data = NIL;
			else {
				// Working on a duplicate leaves the caller's position untouched.
				ByteBuffer copy = (ByteBuffer) buf.duplicate().position(ofs);
				copy = (ByteBuffer) copy.slice().limit(size);
				// The order is applied again because java.nio duplicates and slices start out
				// big-endian.
				data = copy.order(buf.order());
			}
			return data;
		}
	
		private int zoffset(int index) {
			// Each table entry is two shorts, low then high, holding the plane's start in shorts;
			// index 2 reads bytes 30 and 32, and a stored 500 gives byte offset 1000.
			int lo = volume.getShort(SZ_BITVOL_HEADER + (index * SZ_SHORT * 2));
			int hi = volume.getShort(SZ_BITVOL_HEADER + (index * SZ_SHORT * 2) + SZ_SHORT);
			return promote(lo, hi) * SZ_SHORT;
		}

		public int Count {
			get {
				return _count;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("at")]
		public Plane this[int index] {
			get {
				// The index counts from Zmin; on a non-empty volume an index past the range yields
				// null through getPlane, while an empty volume yields EMPTY.
				return _count > 0 ? getPlane(Zmin + index) : Plane.EMPTY;
			}
		}
	
		public Plane getPlane(int z) {
			// An out-of-range z gives null rather than an exception.
			if(z < Zmin || z > Zmax)
				return null;
			else
				return Plane.newInstance(volume, z, zoffset(z - Zmin));
		}

		public java.util.Iterator iterator() {
			return new PlaneIterator(this);
		}

		public lornevia.util.EnumerableIterable Planes {
			get {
				return new PlanesTraversal(this); 
			}
		}

		#region Member classes

		public sealed class Plane {			
			private readonly ByteBuffer _plane;
			private readonly int _z;
			private readonly int _count;

			public static readonly Plane EMPTY = new Plane(null, 0, 0);
	
			public Plane(ByteBuffer volume, int z, int ofs) {
				_z = z;
				// An offset that does not reach past the volume header marks an absent plane,
				// which gets the empty buffer and no lines.
				if(ofs > SZ_BITVOL_HEADER) {
					int lo = volume.getShort(ofs);
					int hi = volume.getShort(ofs + SZ_SHORT);
					// As for the volume, the plane size is stored in shorts.
					int size = promote(lo, hi) * SZ_SHORT;
					_plane = slice(volume, ofs, size);
					int min = _plane.getShort(4 * SZ_SHORT);
					int max = _plane.getShort(5 * SZ_SHORT);
					// Number of lines, taken from the plane's Ymin and Ymax.
					_count = max - min + 1;
				}
				else {
					_plane = NIL;
					_count = 0;
				}
			}

			public static Plane newInstance(ByteBuffer volume, int z, int ofs) {
				// Absent planes share EMPTY; PlaneIterator calls the constructor directly and so
				// gets a fresh empty plane instead.
				return ofs <= SZ_BITVOL_HEADER ? EMPTY : new Plane(volume, z, ofs);
			}

			public int Z {
				get {return _z;}
			}
	
			public int Count {
				get {return _count;}
			}
			
			private int count(int index) {
				// The count table holds one unsigned short per line, measured in shorts; halving
				// it gives the runs, so 6 means 3 runs of 4 bytes.
				int hi = promote(_plane.getShort(SZ_PLANE_HEADER + (index * SZ_SHORT)));
				return hi / SZ_SHORT;
			}
	
			public int Xmin {
				get {return _count > 0 ? _plane.getShort(2 * SZ_SHORT) : int.MinValue;}
			}
	
			public int Xmax {
				get {return _count > 0 ? _plane.getShort(3 * SZ_SHORT) : int.MinValue;}
			}
	
			public int Ymin {
				get {return _count > 0 ? _plane.getShort(4 * SZ_SHORT) : int.MinValue;}
			}
	
			public int Ymax {
				get {return _count > 0 ? _plane.getShort(5 * SZ_SHORT) : int.MinValue;}
			}

			public override string ToString() {
				return new StringBuffer(ObjectImpl.jloToString(this)).
					append("..").
					append("Z=").append(Z).append(" ").
					append("Y:[").append(Ymin).append(", ").append(Ymax).append("] ").
					append("X:[").append(Xmin).append(", ").append(Xmax).append("] ").
					append("..").append(_plane).ToString();
			}

			public java.util.Iterator iterator() {
				return new LineIterator(this); 
			}

			public lornevia.util.EnumerableIterable Lines {
				get {
					return new LinesTraversal(this); 
				}
			}
			
			public class LineIterator : Iterator {
				private BinaryVolumeBulk.Plane owner;
				public int index;
				public int ofs;
	
				public virtual bool hasNext() {
					return index < owner._count;
				}
	
				public virtual void remove() {
					throw new UnsupportedOperationException();
				}
	
				public virtual object next() {
					int count = owner.count(index);
					// Lines lie back to back after the count table, so ofs advances by each line's
					// run bytes; the line's Y is Ymin plus its index.
					Line line = new Line(slice(owner._plane, ofs, count * SZ_RUN), count, owner.Ymin + index);
					ofs += SZ_RUN * count;
					index++;
					return line;
				}

				public LineIterator(BinaryVolumeBulk.Plane owner) {
					this.owner = owner;
					index = 0;
					// Line data begins right after the header and the count table, e.g. 12 + 5 * 2
					// = 22 for five lines.
					ofs = SZ_PLANE_HEADER + this.owner._count * SZ_SHORT;
				} 
			}

			public class LinesTraversal : lornevia.util.EnumerableIterable {
				private BinaryVolumeBulk.Plane owner;

				public override java.util.Iterator iterator() {
					return owner.iterator();
				}

				public LinesTraversal(BinaryVolumeBulk.Plane owner) {
					this.owner = owner;
				}
			}
		}

		public sealed class Line {
			private readonly ByteBuffer line;
			private readonly int _y;
			private readonly int _count;

			public Line(ByteBuffer slice, int count, int y) {
				_y = y;
				_count = count;
				line = slice;
			}

			public override string ToString() {
				return new StringBuffer(ObjectImpl.jloToString(this)).
					append("..").
					append("Y=").append(Y).append(", ").
					append("Count=").append(Count).append("..").
					append(line).ToString();
			}

			public int Y {
				get {return _y;}
			}
	
			public int Count {
				get {return _count;}
			}
			
			[System.Runtime.CompilerServices.IndexerName("at")]
			public Run this[int index] {
				get {
					// Each run is 4 bytes, a start short then a length short, read at absolute
					// positions so the buffer's position does not move.
					return new Run(line.getShort(SZ_RUN * index), line.getShort(SZ_RUN * index + SZ_SHORT));
				}
			}	
	
			public java.util.Iterator iterator() {
				return new RunIterator(this); 
			}

			public lornevia.util.EnumerableIterable Runs {
				get {
					return new RunsTraversal(this); 
				}
			}
			
			public class RunIterator : Iterator {
				private Line owner;
				public ByteBuffer runs;

				public virtual bool hasNext() {
					// Stops once fewer than 4 bytes remain, so a trailing partial run is not read.
					return runs.remaining() < SZ_RUN ? false : true;
				}

				public virtual void remove() {
					throw new java.lang.UnsupportedOperationException();
				}

				public virtual object next() {
					// Relative reads move the duplicate's position forward by one run per call.
					return new Run(runs.getShort(), runs.getShort());
				}

				public RunIterator(BinaryVolumeBulk.Line owner) {
					this.owner = owner;
					// A duplicate with the line's order gives this iterator its own position over
					// the shared bytes.
					runs = this.owner.line.duplicate().order(this.owner.line.order());
				}
			}

			public class RunsTraversal : lornevia.util.EnumerableIterable {
				private Line owner;

				public override java.util.Iterator iterator() {
					return owner.iterator();
				}

				public RunsTraversal(BinaryVolumeBulk.Line owner) {
					this.owner = owner;
				}
			}
		}

		public sealed class Run {
			private readonly int _start;
			private readonly int _length;

			public Run(short start, short len) {
				_start = start;
				// The start stays signed while the length is unsigned; Stop is their sum, so start
				// 10 and length 5 give 15.
				_length = promote(len);
			}

			public int Start {
				get {return _start;}
			}
	
			public int Length {
				get {return _length;}
			}
	
			public int Stop {
				get {return _start + _length;}
			}

			public override string ToString() {
				return new StringBuffer(ObjectImpl.jloToString(this)).
					append("..").
					append("[").append(Start).append(", ").append(Stop).append("]").ToString();
			}
		}

		public class PlaneIterator : Iterator {
			private BinaryVolumeBulk owner;
			public int index;

			public virtual bool hasNext() {
				return index < owner._count;
			}

			public virtual object next() {
				int i;
				// Takes the current index and advances it; the plane's z is Zmin plus that index.
				index = (i = index) + 1;
				return new Plane(owner.volume, owner.Zmin + i, owner.zoffset(i));
			}

			public virtual void remove() {
				throw new UnsupportedOperationException();
			}

			public PlaneIterator(BinaryVolumeBulk owner) {
				this.owner = owner;
				index = 0;
			}
		}

		public class PlanesTraversal : lornevia.util.EnumerableIterable {
			private BinaryVolumeBulk owner;

			public override java.util.Iterator iterator() {
				// Each call returns a fresh iterator, so the traversal can be walked more than
				// once.
				return owner.iterator();
			}

			public PlanesTraversal(BinaryVolumeBulk owner) {
				this.owner = owner;
			}
		}
		#endregion
	}
}
