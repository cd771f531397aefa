using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;
using java.util.concurrent;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom.channels;
using lornevia.data.model;
using lornevia.net.http;
using lornevia.toolkit;
using lornevia.util;
namespace lornevia.application.data
{
	/// <summary>The platform service which provides access to an LorneVia XML writer with custom
	/// functionality for a C4 workstation.
	/// <p>A new writer is resolved using the component offsetVector and tags member attributes
	/// as parameters. Applications must call setOffsetVector and setTags in turn, to modify
	/// the generated output.</p>
	/// <p>A singleton instance of this class may be used throughout an application, using
	/// <code>Context.bindToObject('@Application.C4XmlContext')</code>.</p>
	/// </summary>
	public partial class C4XmlContext
	{
		/// <returns>An array with the writer metadata element tags.</returns>
		public virtual int[] getTags()
		{
			// A null array, at first use or after setTags(null), is replaced by the default tag
			// list.
			if (tags == null)
			{
				tags = new int[]{528432, 528446, 524321, 2621521, 2621488, 524296, 2625617, 2625616, 2101313, 2625618, 2625619, 2625620};
			}
			return tags;
		}
		
		/// <summary>Sets the writer metadata element tag attributes.</summary>
		/// <param name="tags">An array of DICOM element tags.</param>
		public virtual void setTags(int[] tags)
		{
			// Drops the cached writer so the next getWriter appends the new tags.
			writer = null;
			this.tags = tags;
		}
		
		/// <returns>The component within this service, of type C4XmlWriter</returns>
		public virtual C4XmlWriter getWriter()
		{
			if (writer == null)
			{
				writer = new C4XmlWriter();
				// Every writer built here is lossless, and the tags are appended in array order.
				writer.setLossless(true);
				int[] t = getTags();
				for (int i = 0; i < t.Length; i++)
				{
					writer.append(t[i]);
				}
			}
			return writer;
		}
		
		/// <summary>Sets the component within this service, of type C4XmlWriter</summary>
		public virtual void setWriter(C4XmlWriter writer)
		{
			this.writer = writer;
		}
		
		/// <summary>
		/// Reads the preference once for the whole process. Index 0 means it has not been read yet,
		/// and index 1 holds the cached value.
		/// </summary>
		private bool progressive()
		{
			if (_progressive[0])
			{
				// Checked a second time under the lock, so only one thread reads the preference.
				lock (_progressive)
				{
					if (_progressive[0])
					{
						_progressive[0] = false;
						_progressive[1] = Preference.getBoolean(ObjectImpl.getClass(this), "C4XmlContext.progressive", false);
					}
				}
			}
			return _progressive[1];
		}
		
		/// <returns>A pool of HTTP connections created according to preference settings.</returns>
		/// <exception cref="IOException">When a new pool cannot be created due to preferences</exception>
		private ServicePointCache cache()
		{
			// Double-checked creation, so each context makes only one pool.
			if (_cache[0] == null)
			{
				lock (_cache)
				{
					if (_cache[0] == null)
					{
						_cache[0] = new ServicePointCache(null);
						// The pool limit comes from preferences and defaults to 4.
						_cache[0].limit(Preference.getInt(ObjectImpl.getClass(this), "C4XmlContext.cache.limit", 4));
					}
				}
			}
			return _cache[0];
		}
		
		/// <summary>Sets the bulk data resolver.
		/// <p>Setting a custom bulk data resolver is optional and overrides the default resolver
		/// set during lazy creation. Call <code>setResolver</code> explicity only if the default
		/// resolver does not meet specific construction requirements.</p>
		/// </summary>
		/// <param name="resolver">The Resolver for <code>DataBulk</code> objects.</param>
		public virtual C4XmlReader.Resolver setResolver(C4XmlReader.Resolver resolver)
		{
			this.resolver = resolver;
			return resolver;
		}
		
		/// <summary>Sets the DataCluster properties to reflect the CDM metadata and relational properties.
		/// <p>Each data element is deposited into the cluster, and data relationships are declared
		/// in the cluster metadata object.</p><p>The parse function does not resolve any references.
		/// Normally, reference cluster indexes set during the xml load prsocess are
		/// only used for relational functions. Call <code>load()</code> to resolve the
		/// associated bulk data.</p>
		/// </summary>
		/// <param name="cluster">The DataCluster to set as a result of the operation.</param>
		/// <param name="xml">The C4Xml document.</param>
		/// <exception cref="IOException">If an I/O exception occurs.</exception>
		/// <exception cref="IllegalArgumentException">If input is not well-formed.</exception>
		public virtual void  parse(DataCluster cluster, System.String xml)
		{
			if (xml != null)
			{
				parse(cluster, new StringReader(xml));
			}
		}
		
		/// <summary>Sets the DataCluster properties to reflect the CDM metadata and relational properties.
		/// <p>Each data element is deposited into the cluster, and data relationships are declared
		/// in the cluster metadata object.</p><p>The parse function does not resolve any references.
		/// Normally, reference cluster indexes set during the xml load prsocess are
		/// only used for relational functions. Call <code>load()</code> to resolve the
		/// associated bulk data.</p>
		/// </summary>
		/// <param name="cluster">The DataCluster to set as a result of the operation.</param>
		/// <param name="xml">The C4Xml document in a form of StringReader.</param>
		/// <exception cref="IOException">If an I/O exception occurs.</exception>
		/// <exception cref="IllegalArgumentException">If input is not well-formed.</exception>
		public virtual void  parse(DataCluster cluster, StringReader xml)
		{
			if (xml == null)
			{
				return ;
			}
			// Unlike CdmContext.parse, this reader is given the resolver.
			C4XmlReader reader = new C4XmlReader(getResolver());
			reader.read(cluster, xml);
		}
		
