/*
 * Adjusts a displayed-area data set so the image appears zoomed, by moving its two corner arrays,
 * ulc and lrc, inward or outward. The static zoom by factor turns a target factor into pixel
 * offsets and passes them to the static zoom by offsets. That overload applies the flip and
 * rotation read from the spatial-transformation set and writes both corners back in one update.
 * getZoomFactor works the other way, dividing the image extent along its larger side by the
 * displayed extent. The instance overloads pass in the base class's displayed area and spatial
 * transformation.
 */
namespace lornevia.application.imaging.utilities
{
	using System;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.imaging;
	using lornevia.util;
	
	public class GeomTrafoExt : lornevia.imaging.GeomTrafo
	{
		
		private const System.String sYes = "Y";
		private const System.String sNo = "N";
		private const System.String sScaleToFit = "SCALE TO FIT";
		
		public GeomTrafoExt(lornevia.data.model.DataSet da, lornevia.data.model.DataSet st) : 
			base(da, st)
		{
		}
		
		public static void  zoom(lornevia.data.model.DataSet image, lornevia.data.model.DataSet da, lornevia.data.model.DataSet st, double zoomFactor)
		{
			// Width and height are cut to short; a missing or null value in either leaves the area
			// untouched.
			short width, height;
			if (image.contains(2621457) && image.contains(2621456) && !image.isDBNull(2621457) && !image.isDBNull(2621456))
			{
				width = (short) image.getIntAt(2621457, 0);
				height = (short) image.getIntAt(2621456, 0);
			}
			else
			{
				return ;
			}
			
			int[] ulc, lrc;
			if (da.contains(7340114) && !da.isDBNull(7340114) && da.contains(7340115) && !da.isDBNull(7340115))
			{
				ulc = (int[]) da.get(7340114).toArray();
				lrc = (int[]) da.get(7340115).toArray();
			}
			else
			{
				return ;
			}
			
			int w1 = (int) (System.Math.Abs(lrc[0] - ulc[0]));
			int h1 = (int) (System.Math.Abs(lrc[1] - ulc[1]));
			// Each offset is half the gap between the current extent and the image size divided by
			// the factor; e.g. corners 1..512 (w1 511), width 512, factor 2 give (511 - 256) / 2 =
			// 127 per side.
			int dx = (int) (w1 - com.ms.vjsharp.util.Utilities.doubleToInt(width / zoomFactor)) / 2;
			int dy = (int) (h1 - com.ms.vjsharp.util.Utilities.doubleToInt(height / zoomFactor)) / 2;
			
			zoom(da, st, dx, dy);
		}
		
