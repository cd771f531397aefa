using com.ms.vjsharp.lang;
using java.util;
using lornevia.application.core.utilities;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;

namespace lornevia.application.data
{
	/// <summary>
	/// Building the view's images from its model, and keeping 3D rendered images in step with the
	/// images they are rendered from.
	/// </summary>
	public partial class TransientDataView
	{
		/// <summary>
		/// Rebuilds the view from the model: each item of its element sequence becomes an image in
		/// the view's own cluster, under a patient, study and series of its own unless the item
		/// names them. An image with a 3D render model follows its source image through a
		/// Render3dImageSource. Without a model the view is empty.
		/// </summary>
		private void reconfigure()
		{
			beginUpdate();
			try
			{
				Iterator it = imageSources.iterator();
				while (it.hasNext())
				{
					object source = it.next();
					if (source is Render3dImageSource)
					{
						((Render3dImageSource) source).stop();
					}
				}
				imageSources.clear();
				datasets.clear();
				disengaged.clear();
				base.clear();
				cluster.clear();

				DataSet model = getModel();
				if (model == null)
				{
					return ;
				}
				modelName = model.getStringAt(Config.name, 0, "TransientDataView");
				SequenceAttribute items = (SequenceAttribute) model.get(Config.element);
				for (int i = 0; items != null && i < items.size(); i++)
				{
					DataSet item = items.get(i);
					DataNode image = createImage(item);
					if (image == null)
					{
						logger.warning("TransientDataView [" + modelName + "] could not hold image " + i + ".");
						continue;
					}
					datasets.put(image, item);
					put(image, (DataNode) null);
					if (Render3dModel.getRender3D(image) != null)
					{
						imageSources.add(new Render3dImageSource(image, render3dImageSourceSink));
					}
				}
			}
			finally
			{
				endUpdate();
			}
		}

		/// <summary>
		/// Adopts into the cluster an image holding the item's attributes, its patient, study and
		/// series keys taken from the item or made new.
		/// </summary>
		private DataNode createImage(DataSet item)
		{
			Infospace infospace = cluster.infospace();
			DataNode image = new DataNode(infospace.getDataSetDefinition(Dicom.Image));
			DataNode series = new DataNode(infospace.getDataSetDefinition(Dicom.Series));
			DataNode study = new DataNode(infospace.getDataSetDefinition(Dicom.Study));
			DataNode patient = new DataNode(infospace.getDataSetDefinition(Dicom.Patient));
			for (int i = 0; i < item.size(); i++)
			{
				DataAttribute attribute = item.getAt(i);
				int tag = attribute.tag();
				DataNode level = isKeyAttributePatient(tag) ? patient : isKeyAttributeStudy(tag) ? study : isKeyAttributeSeries(tag) ? series : image;
				level.set((DataAttribute) attribute.copy());
			}
			if (!image.contains(Dicom.SOPInstanceUID))
			{
				image.setAt(Dicom.SOPInstanceUID, 0, Identifiers.DICOM.generateUID());
			}
			if (!series.contains(Dicom.SeriesInstanceUID))
			{
				series.setAt(Dicom.SeriesInstanceUID, 0, Identifiers.DICOM.generateUID());
			}
			if (!study.contains(Dicom.StudyInstanceUID))
			{
				study.setAt(Dicom.StudyInstanceUID, 0, Identifiers.DICOM.generateUID());
			}
			if (!patient.contains(Dicom.PatientID))
			{
				patient.setAt(Dicom.PatientID, 0, Identifiers.DICOM.generatePatientID());
			}
			image.setParent(series);
			series.setParent(study);
			study.setParent(patient);
			patient.setParent(new DataNode(infospace.getDataSetDefinition(Dicom.Root)));
			DataNode adopted = cluster.adoptDataNode(image);
			return adopted;
		}

		/// <summary>
		/// Copies the source image's attributes onto the rendered image, and with parents those
		/// of its series, study and patient onto the rendered image's. Kept are the rendered
		/// image's identity (SOP instance UID, instance number), its image-only attributes, its
		/// bulk data and whatever its model item sets.
		/// </summary>
		private void copyAttributes(DataNode render3dImage, DataNode sourceImage, bool parents)
		{
			DataSet finalImage = (DataSet) datasets.get(render3dImage);
			Collection attributes = getImageAttributes();
			DataNode[] targets = new DataNode[]{DataModelUtil.getImageFromImage(render3dImage), DataModelUtil.getSeriesFromImage(render3dImage), DataModelUtil.getStudyFromImage(render3dImage), DataModelUtil.getPatientFromImage(render3dImage)};
			DataNode[] sources = new DataNode[]{DataModelUtil.getImageFromImage(sourceImage), DataModelUtil.getSeriesFromImage(sourceImage), DataModelUtil.getStudyFromImage(sourceImage), DataModelUtil.getPatientFromImage(sourceImage)};
			try
			{
				render3dImage.beginUpdate();
				for (int level = 0; level < (parents ? targets.Length : 1); level++)
				{
					if (targets[level] == null || sources[level] == null)
					{
						continue;
					}
					for (int i = 0; i < sources[level].size(); i++)
					{
						DataAttribute attribute = sources[level].getAt(i);
						int tag = attribute.tag();
						if (attribute is BulkAttribute || (finalImage != null && finalImage.contains(tag)))
						{
							continue;
						}
						if (level == 0 && (isKeyAttributeImage(tag) || attributes.contains(new java.lang.Integer(tag))))
						{
							continue;
						}
						targets[level].set((DataAttribute) attribute.copy());
					}
				}
			}
			finally
			{
				render3dImage.endUpdate();
			}
		}
	}
}
