/*
 * Typed wrapper over Options that stores raster settings under integer keys. Each setter adds or
 * replaces one key and returns this for chaining. Each getter seeks its key and casts the stored
 * value, and the has checks test indexOf. ToString, key and value render the options as labelled
 * pairs. construct rebuilds an instance from a received message through Options.unpack.
 */
namespace lornevia.toolkit.imaging
{

using StringBuffer = java.lang.StringBuffer;

using Integer      = java.lang.Integer;
using Number       = java.lang.Number;

using Vector       = java.util.Vector;
using List         = java.util.List;
using Iterator     = java.util.Iterator;

using Options      = lornevia.toolkit.utility.Options;

public class RasterOptions : Options
{

  public const int RAS_OPERATION = 10;
  private const int RAS_BYTE_ORDER = 11;
  public const int RAS_PIX_FMT = 12;

  /// <summary>
  /// These are values stored under RAS_PIX_FMT, not keys.
  /// </summary>
  private const int RAS_GREY = 0x00;
  private const int RAS_TRUE_COLOUR = 0x01;

  private const int RAS_GREY_FSCALAR = 0x03;
  private const int RAS_GREY_SGN = 0x05;

  public const int RAS_BITS_IN_PIXEL = 13;
  public const int RAS_BITS_SKIP = 14;

   /* Dimensions, in pixels, of the raster extent. */

  public const int RAS_DIM_X = 16;
  public const int RAS_DIM_Y = 17;

  /* For uncompressed images, the inclusive byte count. */

  private const int RAS_TOTAL_BYTES = 18;

   /* Float brightness scaling: 0.0 .. FLT_MAX. 0.0 indicates ignored */

  public const int RAS_FLT_SCALAR = 0x13;

  public const int TABLE_DEFINE = 26;
  public const int TABLE_LEN = 28;
  public const int TABLE_USE = 29;

  /// <summary>
  /// 0x21 is 33; key() labels it "old".
  /// </summary>
  private const int RAS_OLD = 0x21;

  /* Maximum tolerated time between internal calls (in millieconds)
   */

  private const int RAS_IDLE_TIMEOUT = 0x23;

  /* Sets the level of verbosity, level logfile, etc. of the decoder.
   * Presently only level is supported.
   */

  private const int RAS_DEBUG_LEVEL = 0x24;

  /* Choice of dispositions of compressed data */

  private const int RAS_LOAD_DISPOSE = 0x25;

  private const int RAS_MULTILOAD_MODE = 0x26;

  /* Choice of mmaping mode*/

  private const int RAS_READONLY = 0x27;



  public RasterOptions()
  {}

  public RasterOptions(Options inner) : base(inner)
  {}

  public RasterOptions(Options inner, bool seal) : base(inner, seal)
  {}

   /// <summary>
   /// Appends base.ToString(), then each option as key:value followed by a comma. The trailing
   /// comma is trimmed only when at least one option exists, so an empty set gives (). For example,
   /// columns 640 and rows 480 append (columns:640,rows:480), in toArray order.
   /// </summary>
   public override string ToString()
  {
    StringBuffer sb = new StringBuffer();
    sb.append(base.ToString());

    sb.append('(');
    RasterOptions self = this;
    Options.Option[] arr = self.toArray(new Options.Option[self.size()]);
    for (int i = 0; i < arr.Length; i++)
    {
      sb.append(key(arr[i].key)).append(':').append(value(arr[i])).append(',');
    }
    if (arr.Length > 0)
    {
      sb.setLength(sb.length() - 1);
    }
    return sb.append(')').ToString();
  }

  /// <summary>
  /// Builds a new RasterOptions by passing this instance to the Options(inner) constructor.
  /// </summary>
  public virtual RasterOptions copy()
  {
    return new RasterOptions(this);
  }

  /// <summary>
  /// The nested switches cover the named keys. Any other key, such as RAS_FLT_SCALAR,
  /// RAS_DEBUG_LEVEL (0x24), RAS_MULTILOAD_MODE or RAS_READONLY, falls through to its decimal
  /// number; for example, 0x24 prints as 36.
  /// </summary>
  public virtual string key(int key)
  {
    switch (key)
    {
    case RAS_OLD:
        return "old";
    case RAS_LOAD_DISPOSE:
        return "disposal";
    default:
        switch (key)
        {
        case RAS_OPERATION:
            return "codec";
        case RAS_BITS_IN_PIXEL:
            return "bpp";
        case RAS_BITS_SKIP:
            return "skip";
        default:
            switch (key)
            {
            case RAS_BYTE_ORDER:
                return "order";
            case RAS_PIX_FMT:
                return "format";
            case RAS_DIM_X:
                return "columns";
            case RAS_DIM_Y:
                return "rows";
            case RAS_TOTAL_BYTES:
                return "total";
            case TABLE_USE:
                return "table[use]";
            default:
                if (key == TABLE_LEN)
                {
                    return "table[len]";
                }
                else if (key == TABLE_DEFINE)
                {
                    return "table[define]";
                }
                else
                {
                    return Integer.toString(key);
                }
            }
        }
    }
  }

