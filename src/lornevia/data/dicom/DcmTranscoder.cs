/*
 * Converts the pixel data of a DICOM dataset that arrives through addAttribute. Every other
 * attribute goes straight to the base transcoder and is also recorded in fields, while pixel data
 * and the dataset end are held back. endUpdate checks the recorded transfer syntax and geometry,
 * fills the shared RasterOptions, replaces each pixel-data bulk with a ChainedBulk, and only then
 * ends the dataset. Each ChainedBulk is a deferred bulk answered by one WorkGroup per transcode
 * call, which starts one Work at a time on the executor and moves on only when the previous Work
 * completes. A Work resolves deferred input, passes through input already in the target syntax,
 * records codec categories for a conversion, or stores an exception as its state.
 */
using java.lang;
using java.lang.reflect;
using java.util;
using java.nio;
using java.util.concurrent;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.dicom.codec;
using lornevia.data.model;
using lornevia.toolkit.imaging;
using lornevia.toolkit.imaging.codecs;
using lornevia.util;
using com.ms.vjsharp.lang;

namespace lornevia.data.dicom
{
	public partial class DcmTranscoder : PassThroughTranscoder
	{
		/// <summary>
		/// Runs each Work that a WorkGroup starts; the no-argument constructor falls back to
		/// Platform.executor().
		/// </summary>
		private readonly Executor _executor;
		/// <summary>
		/// Dataset transfer syntax, which is also the target: endUpdate accepts only two UIDs, and
		/// schedule passes through any input bulk already in this syntax.
		/// </summary>
		private string _transferSyntaxUid;
		private string _referencedFilePath;
		private Jp2ImageCodec _jp2codec;
		/// <summary>
		/// One object shared by every Work of a transcode call; prepareRasterOptions fills it from
		/// the recorded image attributes.
		/// </summary>
		private RasterOptions _tRasterOptions;
		private int _samplesPerPixel;
		private int _planarConfiguration;
		private string _photometricInterpretation;
		private int _pixelRepresentation;
		private int _rows;
		private int _columns;
		/// <summary>
		/// This and _bitsStored stay -1 until their attributes arrive, which tells
		/// prepareRasterOptions to derive them.
		/// </summary>
		private int _bitsAllocated;
		private int _bitsStored;
		private int _highBit;
		/// <summary>
		/// Pixel data held back from the base: a DataAttribute, an object array of bulks or a
		/// single Bulk. _pixelDataTag keeps which of the two pixel tags it came under.
		/// </summary>
		private object _pixelDataValue;
		private int _pixelDataTag;

		/// <summary>
		/// Key under which the photometric category is stored in the raster options.
		/// </summary>
		private const int PHOTO_INTERPRETATION = 5100;
		private const int PHOTO_MONO = 1;
		private const int PHOTO_PALETTE = 2;
		private const int PHOTO_YBRFULL422 = 3;
		private const int PHOTO_YBRFULL = 4;
		private const int PHOTO_RGB24 = 5;
		private const int PHOTO_YBRPARTIAL422 = 7;
		private const int PHOTO_YBR_ICT = 8;
		private const int PHOTO_YBR_RCT = 9;

		/// <summary>
		/// Maps a trimmed, upper-cased photometric interpretation to a PHOTO_ constant, and both
		/// monochrome forms share PHOTO_MONO. Filled once by the static constructor and only read
		/// afterwards.
		/// </summary>
		private static readonly HashMap _photoMap = new HashMap();
		
		private const int MIME_BYTES = 0;
		private const int MIME_JPEG = 1;
		private const int MIME_JP2 = 2;
		private const int MIME_HDP = 3;
		private const int MIME_RLE = 4;
		
		/// <summary>
		/// Maps a transfer syntax UID to a codec category; schedule aborts a Work whose input or
		/// target syntax is absent here.
		/// </summary>
		private static readonly HashMap _mimeMap = new HashMap();

