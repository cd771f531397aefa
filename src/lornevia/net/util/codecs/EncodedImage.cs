/*
 * Wraps an encoded image held in a ByteBuffer, together with an array of part offsets, and bridges
 * to native codec functions for encoding, decoding and reading geometry. encode turns an Options
 * set into bytes and passes the source address, pinned or direct, to the native encoder. It wraps
 * the returned native block in a NativeImage whose Disposer frees it under the same mime. The
 * buffer's position counts the encoded bytes available and its limit the full length, so the
 * views, geometry and decode calls read only up to position. attach, detach, dispose, length and
 * available share one private lock, and both fields are volatile for the readers that take no
 * lock.
 */
using System;
using System.Runtime.InteropServices;

namespace lornevia.net.util.codecs
{
	using DllImportAttribute = global::System.Runtime.InteropServices.DllImportAttribute;

	public abstract class EncodedImage
	{
		/// <summary>
		/// Guards the buffer and offsets pair, so that attach, detach and dispose swap or clear
		/// both fields together.
		/// </summary>
		private readonly object @lock  = new object();
		[com.ms.vjsharp.cor.JavaFlags(66)]
		private volatile java.nio.ByteBuffer cd;
		[com.ms.vjsharp.cor.JavaFlags(66)]
		private volatile int[] ce = new int[0];

		/// <summary>
		/// Image formats keyed by an integer value; an image's first four bytes are matched against
		/// these values.
		/// </summary>
		public sealed class Mime:lornevia.util.IntEnum
		{
			public static readonly Mime JP2 = new Mime("JP2", 5004);
			public static readonly Mime HDP = new Mime("HDP", 24948);
			public static readonly Mime JPEG = new Mime("JPEG", 5410);
			public static readonly Mime PNG = new Mime("PNG", 18693);
			public static readonly Mime OCTETS = new Mime("OCTET", 5330);
			private static readonly lornevia.util.IntEnum[] enums = new lornevia.util.IntEnum[]{JP2, HDP, JPEG, PNG, OCTETS};



			private Mime(System.String name, int value):base(name, value)
			{
			}

			public static Mime fromName(System.String format)
			{
				Mime mt = (Mime) lornevia.util.IntEnum.parse(enums, format);
				// A name that parse does not recognise falls back to OCTETS rather than null.
				return (mt == null)?OCTETS:mt;
			}

			public static Mime fromValue(int value)
			{
				if (JP2.intValue() == value)
					return JP2;
				if (JPEG.intValue() == value)
					return JPEG;
				// HDP is compared on the low 24 bits only, so any high byte still matches, while
				// JP2, JPEG and PNG must equal the whole int; JP2 and JPEG are tested before HDP.
				if (HDP.intValue() == (value & 0x00FFFFFF))
					return HDP;
				if (PNG.intValue() == value)
					return PNG;
				return OCTETS;
			}
		}

		public sealed class Wavelet:lornevia.util.IntEnum
		{
			public static readonly Wavelet I97 = new Wavelet("ReversibleCDF97", 0);
			public static readonly Wavelet R53 = new Wavelet("ReversibleCDF53", 1);
			private static readonly lornevia.util.IntEnum[] enums = new lornevia.util.IntEnum[]{I97, R53};



			private Wavelet(System.String name, int value):base(name, value)
			{
			}

			public static Wavelet fromName(System.String format)
			{
				// Returns whatever parse yields, with no fallback like Mime.fromName has.
				return (Wavelet) lornevia.util.IntEnum.parse(enums, format);
			}

			public static Wavelet fromValue(int value)
			{
				return (Wavelet) lornevia.util.IntEnum.fromValue(enums, value);
			}
		}

		/// <summary>
		/// Stores codec settings as keyed entries on top of the raster options; each setter returns
		/// this so calls can be chained.
		/// </summary>
		public class Options:lornevia.toolkit.imaging.RasterOptions
		{
			private const int WAVELET = 5200;
			private const int PROGRESSIONS = 5201;
			private const int RATIO = 5206;
			private const int QUALITY = 5204;
			private const int MIME = 5205;
			private const int INTERLACE = 5207;
			private const int OPT_END_KEY = - 1;

			public Options():base(null, false)
			{
			}

			public Options(lornevia.toolkit.imaging.RasterOptions src):base(src, false)
			{
				// Drops any entry under key -1 that was copied from the source options.
				base.remove(OPT_END_KEY);
			}

			public virtual Options setMime(Mime mime) 
			{
				replace(MIME, mime.intValue());
				return this;
			}

			public virtual Mime getMime() 
			{
				java.lang.Integer mime = (java.lang.Integer)seek(MIME).value;
				return (mime == null)?null:Mime.fromValue(mime.intValue());
			}

