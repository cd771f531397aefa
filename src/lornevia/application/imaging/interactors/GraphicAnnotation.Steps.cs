using java.awt;
using java.awt.geom;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.application.imaging.utilities;

namespace lornevia.application.imaging.interactors
{
	/// <summary>
	/// The drawing, measuring, moving and editing steps of the graphic annotation interactor.
	/// </summary>
	public partial class GraphicAnnotation
	{
		private lornevia.data.model.DataDomainSentry modelSentry;

		/// <summary>
		/// The interactor model is watched for a change of the requested shape and of the
		/// measurement display type.
		/// </summary>
		public override DataSet complete(DataSet model)
		{
			if (modelSentry == null)
			{
				modelSentry = new lornevia.data.model.DataDomainSentry(new AllDataSetsQualifier(this));
				modelSentry.addListener(new OriginChangeListener(this));
			}
			modelSentry.setDataSet(model);
			return model;
		}

		/// <summary>
		/// DRAW and MEASURE draw the current shape from the press to the release (an angle takes a
		/// second click for its third point); MOVE drags a hit graphic or, on a hit marker, its
		/// handle; ERASE removes a hit graphic's annotation; MENU opens the context menu on it;
		/// EDITLABEL edits its label; EDITPOLYGON redraws a stretch of a hit polygon; CURSOR tells
		/// whether the pointer is over a graphic.
		/// </summary>
		public override bool action(string mode, string phase)
		{
			Event evt = getEvent();
			Viewer.Cell cell = evt == null ? null : evt.cell();
			if (cell == null || !(evt is MouseEvent))
			{
				return false;
			}
			Point cellPoint = new Point(((MouseEvent) evt).getCellX(), ((MouseEvent) evt).getCellY());
			Point2D pt = cell.cellToImage(cellPoint);
			if (pt == null)
			{
				return false;
			}
			bool start = StringImpl.equalsIgnoreCase(phase, START);
			bool stop = StringImpl.equalsIgnoreCase(phase, STOP);
			if (StringImpl.equalsIgnoreCase(mode, Mode.Draw) || StringImpl.equalsIgnoreCase(mode, Mode.Measure))
			{
				if (start)
				{
					if (angleInProgress && (cell.getIndex() != currentCell || getViewer() != currentViewer))
					{
						endShape();
						endAddGraphic();
						angleInProgress = false;
					}
					if (angleInProgress)
					{
						updateSecondaryPoint(cell, cellPoint);
						addPoint(pt, mode);
						ptLast = pt;
						return true;
					}
					noOp = false;
					if (!checkImage() || (StringImpl.equalsIgnoreCase(mode, Mode.Measure) && !areMeasurementsAllowed()))
					{
						return false;
					}
					if (currentShape() != Shape.Null)
					{
						shape = currentShape();
					}
					shapeInProgress = shape == Shape.Angle;
					beginDraw(mode);
					if (graphic == null)
					{
						shapeInProgress = false;
						return false;
					}
					updateSecondaryPoint(cell, cellPoint);
					addPoint(pt, mode);
					ptLast = pt;
					return true;
				}
				if (graphic == null || noOp)
				{
					return false;
				}
				updateSecondaryPoint(cell, cellPoint);
				addPoint(pt, mode);
				ptLast = pt;
				if (stop)
				{
					if (shape == Shape.Angle && !angleInProgress)
					{
						// The first side is done; the next click places the third point.
						angleInProgress = true;
						currentCell = cell.getIndex();
						currentViewer = getViewer();
						return true;
					}
					angleInProgress = false;
					currentCell = -1;
					currentViewer = null;
					endShape();
					if (graphic != null)
					{
						endDraw(mode);
					}
					endAddGraphic();
				}
				return true;
			}
			if (StringImpl.equalsIgnoreCase(mode, Mode.Move))
			{
				if (start)
				{
					if (!hit(cell, cellPoint))
					{
						GraphicUtils.unselectOverlayFromModel(getModel());
						return false;
					}
					workingPresentation = getWorkingPresentation();
					extraWorkForFusedViewport(graphic, false);
					getGraphicHandle(pt);
					GraphicUtils.selectOverlay(getModel(), graphic);
					updateMoveCursor(editHandle);
					ptLast = pt;
					secondaryPtLast = updateSecondaryPoint(cell, cellPoint);
					return true;
				}
				if (graphic == null)
				{
					return false;
				}
				updateSecondaryPoint(cell, cellPoint);
				modifyGraphic(pt);
				GraphicUtils.setMarkerData(graphic, (DataSet) graphic.aspects(contextAspect).get(GraphicUtils.AspectTypes.markerObject));
				GraphicUtils.setLabelPosition(graphic);
				ptLast = pt;
				secondaryPtLast = secondaryPointInCell;
				if (stop)
				{
					endMove();
				}
				return true;
			}
			if (StringImpl.equalsIgnoreCase(mode, Mode.Erase))
			{
				if (!start || !hit(cell, cellPoint))
				{
					return false;
				}
				GraphicUtils.unselectOverlayFromModel(getModel());
				workingPresentation = getWorkingPresentation();
				annotation = (DataSet) graphic.aspects(contextAspect).get(GraphicUtils.AspectTypes.annotation);
				removeGraphic();
				return true;
			}
			if (StringImpl.equalsIgnoreCase(mode, Mode.Menu))
			{
				if (!start || !hit(cell, cellPoint))
				{
					return false;
				}
				showContextMenu(new Point(cellPoint.x + cell.getLocation().x, cellPoint.y + cell.getLocation().y), graphic);
				return true;
			}
			if (StringImpl.equalsIgnoreCase(mode, Mode.EditLabel))
			{
				if (!start || !hit(cell, cellPoint))
				{
					return false;
				}
				editLabel();
				return true;
			}
			if (StringImpl.equalsIgnoreCase(mode, Mode.EditPolygon))
			{
				if (start)
				{
					Point2D edge = cell.cellToImage(new Point(cellPoint.x + tolerance, cellPoint.y));
					tolImg = edge == null ? tolerance : (float) edge.distance(pt);
					editPolygonDs = GetHitPolygon(cell, pt, tolImg);
					if (editPolygonDs == null)
					{
						return false;
					}
					beginEditPolygon(editPolygonDs, pt);
				}
				else if (editPolygonDs == null)
				{
					return false;
				}
				else if (stop)
				{
					endEditPolygon(editPolygonDs, pt);
					editPolygonDs = null;
				}
				else
				{
					editPolygon(editPolygonDs, pt);
				}
				return true;
			}
			if (StringImpl.equalsIgnoreCase(mode, Mode.Cursor))
			{
				return getGraphics(getWorkingPresentation(), getHitGraphics(cell, cellPoint, tolerance)).Length > 0;
			}
			return false;
		}

