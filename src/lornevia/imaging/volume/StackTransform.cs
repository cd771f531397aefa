using System;

using lornevia.data.model;
using lornevia.toolkit.utility;

namespace lornevia.imaging.volume
{
	/// <summary>
	/// Converts between patient space (mm) and the stack space of a series: patient space turned
	/// onto the series' row, column and normal (row x column) axes and measured in units of the
	/// first stack pixel size. The conversion is linear (no offset), so points and differences
	/// convert alike. It reads the series' orientation (aspect 2) and pixel size (aspect 3) in
	/// the given context; without a series it is the identity in units of 1 mm.
	/// </summary>
	public class StackTransform
	{
		public interface Listener
		{
			void seriesChanged(StackTransform stackTransform, DataSet series);
		}

		private readonly Context context;
		private DataSet seriesHost;
		private readonly java.util.ArrayList listeners = new java.util.ArrayList();

		public StackTransform(Context context) : this(context, null)
		{
		}

		public StackTransform(Context context, DataSet series)
		{
			this.context = context;
			this.seriesHost = series;
		}

		public virtual DataSet series()
		{
			return seriesHost;
		}

		public virtual void setSeries(DataSet series)
		{
			if (seriesHost == series)
			{
				return;
			}
			seriesHost = series;
			object[] waiting = listeners.toArray();
			for (int i = 0; i < waiting.Length; i++)
			{
				((Listener)waiting[i]).seriesChanged(this, series);
			}
		}

		public virtual void addListener(Listener listener)
		{
			if (!listeners.contains(listener))
			{
				listeners.add(listener);
			}
		}

		public virtual void removeListener(Listener listener)
		{
			listeners.remove(listener);
		}

		/// <summary>
		/// Pixel size of the series' stack: row spacing, column spacing and slice spacing in mm.
		/// </summary>
		public static double[] stackPixelSize(DataSet series, Context context)
		{
			double[] size = series == null ? null : (double[])series.getAspect(context, 3);
			return size == null ? new double[] { 1.0, 1.0, 1.0 } : size;
		}

		public virtual double[] stackPixelSize()
		{
			return stackPixelSize(seriesHost, context);
		}

		/// <summary>
		/// The rotation from patient to stack axes: its rows are the row, column and normal
		/// directions of the series.
		/// </summary>
		public virtual Matrix patientToStackMatrix()
		{
			double[] dir = seriesHost == null ? null : (double[])seriesHost.getAspect(context, 2);
			if (dir == null)
			{
				return Matrix.identity();
			}
			return new Matrix(new Vector(dir[0], dir[1], dir[2]), new Vector(dir[3], dir[4], dir[5]));
		}

		public virtual Matrix stackToPatientMatrix()
		{
			return patientToStackMatrix().transpose();
		}

		public virtual Vector patientToStack(Vector point)
		{
			return Vector.multiply(patientToStackMatrix(), point).divide(stackPixelSize()[0]);
		}

		public virtual Vector stackToPatient(Vector point)
		{
			return Vector.multiply(stackToPatientMatrix(), point).scale(stackPixelSize()[0]);
		}
	}
}
