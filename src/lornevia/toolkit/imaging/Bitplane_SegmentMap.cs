/*
 * Represents a bit plane as runs of set pixels per row. Each run is a start/end pair, and all
 * pairs sit in one flat array in row order, while len holds each row's entry count, which is twice
 * its run count. One constructor reads the row run counts and then the pairs from a ReadBuffer.
 * The other builds the runs by scanning packed bits. pack writes the same layout behind a size
 * field that it fills in last.
 */
using System;
using System.Drawing;

namespace lornevia.toolkit.imaging {

	public partial class Bitplane {
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public partial class SegmentMap {
			private readonly java.awt.Rectangle dd;
			private readonly int[] len;
			private readonly int[] pairs;

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public SegmentMap(java.awt.Rectangle location, ReadBuffer message) {
				this.dd = new java.awt.Rectangle(location);
				this.len = new int[location.height];
				int row;
				int total = 0;
				for (row = 0;row < location.height;row++) {

					int runs = message.getInt();
					// A row holds at most width runs. The long sum keeps the total entry count
					// from overflowing int; for example, runs=3 adds 6 entries.
					if (runs < 0 || runs > location.width || (long) total + 2L * runs > int.MaxValue) {
						throw new System.ArgumentException("row run count out of range");
					}
					this.len[row] = 2 * runs;
					total += this.len[row];
				}

				int count = total;


				this.pairs = new int[count];
				for (int index = 0;index < this.pairs.Length;index++) {
					// Pairs come only after every row count and are read as shorts.
					this.pairs[index] = message.getShort();
				}

			}

			public virtual java.awt.Rectangle location() {
				return new java.awt.Rectangle(this.dd);
			}

			public virtual int length(int row) {
				return this.len[row];
			}

			public virtual int[] toArray(int row) {
				int size = this.len[row];


				int[] segments = new int[size];
				int offset = 0;
				// A row's offset is the sum of the lengths of earlier rows; with len {2,4,2}, row
				// 2 starts at index 6.
				for (int previous = 0;previous < row;previous++) {
					offset += this.len[previous];
				}

				for (int index = 0;index < this.len[row];index++) {
					segments[index] = this.pairs[offset + index];
				}

				return segments;
			}

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public SegmentMap(java.awt.Rectangle location, sbyte[] bits) {

				this.dd = new java.awt.Rectangle(location);
				this.len = new int[location.height];
				java.util.Arrays.fill(this.len, 0);
				int pixels = location.height * location.width;
				// Width+1 entries per row is enough even for a row of alternating pixels, since w
				// pixels give at most 2·ceil(w/2) entries.
				int[] buffer = new int[location.height * (location.width + 1)];
				int count = 0;
				int start = 0;
				int currentRow = -1;
				bool inside = false;
				for (int index = 0;index < bits.Length;index++) {
					int value = bits[index];
					for (int bit = 0;bit < 8;bit++) {
						// Pixels are numbered row-major, bit 0 of each byte first. Bits past
						// height*width are ignored.
						int pixel = 8 * index + bit;
						if (pixel >= pixels) {
							break;
						}
						int x = pixel % location.width;
						int y = pixel / location.width;
						if (y != currentRow) {
							// A run still open when the row changes is closed at width, so runs
							// never cross rows.
							if (inside) {
								buffer[count++] = start;
								buffer[count++] = location.width;
								this.len[currentRow] += 2;
							}

							currentRow = y;
							inside = false;
						}
						bool set = ((value >> bit & 1) == 1 ? true : false);
						if (set != inside) {
							if (set) {
								start = x;
							} else {
								// The end is exclusive. With width 8 and byte 0b0110, the run is
								// recorded as (1,3).
								buffer[count++] = start;
								buffer[count++] = x;
								this.len[y] += 2;
							}
							inside = set;
						}
					}
				}

				// Closes a run that reaches the last pixel.
				if (inside) {
					buffer[count++] = start;
					buffer[count++] = location.width;
					this.len[currentRow] += 2;
				}

				int size = count;


				this.pairs = new int[size];
				java.lang.System.arraycopy(buffer, 0, this.pairs, 0, count);
			}

			[com.ms.vjsharp.cor.JavaFlags(0)]
			internal virtual void pack(Bitplane.Specific mess) {
				mess.pack(Bitplane.Format.Segment.value).
					pack(this.dd.x).
					pack(this.dd.y).
					pack(this.dd.width).
					pack(this.dd.height);
				// Marks where the placeholder sits. Once the rows are written, the amount written
				// after its four units is stored there.
				int position = mess.length();
				mess.pack(0);
				for (int row = 0;row < this.len.Length;row++) {
					// Run counts are written, not entry counts, matching what the reading
					// constructor expects.
					mess.pack(this.len[row] / 2);
				}
				for (int index = 0;index < this.pairs.Length;index++) {
					// Coordinates are narrowed to short, matching the getShort reads in the other
					// constructor.
					mess.pack((short) this.pairs[index]);
				}

				int size = mess.length() - position - 4;
				mess.poke(position, size);
			}

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone() {
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString() {
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
