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
	/// The steps of the text interactor.
	/// </summary>
	public partial class Text
	{
		/// <summary>
		/// "add" places a new text, from the model's text template, anchored at the pointer and
		/// opens its editor; MOVE drags a hit text; ERASE removes it; EDIT reopens its editor;
		/// MENU opens the context menu on it; CURSOR tells whether the pointer is over a text.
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
			if (StringImpl.equalsIgnoreCase(mode, Mode.Add))
			{
				DataSet presentation = getWorkingPresentation();
				if (!start || presentation == null || image() == null)
				{
					return false;
				}
				noOp = false;
				annotation = GraphicUtils.getGraphicAnnotation(presentation);
				annotation.aspects(annotation).set(809, getViewer());
				text = getLabel();
				text.beginUpdate();
				text.setAt(7340036, 0, "PIXEL");
				text.set(7340052, new float[] {(float) pt.getX(), (float) pt.getY()});
				text.setAt(7340053, 0, "N");
				text.setAt(7340038, 0, getDefaultText());
				setTextColour(text);
				text.endUpdate();
				text.aspects(contextAspect).set(GraphicUtils.AspectTypes.annotation, annotation);
				text.aspects(contextAspect).set(807, presentation);
				text.aspects(contextAspect).set(806, image());
				annotation.add(7340040, text);
				setLayer(presentation, annotation);
				GraphicUtils.selectOverlay(getModel(), text);
				GraphicUtils.editText(getViewer(), text, new TextEndEditListener(this));
				return true;
			}
			if (StringImpl.equalsIgnoreCase(mode, Mode.Cursor))
			{
				return hitText(cell, cellPoint) != null;
			}
			if (StringImpl.equalsIgnoreCase(mode, Mode.Move))
			{
				if (start)
				{
					text = hitText(cell, cellPoint);
					if (text == null)
					{
						GraphicUtils.unselectOverlayFromModel(getModel());
						return false;
					}
					GraphicUtils.selectOverlay(getModel(), text);
				}
				else if (text == null)
				{
					return false;
				}
				else
				{
					move(pt);
				}
				ptLast = pt;
				return true;
			}
			if (!start)
			{
				return false;
			}
			DataSet hit = hitText(cell, cellPoint);
			if (hit == null)
			{
				return false;
			}
			text = hit;
			if (StringImpl.equalsIgnoreCase(mode, Mode.Erase))
			{
				GraphicUtils.unselectOverlayFromModel(getModel());
				DataSet owner = (DataSet) text.aspects(contextAspect).get(GraphicUtils.AspectTypes.annotation);
				DataSet presentation = (DataSet) text.aspects(contextAspect).get(807);
				owner.remove(7340040, text);
				// An annotation left with neither texts nor graphics goes too.
				if (presentation != null && owner.sizeOf(7340040) == 0 && owner.sizeOf(7340041) == 0 && presentation.contains(7340033, owner))
				{
					presentation.remove(7340033, owner);
				}
				text = null;
			}
			else if (StringImpl.equalsIgnoreCase(mode, Mode.Edit))
			{
				GraphicUtils.editText(getViewer(), text, new TextEndEditListener(this));
			}
			else if (StringImpl.equalsIgnoreCase(mode, Mode.Menu))
			{
				showContextMenu(new Point(cellPoint.x + cell.getLocation().x, cellPoint.y + cell.getLocation().y), text);
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// "add" is offered wherever the pointer is; the other modes act on the text under it, so
		/// they are offered only when the event hits one, and a press on empty image adds a text.
		/// </summary>
		public override string solicit(string[] candidates)
		{
			Event evt = getEvent();
			bool onText = evt is MouseEvent && evt.cell() != null
				&& hitText(evt.cell(), new Point(((MouseEvent) evt).getCellX(), ((MouseEvent) evt).getCellY())) != null;
			java.util.ArrayList offered = new java.util.ArrayList();
			for (int i = 0; i < candidates.Length; i++)
			{
				if (onText || StringImpl.equalsIgnoreCase(candidates[i], Mode.Add))
				{
					offered.add(candidates[i]);
				}
			}
			return base.solicit((string[]) offered.toArray(new string[0]));
		}

		/// <summary>
		/// The first text of the working presentation under the cell point; a graphic's label is
		/// its graphic's (the graphic's menu shows, hides and edits it), not a text of its own, and a
		/// text in WINDOW units (the measurements' result lines and their header, placed in fractions
		/// of the window) is the program's, not one the user moves (move adds image pixels).
		/// </summary>
		private DataSet hitText(Viewer.Cell cell, Point cellPoint)
		{
			DataSet[] hits = getTexts(getWorkingPresentation(), cell.probe((DataSet) null, cellPoint, Viewer.Cell.ProbePolicy.Within, tolerance));
			for (int i = 0; i < hits.Length; i++)
			{
				if (StringImpl.equalsIgnoreCase(hits[i].name(), Dicom.Text) && GraphicUtils.findGraphic(hits[i]) == null
					&& !StringImpl.equalsIgnoreCase(hits[i].getStringAt(7340036, 0, ""), "WINDOW"))
				{
					return hits[i];
				}
			}
			return null;
		}
	}
}
