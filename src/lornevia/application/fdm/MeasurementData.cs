/*
 * Turns the contours drawn on an ordered stack of slices into measurements. Each slice gets a
 * binary mask, with included contours united and excluded ones cut out, and a slice without
 * contours between two contoured slices borrows the mask of the nearer one. calculateMeasurements
 * needs the slice indices in ascending order. It accumulates pixel statistics and a trapezoidal
 * volume, and for each slice it sums the longest in-mask diameter of every connected region,
 * keeping the slice with the largest sum. The call for the last index finishes the run: it
 * computes perpendicular extents, the who product, height, mean and standard deviation, then sets
 * finished. calculateVolume runs only the mask and volume steps, on the same running fields.
 */
namespace lornevia.application.fdm
{
	using Lornevia.Segmentation.Framework;
	using PointF = System.Drawing.PointF;
	using System.Windows.Forms;
	using java.awt;
	using java.util;
	using java.lang;
	using System = global::System;
	using System.Collections.Generic;
	/// <summary>
	/// Holds the running state of one measurement pass over the slices given to the constructor;
	/// the values returned by the get methods are complete only once measurementsCalculated returns
	/// true.
	/// </summary>
	public class MeasurementData
	{
		public virtual double getMin()
		{
			return min;
		}
		public virtual double getMax()
		{
			return max;
		}
		public virtual double getMean()
		{
			return mean;
		}
		public virtual double getStdDev()
		{
			return stdDev;
		}
		public virtual double getVolume()
		{
			return volume;
		}
		public virtual double getRecist()
		{
			return recist;
		}
		public virtual double getPerpendicular()
		{
			return this.perpendicular;
		}
		public virtual double getWho()
		{
			return this.who;
		}
		/// <summary>
		/// Copies every in-mask pixel value gathered by calculatePixelStatistics, appended slice by
		/// slice in call order, into a new float array; it is empty before any slice with a mask
		/// has been measured.
		/// </summary>
		public virtual float[] getTumorValues()
		{
			float[] array;
			int i;
			int num = this.pixelValuesInROI.size();
			if (num >= 0)
			{
			}
			else
			{
				throw new NegativeArraySizeException();
			}
			array = new float[num];
			for (i = 0; i < array.Length; ++i)
			{
				array[i] = (float)this.pixelValuesInROI.get(i);
			}
			return array;
		}
		public virtual string getRecistImageSopInstanceUid()
		{
			// recistImageNumber stays -1 until a slice yields a positive diameter, so null means
			// no diameter was found; otherwise it indexes the contoured slice whose mask produced
			// it, which can differ from the slice being measured.
			if (this.recistImageNumber >= 0)
			{
				return this.images[this.recistImageNumber].getSopInstanceUid();
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Returns a read-only view holding one Point[2] diameter pair per connected region of the
		/// widest slice, followed by any perpendicular pairs appended by calculateMaxPerpendicular;
		/// empty when no diameter was found.
		/// </summary>
		public virtual java.util.List getMaxDiameterPoints()
		{
			if (this.maxDiameterPoints != null)
			{
				return Collections.unmodifiableList(this.maxDiameterPoints);
			}
			else
			{
				return new ArrayList(0);
			}
		}
		public virtual double getHeight()
		{
			return height;
		}
		public virtual bool measurementsCalculated()
		{
			return finished;
		}
		
		/// <summary>
		/// Slices in stack order; every index passed in or stored below refers to this array.
		/// </summary>
		private Image[] images;
		private double recist;
		private double height;
		private double volume;
		private double who;
		private double perpendicular;
		/// <summary>
		/// Index range of the slices that received a mask; -1 until the first one, which is always
		/// a slice with its own included contours.
		/// </summary>
		private int firstImageIndex;
		private int lastImageIndex;
		/// <summary>
		/// Contoured slice whose mask gave the largest diameter sum, whereas contourImageNumber is
		/// the contoured slice used for the slice now being processed, either itself or the one it
		/// borrows from.
		/// </summary>
		private int recistImageNumber;
		private int contourImageNumber;
		/// <summary>
		/// Area and image of the last masked slice, needed for the trapezoid between it and the
		/// next one.
		/// </summary>
		private double previousArea;
		/// <summary>
		/// Parallel lists for the widest slice: endPoints holds each region's boundary Polygon and
		/// maxDiameterPoints the Point[2] of its diameter at the same index;
		/// calculateMaxPerpendicular relies on that alignment.
		/// </summary>
		private ArrayList maxDiameterPoints;
		private ArrayList endPoints;
		private Image previousImage;
		private double[] pixelSpacing;
		/// <summary>
		/// Unit normal of the slice plane, used to measure the separation between slices along it.
		/// </summary>
		private Vector3D normal;
		/// <summary>
		/// Set once the last index is processed; afterwards calculateMeasurements returns masks
		/// without adding to any totals.
		/// </summary>
		private bool finished;
		/// <summary>
		/// Every in-mask pixel value; the totals below keep count, sum and sum of squares so that
		/// mean and standard deviation need only one pass.
		/// </summary>
		private ArrayList pixelValuesInROI;
		/// <summary>Tolerance of the perpendicular's geometry, in pixels.</summary>
		private static double EPSILON = 0.01;
		private int totalPixelsInROI;
		private double min;
		private double max;
		private double mean;
		private double stdDev;
		private double totalPixelValues;
		private double totalSquaredPixelValues;
		/// <summary>
		/// Size of the first slice; every per-contour mask is built at this size.
		/// </summary>
		private int rows;
		private int columns;
		/// <summary>
		/// Mask of the widest slice, kept for the inside-region test of perpendicular segments.
		/// </summary>
		private bool[,] recistImageMaskData;
		
		/// <summary>
		/// Takes spacing, orientation and size from the first slice only, so every slice is treated
		/// as sharing them; images needs at least one element.
		/// </summary>
		public MeasurementData(Image[] images)
		{
			this.images = images;
			pixelSpacing = images[0].getPixelSpacing();
			recist = 0.0;
			volume = 0.0;
			height = 0.0;
			who = 0.0;
			perpendicular = 0.0;
			previousArea = 0.0;
			firstImageIndex = - 1;
			lastImageIndex = - 1;
			recistImageNumber = - 1;
			maxDiameterPoints = null;
			endPoints = null;
			previousImage = null;
			finished = false;
			
			pixelValuesInROI = new ArrayList();
			totalPixelsInROI = 0;
			totalPixelValues = 0;
			totalSquaredPixelValues = 0;
			// Seeded with extreme values so the first in-mask pixel replaces both.
			min = System.Int32.MaxValue;
			max = System.Int32.MinValue;
			mean = 0;
			stdDev = 0;
			
			double[] orientation = images[0].getImageOrientation();
			Vector3D vector1 = new Vector3D(orientation[0], orientation[1], orientation[2]);
			Vector3D vector2 = new Vector3D(orientation[3], orientation[4], orientation[5]);
			// The two three-value direction vectors stored in the orientation span the slice
			// plane, and their cross product is perpendicular to it.
			normal = Vector3D.Cross(vector1, vector2);
			normal.Normalize();
            rows = images[0].getRows();
            columns = images[0].getColumns();
		}
		
		/// <summary>
		/// Builds the mask for slice index and folds it into the totals, returning it, or null when
		/// the slice gets none. Indices must arrive in ascending order because gap filling, the
		/// volume trapezoids and the first/last range all depend on the previous call.
		/// </summary>
		public virtual Mask2D calculateMeasurements(int index)
		{
			Image image = images[index];
			Mask2D mask = null;
			
			if (image.hasIncludedContours())
			{
				contourImageNumber = index;
				mask = getMask(image);
			}
			else if (firstImageIndex >= 0)
			{
				// A slice without contours borrows a mask only after an earlier slice had one and
				// only when a later contoured slice exists, so slices before the first or after
				// the last contour get null.
				Image image1 = getClosestImageWithContours(index);
				
				if (image1 != null)
				{
					mask = getMask(image1);
				}
			}
			
			if (mask != null)
			{
				// After finishing, masks are still returned, but no totals change.
				if (finished)
				{
					return mask;
				}
				
				// Statistics read the current slice's pixels even when the mask is borrowed from a
				// neighbour.
				calculatePixelStatistics(image.getPixelData(), mask);
				
				if (firstImageIndex == - 1)
				{
					firstImageIndex = index;
				}
				
				lastImageIndex = index;
				// Mask area scaled by both pixel spacings into physical units.
				double area = mask.Area * pixelSpacing[0] * pixelSpacing[1];
				
				// Trapezoid rule: areas of 100 and 120 mm² lying 2 mm apart add (100+120)*2/2 =
				// 220. The first masked slice instead adds half its own slab, area*thickness/2,
				// and the last index adds the closing half.
				if (previousImage != null)
				{
					double dist = getDistance(previousImage, image);
					volume += (previousArea + area) * dist / 2.0;
				}
				else
				{
					volume += area * image.getSliceThickness() / 2.0;
				}
				
				previousArea = area;
				previousImage = image;
				
				if (area > 0)
				{
					ArrayList diameterPoints = new ArrayList();
					ArrayList endPoints = new ArrayList();
					double diameter = calculateDiameter(mask, endPoints, diameterPoints);
					
					// The strict comparison keeps the earlier slice on ties; the mask data and
					// both lists are replaced together so they always describe the same slice.
					if (recist < diameter)
					{
						recist = diameter;
						maxDiameterPoints = diameterPoints;
						this.endPoints = endPoints;
						recistImageNumber = contourImageNumber;
						recistImageMaskData = mask.Data;
					}
				}
			}
			
			// Finalisation runs once, on the last index; the closing half slab uses the last
			// image's thickness.
			if (index == images.Length - 1 && !finished)
			{
				if (previousImage != null)
				{
					volume += previousArea * image.getSliceThickness() / 2.0;
				}
				
				if (recistImageNumber >= 0)
				{
					calculateMaxPerpendicular();
				}
				
				calculateHeight();
				
				if (totalPixelsInROI > 0)
				{
					mean = totalPixelValues / totalPixelsInROI;
                    // Population standard deviation from the running sums: values 2 and 4 give
                    // mean 3 and mean of squares 10, so sqrt(10-9) = 1.
                    stdDev = Math.sqrt(totalSquaredPixelValues / totalPixelsInROI - mean * mean);
				}
				else
				{
					// Without any in-mask pixel the seeded extremes would be reported, so min and
					// max become 0.
					min = 0;
					max = 0;
				}
				
				finished = true;
			}
			
			return mask;
		}
		
		/// <summary>
		/// Runs only mask selection and volume accumulation over every slice in order, skipping
		/// statistics and diameters, and ends with finished set.
		/// </summary>
		public virtual void calculateVolume()
		{
			for (int index = 0; index < images.Length; index++)
			{
				calculateVolume(index);
			}
		}
		
		/// <summary>
		/// Same steps as the volume part of calculateMeasurements, sharing previousImage,
		/// previousArea and volume with it.
		/// </summary>
		private void  calculateVolume(int index)
		{
			Image image = images[index];
			Mask2D mask = null;
			
			if (image.hasIncludedContours())
			{
				contourImageNumber = index;
				mask = getMask(image);
			}
			else if (firstImageIndex >= 0)
			{
				Image image1 = getClosestImageWithContours(index);
				
				if (image1 != null)
				{
					mask = getMask(image1);
				}
			}
			
			if (mask != null)
			{
				if (firstImageIndex == - 1)
				{
					firstImageIndex = index;
				}
				
				lastImageIndex = index;
				
				double area = mask.Area * pixelSpacing[0] * pixelSpacing[1];
				
				if (previousImage != null)
				{
					double dist = getDistance(previousImage, image);
					volume += (previousArea + area) * dist / 2.0;
				}
				else
				{
					volume += area * image.getSliceThickness() / 2.0;
				}
				
				previousArea = area;
				previousImage = image;
			}
			
			if (index == images.Length - 1)
			{
				if (previousImage != null)
				{
					volume += previousArea * image.getSliceThickness() / 2.0;
				}
				
				finished = true;
			}
		}
		
		/// <summary>
		/// Rasterises each contour into its own mask, unites the included ones, unites the excluded
		/// ones into holes, then removes the holes; a ring, for instance, is an included outer
		/// contour plus an excluded inner one.
		/// </summary>
		public virtual Mask2D getMask(Image image)
		{
			Mask2D mask = new Mask2D(image.getColumns(), image.getRows());
			Mask2D holes = null;
			Contour[] contours = image.getContours();
			
			for (int index = 0; index < contours.Length; index++)
			{
				Mask2D contourMask = new Mask2D(columns, rows);
				contourMask.AddContourn(getContourPoints(contours[index]));
				
				if (contours[index].getInclude())
				{
					mask.Or(contourMask);
				}
				else
				{
					if (holes == null)
					{
						holes = new Mask2D(columns, rows);
					}
					
					holes.Or(contourMask);
				}
			}
			
			// With no excluded contour the united mask is returned as it is.
			if (holes == null)
				return mask;
			
			Mask2D result = new Mask2D(mask);
			result.Minus(holes);
			
			return result;
		}
		
		/// <summary>
		/// Pixel data is a flat row-major array indexed y*width+x, while mask data is indexed [x,
		/// y]; squares are formed in double so large values keep their precision.
		/// </summary>
		private void  calculatePixelStatistics(float[] pixelValues, Mask2D mask)
		{
			bool[,] maskData = mask.Data;
			int width = mask.Width;
			int height = mask.Height;
			
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int index = y * width + x;
					
					// check if this pixel is inside the mask
					if (maskData[x, y])
					{
						float pixelValue = pixelValues[index];
						pixelValuesInROI.add(pixelValue);
						totalPixelsInROI++;
						totalPixelValues += pixelValue;
						totalSquaredPixelValues += (double) pixelValue * (double) pixelValue;
                        min = Math.min(min, (double) pixelValue);
                        max = Math.max(max, (double) pixelValue);
					}
				}
			}
		}
		
