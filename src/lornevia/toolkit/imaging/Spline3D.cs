/*
 * Wraps a spline definition held by a native library handle, plus a small managed B-spline
 * evaluator. A zero handle means no native spline exists yet: getHandle creates one the first time
 * any native operation needs it, and dispose destroys it and resets the handle to zero. The
 * attribute setters store a new value and immediately re-encode the native spline. The query
 * methods put their inputs into LocalMarshal buffers, pass the buffer addresses to native entry
 * points and unpack the results. Every native status goes through okay, and quadratic runs
 * CSplineQ on 2-D points without using the handle.
 */
using System;
using System.Runtime.InteropServices;
using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging {
/** Java interface class for Spline3DLib module.
  *
  * @version $Revision : 1.13 $
  * @since  1.1
  */

public class Spline3D {
  // native type representation of native library

  private long handle = 0L;


  /// <summary>
  /// Attributes that encode sends to the native spline; assigning these public fields directly does
  /// not re-encode, unlike the setters.
  /// </summary>
  public Spline3D.Shape shape;
  public Spline3D.Type type;

  public int order;
  public int dimensions;

  public double tension;

  /* ============================================================================ */

  /** Constructs a spline set to default shape (Open), interpolation type (B-Spline),
    * 1st order, and 2-dimensional.
    */

  public Spline3D() {
    shape = Spline3D.Shape.Open;
    type = Spline3D.Type.BSpline;
    order = 1;
    dimensions = 2;
    tension = 0;
    // No native spline is created here; getHandle creates one on first use.
    handle = 0;
  }

  /** Constructs a spline with default attributes around an existing native
    * spline definition handle.
    */

  public Spline3D(long handle) {
    shape = Spline3D.Shape.Open;
    type = Spline3D.Type.BSpline;
    order = 1;
    dimensions = 2;
    tension = 0;
    // The given handle is adopted as is, and dispose will later destroy it through the native
    // library.
    this.handle = handle;
  }

  /** Constructs a spline from a source spline. Contents are same as 'source'.
    */

  public Spline3D(Spline3D source) : this() {
    // The default constructor runs first, so this starts with a zero handle and copy creates a
    // native spline only if source has one.
    copy(source);
  }

  /// <summary>
  /// Builds an independent Spline3D: when this spline has a native definition, getHandle on the new
  /// object creates its own native spline and Spline1Copy fills it from this one, so the two
  /// objects never share a handle.
  /// </summary>
  public virtual Object MemberwiseClone() {
    Spline3D spline = new Spline3D();
    // if spline definition isn't empty
    if (handle
        != 0L) {
      okay(Spline1Copy(getHandle(), spline.getHandle()));
    }
    spline.shape = shape;
    spline.type = type;
    spline.order = order;
    spline.dimensions = dimensions;
    spline.tension = tension;
    return spline;
  }

  /** Copies this spline from the specified source spline.
    */

  public virtual Spline3D copy(Spline3D source) {
    shape = source.shape;
    type = source.type;
    order = source.order;
    dimensions = source.dimensions;
    tension = source.tension;
    // given a non-zero spline definition handle...
    if (source.handle != 0L) {

      // download parameters from the native spline and encode it
      okay(Spline1Copy(source.getHandle(), getHandle()));

    } else
      // Spline won't set part to 0 if it's not already done;
      // take care of it now since source is really a new handle
      if (handle != 0L) {
        // The source has no native spline, so this one destroys its own to match and is left to be
        // created lazily again.
        okay(Spline1Destroy(getHandle()));
        handle = 0L;
      }

    return this;
  }

  public virtual long get_spline1Def() {
    return getHandle();
  }

  /// <summary>
  /// Creates the native spline on first demand and caches it; a zero result from Spline1Create
  /// leaves handle at zero and throws, so a later call tries to create it again.
  /// </summary>
  private long getHandle() {
    if (handle == 0L) {
      handle = Spline1Create();
      if (handle == 0L) {
        throw new java.lang.IllegalStateException("Spline3D create call failed");
      }
    }
    return handle;
  }

  /** Resets the handle of this spline.  Use this method to clear the
    * handle of the current object.
    * @param handle the int of the new handle
    */

  public virtual void setHandle(int newHandle) {
    // Any native spline already held is destroyed before the new value is adopted, so it is not
    // left behind.
    dispose();
    handle = newHandle;
  }

  /* ============================================================================ */

  /** Frees the spline's memory.
    */

  public virtual void dispose() {
    if (handle != 0L) {
      okay(Spline1Destroy(getHandle()));

      // Don't re-use spline definition
      handle = 0L;
    }
  }

  /* ============================================================================ */

  public class Shape : Ordinal {
    /// <summary>
    /// Each instance hands its name and the shared ordinals list to Ordinal; encode sends the value
    /// it gets from Ordinal to the native library.
    /// </summary>
    private Shape(string name) : base(name, ordinals) {
    }

    /// <summary>
    /// Static field initializers run in textual order, so this list exists before Open and Closed
    /// are constructed with it; moving it below them would pass a null list.
    /// </summary>
    private static java.util.Vector ordinals = new java.util.Vector();
    public static readonly Shape Open = new Shape("Open Spline");
    public static readonly Shape Closed = new Shape("Closed");
  }

  public class Type : Ordinal {

    private Type(string name) : base(name, ordinals) {
    }

    private static java.util.Vector ordinals = new java.util.Vector();
    public static readonly Type BSpline = new Type("B-Spline");
    public static readonly Type CardinalSpline = new Type("Cardinal Spline");
  }

  /// <summary>
  /// Plain constants for the dimensions field; nothing in this class checks dimensions against
  /// them.
  /// </summary>
  public class Dimension {

    /** Two dimensional data... */

    public const int TwoDimensional = 2;

    /** Three dimensional data... */

    public const int ThreeDimensional = 3;
  }

  /* ============================================================================ */

  // Native method declarations

  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1Create")]
  private static extern long Spline1Create();

  /// <summary>
  /// Every native entry point except Spline1Create returns a status code that the callers pass to
  /// okay, and every pointer argument is the address of a LocalMarshal buffer passed as a long.
  /// </summary>
  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1Copy")]
  private static extern int Spline1Copy(long source, long dest);

  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1Destroy")]
  private static extern int Spline1Destroy(long spline1Def_handle);

  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1Encode")]
  private static extern int Spline1Encode(long spline1Def_handle, int shape, int type, int order, int support, double tension);

  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1SetAcc")]
  private static extern int Spline1SetAcc(long spline1Def_handle, double accuracy, int map_size);

  /// <summary>
  /// Writes both the accuracy and the map size through the two addresses; getAccuracy and
  /// getMapSize each call it and keep only one of the two values.
  /// </summary>
  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1GetAcc")]
  private static extern int Spline1GetAcc(long spline1Def_handle, long accuracy, long map_size);

  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1FitCPoints")]
  private static extern int Spline1FitCPoints(long handle, int num, long coord3spaceData);

  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1CPoint")]
  private static extern int Spline1CPoint(long spline1Def_handle, int num, long index, long coord3spaceReturn);

  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1Index")]
  private static extern int Spline1Index(long spline1Def_handle, int num, long arc_length, long points);

  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1ArcLen")]
  private static extern int Spline1ArcLen(long spline1Def_handle, int num, long index, long arc_length);

  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1CTangent")]
  private static extern int Spline1CTangent(long spline1Def_handle, int num, long index, long coord3spaceData);

  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1CountPoints")]
  private static extern int Spline1CountPoints(long spline1Def_handle, long num);

  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1PacketSize")]
  private static extern int Spline1PacketSize(long spline1Def_handle, long length_ptr);

  [DllImport("ixtevio.dll", EntryPoint = "Spline3D_Spline1Pack")]
  private static extern int Spline1Pack(long spline1Def_handle, int size, long buffer);
  /* ============================================================================ */

  private class Stat : Ordinal {
    private Stat(string name) : base(name, ordinals) {
    }

    /// <summary>
    /// Maps a native status integer back to its Stat instance through Ordinal.lookup; okay compares
    /// the result by reference.
    /// </summary>
    public static new Stat lookup(int value) {
      return (Stat)Ordinal.lookup(value, ordinals);
    }

    /// <summary>
    /// Declared before the four instances for the same initialization-order reason as in Shape.
    /// </summary>
    private static java.util.Vector ordinals = new java.util.Vector();
    public static readonly Stat Okay = new Stat("Okay");
    public static readonly Stat BadHandle = new Stat("BadHandle");
    public static readonly Stat ParamError = new Stat("ParamError");
    public static readonly Stat MallocError = new Stat("MallocError");
  }

  /// <summary>
  /// Turns a native status into an exception: BadHandle and ParamError become
  /// IllegalArgumentException, MallocError becomes OutOfMemoryError, and any other status that is
  /// not Okay becomes IllegalStateException carrying the raw number.
  /// </summary>
  private static void okay(int status) {
    Stat stat = Stat.lookup(status);
    if ((object)stat != (object)Stat.Okay) {
      if ((object)stat == (object)Stat.BadHandle) {
        throw new java.lang.IllegalArgumentException("Spline3D BadHandle");
      }

      if ((object)stat == (object)Stat.ParamError) {
        throw new java.lang.IllegalArgumentException("Spline3D ParamError");
      }

      if ((object)stat == (object)Stat.MallocError) {
        throw new java.lang.OutOfMemoryError("Spline3D MallocError");
      }
      throw new java.lang.IllegalStateException("Spline3D returned unknown status " + Convert.ToString(status));
    }
  }

  /* ============================================================================ */

  /** Encodes the spline with the set attributes.
    */

  public virtual void encode() {
    // Sends all five attributes in one call, creating the native spline first if needed, so the
    // native definition follows each setter change.
    okay(Spline1Encode(getHandle(), shape.value, type.value, order, dimensions, tension));
  }

  /** Gets the currently set shape.
    */

  public virtual Spline3D.Shape getShape() {
    return shape;
  }

  /** Sets the shape.
    * @param value the shape
    */

  public virtual void setShape(Spline3D.Shape value) {
    // Reference comparison, so re-encoding happens only when a different instance is set and
    // repeating the same shape makes no native call.
    if ((object)shape != (object)value) {
      shape = value;
      encode();
    }
  }

  /** Gets the currently set spline type.
    */

  public virtual Spline3D.Type getType() {
    return type;
  }

  /** Sets the spline type.
    * @param value the spline type
    */

  public virtual void setType(Spline3D.Type value) {
    if ((object)type != (object)value) {
      type = value;
      encode();
    }
  }

  /** Gets the currently set spline order.
    */

  public virtual int getOrder() {
    return order;
  }

  /** Sets the spline order.
    * @param value the spline order
    */

  public virtual void setOrder(int value) {
    // As with the other setters, encode runs only when the value actually changes.
    if (order != value) {
      order = value;
      encode();
    }
  }

  /** Gets the currently set data dimensions.
    */

  public virtual int getDimensions() {
    return dimensions;
  }

  /** Sets the data dimensions.
    * @param value the data dimensions
    */

  public virtual void setDimension(int value) {
    if (dimensions != value) {
      dimensions = value;
      encode();
    }
  }

  /** Gets thecurrently set tension.
    */

  public virtual double getTension() {
    return tension;
  }

  /** Sets the tension.
    * @param value the tension
    */

  public virtual void setTension(double value) {
    // Exact double comparison: any change, however small, triggers encode.
    if (tension != value) {
      tension = value;
      encode();
    }
  }

  public virtual void setAccuracy(double accuracy, int map_size) {
    okay(Spline1SetAcc(getHandle(), accuracy, map_size));
  }

  public virtual double getAccuracy() {
    // Both outputs are allocated because the native call writes through each address, even though
    // only the accuracy is returned.
    LocalMarshal.Reader accuracy = new LocalMarshal.Reader();
    accuracy.allocateDouble();
    LocalMarshal.Reader map_size = new LocalMarshal.Reader();
    map_size.allocateInt();

    okay(Spline1GetAcc(getHandle(), accuracy.getAddress(), map_size.getAddress()));
    return accuracy.getDouble();
  }

  public virtual int getMapSize() {
    LocalMarshal.Reader accuracy = new LocalMarshal.Reader();
    accuracy.allocateDouble();
    LocalMarshal.Reader map_size = new LocalMarshal.Reader();
    map_size.allocateInt();

    okay(Spline1GetAcc(getHandle(), accuracy.getAddress(), map_size.getAddress()));
    return map_size.getInt();
  }

  private static LocalMarshal.Writer getRawCoordinateArray(Coordinate[] points) {
    LocalMarshal.Writer rawPoints = new LocalMarshal.Writer();
    // Coordinate.pack serialises the points into the writer, and fitPoints hands that buffer's
    // address to the native call.
    Coordinate.pack(rawPoints,points);

    return rawPoints;
  }

  public virtual void fitPoints(Coordinate[] points) {
    // The count comes from the array length, so the native spline is fitted to every coordinate
    // passed.
    okay(Spline1FitCPoints(getHandle(), points.Length, getRawCoordinateArray(points).getAddress()));
  }

  public virtual Coordinate[] getPoints(float[] indices) {
    if (indices == null) {
      throw new java.lang.NullPointerException();
    }

    // One output slot per requested index; the reader is sized as an array of that many
    // coordinates before the native call writes into it.
    Coordinate[] points = new Coordinate[indices.Length];
    LocalMarshal.Reader output = new LocalMarshal.Reader();
    Coordinate.allocate(output);
    output.resizeAsArray(indices.Length);

    LocalMarshal.Writer rawIndices = new LocalMarshal.Writer();
    rawIndices.put(indices);
    long i = rawIndices.getAddress();

    okay(Spline1CPoint(getHandle(), indices.Length, i, output.getAddress()));

    Coordinate.unpack(output,points);

    return points;
  }

  public virtual Coordinate[] getPoints(int num) {
    Coordinate[] points = new Coordinate[num];
    LocalMarshal.Reader output = new LocalMarshal.Reader();
    Coordinate.allocate(output);
    output.resizeAsArray(num);

    // A zero address takes the place of the index array, so the native call decides where the num
    // points are taken.
    okay(Spline1CPoint(getHandle(), num, 0L, output.getAddress()));

    Coordinate.unpack(output,points);
    return points;
  }

  public virtual float[] getIndices(float[] arcLengths) {
    if (arcLengths == null) {
      throw new java.lang.NullPointerException();
    }

    float[] indices = new float[arcLengths.Length];
    LocalMarshal.Reader output = new LocalMarshal.Reader();
    output.allocateFloat(arcLengths.Length);

    LocalMarshal.Writer rawArcLengths = new LocalMarshal.Writer();
    rawArcLengths.put(arcLengths);
    long a = rawArcLengths.getAddress();

    // Converts each arc length into a spline index, writing one float per input into the output
    // buffer.
    okay(Spline1Index(getHandle(), arcLengths.Length, a, output.getAddress()));
    output.getFloat(indices);

    return indices;
  }

  public virtual float[] getIndices(int num) {
    float[] indices = new float[num];
    LocalMarshal.Reader output = new LocalMarshal.Reader();
    output.allocateFloat(num);

    // The zero address again leaves the sample positions to the native call.
    okay(Spline1Index(getHandle(), num, 0L, output.getAddress()));
    output.getFloat(indices);

    return indices;
  }

  public virtual float[] getArcLengths(float[] indices) {
    if (indices == null) {
      throw new java.lang.NullPointerException();
    }

    float[] arcLengths = new float[indices.Length];
    LocalMarshal.Reader output = new LocalMarshal.Reader();
    output.allocateFloat(arcLengths.Length);

    LocalMarshal.Writer rawIndices = new LocalMarshal.Writer();
    rawIndices.put(indices);
    long i = rawIndices.getAddress();

    // The reverse of getIndices: each index becomes the arc length at that position.
    okay(Spline1ArcLen(getHandle(), indices.Length, i, output.getAddress()));
    output.getFloat(arcLengths);

    return arcLengths;
  }

  public virtual float[] getArcLengths(int num) {
    float[] arcLengths = new float[num];
    LocalMarshal.Reader output = new LocalMarshal.Reader();
    output.allocateFloat(arcLengths.Length);

    okay(Spline1ArcLen(getHandle(), num, 0L, output.getAddress()));
    output.getFloat(arcLengths);

    return arcLengths;
  }

  public virtual Coordinate[] getTangents(float[] indices) {
    if (indices == null) {
      throw new java.lang.NullPointerException();
    }

    Coordinate[] points = new Coordinate[indices.Length];
    LocalMarshal.Reader output = new LocalMarshal.Reader();
    Coordinate.allocate(output);
    output.resizeAsArray(indices.Length);

    LocalMarshal.Writer rawIndices = new LocalMarshal.Writer();
    rawIndices.put(indices);
    long i = rawIndices.getAddress();

    // Same layout as getPoints, but the native call writes tangent vectors into the coordinate
    // slots.
    okay(Spline1CTangent(getHandle(), indices.Length, i, output.getAddress()));
    Coordinate.unpack(output,points);

    return points;
  }

  public virtual Coordinate[] getTangents(int num) {
    Coordinate[] points = new Coordinate[num];
    LocalMarshal.Reader output = new LocalMarshal.Reader();
    Coordinate.allocate(output);
    output.resizeAsArray(num);

    okay(Spline1CTangent(getHandle(), num, 0L, output.getAddress()));
    Coordinate.unpack(output,points);

    return points;
  }

  public virtual int getNumberOfPoints() {
    LocalMarshal.Reader num = new LocalMarshal.Reader();
    num.allocateInt();

    // The count is written through the address of a single allocated int.
    okay(Spline1CountPoints(getHandle(), num.getAddress()));
    return num.getInt();
  }

  public virtual int getPacketSize() {
    LocalMarshal.Reader num = new LocalMarshal.Reader();
    num.allocateInt();

    okay(Spline1PacketSize(getHandle(), num.getAddress()));
    return num.getInt();
  }

  public virtual sbyte[] pack() {
    // Asks the native spline how many bytes its packed form needs, then allocates exactly that
    // much for Spline1Pack to fill; the size is read just before packing, so the buffer fits the
    // current definition.
    int length = getPacketSize();
    LocalMarshal.Reader members = new LocalMarshal.Reader(length);

    okay(Spline1Pack(getHandle(), length, members.getAddress()));
    sbyte[] data = new sbyte[length];
    members.getByte(data);
    return data;
  }

  /// <summary>
  /// Evaluates a B-spline in managed code: in holds the control points, out receives resolution
  /// sampled points, and order sets the basis degree; doSpline fills the knot vector first and then
  /// the curve, and out is only meaningful when hadError is false.
  /// </summary>
  private class CSplineQ {

    private Coordinate[] @in, @out;

    private readonly int order, resolution, size;
    private bool error;
    private int[] knots;

    public CSplineQ(Coordinate[] @in, Coordinate[] @out, int order) {

      this.@in = @in;
      this.@out = @out;
      this.order = order;
      this.resolution = @out.Length;
      // size is the index of the last control point, not the count; five points give 4, and fewer
      // than order+1 points set error, so no knots are allocated.
      size = (@in.Length - 1);

      if (size < order) {
        error = true;
      }

      if (!error) {
        // For example, five points with order 3 give 4+3+1 = 8 knots.
        int numberOfKnots = size + order + 1;
        if (numberOfKnots < 0) {
          throw new java.lang.NegativeArraySizeException();
        }
        this.knots = new int[numberOfKnots];
        java.util.Arrays.fill(knots, 0);
      }
    }

    public virtual bool hadError() {
      return error;
    }

    public virtual void doSpline() {
      if (error) {
        return ;
      }

      splineKnots();
      splineCurve();
    }

    public virtual void splineKnots() {
      // With size 4 and order 3 this yields knots 0,0,0,1,2,3,3,3: order zeros, then a rising run,
      // then the end value size-order+2 repeated order times.
      for (int i = 0; i <= (size + order); i++) {
        if (i < order) {
          knots[i] = 0;

        } else if (i <= size) {
          knots[i] = (i - order + 1);

        } else if (i > size) {
          knots[i] = (size - order + 2);
        }
      }
    }

    /// <summary>
    /// Computes the weight of control point k at parameter v by the Cox-de Boor recursion, dropping
    /// one order per level until order 1. The knots are ints but v is a double, so each quotient is
    /// computed in floating point.
    /// </summary>
    public virtual double splineBlend(int k, int order, double v) {
      double val = 0;

      int o = order;
      int[] u = knots;

      if (o == 1) {

        // if basis is not used..
        // .. boundary conditions ..
        if (u[k] <= v && v < u[k + 1]) {
          // The half-open test means that at v equal to the last knot every order-1 weight is 0.
          val = 1;
        } else {
          val = 0;
        }

        // prevents divide by zero when mouse data is duplicated
      } else if (u[k + o - 1] == u[k] && u[k + o] == u[k + 1]) {

        // Both denominators would be zero, so the weight is taken as 0.
        val = 0;

      } else if (u[k + o - 1] == u[k]) {

        // Only the right term is kept, because the left term's denominator u[k+o-1]-u[k] is zero.
        val = ((u[k + o] - v) / (u[k + o] - u[k + 1])) * splineBlend(k + 1, o - 1, v);

      } else if (u[k + o] == u[k + 1]) {

        // Only the left term is kept, because the right term's denominator u[k+o]-u[k+1] is zero.
        val = ((v - u[k]) / (u[k + o - 1] - u[k])) * splineBlend(k, o - 1, v);

        // compute normal recursive blending function
      } else {

        // where element >= 0 (and element <= n)
        val = ((v - u[k]) / (u[k + o - 1] - u[k])) * splineBlend(k, o - 1, v)

            // where element >= 1 (and element <= n + 1)
            + ((u[k + o] - v) / (u[k + o] - u[k + 1])) * splineBlend(k + 1, o - 1, v);
      }
      return val;
    }

    public virtual void splinePoint(double interval, int it) {
      int i, o = order;
      double basis, x = 0, y = 0, z = 0;
      // Every output point takes the handle of the first input point.
      int type = @in[0].handle;

      // Sums all control points weighted by their basis at this parameter; z is summed too,
      // although quadratic always supplies 0.
      for (i = 0; i <= size; i++) {
        basis = splineBlend(i, o, interval);

        x += @in[i].x * basis;
        y += @in[i].y * basis;
        z += @in[i].z * basis;
      }
      @out[it] = new Coordinate(type, x, y, z);
    }

    public virtual void splineCurve() {
      double interval = 0, incr;

      // Spreads resolution-1 samples from 0 toward the last knot size-order+2; for example size 4,
      // order 3 and resolution 4 give incr = 3/3 = 1, so the samples are at v = 0, 1 and 2.
      incr = ((double)(size - order + 2)) / ((double)(resolution - 1));

      for (int i = 0; i < (resolution - 1); i++) {

        splinePoint(interval, i);

        interval += incr;
      }

      // The final sample is copied from the last control point, because at the last knot value the
      // order-1 test would give every weight 0.
      @out[@out.Length - 1] = @in[@in.Length - 1];
    }
  }

  /// <summary>
  /// Fills out with out.Length points along a B-spline through the x and y of in, with z forced to
  /// 0 on the way in and out; out is written only when in has more than order points and is
  /// otherwise left unchanged.
  /// </summary>
  public virtual bool quadratic(Coordinate[] @in, Coordinate[] @out, int order) {
    bool good = true;

    if (@in == null || @out == null) {
      throw new java.lang.NullPointerException();
    }

    // Working copies keep the caller's arrays untouched until the spline succeeds.
    Coordinate[] src = new Coordinate[@in.Length];
    Coordinate[] dst = new Coordinate[@out.Length];

    for (int i = 0; i < src.Length; i++) {
      src[i] = new Coordinate(@in[i].handle, @in[i].x, @in[i].y, 0d);
    }

    Spline3D.CSplineQ qspline = new Spline3D.CSplineQ(src, dst, order);
    qspline.doSpline();

    if (!qspline.hadError()) {

      for (int i = 0; i < dst.Length; i++) {
        @out[i] = new Coordinate(dst[i].handle, dst[i].x, dst[i].y, 0);
      }
    }

    // XOR with true inverts the error flag, so the result is true on success and false when too
    // few points were given.
    return qspline.hadError() ^ good;
  }
}
}
