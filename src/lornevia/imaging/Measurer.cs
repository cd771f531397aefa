/*
 * Measurer runs measurement queries on image and shape DataSet pairs through an imaging connection
 * that it takes from a context: pixel statistics, shape geometry, pixel locations, profiles and
 * histograms. Each query method first calls bind, which finds or creates a cached Measure2Tuple.
 * That tuple holds a Measure2 instance already given the image's raster and the shape's geometry.
 * The method then builds a typed result object, issues an asynchronous query on that instance and
 * returns the result at once. The overloads without a token call value() on that result, which
 * goes through sync(): it waits on the connection using this object's current wait and blocking
 * settings, and throws if there is no reply or the reply is invalid. Pixel-valued results are
 * divided by a per-image scale read from the image's aspects, and histogram bounds are multiplied
 * by it before the query and divided back afterwards.
 */
namespace lornevia.imaging
{
	using System;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.toolkit.utility;
	using lornevia.toolkit.imaging;
	
	
	/// <summary> Measurer provides an encapsulation of specific Connection, and also
	/// a suspension and caching mechanism which suport ClassImprovement in Measure2.
	/// It allows the same set of queries to be run on several different DataSet's
	///  simultaneously without sacrificing performance. 
	/// 
	/// <p> To measure a single DataSet and present the result as a dialog box:
	/// <br> <b><code>
	/// Measurer measurer = new Measurer("#ImagingContext");<br>
	/// double area = measurer.area(dataset);<br>
	/// Info.showMessageDialog("Area of selection is "+area);<br>
	/// </code></b><br>
	/// 
	/// <p>To measure several DataSet's simultaneously:
	/// <br> <b><code>
	/// DataSet[] images = { dataset1, dataset2, dataset3, dataset4 };<br>
	/// double[] areas = new double[images.length];<br>
	/// Measurer measurer = new Measurer("#ImagingContext");<br>
	/// DoubleResult[] reply = new DoubleResult[images.length];<br>
	/// for (int i=0; i&#60;images.length; i++) {<br>
	/// &nbsp;&nbsp;reply[i] = measurer.area(images[i], null);<br>
	/// }<br>
	/// // wait for replies from Toolkit.<br>
	/// for (int i=0; i&#60;images.length; i++) {<br>
	/// &nbsp;&nbsp;areas[i] = reply[i].value();<br>
	/// }<br>
	/// for (int i=0; i&#60;images.length; i++) {<br>
	/// &nbsp;&nbsp;Info.showMessageDialog("Area of selection is "+areas[i]);<br>
	/// }<br>
	/// </code></b><br>
	/// 
	/// <p>To wait for the reply for a longer/shorter period of time:
	/// <br> <b><code>
	/// Measurer measurer = new Measurer("#ImagingContext");<br>
	/// <font color=red>measurer.setWait(60000);</font><br>
	/// double area = measurer.area(dataset);<br>
	/// Info.showMessageDialog("Area of selection is "+area);<br>
	/// </code></b><br>
	/// </summary>
	
	public class Measurer
	{
		/// <summary>
		/// Keys passed to aspect lookups and to getIntAt: the scale and raster aspects of a bound
		/// image, and the histogram bit depth, bytes-per-pixel and signedness settings. The numbers
		/// are used exactly as given.
		/// </summary>
		private const int IMAGING_SCALE = 1074597890;
		private const int IMAGING_RASTER = 1074598148;
		private const int IMAGING_HISTOGRAM_NBITS = 2621696;
		private const int IMAGING_HISTOGRAM_BYTE_PER_PIXEL = 2621697;
		private const int IMAGING_HISTOGRAM_PIXEL_SIGNED = 2621699;
		
		/// <summary>
		/// Milliseconds to wait for a reply. It is read by Result.sync and HistogramResult.sync at
		/// the moment they run, not when the query is issued.
		/// </summary>
		private int wait = 30000;
		/// <summary>
		/// Passed with wait to connection().wait on every sync; it is false unless setBlocking
		/// changes it.
		/// </summary>
		private bool blocking = false;
		/// <summary>
		/// Set once in the constructor. Every bind of an image or shape, every aspect lookup and
		/// the "#Toolkit" connection go through this factory.
		/// </summary>
		private readonly ContextAspectFactory aspectFactory;
		/// <summary>
		/// Cache of Measure2Tuple entries, searched in order by bind. Entries are removed only when
		/// bind finds no match and prunes those whose image or shape has been collected.
		/// </summary>
		private System.Collections.ArrayList tuples = new System.Collections.ArrayList();
		
		public Measurer() : this("#ImagingContext")
		{
		}
		
		/// <summary>
		/// Resolves the named context through ContextBroker. The object must be both a
		/// ContextAspectFactory and a Context, or one of the casts here or in the next constructor
		/// throws InvalidCastException.
		/// </summary>
		public Measurer(System.String context) : this((Context) (ContextAspectFactory) ContextBroker.bindToObject(context))
		{
		}
		
		/// <summary>
		/// The given Context is cast to ContextAspectFactory, so a Context that does not implement
		/// it cannot be used.
		/// </summary>
		public Measurer(Context context)
		{
			aspectFactory = (ContextAspectFactory) context;
		}
		
		public virtual ContextAspectFactory context()
		{
			return aspectFactory;
		}
		
		public virtual ImagingConnection connection()
		{
			// Looked up on each call rather than cached; Measure2Tuple creates its Measure2
			// instance from the same "#Toolkit" entry.
			return (ImagingConnection) aspectFactory.get("#Toolkit");
		}
		
		/// <summary>Gets the amount of time, in milliseconds, to wait for Toolkit to return a result. </summary>
		public virtual int getWait()
		{
			return wait;
		}
		
