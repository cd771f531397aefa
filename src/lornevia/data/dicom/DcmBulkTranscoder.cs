using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using java.util.concurrent;
using lornevia.toolkit.imaging;
using lornevia.toolkit.imaging.codecs;
using lornevia.toolkit.utility;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.data.dicom {
	/// <summary> The DcmBulkTranscoder takes images and replaces uncompressed bulks with
	/// compressed bulks via the use of the scheduled executor. This results in some
	/// CPU load for the time of execution, but compresses the DataNode graph immediately.
	/// This class can be used to compress large DicomStorages for example, because the
	/// compression of large images not done with images with syntax compression, why the
	/// compression must be done seperately.
	/// </summary>
	
	public partial class DcmBulkTranscoder {
		/// <summary>
		/// Codec used by every Work to encode the pixel bulk; fixed for the transcoder's lifetime.
		/// </summary>
		private readonly ImageCodec encoder;
		private readonly Executor executor;
		/// <summary>
		/// Holds every running Work or WorkGroup from dock until undock, so pending results stay
		/// referenced while they run; guarded by locking on itself.
		/// </summary>
		private readonly LinkedList anchor;
		
		[JavaFlags(0)]
		public bool replaceBulk = true;
		/// <summary>
		/// Private key under which options() stores the photometric code in RasterOptions, next to
		/// Tag.PlanarConfiguration.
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
		private static readonly HashMap photoMap = new HashMap();
		private static readonly HashMap mimeMap = new HashMap();
		private const int MIME_BYTES = 0;
		private const int MIME_JPEG = 1;
		private const int MIME_JP2 = 2;
		private const int MIME_HDP = 3;
		private const int MIME_RLE = 4;
		
		static DcmBulkTranscoder() {
			photoMap.put("MONOCHROME1", new Integer(PHOTO_MONO));
			photoMap.put("MONOCHROME2", new Integer(PHOTO_MONO));
			photoMap.put("PALETTE COLOR", new Integer(PHOTO_PALETTE));
			photoMap.put("YBR_FULL_422", new Integer(PHOTO_YBRFULL422));
			photoMap.put("YBR_FULL", new Integer(PHOTO_YBRFULL));
			photoMap.put("RGB", new Integer(PHOTO_RGB24));
			photoMap.put("YBR_PARTIAL_422", new Integer(PHOTO_YBRPARTIAL422));
			photoMap.put("YBR_ICT", new Integer(PHOTO_YBR_ICT));
			photoMap.put("YBR_RCT", new Integer(PHOTO_YBR_RCT));
			mimeMap.put("1.2.840.10008.1.2", new Integer(MIME_BYTES));
			mimeMap.put("1.2.840.10008.1.2.1", new Integer(MIME_BYTES));
			mimeMap.put("1.2.840.10008.1.2.4.50", new Integer(MIME_JPEG));
			mimeMap.put("1.2.840.10008.1.2.4.51", new Integer(MIME_JPEG));
			mimeMap.put("1.2.840.10008.1.2.4.57", new Integer(MIME_JPEG));
			mimeMap.put("1.2.840.10008.1.2.4.70", new Integer(MIME_JPEG));
			mimeMap.put("1.2.840.10008.1.2.4.90", new Integer(MIME_JP2));
			mimeMap.put("1.2.840.10008.1.2.4.91", new Integer(MIME_JP2));
			mimeMap.put("2.16.840.1.113669.0.1.2", new Integer(MIME_HDP));
			mimeMap.put("1.2.840.10008.1.2.5", new Integer(MIME_RLE));
		}
		
		
		/// <summary> Create a bulk transcoder.</summary>
		/// <param name="codec">the image codec, which should be used for the compression.
		/// </param>
		public DcmBulkTranscoder(ImageCodec codec) : this(codec, Platform.executor()) {
		}
		
		/// <summary> Create a bulk transcoder.</summary>
		/// <param name="codec">the image codec, which should be used for the compressin.
		/// </param>
		/// <param name="executor">the executor to be used.
		/// </param>
		public DcmBulkTranscoder(ImageCodec codec, Executor executor) {
			anchor = new LinkedList();
			encoder = codec;
			this.executor = executor;
		}
		
		/// <summary> Transcode an image node. This methods will start the compression of
		/// the image described by the node. There can be only one bulk attribute
		/// in the node between 7FE00010 and 7FE0FFFF, otherwise the compression
		/// cannot determine which bulk to use. If the image node is compressed
		/// (undefined length) then it will be done for each frame, that means
		/// that first all frames are decompressed and then all frame are compressed
		/// and replaced. Please be sure that the given RasterOptions which the
		/// source bulk is describing.
		/// 
		/// </summary>
		/// <param name="image">The image node - Dicom or Frame
		/// </param>
		/// <param name="options">Pleare be sure that the bits per pixel is correct!
		/// </param>
		public virtual AsyncResult transcode(DataNode image, RasterOptions options) {
			AsyncResult result;
			// A multi-frame image (one with child nodes) is done frame by frame through a
			// WorkGroup; a single-frame image gets one Work.
			if (Dicom.Image.Equals(image.name())) {
				// Rejects unsupported colour layouts before any work is docked, so a failing image
				// leaves nothing in the anchor list.
				constrain(image);
				if (image.children().size() > 0)
					result = new DcmBulkTranscoder.WorkGroup(this, image, options);
				else
					result = new DcmBulkTranscoder.Work(this, image, options);
				return dock(result);
			}
			else if (Dicom.Frame.Equals(image.name())) {
				// A frame has no photometric tags of its own, so the check runs on the parent
				// image.
				constrain(image.getParent());
				return dock(new DcmBulkTranscoder.Work(this, image, options));
			}
			else
				throw new IllegalArgumentException(image.name());
		}
		
		/// <summary> This is a specialized method, which can be used if the mapped compressed
		/// bulk is available, for example if the image should be encapsulated. If the
		/// bulk is null then the result fails with an UnsupportedOperationException. Otherwise the
		/// transcoder will replace the after its encoding.
		/// 
		/// </summary>
		/// <param name="image">The image - Dicom or Frame
		/// </param>
		/// <param name="options">Please be sure that the bits per pixel is correct!
		/// </param>
		/// <returns> an <code>AsyncResult</code> value
		/// </returns>
		public virtual AsyncResult transcode(DataNode image, RasterOptions options, Bulk bulk) {
			if (Dicom.Image.Equals(image.name())) {
				constrain(image);
				// An explicit bulk can stand for only one frame, so multi-frame images must be
				// passed frame by frame.
				if (image.children().size() > 0)
					throw new UnsupportedOperationException(Dicom.Frame);
				return dock(new DcmBulkTranscoder.Work(this, image, options, bulk));
			}
			else if (Dicom.Frame.Equals(image.name())) {
				constrain(image.getParent());
				return dock(new DcmBulkTranscoder.Work(this, image, options, bulk));
			}
			else
				throw new IllegalArgumentException(image.name());
		}
		
		/// <summary> Set whether the original uncompressed image data should be replaced
		/// with the compressed values or not. Default: true.
		/// </summary>
		/// <param name="replace">true if the compressed bulks should replace the
		/// uncompressed.
		/// </param>
		public virtual bool replaceBulks() {
			return replaceBulk;
		}
		
		public virtual void  replaceBulks(bool replace) {
			replaceBulk = replace;
		}
		
		/// <summary>
		/// Only monochrome and interleaved RGB are accepted; palette, YBR and unknown values throw.
		/// A missing tag counts as MONOCHROME2.
		/// </summary>
		private void  constrain(DataNode image) {
			System.String photoInt = StringImpl.toUpperCase(StringImpl.trim(image.getStringAt(Tag.PhotometricInterpretation, 0, "MONOCHROME2")));
			Integer val = (Integer) DcmBulkTranscoder.photoMap.get(photoInt);
			if (val == null)
				val = new Integer(- 1);
			
			switch (val.intValue()) {
				
				case PHOTO_MONO: 
					break;
				
				case PHOTO_RGB24: 
					// RGB is accepted only with planar configuration 0, that is interleaved
					// samples.
					if (image.getIntAt(Tag.PlanarConfiguration, 0, 0) != 0)
						throw new UnsupportedOperationException("planar configuration");
					break;
				
				default: 
					throw new UnsupportedOperationException(photoInt);
				
			}
		}
		
		/// <summary>
		/// Registers the result before returning it; undock is called when the work completes or
		/// aborts.
		/// </summary>
		private AsyncResult dock(AsyncResult result) {
			lock (anchor) {
				anchor.addLast(result);
				return result;
			}
		}
		
		private void  undock(AsyncResult result) {
			lock (anchor) {
				anchor.remove(result);
			}
		}
		
		/// <summary>
		/// Derives raster options from the image tags; a frame reads its parent's tags.
		/// </summary>
		public static RasterOptions options(DataNode node) {
			if (Dicom.Frame.Equals(node.name()))
				node = node.getParent();
			RasterOptions opts = new RasterOptions();
			opts.setColumns(node.getIntAt(Tag.Columns, 0, 0));
			opts.setRows(node.getIntAt(Tag.Rows, 0, 0));
			System.Int32 n = node.getIntAt(Tag.BitsStored, 0, - 1);
			// Without BitsStored, falls back to HighBit + 1; with neither tag this gives 8.
			if (n == - 1) {
				System.Int32 high = node.getIntAt(Tag.HighBit, 0, 7);
				n = high + 1;
			}
			System.Int32 m = node.getIntAt(Tag.BitsAllocated, 0, - 1);
			// Without BitsAllocated, rounds the stored bits up to a multiple of 8, e.g. 12 stored
			// bits give 16.
			if (m == - 1)
				m = ((n + 7) & ~ 7);
			System.Int32 spp = node.getIntAt(Tag.SamplesPerPixel, 0, 1);
			// For several samples per pixel, bits and padding are summed over all samples, e.g. 3
			// samples of 8 stored in 8 give 24 bits per pixel and skip 0.
			if (spp > 1) {
				opts.setBitsPerPixel(n * spp);
				opts.setSkip((m - n) * spp);
			}
			else {
				opts.setBitsPerPixel(n);
				opts.setSkip(m - n);
			}
			opts.add(Tag.PlanarConfiguration, node.getIntAt(Tag.PlanarConfiguration, 0, 0));
			Integer photo = (Integer) photoMap.get(StringImpl.toUpperCase(StringImpl.trim(node.getStringAt(Tag.PhotometricInterpretation, 0, "MONOCHROME2"))));
			if (photo == null)
				photo = new Integer(PHOTO_MONO);
			opts.add(PHOTO_INTERPRETATION, photo.intValue());
			System.Int32 _s = photo.intValue();
			switch (_s) {
				
				case PHOTO_MONO: 
				case PHOTO_PALETTE: 
					// PixelRepresentation 0 means unsigned samples, anything else signed.
					if (node.getIntAt(Tag.PixelRepresentation, 0, 0) == 0)
						opts.setGrayscale();
					else
						opts.setGreySigned();
					break;
				
				default: 
					opts.setTrueColor();
					break;
				
			}
			return opts;
		}
		
		[Inner]
		[JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
		[JavaFlags(34)]
		private class WorkGroup:AbstractAsyncResult, AsyncResult.Listener {
			private DataNode image;
			private Iterator iterator;
			private RasterOptions options;
			private ArrayList results;
			
			public WorkGroup(DcmBulkTranscoder enclInstance, DataNode image, RasterOptions options) {
				this.enclInstance = enclInstance;
				this.image = image;
				this.options = options;
				this.iterator = image.children().iterator();
				this.results = new ArrayList();
				// Starts the first frame at once; a node without children completes straight away.
				advance();
			}
			
			[JavaFlags(0)]
			public virtual void  advance() {
				if (iterator.hasNext()) {
					DataNode frame = (DataNode) iterator.next();
					AsyncResult result = new DcmBulkTranscoder.Work(enclInstance, frame, options);
					result.notify(this);
				}
				else {
					complete();
					// Undocked only after complete(), so the group stays referenced until it is
					// finished.
					enclInstance.undock(this);
				}
			}
			
			//@Override
			public override System.Object state() {
				// The per-frame states are only exposed once every frame is done; before that the
				// result is null.
				return isCompleted()?results:null;
			}
			
			//@Override
			public override System.Object identity() {
				return image;
			}
			
			// from AsyncResult.Listener
			public virtual void  completed(AsyncResult result) {
				// Collects each frame's state in frame order; a failed frame adds its error, a
				// successful one adds null.
				results.add(result.state());
				advance();
			}


			private DcmBulkTranscoder enclInstance;
			
			//@Override
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public override System.Object MemberwiseClone() {
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			//@Override
			[JavaFlags(4227073)]
			public override System.String ToString() {
				return ObjectImpl.jloToString(this);
			}
		}
		
		[Inner]
		[JavaFlags(34)]
		[JavaInterfaces("1;java/lang/Runnable;")]
		private partial class Work:AbstractAsyncResult, Runnable {
			private DataNode image;
			private RasterOptions options;
			private System.Object error;
			
			[JavaFlags(0)]
			public EncodedBulk srcBulk;
			[JavaFlags(0)]
			public System.String syntax;
			[JavaFlags(0)]
			public int mime;
			
			public Work(DcmBulkTranscoder enclInstance, DataNode image, RasterOptions opts) {
				this.enclInstance = enclInstance;
				// Falls back to a private tag when there is no PixelData bulk.
				Bulk bulk = image.getBulkAt(Tag.PixelData, 0, null);
				if (bulk == null)
					bulk = image.getBulkAt(0x2001107D, 0, null);
				prepare(image, opts, bulk);
			}
			
			public Work(DcmBulkTranscoder enclInstance, DataNode image, RasterOptions opts, Bulk bulk) {
				this.enclInstance = enclInstance;
				prepare(image, opts, bulk);
			}
			
			private void  prepare(DataNode image, RasterOptions opts, Bulk bulk) {
				// With no bulk the Work fails at once and its state holds the exception.
				if (bulk == null)
					abort(new UnsupportedOperationException("memory bulks not supported yet"));
				else {
					this.image = image;
					// Starts from the tag-derived options and then lets the caller's options
					// replace them.
					this.options = DcmBulkTranscoder.options(image);
					options.replace(opts);
					// A deferred bulk is scheduled only after its provider delivers the data.
					if (bulk is DeferredBulk)
						((DeferredBulk) bulk).provide().notify(new DcmBulkTranscoder.Work.DeferredBulkListener(this));
					else
						this.schedule(bulk);
				}
			}
			
			/// <summary>
			/// Records the error, completes the result and removes it from the transcoder's anchor
			/// list.
			/// </summary>
			private void  abort(java.lang.Exception e) {
				error = e;
				complete();
				enclInstance.undock(this);
			}
			
			//@Override
			public override System.Object state() {
				// The state is null on success and holds the exception on failure.
				return error;
			}
			
			//@Override
			public override System.Object identity() {
				return image;
			}


			[Inner]
			[JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
			[JavaFlags(32)]
			public class DeferredBulkListener : AsyncResult.Listener {
				
				private DcmBulkTranscoder.Work enclInstance;

				public virtual void  completed(AsyncResult result) {
					// Any state other than a Bulk makes the Work abort.
					if (result.state() is Bulk)
						enclInstance.schedule((Bulk)result.state());
					else
						enclInstance.abort(new IllegalStateException("invalid deferred bulk"));
				}
				
				public DeferredBulkListener(DcmBulkTranscoder.Work enclInstance)  {
					this.enclInstance = enclInstance;
				}

				//@Override
				[JavaFlags(4227077)]
				[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public virtual System.Object MemberwiseClone() {
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
			
				//@Override
				[JavaFlags(4227073)]
				public override System.String ToString() {
					return ObjectImpl.jloToString(this);
				}
			}

			[Inner]
			[JavaFlags(32)]
			[JavaInterfaces("1;java/lang/Runnable;")]
			public class MappingRelease : Runnable {
				private DcmBulkTranscoder.Work enclInstance;
				[JavaFlags(16)]
				public readonly BulkMapping map;

				//@Override
				public virtual void  run() {
					map.releaseAddress();
				}

				public MappingRelease(DcmBulkTranscoder.Work enclInstance, BulkMapping map) {
					this.enclInstance = enclInstance;

					this.map = map;
				}

				//@Override
				[JavaFlags(4227077)]
				[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				public virtual System.Object MemberwiseClone() {
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				//@Override
				[JavaFlags(4227073)]
				public override System.String ToString() {
					return ObjectImpl.jloToString(this);
				}
			}

			//@Override
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public override System.Object MemberwiseClone() {
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			//@Override
			[JavaFlags(4227073)]
			public override System.String ToString() {
				return ObjectImpl.jloToString(this);
			}

			private DcmBulkTranscoder enclInstance;
		}

		//@Override
		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone() {
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		//@Override
		[JavaFlags(4227073)]
		public override System.String ToString() {
			return ObjectImpl.jloToString(this);
		}
	}
}
