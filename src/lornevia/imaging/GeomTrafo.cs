/*
 * Applies geometric view changes (flip, quarter turns, zoom, pan and a rotation offset) by
 * rewriting two data sets. Corner points are read from and written to da through DisplayedArea.
 * The rotation at tag 7340098, the "Y"/"N" flag at tag 7340097 and the angle-and-center triple at
 * tag 537350292 live in st. Each operation exists as a static method taking both sets and as an
 * instance wrapper over the stored pair. Corners are read with getTLHC/getBRHC, changed locally
 * and written back with a single setCorners call. Because the corner order in da depends on
 * rotation and flag, turn, correlate and adjust2NewImageSize remap the corners whenever either
 * changes.
 */
namespace lornevia.imaging
{
	using System;
	using System.Runtime.CompilerServices;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;
	using java.awt;
	using java.awt.geom;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.toolkit.imaging;
	using lornevia.toolkit.utility;

	public class GeomTrafo
	{
		/// <summary>
		/// Null is accepted for either set: flip and turn return early without st, and the
		/// four-argument zoom and pan return early without da.
		/// </summary>
		public GeomTrafo(DataSet da, DataSet st)
		{
			this.da = da;
			this.st = st;
		}

		public virtual DataSet getDisplayedArea()
		{
			return this.da;
		}

		/// <summary>
		/// Scales the aspect-ratio pair so the larger part becomes 1. A double pair at tag 7340289
		/// is preferred and an int pair at tag 7340290 is the fallback; with neither tag, or a null
		/// set, the result is {1, 1}. Example: ints {512, 256} give {1.0, 0.5}.
		/// </summary>
		public static double[] getNormalizedAspectRatio(DataSet da)
		{
			double[] normAR = new double[]
			{
				1,
				1
			};
			double[] result;
			if (da == null)
			{
				result = normAR;
			}
			else
			{
				if (da.contains(7340289))
				{
					double[] ar = (double[]) da.@get(7340289).toArray();
					normAR[0] = ar[0] / java.lang.Math.max(ar[0], ar[1]);
					normAR[1] = ar[1] / java.lang.Math.max(ar[0], ar[1]);
				}
				else
				{
					if (da.contains(7340290))
					{
						int[] ar2 = (int[]) da.@get(7340290).toArray();
						// Both operands are cast to double first, because integer division would
						// turn the smaller side into 0.
						normAR[0] = checked((double) ar2[0]) / checked((double) java.lang.Math.max(ar2[0], ar2[1]));
						normAR[1] = checked((double) ar2[1]) / checked((double) java.lang.Math.max(ar2[0], ar2[1]));
					}
				}
				result = normAR;
			}
			return result;
		}

		public virtual double[] getNormalizedAspectRatio()
		{
			return GeomTrafo.getNormalizedAspectRatio(this.da);
		}

		public virtual DataSet getSpatialTransformation()
		{
			return this.st;
		}

		public virtual void flip()
		{
			GeomTrafo.flip(this.da, this.st);
		}

		public virtual void turn(int delta)
		{
			GeomTrafo.turn(this.da, this.st, delta);
		}

		public virtual void zoom(float deltax, float deltay)
		{
			GeomTrafo.zoom(this.da, this.st, deltax, deltay);
		}

		public virtual void zoom(float deltay)
		{
			GeomTrafo.zoom(this.da, this.st, deltay);
		}

		public virtual void pan(Point2D delta)
		{
			GeomTrafo.pan(this.da, this.st, delta);
		}

		public virtual void rotateOffset(double angleDelta, Point2D center)
		{
			GeomTrafo.rotateOffset(this.st, angleDelta, center);
		}

		public virtual void adjust2NewImageSize(Dimension oldSize, DataSet image)
		{
			GeomTrafo.adjust2NewImageSize(this.da, this.st, oldSize, image);
		}

