/*
 * Builds a piecewise-linear opacity curve from a tissue classification's density and opacity pairs
 * and sends it to registered listeners. OpacityMap holds the curve as a PwlVector of PwlElement
 * points, with static passes that rewrite it in place. refreshOpacityMap runs those passes in a
 * fixed order: normalize, clip to the volume's low/high window, convert densities to pixel values,
 * then either cut off the top or apply step weighting. Setting the model, volume or tissue, or a
 * change to one of two watched model attributes, triggers a recomputation, which is pushed only
 * while at least one listener is registered.
 */
using System;

using lornevia.data.model;
using lornevia.util;
using lornevia.core;
using lornevia.toolkit.utility;
using lornevia.imaging.volume;

using Math = java.lang.Math;
using IllegalArgumentException = java.lang.IllegalArgumentException;

namespace lornevia.imaging.overlay
{
	/// <summary>
	/// <para>This class extracts opacity values from the overlay and tissue classification as curve.</para>
	/// </summary>
	public partial class OverlayOpacity
	{
		#region Nested Types

		/// <summary>
		/// Receivers of recomputed curves; raiseEvent casts every multicaster entry to this type.
		/// </summary>
		public interface Listener : java.util.EventListener
		{
			void updateOpacity(object source, OpacityChangeEvent e);
		}

		/// <summary>
		/// Wraps one curve, held as a vector of (x, fx) points with non-decreasing x. Two points
		/// may share an x, which makes a vertical step.
		/// </summary>
		public sealed class OpacityMap
		{
			#region Nested Types

			/// <summary>
			/// Enumeration of the weighting modes, backed by the Ordinal registry.
			/// </summary>
			public sealed class WeightMode : Ordinal
			{
				/// <summary>
				/// Shared registry that each instance is passed to through the base constructor. It
				/// is created first in the static constructor, because the instances below need it
				/// to exist.
				/// </summary>
				private static java.util.Vector ordinals;

				public static readonly WeightMode Normal;
				public static readonly WeightMode Step;

				static WeightMode()
				{
					ordinals = new java.util.Vector();
					Normal = new WeightMode("Normal", 0);
					Step = new WeightMode("Step", 1);
				}

				private WeightMode(String name, int value)
					: base(name, value, ordinals)
				{
				}

				public static WeightMode lookup(String name)
				{
					return (WeightMode)Ordinal.lookup(name, ordinals);
				}

				public static WeightMode lookup(int value)
				{
					return (WeightMode)Ordinal.lookup(value, ordinals);
				}

				public static int size()
				{
					return ordinals.size();
				}
			}

			/// <summary>
			/// Vector whose elements are all PwlElement points; getPwl saves the cast at every
			/// access.
			/// </summary>
			public sealed class PwlVector : java.util.Vector
			{
				public PwlElement getPwl(int index)
				{
					return (PwlElement)this.get(index);
				}

				public PwlVector(int size)
					: base(size)
				{
				}
			}

			/// <summary>
			/// One point of the curve: x is a density or pixel value and fx is the opacity at it.
			/// </summary>
			public sealed class PwlElement
			{
				private float x;
				private float fx;

				public PwlElement()
				{
					this.x = 0.0f;
					this.fx = 0.0f;
				}

				public PwlElement(float x, float fx)
				{
					this.x = x;
					this.fx = fx;
				}

				public PwlElement(PwlElement that)
				{
					this.x = that.x;
					this.fx = that.fx;
				}

				public void setX(float x)
				{
					this.x = x;
				}

				public float getX()
				{
					return this.x;
				}

				public void setFx(float fx)
				{
					this.fx = fx;
				}

				public float getFx()
				{
					return this.fx;
				}
			}

			#endregion

			/// <summary>
			/// Tolerance for treating opacities as zero and x positions as equal.
			/// </summary>
			private const double EPSILON = 0.000001;

			/// <summary>
			/// Selectors for getOpacityAt, which pick the value returned when x falls on one or
			/// more points that share that position.
			/// </summary>
			private const int LEFT = 0;
			private const int MAX = 1;
			private const int RIGHT = 2;

			private PwlVector map;

			public OpacityMap(double[] values)
			{
				this.map = null;
				this.setOpacityMap(values);
			}

			public PwlVector getMap()
			{
				return this.map;
			}


