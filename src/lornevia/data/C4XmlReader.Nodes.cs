using System;
using lornevia.xml;
using lornevia.util;
using lornevia.data.model;
using lornevia.data.dicom;

namespace lornevia.data
{
	public partial class C4XmlReader
	{
		/// <summary>
		/// Attribute names are "T" (text) or "R" (reference) followed by the tag as eight hex
		/// digits, e.g. "T00200010"; any other name gives 0 and is skipped.
		/// </summary>
		public virtual int translateTag(System.String node, System.String name)
		{
			if (name.Length != 9 || (name[0] != 'T' && name[0] != 'R'))
			{
				return 0;
			}
			try
			{
				return (int) System.Convert.ToUInt32(name.Substring(1), 16);
			}
			catch (System.FormatException)
			{
				return 0;
			}
		}

		private partial class Parser
		{
			/// <summary>
			/// Adds the data set of an element, with the attributes of its ancestors, to the
			/// cluster and links the bulk data of the node it became. A frame waits for its image,
			/// which adds one data set per frame. Ancestors count as added with it, since their
			/// attributes went in with its data set.
			/// </summary>
			private void add(C4XmlReader.Parser.Element element)
			{
				element.done = true;
				if (element.parent is ImageElement)
				{
					((ImageElement) element.parent).addFrame(element);
					return;
				}
				System.Collections.ArrayList frames = element is ImageElement ? ((ImageElement) element).getFrames() : null;
				RejectDetector detector = new RejectDetector(this);
				try
				{
					for (int i = 0; i < (frames == null ? 1 : frames.Count); i++)
					{
						cluster.beginDataset(getSopClass(element));
						for (Element e = element; e != null; e = e.parent)
						{
							addAttributes(e);
						}
						if (frames != null)
						{
							addAttributes((Element) frames[i]);
						}
						cluster.endDataset();
					}
				}
				finally
				{
					detector.detach();
				}
				for (Element e = element.parent; e != null; e = e.parent)
				{
					e.done = true;
				}
				if (!detector.rejected)
				{
					DataNode node = cluster.getRoot().traverse(matcher, element) as DataNode;
					if (node != null)
					{
						owner.resolve(cluster, node);
					}
				}
			}

			private void addAttributes(Element element)
			{
				foreach (System.Collections.DictionaryEntry entry in element.map)
				{
					addAttributeToCluster((int) entry.Key, entry.Value);
				}
			}
		}

		public partial class Resolver
		{
			/// <summary>
			/// Adds the value a reference attribute stands for to the data set being read: an
			/// embedded DICOM sequence is decoded into it, a raw file region becomes a mapped bulk,
			/// and any other reference a bulk read when it is first needed.
			/// </summary>
			public virtual void addReference(DataCluster cluster, int tag, DataReference @ref)
			{
				if (@ref.getScheme() == DataReference.Scheme.MEM)
				{
					System.String data = @ref.getParameterValue(DataReference.Parameter.DATA);
					if (data != null)
					{
						DcmIO io = new DcmIO(new java.io.ByteArrayInputStream(Base64Codec.decode(data)), 0);
						try
						{
							new DcmReader().readDataSet(new Inline(cluster), io, "1.2.840.10008.1.2.1");
						}
						finally
						{
							io.close();
						}
					}
				}
				else if (@ref.getType() == DataReference.Type.APPLICATION_RAW)
				{
					cluster.addAttribute(tag, new SharedMemoryBulk(@ref.getFilePath(), @ref.getTransferSyntax(), @ref.getOffset(), @ref.getLength()));
				}
				else
				{
					cluster.addAttribute(tag, newDeferredBulk(@ref, cluster));
				}
			}

			/// <summary>
			/// Links bulk data the node references directly as a raw region of a file (a data
			/// reference of type application/octet-stream with its offset, length and transfer
			/// syntax); false when it has none.
			/// </summary>
			public virtual bool resolveNakedBulk(DataCluster cluster, DataNode node)
			{
				System.String uri = node.getStringAt(Dicom.referencedDataUri, 0, null);
				if (uri == null)
				{
					return false;
				}
				DataReference reference = DataReference.parse(uri);
				if (reference.getType() != DataReference.Type.APPLICATION_RAW)
				{
					return false;
				}
				setBulk(node, new SharedMemoryBulk(reference.getFilePath(), reference.getTransferSyntax(), reference.getOffset(), reference.getLength()));
				return true;
			}

			public partial class SharedMemoryBulk
			{
				/// <summary>
				/// Maps the region read-only on the first call; each call must be paired with
				/// releaseAddress, and the last release unmaps it.
				/// </summary>
				public virtual long obtainAddress()
				{
					lock (mutex)
					{
						if (mapping == null)
						{
							try
							{
								channel = Platform.Nio.Channels.getChannel(new java.io.RandomAccessFile(file, "r"));
								mapping = channel.map(java.nio.channels.FileChannel.MapMode.READ_ONLY, position, size);
							}
							catch (java.io.IOException e)
							{
								Logger.getLogger(java.lang.Class.FromType(GetType())).error(e.ToString());
								throw new java.lang.IllegalStateException();
							}
						}
						refcnt++;
						return Platform.Nio.address(mapping);
					}
				}

				public virtual void releaseAddress()
				{
					lock (mutex)
					{
						if (mapping == null)
						{
							throw new java.lang.IllegalStateException();
						}
						if (--refcnt > 0)
						{
							return;
						}
						Platform.Nio.dispose(mapping);
						mapping = null;
						channel.close();
						channel = null;
					}
				}
			}

			/// <summary>
			/// Passes the attributes and sequences of a decoded data set on to the data set being
			/// read, without starting a data set of its own.
			/// </summary>
			private class Inline : DataTransformer
			{
				private readonly DataCluster cluster;

				public Inline(DataCluster cluster)
				{
					this.cluster = cluster;
				}

				public virtual void beginDataset(System.String type)
				{
				}

				public virtual void endDataset()
				{
				}

				public virtual bool beginSequence(int tag)
				{
					return cluster.beginSequence(tag);
				}

				public virtual void endSequence()
				{
					cluster.endSequence();
				}

				public virtual void addAttribute(int tag, System.Object value)
				{
					cluster.addAttribute(tag, value);
				}

				public virtual void reset()
				{
				}

				public virtual void beginUpdate()
				{
				}

				public virtual void endUpdate()
				{
				}
			}
		}
	}
}