		static DcmTranscoder()
		{
			_photoMap.put("MONOCHROME1", new Integer(PHOTO_MONO));
			_photoMap.put("MONOCHROME2", new Integer(PHOTO_MONO));
			_photoMap.put("PALETTE COLOR", new Integer(PHOTO_PALETTE));
			_photoMap.put("YBR_FULL_422", new Integer(PHOTO_YBRFULL422));
			_photoMap.put("YBR_FULL", new Integer(PHOTO_YBRFULL));
			_photoMap.put("RGB", new Integer(PHOTO_RGB24));
			_photoMap.put("YBR_PARTIAL_422", new Integer(PHOTO_YBRPARTIAL422));
			_photoMap.put("YBR_ICT", new Integer(PHOTO_YBR_ICT));
			_photoMap.put("YBR_RCT", new Integer(PHOTO_YBR_RCT));
			_mimeMap.put("1.2.840.10008.1.2", new Integer(MIME_BYTES));
			_mimeMap.put("1.2.840.10008.1.2.1", new Integer(MIME_BYTES));
			_mimeMap.put("1.2.840.10008.1.2.4.50", new Integer(MIME_JPEG));
			_mimeMap.put("1.2.840.10008.1.2.4.51", new Integer(MIME_JPEG));
			_mimeMap.put("1.2.840.10008.1.2.4.57", new Integer(MIME_JPEG));
			_mimeMap.put("1.2.840.10008.1.2.4.70", new Integer(MIME_JPEG));
			_mimeMap.put("1.2.840.10008.1.2.4.90", new Integer(MIME_JP2));
			_mimeMap.put("1.2.840.10008.1.2.4.91", new Integer(MIME_JP2));
			_mimeMap.put("2.16.840.1.113669.0.1.2", new Integer(MIME_HDP));
			_mimeMap.put("1.2.840.10008.1.2.5", new Integer(MIME_RLE));
		}

		public DcmTranscoder()
		  : this(null)
		{
		}

		public DcmTranscoder(Executor executor)
		{
			_jp2codec = new Jp2ImageCodec();
			_tRasterOptions = null;
			// Rows and columns of 0 keep canTranscode false until both attributes arrive, and a
			// highBit of 7 yields 8 stored bits when no bit counts are given.
			_samplesPerPixel = 1;
			_planarConfiguration = 1;
			_photometricInterpretation = "MONOCHROME2";
			_pixelRepresentation = 0;
			_rows = 0;
			_columns = 0;
			_bitsAllocated = -1;
			_bitsStored = -1;
			_highBit = 7;
			if (executor == null)
			{
				_executor = Platform.executor();
			}
			else
			{
				_executor = executor;
			}
			initRasterOptionsAndCodecs();
		}

		private void initRasterOptionsAndCodecs()
		{
			// The options must exist before the codec calls below, which write into
			// _tRasterOptions. Options set later through the setter lack these JPEG 2000 settings,
			// because they were written only into this object.
			RasterOptions = new RasterOptions();
			_jp2codec.progressions(_tRasterOptions, 5);
			_jp2codec.ratio(_tRasterOptions, 1f);
			_jp2codec.wavelet(_tRasterOptions, Jp2ImageCodec.Wavelet.R53);
		}
		
		
		public virtual RasterOptions RasterOptions
		{
			set
			{
				_tRasterOptions = value;
			}
		}

		/// <summary>
		/// Returns the JPEG 2000 codec only for MIME_JP2 input and null otherwise; outMime is not
		/// consulted.
		/// </summary>
		public virtual ImageCodec getDecoder(int inMime, int outMime)
		{
			ImageCodec codec = null;
			if (inMime == MIME_JP2)
			{
				codec = _jp2codec;
			}
			return codec;
		}

		/// <summary>
		/// Only uncompressed bytes to MIME_JP2 has an encoder; every other pair gives null.
		/// </summary>
		public virtual ImageCodec getEncoder(int inMime, int outMime)
		{
			ImageCodec codec = null;
			if (inMime == MIME_BYTES && outMime == MIME_JP2)
			{
				codec = _jp2codec;
			}
			return codec;
		}