		public static void  zoom(lornevia.data.model.DataSet da, lornevia.data.model.DataSet st, int deltaX, int deltaY)
		{
			if (da == null)
			{
				return ;
			}
			
			// Only areas whose 7340288 value is missing, null or "SCALE TO FIT" are changed; any
			// other value returns with no change.
			if (da.contains(7340288) && !da.isDBNull(7340288) && !(sScaleToFit).Equals((System.String) da.getAt(7340288, 0, (System.Object) sScaleToFit)))
			{
				return ;
			}
			
			bool bFlipped = false;
			int rotation = 0;
			if (st != null)
			{
				if (st.contains(7340097) && !st.isDBNull(7340097))
				{
					// Flip is on only when the value reads "Y".
					bFlipped = (sYes).Equals(st.getAt(7340097, 0, (System.Object) sNo).ToString());
				}
				if (st.contains(7340098) && !st.isDBNull(7340098))
				{
					rotation = st.getIntAt(7340098, 0);
				}
			}
			
			int[] ulc, lrc;
			if (da.contains(7340114) && !da.isDBNull(7340114) && da.contains(7340115) && !da.isDBNull(7340115))
			{
				ulc = (int[]) da.get(7340114).toArray();
				lrc = (int[]) da.get(7340115).toArray();
			}
			else
			{
				return ;
			}
			// Each rotation chooses which way each corner moves on each axis; flip negates the x
			// offset at 0 and 180 and the y offset at 90 and 270, and any rotation other than 90,
			// 180 or 270 takes the default case.
			switch (rotation)
			{
				
				case 90: 
					ulc[0] = ulc[0] + deltaX;
					ulc[1] = ulc[1] - (bFlipped ? - deltaY:deltaY);
					lrc[0] = lrc[0] - deltaX;
					lrc[1] = lrc[1] + (bFlipped ? - deltaY:deltaY);
					break;
				
				
				case 180: 
					ulc[0] = ulc[0] - (bFlipped ? - deltaX:deltaX);
					ulc[1] = ulc[1] - deltaY;
					lrc[0] = lrc[0] + (bFlipped ? - deltaX:deltaX);
					lrc[1] = lrc[1] + deltaY;
					break;
				
				
				case 270: 
					ulc[0] = ulc[0] - deltaX;
					ulc[1] = ulc[1] + (bFlipped ? - deltaY:deltaY);
					lrc[0] = lrc[0] + deltaX;
					lrc[1] = lrc[1] - (bFlipped ? - deltaY:deltaY);
					break;
				
				
				default: 
					// With no rotation and no flip, positive offsets pull both corners inward,
					// narrowing the area; negative ones widen it.
					ulc[0] = ulc[0] + (bFlipped ? - deltaX:deltaX);
					ulc[1] = ulc[1] + deltaY;
					lrc[0] = lrc[0] - (bFlipped ? - deltaX:deltaX);
					lrc[1] = lrc[1] - deltaY;
					break;
				
			}
			// Both corners are written between beginUpdate and endUpdate as one update.
			da.beginUpdate();
			da.set(7340114, ulc);
			da.set(7340115, lrc);
			da.endUpdate();
		}
		
		public  virtual void  zoom(lornevia.data.model.DataSet image, double zoomFactor)
		{
			zoom(image, getDisplayedArea(), getSpatialTransformation(), zoomFactor);
		}
		
		public  virtual void  zoom(int deltaX, int deltaY)
		{
			zoom(getDisplayedArea(), getSpatialTransformation(), deltaX, deltaY);
		}
		
		public  virtual double getZoomFactor(lornevia.data.model.DataSet image)
		{
			return getZoomFactor(image, getDisplayedArea());
		}
		
		public static double getZoomFactor(lornevia.data.model.DataSet image, lornevia.data.model.DataSet da)
		{
			double functionReturnValue = 0;
			if (da == null)
			{
				// Returns 0 for a null area, and likewise when the image size or either corner is
				// missing.
				functionReturnValue = 0;
			}
			else
			{
				short width, height;
				if (image.contains(2621457) && image.contains(2621456) && !image.isDBNull(2621457) && !image.isDBNull(2621456))
				{
					width =
						(short) image.getIntAt(2621457, 0);
					height =
						(short) image.getIntAt(2621456, 0);
				}
				else
				{
					functionReturnValue = 0;
					return functionReturnValue;
				}

				int[] ulc, lrc;
				if (da.contains(7340114) && !da.isDBNull(7340114) && da.contains(7340115) && !da.isDBNull(7340115))
				{
					ulc = (int[]) da.getAt(7340114).toArray();
					lrc = (int[]) da.getAt(7340115).toArray();
				}
				else
				{
					functionReturnValue = 0;
					return functionReturnValue;
				}
				
				// Uses the larger side, height winning only when strictly larger; e.g. a 512 x 512
				// image with corners 1..256 gives 511 / 255, about 2.004, and equal corners divide
				// by zero, giving infinity or NaN.
				if (height > width)
				{
					functionReturnValue = (double) (height - 1) / (double) System.Math.Abs(lrc[1] - ulc[1]);
				}
				else
				{
					functionReturnValue = (double) (width - 1) / (double) System.Math.Abs(lrc[0] - ulc[0]);
				}
			}
			return functionReturnValue;
		}
	}
}
