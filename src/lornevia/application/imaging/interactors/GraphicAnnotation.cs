/*
 * Interactor that lets a user draw, measure and reshape graphic annotations on images in a viewer.
 * Each shape is stored as a Graphic data set inside a GraphicAnnotation item of the working
 * presentation. A drawing runs beginDraw, then addPoint or modifyGraphic as the pointer moves,
 * then endDraw or endShape, and endAddGraphic clears the shared graphic, annotation and secondary
 * fields at the end. When the viewer's renderer lists more than one fused input, a twin Graphic
 * for the other image is created and kept in step with the first. Polygon editing is a separate
 * path: GetHitPolygon finds the nearest edge, beginEditPolygon, editPolygon and endEditPolygon
 * collect a temporary polyline, and MergeContours splices it into the contour.
 */
using System;
using System.Collections;
using java.awt;
using java.awt.geom;
using lornevia.core;
using lornevia.util;
using lornevia.imaging;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.imaging.viewer;
using lornevia.application.data;
namespace lornevia.application.imaging.interactors
{
	public partial class GraphicAnnotation: KernelInteractorExt
	{
		/// <summary>
		/// GraphicAnnotation item that the graphic being drawn is added to; beginDraw sets it and
		/// endAddGraphic clears it.
		/// </summary>
		public DataSet annotation;
		/// <summary>
		/// Interaction mode names; beginDraw and endDraw compare their mode argument with "MEASURE"
		/// and "DRAW", ignoring case.
		/// </summary>
		public class Mode
		{
			public const string Draw = "DRAW";
			public const string Move = "MOVE";
			public const string Measure = "MEASURE";
			public const string Cursor = "CURSOR";
			public const string Menu = "MENU";
			public const string Erase = "ERASE";
			public const string EditLabel = "EDITLABEL";
			public const string EditPolygon = "EDITPOLYGON";
			public Mode(GraphicAnnotation owner)
			{
			}
		}
		/// <summary>
		/// Graphic data set currently being drawn or edited; null between operations, and most
		/// methods return early when it is.
		/// </summary>
		public DataSet graphic;
		public java.awt.geom.Point2D ptLast;
		/// <summary>
		/// Shape kinds as integer codes; currentShape maps tool-state names to them, and beginDraw,
		/// endShape and checkForEmptyShape switch on them.
		/// </summary>
		public sealed class Shape
		{
			public const int Null = 0;
			public const int Polyline = 1;
			public const int Circle = 2;
			public const int Rectangle = 3;
			public const int Polygon = 4;
			public const int Line = 5;
			public const int Ellipse = 6;
			public const int Angle = 7;
			public const int Point = 8;
			public const int Arrow = 9;
			public Shape()
			{
			}
		}
		/// <summary>
		/// Shape of the next graphic, starting as Polyline; beginDraw chooses the DICOM graphic
		/// type from it.
		/// </summary>
		public int shape = Shape.Polyline;
		/// <summary>
		/// Index of the vertex nearest the pointer as set by getGraphicHandle, or -1 when no marker
		/// was hit; updateMoveCursor picks a resize cursor from these handle numbers.
		/// </summary>
		private int editHandle = - 1;
		private bool markerHit = false;
		/// <summary>
		/// Cleared by beginDraw when a circle or ellipse starts.
		/// </summary>
		private float[] primaryCoords = null;
		private float[] secondaryCoords = null;
		public int tolerance = 5;
		private class HitResult
		{
			public float distance;
			public int index;
			public HitResult(GraphicAnnotation owner)
			{
			}
		}
		/// <summary>
		/// Colour value written into each new graphic by setGraphicColour.
		/// </summary>
		public int colour;
		/// <summary>
		/// True while a shape is still being built; beginDraw then makes a POINT graphic, endShape
		/// clears it, and a shape change in the model ends the pending shape.
		/// </summary>
		private bool shapeInProgress = false;
		private bool angleInProgress = false;
		/// <summary>
		/// Reset together with angleInProgress when an angle ends without exactly three points.
		/// </summary>
		private int currentCell = - 1;
		private Viewer currentViewer = null;
		/// <summary>
		/// Arrow head size in image units; setArrowData uses it both as the distance back along the
		/// shaft and as the sideways offset.
		/// </summary>
		private float arrowHeadLength = 10;
		private double previousPixelSpacing = 1.0D;
		public class Dictionary
		{
			public const string prefix = "interactor";
			public static void  init()
			{
			}
			public Dictionary()
			{
			}
		}
		public const string currentShapeKey = "currentShape";
		/// <summary>
		/// Attribute tag that currentShape reads from the tool state; onModelChanged also watches
		/// it, so a shape switch ends the pending drawing.
		/// </summary>
		public const int curShapeTag = 1074221844;
		/// <summary>
		/// Aspect namespace for the per-graphic context values (annotation, image, presentation,
		/// secondary graphic) that this class sets under numeric keys.
		/// </summary>
		private readonly ContextAspectFactory contextAspect;
		private lornevia.application.mirror.imaging.utilities.ObjectContextMenu objectContextMenu;
		private lornevia.application.core.interfaces.Logger bpLogger;
		private DataSet editPolygonDs = null;
		private int startEditIndex;
		/// <summary>
		/// Tolerance in image units that endEditPolygon passes to EditHitTest to find where an edit
		/// stroke ends.
		/// </summary>
		private float tolImg;
		/// <summary>
		/// Maps each viewer to the sentry watching its renderer; viewerListenerMap maps that sentry
		/// to its listener so detached can unhook it.
		/// </summary>
		private System.Collections.Hashtable viewerSentryMap = new System.Collections.Hashtable();
		private System.Collections.Hashtable viewerListenerMap = new System.Collections.Hashtable();
		/// <summary>
		/// Maps a viewer's model to the pin name cached by getPin, which getDataViewPin reads back.
		/// </summary>
		private System.Collections.Hashtable viewerPinMap = new System.Collections.Hashtable();
		/// <summary>
		/// When true, annotations go into the presentation returned by
		/// ImageAnnotator.getViewerPresentation instead of this interactor's own presentation.
		/// </summary>
		private bool useViewerPresentation = false;
		private lornevia.data.model.DataSet workingPresentation = null;
		/// <summary>
		/// Twin graphic on the second image of a fused viewport, created by
		/// extraWorkForFusedViewport and updated alongside graphic; null when the viewport is not
		/// fused.
		/// </summary>
		private DataSet secondaryGraphic = null;
		/// <summary>
		/// Current and last pointer positions that addPoint and modifyGraphic use for the secondary
		/// graphic.
		/// </summary>
		private java.awt.geom.Point2D secondaryPointInCell = null;
		private java.awt.geom.Point2D secondaryPtLast = null;
		private Pin secondaryPin = null;
		/// <summary>
		/// Set by cancelOp.
		/// </summary>
		private bool noOp = false;
		private static bool infosetModified = false;
		/// <summary>
		/// Binds the imaging context aspect factory so that every aspect lookup in this class uses
		/// the same namespace.
		/// </summary>
		public GraphicAnnotation()
		{
			this.contextAspect = (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");
			this.bpLogger = lornevia.application.core.utilities.Log.getLogger(this);
		}
		/// <summary>
		/// Builds the context menu on first use, for the viewer current at that moment, and returns
		/// the same instance afterwards.
		/// </summary>
		public virtual lornevia.application.mirror.imaging.utilities.ObjectContextMenu  contextMenu()
		{
			if (this.objectContextMenu == null)
			{
				this.objectContextMenu = new lornevia.application.mirror.imaging.utilities.ObjectContextMenu(getViewer());
			}
			return this.objectContextMenu;
		}
		public virtual void  showContextMenu(Point pointInViewer, DataSet graphic)
		{
			this.contextMenu().show(this, pointInViewer, graphic, false);
		}
		/// <summary>
		/// Accepts "#" followed by 6 or 12 characters but parses only the six characters after "#"
		/// as one hex number; for "#1A2B3C" the result is 0x1A2B3C, that is 1715004. A null value,
		/// any other length or a missing leading "#" throws IllegalArgumentException, and non-hex
		/// digits make Int32.Parse throw.
		/// </summary>
		public static int dicomRGB(System.String color)
		{
			if (color == null || (color.Length != 7 && color.Length != 13) || color.IndexOf((System.Char) '#') != 0)
			{
				throw new java.lang.IllegalArgumentException(new System.Text.StringBuilder("GraphicAnnotation.dicomRGB: invalid argument <").Append(color).Append(">").ToString());
			}
			Int32 r = System.Int32.Parse(color.Substring(1, (7) - (1)), System.Globalization.NumberStyles.HexNumber);
			return (System.Int32) r;
		}
		/// <summary>
		/// Builds a Text data set for a graphic's label from the model's first Tag.Text template.
		/// With the share policy on, it creates a fresh Text set that shares the template;
		/// otherwise it copies the template. Throws when the model has no template.
		/// </summary>
		public virtual DataSet  getLabel()
		{
			DataSet label = null;
			DataSet template = getModel().getDataSetAt(7340040 /* Tag.Text */, 0);
			if (template == null)
			{
				throw new java.lang.IllegalArgumentException("GraphicAnnotation interactor: Text template is not defined in the model");
			}
			if (getSharePolicy())
			{
				label = getModel().infospace().createDataSet(Dicom.Text);
				label.share(template);
			}
			else
			{
				label = (DataSet) template.copy();
			}
			return label;
		}
		public virtual bool  getSharePolicy()
		{
			// Reads the policy from the model, falling back to the "Text.sharePolicy" preference
			// and then to "false"; without a model the answer is false.
			System.String p = getModel() != null?getModel().getStringAt(1074221091, 0, Preference.getString(java.lang.Class.FromType(typeof(GraphicAnnotation)), "Text.sharePolicy", "false")):"false";
			bool r = StringAttribute.isTrue(p);
			return (bool) r;
		}
		/// <summary>
		/// Maps the tool-state shape name, compared ignoring case, to a Shape code. A missing
		/// model, state or tag, or an unknown name, gives 0 (Shape.Null).
		/// </summary>
		public virtual int currentShape()
		{
			int type = 0;
			DataSet model = getModel();
			if (model != null)
			{
				DataSet state = model.getDataSetAt(1074221985, 0);
				if (state != null)
				{
					if (state.contains(curShapeTag))
					{
						System.String shape = state.getStringAt(curShapeTag, 0, "UNKNOWN");
						if (System.String.Equals(shape, "RECTANGLE", System.StringComparison.OrdinalIgnoreCase))
						{
							type = Shape.Rectangle;
						}
						else if (System.String.Equals(shape, "CIRCLE", System.StringComparison.OrdinalIgnoreCase))
						{
							type = Shape.Circle;
						}
						else if (System.String.Equals(shape, "POLYLINE", System.StringComparison.OrdinalIgnoreCase))
						{
							type = Shape.Polyline;
						}
						else if (System.String.Equals(shape, "POLYGON", System.StringComparison.OrdinalIgnoreCase))
						{
							type = Shape.Polygon;
						}
						else if (System.String.Equals(shape, "LINE", System.StringComparison.OrdinalIgnoreCase))
						{
							type = Shape.Line;
						}
						else if (System.String.Equals(shape, "ELLIPSE", System.StringComparison.OrdinalIgnoreCase))
						{
							type = Shape.Ellipse;
						}
						else if (System.String.Equals(shape, "ARROW", System.StringComparison.OrdinalIgnoreCase))
						{
							type = Shape.Arrow;
						}
						else if (System.String.Equals(shape, "ANGLE", System.StringComparison.OrdinalIgnoreCase))
						{
							type = Shape.Angle;
						}
						else if (System.String.Equals(shape, "POINT", System.StringComparison.OrdinalIgnoreCase))
						{
							type = Shape.Point;
						}
					}
				}
			}
			return (int) type;
		}
		public virtual void  cancelOp()
		{
			this.noOp = true;
		}
		/// <summary>
		/// True when the two values differ by less than 2.
		/// </summary>
		private bool closeEnough(double pt1, double pt2)
		{
			double tolerance = 2.0F;
			bool returnValue;
			if (System.Math.Abs(pt1 - pt2) < tolerance)
			{
				returnValue = true;
			}
			else
			{
				returnValue = false;
			}
			return (bool) returnValue;
		}
		/// <summary>
		/// For a viewer pin, caches the renderer's pin name and puts a sentry with a
		/// SentryChangeListener on the first renderer data set, recording both so detached can undo
		/// them.
		/// </summary>
		public override void attached(Pin pin)
		{
			base.attached(pin);
			if (pin.port().actor is Viewer)
			{
				Viewer viewer = (Viewer) pin.port().actor;
				// The pin name is cached before the sentry exists, so getDataViewPin works for a
				// value the renderer already holds.
				getPin(viewer);
				// Takes element 0 of the selection, so only the first renderer in the viewer model
				// is watched.
				DataSet renderer = (DataSet) viewer.getModel().select(".//viewer:Renderer")[0];
				if (renderer != null)
				{
					lornevia.data.model.DataDomainSentry sentry = new lornevia.data.model.DataDomainSentry(new RendererQualifier(this));
					sentry.setDataSet(renderer);
					viewerSentryMap[viewer] = sentry;
					// setup listener
					StateChangeListener sentryListener = new SentryChangeListener(this);
					sentry.addListener(sentryListener);
					viewerListenerMap[sentry] = sentryListener;
				}
			}
			return ;
		}
		
		/// <summary>
		/// Undoes attached for a viewer: removes the listener, detaches the sentry from its data
		/// set, and drops the viewer's entries from all three maps.
		/// </summary>
		public override void detached(Pin pin)
		{
			base.detached(pin);
			if (pin.port().actor is Viewer)
			{
				Viewer viewer = (Viewer) pin.port().actor;
				if (viewerSentryMap.ContainsKey(viewer))
				{
					lornevia.data.model.DataDomainSentry sentry = (lornevia.data.model.DataDomainSentry) viewerSentryMap[viewer];
					if (viewerListenerMap.ContainsKey(sentry))
					{
						StateChangeListener listener = (StateChangeListener) viewerListenerMap[sentry];
						sentry.removeListener(listener);
						sentry.setDataSet(null);
					}
					viewerSentryMap.Remove(viewer);
					viewerListenerMap.Remove(sentry);
				}
				// The pin entry is removed even when no sentry had been registered for the viewer.
				viewerPinMap.Remove(viewer.getModel());
			}
			return ;
		}
		/// <summary>
		/// Handles sentry events: when the watched renderer attribute changes, finds the viewer
		/// that owns this sentry and refreshes its cached pin name.
		/// </summary>
		private void  onModelChanged(lornevia.data.model.DataDomainSentry sender, StateChangeEvent e)
		{
			int j = e.size();
			for (int i = 0; i < j; i++)
			{
				StateChange stateChange = e.get(i);
				if (stateChange is AttributeStateChange)
				{
					if (((AttributeStateChange) stateChange).tag() == 1074221570)
					{
						// The Hashtable keys are scanned one by one; the loop stops at the first
						// viewer whose sentry equals the sender.
						System.Collections.IEnumerator viewers = viewerSentryMap.Keys.GetEnumerator();
						bool found = false;
						Viewer viewer = null;
						while (!found && viewers.MoveNext())
						{
							viewer = (Viewer) viewers.Current;
							lornevia.data.model.DataDomainSentry listeningSentry = (lornevia.data.model.DataDomainSentry) viewerSentryMap[viewer];
							if (listeningSentry.Equals(sender))
							{
								found = true;
							}
						}
						this.getPin(viewer);
					}
				}
			}
		}
		/// <summary>
		/// Returns the items of the sequence whose private graphicAnnotationType is 1, the value
		/// isMeasurement treats as a measurement; items without the attribute count as 0 and are
		/// left out.
		/// </summary>
		private java.util.List  getMeasurementGraphicAnnotations(SequenceAttribute gaSequence)
		{
			java.util.ArrayList measureGAs = new java.util.ArrayList();
			java.util.Iterator itr = gaSequence.iterator();
			while (itr.hasNext())
			{
				DataSet graphicAnnotation = (DataSet) itr.next();
				int type = graphicAnnotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
				if (type == 1)
				{
					measureGAs.add(graphicAnnotation);
				}
			}
			java.util.List returnValue = measureGAs;
			return returnValue;
		}
		/// <summary>
		/// Copies the presentation's display type (aspect 9000) to every graphic in its measurement
		/// annotations and to the data set each graphic keeps under aspect 815, then recalculates
		/// each measurement with a label from getLabel.
		/// </summary>
		private void  updateMeasureDetails(DataSet presentation)
		{
			GraphicAnnotation graphicAnnotation = this;
			System.String displayType = (System.String) presentation.aspects(contextAspect).get(9000);
			java.util.List graphics = graphicAnnotation.getMeasurementGraphicAnnotations((SequenceAttribute) presentation.get(7340033 /* Tag.GraphicAnnotation */));
			if (graphics == null || graphics.size() == 0)
			{
				return ;
			}
			for (int i = 0; i < graphics.size(); i++)
			{
				DataSet graphAnnot = (DataSet) graphics.get(i);
				if (!graphAnnot.contains(7340041 /* Tag.Graphic */))
				{
					continue;
				}
				SequenceAttribute graphicSeq = (SequenceAttribute) graphAnnot.get(7340041 /* Tag.Graphic */);
				java.util.Iterator graphicsitr = graphicSeq.iterator();
				while (graphicsitr.hasNext())
				{
					DataSet graphic = (DataSet) graphicsitr.next();
					graphic.aspects(contextAspect).set(9000, displayType);
					if (graphic.aspects(contextAspect).contains(815))
					{
						DataSet measurement = (DataSet) graphic.aspects(contextAspect).get(815);
						measurement.aspects(contextAspect).set(9000, displayType);
					}
					lornevia.application.imaging.utilities.MeasureUtils.modifyMeasurement(graphic, this.getLabel(), this.getSharePolicy());
				}
			}
		}
		
		/// <summary>
		/// Sets secondaryGraphic and secondaryPin for graphic. For an existing graphic it only
		/// reads them back from aspects 815 and 821. For a new one it looks for a fused viewport
		/// and, when it finds one, creates the twin graphic and records the other image,
		/// presentation and pin on the primary.
		/// </summary>
		private void  extraWorkForFusedViewport(DataSet graphic, bool justCreated)
		{
			int findPin1 = - 1;
			int findPin2 = - 1;
			int findPin = - 1;
			Pin pin1 = null;
			secondaryPin = null;
			secondaryGraphic = null;
			// An existing graphic already carries the twin made when it was created, so no search
			// is needed.
			if (!justCreated)
			{
				secondaryGraphic = (DataSet) graphic.aspects(contextAspect).get(815);
				secondaryPin = (Pin) graphic.aspects(contextAspect).get(821);
				return ;
			}
			else
			{
				DataSet model1 = null;
				Viewer viewer = this.getViewer();
				if (viewer == null)
				{
					return ;
				}
				Viewer.Cell cell = lornevia.application.imaging.utilities.ViewerInfo.getSelectedCell(viewer);
				if (viewer.getModel() != null)
				{
					model1 = (DataSet) viewer.getModel().select(".//viewer:Renderer")[0];
				}
				if (model1 != null)
				{
					DataAttribute fuse1 = model1.get(1074221570);
					if (fuse1 != null)
					{
						DataAttribute list = fuse1;
						System.String[] l = (System.String[]) list.toArray(new System.String[0]);
						// Fusion needs at least two names in the renderer list and a non-empty
						// value at the second renderer tag; the first two names are matched
						// against data-port pin names below.
						if (l.Length > 1 && !model1.getStringAt(1074221569, 0, "").Equals(""))
						{
							// Only the first three data-port pins are examined, matching the
							// three-slot arrays.
							int nPins = viewer.port("#DataPort").pins().size();
							if (nPins > 3) //Only handles three ports
							{
								nPins = 3;
							}
							DataNode[] units = new DataNode[3];
							units[0] = null;units[1] = null;units[2] = null;
							DataNode[] presentations = new DataNode[3];
							presentations[0] = null;presentations[1] = null;presentations[2] = null;
							for (int i = 0; i < nPins; i++)
							{
								DataView dv = (DataView) viewer.port("#DataPort").pin(i).wire();
								units[i] = dv.image(cell.getDataPoint(viewer.port("#DataPort").pin(i)));
								presentations[i] = dv.presentation(cell.getDataPoint(viewer.port("#DataPort").pin(i)));
								pin1 = viewer.port("#DataPort").pin(i);
								if (pin1.name().Equals(l[0]))
								{
									findPin1 = i;
								}
								if (pin1.name().Equals(l[1]))
								{
									findPin2 = i;
								}
							}
							// Picks a matching pin whose image differs from this interactor's
							// image; if both differ, the later index wins because the loop does
							// not stop early.
							for (int i = 0; i < nPins; i++)
							{
								if (i == findPin1 || i == findPin2)
								{
									// Make sure the secondary image is different from the Image on which the Graphic is created
									if (units[i] != null && (object) units[i] != (object) this.image())
									{
										findPin = i;
									}
								}
							}
							// findPin stays -1 when no other image was found; secondaryGraphic
							// then stays null and the rest of the drawing treats the viewport as
							// single.
							if (findPin >= 0)
							{
								graphic.aspects(contextAspect).set(810, units[findPin]);
								graphic.aspects(contextAspect).set(811, presentations[findPin]);
								graphic.aspects(contextAspect).set(814, "Y");
								secondaryGraphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
								graphic.aspects(contextAspect).set(815, secondaryGraphic);
								secondaryPin = viewer.port("#DataPort").pin(findPin);
								graphic.aspects(contextAspect).set(821, secondaryPin);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Opens the label editor for the current graphic, with a new label from getLabel.
		/// </summary>
		public virtual void  editLabel()
		{
			lornevia.application.imaging.utilities.GraphicUtils.editLabel(getViewer(), graphic, getLabel());
		}
		/// <summary>
		/// Starts a new graphic. It chooses the working presentation and annotation, creates an
		/// empty Graphic with aspects for image, presentation and annotation, sets its type from
		/// shape, and adds it to the annotation. Returns without creating anything when either the
		/// presentation or the annotation is null.
		/// </summary>
		public virtual void  beginDraw(System.String mode)
		{
			Viewer viewer = this.getViewer();
			if (this.useViewerPresentation)
			{
				Viewer.Cell cell = viewer.focusedCell();
				this.workingPresentation = lornevia.application.imaging.utilities.ImageAnnotator.getViewerPresentation(viewer, this.presentation());
				this.annotation = lornevia.application.imaging.utilities.ImageAnnotator.createInsetGraphicAnnotation(viewer, cell, this.workingPresentation);
			}
			else
			{
				this.workingPresentation = this.presentation();
				this.annotation = lornevia.application.imaging.utilities.GraphicUtils.getGraphicAnnotation(this.workingPresentation);
				// Records the viewer on the annotation under aspect 809, keyed by the annotation
				// itself rather than by contextAspect.
				this.annotation.aspects(this.annotation).set(809, viewer);
			}
			if (this.workingPresentation == null || this.annotation == null)
			{
				return ;
			}
			this.graphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
			if (this.graphic != null)
			{
				// Aspect 806 holds the base image; when the current node is not an "Image" node,
				// the image is derived through DataModelUtil and the node itself goes in aspect
				// 823.
				if (System.String.Equals(image().localName(), "Image", System.StringComparison.OrdinalIgnoreCase))
				{
					this.graphic.aspects(contextAspect).set(806, image());
					this.graphic.aspects(contextAspect).set(823, null);
				}
				else
				{
					this.graphic.aspects(contextAspect).set(806, lornevia.application.data.utilities.DataModelUtil.getImageFromImage(image()));
					this.graphic.aspects(contextAspect).set(823, image());
				}
				this.graphic.aspects(contextAspect).set(807, this.workingPresentation);
				this.extraWorkForFusedViewport(this.graphic, true);
				if (this.secondaryGraphic != null)
				{
					this.secondaryGraphic.aspects(contextAspect).set(807, this.workingPresentation);
				}
				this.setGraphicColour();
				// While a shape is pending, this graphic becomes a POINT with 3.0 at a private tag
				// instead of the chosen shape.
				if (this.shapeInProgress)
				{
					this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POINT");
					this.graphic.setAt(536940615, 0, 3.0D);
				}
				else
				{
					switch (shape)
					{
						
						case Shape.Circle: 
							this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "CIRCLE");
							primaryCoords = null;
							secondaryCoords = null;
							break;
						
						// Polygons are drawn open as POLYLINE; endDraw and endShape switch them to
						// POLYGON once done.
						case Shape.Polygon: 
						case Shape.Polyline: 
							this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYLINE");
							break;
						
						case Shape.Point: 
							this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POINT");
							break;
						
						case Shape.Angle: 
							this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYLINE");
							break;
						
						case Shape.Ellipse: 
							this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "ELLIPSE");
							primaryCoords = null;
							secondaryCoords = null;
							break;
						
						// Rectangle, line and arrow keep their own name in private tag 536940657
						// because their DICOM types (POLYGON, POLYLINE, POLYSEGMENT) are shared
						// with other shapes; GetHitPolygon and updateMoveCursor tell them apart by
						// this name.
						case Shape.Rectangle: 
							this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYGON");
							this.graphic.setAt(536940657, 0, "RECTANGLE");
							break;
						
						case Shape.Line: 
							this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYLINE");
							this.graphic.setAt(536940657, 0, "LINE");
							break;
						
						case Shape.Arrow: 
							this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYSEGMENT");
							this.graphic.setAt(536940657, 0, "ARROW");
							break;
						
						// An unmapped shape code is stored as its decimal string; for example
						// Shape.Null gives "0".
						default: 
							this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, java.lang.Integer.toString(shape));
							break;
						
					}
				}
				// The twin graphic copies both the graphic type and the private shape name, so it
				// renders as the same kind of shape.
				if (this.secondaryGraphic != null)
				{
					System.String primary = (System.String) this.graphic.getAt(7340067 /* Tag.GraphicType */, 0, "");
					this.secondaryGraphic.setAt(7340067 /* Tag.GraphicType */, 0, primary);
					System.String shape1 = (System.String) this.graphic.getAt(536940657, 0, "");
					this.secondaryGraphic.setAt(536940657, 0, shape1);
					this.secondaryGraphic.aspects(contextAspect).set(800, this.annotation);
				}
				// A new graphic starts with zero points in 2D pixel coordinates.
				this.graphic.setAt(7340037 /* Tag.GraphicAnnotationUnits */, 0, "PIXEL");
				this.graphic.setAt(7340064 /* Tag.GraphicDimensions */, 0, 2);
				this.graphic.setAt(7340065 /* Tag.NumberOfGraphicPoints */, 0, 0);
				DataSet[] graphic = new DataSet[]{this.graphic};
				DataSet a = this.annotation;
				// When the annotation nests a GraphicAnnotation item, the graphic goes into the
				// first nested item; the same unwrapping is used wherever graphics are added or
				// removed.
				if (this.annotation.contains(7340033 /* Tag.GraphicAnnotation */))
				{
					a = this.annotation.getDataSetAt(7340033 /* Tag.GraphicAnnotation */, 0);
				}
				a.add(7340041 /* Tag.Graphic */, graphic);
				this.graphic.aspects(contextAspect).set(800, this.annotation);
				// Anything other than a measurement is marked with type 0, which isMeasurement and
				// getMeasurementGraphicAnnotations treat as a plain drawing.
				if (!System.String.Equals(mode, "MEASURE", System.StringComparison.OrdinalIgnoreCase))
				{
					this.annotation.aspects(contextAspect).set(700, new java.lang.Integer(0));
					this.annotation.setAt(PrivateAttributes.graphicAnnotationType, 0, 0);
				}
				this.setLayer(this.workingPresentation, this.annotation);
			}
			return ;
		}
		
		/// <summary>
		/// Adds the point to the secondary graphic first, using secondaryPointInCell rather than
		/// ptimg, and then to the primary.
		/// </summary>
		public virtual void  addPoint(java.awt.geom.Point2D ptimg, System.String mode)
		{
			if (this.secondaryGraphic != null)
			{
				this.addPoint(this.secondaryGraphic, this.secondaryPointInCell, mode, false);
			}
			this.addPoint(this.graphic, ptimg, mode, true);
		}
		
		/// <summary>
		/// Finishes a drawing: drops empty shapes and closes polygons, then either registers a new
		/// measurement or attaches a label, depending on mode.
		/// </summary>
		public virtual void  endDraw(System.String mode)
		{
			getViewer().getModel().aspects(contextAspect).set(805, "");
			// Must run before workingPresentation is cleared, because removeGraphic reads it;
			// removing an empty shape also nulls graphic, so the method returns just below.
			this.checkForEmptyShape();
			this.workingPresentation = null;
			if (this.graphic == null)
			{
				return ;
			}
			if (shape == Shape.Polygon)
			{
				this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYGON");
				if (this.secondaryGraphic != null)
				{
					this.secondaryGraphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYGON");
				}
			}
			// Only annotations without the graphicAnnotationType attribute get addMeasurement;
			// annotations that already have a type skip this block.
			if (System.String.Equals(mode, "MEASURE", System.StringComparison.OrdinalIgnoreCase))
			{
				// Measurement starts
				if (!this.annotation.contains(PrivateAttributes.graphicAnnotationType))
				{
					// for new measurements, this is enough
					if (!this.presentation().aspects(contextAspect).contains(9000))
					{
						this.presentation().aspects(contextAspect).set(9000, "full");
					}
					// A presentation without a display type gets "full". The graphic and its twin
					// take the same value before addMeasurement and modifyMeasurement run, in that
					// order.
					System.String displayType = (System.String)this.presentation().aspects(contextAspect).get(9000);
					this.graphic.aspects(contextAspect).set(9000, displayType);
					if (this.secondaryGraphic != null)
					{
						this.secondaryGraphic.aspects(contextAspect).set(9000, displayType);
					}
					// New measurements, calibrate them and add it to presentation
					lornevia.application.imaging.utilities.MeasureUtils.addMeasurement(this.graphic, this.getLabel(), this.getSharePolicy());
					lornevia.application.imaging.utilities.MeasureUtils.modifyMeasurement(this.graphic, this.getLabel(), this.getSharePolicy());
				}
			}
			else if (System.String.Equals(mode, "DRAW", System.StringComparison.OrdinalIgnoreCase))
			{
				// setLabel does nothing in this class; when the graphic still has no label, the
				// label editor opens.
				this.setLabel(this.annotation, this.graphic);
				if (lornevia.application.imaging.utilities.GraphicUtils.findLabel(this.graphic) == null)
				{
					lornevia.application.imaging.utilities.GraphicUtils.editLabel(getViewer(), this.graphic, this.getLabel());
				}
			}
			return ;
		}
		
		/// <summary>
		/// After a move, recalculates the measurement only when the graphic's annotation is a
		/// measurement.
		/// </summary>
		public virtual void  endMove()
		{
			GraphicAnnotation graphicAnnotation = this;
			if (this.graphic == null)
			{
				return ;
			}
			else if (graphicAnnotation.isMeasurement(this.graphic))
			{
				lornevia.application.imaging.utilities.MeasureUtils.modifyMeasurement(this.graphic, this.getLabel(), this.getSharePolicy());
			}
			return ;
		}
		
		/// <summary>
		/// Writes colour to private tag 536940629; graphic must already be set, as beginDraw does
		/// first.
		/// </summary>
		public virtual void  setGraphicColour()
		{
			this.graphic.setAt(536940629, 0, colour);
		}
		
		/// <summary>
		/// Sets the move mode's cursor in the tool state from the graphic kind and the handle being
		/// dragged. It starts from the plain move cursor, and later checks overwrite earlier ones:
		/// a line is a POLYLINE, so the type check resets the cursor before the LINE name sets the
		/// clipping cursor.
		/// </summary>
		public virtual void  updateMoveCursor(int editHandle)
		{
			DataSet tool = getModel().getDataSetAt(1074221985, 0);
			// Only the first matching move mode is changed.
			DataEntity[] modes = tool.select(".//interactor:mode//interactor:Mode[config:name='move']");
			((DataSet) modes[0]).setAt(1074221988, 0, "cursor.GraphicMove");
			// With no handle (-1), the plain move cursor stays.
			if (editHandle >= 0 && graphic.sizeOf(7340066 /* Tag.GraphicData */, 0) != 2)
			{
				if (graphic.contains(7340067 /* Tag.GraphicType */))
				{
					System.String type = (System.String) graphic.getAt(7340067 /* Tag.GraphicType */, 0);
					// For ellipses, handles 1 and 5 get the vertical cursor and handles 3 and 7
					// the horizontal one.
					if (System.String.Equals(type, "ELLIPSE", System.StringComparison.OrdinalIgnoreCase))
					{
						if (editHandle == 1 || editHandle == 5)
						{
							((DataSet) modes[0]).setAt(1074221988, 0, "cursor.ClippingVertical");
						}
					}
					if (System.String.Equals(type, "ELLIPSE", System.StringComparison.OrdinalIgnoreCase))
					{
						if (editHandle == 3 || editHandle == 7)
						{
							((DataSet) modes[0]).setAt(1074221988, 0, "cursor.ClippingHorizontal");
						}
					}
					if (System.String.Equals(type, "POLYLINE", System.StringComparison.OrdinalIgnoreCase))
					{
						((DataSet) modes[0]).setAt(1074221988, 0, "cursor.GraphicMove");
					}
				}
				if (graphic.contains(536940657))
				{
					System.String line_rectangle = (System.String) graphic.getAt(536940657, 0);
					if (System.String.Equals(line_rectangle, "LINE", System.StringComparison.OrdinalIgnoreCase) || System.String.Equals(line_rectangle, "ARROW", System.StringComparison.OrdinalIgnoreCase))
					{
						((DataSet) modes[0]).setAt(1074221988, 0, "cursor.Clipping");
					}
					else
					{
						// For rectangles, handles 1/5 and 3/7 get the vertical and horizontal
						// cursors, and the corner pairs 0/4 and 2/6 get the two diagonal cursors.
						if (System.String.Equals(line_rectangle, "RECTANGLE", System.StringComparison.OrdinalIgnoreCase))
						{
							if (editHandle == 1 || editHandle == 5)
							{
								((DataSet) modes[0]).setAt(1074221988, 0, "cursor.ClippingVertical");
							}
						}
						if (System.String.Equals(line_rectangle, "RECTANGLE", System.StringComparison.OrdinalIgnoreCase))
						{
							if (editHandle == 3 || editHandle == 7)
							{
								((DataSet) modes[0]).setAt(1074221988, 0, "cursor.ClippingHorizontal");
							}
						}
						if (System.String.Equals(line_rectangle, "RECTANGLE", System.StringComparison.OrdinalIgnoreCase))
						{
							if (editHandle == 0 || editHandle == 4)
							{
								((DataSet) modes[0]).setAt(1074221988, 0, "cursor.ClippingCorners2");
							}
						}
						if (System.String.Equals(line_rectangle, "RECTANGLE", System.StringComparison.OrdinalIgnoreCase))
						{
							if (editHandle == 2 || editHandle == 6)
							{
								((DataSet) modes[0]).setAt(1074221988, 0, "cursor.ClippingCorners1");
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Moves or reshapes the primary graphic from ptLast to curPoint, and the twin graphic with
		/// its own secondary points; the three-argument overload does the work.
		/// </summary>
		public virtual void  modifyGraphic(java.awt.geom.Point2D curPoint)
		{
			GraphicAnnotation graphicAnnotation = this;
			graphicAnnotation.modifyGraphic(this.graphic, curPoint, this.ptLast);
			if (this.secondaryGraphic != null)
			{
				graphicAnnotation.modifyGraphic(this.secondaryGraphic, this.secondaryPointInCell, this.secondaryPtLast);
			}
		}
		
		/// <summary>
		/// When a marker was hit, sets editHandle to the index of the vertex nearest imagePoint;
		/// otherwise sets -1. On a tie the lower index is kept, because only a strictly smaller
		/// distance replaces the best.
		/// </summary>
		private void  getGraphicHandle(java.awt.geom.Point2D imagePoint)
		{
			if (this.markerHit)
			{
				DataSet pointsOnCell = (DataSet) graphic.aspects(contextAspect).get(801);
				// Vertex positions are read as x,y pairs from the data set stored under aspect
				// 801.
				float[] coords = (float[]) pointsOnCell.get(7340066 /* Tag.GraphicData */).toArray();
				float dist = java.lang.Float.MAX_VALUE;
				for (int i = 0; i < coords.Length / 2; i++)
				{
					float x1 = coords[i * 2];
					float y1 = coords[i * 2 + 1];
					float dist1 = (float) System.Math.Sqrt((imagePoint.getX() - x1) * (imagePoint.getX() - x1) + (imagePoint.getY() - y1) * (imagePoint.getY() - y1));
					if (dist1 < dist)
					{
						editHandle = i;
						dist = dist1;
					}
				}
			}
			else
			{
				editHandle = - 1;
			}
		}
		/// <summary>
		/// Writes an arrow as six points (twelve floats), which POLYSEGMENT reads as three
		/// segments: the shaft pt1-pt2, then pt1 to each head point. The head sits at pt1.
		/// </summary>
		private void  setArrowData(DataSet graphic, java.awt.geom.Point2D pt1, java.awt.geom.Point2D pt2)
		{
			GraphicAnnotation graphicAnnotation = this;
			float[] dataPoints = new float[0 + 4 * 3];
			dataPoints[0] = (float) pt1.getX();
			dataPoints[0 + 1] = (float) pt1.getY();
			dataPoints[0 + 2] = (float) pt2.getX();
			dataPoints[0 + 3] = (float) pt2.getY();
			dataPoints[0 + 4] = (float) pt1.getX();
			dataPoints[0 + 5] = (float) pt1.getY();
			dataPoints[0 + 8] = (float) pt1.getX();
			dataPoints[0 + 9] = (float) pt1.getY();
			// A zero-length arrow (both coordinates within 0.01) collapses points 2 to 5 onto pt2
			// instead of dividing by a zero length.
			if (graphicAnnotation.closeEnough(pt1, pt2))
			{
				for (int i = 4; i < 12; i = i + 2)
				{
					dataPoints[i] = (float) pt2.getX();
					dataPoints[i + 1] = (float) pt2.getY();
				}
				graphic.set(7340066 /* Tag.GraphicData */, dataPoints);
				graphic.setAt(7340065 /* Tag.NumberOfGraphicPoints */, 0, dataPoints.Length / 2);
			}
			else
			{
				// Computes the Arrow head
				float dX = (float) pt2.getX() - (float) pt1.getX();
				float dY = (float) pt2.getY() - (float) pt1.getY();
				// w scales the shaft direction to arrowHeadLength, and u does the same for the
				// perpendicular. For pt1 (0,0), pt2 (100,0) and length 10: w = u = 0.1, so the
				// head points are (10,10) and (10,-10).
				float len = (float) System.Math.Sqrt(dX * dX + dY * dY);
				// w is the result of base_len/len
				float w = arrowHeadLength / len;
				// Computer the perpendicular vector to [dX, dY]
				// U=(-dy, dx)
				float dX1 = - dY;
				float dY1 = dX;
				len = (float) System.Math.Sqrt(dX1 * dX1 + dY1 * dY1);
				float u = arrowHeadLength / len;
				//Computer the line end
				dataPoints[6] = (float) pt1.getX() + dX * w + dX1 * u;
				dataPoints[7] = (float) pt1.getY() + dY * w + dY1 * u;
				dataPoints[10] = (float) pt1.getX() + dX * w - dX1 * u;
				dataPoints[11] = (float) pt1.getY() + dY * w - dY1 * u;
				graphic.set(7340066 /* Tag.GraphicData */, dataPoints);
				graphic.setAt(7340065 /* Tag.NumberOfGraphicPoints */, 0, dataPoints.Length / 2);
			}
		}
		/// <summary>
		/// True when both coordinates differ by less than 0.01.
		/// </summary>
		private bool closeEnough(java.awt.geom.Point2D pt1, java.awt.geom.Point2D pt2)
		{
			float tolerance = 0.01f;
			int returnValue;
			if (System.Math.Abs(pt1.getX() - pt2.getX()) < tolerance && System.Math.Abs(pt1.getY() - pt2.getY()) < tolerance)
			{
				returnValue = 1;
			}
			else
			{
				returnValue = 0;
			}
			return (bool) (returnValue != 0);
		}
		/// <summary>
		/// Finalises the pending shape. Line and arrow need exactly two points (four floats) and
		/// are removed otherwise; an angle needs three points (six floats); polygon and polyline
		/// get their final types. Then, for an annotation that has no type yet, it sets the display
		/// type and registers the graphic as a measurement.
		/// </summary>
		private void  endShape()
		{
			if (graphic == null)
			{
				return ;
			}
			// Counts floats, not points: two points give 4.
			int numGP = graphic.sizeOf(7340066 /* Tag.GraphicData */);
			switch (shape)
			{
				
				case Shape.Line: 
					if (numGP != 4)
					{
						// single pixel
						this.removeGraphic();
					}
					else
					{
						graphic.beginUpdate();
						graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYLINE");
						graphic.setAt(536940657, 0, "LINE");
						graphic.endUpdate();
					}
					break;
				
				case Shape.Arrow: 
					if (numGP != 4)
					{
						// single pixel
						this.removeGraphic();
					}
					else
					{
						// Rebuilds the arrow data from the two drawn points, so the four stored
						// floats become the twelve-float arrow shape.
						float[] coords = (float[]) graphic.get(7340066 /* Tag.GraphicData */).toArray();
						graphic.beginUpdate();
						graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYSEGMENT");
						graphic.setAt(536940657, 0, "ARROW");
						this.setArrowData(graphic, new java.awt.geom.Point2D.Float(coords[0], coords[1]), new java.awt.geom.Point2D.Float(coords[2], coords[3]));
						graphic.endUpdate();
					}
					break;
				
				case Shape.Polygon: 
					this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYGON");
					break;
				
				case Shape.Polyline: 
					this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYLINE");
					break;
				
				case Shape.Angle: 
					// An angle without three points is taken out of its annotation, and
					// removeGraphic then drops the whole annotation item and clears graphic.
					if (numGP != 6)
					{
						// No angle
						this.angleInProgress = false;
						this.currentCell = - 1;
						this.currentViewer = null;
						DataSet annotation = (DataSet) graphic.aspects(contextAspect).get(800);
						if (annotation != null)
						{
							DataSet a = annotation;
							if (annotation.contains(7340033 /* Tag.GraphicAnnotation */))
							{
								a = annotation.getDataSetAt(7340033 /* Tag.GraphicAnnotation */, 0);
							}
							a.remove(7340041 /* Tag.Graphic */, graphic);
						}
						this.removeGraphic();
					}
					else
					{
						// An angle with three points becomes type ANGLE, with 1.0 at a private
						// tag.
						this.graphic.setAt(7340067 /* Tag.GraphicType */, 0, "ANGLE");
						this.graphic.setAt(536940615, 0, 1.0D);
					}
					break;
				}
			// Reached in every case; after a removal, graphic and secondaryGraphic are null, so
			// the copy and measurement steps below are skipped.
			this.shapeInProgress = false;
			if (this.secondaryGraphic != null)
			{
				System.String primary = (System.String) this.graphic.getAt(7340067 /* Tag.GraphicType */, 0, "");
				this.secondaryGraphic.setAt(7340067 /* Tag.GraphicType */, 0, primary);
				System.String shape1 = (System.String) this.graphic.getAt(536940657, 0, "");
				this.secondaryGraphic.setAt(536940657, 0, shape1);
			}
			// Uses the annotation field; measurement registration happens only while that
			// annotation lacks graphicAnnotationType.
			if (this.graphic != null && !this.annotation.contains(PrivateAttributes.graphicAnnotationType))
			{
				// get and set the displayed area
				if (!this.presentation().aspects(contextAspect).contains(9000))
				{
					this.presentation().aspects(contextAspect).set(9000, "full");
				}
				System.String displayType = (System.String)this.presentation().aspects(contextAspect).get(9000);
				this.graphic.aspects(contextAspect).set(9000, displayType);
				if (this.secondaryGraphic != null)
				{
					this.secondaryGraphic.aspects(contextAspect).set(9000, displayType);
				}
				lornevia.application.imaging.utilities.MeasureUtils.addMeasurement(this.graphic, this.getLabel(), this.getSharePolicy());
				lornevia.application.imaging.utilities.MeasureUtils.modifyMeasurement(this.graphic, this.getLabel(), this.getSharePolicy());
			}
		}
		
		/// <summary>
		/// Removes this.annotation (the whole item, not just the current graphic) from the working
		/// presentation's Tag.GraphicAnnotation sequence, deleting the attribute when it was the
		/// only item, then clears the drawing state. Does nothing when the sequence is absent.
		/// </summary>
		private void  removeGraphic()
		{
			GraphicAnnotation graphicAnnotation = this;
			if (this.workingPresentation.contains(7340033 /* Tag.GraphicAnnotation */) == false)
			{
				return ;
			}
			if (this.workingPresentation.sizeOf(7340033 /* Tag.GraphicAnnotation */) > 1)
			{
				this.workingPresentation.remove(7340033 /* Tag.GraphicAnnotation */, this.workingPresentation.indexOf(7340033 /* Tag.GraphicAnnotation */, this.annotation));
			}
			else
			{
				this.workingPresentation.remove(7340033 /* Tag.GraphicAnnotation */);
			}
			graphicAnnotation.endAddGraphic();
		}
		
		/// <summary>
		/// Handles model events: a change of the shape tag or of tag 1074221993 ends the pending
		/// shape, and a change of aspect 9000 refreshes the measurement display on the sender.
		/// Reached through OriginChangeListener, with the sentry's origin data set as sender.
		/// </summary>
		private void  onModelChanged(DataSet sender, StateChangeEvent e)
		{
			GraphicAnnotation graphicAnnotation = this;
			int j = e.size();
			for (int i = 0; i < j; i++)
			{
				StateChange stateChange = e.get(i);
				if (stateChange is AttributeStateChange)
				{
					if (((AttributeStateChange) stateChange).tag() == curShapeTag || ((AttributeStateChange) stateChange).tag() == 1074221993)
					{
						// Shape of new graphic changed, stop current operation
						if (shapeInProgress)
						{
							graphicAnnotation.endShape();
							graphicAnnotation.endAddGraphic();
						}
					}
				}
				else if (stateChange is AspectStateChange)
				{
					if (((AspectStateChange) stateChange).tag() == 9000)
					{
						graphicAnnotation.updateMeasureDetails(sender);
					}
				}
			}
		}
		
		/// <summary>
		/// Clears the shared state of one drawing; other fields, such as workingPresentation and
		/// shapeInProgress, are left as they are.
		/// </summary>
		private void  endAddGraphic()
		{
			this.graphic = null;
			this.annotation = null;
			this.secondaryGraphic = null;
			this.secondaryPin = null;
		}
		
		/// <summary>
		/// Removes the current graphic when it has fewer than two points or its first two points
		/// lie within 0.01 of each other. Angles are never judged empty here, and other shape codes
		/// only log a warning.
		/// </summary>
		public virtual void  checkForEmptyShape()
		{
			GraphicAnnotation graphicAnnotation = this;
			if (this.graphic == null)
			{
				return ;
			}
			bool emptyShape = false;
			float[] coords = (float[]) this.graphic.get(7340066 /* Tag.GraphicData */).toArray();
			int numPoints = coords.Length;
			switch (shape)
			{
				
				case Shape.Polyline: 
				case Shape.Line: 
				case Shape.Arrow: 
				case Shape.Polygon: 
				case Shape.Circle: 
				case Shape.Ellipse: 
				case Shape.Rectangle: 
					if (numPoints < 4)
					{
						// single pixel
						emptyShape = true;
					}
					else
					{
						float delta = 0.01f;
						// Example: a click without a drag stores (12,7) twice, so both deltas are
						// 0 and the shape is dropped.
						if (System.Math.Abs(coords[0] - coords[2]) < delta && System.Math.Abs(coords[1] - coords[3]) < delta)
						{
							emptyShape = true;
						}
					}
					break;
				
				case Shape.Angle: 
					break;
				
				default: 
					lornevia.application.core.utilities.Log.getLogger(this).warning("Invalid shape");
					break;
				
			}
			if (emptyShape)
			{
				graphicAnnotation.removeGraphic();
			}
		}
		
		/// <summary>
		/// Caches, under the viewer's model, the first string of the renderer's tag 1074221570,
		/// whose values are compared with pin names elsewhere. Nothing is stored when the viewer,
		/// renderer or value is missing, so any earlier entry stays.
		/// </summary>
		private void  getPin(Viewer viewer)
		{
			// get a reference to stateset for this viewer
			if (viewer == null)
				return ;
			
			System.String pinName = null;
			DataSet model = (DataSet) viewer.getModel().select(".//viewer:Renderer")[0];
			if (model != null)
			{
				if (model.contains(1074221570))
				{
					if (model.sizeOf(1074221570) > 0)
					{
						pinName = model.getStringAt(1074221570, 0);
					}
				}
			}
			if (pinName == null)
				return ;
			
			// Keyed by the viewer's model, matching the lookup in getDataViewPin and the removal
			// in detached.
			viewerPinMap[viewer.getModel()] = pinName;
		}
		
		/// <summary>
		/// Checks in order that the working presentation accepts measurements, that the base image
		/// has valid pixel spacing and permits measurements, and, for angles, that the image type
		/// is valid. The first failure clears the drawing state, logs a warning and returns false.
		/// </summary>
		private bool areMeasurementsAllowed()
		{
			GraphicAnnotation graphicAnnotation = this;
			bool validOperation = true;
			if (this.useViewerPresentation)
			{
				Viewer viewer = this.getViewer();
				DataSet workingPresentation = lornevia.application.imaging.utilities.ImageAnnotator.getViewerPresentation(viewer, this.presentation());
				validOperation = lornevia.application.imaging.utilities.MeasureUtils.isMeasurementsAvailable(workingPresentation);
			}
			else
			{
				validOperation = lornevia.application.imaging.utilities.MeasureUtils.isMeasurementsAvailable(this.presentation());
			}
			if (!validOperation)
			{
				graphicAnnotation.endAddGraphic();
				this.bpLogger.warning("Measurements unavailable");
				return false;
			}
			else
			{
				// The pixel-spacing and permission checks use the base image derived from the
				// current node.
				DataNode image = lornevia.application.data.utilities.DataModelUtil.getImageFromImage(this.image());
				if (!lornevia.application.imaging.utilities.GraphicUtils.isValidPixelSpacing(image))
				{
					graphicAnnotation.endAddGraphic();
					this.bpLogger.warning("Invalid pixel spacing");
					return false;
				}
				else if (!lornevia.application.imaging.utilities.MeasureUtils.isMeasurementsAllowedOnImage(image))
				{
					graphicAnnotation.endAddGraphic();
					this.bpLogger.warning("Measurements not allowed on image");
					return false;
				}
				else
				{
					// currentShape reads the tool state, not the shape field.
					if (this.currentShape() == Shape.Angle && !lornevia.application.imaging.utilities.MeasureUtils.validateImageType(image))
					{
						graphicAnnotation.endAddGraphic();
						this.bpLogger.warning("Invalid image type.");
						return false;
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// False when there is no image or the image is a secondary capture.
		/// </summary>
		private bool checkImage()
		{
			bool validInputSet;
			if (this.image() == null)
				validInputSet = false;
			else if (lornevia.application.imaging.utilities.MeasureUtils.isSecondaryCaptureImage(this.image()))
				validInputSet = false;
			else
				validInputSet = true;
			return validInputSet;
		}
		
		/// <summary>
		/// Returns the arbitrator of the first pin on the viewer's interactor-manager port when it
		/// is an InteractionScheme, and null otherwise.
		/// </summary>
		private InteractionScheme getInteractionScheme(Viewer viewer)
		{
			InteractionScheme schemeDomain = null;
			InteractorManager interactorMgr = (InteractorManager) viewer.port("#InteractorManagerPort").pin(0).wire();
			if (interactorMgr.getInteractorArbitrator() is InteractionScheme)
			{
				schemeDomain = (InteractionScheme) interactorMgr.getInteractorArbitrator();
			}
			return schemeDomain;
		}
		
		/// <summary>
		/// Graphics that the cell reports within tolerance of point.
		/// </summary>
		public virtual DataSet[] getHitGraphics(Viewer.Cell cell, Point point, int tolerance)
		{
			DataSet[] graphics = cell.probe((DataSet) null, point, Viewer.Cell.ProbePolicy.Within, tolerance);
			return graphics;
		}
		public virtual DataEntity[] getAnnotations(DataSet presentation)
		{
			DataEntity[] annotations = presentation.select("//dicom:GraphicAnnotation");
			return annotations;
		}
		/// <summary>
		/// Keeps only hit graphics that belong to an annotation of presentation, in hit order, and
		/// gives each one its annotation, presentation and image aspects unless aspect 800 is
		/// already set. A graphic found in two annotations appears twice. With no presentation, the
		/// input array is returned unchanged.
		/// </summary>
		public virtual DataSet[] getGraphics(DataSet presentation, DataSet[] hitGraphics)
		{
			if (presentation == null)
			{
				return hitGraphics;
			}
			DataNode image = this.image();
			DataSet[] graphics = new DataSet[0];
			java.util.ArrayList gfxs = new java.util.ArrayList();
			DataEntity[] annotations = this.getAnnotations(presentation);
			for (int i = 0; i < hitGraphics.Length; i++)
			{
				for (int j = 0; j < annotations.Length; j++)
				{
					DataSet annotationDomain = (DataSet) annotations[j];
					if (annotationDomain.contains(7340041 /* Tag.Graphic */, (object) hitGraphics[i]))
					{
						if (!hitGraphics[i].aspects(contextAspect).contains(800))
						{
							hitGraphics[i].aspects(contextAspect).set(800, annotations[j]);
							hitGraphics[i].aspects(contextAspect).set(807, presentation);
							hitGraphics[i].aspects(contextAspect).set(806, image);
							DataSet label = lornevia.application.imaging.utilities.GraphicUtils.findLabel(hitGraphics[i]);
							if (label != null)
							{
								label.aspects(contextAspect).set(800, annotations[j]);
							}
						}
						// The viewer is recorded on the annotation for every hit, even when the
						// graphic already had its aspects.
						annotationDomain.aspects(annotationDomain).set(809, this.getViewer());
						gfxs.add(hitGraphics[i]);
					}
				}
			}
			graphics = (DataSet[]) gfxs.toArray(graphics);
			return graphics;
		}
		
		public virtual void  setLayer(DataSet presentation, DataSet annotation)
		{
		}
		
		public virtual void  setLabel(DataSet annotation, DataSet graphic)
		{
		}
		
		/// <summary>
		/// Among polygons whose boolean at tag 537350160 is true or absent, finds the one with an
		/// edge nearest ptImg within tolImg. It sets that polygon's context aspects and stores the
		/// hit edge's start in startEditIndex for beginEditPolygon. Returns null when nothing is
		/// close enough.
		/// </summary>
		public virtual DataSet GetHitPolygon(Viewer.Cell cell, java.awt.geom.Point2D ptImg, float tolImg)
		{
			GraphicAnnotation graphicAnnotation = this;
			DataSet workingPresentation;
			if (this.useViewerPresentation)
			{
				workingPresentation = lornevia.application.imaging.utilities.ImageAnnotator.getViewerPresentation(cell.getViewer(), this.presentation());
			}
			else
			{
                workingPresentation = this.presentation();
			}
			double minDist = java.lang.Double.MAX_VALUE;
			DataSet curDataset = null;
			DataEntity[] annotations = this.getAnnotations(workingPresentation);
			for (int i = 0; i < annotations.Length; i++)
			{
				DataSet annotationDomain = (DataSet) annotations[i];
				// A nested GraphicAnnotation item is unwrapped to its first entry, as in
				// beginDraw.
				if (annotationDomain.contains(7340033 /* Tag.GraphicAnnotation */))
				{
					annotationDomain = annotationDomain.getDataSetAt(7340033 /* Tag.GraphicAnnotation */, 0);
				}
				if (annotationDomain.contains(7340041 /* Tag.Graphic */) && annotationDomain.sizeOf(7340041 /* Tag.Graphic */) > 0)
				{
					DataSet[] graphics = (DataSet[]) annotationDomain.get(7340041 /* Tag.Graphic */).toArray();
					for (int j = 0; j < graphics.Length; j++)
					{
						// Rectangles are also POLYGON but carry the private shape name, so this
						// test excludes them.
						if (graphics[j].getBooleanAt(537350160, 0, true) && System.String.Equals(graphics[j].getStringAt(7340067 /* Tag.GraphicType */, 0, ""), "POLYGON", System.StringComparison.OrdinalIgnoreCase) && graphics[j].contains(536940657) == false)
						{
							float[] data = (float[]) graphics[j].get(7340066 /* Tag.GraphicData */).toArray();
							HitResult result = graphicAnnotation.EditHitTest(data, ptImg, tolImg);
							// Aspects are written on each closer candidate as the scan goes, so a
							// graphic that is beaten later keeps them too.
							if (result != null && result.distance < minDist)
							{
								minDist = result.distance;
								curDataset = graphics[j];
								
								curDataset.aspects(contextAspect).set(800, annotations[i]);
								if (System.String.Equals(image().localName(), "Image", System.StringComparison.OrdinalIgnoreCase))
								{
									curDataset.aspects(contextAspect).set(806, image());
									curDataset.aspects(contextAspect).set(823, null);
								}
								else
								{
									curDataset.aspects(contextAspect).set(806, lornevia.application.data.utilities.DataModelUtil.getImageFromImage(image()));
									curDataset.aspects(contextAspect).set(823, image());
								}
								
								curDataset.aspects(contextAspect).set(807, workingPresentation);
								startEditIndex = result.index;
							}
						}
					}
				}
			}
			return curDataset;
		}
		
		/// <summary>
		/// Returns the closest edge of a closed contour within tolImg. The index is the float
		/// offset of the edge's start point, and the distance is the real (not squared) distance;
		/// the result is null when no edge is close enough. The contour must hold at least one x,y
		/// pair.
		/// </summary>
		private HitResult EditHitTest(float[] contour, java.awt.geom.Point2D ptImg, float tolImg)
		{
			GraphicAnnotation graphicAnnotation = this;
			float Ax, Ay, Bx, By, dist;
			float tolSquare = tolImg * tolImg;
			float ptX = (float) ptImg.getX();
			float ptY = (float) ptImg.getY();
			int hitIndex = - 1;
			float minDist = java.lang.Float.MAX_VALUE;
			// Each edge runs from offset i to offset i+2; with 6 floats, i takes 0 and 2.
			for (int i = 0; i < contour.Length - 3; i += 2)
			{
				Ax = contour[i];
				Ay = contour[i + 1];
				Bx = contour[i + 2];
				By = contour[i + 3];
				dist = graphicAnnotation.GetDistanceSquare(ptX, ptY, Ax, Ay, Bx, By, tolImg);
				if (dist <= tolSquare && dist < minDist)
				{
					minDist = dist;
					hitIndex = i;
				}
			}
			// closing segment from the last point back to the first one
			Ax = contour[contour.Length - 2];
			// The closing edge starts at the last point, so its index is contour.Length - 2, for
			// example 4 for a six-float contour.
			Ay = contour[contour.Length - 1];
			Bx = contour[0];
			By = contour[1];
			dist = graphicAnnotation.GetDistanceSquare(ptX, ptY, Ax, Ay, Bx, By, tolImg);
			if (dist <= tolSquare && dist < minDist)
			{
				minDist = dist;
				hitIndex = contour.Length - 2;
			}
			HitResult returnValue;
			if (hitIndex >= 0)
			{
				HitResult result = new HitResult(this);
				// Distances are compared squared with tolSquare during the search and converted
				// back here, because GetHitPolygon compares them across polygons.
				result.distance = (float) System.Math.Sqrt(minDist);
				result.index = hitIndex;
				returnValue = result;
			}
			else
			{
				returnValue = null;
			}
			return returnValue;
		}
		
		/// <summary>
		/// Qualifier that accepts every data set.
		/// </summary>
		public class AllDataSetsQualifier:lornevia.data.model.DataDomainSentry.Qualifier
		{
			public virtual bool belongs(lornevia.data.model.DataSet dataset, lornevia.data.model.DataSet parent)
			{
				bool returnValue = true;
				return (bool) returnValue;
			}
			public AllDataSetsQualifier(GraphicAnnotation owner)
			{
			}
		}
		
		/// <summary>
		/// Forwards sentry events to the data-set overload of onModelChanged, with the sentry's
		/// origin as sender.
		/// </summary>
		public class OriginChangeListener:StateChangeListener
		{
			private GraphicAnnotation owner;
			public virtual void occurred(object source, StateChangeEvent @event)
			{
				if (source is lornevia.data.model.DataDomainSentry)
				{
					owner.onModelChanged(((lornevia.data.model.DataDomainSentry) source).origin(), @event);
				}
			}
			public OriginChangeListener(GraphicAnnotation owner)
			{
				this.owner = owner;
			}
		}
		
		/// <summary>
		/// Qualifier used for renderer sentries in attached; it accepts every data set.
		/// </summary>
		public class RendererQualifier:lornevia.data.model.DataDomainSentry.Qualifier
		{
			public virtual bool belongs(lornevia.data.model.DataSet dataset, lornevia.data.model.DataSet parent)
			{
				bool returnValue = true;
				return (bool) returnValue;
			}
			public RendererQualifier(GraphicAnnotation owner)
			{
			}
		}
		
		/// <summary>
		/// Forwards sentry events to the sentry overload of onModelChanged; attached registers one
		/// per viewer.
		/// </summary>
		public class SentryChangeListener:StateChangeListener
		{
			private GraphicAnnotation owner;
			public virtual void occurred(object source, StateChangeEvent @event)
			{
				if (source is lornevia.data.model.DataDomainSentry)
				{
					owner.onModelChanged((lornevia.data.model.DataDomainSentry) source, @event);
				}
			}
			public SentryChangeListener(GraphicAnnotation owner)
			{
				this.owner = owner;
			}
		}
		
		/// <summary>
		/// Starts a polygon edit with a temporary polyline coloured 0x99,0x99,0 that begins at the
		/// contour point at startEditIndex and continues to point. The polyline is kept under
		/// aspect 819 of the polygon and added to the annotation's graphics, so it is drawn while
		/// editing.
		/// </summary>
		private void  beginEditPolygon(DataSet graphic, java.awt.geom.Point2D point)
		{
			GraphicAnnotation graphicAnnotation = this;
			DataSet annotation = (DataSet) graphic.aspects(contextAspect).get(800);
			DataSet editGraphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
			editGraphic.beginUpdate();
			editGraphic.aspects(contextAspect).set(800, annotation);
			editGraphic.aspects(contextAspect).set(806, lornevia.application.data.utilities.DataModelUtil.getImageFromImage(this.image()));
			editGraphic.aspects(contextAspect).set(807, this.presentation());
			editGraphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYLINE");
			int color = ImagingUtility.dicomRGB(0x99, 0x99, 0);
			editGraphic.setAt(536940629, 0, color);
			// startEditIndex is a float offset, so these two reads are the x and y of the hit
			// edge's start point.
			editGraphic.set(7340066 /* Tag.GraphicData */, new float[] {(float) graphic.getDoubleAt(7340066 /* Tag.GraphicData */, startEditIndex), (float) graphic.getDoubleAt(7340066 /* Tag.GraphicData */, startEditIndex + 1)});
			editGraphic.endUpdate();
			graphicAnnotation.AddPolylinePoint(editGraphic, point);
			graphic.aspects(contextAspect).set(819, editGraphic);
			DataSet a = annotation;
			if (a.contains(7340033 /* Tag.GraphicAnnotation */))
			{
				a = a.getDataSetAt(7340033 /* Tag.GraphicAnnotation */, 0);
			}
			a.add(7340041 /* Tag.Graphic */, editGraphic);
		}
		
		/// <summary>
		/// Extends the temporary edit polyline with the next pointer position.
		/// </summary>
		private void  editPolygon(DataSet graphic, java.awt.geom.Point2D point)
		{
			GraphicAnnotation graphicAnnotation = this;
			DataSet editGraphic = (DataSet) graphic.aspects(contextAspect).get(819);
			graphicAnnotation.AddPolylinePoint(editGraphic, point);
		}
		
		/// <summary>
		/// Finishes a polygon edit. When the stroke ends on an edge other than the start edge, it
		/// closes the stroke onto that edge's start point, splices it into the contour with
		/// MergeContours, keeps the old contour under aspect 818, and recalculates a measurement.
		/// In every case the temporary polyline is removed from the annotation.
		/// </summary>
		public virtual void  endEditPolygon(DataSet graphic, java.awt.geom.Point2D point)
		{
			GraphicAnnotation graphicAnnotation = this;
			DataSet editGraphic = (DataSet) graphic.aspects(contextAspect).get(819);
			graphicAnnotation.AddPolylinePoint(editGraphic, point);
			float[] contour = (float[]) graphic.get(7340066 /* Tag.GraphicData */).toArray();
			HitResult endPoint = graphicAnnotation.EditHitTest(contour, point, tolImg);
			DataSet annotation = (DataSet) graphic.aspects(contextAspect).get(800);
			// Ending on the starting edge leaves the contour unchanged.
			if (endPoint != null && endPoint.index != startEditIndex)
			{
				graphicAnnotation.AddPolylinePoint(editGraphic, new java.awt.geom.Point2D.Float(contour[endPoint.index], contour[endPoint.index + 1]));
				float[] editData = (float[]) editGraphic.get(7340066 /* Tag.GraphicData */).toArray();
				// Float offsets are halved to point indices; for example, offsets 2 and 8 become
				// points 1 and 4.
				float[] data = graphicAnnotation.MergeContours(contour, editData, startEditIndex / 2, endPoint.index / 2);
				graphic.aspects(contextAspect).set(818, contour);
				graphic.beginUpdate();
				graphic.set(7340066 /* Tag.GraphicData */, data);
				graphic.setAt(7340065 /* Tag.NumberOfGraphicPoints */, 0, graphic.sizeOf(7340066 /* Tag.GraphicData */) / 2);
				graphic.endUpdate();
				if (graphicAnnotation.isMeasurement(graphic))
				{
					lornevia.application.imaging.utilities.MeasureUtils.modifyMeasurement(graphic, this.getLabel(), this.getSharePolicy());
				}
			}
			DataSet a = annotation;
			if (a.contains(7340033 /* Tag.GraphicAnnotation */))
			{
				a = a.getDataSetAt(7340033 /* Tag.GraphicAnnotation */, 0);
			}
			a.remove(7340041 /* Tag.Graphic */, editGraphic);
		}
		
		/// <summary>
		/// Appends point as a new x,y pair at the end of the line's Tag.GraphicData, skipping it
		/// when it lies within 0.0001 of the last point, so repeated positions add nothing.
		/// </summary>
		private void  AddPolylinePoint(DataSet line, java.awt.geom.Point2D point)
		{
			int i = line.sizeOf(7340066 /* Tag.GraphicData */);
			if (i >= 2)
			{
				float eps = 0.0001f;
				float x = (float) line.getDoubleAt(7340066 /* Tag.GraphicData */, i - 2);
				float y = (float) line.getDoubleAt(7340066 /* Tag.GraphicData */, i - 1);
				if (java.awt.geom.Point2D.distance(x, y, point.getX(), point.getY()) < eps)
				{
					return ;
				}
			}
			line.beginUpdate();
			line.setAt(7340066 /* Tag.GraphicData */, i + 0, point.getX());
			line.setAt(7340066 /* Tag.GraphicData */, i + 1, point.getY());
			line.endUpdate();
		}
		
		/// <summary>
		/// Splices an edit polyline into a closed contour between point indices startIndex and
		/// endIndex. The contour is split into the run from start to end and the run from end back
		/// to start, each including both ends. The run whose middle point lies nearer the edit's
		/// middle point is replaced by the edit's inner points, leaving out the edit's first and
		/// last points, which lie at the cut points.
		/// </summary>
		private float[] MergeContours(float[] data, float[] editData, int startIndex, int endIndex)
		{
			java.awt.geom.Point2D[] contourPoints = new java.awt.geom.Point2D.Float[data.Length / 2];
			for (int i = 0; i < contourPoints.Length; ++i)
			{
				contourPoints[i] = new java.awt.geom.Point2D.Float(data[i * 2], data[i * 2 + 1]);
			}
			java.awt.geom.Point2D[] editPoints = new java.awt.geom.Point2D.Float[editData.Length / 2];
			for (int i = 0; i < editPoints.Length; ++i)
			{
				editPoints[i] = new java.awt.geom.Point2D.Float(editData[i * 2], editData[i * 2 + 1]);
			}
			// split the contour into two parts
			ArrayList contour1 = new ArrayList();
			ArrayList contour2 = new ArrayList();
			// Both runs walk in the same direction with wraparound. For six points with start 1
			// and end 4, contour1 is 1,2,3,4 and contour2 is 4,5,0,1.
			int step = (startIndex < endIndex)?1:- 1;
			int k = startIndex;
			for (; k != endIndex; )
			{
				contour1.Add(contourPoints[k]);
				k += step;
				if (k >= contourPoints.Length)
					k = 0;
				else if (k < 0)
					k = contourPoints.Length - 1;
			}
			// The loop stops before adding the end point, so it is added here.
			contour1.Add(contourPoints[k]);
			k = endIndex;
			for (; k != startIndex; )
			{
				contour2.Add(contourPoints[k]);
				k += step;
				if (k >= contourPoints.Length)
					k = 0;
				else if (k < 0)
					k = contourPoints.Length - 1;
			}
			contour2.Add(contourPoints[k]);
			// The middle elements of each run and of the edit stroke decide which run the edit
			// replaces.
			java.awt.geom.Point2D mid1 = (java.awt.geom.Point2D) contour1[contour1.Count / 2];
			java.awt.geom.Point2D mid2 = (java.awt.geom.Point2D) contour2[contour2.Count / 2];
			java.awt.geom.Point2D middle = editPoints[editPoints.Length / 2];
			double dist1 = java.awt.geom.Point2D.distance(middle.getX(), middle.getY(), mid1.getX(), mid1.getY());
			double dist2 = java.awt.geom.Point2D.distance(middle.getX(), middle.getY(), mid2.getX(), mid2.getY());
			float[] merged;
			int k2;
			if (dist1 < dist2)
			{
				// 'middle' is close to 'mid1'
				// merge first and last part with inner part
				merged = new float[contour2.Count * 2 + editData.Length - 4];
				// Keeps contour2, which ends at the start point, then adds the edit points in
				// drawn order, from the start side toward the end side; editData.Length - 4 is the
				// number of floats in the inner edit points.
				k2 = 0;
				for (int k1 = 0; k1 < contour2.Count; ++k1)
				{
					java.awt.geom.Point2D point = (java.awt.geom.Point2D.Float) contour2[k1];
					merged[k2++] = (float) point.getX();
					merged[k2++] = (float) point.getY();
				}
				for (int k1 = 1; k1 < editPoints.Length - 1; ++k1)
				{
					merged[k2++] = (float) editPoints[k1].getX();
					merged[k2++] = (float) editPoints[k1].getY();
				}
			}
			else
			{
				// 'middle' is close to 'mid2'
				// merge middle part with middle part
				merged = new float[contour1.Count * 2 + editData.Length - 4];
				// Keeps contour1, which runs from start to end, then adds the inner edit points
				// backwards from the end side, which closes the loop.
				k2 = 0;
				for (int k1 = 0; k1 < contour1.Count; ++k1)
				{
					java.awt.geom.Point2D point = (java.awt.geom.Point2D.Float) contour1[k1];
					merged[k2++] = (float) point.getX();
					merged[k2++] = (float) point.getY();
				}
				for (int k1 = editPoints.Length - 2; k1 >= 1; --k1)
				{
					merged[k2++] = (float) editPoints[k1].getX();
					merged[k2++] = (float) editPoints[k1].getY();
				}
			}
			return merged;
		}
		
		/// <summary>
		/// Returns the squared distance from the point to segment A-B, or Float.MAX_VALUE when the
		/// point lies outside the segment's bounding box widened by tolImg, a value that fails any
		/// tolerance test.
		/// </summary>
		private float GetDistanceSquare(float ptX, float ptY, float Ax, float Ay, float Bx, float By, float tolImg)
		{
			// fast reject if the point is not in the tolerance band around the segment's bounding box
			float distance = java.lang.Float.MAX_VALUE;
			if (Ax < Bx)
			{
				if (ptX < Ax - tolImg || ptX > Bx + tolImg)
				{
					return distance;
				}
			}
			else if (ptX < Bx - tolImg || ptX > Ax + tolImg)
			{
				return distance;
			}
			if (Ay < By)
			{
				if (ptY < Ay - tolImg || ptY > By + tolImg)
				{
					return distance;
				}
			}
			else if (ptY < By - tolImg || ptY > Ay + tolImg)
			{
				return distance;
			}
			float AxA = Bx - Ax;
			float AyA = By - Ay;
			float AxP = ptX - Ax;
			float AyP = ptY - Ay;
			float dot = AxA * AxP + AyA * AyP;
			// If the projection falls before A, the distance is to A; if it falls past B (dot at
			// least the squared length), the distance is to B.
			if (dot <= 0)
			{
				distance = AxP * AxP + AyP * AyP;
			}
			else
			{
				float len = AxA * AxA + AyA * AyA;
				if (len <= dot)
				{
					float BxP = ptX - Bx;
					float ByP = ptY - By;
					distance = BxP * BxP + ByP * ByP;
				}
				else
				{
					// Otherwise the foot of the perpendicular lies at fraction alpha along A-B.
					// For A (0,0), B (10,0) and P (5,3): dot 50, len 100, alpha 0.5, distance 9.
					float alpha = dot / len;
					float nx = ptX - Ax - alpha * AxA;
					float ny = ptY - Ay - alpha * AyA;
					distance = nx * nx + ny * ny;
				}
			}
			return (float) distance;
		}
		
		/// <summary>
		/// Returns the data-port pin whose name getPin cached for this viewer's model, or null when
		/// none is cached.
		/// </summary>
		public virtual Pin getDataViewPin(Viewer viewer)
		{
			System.String pinName;
			Pin pin;
			if (viewerPinMap.ContainsKey(viewer.getModel()))
			{
				pinName = (System.String) viewerPinMap[viewer.getModel()];
				pin = viewer.port("#DataPort").pin(pinName);
			}
			else
			{
				pin = null;
			}
			return pin;
		}
		/// <summary>
		/// True only when the graphic's annotation under aspect 800 has graphicAnnotationType 1; a
		/// missing annotation or attribute gives false.
		/// </summary>
		private bool isMeasurement(DataSet graphic)
		{
			DataSet gfx = (DataSet) graphic.aspects(contextAspect).get(800);
			bool returnValue;
			if (gfx != null)
			{
				int type = gfx.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
				if (type == 1)
				{
					returnValue = true;
				}
				else
				{
					returnValue = false;
				}
			}
			else
			{
				returnValue = false;
			}
			return (bool) returnValue;
		}
		/// <summary>
		/// Makes the same presentation choice as beginDraw and GetHitPolygon, for callers outside
		/// this class.
		/// </summary>
		public virtual DataSet getWorkingPresentation()
		{
			DataSet presentation = null;
			if (this.useViewerPresentation)
			{
				presentation = lornevia.application.imaging.utilities.ImageAnnotator.getViewerPresentation(this.getViewer(), this.presentation());
			}
			else
			{
				presentation = this.presentation();
			}
			return presentation;
		}
	}
}
