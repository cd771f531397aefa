/*
 * Requests a DICOM move of the record that a navigator points at, from one application entity to
 * another. The transfer method gathers key values from the record and each of its ancestors into a
 * query/retrieve client. It issues the move only when at least one key was set, then waits for the
 * outcome through a caller-supplied handler. Finally it logs success or the handler's error text.
 * The logger is created on first use and shared by later calls.
 */
namespace lornevia.application.ui.dicomcontrols {
    using lornevia.application.core.interfaces;
    using lornevia.application.core.utilities;
    using lornevia.data;
    using lornevia.data.dicom;
    using lornevia.data.model;
    using lornevia.util;
    using System;
    using System.ComponentModel;
    
    
    public class DbsAeExporter {
        
        /// <summary>
        /// Created lazily by getLogger; transfer reads it only through that method.
        /// </summary>
        private static lornevia.application.core.interfaces.Logger logger;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public interface DcmResultHandler {
        
            void waitResult(AsyncResult result);
        
            bool validateOperation(AsyncResult op);
        
            String getTransferError();
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public interface ProgressLogger : AsyncResult.Listener {
    
            void completed(AsyncResult result);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void transfer(DicomContext dcmCtxt, DataSourceNavigator nav, String sourceAE, String destAE, DcmResultHandler handler, DbsAeExporter.ProgressLogger progressLogger) {
        
            if (dcmCtxt != null) {
                DcmQueryRetrieveSCU node = new DcmQueryRetrieveSCU(dcmCtxt);
                node.setRemoteAE(sourceAE);
                DcmSchema keySchema = DicomContext.getDicomSchema();
                DataNode cursor = ((DataNode)nav.dataEntity());
                
                bool found = false;
                while (cursor != null) {
                    int[] keys = keySchema.getKeys(cursor.definition());
                    for (int i = 0; keys != null && i < keys.Length; ++i) {
                        if (!cursor.contains(keys[i])) {
                            continue;
                        }
                        DataAttribute value = cursor.get(keys[i]);
                        if (value.isDBNull() || value.size() < 1) {
                            // Required non-empty key
                            if (!found && i == keys.Length - 1) {
                                getLogger().error(new java.lang.StringBuffer().append("Primary key (0x").append(java.lang.Integer.toHexString(keys[i])).append(") is missing from source").ToString());
                            }
                            continue;
                        }

                        found = true;
                        node.setKey(keys[i], value);
                    }
                    // Moving to the parent adds the keys of enclosing levels; the walk ends once a
                    // node has no parent.
                    cursor = cursor.getParent();
                }

                // When no usable key is found, no move is requested.
                if (!found) {
                    getLogger().error("No key found on source record, transfer not requested");
                    node.abort();
                    return;
                }
                
                try {  
                    // The progress logger is handed to the move so it can receive callbacks for
                    // this request.
                    DcmOperationResult moveOp = node.move(destAE, progressLogger);
                    // The result is awaited through the handler, then the association is released.
                    handler.waitResult(moveOp);
                    node.release();

                    if (handler.validateOperation(moveOp)) {
                        getLogger().debug("Transfer completed");
                    } else {
                        getLogger().error(new java.lang.StringBuffer().append("DICOM Transfer Error: ").append(handler.getTransferError()).ToString());
                    }

                } finally {
                    // Abort runs whether the move succeeds, fails or throws, including after a
                    // release.
                    node.abort();                
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private static lornevia.application.core.interfaces.Logger getLogger() {
        
            if (DbsAeExporter.logger == null) {
                logger = Log.getLogger(java.lang.Class.FromType(typeof(lornevia.application.ui.dicomcontrols.DbsAeExporter)).ToString());
            }
            return lornevia.application.ui.dicomcontrols.DbsAeExporter.logger;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private DbsAeExporter() {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
