/*
 * Transcodes one frame's pixel data on an executor thread. It first waits for an earlier
 * AsyncResult (_anchor), if any, to finish. The frame is then decoded to raw bytes and encoded to
 * the target transfer syntax, so raw serves as the common form between any two codecs. The outcome
 * is stored in _wState as a new DcmByteBufferBulk or the exception, and complete() is called.
 */
using java.lang;
using java.nio;
using lornevia.data;
using lornevia.data.dicom.codec;
using lornevia.toolkit.imaging.codecs;
using lornevia.util;

namespace lornevia.data.dicom
{
	public partial class DcmTranscoder
	{
		public partial class Work
		{
			/// <summary>
			/// Converts the frame on the executor: decoded to raw pixels unless it is raw
			/// already, then encoded unless raw pixels are wanted. The state becomes the new
			/// bulk, or the exception.
			/// </summary>
			public virtual void run()
			{
				AsyncResult pending = _anchor;
				if (pending != null)
				{
					lock (pending)
					{
						while (!pending.isCompleted())
						{
							// The wait rechecks isCompleted at least once a second, even if no
							// pulse comes.
							System.Threading.Monitor.Wait(pending, 1000);
						}
					}
				}
				if (isCompleted())
				{
					// Work already completed, for instance cancelled, returns without converting
					// and without calling complete() again.
					return ;
				}
				ByteBuffer source = null;
				ByteBuffer output = null;
				try
				{
					source = obtainSourceBuffer();
					ByteBuffer pixels = source;
					if (_wInputMimeType != MIME_BYTES)
					{
						ImageCodec decoder = enclosing.getDecoder(_wInputMimeType, MIME_BYTES);
						if (decoder == null)
						{
							throw new UnsupportedOperationException("no decoder for " + ((EncodedBulk)_wTheRealBulk).getTransferSyntax());
						}
						pixels = decoder.decode(source);
					}
					output = pixels;
					if (_wOutputMimeType != MIME_BYTES)
					{
						ImageCodec encoder = enclosing.getEncoder(MIME_BYTES, _wOutputMimeType);
						if (encoder == null)
						{
							throw new UnsupportedOperationException("no encoder for " + enclosing._transferSyntaxUid);
						}
						output = encoder.encode(pixels, _wRasterOptions);
						// The decoded raw buffer is freed once encoded, unless it is the source
						// itself (raw input).
						if (pixels != source)
						{
							Platform.Nio.dispose(pixels);
						}
					}
					// rewind makes the result readable from its start.
					output.rewind();
					_wState = new DcmByteBufferBulk(output, enclosing._transferSyntaxUid);
				}
				catch (java.lang.Exception e)
				{
					_wState = e;
				}
				finally
				{
					// The source is freed unless it became the output (raw to raw) or belongs to a
					// DcmByteBufferBulk.
					if (source != null && source != output && !(_wTheRealBulk is DcmByteBufferBulk))
					{
						Platform.Nio.dispose(source);
					}
				}
				complete();
			}
		}
	}
}
