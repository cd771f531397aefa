using java.io;
using java.lang;
using java.nio.channels;

using com.ms.vjsharp.lang;

using lornevia.core;

using lornevia.data.dicom;
using lornevia.data.dicom.channels;
using lornevia.data.dicom.codec;
using lornevia.data.model;

namespace lornevia.data  {

	/// <summary>
	/// A bulk data source represented by an DataBlock destined for the metadata graph.
	/// </summary> 
public class ProgressiveBulkSource :   ProgressiveBulkProvider.Source {

	private DataSet metadataSet;
	private string location;
	private string transferSyntax;
	private long offset;
	private int dicomLength;
	private int dataLength;
	private int nframes;
	private int frameSize;
	private int frame = 0;
	private static int [] imageTags = new int[] {
		0x00080008,	// ImageType
		0x00082111,	// DerivationDescription
		0x00280002,	// SamplesPerPixel
		0x00280004,	// PhotometricInterpretation
		0x00280006,	// PlanarConfiguration
		0x00280008,	// NumberOfFrames
		0x00280010,	// Rows
		0x00280011,	// Columns
		0x00280100,	// BitsAllocated
		0x00280101,	// BitsStored
		0x00280102,	// HighBit
		0x00280103,	// PixelRepresentation
		0x00281052,	// RescaleIntercept
		0x00281053	// RescaleSlope
	};

	public ProgressiveBulkSource (string uri, string syntax)  {
		this.uri (uri);
		this.transferSyntax = syntax;
		this.metadataSet = ContextBroker.infospace().createDataSet ( Dicom.Image );
	}
	/// <summary>
	/// Builds a source from already parsed metadata, copying only the image tags present;
	/// frame-level metadata is rejected.
	/// </summary>
	public ProgressiveBulkSource (DataNode metadata, DcmChannelReader.BulkInfo info)
		:  this ("", info.transferSyntaxUid())
	{
		if (StringImpl.equals ( Dicom.Frame, metadata.definition().getQName())) {
			throw new UnsupportedOperationException (Dicom.Frame);
		}
		for (int tagi = 0; tagi < imageTags.Length; tagi++) {
			DataAttribute attr = metadata.get (
			    imageTags[tagi]);
			if (attr != null) {
				this.metadataSet.set (attr);
			}
		}
		// The unwrapped channel supplies both the file URI and the channel for setup.
		DcmInputChannel input = info.channel().unwrap();
		this.uri (input.uri());
		this.setup (info.channel().channelPosition(),
		    (int)info.elementLength(),
		    input, info.pixelInfo().getNumberOfFrames(),
		    info.pixelInfo().frameSizeBytes());
	}

	/// <summary>
	/// The Relative (or absolute) location URI designating the source of the data.
	/// </summary>
	public virtual string uri()  {
		return this.location;
	}
	public virtual void uri (string uri)  {
		this.location = uri;
	}

	/// <summary>
	/// Name of transfer syntax required to decode this data
	/// </summary>
	public virtual string syntax()  {
		return this.transferSyntax;
	}
	public virtual void syntax (string syntax)  {
		this.transferSyntax = syntax;
	}

	/// <summary>
	/// Records the pixel-data layout; a non-positive element length means the length is unknown.
	/// </summary>
	public void setup (long offset, int dicomLength, DcmInputChannel channel,
	                   int frameCount, int frameSize)  {
		this.offset = offset;
		this.dicomLength = dicomLength;
		this.nframes = frameCount;
		this.frameSize = frameSize;
		// With unknown length, a seekable channel uses the bytes from offset to end, otherwise a
		// single frame size; for example a size of 1000 and offset 200 give 800.
		this.dataLength = ((this.dicomLength <= 0)
		               ? (channel.canSeek()
		                  ? (int)(channel.size() - offset) : frameSize)
		               : (this.dicomLength));
	}
	/// <summary>
	/// Always positions at the stored offset and serves the frames from the current one to the last,
	/// as many as the length counts.
	/// </summary>
	public virtual DcmInputChannel open (DcmInputChannel input)  {
		if (input == null) {
			input = this.openInputChannel();
		}
		input.position (this.offset);
		return new DcmChannelBulk (input,
		    this.dicomLength, this.transferSyntax,
		    this.frameSize, this.nframes, this.offset).getBulkChannel (frame, (this.nframes <= 0) ? 1 : this.nframes);
	}

	/// <summary>
	/// DataSet to be appended to full metadata; available without need to load bulk data.
	/// </summary>
	public virtual DataSet metadata()  {
		return this.metadataSet;
	}

	/// <summary>
	/// Length of the data block, if available
	/// </summary>
	public virtual int length()  {
		return this.dataLength;
	}
	/// <summary>
	/// Opens a file channel on the stored URI when the caller supplies no input.
	/// </summary>
	public virtual DcmInputChannel openInputChannel()  {
		return new DcmInputFileChannel (this.uri());
	}
}
}
