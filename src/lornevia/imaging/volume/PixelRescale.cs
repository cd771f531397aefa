using System;

using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;

namespace lornevia.imaging.volume
{
	/// <summary>
	/// Pixel value scaling of a series. Three value spaces are related here:
	/// stored values (the integers of the slices, bounded by the constrained range),
	/// modality values (stored * slope + intercept) and lut values, the values the volume pipes
	/// classify: stored * scale, or, when a series of more than 12 bits is downsampled by the
	/// context ("volume.downsample"), the constrained range stretched onto 0..4095.
	/// Listeners hear of every new range, including the natural range set by setup.
	/// </summary>
	public class PixelRescale
	{
		public interface Listener
		{
			void constraintsChanged(PixelRescale sender);
		}

		private const int Lut12Max = 4095;

		private int bits = 0;
		private bool signed = false;
		private double intercept = 0.0;
		private double slope = 1.0;
		private float scalar = 1.0F;
		private int minStored = 0;
		private int maxStored = 0;
		private DataSet modality = null;
		private readonly java.util.ArrayList listeners = new java.util.ArrayList();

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
		/// Takes the series' bit depth, sign and scaling; the range is reset to all values the bits
		/// can hold (0 and 0 for no bits).
		/// </summary>
		public virtual void setup(int bitsStored, bool isSigned, double intercept, double slope, float scale)
		{
			this.bits = bitsStored;
			this.signed = isSigned;
			this.intercept = intercept;
			this.slope = slope == 0.0 ? 1.0 : slope;
			this.scalar = scale;
			this.modality = null;
			if (bits <= 0)
			{
				minStored = 0;
				maxStored = 0;
			}
			else if (signed)
			{
				minStored = -(1 << (bits - 1));
				maxStored = (1 << (bits - 1)) - 1;
			}
			else
			{
				minStored = 0;
				maxStored = (int)((1L << bits) - 1);
			}
			raiseConstraintsChanged();
		}

		public virtual void constrain(int minStoredValue, int maxStoredValue)
		{
			this.minStored = minStoredValue;
			this.maxStored = maxStoredValue;
			raiseConstraintsChanged();
		}

		private void raiseConstraintsChanged()
		{
			object[] waiting = listeners.toArray();
			for (int i = 0; i < waiting.Length; i++)
			{
				((Listener)waiting[i]).constraintsChanged(this);
			}
		}

		public virtual int minStoredValue()
		{
			return minStored;
		}

		public virtual int maxStoredValue()
		{
			return maxStored;
		}

		public virtual int bitsStored()
		{
			return bits;
		}

		/// <summary>
		/// Factor from stored values to the values the pipes receive (the series' float scalar,
		/// 1 without one).
		/// </summary>
		public virtual float scale()
		{
			return scalar;
		}

		public virtual int modalityFromStored(int stored)
		{
			return (int)Math.Floor(stored * slope + intercept + 0.5);
		}

		public virtual int storedFromModality(int modalityValue)
		{
			return (int)Math.Floor((modalityValue - intercept) / slope + 0.5);
		}

		private bool downsampled(ContextAspectFactory factory)
		{
			if (bits <= 12 || factory == null)
			{
				return false;
			}
			java.lang.Boolean downsample = (java.lang.Boolean)factory.get(VolumeContext.DOWNSAMPLE_16_TO_12);
			return downsample != null && downsample.booleanValue();
		}

		private static int toInt(double value, bool round)
		{
			return round ? (int)Math.Floor(value + 0.5) : (int)value;
		}

		/// <summary>
		/// The lut value of a modality value; round picks rounding to nearest over truncation.
		/// </summary>
		public virtual int lutFromModality(int modalityValue, ContextAspectFactory factory, bool round)
		{
			double value = (modalityValue - intercept) / slope * scalar;
			if (downsampled(factory))
			{
				double low = (double)minStored * scalar;
				double range = (double)(maxStored - minStored) * scalar;
				value = range == 0.0 ? 0.0 : (value - low) / range * Lut12Max;
			}
			return toInt(value, round);
		}

		/// <summary>
		/// The stored value of a lut value (the inverse of the lut mapping).
		/// </summary>
		public virtual int storedFromLut(int lut, ContextAspectFactory factory, bool round)
		{
			double value = lut;
			if (downsampled(factory))
			{
				value = (double)minStored * scalar + lut * ((double)(maxStored - minStored) * scalar) / Lut12Max;
			}
			return toInt(scalar == 0.0F ? value : value / scalar, round);
		}

		/// <summary>
		/// The modality grey level transform (a linear one, from slope and intercept), made once
		/// per setup.
		/// </summary>
		public virtual DataSet modalityGL()
		{
			if (modality == null)
			{
				DataSet gl = ContextBroker.infospace().createDataSet(Dicom.ModalityGLTrafo);
				gl.setAt(536940663, 0, "LINEARMODALITY");
				gl.setAt(2625618, 0, intercept);
				gl.setAt(2625619, 0, slope);
				gl.setAt(2625620, 0, "US");
				modality = gl;
			}
			return modality;
		}
	}
}
