using System;

namespace lornevia.application.telleren
{
	public partial class MainWorkflow
	{
		/// <summary>
		/// Writes what the product's output port was given (a series, a list of series, or the
		/// folder of files to export) through the product's DICOM output service: as Part-10 files
		/// to a folder or to the DICOM node of the loaded data (see setDestination).
		/// </summary>
		private void saveData(System.Object data)
		{
			System.String xml;
			int dataSize;
			if (data is lornevia.data.model.DataNode)
			{
				xml = this.getXmlString((lornevia.data.model.DataNode) data);
				dataSize = ((lornevia.data.model.DataNode) data).children().size();
			}
			else if (data is java.util.ArrayList)
			{
				java.util.ArrayList seriesList = (java.util.ArrayList) data;
				System.Xml.XmlDocument document = null;
				dataSize = 0;
				for (int i = 0; i < seriesList.size(); i++)
				{
					lornevia.data.model.DataNode series = (lornevia.data.model.DataNode) seriesList.get(i);
					System.Xml.XmlDocument part = new System.Xml.XmlDocument();
					part.LoadXml(this.getXmlString(series));
					dataSize += series.children().size();
					if (document == null)
					{
						document = part;
					}
					else
					{
						foreach (System.Xml.XmlNode patient in part.DocumentElement.ChildNodes)
						{
							document.DocumentElement.AppendChild(document.ImportNode(patient, true));
						}
					}
				}
				if (document == null)
				{
					return ;
				}
				xml = document.OuterXml;
			}
			else if (data is System.String)
			{
				java.io.File[] files = new java.io.File((System.String) data).listFiles();
				if (files == null || files.Length == 0)
				{
					return ;
				}
				System.String[] paths = new System.String[files.Length];
				for (int i = 0; i < files.Length; i++)
				{
					paths[i] = files[i].getAbsolutePath();
				}
				xml = lornevia.application.data.utilities.C4XmlUtil.createDicomXmlString(paths);
				dataSize = paths.Length;
			}
			else
			{
				this.logger.error("saveData(): cannot save a [" + ((data != null) ? com.ms.vjsharp.lang.ObjectImpl.getClass(data).getName() : "null") + "].");
				return ;
			}
			
			lornevia.c4.Context context = (lornevia.c4.Context) lornevia.c4.utilities.Result.resolve(this.product.getContext());
			lornevia.c4.services.DICOMOutService service = (lornevia.c4.services.DICOMOutService) lornevia.c4.utilities.Result.resolve(this.product.getService(lornevia.c4.services.DICOMOutService.SERVICE_NAME, context));
			if (service == null)
			{
				this.logger.error("saveData(): the product has no " + lornevia.c4.services.DICOMOutService.SERVICE_NAME + ".");
				return ;
			}
			if (this.setDestination(service, null, dataSize))
			{
				service.output(xml, new SaveProgress(this, data, dataSize, null));
			}
		}
		
		/// <summary>
		/// The C4 XML of a node (with its patient, study and series above it, and all of its DICOM
		/// attributes), as the DICOM output services take it.
		/// </summary>
		private System.String getXmlString(lornevia.data.model.DataNode node)
		{
			java.io.StringWriter text = new java.io.StringWriter();
			lornevia.data.C4XmlWriter writer = new lornevia.data.C4XmlWriter();
			writer.setLossless(true);
			writer.write(text, node);
			return text.ToString();
		}
	}
}
