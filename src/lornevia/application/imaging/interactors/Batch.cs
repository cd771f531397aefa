/*
 * Turns mouse gestures in a viewer cell into edits on an attached curved or planar planner.
 * solicit picks the first candidate mode that suits the planner kind and what lies under the
 * cursor, and stores the chosen graphic in m_graphic. action then runs that mode in a #start phase
 * and then #continue phases. It converts the cursor to image coordinates and passes it, with the
 * previous point, to the planner's applyChange. The planner and its kind are captured in attached
 * and dropped in detached. A planar rotation is a small state machine: init rotate sets rotate and
 * may draw a centre marker, rotate drags, and finish rotate removes the marker and clears the
 * flag.
 */
using System;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.planner;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.toolkit.utility;
using java.awt.geom;
using java.lang;
using Point = java.awt.Point;

namespace lornevia.application.imaging.interactors
{
	public class Batch : KernelInteractor
	{
		public Batch()
		{
			this.m_planner = null;
			this.m_graphic = null;
			this.context = null;
			this.prevCoord = null;
			this.rotate = false;
			this.centerOfRotation = null;
			this.curved = false;
			this.planar = false;
			this.graphicAnnotation = null;
			// The broker lookup replaces the null set just above; getReferenceImage binds the same
			// name again on each call.
			this.context = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
			// logger is static, so every new instance reassigns the one shared logger.
			Batch.logger = Log.getLogger(this);
		}
		
		private const string VOLUME = "VOLUME";
		
		private const int Tolerance = 5;
		
		/// <summary>
		/// Null while no planner is attached; solicit and action return at once in that case.
		/// </summary>
		private BasePlanner m_planner;
		
		/// <summary>
		/// Set by solicit and read later by doAction, so solicit must run before action for modes
		/// that act on a graphic.
		/// </summary>
		private DataSet m_graphic;
		
		public ContextAspectFactory context;
		
		/// <summary>
		/// Image-space cursor point from the previous action call, used as the second point of each
		/// #continue step.
		/// </summary>
		private Vector prevCoord;
		
		private bool rotate;
		
		private DataSet centerOfRotation;
		
		/// <summary>
		/// curved and planar are set together by attached and never both true; for any other
		/// planner kind both stay as they were, and solicit then offers only current, number and
		/// distance.
		/// </summary>
		private bool curved;
		
		private bool planar;
		
		private static Logger logger;
		
		/// <summary>
		/// Compared with the first component of the cell's data point; it is 0 until setBaseImage
		/// is called.
		/// </summary>
		private int baseImage;
		
		/// <summary>
		/// Non-null only while a manual-centre rotation marker is bound to the viewer.
		/// </summary>
		public DataSet graphicAnnotation;
		
		/// <summary>
		/// Only a BasePlanner actor is kept; the subclass test decides which branch of solicit
		/// applies.
		/// </summary>
		public override void attached(Pin pin)
		{
			base.attached(pin);
			Portal actor = pin.port().actor;
			if (actor is BasePlanner)
			{
				this.m_planner = (BasePlanner)pin.port().actor;
				if (this.m_planner is CurvedPlanner)
				{
					this.planar = false;
					this.curved = true;
				}
				else
				{
					if (this.m_planner is PlanarPlanner)
					{
						this.curved = false;
						this.planar = true;
					}
				}
			}
		}

		/// <summary>
		/// The marker is removed only for a planar planner that is mid-rotation, and that removal
		/// uses only the viewer, so it still works after m_planner is cleared.
		/// </summary>
		public override void detached(Pin pin)
		{
			base.detached(pin);
			Portal actor = pin.port().actor;
			if (((actor is CurvedPlanner) || (actor is PlanarPlanner)))
			{
				this.m_planner = null;
			}
			if (((actor is PlanarPlanner) && this.rotate))
			{
				this.removeRotationMarker();
			}
		}
		