		/// <summary>Sets the amount of time, in milliseconds, to wait for Toolkit to return a result. </summary>
		public virtual void  setWait(int wait)
		{
			// Because sync reads this field when it runs, calling setWait after a query is issued
			// but before value() still changes how long that query's value() waits.
			this.wait = wait;
		}
		
		/// <summary>Checks the <b>isBlocking</b> flag.
		/// <br>Default value is false.</summary>
		public virtual bool isBlocking()
		{
			return blocking;
		}
		
		/// <summary>Sets the <b>isBlocking</b> flag.
		/// <br>Default value is false.</summary>
		public virtual void  setBlocking(bool blocking)
		{
			// Like wait, the flag is read at sync time, so it applies to results already issued
			// but not yet read.
			this.blocking = blocking;
		}
		
		/// <summary>
		/// Returns null when the tuple has no shape, or when its weakly held shape has been
		/// collected. Otherwise it binds the shape and returns its filter only if the bound aspect
		/// is Measurable. A null filter is passed straight on to the query.
		/// </summary>
		private Measure2.Filter createFilter(Measure2Tuple tuple)
		{
			if (tuple.shape() == null)
				return null;
			ImagingAspect aspect = (ImagingAspect) aspectFactory.bind(tuple.shape());
			return aspect is Measurable?((Measurable) aspect).getFilter():null;
		}
		
		/// <summary>
		/// The first pass returns an existing tuple whose image and shape both match, so repeated
		/// queries on the same pair reuse one Measure2 instance. For example, with cache
		/// [A(img1,sh1), B(null,sh2)], bind(img1,sh1) returns A, while bind(img1,null) creates a
		/// new tuple, because match also requires the shape to be null.
		/// </summary>
		private Measure2Tuple bind(DataSet image, DataSet shape)
		{
			Measure2Tuple tuple;
			int n = tuples.Count;
			int i;
			
			for (i = 0; i < n; i++)
			{
				tuple = (Measure2Tuple) tuples[i];
				if (tuple == null)
					throw new System.InvalidOperationException("Invalid tuple");
				if (tuple.match(image, shape))
					return tuple;
			}
			
			// Walks backwards so that removing an entry does not shift entries not yet visited. A
			// tuple is dropped only when it once held an image or shape that has since been
			// collected; a side that was null from the start has no weak reference and never
			// triggers removal.
			for (i = n - 1; i >= 0; i--)
			{
				tuple = (Measure2Tuple) tuples[i];
				if (tuple == null)
					throw new System.InvalidOperationException("Invalid tuple");
				if ((tuple.weakImage != null && tuple.image() == null) || (tuple.weakShape != null && tuple.shape() == null))
					tuples.Remove(tuple);
			}
			
			// The constructor throws when both arguments are null or the shape has no geometry. In
			// that case nothing is added, but the pruning above has already happened.
			tuple = new Measure2Tuple(image, shape, aspectFactory);
			if (tuple == null)
				throw new System.InvalidOperationException("Empty tuple");
			tuples.Add(tuple);
			return tuple;
		}

		/// <summary>
		/// Binds the image, then returns 1.0 unless its aspects contain the scale key, in which
		/// case it returns the stored float as a double. For example, a stored 2.0 makes a raw
		/// statistic of 10.0 read back from DoubleResult.value() as 5.0.
		/// </summary>
		private double scale(DataSet image)
		{
			aspectFactory.bind(image);
			System.Double scale = 1.0;
			if (image.aspects(aspectFactory).contains(IMAGING_SCALE))
				scale = ((java.lang.Float) image.aspects(aspectFactory).get(IMAGING_SCALE)).doubleValue();
			return scale;
		}
		
		/// <summary>
		/// The token travels with the query and comes back through Result.Token, which lets a
		/// caller that issued several queries tell the replies apart. The count is not scaled,
		/// because this IntegerResult keeps its default scale of 1.0.
		/// </summary>
		public virtual IntegerResult pixelCount(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			IntegerResult result = new IntegerResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.Count);
			return result;
		}
		
		/// <summary>
		/// Blocking form: it issues the query with a null token, then value() waits through sync
		/// and throws InvalidOperationException on a missing or invalid reply.
		/// </summary>
		public virtual int pixelCount(DataSet image, DataSet shape)
		{
			return this.pixelCount(image, shape, null).value();
		}
		
		/// <summary>
		/// low, high and granularity go unchanged to queryStatistics and are not multiplied by the
		/// image scale, unlike the histogram bounds.
		/// </summary>
		public virtual IntegerResult pixelCount(DataSet image, DataSet shape, int low, int high, int granularity, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			IntegerResult result = new IntegerResult(this, this);
			tuple.measure.queryStatistics(result, token, _this.createFilter(tuple), Measure2.Pixel.Count, low, high, granularity);
			return result;
		}
		
		public virtual int pixelCount(DataSet image, DataSet shape, int low, int high, int granularity)
		{
			return this.pixelCount(image, shape, low, high, granularity, null).value();
		}
		
