/*
 * Adapts a DcmIO source to the channel contract. Position, size, name, skip and close pass
 * straight through, and read copies bytes into a ByteBuffer through the source's address-based
 * read.
 */
namespace lornevia.data.dicom.channels {
	using java.nio;
	using java.nio.channels;
	using java.nio.channels.spi;
	
	
	public class DcmInputIOChannel : DcmInputChannel {
		
		private DcmIO source;
		
		public DcmInputIOChannel(DcmIO source) {
			this.source = source;
		}
		
		public virtual DcmIO dcmIO() {
			return this.source;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long position() {
			return this.source.getPosition();
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override void position(long newPosition) {
			this.source.setPosition(newPosition);
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long size() {
			return this.source.getLength();
		}
		
		public override string uri() {
			return this.source.getName();
		}
		
		public override bool canSeek() {
			return true;
		}
		
		public override bool canSkip() {
			return true;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long skip(long n) {
			return this.source.skip(n);
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override int read(ByteBuffer dst) {
			int num = dst.remaining();
			int start;
			if (num != 0) {
				start = dst.position();
				// An array-backed buffer is filled through a direct staging buffer of the same
				// size; otherwise the bytes go to the address obtained for dst, offset by its
				// position.
				if (dst.hasArray()) {
					ByteBuffer direct = ByteBuffer.allocateDirect(num);
					num = (int)this.source.read(lornevia.util.Platform.Nio.address(direct), -1L, num);
					// Limiting and then rewinding exposes exactly the bytes read, so put copies
					// only those.
					direct.limit(num);
					direct.rewind();
					dst.put(direct);
				} else {
					num = (int)this.source.read((lornevia.util.Platform.Nio.address(dst) + start), -1L, num);
				}
				// Zero bytes read is reported as -1, end of data; an empty dst returns 0 without
				// touching the source. In both paths dst's position ends at start plus the count.
				if (num != 0) {
					dst.position(start + num);
					start = num;
				} else {
					start = -1;
				}
			} else {
				start = 0;
			}
			return start;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void implCloseChannel() {
			this.source.close();
		}
	}
}