		public override void addAttribute(int tag, object value)
		{
			if (OutputTransformer == null)
			{
				throw new IllegalStateException("OutputTransformer property not set.");
			}
			// Pixel data is not forwarded here; prepareTranscode sends it later, wrapped in
			// ChainedBulks. A second pixel attribute replaces the first.
			if (tag == Dicom.pixelData || tag == Dicom.framePixelData)
			{
				_pixelDataValue = value;
				_pixelDataTag = tag;
			}
			else
			{
				if (tag == Dicom.transferSyntaxUid)
				{
					if (value is DataAttribute)
					{
						_transferSyntaxUid = ((StringAttribute)value).get(0);
					}
					else
					{
						_transferSyntaxUid = (string)value;
					}
				}
				else if (tag == Dicom.referencedFilePath)
				{
					if (value is DataAttribute)
					{
						_referencedFilePath = ((StringAttribute)value).get(0);
					}
					else
					{
						_referencedFilePath = (string)value;
					}
				}
				else if (tag == Dicom.columns)
				{
					_columns = ((ShortAttribute)value).get(0);
				}
				else if (tag == Dicom.rows)
				{
					_rows = ((ShortAttribute)value).get(0);
				}
				else if (tag == Dicom.bitsStored)
				{
					_bitsStored = ((ShortAttribute)value).get(0);
				}
				else if (tag == Dicom.highBit)
				{
					_highBit = ((ShortAttribute)value).get(0);
				}
				else if (tag == Dicom.bitsAllocated)
				{
					_bitsAllocated = ((ShortAttribute)value).get(0);
				}
				else if (tag == Dicom.samplesPerPixel)
				{
					_samplesPerPixel = ((ShortAttribute)value).get(0);
				}
				else if (tag == Dicom.planarConfiguration)
				{
					_planarConfiguration = ((ShortAttribute)value).get(0);
				}
				else if (tag == Dicom.photometricInterpretation)
				{
					// Trimmed and upper-cased so that padded or lower-case values still match the
					// _photoMap keys.
					_photometricInterpretation = ((StringAttribute)value).get(0).Trim().ToUpper();
				}
				else if (tag == Dicom.pixelRepresentation)
				{
					_pixelRepresentation = ((ShortAttribute)value).get(0);
				}
				base.addAttribute(tag, value);
			}
		}

		/// <summary>
		/// Left empty so that the base sees the dataset end only after the withheld pixel data,
		/// which prepareTranscode sends just before calling base.endDataset.
		/// </summary>
		public override void endDataset()
		{
		}
		
		public override void endUpdate()
		{
			if (!canTranscode())
			{
				throw new IllegalStateException("unable to transcode.  Either no pixel data or invalid row/columns");
			}
			if ("1.2.840.10008.1.2.1".Equals(_transferSyntaxUid) || "1.2.840.10008.1.2.4.90".Equals(_transferSyntaxUid))
			{
				// Must run before prepareTranscode, because the WorkGroup built there receives
				// these options and starts its first Work at once.
				prepareRasterOptions();
				prepareTranscode();
				base.endUpdate();
			}
			else
			{
				throw new IllegalStateException("invalid input transfer syntax: " + _transferSyntaxUid);
			}
		}
		
		private void prepareTranscode()
		{
			object pixelData = null;
			if (_pixelDataValue is DataAttribute)
			{
				// Element 0 is replaced in place by its ChainedBulk. If that element is null,
				// nothing is transcoded and null is forwarded under the pixel tag.
				Bulk bulk = (Bulk)((DataAttribute)_pixelDataValue).getAt(0);
				if (bulk != null)
				{
					Bulk newBulk = transcode(new Bulk[]{ bulk })[0];
					((DataAttribute)_pixelDataValue).setAt(0, newBulk);
					pixelData = _pixelDataValue;
				}
			}
			else if (_pixelDataValue is object[])
			{
				// Reflection reads any object array, and each element must cast to Bulk.
				Bulk[] inBulks = new Bulk[Array.getLength(_pixelDataValue)];
				for (int i = 0; i < inBulks.Length; i++)
				{
					inBulks[i] = (Bulk)Array.get(_pixelDataValue, i);
				}
				Bulk[] newBulks = transcode(inBulks);
				pixelData = newBulks;
			}
			else if (_pixelDataValue != null)
			{
				pixelData = transcode(new Bulk[]{ (Bulk)_pixelDataValue })[0];
			}
			else
			{
				pixelData = _pixelDataValue;
			}
			// Pixel data reaches the base last, after every other attribute.
			base.addAttribute(_pixelDataTag, pixelData);
			base.endDataset();
		}

