/*
 * A seed-point marker that tracks a measured density and recolours its three graphics to show the
 * outcome: yellow while active, white when unknown, green inside the valid range, red outside it.
 * setDensity stores the value and decides validity against the range, and setDensityRange re-runs
 * that check on the stored value. getValid is true only after a check that passed, while
 * needDensity records whether a value is still wanted.
 */
namespace lornevia.application.imaging.utilities
{
	public class DensityBasedSeedPoint : lornevia.application.imaging.utilities.SeedPoint
	{
		
		private static readonly int activeColour = Colour.colour(java.awt.Color.yellow);
		private static readonly int unknownColour = Colour.colour(java.awt.Color.white);
		private static readonly int validColour = Colour.colour(java.awt.Color.green);
		private static readonly int invalidColour = Colour.colour(java.awt.Color.red);
		private static readonly int black = Colour.colour(java.awt.Color.black);
		/// <summary>
		/// True until a density is supplied, and again after setDensityUnknown.
		/// </summary>
		private bool needDensity;
		private double density;
		private bool valid;
		private bool validated;
		private double minValidDensity;
		private double maxValidDensity;
		
		public DensityBasedSeedPoint(lornevia.imaging.viewer.Viewer viewer, string markerImage)
			: base(viewer, markerImage)
		{
			// The default range spans the signed 16-bit values.
			minValidDensity = -32768;
			maxValidDensity = 32767;
			density = 0;
			needDensity = true;
		}
		
		public DensityBasedSeedPoint(lornevia.imaging.viewer.Viewer viewer)
			: base(viewer)
		{
			minValidDensity = -32768;
			maxValidDensity = 32767;
			density = 0;
			needDensity = true;
		}
		
		public virtual void  setValid()
		{
			valid = true;
			validated = true;
			// Writes the colour into the same attribute of graphic[0] to graphic[2], which come
			// from the base class.
			for (int i = 0; i < 3; i++)
			{
				graphic[i].setAt(0x20011055, 0, validColour);
			}
		}
		
		public virtual void  setInvalid()
		{
			valid = false;
			validated = true;
			for (int i = 0; i < 3; i++)
			{
				graphic[i].setAt(0x20011055, 0, invalidColour);
			}
		}
		
		public virtual void  setUnknown()
		{
			valid = false;
			validated = false;
			for (int i = 0; i < 3; i++)
			{
				graphic[i].setAt(0x20011055, 0, unknownColour);
			}
		}
		
		/// <summary> 
		/// Temporary change in colour
		/// </summary>
		public virtual void  setActive()
		{
			// Activating drops any earlier validity, so getValid is false until a density is set
			// again.
			valid = false;
			validated = false;
			for (int i = 0; i < 3; i++)
			{
				graphic[i].setAt(0x20011055, 0, activeColour);
			}
		}
		
		public virtual bool getValid()
		{
			return valid && validated;
		}
		
		/// <summary> 
		/// Active the seed point and highlight it
		/// </summary>
		override
		public void  activate()
		{
			setActive();
		}
		
		public virtual void  setDensity(double density)
		{
			this.density = density;
			needDensity = false;
			// Lower bound exclusive, upper inclusive: with the default range, -32768 is invalid
			// and 32767 valid.
			if (density > minValidDensity && density <= maxValidDensity)
			{
				setValid();
			}
			else
			{
				setInvalid();
			}
		}
		
		public virtual double getDensity()
		{
			return density;
		}
		
		public virtual void  setDensityUnknown()
		{
			needDensity = true;
			setUnknown();
		}
		
		public virtual bool getNeedDensity()
		{
			return needDensity;
		}
		
		public virtual void  setDensityRange(double minDensity, double maxDensity)
		{
			minValidDensity = minDensity;
			maxValidDensity = maxDensity;
			// Rechecks the stored density against the new range; this also clears needDensity and
			// colours the marker even if no density was ever set, testing the initial 0.
			setDensity(getDensity());
		}
	}
}