		public virtual object MemberwiseClone()
		{
			object clone = RuntimeHelpers.GetObjectValue(ObjectImpl.clone(this));
			return base.MemberwiseClone();
		}

		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		/// <summary>
		/// Toggles the flag at tag 7340097; a missing flag counts as "N", so the first flip writes
		/// "Y". It swaps the x coordinates of the corners at rotation 0 or 180 and the y
		/// coordinates at 90 or 270, and leaves them alone for any other rotation value.
		/// </summary>
		public static void flip(DataSet da, DataSet st)
		{
			if (st == null)
			{
				return;
			}
			bool fh = StringImpl.equalsIgnoreCase("Y", RuntimeHelpers.GetObjectValue(st.getAt(7340097, 0, "N")).ToString());
			fh ^= true;
			st.@set(7340097, fh ? "Y" : "N");
			int rotation = st.getIntAt(7340098, 0);
			// we need to update the displayed area as well !!
			if (da != null && da.contains(7340114) && da.contains(7340115))
			{
				Point2D tlhc = GeomTrafo.getTLHC(da);
				Point2D brhc = GeomTrafo.getBRHC(da);
				if (rotation == 0 || rotation == 180)
				{
					// xswap
					GeomTrafo.xswap(brhc, tlhc);
				}
				else
				{
					if (rotation == 90 || rotation == 270)
					{
						// yswap
						GeomTrafo.yswap(brhc, tlhc);
					}
				}
				// no constraint checking for spatial trafo data because the
				// set>method will handle this transparently
				GeomTrafo.setCorners(da, tlhc, brhc);
			}
			// Negating the stored angle pairs with rotateOffset and pan, which both change the
			// sign of the angle they use while the flag is "Y".
			if (st.includes(537350292))
			{
				double angle = st.getDoubleAt(537350292, 0);
				st.setAt(537350292, 0, - angle);
			}
		}

		/// <summary>
		/// Adds delta to the rotation at tag 7340098 and keeps the result in 0..359, then remaps
		/// the corners of da to match. Any delta that is not a multiple of 90 throws before st is
		/// touched.
		/// </summary>
		public static void turn(DataSet da, DataSet st, int delta)
		{
			if (st == null)
			{
				return;
			}
			if (delta % 90 != 0)
			{
				throw new java.lang.IllegalArgumentException("Rotation angle must be an increment of 90 degrees.");
			}
			int r = st.getIntAt(7340098, 0);
			int original = r;
			// Example: 270 + 180 = 450 becomes 90. For 0 - 90 = -90, the C# % operator keeps the
			// sign of the dividend, so the value stays -90 and 360 is added to give 270.
			r += delta;
			r %= 360;
			if (r < 0)
			{
				r += 360;
			}
			st.setAt(7340098, 0, r);
			// we need to update the displayed area as well !!
			if (da != null && da.contains(7340114) && da.contains(7340115))
			{
				Point2D tlhc = GeomTrafo.getTLHC(da);
				Point2D brhc = GeomTrafo.getBRHC(da);
				bool fh = StringImpl.equalsIgnoreCase("Y", RuntimeHelpers.GetObjectValue(st.getAt(7340097, 0, "N")).ToString());
				// When the flag is "Y", the flip swap for the old rotation is undone first so the
				// switches below work on unflipped corners. The swap for the new rotation is
				// applied again afterwards.
				if (fh)
				{
					if (original == 0 || original == 180)
					{
						// xswap
						GeomTrafo.xswap(tlhc, brhc);
					}
					else
					{
						if (original == 90 || original == 270)
						{
							// yswap
							GeomTrafo.yswap(tlhc, brhc);
						}
					}
				}
				checked
				{
					// initialise the new points of the da line
					Point2D new_tl = new Point2D.Double();
					Point2D new_br = new Point2D.Double();
					// Each case mapping is its own inverse: 90 exchanges the y values, 180
					// exchanges both and 270 exchanges the x values. This switch therefore turns
					// corners stored for the old rotation back into their rotation-0 form.
					switch (original)
					{
					case 0:
					{
							new_tl.setLocation(tlhc.getX(), tlhc.getY());
							new_br.setLocation(brhc.getX(), brhc.getY());
							break;
						}
					case 90:
					{
							new_tl.setLocation(tlhc.getX(), brhc.getY());
							new_br.setLocation(brhc.getX(), tlhc.getY());
							break;
						}
					case 180:
					{
							new_tl.setLocation(brhc.getX(), brhc.getY());
							new_br.setLocation(tlhc.getX(), tlhc.getY());
							break;
						}
					case 270:
					{
							new_tl.setLocation(brhc.getX(), tlhc.getY());
							new_br.setLocation(tlhc.getX(), brhc.getY());
							break;
						}
					}
					// assign the new points to their names above
					switch (r)
					{
					case 0:
					{
							tlhc.setLocation(new_tl.getX(), new_tl.getY());
							brhc.setLocation(new_br.getX(), new_br.getY());
							break;
						}
					case 90:
					{
							tlhc.setLocation(new_tl.getX(), new_br.getY());
							brhc.setLocation(new_br.getX(), new_tl.getY());
							break;
						}
					case 180:
					{
							tlhc.setLocation(new_br.getX(), new_br.getY());
							brhc.setLocation(new_tl.getX(), new_tl.getY());
							break;
						}
					case 270:
					{
							tlhc.setLocation(new_br.getX(), new_tl.getY());
							brhc.setLocation(new_tl.getX(), new_br.getY());
							break;
						}
					}
					if (fh)
					{
						if (r == 0 || r == 180)
						{
							// xswap
							GeomTrafo.xswap(tlhc, brhc);
						}
						else
						{
							if (r == 90 || r == 270)
							{
								// yswap
								GeomTrafo.yswap(tlhc, brhc);
							}
						}
					}
					// no constraint checking for spatial trafo data because the
					// set>method will handle this transparently
					GeomTrafo.setCorners(da, tlhc, brhc);
				}
			}
		}

