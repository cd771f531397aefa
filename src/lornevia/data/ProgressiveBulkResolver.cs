/*
 * Resolves bulk data for DICOM content by wrapping a data source so that it parses the image
 * header the first time it is opened. On that first open, DeferredBulkSource runs BulkInfo over
 * the input. BulkInfo decodes top-level elements up to the point where reading stops, collecting
 * selected image attributes and the pixel layout. The source copies those attributes into its
 * metadata, hands the buffered header to a TransformTask for the optional transformer, and records
 * the transfer syntax, offset, length and frame layout before opening the bulk channel. When
 * resolution has to be delegated, fallback passes the cluster and node to the assigned resolver,
 * or throws when there is none.
 */
using java.lang;
using java.util;
using java.io;
using java.nio;
using java.nio.channels;

using com.ms.vjsharp.lang;

using lornevia.data.dicom.channels;
using lornevia.data.dicom.codec;
using lornevia.data.model;
using lornevia.net.http;

namespace lornevia.data {

	/// <summary>
	/// Resolver that delivers DataBulk instances, with support for DataReader<b>not</b>
	/// implementing DataBulk.<br>
	/// Delegates to fallback resolver, if one is assigned.
	/// </summary>
public class ProgressiveBulkResolver : C4XmlReader.Resolver {

	private ProgressiveBulk.Relay relay;
	/// <summary>
	/// May be null; fallback then throws UnsupportedOperationException instead of delegating.
	/// </summary>
	private C4XmlReader.Resolver fallbackResolver;
	private ServicePointCache servicePoint;

	public ProgressiveBulkResolver (ProgressiveBulk.Relay relay, C4XmlReader.Resolver fallback) {
		this.relay = relay;
		this.fallbackResolver = fallback;
	}

	public ProgressiveBulkResolver (ProgressiveBulk.Relay relay, C4XmlReader.Resolver fallback, ServicePointCache servicePoint)
	{
		this.relay = relay;
		this.fallbackResolver = fallback;
		this.servicePoint = servicePoint;
	}

	/// <summary>
	/// Leaves both the fallback resolver and the service point null, so any call to fallback on
	/// this instance throws.
	/// </summary>
	public ProgressiveBulkResolver (ProgressiveBulk.Relay relay) : this (relay, null) {}

	private void fallback (DataCluster cluster, DataNode node)  {
		if (fallbackResolver != null) {
			fallbackResolver.resolveBulk (cluster, node);
		} else {
			throw new UnsupportedOperationException();
		}
	}

	/// <summary>
	/// DataBulkSource wrapper for DataReader implementations of DataBulk, which defers
	/// transformations for DICOM image metadata until the transfer syntax UID has been read
	/// from the Header.
	/// </summary>
public class DeferredBulkSource : ProgressiveBulkSource {

	private DataTransformer transformer;
	private ServicePointCache servicePoint;

	/// <summary>
	/// The syntax given to the base constructor holds only until the first open, which replaces it
	/// with the transfer syntax decoded from the header.
	/// </summary>
	public DeferredBulkSource (string uri, DataTransformer transformer, ServicePointCache servicePoint)
		: base (uri, "0.0.0.0.0.0.0")
	{
		this.transformer = transformer;
		this.servicePoint = servicePoint;
	}

	/// <summary>
	/// An empty metadata set marks a header that has not been parsed, so only that case decodes.
	/// Later calls go straight to the base open with the given or newly opened input.
	/// </summary>
	public override DcmInputChannel open (DcmInputChannel input)  {
		if (input == null) {
			input = this.openInputChannel();
		}
		// If the header holds none of the collected tags, transferAttributes adds nothing and the
		// set stays empty, so the next open parses the header again.
		if (this.metadata().size() == 0) {
			BulkInfo info = new BulkInfo (input);
			info.transferAttributes (this.metadata());
			ByteBuffer header = info.getHeaderBuffer();
			if (transformer != null) {
				// The transform is posted as a task rather than run here, so the header is
				// replayed apart from this open call.
				lornevia.util.Platform.postmaster().post (new TransformTask (this, header));
			}
			// BulkInfo left the buffered channel at the position where decoding stopped, and setup
			// takes that position as the data offset.
			DcmBufferedInputChannel buffered = info.getOutputChannel();
			DcmInputChannel channel = buffered.unwrap();
			this.syntax (info.getTransferSyntaxUid());
			this.setup (buffered.channelPosition(), info.getDataLength(),
			    channel, info.getNumberOfFrames(), info.frameSizeBytes());
			// Passing the unwrapped channel lets the base open seek to the stored offset on the
			// underlying channel rather than on the buffer.
			return base.open (channel);
		}
		return base.open (input);
	}