		/// <summary>
		/// DRAW and MEASURE are offered wherever the pointer is; the other modes act on the graphic
		/// under it, so they are offered only when the event hits one (and not while an angle waits
		/// for its third point), and a press on empty image goes to the drawing tools.
		/// </summary>
		public override string solicit(string[] candidates)
		{
			Event evt = getEvent();
			bool onGraphic = !angleInProgress && evt is MouseEvent && evt.cell() != null
				&& GraphicUtils.getHitObject(getGraphics(getWorkingPresentation(), getHitGraphics(evt.cell(), new Point(((MouseEvent) evt).getCellX(), ((MouseEvent) evt).getCellY()), tolerance)), Dicom.Graphic).hitObject != null;
			java.util.ArrayList offered = new java.util.ArrayList();
			for (int i = 0; i < candidates.Length; i++)
			{
				if (onGraphic || StringImpl.equalsIgnoreCase(candidates[i], Mode.Draw) || StringImpl.equalsIgnoreCase(candidates[i], Mode.Measure))
				{
					offered.add(candidates[i]);
				}
			}
			return base.solicit((string[]) offered.toArray(new string[0]));
		}

		/// <summary>
		/// Takes the graphic under the cell point (a hit marker stands for its graphic) as the
		/// current graphic, with its annotation.
		/// </summary>
		private bool hit(Viewer.Cell cell, Point cellPoint)
		{
			DataSet[] hits = getGraphics(getWorkingPresentation(), getHitGraphics(cell, cellPoint, tolerance));
			GraphicUtils.HitResults result = GraphicUtils.getHitObject(hits, Dicom.Graphic);
			if (result.hitObject == null)
			{
				return false;
			}
			graphic = result.hitObject;
			markerHit = result.markerHit;
			annotation = (DataSet) graphic.aspects(contextAspect).get(GraphicUtils.AspectTypes.annotation);
			return true;
		}

		/// <summary>
		/// The point of the secondary (fused) image under the cell point, when a graphic is
		/// drawn on a fused viewport.
		/// </summary>
		private Point2D updateSecondaryPoint(Viewer.Cell cell, Point cellPoint)
		{
			if (secondaryPin != null)
			{
				secondaryPointInCell = cell.cellToImage(cellPoint, secondaryPin);
			}
			return secondaryPointInCell;
		}