		/// <summary>
		/// Moves both x ends inward by deltax and both y ends inward by deltay; negative values
		/// enlarge the area. This only happens when the mode at tag 7340288 equals "SCALE TO FIT",
		/// ignoring case, and a missing mode counts as that value.
		/// </summary>
		public static void zoom(DataSet da, DataSet st, float deltax, float deltay)
		{
			if (da == null || !StringImpl.equalsIgnoreCase(sScaleToFit, ((string) ((object) da.getAt(7340288, 0, sScaleToFit)))))
			{
				return;
			}
			int rotation = 0;
			if (st != null)
			{
				rotation = st.getIntAt(7340098, 0);
			}
			// make a copy of the model values
			Point2D tlhc = GeomTrafo.getTLHC(da);
			Point2D brhc = GeomTrafo.getBRHC(da);
			// i_dx and i_dy are +1 when the coordinates increase from tlhc to brhc and -1
			// otherwise. With either corner order, a positive delta therefore moves the corners
			// toward each other.
			int i_dx = (tlhc.getX() < brhc.getX()) ? 1 : - 1;
			int i_dy = (tlhc.getY() < brhc.getY()) ? 1 : - 1;
			// rotate the deltas
			if (rotation == 90 || rotation == 270)
			{
				float t;
				t = deltax;
				deltax = deltay;
				deltay = t;
			}
			// zoom the displayed area
			tlhc.setLocation(tlhc.getX() + deltax * i_dx, tlhc.getY() + deltay * i_dy);
			brhc.setLocation(brhc.getX() - deltax * i_dx, brhc.getY() - deltay * i_dy);
			// check the constraint that width and height of displayed area must be
			// at least 2 pixels
			double width = (brhc.getX() - tlhc.getX()) * i_dx;
			double height = (brhc.getY() - tlhc.getY()) * i_dy;
			// If either extent would fall below 2, the whole zoom is dropped and da keeps its old
			// corners; nothing is clamped.
			if (width >= 2 && height >= 2)
			{
				GeomTrafo.setCorners(da, tlhc, brhc);
			}
		}

