/*
 * Computes image measurements for a drawn graphic and for single pixels on background threads, and
 * sends the results back through the imaging context's postmaster. Measure takes a graphic and its
 * metric list in update and queues a Worker on a thread pool, asking the pool to cancel the
 * previous worker. The Worker starts Measurer requests, polls until they finish, measures again on
 * bad-raster replies, builds a padded text line and posts it to the text data set unless a newer
 * worker has already written there. MeasurePixelValue keeps one long-lived daemon thread fed
 * through a one-slot Dispatcher: request updates the shared Job and submits it, the thread
 * measures that pixel, and an Updater passes the value or error message to the listener through
 * the postmaster.
 */
using System;
using lornevia.data.model;
using com.ms.vjsharp.lang;
using lornevia.imaging;
using lornevia.toolkit.utility;
using lornevia.core;
using java.lang;
using lornevia.toolkit;
using lornevia.util;
using lornevia.application.core.utilities;
using lornevia.application.core.interfaces;
using lornevia.application.core.exceptions;

namespace lornevia.application.imaging.utilities
{

	/// <summary>
	/// Class for encapsulating measurements needed by the 
	/// MeasureTool and derivatives.
	/// </summary>
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/Context;")]
	public partial class Measure
		: lornevia.data.model.Context
	{
		/// <summary>
		/// Shared by every Measure and by its Worker, which logs through it when it is created and
		/// initialised.
		/// </summary>
		private static lornevia.application.core.interfaces.Logger logger;
		/// <summary>
		/// One-element array that getLrmInstance fills lazily; the array object is also the lock
		/// for that first fill.
		/// </summary>
		private static lornevia.util.LocaleResourceManager[] lrm;
		private static java.lang.Class klass;
		/// <summary>
		/// Together with klass, names the resource bundle that getStringResource reads keys from.
		/// </summary>
		private static string fileBase;

		static Measure()
		{
			logger = Log.getLogger(typeof(Measure));
			lrm = new LocaleResourceManager[1];
			klass = typeof(Measure);
			fileBase = "messages.Messages";
		}
		/// <summary>
		/// Counts constructed Measure objects across all instances; each constructor adds one and
		/// keeps the new total as its measureObjectNumber.
		/// </summary>
		private static int objectCount;

		[com.ms.vjsharp.cor.JavaFlags(52)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public sealed class Metric
		{
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public Metric(Measure measure)
			{
				if (measure == null) ObjectImpl.getClass(measure);
				this.measure = measure;
			}

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private lornevia.application.imaging.utilities.Measure measure;
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const System.String Angle = "ANGLE";
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const System.String Area = "AREA";
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const System.String Count = "COUNT";
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const System.String Extents = "EXTENTS";
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const System.String Length = "LENGTH";
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const System.String Max = "MAX";
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const System.String Mean = "MEAN";
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const System.String Median = "MEDIAN";
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const System.String Min = "MIN";
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const System.String Mode = "MODE";
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const System.String Perimeter = "PERIMETER";
			[com.ms.vjsharp.cor.JavaFlags(24)]
			public const System.String PixelValue = "PIXELVALUE";

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
        /// <summary>
        /// Bound from "#ImagingContext" in the constructor and used as the key for every
        /// aspects(...) lookup on the data sets.
        /// </summary>
        private readonly lornevia.core.ContextAspectFactory contextAspect;
        private readonly lornevia.toolkit.Postmaster postmaster;
		/// <summary>
		/// Replaced by each update call. Workers read this field, not a copy, so a retry or a late
		/// run sees the array stored by the most recent update.
		/// </summary>
		private string[] metrics;
		private int measureObjectNumber;
		/// <summary>
		/// Incremented once per queued worker and passed to it as its sequence, so a larger number
		/// always means a later request.
		/// </summary>
		private int serial;
		/// <summary>
		/// Created once per Measure; update queues every worker here.
		/// </summary>
		private readonly lornevia.util.SyncThreadPool pool = new lornevia.util.SyncThreadPool();
		private lornevia.imaging.Measurer measurer = null;
		/// <summary>
		/// current is the worker just queued; last is kept only so the next update can ask the pool
		/// to cancel it.
		/// </summary>
		private Worker current;
		private Worker last;
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public java.util.HashMap point2inset = new java.util.HashMap();

		/// <summary>
		/// Double-checked locking: the unlocked test skips the lock once the manager is bound, and
		/// the second test inside the lock keeps two racing first callers from binding it twice.
		/// </summary>
		private static LocaleResourceManager getLrmInstance()
		{
				if (lrm[0] == null)
				{
					object sync;
					sync = lrm;
					System.Threading.Monitor.Enter(sync);
					try 
					{
						if (lrm[0] == null)
						{
							LocaleResourceManager ret = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
							lrm[0]= ret;
						}
					}
					finally
					{
						System.Threading.Monitor.Exit(sync);
					}
				}
				return lrm[0];
		}

		/// <summary>
		/// Looks up key in the bundle named by klass and fileBase, binding the locale manager on
		/// first use.
		/// </summary>
		private static System.String getStringResource(System.String key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		/// <summary>
		/// Fails with IllegalStateException when the imaging context or its postmaster cannot be
		/// found, so a built Measure always has both.
		/// </summary>
		public Measure()
		{
            contextAspect = (lornevia.core.ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
            if (contextAspect == null)
            {
                throw new IllegalStateException("invalid context aspect");
            }

            postmaster = (lornevia.toolkit.Postmaster)contextAspect.get("#Postmaster");
            if (postmaster == null)
            {
                throw new IllegalStateException("invalid postmaster");
            }

			// Static counter first, then this instance's copy: the third Measure constructed gets
			// measureObjectNumber 3.
			measureObjectNumber = 
				objectCount = objectCount + 1;
			serial = 0;
			// Each Measure owns one Measurer, and all of its workers share it.
			measurer = new lornevia.imaging.Measurer();
		}

		/// <summary>
		/// Decides the metric list, then starts an asynchronous measurement unless the list is
		/// empty. Results reach outputText later, through the postmaster; nothing is returned.
		/// </summary>
		public virtual void update(DataSet image, DataSet presentation, DataSet graphic, DataSet outputText, Vector location, string[] metricsToApply, int unitColWidth, string units, double scaleValue, int [] measColumns) 
		{
			Measure outer = this;

			// Read on the caller's thread and handed to the worker as a fixed value.
			bool secondLine = outputText.aspects(contextAspect).contains((int)lornevia.data.DataModelAspectListModel.Graphic.Substitution);
			// Metrics come from the graphic's style and metrics aspect only when a graphic is
			// given and no explicit list is passed; otherwise the passed list is used as it
			// stands.
			if(graphic != null && metricsToApply == null)
			{
				outer.updateMetrics(graphic);
			}
			else
			{
				metrics = metricsToApply;
			}

			// An empty list ends the call before serial moves on or a worker is queued, so the
			// text stays as it was.
			if(metrics.Length == 0)
			{
				return;
			}

			// The serial is raised before the worker is built, so the worker gets a number higher
			// than every earlier one, which isStale relies on.
			serial++;
			current = new Worker(this, serial, image, presentation, graphic, outputText, location, secondLine, unitColWidth, units, scaleValue, measColumns);

			// The previous worker is asked to cancel before the new one is queued; if it is
			// already running, isStale still stops its output from replacing the newer one.
			if(last != null)
			{
				pool.cancelWorkItem(last);
			}
			last = current;
			pool.queueWorkItem(current);
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		private class Worker
			: java.lang.Runnable
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private lornevia.application.imaging.utilities.Measure measure;
			/// <summary>
			/// PACE is the polling step in milliseconds and FAILSAFE the total wait, so run polls
			/// at most 50 times (about one second).
			/// </summary>
			private const int PACE = 20;
			private const int FAILSAFE = 1000;
			private const bool BLOCK_UI = false;
			/// <summary>
			/// Limit compared against retries in retry, which allows at most eleven
			/// re-measurements.
			/// </summary>
			private const int NRETRIES = 10;
			/// <summary>
			/// One slot per metric. Unknown metrics leave null, and in pixel-value mode only slot 0
			/// is set; completed and run skip null slots.
			/// </summary>
			private lornevia.imaging.Measurer.Result[] results;
			/// <summary>
			/// The serial this worker was created with; init keeps it across retries, so a retried
			/// worker keeps its place in isStale.
			/// </summary>
			private int sequence;
			private int retries;

			public readonly lornevia.data.model.DataSet image;
			public readonly lornevia.data.model.DataSet frame;
			public readonly lornevia.data.model.DataSet ps;
			public readonly lornevia.data.model.DataSet graphic;
			public readonly lornevia.data.model.DataSet measurementText;
			/// <summary>
			/// Prefix of the output line taken from the text data set's InOutText aspect, or ""
			/// when that aspect is absent.
			/// </summary>
			public readonly string text;
			public readonly int unitColWidth;
			public readonly string units;
			public readonly double scaleValue;
			public readonly int[] measColumns;
			public readonly lornevia.toolkit.utility.Vector location;
			public readonly bool secondLine;

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

			public Worker(Measure measure, int serial, lornevia.data.model.DataSet image, lornevia.data.model.DataSet presentation, lornevia.data.model.DataSet graphic, lornevia.data.model.DataSet measurementText, lornevia.toolkit.utility.Vector location, bool secondLine, int unitColWidth, string units, double scaleValue, int [] measColumns) 
			{
				if (measure == null) ObjectImpl.getClass(measure);
				this.measure = measure;
				logger.debug("Instantiate Worker, serial number = " + StringImpl.valueOf(serial));
				this.measurementText = measurementText;
				// Takes the existing in/out text, so the measurements are appended after it rather
				// than replacing it.
				this.text = (!measurementText.aspects(measure.contextAspect).contains((int)lornevia.data.DataModelAspectListModel.Graphic.InOutText)) ? "" : ((System.String)measurementText.aspects(measure.contextAspect).get((int)lornevia.data.DataModelAspectListModel.Graphic.InOutText));
				this.image = image;
				this.ps = presentation;
				this.graphic = graphic;
				this.location = location;
				this.unitColWidth = unitColWidth;
				this.units = units;
				this.scaleValue = scaleValue;
				this.measColumns = measColumns;
				this.secondLine = secondLine;
				// When the graphic carries a Frame data set, the pixel statistics in init are
				// measured on that frame instead of the image.
				if(graphic.aspects(measure.contextAspect).contains((int)lornevia.data.DataModelAspectListModel.Graphic.Frame))
				{
					this.frame = (lornevia.data.model.DataSet)graphic.aspects(measure.contextAspect).get((int)lornevia.data.DataModelAspectListModel.Graphic.Frame);
				}
				else
				{
					this.frame = null;
				}

				// Reset only here; later init calls from run leave it alone, so the count covers
				// the whole life of this worker.
				retries = 0;

				// Starts the Measurer requests during construction, on update's thread, before the
				// pool runs this worker.
				this.init(serial);
			}

			/// <summary>
			/// Resizes results to the current metric list and fills it with pending Measurer
			/// results.
			/// </summary>
			private void init(int serial)
			{
				logger.debug("Init Worker, serial number = " + StringImpl.valueOf(serial));
				sequence = serial;

				results = new lornevia.imaging.Measurer.Result[measure.metrics.Length];
				for(int i=0; i<measure.metrics.Length; i++)
				{
					// When the first metric is the pixel value, only that one is measured, at
					// integer row y and column x of the location, and the loop stops, so any other
					// metrics stay null.
					if(StringImpl.equals(measure.metrics[0], "PIXELVALUE"))
					{
						results[0] = measure.measurer.pixelValue(image,com.ms.vjsharp.util.Utilities.doubleToInt(this.location.y()),com.ms.vjsharp.util.Utilities.doubleToInt(this.location.x()),null);
						break;
					}
					// Statistics use the frame when one exists, otherwise the image; geometric
					// metrics in getResult ignore this source and use the graphic.
					results[i] = this.getResult(measure.metrics[i], (frame==null) ? image : frame);
				}
			}

			/// <summary>
			/// Maps a metric name to the Measurer call that measures it. Angle, area, extents,
			/// length and perimeter use only the graphic; count, max, mean, median, min and mode
			/// measure source inside the graphic.
			/// </summary>
			private lornevia.imaging.Measurer.Result getResult(string metric, lornevia.data.model.DataSet source)
			{
				lornevia.imaging.Measurer.Result retval = null;

				if(StringImpl.equalsIgnoreCase(Metric.Angle, metric))
				{
					retval = measure.measurer.angle(graphic,null);
				}
				else if(StringImpl.equalsIgnoreCase(Metric.Area, metric))
				{
					retval = measure.measurer.area(graphic,null);
				}
				else if(StringImpl.equalsIgnoreCase(Metric.Count, metric))
				{
					retval = measure.measurer.pixelCount(source,graphic,null);
				}
				else if(StringImpl.equalsIgnoreCase(Metric.Extents, metric))
				{
					retval = measure.measurer.extents(graphic,null);
				}
				else if(StringImpl.equalsIgnoreCase(Metric.Length, metric))
				{
					retval = measure.measurer.length(graphic,null);
				}
				else if(StringImpl.equalsIgnoreCase(Metric.Perimeter, metric))
				{
					retval = measure.measurer.perimeter(graphic,null);
				}
				else if(StringImpl.equalsIgnoreCase(Metric.Max, metric))
				{
					retval = measure.measurer.pixelMaximum(source,graphic,null);
				}
				else if(StringImpl.equalsIgnoreCase(Metric.Mean, metric))
				{
					retval = measure.measurer.pixelMean(source,graphic,null);
				}
				else if(StringImpl.equalsIgnoreCase(Metric.Median, metric))
				{
					retval = measure.measurer.pixelMedian(source,graphic,null);
				}
				else if(StringImpl.equalsIgnoreCase(Metric.Min, metric))
				{
					retval = measure.measurer.pixelMinimum(source,graphic,null);
				}
				else if(StringImpl.equalsIgnoreCase(Metric.Mode, metric))
				{
					retval = measure.measurer.pixelMode(source,graphic,null);
				}

				// Null when the name matches no metric; callers treat a null slot as "nothing to
				// report".
				return retval;
			}

			/// <summary>
			/// Waits (PACE at a time, up to FAILSAFE) for the measurer's replies, measures again
			/// while the raster was not ready, then posts the result line: the "id:" label, the
			/// length, area or angle with its unit column, and mean, min and max in their columns
			/// (pixel values in modality units, scaled for SUV).
			/// </summary>
			public virtual void run()
			{
				// Sleeps in 20 ms steps while any result is pending: waited goes 0, 20, ... 980,
				// so at most 50 sleeps before it gives up.
				for (int waited = 0; waited < FAILSAFE && !completed(); waited += PACE)
				{
					java.lang.Thread.sleep(PACE);
				}
				// If the results are still pending after the wait, the worker ends without writing
				// anything, so the text keeps its previous value.
				if (!completed())
				{
					return;
				}
				// A bad-raster reply makes the worker start every measurement again under the same
				// sequence and run the whole wait again, by recursion.
				if (retry())
				{
					retries++;
					init(sequence);
					run();
					return;
				}
				// Pixel-value mode writes only "units: value" (or the validation message), without
				// the in/out text prefix.
				if (StringImpl.equals(measure.metrics[0], Metric.PixelValue))
				{
					updateOutput(reportPixelValueMeasurement());
					return;
				}
				// The output starts with the in/out text, and the measured columns follow.
				StringBuffer sb = new StringBuffer().append(text);
				// Slot 0 holds the geometric value, 1 the mean, 2 the min and 3 the max; if
				// several geometric metrics are listed, the last one processed fills slot 0.
				string[] columns = {"", "", "", ""};
				for (int i = 0; i < results.Length; i++)
				{
					string metric = measure.metrics[i];
					string value;
					if (results[i] == null)
					{
						continue;
					}
					// A completed but invalid result still fills its column with the not-available
					// placeholder, so the layout stays aligned.
					if (!results[i].isValid())
					{
						value = MeasureUtils.measurementNotAvailablePlaceholder;
					}
					else
					{
						// Integer results such as counts are read as int and widened; every other
						// result is read as a DoubleResult.
						double r = results[i] is lornevia.imaging.Measurer.IntegerResult ? ((lornevia.imaging.Measurer.IntegerResult)results[i]).value() : ((lornevia.imaging.Measurer.DoubleResult)results[i]).value();
						if (StringImpl.equalsIgnoreCase(metric, Metric.Mean) || StringImpl.equalsIgnoreCase(metric, Metric.Min) || StringImpl.equalsIgnoreCase(metric, Metric.Max))
						{
							// Mean, min and max are converted to modality units, then multiplied
							// by scaleValue; a scale of 1 leaves the modality value unchanged.
							r = scaleValue * MeasureUtils.modalityValue(r, ps, image, graphic);
						}
						else
						{
							// Only area and length change here, by the pixel spacing; angle, count
							// and other metrics pass through unchanged.
							r = takeIntoAccoutPixelSize(r, metric);
						}
						value = MeasureUtils.measurementToString(image, metric, r);
					}
					int column = StringImpl.equalsIgnoreCase(metric, Metric.Mean) ? 1 : StringImpl.equalsIgnoreCase(metric, Metric.Min) ? 2 : StringImpl.equalsIgnoreCase(metric, Metric.Max) ? 3 : 0;
					// The geometric value gets a leading space so it is separated from the in/out
					// text before it.
					columns[column] = column == 0 ? " " + value : value;
				}
				// The pixel statistics carry their unit in the unit column, as the header leaves
				// room for it.
				bool statistics = columns[1].Length > 0 || columns[2].Length > 0 || columns[3].Length > 0;
				// Five cells in output order: geometric value, unit, mean, min, max. The unit is
				// printed only when at least one statistic is present and units is set.
				string[] cells = {columns[0], statistics && units != null ? units : "", columns[1], columns[2], columns[3]};
				// Widths of the geometric, mean, min and max cells come from measColumns positions
				// 0 to 3; any missing position gives width 0, which means no padding.
				int[] widths = {measColumns != null && measColumns.Length > 0 ? measColumns[0] : 0, unitColWidth,
					measColumns != null && measColumns.Length > 1 ? measColumns[1] : 0,
					measColumns != null && measColumns.Length > 2 ? measColumns[2] : 0,
					measColumns != null && measColumns.Length > 3 ? measColumns[3] : 0};
				// Each cell is padded with spaces up to its width and never cut. Example: text
				// "id:", cells " 12.5", "HU", "40.1" with widths 10, 4 and 8 give "id: 12.5     HU
				// 40.1    ".
				for (int c = 0; c < cells.Length; c++)
				{
					sb.append(cells[c]);
					for (int pad = StringImpl.length(cells[c]); pad < widths[c]; pad++)
					{
						sb.append(" ");
					}
				}
				// The padding after the last filled cell is trimmed before posting, so the example
				// above ends at "40.1".
				updateOutput(sb.ToString().TrimEnd());
			}

			/// <summary>
			/// True when no result is pending; null slots count as done, so a list with no known
			/// metrics is complete at once.
			/// </summary>
			private bool completed()
			{
				for (int i = 0; i < results.Length; i++)
				{
					if (results[i] != null && !results[i].isCompleted())
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Asks for another pass when any result reports the BadRaster status, as long as
			/// retries has not yet passed NRETRIES.
			/// </summary>
			private bool retry()
			{
				bool retry = retries > Measure.Worker.NRETRIES ? false : false;
				// Traced from retries 0: passes run at 0 through 10, each one adding one, and at
				// 11 the test returns false, so eleven re-measurements at most.
				if(retries > Worker.NRETRIES)
				{
					return false;
				}

				// The status is compared as text, ignoring case, with the name of the BadRaster
				// reply status.
				for(int i=0; i<results.Length; i++)
				{
					if(StringImpl.equalsIgnoreCase(results[i].status(), lornevia.toolkit.imaging.Measure2.Reply.Status.BadRaster.ToString()))
					{
						retry = true;
						break;
					}
				}

				return retry;
			}

			/// <summary>
			/// Drops the line if a newer worker has already written to the same text data set;
			/// otherwise posts an Updater that stores it in the Text aspect.
			/// </summary>
			public virtual void updateOutput(System.String measurements)
			{

				if(this.isStale(this.sequence))
				{
					return;
				}

				measure.postmaster.post(new Updater(measurementText, measurements));
			}


			/// <summary>
			/// Keeps the highest sequence that has written so far in an int[1] under the text data
			/// set's XML aspect and returns true for an older one. Example: worker 3 writes and
			/// stores 3; worker 2 finishing later sees 2 &lt; 3 and is stale, while an equal or
			/// higher sequence stores itself and passes.
			/// </summary>
			private bool isStale(int sequence)
			{
					bool ret = false;
                    object sync;
                    // Locks on the aspect list of the text data set, so workers from any Measure
                    // writing to that data set check and update the stored sequence one at a time.
                    sync = measurementText.aspects(measure.contextAspect);
                    System.Threading.Monitor.Enter(sync);
					try 
					{
						// The first writer creates the holder array; later writers change its
						// single element in place.
						if(!measurementText.aspects(measure.contextAspect).contains((int)lornevia.data.DataModelAspectListModel.Graphic.XML))
						{
							measurementText.aspects(measure.contextAspect).set((int)lornevia.data.DataModelAspectListModel.Graphic.XML, new int[]{sequence});
						}
						else
						{
							int[]storage = (int[])measurementText.aspects(measure.contextAspect).get((int)lornevia.data.DataModelAspectListModel.Graphic.XML); 
							if(sequence < storage[0])
							{
								ret = true;
							}
							else
							{
								storage[0] = sequence;
							}
						}
					}

					finally
					{
						System.Threading.Monitor.Exit(sync);
					}

				return ret;
			}

			/// <summary>
			/// Builds "units: value" from results[0], or returns the message from
			/// validateMeasurement when the image cannot give this measurement. With no results it
			/// returns an empty string.
			/// </summary>
			private string reportPixelValueMeasurement()
			{
				StringBuffer sb=new StringBuffer();

				// do pixel value first
				if(this.results.Length>0)
				{
					// The validation result is shown in place of a value when it is anything other
					// than MeasureUtils.OK.
					string valid = MeasureUtils.validateMeasurement(image, measure.metrics[0]);

					if (!StringImpl.equalsIgnoreCase(valid,MeasureUtils.OK))
					{
						return valid;
					}

					// The pixel value is read as a DoubleResult, converted to modality units and
					// then multiplied by scaleValue, as the statistics are in run.
					lornevia.imaging.Measurer.DoubleResult result = (lornevia.imaging.Measurer.DoubleResult)this.results[0];
					double r = result.value();
					r = MeasureUtils.modalityValue(r,ps,image,graphic);

					r = scaleValue*r;

					string s = MeasureUtils.measurementToString(image,measure.metrics[0],r);


					sb.append(this.units+": ");

					sb.append(s);
				}

				return sb.ToString();
			}
			/// <summary>
			/// Converts pixel-based sizes using the first pixel-spacing value only: area is
			/// multiplied by its square and length by it once. Example: spacing 0.5, area 100 gives
			/// 25 and length 10 gives 5.
			/// </summary>
			private double takeIntoAccoutPixelSize(double result,string measurementType)
			{
				double ret=result;
				double[] pixelSpacing = lornevia.imaging.ImagingUtility.getPixelSpacing(image, null);

				if(StringImpl.equalsIgnoreCase(measurementType,"AREA"))
				{
					ret = result*pixelSpacing[0]*pixelSpacing[0];
				}
				else if(StringImpl.equalsIgnoreCase(measurementType,"LENGTH"))
				{
					ret = result*pixelSpacing[0];
				}

				return ret;
			}
		}

		/// <summary>
		/// Gets the metric names from the graphic's Style string and its Metrics aspect, through
		/// MeasureUtils.measurementTypes, and stores them in metrics.
		/// </summary>
		private void updateMetrics(lornevia.data.model.DataSet graphic)
		{
			string style = graphic.getStringAt((int)lornevia.data.DataModelAspectListModel.Graphic.Style, 0);
			string mets = (System.String)graphic.aspects(contextAspect).get((int)lornevia.data.DataModelAspectListModel.Graphic.Metrics);

			this.metrics = MeasureUtils.measurementTypes(style,mets);
		}

		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

        /// <summary>
        /// Posted through the postmaster; when run, it writes the finished line into element 0 of
        /// the text data set's Text aspect.
        /// </summary>
        [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
        [com.ms.vjsharp.cor.JavaFlags(42)]
        private class Updater
            : java.lang.Runnable
        {
            private readonly DataSet text;
            private readonly string content;

            public Updater(DataSet text, string content)
            {
                this.text = text;
                this.content = content;
            }

            public virtual void run()
            {
                text.setAt((int)lornevia.data.DataModelAspectListModel.Graphic.Text, 0, content);
            }

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
	}

	/// <summary>
	/// Class for encapsulating pixelValue measurement needed by the 
	/// MagnifierIndicatorTool and derivatives.
	/// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/Context;")]
    public class MeasurePixelValue
        : lornevia.data.model.Context
    {
        /// <summary>
        /// Receives each result of a pixel request: the value, with an empty error string on
        /// success, or 0.0 with the failure's message.
        /// </summary>
        [com.ms.vjsharp.cor.JavaInterface]
        [com.ms.vjsharp.cor.JavaFlags(1545)]
        public interface MeasurePixelValueListener
        {
            void complete(double result, System.String resultError);

        }
        /// <summary>
        /// The postmaster delivers results, and job is the single Job that every request changes
        /// and submits again.
        /// </summary>
        private readonly lornevia.application.core.interfaces.Logger logger;
        private readonly lornevia.toolkit.Postmaster postmaster;
        private readonly lornevia.core.ContextAspectFactory contextAspect;
        private readonly Job job;
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// Started in the constructor as a daemon thread; it lives until it takes a job whose
        /// shutdown flag is set.
        /// </summary>
        private Worker worker;

        /// <summary>
        /// One-slot handoff between request callers and the worker thread: submit overwrites the
        /// slot, so a job not yet taken is replaced by the newer one.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(34)]
        private class Dispatcher
        {
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private MeasurePixelValue owner;
            private MeasurePixelValue.Job job;

            public Dispatcher(MeasurePixelValue owner)
            {
                if (owner == null) ObjectImpl.getClass(owner);
                this.owner = owner;
                job = null;
            }

            /// <summary>
            /// Synchronized on this dispatcher; storing the job and calling notifyAll under the
            /// same lock wakes a worker blocked in retrieve.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            public virtual void submit(MeasurePixelValue.Job job)
            {
                owner.log("Job submitted.");
                this.job = job;
                com.ms.vjsharp.lang.ObjectImpl.notifyAll(this);
            }

            /// <summary>
            /// Blocks until a job is present, then empties the slot and returns it, so each
            /// submission is taken at most once.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            public virtual MeasurePixelValue.Job retrieve()
            {
                // The loop tests the slot again after every wake-up, so a wake with no job goes
                // back to waiting.
                while (this.job == null)
                {
                    try
                    {
                        owner.log("Waiting for job.");
                        // An interrupt is swallowed and the loop waits again, so interrupting the
                        // thread does not end retrieve.
                        com.ms.vjsharp.lang.ObjectImpl.wait(this);
                    }
                    catch (java.lang.InterruptedException)
                    {
                    }
                }
                owner.log("Job received.");
                MeasurePixelValue.Job job = this.job;
                this.job = null;
                MeasurePixelValue.Job res = job;
                return res;
            }


            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual System.Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object res = base.MemberwiseClone();
                return res;
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Carries one result or error to the listener; the postmaster runs it, so the listener is
        /// called from there, not from the worker thread.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
        [com.ms.vjsharp.cor.JavaFlags(34)]
        private class Updater
            : java.lang.Runnable
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private lornevia.application.imaging.utilities.MeasurePixelValue owner;
            private MeasurePixelValue.MeasurePixelValueListener listener;
            private double result;
            private System.String resultError;

            public Updater(MeasurePixelValue owner, MeasurePixelValue.MeasurePixelValueListener listener, double result, string resultError)
            {
                this.listener = listener;
                if (owner == null) ObjectImpl.getClass(owner);
                this.owner = owner;
                this.result = result;
                this.resultError = resultError;
            }

            public virtual void run()
            {
                owner.log("Updater init, calling with [" + StringImpl.valueOf(result) + ", " + resultError + "].");
                listener.complete(result, resultError);
            }

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

        /// <summary>
        /// Background thread that takes jobs from the dispatcher one at a time and owns its own
        /// Measurer.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(34)]
        private class Worker
            : java.lang.Thread
        {
            private const int PACE = 20;
            private const int FAILSAFE = 1000;
            private readonly MeasurePixelValue.Dispatcher dispatcher;
            private readonly lornevia.imaging.Measurer measurer;
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private MeasurePixelValue owner;

            /// <summary>
            /// Takes each submitted job (the newest replaces one not yet taken) and measures the
            /// pixel at its location (row y, column x), in modality units times the job's scale;
            /// the result, or the failure's message, goes to the listener through the
            /// postmaster. A shutdown job ends the worker.
            /// </summary>
            public override void run()
            {
                while (true)
                {
                    // Blocks here between requests; a stream of requests collapses so only the
                    // newest job is measured.
                    MeasurePixelValue.Job job = dispatcher.retrieve();
                    if (job.shutdown())
                    {
                        break;
                    }
                    // Defaults that reach the listener unchanged when the measurement throws:
                    // value 0.0 and the exception's message.
                    double result = 0.0;
                    string resultError = "";
                    try
                    {
                        DataSet image = job.image();
                        // The location is truncated to integer row (y) and column (x) before the
                        // pixel is read.
                        double pixel = measurer.pixelValue(image, com.ms.vjsharp.util.Utilities.doubleToInt(job.location().y()), com.ms.vjsharp.util.Utilities.doubleToInt(job.location().x()));
                        result = job.scale() * MeasureUtils.modalityValue(pixel, job.state(), image);
                    }
                    catch (System.Exception e)
                    {
                        // Any exception from the measurement is turned into an error string, so
                        // the loop keeps serving later jobs.
                        resultError = e.Message;
                    }
                    // Posted whether the measurement succeeded or failed, so the listener hears
                    // back once for each job taken.
                    owner.postmaster.post(new MeasurePixelValue.Updater(owner, job.listener(), result, resultError));
                }
            }

            /// <summary>
            /// Creates its own Measurer, separate from any Measure's, for use on this thread only.
            /// </summary>
            public Worker(MeasurePixelValue owner, MeasurePixelValue.Dispatcher dispatcher)
            {
                if (owner == null) ObjectImpl.getClass(owner);
                this.dispatcher = dispatcher;
                this.owner = owner;
                measurer = new lornevia.imaging.Measurer();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override System.Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object res = base.MemberwiseClone();
                return res;
            }
        }

        /// <summary>
        /// Holds what one pixel request needs: image, display state, location, scale, listener and
        /// shutdown flag. MeasurePixelValue keeps a single instance and changes it through the
        /// setters.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(34)]
        private class Job
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private MeasurePixelValue owner;
            private lornevia.data.model.DataNode currentImage;
            private lornevia.data.model.DataNode currentState;
            private lornevia.toolkit.utility.Vector currentLocation;
            private double currentScale;
            private MeasurePixelValue.MeasurePixelValueListener currentListener;
            private bool shutdownFlag;

            /// <summary>
            /// Builds a job from another job's image, state, location, scale and listener.
            /// </summary>
            public Job(MeasurePixelValue owner, MeasurePixelValue.Job job)
                : this(owner, job.currentImage, job.currentState, job.currentLocation, job.currentScale, job.currentListener, job.shutdownFlag)
            {
            }

            public Job(MeasurePixelValue owner, lornevia.data.model.DataNode image, lornevia.data.model.DataNode state, lornevia.toolkit.utility.Vector location, double scale,
                MeasurePixelValue.MeasurePixelValueListener listener, bool shutdown)
            {
                if (owner == null) ObjectImpl.getClass(owner);
                this.owner = owner;
                currentImage = image;
                currentState = state;
                currentLocation = location;
                currentScale = scale;
                currentListener = listener;
                shutdownFlag = false;
            }

            public virtual lornevia.data.model.DataNode image()
            {
                return currentImage;
            }

            public virtual void image(lornevia.data.model.DataNode image)
            {
                currentImage = image;
            }

            public virtual lornevia.data.model.DataNode state()
            {
                return currentState;
            }

            public virtual void state(lornevia.data.model.DataNode state)
            {
                currentState = state;
            }

            public virtual lornevia.toolkit.utility.Vector location()
            {
                return currentLocation;
            }

            public virtual void location(lornevia.toolkit.utility.Vector location)
            {
                currentLocation = location;
            }

            public virtual double scale()
            {
                return currentScale;
            }

            public virtual void scale(double scale)
            {
                currentScale = scale;
            }

            public virtual MeasurePixelValue.MeasurePixelValueListener listener()
            {
                return currentListener;
            }

            public virtual void listener(MeasurePixelValue.MeasurePixelValueListener listener)
            {
                currentListener = listener;
            }

            public virtual bool shutdown()
            {
                return shutdownFlag;
            }

            public virtual void shutdown(bool shutdown)
            {
                this.shutdownFlag = shutdown;
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual System.Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                object res = base.MemberwiseClone();
                return res;
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Binds the postmaster and context, creates the single job with a null location and scale
        /// 0, then starts the daemon worker, which waits for the first request.
        /// </summary>
        public MeasurePixelValue(DataNode image, DataNode state, MeasurePixelValue.MeasurePixelValueListener listener)
        {

            logger = Log.getLogger(this);
            lornevia.toolkit.Postmaster ret = (lornevia.toolkit.Postmaster)((lornevia.core.ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
            postmaster = ret;
            contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
            job = new Job(this, image, state, (Vector)null, 0.0d, listener, false);
            dispatcher = new Dispatcher(this);
            worker = new Worker(this, dispatcher);
            // As a daemon, the worker thread does not keep the process alive on its own.
            worker.setDaemon(true);
            worker.start();
            // The modality is read from the image's parent data set only for the log line, and is
            // "" without an image.
            string modality = job.image() != null ? (System.String)((lornevia.data.model.DataSet)job.image().getParent()).getStringAt((int)lornevia.data.DataModelAspectListModel.DataSet.DICOMMODALITY, 0, "") : "";
            this.log("ctor, modality [" + modality + "].");
        }

        /// <summary>
        /// The image whose pixels are measured.
        /// </summary>
        public virtual DataNode image()
        {
            return job.image();
        }

        /// <summary>
        /// Throws when location is null; otherwise stores location and scale in the shared job and
        /// submits it. delay is only logged.
        /// </summary>
        public virtual void request(Vector location, double scale, int delay)
        {
            MeasurePixelValue outer = this;

            if (location == null)
            {
                throw new AppIllegalArgumentException("The location cannot be null.");
            }

            outer.log("request called with location[" + location.ToString() + "], scale[" + StringImpl.valueOf(scale) + "], delay[" + StringImpl.valueOf(delay) + "].");

            // The job object is shared with the worker thread, so the worker uses whatever
            // location and scale it holds when it reads them, which may be from a later request.
            this.job.location(location);
            this.job.scale(scale);

            // The same job object is submitted each time; if the worker has not taken it yet, the
            // submission only replaces it in the slot.
            dispatcher.submit(job);
        }

        /// <summary>
        /// Prefixes each debug message with the image's Volume PATH, or with an empty id when there
        /// is no image.
        /// </summary>
        private void log(string m)
        {
            string id = ((this.job.image() != null) ? (System.String)((lornevia.data.model.DataSet)this.job.image()).getStringAt((int)lornevia.data.DataModelAspectListModel.Volume.PATH, 0, "") : "");
            logger.debug("Image[" + id + "]: " + m);
        }

        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual System.Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            object res = base.MemberwiseClone();
            return res;
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override System.String ToString()
        {
            return ObjectImpl.jloToString(this);
        }
    }
}
