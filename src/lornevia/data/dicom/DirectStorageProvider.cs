/*
 * Receives DICOM instances from a store SCP directly into toolkit rasters instead of ordinary bulk
 * data. For each incoming instance, getStorage creates a DirectStorage cluster. When the SCP asks
 * for a frame's pixel data, getBulk makes a RasterBulk that writes the received bytes straight
 * into memory mapped from an exported raster. When the dataset ends, a posted SinkTransfer moves
 * the image node into the DataCluster given by setTarget and then calls the listener set by
 * setInstanceListener. Errors met while building bulks or ending the dataset are kept on the
 * DirectStorage and reported through getStatus and getComment.
 */
using System;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;
using java.lang;

namespace lornevia.data.dicom
{
	
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/dicom/DcmStoreSCP+StorageProvider;")]
		public class DirectStorageProvider : DcmStoreSCP.StorageProvider
	{
				/// <summary>
				/// The factory supplies the toolkit connection for every raster, and it is the only
				/// source context that RasterBulk.required accepts.
				/// </summary>
				public DirectStorageProvider(lornevia.core.ContextAspectFactory factory) : base()
		{
			this.factory = factory;
		}
				
				/// <summary>
				/// Resolves the context name through ContextBroker; the bound object must be a
				/// ContextAspectFactory or the cast throws.
				/// </summary>
				public DirectStorageProvider(string context) : this((lornevia.core.ContextAspectFactory) lornevia.core.ContextBroker.bindToObject(context))
		{
		}
				
				/// <summary>
				/// Uses the context bound under "#ImagingContext".
				/// </summary>
				public DirectStorageProvider() : this("#ImagingContext")
		{
		}
				
				/// <summary>
				/// The listener's completed is called with null after an instance has been handed
				/// to the destination.
				/// </summary>
				public virtual void  setInstanceListener(lornevia.util.AsyncResult.Listener l)
		{
			this.instListener = l;
		}
				
				/// <summary>
				/// Each call yields a fresh DirectStorage for one instance; the UIDs, transfer
				/// syntax and sender are not used here.
				/// </summary>
				public virtual object getStorage(string sopClassUID, string sopInstanceUID, string ts, System.Object sender)
		{
			return new DirectStorageProvider.DirectStorage(this);
		}
				
				/// <summary>
				/// The destination must be a DataCluster or the cast throws; finished image nodes
				/// are passed to it through adoptDataNode.
				/// </summary>
				public virtual void  setTarget(System.Object destination)
		{
			this.destination = (lornevia.data.DataCluster) destination;
		}
				
				public virtual void  close()
		{
		}
				
				/// <summary>
				/// Shared by every DirectStorage of this provider and read only in transferToSink,
				/// so it has to be set before an instance completes.
				/// </summary>
				private lornevia.data.DataCluster destination;
				
				private lornevia.util.AsyncResult.Listener instListener;
				
				/// <summary>
				/// Timeout passed to the connection's wait while a raster export is pending.
				/// </summary>
				private static readonly int FAILSAFE = 30000;
				private readonly lornevia.core.ContextAspectFactory factory;
		
		/// <summary>
		/// One received instance: a DataCluster that the SCP fills, which also reports the store
		/// status and comment and serves as bulk provider for its pixel data.
		/// </summary>
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/data/dicom/DcmStoreSCP+StorageProvider+DataStore;lornevia/data/dicom/DicomContext+BulkProvider;")]
		[com.ms.vjsharp.cor.JavaFlags(33)]
		public class DirectStorage : lornevia.data.DataCluster, DcmStoreSCP.StorageProvider.DataStore, DicomContext.BulkProvider
		{
			/// <summary>
			/// Pixel data of one frame held in a toolkit raster: written through
			/// beginWrite/endWrite into a write-once export mapping, later read through a read-only
			/// mapping, and attached to a host data set by required().
			/// </summary>
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaInterfaces("3;lornevia/data/dicom/DicomContext+BulkProvider+ActiveBulk;lornevia/data/MemoryBulk+Supplier;lornevia/data/BulkMapping;")]
			[com.ms.vjsharp.cor.JavaFlags(34)]
			private class RasterBulk : DicomContext.BulkProvider.ActiveBulk, lornevia.data.MemoryBulk.Supplier, lornevia.data.BulkMapping
			{
								public RasterBulk(DirectStorage owner) : base()
				{
					this.owner = owner;
					this.target = null;
					this.mappedAddress = 0L;
					this.written = 0;
					// The first export is write-once so the SCP can fill it; getTarget switches to
					// ReadOnly for every later mapping.
					this.mode = lornevia.toolkit.imaging.Memory.Access.WriteOnce;
					this.mutex = new System.Object();
					this.@lock = false;
					this.refCount = 0;
				}
				
