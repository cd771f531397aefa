/*
 * Builds oriented templates for matched filtering. A Template is an integer grid indexed [x,y] in
 * which NullValue marks cells outside the pattern, and the zero-mean step skips those cells.
 * GaussianTemplate makes a base profile, and CreateTemplateSet rotates it over a range of angles
 * through CreateRotated. Each rotated copy is shifted to zero mean and tagged with a direction
 * vector.
 */
using System.Collections;
using System.Drawing;

namespace Lornevia.Segmentation.Framework.ImageProcessing
{
	public class MatchFilter
	{
		public class Template
		{
			/// <summary>
			/// int.MinValue is the marker, so real template values must never equal it.
			/// </summary>
			public static readonly int NullValue = int.MinValue;

			int[,] m_values;
			Vector2D m_dir;
			
			public Template(int width, int length)
			{
				m_values = new int[width,length];
				for(int x=0; x<width; x++)
				{
					for(int y=0; y<length; y++)
					{
						m_values[x,y] = NullValue;
					}
				}

				m_dir = new Vector2D(0,0);
			}

			public Template(Template i_src)
			{
				m_values = (int[,]) i_src.Data.Clone();
				m_dir = i_src.Dir;	
			}
			
			
			public int this[int x, int y]
			{
				get 
				{
					return m_values[x, y];
				}
				set
				{
					m_values[x, y] = value;
				}
			}
			
			public int[,] Data
			{
				get
				{
					return m_values;
				}
			}
			
			public int Width
			{
				get 
				{
					return m_values.GetLength(0);
				}
			}
			
			public int Height
			{
				get 
				{
					return m_values.GetLength(1);
				}
			}
			
			public Vector2D Dir
			{
				get
				{
					return m_dir;
				}
				set
				{
					m_dir = value;
				}
			}
			
			public Bitmap Bm
			{
				get
				{
					var bm = new Bitmap(Width, Height);
					for(int x = 0; x	<	Width; x	++)
					{
						for(int y = 0; y	<	Height; y++)
						{
							// Green marks null cells, positive values show as blue and negative
							// ones as red. Color.FromArgb rejects components outside 0–255, so
							// values must lie within −255..255.
							if(m_values[x,y] == NullValue)
								bm.SetPixel(x, y, Color.FromArgb(0, 255, 0));
							else if(m_values[x,y] > 0)
								bm.SetPixel(x, y, Color.FromArgb(0,0,m_values[x,y]));
							else
								bm.SetPixel(x, y, Color.FromArgb(-m_values[x,y],0,0));
						}
					}
					return bm;
				}
			}

			#region Methods

			public void ZeroMean()
			{
				int count = 0;
				int sum = 0;
				// calc mean over all valid values
				for(int x=0; x<Width; x++)
				{
					for(int y=0; y<Height; y++)
					{
						if(m_values[x,y] != NullValue)
						{
							sum += m_values[x,y];
							count++;
						}
					}
				}
				// Integer division truncates: a sum of 7 over 2 cells gives a mean of 3, leaving a
				// residual sum of 1. A template with no valid cells divides by zero.
				int mean = sum/count;
				// remove means
				for(int x=0; x<Width; x++)
				{
					for(int y=0; y<Height; y++)
					{
						if(m_values[x,y] != NullValue)
							m_values[x,y] -= mean;
					}
				}
			}

