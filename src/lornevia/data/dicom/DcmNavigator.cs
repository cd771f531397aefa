/*
 * Presents a DICOM data source as a navigator over a data cluster and hands the work to its Relay,
 * which holds the cluster, the source name, the reader and the current DICOM context. Reading goes
 * through a DicomReader: one wraps a DcmReader, and the other wraps a channel reader that can
 * attach the file path as an extra attribute. setContext passes contexts through the relay to the
 * reader and to any open directory reader.
 */
using System;
using System.IO;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using java.io;
using java.lang;

namespace lornevia.data.dicom
{
	/// <summary> DicomNavigator is Active Navigator for DICOM. </summary>
	
	public partial class DcmNavigator:DataSourceNavigator
	{
		/* --- Helper class: Relay ------------------------ */
		
		public partial class Relay:ActiveNavigator.Relay
		{
			
			private static bool useChannelReader = false;
			private static string fileReferenceTag = null;
			private static bool readFirstImage = false;
			
			
			private class RelayContext : Context
			{
				public RelayContext()
				{
				}
			}
			
			public class NodeExpander : ActiveNavigator.Expander
			{
				public NodeExpander(Relay enclosingInstance) : base()
				{
					this.enclosingInstance = enclosingInstance;
					mutex = new System.Object();
				}
				
				/// <summary>
				/// Entities that are not nodes are skipped. The lock belongs to each expander, so
				/// only expansions through the same expander are serialized.
				/// </summary>
				public  virtual void  expand(DataEntity entity, ActiveNavigator source)
				{
					if (!(entity is DataNode))
						return ;
					System.Object locked;
					locked = mutex;
					System.Threading.Monitor.Enter(locked);
					try
					{
						enclosingInstance.expandNode((DataNode) entity);
					}
					finally
					{
						System.Threading.Monitor.Exit(locked);
					}
					return ;
				}
				private readonly System.Object mutex;
				private Relay enclosingInstance;
				
			}
			
			private DicomContext dicomContext;
			
			public readonly DataSetDefinition dsdSeries;
			
			public readonly DataCluster cluster;
			private readonly DataSourceNavigator.ErrorHandler errhan;
			
			public System.String source;
			private DcmDirReader dcmdir;
			public DicomReader reader;
			public Context context;
			
			public virtual void  releaseSource()
			{
				if (dcmdir != null)
				{
					dcmdir.close();
					dcmdir = null;
				}
			}
			
			public virtual void  setDicomContext(DicomContext ctx)
			{
				// The reader is used without a null check, so it must be set before a context is
				// applied; the directory reader is optional.
				reader.setDicomContext(ctx);
				if (dcmdir != null)
				{
					dcmdir.setDicomContext(ctx);
				}
				dicomContext = ctx;
			}
			
			// just load the current record without descending
			private void  loadChildRecord(System.Object child, DataNode node)
			{
				// Reads one directory record as a node and keeps the raw record in aspect slot 1
				// for the current context. It then returns to the parent so the directory reader
				// is in place for the next child.
				dcmdir.moveToChild(child);
				DataNode chr = (DataNode) dcmdir.readRecord(null);
                chr.aspects(context).set(1, dcmdir.record());
				// When a record has Referenced SOP Instance UID in File (0004,1511) but no SOP
				// Instance UID (0008,0018), the first is copied into the second so the node has an
				// instance UID.
				if (chr.contains(0x00041511) && !chr.contains(0x00080018))
				{
                    chr.add(0x00080018, chr.get(0x00041511));
				}
				cluster.add(chr, node);
				dcmdir.moveToParent();
			}
			
			private bool IsUrl(System.String path)
			{
				return path.Length > 7 && (System.String.Compare(path.Substring(0, (5) - (0)), "http:", System.StringComparison.CurrentCultureIgnoreCase) == 0 || System.String.Compare(path.Substring(0, (6) - (0)), "https:", System.StringComparison.CurrentCultureIgnoreCase) == 0);
			}
			
			private void  error(java.lang.Exception e)
			{
				// With no handler, or when the handler declines, the error is rethrown as an
				// IOException that carries only the message.
				if (errhan == null || !errhan.handle(e))
					throw new java.io.IOException(e.getMessage());
			}
		}
		
		private new Relay relay()
		{
			return (Relay) base.relay;
		}
		
		/* --- DataSourceNavigator-specific methods --------------- */
		
		
		
		
		
		
		public override void  readTo(DataCluster destination)
		{
			relay().readTo(this, destination);
		}
		
		
		
