using System;

using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit.utility;

namespace lornevia.imaging.volume
{
	/// <summary>
	/// Base of the aspect bound to a "volume:Series" data set: the stack of slices a volume is
	/// made from. Subclasses give the slices (their geometry, scaling and the toolkit stack); this
	/// base publishes the series' 3D geometry and pixel rescale as aspects of the volume context:
	/// 0 stack, 1 input data view, 2 orientation (row then column direction), 3 stack pixel size
	/// (column spacing, row spacing, slice spacing in mm), 5 patient-axis bounds, 6 pixel rescale,
	/// 7/8 stored value range, 9 bits stored, 10 pixel representation, 11 extent in the series'
	/// own frame (its lowest and highest corner in stack axes, given in patient space),
	/// 12/13 modality range, 14 float scalar, 15 modality grey level transform, 16 read event,
	/// 17/18 persistent volumes, 19 data view name, 20 slice count, 21 bits allocated,
	/// 22 high bit, 23 rescale intercept, 24 rescale slope, 25 pixel spacing, 26 input ordinal.
	/// Slice origins are given in units of the column spacing, as the toolkit rasters hold them.
	/// </summary>
	public abstract class Series : ImagingAspect3D
	{
		public const int aspectSensor_Orientation = 2;
		public const int aspectSensor_PixelSpacing = 3;
		public const int aspectSensor_Size3D = 11;
		public static readonly int[] attributeSensors = new int[] { 537350471, 537350770, 537350771, 537350772 };
		public static readonly int[] aspectSensors = new int[] { 0, 1, 2, 3, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 19, 20, 21, 22, 23, 24, 25, 26 };
		public readonly String hostName = "volume:Series";
		public Dispatcher eventDispatcher = null;
		protected readonly PixelRescale rescale;
		private bool disposed = false;

		public abstract lornevia.toolkit.imaging.Stack stack();
		public abstract void initialize(VolumeContext factory);
		public abstract void teardown();
		public abstract Vector getRowdirAt(int index);
		public abstract Vector getColdirAt(int index);
		public abstract Vector getOriginAt(int index);
		public abstract int getColsAt(int index);
		public abstract int getRowsAt(int index);
		public abstract double[] getPixelSize();
		public abstract DataSet getModality();
		public abstract void constrainRescale();
		public abstract void updateSeriesDicom();

		public Series(DataSet host, VolumeContext factory) : base(host, factory)
		{
			rescale = new PixelRescale();
		}

		/// <summary>
		/// Called by the subclass constructor once its listeners exist: builds the subclass state,
		/// publishes the empty series and replays every sensor.
		/// </summary>
		public virtual void baseInit(DataSet host, VolumeContext factory)
		{
			initialize(factory);
			initializeDispatcher();
			updateSeriesDicom();
			updateSeriesAspects();
			updatePixelRescale();
			eventDispatcher.invokeListeners(sentry(), aspectSensors, attributeSensors);
		}

		public override void dispose()
		{
			if (!disposed)
			{
				disposed = true;
				base.dispose();
				teardown();
				eventDispatcher.clear();
				eventDispatcher.removeSentry(sentry());
			}
		}

		public override Series series()
		{
			return this;
		}

		public virtual Dispatcher dispatcher()
		{
			return eventDispatcher;
		}

		public virtual void initializeDispatcher()
		{
			if (eventDispatcher == null)
			{
				eventDispatcher = new Dispatcher(factory());
				eventDispatcher.addSentry(sentry());
			}
		}

		public virtual String seriesInstance()
		{
			return host().getStringAt(537350471, 0, "0");
		}

		public virtual PixelRescale pixelRescale()
		{
			return rescale;
		}

		/// <summary>
		/// Pixel spacing in DICOM order (row spacing, column spacing): the published one, or the
		/// subclass' own.
		/// </summary>
		private double[] pixelSpacing()
		{
			double[] spacing = get(25) as double[];
			if (spacing == null || spacing.Length < 2 || spacing[0] <= 0.0 || spacing[1] <= 0.0)
			{
				spacing = getPixelSize();
			}
			return spacing;
		}

		/// <summary>
		/// Republishes orientation, stack pixel size, bounds and extent from the slices.
		/// </summary>
		public virtual void updateSeriesAspects()
		{
			int[] slices = (int[])get(20);
			int count = slices == null ? 0 : slices[0];
			host().beginUpdate();
			try
			{
				if (count <= 0)
				{
					remove(2);
					remove(3);
					remove(5);
					remove(11);
					return;
				}
				Vector row = new Vector(getRowdirAt(0)).unit();
				Vector col = new Vector(getColdirAt(0));
				col = col.subtract(row.scale(row.scalarproduct(col))).unit();
				Vector normal = row.vectorproduct(col);
				double[] spacing = pixelSpacing();
				double sx = spacing[1];
				double sy = spacing[0];

				Vector low = null, high = null, stackLow = null, stackHigh = null;
				double first = 0.0, last = 0.0;
				for (int k = 0; k < count; k++)
				{
					Vector origin = getOriginAt(k).scale(sx);
					double position = normal.scalarproduct(origin);
					first = k == 0 ? position : Math.Min(first, position);
					last = k == 0 ? position : Math.Max(last, position);
					int cols = Math.Max(getColsAt(k) - 1, 0);
					int rows = Math.Max(getRowsAt(k) - 1, 0);
					for (int corner = 0; corner < 4; corner++)
					{
						Vector p = origin.add(row.scale((corner & 1) * cols * sx)).add(col.scale((corner >> 1) * rows * sy));
						Vector s = new Vector(row.scalarproduct(p), col.scalarproduct(p), normal.scalarproduct(p));
						if (low == null)
						{
							low = new Vector(p);
							high = new Vector(p);
							stackLow = new Vector(s);
							stackHigh = new Vector(s);
						}
						low.minimize(p);
						high.maximize(p);
						stackLow.minimize(s);
						stackHigh.maximize(s);
					}
				}
				double gap = count > 1 ? (last - first) / (count - 1) : sx;
				Matrix toPatient = new Matrix(row, col).transpose();
				Vector lowCorner = Vector.multiply(toPatient, stackLow);
				Vector highCorner = Vector.multiply(toPatient, stackHigh);

				set(2, new double[] { row.x(), row.y(), row.z(), col.x(), col.y(), col.z() });
				set(3, new double[] { sx, sy, gap > 0.0 ? gap : sx });
				set(5, new double[] { low.x(), low.y(), low.z(), high.x(), high.y(), high.z() });
				set(11, new double[] { lowCorner.x(), lowCorner.y(), lowCorner.z(), highCorner.x(), highCorner.y(), highCorner.z() });
			}
			finally
			{
				host().endUpdate();
			}
		}

		/// <summary>
		/// Sets the rescale up from bits stored, pixel representation, intercept, slope and
		/// scalar, publishes it and lets the subclass narrow its range.
		/// </summary>
		public virtual void updatePixelRescale()
		{
			host().beginUpdate();
			try
			{
				int[] bits = (int[])get(9);
				int[] sign = (int[])get(10);
				double[] intercept = (double[])get(23);
				double[] slope = (double[])get(24);
				java.lang.Float scalar = (java.lang.Float)get(14);
				rescale.setup(bits == null ? 0 : bits[0], sign != null && sign[0] != 0, intercept == null ? 0.0 : intercept[0], slope == null ? 1.0 : slope[0], scalar == null ? 1.0F : scalar.floatValue());
				set(6, rescale);
				constrainRescale();
			}
			finally
			{
				host().endUpdate();
			}
		}
	}
}