			/// <summary>
			/// Finds the first point whose opacity reaches EPSILON, takes the largest opacity from
			/// there to the end, and divides that point and every later one by it, so the peak
			/// becomes 1. Earlier points are left as they are. For example, opacities 0, 0.25, 0.5
			/// become 0, 0.5, 1. If no point reaches EPSILON, the map is unchanged.
			/// </summary>
			public static void normalizedMap(PwlVector map)
			{
				float max = 0;

				int size = map.size();
				for (int i = 0; i < size; ++i)
				{
					float fx = map.getPwl(i).getFx();
					if (fx < 0)
					{
						fx = 0;
					}

					// Leading points at or near zero are skipped, so the division below never uses
					// a zero peak taken from them.
					if (fx < EPSILON)
					{
						continue;
					}

					max = fx;
					for (int j = i + 1; j < size; ++j)
					{
						fx = map.getPwl(j).getFx();
						if (Math.abs(fx - EPSILON) < 0)
						{
							break;
						}

						if (fx > max)
						{
							max = fx;
						}
					}

					if (Math.abs(max - EPSILON) < 0)
					{
						throw new IllegalArgumentException(
							"Maximum opacity is 0.");
					}

					for (int j = i; j < size; ++j)
					{
						fx = map.getPwl(j).getFx();
						if (Math.abs(fx - EPSILON) < 0)
						{
							i = j;
							break;
						}

						map.getPwl(j).setFx(fx / max);
					}
					// Only the first non-zero run starts a scaling pass, which covers the whole
					// rest of the map.
					break;
				}
			}


			/// <summary>
			/// For any mode other than Normal, every non-zero opacity becomes 1, and a vertical
			/// edge is inserted wherever the curve leaves or returns to zero. The non-zero region
			/// then spans the full width of the original ramps. For example, (0,0),(10,0.5),(20,0)
			/// becomes (0,0),(0,1),(10,1),(20,1),(20,0).
			/// </summary>
			public static void weightedMap(PwlVector map, WeightMode mode)
			{
				if (mode != WeightMode.Normal)
				{
					// The size is read on each pass because inserts lengthen the map.
					for (int i = 0; i < map.size(); ++i)
					{
						if (map.getPwl(i).getFx() > EPSILON)
						{
							map.getPwl(i).setFx(1.0f);
						}

						if (i <= 0)
						{
							continue;
						}
	
						if (map.getPwl(i - 1).getFx() < EPSILON
							&& map.getPwl(i).getFx() > EPSILON)
						{
							if (Math.abs(map.getPwl(i).getX() - map.getPwl(i - 1).getX()) > EPSILON)
							{
								// A rising ramp becomes a step up at the previous point's x. The
								// index skips past the inserted point so it is not tested again.
								map.add(i, new PwlElement(map.getPwl(i - 1).getX(), 1.0f));
								++i;
							}
						}
						else if (map.getPwl(i - 1).getFx() > EPSILON
							&& map.getPwl(i).getFx() < EPSILON
							&& Math.abs(map.getPwl(i).getX() - map.getPwl(i - 1).getX()) > EPSILON)
						{
							// A falling ramp becomes a step down at the current point's x.
							map.add(i, new PwlElement(map.getPwl(i).getX(), 1.0f));
							++i;
						}
					}
				}
			}