		public override void  read()
		{
			relay().readTo(this, cluster());
		}
		public override DataCluster cluster()
		{
			return relay().cluster;
		}
		public override System.String source()
		{
			return relay().source;
		}
		
		
		
		public virtual bool affinal(DataNode node)
		{
			// A node belongs to this navigator when it holds the relay's context.
			return node.contains(relay().context);
		}
		
		public DcmNavigator(DataCluster cluster, DataSourceNavigator.ErrorHandler errhan, System.String[] dsn):base(cluster.getRoot(), new Relay(cluster, errhan, dsn))
		{
		}
		
		public override System.Object MemberwiseClone()
		{
			return new DcmNavigator(this);
		}
		
		/* --- DataNavigator specializations ---------------------- */
		
		public class DicomReaderDcm : DcmNavigator.DicomReader
		{
			
			private DcmReader reader;
			/// <summary>
			/// This is resolved once, when the class is first used, so the dicom infoset must
			/// already be loaded by then or the field stays null.
			/// </summary>
			private static Infoset infoset = lornevia.core.ContextBroker.infospace().getInfosetByPrefix("dicom");
			
			private static bool loadMetaAttributes = false;
			
			public DicomReaderDcm()
			{
				reader = new DcmReader();
				if (loadMetaAttributes)
				{
					reader.setTags(new int[]{0, 0x00020000});
				}
			}
			
			public virtual void  setDicomContext(DicomContext ctx)
			{
				reader.setDicomContext(ctx);
			}
			
			public virtual void  read(DataTransformer cluster, System.String file)
			{
				reader.read(cluster, file);
			}
			
			public virtual void  setFileReferenceTag(int tag)
			{
				if (loadMetaAttributes)
				{
					// Each call replaces the whole tag list, so the earlier entries are repeated
					// here.
					reader.setTags(new int[]{0, 0x00020000, tag});
				}
				else
				{
					reader.setTags(new int[]{0, tag});
				}
			}
		}
		
		
		public class DicomReaderChannel : DcmNavigator.DicomReader
		{
			
			private static bool loadUnknownAttributes = false;
			private static bool loadMetaAttributes = false;
			private static Infoset infoset = lornevia.core.ContextBroker.infospace().getInfosetByPrefix("dicom");
			
			public DicomReaderChannel()
			{
				reader = new lornevia.data.dicom.codec.DcmChannelReader();
				reader.setPassAll(loadUnknownAttributes);
				reader.setSkipMetaInfo(!loadMetaAttributes);
			}
			
			
			public virtual void  setDicomContext(DicomContext ctx)
			{
			}
			
			public virtual void  read(DataTransformer cluster, System.String file)
			{
				try
				{
					// dad is only set by setFileReferenceTag; without it the file is read with no
					// extra attribute.
					if (dad != null)
					{
						DataAttribute fileRef = infoset.createDataAttribute(dad, 0x100);
						fileRef.set(file);
						reader.read(cluster, new lornevia.data.dicom.channels.DcmInputNativeFileChannel(file), null, new DataAttribute[]{fileRef});
					}
					else
					{
						// no file reference, read as usual
						reader.read(cluster, file);
					}
				}
				catch (java.io.IOException e)
				{
					// I/O failures come out as an unchecked IllegalStateException carrying the
					// exception text.
					throw new java.lang.IllegalStateException(e.ToString());
				}
			}
			
			public virtual void  setFileReferenceTag(int tag)
			{
				dad = infoset.getAttributeDefinition(tag);
				// An unknown tag throws here after dad has already been cleared, so later reads
				// fall back to the plain path.
				if (dad == null)
					throw new java.lang.IllegalStateException();
			}
			
			private lornevia.data.dicom.codec.DcmChannelReader reader;
			private AttributeDefinition dad;
		}
		
		public interface DicomReader
		{
			void  read(DataTransformer cluster, System.String file);
			void  setFileReferenceTag(int tag);
			void  setDicomContext(DicomContext ctx);
		}
		
		
		protected DcmNavigator(DataNavigator other):base(other)
		{
		}
		
		public override void  releaseSource()
		{
			relay().releaseSource();
		}
		
		public override void  setContext(System.Object ctx)
		{
			// A string names a context and is resolved first; values of any other type are
			// ignored.
			if (ctx is System.String)
				ctx = DicomContext.getContext((System.String) ctx);
			if (ctx is DicomContext)
				relay().setDicomContext((DicomContext) ctx);
		}
	}
}