		/// <summary>Processes XML input in C4 representation and adds the data to the specified cluster.
		/// Deferred  load data elements are resolved using the <code>DataLoad</code> realizer.
		/// </summary>
		/// <param name="cluster">The DataCluster to set as a result of the operation.</param>
		/// <param name="xml">The C4Xml document.</param>
		/// <exception cref="IOException">If an I/O exception occurs.</exception>
		/// <exception cref="IllegalArgumentException">If input is not well-formed.</exception>
		public virtual void  load(DataCluster cluster, System.String xml)
		{
			if (xml != null)
			{
				load(cluster, new StringReader(xml));
			}
		}
		
		/// <summary>Processes XML input in C4 representation and adds the data to the specified cluster.
		/// Deferred load data elements are resolved using the <code>DataLoad</code> realizer.
		/// </summary>
		/// <param name="cluster">The DataCluster to set as a result of the operation.</param>
		/// <param name="xml">The C4Xml document in a form of StringReader.</param>
		/// <exception cref="IOException">If an I/O exception occurs.</exception>
		/// <exception cref="IllegalArgumentException">If input is not well-formed.</exception>
		public virtual void  load(DataCluster cluster, StringReader xml)
		{
			if (xml != null)
			{
				C4XmlReader reader = new C4XmlReader(getResolver());
				reader.read(cluster, xml);
			}
		}
		
		/// <summary>Returns a CDM metadata document representing the specified cluster properties.
		/// </summary>
		/// <param name="cluster">The DataCluster containing the properties to be set.</param>
		/// <returns>A Simple Text Metadata CDM document.</returns>
		/// <exception cref="IOException">If an I/O exception occurs.</exception>
		/// <exception cref="IllegalArgumentException">If the cluster contains no code nodes.</exception>
		public virtual System.String build(DataCluster cluster)
		{
			return build(cluster, null);
		}

		/// <returns>The application wide instance, bound on first use.</returns>
		public static C4XmlContext getInstance()
		{
			if (!ContextBroker.isBound("@Application.C4XmlContext"))
			{
				// Binds a new instance only when nothing is bound yet. An existing binding is
				// reused.
				ContextBroker.supersede("@Application.C4XmlContext", new C4XmlContext());
			}
			return (C4XmlContext) ContextBroker.bindToObject("@Application.C4XmlContext");
		}

		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		public override System.String ToString()
		{
			string text = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			return text;
		}

		/// <summary>
		/// Drops HTTP and HTTPS references and passes every other scheme to the base resolver.
		/// </summary>
		public class NonHttpBulkResolver : ProgressiveBulkResolver
		{
			public override void addReference(DataCluster cluster, int tag, DataReference @ref)
			{
				if (DataReference.Scheme.HTTP == @ref.getScheme() || DataReference.Scheme.HTTPS == @ref.getScheme())
				{
				}
				else
				{
					base.addReference(cluster, tag, @ref);
				}
			}
			
			public NonHttpBulkResolver(C4XmlContext enclosing_instance, ProgressiveBulk.Relay relay, C4XmlReader.Resolver resolver)
				 : base(relay, resolver)
			{
				enclosing = enclosing_instance;
				if (enclosing_instance == null)
					ObjectImpl.getClass(enclosing_instance);
			}

			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override System.String ToString()
			{
				string text = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				return text;
			}

			private C4XmlContext enclosing;
		} // end NonHttpBulkResolver
				
		/// <summary>
		/// Opens bulk data channels by scheme: files are read directly and HTTP goes through the
		/// context's pool. Any other scheme, HTTPS included, throws IOException.
		/// </summary>
		private class ProgressiveRelay : ProgressiveBulk.Relay
		{
			public virtual DcmInputChannel channel(System.String uri)
			{
				DataReference @ref = DataReference.parse(uri);
				DcmInputChannel channel;
				if (DataReference.Scheme.FILE == @ref.getScheme())
				{
					System.String filenm = @ref.getFilePath();
					channel = new DcmInputFileChannel(new FileInputStream(filenm), @ref.ToString());
				}
				else if (DataReference.Scheme.HTTP == @ref.getScheme())
				{
					channel = new HttpInputChannel(enclosing.cache(), @ref.getReferencedDataUri());
				}
				else
				{
					throw new IOException("unsuported URI: " + @ref.getReferencedDataUri());
				}
				return channel;
			}
			
			public virtual bool render(DataNode host, ProgressiveBulk bulk)
			{
				// Always returns true, for every host and bulk.
				return true;
			}
			
			public virtual Postmaster postmaster()
			{
				return (Postmaster) ContextBroker.bindToObject("#Postmaster");
			}
			
			public virtual Executor executor()
			{
				return Platform.executor();
			}
			
			public ProgressiveRelay(C4XmlContext enclosing_instance)
			{
				enclosing = enclosing_instance;
				if (enclosing_instance == null)
					ObjectImpl.getClass(enclosing_instance);
			}

			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override System.String ToString()
			{
				string text = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				return text;
			}

			private C4XmlContext enclosing;
		} // end ProgressiveRelay

		private int[] tags;
		private C4XmlWriter writer;
		private static readonly bool[] _progressive = new bool[]{true, false};
		private System.String _relay;
		private C4XmlReader.Resolver resolver;
		private readonly ServicePointCache[] _cache = new ServicePointCache[]{null}; // pool of HTTP servers connections as per preferences
	}
}
