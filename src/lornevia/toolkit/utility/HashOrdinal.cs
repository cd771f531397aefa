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
    public static readonly HashOrdinal Unknown = new HashOrdinal("Unknown", -1);

    private HashOrdinal(String name, int value) :
        base(name, value)
    {
    }
    public HashOrdinal(String name, int value,
        java.util.Vector ordinals) :
        base(name, value, ordinals)
    {
    }
    /// <summary>
    /// The value of the ordinal with this name (case ignored), or Unknown's value when the list
    /// has none. Unlike lookup, it never throws.
    /// </summary>
    public static int seek(String name, java.util.Vector ordinals)
    {
        for (int a = 0; a < ordinals.size(); a++) {
            Ordinal b = (Ordinal)ordinals.elementAt(a);
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(b.name, name))
                return b.value;
        }
        return Unknown.value;
    }

    /// <summary>
    /// The first ordinal with this value, or null when the list has none.
    /// </summary>
    public static Object seek(int value, java.util.Vector ordinals)
    {
        for (int a = 0; a < ordinals.size(); a++) {
            Ordinal b = (Ordinal)ordinals.elementAt(a);
            if (b.value == value)
                return b;
        }
        return null;
    }

    public override Object MemberwiseClone()
    {
        com.ms.vjsharp.lang.ObjectImpl.clone(this);
        return base.MemberwiseClone();
    }
}
}