			public virtual Options setProgressions(int plevels) 
			{
				replace(PROGRESSIONS, plevels);
				return this;
			}

			public virtual int getProgressions() 
			{
				java.lang.Integer levels = (java.lang.Integer)seek(PROGRESSIONS).value;
				// An unset value reads back as -1.
				return (levels == null)?OPT_END_KEY:levels.intValue();
			}

			public virtual Options setWavelet(Wavelet wavelet) 
			{
				replace(WAVELET, wavelet.intValue());
				return this;
			}

			public virtual Wavelet getWavelet() 
			{
				java.lang.Integer wavelet = (java.lang.Integer)seek(WAVELET).value;
				return (wavelet == null)?null:Wavelet.fromValue(wavelet.intValue());
			}

			public virtual Options setRatio(double ratio) 
			{
				// The ratio is stored as a float, so it comes back narrowed: 0.1 returns as about
				// 0.10000000149.
				replace(RATIO, (float) ratio);
				return this;
			}

			public virtual double getRatio() 
			{
				java.lang.Float ratio = (java.lang.Float)seek(RATIO).value;
				// An unset ratio reads as 0, and so does an unset quality below.
				return (ratio == null)?0f:ratio.floatValue();
			}

			public virtual Options setQuality(double quality) 
			{
				replace(QUALITY, (float) quality);
				return this;
			}

			public virtual double getQuality() 
			{
				java.lang.Float quality = (java.lang.Float)seek(QUALITY).value;
				return (quality == null)?0f:quality.floatValue();
			}

			public virtual Options setInterlace(bool interlace) 
			{
				replace(INTERLACE, interlace);
				return this;
			}

			public virtual bool getInterlace() 
			{
				java.lang.Boolean interlace = (java.lang.Boolean)seek(INTERLACE).value;
				// An unset flag reads as false.
				return (interlace != null && interlace.booleanValue());
			}
		}

		public class Geometry
		{
			private int _width;
			private int _height;
			private int _bits;

			public Geometry(int width, int height, int bits)
			{
				_width = width;
				_height = height;
				_bits = bits;
			}

			public virtual int width() 
			{
				return _width;
			}

			public virtual int height() 
			{
				return _height;
			}

			public virtual int bitsPerPixel() 
			{
				return _bits;
			}

			public override int GetHashCode() 
			{
				// Mixes all three fields, which are the same ones Equals compares; for width 2,
				// height 3 and 8 bits the hash is ((629+2)*37+3)*37+8 = 863958.
				return ((629 + _width) * 37 + _height) * 37 + _bits;
			}

			public override bool Equals(System.Object o) 
			{
				if (o is Geometry) 
				{
					Geometry g = (Geometry) o;
					return (_width == g._width && _height == g._height && _bits == g._bits);
				}
				return false;
			}
		}

		/// <summary>
		/// Keeps the mime value and native block address that an encoded buffer needs to free its
		/// memory.
		/// </summary>
		private class Disposer:java.lang.Runnable
		{
			private int mimv;
			private long heap;

			public Disposer(Mime mime, long heap)
			{
				mimv = mime.intValue();
				this.heap = heap;
			}

			public virtual void  run()
			{
				lock (this)
				{
					// Frees under this object's lock and stores the value nifree returns back in
					// heap.
					heap = EncodedImage.nifree(mimv, heap);
				}
			}
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		public class NativeImage:EncodedImage
		{
			public NativeImage(java.nio.ByteBuffer data, int[] offsets):base(data, offsets)
			{
			}
		}