		/// <summary>
		/// Derives deltax = deltay * width / height so both extents shrink by the same fraction.
		/// Example: width 200, height 100 and deltay 5 give deltax 10, and 180x90 keeps the 2:1
		/// ratio. At rotation 90 or 270 the ratio is inverted because the four-argument zoom swaps
		/// the deltas.
		/// </summary>
		public static void zoom(DataSet da, DataSet st, float deltay)
		{
			int rotation = 0;
			if (st != null)
			{
				rotation = st.getIntAt(7340098, 0);
			}
			checked
			{
				float deltax;
				Point2D tlhc = GeomTrafo.getTLHC(da);
				Point2D brhc = GeomTrafo.getBRHC(da);
				if (rotation == 0 || rotation == 180)
				{
					deltax = deltay * (float) Math.Abs(brhc.getX() - tlhc.getX()) / (float) Math.Abs(brhc.getY() - tlhc.getY());
				}
				else
				{
					deltax = deltay * (float) Math.Abs(brhc.getY() - tlhc.getY()) / (float) Math.Abs(brhc.getX() - tlhc.getX());
				}
				GeomTrafo.zoom(da, st, deltax, deltay);
			}
		}

		/// <summary>
		/// Shifts both corners of da by the same adjusted delta. When st carries the offset triple,
		/// the offset center is shifted by the same amount.
		/// </summary>
		public static void pan(DataSet da, DataSet st, Point2D delta)
		{
			if (da == null)
			{
				return;
			}
			checked
			{
				// make a copy of the model values
				Point2D tlhc = GeomTrafo.getTLHC(da);
				Point2D brhc = GeomTrafo.getBRHC(da);
				Point2D roc = ((st == null) ? null : GeomTrafo.getRotationOffsetCenter(st));
				int i_dx = ((brhc.getX() - tlhc.getX() > 0.0) ? 1 : - 1);
				int i_dy = ((brhc.getY() - tlhc.getY() > 0.0) ? 1 : - 1);
				Point2D delta_prim = new Point2D.Double(delta.getX(), delta.getY());
				// The components are swapped at rotation 90 or 270 and then signed by the corner
				// order. Example: delta (3,0) at rotation 90 with i_dy = -1 becomes (0,-3).
				if (st != null)
				{
					int r = st.getIntAt(7340098, 0);
					if (r == 90 || r == 270)
					{
						delta_prim.setLocation(delta_prim.getY(), delta_prim.getX());
					}
					delta_prim.setLocation(i_dx * delta_prim.getX(), i_dy * delta_prim.getY());
					// must subject the delta to the rotation
					//  by the offset
					// only for rotation=0
					if (r == 0)
					{
						// The sign of the angle depends on the flag, because flip negates the
						// stored angle.
						double angle = st.getDoubleAt(537350292, 0, 0.0);
						bool fh = StringImpl.equalsIgnoreCase(st.getStringAt(7340097, 0, "N"), "Y");
						Matrix m = new Matrix(new Vector(0, 0, 1), !fh ? - angle : angle);
						Vector v2 = Vector.multiply(m, new Vector(delta_prim.getX(), delta_prim.getY()));
						delta_prim.setLocation(v2.x(), v2.y());
					}
				}
				// move the logical system coord point => we pan the image
				tlhc.setLocation(tlhc.getX() - delta_prim.getX(), tlhc.getY() - delta_prim.getY());
				brhc.setLocation(brhc.getX() - delta_prim.getX(), brhc.getY() - delta_prim.getY());
				GeomTrafo.setCorners(da, tlhc, brhc);
				// there is no constraint violation possible
				if (roc != null)
				{
					roc.setLocation(roc.getX() - delta_prim.getX(), roc.getY() - delta_prim.getY());
					GeomTrafo.setRotationOffsetCenter(st, roc);
				}
			}
		}

		/// <summary>
		/// Adds angleDelta, inverted while the flag is "Y", to the angle at tag 537350292 and
		/// writes a new {angle, x, y} array that also replaces the center. Nothing happens when st
		/// is null.
		/// </summary>
		public static void rotateOffset(DataSet st, double angleDelta, Point2D center)
		{
			// flip flips the angles
			if (st != null)
			{
				if (StringImpl.equalsIgnoreCase(st.getStringAt(7340097, 0, "N"), "Y"))
				{
					angleDelta = - angleDelta;
				}
				double weightedangle = st.getDoubleAt(537350292, 0, 0.0) + angleDelta;
				// Wrapping keeps the sign: 350 + 30 = 380 gives 20, and -300 - 100 = -400 gives
				// -40. Results lie strictly between -360 and 360.
				while (Math.Abs(weightedangle) >= 360)
				{
					if (weightedangle > 0)
					{
						weightedangle -= 360;
					}
					else
					{
						weightedangle += 360;
					}
				}
				st.@set(537350292, RuntimeHelpers.GetObjectValue(new double[]
				{
					weightedangle,
					center.getX(),
					center.getY()
				}));
			}
		}

