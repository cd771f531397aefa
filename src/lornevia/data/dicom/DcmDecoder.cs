using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;
using Logger = lornevia.util.Logger;
namespace lornevia.data.dicom
{

	/// <summary>
	/// Walks a data set's attributes through the native toolkit handle and builds frame decoders
	/// for its pixel data.
	/// </summary>
	public class DcmDecoder:DcmEncBase
	{
		private const int PIXEL_STATUS_NATIVE = 0;
		private const int PIXEL_STATUS_ENCAPSULATED = 1;
		private const int PIXEL_STATUS_NONE = 2;
		private const int PIXEL_STATUS_ERROR = 3;
		private const int PIXEL_DATA_TAG = 0x7FE00010;
		
		private DcmIO source;
		private DicomContext context;
		private System.String defaultCharset;
		private bool isItemField = false;
		private DecodingContext decodingCtx = null;
		private bool hasPixelData = false;
		private bool nativePixels = true;
		private int frameCount = -1;
		private int rows = 0;
		private int cols = 0;
		private int bpp = 8;
		private int spp = 1;
		private int currentTag = 0;
		private ValueRepresentation vr = null;
		private FrameDecoder frameDecoder;
		private DicomContext.BulkProvider bulkProvider;
		
		/// <param name="source">   the source stream handle
		/// </param>
		/// <param name="transferSyntax">   the tranfer syntax UID.
		/// </param>
		/// <param name="bulkSource">   the stream bulk data is read from
		/// </param>
		public DcmDecoder(DcmIO source, System.String transferSyntax, DicomContext ctx, DcmIO bulkSource):this(source.getPeer(), transferSyntax, ctx, bulkSource)
		{
		}
		
		/// <param name="source">   the source stream handle
		/// </param>
		/// <param name="transferSyntax">   the tranfer syntax UID.
		/// </param>
		/// <param name="sequenceTag">  the tag of the sequence being decoded
		/// </param>
		public DcmDecoder(DcmIO source, System.String transferSyntax, DicomContext ctx, int sequenceTag):this(source.getPeer(), transferSyntax, ctx, source, sequenceTag)
		{
		}
		
		/// <param name="source">           the source stream handle
		/// </param>
		/// <param name="transferSyntax">   the tranfer syntax UID.
		/// </param>
		public DcmDecoder(long source, System.String transferSyntax, DicomContext ctx, DcmIO bulkSource):this(source, transferSyntax, ctx, bulkSource, 0)
		{
		}
		
		/// <param name="source">           the source stream handle
		/// </param>
		/// <param name="transferSyntax">   the tranfer syntax UID.
		/// </param>
		public DcmDecoder(long source, System.String transferSyntax, DicomContext ctx, DcmIO bulkSource, int sequenceTag)
		{
			context = ctx;
			peer = DcmDicomTk.dcmEncCreateDecoder(source, transferSyntax, sequenceTag);
			decodingCtx = new DecodingContext(transferSyntax);
			this.source = bulkSource;
		}
		
		/// <summary> Returns whether this decoder reads a sequence item.
		/// 
		/// </summary>
		/// <returns> <code>true</code> for an item decoder.
		/// </returns>
		public virtual bool isItem()
		{
			return isItemField;
		}
		
		/// <summary> Item decoder ctor.
		/// 
		/// </summary>
		/// <param name="peer">             the peer handle
		/// </param>
		private DcmDecoder(long peer, DicomContext ctx, DecodingContext encCtx)
		{
			context = ctx;
			decodingCtx = encCtx;
			this.peer = peer;
			isItemField = true;
		}
		
		/// <param name="peer">             the peer handle
		/// </param>
		public DcmDecoder(long peer, DicomContext ctx):this(peer, ctx, new DecodingContext("1.2.840.10008.1.2"))
		{
		}
		
