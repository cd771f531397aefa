/*
 * Turns an RGB TIFF into one monochrome image per colour channel, and passes any other TIFF
 * through as a single MONOCHROME image. add checks PhotometricInterpretation. For each channel
 * with a nonzero BitsPerSample, it records the channel index in shared state, names the channel to
 * the sequencer and runs the base reading. While splitting, translate rewrites the colour tags to
 * 8-bit single-sample MONOCHROME2 values, and newBulkInstance wraps the base pixel data so that
 * only the recorded channel is seen. The wrappers find the channel either as a third of planar
 * data or through the high bit of interleaved 24-bit pixels.
 */
using System;

using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit.utility;
using lornevia.toolkit.imaging;

namespace lornevia.data.imageio
{
    public class TiffSplicer : TiffReader
    {

  public const String RED   = "RED";
  public const String GREEN = "GREEN";
  public const String BLUE  = "BLUE";
  public const String MONO  = "MONOCHROME";

  /// <summary>
  /// Set by each add call; it chooses between the splitting path and plain pass-through in
  /// translate and newBulkInstance.
  /// </summary>
  private bool split;
  /// <summary>
  /// Index of the channel being emitted: 0 is red, 1 is green, and any higher index is blue;
  /// newBulkInstance hands the value set by the latest add loop iteration to the wrappers.
  /// </summary>
  private int channel;

  // TIFF tags and values, and the DICOM attributes they become.
  private const int TIFF_BITSPERSAMPLE   = Tiff.Tag.BitsPerSample;
  private const int TIFF_PHOTOMETRIC     = Tiff.Tag.PhotometricInterpretation;
  private const int TIFF_SAMPLESPERPIXEL = Tiff.Tag.SamplesPerPixel;
  private const int PHOTOMETRIC_RGB      = 2;
  private const int TAG_SAMPLES_PIXEL    = 0x00280002;
  private const int TAG_PHOTO_INTERP     = 0x00280004;
  private const int TAG_PIXEL_REP        = 0x00280103;

  /// <summary>
  /// Receives begin with RED, GREEN, BLUE or MONOCHROME before each image the splicer adds; add
  /// casts its sequencer argument to this interface, so any other sequencer type fails with an
  /// InvalidCastException.
  /// </summary>
  public interface Sequencer : TiffReader.Sequencer {
    void begin(String channel);
  }

  /// <summary>
  /// Constructor.
  /// </summary>
  /// <param name="sequencer">The image sequencer.</param>

  public TiffSplicer (TiffSplicer.Sequencer sequencer) : base(sequencer) {
    split = false;
  }

  /// <summary>
  /// Used when BitsPerSample is absent: every entry is positive, so all three channels are emitted.
  /// </summary>
  static readonly short[] SAMPLES = { 1, 1, 1 };

  // Utilities

  static bool canSplit (TiffDecoder.Directory dir) {
    // Only an RGB PhotometricInterpretation is split; without the tag the image is handled as
    // monochrome.
    var entry = dir.seek(TIFF_PHOTOMETRIC);
    return entry != null ? (PHOTOMETRIC_RGB == entry.value_offset) : false;
  }

  // TiffReader overrides

  override
  public void add (
    DataTransformer         cluster,
    TiffDecoder.Directory     dir,
    TiffReader.Sequencer    sequencer) {
      
    split = canSplit(dir);
    if (split) {
      var entry = dir.seek(TIFF_BITSPERSAMPLE);
      short[] samples = entry != null ? (short[])entry.value() : SAMPLES;
      int len = samples.Length;
      for (int i = 0; i < len; i++) {
        // A channel with zero bits is skipped, so BitsPerSample {8,0,8} yields only a RED and a
        // BLUE image, each added through the base reader with its own begin call.
        if (samples[i] > 0) {
          channel = i;
          ((TiffSplicer.Sequencer)sequencer).begin(channel == 0 ? RED : channel == 1 ? GREEN : BLUE);
          base.add(cluster,dir,sequencer);
        }
      }
    } else {
      ((TiffSplicer.Sequencer)sequencer).begin(MONO);
      // Non-RGB images are added once, unchanged.
      base.add(cluster,dir,sequencer);
    }
  }