		private Bulk[] transcode(Bulk[] inBulks)
		{
			// The group is built first, and its constructor already starts the first Work; the
			// returned ChainedBulk array is typed as Bulk[].
			WorkGroup workGroup = new WorkGroup(this, inBulks, _tRasterOptions);
			ChainedBulk[] chainedBulks = new ChainedBulk[inBulks.Length];
			for (int i = 0; i < inBulks.Length; i++)
			{
				chainedBulks[i] = new ChainedBulk(this, inBulks[i], workGroup);
			}
			return chainedBulks;
		}

		private void prepareRasterOptions()
		{
			_tRasterOptions.setColumns(_columns);
			_tRasterOptions.setRows(_rows);
			// Example: with no bit counts given, highBit 7 gives 8 stored bits.
			int bitsStored = _bitsStored;
			if (bitsStored == -1)
			{
				bitsStored = _highBit + 1;
			}
			int bitsAllocated = _bitsAllocated;
			if (bitsAllocated == -1)
			{
				// Rounds up to a whole byte: 12 stored bits give (12+7)&~7 = 16.
				bitsAllocated = (bitsStored + 7) & ~7;
			}
			if (_samplesPerPixel > 1)
			{
				// Example: RGB with 8 stored, 8 allocated and 3 samples gives 24 bits per pixel
				// and a skip of 0. A single sample with 12 stored and 16 allocated gives 12 and 4.
				_tRasterOptions.setBitsPerPixel(bitsStored * _samplesPerPixel);
				_tRasterOptions.setSkip((bitsAllocated - bitsStored) * _samplesPerPixel);
			}
			else
			{
				_tRasterOptions.setBitsPerPixel(bitsStored);
				_tRasterOptions.setSkip(bitsAllocated - bitsStored);
			}
			_tRasterOptions.add(Dicom.planarConfiguration, _planarConfiguration);
			Integer photo = (Integer)_photoMap.get(_photometricInterpretation);
			// An unknown photometric interpretation is treated as monochrome.
			if (photo == null)
			{
				photo = new Integer(PHOTO_MONO);
			}
			_tRasterOptions.add(PHOTO_INTERPRETATION, photo.intValue());
			switch (photo.intValue())
			{
				case PHOTO_MONO:
				case PHOTO_PALETTE:
					// Pixel representation 0 means unsigned grey, and any other value selects
					// signed grey.
					if (_pixelRepresentation == 0)
					{
						_tRasterOptions.setGrayscale();
					}
					else
					{
						_tRasterOptions.setGreySigned();
					}
					break;
				default:
					_tRasterOptions.setTrueColor();
					break;
			}
		}

		private bool canTranscode()
		{
			return _pixelDataValue != null && _columns > 0 && _rows > 0;
		}

		/// <summary>
		/// Deferred bulk handed downstream in place of an input frame; its result arrives only when
		/// the whole WorkGroup has finished.
		/// </summary>
		private class ChainedBulk : DeferredBulk
		{
			private readonly WorkGroup _cbWorkGroup;
			private readonly Bulk _cbInputBulk;
			private readonly WorkGroupResult _cbResult;
			private DcmTranscoder enclosing;
			
			public ChainedBulk(DcmTranscoder enclosing, Bulk inBulk, WorkGroup wg)
			{
				this.enclosing = enclosing;
				_cbInputBulk = inBulk;
				_cbWorkGroup = wg;
				_cbResult = new WorkGroupResult(this);
			}
			
			public virtual AsyncResult provide()
			{
				return _cbResult;
			}
			
			/// <summary>
			/// Prefers the input bulk's own file name and falls back to the referencedFilePath
			/// attribute.
			/// </summary>
			public virtual string getFileName()
			{
				string result;
				if (_cbInputBulk is BulkReferable)
				{
					result = ((BulkReferable)_cbInputBulk).getFileName();
				}
				else
				{
					result = enclosing._referencedFilePath;
				}
				return result;
			}
			
			public virtual string getTransferSyntax()
			{
				// Reports the target syntax, not the syntax of the input bulk.
				return enclosing._transferSyntaxUid;
			}
			
			/// <summary>
			/// Completes when the group completes, so each frame waits for every frame of its call.
			/// </summary>
			private class WorkGroupResult : AbstractAsyncResult, AsyncResult.Listener
			{
				public WorkGroupResult(ChainedBulk enclosing)
				{
					this.enclosing = enclosing;
					enclosing._cbWorkGroup.notify(this);
				}
				