		/// <summary>
		/// The result is divided by the image's scale. With a null shape the tuple has no shape, so
		/// createFilter returns null and the query gets no filter.
		/// </summary>
		public virtual DoubleResult pixelMinimum(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.Minimum);
			return result;
		}
		
		public virtual double pixelMinimum(DataSet image, DataSet shape)
		{
			return this.pixelMinimum(image, shape, null).value();
		}
		
		/// <summary>
		/// The same flow as the plain minimum, with low, high and granularity passed unscaled to
		/// queryStatistics.
		/// </summary>
		public virtual DoubleResult pixelMinimum(DataSet image, DataSet shape, int low, int high, int granularity, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.queryStatistics(result, token, _this.createFilter(tuple), Measure2.Pixel.Minimum, low, high, granularity);
			return result;
		}
		
		public virtual double pixelMinimum(DataSet image, DataSet shape, int low, int high, int granularity)
		{
			return this.pixelMinimum(image, shape, low, high, granularity, null).value();
		}
		
		/// <summary>
		/// The same flow as pixelMinimum with the Maximum selector; the value is divided by the
		/// image scale.
		/// </summary>
		public virtual DoubleResult pixelMaximum(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.Maximum);
			return result;
		}
		
		public virtual double pixelMaximum(DataSet image, DataSet shape)
		{
			return this.pixelMaximum(image, shape, null).value();
		}
		
		public virtual DoubleResult pixelMaximum(DataSet image, DataSet shape, int low, int high, int granularity, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.queryStatistics(result, token, _this.createFilter(tuple), Measure2.Pixel.Maximum, low, high, granularity);
			return result;
		}
		
		public virtual double pixelMaximum(DataSet image, DataSet shape, int low, int high, int granularity)
		{
			return this.pixelMaximum(image, shape, low, high, granularity, null).value();
		}
		
		/// <summary>
		/// The same flow as pixelMinimum with the Mean selector; the value is divided by the image
		/// scale.
		/// </summary>
		public virtual DoubleResult pixelMean(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.Mean);
			return result;
		}
		
		public virtual double pixelMean(DataSet image, DataSet shape)
		{
			return this.pixelMean(image, shape, null).value();
		}
		
		public virtual DoubleResult pixelMean(DataSet image, DataSet shape, int low, int high, int granularity, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.queryStatistics(result, token, _this.createFilter(tuple), Measure2.Pixel.Mean, low, high, granularity);
			return result;
		}
		
		public virtual double pixelMean(DataSet image, DataSet shape, int low, int high, int granularity)
		{
			return this.pixelMean(image, shape, low, high, granularity, null).value();
		}
		
		/// <summary>
		/// The same flow as pixelMinimum with the Mode selector; the value is divided by the image
		/// scale.
		/// </summary>
		public virtual DoubleResult pixelMode(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.Mode);
			return result;
		}
		
		public virtual double pixelMode(DataSet image, DataSet shape)
		{
			return this.pixelMode(image, shape, null).value();
		}
		
		public virtual DoubleResult pixelMode(DataSet image, DataSet shape, int low, int high, int granularity, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.queryStatistics(result, token, _this.createFilter(tuple), Measure2.Pixel.Mode, low, high, granularity);
			return result;
		}
		
		public virtual double pixelMode(DataSet image, DataSet shape, int low, int high, int granularity)
		{
			return this.pixelMode(image, shape, low, high, granularity, null).value();
		}
		
		/// <summary>
		/// The same flow as pixelMinimum with the Median selector; the value is divided by the
		/// image scale.
		/// </summary>
		public virtual DoubleResult pixelMedian(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.Median);
			return result;
		}
		
		public virtual double pixelMedian(DataSet image, DataSet shape)
		{
			return this.pixelMedian(image, shape, null).value();
		}
		
		public virtual DoubleResult pixelMedian(DataSet image, DataSet shape, int low, int high, int granularity, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.queryStatistics(result, token, _this.createFilter(tuple), Measure2.Pixel.Median, low, high, granularity);
			return result;
		}
		
		public virtual double pixelMedian(DataSet image, DataSet shape, int low, int high, int granularity)
		{
			return this.pixelMedian(image, shape, low, high, granularity, null).value();
		}
		
		/// <summary>
		/// The same flow as pixelMinimum with the StandardDeviation selector; the result is divided
		/// by the image scale like the other pixel statistics.
		/// </summary>
		public virtual DoubleResult pixelStandardDeviation(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.StandardDeviation);
			return result;
		}
		
		public virtual double pixelStandardDeviation(DataSet image, DataSet shape)
		{
			return this.pixelStandardDeviation(image, shape, null).value();
		}
		
		public virtual DoubleResult pixelStandardDeviation(DataSet image, DataSet shape, int low, int high, int granularity, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.queryStatistics(result, token, _this.createFilter(tuple), Measure2.Pixel.StandardDeviation, low, high, granularity);
			return result;
		}
		
		public virtual double pixelStandardDeviation(DataSet image, DataSet shape, int low, int high, int granularity)
		{
			return this.pixelStandardDeviation(image, shape, low, high, granularity, null).value();
		}
		
		/// <summary>
		/// Shape-only query: bind gets a null image, so the tuple has no raster and the
		/// DoubleResult keeps scale 1.0. A null shape makes the Measure2Tuple constructor throw
		/// "nothing to measure!".
		/// </summary>
		public virtual DoubleResult perimeter(DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(null, shape);
			DoubleResult result = new DoubleResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Shape.Perimeter);
			return result;
		}
		
		public virtual double perimeter(DataSet shape)
		{
			return this.perimeter(shape, null).value();
		}
		
		/// <summary>
		/// Shape-only like perimeter, so the area is returned unscaled.
		/// </summary>
		public virtual DoubleResult area(DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(null, shape);
			DoubleResult result = new DoubleResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Shape.Area);
			return result;
		}
		
		public virtual double area(DataSet shape)
		{
			return this.area(shape, null).value();
		}
		
		/// <summary>
		/// Shape-only. The VectorResult gives either a Vector from value() or an array of x, y and
		/// z from toArray(), which the blocking overload uses.
		/// </summary>
		public virtual VectorResult center(DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(null, shape);
			VectorResult result = new VectorResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Shape.Center);
			return result;
		}
		
		public virtual double[] center(DataSet shape)
		{
			return this.center(shape, null).toArray();
		}
		
		public virtual VectorResult centroid(DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(null, shape);
			VectorResult result = new VectorResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Shape.Centroid);
			return result;
		}
		
		public virtual double[] centroid(DataSet shape)
		{
			return this.centroid(shape, null).toArray();
		}
		
		/// <summary>
		/// Shape-only; value() returns the Extents object taken from the reply.
		/// </summary>
		public virtual ExtentsResult extents(DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(null, shape);
			ExtentsResult result = new ExtentsResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Shape.Extents);
			return result;
		}
		
		public virtual Extents extents(DataSet shape)
		{
			return this.extents(shape, null).value();
		}
		
		/// <summary>
		/// Shape-only, unscaled DoubleResult with the Length selector.
		/// </summary>
		public virtual DoubleResult length(DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(null, shape);
			DoubleResult result = new DoubleResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Shape.Length);
			return result;
		}
		
		public virtual double length(DataSet shape)
		{
			return this.length(shape, null).value();
		}
		
		/// <summary>
		/// If the reply's profile is a float array, value() turns it into an int array, dividing by
		/// the reply's scalar; any other profile is returned as it is.
		/// </summary>
		public virtual ProfileResult pixelProfile(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			ProfileResult result = new ProfileResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.Profile);
			return result;
		}
		
		public virtual System.Object pixelProfile(DataSet image, DataSet shape)
		{
			return this.pixelProfile(image, shape, null).value();
		}
		
		/// <summary>
		/// The thickness is passed to queryProfile with interpolation fixed to Replicate; this
		/// overload cannot choose another interpolation.
		/// </summary>
		public virtual ProfileResult pixelProfile(DataSet image, DataSet shape, float thickness, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			ProfileResult result = new ProfileResult(this, this);
			tuple.measure.queryProfile(result, token, _this.createFilter(tuple), thickness, Interpolation.Replicate);
			return result;
		}
		
		public virtual System.Object pixelProfile(DataSet image, DataSet shape, float thickness)
		{
			return this.pixelProfile(image, shape, thickness, null).value();
		}
		
		/// <summary>
		/// Shape-only, unscaled DoubleResult with the Angle selector.
		/// </summary>
		public virtual DoubleResult angle(DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(null, shape);
			DoubleResult result = new DoubleResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Shape.Angle);
			return result;
		}
		
		public virtual double angle(DataSet shape)
		{
			return this.angle(shape, null).value();
		}
		
		/// <summary>
		/// The shape is checked before bind, so a null shape throws ArgumentException without
		/// creating or pruning any cache entry.
		/// </summary>
		public virtual DoubleResult pixelValue(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			if (shape == null)
				throw new System.ArgumentException("shape may not be null");
			Measure2Tuple tuple = _this.bind(image, shape);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.Value);
			return result;
		}
		
		public virtual double pixelValue(DataSet image, DataSet shape)
		{
			return this.pixelValue(image, shape, null).value();
		}
		
		/// <summary>
		/// The image is checked before bind for the same reason. No filter is used; the raster
		/// passed to queryValue is the one the tuple's own Measure2 instance received when the
		/// tuple was built.
		/// </summary>
		public virtual DoubleResult pixelValue(DataSet image, int row, int col, System.Object token)
		{
			Measurer _this = this;
			if (image == null)
				throw new System.ArgumentException("image cannot be null");
			Measure2Tuple tuple = _this.bind(image, null);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.queryValue(result, token, row, col, (Raster) tuple.measure.getRaster());
			return result;
		}
		
		public virtual double pixelValue(DataSet image, int row, int col)
		{
			return this.pixelValue(image, row, col, null).value();
		}
		
		/// <summary>
		/// The LocationResult is not scaled, so locations come back exactly as the reply gives
		/// them.
		/// </summary>
		public virtual LocationResult pixelMinimumLocation(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			LocationResult result = new LocationResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.Minima);
			return result;
		}
		
		public virtual Vector[] pixelMinimumLocation(DataSet image, DataSet shape)
		{
			return this.pixelMinimumLocation(image, shape, null).value();
		}
		
		/// <summary>
		/// queryLocations gets 0 as the value argument, and num_of_loc sets how many locations to
		/// ask for.
		/// </summary>
		public virtual LocationResult pixelMinimumLocation(DataSet image, DataSet shape, int num_of_loc, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			LocationResult result = new LocationResult(this, this);
			tuple.measure.queryLocations(result, token, _this.createFilter(tuple), Measure2.Pixel.Minima, 0, num_of_loc);
			return result;
		}
		
		public virtual Vector[] pixelMinimumLocation(DataSet image, DataSet shape, int num_of_loc)
		{
			return this.pixelMinimumLocation(image, shape, num_of_loc, null).value();
		}
		
		public virtual LocationResult pixelMaximumLocation(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			LocationResult result = new LocationResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.Maxima);
			return result;
		}
		
		public virtual Vector[] pixelMaximumLocation(DataSet image, DataSet shape)
		{
			return this.pixelMaximumLocation(image, shape, null).value();
		}
		
		public virtual LocationResult pixelMaximumLocation(DataSet image, DataSet shape, int num_of_loc, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			LocationResult result = new LocationResult(this, this);
			tuple.measure.queryLocations(result, token, _this.createFilter(tuple), Measure2.Pixel.Maxima, 0, num_of_loc);
			return result;
		}
		
		public virtual Vector[] pixelMaximumLocation(DataSet image, DataSet shape, int num_of_loc)
		{
			return this.pixelMaximumLocation(image, shape, num_of_loc, null).value();
		}
		
		/// <summary>
		/// Like the minimum and maximum location queries, but it passes the caller's loc_value
		/// together with the Location selector.
		/// </summary>
		public virtual LocationResult pixelLocation(DataSet image, DataSet shape, double loc_value, int num_of_loc, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			LocationResult result = new LocationResult(this, this);
			tuple.measure.queryLocations(result, token, _this.createFilter(tuple), Measure2.Pixel.Location, loc_value, num_of_loc);
			return result;
		}
		
		public virtual Vector[] pixelLocation(DataSet image, DataSet shape, double loc_value, int num_of_loc)
		{
			return this.pixelLocation(image, shape, loc_value, num_of_loc, null).value();
		}
		
		/// <summary>
		/// Uses both image and shape, unlike the shape-only centroid. The VectorResult is unscaled.
		/// </summary>
		public virtual VectorResult pixelCentroid(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			VectorResult result = new VectorResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.Centroid);
			return result;
		}
		
		public virtual double[] pixelCentroid(DataSet image, DataSet shape)
		{
			return this.pixelCentroid(image, shape, null).toArray();
		}
		
		/// <summary>
		/// Shape-only count with the Shape.Count selector. The IntegerResult keeps scale 1.0, so
		/// the region count is returned as received.
		/// </summary>
		public virtual IntegerResult numRegion(DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(null, shape);
			IntegerResult result = new IntegerResult(this, this);
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Shape.Count);
			return result;
		}
		
		public virtual int numRegion(DataSet shape)
		{
			return this.numRegion(shape, null).value();
		}
		
		/// <summary>
		/// Image only: bind gets a null shape, and the query gets an explicit null filter.
		/// </summary>
		public virtual DoubleResult pixelBiasedMean(DataSet image, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, null);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.query(result, token, null, Measure2.Pixel.BiasedMean);
			return result;
		}
		
		public virtual double pixelBiasedMean(DataSet image)
		{
			return this.pixelBiasedMean(image, null).value();
		}
		
		/// <summary>
		/// xDiv, yDiv and bias go unchanged to queryBiasedMean; only the result is divided by the
		/// image scale.
		/// </summary>
		public virtual DoubleResult pixelBiasedMean(DataSet image, int xDiv, int yDiv, double bias, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, null);
			DoubleResult result = new DoubleResult(this, this, _this.scale(image));
			tuple.measure.queryBiasedMean(result, token, xDiv, yDiv, bias);
			return result;
		}
		
		public virtual double pixelBiasedMean(DataSet image, int xDiv, int yDiv, double bias)
		{
			return this.pixelBiasedMean(image, xDiv, yDiv, bias, null).value();
		}
		
		/// <summary>
		/// Default binning gives one bin per possible raw pixel value. For example, an unsigned
		/// 8-bit image gives 256 bins starting at 0, width 1. A signed 8-bit image starts at -128.
		/// With scale 2, pixstart becomes -256 and granularity 2, and Histogram later divides both
		/// back to -128 and 1. The image must be non-null, because getNumBins and getPixelOffset
		/// read from it.
		/// </summary>
		public virtual HistogramResult pixelHistogramData(DataSet image, DataSet shape, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			double scale = _this.scale(image);
			HistogramResult result = new HistogramResult(this, this, image, shape, scale);
			double granularity = scale;
			int num_bins = getNumBins(tuple.image());
			double pixstart = _this.getPixelOffset(tuple.image()) * scale;
			tuple.measure.query(result, token, _this.createFilter(tuple), Measure2.Pixel.Histogram, num_bins, pixstart, granularity);
			return result;
		}
		
		public virtual Histogram pixelHistogramData(DataSet image, DataSet shape)
		{
			return this.pixelHistogramData(image, shape, null).value();
		}
		
		/// <summary>
		/// pixstart and pixinterval are in unscaled pixel units and are multiplied by the scale
		/// before the query. Histogram divides the reply's start and interval by the same scale.
		/// </summary>
		public virtual HistogramResult pixelHistogramData(DataSet image, DataSet shape, int num_bins, double pixstart, double pixinterval, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			double scale = _this.scale(image);
			HistogramResult result = new HistogramResult(this, this, image, shape, scale);
			tuple.measure.queryHistogram(result, token, _this.createFilter(tuple), num_bins, pixstart * scale, pixinterval * scale);
			return result;
		}
		
		public virtual Histogram pixelHistogramData(DataSet image, DataSet shape, int num_bins, double pixstart, double pixinterval)
		{
			return this.pixelHistogramData(image, shape, num_bins, pixstart, pixinterval, null).value();
		}
		
		/// <summary>
		/// Chosen over the double overload when the caller passes int arguments. The ints are
		/// multiplied by the scale, giving doubles for queryHistogram.
		/// </summary>
		public virtual HistogramResult pixelHistogramData(DataSet image, DataSet shape, int num_bins, int binstart, int binwidth, System.Object token)
		{
			Measurer _this = this;
			Measure2Tuple tuple = _this.bind(image, shape);
			double scale = _this.scale(image);
			HistogramResult result = new HistogramResult(this, this, image, shape, scale);
			tuple.measure.queryHistogram(result, token, _this.createFilter(tuple), num_bins, binstart * scale, binwidth * scale);
			return result;
		}
		
		public virtual Histogram pixelHistogramData(DataSet image, DataSet shape, int num_bins, int binstart, int binwidth)
		{
			return this.pixelHistogramData(image, shape, num_bins, binstart, binwidth, null).value();
		}
		
		/// <summary>
		/// Returns only the bin counts of the default-binned histogram, dropping Minimum and Step.
		/// </summary>
		[Obsolete]
		public virtual int[] pixelHistogram(DataSet image, DataSet shape)
		{
			return this.pixelHistogramData(image, shape).Bins;
		}
		
		[Obsolete]
		public virtual int[] pixelHistogram(DataSet image, DataSet shape, int num_his, double pixstart, double pixinterval)
		{
			return this.pixelHistogramData(image, shape, num_his, pixstart, pixinterval).Bins;
		}
		
		[Obsolete]
		public virtual int[] pixelHistogram(DataSet image, DataSet shape, int num_bins, int binstart, int binwidth)
		{
			return this.pixelHistogramData(image, shape, num_bins, binstart, binwidth).Bins;
		}
		
		/// <summary>
		/// Reads the bit count with a default of 8, then lets the bytes-per-pixel key override it,
		/// using that bit count as its default. The result is 2 to that power: with neither key set
		/// it is 1 &lt;&lt; 8 = 256.
		/// </summary>
		public virtual int getNumBins(DataSet image)
		{
			int nbits = image.getIntAt(IMAGING_HISTOGRAM_NBITS, 0, 8);
			nbits = image.getIntAt(IMAGING_HISTOGRAM_BYTE_PER_PIXEL, 0, nbits);
			return 1 << nbits;
		}
		
		/// <summary>
		/// Unsigned images start their bins at 0. For signed images, shift binds more loosely than
		/// subtraction, so the offset is -(1 &lt;&lt; (nbits - 1)): -128 for 8 bits, -32768 for 16.
		/// This centres the bin range on zero.
		/// </summary>
		public virtual double getPixelOffset(DataSet image)
		{
			bool isSigned = image.getIntAt(IMAGING_HISTOGRAM_PIXEL_SIGNED, 0, 0) != 0;
			double offset;
			if (!isSigned)
			{
				offset = 0;
			}
			else
			{
				int nbits = image.getIntAt(IMAGING_HISTOGRAM_NBITS, 0, 8);
				nbits = image.getIntAt(IMAGING_HISTOGRAM_BYTE_PER_PIXEL, 0, nbits);
				offset = - (1 << nbits - 1);
			}
			return offset;
		}
		
		/// <summary>Encapsulation of a Measure2 instance and DataSet's </summary>
		private class Measure2Tuple
		{
			/// <summary>
			/// Null either when no shape was given or when the weakly held shape has been
			/// collected. bind uses that difference, together with weakShape, to prune entries.
			/// </summary>
			internal DataSet shape()
			{
				return weakShape == null?null:(DataSet) weakShape.Target;
			}
			internal DataSet image()
			{
				return weakImage == null?null:(DataSet) weakImage.Target;
			}
			
			/// <summary> Create a Measure2 tuple object.</summary>
			/// <param name="image">image must be bound in toolkit context </param>
			/// <param name="shape">shape must be bound in toolkit context </param>
			/// <param name="context">the ContextAspectFactory
			/// </param>
			/// <exception cref="System.InvalidOperationException"> if both image and shape are null,
			/// or if shape is not bound in toolkit context
			/// </exception>
			internal Measure2Tuple(DataSet image, DataSet shape, ContextAspectFactory context)
			{
				// At least one of image and shape is required; bind lets this exception reach the
				// caller.
				if (image == null && shape == null)
					throw new System.InvalidOperationException("nothing to measure!");
				
				// Weak references let a cached tuple exist without keeping its image or shape
				// alive.
				if (image != null)
					weakImage = new System.WeakReference(image);
				if (shape != null)
					weakShape = new System.WeakReference(shape);
				
				// Create
				measure = Measure2.newInstance((ImagingConnection) context.get("#Toolkit"));
				
				// Set IMAGING RASTER from DataSet
				if (image != null)
				{
					// Binding the image through the context gives the aspect from which the raster
					// is read under the raster key.
					ImagingAspect imagingAspect = (ImagingAspect) context.bind(image);
					measure.setRaster((lornevia.toolkit.imaging.Topology.RasterExporter) imagingAspect.get(IMAGING_RASTER));
				}
				
				// Set IMAGING GEOMETRY from DataSet
				if (this.shape() != null)
				{
					// The geometry is set only when the bound aspect is Measurable. If no geometry
					// results, the constructor throws, so bind never caches a tuple without a
					// usable shape.
					ImagingAspect tmp = (ImagingAspect) context.bind(shape);
					if (tmp is Measurable)
						measure.setShape((lornevia.toolkit.imaging.Topology.GeometryExporter) ((Measurable) tmp).getGeometry());
					if (measure.getShape() == null)
					{
						throw new System.InvalidOperationException("[" + this.shape().ToString() + "] unbound in toolkit context.");
					}
				}
			}
			
			public override System.String ToString()
			{
				System.String but;
				if (measure != null)
					but = measure.ToString();
				else
					but = " is null";
				// Diagnostic text listing the Measure2 instance, then the shape and image as XML,
				// or " is null" for any that is absent or collected.
				return new System.Text.StringBuilder().Append("\n" + "Meas : ").Append(but).Append("\n shape: ").Append((shape() != null?shape().toXmlString():" is null")).Append("\n image: ").Append((image() != null?image().toXmlString():" is null")).Append("\n").ToString();
			}
			
			/// <summary> Check whether its the corresponding Measure2 instance.</summary>
			/// <param name="image">image must be bound in toolkit context
			/// </param>
			/// <param name="shape">shape must be bound in toolkit context
			/// </param>
			public virtual bool match(DataSet image, DataSet shape)
			{
				// Compares the live targets with ==, so a null argument matches only a tuple with
				// no object on that side, or one whose object was collected.
				return this.image() == image && this.shape() == shape;
			}
			
			public virtual Measure2 measure2()
			{
				return measure;
			}
			
			/// <summary>
			/// These stay null when the matching argument was null. That lets bind tell a side that
			/// was never given from one that has been collected.
			/// </summary>
			internal System.WeakReference weakImage;
			internal System.WeakReference weakShape;
			/// <summary>Encapsulated Measure2 instance. </summary>
			internal Measure2 measure;
		}
		
		/// <summary>
		/// Base for typed results. sync waits on the owning Measurer's connection with its current
		/// settings, and subclasses read their own reply type from the reply's specific field.
		/// </summary>
		public class Result : AsyncReply
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private Measurer measurer;
			public Result(Measurer enclInstance, System.Object source) : base(source)
			{
                this.measurer = enclInstance;
                if (this.measurer == null)
                    measurer.GetType();
			}
			
			private Measure2.Reply inner()
			{
				return (Measure2.Reply) state();
			}
			
			/// <summary>
			/// Both Okay and ShapeBounded count as valid replies. This reads the reply directly, so
			/// sync checks for a missing reply before calling it.
			/// </summary>
			public virtual bool isValid()
			{
				Result _this = this;
				Measure2.Reply reply = _this.inner();
				return reply.status == Measure2.Reply.Status.Okay || reply.status == Measure2.Reply.Status.ShapeBounded;
			}
			
			public virtual System.String status()
			{
				Result _this = this;
				return new System.Text.StringBuilder().Append(_this.inner().status).ToString();
			}
			
			/// <summary>
			/// Each call waits on the connection again with the Measurer's current wait and
			/// blocking values. It throws InvalidOperationException with "no reply" or with the
			/// status text, so every value() and a completed ToString() can throw.
			/// </summary>
			internal Measure2.Reply sync()
			{
				Result _this = this;
				measurer.connection().wait(this, measurer.wait, measurer.blocking);
				if (_this.inner() == null)
					throw new System.InvalidOperationException("no reply");
				if (!isValid())
					throw new System.InvalidOperationException(status());
				return _this.inner();
			}
			
			/// <summary>
			/// Default text for subclasses that do not override it, such as ProfileResult; the
			/// others append their value().
			/// </summary>
			internal virtual System.Text.StringBuilder append(System.Text.StringBuilder sb)
			{
				return sb.Append(" ...");
			}
			
			/// <summary>
			/// A pending result is shown without waiting. A completed one that is valid calls sync,
			/// and so value() in subclasses, to build "type: value".
			/// </summary>
			public override System.String ToString()
			{
				System.String text;
				if (!isCompleted())
					text = "-- pending --";
				else if (!isValid())
					text = new System.Text.StringBuilder().Append("-- invalid [").Append(status()).Append("] --").ToString();
				else
					text = append(new System.Text.StringBuilder().Append(sync().type).Append(": ")).ToString();
				return text;
			}
			
			/// <summary>
			/// Returns the token carried in the reply, which is the same object the caller passed
			/// to the query method.
			/// </summary>
			public virtual System.Object Token
			{
				get
				{
					Result _this = this;
					return _this.inner().token;
				}
				
			}
		}
		
		/// <summary>
		/// Measurer builds this only with the default scale of 1.0. value() divides the count by
		/// scale and casts to int, truncating: a count of 10 with scale 4 would give 2.
		/// </summary>
		public class IntegerResult : Result
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Measurer measurer;
			public IntegerResult(Measurer enclInstance, System.Object source) : base(enclInstance, source)
			{
                this.measurer = enclInstance;
                if (this.measurer == null)
                    measurer.GetType();
				scale = 1.0;
			}
			public IntegerResult(Measurer enclInstance, System.Object source, double scale) : this(enclInstance, source)
			{
                this.measurer = enclInstance;
                if (this.measurer == null)
                    measurer.GetType();
				this.scale = scale;
			}
			public virtual int value()
			{
				Measure2.Reply.CountReply c = (Measure2.Reply.CountReply) sync().specific;
				return (int) (c.value / scale);
			}
			
			/// <summary>Not specific scale available with measurement value. <br>Default value of 1.0. </summary>
			public double scale;
			internal override System.Text.StringBuilder append(System.Text.StringBuilder sb)
			{
				return sb.Append(value());
			}
		}
		
		/// <summary>
		/// value() divides the reply's statistic by scale: a raw 10.0 with scale 2.0 gives 5.0.
		/// Shape-only queries keep the default of 1.0.
		/// </summary>
		public class DoubleResult : Result
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Measurer measurer;
			public DoubleResult(Measurer enclInstance, System.Object source) : base(enclInstance, source)
			{
                this.measurer = enclInstance;
                if (this.measurer == null)
                    measurer.GetType();
				scale = 1.0;
			}
			public DoubleResult(Measurer enclInstance, System.Object source, double scale) : this(enclInstance, source)
			{
                this.measurer = enclInstance;
                if (this.measurer == null)
                    measurer.GetType();
				this.scale = scale;
			}
			
			public virtual double value()
			{
				Measure2.Reply.StatisticReply c = (Measure2.Reply.StatisticReply) sync().specific;
				return c.value / scale;
			}
			
			/// <summary>Not specific scale available with measurement value. <br>Default value of 1.0. </summary>
			public double scale;
			internal override System.Text.StringBuilder append(System.Text.StringBuilder sb)
			{
				return sb.Append(value());
			}
		}
		
		/// <summary>
		/// value() and toArray() each call sync; toArray() copies x, y and z into a new
		/// three-element array.
		/// </summary>
		public class VectorResult : Result
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Measurer measurer;
			public VectorResult(Measurer enclInstance, System.Object source) : base(enclInstance, source)
			{
                this.measurer = enclInstance;
                if (this.measurer == null)
                    measurer.GetType();
			}
			
			public virtual Vector value()
			{
				Measure2.Reply.CoordinateReply c = (Measure2.Reply.CoordinateReply) sync().specific;
				return new Vector(c.coordinate.x, c.coordinate.y, c.coordinate.z);
			}
			
			public virtual double[] toArray()
			{
				Measure2.Reply.CoordinateReply c = (Measure2.Reply.CoordinateReply) sync().specific;
				double[] coordinates = new double[3];
				coordinates[0] = c.coordinate.x;
				coordinates[1] = c.coordinate.y;
				coordinates[2] = c.coordinate.z;
				return coordinates;
			}
			
			
			internal override System.Text.StringBuilder append(System.Text.StringBuilder sb)
			{
				return sb.Append(value());
			}
		}
		
		/// <summary>
		/// value() returns the reply's point array itself, without copying or scaling it.
		/// </summary>
		public class LocationResult : Result
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Measurer measurer;
			public LocationResult(Measurer enclInstance, System.Object source) : base(enclInstance, source)
			{
                this.measurer = enclInstance;
                if (this.measurer == null)
                    measurer.GetType();
			}
			
			public virtual lornevia.toolkit.utility.Vector[] value()
			{
				Measure2.Reply.LocationReply c = (Measure2.Reply.LocationReply) sync().specific;
				return c.point;
			}
			
			internal override System.Text.StringBuilder append(System.Text.StringBuilder sb)
			{
				return sb.Append(value());
			}
		}
		
		/// <summary>
		/// value() returns the Extents object from the reply, unscaled.
		/// </summary>
		public class ExtentsResult : Result
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Measurer measurer;
			public ExtentsResult(Measurer enclInstance, System.Object source) : base(enclInstance, source)
			{
                this.measurer = enclInstance;
                if (this.measurer == null)
                    measurer.GetType();
			}
			
			public virtual Extents value()
			{
				Measure2.Reply.ExtentsReply c = (Measure2.Reply.ExtentsReply) sync().specific;
				return c.extents;
			}

			internal override System.Text.StringBuilder append(System.Text.StringBuilder sb)
			{
				return sb.Append(value());
			}
		}
		
		public class ProfileResult : Result
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Measurer measurer;
			public ProfileResult(Measurer enclInstance, System.Object source) : base(enclInstance, source)
			{
                this.measurer = enclInstance;
                if (this.measurer == null)
                    measurer.GetType();
			}
			/// <summary>
			/// A float profile is divided by the reply's scalar and cast to int, truncating toward
			/// zero: 7.5 with scalar 2 gives 3. Any other profile type is returned as the reply
			/// holds it.
			/// </summary>
			public virtual System.Object value()
			{
				Measure2.Reply.ProfileReply c = (Measure2.Reply.ProfileReply) sync().specific;
				System.Object val;
				
				// Check whether Profile is Float Array.
				if (c.profile is float[])
				{
					float[] fval = (float[]) c.profile;
                    int[] ival = new int[fval.Length];

					for (int i = 0; i < ival.Length; i++)
						ival[i] = (int) (fval[i] / c.scalar);
					
					val = ival;
				}
				else
					val = c.profile;
				
				return val;
			}
		}
		
		/// <summary>
		/// Derives from Measure2.AsyncReply rather than Result, so it has its own sync. It also
		/// keeps the image, shape and scale needed to build and unscale the Histogram.
		/// </summary>
		public class HistogramResult : Measure2.AsyncReply
		{
			internal Histogram histogram;
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Measurer measurer;
			private readonly DataSet image;

            private readonly DataSet shape;

            private readonly double scale;

		    public HistogramResult(Measurer enclInstance, System.Object source, DataSet image, DataSet shape, double scale) : base(source)
			{
                this.measurer = enclInstance;
                if (this.measurer == null)
                    measurer.GetType();
				histogram = null;
				this.image = image;
				this.shape = shape;
				this.scale = scale;
			}
			/// <summary>
			/// Same checks as Result.sync, using inner() and isValid() from the base class; the
			/// status text becomes the exception message.
			/// </summary>
			internal Measure2.Reply sync()
			{
				HistogramResult _this = this;
				measurer.connection().wait(this, measurer.wait, measurer.blocking);
				if (_this.inner() == null)
					throw new System.InvalidOperationException("no reply");
				if (!isValid())
					throw new System.InvalidOperationException(new System.Text.StringBuilder().Append(_this.inner().status).ToString());
				return _this.inner();
			}
			/// <summary>
			/// The Histogram is built on the first call and cached. Later calls return the same
			/// object without waiting again, unlike the other result types.
			/// </summary>
			public virtual Histogram value()
			{
				HistogramResult _this = this;
				if (_this.histogram == null)
				{
					Measure2.Reply.HistogramReply reply = (Measure2.Reply.HistogramReply) sync().specific;
					_this.histogram = new Histogram(_this.image, _this.shape, scale, reply);
				}
				return _this.histogram;
			}
		}
		
		/// <summary>
		/// Holds bin counts and bin bounds in unscaled pixel units, together with the image and
		/// shape it was computed for.
		/// </summary>
		public class Histogram
		{
            private readonly DataSet image;

            private readonly DataSet shape;
			/// <summary>
			/// Dividing by scale undoes the multiplication done before the query. For example, a
			/// reply start of -256 and interval 2 with scale 2 gives Minimum -128 and Step 1. The
			/// bins array is the reply's own array.
			/// </summary>
			internal Histogram(DataSet image, DataSet shape, double scale, Measure2.Reply.HistogramReply reply)
			{
				this.image = image;
				this.shape = shape;
				bins = reply.hists;
				minimum = reply.pixStart / scale;
				step = reply.pixInterval / scale;
			}

			/// <summary>The pixel count values for each bin <p>  
			/// Size of returned array is num_bins.
			/// </summary>
			public virtual int[] Bins
			{
				get
				{
					return bins;
				}
			}
			/// <summary>The left edge of bin 0.  Left edge of last bin = Minimum + (num_Bins-1)*Step</summary>
			public virtual double Minimum
			{
				get
				{
					return minimum;
				}
			}
			/// <summary>The interval of each bin</summary>
			public virtual double Step
			{
				get
				{
					return step;
				}
			}
			/// <summary>The left edge of last bin = Minimum + (num_Bins-1)*Step</summary>
			public virtual double Maximum
			{
				// For example, 256 bins with Minimum -128 and Step 1 gives 127. This is the left
				// edge of the last bin, not the upper limit of the data range.
				get
				{
					return minimum + (bins.Length - 1) * step;
				}
			}
			/// <summary>The object whose histogram is computed </summary>
			public virtual DataSet Image
			{
				get
				{
					return image;
				}
			}
			/// <summary>The 2D shape in which the histogram is computed </summary>
			public virtual DataSet Shape
			{
				get
				{
					return shape;
				}
			}
			/// <summary>The pixel count values for each bin</summary>
			private readonly int[] bins;
			
			private readonly double minimum;
			
			private readonly double step;
		}
	}
}