		public virtual bool readHeaderInfo()
		{
			// Header info is read once; frameCount stays -1 until then. Item decoders have no
			// pixel data of their own.
			if (isItemField || frameCount >= 0)
			{
				return true;
			}
			switch (DcmDicomTk.dcmEncGetPixelStatus(peer))
			{
				
				case PIXEL_STATUS_NATIVE: 
					{
						nativePixels = true;
						break;
					}
				
				case PIXEL_STATUS_ENCAPSULATED: 
					{
						nativePixels = false;
						break;
					}
				
				case PIXEL_STATUS_NONE: 
					{
						frameCount = 0;
						hasPixelData = false;
						
						return true;
					}
				
				case PIXEL_STATUS_ERROR: 
					{
						return false;
					}
				
			}
			// Only native and encapsulated pixels reach here, and both start with one frame.
			hasPixelData = true;
			frameCount = 1;
			
			return true;
		}
		
		public virtual bool moveNext()
		{
			vr = null;
			
			currentTag = DcmDicomTk.dcmEncMoveNext(peer);
			
			return currentTag != 0;
		}
		
		public virtual void  restart()
		{
			vr = null;
			currentTag = DcmDicomTk.dcmEncMoveTo(peer, 0);
			
		}
		
		public virtual bool moveToTag(int tag)
		{
			// Tag 0 marks end or failure in the toolkit, so it cannot be searched for.
			tag = toToolkitTag(tag);
			
			if (tag == 0)
			{
				return false;
			}
			else if (currentTag == tag)
			{
				return true;
			}
			vr = null;
			
			currentTag = DcmDicomTk.dcmEncMoveTo(peer, tag);
			
			return currentTag != 0;
		}
		
		
		public virtual int getTag()
		{
			return fromToolkitTag(currentTag);
		}
		
		public virtual ValueRepresentation getVR()
		{
			// With no current attribute the VR is UN; otherwise the toolkit answer is cached until
			// the cursor moves.
			if (currentTag == 0)
			{
				vr = ValueRepresentation.UN;
			}
			else if ((System.Object) vr == null)
			{
				vr = toJoeVR(DcmDicomTk.dcmEncGetVR(peer));
			}
			
			return vr;
		}
		
		/// <summary>
		/// The value of the current attribute: text as a string (several values as a string
		/// array) decoded in the character set in force, numbers and bytes as the toolkit gives
		/// them. The character set, the pixel description and the frame count are taken note of
		/// on the way.
		/// </summary>
		public virtual System.Object getValue()
		{
			if (currentTag == 0)
				return null;
			System.Object value = DcmDicomTk.dcmEncGetValue(peer);
			ValueRepresentation valueVR = getVR();
			if (value is sbyte[] && (isLocaleSpecific(valueVR) || valueVR == ValueRepresentation.AE || valueVR == ValueRepresentation.AS || valueVR == ValueRepresentation.CS || valueVR == ValueRepresentation.DA || valueVR == ValueRepresentation.DS || valueVR == ValueRepresentation.DT || valueVR == ValueRepresentation.IS || valueVR == ValueRepresentation.TM || valueVR == ValueRepresentation.UI))
			{
				sbyte[] bytes = (sbyte[]) value;
				System.String charset = defaultCharset != null ? defaultCharset : decodingCtx.inheritedCharset;
				System.String text;
				if (isLocaleSpecific(valueVR) && charset != null)
					text = context.getTextEncoder().decode(bytes, charset);
				else
					text = System.Text.Encoding.Default.GetString((byte[]) (System.Array) bytes).TrimEnd('\0');
				// An empty text is no value (a type 2 attribute left empty, e.g. an unknown series number).
				if (text.Length == 0)
					value = null;
				else if (valueVR == ValueRepresentation.LT || valueVR == ValueRepresentation.ST || valueVR == ValueRepresentation.UT || text.IndexOf('\\') < 0)
					value = text;
				else
					value = text.Split('\\');
			}
			switch (getTag())
			{
				case 0x00080005:
					defaultCharset = value == null ? null : (value is System.String[] ? System.String.Join("\\", (System.String[]) value) : value.ToString()).Trim();
					break;
				case 0x00280002:
					spp = intOf(value, spp);
					break;
				case 0x00280008:
					int frames = intOf(value, frameCount);
					if (frames > 0 && hasPixelData)
						frameCount = frames;
					break;
				case 0x00280010:
					rows = intOf(value, rows);
					break;
				case 0x00280011:
					cols = intOf(value, cols);
					break;
				case 0x00280100:
					bpp = intOf(value, bpp);
					break;
				case 0x00280103:
					decodingCtx.pixelRepresentation = (short) intOf(value, decodingCtx.pixelRepresentation);
					break;
			}
			return value;
		}
		
