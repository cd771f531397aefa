namespace lornevia.application.ui.thumbnailbar
{
	using System;

	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.data.dicom;
	using lornevia.toolkit.imaging;
	
	using lornevia.util;

	/// <summary> 
	/// An AsyncResult created for obtaining an individual icon. Immediately returns
	/// the icon if present and otherwise completes processing when the icon is ready.
	/// Generates the icon if necessary, using the given factory.
	/// </summary>
	[com.ms.vjsharp.cor.JavaFlags(32)]
public class IconAsyncResult : AbstractAsyncResult
	{
		/// <summary> 
		/// The node for which an icon is requested; the parent node when a frame was given.
		/// </summary>
		private readonly DataNode iconNode;
		
		/// <summary> 
		/// The node whose bulk data the icon is generated from.
		/// </summary>
		private readonly DataNode bulkNode;
		
		/// <summary> 
		/// Icon currently being generated; initially null.
		/// </summary>
		private DataSet icon;
		
		/// <summary> The current ContextAspectFactory </summary>
		private readonly ContextAspectFactory factory;
		
		/// <summary> The current ProgressiveBulk progress layer </summary>
		private int progressLayer;
		
		/// <summary> 
		/// Construct an IconAsyncResult. Immediately returns
		/// the icon if present and otherwise completes processing when the icon is ready.
		/// Generates the icon if necessary.
		/// </summary>
		/// <param name="factory">
		/// the ContextAspectFactory to use for image conversion
		/// </param>
		/// <param name="inIconNode">
		/// the node for which an icon is requested; if an icon is not
		/// present one is either generated or the AsyncResult completed to indicate
		/// icon nonavailability (state() is set to null)
		/// </param>
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public IconAsyncResult(ContextAspectFactory factory, DataNode inIconNode)
		{
			this.factory = factory;
			this.bulkNode = inIconNode;
			// The progress layer passed to ProgressiveBulk.thumbnail is read from preferences and
			// defaults to 3.
			progressLayer = Preference.getInt(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "ThumbnailViewer.progressLayer", 3);
			
			// For a frame, the icon belongs to the parent node, while the bulk data is still read
			// from the frame itself.
			if (inIconNode.definition().isDerivedFrom(ContextBroker.infospace().getDataSetDefinition(Dicom.Frame)))
			{
				iconNode = inIconNode.getParent();
			}
			else
			{
				iconNode = inIconNode;
			}
			
			// When the node already holds an icon sequence, its first item is used and the result
			// completes without generating anything.
			SequenceAttribute seq = (SequenceAttribute)iconNode.get(Dicom.iconImageSequence);
			
			if (seq != null)
			{
				icon = seq.get(0);
				complete();
			}
			else
			{
				EncodedBulk ebulk = this.ebulk();
				
				// Deferred bulk data must be fetched before anything is known; the listener then
				// repeats the icon check and generates if needed.
				if (ebulk is DeferredBulk)
				{
					AsyncResult ar = ((DeferredBulk) ebulk).provide();
					
				  ar.notify(new BulkProvidedListener(this));
				}
				else if (!generate())
				{
					// Bulk data that is neither deferred nor progressive cannot be turned into an
					// icon; the result completes with state() still null.
					complete();
				}
			}
		}

	/// <summary>
	/// <p>Listener that continues the icon lookup once deferred bulk data has been provided.</p>
	/// </summary>
	/// <seealso cref="AsyncResult"/>
	[com.ms.vjsharp.cor.JavaFlags(32)]
	[com.ms.vjsharp.cor.InnerAttribute]
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
	public class BulkProvidedListener : AsyncResult.Listener
	{
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[com.ms.vjsharp.cor.JavaFlags(32770)]
		IconAsyncResult owner;

		/// <summary> 
		/// Invoked when the bulk data has been provided. If the node already
		/// contains an icon it is used, otherwise an icon is generated.
		/// </summary>
		/// <param name="ar">
		/// AsyncResult that provided the bulk data
		/// </param>
		public virtual void completed(AsyncResult ar)
		{
			// The icon sequence is checked again here, since the provided data may already have
			// brought in an icon.
			SequenceAttribute seq = (SequenceAttribute)owner.iconNode.get(Dicom.iconImageSequence);
			
			if (seq != null)
			{
				owner.icon = seq.get(0);
				owner.complete();
			}
			else if (!owner.generate())
			{
				owner.complete();
			}
		}

		public BulkProvidedListener(IconAsyncResult a) {
			owner=a;
			if (a == null)
			{
				com.ms.vjsharp.lang.ObjectImpl.getClass(a);
			}
		}

		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}

		
		/// <summary> 
		/// Returns the encoded bulk data the icon is generated from: the pixel data
		/// if present, otherwise the alternative bulk attribute of the node.
		/// </summary>
		private EncodedBulk ebulk()
		{
			// Prefers the pixel data attribute and falls back to the other bulk attribute; null
			// when the node has neither.
			return (EncodedBulk)bulkNode.getBulkAt(bulkNode.contains(Dicom.pixelData) ? Dicom.pixelData : 536940669, 0, null);
		}
		
		/// <summary> Generate the icon. </summary>
		/// <returns>True iff the icon can be generated and is being generated</returns>
		private bool generate()
		{
			EncodedBulk ebulk = this.ebulk();
			// Only progressive bulk data can produce a thumbnail; any other kind returns false,
			// and the caller then completes without an icon.
			if (ebulk is ProgressiveBulk)
			{
				AsyncResult ar = ((ProgressiveBulk) ebulk).thumbnail(factory, progressLayer);
				
			  ar.notify(new ThumbnailComputedListener(this));
				
				return true;
			}
			
			return false;
		}

	/// <summary>
	/// <p>Listener that builds the icon once the thumbnail has been computed.</p>
	/// </summary>
	/// <seealso cref="AsyncResult"/>
	[com.ms.vjsharp.cor.JavaFlags(32)]
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")]
	[com.ms.vjsharp.cor.InnerAttribute]
	public class ThumbnailComputedListener : AsyncResult.Listener
	{
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[com.ms.vjsharp.cor.JavaFlags(32770)]
		IconAsyncResult owner;

		/// <summary>
		/// <p>Invoked when icon has been computed.</p>
		/// </summary>
		/// <param name="ar">AsyncResult of the thumbnail; ar.identity() holds the raster options, ar.state() the content</param>
		public virtual void completed(AsyncResult ar)
		{
			// Anything other than streamed bulk data is logged as a warning, and the result
			// completes with no icon set.
			if (ar.state() is BulkStreaming)
			{
				owner.icon = ContextBroker.infospace().createDataSet(Dicom.IconImage);
				RasterOptions options = (RasterOptions) ar.identity();
				// Rows and columns come from the thumbnail's raster options, while the remaining
				// pixel attributes are copied from the icon node; the last one defaults to
				// MONOCHROME1.
				owner.icon.setAt(Dicom.rows, 0, options.getRows());
				owner.icon.setAt(Dicom.columns, 0, options.getColumns());
				owner.icon.setAt(Dicom.bitsStored, 0, owner.iconNode.getIntAt(Dicom.bitsStored, 0));
				owner.icon.setAt(Dicom.bitsAllocated, 0, owner.iconNode.getIntAt(Dicom.bitsAllocated, 0));
				owner.icon.setAt(Dicom.samplesPerPixel, 0, owner.iconNode.getIntAt(Dicom.samplesPerPixel, 0));
				owner.icon.setAt(Dicom.photometricInterpretation, 0, owner.iconNode.getStringAt(Dicom.photometricInterpretation, 0, "MONOCHROME1"));
				owner.icon.setAt(Dicom.pixelData, 0, ar.state());
			}
			else
			{
				Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(this)).warn(ar.state());
			}
			// Completes in either branch, so a waiting caller is always released even when
			// generation fails.
			owner.complete();
		}

		public ThumbnailComputedListener(IconAsyncResult a) {
			owner=a;
			if (a == null)
			{
				com.ms.vjsharp.lang.ObjectImpl.getClass(a);
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
	
		/// <summary>
		/// Returns the node the icon was requested for.
		/// </summary>
		/// <returns>the node whose bulk data the icon is generated from</returns>
		public virtual DataNode getNode()
		{
			return bulkNode;
		}
		
		/// <summary>
		/// Host-implemented AsyncResult content acquisition method.
		/// </summary>
		/// <returns> image icon</returns>
		/// <seealso cref="lornevia.util.AbstractAsyncResult"/>	
		public override System.Object state()
		{
			return icon;
		}
		
		/// <summary> 
		/// Host-implemented AsyncResult identity acquisition method.
		/// </summary>
		/// <returns> AsyncResult itself used as concrete identifier for icon access</returns>
		/// <seealso cref="lornevia.util.AbstractAsyncResult"/>	
		public override System.Object identity()
		{
			// The result itself serves as its identity, so each request is distinguished by its
			// object reference.
			return this;
		}
	}
}
