/*
 * A closed set of eight orientations, four rotations and four mirrored rotations, built as Ordinal
 * instances that register themselves in a private static list. lookup turns an int value back into
 * its instance through Ordinal.lookup over that list.
 */
using System;

using lornevia.toolkit;

namespace lornevia.toolkit.utility
{
public class Orientation : Ordinal
{
    /// <summary>
    /// Must come before the instances below, since static initializers run in textual order and the
    /// constructors add to this list.
    /// </summary>
    private static readonly java.util.Vector ordinals = new java.util.Vector();
    public static readonly Orientation Identity = new Orientation("Identity"), Rotate90 = new Orientation("Rotate90"),
    Rotate180 = new Orientation("Rotate180"), Rotate270 = new Orientation("Rotate270"),
    Mirror = new Orientation("Mirror"), Mirror90 = new Orientation("Mirror90"),
    Mirror180 = new Orientation("Mirror180"), Mirror270 = new Orientation("Mirror270");

    private Orientation(String name) :
        base(name, ordinals)
    {
    }
    public static new Orientation lookup(int value)
    {
        return (Orientation)(Ordinal.lookup(value, ordinals));
    }
    public override Object MemberwiseClone()
    {
        com.ms.vjsharp.lang.ObjectImpl.clone(this);
        return base.MemberwiseClone();
    }
}
}
