/*
 * Image codec that hands encoding, decoding and thumbnail work to native entry points, passing raw
 * memory addresses and lengths. Its settings live in RasterOptions under two integer keys, quality
 * and bitstream layout, whose getters supply defaults when a key is absent. Native results are
 * freed through a Disposer runnable that calls the native free routine. Decode and encode support
 * comes from a native feature bitmask read on each call.
 */
using System;

using System.Runtime.InteropServices;

using lornevia.toolkit.imaging;
using lornevia.toolkit.imaging.codecs;
using lornevia.toolkit.utility;

using lornevia.util;

namespace lornevia.toolkit.imaging.codecs
{
   /// <summary>
   /// The Microsoft High Definition Photo codec.
   /// </summary>
   public sealed class HdpImageCodec : ImageCodec
   {
      public const String TransferSyntaxUid = "2.16.840.1.113669.0.1.2";
      private const int QUALITY = 5204;
      private const int BITSTREAM = 5210;
      private const int CanDecode = 1;
      private const int CanEncode = 2;
      [DllImport("hdpcodec.dll", EntryPoint = "HdpImageCodec_niencode")]
      private static extern long niencode(long srcadr, sbyte[] options, int optsize, int[] dstlen);
      [DllImport("hdpcodec.dll", EntryPoint = "HdpImageCodec_nidecode")]
      private static extern int  nidecode(long srcadr, int srclen, long dstadr, int dstlen);
      [DllImport("hdpcodec.dll", EntryPoint = "HdpImageCodec_nidecode2")]
      private static extern long nidecode2(long srcadr, int srclen, int[] dstlen);
      [DllImport("hdpcodec.dll", EntryPoint = "HdpImageCodec_nithumb")]
      private static extern long nithumb(long srcadr, int srclen, int order, int[] dstlen, int[] width, int[] height);
      [DllImport("hdpcodec.dll", EntryPoint = "HdpImageCodec_nifree")]
      private static extern long nifree(long adr);
      [DllImport("hdpcodec.dll", EntryPoint = "HdpImageCodec_nifeatures")]
      private static extern int  nifeatures();
      public sealed class Bitstream:IntEnum
      {
          public static readonly Bitstream Spatial = new Bitstream("Spatial", 0);
          public static readonly Bitstream Frequency = new Bitstream("Frequency", 1);
          public Bitstream(String name, int value)
            :base(name, value)
          {
          }
          public static Bitstream fromValue(int value)
          {
            // Only 0 maps to Spatial; every other value, unknown ones included, is treated as
            // Frequency.
            return (value == Spatial.intValue()) ? Spatial : Frequency;
          }
      }
      private class Disposer : java.lang.Runnable
      {
         public Disposer(long heap)
         {
            this.heap = heap;
         }
         public  void run()
         {
            // The lock serialises concurrent runs, and the field keeps whatever the free call
            // returns, so a later run passes that value instead of the first address.
            lock (this)
               heap = HdpImageCodec.nifree(heap);
         }
         private long heap;
      }
      public RasterOptions quality(RasterOptions opts, double quality)
      {
         // Stored as a float, so the getter's cast to Float matches it.
         opts.replace(QUALITY, ((float) quality));
         return opts;
      }
      public double quality(RasterOptions opts)
      {
         java.lang.Float q = (java.lang.Float) opts.get(QUALITY);
         // An absent quality key reads as 1.0.
         return  (q == null) ? 1.0f : q.floatValue();
      }
      public RasterOptions bitstream(RasterOptions opts, Bitstream format)
      {
         opts.replace(BITSTREAM, format.intValue());
         return opts;
      }
      public Bitstream bitstream(RasterOptions opts)
      {
         java.lang.Integer q = (java.lang.Integer) opts.get(BITSTREAM);
         // An absent key defaults to Frequency, not Spatial.
         return (q == null) ? Bitstream.Frequency : Bitstream.fromValue(q.intValue());
      }
      public override String transferSyntax(RasterOptions opts)
      {
         // The options are ignored; the same syntax identifier is always returned.
         return TransferSyntaxUid;
      }

      public override ImageCodec.Mime mime()
      {
        return ImageCodec.Mime.HDP;
      }
      public override long encode(long srcadr, sbyte[] opts, int optlen, int[] dstlen)
      {
         return HdpImageCodec.niencode(srcadr, opts, optlen, dstlen);
      }
      public override bool canThumbnail()
      {
         return true;
      }
      public override bool hasMetadata()
      {
         return true;
      }
      public override bool isProgressive()
      {
         return false;
      }
      public override long thumbnail(long srcadr, int srclen, int order, int[] dstlen, int[] width, int[] height)
      {
         return HdpImageCodec.nithumb(srcadr, srclen, order, dstlen, width, height);
      }
      public override long decode(long srcadr, int srclen, int[] dstlen)
      {
         // This overload passes no destination address, only the dstlen array, and returns a long;
         // the overload below gives the native call a caller-chosen destination address and size.
         return nidecode2(srcadr, srclen, dstlen);
      }
      public override int decode(long srcadr, int srclen, long dstadr, int dstlen)
      {
         return nidecode(srcadr, srclen, dstadr, dstlen);
      }
      public override java.lang.Runnable disposer(long srcadr)
      {
         return new Disposer(srcadr);
      }
      public override bool canDecode()
      {
         // Tests bit 1 of the feature mask; e.g. a mask of 2 means encode only, 3 means both.
         return ((nifeatures() & CanDecode) != 0) ? true : false;
      }
      public override bool canEncode()
      {
         return ((nifeatures() & CanEncode) != 0) ? true : false;
      }
   }
}
