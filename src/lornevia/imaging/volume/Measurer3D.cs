/*
 * Runs 3D measurements of a shape against an image stack through an imaging connection, and turns
 * the server's replies into typed result objects. Each query first binds the shape to a cached
 * Measure3Tuple. That tuple holds a Measure3 proxy set up with the shape's stack and with the
 * intersection of the stack region and the shape's binary volume. A tuple is reused while the
 * shape, its binary volume, the series, the stack and the value range still match. Asynchronous
 * overloads send the query and return an AsyncResult; the synchronous overloads call wait, which
 * polls the connection in slices, and then hand the result to an extractor that checks the reply
 * status and unpacks its payload. Pixel queries multiply the value range by the series scale, and
 * statistics divide the returned values by that scale again.
 */
using System;
using java.util;
using java.lang;
using lornevia.core;
using lornevia.util;
using lornevia.toolkit;
using lornevia.toolkit.utility;
using lornevia.toolkit.imaging;
using lornevia.data.model;
using JavaString = System.String;
using Stack = lornevia.toolkit.imaging.Stack;
using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.imaging.volume
{

  public class Measurer3D
  {

    /// <summary>
    /// Carries the series scale alongside the async reply so that statistic can undo the scaling
    /// applied when a pixel query was sent. Queries that use a plain AsyncReply are read back with
    /// scale 1.
    /// </summary>
    public sealed class AsyncScaledReply : AsyncReply
    {
      public float scale;
      public AsyncScaledReply (object source, float scale) : base (source)
      {
        this.scale = scale;
      }
    }

    public sealed class Reply
    {
      /// <summary>
      /// Copies the seven pixel statistics out of a server reply. Every getter except getCount
      /// returns its raw value divided by the scale that was applied to the query range.
      /// </summary>
      public sealed class Statistics
      {
        double count;
        double maximum;
        double minimum;
        double mean;
        double median;
        double mode;
        double standardDeviation;

        /// <summary>
        /// Divisor used by every getter except getCount. It is set only when a non-null reply is
        /// given.
        /// </summary>
        float scale;
        public Statistics()
        {
        }

        /// <summary>
        /// With a null reply every field keeps its default of zero, including scale.
        /// </summary>
        public Statistics(Measure3.Reply.StatisticsReply reply, float scale)
        {
          if (reply != null)
          {
            count = reply.getValue(Measure3.PixelStatistics.Count);
            maximum = reply.getValue(Measure3.PixelStatistics.Maximum);
            minimum = reply.getValue(Measure3.PixelStatistics.Minimum);
            mean = reply.getValue(Measure3.PixelStatistics.Mean);
            median = reply.getValue(Measure3.PixelStatistics.Median);
            mode = reply.getValue(Measure3.PixelStatistics.Mode);
            standardDeviation =
              reply.getValue(Measure3.PixelStatistics.StandardDeviation);
            this.scale = scale;
          }
        }

        public double getCount() 
        { 
          return count;
        }

        public double getMaximum() 
        { 
          // Example: a raw maximum of 200 with scale 0.5 is returned as 400.
          return maximum / scale;
        }

        public double getMinimum() 
        { 
          return minimum / scale;
        }

        public double getMean() 
        { 
          return mean / scale;
        }

        public double getMedian() 
        { 
          return median / scale;
        }

        public double getMode() 
        { 
          return mode / scale;
        }

        public double getStandardDeviation() 
        { 
          return standardDeviation / scale;
        }

        /// <summary>
        /// The setters store raw values. Values written by setMean and setStandardDeviation are
        /// still divided by scale when read back; setCount is not.
        /// </summary>
        public void setCount(double count) { this.count = count; }

        public void setMean(double mean) { this.mean = mean; }

        public void setStandardDeviation(double standardDeviation) 
        { 
          this.standardDeviation = standardDeviation; 
        }

        /// <summary>
        /// Compares through the scaled getters, so a raw mean of 10 at scale 2 and a raw mean of 5
        /// at scale 1 count as the same mean.
        /// </summary>
        public override bool Equals(object other)
        {
          Statistics that = (Statistics) other;
          return !(getCount() != that.getCount() || 
                   getMaximum() != that.getMaximum() || 
                   getMinimum() != that.getMinimum() || 
                   getMean() != that.getMean() || 
                   getMedian() != that.getMedian() || 
                   getMode() != that.getMode() || 
                   getStandardDeviation() != that.getStandardDeviation());
        }
      }

      /// <summary>
      /// Holds the bin counts of a histogram reply. Start, stop and granularity are divided by the
      /// reply's own fscalar, not by the scale carried in AsyncScaledReply.
      /// </summary>
      public sealed class Histogram
      {
        float start;
        float stop;
        float granularity;
        float fscalar;
        int overflow;
        int underflow;
        int count;
        int[] bins;

        public Histogram (Measure3.Reply.HistogramReply reply)
        {
          if (reply != null)
          {
            start = reply.start;
            stop = reply.stop;
            granularity = reply.granularity;
            fscalar = reply.fscalar;
            overflow = reply.overflow;
            underflow = reply.underflow;
            // The bin count is taken from the array length rather than read from a separate field.
            count = reply.bins.Length;
            // getBins returns this same array object.
            bins = reply.bins;
          }
        }

        public float getStart()
        {
          // Example: a raw start of 40 with fscalar 2 reads back as 20.
          return start / fscalar;
        }

        public float getStop()
        {
          return stop / fscalar;
        }

        public float getGranularity()
        {
          return granularity / fscalar;
        }

        public int getOverflow()
        {
          return overflow; // Not scaled
        }

        public int getUnderflow()
        {
          return underflow; // Not scaled
        }

        public int getCount()
        {
          return count;
        }

        public int[] getBins()
        {
          return bins;
        }

        /// <summary>
        /// Equality needs matching scaled bounds and also an identical fscalar, so two histograms
        /// with the same scaled ranges but different scalars are not equal. Bins are compared
        /// element by element.
        /// </summary>
        public override bool Equals (object other)
        {
          Histogram that = (Histogram) other;
	        
          if (getStart() != that.getStart())
            return false;
	        
          if (getStop() != that.getStop())
            return false;

          if (getGranularity() != that.getGranularity())
            return false;

          if (fscalar != that.fscalar)
            return false;

          if (overflow != that.getOverflow())
            return false;

          if (underflow != that.getUnderflow())
            return false;

          if (count != that.getCount())
            return false;
     
          return Arrays.equals(bins, that.getBins());
        }
      }

      /// <summary>
      /// Wraps the single value of a volume reply; a null reply leaves it at 0.
      /// </summary>
      public sealed class Volume
      {
        double volume;

        public Volume (Measure3.Reply.VolumeReply reply)
        {
          if (reply != null)
          {
            this.volume = reply.value;
          }
        }

        public double getVolume()
        {
          return this.volume;
        }
      }

      /// <summary>
      /// Wraps the single value of a surface area reply; a null reply leaves it at 0.
      /// </summary>
      public sealed class SurfaceArea
      {
        double surfaceArea;

        public SurfaceArea (Measure3.Reply.SurfaceAreaReply reply)
        {
          if (reply != null)
          {
            surfaceArea = reply.value;
          }
        }

        public double getSurfaceArea()
        {
          return surfaceArea;
        }
      }

      /// <summary>
      /// Wraps the single value of a surface distance reply; a null reply leaves it at 0.
      /// </summary>
      public sealed class SurfaceDistance
      {
        double surfaceDistance;

        public SurfaceDistance (Measure3.Reply.SurfaceDistanceReply reply)
        {
          if (reply != null)
          {
            surfaceDistance = reply.value;
          }
        }

        public double getSurfaceDistance()
        {
          return surfaceDistance;
        }
      }

      /// <summary>
      /// Copies the distance, the three reference points and the path points of a surface path
      /// reply. With a null reply the vectors stay null and the distance stays 0.
      /// </summary>
      public sealed class SurfacePath
      {
        double distance;
        Vector start;
        Vector end;
        Vector inside;
        Vector[] path;

        public SurfacePath (Measure3.Reply.SurfacePathReply reply)
        {
          if (reply != null)
          {
            distance = reply.distance;
            start = reply.start;
            end = reply.end;
            inside = reply.inside;
            path = reply.getPath();
          }
        }

        public double getDistance()
        {
          return distance;
        }

        public Vector getStart()
        {
          return start;
        }

        public Vector getEnd()
        {
          return end;
        }

        public Vector getInside()
        {
          return inside;
        }

        public Vector[] getPath()
        {
          return path;
        }
      }

      /// <summary>
      /// Shares its name with the server type it wraps, so in this file Reply.ExtentsReply and
      /// Measure3.Reply.ExtentsReply are different classes.
      /// </summary>
      public sealed class ExtentsReply
      {
        Extents extents;

        public ExtentsReply (Measure3.Reply.ExtentsReply reply)
        {
          if (reply != null)
          {
            extents = reply.extents;
          }
        }

        public Extents getExtents()
        {
          return extents;
        }
      }

      /// <summary>
      /// Holds one of the nested wrapper objects chosen by the constructor, or null when the
      /// payload type is not recognised. Callers cast it to the type they asked for.
      /// </summary>
      public object specific = null;

      /// <summary>
      /// Dispatches on the runtime type of the server payload. Statistics built here get scale 1,
      /// so their values come back unchanged.
      /// </summary>
      public Reply (object reply)
      {
        if (reply is Measure3.Reply.StatisticsReply)
        {
          specific = new Statistics((Measure3.Reply.StatisticsReply) reply, 1);
        }
        else if (reply is Measure3.Reply.HistogramReply)
        {
          specific = new Histogram((Measure3.Reply.HistogramReply) reply);
        }
        else if (reply is Measure3.Reply.VolumeReply)
        {
          specific = new Volume((Measure3.Reply.VolumeReply) reply);
        }
        else if (reply is Measure3.Reply.SurfaceAreaReply)
        {
          specific = new SurfaceArea((Measure3.Reply.SurfaceAreaReply) reply);
        }
        else if (reply is Measure3.Reply.SurfaceDistanceReply)
        {
          specific = new SurfaceDistance((Measure3.Reply.SurfaceDistanceReply) reply);
        }
        else if (reply is Measure3.Reply.SurfacePathReply)
        {
          specific = new SurfacePath((Measure3.Reply.SurfacePathReply) reply);
        }
        else if (reply is Measure3.Reply.ExtentsReply)
        {
          specific = new ExtentsReply((Measure3.Reply.ExtentsReply) reply);
        }
      }

      /// <summary>
      /// Only statistics payloads are handled here; any other payload leaves specific null. That is
      /// why only statistic uses this overload.
      /// </summary>
      public Reply (object reply, float scale)
      {
        if (reply is Measure3.Reply.StatisticsReply)
        {
          specific = new Statistics((Measure3.Reply.StatisticsReply) reply, scale);
        }
      }
    }

    /// <summary>
    /// Step size in stored value units for statistics and histograms. Pixel queries multiply it by
    /// the series scale before sending.
    /// </summary>
    private const int granularity = 1;
    public static readonly Logger logger = Logger.getLogger (typeof (Measurer3D));

    /// <summary>
    /// Length of one wait slice handed to the connection.
    /// </summary>
    int timeout = 3000; // ms
    /// <summary>
    /// Total time budget that wait spreads over repeated slices.
    /// </summary>
    int mpw = 1000 * 30; // 30s in ms
    /// <summary>
    /// Passed through to each connection wait call.
    /// </summary>
    bool blocking = false;
    ContextAspectFactory volumeContextFactory;
    ContextAspectFactory measurableContext;
    ImagingConnection imagingConnection;

    /// <summary>
    /// Snapshot of the series, stack, stack region, stored value range and scale that a measurable
    /// shape reports. It is used both to configure a tuple and to decide whether a cached tuple
    /// still fits.
    /// </summary>
    public class SeriesData
    {
      Measurer3D outer;
      DataSet seriesSet;
      Stack seriesStack;
      int minValue;
      int maxValue;
      float stackScale;
      BinaryVolume stackRegion;
      public SeriesData (Measurer3D outer, DataSet series, Stack stack, BinaryVolume bv, int[] stackValueRange, float scale)
      {
        this.outer = outer;
        this.seriesSet = series;
        this.seriesStack = stack;
        this.stackRegion = bv;
        minValue = stackValueRange[0];
        // The upper bound is stored one past the reported maximum, so a range of [0, 255] gives
        // minValue 0 and maxValue 256.
        maxValue = stackValueRange[1] + 1;
        this.stackScale = scale;
      }

      /// <summary>
      /// Compares the series and the stack by reference, plus the value range. The stack region and
      /// the scale are not part of the comparison.
      /// </summary>
      public bool match (SeriesData that)
      {
        return seriesSet == that.seriesSet 
          && seriesStack == that.seriesStack 
          && minValue == that.minValue 
          && maxValue == that.maxValue;
      }

      public DataSet series()
      {
        return seriesSet;
      }

      public Stack stack()
      {
        return seriesStack;
      }

      public int minStoredValue()
      {
        return minValue;
      }

      public int maxStoredValue()
      {
        return maxValue;
      }

      public BinaryVolume bv()
      {
        return stackRegion;
      }

      public float scale()
      {
        return stackScale;
      }
    }

    /// <summary>
    /// Cache entry that pairs a shape with the Measure3 proxy configured for it. The shape is held
    /// through a weak reference, so the entry does not keep the shape alive, and bind drops entries
    /// whose shape has been collected.
    /// </summary>
    public class Measure3Tuple
    {
      internal Measure3 measure3Proxy;
      java.lang.@ref.WeakReference weakShape;
      BinaryVolume shapeBv;
      internal SeriesData seriesData;
      Measurer3D outer;

      /// <summary>
      /// Returns null once the referenced shape has been collected.
      /// </summary>
      public DataSet shape() { return (weakShape == null) ? null : 
          (DataSet) weakShape.get();
      }
      /// <summary>
      /// Validation and binding run first. Construction therefore throws IllegalStateException for
      /// a null shape, for a shape without an imaging aspect in the volume context, or for a shape
      /// with no measurable aspect.
      /// </summary>
      public Measure3Tuple (Measurer3D outer, Stack stack, DataSet shape)
      {
        this.outer = outer;
        if (shape == null)
          throw new IllegalStateException ("Nothing to measure!");
        if (!outer.validate(shape))
          throw new IllegalStateException ("Shape cannot be measured");

        weakShape = new java.lang.@ref.WeakReference (shape);
        // Reading back through the weak reference works here because the shape parameter still
        // holds the object strongly while the constructor runs.
        MeasurableAspect measurable = (MeasurableAspect) outer.measurableContext.bind(this.shape());
        if (measurable == null)
          throw new IllegalStateException ("Shape cannot be measured");
        // An explicit stack overrides the one the measurable aspect reports.
        Stack actualStack = (stack != null) ? 
          stack : (Stack) measurable.getStack();
        seriesData = new SeriesData (outer, measurable.series().host(), actualStack, (BinaryVolume) measurable.getStackRegion(), 
                                     measurable.getStackValueRange(), measurable.getStackScale());
        shapeBv = (BinaryVolume) measurable.getBinaryVolume();
        // The proxy is built once per tuple, and later queries reuse it until bind creates a
        // different tuple.
        measure3Proxy = initializeMeasure3(seriesData.stack(), seriesData.bv(), shapeBv);
            
      }

      /// <summary>
      /// When both inputs are the same object, it is returned as is and no new server volume is
      /// created. Otherwise a static intersection volume is built, with the stack region as source
      /// and the shape volume as modifier.
      /// </summary>
      private BinaryVolume intersectBVs(BinaryVolume source, BinaryVolume modifier)
      {
        if (source == modifier)
          return source;

        BinaryVolume bv = BinaryVolume.newInstance (outer.connection());
        bv.setOperation (BinaryVolume.OperationType.Intersect);
        bv.setIncrementalMode (BinaryVolume.Mode.Static);
        bv.setSource (source);
        bv.setModifier (modifier);

        return bv;
      }

      private Measure3 initializeMeasure3 (Stack stack, BinaryVolume stackRegion, BinaryVolume shapeRegion)
      {
        // Throws only when the stack is missing or has no inputs and the shape has also been
        // collected. A missing stack with a live shape still produces a proxy.
        if (stack == null || stack.getInputCount() == 0)
          if (shape() == null)
            throw new IllegalStateException ("Nothing to measure!");

        Measure3 m3 = Measure3.newInstance (outer.connection());
        m3.setSliceStack (stack);
        BinaryVolume bv = intersectBVs(stackRegion, shapeRegion);
        m3.setShape (bv);
            
        return m3;
      }

      public override JavaString ToString()
      {
        // Prints the proxy and the shape as XML, or "is null" for whichever one is absent.
        return new StringBuffer ("\n" + "Meas : ")
          .append ((measure3Proxy != null) ? measure3Proxy.ToString() : " is null")
          .append ("\n shape: ")
          .append ((shape() != null) ? shape().toXmlString() : " is null")
          .append ("\n")
          .ToString();
      }

      /** Return true if this object incorporates the specified parameters
       *  as its defining state.
       */
      public bool match (Stack stack, DataSet shape)
      {
        // Repeats the constructor's validation, so an unmeasurable shape throws here even while
        // the cache is only being scanned.
        if (shape == null)
          throw new IllegalStateException ("Nothing to measure!");
        if (!outer.validate(shape))
          throw new IllegalStateException ("Shape cannot be measured");

        MeasurableAspect measurable = (MeasurableAspect) outer.measurableContext.bind(shape);
        if (measurable == null)
          throw new IllegalStateException ("Shape cannot be measured");

        Stack actualStack = (stack != null) ? 
          stack : (Stack) measurable.getStack();
        // A fresh SeriesData is built so the comparison reflects the aspect's current series,
        // stack and range rather than what was captured at construction.
        SeriesData newSeriesData = new SeriesData(outer, measurable.series().host(), actualStack, 
                                                  (BinaryVolume) measurable.getStackRegion(), 
                                                  measurable.getStackValueRange(), 
                                                  measurable.getStackScale());
        
        // The shape and the shape volume are compared by reference. A shape whose aspect now
        // returns a different binary volume object gets a new tuple.
        return this.shape() == shape
          && this.shapeBv == (BinaryVolume) measurable.getBinaryVolume()
          && seriesData.match(newSeriesData);
      }

      public Measure3 measure3()
      {
        return measure3Proxy;
      }
    }

    /// <summary>
    /// Looks both context factories up by name; a name that resolves to null falls through to the
    /// defaults in the main constructor.
    /// </summary>
    public Measurer3D (string volumeContext, string measurableVolumeContext) :
      this    ((ContextAspectFactory) ContextBroker.bindToObject(volumeContext), 
               (ContextAspectFactory) ContextBroker.bindToObject(measurableVolumeContext))
    {
    }

    public Measurer3D ()
    : this ((ContextAspectFactory) null, (ContextAspectFactory) null)
    {
    }
  
    public Measurer3D (ContextAspectFactory volumeContext,
                       ContextAspectFactory measurableVolumeContext)
    {
      // A null factory is replaced with the default context of that kind.
      if (volumeContext == null)
        volumeContext = (ContextAspectFactory) ContextBroker.bindToObject ("#VolumeContext");
      this.volumeContextFactory = volumeContext;
      if (measurableVolumeContext == null)
        measurableVolumeContext = (ContextAspectFactory) ContextBroker.bindToObject ("#MeasurableVolumeContext");
      this.measurableContext = measurableVolumeContext;
      // The connection is read from the measurable context, so that context must hold a toolkit
      // entry before any query is sent.
      imagingConnection = (ImagingConnection) measurableContext.get ("#Toolkit");
    }

    public ContextAspectFactory volumeContext()
    {
      return volumeContextFactory;
    }

    public ImagingConnection connection()
    {
      return imagingConnection;
    }

    public int getTimeout() { return this.timeout; }
  
    public void setTimeout (int timeout)
    {
      this.timeout = timeout;
    }

    public int getWait() { return this.mpw; }
  
    public void setWait (int wait)
    {
      this.mpw = wait;
    }

    public bool isBlocking() { return this.blocking; }
  
    public void setBlocking (bool blocking)
    {
      this.blocking = blocking;
    }

    /// <summary>
    /// Throws NullPointerException when there is no result or no reply state. Throws
    /// IllegalStateException when the state is not a Measure3 reply, or when the status is neither
    /// Okay nor ShapeBounded; ShapeBounded counts as success.
    /// </summary>
    void verifyResult (AsyncResult result)
    {
      if (result == null || result.state() == null)
        throw new NullPointerException ("No reply from server");

      if (!(result.state() is Measure3.Reply))
        throw new IllegalStateException ("Reply is not an instance of Measure3.Reply");

      Measure3.Reply reply = (Measure3.Reply) result.state();
      Measure3.Reply.Status status = (reply != null) ? reply.status : Measure3.Reply.Status.Failure;
      if (!status.Equals(Measure3.Reply.Status.Okay) && !status.Equals(Measure3.Reply.Status.ShapeBounded))
      {
        throw new IllegalStateException ("\nMeasurement operation failed: " + "\nstatus : <" + status.ToString() + ">");
      }
    }

    /// <summary>
    /// Reads the token echoed back in the reply without calling verifyResult, so the reply status
    /// is not checked.
    /// </summary>
    public object getQueryToken (AsyncResult result)
    {
      Measure3.Reply reply = (Measure3.Reply) result.state();
      return reply.token;
    }
    
    /// <summary>
    /// Uses the scale carried by an AsyncScaledReply, or 1 for a plain result. Example: with series
    /// scale 0.5 the query range was halved, and a raw mean of 60 is returned as 120.
    /// </summary>
    public Reply.Statistics statistic (AsyncResult result)
    {
      verifyResult(result);
      float scale = ((result is AsyncScaledReply) ? 
                     ((AsyncScaledReply) result).scale : 1.0f);
      object specific = ((Measure3.Reply) result.state()).specific;
      return specific is Measure3.Reply.StatisticsReply ?
        (Reply.Statistics) new Reply(specific, scale).specific : 
        null;
    }
  
    /// <summary>
    /// Like the other extractors, this first verifies the status, then returns null rather than
    /// throwing when the payload belongs to a different query type.
    /// </summary>
    public Reply.Histogram histogram (AsyncResult result)
    {
      verifyResult(result);
      object specific = ((Measure3.Reply) result.state()).specific;
      return specific is Measure3.Reply.HistogramReply ? 
        (Reply.Histogram) new Reply(specific).specific : 
        null;
    }

    public Reply.Volume volume (AsyncResult result)
    {
      verifyResult(result);
      object specific = ((Measure3.Reply) result.state()).specific;
      return specific is Measure3.Reply.VolumeReply ? 
        (Reply.Volume) new Reply(specific).specific : 
        null;
    }

    public Reply.SurfaceArea surfaceArea (AsyncResult result)
    {
      verifyResult(result);
      object specific = ((Measure3.Reply) result.state()).specific;
      return specific is Measure3.Reply.SurfaceAreaReply ? 
        (Reply.SurfaceArea) new Reply(specific).specific : 
        null;
    }
  
    public Reply.SurfaceDistance surfaceDistance (AsyncResult result)
    {
      verifyResult(result);
      object specific = ((Measure3.Reply) result.state()).specific;
      return specific is Measure3.Reply.SurfaceDistanceReply ? 
        (Reply.SurfaceDistance) new Reply(specific).specific : 
        null;
    }

    public Reply.SurfacePath surfacePath (AsyncResult result)
    {
      verifyResult(result);
      object specific = ((Measure3.Reply) result.state()).specific;
      return specific is Measure3.Reply.SurfacePathReply ? 
        (Reply.SurfacePath) new Reply(specific).specific : 
        null;
    }

    public Reply.ExtentsReply extents (AsyncResult result)
    {
      verifyResult(result);
      object specific = ((Measure3.Reply) result.state()).specific;
      return specific is Measure3.Reply.ExtentsReply ? 
        (Reply.ExtentsReply) new Reply(specific).specific : 
        null;
    }

    /// <summary>
    /// Polls until the result completes or the budget runs out, waiting at most one timeout per
    /// slice. With mpw 7000 and timeout 3000 the slices are 3000, 3000 and 1000 ms, and a budget of
    /// zero or less skips waiting entirely. On timeout it returns without error, and the extractor
    /// then sees whatever state the result has.
    /// </summary>
    public void wait (AsyncResult result)
    {
      int cummulative = this.mpw;
      while (!result.isCompleted() && cummulative > 0)
      {
        // The last slice is shortened to what remains, so the total never exceeds mpw.
        int dt = (cummulative < this.timeout) ? cummulative : this.timeout;
        imagingConnection.wait (result, dt, blocking);
        cummulative -= dt;
      }
    }

    /** Obtain the series from a shape. Will throw exception if no such
     * series can be found.
     */
    public DataSet series (DataSet shape)
    {
      // Binding may create and cache a tuple as a side effect, and it throws if the shape is not
      // measurable.
      Measure3Tuple tuple = bind(shape);
      return tuple.seriesData.series();
    }

    public AsyncResult pixelStatistics (DataSet shape, object token)
    {
      // Statistics looks each value up by its enum key, so the order of this array is not relied
      // on here.
      Measure3.PixelStatistics[] stats = 
        {Measure3.PixelStatistics.Count, Measure3.PixelStatistics.Maximum, Measure3.PixelStatistics.Mean, 
         Measure3.PixelStatistics.Median, Measure3.PixelStatistics.Minimum, Measure3.PixelStatistics.Mode,
         Measure3.PixelStatistics.StandardDeviation};
      Measure3Tuple tuple = bind (shape);
      AsyncReply reply = new AsyncScaledReply (this, tuple.seriesData.scale());
      // The stored range and step are multiplied by the series scale before sending. With scale 2
      // and a stored range of 0 to 256, the query covers 0 to 512 in steps of 2.
      tuple.measure3Proxy.queryPixelStatistics (reply, token, stats,
                                                tuple.seriesData.minStoredValue()
                                                * tuple.seriesData.scale(), 
                                                tuple.seriesData.maxStoredValue()
                                                * tuple.seriesData.scale(), 
                                                granularity * tuple.seriesData.scale());
      return reply;
    }
    
    public Reply.Statistics pixelStatistics (DataSet shape)
    {
      // Synchronous callers pass no token because they read the result directly.
      AsyncResult reply = pixelStatistics (shape, null);
      wait (reply);
      return statistic (reply);
    }
  
    AsyncResult pixelHistogram (Measure3Tuple tuple, object token)
    {
      // Shared by both async histogram overloads. The scale travels with the reply, though
      // histogram reads its scalar from the server reply instead.
      AsyncReply reply = new AsyncScaledReply (this, tuple.seriesData.scale());
      tuple.measure3Proxy.queryHistogram (reply, 
                                          token,
                                          tuple.seriesData.minStoredValue()
                                          * tuple.seriesData.scale(), 
                                          tuple.seriesData.maxStoredValue()
                                          * tuple.seriesData.scale(), 
                                          granularity * tuple.seriesData.scale());
      return reply;
    }
    
    public AsyncResult pixelHistogram (DataSet shape, object token)
    {
      Measure3Tuple tuple = bind (shape);
      return pixelHistogram (tuple, token);
    }
    
    public AsyncResult pixelHistogram (Stack stack, DataSet shape, object token)
    {
      // An explicit stack becomes part of the cache key, so the same shape measured against
      // different stacks gets separate tuples.
      Measure3Tuple tuple = bind (stack, shape);
      return pixelHistogram (tuple, token);
    }
    
    public Reply.Histogram pixelHistogram (DataSet shape)
    {
      AsyncResult reply = pixelHistogram (shape, null);
      wait (reply);
      return histogram (reply);
    }
    
    public Reply.Histogram pixelHistogram (Stack stack, DataSet shape)
    {
      AsyncResult reply = pixelHistogram (stack, shape, null);
      wait (reply);
      return histogram (reply);
    }
    
    public AsyncResult shapeVolume (DataSet shape, object token)
    {
      // Volume and surface area queries send no range; they depend only on the shape and stack
      // already configured in the tuple's proxy.
      Measure3Tuple tuple = bind (shape);
      AsyncReply reply = new AsyncReply (this);
      tuple.measure3Proxy.queryVoxelVolume (reply, token);
      return reply;
    }
  
    public Reply.Volume shapeVolume (DataSet shape)
    {
      AsyncResult reply = shapeVolume (shape, null);
      wait (reply);
      return volume (reply);
    }
  
    public AsyncResult shapeSurfaceAreaEdges (DataSet shape, object token)
    {
      // This query and shapeSurfaceAreaCoin send different server queries, but both results are
      // unpacked by surfaceArea.
      Measure3Tuple tuple = bind (shape);
      AsyncReply reply = new AsyncReply (this);
      tuple.measure3Proxy.querySurfaceAreaEdges (reply, token);
      return reply;
    }
    
    public Reply.SurfaceArea shapeSurfaceAreaEdges (DataSet shape)
    {
      AsyncResult reply = shapeSurfaceAreaEdges (shape, null);
      wait (reply);
      return surfaceArea (reply);
    }
  
    public AsyncResult shapeSurfaceAreaCoin (DataSet shape, object token)
    {
      Measure3Tuple tuple = bind (shape);
      AsyncReply reply = new AsyncReply (this);
      tuple.measure3Proxy.querySurfaceAreaCoin (reply, token);
      return reply;
    }
  
    public Reply.SurfaceArea shapeSurfaceAreaCoin (DataSet shape)
    {
      AsyncResult reply = shapeSurfaceAreaCoin (shape, null);
      wait (reply);
      return surfaceArea (reply);
    }
  
    public AsyncResult distance (DataSet shape, 
                                 Measure3.SurfaceDistance minor, 
                                 Vector begin, 
                                 Vector end, 
                                 Vector inside, 
                                 Vector normal,
                                 object token)
    {
      Measure3Tuple tuple = bind(shape);
      AsyncReply reply = new AsyncReply(this);
      // A null normal selects the proxy overload without a normal rather than passing null
      // through.
      if (normal != null)
        tuple.measure3Proxy.queryDistance(reply, token, minor, begin, end, inside, normal);
      else
        tuple.measure3Proxy.queryDistance(reply, token, minor, begin, end, inside);
      return reply;
    }
  
    public AsyncResult distance (DataSet shape, 
                                 Measure3.SurfaceDistance minor, 
                                 Vector begin, 
                                 Vector end, 
                                 Vector inside,
                                 object token)
    {
      return distance (shape, minor, begin, end, inside, null, token);
    }
  
    public Reply.SurfaceDistance distance (DataSet shape, 
                                           Measure3.SurfaceDistance minor, 
                                           Vector begin, 
                                           Vector end, 
                                           Vector inside, 
                                           Vector normal)
    {
      AsyncResult reply = distance (shape, minor, begin, end, 
                                    inside, normal, null);
      wait (reply);
      // Unpacks with surfaceDistance, the same extractor that the surfaceDistance queries use.
      return surfaceDistance (reply);
    }

    public Reply.SurfaceDistance distance (DataSet shape, 
                                           Measure3.SurfaceDistance minor, 
                                           Vector begin, 
                                           Vector end, 
                                           Vector inside)
    {
      return distance (shape, minor, begin, end, inside, null);
    }

    public AsyncResult surfaceDistance (DataSet shape, 
                                        Vector begin, 
                                        Vector end, 
                                        Vector between, 
                                        Vector normal,
                                        object token)
    {
      Measure3Tuple tuple = bind(shape);
      AsyncReply reply = new AsyncReply(this);
      // Same normal handling as distance, but it sends querySurfaceDistance, which takes no
      // SurfaceDistance selector.
      if (normal != null)
        tuple.measure3Proxy.querySurfaceDistance(reply, token, begin, end, between, normal);
      else
        tuple.measure3Proxy.querySurfaceDistance(reply, token, begin, end, between);
      return reply;
    }
  
    public AsyncResult surfaceDistance (DataSet shape, 
                                        Vector begin, 
                                        Vector end, 
                                        Vector between,
                                        object token)
    {
      return surfaceDistance (shape, begin, end, between, null, token);
    }
  
    public Reply.SurfaceDistance surfaceDistance (DataSet shape, 
                                                  Vector begin, 
                                                  Vector end, 
                                                  Vector between, 
                                                  Vector normal)
    {
      AsyncResult reply = surfaceDistance (shape, begin, end, 
                                           between, normal, null);
      wait (reply);
      return surfaceDistance (reply);
    }

    public Reply.SurfaceDistance surfaceDistance (DataSet shape, 
                                                  Vector begin, 
                                                  Vector end, 
                                                  Vector between)
    {
      return surfaceDistance (shape, begin, end, between, null);
    }

    public AsyncResult surfacePath (DataSet shape, 
                                    Vector begin, 
                                    Vector end, 
                                    Vector between, 
                                    Vector normal,
                                    object token)
    {
      Measure3Tuple tuple = bind(shape);
      AsyncReply reply = new AsyncReply(this);
      // Same normal handling; the reply is unpacked into SurfacePath together with its point list.
      if (normal != null)
        tuple.measure3Proxy.querySurfacePath(reply, token, begin, end, between, normal);
      else
        tuple.measure3Proxy.querySurfacePath(reply, token, begin, end, between);
      return reply;
    }
  
    public AsyncResult surfacePath (DataSet shape, 
                                    Vector begin, 
                                    Vector end, 
                                    Vector between,
                                    object token)
    {
      return surfacePath (shape, begin, end, between, null, token);
    }
  
    public Reply.SurfacePath surfacePath (DataSet shape, 
                                          Vector begin, 
                                          Vector end, 
                                          Vector between, 
                                          Vector normal)
    {
      AsyncResult reply = surfacePath (shape, begin, end, between, normal, null);
      wait (reply);
      return surfacePath (reply);
    }

    public Reply.SurfacePath surfacePath (DataSet shape, 
                                          Vector begin, 
                                          Vector end, 
                                          Vector between)
    {
      return surfacePath (shape, begin, end, between, null);
    }

    public AsyncResult extents (DataSet shape, object token)
    {
      Measure3Tuple tuple = bind (shape);
      AsyncReply reply = new AsyncReply (this);
      // Extents queries take no range or points.
      tuple.measure3Proxy.queryExtents (reply, token);
      return reply;
    }

    public Reply.ExtentsReply extents (DataSet shape)
    {
      AsyncResult reply = extents (shape, null);
      wait (reply);
      return extents (reply);
    }

    bool validate (DataSet set)
    {
      // Passes only shapes that have an imaging aspect in the volume context; the measurable
      // aspect is checked separately during binding.
      return (set != null) && 
        (ImagingAspect.seek (set, volumeContext()) != null);
    }

    Measure3Tuple bind (DataSet shape)
    {
      return bind (null, shape);
    }

    /// <summary>
    /// Returns a cached tuple that matches. Otherwise it prunes collected entries and caches a new
    /// tuple. The cost is linear in the cache size, and each match call binds the measurable aspect
    /// again.
    /// </summary>
    Measure3Tuple bind (Stack stack, DataSet shape)
    {
      /* Make sure tuples.size() doesn't change while running. */
      int si = tuples.size();

      /* Look for a match. */
      for (int i=0; i<si; i++)
      {
        Measure3Tuple tuple = (Measure3Tuple) tuples.get(i);
        if (tuple == null)
          throw new IllegalStateException ("Invalid tuple");
        // The first matching tuple wins, so insertion order decides among duplicates.
        if (tuple.match (stack, shape))
        {
          return tuple;
        }
      }

      /* Remove entries with expired shape weak refs. */
      for (int i=si-1; i>=0; i--)
      {
        // Walking backwards means removing an entry never shifts an index that is still to be
        // visited.
        Measure3Tuple tuple = (Measure3Tuple) tuples.get(i);
        if (tuple == null)
          throw new IllegalStateException ("Invalid tuple");
        if (tuple.shape() == null)
          tuples.remove (tuple);
      }

      /* Otherwise, create a new tuple. */
      Measure3Tuple newTuple = new Measure3Tuple(this, stack, shape);
      if (newTuple == null)
         throw new IllegalStateException ("Empty tuple");
      // New tuples are appended, so later scans check older entries first.
      tuples.add (newTuple);
      return newTuple;
    }
      
    /// <summary>
    /// Cache of Measure3Tuple entries shared by every query on this instance.
    /// </summary>
    ArrayList tuples = new ArrayList();
  }
}
