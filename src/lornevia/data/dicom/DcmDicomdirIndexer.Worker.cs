using System;
using com.ms.vjsharp.lang;
using java.util;
using lornevia.util;

namespace lornevia.data.dicom {
	public partial class DcmDicomdirIndexer {
		private partial class Worker {
			/// <summary> Adds the queued files to the DICOMDIR. The directory stays open while
			/// files keep coming and is written back once no file came for openTimeout
			/// milliseconds, and when the indexer is closed (after the queue is done).
			/// </summary>
			public virtual void  run() {
				try {
					while (true) {
						System.String file = null;
						lock (fileQueue) {
							if (fileQueue.size() == 0) {
								if (stop)
									break;
								if (writer != null && java.lang.System.currentTimeMillis() - lastWriteTime >= openTimeout)
									closeWriter();
								ObjectImpl.wait(fileQueue, writer == null ? 1000L : java.lang.Math.max(1, openTimeout));
								continue;
							}
							file = (System.String) fileQueue.remove(0);
						}
						if (writer == null) {
							writer = new DcmDirWriter();
							writer.open(dirFile);
							writer.beginUpdate();
						}
						writer.addImage(file);
						lastWriteTime = java.lang.System.currentTimeMillis();
					}
				}
				catch (System.Exception e) {
					Logger.getLogger("lornevia.data.dicom").error(e);
				}
				finally {
					closeWriter();
				}
			}
			
			private void  closeWriter() {
				if (writer != null) {
					try {
						writer.endUpdate();
					}
					finally {
						writer.close();
						writer = null;
					}
				}
			}
		}
	}
}
