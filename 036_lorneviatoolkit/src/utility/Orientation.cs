using System;

using lornevia.toolkit;

namespace lornevia.toolkit.utility
{
/// <summary>
/// Eight rotations and mirrors; instances are registered in ordinals in declaration order.
/// </summary>
public class Orientation : Ordinal
{
    private static readonly java.util.Vector ordinals = new java.util.Vector();
    public static readonly Orientation Identity, Rotate90, Rotate180, Rotate270,
    Mirror, Mirror90, Mirror180, Mirror270;

    private Orientation(String name) :
        base(name, ordinals)
    {
    }
    /// <summary>
    /// Turns a stored value back into the shared instance.
    /// </summary>
    public static new Orientation lookup(int value)
    {
        Orientation p = (Orientation)(Ordinal.lookup(value, ordinals));
        return p;
    }
    public override Object MemberwiseClone()
    {
        com.ms.vjsharp.lang.ObjectImpl.clone(this);
        return base.MemberwiseClone();
    }
}
}