		/// <summary>
		/// Picks whichever is nearer along the normal, the closest contoured slice before index or
		/// the closest after it, and records its index in contourImageNumber; ties go to the
		/// earlier one. Returns null when index is not past firstImageIndex or no contoured slice
		/// follows.
		/// </summary>
		private Image getClosestImageWithContours(int index)
		{
			Image prevImage = null;
			Image nextImage = null;
			int prevImageNumber = - 1;
			int nextImageNumber = - 1;
			
			if (firstImageIndex == - 1 || index <= firstImageIndex)
			{
				return null;
			}
			
			for (int imageIndex = index - 1; imageIndex >= firstImageIndex; imageIndex--)
			{
				if (images[imageIndex].hasIncludedContours())
				{
					prevImage = images[imageIndex];
					prevImageNumber = imageIndex;
					break;
				}
			}
			
			for (int imageIndex = index + 1; imageIndex < images.Length; imageIndex++)
			{
				if (images[imageIndex].hasIncludedContours())
				{
					nextImage = images[imageIndex];
					nextImageNumber = imageIndex;
					break;
				}
			}
			
			if (nextImage == null)
				return null;
			
			double prevDist = getDistance(images[index], prevImage);
			double nextDist = getDistance(images[index], nextImage);
			
			if (prevDist <= nextDist)
			{
				contourImageNumber = prevImageNumber;
				return prevImage;
			}
			else
			{
				contourImageNumber = nextImageNumber;
				return nextImage;
			}
		}
		