  override
  public void translate (
          
    TiffDecoder.Entry entry,
    DataTransformer       cluster)  {

    // Each split image is described as one 8-bit sample per pixel whatever the source bit depths
    // were; every other tag, and every tag when not splitting, keeps the base translation.
    if (split) {
      switch (entry.tag) {
        case TIFF_BITSPERSAMPLE:
          cluster.addAttribute(TAG_BITS_ALLOCATED,"8");
          cluster.addAttribute(TAG_HIGH_BIT,"7");
          cluster.addAttribute(TAG_BITS_STORED,"8");
          return;
        case TIFF_PHOTOMETRIC:
          cluster.addAttribute(TAG_PHOTO_INTERP,"MONOCHROME2");
          return;
        case TIFF_SAMPLESPERPIXEL:
          cluster.addAttribute(TAG_SAMPLES_PIXEL,"1");
          return;
      }
    }

    base.translate(entry,cluster); 
  }

  override
  public Bulk newBulkInstance (TiffDecoder.Directory dir) {

    if (split) {
      // Wraps the base's bulk; anything that is not a BulkMapping is cast to BulkStreaming.
      var other = base.newBulkInstance(dir);
      // Separate planes (PlanarConfiguration 2) hold red, green and blue one after another, so a
      // channel's bulk is its own third of the data.
      var entry = dir.seek(Tiff.Tag.PlanarConfiguration);
      bool planar = entry != null && entry.value_offset == Tiff.PlanarConfiguration.Planar;
      return other is BulkMapping ?
        new SplitMapping((BulkMapping)other, channel, planar) :
        new SplitStreamer((BulkStreaming)other, channel, planar);
    } else {
      return base.newBulkInstance(dir);
    }
  }

      /// <summary>
      /// Hook.
      /// </summary>
    
      abstract private class SplitHook : ImageMarshaller.Hook {

        private const int TAG_PLANAR_CONFIG = 0x00280006;
    
        public abstract int channel ();
        public abstract int getLength ();
    
        public virtual RasterOptions modify (
          ImageMarshaller  outer,
          String           syntax,
          RasterOptions    opts) {
          outer.setBitsOperation(opts);
          // The planar configuration is read back from the image attributes; nonzero means each
          // channel has its own plane, so a pixel occupies 8 allocated bits instead of the 24 of
          // an interleaved RGB pixel.
          int planar = outer.image().getIntAt(TAG_PLANAR_CONFIG,0,0);
          opts.replaceBitsPerPixel(8);
          opts.replaceSkip(0);
          // The total is the bulk's length: the full RGB data that an interleaved channel is
          // extracted from, or the channel's own plane.
          opts.replaceTotalBytes(getLength());
          opts.replace(TAG_BITS_ALLOCATED,planar != 0 ? 8 : 24);
          // The high bit picks the channel inside an interleaved 24-bit pixel: 7 for red, 15 for
          // green, 23 for blue; in a plane of its own it is 7.
          opts.replace(TAG_HIGH_BIT,planar != 0 || channel() == 0 ? 7 : channel() == 1 ? 15 : 23);
          opts.replace(TAG_BITS_STORED,8);
          opts.replace(TAG_PIXEL_REP,0);
          opts.replace(TAG_PLANAR_CONFIG,planar);
          return opts;
        }

      }

      /// <summary>
      /// Extract of single color plane from original RGB mapping.
      /// </summary>
      
      private class SplitMapping : SplitHook, BulkMapping {

        private readonly BulkMapping inner;
        private readonly int index;
        private readonly bool planar;

