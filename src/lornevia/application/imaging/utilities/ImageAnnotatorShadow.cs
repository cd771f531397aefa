/*
 * Supplies a viewer with graphic annotation data built from the inset annotations ImageAnnotator
 * has bound to it. It keeps the first viewer whose pin it is attached to and forgets it when
 * detached from that viewer. For an activation on that viewer's data port, getModel collects the
 * insets for the activated image into a new graphic annotation data set and copies the image's SOP
 * instance UID value into it.
 */
#pragma warning disable 108, 114

using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.application.imaging.utilities;

namespace lornevia.application.imaging.utilities
{
	public class ImageAnnotatorShadow : lornevia.core.Attachable, lornevia.imaging.Shadowable
	{
		private const int SopInstanceUid = 524312;
		
		/// <summary>
		/// Null until attached to a viewer's pin; while null, getModel returns null.
		/// </summary>
		private Viewer viewer;
		
		public virtual void  attached(Pin pin)
		{
			if (pin == null || !(pin.port().actor is Viewer))
			{
				return ;
			}
			
			// Later attachments keep the first viewer.
			if (viewer != null)
			{
				return ;
			}
			
			this.viewer = (Viewer) pin.port().actor;
		}
		
		public virtual void  detached(Pin pin)
		{
			if (pin == null)
			{
				return ;
			}
			if (pin.port().actor == this.viewer)
			{
				this.viewer = null;
			}
		}
		
		public virtual java.lang.Class getActorClass()
		{
			java.lang.Class cls = java.lang.Class.FromType(typeof(ShadowActor));
			return cls;
		}
		
		public virtual DataSet getModel(Viewer.Activation activation)
		{
			if (viewer == null)
			{
				return null;
			}
			
			// check that current port name is 'data'
			if (viewer.port(ImageAnnotator.DataPort).pin(activation.pin().name()) == null)
				return null;
			
			// The pin was found on the data port above, so its wire is taken as a data view.
			DataView dv = (DataView) activation.pin().wire();
			DataSet imageData = dv.image(activation.point());
			if (imageData != null)
			{
				java.util.ArrayList insets = ImageAnnotator.getInsets(viewer, imageData);
				DataSet gaAttr = lornevia.core.ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
				
				for (java.util.Iterator it = insets.iterator(); it.hasNext(); )
				{
					DataSet insetGA = (DataSet) it.next();
					gaAttr.@add(ImageAnnotator.GraphicAnnotationSequence, insetGA);
				}
				// Copies the image's first value for this attribute, defaulting to an empty string
				// when absent.
				gaAttr.@set(SopInstanceUid, imageData.getStringAt(SopInstanceUid, 0, ""));
				return gaAttr;
			}
			else
			{
				return null;
			}
		}
	}
}
