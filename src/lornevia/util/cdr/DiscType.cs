/*
 * Defines a closed set of disc kinds as shared instances, each pairing a display name with an
 * integer code. toInt and fromInt convert between an instance and its code, and ToString gives the
 * name. Since the constructor is private, the fourteen static fields are the only instances built
 * here, so code in this class can compare them by reference.
 */
using System.Runtime.CompilerServices;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.util.cdr
{
  public class DiscType : object
  {
    /// <summary>
    /// Codes run from 0 to 13 in declaration order, with no two fields sharing a code.
    /// </summary>
    public static readonly DiscType UNKNOWN = new DiscType("UNKNOWN", 0);
    public static readonly DiscType CDR = new DiscType("CDR", 1);
    public static readonly DiscType CDRW = new DiscType("CDRW", 2);
    public static readonly DiscType DDCDR = new DiscType("DDCDR", 3);
    public static readonly DiscType DDCDRW = new DiscType("DDCDRW", 4);
    public static readonly DiscType DVDR = new DiscType("DVDR", 5);
    public static readonly DiscType DVDRW = new DiscType("DVDRW", 6);
    public static readonly DiscType DVDPLUSR = new DiscType("DVDPLUSR", 7);
    public static readonly DiscType DVDPLUSRW = new DiscType("DVDPLUSRW", 8);
    public static readonly DiscType DVDRAM = new DiscType("DVDRAM", 9);
    public static readonly DiscType CDROM = new DiscType("CDROM", 10);
    public static readonly DiscType DDCDROM = new DiscType("DDCDROM", 11);
    public static readonly DiscType DVDROM = new DiscType("DVDROM", 12);
    public static readonly DiscType NODISC = new DiscType("NODISC", 13);
    private readonly string myName;
    private readonly int value;

    /// <summary>
    /// Private, so other classes get instances only through the static fields or fromInt.
    /// </summary>
    private DiscType(string name, int value)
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
    /// Tests the code against each field in turn and returns the first match. For example,
    /// fromInt(7) returns DVDPLUSR. Code 0 has no test of its own but still yields UNKNOWN through
    /// the final fallback.
    /// </summary>
    public static DiscType fromInt(int value)
    {
      if (value == DiscType.CDR.value)
        return DiscType.CDR;
      if (value == DiscType.CDRW.value)
        return DiscType.CDRW;
      if (value == DiscType.DDCDR.value)
        return DiscType.DDCDR;
      if (value == DiscType.DDCDRW.value)
        return DiscType.DDCDRW;
      if (value == DiscType.DVDR.value)
        return DiscType.DVDR;
      if (value == DiscType.DVDRW.value)
        return DiscType.DVDRW;
      if (value == DiscType.DVDPLUSR.value)
        return DiscType.DVDPLUSR;
      if (value == DiscType.DVDPLUSRW.value)
        return DiscType.DVDPLUSRW;
      if (value == DiscType.DVDRAM.value)
        return DiscType.DVDRAM;
      if (value == DiscType.CDROM.value)
        return DiscType.CDROM;
      if (value == DiscType.DDCDROM.value)
        return DiscType.DDCDROM;
      if (value == DiscType.DVDROM.value)
        return DiscType.DVDROM;
      // Any code not matched above, such as -1 or 42, gives UNKNOWN rather than null.
      return value == DiscType.NODISC.value ? DiscType.NODISC : DiscType.UNKNOWN;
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