				public virtual void  completed(AsyncResult result)
				{
					if (result is WorkGroup)
					{
						complete();
					}
				}
				
				/// <summary>
				/// The converted frame (or the failure) once the group has finished.
				/// </summary>
				public  override object state()
				{
					if (!isCompleted())
					{
						return null;
					}
					// Looks up this frame's Work by its input bulk; its state is the output bulk
					// or the exception stored by abort.
					Work work = this.enclosing._cbWorkGroup[this.enclosing._cbInputBulk];
					return (work == null) ? null : work.state();
				}

				public  override object identity()
				{
					return this.enclosing._cbInputBulk;
				}
				private ChainedBulk enclosing;
			}
		}

		/// <summary>
		/// Runs one Work per distinct input bulk, one at a time, and completes after the last one
		/// does; its state is then the input-to-Work map.
		/// </summary>
		private class WorkGroup : AbstractAsyncResult, AsyncResult.Listener
		{
			private readonly Bulk[] _wgIdentity;
			private readonly HashMap _inputToWorkMap;
			private readonly Iterator _workIterator;
			
			public WorkGroup(DcmTranscoder enclosing, Bulk[] bulks, RasterOptions options)
			{
				this.enclosing = enclosing;
				_inputToWorkMap = new HashMap();
				_wgIdentity = bulks;
				// With no bulks the group completes at once and never touches the executor.
				if (bulks == null || bulks.Length == 0)
				{
					complete();
					_workIterator = null;
				}
				else
				{
					for (int i = 0; i < bulks.Length; i++)
					{
						Work work = new Work(enclosing, bulks[i], options);
						work.notify(this);
						// Equal bulks share one map key, so the later Work replaces the earlier
						// one and only it is started.
						_inputToWorkMap.put(bulks[i], work);
					}
					// HashMap iteration order, not array order, decides which Work starts next.
					_workIterator = _inputToWorkMap.entrySet().iterator();
					advance();
				}
			}
			
			private void  advance()
			{
				Map.Entry entry = (Map.Entry)_workIterator.next();
				Work work = (Work)entry.getValue();
				// prepare may complete the Work at once, either passing it through or aborting. In
				// that case completed re-enters advance for the next entry before this execute
				// call runs.
				work.prepare();
				this.enclosing._executor.execute(work);
			}
			
			public virtual void completed(AsyncResult result)
			{
				if (!(result is Work))
				{
					return ;
				}
				// Any completed Work starts the next one, whether it ended with a bulk or an
				// exception.
				if (_workIterator.hasNext())
				{
					advance();
				}
				else
				{
					complete();
				}
			}
			
			public  override object state()
			{
				return isCompleted()?_inputToWorkMap:null;
			}
			
			public  override object identity()
			{
				return _wgIdentity;
			}
			private DcmTranscoder enclosing;

			[System.Runtime.CompilerServices.IndexerName("Work")]
			public virtual Work this[Bulk bulk]
			{
				get
				{
					return (Work)_inputToWorkMap.get(bulk);
				}
			}
		}

		public partial class Work : AbstractAsyncResult, java.lang.Runnable
		{
			/// <summary>
			/// Handed to Platform.Nio.wrap as the action that calls releaseAddress on the mapping.
			/// </summary>
			public class MappingRelease : java.lang.Runnable
			{
				public readonly BulkMapping mapping;

				public MappingRelease(BulkMapping mapping)
				{
					this.mapping = mapping;
				}

				public virtual void run()
				{
					mapping.releaseAddress();
				}
			} 

			private readonly Bulk _wIdentity;
			private readonly RasterOptions _wRasterOptions;
			private object _wState;
			private AsyncResult _anchor;
			private Bulk _wTheRealBulk;
			private int _wInputMimeType;
			private int _wOutputMimeType;
			private DcmTranscoder enclosing;
			
			public Work(DcmTranscoder enclosing, Bulk bulk, RasterOptions options)
			{
				this.enclosing = enclosing;
				_wState = null;
				_wIdentity = bulk;
				_wRasterOptions = options;
			}
			
