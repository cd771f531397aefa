using java.awt;
using java.awt.geom;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.application.data;
using lornevia.application.imaging.utilities;

namespace lornevia.application.imaging.interactors
{
	/// <summary>
	/// The steps of the pixel value interactor.
	/// </summary>
	public partial class PixelValue
	{
		public override DataSet complete(DataSet model)
		{
			return sync(KernelInteractorExt.complete(model, graft));
		}

		/// <summary>
		/// While the button is held, the value of the pixel under the pointer (in HU for CT, as
		/// SUV for PET, raw otherwise; for both images of a fused viewport) is shown as a text of a
		/// pixel value annotation (type 3) at the bottom left of the presentation; the release
		/// removes it.
		/// </summary>
		public override bool action(string mode, string phase)
		{
			Event evt = getEvent();
			Viewer.Cell cell = evt == null ? null : evt.cell();
			if (StringImpl.equalsIgnoreCase(phase, STOP) || cell == null || !(evt is MouseEvent))
			{
				cleanup();
				reporting = false;
				return true;
			}
			Point cellPoint = new Point(((MouseEvent) evt).getCellX(), ((MouseEvent) evt).getCellY());
			if (StringImpl.equalsIgnoreCase(phase, START) || !reporting)
			{
				identifyViewportContent(cell);
				if (imageFirst == null || psFirst == null)
				{
					return false;
				}
				if (measurer == null)
				{
					measurer = new Measurer();
					measurer.setBlocking(true);
				}
				presentationState = (DataNode) psFirst;
				reporting = true;
			}
			System.String value = valueAt(cell, cellPoint, imageFirst, psFirst, pinFirst);
			if (imageSecond != null)
			{
				value = value + "\n" + valueAt(cell, cellPoint, imageSecond, psSecond, pinSecond);
			}
			show(value);
			return true;
		}

		private System.String valueAt(Viewer.Cell cell, Point cellPoint, DataSet candidate, DataSet ps, int pin)
		{
			Pin dataPin = pin < 0 ? null : getViewer().port("#DataPort").pin(pin);
			Point2D pt = dataPin == null ? cell.cellToImage(cellPoint) : cell.cellToImage(cellPoint, dataPin);
			DataSet img = getImage(candidate);
			if (pt == null || pt.getX() < 0 || pt.getY() < 0 || pt.getX() >= img.getIntAt(2621457, 0, 0) || pt.getY() >= img.getIntAt(2621456, 0, 0))
			{
				return "";
			}
			double pixel = measurer.pixelValue(img, (int) pt.getY(), (int) pt.getX());
			return pixelValueForImage(img, ps, pixel);
		}

		private void show(System.String value)
		{
			if (text == null)
			{
				graphicAnnotation = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
				graphicAnnotation.setAt(PrivateAttributes.graphicAnnotationType, 0, GraphicUtils.GraphicTypes.pixelValue);
				text = ContextBroker.infospace().createDataSet(Dicom.Text);
				text.beginUpdate();
				text.setAt(7340035, 0, "DISPLAY");
				text.set(7340048, new float[] {defaultX, defaultY});
				text.set(7340049, new float[] {defaultX + 1.0f, 1.0f});
				text.setAt(0x2001106D, 0, defaultFont);
				text.endUpdate();
				graphicAnnotation.add(7340040, text);
				DataSet target = useViewerPresentation ? ImageAnnotator.getViewerPresentation(getViewer(), presentationState) : presentationState;
				target.add(7340033, graphicAnnotation);
			}
			text.setAt(7340038, 0, value);
		}
	}
}