  /// <summary>
  /// Only pixel format and byte order get names, and both expect an Integer value. A pixel format
  /// outside the three cases, such as RAS_GREY_FSCALAR, leaves the switch and prints plainly as 3.
  /// Byte order prints b/e for 'B' and l/e for any other value.
  /// </summary>
  public virtual string value(Options.Option opt)
  {
    if (opt.key == RAS_PIX_FMT)
    {
        switch (((Integer)opt.value).intValue())
        {
        case RAS_GREY:
            return "grey";
        case RAS_GREY_SGN:
            return "signed";
        case RAS_TRUE_COLOUR:
            return "true";
        }
    }
    else if (opt.key == RAS_BYTE_ORDER)
    {
      return ((Integer)opt.value).intValue() == 'B' ? "b/e" : "l/e";
    }
    return opt.value.ToString();
  }

  public virtual RasterOptions setOperation(int opcode)
  {
    @add(RAS_OPERATION, opcode);
    return this;
  }

  public virtual RasterOptions replaceOperation(int op)
  {
    base.replace(RAS_OPERATION, op);
    return this;
  }

  public virtual bool hasOperation()
  {
    return indexOf(RAS_OPERATION) >= 0;
  }

  /// <summary>
  /// The stored value is cast with no null check, so the operation must already be set;
  /// hasOperation reports this.
  /// </summary>
  public virtual int getOperation()
  {
    return ((Integer)seek(RAS_OPERATION).value).intValue();
  }

  public virtual RasterOptions setBigEndian()
  {
    // Stores the character 'B'. setLittleEndian stores a lowercase 'l', and both getters compare
    // against these character codes.
    @add(RAS_BYTE_ORDER, 'B');
    return this;
  }

   /// <summary>
   /// Returns false when no byte order is set, as well as when it is 'l'; getLittleEndian is
   /// likewise false when unset.
   /// </summary>
   public virtual bool getBigEndian()
  {
    Option opt = seek(RAS_BYTE_ORDER);
    return opt != null && (((Number)opt.value).intValue() == 'B');
  }

  public virtual RasterOptions setLittleEndian()
  {
    @add(RAS_BYTE_ORDER, 'l');
    return this;
  }

  public virtual bool getLittleEndian()
  {
    Option opt = seek(RAS_BYTE_ORDER);
    return opt != null && (((Number)opt.value).intValue() == 'l');
  }

  public virtual RasterOptions setGrayscale()
  {
    @add(RAS_PIX_FMT, RAS_GREY);
    return this;
  }

  /// <summary>
  /// seek returns one option, and its value equals at most one constant, so at most one of the four
  /// pixel-format getters is true at a time.
  /// </summary>
  public virtual bool getGrayscale()
  {
    Option opt = seek(RAS_PIX_FMT);
    return opt != null && (((Number)opt.value).intValue() == RAS_GREY);
  }

  public virtual RasterOptions setTrueColor()
  {
    @add(RAS_PIX_FMT, RAS_TRUE_COLOUR);
    return this;
  }

  public virtual bool getTrueColor()
  {
    Option opt = seek(RAS_PIX_FMT);
    return opt != null && (((Number)opt.value).intValue() == RAS_TRUE_COLOUR);
  }

  public virtual RasterOptions setGreyFloatScalar()
  {
    @add(RAS_PIX_FMT, RAS_GREY_FSCALAR);
    return this;
  }

  public virtual bool getGreyFloatScalar()
  {
    Option opt = seek(RAS_PIX_FMT);
    return opt != null && (((Number)opt.value).intValue() == RAS_GREY_FSCALAR);
  }

  public virtual RasterOptions setGreySigned()
  {
    @add(RAS_PIX_FMT, RAS_GREY_SGN);
    return this;
  }

  public virtual bool getGreySigned()
  {
    Option opt = seek(RAS_PIX_FMT);
    return opt != null && (((Number)opt.value).intValue() == RAS_GREY_SGN);
  }

   public virtual RasterOptions setBitsPerPixel(int bpp)
  {
    @add(RAS_BITS_IN_PIXEL, bpp);
    return this;
  }

   public virtual RasterOptions replaceBitsPerPixel(int bpp)
  {
    replace(RAS_BITS_IN_PIXEL, bpp);
    return this;
  }

  /// <summary>
  /// Like getOperation, this has no null check, so call it only after setBitsPerPixel.
  /// </summary>
  public virtual int getBitsPerPixel()
  {
    return ((Integer)seek(RAS_BITS_IN_PIXEL).value).intValue();
  }

  public virtual RasterOptions setSkip(int skip)
  {
    @add(RAS_BITS_SKIP, skip);
    return this;
  }