			public virtual void prepare()
			{
				// Deferred input, such as another transcoder's ChainedBulk, is scheduled only
				// after its provider completes; _anchor holds that result while waiting.
				if (_wIdentity is DeferredBulk)
				{
					_anchor = ((DeferredBulk)_wIdentity).provide();
					_anchor.notify(new Work.DeferredBulkListener(this));
				}
				else
				{
					schedule(_wIdentity);
				}
			}
			public class DeferredBulkListener : AsyncResult.Listener
			{
				private Work enclosing;

				public virtual void completed(AsyncResult result)
				{
					enclosing._anchor = null;
					if (result.state() is Bulk)
					{
						enclosing.schedule((Bulk)result.state());
					}
					else
					{
						// A provider whose state is an exception or null aborts this Work instead
						// of scheduling it.
						enclosing.abort(new IllegalStateException("invalid deferred bulk"));
					}
				}

				public DeferredBulkListener(Work enclosing)
				{
					this.enclosing = enclosing;
				}
			}
			private void  schedule(Bulk inputBulk)
			{
				this._wTheRealBulk = inputBulk;
				// Input that is not an EncodedBulk fails here with a cast exception. A null syntax
				// is replaced by a placeholder so that the checks below and the message get a
				// string.
				string syntax = ((EncodedBulk)inputBulk).getTransferSyntax();
				if (syntax == null)
				{
					syntax = "<null>";
				}
				if (!StandardTransferSyntaxUID.isValid(syntax))
				{
					abort(new UnsupportedOperationException("invalid input bulk syntax: " + syntax));
				}
				else if (syntax.Equals(enclosing._transferSyntaxUid))
				{
					// The input already has the target syntax, so it becomes the output unchanged.
					_wState = inputBulk;
					complete();
				}
				else if (!_mimeMap.containsKey(syntax))
				{
					abort(new UnsupportedOperationException("unsupported input syntax: " + syntax));
				}
				else if (!_mimeMap.containsKey(enclosing._transferSyntaxUid))
				{
					abort(new UnsupportedOperationException("unsupported output syntax: " + enclosing._transferSyntaxUid));
				}
				else
				{
					// Categories as taken by getDecoder and getEncoder. This branch leaves the
					// Work incomplete.
					_wInputMimeType = ((Integer)_mimeMap.get(syntax)).intValue();
					_wOutputMimeType = ((Integer)_mimeMap.get(enclosing._transferSyntaxUid)).intValue();
				}
			}
			
			public override object state()
			{
				return _wState;
			}
			
			public override object identity()
			{
				return _wIdentity;
			}
			
			private ByteBuffer obtainSourceBuffer()
			{
				ByteBuffer sourceBuffer = null;
				if (_wTheRealBulk is BulkMapping)
				{
					BulkMapping mapping = (BulkMapping)_wTheRealBulk;
					// The buffer wraps the mapped address, and MappingRelease is handed along to
					// release it.
					sourceBuffer = Platform.Nio.wrap(mapping.obtainAddress(), mapping.getLength(), new Work.MappingRelease(mapping));
				}
				else if (_wTheRealBulk is BulkStreaming)
				{
					BulkStreaming streaming = (BulkStreaming)_wTheRealBulk;
					BulkStream bulkStream = streaming.getStream();
					sourceBuffer = ByteBuffer.allocateDirect(bulkStream.getLength());
					int read = bulkStream.read(Platform.Nio.address(sourceBuffer), sourceBuffer.capacity());
					// The limit is set to the bytes actually read, which may be fewer than the
					// stream length.
					sourceBuffer.limit(read);
				}
				else if (_wTheRealBulk is DcmByteBufferBulk)
				{
					sourceBuffer = ((DcmByteBufferBulk)_wTheRealBulk).getByteBuffer();
				}
				else
				{
					// The message names the class of the bulk as given, which for deferred input
					// differs from the resolved bulk.
					throw new UnsupportedOperationException("unsupported bulk type for transcoding: " + ObjectImpl.getClass(_wIdentity).getName());
				}
				return sourceBuffer;
			}
			
			public virtual void abort(java.lang.Exception e)
			{
				// The exception becomes the Work's state, so WorkGroupResult.state returns it in
				// place of a bulk.
				_wState = e;
				complete();
			}
		}
	}
}
