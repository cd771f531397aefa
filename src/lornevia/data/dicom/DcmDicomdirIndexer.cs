using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;
using java.lang;
using java.util;
using lornevia.util;

namespace lornevia.data.dicom {
	/// <summary> The DcmDicomdirIndexer class can be used to index a DICOMDIR if a DicomStorage
	/// with the DcmFileStorageProvider will be expand with new elements.
	/// </summary>
	
	[JavaInterfaces("1;lornevia/data/dicom/DcmFileStorageProvider+Indexer;")]
	public partial class DcmDicomdirIndexer:DcmFileStorageProvider.Indexer {
		private Worker worker;
		private System.String path;
		
		/// <summary> Create an Indexer for the given DICOMDIR File.</summary>
		/// <param name="dirFile">the DICOMDIR File.
		/// </param>
		/// <param name="subdir">the directory of the storage. This directory will be
		/// expand with the sopInstanceUID.
		/// </param>
		/// <param name="openTimeout">the timeout for accessing the file, after that time the
		/// content of the DICOMDIR file will be destroyed.
		/// </param>
		public DcmDicomdirIndexer(System.String dirFile, System.String subdir, int openTimeout) {
			worker = new Worker(this, dirFile, openTimeout);
			// A file name with no directory part (or only a leading separator) stores instances
			// under ./subdir.
			int dot = dirFile.LastIndexOf(File.separatorChar);
			if (dot > 0)
				this.path = "" + dirFile.Substring(0, dot) + File.separator + subdir + File.separator;
			else
				this.path = "." + File.separator + subdir + File.separator;
		}
		
		/// <summary> Beware: this method returns only a proposal for the path where to store the instance.
		/// It is possible that this method will not be called by the storage provider.</summary>
		/// <param name="sopClassUID"> the sop class uid of the instance to be stored
		/// </param>
		/// <param name="sopInstanceUID"> the sop instance uid of the instance to be stored
		/// </param>
		/// <param name="sender"> the sender of the message
		/// </param>
		/// <returns> the file for storing the instance
		/// </returns>
		public virtual System.String accept(System.String sopClassUID, System.String sopInstanceUID, System.Object sender) {
			// Proposes "<path>I<sopInstanceUID>"; the storage provider may not use this name.
			return "" + this.path + 'I' + sopInstanceUID;
		}
		
		public virtual void  add(System.String file) {
			// Once the indexer is closed, further files are ignored.
			if (worker != null)
				worker.addIndex(file);
		}
		
		public virtual AsyncResult remove(System.String file, bool deleteFile) {
			// Always returns null; nothing is removed from the index.
			return null;
		}
		
		public virtual void  close() {
			if (worker != null) {
				worker.close();
				// Cleared so that later add and close calls do nothing.
				worker = null;
			}
		}
		
		
		//@Override
		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone() {
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		//@Override
		[JavaFlags(4227073)]
		public override System.String ToString() {
			return ObjectImpl.jloToString(this);
		}
		
		
		[Inner]
		[JavaFlags(34)]
		[JavaInterfaces("1;java/lang/Runnable;")]
		private partial class Worker:Runnable {
			private System.String dirFile;
			private DcmDirWriter writer;
			private long lastWriteTime;
			private long stopTime;
			private readonly int openTimeout;
			private bool stop;
			private ArrayList fileQueue;
			
			public Worker(DcmDicomdirIndexer enclInstance, System.String dirFile, int timeout) {
				this.enclInstance = enclInstance;
				lastWriteTime = 0;
				stopTime = 0;
				// Starts stopped; the first addIndex starts the thread.
				stop = true;
				fileQueue = new ArrayList();
				this.openTimeout = timeout;
				this.dirFile = dirFile;
			}
			
			/// <summary> Add a file to the index queue and start the indexer if necessary.
			/// 
			/// </summary>
			public virtual void  addIndex(System.String file) {
				// The stop flag is read and set without a lock, so concurrent first calls may
				// start more than one thread.
				if (stop) {
					stop = false;
					Thread worker = new Thread(this);
					worker.start();
				}
				lock (fileQueue) {
					fileQueue.add(file);
					// Wakes a worker thread waiting on the queue.
					ObjectImpl.notifyAll(fileQueue);
				}
			}
			
			/// <summary> Stop the indexer: responsible for writing the DICOMDIR.
			/// </summary>
			public virtual void  close() {
				// Records when close was requested for the worker thread.
				stopTime = java.lang.System.currentTimeMillis();
				stop = true;
			}


			//@Override
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone() {
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			//@Override
			[JavaFlags(4227073)]
			public override System.String ToString() {
				return ObjectImpl.jloToString(this);
			}

			private DcmDicomdirIndexer enclInstance;
		}
	}
}