		/// <summary>
		/// Treats the current corners of da as rotation-0 corners and rewrites them for the
		/// rotation and flag in st, using turn's table followed by the flip swap. With st null it
		/// uses rotation 0 and no flip, which writes the corners back unchanged. Any rotation other
		/// than 90, 180 or 270 is handled as 0.
		/// </summary>
		public static void correlate(DataSet da, DataSet st)
		{
			bool fh = false;
			int r = 0;
			if (st != null)
			{
				fh = StringImpl.equalsIgnoreCase("Y", RuntimeHelpers.GetObjectValue(st.getAt(7340097, 0, "N")).ToString());
				r = st.getIntAt(7340098, 0);
			}
			checked
			{
				Point2D tlhc = GeomTrafo.getTLHC(da);
				Point2D brhc = GeomTrafo.getBRHC(da);
				Point2D newtlhc = new Point2D.Double();
				Point2D newbrhc = new Point2D.Double();
				switch (r)
				{
				case 90:
				{
						newtlhc.setLocation(tlhc.getX(), brhc.getY());
						newbrhc.setLocation(brhc.getX(), tlhc.getY());
						break;
					}
				case 180:
				{
						newtlhc.setLocation(brhc.getX(), brhc.getY());
						newbrhc.setLocation(tlhc.getX(), tlhc.getY());
						break;
					}
				case 270:
				{
						newtlhc.setLocation(brhc.getX(), tlhc.getY());
						newbrhc.setLocation(tlhc.getX(), brhc.getY());
						break;
					}
				default:
				{
						// r==0
						newtlhc.setLocation(tlhc.getX(), tlhc.getY());
						newbrhc.setLocation(brhc.getX(), brhc.getY());
						break;
					}
				}
				if (fh)
				{
					if (r == 0 || r == 180)
					{
						// xswap
						GeomTrafo.xswap(newtlhc, newbrhc);
					}
					else
					{
						if (r == 90 || r == 270)
						{
							// yswap
							GeomTrafo.yswap(newtlhc, newbrhc);
						}
					}
				}
				GeomTrafo.setCorners(da, newtlhc, newbrhc);
			}
		}

		// convenience method to adjust the trafo to the correct image size, e.g. for 
		// proper centering of an object
		public static void adjust2NewImageSize(DataSet da, DataSet st, Dimension oldSize, DataSet image)
		{
			checked
			{
				// Width comes from tag 2621457 and height from tag 2621456, each defaulting to 0.
				// An unchanged size returns without touching da.
				Dimension imgSize = new Dimension(image.getIntAt(2621457, 0, 0), image.getIntAt(2621456, 0, 0));
				if (imgSize.Equals(oldSize))
				{
					return;
				}
				// make this transaction atomic
				double[] futurear = (double[]) image.@get(2621488).toArray();
				da.beginUpdate();
				da.@set(7340289, futurear);
				Point2D newTLHC = GeomTrafo.getTLHC(da);
				Point2D newBRHC = GeomTrafo.getBRHC(da);
				// offset is the old image center minus the center of the area, in 1-based pixels.
				// Example: old width 100 with corners x 26..75 gives (100 - 100) / 2 = 0, so the
				// area is centered.
				Point2D offset = new Point2D.Double((((double) oldSize.width - (newTLHC.getX() + newBRHC.getX() - 1)) / 2.0), (((double) oldSize.height - (newTLHC.getY() + newBRHC.getY() - 1)) / 2.0));
				double[] oldAR = new double[]
				{
					((newBRHC.getX() - newTLHC.getX()) + 1),
					((newBRHC.getY() - newTLHC.getY()) + 1)
				};
				// oldzoom first holds the fraction of the old width the area covers, here 50 / 100
				// = 0.5. incrX then trims the remainder evenly, so a new width of 200 gives incrX
				// = 50 and corners x 51..150.
				double oldzoom = (double) oldAR[0] / (double) oldSize.width;
				newTLHC = new Point2D.Double((double) 1, (double) 1);
				newBRHC = new Point2D.Double((double) imgSize.width, (double) imgSize.height);
				double incrX = ((double) imgSize.width - (double) oldzoom * (double) imgSize.width) / 2.0;
				double incrY = ((double) imgSize.height - (double) oldzoom * (double) imgSize.height) / 2.0;
				// oldzoom is reused as the new-to-old width ratio, here 2.0, to scale the center
				// offset into new pixels. offsetY is also scaled by this width ratio.
				oldzoom = (double) imgSize.width / (double) oldSize.width;
				double offsetX = (double) oldzoom * offset.getX();
				double offsetY = (double) oldzoom * offset.getY();
				newTLHC.setLocation(newTLHC.getX() + incrX - offsetX, newTLHC.getY() + incrY - offsetY);
				newBRHC.setLocation(newBRHC.getX() - incrX - offsetX, newBRHC.getY() - incrY - offsetY);
				GeomTrafo.setCorners(da, newTLHC, newBRHC);
				// correlate reorders the freshly built rotation-0 corners for the rotation and
				// flag in st before endUpdate closes the grouped update.
				GeomTrafo.correlate(da, st);
				da.endUpdate();
			}
		}