		/// <summary>
		/// Sums one longest diameter per 8-connected region. Each scan finds the first remaining
		/// pixel of a mask copy, getPolygon erases that region and returns its boundary, and
		/// scanning repeats until nothing is left. Regions with at least two boundary points append
		/// the boundary to endPoints and the diameter pair to diameterPoints at matching positions.
		/// </summary>
		private double calculateDiameter(Mask2D mask, ArrayList endPoints, ArrayList diameterPoints)
		{
            bool boolean = true;
			int height = mask.Height;
			int width = mask.Width;
			bool[,] imageMap = mask.Data;
			int num = width;
			int num2 = height;
			bool[,] imageMap2;
			int i;
			int j;
			double result = 0;
			bool noPixelsLeft = true;
			
			if (num2 >= 0 && num >= 0)
			{
			}
			else
			{
				throw new NegativeArraySizeException();
			}
			
			// The copy is needed because getPolygon clears pixels, while the inside test must
			// still see the whole mask.
			imageMap2 = new bool[num, num2];
			
			for (i = 0; i < height; i++)
			{
				for (j = 0; j < width; j++)
				{
					imageMap2[j, i] = imageMap[j, i];
				}
			}
			
			while (noPixelsLeft == boolean)
			{
				noPixelsLeft = false;
				
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						if (imageMap2[x, y])
						{
							Polygon p = getPolygon(y, x, imageMap2, width, height);
							
							if (p.npoints >= 2)
							{
								num2 = 2;
								
								if (num2 >= 0)
								{
								}
								else
								{
									throw new NegativeArraySizeException();
								}
								
								Point[] diameterArray = new Point[num2];
								// The diameter is tested against the untouched original mask, not
								// the eroded copy.
								double diameter = calculatePolygonDiameter(imageMap, p, diameterArray);
								result += diameter;
								endPoints.add(p);
								diameterPoints.add(diameterArray);
							}
							
							noPixelsLeft = true;
							// Breaking restarts the scan from the top after each region, so the
							// outer loop runs once per region plus one empty scan.
							break;
						}
					}
					
					if (noPixelsLeft == boolean)
					{
						break;
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Depth-first flood fill from the seed over the eight neighbours sharing the seed's value.
		/// It marks the region in visitedPixels and clears it from imageMap, then traces the
		/// region's boundary; a 2x2 block seeded at its top-left pixel marks all four pixels.
		/// </summary>
		private Polygon getPolygon(int ySeed, int xSeed, bool[,] imageMap, int width, int height)
		{
			int num = width * height;
			
			if (num >= 0)
			{
			}
			else
			{
				throw new NegativeArraySizeException();
			}
			
            bool[] visitedPixels = new bool[num];
            Stack pixelStack = new Stack();
            bool mapValue = imageMap[xSeed, ySeed];
            num = 8;

            if (num >= 0)
            {
            }
            else
            {
                throw new NegativeArraySizeException();
            }

            // All eight neighbours are used, so pixels touching only diagonally still form one
            // region.
            Point[] directions = new Point[num];
            directions[0] = new Point(- 1, 0);
            directions[1] = new Point(- 1, 1);
            directions[2] = new Point(0, 1);
            directions[3] = new Point(1, 1);
            directions[4] = new Point(1, 0);
            directions[5] = new Point(1, - 1);
            directions[6] = new Point(0, - 1);
            directions[7] = new Point(- 1, - 1);

            pixelStack.push(new Point(xSeed, ySeed));
			visitedPixels[ySeed * width + xSeed] = true;
			imageMap[xSeed, ySeed] = false;
			
			while (!(pixelStack.empty()))
			{
				Point actualPosition = (Point) pixelStack.pop();
				
				for (int i = 0; i < directions.Length; i++)
				{
					Point direction = directions[i];
					int xcoord = actualPosition.x + direction.x;
					int ycoord = actualPosition.y + direction.y;
					
					if (xcoord >= 0 && xcoord < width && ycoord >= 0 && ycoord < height)
					{
						if (imageMap[xcoord, ycoord] == mapValue && !visitedPixels[ycoord * width + xcoord])
						{
							visitedPixels[ycoord * width + xcoord] = true;
							imageMap[xcoord, ycoord] = false;
							pixelStack.push(new Point(xcoord, ycoord));
						}
					}
				}
			}

            Polygon endPoints = getMaskEndPoints(xSeed, ySeed, visitedPixels, width, height);
			return endPoints;
		}
		
		/// <summary>
		/// Traces the outer boundary of the marked region, starting from its first pixel in
		/// row-major order, and returns the boundary pixels in walk order. A single pixel returns
		/// itself; two adjacent pixels A and B walk A,B,A,B, which closes the loop and leaves A,B.
		/// </summary>
		private Polygon getMaskEndPoints(int ySeed, int xSeed, bool[] imageMap, int width, int height)
		{
            bool foreground = true;
			Polygon points = new Polygon();
			ArrayList contours = new ArrayList();
			int num = width * height;
			
			if (num >= 0)
			{
			}
			else
			{
				throw new NegativeArraySizeException();
			}
			
            bool[] exploredPixels = new bool[num];
            Point startingPosition = new Point();
            bool found = false;
            int i;
            int j;
            Point[] directions;
            int lastDir = 7;

			for (i = 0; i < height && !found; i++)
			{
				for (j = 0; j < width && !found; j++)
				{
					if (imageMap[i * width + j] == foreground)
					{
						found = true;
						startingPosition.x = j;
						startingPosition.y = i;
					}
				}
			}
			
			if (!found)
				return points;
			
			num = 8;
			
			if (num >= 0)
			{
			}
			else
			{
				throw new NegativeArraySizeException();
			}
			
			// Offsets run counter-clockwise on screen, with y growing downwards: east, north-east,
			// north, north-west, west, south-west, south, south-east.
			Point[] directionOffsets = new Point[num];
            directionOffsets[0] = new Point(1, 0);
            directionOffsets[1] = new Point(1, - 1);
            directionOffsets[2] = new Point(0, - 1);
            directionOffsets[3] = new Point(- 1, - 1);
            directionOffsets[4] = new Point(- 1, 0);
            directionOffsets[5] = new Point(- 1, 1);
            directionOffsets[6] = new Point(0, 1);
            directionOffsets[7] = new Point(1, 1);
            directions = directionOffsets;
			contours.add(new Point(startingPosition.x, startingPosition.y));
			exploredPixels[startingPosition.y * width + startingPosition.x] = true;
			
			while (true)
			{
				bool neighbourFound = false;
				
				// left neighbours take precedence
				for (int step = 0; step < 7; step++)
				{
					// The search restarts behind the last move and tries only seven of the eight
					// directions: lastDir 7 (odd) tries 5,6,7,0,1,2,3, and lastDir 0 (even) tries
					// 7,0,1,2,3,4,5.
					int nextDir = (lastDir % 2)!=0 ? (lastDir + 6 + step) % 8 : (lastDir + 7 + step) % 8;
					int xcoord = startingPosition.x + directions[nextDir].x;
					
					if (xcoord < 0 || xcoord >= width)
					{
						continue;
					}
					
					int ycoord = startingPosition.y + directions[nextDir].y;
					
					if (ycoord < 0 || ycoord >= height)
					{
						continue;
					}
					
					if (imageMap[ycoord * width + xcoord] == foreground)
					{
						startingPosition.x = xcoord;
						startingPosition.y = ycoord;
						contours.add(new Point(startingPosition.x, startingPosition.y));
						exploredPixels[startingPosition.y * width + startingPosition.x] = true;
						lastDir = nextDir;
						neighbourFound = true;
						break;
					}
				}
				
				int numContourPoints = contours.size();
				
				// returning to the first point, end of contour (or second, if on the edge)
				if (numContourPoints >= 4)
				{
					Point pointFirst = (Point) contours.get(0);
					Point pointSecond = (Point) contours.get(1);
					Point pointLast = (Point) contours.get(numContourPoints - 2);
					Point pointFinal = (Point) contours.get(numContourPoints - 1);
					
					// The walk is closed when its last two points repeat its first two, meaning it
					// has left the start towards the same second pixel again.
					if (pointFirst.x == pointLast.x && pointFirst.y == pointLast.y && pointSecond.x == pointFinal.x && pointSecond.y == pointFinal.y)
					{
						break;
					}
					else if (contours.get(numContourPoints - 2) ==  contours.get(0) && contours.get(numContourPoints - 1) ==  contours.get(1))
					{
						break;
					}
				}
				
				// fell through..
				if (!neighbourFound && numContourPoints < 4)
				{
					// An isolated pixel finds no neighbour and holds a single point, which is
					// returned untrimmed.
					for (int pointIndex = 0; pointIndex < contours.size(); pointIndex++)
					{
						Point p = (Point) contours.get(pointIndex);
						points.addPoint(p.x, p.y);
					}
					
					return points;
				}
				
				// Caps the walk at 10000 points so it ends even if it never closes.
				if (numContourPoints >= 10000)
				{
					break;
				}
			}
			
			// When the walk closed, the last two points repeat these two, so dropping them leaves
			// the loop without its repeated start.
			contours.remove(0);
			contours.remove(0);
			
			for (int pointIndex = 0; pointIndex < contours.size(); pointIndex++)
			{
				Point p = (Point) contours.get(pointIndex);
				points.addPoint(p.x, p.y);
			}
			
			return points;
		}
		
		/// <summary>
		/// Checks every pair of boundary points and keeps the farthest pair whose joining segment
		/// stays inside the mask, comparing squared distances and taking the root once. Each axis
		/// counts inclusive extents, (|dx|+1)*spacing: points 0 and 9 on one row with spacing 0.5
		/// give sqrt(5²+0.5²) ≈ 5.02.
		/// </summary>
		private double calculatePolygonDiameter(bool[,] maskData, Polygon polygon, Point[] diameterPoints)
		{
			double result = 0;
			
			for (int i = 0; i < polygon.npoints - 1; i++)
			{
				Point point1 = new Point(polygon.xpoints[i], polygon.ypoints[i]);
				
				for (int j = i + 1; j < polygon.npoints; j++)
				{
					Point point2 = new Point(polygon.xpoints[j], polygon.ypoints[j]) ;
					double xd = (Math.abs(point1.x - point2.x) + 1) * pixelSpacing[0];
					double yd = (Math.abs(point1.y - point2.y) + 1) * pixelSpacing[1];
					double dist = xd * xd + yd * yd ;
					PointF p1 = new PointF(point1.x, point1.y);
					PointF p2 = new PointF(point2.x, point2.y);
					
					if (dist > result && segmentInsidePolygon(p1, p2, maskData))
					{
						result = dist;
						diameterPoints[0] = point1;
						diameterPoints[1] = point2;
					}
				}
			}
			
            return Math.sqrt(result);
		}
		
		/// <summary>
		/// Recursively bisects the segment and checks each rounded midpoint in the mask until both
		/// halves span at most one pixel per axis; from (0,0) to (4,0) it tests (2,0), then (1,0)
		/// and (3,0). The endpoints themselves are never tested.
		/// </summary>
		private bool segmentInsidePolygon(PointF p1, PointF p2, bool[,] maskData)
		{
			if (Math.abs(p1.X - p2.X) <= 1.0F && Math.abs(p1.Y - p2.Y) <= 1.0F)
				return true;
			
			// use a point mid-way between p1 and p2 to make sure
			// both p1 and p2 are inside the polygon
			PointF pM = new PointF((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
			Point p = new Point(Math.round(pM.X), Math.round(pM.Y));
			
			if (! maskData[p.x, p.y])
				return false;
			
            return segmentInsidePolygon(p1, pM, maskData) && segmentInsidePolygon(pM, p2, maskData);
		}
		
		/// <summary>
		/// For each region of the widest slice, every boundary point except the diameter's ends
		/// casts a line perpendicular to the diameter. Where that line meets a boundary edge, the
		/// longest segment staying inside recistImageMaskData sets length. perpendicular keeps the
		/// longest length over all regions, and who becomes the sum of diameter times length per
		/// region.
		/// </summary>
		private void  calculateMaxPerpendicular()
		{
			if (endPoints == null)
				return;
			
			double result = 0;
			Point[] perpPoints = null;
			double length = 0.0;
			
			for (int i1 = 0; i1 < endPoints.size(); i1++)
			{
				length = 0.0;
				Polygon poly = (Polygon) endPoints.get(i1);
				ArrayList polygon = new ArrayList();
				
				for (int index = 0; index < poly.npoints; ++index)
				{
					Point p = new Point(poly.xpoints[index], poly.ypoints[index]);
					polygon.add(p);
				}
				
				// Repeating the first point closes the polygon so that the last edge runs back to
				// the start.
				Point p0 = new Point(poly.xpoints[0], poly.ypoints[0]);
				polygon.add(p0);
				Point[] maxDiameterLine = (Point[]) maxDiameterPoints.get(i1);
				// The diameter is recomputed with the same inclusive +1 pixel extents as
				// calculatePolygonDiameter.
				double xd = (Math.abs(maxDiameterLine[0].x - maxDiameterLine[1].x) + 1) * pixelSpacing[0];
				double yd = (Math.abs(maxDiameterLine[0].y - maxDiameterLine[1].y) + 1) * pixelSpacing[1];
                double absDiameter = Math.sqrt(xd * xd + yd * yd);
				ArrayList points = new ArrayList(polygon);

				while (points.size() > 0)
				{
					Point p = (Point) points.get(0);
					points.remove(0);
					
					// don’t calculate distances to points defining maximum diameter
					if (!p.Equals(maxDiameterLine[0]) && !p.Equals(maxDiameterLine[1]))
					{
						ArrayList intersections = new ArrayList();
						
						// find intersection with polygon
						for (int j = 0; j < polygon.size() - 1; j++)
						{
							Point polyp1 = (Point) polygon.get(j);
							Point polyp2 = (Point) polygon.get(j + 1);
							
							if (!p.Equals(polyp1) && !p.Equals(polyp2))
							{
								PointF intersectionPoint = getPerpendicularIntersectionPoint(p, maxDiameterLine[0], maxDiameterLine[1], polyp1, polyp2);
								
								if (!PointF.Empty.Equals(intersectionPoint))
								{
									intersections.add(intersectionPoint);
									// An intersection landing on a boundary point still queued in
									// points removes that point, so it is not used as a start
									// later.
									int l1 = pointInList(intersectionPoint, points);
									
									if (l1 >= 0)
										points.remove(l1);
								}
							}
						}
						
						// find point with max distance
						for (int j = 0; j < intersections.size(); j++)
						{
							PointF intersectionPoint = (PointF) intersections.get(j);
							// Perpendicular lengths use plain coordinate differences, without the
							// +1 used for diameters.
							xd = Math.abs(p.x - intersectionPoint.X) * (pixelSpacing[0]);
							yd = Math.abs(p.y - intersectionPoint.Y) * (pixelSpacing[1]);
                            double distance = Math.sqrt(xd * xd + yd * yd);

                            PointF startPoint = new PointF(p.x, p.y);
                            
                            if (length < distance && segmentInsidePolygon(startPoint, intersectionPoint, recistImageMaskData))
                            {
                                p0 = new Point(Math.round(intersectionPoint.X), Math.round(intersectionPoint.Y));
								length = distance;
                                Point[] intersectPoints = new Point[2];
								intersectPoints[0] = p;
								intersectPoints[1] = p0;
								perpPoints = intersectPoints;
                            }
							
							if (length > perpendicular)
								perpendicular = length;
						}
					}
				}
				
				// length holds this region's longest perpendicular and is reset for each region.
				result = result + absDiameter * length;
				
				// Perpendicular endpoints are appended after the diameter pairs, so
				// getMaxDiameterPoints returns both.
				if (perpPoints != null)
					maxDiameterPoints.add(perpPoints);
			}
			
			who = result;
		}
		
		/// <summary>
		/// Intersects the line through point perpendicular to diameter d1-d2 with edge p1-p2,
		/// written as p1 + t*dir with unit dir and t in [0, edge length]; PointF.Empty means no
		/// intersection. A horizontal diameter gives the vertical line x = point.x and a vertical
		/// one a horizontal line.
		/// </summary>
		private PointF getPerpendicularIntersectionPoint(Point point, Point d1, Point d2, Point p1, Point p2)
		{
			float dist = (float)System.Math.Sqrt(System.Math.Pow(p1.x - p2.x, 2.0d) + System.Math.Pow(p1.y - p2.y, 2.0d));
			float dirx = (p2.x - p1.x) / dist;
			float diry = (p2.y - p1.y) / dist;
			
			// y1 == y2 -> horizontal line, also special case if d1.y == d2.y
			if (d1.y == d2.y)
			{
				if (p1.x == p2.x)
					return PointF.Empty;
				
				float t = (point.x - p1.x) / dirx;
				
				if ((t < 0) || (t > dist))
				{
					return PointF.Empty;
				}
				else
				{
					return new PointF(p1.x + t * dirx, p1.y + t * diry);
				}
			}
			
			// x1 == x2 -> vertical line, also special case if d1.x == d2.x
			else if (d1.x == d2.x)
			{
				if (p1.y == p2.y)
					return PointF.Empty;
				
				float t = (point.y - p1.y) / diry;
				
				if ((t < 0) || (t > dist))
				{
					return PointF.Empty;
				}
				else
				{
					return new PointF(p1.x + t * dirx, p1.y + t * diry);
				}
			}
			
			// general solution
			else
			{
				// Slope of the perpendicular. For diameter (0,0)-(2,2) the slope is -1; with point
				// (3,3) and edge (0,4)-(4,4) the divisor is 0+1 = 1 and t = (3-4+3)/1 = 2, giving
				// (2,4), which lies on y = 6 - x.
				float slope = - (float)(d1.x - d2.x) / (d1.y - d2.y);
				float divisor = (diry - slope * dirx);
				
				// A near-zero divisor means the edge runs parallel to the perpendicular.
				if (Math.abs(divisor) <= EPSILON)
				{
					return PointF.Empty;
				}
				
				float t = (point.y - p1.y - slope * (point.x - p1.x)) / divisor;
				
				if ((t < 0) || (t > dist))
				{
					return PointF.Empty;
				}
				else
				{
					return new PointF(p1.x + t * dirx, p1.y + t * diry);
				}
			}
		}
		
		/// <summary>
		/// Returns the index of the first point within EPSILON of point on both axes, or -1.
		/// </summary>
		private int pointInList(PointF point, ArrayList pointList)
		{
			for (int i = 0; i < pointList.size(); ++i)
			{
				Point p = (Point) pointList.get(i);
				
				if ((Math.abs(p.x - point.X) <= EPSILON) && (Math.abs(p.y - point.Y) <= EPSILON))
					return i;
			}
			return - 1;
		}
		
		/// <summary>
		/// Spacing between the first two images times the count of slices from the first to the
		/// last masked index, inclusive: spacing 2.5 with masks on slices 3 to 7 gives 2.5*5 =
		/// 12.5. Zero with no mask or a single image.
		/// </summary>
		private void  calculateHeight()
		{
			if (firstImageIndex == - 1)
			{
				height = 0;
			}
			else if (images.Length < 2)
			{
				height = 0;
			}
			else
			{
				Image first = images[0];
				Image second = images[1];
				height = getDistance(first, second) * (lastImageIndex - firstImageIndex + 1);
			}
		}
		
		/// <summary>
		/// Each position is projected onto the normal and the difference taken, so in-plane offsets
		/// don't count; with normal (0,0,1), z values of 10 and 12.5 give 2.5.
		/// </summary>
		private double getDistance(Image image1, Image image2)
		{
			double[] imagePosition1 = image1.getImagePosition();
			Vector3D vec1 = new Vector3D(imagePosition1[0], imagePosition1[1], imagePosition1[2]);
			double[] imagePosition2 = image2.getImagePosition();
			Vector3D vec2 = new Vector3D(imagePosition2[0], imagePosition2[1], imagePosition2[2]);
            double d1 = Vector3D.Dot(normal, vec1);
            double d2 = Vector3D.Dot(normal, vec2);
            return Math.abs(d1 - d2);
		}
		
		/// <summary>
		/// Coordinates are interleaved x,y; integer halving drops a trailing odd value, so 7 values
		/// give 3 points.
		/// </summary>
		private PointF[] getContourPoints(Contour contour)
		{
			PointF[] points = null;
			float[] coords = contour.getCoords();
			int i;
			int num = coords.Length / 2;
			
			if (num >= 0)
			{
			}
			else
			{
				throw new NegativeArraySizeException();
			}
			
			points = new PointF[num];
			for (i = 0; i < points.Length; i++)
			{
				points[i] = new PointF(coords[2 * i], coords[2 * i + 1]);
			}
			return points;
		}
	}
}