		/// <summary>
		/// Extends a graphic being drawn to the image point: circles keep their centre, ellipses,
		/// rectangles, lines and arrows their first corner or end, polylines and polygons gain a
		/// point, a point moves, and an angle moves its newest point.
		/// </summary>
		private void  addPoint(DataSet graphic, Point2D pt, System.String mode, bool primary)
		{
			if (graphic == null || pt == null)
			{
				return ;
			}
			float x = (float) pt.getX();
			float y = (float) pt.getY();
			float[] coords = graphic.contains(7340066 /* Tag.GraphicData */) ? (float[]) graphic.get(7340066 /* Tag.GraphicData */).toArray(new float[0]) : new float[0];
			float[] data;
			switch (shape)
			{
				case Shape.Polyline:
				case Shape.Polygon:
					if (coords.Length >= 2 && closeEnough(new Point2D.Float(coords[coords.Length - 2], coords[coords.Length - 1]), pt))
					{
						return ;
					}
					data = new float[coords.Length + 2];
					System.Array.Copy(coords, data, coords.Length);
					data[coords.Length] = x;
					data[coords.Length + 1] = y;
					break;

				case Shape.Point:
					data = new float[] {x, y};
					break;

				case Shape.Ellipse:
					float[] anchor = primary ? primaryCoords : secondaryCoords;
					if (anchor == null)
					{
						anchor = new float[] {x, y};
						if (primary)
							primaryCoords = anchor;
						else
							secondaryCoords = anchor;
					}
					float xm = (anchor[0] + x) / 2, ym = (anchor[1] + y) / 2;
					data = new float[] {anchor[0], ym, x, ym, xm, anchor[1], xm, y};
					break;

				case Shape.Angle:
					int keep = angleInProgress ? 4 : 2;
					if (coords.Length < keep)
					{
						keep = coords.Length < 2 ? 0 : 2;
					}
					data = new float[keep + 2];
					System.Array.Copy(coords, data, keep);
					data[keep] = x;
					data[keep + 1] = y;
					if (data.Length > 2)
					{
						graphic.setAt(7340067 /* Tag.GraphicType */, 0, "POLYLINE");
					}
					break;

				default:
					// Circles (centre and rim point), rectangles, lines and arrows: the first
					// point stays, the second follows the pointer.
					data = coords.Length < 2 ? new float[] {x, y, x, y} : new float[] {coords[0], coords[1], x, y};
					break;
			}
			graphic.beginUpdate();
			graphic.set(7340066 /* Tag.GraphicData */, data);
			graphic.setAt(7340065 /* Tag.NumberOfGraphicPoints */, 0, data.Length / 2);
			graphic.endUpdate();
		}

		/// <summary>
		/// Moves a graphic by the pointer movement, or, when a handle is held, moves that handle:
		/// a side or corner of a rectangle or ellipse, an end of an arrow, or a vertex of any other
		/// graphic.
		/// </summary>
		private void  modifyGraphic(DataSet graphic, Point2D curPoint, Point2D lastPoint)
		{
			if (graphic == null || curPoint == null || lastPoint == null || !graphic.contains(7340066 /* Tag.GraphicData */))
			{
				return ;
			}
			float[] data = (float[]) graphic.get(7340066 /* Tag.GraphicData */).toArray(new float[0]);
			float cx = (float) curPoint.getX(), cy = (float) curPoint.getY();
			System.String type = graphic.getStringAt(7340067 /* Tag.GraphicType */, 0, "");
			System.String subType = graphic.getStringAt(536940657, 0, "");
			if (editHandle < 0)
			{
				float dx = (float) (curPoint.getX() - lastPoint.getX());
				float dy = (float) (curPoint.getY() - lastPoint.getY());
				for (int i = 0; i + 1 < data.Length; i += 2)
				{
					data[i] += dx;
					data[i + 1] += dy;
				}
			}
			else if (System.String.Equals(type, "ELLIPSE", System.StringComparison.OrdinalIgnoreCase) || System.String.Equals(subType, "RECTANGLE", System.StringComparison.OrdinalIgnoreCase))
			{
				float x0 = data[0], y0 = data[1], x1 = data[0], y1 = data[1];
				for (int i = 0; i + 1 < data.Length; i += 2)
				{
					x0 = System.Math.Min(x0, data[i]);
					x1 = System.Math.Max(x1, data[i]);
					y0 = System.Math.Min(y0, data[i + 1]);
					y1 = System.Math.Max(y1, data[i + 1]);
				}
				// Handles run clockwise from the top left corner: 0 corner, 1 top, 2 corner,
				// 3 right, 4 corner, 5 bottom, 6 corner, 7 left.
				if (editHandle == 0 || editHandle == 6 || editHandle == 7)
					x0 = cx;
				if (editHandle == 2 || editHandle == 3 || editHandle == 4)
					x1 = cx;
				if (editHandle == 0 || editHandle == 1 || editHandle == 2)
					y0 = cy;
				if (editHandle == 4 || editHandle == 5 || editHandle == 6)
					y1 = cy;
				float xm = (x0 + x1) / 2, ym = (y0 + y1) / 2;
				data = System.String.Equals(type, "ELLIPSE", System.StringComparison.OrdinalIgnoreCase) ? new float[] {x0, ym, x1, ym, xm, y0, xm, y1} : new float[] {x0, y0, x1, y1};
			}
			else if (System.String.Equals(subType, "ARROW", System.StringComparison.OrdinalIgnoreCase) && data.Length >= 4)
			{
				Point2D tip = editHandle == 1 ? new Point2D.Float(data[0], data[1]) : curPoint;
				Point2D tail = editHandle == 1 ? curPoint : new Point2D.Float(data[2], data[3]);
				setArrowData(graphic, tip, tail);
				return ;
			}
			else if (editHandle * 2 + 1 < data.Length)
			{
				data[editHandle * 2] = cx;
				data[editHandle * 2 + 1] = cy;
			}
			graphic.beginUpdate();
			graphic.set(7340066 /* Tag.GraphicData */, data);
			graphic.setAt(7340065 /* Tag.NumberOfGraphicPoints */, 0, data.Length / 2);
			graphic.endUpdate();
		}
	}
}
