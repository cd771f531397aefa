/*
 * An immutable 3-D point tagged with an integer handle, which can come from a raw int, a
 * CoordinateAlias's value or a Proxy's handle. Points convert to and from Vector and compare
 * exactly or within a tolerance. They serialize in two layouts: a WriteBuffer/ReadBuffer form of
 * three doubles, the handle and a padding int, and a LocalMarshal form without the padding. In the
 * LocalMarshal form, allocate walks the same double, double, double, int sequence that pack writes
 * and unpack reads, so all three must stay in step.
 */
using System;

using lornevia.toolkit;

namespace lornevia.toolkit.utility
{
public sealed class Coordinate
{
    public readonly double x, y, z;
    public readonly int handle;
    /// <summary>
    /// Written after the handle in the buffer form, so each record ends with an extra zero int that
    /// unpack(ReadBuffer) skips.
    /// </summary>
    const int pad = 0;
    public Coordinate(int handle, double x, double y, double z)
    {
        this.x = x; this.y = y; this.z = z;
        this.handle = handle;
    }
    public Coordinate(CoordinateAlias alias, double x, double y, double z)
    {
        this.x = x; this.y = y; this.z = z;
        this.handle = alias.value;
    }
    public Coordinate(Proxy obj, double x, double y, double z)
    {
        this.x = x; this.y = y; this.z = z;
        this.handle = obj.handle;
    }
    /// <summary>
    /// The two-coordinate constructors set z to 0.0, so (h, 1, 2) equals (h, 1, 2, 0).
    /// </summary>
    public Coordinate(int handle, double x, double y)
    {
        this.x = x; this.y = y; this.z = 0.0;
        this.handle = handle;
    }
    public Coordinate(CoordinateAlias alias, double x, double y)
    {
        this.x = x; this.y = y; this.z = 0.0;
        this.handle = alias.value;
    }
    public Coordinate(Proxy obj, double x, double y)
    {
        this.x = x; this.y = y; this.z = 0.0;
        this.handle = obj.handle;
    }
    /// <summary>
    /// Takes the three components through the Vector's accessors, so the Coordinate holds plain
    /// doubles and no reference to v.
    /// </summary>
    public Coordinate(int handle, Vector v)
    {
        this.x = v.x(); this.y = v.y(); this.z = v.z();
        this.handle = handle;
    }
    public Coordinate(CoordinateAlias alias, Vector v)
    {
        this.x = v.x(); this.y = v.y(); this.z = v.z();
        this.handle = alias.value;
    }
    public Coordinate(Proxy obj, Vector v)
    {
        this.x = v.x(); this.y = v.y(); this.z = v.z();
        this.handle = obj.handle;
    }
    /// <summary>
    /// Handles are compared first, so points with different handles are never equal even with
    /// identical components; otherwise the result rests on Vector.equals.
    /// </summary>
    public bool equals(Coordinate c)
    {
        if (c.handle != this.handle)         return false;
        return toVector().equals(c.toVector());
    }
    public Vector toVector()
    {
        return Coordinate.toVector(this);
    }
    public static Vector toVector(Coordinate c)
    {
        return new Vector(c.x, c.y, c.z);
    }
    public static Vector[] toVector(Coordinate[] coordinates)
    {
        int size = coordinates.Length;
        if (size >= 0) { } else throw new java.lang.NegativeArraySizeException();
        Vector[] v = new Vector[size];
        for (int i = 0; i < coordinates.Length; i++) {
            v[i] = coordinates[i].toVector();
        }
        return v;
    }
    /// <summary>
    /// Every resulting Coordinate gets the same handle.
    /// </summary>
    public static Coordinate[] fromVector(Vector[] vectors, int handle)
    {
        int size = vectors.Length;
        if (size >= 0) { } else throw new java.lang.NegativeArraySizeException();
        Coordinate[] c = new Coordinate[size];
        for (int i = 0; i < c.Length; i++) {
            c[i] = new Coordinate(handle, vectors[i]);
        }
        return c;
    }
    public static void pack(WriteBuffer message, Coordinate[] array)
    {
        for (int i = 0; i < array.Length; i++) {
            array[i].pack(message);
        }
    }
    /// <summary>
    /// This field order is the wire order that unpack(ReadBuffer) reads back; changing one without
    /// the other misreads every record that follows.
    /// </summary>
    public void pack(WriteBuffer message)
    {
        message.putDouble(this.x);
        message.putDouble(this.y);
        message.putDouble(this.z);
        message.putInt(this.handle);
        message.putInt(pad);
    }
    public static void unpack(ReadBuffer message, Coordinate[] array)
    {
        for (int i = 0; i < array.Length; i++) {
            array[i] = unpack(message);
        }
    }
    public static Coordinate[] unpack(ReadBuffer message, int num)
    {
        int size = (num);
        // A negative num throws NegativeArraySizeException before anything is read from the
        // buffer.
        if (size >= 0) { } else throw new java.lang.NegativeArraySizeException();
        Coordinate[] array = new Coordinate[size];
        unpack(message, array);
        return array;
    }
    public static Coordinate unpack(ReadBuffer message)
    {
        double x = message.getDouble();
        double y = message.getDouble();
        double z = message.getDouble();
        int h = message.getInt();
        // Consumes the padding int that pack wrote, so the next record starts on its first double.
        message.skipInt();
        return new Coordinate(h, x, y, z);
    }