		/// <summary>
		/// Hit-tests the cell within 5 pixels of the cursor; the event must be a MouseEvent or the
		/// casts fail.
		/// </summary>
		private DataSet[] getGraphics(Event e)
		{
			Viewer.Cell cell = e.cell();
			DataSet[] array = cell.probe(null, new Point(((MouseEvent)e).getCellX(), ((MouseEvent)e).getCellY()), Viewer.Cell.ProbePolicy.Within, 5);
			return array;
		}
		
		/// <summary>
		/// createRotationMarker sets this same tag on its marker graphic, so the rotation marker
		/// also counts as a marker here.
		/// </summary>
		private bool isMarker(DataSet graphic)
		{
			bool flag = graphic.contains(536940624);
			return flag;
		}
		
		/// <summary>
		/// Marker graphics are matched by their description text against the mode: for example
		/// translate accepts "resize" or "distance" markers, and resize accepts only "resize". Any
		/// other graphic is accepted for add point, erase curve, translate and rotate, and for
		/// current only when its slice index is known.
		/// </summary>
		private bool isValidGraphic(DataSet graphic, string mode)
		{
			bool flag = this.isMarker(graphic);
			bool result;
			if (flag)
			{
				// A marker without a description, such as the rotation marker, is rejected for
				// every mode.
				bool flag2 = !graphic.contains(1074221073);
				if (flag2)
				{
					Batch.logger.warning("Graphic should have a 'Config.description' value");
					result = false;
				}
				else
				{
					string stringAt = graphic.getStringAt(1074221073, 0, "");
					bool flag3 = mode.Equals("move point", StringComparison.OrdinalIgnoreCase) || mode.Equals("erase point", StringComparison.OrdinalIgnoreCase);
					if (flag3)
					{
						bool flag4 = stringAt.Equals("point");
						if (flag4)
						{
							result = true;
							return result;
						}
					}
					bool flag5 = mode.Equals("number", StringComparison.OrdinalIgnoreCase) || mode.Equals("distance", StringComparison.OrdinalIgnoreCase);
					if (flag5)
					{
						bool flag6 = stringAt.Equals("distance");
						if (flag6)
						{
							result = true;
							return result;
						}
					}
					bool flag7 = mode.Equals("translate", StringComparison.OrdinalIgnoreCase) || mode.Equals("rotate", StringComparison.OrdinalIgnoreCase);
					if (flag7)
					{
						bool flag8 = stringAt.Equals("resize") || stringAt.Equals("distance");
						if (flag8)
						{
							result = true;
							return result;
						}
					}
					bool flag9 = mode.Equals("resize", StringComparison.OrdinalIgnoreCase) && stringAt.Equals("resize");
					if (flag9)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			else
			{
				bool flag2 = mode.Equals("add point", StringComparison.OrdinalIgnoreCase) || mode.Equals("erase curve", StringComparison.OrdinalIgnoreCase) || mode.Equals("translate", StringComparison.OrdinalIgnoreCase) || mode.Equals("rotate", StringComparison.OrdinalIgnoreCase);
				if (flag2)
				{
					result = true;
				}
				else
				{
					bool flag3 = mode.Equals("current", StringComparison.OrdinalIgnoreCase);
					if (flag3)
					{
						result = (this.getSliceIndex(graphic) >= 0);
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Reads one integer from a nested data set in the planner model; -1 stands for no planner,
		/// no model, no nested set or no value, and isReferenceSlice treats -1 as no match.
		/// </summary>
		private int getPlannerReferenceSlice()
		{
			int result = -1;
			bool flag = this.m_planner == null;
			int result2;
			if (flag)
			{
				result2 = -1;
			}
			else
			{
				DataSet model = this.m_planner.getModel();
				bool flag2 = model == null;
				if (flag2)
				{
					Batch.logger.warning("Planner model is not defined");
					result2 = -1;
				}
				else
				{
					bool flag3 = !model.contains(1074222624);
					if (flag3)
					{
						Batch.logger.warning("Planner model doesn't have 'stackGeometry' value");
						result2 = -1;
					}
					else
					{
						DataSet dataSetAt = model.getDataSetAt(1074222624, 0);
						bool flag4 = dataSetAt != null && dataSetAt.contains(1074222638);
						if (flag4)
						{
							result = dataSetAt.getIntAt(1074222638, 0);
						}
						result2 = result;
					}
				}
			}
			return result2;
		}

		/// <summary>
		/// Follows the same path as getPlannerReferenceSlice but reads a different value, with the
		/// same -1 results on failure.
		/// </summary>
		private int getNumberOfSlices()
		{
			int result = -1;
			bool flag = this.m_planner == null;
			int result2;
			if (flag)
			{
				result2 = -1;
			}
			else
			{
				DataSet model = this.m_planner.getModel();
				bool flag2 = model == null;
				if (flag2)
				{
					Batch.logger.warning("Planner model is not defined");
					result2 = -1;
				}
				else
				{
					bool flag3 = !model.contains(1074222624);
					if (flag3)
					{
						Batch.logger.warning("Planner model doesn't have 'stackGeometry' value");
						result2 = -1;
					}
					else
					{
						DataSet dataSetAt = model.getDataSetAt(1074222624, 0);
						bool flag4 = dataSetAt != null && dataSetAt.contains(1074222634);
						if (flag4)
						{
							result = dataSetAt.getIntAt(1074222634, 0);
						}
						result2 = result;
					}
				}
			}
			return result2;
		}
		
		/// <summary>
		/// Walks from the graphic's imaging aspect to its first parent, then returns that parent's
		/// host's first aspect in the imaging context; any missing link yields null.
		/// </summary>
		private DataSet getReferenceImage(DataSet graphic)
		{
			ImagingContext imagingContext = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
			bool flag = imagingContext == null;
			DataSet result;
			if (flag)
			{
				result = null;
			}
			else
			{
				ImagingAspect imagingAspect = (ImagingAspect)imagingContext.bind(graphic);
				bool flag2 = imagingAspect == null;
				if (flag2)
				{
					result = null;
				}
				else
				{
					ImagingAspect[] parents = imagingAspect.getParents();
					bool flag3 = parents == null || parents.Length == 0;
					if (flag3)
					{
						result = null;
					}
					else
					{
						DataSet dataEntity = parents[0].host();
						result = ((DataSet)dataEntity.aspects(imagingContext).get(0));
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// The index is an Integer aspect of the reference image within the planner's context, so
		/// m_planner must be non-null here; -1 means unknown.
		/// </summary>
		private int getSliceIndex(DataSet graphic)
		{
			DataSet referenceImage = this.getReferenceImage(graphic);
			bool flag = referenceImage == null;
			int result;
			if (flag)
			{
				result = -1;
			}
			else
			{
				DataSet.ContextAspects contextAspects = referenceImage.aspects((Context)this.m_planner);
				bool flag2 = contextAspects == null || !contextAspects.contains(1074598112);
				if (flag2)
				{
					Batch.logger.warning("Referenced Image should have a 'sliceIndex' property");
					result = -1;
				}
				else
				{
					Integer integer = (Integer)contextAspects.get(1074598112);
					result = ((integer == null) ? -1 : integer.intValue());
				}
			}
			return result;
		}
		
		/// <summary>
		/// A null graphic, no planner or an unknown reference slice all give false.
		/// </summary>
		private bool isReferenceSlice(DataSet graphic)
		{
			bool flag = this.m_planner == null || graphic == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				int plannerReferenceSlice = this.getPlannerReferenceSlice();
				bool flag2 = plannerReferenceSlice == -1;
				if (flag2)
				{
					result = false;
				}
				else
				{
					int sliceIndex = this.getSliceIndex(graphic);
					result = (sliceIndex == plannerReferenceSlice);
				}
			}
			return result;
		}
		
		public virtual void setBaseImage(int image)
		{
			this.baseImage = image;
		}
		
		/// <summary>
		/// Acts only on a mouse event over a cell whose data point's first component equals
		/// baseImage; otherwise rotate is left unchanged.
		/// </summary>
		private void createRotationMarker(Event e)
		{
			bool flag = !(e is MouseEvent);
			if (!flag)
			{
				MouseEvent mouseEvent = (MouseEvent)e;
				Viewer.Cell cell = e.cell();
				DataPoint dataPoint = cell.getDataPoint();
				bool flag2 = dataPoint == null;
				if (!flag2)
				{
					int num = dataPoint.get(0);
					bool flag3 = num != this.baseImage;
					if (!flag3)
					{
						bool flag4 = this.graphicAnnotation != null;
						if (flag4)
						{
							// Any earlier marker is unbound first, so at most one marker is bound
							// at a time.
							this.removeRotationMarker();
						}
						DataEntity[] array = this.m_planner.getModel().select(".//config:Property[config:name='#autoCentre'][1]");
						DataSet dataSet = null;
						bool flag5 = true;
						bool flag6 = array != null && array.Length > 0;
						if (flag6)
						{
							dataSet = (DataSet)array[0];
							// The auto-centre setting defaults to "Y" when the property or its
							// value is missing, and then no marker is drawn.
							flag5 = dataSet.getStringAt(1074221060, 0, "Y").Equals("Y", StringComparison.OrdinalIgnoreCase);
						}
						bool flag7 = !flag5;
						if (flag7)
						{
							this.graphicAnnotation = ContextBroker.infospace().createDataSet(Dicom.InsetAnnotation);
							string name = this.getViewer().port("#DataPort").pin(0).name();
							this.graphicAnnotation.setAt(1074221066, 0, name);
							this.graphicAnnotation.setAt(1074221067, 0, num);
							DataSet dataSet2 = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
							this.graphicAnnotation.add(7340033, dataSet2);
							DataSet dataSet3 = ContextBroker.infospace().createDataSet(Dicom.Graphic);
							// The marker sits at the clicked point, converted from cell to image
							// coordinates.
							Point2D point2D = cell.cellToImage(new Point(mouseEvent.getCellX(), mouseEvent.getCellY()));
							dataSet3.set(7340066, new float[]
							{
								(float)point2D.getX(),
								(float)point2D.getY()
							});
							dataSet3.setAt(536940624, 0, "rotationcenter.png");
							dataSet3.setAt(536940628, 0, 0.0);
							dataSet3.setAt(7340068, 0, "N");
							dataSet3.setAt(536940629, 0, ImagingUtility.dicomRGB(0, 255, 255));
							dataSet2.set(7340041, dataSet3);
							this.getViewer().bind(this.graphicAnnotation, true);
						}
						// rotate is set whether or not a marker was drawn.
						this.rotate = true;
					}
				}
			}
		}
		
		private void removeRotationMarker()
		{
			// Without a marker (auto centre case) there is nothing to unbind, but the rotation
			// still ends, so "finish rotate" ends every rotation.
			bool flag = this.graphicAnnotation == null;
			if (!flag)
			{
				this.getViewer().bind(this.graphicAnnotation, false);
				this.graphicAnnotation = null;
			}
			this.rotate = false;
		}
		
		/// <summary>
		/// Returns the first Graphic-named hit, in probe order, that passes isValidGraphic for the
		/// mode, or null for no hits. A null array triggers a fresh probe, and the reassignment
		/// stays local to this call.
		/// </summary>
		private DataSet getValidGraphic(Event e, DataSet[] graphics, string mode)
		{
			bool flag = graphics == null;
			if (flag)
			{
				graphics = this.getGraphics(e);
			}
			DataSet dataSet = null;
			int i = 0;
			while (i < graphics.Length)
			{
				DataSet dataSet2 = graphics[i];
				bool flag2 = dataSet2.name().Equals(Dicom.Graphic);
				if (flag2)
				{
					bool flag3 = this.isValidGraphic(dataSet2, mode);
					if (flag3)
					{
						dataSet = dataSet2;
						break;
					}
				}
				i++;
			}
			return dataSet;
		}
		
		/// <summary>
		/// Narrows getValidGraphic to graphics on the planner's reference slice; a null graphic
		/// fails that test.
		/// </summary>
		private DataSet getReferenceGraphic(Event e, DataSet[] graphics, string mode)
		{
			DataSet validGraphic = this.getValidGraphic(e, graphics, mode);
			bool flag = this.isReferenceSlice(validGraphic);
			DataSet result;
			if (flag)
			{
				result = validGraphic;
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		/// <summary>
		/// Candidates are tried in the given order and the first match wins, so their order sets
		/// precedence. Besides returning the mode, this can set m_graphic and create or remove the
		/// rotation marker. It returns null when nothing matches.
		/// </summary>
		public override string solicit(string[] candidates)
		{
			bool flag = this.m_planner == null || candidates.Length == 0;
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				string text = null;
				Event @event = this.getEvent();
				DataSet[] graphics = null;
				for (int i = 0; i < candidates.Length; i++)
				{
					// While not rotating, current, number and distance are checked first; a
					// candidate that fails here still falls through to the curved or planar checks
					// below.
					bool flag2 = !this.rotate;
					if (flag2)
					{
						bool flag5 = candidates[i].Equals("current", StringComparison.OrdinalIgnoreCase);
						if (flag5)
						{
							DataSet validGraphic2 = this.getValidGraphic(@event, graphics, candidates[i]);
							bool flag6 = validGraphic2 != null;
							if (flag6)
							{
								this.m_graphic = validGraphic2;
								text = candidates[i];
								break;
							}
						}
						else
						{
							bool flag6 = candidates[i].Equals("number", StringComparison.OrdinalIgnoreCase) || candidates[i].Equals("distance", StringComparison.OrdinalIgnoreCase);
							if (flag6)
							{
								bool flag7 = graphics == null;
								if (flag7)
								{
									graphics = this.getGraphics(@event);
								}
								int j = 0;
								while (j < graphics.Length)
								{
									DataSet dataSet = graphics[j];
									bool flag8 = dataSet.name().Equals(Dicom.Graphic);
									if (flag8)
									{
										bool flag9 = !this.isValidGraphic(dataSet, candidates[i]);
										if (!flag9)
										{
											int sliceIndex = this.getSliceIndex(dataSet);
											int numberOfSlices = this.getNumberOfSlices();
											// A number or distance marker must sit on the first or
											// last slice: with 40 slices, index 0 or 39. If the
											// slice count is unknown (-1), the test becomes -2, so
											// only index 0 matches.
											bool flag10 = sliceIndex == 0 || sliceIndex == numberOfSlices - 1;
											if (flag10)
											{
												text = candidates[i];
												this.m_graphic = graphics[j];
												break;
											}
										}
									}
									j++;
								}
								// The inner loop exits early only on a match, so j below the array
								// length stops the outer loop too.
								bool flag20 = j < graphics.Length;
								if (flag20)
								{
									break;
								}
							}
						}
					}
					bool flag11 = this.curved;
					if (flag11)
					{
						// Appending needs no graphic under the cursor, so it is chosen as soon as
						// it is offered.
						bool flag12 = candidates[i].Equals("append point", StringComparison.OrdinalIgnoreCase);
						if (flag12)
						{
							text = candidates[i];
							break;
						}
						// Editing an existing curve needs a suitable graphic on the planner's
						// reference slice.
						bool flag13 = candidates[i].Equals("add point", StringComparison.OrdinalIgnoreCase) || candidates[i].Equals("move point", StringComparison.OrdinalIgnoreCase) || candidates[i].Equals("erase point", StringComparison.OrdinalIgnoreCase) || candidates[i].Equals("erase curve", StringComparison.OrdinalIgnoreCase);
						if (flag13)
						{
							DataSet referenceGraphic = this.getReferenceGraphic(@event, graphics, candidates[i]);
							bool flag14 = referenceGraphic != null;
							if (flag14)
							{
								this.m_graphic = referenceGraphic;
								text = candidates[i];
								break;
							}
						}
					}
					else
					{
						bool flag14 = this.planar;
						if (flag14)
						{
							bool flag19 = this.rotate;
							if (flag19)
							{
								// Once a rotation is under way, rotate always claims the gesture:
								// "wait" is returned when nothing valid is under the cursor, and
								// no later candidate is tried.
								bool flag3 = candidates[i].Equals("rotate", StringComparison.OrdinalIgnoreCase);
								if (flag3)
								{
									DataSet validGraphic = this.getValidGraphic(@event, graphics, candidates[i]);
									bool flag4 = validGraphic != null;
									if (flag4)
									{
										this.m_graphic = validGraphic;
										text = candidates[i];
									}
									else
									{
										text = "wait";
									}
									break;
								}
								bool flag5 = candidates[i].Equals("finish rotate", StringComparison.OrdinalIgnoreCase);
								if (flag5)
								{
									// Clears the rotation and stops scanning, but text stays null,
									// so no mode is returned.
									this.removeRotationMarker();
									break;
								}
							}
							else
							{
								bool flag15 = candidates[i].Equals("resize", StringComparison.OrdinalIgnoreCase) || candidates[i].Equals("translate", StringComparison.OrdinalIgnoreCase);
								if (flag15)
								{
									DataSet validGraphic3 = this.getValidGraphic(@event, graphics, candidates[i]);
									bool flag18 = validGraphic3 != null;
									if (flag18)
									{
										this.m_graphic = validGraphic3;
										text = candidates[i];
										break;
									}
								}
							}
							// Checked whether or not a rotation is under way, so init rotate can
							// restart with a new marker; it is returned only when rotate ends up
							// set.
							bool flag16 = candidates[i].Equals("init rotate", StringComparison.OrdinalIgnoreCase);
							if (flag16)
							{
								this.createRotationMarker(@event);
								bool flag17 = this.rotate;
								if (flag17)
								{
									text = candidates[i];
								}
								break;
							}
						}
					}
				}
				result = text;
			}
			return result;
		}
		
		/// <summary>
		/// Passes the viewer's current image, the image the selected graphic hangs from, and the
		/// graphic itself, so m_graphic must have been chosen by solicit.
		/// </summary>
		private void doAction(Vector[] points, string mode)
		{
			BasePlanner planner = this.m_planner;
			DataSet referenceImage = this.image();
			planner.applyChange(points, referenceImage, this.getReferenceImage(this.m_graphic), this.m_graphic, mode);
		}
		
		/// <summary>
		/// Always returns false once handled. A null event leaves vector null, which is still
		/// passed on as a point.
		/// </summary>
		public override bool action(string mode, string phase)
		{
			bool flag = this.m_planner == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				Event @event = this.getEvent();
				Point2D point2D = null;
				Vector vector = null;
				bool flag2 = @event != null;
				if (flag2)
				{
					Viewer.Cell cell = @event.cell();
					bool flag3 = cell == null || !(@event is MouseEvent);
					if (flag3)
					{
						result = false;
						return result;
					}
					point2D = cell.cellToImage(new Point(((MouseEvent)@event).getCellX(), ((MouseEvent)@event).getCellY()));
					vector = new Vector(point2D.getX(), point2D.getY());
				}
				bool flag4 = phase.Equals("#start", StringComparison.OrdinalIgnoreCase);
				if (flag4)
				{
					// Each gesture starts fresh, so no point from a previous gesture reaches the
					// planner.
					this.prevCoord = null;
					Vector[] array = new Vector[]
					{
						vector
					};
					// These modes act on a new point, so the planner gets no reference image or
					// graphic.
					bool flag5 = mode.Equals("append point", StringComparison.OrdinalIgnoreCase) || mode.Equals("init rotate", StringComparison.OrdinalIgnoreCase);
					if (flag5)
					{
						this.m_planner.applyChange(array, this.image(), null, null, mode);
					}
					else
					{
						// Number and move point open with their own init modes; distance,
						// translate and rotate do nothing on #start and act only in #continue.
						bool flag6 = mode.Equals("number", StringComparison.OrdinalIgnoreCase);
						if (flag6)
						{
							this.doAction(array, "init number");
						}
						else
						{
							bool flag7 = mode.Equals("move point", StringComparison.OrdinalIgnoreCase);
							if (flag7)
							{
								this.doAction(array, "init move");
							}
							else
							{
								bool flag8 = mode.Equals("add point", StringComparison.OrdinalIgnoreCase) || mode.Equals("erase point", StringComparison.OrdinalIgnoreCase) || mode.Equals("erase curve", StringComparison.OrdinalIgnoreCase) || mode.Equals("resize", StringComparison.OrdinalIgnoreCase) || mode.Equals("current", StringComparison.OrdinalIgnoreCase);
								if (flag8)
								{
									this.doAction(array, mode);
								}
							}
						}
					}
				}
				else
				{
					bool flag8 = phase.Equals("#continue", StringComparison.OrdinalIgnoreCase);
					if (flag8)
					{
						// Points go as current then previous. Example: start at (10,20), then
						// continue at (12,25) sends [(12,25),(10,20)].
						bool flag9 = mode.Equals("number", StringComparison.OrdinalIgnoreCase) || mode.Equals("distance", StringComparison.OrdinalIgnoreCase) || mode.Equals("translate", StringComparison.OrdinalIgnoreCase) || mode.Equals("move point", StringComparison.OrdinalIgnoreCase) || mode.Equals("resize", StringComparison.OrdinalIgnoreCase) || mode.Equals("rotate", StringComparison.OrdinalIgnoreCase);
						if (flag9)
						{
							Vector[] points = new Vector[]
							{
								vector,
								this.prevCoord
							};
							this.doAction(points, mode);
						}
					}
				}
				// Updated after every phase so the next #continue can pair with it.
				this.prevCoord = vector;
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// These strings equal the literals that solicit, action and isValidGraphic compare, all
		/// case-insensitively; Wait is what solicit returns while a rotation waits for a valid
		/// graphic.
		/// </summary>
		public sealed class MODE
		{
			public const string InitNumber = "init number";
			
			public const string Number = "number";
			
			public const string Current = "current";
			
			public const string Distance = "distance";
			
			public const string InitMove = "init move";
			
			public const string MovePoint = "move point";
			
			public const string InsertPoint = "add point";
			
			public const string AppendPoint = "append point";
			
			public const string ErasePoint = "erase point";
			
			public const string EraseCurve = "erase curve";
			
			public const string Translate = "translate";
			
			public const string InitRotate = "init rotate";
			
			public const string Rotate = "rotate";
			
			public const string FinishRotate = "finish rotate";
			
			public const string Wait = "wait";
			
			public const string Resize = "resize";
			
			public MODE()
			{
			}
		}
		
		/// <summary>
		/// These are the description strings that isValidGraphic compares, case-sensitively,
		/// against a marker graphic's description.
		/// </summary>
		public sealed class MARKER
		{
			public MARKER()
			{
			}
			
			public const string POINT = "point";
			
			public const string DISTANCE = "distance";
			
			public const string RESIZE = "resize";
			
			private const string ROTATE = "rotate";
		}
	}
}