				/// <summary>
				/// Creates the raster on the storage's toolkit connection and gives it the position
				/// and pixel size that ImageCalculator derives from the frame node; syntax and size
				/// are kept for the export in getTarget.
				/// </summary>
				public virtual void  init(string syntax, int size, lornevia.data.model.DataNode frame)
				{
					this.input = lornevia.toolkit.imaging.Raster.newInstance(this.owner.connection());
					this.syntax = syntax;
					this.size = size;
					this.frame = frame;
					lornevia.imaging.ImageCalculator calc = new lornevia.imaging.ImageCalculator(frame);
					lornevia.toolkit.utility.Vector[] _xyz = calc.xyzposition();
					this.input.setFrame(_xyz[0], _xyz[1], _xyz[2]);
					lornevia.toolkit.imaging.CrossReference.setRasterPixelSize(this.input, calc.pixelsize());
					calc.dispose();
				}
				
				/// <summary>
				/// Sets the write lock so release() cannot drop the mapping mid-transfer, then
				/// returns where the next chunk goes: mapped base plus bytes written so far, e.g.
				/// base+4096 after one 4096-byte chunk.
				/// </summary>
				public virtual long beginWrite(int len)
				{
					this.@lock = true;
					return this.address() + this.written;
				}
				
				/// <summary>
				/// After the last chunk the lock is cleared and the write mapping disposed, so the
				/// next mapping request exports the raster again, read-only.
				/// </summary>
				public virtual bool endWrite(int len, bool last)
				{
					this.written += len;
					if (last)
					{
						this.@lock = false;
						this.release();
					}
					return true;
				}
				
				/// <summary>
				/// Exports and maps the raster lazily under the mutex; a positive size sets the
				/// total byte count, while zero or less leaves the options as the marshaller made
				/// them.
				/// </summary>
				private lornevia.toolkit.Mapping getTarget()
				{
					lock (this.mutex)
					{
						if (this.target == null)
						{
							lornevia.toolkit.imaging.RasterOptions exportOptions = new lornevia.imaging.ImageMarshaller(this.input, frame).options(this.syntax).replaceMultiLoadMode(true);
							if (this.size > 0)
								exportOptions.replaceTotalBytes(this.size);
							lornevia.util.AsyncResult r = this.input.export(null, exportOptions, this.mode);
                            // Blocks up to FAILSAFE for the export, since the reply is read from
                            // the result right after.
                            input.connection.wait(r, DirectStorageProvider.FAILSAFE, false);
							lornevia.toolkit.imaging.Raster.ExportReply reply = (lornevia.toolkit.imaging.Raster.ExportReply) r.state();
							this.target = reply.createMapping();
							this.mode = lornevia.toolkit.imaging.Memory.Access.ReadOnly;
						}
						return this.target;
					}
				}
				
				/// <summary>
				/// The cached address is 0 while nothing is mapped, so the first call triggers
				/// getTarget.
				/// </summary>
				private long address()
				{
					lock (this.mutex)
					{
						if (this.mappedAddress == 0L)
							this.mappedAddress = this.getTarget().address();
						return this.mappedAddress;
					}
				}
				
				/// <summary>
				/// Does nothing while a write is in progress or nothing is mapped; otherwise
				/// disposes the mapping and clears the cached address so a later access exports
				/// again.
				/// </summary>
				private void  release()
				{
					if (this.@lock)
						return ;
					lock (this.mutex)
					{
						if (this.target == null)
							return ;
						this.target.dispose();
						this.target = null;
						this.mappedAddress = 0L;
					}
				}
				
				public virtual string getTransferSyntax()
				{
					return this.syntax;
				}
				
