/*
 * Accepts incoming DICOM storage requests and writes each received object into the instance
 * indexer. The constructor attaches a Provider to the store SCP. For each incoming object, the
 * provider opens an indexer sink keyed by the SOP instance UID, transfer syntax and SOP class UID,
 * and returns a StreamReceiver that feeds the received data to that sink.
 */
using System;

using lornevia.core;
using lornevia.data.dicom;
using lornevia.util;

namespace lornevia.data.imagemanager.dicom
{
  /// <summary>
  /// Storage service.
  /// </summary>
  public class StorageService {

    // SCP support.
    private DcmStoreSCP scp;
    // Database support.
    private InstanceIndexer indexer;
    
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="ctx">The context.</param>
    /// <param name="indexer">The instance indexer.</param>
    public StorageService (DicomContext ctx, InstanceIndexer indexer) {
      this.indexer = indexer;
      scp = new DcmStoreSCP(ctx);
      scp.setStorageProvider(new Provider(this));
    }

    /// <summary>
    /// Activate the service.
    /// </summary>
    public void activate () {
      scp.activate();
    }
    /// <summary>
    /// Stop the service.
    /// </summary>
    public void stop () {
      scp.stop();
    }

    public DcmStoreSCP getSCP () {
      return scp;
    }

    private class Provider : DcmStoreSCP.StorageProvider {

        private StorageService outer;

        public Provider (StorageService outer) {
          this.outer = outer;
        }

        public object getStorage (String sopClassUID, String sopInstanceUID, String transferSyntax, object sender) {

          // The sender argument is not used; each call opens its own sink.
          var sink = outer.indexer.addDicomStream(sopInstanceUID,transferSyntax,sopClassUID);

          return new StreamReceiver(outer,sink);
      }

        public void setTarget (object target) {
        // ignore this call
      }
        public void close () {
        // ignore this call
      }

      private class StreamReceiver : DcmStoreSCP.StorageProvider.RawStore {
        
        private InstanceIndexer.DicomSink sink;
        private int status;

        public StreamReceiver (StorageService outer, InstanceIndexer.DicomSink sink) {
          status = 0x0000; // success
          this.sink = sink;
        }

          /// <summary>
          /// Data arrives in pieces: each non-null piece is written, and the piece flagged last
          /// closes the sink and drops it. Any exception is logged and sets the status to 0x0110,
          /// which getStatus then reports; nothing sets the status back to success.
          /// </summary>
          public void dataAvailable (DcmIO stream, bool last)  {

          try {
            if (stream != null) {
              sink.write(stream);
            }
            if (last) {
              sink.close();
              sink = null;
            }
          } catch (Exception e) {
            var ex = com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e);
            status = 0x0110; // processing failure
            Logger.getLogger(java.lang.Class.FromType(typeof(StorageService))).error(Platform.toString(ex));
          }
        }
          
        public int getStatus() {
          return status;
        }
          
        public String getComment()  {
          return null;
        }

      }//StreamReceiver class

    }//Provider class

  }//StorageService class
}
