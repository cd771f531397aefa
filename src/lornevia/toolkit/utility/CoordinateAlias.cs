/*
 * A named integer value that serves as the handle of a Coordinate. Four fixed aliases are
 * predefined, and others can be built from a name and value or from a Proxy, whose handle becomes
 * the value. Equality, ordering and hashing all use only the value.
 */
using System;

using lornevia.toolkit;

namespace lornevia.toolkit.utility
{
public sealed class CoordinateAlias
{
    public readonly String name;
    /// <summary>
    /// Set only by the Proxy constructor; the name-and-value constructor leaves it null.
    /// </summary>
    private Proxy proxy;
    /// <summary>
    /// The fixed aliases of the server: image pixels, absolute and fractional window positions and
    /// display pixels (the COORD_ALIAS_* ids of the imaging catalog).
    /// </summary>
    public static readonly CoordinateAlias Image = new CoordinateAlias("Image", lornevia.toolkit.imaging.Catalog.COORD_ALIAS_IMAGE),
        Window = new CoordinateAlias("Window", lornevia.toolkit.imaging.Catalog.COORD_ALIAS_ABS_SCREEN),
        WindowF = new CoordinateAlias("WindowF", lornevia.toolkit.imaging.Catalog.COORD_ALIAS_FRAC_SCREEN),
        Display = new CoordinateAlias("Display", lornevia.toolkit.imaging.Catalog.COORD_ALIAS_DISPLAY);
    /// <summary>
    /// The number that Coordinate's alias constructors copy into their handle.
    /// </summary>
    public readonly int value;
    public CoordinateAlias(Proxy proxy)
    {
        this.name = proxy.ToString();
        this.proxy = proxy;
        this.value = ((object)proxy == null) ? 0 : proxy.handle;
    }
    public CoordinateAlias(String name, int value)
    {
        this.name = name;
        this.proxy = null;
        this.value = value;
    }
    public override String ToString()
    {
        return this.name;
    }
    /// <summary>
    /// Orders aliases by value.
    /// </summary>
    public int compareTo(Object o)
    {
        return this.value.CompareTo(((CoordinateAlias)o).value);
    }
    /// <summary>
    /// Names are ignored: new CoordinateAlias("A", 3) equals new CoordinateAlias("B", 3).
    /// </summary>
    public override bool Equals(Object obj)
    {
        if (obj == null) return false;
        if (this.GetType() != obj.GetType()) return false;
        if (this.value != ((CoordinateAlias)obj).value) return false;
        return true;
    }
    /// <summary>
    /// Returns the value itself, which keeps it consistent with Equals comparing only values.
    /// </summary>
    public override int GetHashCode()
    {
        return this.value;
    }
    public new Object MemberwiseClone()
    {
        com.ms.vjsharp.lang.ObjectImpl.clone(this);
        return base.MemberwiseClone();
    }
}
}
