/*
 * Decodes DICOM input channels into a DataTransformer by delegating to one DcmChannelTransformer,
 * which is built over a single DcmChannelReader.Adapter passed in both of its adapter positions.
 * The read overloads accept a ready channel, a DcmIO or a file name, and the latter two are
 * wrapped in input channels; getPixelData reads an input and returns its pixel data as Bulk
 * pieces. The adapter is kept so that a bulk provider can later be installed on it, which affects
 * the decoder built over it.
 */
namespace lornevia.data.dicom.codec
{
	using DicomContext = lornevia.data.dicom.DicomContext;
	using DcmInputChannel = lornevia.data.dicom.channels.DcmInputChannel;
	using DcmInputIOChannel = lornevia.data.dicom.channels.DcmInputIOChannel;
	using DcmInputNativeFileChannel = lornevia.data.dicom.channels.DcmInputNativeFileChannel;
	using DataTransformer = lornevia.data.DataTransformer;
	using Bulk = lornevia.data.model.Bulk;
	using Logger = lornevia.util.Logger;
	using IOException = java.io.IOException;
	using FileNotFoundException = java.io.FileNotFoundException;
	using ByteBuffer = java.nio.ByteBuffer;
	using ByteOrder = java.nio.ByteOrder;
	using ReadableByteChannel = java.nio.channels.ReadableByteChannel;
	using WritableByteChannel = java.nio.channels.WritableByteChannel;
	using JavaInterfaces = com.ms.vjsharp.cor.JavaInterfacesAttribute;
	using JavaFlags = com.ms.vjsharp.cor.JavaFlagsAttribute;
	using JavaThrownExceptions = com.ms.vjsharp.cor.JavaThrownExceptionsAttribute;

	[JavaInterfaces("1;lornevia/data/dicom/codec/AsyncDecoder;")]
	public class DicomAsyncDecoder : DcmChannelCodec, AsyncDecoder
	{
		public DicomAsyncDecoder() : base()
		{
			adapter = new DcmChannelReader.Adapter();
			decoder = new DcmChannelTransformer(adapter, adapter);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public DicomAsyncDecoder(DcmInputChannel input) : base()
		{
			adapter = new DcmChannelReader.Adapter();
			// The input is handed to the transformer at construction, unlike in the parameterless
			// form.
			decoder = new DcmChannelTransformer(adapter, adapter, input);
		}

		[JavaFlags(17)]
		public string getTransferSyntUid()
		{
			return decoder.getTransferSyntaxUid();
		}

		public virtual void setEncoding(string transferSyntaxUid)
		{
			decoder.setEncoding(transferSyntaxUid);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void reset(DcmInputChannel input)
		{
			decoder.reset(input);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void read(DcmInputChannel input)
		{
			decoder.read(input);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void read(DataTransformer cluster, DcmInputChannel input)
		{
			decoder.read(cluster, input);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void read(DataTransformer cluster, DcmIO input)
		{
			// A DcmIO is wrapped in a DcmInputIOChannel here, and a file name in a
			// DcmInputNativeFileChannel in the next overload, before being read.
			decoder.read(cluster, new DcmInputIOChannel(input));
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void read(DataTransformer cluster, string fileName)
		{
			decoder.read(cluster, new DcmInputNativeFileChannel(fileName));
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void read(DataTransformer cluster, DcmInputChannel input, string transferSyntaxUid)
		{
			decoder.read(cluster, input, transferSyntaxUid);
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual Bulk[] getPixelData(string fileName)
		{
			return getPixelData(new DcmInputNativeFileChannel(fileName));
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual Bulk[] getPixelData(DcmInputChannel input)
		{
			// The input is read first and the transformer then skips to the pixel data; the bulk
			// found there is expanded into an array of Bulk pieces.
			decoder.read(input);
			DcmChannelBulk pixelBulk = decoder.skipToPixel();
			return pixelBulk.expand();
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void setOutput(DataTransformer cluster)
		{
			// Passes the output to the transformer's transform call; nothing is stored in this
			// class.
			decoder.transform(cluster);
		}

		public virtual void setBulkProvider(DicomContext.BulkProvider provider)
		{
			adapter.setBulkProvider(provider);
		}

		public virtual void reset()
		{
			try
			{
				// Resets the transformer with a null channel; an IOException is logged and not
				// rethrown, so callers of this overload never see it.
				decoder.reset(null);
			}
			catch (IOException e)
			{
				logger.error(e);
			}
		}

		public virtual long decodeChunk(long bytesAvalable, bool last)
		{
			return 0L;
		}

		private static Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(DicomAsyncDecoder)));

		private readonly DcmChannelReader.Adapter adapter;

		private readonly DcmChannelTransformer decoder;
	}
}
