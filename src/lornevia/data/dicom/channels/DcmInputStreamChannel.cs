/*
 * Adapts a sequential java.io InputStream to the channel contract. It cannot report or set a
 * position and gives -1 as its size, while skip and read pass to the stream. Closing closes the
 * stream and drops the reference.
 */
namespace lornevia.data.dicom.channels {
	using java.io;
	using java.nio;
	using java.nio.channels;
	using java.nio.channels.spi;
	
	
	public class DcmInputStreamChannel : DcmInputChannel {
		
		private InputStream input;
		
		private string location;
		
		public DcmInputStreamChannel(InputStream stream) : 
				this(stream, null) {
		}
		
		public DcmInputStreamChannel(InputStream stream, string uri) {
			this.input = stream;
			this.location = uri;
		}
		
		public virtual InputStream stream() {
			return this.input;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long position() {
			throw new java.lang.UnsupportedOperationException();
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override void position(long newPosition) {
			throw new java.lang.UnsupportedOperationException();
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long size() {
			// -1 stands for an unknown size, since a stream has no length to ask for.
			return -1L;
		}
		
		public override string uri() {
			return this.location;
		}
		
		public override bool canSeek() {
			return false;
		}
		
		public override bool canSkip() {
			return true;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long skip(long n) {
			return this.input.skip(n);
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override int read(ByteBuffer dst) {
			int num = dst.remaining();
			// Unlike a single stream read, this loops until dst is full or the stream ends, so one
			// call may block across several reads; an empty dst returns 0 at once.
			bool more = dst.remaining() > 0;
			while (more) {
				// dst must be array-backed: the stream writes straight into its backing array at
				// arrayOffset plus position.
				int count = this.input.read(dst.array(), (dst.arrayOffset() + dst.position()), dst.remaining());
				// At end of stream -1 is returned only if no bytes were copied into dst in this
				// call; otherwise the number of bytes copied is returned.
				if (count < 0) {
					return (num - dst.remaining() > 0) ? (num - dst.remaining()) : count;
				}
				dst.position((dst.position() + count));
				more = dst.remaining() > 0;
			}
			// num is the room dst had on entry, all of which has now been filled.
			return num;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void implCloseChannel() {
			this.input.close();
			// After this, reads and skips have no stream to use.
			this.input = null;
		}
	}
}
