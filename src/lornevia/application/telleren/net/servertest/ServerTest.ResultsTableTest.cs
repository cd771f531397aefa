using System;

using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.application.mirror.imaging.utilities;

namespace lornevia.application.telleren.net.servertest
{
	public partial class ServerTest
	{
		/// <summary>
		/// Has the gateway load the series of the model (uid) from its server (host), with its
		/// session, user and archive.
		/// </summary>
		private void loadData()
		{
			DataSet model = getModel();
			java.util.ArrayList uids = new java.util.ArrayList();
			for (int i = 0; i < model.sizeOf(Model.uid, 0); i++)
			{
				uids.add(model.getStringAt(Model.uid, i));
			}
			string query = formQuery(model.getStringAt(Model.host, 0, ""), model.getStringAt(Model.sid, 0, ""), model.getStringAt(Model.usr, 0, ""), model.getStringAt(Model.archive, 0, null), uids);
			m_logger.info("Loading " + query);
			m_gateway.request(query);
		}

		/// <summary>
		/// Draw a tumour ROI and a lesion, unsaved, and see that their measurements are shown in
		/// the table.
		/// </summary>
		private void test1_ResultsTable()
		{
			DataView dv = ImageUtils.getFirstDataView(m_viewer);

			this.addROIs(dv, new float[]{51,51, 151,51, 151,101, 51,101, 51,51});
			this.addLesion(dv, 1, new float[]{201,201, 221,201, 211,191, 211,211}, 7);

			// The same expected values as test 2, which draws the same graphics.
			DataNode image = dv.image(new DataPoint(0));
			double[] pixelSpacing = ImagingUtility.getPixelSpacing((DataSet)image, new double[]{1.0, 1.0});
			double numPixels = 100 * 50 * ((DataSet)image).getDoubleAt(lornevia.data.dicom.Dicom.sliceThickness, 0, 1.0) * pixelSpacing[0] * pixelSpacing[1];
			double enhPixels = 20 * 20 * pixelSpacing[0] * pixelSpacing[1];

			if (!this.checkTable(new double[]{numPixels, enhPixels}))
			{
				this.writeToLog("Test #1 FAILED, measurements are not displayed in the table", true);
			}
			else
			{
				this.writeToLog("Test #1 Results Table SUCCEEDED", true);
			}
		}

		/// <summary>
		/// Logs a line of the tests and writes it to the log file, which a line not appended
		/// starts afresh.
		/// </summary>
		private void writeToLog(string message, bool append)
		{
			m_logger.info(message);
			try
			{
				System.IO.StreamWriter writer = new System.IO.StreamWriter(logFile, append);
				writer.WriteLine(message);
				writer.Close();
			}
			catch (System.Exception e)
			{
				m_logger.error("Cannot write to " + logFile + ": " + e.Message);
			}
		}
	}
}
