using System;

using lornevia.toolkit;

namespace lornevia.toolkit.utility
{
/// <summary>
/// Ordinal whose values are supplied explicitly rather than taken from a position.
/// </summary>
public class HashOrdinal : Ordinal
{
    /// <summary>
    /// Placeholder for an unrecognised value.
    /// </summary>
    public static readonly HashOrdinal Unknown;

    private HashOrdinal(String name, int value) :
        base(name, value)
    {
    }
    public HashOrdinal(String name, int value,
        java.util.Vector ordinals) :
        base(name, value, ordinals)
    {
    }
    public override Object MemberwiseClone()
    {
        com.ms.vjsharp.lang.ObjectImpl.clone(this);
        return base.MemberwiseClone();
    }
}
}
