using System;

using java.util;

using lornevia.data.dicom;
using lornevia.util;

namespace lornevia.application.ui.dicomcontrols
{
	public partial class DcsP10importer
	{
		private partial class ImportJob
		{
			/// <summary>
			/// Sends the study's files to the destination node, at most maxFilesPerTransaction of
			/// them in one store (all at once for a negative limit). Each file goes as it is
			/// encoded; a file that can't be read counts as failed. The store results come back
			/// through completed.
			/// </summary>
			public void execute()
			{
				ArrayList files;
				lock (remainingFiles) {
					files = new ArrayList(remainingFiles);
				}
				Postable postmaster = importer.dcmContext.getPostmaster();
				scu = new DcmStoreSCU(importer.dcmContext);
				scu.setRemoteAE(importer.destinationAE);
				scu.setAutoNegotiation(true);
				try {
					int next = 0;
					while (next < files.size() && !aborted) {
						ArrayList streams = new ArrayList();
						for (int count = 0; next < files.size() && (importer.maxFilesPerTransaction < 0 || count < importer.maxFilesPerTransaction); next++) {
							string fileName = (string) files.get(next);
							try {
								DcmIO io = new DcmIO(fileName, true, false);
								DcmFileInfo info = new DcmFileInfo(io);
								io.setPosition(info.getDatasetOffset());
								scu.addEncodedObject(info.getMediaSOPClassUID(), info.getMediaSOPInstanceUID(), info.getTransferSyntaxUID(), io);
								streams.add(io);
								count++;
							}
							catch (System.Exception e) {
								importer.logger.error("Import failed, file: " + fileName + " (" + e.Message + ")");
								lock (remainingFiles) {
									remainingFiles.remove(fileName);
								}
								importer.errorCount++;
								failedCount++;
							}
						}
						if (streams.size() == 0)
							continue;
						sendOperation = scu.store(this);
						postmaster.wait(sendOperation, -1, false);
						for (int i = 0; i < streams.size(); i++)
							((DcmIO) streams.get(i)).dispose();
					}
					scu.release();
				}
				catch (java.lang.Exception e) {
					exception = e;
					importer.logger.error("DcsP10importer: import error. " + e);
					failAll();
				}
				finally {
					scu.abort();
					sendOperation = null;
				}
			}
		}
	}
}