    public static void pack(LocalMarshal.Writer message, Coordinate[] array)
    {
        for (int i = 0; i < array.Length; i++) {
            array[i].pack(message);
        }
    }
    /// <summary>
    /// Only the array's length is used, giving one coordinate's worth of slots per element; its
    /// contents are not read.
    /// </summary>
    public static void allocate(LocalMarshal.Reader message, Coordinate[] array)
    {
        for (int i = 0; i < array.Length; i++) {
            allocate(message);
        }
    }
    public static void allocate(LocalMarshal.Reader message, int num)
    {
        for (int i = 0; i < num; i++) {
            allocate(message);
        }
    }
    public static void allocate(LocalMarshal.Reader message)
    {
        message.allocateDouble();
        message.allocateDouble();
        message.allocateDouble();
        message.allocateInt();
    }
    /// <summary>
    /// No padding int follows the handle here, matching allocate and unpack(LocalMarshal.Reader).
    /// </summary>
    public void pack(LocalMarshal.Writer message)
    {
        message.put(x);
        message.put(y);
        message.put(z);
        message.put(handle);
    }
    public static void unpack(LocalMarshal.Reader message, Coordinate[] array)
    {
        for (int i = 0; i < array.Length; i++) {
            array[i] = unpack(message);
        }
    }
    public static Coordinate[] unpack(LocalMarshal.Reader message, int num)
    {
        int size = (num);
        if (size >= 0) { } else throw new java.lang.NegativeArraySizeException();
        Coordinate[] array = new Coordinate[size];
        unpack(message, array);
        return array;
    }
    public static Coordinate unpack(LocalMarshal.Reader message)
    {
        double x = message.getDouble();
        double y = message.getDouble();
        double z = message.getDouble();
        int h = message.getInt();
        return new Coordinate(h, x, y, z);
    }
    /// <summary>
    /// Handles must match exactly, then each component passes when |a - b| &lt;= eps. Example: x
    /// values 1.0 and 1.0000005 differ by 5e-7, within the default 1e-6.
    /// </summary>
    public static bool close(Coordinate x, Coordinate y, double eps)
    {
        return x.handle == y.handle &&
        close(x.x, y.x, eps) && close(x.y, y.y, eps) && close(x.z, y.z, eps);
    }
    public static bool close(Coordinate x, Coordinate y)
    {
        return close(x, y, 1.0E-6);
    }
    public static bool close(double x, double y)
    {
        return close(x, y, 1.0E-6);
    }
    /// <summary>
    /// The bound is inclusive: close(2.0, 2.5, 0.5) is true. A NaN on either side makes it false.
    /// </summary>
    public static bool close(double x, double y, double e)
    {
        return Math.Abs(x - y) <= e;
    }
    public new Object MemberwiseClone()
    {
        com.ms.vjsharp.lang.ObjectImpl.clone(this);
        return base.MemberwiseClone();
    }
    public override String ToString()
    {
        return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
    }
}
}
