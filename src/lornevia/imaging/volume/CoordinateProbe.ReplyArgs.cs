/*
 * Wraps a projector's coordinate reply for a probe call. ErrorReplyArgs turns the reply status
 * into a numeric reason. FinishReplyArgs finds the 3D point and density behind a probed image
 * point. Each reply accessor checks whether the reply is a CompositeProjector reply and treats
 * anything else as a PerspectiveProjector reply. FinishReplyArgs works lazily: the first call to
 * probedPoint or probedDensity runs discover. Discover reads the render mode and picks a sample by
 * the MaxIP, MinIP or opacity rule. It then maps the point to patient space and the density
 * through the series LUT and the modality transform.
 */
using System;

using com.ms.vjsharp;
using lornevia.core;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using static lornevia.toolkit.Proxy;
using lornevia.data.model;

namespace lornevia.imaging.volume
{
	public partial class CoordinateProbe
	{
		public partial class ErrorReplyArgs : ProbeReplyArgs
		{
			private CoordinateProbe owner;
			private Reply reply;

			internal ErrorReplyArgs(CoordinateProbe enclosing_instance, Reply args, CallData data)
				: base(enclosing_instance, data)
			{
				owner = enclosing_instance;
				reply = null;
				reply = args;
			}

			/// <summary>
			/// Maps the reply status to 0 for NoPath, 1 for Unresolved and 2 for any other status.
			/// A reply that is not a CompositeProjector.CoordinateReply is cast to the perspective
			/// type, and that cast throws if the reply is of neither type.
			/// </summary>
			public virtual int reason()
			{
				CompositeProjector.CoordinateReply.ReplyStatus senum1;
				PerspectiveProjector.CoordinateReply.ReplyStatus senum2;
				int tmp;
				if (reply is CompositeProjector.CoordinateReply)
				{
					senum1 = ((CompositeProjector.CoordinateReply)reply).getStatus();
					if (senum1 == CompositeProjector.CoordinateReply.ReplyStatus.NoPath)
						tmp = 0;
					else if (senum1 == CompositeProjector.CoordinateReply.ReplyStatus.Unresolved)
						tmp = 1;
					else
						tmp = 2;
				}
				else
				{
					senum2 = ((PerspectiveProjector.CoordinateReply)reply).getStatus();
					if (senum2 == PerspectiveProjector.CoordinateReply.ReplyStatus.NoPath)
						tmp = 0;
					else if (senum2 == PerspectiveProjector.CoordinateReply.ReplyStatus.Unresolved)
						tmp = 1;
					else
						tmp = 2;
				}
				return tmp;
			}

			public virtual int Reason
			{
				get
				{
					int tmp = reason();
					return tmp;
				}
			}

			public sealed partial class Code
			{
				private ErrorReplyArgs owner;

				public Code(ErrorReplyArgs enclosing_instance)
				{
					owner = enclosing_instance;
				}
			}
		}

		public partial class FinishReplyArgs : ProbeReplyArgs
		{
			private CoordinateProbe owner;
			private Reply reply;
			private bool pointCached;
			private Vector probePoint;
			private double probeDensity;

			/// <summary>
			/// Point and density stay unresolved until one of them is first requested.
			/// </summary>
			internal FinishReplyArgs(CoordinateProbe enclosing_instance, Reply args, CallData data)
				: base(enclosing_instance, data)
			{
				owner = enclosing_instance;
				reply = null;
				pointCached = false;
				reply = args;
			}

			/// <summary>
			/// Builds without a reply and marks the result as already cached, so discover never
			/// runs. The point is the probed image point mapped to patient space, and the density
			/// is NaN.
			/// </summary>
			internal FinishReplyArgs(CoordinateProbe enclosing_instance, CallData data)
				: base(enclosing_instance, data)
			{
				owner = enclosing_instance;
				reply = null;
				pointCached = false;
				pointCached = true;
				probePoint = ImageTransform.imageToPatient(data.image, data.point, true);
				probeDensity = Double.NaN;
			}

			/// <summary>
			/// Returns the opacity accumulated along the ray up to sample i. Colour replies use the
			/// alpha of the accumulated colour, and monochrome replies use the accumulated opacity.
			/// Any reply that matches none of the first three types is cast to the perspective
			/// monochrome reply.
			/// </summary>
			private int accumulatedOpacity(int i)
			{
				int tmp;
				if (reply is CompositeProjector.ColorCoordinateReply)
				{
					tmp = ((CompositeProjector.ColorCoordinateReply)reply).getAccumulatedColor(i).alpha;
				}
				else if (reply is PerspectiveProjector.ColorCoordinateReply)
				{
					tmp = ((PerspectiveProjector.ColorCoordinateReply)reply).getAccumulatedColor(i).alpha;
				}
				else if (reply is CompositeProjector.MonochromeCoordinateReply)
				{
					tmp = ((CompositeProjector.MonochromeCoordinateReply)reply).getAccumulatedOpacity(i);
				}
				else 
				{
					tmp = ((PerspectiveProjector.MonochromeCoordinateReply)reply).getAccumulatedOpacity(i);
				}
				return tmp;
			}

