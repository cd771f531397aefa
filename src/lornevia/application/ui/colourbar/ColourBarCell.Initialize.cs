using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;

namespace lornevia.application.ui.colourbar
{
	public partial class ColourBarCell
	{
		/// <summary>
		/// The cell's viewer shows a 2 by 2 grey image (full on one side, none on the other,
		/// ColourBarCellImageStreaming) through the colour map, stretched over the cell.
		/// </summary>
		private void initialize()
		{
			cellViewer = new ColourBarCellViewer(cellViewerListener, parent);
			viewer = cellViewer.getViewer();

			Infospace infospace = ContextBroker.infospace();
			DataNode root = (DataNode) infospace.createDataSet(lornevia.data.dicom.Dicom.Root);
			DataNode patient = (DataNode) infospace.createDataSet(lornevia.data.dicom.Dicom.Patient);
			DataNode study = (DataNode) infospace.createDataSet(lornevia.data.dicom.Dicom.Study);
			DataNode series = (DataNode) infospace.createDataSet(lornevia.data.dicom.Dicom.Series);
			DataNode image = (DataNode) infospace.createDataSet(lornevia.data.dicom.Dicom.Image);
			DataSet pixels = image;
			pixels.setAt(0x00280002, 0, 1);				// samples per pixel
			pixels.setAt(0x00280004, 0, "MONOCHROME2");	// photometric interpretation
			pixels.setAt(0x00280010, 0, 2);				// rows
			pixels.setAt(0x00280011, 0, 2);				// columns
			pixels.setAt(0x00280100, 0, 8);				// bits allocated
			pixels.setAt(0x00280101, 0, 8);				// bits stored
			pixels.setAt(0x00280102, 0, 7);				// high bit
			pixels.setAt(0x00280103, 0, 0);				// pixel representation
			pixels.setAt(0x7FE00010, 0, new ColourBarCellImageStreaming());
			image.setParent(series);
			series.setParent(study);
			study.setParent(patient);
			patient.setParent(root);
			cluster.adoptDataNode(image);

			DataNode presentation = lornevia.data.dicom.SoftcopyPresentation.derive(image);
			geomTrafo = lornevia.application.imaging.utilities.ImageUtil.getGeomTrafo(presentation);
			DataViewlet viewlet = new DataViewlet();
			viewlet.put(image, presentation);
			dataView = viewlet;
			viewer.port("#DataPort").connect(dataView);

			setColourMap();
			setOrientation();
		}
	}
}
