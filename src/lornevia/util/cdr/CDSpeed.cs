/*
 * Defines a closed set of CD speed values as shared instances, each holding a name and an integer
 * multiplier. fromInt maps an integer back to its instance by comparing it with each in turn, and
 * returns CD_SPEED_MAX when nothing matches.
 */
using System.Runtime.CompilerServices;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.util.cdr
{
  public class CDSpeed : object
  {
    /// <summary>
    /// The constructor is private, so these fields are the only instances, and callers can compare
    /// them by reference.
    /// </summary>
    public static readonly CDSpeed CD_SPEED_1X = new CDSpeed("CD_SPEED_1X", 1);
    public static readonly CDSpeed CD_SPEED_2X = new CDSpeed("CD_SPEED_2X", 2);
    public static readonly CDSpeed CD_SPEED_4X = new CDSpeed("CD_SPEED_4X", 4);
    public static readonly CDSpeed CD_SPEED_6X = new CDSpeed("CD_SPEED_6X", 6);
    public static readonly CDSpeed CD_SPEED_8X = new CDSpeed("CD_SPEED_8X", 8);
    public static readonly CDSpeed CD_SPEED_10X = new CDSpeed("CD_SPEED_10X", 10);
    public static readonly CDSpeed CD_SPEED_12X = new CDSpeed("CD_SPEED_12X", 12);
    public static readonly CDSpeed CD_SPEED_14X = new CDSpeed("CD_SPEED_14X", 14);
    public static readonly CDSpeed CD_SPEED_16X = new CDSpeed("CD_SPEED_16X", 16);
    public static readonly CDSpeed CD_SPEED_18X = new CDSpeed("CD_SPEED_18X", 18);
    public static readonly CDSpeed CD_SPEED_20X = new CDSpeed("CD_SPEED_20X", 20);
    public static readonly CDSpeed CD_SPEED_24X = new CDSpeed("CD_SPEED_24X", 24);
    public static readonly CDSpeed CD_SPEED_32X = new CDSpeed("CD_SPEED_32X", 32);
    public static readonly CDSpeed CD_SPEED_40X = new CDSpeed("CD_SPEED_40X", 40);
    public static readonly CDSpeed CD_SPEED_44X = new CDSpeed("CD_SPEED_44X", 44);
    public static readonly CDSpeed CD_SPEED_48X = new CDSpeed("CD_SPEED_48X", 48);
    public static readonly CDSpeed CD_SPEED_52X = new CDSpeed("CD_SPEED_52X", 52);
    /// <summary>
    /// Takes its value from DVDSpeed: 20 + 1 = 21. Reading DVDSpeed here runs DVDSpeed's static
    /// initialization first if it hasn't run yet.
    /// </summary>
    public static readonly CDSpeed CD_SPEED_MAX = new CDSpeed("CD_SPEED_MAX", DVDSpeed.DVD_SPEED_20X.toInt() + 1);
    /// <summary>
    /// Returned by ToString, for example "CD_SPEED_8X".
    /// </summary>
    private readonly string myName;
    private readonly int value;

    private CDSpeed(string name, int value)
    {
      this.myName = name;
      this.value = value;
    }

    public override string ToString()
    {
      return this.myName;
    }

    /// <summary>
    /// Gives the multiplier, for example 52 for CD_SPEED_52X.
    /// </summary>
    public virtual int toInt()
    {
      return this.value;
    }

    /// <summary>
    /// Example: fromInt(24) returns CD_SPEED_24X, while fromInt(3), fromInt(0) or any negative
    /// number returns CD_SPEED_MAX. fromInt(21) also returns CD_SPEED_MAX, whose toInt is 21, so
    /// that value round-trips.
    /// </summary>
    public static CDSpeed fromInt(int value)
    {
      if (value == CDSpeed.CD_SPEED_1X.value)
        return CDSpeed.CD_SPEED_1X;
      if (value == CDSpeed.CD_SPEED_2X.value)
        return CDSpeed.CD_SPEED_2X;
      if (value == CDSpeed.CD_SPEED_4X.value)
        return CDSpeed.CD_SPEED_4X;
      if (value == CDSpeed.CD_SPEED_6X.value)
        return CDSpeed.CD_SPEED_6X;
      if (value == CDSpeed.CD_SPEED_8X.value)
        return CDSpeed.CD_SPEED_8X;
      if (value == CDSpeed.CD_SPEED_10X.value)
        return CDSpeed.CD_SPEED_10X;
      if (value == CDSpeed.CD_SPEED_12X.value)
        return CDSpeed.CD_SPEED_12X;
      if (value == CDSpeed.CD_SPEED_14X.value)
        return CDSpeed.CD_SPEED_14X;
      if (value == CDSpeed.CD_SPEED_16X.value)
        return CDSpeed.CD_SPEED_16X;
      if (value == CDSpeed.CD_SPEED_18X.value)
        return CDSpeed.CD_SPEED_18X;
      if (value == CDSpeed.CD_SPEED_20X.value)
        return CDSpeed.CD_SPEED_20X;
      if (value == CDSpeed.CD_SPEED_24X.value)
        return CDSpeed.CD_SPEED_24X;
      if (value == CDSpeed.CD_SPEED_32X.value)
        return CDSpeed.CD_SPEED_32X;
      if (value == CDSpeed.CD_SPEED_40X.value)
        return CDSpeed.CD_SPEED_40X;
      if (value == CDSpeed.CD_SPEED_44X.value)
        return CDSpeed.CD_SPEED_44X;
      if (value == CDSpeed.CD_SPEED_48X.value)
        return CDSpeed.CD_SPEED_48X;
      return value == CDSpeed.CD_SPEED_52X.value ? CDSpeed.CD_SPEED_52X : CDSpeed.CD_SPEED_MAX;
    }

    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [JavaFlags(4227077)]
    public virtual object MemberwiseClone()
    {
      ObjectImpl.clone((object) this);
      return base.MemberwiseClone();
    }
  }
}
