/*
 * An imaging activator that overlays a text message on images whose bulk pixel data in the
 * transient cache is not yet complete. onModelChange reads a refresh delay and the message from
 * the model. Each Indicator inset holds its own copy of the model's text object. Indicator.update
 * fills in the message or clears it, depending on how much of the cached encoded image is
 * available. While the data is incomplete, update calls recharge, which posts IndicatorUpdater
 * after the delay. The updater then updates every visible indicator of each portal, and this
 * repeats until the data is complete. The charged flag makes sure at most one updater post is
 * pending at a time.
 */
using System;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.toolkit;
using lornevia.application.telleren.net.imaging.activators;
namespace lornevia.application.telleren.net.imaging.activators
{
	public class CompressionAnnotator : lornevia.imaging.activator.Activator
	{
		/// <summary>
		/// The text shown while data is incomplete. It is set by onModelChange and falls back to
		/// the "ModelChangeMsg" resource when the model's text is blank.
		/// </summary>
		private string message;
		/// <summary>
		/// The delay in milliseconds before a posted update runs. onModelChange keeps it between 50
		/// and 2000.
		/// </summary>
		private int timeout;
		/// <summary>
		/// These shared services and the template are bound once, when the type is first used, and
		/// are shared by every annotator.
		/// </summary>
		private static readonly lornevia.toolkit.Postmaster postmaster = (lornevia.toolkit.Postmaster) lornevia.core.ContextBroker.bindToObject(lornevia.core.ContextBroker.POSTMASTER);
		private static readonly lornevia.net.client.TransientBulk.Cache cache = (lornevia.net.client.TransientBulk.Cache) lornevia.core.ContextBroker.bindToObject(java.lang.Class.FromType(typeof(lornevia.net.client.TransientBulk.Cache)).getName());
		private static readonly lornevia.data.model.DataSet annotationTemplate = newTemplate();
		private static readonly lornevia.data.model.Context volumeContext = (lornevia.data.model.Context) lornevia.core.ContextBroker.bindToObject(lornevia.core.ContextBroker.VOLUME_CONTEXT);
		private lornevia.data.model.DataDomainSentry.Qualifier qualifier;
		private readonly java.lang.Runnable updater;
		/// <summary>
		/// True from the moment recharge posts the updater until the updater starts running.
		/// </summary>
		private bool charged;
		/// <summary>
		/// Returns a copy, so callers can edit their model without changing the shared static
		/// template.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override lornevia.data.model.DataSet template()
		{
			lornevia.data.model.DataSet dataSet = (lornevia.data.model.DataSet) annotationTemplate.copy();
			return dataSet;
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override bool onModelChange(object source, lornevia.data.model.AttributeStateChange asc)
		{
			lornevia.data.model.DataSet model = this.getModel();
			// Attribute 2134355 is read as seconds, defaulting to 0.30, which gives 300 ms. A
			// value of 0.01 gives 10 ms and is raised to 50; a value of 5 gives 5000 ms and is
			// lowered to 2000.
			this.timeout = com.ms.vjsharp.util.Utilities.doubleToInt(1000.0 * model.getDoubleAt(2134355, 0, 0.30));
			if (this.timeout < 50)
			{
				this.timeout = 50;
			}
			else
			{
				if (this.timeout > 2000)
				{
					this.timeout = 2000;
				}
			}
			lornevia.data.model.DataSet dataSet = model.getDataSetAt(lornevia.data.dicom.Dicom.textObjectSequence, 0, (lornevia.data.model.DataSet) null);
			// The message is trimmed, so text made only of whitespace counts as empty and falls
			// back to the resource string.
			this.message = dataSet == null ? "" : StringImpl.trim(dataSet.getStringAt(lornevia.data.dicom.Dicom.unformattedTextValue, 0, ""));
			lornevia.util.LocaleResourceManager locale = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
			string resourceString = this.getResourceString("ModelChangeMsg");
			if (StringImpl.length(this.message) == 0)
			{
				this.message = resourceString;
			}
			return true;
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override bool onModelChange(object source, lornevia.data.model.AspectStateChange asc)
		{
			return false;
		}

		/// <summary>
		/// Returns the AnyImageQualifier created in the constructor, which accepts every data set.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override lornevia.data.model.DataDomainSentry.Qualifier imageQualifier()
		{
			lornevia.data.model.DataDomainSentry.Qualifier qualifier = this.qualifier;
			return qualifier;
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override lornevia.imaging.activator.Activator.Inset newInset(lornevia.imaging.viewer.Viewer.Activation activation)
		{
			lornevia.imaging.activator.Activator.Inset inset = new CompressionAnnotator.Indicator(this, activation);
			return inset;
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(36)]
		public class Indicator : lornevia.imaging.activator.Activator.Inset
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private CompressionAnnotator owner;
			/// <summary>
			/// Copies the model's text object into a new graphic annotation, so update can change
			/// the text without touching the model. If the model has no text object, no annotation
			/// is added, and update then returns early.
			/// </summary>
			public Indicator(CompressionAnnotator annotator, lornevia.imaging.viewer.Viewer.Activation activation)
				: base(activation)
			{
				this.owner = annotator;
				if (annotator == null)
				{
					ObjectImpl.getClass(annotator);
				}
				lornevia.data.model.DataSet textObject = annotator.getModel().getDataSetAt(lornevia.data.dicom.Dicom.textObjectSequence, 0, (lornevia.data.model.DataSet) null);
				if (textObject != null)
				{
					lornevia.data.model.DataSet annotation = ((lornevia.data.model.DataEntity) textObject).infospace().createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
					annotation.add(lornevia.data.dicom.Dicom.textObjectSequence, textObject.copy());
					this.data.add(lornevia.data.dicom.Dicom.graphicAnnotationSequence, annotation);
				}
			}

			/// <summary>
			/// Schedules a delayed refresh through recharge instead of updating straight away.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override void imageChanged(object source, lornevia.data.model.StateChangeEvent e)
			{
				this.owner.recharge();
			}

			/// <summary>
			/// Only images present in the cache can be marked incomplete. An image that is not
			/// cached gets its text cleared and dirty set to false. When the state is incomplete,
			/// the message is written, the inset is marked dirty and recharge is called, so the
			/// check runs again after the delay.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public override void update(bool reset)
			{
				lornevia.data.model.DataSet annotation = this.data.getDataSetAt(lornevia.data.dicom.Dicom.graphicAnnotationSequence, 0, (lornevia.data.model.DataSet) null);
				if (annotation == null)
				{
					return ;
				}
				lornevia.data.model.DataSet textObject = annotation.getDataSetAt(lornevia.data.dicom.Dicom.textObjectSequence, 0, (lornevia.data.model.DataSet) null);
				if (textObject != null)
				{
					lornevia.data.model.DataNode hostNode = this.host();
					if (hostNode != null)
					{
						bool incomplete = false;
						if (CompressionAnnotator.cache.contains((lornevia.data.model.DataSet) hostNode))
						{
							lornevia.net.client.TransientBulk.State value = CompressionAnnotator.cache.get((lornevia.data.model.DataSet) hostNode);
							lornevia.net.util.codecs.EncodedImage encoded = (lornevia.net.util.codecs.EncodedImage) value;
							// A state counts as incomplete when its length is 0 or when fewer
							// bytes are available than its length.
							if (encoded.length() == 0 || encoded.available() != encoded.length())
							{
								incomplete = true;
							}
						}
						if (incomplete)
						{
							textObject.setAt(lornevia.data.dicom.Dicom.unformattedTextValue, 0, this.owner.message);
							base.dirty = true;
							this.owner.recharge();
						}
						else
						{
							textObject.setAt(lornevia.data.dicom.Dicom.unformattedTextValue, 0, "");
							base.dirty = false;
						}
					}
				}
			}

			/// <summary>
			/// When the image carries the volume context and its 1074221059 aspect gives a node,
			/// that node is used for the cache lookup. Otherwise the image itself is used.
			/// </summary>
			private lornevia.data.model.DataNode host()
			{
				lornevia.data.model.DataNode image = this.image();
				lornevia.data.model.DataNode result;
				if (image != null && ((lornevia.data.model.DataSet) image).contains(CompressionAnnotator.volumeContext))
				{
					lornevia.data.model.DataNode dataNode = (lornevia.data.model.DataNode) ((lornevia.data.model.DataSet) image).getAspect(CompressionAnnotator.volumeContext, 1074221059);
					if (dataNode != null)
					{
						result = dataNode;
						return result;
					}
				}
				result = image;
				return result;
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

		}

		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class AnyImageQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private CompressionAnnotator owner;
			/// <summary>
			/// Accepts every data set, whatever the parent.
			/// </summary>
			public virtual bool belongs(lornevia.data.model.DataSet dataset, lornevia.data.model.DataSet parent)
			{
				return true;
			}

			public AnyImageQualifier(CompressionAnnotator annotator)
			{
				this.owner = annotator;
				if (annotator == null)
				{
					ObjectImpl.getClass(annotator);
				}
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

		}

		[com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class IndicatorUpdater : Runnable
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private CompressionAnnotator owner;
			/// <summary>
			/// charged is cleared before the indicators are updated, so an indicator that is still
			/// incomplete can post the next round. Every visible inset is cast to Indicator.
			/// </summary>
			public virtual void run()
			{
				this.owner.charged = false;
				java.util.Iterator iterator = this.owner.portals().iterator();
				while (iterator.hasNext())
				{
					java.util.Iterator iterator2 = this.owner.getVisible((lornevia.imaging.viewer.Viewer) iterator.next()).iterator();
					while (iterator2.hasNext())
					{
						CompressionAnnotator.Indicator indicator = (CompressionAnnotator.Indicator) iterator2.next();
						indicator.update(false);
					}
				}
			}

			public IndicatorUpdater(CompressionAnnotator annotator)
			{
				this.owner = annotator;
				if (annotator == null)
				{
					ObjectImpl.getClass(annotator);
				}
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

		}

		public CompressionAnnotator()
		{
			this.qualifier = new CompressionAnnotator.AnyImageQualifier(this);
			this.updater = new CompressionAnnotator.IndicatorUpdater(this);
			this.charged = false;
		}

		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		/// <summary>
		/// Gathers many calls into one post. If several indicators report incomplete data in the
		/// same pass, only the first call posts the updater, and the others return until the
		/// updater runs.
		/// </summary>
		private void recharge()
		{
			if (this.charged)
			{
				return ;
			}
			this.charged = true;
			CompressionAnnotator.postmaster.post(this.updater, this.timeout);
		}

		/// <summary>
		/// The model an annotator starts from: one text object, whose text the model or the
		/// resources give.
		/// </summary>
		private static lornevia.data.model.DataSet newTemplate()
		{
			lornevia.data.model.Infospace infospace = lornevia.core.ContextBroker.infospace();
			lornevia.data.model.DataSet model = infospace.createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
			lornevia.data.model.DataSet text = infospace.createDataSet(lornevia.data.dicom.Dicom.Text);
			text.setAt(lornevia.data.dicom.Dicom.unformattedTextValue, 0, "");
			model.add(lornevia.data.dicom.Dicom.textObjectSequence, text);
			return model;
		}

		/// <summary>
		/// Looks up the key in the activator resource set of the running assembly, through the
		/// shared LocaleResourceManager.
		/// </summary>
		private string getResourceString(string key)
		{
			System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			lornevia.util.LocaleResourceManager locale = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
			string stringResource = locale.getStringResource(executingAssembly, "lornevia.application.telleren.net.imaging.activators.resources.NetImagingActivatorsRes", key);
			return stringResource;
		}

	}
}
