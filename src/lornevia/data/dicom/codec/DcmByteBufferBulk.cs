/*
 * Holds a block of bytes in a ByteBuffer together with a transfer syntax string and hands out
 * read-only BulkStream views of it. The constructor copies the source's remaining bytes, wrap
 * shares them through a slice, and master keeps the given buffer as it is. When no syntax is
 * given, one is picked from the source's byte order. Each getStream call gets its own duplicate,
 * so streams keep separate positions over the same bytes, and Dispose passes the buffer to the
 * platform's dispose call.
 */
namespace lornevia.data.dicom.codec {
	using java.lang;
	using java.nio;
	using lornevia.data;
	using System;
	using System.ComponentModel;
	
	
	[com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/data/BulkStreaming;System/IDisposable;")]
	public class DcmByteBufferBulk : BulkStreaming, IDisposable {
		
		private string syntax;
		
		private ByteBuffer buffer;
		
		private DcmByteBufferBulk() {
		}
		
		/// <summary>
		/// Big-endian and little-endian sources get different syntax strings; wrap(ByteBuffer)
		/// makes the same choice.
		/// </summary>
		public DcmByteBufferBulk(ByteBuffer source) : 
				this(source, (source.order() != java.nio.ByteOrder.LITTLE_ENDIAN ? "1.2.840.10008.1.2.2" : "1.2.840.10008.1.2.1")) {
		}
		
		public DcmByteBufferBulk(ByteBuffer source, string syntax) {
			// The new heap buffer is sized to the source's remaining bytes. put advances the
			// source, so its position is saved and restored. flip then leaves the copy at position
			// 0 with a limit equal to the byte count.
			this.buffer = java.nio.ByteBuffer.allocate(source.remaining()).order(source.order());
			int num = source.position();
			this.buffer.put(source);
			this.buffer.flip();
			source.position(num);
			this.syntax = syntax;
		}
		
		public static DcmByteBufferBulk wrap(ByteBuffer source) {
			return DcmByteBufferBulk.wrap(source, (source.order() != java.nio.ByteOrder.LITTLE_ENDIAN ? "1.2.840.10008.1.2.2" : "1.2.840.10008.1.2.1"));
		}
		
		public static DcmByteBufferBulk wrap(ByteBuffer source, string syntax) {
			DcmByteBufferBulk dcmByteBufferBulk = new DcmByteBufferBulk();
			// No copy is made: the slice shares the source's bytes from its current position, and
			// the order is set again on the slice.
			dcmByteBufferBulk.buffer = source.slice().order(source.order());
			dcmByteBufferBulk.syntax = syntax;
			return dcmByteBufferBulk;
		}
		
		public static DcmByteBufferBulk master(ByteBuffer source, string syntax) {
			DcmByteBufferBulk dcmByteBufferBulk = new DcmByteBufferBulk();
			// The given buffer itself is kept, so its current position and limit carry into every
			// duplicate handed out later.
			dcmByteBufferBulk.buffer = source;
			dcmByteBufferBulk.syntax = syntax;
			return dcmByteBufferBulk;
		}
		
		public virtual string getFileName() {
			return null;
		}
		
		public virtual string getTransferSyntax() {
			return this.syntax;
		}
		
		public virtual BulkStream getStream() {
			 Stream bulkStream = new Stream(this);
			return bulkStream;
		}
		
		public virtual ByteBuffer getByteBuffer() {
			// Each call returns a duplicate with the same order, so callers can move its position
			// and limit without affecting the held buffer.
			return this.buffer.duplicate().order(this.buffer.order());
		}
		
		public virtual void Dispose() {
			lornevia.util.Platform.Nio.dispose(this.buffer);
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual object MemberwiseClone() {
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override string ToString() {
			var hashCode = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			return hashCode;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(34)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/BulkStream;")]
		private class Stream : BulkStream {
			
			private ByteBuffer inner;
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private DcmByteBufferBulk outer;
			
			[com.ms.vjsharp.cor.JavaFlags(2)]
			public Stream(DcmByteBufferBulk dcmByteBufferBulk) {
				this.outer = dcmByteBufferBulk;
				if (dcmByteBufferBulk == null) {
					com.ms.vjsharp.lang.ObjectImpl.getClass(dcmByteBufferBulk);
				}
				// The stream takes its own duplicate at construction, so it starts at whatever
				// position the held buffer has.
				this.inner = dcmByteBufferBulk.getByteBuffer();
			}
			
			public virtual bool canRead() {
				return true;
			}
			
			public virtual bool canWrite() {
				return false;
			}
			
			public virtual bool canSeek() {
				return true;
			}
			
			public virtual int getLength() {
				// Length is the limit, which counts only the bytes that can be read.
				return this.inner.limit();
			}
			
			public virtual void setLength(int length) {
				throw new java.lang.UnsupportedOperationException();
			}
			
			public virtual int getPosition() {
				return this.inner.position();
			}
			
			public virtual void setPosition(int pos) {
				this.inner.position(pos);
			}
			
			public virtual int read(long dstadr, int count) {
				int num;
				if ((this.inner.remaining() != 0 
							&& count > 0)) {
					// At most the remaining bytes are copied: with 10 remaining and count 64, 10
					// are copied and 10 is returned, and the next call returns 0 rather than -1.
					// The limit is narrowed for the put and restored after.
					count = java.lang.Math.min(this.inner.remaining(), count);
					num = this.inner.limit();
					this.inner.limit((this.inner.position() + count));
					lornevia.util.Platform.Nio.wrap(dstadr, count).put(this.inner);
					this.inner.limit(num);
					num = count;
				} else {
					num = 0;
				}
				return num;
			}
			
			public virtual void write(long buffer, int count) {
				throw new java.lang.UnsupportedOperationException();
			}
			
			public virtual string getTransferSyntax() {
				return this.outer.syntax;
			}
			
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone() {
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString() {
				var hashCode = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				return hashCode;
			}
		}
	}
}
