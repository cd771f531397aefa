/*
 * A closed set of three interpolation choices built as Ordinal instances, each registering itself
 * in a private static list when constructed; lookup maps an int value back to its instance through
 * Ordinal.lookup over that list.
 */
using System;

using lornevia.toolkit;

namespace lornevia.toolkit.utility
{
public class Interpolation : Ordinal
{
    /// <summary>
    /// Must be declared before the instances, since C# runs static initializers in textual order
    /// and their constructors add to this list.
    /// </summary>
    private static readonly java.util.Vector ordinals = new java.util.Vector();
    public static readonly Interpolation Replicate = new Interpolation("Replicate"), Bilinear = new Interpolation("Bilinear"), Bicubic = new Interpolation("Bicubic");

    private Interpolation(String name) :
        base(name, ordinals)
    {
    }
    public static new Interpolation lookup(int value)
    {
        return (Interpolation)(Ordinal.lookup(value, ordinals));
    }

    public override Object MemberwiseClone()
    {
        com.ms.vjsharp.lang.ObjectImpl.clone(this);
        return base.MemberwiseClone();
    }
}
}