				/// <summary>
				/// Rejects a source from any other context; otherwise binds the host to the
				/// factory, fetches its raster aspect and gives it this raster as input.
				/// </summary>
				public virtual bool required(lornevia.data.MemoryBulk source, lornevia.data.model.DataSet host, lornevia.data.model.DataSet options)
				{
					if (!source.context().Equals(this.owner.provider.factory))
					{
						throw new java.lang.UnsupportedOperationException("transfer between contexts unsupported");
					}
					this.owner.provider.factory.bind(host);
					lornevia.toolkit.imaging.Raster raster = (lornevia.toolkit.imaging.Raster) host.getAspect(this.owner.provider.factory, 1074598148);
					raster.setInput(input);
					return false;
				}
				
				public virtual void  failure(lornevia.data.MemoryBulk source, lornevia.data.model.DataSet host)
				{
				}
				
				public virtual void  disposed(lornevia.data.MemoryBulk source, lornevia.data.model.DataSet host)
				{
				}
				
				/// <summary>
				/// A read-only mapping: readable, never writable.
				/// </summary>
				public virtual bool canRead()
				{
					return true;
				}
				
				public virtual bool canWrite()
				{
					return false;
				}
				
				/// <summary>
				/// Filename, offset and length each come from the current mapping, which is
				/// exported first if none is held.
				/// </summary>
				public virtual string getFileName()
				{
					return this.getTarget().filename();
				}
				
				public virtual int getOffset()
				{
					return this.getTarget().offset();
				}
				
				public virtual int getLength()
				{
					return this.getTarget().length();
				}
				
				/// <summary>
				/// Counts address users; the mapping is kept until the matching releaseAddress
				/// calls bring the count back to zero.
				/// </summary>
				public virtual long obtainAddress()
				{
					this.refCount++;
					return this.address();
				}
				
				public virtual void  releaseAddress()
				{
					// Release happens only when the last user lets go, e.g. two obtainAddress
					// calls need two releaseAddress calls.
					if ((this.refCount += -1) == 0)
						this.release();
				}
				
				private lornevia.toolkit.imaging.Raster input;
				
				private string syntax;
				
				private int size;
				
				private lornevia.toolkit.Mapping target;
				
				private long mappedAddress;
				
				private int written;
				
				private lornevia.toolkit.imaging.Memory.Access mode;
				
				private lornevia.data.model.DataNode frame;
				
				private readonly System.Object mutex;
				
				private bool @lock;
				
				private int refCount;
				
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				[com.ms.vjsharp.cor.JavaFlags(32770)]
				private DirectStorageProvider.DirectStorage owner;
			}
			
			/// <summary>
			/// Posted by endDataset so that the handover to the destination runs on the postmaster.
			/// </summary>
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
			[com.ms.vjsharp.cor.JavaFlags(32)]
			public class SinkTransfer : java.lang.Runnable
			{
								
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				[com.ms.vjsharp.cor.JavaFlags(32770)]
				private DirectStorageProvider.DirectStorage owner;

				public virtual void  run()
				{
					this.owner.transferToSink();
				}
								
				public SinkTransfer(DirectStorageProvider.DirectStorage owner) : base()
				{
					this.owner = owner;
				}
			}
			
			/// <summary>
			/// Number of frames, at least 1, taken from the image on the first getBulk.
			/// </summary>
			private int frameCount;
			
			/// <summary>
			/// Lets endDataset post the transfer only once.
			/// </summary>
			private bool dataSetDone;
			
			/// <summary>
			/// Leaf image node found by getLeaf, cached after the first lookup.
			/// </summary>
			private lornevia.data.model.DataNode image;
			
			/// <summary>
			/// Indexed by frame number minus one; slots of frames never requested stay null.
			/// </summary>
			private DirectStorageProvider.DirectStorage.RasterBulk[] bulks;
			
			/// <summary>
			/// Last error from building a bulk or ending the dataset; while set, the status reports
			/// failure.
			/// </summary>
			private java.lang.RuntimeException exception;
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DirectStorageProvider provider;
					public DirectStorage(DirectStorageProvider provider) : base()
			{
				this.provider = provider;
				this.frameCount = 1;
				this.dataSetDone = false;
			}
						
