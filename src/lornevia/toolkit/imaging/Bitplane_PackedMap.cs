/*
 * Holds a rectangle together with a packed bit array, either sharing the caller's array or copying
 * it. pack writes a format tag, the rectangle, the byte count and the bytes to a Specific. isEmpty
 * reports whether every byte is zero.
 */
using System;
using System.Drawing;

namespace lornevia.toolkit.imaging {

	public partial class Bitplane {
		[com.ms.vjsharp.cor.JavaFlags(40)]
		public partial class PackedMap {
			private readonly java.awt.Rectangle de;
			private readonly sbyte[] bits;
			public virtual java.awt.Rectangle location() {
				// The Rectangle copy constructor gives the caller a separate object, so changing
				// it leaves the stored location unchanged.
				return new java.awt.Rectangle(this.de);
			}

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public PackedMap(java.awt.Rectangle location, sbyte[] bits, bool copy) {
				this.de = new java.awt.Rectangle(location);

				sbyte[] target;

				// When copy is false the caller's array is kept, so later writes to it show
				// through here.
				if (copy) {
						int size = bits.Length;

						target = new sbyte[size];
					} else {
						target = bits;
					}
				this.bits = target;
				if (copy) {
					java.lang.System.arraycopy(bits, 0, this.bits, 0, bits.Length);
				}

			}

			[com.ms.vjsharp.cor.JavaFlags(0)]
			internal virtual void pack(Bitplane.Specific mess) {
				// Field order is tag, x, y, width, height, byte count, bytes; a reader must follow
				// the same order.
				mess.pack(Bitplane.Format.MapPacked.value).
					pack(this.de.x).pack(this.de.y).
					pack(this.de.width).pack(this.de.height).pack(this.bits.Length).pack(this.bits);
			}

			[com.ms.vjsharp.cor.JavaFlags(0)]
			public virtual bool isEmpty() {
				// A zero-length array finds no set byte and so counts as empty.
				for (int i = 0;i < this.bits.Length;i++) {
					if (this.bits[i] != 0) {
						return false;
					}
				}
				return true;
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