			private int volumeCount()
			{
				int tmp;
				if (reply is CompositeProjector.CoordinateReply)
				{
					tmp = ((CompositeProjector.CoordinateReply)reply).getVolumeCount();
				}
				else
				{
					tmp = ((PerspectiveProjector.CoordinateReply)reply).getVolumeCount();
				}
				return tmp;
			}

			/// <summary>
			/// Composite replies report points and perspective replies report voxels. Either count
			/// is the inner loop bound in the three selection methods.
			/// </summary>
			private int pointCount()
			{
				int tmp;
				if (reply is CompositeProjector.CoordinateReply)
				{
					tmp = ((CompositeProjector.CoordinateReply)reply).getPointCount();
				}
				else
				{
					tmp = ((PerspectiveProjector.CoordinateReply)reply).getVoxelCount();
				}
				return tmp;
			}

			private int getDensity(int i, int j)
			{
				int tmp;
				if (reply is CompositeProjector.CoordinateReply)
				{
					tmp = decodeDensity(((CompositeProjector.CoordinateReply)reply).getDensity(i, j));
				}
				else
				{
					tmp = decodeDensity(((PerspectiveProjector.CoordinateReply)reply).getDensity(i, j));
				}
				return tmp;
			}

			/// <summary>
			/// Decodes a raw reply density using the render mode carried in the call data stored as
			/// the reply token. Composite replies also use the pixel format from that call data.
			/// </summary>
			private int decodeDensity(int density)
			{
				int tmp;
				if (reply is CompositeProjector.CoordinateReply)
				{
					tmp = CompositeProjector.CoordinateReply.decodeDensity(density, (CompositeProjector.CompositingType)data().renderMode, (CompositeProjector.CoordinateReply.PixelFormat)data().pixFormat);
				}
				else
				{
					tmp = PerspectiveProjector.CoordinateReply.decodeDensity(density, (PerspectiveProjector.RenderMode)data().renderMode);
				}
				return tmp;
			}

			/// <summary>
			/// Composite replies carry no classification, so 1 is returned and no composite sample
			/// is skipped. For perspective replies, 0 marks a sample to skip.
			/// </summary>
			private int getClassification(int i, int j)
			{
				int tmp;
				if (reply is CompositeProjector.CoordinateReply)
				{
					tmp = 1;
				}
				else
				{
					tmp = ((PerspectiveProjector.CoordinateReply)reply).getClassification(i, j);
				}
				return tmp;
			}

			private Vector getCoordinate(int i)
			{
				Vector tmp;
				if (reply is CompositeProjector.CoordinateReply)
				{
					tmp = ((CompositeProjector.CoordinateReply)reply).getCoordinate(i);
				}
				else
				{
					tmp = ((PerspectiveProjector.CoordinateReply)reply).getCoordinate(i);
				}
				return tmp;
			}

			private CallData data()
			{
				CallData tmp;
				if (reply is CompositeProjector.CoordinateReply)
				{
					tmp = (CallData)((Reply)(CompositeProjector.CoordinateReply)reply).token;
				}
				else
				{
					tmp = (CallData)((Reply)(PerspectiveProjector.CoordinateReply)reply).token;
				}
				return tmp;
			}

			/// <summary>
			/// Keeps the densest classified sample over all volumes and samples, and the strict
			/// comparison keeps the first one on ties. It returns false only when no sample exists
			/// or every sample is skipped, and then probePoint and probeDensity stay untouched. The
			/// coordinate is looked up by sample index alone.
			/// </summary>
			private bool maxIP()
			{
				int maxDensity = Int32.MinValue;
				bool rtn = false;
				for (int i = 0;
				 i < volumeCount();
				 i++)
				{
					for (int j = 0;
					 j < pointCount();
					 j++)
					{
						int classification = getClassification(i, j);
						if (classification == 0)
							continue;
						int density = getDensity(i, j);
						if (maxDensity < density)
						{
							rtn = true;
							probePoint = getCoordinate(j);
							probeDensity = density;
							maxDensity = density;
						}
					}
				}
				return rtn;
			}