			/// <summary>
			/// Offers itself, so getBulk below serves this instance's pixel data.
			/// </summary>
			public virtual DicomContext.BulkProvider getBulkProvider()
			{
				return this;
			}
			
			/// <summary>
			/// Each frame (numbered from 1) is received straight into a toolkit raster of the
			/// image; a failure is kept for the store status and the frame is skipped.
			/// </summary>
			public virtual DicomContext.BulkProvider.ActiveBulk getBulk(int frame, int frameSize, string transferSyntax)
			{
				try
				{
					lornevia.data.model.DataNode leaf = this.getLeaf();
					if (this.bulks == null)
					{
						// Number of Frames (0028,0008) sizes the array on the first frame: absent
						// gives the default 1, 0 is raised to 1, and 3 gives slots for frames 1 to
						// 3.
						this.frameCount = java.lang.Math.max(1, leaf.getIntAt(0x00280008, 0, 1));
						this.bulks = new DirectStorageProvider.DirectStorage.RasterBulk[this.frameCount];
					}
					DirectStorageProvider.DirectStorage.RasterBulk bulk = new DirectStorageProvider.DirectStorage.RasterBulk(this);
					bulk.init(transferSyntax, frameSize, leaf);
					// A frame number outside 1..frameCount still gets a bulk to write into, but it
					// is not stored in the array.
					if (frame >= 1 && frame <= this.bulks.Length)
						this.bulks[frame - 1] = bulk;
					return bulk;
				}
				catch (java.lang.RuntimeException e)
				{
					// Returning null skips the frame; the error shows up in getStatus and
					// getComment.
					this.exception = e;
					return null;
				}
			}
			
			/// <summary>
			/// Once the instance is complete, the image is handed to the destination on the
			/// postmaster's thread.
			/// </summary>
			public override void  endDataset()
			{
				try
				{
					// An error from the base class is stored instead of thrown, so the image is
					// still handed on.
					base.endDataset();
				}
				catch (java.lang.RuntimeException e)
				{
					this.exception = e;
				}
				if (!this.dataSetDone)
				{
					this.dataSetDone = true;
					((lornevia.util.Postable) lornevia.core.ContextBroker.bindToObject("#Postmaster")).post(new DirectStorageProvider.DirectStorage.SinkTransfer(this));
				}
			}
						
			/// <summary>
			/// Descends from the root through single-child nodes, e.g. root, study, series,
			/// instance each with one child, and stops at the first node with zero or several
			/// children.
			/// </summary>
			private lornevia.data.model.DataNode getLeaf()
			{
				if (this.image == null)
				{
					this.image = this.getRoot();
					while (this.image.children().size() == 1)
					{
						this.image = (lornevia.data.model.DataNode) this.image.children().get(0);
					}
				}
				return this.image;
			}
						
			/// <summary>
			/// Adopts the leaf into the destination, then signals the listener; runs once per
			/// instance via SinkTransfer.
			/// </summary>
			private void  transferToSink()
			{
				if (this.getLeaf() != null)
				{
					this.provider.destination.adoptDataNode(this.image);
				}
				if (this.provider.instListener != null)
				{
					this.provider.instListener.completed(null);
				}
			}
						
			/// <summary>
			/// Any recorded exception gives the same fixed failure status, whatever its kind;
			/// otherwise the status is 0.
			/// </summary>
			public virtual int getStatus()
			{
				int status;
				if (this.exception != null)
				{
					status = 0xC001;
				}
				else
				{
					status = 0;
				}
				return status;
			}
						
			/// <summary>
			/// No element-level detail is reported.
			/// </summary>
			public virtual int[] getOffendingElements()
			{
				return null;
			}
						
			/// <summary>
			/// The stored exception's message, or null when nothing failed.
			/// </summary>
			public virtual string getComment()
			{
				string comment;
				if (this.exception == null)
				{
					comment = null;
				}
				else
				{
					comment = this.exception.getMessage();
				}
				return comment;
			}
						
			/// <summary>
			/// Toolkit connection registered under "#Toolkit" in the provider's factory; each
			/// RasterBulk creates its raster on it.
			/// </summary>
			private lornevia.toolkit.imaging.ImagingConnection connection()
			{
				return (lornevia.toolkit.imaging.ImagingConnection) this.provider.factory.get("#Toolkit");
			}
		}
	}
}
