/*
 * A seed point marker that carries an optional density range and shows its state by recolouring
 * the first three entries of the base class's graphic array. A new instance starts with no range
 * and the unknown colour. setDensity stores a range and switches to the valid colour,
 * setDensityUnknown switches back to unknown, and activate switches to the active colour. The
 * three colours are static values shared by every instance.
 */
using System;
using lornevia.data.graphic;
using lornevia.imaging.viewer;
namespace lornevia.application.mirror.imaging.utilities
{
	public class DensitySeedPoint:lornevia.application.imaging.utilities.SeedPoint
	{
		private const int GRAPHIC_COLOR = 536940629;
		
		private static readonly System.Int32 activeColour;
		private static readonly int validColour;
		private static readonly int unknownColour;
		
		/// <summary>
		/// True after construction and after setDensityUnknown; false only once setDensity has run.
		/// setDensityUnknown leaves min and max at their last values.
		/// </summary>
		private bool needDensity;
		private double minDensity;
		private double maxDensity;
		
		private bool valid;
		private bool validated;
		
		public DensitySeedPoint(Viewer viewer, System.String markerImage) : base(viewer, markerImage)
		{
			this.minDensity = 0;
			this.maxDensity = 0;
			this.needDensity = true;
			this.setUnknown();
		}
		
		public DensitySeedPoint(Viewer viewer):base(viewer)
		{
			this.minDensity = 0;
			this.maxDensity = 0;
			this.needDensity = true;
			this.setUnknown();
		}
		
		public virtual void  setActive()
		{
			for (int i = 0; i < 3; i++)
				graphic[i].setAt(GRAPHIC_COLOR, 0, activeColour);
		}
		
		public override void  activate()
		{
			setActive();
		}
		
		public virtual void  setDensity(double minDensity, double maxDensity)
		{
			this.needDensity = false;
			this.minDensity = minDensity;
			this.maxDensity = maxDensity;
			this.setValid();
		}
		public virtual double getMinDensity()
		{
			return minDensity;
		}
		public virtual double getMaxDensity()
		{
			return maxDensity;
		}
		
		public virtual void  setDensityUnknown()
		{
			this.needDensity = true;
			this.setUnknown();
		}
		
		public virtual bool getNeedDensity()
		{
			return needDensity;
		}
		
		private void  setValid()
		{
			for (int i = 0; i < 3; i++)
				graphic[i].setAt(GRAPHIC_COLOR, 0, validColour);
		}
		
		private void  setUnknown()
		{
			for (int i = 0; i < 3; i++)
				graphic[i].setAt(GRAPHIC_COLOR, 0, unknownColour);
		}
		/// <summary>
		/// Runs before any instance is built, so the setUnknown call in each constructor already
		/// sees the assigned gray value.
		/// </summary>
		static DensitySeedPoint()
		{
			unknownColour = ColorManager.colourInt(ColorManager.NAMED.GRAY, (System.Single) (0.8));
			activeColour = ColorManager.colourInt(ColorManager.NAMED.GREEN, (System.Single) (1.0));
			validColour = ColorManager.colourInt(ColorManager.NAMED.RED, (System.Single) (1.0));
		}
	}
}