			/// <summary>
			/// Cuts the curve to the window [low, high], forcing zero opacity outside it. If the
			/// window misses the curve's x range or has no width, the map becomes two zero points
			/// at the original ends. If the window covers the whole range, the map is left
			/// unchanged.
			/// </summary>
			public static void clippedMap(PwlVector map, int low, int high)
			{
				if (low > high)
				{
					throw new IllegalArgumentException(
						"Invalid threshold.");
				}

				int size = map.size();
				float leftBound = map.getPwl(0).getX();
				float rightBound = map.getPwl(size - 1).getX();
				if (low <= leftBound && high <= leftBound
					|| low >= rightBound && high >= rightBound
					|| Math.abs(high - low) < EPSILON)
				{
					map.clear();
					map.add(new PwlElement(leftBound, 0.0f));
					map.add(new PwlElement(rightBound, 0.0f));
				}
				else
				{
					if (low <= leftBound && high >= rightBound)
					{
						return;
					}

					// Opacities at the window edges are taken before any points are removed. The
					// value to the right of any step is used at low and the value to the left of
					// it at high, so the curve inside the window is kept.
					float lowOpacity = getRightOpacityAt(map, (float)low);
					float highOpacity = getLeftOpacityAt(map, (float)high);

					if (low > leftBound)
					{
						// This loop cannot empty the map: reaching this branch means low is below
						// the last x.
						while (map.getPwl(0).getX() <= low)
						{
							map.remove(map.getPwl(0));
						}

						map.add(0, new PwlElement((float)low, lowOpacity));
						if (lowOpacity > EPSILON)
						{
							// Inserted in front of the edge point, so the curve jumps from 0 to
							// lowOpacity at x = low. For example, the points (0,0),(100,1) clipped
							// to 20..80 give (20,0),(20,0.2),(80,0.8),(80,0).
							map.add(0, new PwlElement((float)low, 0));
						}
					}

					if (high < rightBound)
					{
						// The points inserted at low lie below high, so this loop stops before
						// they are reached.
						while (map.getPwl(map.size() - 1).getX() >= high)
						{
							map.remove(map.getPwl(map.size() - 1));
						}

						map.add(new PwlElement((float)high, highOpacity));
						if (highOpacity > EPSILON)
						{
							map.add(new PwlElement((float)high, 0));
						}
					}
				}
			}


			/// <summary>
			/// Rewrites each x in place from a density into a pixel value, using the modality of
			/// the classification's series. Opacities are untouched.
			/// </summary>
			public static void storedDensityMap(PwlVector map, DataSet classification)
			{
				int size = map.size();
				DataSet series = Renderer3D.series(classification);
				DataSet modality = Renderer3D.modalityGLFromSeries(series);

				for (int i = 0; i < size; ++i)
				{
					float x0 = map.getPwl(i).getX();
					float xt = (float)ModalityTransform.toPixelValue(modality, x0);

					map.getPwl(i).setX(xt);
				}
			}

			/// <summary>
			/// Same as clipping to the window 0 to 255.
			/// </summary>
			public static void clipTo8Bits(PwlVector map)
			{
				clippedMap(map, 0, 255);
			}

			/// <summary>
			/// Removes the part of the curve above 0.98. Each crossing of that level becomes a
			/// vertical edge between 0.98 and 0, and points above it are dropped. For example,
			/// (10,0.5),(20,1) gives a crossing at x = 10 + 10 × 0.48 / 0.5 = 19.6, so (19.6,0.98)
			/// and then (19.6,0) are added.
			/// </summary>
			public static void toplessMap(PwlVector map)
			{
				float top = 0.98f;

				int size0 = map.size();
				PwlVector map0 = new PwlVector(size0);
        
				// The points are copied into a separate vector so that the map can be rebuilt from
				// them while they are read.
				map0.addAll(map);
				map.clear();

				PwlElement ePrv = null;
				for (int i = 0; i < size0; ++i)
				{
					PwlElement eNext = map0.getPwl(i);
					if (i == 0)
					{
						ePrv = eNext;
						if (eNext.getFx() <= top)
						{
							map.add(eNext);
						}
					}
					else if (ePrv.getFx() <= top)
					{
						if (eNext.getFx() <= top)
						{
							map.add(eNext);
						}
						else
						{
							float x = getIntersectionX(ePrv, eNext, top);

							// The top point is only added if the crossing is not at the next
							// point's own x, which would give a zero-length segment.
							if (eNext.getX() > x + EPSILON)
							{
								map.add(new PwlElement(x, top));
							}

							map.add(new PwlElement(x, 0));
						}
					}
					else if (eNext.getFx() <= top)
					{
						float x = getIntersectionX(ePrv, eNext, top);
						map.add(new PwlElement(x, 0));

						if (eNext.getX() > x + EPSILON)
						{
							map.add(new PwlElement(x, top));
						}

						map.add(eNext);
					}

					ePrv = eNext;
				}
				// Every point was above the top, so the map is replaced by a zero curve that spans
				// the original range.
				if (map.size() == 0)
				{
					map.add(new PwlElement(map0.getPwl(0).getX(),0));
					map.add(new PwlElement(map0.getPwl(map0.size() - 1).getX(), 0));
				}
			}