	public class TransformTask : Runnable {

		private DeferredBulkSource owner;
		public readonly ByteBuffer header;

		public TransformTask (DeferredBulkSource owner, ByteBuffer header)  {
			this.owner = owner;
			this.header = header;
		}

		/// <summary>
		/// Plays the parsed header back into the owner's transformer; the header ends at the pixel
		/// data, so it is read as partial data.
		/// </summary>
		public virtual void run()  {
			// Failures are logged under the resolver's logger and are not rethrown, so a bad
			// header never reaches whoever posted the task.
			try {
				new DcmChannelReader (new DcmInputByteBufferChannel (header)).transform (
				    owner.transformer, null, true);
			} catch (java.lang.Exception e) {
				lornevia.util.Logger.getLogger (Class.FromType (typeof (ProgressiveBulkResolver))).error (e);
			}
		}
	}
}

/// <summary>
/// Extends the codec's pixel info, so frame count and frame size come from the base set, while this
/// class also gathers display attributes into dataArray for later copying.
/// </summary>
private class BulkInfo
	: DcmChannelCodec.PixelInfo
{
	/// <summary>
	/// Definitions are resolved once from the "dicom" infoset in the static constructor and then
	/// shared by every instance.
	/// </summary>
	private static AttributeDefinition dadPhotometricInterpretation;
	private static AttributeDefinition dadPlanarConfiguration;
	private static AttributeDefinition dadSamplesPerPixel;
	private static AttributeDefinition dadBitsAllocated;
	private static AttributeDefinition dadBitsStored;
	private static AttributeDefinition dadHighBit;
	private static AttributeDefinition dadRows;
	private static AttributeDefinition dadColumns;
	private static AttributeDefinition dadRescaleSlope;
	private static AttributeDefinition dadRescaleIntercept;
	private static AttributeDefinition dadDerivationDescription;
	private static AttributeDefinition dadImageType;

	static BulkInfo()  {
		Infoset dicom = infoset();
		dadPhotometricInterpretation = dicom.getAttributeDefinition (lornevia.data.dicom.Dicom.photometricInterpretation);
		dadPlanarConfiguration = dicom.getAttributeDefinition (lornevia.data.dicom.Dicom.planarConfiguration);
		dadSamplesPerPixel = dicom.getAttributeDefinition (lornevia.data.dicom.Dicom.samplesPerPixel);
		dadBitsAllocated = dicom.getAttributeDefinition (lornevia.data.dicom.Dicom.bitsAllocated);
		dadBitsStored = dicom.getAttributeDefinition (lornevia.data.dicom.Dicom.bitsStored);
		dadHighBit = dicom.getAttributeDefinition (lornevia.data.dicom.Dicom.highBit);
		dadRows = dicom.getAttributeDefinition (lornevia.data.dicom.Dicom.rows);
		dadColumns = dicom.getAttributeDefinition (lornevia.data.dicom.Dicom.columns);
		dadRescaleSlope = dicom.getAttributeDefinition (lornevia.data.dicom.Dicom.rescaleSlope);
		dadRescaleIntercept = dicom.getAttributeDefinition (lornevia.data.dicom.Dicom.rescaleIntercept);
		dadDerivationDescription = dicom.getAttributeDefinition (lornevia.data.dicom.Dicom.derivationDescription);
		dadImageType = dicom.getAttributeDefinition (lornevia.data.dicom.Dicom.imageType);
	}


	private static Infoset infoset()  {
		return lornevia.core.ContextBroker.infospace().getInfosetByPrefix("dicom");
	}
	private ByteBuffer headerBuffer = null;
	private ArrayList dataArray = new ArrayList();
	private DcmBufferedInputChannel outputChannel;
	/// <summary>
	/// Starts as the decoder's value and is replaced if a transfer syntax element passes through
	/// set.
	/// </summary>
	private string transferSyntaxUid;


	/// <summary>
	/// Hides the base method rather than overriding it, so only calls typed as BulkInfo, such as
	/// those in read, reach this switch. The base set is called first so the pixel layout stays
	/// current.
	/// </summary>
	public new void set (DcmChannelCodec.DataElement el)  {
		base.set (el);
		switch (el.getTag()) {
		case lornevia.data.dicom.Dicom.transferSyntaxUid:
			{
				transferSyntaxUid = el.getStringValue();
				break;
			}
		case lornevia.data.dicom.Dicom.photometricInterpretation:
			{
				StringAttribute tmp0 = new StringAttribute (
				    dadPhotometricInterpretation);
				tmp0.set (0, StringImpl.trim (el.getStringValue()));
				dataArray.add (tmp0);
				break;
			}
		case lornevia.data.dicom.Dicom.planarConfiguration:
			{
				ShortAttribute tmp1 = new ShortAttribute (dadPlanarConfiguration);
				// Masking with 65535 reads the signed short as unsigned. For example, a stored
				// 0xFFFF, which getShort returns as -1, becomes 65535.
				tmp1.set (
				    0, el.getValue().getShort() & 65535);
				dataArray.add (tmp1);
				break;
			}
		case lornevia.data.dicom.Dicom.samplesPerPixel:
			{
				ShortAttribute tmp2 = new ShortAttribute (dadSamplesPerPixel);
				tmp2.set (
				    0, el.getValue().getShort() & 65535);
				dataArray.add (tmp2);
				break;
			}
		case lornevia.data.dicom.Dicom.bitsAllocated:
			{
				ShortAttribute tmp3 = new ShortAttribute (dadBitsAllocated);
				tmp3.set (
				    0, el.getValue().getShort() & 65535);
				dataArray.add (tmp3);
				break;
			}
		case lornevia.data.dicom.Dicom.bitsStored:
			{
				ShortAttribute tmp4 = new ShortAttribute (dadBitsStored);
				tmp4.set (
				    0, el.getValue().getShort() & 65535);
				dataArray.add (tmp4);
				break;
			}
		case lornevia.data.dicom.Dicom.highBit:
			{
				ShortAttribute tmp5 = new ShortAttribute (dadHighBit);
				tmp5.set (0, el.getValue().getShort() & 65535);
				dataArray.add (tmp5);
				break;
			}
		case lornevia.data.dicom.Dicom.rows:
			{
				ShortAttribute tmp6 = new ShortAttribute (dadRows);
				tmp6.set (0, el.getValue().getShort() & 65535);
				dataArray.add (tmp6);
				break;
			}
		case lornevia.data.dicom.Dicom.columns:
			{
				ShortAttribute tmp7 = new ShortAttribute (dadColumns);
				tmp7.set (0, el.getValue().getShort() & 65535);
				dataArray.add (tmp7);
				break;
			}
		case lornevia.data.dicom.Dicom.rescaleSlope:
			{
				DoubleAttribute tmp8 = new DoubleAttribute (dadRescaleSlope);
				// A value that Double.parseDouble rejects throws NumberFormatException out of set
				// and out of the BulkInfo constructor.
				tmp8.set (0, Double.parseDouble (el.getStringValue()));
				dataArray.add (tmp8);
				break;
			}
		case lornevia.data.dicom.Dicom.rescaleIntercept:
			{
				DoubleAttribute tmp9 = new DoubleAttribute (dadRescaleIntercept);
				tmp9.set (0, Double.parseDouble (el.getStringValue()));
				dataArray.add (tmp9);
				break;
			}
		case lornevia.data.dicom.Dicom.derivationDescription:
			{
				StringAttribute stringAttr = new StringAttribute (dadDerivationDescription);
				this.fillStringValue (el, stringAttr);
				dataArray.add (stringAttr);
				break;
			}
		case lornevia.data.dicom.Dicom.imageType:
			{
				StringAttribute stringAttr = new StringAttribute (dadImageType);
				this.fillStringValue (el, stringAttr);
				dataArray.add (stringAttr);
				break;
			}
		case lornevia.data.dicom.Dicom.pixelData:
			// A non-positive length here makes setup take the length from the channel size or the
			// frame size instead.
			setDataLength (((int)el.getLength()));
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Splits a backslash-separated value into separate entries and turns NUL bytes into spaces.
	/// For example, "A\B" gives "A" and "B", and "A\" gives "A" and an empty string. The byte count
	/// is clamped to the remaining buffer when the element length is negative or too large.
	/// </summary>
	private void fillStringValue (DcmChannelCodec.DataElement el, StringAttribute attr)  {
		ByteBuffer buf = el.getValue();
		long elementLength = el.getLength();
		int len = (elementLength < 0 || elementLength > buf.remaining())
		    ? buf.remaining() : ((int) elementLength);
		sbyte [] bytes = new sbyte[len];
		int mark = 0;
		for (int i = 0; i < len; i++) {
			bytes[i] = buf.get();
			if (bytes[i] == '\\') {
				string substring = StringImpl.createString (bytes, mark,
				    i - mark);
				attr.setAt (attr.size(), substring);
				mark = i + 1;
				// A trailing backslash ends the loop with mark equal to len, so the final check
				// after the loop adds nothing; the empty value is added here instead.
				if (i == len - 1) {
					attr.add ("");
				}
			} else if (bytes[i] == 0) {
				bytes[i] = (sbyte) ' ';
			}
		}
		if (mark < len) {
			attr.setAt (attr.size(), StringImpl.createString (bytes, mark, len - mark));
		}
	}
	
	/// <summary>
	/// read leaves the channel at the stop position, and it is saved as pos. The constructor
	/// rewinds to the mark set in read, copies the header into a buffer of capacity pos + 4, and
	/// restores pos so that channelPosition reports it again.
	/// </summary>
	public BulkInfo (DcmInputChannel input)  {
		this.read (input);
		int pos = outputChannel.position();
		headerBuffer = ByteBuffer.allocate (pos + 4);
		outputChannel.reset();
		outputChannel.read (headerBuffer);
		outputChannel.position (pos);
	}
	public virtual DcmBufferedInputChannel getOutputChannel()  {
		return outputChannel;
	}
	public virtual ByteBuffer getHeaderBuffer()  {
		return headerBuffer;
	}
	public virtual string getTransferSyntaxUid()  {
		return transferSyntaxUid;
	}
	public virtual ArrayList getAttrArray()  {
		return dataArray;
	}

	/// <summary>
	/// Decoder states 4 to 7 stop the loop without applying an element. States 0 to 2 read and
	/// apply only elements at nesting level 0, so nested items are skipped. State 3 applies its
	/// element without reading its value and then stops. Any other state throws IOException.
	/// </summary>
	private void read (DcmInputChannel input)  {
		DcmChannelDecoder r = new DcmChannelDecoder (null, input);
		this.transferSyntaxUid = r.getTransferSyntaxUid();
		this.outputChannel = r.getBufferedInput();
		this.outputChannel.mark();
		bool done = false;
		while (!done) {
			DcmChannelDecoder.ReadState stateParam = r.readNext();
			DcmChannelCodec.DataElement el = r.getElement();
			switch (stateParam.getState()) {
			case 7:
			case 5:
			case 6:
			case 4:
				done = true;
				break;
			case 0:
			case 1:
			case 2:
				if (r.getNestingLevel() == 0) {
					r.readElementValue();
					this.set (el);
				}
				break;
			case 3:
				this.set (el);
				done = true;
				break;
			default:
				throw new IOException ("Invalid read state");
			}
		}
	}
	/// <summary>
	/// Copies the collected attributes into the node in the order in which they were decoded.
	/// </summary>
	public virtual void transferAttributes (DataSet node)  {
		for (int i = 0; i < dataArray.size(); i++) {
			node.set ((DataAttribute)dataArray.get(i));
		}
	}
}
}
}