		/// <summary> The first value as a number, or the default when there is none.</summary>
		private static int intOf(System.Object value, int defaultValue)
		{
			if (value is System.String[])
				value = ((System.String[]) value).Length > 0 ? ((System.String[]) value)[0] : null;
			if (value is System.Array)
				value = ((System.Array) value).Length > 0 ? ((System.Array) value).GetValue(0) : null;
			if (value == null)
				return defaultValue;
			try
			{
				return (int) System.Convert.ToDouble(value is java.lang.Number ? ((java.lang.Number) value).doubleValue() : value.ToString().Trim(), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (System.FormatException)
			{
				return defaultValue;
			}
		}
		
		//
		// read pixel data
		//
		private FrameDecoder getFrameDecoder()
		{
			if (frameDecoder == null)
			{
				// An empty transfer syntax is filled from the toolkit; if that also fails it
				// becomes empty, so later code never sees null.
				if (decodingCtx.transferSyntax == null || decodingCtx.transferSyntax.Length == 0)
				{
					decodingCtx.transferSyntax = DcmDicomTk.dcmEncGetTS(peer);
					if (decodingCtx.transferSyntax == null)
					{
						decodingCtx.transferSyntax = "";
					}
				}
				
				if (nativePixels)
				{
					// Native frames need the pixel data attribute's value length, so the cursor
					// moves there if it is not already on it.
					if (currentTag != PIXEL_DATA_TAG && DcmDicomTk.dcmEncMoveTo(peer, PIXEL_DATA_TAG) == 0)
					{
						return null;
					}
					long length = DcmDicomTk.dcmEncGetValueLength(peer);
					if (length == 0)
					{
						return null;
					}
					// Expected size, e.g. 16 bits, 1 sample, 512 by 512 gives 524288 bytes per
					// frame.
					long calcLength = frameSize() * frameCount;
					// Longer data is treated as padding and cut to the expected size; shorter data
					// lowers the frame count, never below 1.
					if (calcLength > 0 && length > calcLength)
					{
						Logger.getLogger(ObjectImpl.getClass(this)).warn("padded pixel data, data length need to be recalculated");
						length = calcLength;
					}
					else if (length < calcLength)
					{
						int _frameCount = (int) (length / frameSize());
						
						Logger.getLogger(ObjectImpl.getClass(this)).warn("truncated pixel data, frame count need to recalculated");
						frameCount = (_frameCount == 0)?1:_frameCount;
					}
					
					// The provider is passed as it was set by readPixelData before this first
					// call.
					frameDecoder = new NativeFrameDecoder(source, length, frameCount, decodingCtx.transferSyntax, bulkProvider);
					
				}
				else
				{
					if (bulkProvider != null)
					{
						frameDecoder = new EncapAsyncFrameDecoder(source, frameCount, decodingCtx.transferSyntax, bulkProvider);
					}
					else
					{
						frameDecoder = new EncapsulatedFrameDecoder(source, frameCount, decodingCtx.transferSyntax);
					}
				}
			}
			return frameDecoder;
		}
		
		/// <summary> * Return the size of an image frame.
		/// 
		/// </summary>
		/// <returns> the number of bytes of one frame.
		/// </returns>
		public virtual int frameSize()
		{
			// Rounds bits up to whole bytes, e.g. 1 bit by 10 by 1 by 1 gives (10+7)/8 = 2 bytes.
			return ((bpp * spp * rows * cols + 7) / 8);
		}
		
		public virtual bool readPixelData(DicomContext.BulkProvider provider)
		{
			// Without a bulk source, frames or pixel data there is nothing to decode, which counts
			// as success.
			if ((System.Object) source == null || frameCount <= 0 || !hasPixelData)
				return true;
			
			// set the async state provider that should live through all frames
			bulkProvider = provider;
			FrameDecoder decoder = getFrameDecoder();
			return decoder == null || decoder.decode();
		}
		
		public virtual System.Object getFrames()
		{
			if (frameDecoder == null)
			{
				return null;
			}
			Bulk[] frames = frameDecoder.getFrames();
			// One frame is returned as a single Bulk, several as an array; callers must handle
			// both types.
			if (frames != null && frames.Length == 1)
			{
				return frames[0];
			}
			else
			{
				return frames;
			}
		}
		
		public virtual DcmDecoder getNextItem()
		{
			long peer = DcmDicomTk.dcmEncGetNextItem(this.peer);
			if (peer == 0)
			{
				return null;
			}
			// Child items share this decoder's context, so a set charset is passed down to all
			// later items.
			if (defaultCharset != null)
			{
				decodingCtx.inheritedCharset = defaultCharset;
			}
			return new DcmDecoder(peer, context, decodingCtx);
		}
		
		public virtual Bulk getFFH()
		{
			long peer = DcmDicomTk.dcmEncGetFFH(this.peer);
			Bulk result;
			
			if (peer == 0)
			{
				result = null;
			}
			else
			{
				long len = DcmDicomTk.dcmEncGetValueLength(this.peer);
				result = new DcmBulkMapping(peer, 0, (int) len, decodingCtx.transferSyntax);
			}
			
			return result;
		}
		//
		// streams access
		//
		public virtual DcmIO getBulkSource()
		{
			return source;
		}
		
		//
		// Helper classes and functions
		//
		private ValueRepresentation toJoeVR(int vr)
		{
			switch (vr)
			{
				
				case 3: 
					return ValueRepresentation.CS;
				
				case 19: 
					return ValueRepresentation.SS;
				
				case 5: 
					return ValueRepresentation.DS;
				
				case 24: 
					return ValueRepresentation.US;
				
				case 23: 
					return ValueRepresentation.UL;
				
				case 22: 
					return ValueRepresentation.UI;
				
				case 15: 
					return ValueRepresentation.PN;
				
				case 17: 
					return ValueRepresentation.SL;
				
				case 18: 
					return ValueRepresentation.SQ;
				
				case 0: 
					return ValueRepresentation.AE;
				
				case 1: 
					return ValueRepresentation.AS;
				
				case 2: 
					return ValueRepresentation.AT;
				
				case 4: 
					return ValueRepresentation.DA;
				
				case 6: 
					return ValueRepresentation.DT;
				
				case 7: 
					return ValueRepresentation.FD;
				
				case 8: 
					return ValueRepresentation.FL;
				
				case 9: 
					return ValueRepresentation.IS;
				
				case 10: 
					return ValueRepresentation.LO;
				
				case 11: 
					return ValueRepresentation.LT;
				
				case 12: 
					return ValueRepresentation.OB;
				
				case 13: 
					return ValueRepresentation.OF;
				
				case 14: 
					return ValueRepresentation.OW;
				
				case 16: 
					return ValueRepresentation.SH;
				
				case 20: 
					return ValueRepresentation.ST;
				
				case 21: 
					return ValueRepresentation.TM;
				
				case 26: 
					return ValueRepresentation.UT;
				
			}
			
			return ValueRepresentation.UN;
		}
		
		private class DecodingContext
		{
			public DecodingContext(System.String ts)
			{
				pixelRepresentation = 0;
				waveformBits = 8;
				audioSampleFormat = 0;
				transferSyntax = ts;
			}
			public short pixelRepresentation;
			public System.String transferSyntax;
			
			public short waveformBits;
			public System.String inheritedCharset = null;
			public short audioSampleFormat;
			
			/// <summary> Returns a copy of this object.
			/// </summary>
			/// <returns> a copy of <code>this</code>
			/// </returns>
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				System.Object _cobj = base.MemberwiseClone();
				
				return _cobj;
			}
			
			/// <summary> Returns a string representation of the object.
			/// </summary>
			/// <returns> a string representation.
			/// </returns>
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
	}
}