			/// <summary>
			/// Returns the x at which the segment from e1 to e2 reaches opacity fx, by linear
			/// interpolation. fx must lie between the two opacities. For a flat segment, the
			/// function returns e1's x.
			/// </summary>
			private static float getIntersectionX(PwlElement e1,
				PwlElement e2, float fx)
			{
				if (fx < Math.min(e1.getFx(), e2.getFx())
					|| fx > Math.max(e1.getFx(), e2.getFx()))
				{
					throw new IllegalArgumentException(
						"Invalid threshold.");
				}

				float x;
				if (Math.abs(e1.getFx() - e2.getFx()) < EPSILON)
				{
					x = e1.getX();
				}
				else
				{
					x = e1.getX() + (e2.getX() - e1.getX())
						* (fx - e1.getFx()) / (e2.getFx() - e1.getFx());
				}

				return x;
			}

			public static float getMaxOpacityAt(PwlVector map, float x)
			{
				return getOpacityAt(map, x, MAX);
			}

			private static float getRightOpacityAt(PwlVector map, float x)
			{
                return getOpacityAt(map, x, RIGHT);
			}

			private static float getLeftOpacityAt(PwlVector map, float x)
			{
                return getOpacityAt(map, x, LEFT);
			}

			/// <summary>
			/// Returns the opacity at x. Positions left or right of the curve take the opacity of
			/// the end point on that side. A position on a point resolves any points that share its
			/// x through type, and a position between points is interpolated linearly. For example,
			/// with the points (0,0),(10,1), x = 4 gives 0.4.
			/// </summary>
			private static float getOpacityAt(PwlVector map, float x,
				int type)
			{
				int size = map.size();

				float y;

				if (x < map.getPwl(0).getX())
				{
					y = map.getPwl(0).getFx();
					return y;
				}

				if (x > map.getPwl(size - 1).getX())
				{
					y = map.getPwl(size - 1).getFx();
					return y;
				}

				for (int i = 0; i < size; ++i)
				{
					float xi = map.getPwl(i).getX();
					if (Math.abs(x - xi) < EPSILON)
					{
						switch (type)
						{
							// LEFT takes the first point of the run that shares x, which is the
							// value arriving from the left.
							case LEFT:
								y = map.getPwl(i).getFx();
								break;
							// MAX takes the largest opacity in the run, starting from 0, so the
							// result is never negative.
							case MAX:
								float max = 0;
								for (int j = i; j < size; ++j)
								{
									if (Math.abs(x - map.getPwl(j).getX()) >= EPSILON)
									{
										break;
									}

									float fx = map.getPwl(j).getFx();
									if (fx > max)
									{
										max = fx;
									}
								}
								y = max;
								break;
							// RIGHT takes the last point of the run, which is the value leaving to
							// the right.
							case RIGHT:
								float value = 0;
								for (int j = i; j < size; ++j)
								{
									if (Math.abs(x - map.getPwl(j).getX()) >= EPSILON)
									{
										break;
									}

									value = map.getPwl(j).getFx();
								}
								y = value;
								break;
							default:
								throw new IllegalArgumentException(
									"Wrong type.");
						}

						return y;
					}

					// The first point past x closes the interval that contains it. The exact-match
					// test above has already handled x equal to the earlier end.
					if (i > 0 && x < xi)
					{
						float x0 = map.getPwl(i - 1).getX();
						float fx0 = map.getPwl(i - 1).getFx();
						float fxi = map.getPwl(i).getFx();
						y = fx0 + (fxi - fx0) * (x - x0) / (xi - x0);

						return y;
					}
				}
				throw new IllegalArgumentException(
					"Unable to find opacity.");
			}

			/// <summary>
			/// Reads values as flat pairs (x0, fx0, x1, fx1, ...). The array must be non-empty with
			/// an even length and with x values that never decrease. Opacities are clamped to [0,
			/// 1]; for example, [0, 0, 100, 1.5] gives (0,0),(100,1).
			/// </summary>
			private void setOpacityMap(double[] values)
			{
				int size = values.Length;
				if (size == 0 || size % 2 != 0)
				{
					throw new IllegalArgumentException(
						"Invalid opacity map.");
				}

				int count = size / 2;
				this.map = new PwlVector(count);
				for (int i = 0; i < count; ++i)
				{
					if (i > 0 && values[2 * (i - 1)] > values[2 * i])
					{
						throw new IllegalArgumentException(
							"Invalid opacity map.");
					}

					float fx = (float)values[2 * i + 1];
					if (fx < 0)
					{
						fx = 0;
					}
					else if (fx > 1)
					{
						fx = 1;
					}

					this.map.add(new PwlElement((float)values[2 * i], fx));
				}
			}
		}