		[DllImport("joeweb.dll", EntryPoint = "EncodedImage_nihascodec")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern bool nihascodec(int mime);
		[DllImport("joeweb.dll", EntryPoint = "EncodedImage_niencode")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern long niencode(long src, [In] sbyte[] options, int optsize, [Out] int[] dstlen);
		[DllImport("joeweb.dll", EntryPoint = "EncodedImage_nidecode")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern int nidecode(long srcaddr, int srclen, long dstadr, int dstlen);
		/// <summary>
		/// Fills offsets with up to size part offsets of the encoded block and answers with their
		/// count (the array comes back through a plain buffer: Mono has no SAFEARRAY return).
		/// </summary>
		[DllImport("joeweb.dll", EntryPoint = "EncodedImage_nioffsets")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern int nioffsets(long srcadr, int srclen, [Out] int[] offsets, int size);
		private static int[] nioffsets(long srcadr, int srclen)
		{
			// The first call passes no array and a size of 0 to learn the count; the second fills
			// an array of exactly that size.
			int[] offsets = new int[nioffsets(srcadr, srclen, null, 0)];
			nioffsets(srcadr, srclen, offsets, offsets.Length);
			return offsets;
		}
		[DllImport("joeweb.dll", EntryPoint = "EncodedImage_nigeometry")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern void nigeometry(long srcadr, int srclen, int[] opts);
		[DllImport("joeweb.dll", EntryPoint = "EncodedImage_nifree")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern long nifree(int mime, long heap);
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public EncodedImage()
		{
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public EncodedImage(java.nio.ByteBuffer data, int[] offsets)
		{
			attach(data, offsets);
		}

		public virtual Mime mime()
		{
			// Reads the first int with the buffer's byte order; fewer than four available bytes,
			// or no buffer, gives OCTETS.
			return (cd == null || cd.position() < 4)?Mime.OCTETS:Mime.fromValue(cd.getInt(0));
		}

		[com.ms.vjsharp.cor.JavaFlags(17)]
		public int offset(int index)
		{
			// Indexes the live offsets array, so an index past count() throws.
			return ce[index];
		}

		[com.ms.vjsharp.cor.JavaFlags(17)]
		public int count()
		{
			return ce.Length;
		}

		[com.ms.vjsharp.cor.JavaFlags(17)]
		public int length()
		{
			lock (@lock)
			{
				// Reports 0 whenever there are no offsets, even if a buffer is attached.
				return ce.Length <= 0?0:cd.limit();
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(17)]
		public int available()
		{
			lock (@lock)
			{
				return ce.Length <= 0?0:cd.position();
			}
		}

		public virtual bool incomplete()
		{
			// True when there is no buffer or fewer bytes have arrived than the limit allows.
			return (cd != null && cd.position() >= cd.limit()) == false;
		}

		[com.ms.vjsharp.cor.JavaFlags(17)]
		public java.nio.ByteBuffer data()
		{
			if (cd == null)
				return null;
			// The view shares content with the buffer but has its own position and limit; the byte
			// order is set again explicitly so reads through the view match the buffer.
			java.nio.ByteBuffer view = cd.duplicate().order(cd.order());
			view.position(0);
			view.limit(cd.position());
			return view;
		}

		[com.ms.vjsharp.cor.JavaFlags(20)]
		public void attach(java.nio.ByteBuffer data, int[] offsets)
		{
			lock (@lock)
			{
				cd = data;
				ce = offsets;
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(17)]
		public int[] offsets()
		{
			// Hands back a copy, so callers cannot change the stored offsets.
			return (int[]) ce.Clone();
		}

		[com.ms.vjsharp.cor.JavaFlags(17)]
		public java.nio.ByteBuffer detach()
		{
			lock (@lock)
			{
				// The buffer is returned without being freed, so the caller now owns it.
				java.nio.ByteBuffer p = cd;
				ce = new int[0];
				cd = null;
				return p;
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(20)]
		public java.nio.ByteBuffer inner()
		{
			// Returns the buffer itself, not a view, so changes to its position or limit affect
			// this image.
			return cd;
		}

		public override System.String ToString()
		{
			// Prints as the default object text, then the mime and "[available,length]".
			return new java.lang.StringBuffer(com.ms.vjsharp.lang.ObjectImpl.jloToString(this)).append(": ").append(mime().ToString()).append(" [").append(available()).append(',').append(length()).append("] ").ToString();
		}

		public static Options jp2Options(Wavelet wavelet, int plevels, double ratio) 
		{
			return jp2Options(new lornevia.toolkit.imaging.RasterOptions(), wavelet, plevels, ratio);
		}

		public static Options jp2Options(lornevia.toolkit.imaging.RasterOptions rasopt, Wavelet wavelet, int plevels, double ratio) 
		{
			Options opts = new Options(rasopt);
			opts.setMime(Mime.JP2);
			opts.setWavelet(wavelet);
			opts.setProgressions(plevels);
			opts.setRatio(ratio);
			return opts;
		}

		public static Options hdpOptions(double quality) 
		{
			return hdpOptions(new lornevia.toolkit.imaging.RasterOptions(), quality);
		}

		public static Options hdpOptions(lornevia.toolkit.imaging.RasterOptions rasopt, double quality) 
		{
			Options opts = new Options(rasopt);
			opts.setMime(Mime.HDP);
			opts.setQuality(quality);
			return opts;
		}

		public static Options jpegOptions(double quality) 
		{
			// Passes null as the base options, whereas the other shorthand factories pass a fresh
			// RasterOptions.
			return jpegOptions(null, quality);
		}

		public static Options jpegOptions(lornevia.toolkit.imaging.RasterOptions rasopt, double quality) 
		{
			Options opts = new Options(rasopt);
			opts.setMime(Mime.JPEG);
			opts.setQuality(quality);
			return opts;
		}

		public static Options pngOptions(bool interlace) 
		{
			return pngOptions(new lornevia.toolkit.imaging.RasterOptions(), interlace);
		}

		public static Options pngOptions(lornevia.toolkit.imaging.RasterOptions rasopt, bool interlace) 
		{
			Options opts = new Options(rasopt);
			opts.setMime(Mime.PNG);
			opts.setInterlace(interlace);
			return opts;
		}

		public virtual Geometry geometry() 
		{
			// Needs an attached buffer; after detach or dispose this throws.
			if (cd == null) 
			{
				throw new java.lang.IllegalStateException();
			}
			int[] dims = new int[3];
			if (cd.hasArray())
			{
				// The heap array is pinned so the native side sees a stable address; arrayOffset
				// accounts for slices, and only the position bytes are passed.
				lornevia.util.Platform.PinnedArray array = lornevia.util.Platform.Unsafe.pin(cd.array());
				try
				{
					nigeometry(array.address() + cd.arrayOffset(), cd.position(), dims);
				}
				finally
				{
					array.unpin();
				}
			}
			else
			{
				long srcadr = lornevia.util.Platform.Nio.address(cd);
				nigeometry(srcadr, cd.position(), dims);
			}
			// The native call fills dims in the order width, height, bits per pixel.
			return new Geometry(dims[0], dims[1], dims[2]);
		}

		public virtual int decode(long dst, int dstlen) 
		{
			if (cd == null) 
			{
				throw new java.lang.IllegalStateException();
			}
			if (cd.hasArray())
			{
				lornevia.util.Platform.PinnedArray array = lornevia.util.Platform.Unsafe.pin(cd.array());
				try
				{
					return nidecode(array.address() + cd.arrayOffset(), cd.position(), dst, dstlen);
				}
				finally
				{
					array.unpin();
				}
			}
			long srcadr = lornevia.util.Platform.Nio.address(cd);
			return nidecode(srcadr, cd.position(), dst, dstlen);
		}

		public virtual int decode(java.nio.ByteBuffer dst) 
		{
			if (dst == null)
			{
				throw new java.lang.IllegalArgumentException();
			}
			int decoded;
			if (dst.hasArray())
			{
				lornevia.util.Platform.PinnedArray array = lornevia.util.Platform.Unsafe.pin(dst.array());
				try
				{
					// Decodes into the free space of dst, from its position up to its limit.
					decoded = decode(array.address() + dst.arrayOffset() + dst.position(), dst.remaining());
				}
				finally
				{
					array.unpin();
				}
			}
			else 
			{
				long dstadr = lornevia.util.Platform.Nio.address(dst);
				decoded = decode(dstadr + dst.position(), dst.remaining());
			}
			// Moves dst forward by the count decoded: position 100 with 40 decoded becomes 140.
			dst.position(dst.position() + decoded);
			return decoded;
		}

		public virtual void dispose() 
		{
			lock (@lock)
			{
				// A second call finds the buffer already null and does nothing.
				if (cd != null) 
				{
					lornevia.util.Platform.Nio.dispose(cd);
					ce = new int[0];
					cd = null;
				}
			}
		}

		public static bool hasCodec(Mime mime) 
		{
			return nihascodec(mime.intValue());
		}

		public static EncodedImage encode(java.nio.ByteBuffer src, Options options) 
		{
			// The options are sent as their backing array plus capacity.
			java.nio.ByteBuffer cache = options.toByteBuffer();
			int[] dstlen = new int[1];
			long heap;
			if (src.hasArray())
			{
				lornevia.util.Platform.PinnedArray array = lornevia.util.Platform.Unsafe.pin(src.array());
				try
				{
					// The source is read from its current position; the native call returns a heap
					// address and writes the encoded length into dstlen[0].
					heap = niencode(array.address() + src.arrayOffset() + src.position(), cache.array(), cache.capacity(), dstlen);
				}
				finally
				{
					array.unpin();
				}
			}
			else 
			{
				heap = niencode(lornevia.util.Platform.Nio.address(src) + src.position(), cache.array(), cache.capacity(), dstlen);
			}
			// The wrapped native block carries a Disposer tied to the mime of the options, and
			// native byte order, so later getInt reads agree with the native writer.
			java.nio.ByteBuffer dst = lornevia.util.Platform.Nio.wrap(heap, dstlen[0], new Disposer(options.getMime(), heap)).order(java.nio.ByteOrder.nativeOrder());
			// Setting the position to the limit marks every encoded byte as available, so
			// incomplete() is false for the result.
			dst.position(dst.limit());
			return new NativeImage(dst, nioffsets(heap, dst.capacity()));
		}
	}
}