  /// <summary>
  /// Requires setSkip first, since there is no null check.
  /// </summary>
  public virtual int getSkip()
  {
    return ((Integer)seek(RAS_BITS_SKIP).value).intValue();
  }

  public virtual RasterOptions replaceSkip(int skip)
  {
    replace(RAS_BITS_SKIP, skip);
    return this;
  }

  public virtual RasterOptions setColumns(int columns)
  {
    @add(RAS_DIM_X, columns);
    return this;
  }

  /// <summary>
  /// Requires setColumns first; the same holds for getRows and setRows.
  /// </summary>
  public virtual int getColumns()
  {
    return ((Integer)seek(RAS_DIM_X).value).intValue();
  }

  public virtual RasterOptions replaceColumns(int columns)
  {
    replace(RAS_DIM_X, columns);
    return this;
  }

  public virtual RasterOptions setRows(int rows)
  {
    @add(RAS_DIM_Y, rows);
    return this;
  }

  public virtual int getRows()
  {
    return ((Integer)seek(RAS_DIM_Y).value).intValue();
  }

  public virtual RasterOptions replaceRows(int rows)
  {
    replace(RAS_DIM_Y, rows);
    return this;
  }

  public virtual RasterOptions setTotalBytes(int total)
  {
    @add(RAS_TOTAL_BYTES, total);
    return this;
  }

  public virtual RasterOptions replaceTotalBytes(int total)
  {
    replace(RAS_TOTAL_BYTES, total);
    return this;
  }

  public virtual bool hasTotalBytes()
  {
    return indexOf(RAS_TOTAL_BYTES) >= 0;
  }

  /// <summary>
  /// hasTotalBytes guards this cast.
  /// </summary>
  public virtual int getTotalBytes()
  {
    return ((Integer)seek(RAS_TOTAL_BYTES).value).intValue();
  }

  public virtual RasterOptions setScalar(float scalar)
  {
    @add(RAS_FLT_SCALAR, scalar);
    return this;
  }

  public virtual float getScalar()
  {
    // Reads the value back as java.lang.Float, while the other getters read Integer.
    return ((java.lang.Float)seek(RAS_FLT_SCALAR).value).floatValue();
  }

  /**
   * Attempts to deliver obsolete (filestore or cache) results to
   * the requester if such results are available.
   */

  public virtual RasterOptions setPullStale()
  {
    // Stores 1 under RAS_OLD, which ToString shows as old:1.
    base.@add(RAS_OLD, 1);
    return this;
  }

  public virtual RasterOptions setIdleTimeout(int msecs)
  {
    // The timeout is in milliseconds, per the constant's comment. No getter reads it back.
    base.@add(RAS_IDLE_TIMEOUT, msecs);
    return this;
  }

  public virtual RasterOptions setDebugLevel(int level)
  {
    base.@add(RAS_DEBUG_LEVEL, level);
    return this;
  }

  public virtual RasterOptions setCompressedDisposalPreference(bool flag)
  {
    @add(RAS_LOAD_DISPOSE, flag);
    return this;
  }

  public virtual RasterOptions replaceCompressedDisposalPreference(bool flag)
  {
    replace(RAS_LOAD_DISPOSE, flag);
    return this;
  }

   public virtual bool getCompressedDisposalPreference()
  {
    // Reads the value as an Integer and treats any nonzero value as true.
    return ((Integer)seek(RAS_LOAD_DISPOSE).value).intValue() != 0;
  }

  public virtual RasterOptions setMultiLoadMode(bool flag)
  {
    @add(RAS_MULTILOAD_MODE, flag);
    return this;
  }

  public virtual RasterOptions replaceMultiLoadMode(bool flag)
  {
    replace(RAS_MULTILOAD_MODE, flag);
    return this;
  }

   public virtual bool getMultiLoadMode()
  {
    return ((Integer)seek(RAS_MULTILOAD_MODE).value).intValue() != 0;
  }

  public virtual RasterOptions setMultipassLoad()
  {
    // Stores 1 under the same key as setMultiLoadMode, so getMultiLoadMode reads it as true.
    @add(RAS_MULTILOAD_MODE, 1);
    return this;
  }

  public virtual RasterOptions setReadOnlyImport()
  {
    // RAS_READONLY has no getter; only this method and setReadWriteImport write it.
    @add(RAS_READONLY, (bool)true);
    return this;
  }

  public virtual RasterOptions setReadWriteImport()
  {
    @add(RAS_READONLY, (bool)false);
    return this;
  }

  /// <summary>
  /// The new modifier hides the base construct, so calls through RasterOptions return the typed
  /// wrapper around the options unpacked from the message.
  /// </summary>
  public static new RasterOptions construct(ReadBuffer message, int total)
  {
    return new RasterOptions(Options.unpack(message, total));
  }

}

} // namespace lornevia.toolkit.imaging