        public SplitMapping (BulkMapping inner, int channel, bool planar)   {
          this.inner = inner;
          index = channel;
          this.planar = planar;
        }

        public String getTransferSyntax () {
          return inner.getTransferSyntax();
        }
        public bool canRead () {
          return inner.canRead();
        }
        public bool canWrite () {
          return inner.canWrite();
        }
        public override int getLength () {
          // In planar data the channel is a third of the inner length, by integer division: an
          // inner length of 300 gives 100.
          return planar ? inner.getLength() / 3 : inner.getLength();
        }
        public int getOffset () {
          // Planar channels start index lengths past the inner offset, so channel 2 of 300 bytes
          // starts 200 bytes in; interleaved data keeps the inner offset, since the high bit picks
          // the channel.
          return inner.getOffset() + (planar ? index * getLength() : 0);
        }
        public String getFileName () {
          return inner.getFileName();
        }
        public long obtainAddress () {
          // The mapped address moves by the same amount as getOffset.
          return inner.obtainAddress() + (planar ? index * getLength() : 0);
        }
        public void releaseAddress () {
          inner.releaseAddress();
        }

        public override int channel () {
          return index;
        }

      }

      /// <summary>
      /// Extract of original RGB stream.
      /// </summary>
  
      private class SplitStreamer: BulkStreaming {

        private readonly BulkStreaming inner;
        private readonly int channel;
        private readonly bool planar;

        public SplitStreamer (BulkStreaming inner, int channel, bool planar) {
          this.inner = inner;
          this.channel = channel;
          this.planar = planar;
        }
        public String getTransferSyntax () {
          return inner.getTransferSyntax();
        }
        public String getFileName () {
          return inner.getFileName();
        }
        /// <summary>
        /// Each call wraps a fresh inner stream in a new Stream whose byte count starts at zero.
        /// </summary>
        public BulkStream getStream () {
          return new Stream(this,inner.getStream());
        }
    
        private class Stream : SplitHook, BulkStream {

          private readonly BulkStream inner;
          private readonly SplitStreamer outer;
          /// <summary>
          /// Bytes taken from the inner stream so far by planar reads; it tells how many bytes
          /// still need skipping and where the channel's plane ends.
          /// </summary>
          private int done;
      
          public Stream (SplitStreamer outer, BulkStream inner) {
            this.outer = outer;
            this.inner = inner;
          }
          public bool canRead () {
            return inner.canRead();
          }
          public bool canWrite () {
            return inner.canWrite();
          }
          public bool canSeek () {
            return inner.canSeek();
          }
          public String getTransferSyntax () {
            return inner.getTransferSyntax();
          }
          public override int getLength () {
            return outer.planar ? inner.getLength() / 3 : inner.getLength();
          }
          public void setPosition (int pos) {
            inner.setPosition(pos);
          }
          public int getPosition () {
            return inner.getPosition();
          }
          public void setLength (int length) {
            inner.setLength(length);
          }
          public int read (long buffer, int count) {
            // Interleaved data is passed through whole.
            if (!outer.planar) {
              return inner.read(buffer,count);
            }
            // The planes before the channel's are read and dropped, and the read ends with its plane.
            for (int n; done < outer.channel * getLength(); done += n) {
              // If the inner stream ends before the channel's plane begins, the read returns 0.
              if ((n = inner.read(buffer,Math.Min(count,outer.channel * getLength() - done))) <= 0) {
                return 0;
              }
            }
            // With a plane length of 100 and channel 1, the loop consumes bytes 0 to 99, then
            // reads are capped so that done stops at 200, the end of the green plane.
            int r = inner.read(buffer,Math.Min(count,(outer.channel + 1) * getLength() - done));
            done += r > 0 ? r : 0;
            return r;
          }
          public void write (long buffer, int count) {
            inner.write(buffer,count);
          }

          public override int channel () {
            return outer.channel;
          }

        }

      }
    }
}
