using System;
using Vector = lornevia.toolkit.utility.Vector;
using Renderer3D = lornevia.imaging.volume.Renderer3D;
namespace lornevia.application.mirror.imaging.utilities
{
	public partial class RegistrationImageGenerator
	{
		/// <summary>
		/// Renders the current output image: a reformat of the current input view on the output
		/// image's plane moved by the registration (rotation, then translation), over the input's
		/// density range, at the output image's size. The renderer's finish sink saves it into the
		/// output image; after the last one the listener is told the run is complete.
		/// </summary>
		private void generateImage()
		{
			if (dataViewIndex >= inputDataViewList.Count)
			{
				disconnectRenderer3D();
				if (listener != null)
					listener.completed();
				return;
			}
			lornevia.data.DataView dataView = (lornevia.data.DataView) outputDataViewList[dataViewIndex];
			lornevia.data.model.DataNode outputImage = dataView.image(new lornevia.data.DataPoint(currentImage));
			lornevia.data.model.DataSet matrix = lornevia.application.mirror.imaging.utilities.ImageUtils.isFrame(outputImage) ? outputImage.getParent() : outputImage;
			int rows = matrix.getIntAt(lornevia.data.dicom.Dicom.rows, 0, 0);
			int columns = matrix.getIntAt(lornevia.data.dicom.Dicom.columns, 0, 0);
			double[] pixelSize = lornevia.imaging.ImageCalculator.pixelsize(outputImage);
			// origin, row and column direction of the output plane, in patient space
			Vector[] plane = new lornevia.imaging.ImageCalculator(outputImage).patientposition();
			Vector center = Vector.add(plane[0], Vector.add(Vector.scale(plane[1], columns * pixelSize[0] / 2), Vector.scale(plane[2], rows * pixelSize[1] / 2)));
			center = Vector.add(Vector.multiply(rotationMatrix, center), translation);
			Vector normal = Vector.multiply(rotationMatrix, plane[1].vectorproduct(plane[2]));
			Vector up = Vector.multiply(rotationMatrix, Vector.scale(plane[2], -1));

			lornevia.data.model.DataSet basePlane = lornevia.core.ContextBroker.infospace().createDataSet(Renderer3D.Render.BasePlane.Name);
			basePlane.set(Renderer3D.Render.BasePlane.center, new double[] { center.x(), center.y(), center.z() });
			basePlane.set(Renderer3D.Render.BasePlane.normal, new double[] { normal.x(), normal.y(), normal.z() });
			basePlane.set(Renderer3D.Render.BasePlane.upvect, new double[] { up.x(), up.y(), up.z() });
			lornevia.data.model.DataSet render3D = (lornevia.data.model.DataSet) render3DTemplate.copy();
			lornevia.data.model.DataSet geometry = render3D.getDataSetAt(Renderer3D.Render.Render3D.geometry, 0, null);
			if (geometry == null)
			{
				geometry = lornevia.core.ContextBroker.infospace().createDataSet(Renderer3D.Render.Geometry.Name);
				render3D.setAt(Renderer3D.Render.Render3D.geometry, 0, geometry);
			}
			geometry.setAt(Renderer3D.Render.Geometry.baseplane, 0, basePlane);
			lornevia.data.model.DataSet series = render3D.getDataSetAt(Renderer3D.Render.Render3D.series, 0, null);
			if (series != null)
				series.set(Renderer3D.Render.Series.densityRange, densityRange);

			lornevia.data.model.DataNode mprImage = new lornevia.data.model.DataNode(lornevia.core.ContextBroker.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Image));
			mprImage.beginUpdate();
			mprImage.setAt(lornevia.data.dicom.Dicom.rows, 0, rows);
			mprImage.setAt(lornevia.data.dicom.Dicom.columns, 0, columns);
			mprImage.set(lornevia.data.dicom.Dicom.pixelSpacing, new double[] { pixelSize[1], pixelSize[0] });
			mprImage.setAt(Renderer3D.Render.render3D, 0, render3D);
			mprImage.endUpdate();
			renderDataView.put(mprImage, null);
			Renderer3D.FinishOperation operation = (Renderer3D.FinishOperation) mprImage.aspects(renderer3D.context()).get(Renderer3D.RenderContext.Image.finishOperation);
			operation.addListener(renderer3DListener);
		}

		/// <summary>
		/// The stored pixel range {minimum, maximum} over all images of the view, so that every
		/// slice renders over the same range.
		/// </summary>
		private int[] getDensityRange(lornevia.data.DataView dataView)
		{
			int[] range = new int[] { int.MaxValue, int.MinValue };
			for (int i = 0; i < dataView.length(0); i++)
			{
				lornevia.data.model.DataNode image = dataView.image(new lornevia.data.DataPoint(i));
				imagingContext.bind(image);
				range[0] = Math.Min(range[0], (int) Math.Floor(measurer.pixelMinimum(image, null)));
				range[1] = Math.Max(range[1], (int) Math.Ceiling(measurer.pixelMaximum(image, null)));
			}
			return range;
		}
	}
}