		/// <summary>
		/// Watches the model through the sentry and recomputes the owner's curve when a watched
		/// attribute changes.
		/// </summary>
		public class ModelChangeListener : StateChangeListener
		{
			#region Declarations

			[System.ComponentModel.EditorBrowsable(
			System.ComponentModel.EditorBrowsableState.Never)]
			private OverlayOpacity owner;


			#endregion
	

			#region Methods


			public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent changeEvent)
			{
				for (int i = 0; i < changeEvent.size(); ++i)
				{
					StateChange change = changeEvent.get(i);
					if (change is AttributeStateChange)
					{
						AttributeStateChange attributeChange = (AttributeStateChange) change;
                        // These are the two attributes that refreshOpacityMap reads from the
                        // model. One match is enough, so the scan stops after the update.
                        if (attributeChange.tag() == 1074222642
							 || attributeChange.tag() == 1074222643)
						{
							owner.update();
							break;
						}
					}
				}
			}

            public ModelChangeListener(OverlayOpacity enclosingInstance)
            {
				this.owner = enclosingInstance;
            }
			#endregion
		}
		

		#endregion

		#region Declarations

		/// <summary>
		/// Default strings that serve both as the fallback when an attribute is absent and as the
		/// value it is compared with.
		/// </summary>
		private const double TOP_TOLERANCE = 0.02;

		private const String DEFAULT_TOP_ON = "on";

		private const String DEFAULT_WEIGHT = "Normal";

		private DataSentry modelSentry;

		private DataSet activeVolume;

		private DataSet activeTissue;

		public ContextAspectFactory context;

		/// <summary>
		/// Registered on modelSentry in the constructor, so that the listener follows whatever data
		/// set setModel installs.
		/// </summary>
		private readonly StateChangeListener modelListener;

		/// <summary>
		/// Null until the first listener is added; set back to null once the last one is removed.
		/// </summary>
		private EventMulticaster multicaster;

		#endregion

