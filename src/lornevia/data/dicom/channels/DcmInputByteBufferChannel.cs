/*
 * Presents a ByteBuffer as a readable, seekable channel whose position, size and reads map
 * straight onto the buffer's own position and limit. The public constructors slice the given
 * buffer, so offsets count from the caller's position at construction and the caller's position is
 * left alone. wrap keeps the very buffer, so it shares that buffer's position. Closing releases
 * nothing, and toByteBuffer gives a fresh view from offset zero.
 */
namespace lornevia.data.dicom.channels {
	using java.nio;
	
	
	public class DcmInputByteBufferChannel : DcmInputChannel {
		
		private ByteBuffer inner;
		
		private string location;
		
		private DcmInputByteBufferChannel() {
		}
		
		public DcmInputByteBufferChannel(ByteBuffer inner) : 
				this(inner, null) {
		}
		
		public DcmInputByteBufferChannel(ByteBuffer inner, string uri) {
			// slice() shares the bytes but gives this channel its own position and limit; offset
			// zero here is the source's current position.
			this.inner = inner.slice();
			this.location = uri;
		}
		
		public static DcmInputByteBufferChannel wrap(ByteBuffer inner) {
			return DcmInputByteBufferChannel.wrap(inner, null);
		}
		
		public static DcmInputByteBufferChannel wrap(ByteBuffer inner, string uri) {
			if (((object)inner) == null) {
				throw new java.lang.NullPointerException();
			}
			DcmInputByteBufferChannel dcmInputByteBufferChannel = new DcmInputByteBufferChannel();
			// No slice here: reads move the caller's buffer position, and offsets are absolute
			// within that buffer.
			dcmInputByteBufferChannel.inner = inner;
			dcmInputByteBufferChannel.location = uri;
			return dcmInputByteBufferChannel;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long position() {
			return this.inner.position();
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override void position(long newPosition) {
			this.inner.position((int)newPosition);
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long size() {
			return this.inner.limit();
		}
		
		public override string uri() {
			return this.location;
		}
		
		public override bool canSeek() {
			return true;
		}
		
		public override bool canSkip() {
			return true;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long skip(long count) {
			// Skipping is clamped to what is left; with 5 bytes remaining, skip(8) moves 5 and
			// returns 5.
			int num = (int)((this.inner.remaining() >= count) ? count : this.inner.remaining());
			this.inner.position(this.inner.position() + num);
			return num;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override int read(ByteBuffer dst) {
			int num;
			if (this.inner.remaining() != 0) {
				num = this.inner.position();
				int num2 = this.inner.limit();
				if (this.inner.remaining() > dst.remaining()) {
					// put(ByteBuffer) would overflow dst if given more than dst can hold, so the
					// limit is lowered for the copy and restored after. For example, with position
					// 10, limit 100 and 30 bytes of room in dst, the limit becomes 40, 30 bytes
					// move, and the limit goes back to 100.
					this.inner.limit(num + dst.remaining());
				}
				dst.put(this.inner);
				num = this.inner.position() - num;
				this.inner.limit(num2);
			} else {
				num = -1;
			}
			return num;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void implCloseChannel() {
		}
		
		public virtual ByteBuffer toByteBuffer() {
			var dup = this.inner.duplicate();
			// The channel buffer's byte order is set again on the view, which starts at position 0
			// and keeps the channel's limit.
			ByteBuffer returnBuffer = dup.order(this.inner.order());
			returnBuffer.position(0);
			return returnBuffer;
		}
		
		public override string ToString() {
			var ccToStr = new java.lang.StringBuffer(com.ms.vjsharp.lang.ObjectImpl.jloToString(this)).append(" [pos=").append(this.inner.position()).append(" ,lim=").append(this.inner.limit()).append(']').ToString();
			return ccToStr;
		}
	}
}
