/*
 * Reads a file through a java.nio FileChannel, which is either obtained from a FileInputStream or
 * passed in directly. The FileInputStream may be opened here or handed in. Position, size and
 * reads go straight to that channel. On close the channel is shut, and so is the stream when there
 * is one, so an instance owns whatever it was built from.
 */
namespace lornevia.data.dicom.channels {
	using java.io;
	using java.nio;
	using java.nio.channels;
	using java.nio.channels.spi;
	
	
	public class DcmInputFileChannel : DcmInputChannel {
		
		private FileChannel fchannel;
		
		private FileInputStream input;
		
		private string fileName;
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public DcmInputFileChannel(string file) {
			this.fileName = file;
			this.input = new FileInputStream(file);
			// Both the stream opened just above and its channel are kept, so implCloseChannel can
			// close each.
			FileChannel fileChannel = lornevia.util.Platform.Nio.Channels.getChannel(this.input);
			this.fchannel = fileChannel;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public DcmInputFileChannel(File file) : 
				this(file.getAbsolutePath()) {
		}
		
		public DcmInputFileChannel(FileInputStream stream, string file) {
			this.input = stream;
			this.fileName = file;
			FileChannel fileChannel = lornevia.util.Platform.Nio.Channels.getChannel(stream);
			this.fchannel = fileChannel;
		}
		
		public DcmInputFileChannel(FileInputStream stream) : 
				this(stream, null) {
		}
		
		public DcmInputFileChannel(FileChannel fchannel) : 
				this(fchannel, null) {
		}
		
		public DcmInputFileChannel(FileChannel fchannel, string file) {
			this.fchannel = fchannel;
			this.fileName = file;
			// No stream is held here, so closing shuts only the given channel.
			this.input = null;
		}
		
		public virtual FileChannel channel() {
			return this.fchannel;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long position() {
			return this.fchannel.position();
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override void position(long newPosition) {
			this.fchannel.position(newPosition);
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long size() {
			return this.fchannel.size();
		}
		
		public override string uri() {
			return this.fileName;
		}
		
		public override bool canSeek() {
			return true;
		}
		
		public override bool canSkip() {
			return true;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override long skip(long n) {
			long num = this.fchannel.position();
			// FileChannel accepts a position past the end, so skipping beyond the file is not
			// clamped and the full n is reported; later reads then hit end of file.
			this.fchannel.position(num + n);
			return this.fchannel.position() - num;
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public override int read(ByteBuffer dst) {
			return this.fchannel.read(dst);
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void implCloseChannel() {
			this.fchannel.close();
			// input is null when the instance was built from a FileChannel.
			if (this.input != null) {
				this.input.close();
			}
		}
	}
}