			public static Template CreateRotated(Template i_template, double i_rads)
			{
				// Corner (0,0) stays fixed under rotation, so the other three corners plus the
				// origin bound the rotated template. For example, a 5×3 template at 90° gives
				// corners (0,4), (−2,4) and (−2,0), which yields a 3×5 result.
				var topLeft = RotatePoint(i_template.Width-1, 0, i_rads);
				var topRight = RotatePoint(i_template.Width-1, i_template.Height-1, i_rads);
				var bottomLeft = RotatePoint(0, i_template.Height-1, i_rads);

				float minX = System.Math.Min(System.Math.Min(topLeft.X, topRight.X), System.Math.Min(bottomLeft.X, 0));
				float maxX = System.Math.Max(System.Math.Max(topLeft.X, topRight.X), System.Math.Max(bottomLeft.X, 0));
				float minY = System.Math.Min(System.Math.Min(topLeft.Y, topRight.Y), System.Math.Min(bottomLeft.Y, 0));
				float maxY = System.Math.Max(System.Math.Max(topLeft.Y, topRight.Y), System.Math.Max(bottomLeft.Y, 0));

				int width = (int)System.Math.Round(maxX-minX+1);
				int height = (int)System.Math.Round(maxY-minY+1);

				var rotatedTemplate = new Template(width, height);

				System.Drawing.PointF origin1 = new System.Drawing.PointF(0.5f * (i_template.Width-1), 0.5f * (i_template.Height-1));
				System.Drawing.PointF origin2 = new System.Drawing.PointF(0.5f * (rotatedTemplate.Width-1), 0.5f * (rotatedTemplate.Height-1));

				for(int y = 0; y < rotatedTemplate.Height; y++)
				{
					for(int x = 0; x < rotatedTemplate.Width; x++)
					{
						var p1 = new System.Drawing.PointF(x - origin2.X, y - origin2.Y);
						// Inverse mapping: each output cell is rotated back by −i_rads about the
						// two centres and sampled by nearest neighbour, so no output cell is left
						// unset. Cells that land outside the source become NullValue.
						var p2 = RotatePoint(p1.X, p1.Y, -i_rads);
						var p3 = System.Drawing.Point.Round(new System.Drawing.PointF(p2.X + origin1.X, p2.Y + origin1.Y));

						if(p3.X >= 0 && p3.X < i_template.Width && p3.Y >= 0 && p3.Y < i_template.Height)
						{
							rotatedTemplate[x, y] = i_template[p3.X, p3.Y];
						}
						else
						{
							rotatedTemplate[x, y] = NullValue;
						}
					}
				}

				rotatedTemplate.ZeroMean();
				
				return rotatedTemplate;
			  }

			static System.Drawing.PointF RotatePoint(double x, double y, double angleRads)
			{
				var sinTheta = System.Math.Cos(angleRads);
				var cosTheta = -System.Math.Sin(angleRads);

				var sinTheta_Neg = -cosTheta;
				var cosTheta_Neg = sinTheta;

				// Whatever the local names suggest, this computes newX = cos(a)·x − sin(a)·y and
				// newY = sin(a)·x + cos(a)·y; for a=π/2, (1,0) maps to (0,1).
				var newX = sinTheta * x + cosTheta     * y;
				var newY = sinTheta_Neg * x + cosTheta_Neg * y;

				return new System.Drawing.PointF((float)newX, (float)newY);
			}

			#endregion

		}
		
		#region Methods

		public static ArrayList CreateTemplateSet(Template i_baseTemplate, int angleIncr)
		{
			return CreateTemplateSet(i_baseTemplate, -90, 90, angleIncr);
		}

		public static ArrayList CreateTemplateSet(Template i_baseTemplate, int startAngle, int endAngle, int angleIncr)
		{
			double startRad = startAngle*System.Math.PI/180;
			double endRad = endAngle*System.Math.PI/180;
			double incrRad = angleIncr*System.Math.PI/180;
			var templateSet = new ArrayList();

			// The start angle is included, and the loop stops once the accumulated angle reaches
			// endRad, so angleIncr must be positive for the loop to end.
			for(double i=startRad; i<endRad; i+=incrRad)
			{
				Template newTemplate = Template.CreateRotated(i_baseTemplate, i);
				newTemplate.Dir = new Vector2D(-System.Math.Sin(i), System.Math.Cos(i));
				templateSet.Add(newTemplate);
			}
			return templateSet;
		}

		public static Template GaussianTemplate(double sdev, int len)
		{
			double scale = 255;
			int width = (int)(6*sdev);

			// force odd length
			if(width%2 == 0)
				width++;

			Template gaussian = new Template(width,len);

			for(int x = 0; x	<	width; x	++)
			{
				// d is the column offset from the centre. The value 255·(1−exp(−d²/2σ²)) is 0 at
				// the centre and rises towards 255 further out. With sdev=1, width 6 becomes 7,
				// and d=±1 gives 100, d=±2 gives 220 and d=±3 gives 252.
				double value = (double)x-(double)((width-1)/2);
				double valMod = System.Math.Exp(-value*value/(2*sdev*sdev));
				ushort v = (ushort)(scale*(1-valMod));
				for(int i = 0; i < len; i++)
				{
					gaussian[x,i] = v;
				}
			}

			gaussian.ZeroMean();

			return gaussian;
		}

		#endregion
	}
}