		#region Constructors and Destructors
		public OverlayOpacity(ContextAspectFactory context)
		{
			this.modelSentry = new DataSentry();

			this.activeVolume = null;
			this.activeTissue = null;

			this.context = null;

			this.modelListener = new ModelChangeListener(this);

			this.multicaster = null;
			this.context = context;
			this.modelSentry.addListener(this.modelListener);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Swaps the watched model and recomputes at once.
		/// </summary>
		public virtual void setModel(DataSet model)
		{
			this.modelSentry.setDataSet(model);
			this.update();
		}

    
		public virtual void setVolumeAndTissue(DataSet volume,
			DataSet tissue)
		{
			this.activeVolume = volume;
			this.activeTissue = tissue;
			this.update();
		}

    
		/// <summary>
		/// Recomputation is skipped while nobody listens. A null curve, which means inputs are
		/// missing, sends no event.
		/// </summary>
		private void update()
		{
			if (this.multicaster == null || this.multicaster.isEmpty())
			{
				return;
			}

			OpacityMap.PwlVector map = this.refreshOpacityMap();
			if (map != null)
			{
				this.raiseEvent(new OpacityChangeEvent(this, map));
			}
		}

    
		/// <summary>
		/// Returns null until the volume, the tissue, the model and the tissue's classification
		/// series are all available. Each call builds a new vector from the classification.
		/// </summary>
		private OpacityMap.PwlVector refreshOpacityMap()
		{
			if (this.activeVolume == null || this.activeTissue == null
				|| this.modelSentry.getDataSet() == null)
			{
				return null;
			}

			DataSet classification = Renderer3D.series(this.activeTissue,
				this.context);
			if (classification == null)
			{
				return null;
			}

			// An absent attribute reads as its default, so the top counts as on and the weight
			// counts as the default unless set otherwise.
			bool isTopOn = String.Equals(this.modelSentry.getDataSet().getStringAt(
				1074222642, 0, DEFAULT_TOP_ON), DEFAULT_TOP_ON,
				StringComparison.OrdinalIgnoreCase);
			bool isStepWeighted = String.Equals(this.modelSentry.getDataSet().getStringAt(
				1074222643, 0, DEFAULT_WEIGHT), DEFAULT_WEIGHT,
				StringComparison.OrdinalIgnoreCase);
			int[] values = (int[])Renderer3D.defaultValue(
				this.activeVolume, 537350752, this.context);

			// The window limits come from entries 0 and 1 of one volume attribute. Missing entries
			// fall back to the renderer's defaults.
			int low = this.activeVolume.getIntAt(537350752, 0,
				values[0]);
			int high = this.activeVolume.getIntAt(537350752,
				1, values[1]);

			double[] clsMap = this.getClassificationOpacityMap(
				this.activeTissue);

			OpacityMap map0 = new OpacityMap(clsMap);
			OpacityMap.PwlVector map = map0.getMap();
			// Clipping runs after normalization and before the pixel conversion, so low and high
			// are compared with the classification's own x values.
			OpacityMap.normalizedMap(map);
			OpacityMap.clippedMap(map, low, high);
			OpacityMap.storedDensityMap(map, this.activeTissue);

			// When the weight matches the default, the curve stays linear and the top is removed
			// only if the top setting is not "on". Any other weight applies step weighting and
			// ignores the top setting.
			if (isStepWeighted)
			{
				if (!isTopOn)
				{
					OpacityMap.toplessMap(map);
				}
			}
			else
			{
				OpacityMap.weightedMap(map, OpacityMap.WeightMode.Step);
			}

			return map;
		}

    
		/// <summary>
		/// Density and opacity pairs of the tissue: from its vertices ("colour density opacity"),
		/// else from its opacity map, else the renderer's default ramp.
		/// </summary>
		private double[] getClassificationOpacityMap(DataSet tissue)
		{
			if (tissue.contains(537350788) && tissue.sizeOf(537350788) > 0)
			{
				String[] nodes = (String[])tissue.get(537350788).toArray();
				double[] map = new double[nodes.Length * 2];
				for (int i = 0; i < nodes.Length; i++)
				{
					// Tokens are split on whitespace. The first token is skipped, and any tokens
					// after the third are ignored.
					java.util.StringTokenizer tokens = new java.util.StringTokenizer(nodes[i]);
					tokens.nextToken();
					map[i * 2] = java.lang.Double.parseDouble(tokens.nextToken());
					map[i * 2 + 1] = java.lang.Double.parseDouble(tokens.nextToken());
				}
				return map;
			}
			if (tissue.contains(537350787) && tissue.sizeOf(537350787) > 0)
			{
				return (double[])tissue.get(537350787).toArray();
			}
			return (double[])Renderer3D.defaultValue(tissue, 537350787, this.context);
		}

		private void raiseEvent(OpacityChangeEvent e)
		{
			if (this.multicaster == null)
			{
				return;
			}

			// Listeners are taken as an array of the current invocations, then each is called in
			// that order.
			java.util.EventListener[] listeners =
				this.multicaster.invocations();

			for (int i = 0; i < listeners.Length; i++)
			{
				((Listener) listeners[i]).updateOpacity(this, e);
			}
		}

    
		/// <summary>
		/// Recomputes on every call, even with no listeners registered, and may return null.
		/// </summary>
		public virtual OpacityMap.PwlVector getOpacityMap()
		{
			return this.refreshOpacityMap();
		}

    
		/// <summary>
		/// A null listener is ignored. The multicaster is created when the first listener arrives.
		/// </summary>
		public virtual void addListener(Listener listener)
		{
			if (listener == null)
			{
				return;
			}
			if (this.multicaster == null)
			{
				this.multicaster = new EventMulticaster();
			}
			this.multicaster.add(listener);
		}

    
		public virtual void removeListener(Listener listener)
		{
			if (listener == null || this.multicaster == null)
			{
				return;
			}

			this.multicaster.remove(listener);

			// The emptied multicaster is dropped, so update returns on the null check.
			if (this.multicaster.isEmpty())
			{
				this.multicaster = null;
			}
		}
		#endregion
	}
}