			/// <summary>
			/// Mirror of maxIP that keeps the least dense classified sample, again the first one on
			/// ties.
			/// </summary>
			private bool minIP()
			{
				int minDensity = Int32.MaxValue;
				bool rtn = false;
				for (int i = 0;
				 i < volumeCount();
				 i++)
				{
					for (int j = 0;
					 j < pointCount();
					 j++)
					{
						int classification = getClassification(i, j);
						if (classification == 0)
							continue;
						int density = getDensity(i, j);
						if (minDensity > density)
						{
							rtn = true;
							probePoint = getCoordinate(j);
							probeDensity = density;
							minDensity = density;
						}
					}
				}
				return rtn;
			}
			/// <summary>
			/// Picks the sample where the accumulated opacity rises most above the highest opacity
			/// seen so far. For opacities 10, 40 and 45 the rises are 10, 30 and 5, so the second
			/// sample wins. oldOpacity only grows and carries across volumes. A rise must be above
			/// zero, so a ray whose opacity never rises returns false.
			/// </summary>
			private bool defaultRenderMode()
			{
				int maxOpacity = 0;
				int oldOpacity = 0;
				bool rtn = false;
				for (int i = 0; i < volumeCount(); i++)
				{
					for (int j = 0; j < pointCount(); j++)
					{
						int classification = getClassification(i, j);
						if (classification == 0)
							continue;
						int newOpacity = accumulatedOpacity(j);
						int delta = newOpacity - oldOpacity;
						if (delta > maxOpacity)
						{
							rtn = true;
							probePoint = getCoordinate(j);
							probeDensity = getDensity(i, j);
							maxOpacity = delta;
						}
						if (newOpacity > oldOpacity)
							oldOpacity = newOpacity;
					}
				}
				return rtn;
			}
			/// <summary>
			/// Takes aspect 21 of the image from the bound volume context as the stack transform
			/// that maps the chosen point to patient space.
			/// </summary>
			private StackTransform transformer()
			{
                lornevia.data.model.Context factory =
                    (lornevia.data.model.Context)ContextBroker.bindToObject(
                                            "#VolumeContext");

				return (StackTransform)image().aspects(factory).get(21);
			}
			/// <summary>
			/// The render mode is upper-cased before comparison, so MaxIP and maxip both select
			/// maxIP. Any other mode uses the opacity rule.
			/// </summary>
			private void discover()
			{
				CallData idata = this.data();
				DataSet image = (DataSet) idata.image.getAt(
						537350401, 0);
				DataSet graphic = (DataSet) image.getAt(
						537350403, 0);
				String renderMode = ((String) graphic.getAt(
				 537350416, 0)).ToUpper();
				bool goodPoint = false;
				if (renderMode.Equals("MAXIP"))
				{
					goodPoint = maxIP();
				}
				else if (renderMode.Equals("MINIP"))
				{
					goodPoint = minIP();
				}
				else
				{
					goodPoint = defaultRenderMode();
				}
				// A found point is in stack coordinates and its density is a LUT value. The point
				// is mapped to patient space, and the density goes back to a stored value through
				// the series rescale aspect and then to a modality value. Without a point, the
				// result falls back to the probed image point in patient space with NaN density.
				if (goodPoint)
				{
					probePoint = transformer().stackToPatient(probePoint);
					ContextAspectFactory factory =
						(ContextAspectFactory) ContextBroker.bindToObject(
							"#VolumeContext");
					DataSet series = Renderer3D.series(graphic);
					PixelRescale lut = (PixelRescale) series.aspects(factory).get(
						6);
					probeDensity = lut.storedFromLut(com.ms.vjsharp.util.Utilities.doubleToInt(
							probeDensity), factory, false);
					probeDensity = ModalityTransform.toModalityValue(
							Renderer3D.modalityGLFromSeries(series),
							probeDensity);
				}
				else
				{
					probePoint = ImageTransform.imageToPatient(idata.image,
						idata.point, true);
					probeDensity = Double.NaN;
				}
			}

			public virtual Vector probedPoint()
			{
				// The flag is set before discover runs, so discovery is attempted at most once per
				// instance. Later calls return the stored values.
				if (pointCached == false)
				{
					pointCached = true;
					discover();
				}
				return probePoint;
			}

			public virtual Vector ProbedPoint
			{
				get
				{
					Vector tmp = probedPoint();
					return tmp;
				}
			}

			/// <summary>
			/// Shares the cache with probedPoint: whichever method is called first runs discover
			/// for both values.
			/// </summary>
			public virtual double probedDensity()
			{
				if (pointCached == false)
				{
					pointCached = true;
					discover();
				}
				return probeDensity;
			}

			public virtual double ProbedDensity
			{
				get
				{
					double tmp = probedDensity();
					return tmp;
				}
			}
		}
	}
} // lornevia.imaging.volume