		public static Point2D getTLHC(DataSet da)
		{
			return DisplayedArea.getTLHC(da);
		}

		public virtual Point2D getTLHC()
		{
			return GeomTrafo.getTLHC(this.da);
		}

		public static Point2D getBRHC(DataSet da)
		{
			return DisplayedArea.getBRHC(da);
		}

		public virtual Point2D getBRHC()
		{
			return GeomTrafo.getBRHC(this.da);
		}

		/// <summary>
		/// The center is elements 1 and 2 and the angle is element 0 of tag 537350292, each
		/// defaulting to 0.0.
		/// </summary>
		public static Point2D getRotationOffsetCenter(DataSet st)
		{
			return new Point2D.Double(st.getDoubleAt(537350292, 1, 0.0), st.getDoubleAt(537350292, 2, 0.0));
		}

		public virtual Point2D getRotationOffsetCenter()
		{
			return GeomTrafo.getRotationOffsetCenter(this.st);
		}

		public static double getRotationOffsetAngle(DataSet st)
		{
			return st.getDoubleAt(537350292, 0, 0.0);
		}

		public virtual double getRotationOffsetAngle()
		{
			return GeomTrafo.getRotationOffsetAngle(this.st);
		}

		public static void setCorners(DataSet da, Point2D tlhc, Point2D brhc)
		{
			DisplayedArea.setCorners(da, tlhc, brhc);
		}

		/// <summary>
		/// Returns without change when the tag is absent, so unlike rotateOffset it never writes a
		/// new triple. Only the center elements change; the angle stays.
		/// </summary>
		public static void setRotationOffsetCenter(DataSet st, Point2D rotationCenter)
		{
			if (!st.contains(537350292))
			{
				return;
			}
			st.beginUpdate();
			st.setAt(537350292, 1, rotationCenter.getX());
			st.setAt(537350292, 2, rotationCenter.getY());
			st.endUpdate();
		}

		/// <summary>
		/// Exchanges only the x coordinates of the two points, in place. Callers depend on the
		/// arguments being changed; yswap does the same for y.
		/// </summary>
		private static void xswap(Point2D c1, Point2D c2)
		{
			double v = c1.getX();
			c1.setLocation(c2.getX(), c1.getY());
			c2.setLocation(v, c2.getY());
		}

		private static void yswap(Point2D c1, Point2D c2)
		{
			double v = c1.getY();
			c1.setLocation(c1.getX(), c2.getY());
			c2.setLocation(c2.getX(), v);
		}

		private const string sYes = "Y";

		private const string sNo = "N";

		private const string sScaleToFit = "SCALE TO FIT";

		private DataSet st;

		private DataSet da;

		private const double CONSTRAINT = 2.0;
	}
}
