using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Lornevia.Segmentation.Framework.ImageProcessing
{
	/// <summary>
	/// This class finds critical points on a curve using an algorithm proposed in 
	/// S. Park, K.B. Kim, and S.K. Kim. 
	/// Skeleton-Based Polygonal Approximation Algorithm Using the Concept of Connectivity Number. 
	/// In Advances in Natural Computation, 2005.
	/// Although the paper's main intention was to find all the 'dominant' points, 
	/// this class is modified to identify only the critical points.
	/// </summary>
	public class CriticalPointFinder
	{
		#region Fields
		
		// larger k means less smoothing.
		// k typically about 5% of the curve size. The factor 'scale', below, is k% 
		private int[] m_stickLengths = new int[0]; // lengths of sticks
		
		/// <summary>
		/// Number of stick lengths tried, each double the previous one.
		/// </summary>
		public int NumScales = 2;
		public double ScaleFactor = 0.05; //Percentage of curve size. Default = 5 percent
		public double NoiseThreshold = 0.2; // ratio of stick deviation to stick length
		public bool ReturnAllCandidates = false;
		#endregion

		#region Public methods
		
		/// <summary>
		/// Returns sorted, distinct curve indices of critical points. The curve must be 8-connected
		/// with no repeats, otherwise ArgumentException is thrown.
		/// </summary>
		public int[] FindCriticalPoints_OpenCurve(ICollection<Point> inCurve)
		{
			Point[] inArr = new Point[inCurve.Count];
			inCurve.CopyTo(inArr, 0);
			// Check validity of input, prepare for operations.
			if(ValidateCurve(inArr) == false)
				throw new System.ArgumentException("Input curve contains gaps or duplicate points. Pre-process the curve with CriticalPointFinder.FillGaps_OpenCurve before invoking FindCriticalPoints.");
			
			int curveSize = CalcCurveSize(inCurve);
			m_stickLengths = new int[NumScales];
			// The base stick is ScaleFactor times the bounding-box diagonal, with a minimum of 3.
			// A 200-pixel diagonal gives 10, then 20 at the next scale.
			m_stickLengths[0] = System.Math.Max(3, (int)System.Math.Round(ScaleFactor * curveSize));
			// Fill other sticklengths by doubling subsequent ones.
			for(int i=1; i<NumScales; i++)
				m_stickLengths[i] = 2 * m_stickLengths[i-1]; 
			
			var allCandidates        = FindCandidateCriticalPoints(inArr); // int[] points to type of critical point
			List<CriticalPt> criticalPointList;
			if(ReturnAllCandidates)
			{
				criticalPointList = new List<CriticalPt>();
				criticalPointList.AddRange(allCandidates[POS_CANDIDATES]);
				criticalPointList.AddRange(allCandidates[NEG_CANDIDATES]);
			}
			else
			{
				criticalPointList        = FinalizeCriticalPoints(inArr, allCandidates);
			}
			
			List<int> indexList = new List<int>();
			// The same index can come from several scales or from both signs, so duplicates are
			// dropped.
			for(int i=0; i<criticalPointList.Count; i++)
			{
				int curveIndex = criticalPointList[i].CurveIndex;
				if(!indexList.Contains(curveIndex))
					indexList.Add(curveIndex);
			}
			
			indexList.Sort();
			
			return indexList.ToArray();
		}

		/// <summary>
		/// Fills all the gaps in the curve within the input collection by filling in-between points.
		/// Assumes that the curve is an open curve.
		/// CriticalPointFinder requires connected curves, so preprocess all curves with this function.
		/// If the input curve contains duplicate points, they will be replaced by a single point.
		/// If input had less than one point, returned collection will have 0 points.
		/// </summary>
		/// <param name="inCollection"></param>
		/// <returns></returns>
		public static List<Point> FillGaps_OpenCurve(ICollection<Point> inCollection)
		{
			int count = inCollection.Count;
			Point[] inArr = new Point[count];
			inCollection.CopyTo(inArr, 0);

			List<Point> outList = new List<Point>();

			if(count <= 1)
				return new List<Point>(inArr);

			for(int i=0; i<count-1; i++)
			{
				Point p1 = inArr[i];
				Point p2 = inArr[i+1];

				// Consecutive duplicates are skipped, so a repeated point emits nothing.
				if(p1 == p2) // BresenhamLine will return 2 exact same points for curves of length 1
					continue;						

				outList.Add(p1);

				// Apply Bresenham's line drawing algorithm very very frugally
				// from:
				// http://www.commandlinefu.com/commands/view/5269/function-to-perform-bresenham-algorithm-fast-line-drawing-in-bash
				// via:
				// http://rosettacode.org/wiki/Bitmap/Bresenham's_line_algorithm
				
				int dX   = p2.X - p1.X;
				int dY   = p2.Y - p1.Y;
				int t    = System.Math.Abs(dX); // Diff abs value
				int s    = System.Math.Abs(dY);
				int t2   = 2*t;
				int s2   = 2*s;
				int incX = (dX >= 0) ? 1 : -1;// Increment sign
				int incY = (dY >= 0) ? 1 : -1;
				
				// Neighbours one step apart need no filler. Otherwise steps 1 to max(|dX|,|dY|)-1
				// are filled along the major axis.
				if ((t>1) || (s>1))
				{
					if (s >= t) // Base is along y axis, slope <= 1
					{	
						int e1 = 0;  // Error term
						int e2 = 0;  // Error term;
						for(int i2 = 1; i2 < s; i2++)
						{
							e2 += t2;
							if (e2 >= s)
							{ 
								e1++;
								e2 -= s2;
							}				
							outList.Add(new Point(p1.X + e1*incX, p1.Y+i2*incY));
						}								
					}
					else // Base is along x-axis, slope > 1
					{
						int e1 = 0;  // Error term
						int e2 = 0;  // Error term;
						for(int i2 = 1; i2 < t; i2++)
						{
							e2 += s2;
							if (e2 >= t)
							{ 
								e1++;
								e2 -= t2;
							}				
							outList.Add(new Point(p1.X + i2*incX, p1.Y+e1*incY));
						}
					}
				}
			}
			// In the loop, we add the first point of every segment 
			// because the second one must be the first of the next one.
			// But we must add the last one
			if(outList.Count == 0 || inArr[count-1] != outList[outList.Count-1])
				outList.Add(inArr[count-1]);

			return outList;
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Each step must move to one of the 8 neighbours: nonzero, with each axis change at most
		/// 1.
		/// </summary>
		private bool ValidateCurve(Point[] inCurve)
		{
			int count = inCurve.Length;
			for(int i=1; i<count; i++)
			{
				// Conditions: No repeated points.
				Point p1 = inCurve[i-1];
				Point p2 = inCurve[i];
				
				int diffX = System.Math.Abs(p2.X - p1.X);
				int diffY = System.Math.Abs(p2.Y - p1.Y);
				
				// test for repeated points
				if(diffX == 0 && diffY == 0)
					return false;
				// Connected: No gaps
				// if a point in the list is found that is more than 1 unit away than this check fails..
				if(diffX > 1 || diffY > 1)
					return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Uses the length of the bounding-box diagonal rather than arc length. A 30x40 box gives
		/// 50.
		/// </summary>
		private int CalcCurveSize(ICollection<Point> inCurve)
		{
			if(inCurve.Count == 0)
				return 0;

			int xMin = int.MaxValue;
			int yMin = int.MaxValue;
			int xMax = int.MinValue;
			int yMax = int.MinValue;
			foreach (Point p in inCurve)
			{
				if(p.X < xMin)
					xMin = p.X;
				if(p.Y < yMin)
					yMin = p.Y;
				if(p.X > xMax)
					xMax = p.X;
				if(p.Y > yMax)
					yMax = p.Y;
			}

			double dX = xMax - xMin;
			double dY = yMax - yMin;
			return (int)System.Math.Round(System.Math.Sqrt(dX*dX + dY*dY)); // Hypotenuse of bounding box
		}
		
		/// <summary>
		/// Each scale gets a fresh accumulator, filled by forward and reverse stick sweeps and then
		/// scanned for peaks. Candidates from every scale are collected into one positive list and
		/// one negative list.
		/// </summary>
		private List<CriticalPt>[] FindCandidateCriticalPoints(Point[] inCurve)
		{
			// From the paper:
			// Increasing sin uoso represents having a smoother curve followed by more critical points detected.
			// In essence, this algorithm works from a 'projection' of numbers...
			int count = inCurve.Length;
			// Each critical point detected is assigned a score in this array.
			List<CriticalPt> criticalPoints = new List<CriticalPt>(); // For positive peaks. INits at beginning so that gets first dibs on 'near' curves
 			List<CriticalPt> criticalNegs = new List<CriticalPt>();  // For negative peaks
			
			foreach(int stickLength in m_stickLengths)
			{
				// Forward Accumulator.
				double[] accum = new double[count];
				for(int fwBase=0; fwBase<count; fwBase++)
				{
					int fwStickEnd = FindStickEndPoint(inCurve, stickLength, fwBase);
					if(fwStickEnd >= 0)
						UpdateAccumulators(accum, inCurve, stickLength, fwBase, fwStickEnd, false); // Forward direction
				}

				// Reverse accumulator.
				Point[] reverseArr = (Point[])inCurve.Clone();
				System.Array.Reverse(reverseArr);
				for(int bkBase=0; bkBase<count; bkBase++)
				{
					int bkStickEnd = FindStickEndPoint(reverseArr, stickLength, bkBase);
					if(bkStickEnd >= 0)
						UpdateAccumulators(accum, reverseArr, stickLength, bkBase, bkStickEnd, true);
				}
				FindLocalPeaks(accum, stickLength, criticalPoints, criticalNegs);
			}
			
			List<CriticalPt>[] candidates = new List<CriticalPt>[2];
			candidates[POS_CANDIDATES] = criticalPoints;
			candidates[NEG_CANDIDATES] = criticalNegs;
			return candidates;
		}
		
		/// <summary>
		/// Returns the first index after iA whose straight-line distance from A is at least
		/// stickLength. Returns -1 if the curve ends first, so bases near the end add nothing.
		/// </summary>
		private int FindStickEndPoint(Point[] inCurve, int stickLength, int iA)
		{
			int count = inCurve.Length;
			Point A = inCurve[iA];
			int iB = -1;
			bool found = false;
			
			// Find farthest end of a stick of at least a certain length from the base
			for(iB = iA+1; iB < count; iB++)
			{
				Point B = inCurve[iB];
				int xB_diff = B.X - A.X;
				int yB_diff = B.Y - A.Y;
				double length = System.Math.Sqrt(xB_diff*xB_diff + yB_diff*yB_diff);
				if(length >= stickLength)
				{
					found = true;
					break;
				}
			}
			
			if(!found) // PA and subsequent points less than stickLength away from curve end 
				return -1;
			
			return iB;
		}
		
		private void UpdateAccumulators(double[] accum, Point[] inCurve, int stickLength, int iA, int iB, bool reverseDir)
		{
			// for each point between stick's end points
			Point A = inCurve[iA];
			Point B = inCurve[iB];
			double AB_diffX = B.X - A.X;
			double AB_diffY = B.Y - A.Y;
			double AB_diffX2 = AB_diffX*AB_diffX;
			double AB_diffY2 = AB_diffY*AB_diffY;
			double AB_dist2 = AB_diffX2 + AB_diffY2;
			double AB_dist = System.Math.Sqrt(AB_dist2);
			double AB_distNorm = 1/AB_dist;
			int notDoneCount = iB - iA -1;
			double[] deviations = new double[notDoneCount];
			for(int iT= iA+1; iT<iB; iT++) // Go from point after A to point before B
			{
				Point T = inCurve[iT];
				double AT_diffX = T.X - A.X; // This should always be positive, since direction handled outside function
				double AT_diffY = T.Y - A.Y;
				// Signed perpendicular distance of T from line AB, from the 2-D cross product. The
				// sign tells which side T lies on.
				double dev = (AT_diffX*AB_diffY - AT_diffY * AB_diffX)*AB_distNorm; // normalize by mag(AB)
				deviations[iT-iA-1] = dev;
			}
			
			// 'stick' has been used to campute distance.. 
			double maxDevSoFar = -1;
			double thold = NoiseThreshold*AB_dist; // AB_dist == stickLength give or take 
			bool exitLoop = false;
			bool maxDevFound = false;
			bool maxDevExpired = false;
			for(int iT=0; iT<notDoneCount; iT++)
			{
				double dev = System.Math.Abs(deviations[iT]);
				
				if(dev >= thold && dev > maxDevSoFar)
				{
					maxDevSoFar = dev;
					maxDevFound = true;
					if(!maxDevExpired) // if this is the first time a max is found, it is a new one
						continue;
					else
					{	// This would be a 'true' critical point, but since there is no continuity after a noisy bit, this is an error.
						// Such discontinuous critical points should not be counted, since they are caused by 'vertex' noise.
						// eg. in a v, the tip of the v may be interpreted as a critical point even if the apex of the v is much less than the threshold
						exitLoop = true;
						break;
					}
				}
					
				
				// Max dev has expired if the value of the deviation drops below threshold, but was above it before,
				// and was 'continuing' a maxDev found
				if(dev < thold)
				{
					if(maxDevFound)
						maxDevExpired = true;					
				}
			}
			
			// 'False' critical point..
			if(exitLoop)
			{
				return;
			}
			
			// Only add critical pt if curve within vicinity of stick reaches noise threshold
			if(maxDevFound)
			{
				if(!reverseDir) // Update front to back
				{
					for(int iT=0; iT<notDoneCount; iT++)
					{
						double dev = deviations[iT];
						// Only points that reach the final maximum deviation are credited, usually
						// just the apex. The signed value lets bends in opposite directions cancel
						// or build up separately.
						if(System.Math.Abs(dev) >= maxDevSoFar)
							accum[iT+iA+1] += dev;
					}
				}
				else // Update back to front; the deviations array is already reversed to measure deviations properly, so there is no need to do deviations[notDoneCount-1-iT]
				{
					int stLen = inCurve.Length;
					for(int iT=0; iT<notDoneCount; iT++)
					{
						// Reversed traversal flips the sign of the cross product, so negation
						// keeps the signs consistent with the forward sweep.
						double dev = -deviations[iT];
						if(System.Math.Abs(dev) >= maxDevSoFar)
							accum[stLen-1-iT-iA-1] += dev;
					}
				}
			}
		}
		
		private const int POS_CANDIDATES = 0;
		private const int NEG_CANDIDATES = 1;
		
		private void FindLocalPeaks(double[] accum, int stickLength, List<CriticalPt> posPeaks, List<CriticalPt> negPeaks)
		{
			int len = accum.Length;
			for(int iI=0; iI<len-1; iI++)
			{
				// Short-circuiting means accum[iI-1] is not read at iI=0 unless that value is
				// positive and not below its right neighbour. The last index is never tested.
				if(accum[iI] > 0 && accum[iI] >= accum[iI+1] && accum[iI] >= accum[iI-1])
					posPeaks.Add(new CriticalPt(iI, stickLength, accum[iI]));
				else if(accum[iI] < 0 && accum[iI] <= accum[iI+1] && accum[iI] <= accum[iI-1])
					negPeaks.Add(new CriticalPt(iI, stickLength, accum[iI]));
			}
		}

		private List<CriticalPt> FinalizeCriticalPoints(Point[] inCurve, List<CriticalPt>[] candidateLists)
		{
			List<CriticalPt> retList = new List<CriticalPt>();
			// Find peak within at least sticklength of a critical point curveIndex.
			int len = inCurve.Length;
			foreach(List<CriticalPt> list in candidateLists)
			{
				// Ascending sort, so the highest-scoring candidate writes its index last and owns
				// the cells within StickLength/2 of it. A candidate survives only if it still owns
				// its own cell.
				list.Sort(new CriticalPtComparer());
				// A 0 in this array also matches a candidate at index 0, so that candidate
				// survives whenever no other candidate covers index 0.
				int[] taken = new int[len];
				foreach (var p in list)
				{
					int span = p.StickLength/2;
					for(int j=-span; j<=span; j++)
					{
						int ind = p.CurveIndex+j;
						if(ind >=0 && ind < len)
							taken[ind] = p.CurveIndex;
					}
				}
				
				// Now only sendt he actual criticalPoint as the dominant point...
				foreach (var p in list)
				{
					if(p.CurveIndex == taken[p.CurveIndex])
						retList.Add(p);
				}
			}
			
			return retList;
		}
		#endregion
		
		#region private Classes
		private class CriticalPt
		{
			public int CurveIndex = -1;
			public int StickLength = -1;
			public double NormScore = -1;
			
			public CriticalPt(int curveIndex, int stickLength, double deviation)
			{
				CurveIndex   = curveIndex;
				StickLength  = stickLength;
				// Dividing by the squared stick length makes scores from different scales
				// comparable.
				NormScore    = System.Math.Abs(deviation) / (stickLength*stickLength);
			}
		}
		
		// Sort list in ascending order of scores
		private class CriticalPtComparer : IComparer<CriticalPt>
		{
			// Comparison method for use with Sort()
			int IComparer<CriticalPt>.Compare(CriticalPt A, CriticalPt B)
			{
				// Compares NormScore, so Sort yields ascending scores.
				double diff = A.NormScore - B.NormScore;		
				if(diff > 0.0)
					return 1;			
				if(diff < 0.0)
					return -1;
				return 0;
			}
		}
		#endregion
	}
}
