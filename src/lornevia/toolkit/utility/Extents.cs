/*
 * Holds two corner vectors, the corner and the other corner. The getters, setters, copy
 * constructor and MemberwiseClone each pass along the result of Vector.MemberwiseClone instead of
 * a stored field. The two-vector constructor is the exception: it keeps the given vectors
 * themselves.
 */
using System;

using lornevia.toolkit;

namespace lornevia.toolkit.utility
{
public sealed class Extents
{
    public Extents(Vector p0, Vector p1)
    {
        corner = p0;
        other = p1;
    }
    public Extents(Extents source) :
        this((Vector)(source.corner.MemberwiseClone()), (Vector)
        (source.other.MemberwiseClone()))
    {
    }
    public Vector getCorner()
    {
        return (Vector)(corner.MemberwiseClone());
    }
    public void setCorner(Vector corner)
    {
        this.corner = (Vector)(corner.MemberwiseClone());
    }
    public Vector getOtherCorner()
    {
        return (Vector)(other.MemberwiseClone());
    }
    public void setOtherCorner(Vector other)
    {
        this.other = (Vector)(other.MemberwiseClone());
    }
    public new Object MemberwiseClone()
    {
        return new Extents((Vector)(corner.MemberwiseClone()),
        (Vector)(other.MemberwiseClone()));
    }
    /// <summary>
    /// Compares corner with corner and other with other, so two extents whose corners are swapped
    /// are unequal unless the two corners are equal.
    /// </summary>
    public bool equals(Extents b)
    {
        return corner.equals(b.corner) && other.equals(b.other);
    }
    public override String ToString()
    {
        return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
    }
    private Vector corner;
    private Vector other;
}
}
