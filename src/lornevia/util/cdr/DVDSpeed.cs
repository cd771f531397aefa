/*
 * Defines a closed set of DVD speed values as shared instances, each holding a name and an integer
 * value. fromInt finds the instance whose value matches and returns DVD_SPEED_MAX for anything
 * else.
 */
using System.Runtime.CompilerServices;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.util.cdr
{
  public class DVDSpeed : object
  {
    public static readonly DVDSpeed DVD_SPEED_1X = new DVDSpeed("DVD_SPEED_1X", 1);
    public static readonly DVDSpeed DVD_SPEED_2X = new DVDSpeed("DVD_SPEED_2X", 2);
    /// <summary>
    /// Stored as 3, so fromInt(3) returns this instance.
    /// </summary>
    public static readonly DVDSpeed DVD_SPEED_2_4X = new DVDSpeed("DVD_SPEED_2_4X", 3);
    public static readonly DVDSpeed DVD_SPEED_4X = new DVDSpeed("DVD_SPEED_4X", 4);
    public static readonly DVDSpeed DVD_SPEED_6X = new DVDSpeed("DVD_SPEED_6X", 6);
    public static readonly DVDSpeed DVD_SPEED_8X = new DVDSpeed("DVD_SPEED_8X", 8);
    public static readonly DVDSpeed DVD_SPEED_10X = new DVDSpeed("DVD_SPEED_10X", 10);
    public static readonly DVDSpeed DVD_SPEED_12X = new DVDSpeed("DVD_SPEED_12X", 12);
    public static readonly DVDSpeed DVD_SPEED_16X = new DVDSpeed("DVD_SPEED_16X", 16);
    public static readonly DVDSpeed DVD_SPEED_20X = new DVDSpeed("DVD_SPEED_20X", 20);
    /// <summary>
    /// Computed from DVD_SPEED_20X: 20 + 1 = 21. Static fields are set in the order they are
    /// written, so this must stay below DVD_SPEED_20X; placed above it, the field would still be
    /// null here.
    /// </summary>
    public static readonly DVDSpeed DVD_SPEED_MAX = new DVDSpeed("DVD_SPEED_MAX", DVDSpeed.DVD_SPEED_20X.toInt() + 1);
    private readonly string myName;
    private readonly int value;

    private DVDSpeed(string name, int value)
    {
      this.myName = name;
      this.value = value;
    }

    public override string ToString()
    {
      return this.myName;
    }

    public virtual int toInt()
    {
      return this.value;
    }

    /// <summary>
    /// Example: fromInt(16) returns DVD_SPEED_16X, fromInt(5) returns DVD_SPEED_MAX, and
    /// fromInt(21) returns DVD_SPEED_MAX, whose toInt is also 21.
    /// </summary>
    public static DVDSpeed fromInt(int value)
    {
      if (value == DVDSpeed.DVD_SPEED_1X.value)
        return DVDSpeed.DVD_SPEED_1X;
      if (value == DVDSpeed.DVD_SPEED_2X.value)
        return DVDSpeed.DVD_SPEED_2X;
      if (value == DVDSpeed.DVD_SPEED_2_4X.value)
        return DVDSpeed.DVD_SPEED_2_4X;
      if (value == DVDSpeed.DVD_SPEED_4X.value)
        return DVDSpeed.DVD_SPEED_4X;
      if (value == DVDSpeed.DVD_SPEED_6X.value)
        return DVDSpeed.DVD_SPEED_6X;
      if (value == DVDSpeed.DVD_SPEED_8X.value)
        return DVDSpeed.DVD_SPEED_8X;
      if (value == DVDSpeed.DVD_SPEED_10X.value)
        return DVDSpeed.DVD_SPEED_10X;
      if (value == DVDSpeed.DVD_SPEED_12X.value)
        return DVDSpeed.DVD_SPEED_12X;
      if (value == DVDSpeed.DVD_SPEED_16X.value)
        return DVDSpeed.DVD_SPEED_16X;
      return value == DVDSpeed.DVD_SPEED_20X.value ? DVDSpeed.DVD_SPEED_20X : DVDSpeed.DVD_SPEED_MAX;
    }

    [JavaFlags(4227077)]
    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    public virtual object MemberwiseClone()
    {
      ObjectImpl.clone((object) this);
      return base.MemberwiseClone();
    }
  }
}
