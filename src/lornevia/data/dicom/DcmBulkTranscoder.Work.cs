using System;
using java.lang;
using java.nio;
using lornevia.toolkit.imaging;
using lornevia.toolkit.imaging.codecs;
using lornevia.data;
using lornevia.data.dicom.codec;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.data.dicom {
	public partial class DcmBulkTranscoder {
		private partial class Work {
			/// <summary>
			/// Takes the source bulk and queues the compression on the executor; a syntax the
			/// transcoder cannot read aborts the work.
			/// </summary>
			private void  schedule(Bulk bulk) {
				if (!(bulk is EncodedBulk)) {
					abort(new UnsupportedOperationException("unsupported bulk type"));
					return ;
				}
				srcBulk = (EncodedBulk) bulk;
				syntax = srcBulk.getTransferSyntax();
				Integer code = (syntax == null) ? null : (Integer) DcmBulkTranscoder.mimeMap.get(syntax);
				if (code == null) {
					abort(new UnsupportedOperationException("unsupported input syntax: " + syntax));
					return ;
				}
				mime = code.intValue();
				enclInstance.executor.execute(this);
			}
			
			/// <summary>
			/// Decodes the source frame to raw pixels when it is compressed, encodes it with the
			/// transcoder's codec and, when asked, puts the compressed bulk in place of the
			/// source in the node.
			/// </summary>
			public virtual void  run() {
				ByteBuffer source = null;
				ByteBuffer pixels = null;
				try {
					if (srcBulk is BulkMapping) {
						BulkMapping map = (BulkMapping) srcBulk;
						source = Platform.Nio.wrap(map.obtainAddress(), map.getLength(), new DcmBulkTranscoder.Work.MappingRelease(this, map));
					}
					else if (srcBulk is DcmByteBufferBulk)
						source = ((DcmByteBufferBulk) srcBulk).getByteBuffer();
					else if (srcBulk is BulkStreaming) {
						BulkStream stream = ((BulkStreaming) srcBulk).getStream();
						source = ByteBuffer.allocateDirect(stream.getLength());
						source.limit(stream.read(Platform.Nio.address(source), source.capacity()));
					}
					else
						throw new UnsupportedOperationException("unsupported bulk type");
					pixels = source;
					if (mime != MIME_BYTES) {
						// A codec without metadata (RLE) decodes into a buffer of the raster's size;
						// the decoded pixels are read from their start.
						ImageCodec codec = decoder(mime);
						pixels = codec.hasMetadata() ? codec.decode(source) : codec.decode(source, ByteBuffer.allocateDirect(options.getColumns() * options.getRows() * (options.getBitsPerPixel() + options.getSkip()) / 8));
						pixels.rewind();
					}
					ByteBuffer encoded = enclInstance.encoder.encode(pixels, options);
					encoded.rewind();
					DcmByteBufferBulk result = new DcmByteBufferBulk(encoded, enclInstance.encoder.transferSyntax(options));
					if (enclInstance.replaceBulk) {
						int tag = image.contains(Tag.PixelData) ? Tag.PixelData : 0x2001107D;
						image.set(tag, result);
					}
				}
				catch (java.lang.Exception e) {
					error = e;
				}
				finally {
					if (pixels != null && pixels != source)
						Platform.Nio.dispose(pixels);
					if (source != null && !(srcBulk is DcmByteBufferBulk))
						Platform.Nio.dispose(source);
				}
				complete();
				enclInstance.undock(this);
			}
			
			private static ImageCodec decoder(int mime) {
				switch (mime) {
					case MIME_JPEG:
						return new JpegImageCodec();
					case MIME_JP2:
						return new Jp2ImageCodec();
					case MIME_HDP:
						return new HdpImageCodec();
					case MIME_RLE:
						return new RleImageCodec();
					default:
						throw new UnsupportedOperationException("no decoder for " + mime);
				}
			}
		}
	}
}
