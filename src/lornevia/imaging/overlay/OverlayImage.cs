/*
 * Makes an overlay image from an original image node. The copy is a new image dataset with the
 * listed attributes, a fresh instance number and UID, and an overlay dataset that shares the
 * source's classification. An OverlayAspect bound to the copy receives the original's cut surface,
 * reformat and raster. Opacity and volume are set afterwards, and dispose detaches the aspect.
 */
namespace lornevia.imaging.overlay
{
	public class OverlayImage
	{
		public bool disposed;
		private lornevia.data.model.DataNode dataNode;
		private TissueOverlay overlay;
		/// <summary>
		/// The image attributes the copy takes over: type, SOP class, geometry and pixel format.
		/// </summary>
		public static readonly int[] attributes = new int[]{524296, 524310, 2097202, 2097207, 2097234, 2621442, 2621444, 2621456, 2621457, 2621488, 2621696, 2621697, 2621698, 2621699};
		
		/// <summary>
		/// Static and pre-incremented, so copies made by any OverlayImage are numbered 1, 2, 3 and
		/// onward.
		/// </summary>
		private static int instanceNumber = 0;
		
		/// <summary> Creates a new instance of OverlayImage</summary>
		public OverlayImage(lornevia.data.model.DataNode original, TissueOverlay overlay)
		{
			this.disposed = false;
			this.overlay = overlay;
			
			this.dataNode = replicate(original);
			
			// This bind creates the OverlayAspect that the setters below reach through aspect().
			overlay.context().bind(this.dataNode, "OverlayImage");			
			
			lornevia.data.model.DataSet.ContextAspects cont = original.aspects(overlay.context());
			aspect().setCutSurface((lornevia.toolkit.imaging.CutSurface)cont.get(11));
			aspect().setReformat((lornevia.toolkit.imaging.Reformat)cont.get(10));
			
			lornevia.core.ContextAspectFactory factory = (lornevia.core.ContextAspectFactory) lornevia.core.ContextBroker.bindToObject("#ImagingContext");
			lornevia.data.model.DataSet.ContextAspects consSource = original.aspects(factory);
			aspect().setInputRaster((lornevia.toolkit.imaging.Raster) consSource.get(1074598148));
		}
		
		/// <summary> dispose of this image's imaging pipeline </summary>
		public virtual void dispose()
		{
			
			// The flag makes repeated dispose calls do nothing. Clearing the reformat first
			// removes the aspect's size listener before unbind takes down the pipeline.
			if (!disposed)
			{
				this.disposed = true;
				
				aspect().setCutSurface(null);
				aspect().setReformat(null);
				
				//remove all the imaging aspect added to this dataset
				aspect().unbind();
			}
		}
		
		private OverlayAspect aspect()
		{
			// Fetches the aspect through the overlay context on each call instead of holding a
			// reference.
			OverlayAspect r = (OverlayAspect) this.overlay.context().bind(this.dataNode);
			
			return r;
		}
		
		public virtual lornevia.data.model.DataNode getDataNode()
		{
			return this.dataNode;
		}
		
		/// <summary> sets the new opacity function for the immediate OverlayImage</summary>
		public virtual void  setOpacity(OverlayOpacity.OpacityMap.PwlVector map)
		{
			
			// For 8-bit data, the map passes through clipTo8Bits before it reaches the aspect.
			if (map != null && dataNode.getIntAt(2621697, 0) == 8)
			{
				OverlayOpacity.OpacityMap.clipTo8Bits(map);
			}
			
			aspect().setPwlFunction(map);
		}
		
		private lornevia.data.model.DataNode replicate(lornevia.data.model.DataNode source)
		{
			
			lornevia.data.model.DataNode target = (lornevia.data.model.DataNode) lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Image); 

			for (int i = 0; i < OverlayImage.attributes.Length; i++)
			{
				// Attributes the source lacks are skipped rather than written empty.
				if (source.contains(OverlayImage.attributes[i]))
				{
					
					target.set(source.get(OverlayImage.attributes[i]));
				}
			}
			
			target.setAt(2097171, 0, ++instanceNumber);
			
			lornevia.util.UIDGenerator uidGenerator = (lornevia.util.UIDGenerator) lornevia.core.ContextBroker.bindToObject("#UIDGenerator");
			string uid = uidGenerator.getNextUID();
			target.set(524312, uid);
			
			lornevia.data.model.DataSet tissueOverlay = lornevia.core.ContextBroker.infospace().createDataSet("overlay:Overlay");
			lornevia.data.model.DataSet sourceOverlay = source.getDataSetAt(537350401, 0);
			lornevia.data.model.DataSet classification = sourceOverlay.getDataSetAt(537350402, 0);
			tissueOverlay.setAt(537350402, 0, classification);
			
			target.setAt(1074222644, 0, tissueOverlay);			
			
			//Resolve the source dicom file.
			lornevia.data.SopReference sourceReference = (lornevia.data.SopReference)source.aspects(this.overlay).get(TissueOverlay.OverlayContext.Image.sopReference);
			// The copy carries the source's SOP reference aspect so the original file stays
			// reachable from it.
			target.aspects(this.overlay).set(TissueOverlay.OverlayContext.Image.sopReference
    	, sourceReference);
			
			return target;
		}
		
		public virtual void  setVolumeAndTissue(lornevia.data.model.DataSet volume, lornevia.data.model.DataSet classification)
		{
			
			lornevia.data.model.DataSet previousClassification = (this.dataNode.contains(537350757) ? this.dataNode.getDataSetAt(537350757, 0, null) : null);
			
			// Writes the classification only when it differs from the stored one.
			if (classification != previousClassification)
			{
				this.dataNode.set(537350757, classification);
			}
			
			// The aspect receives the classification, not the volume, and only when both are
			// present; otherwise its binary volume is cleared.
			if (classification == null || volume == null)
			{
				//update the A-Scan data nodes that are modelling this tissue
				aspect().setVolume(null);
			}
			else
			{
				//update the A-Scan data nodes that are modelling this tissue
				aspect().setVolume(classification);
			}
			
			
			lornevia.data.model.DataSet overlay = dataNode.getDataSetAt(1074222644, 0);
			
			
			// A null volume removes the origin from the overlay dataset. A volume without an
			// origin leaves any earlier one in place.
			if (volume == null)
			{
				overlay.remove(537350752);
			}
			else if (volume.contains(537350752))
			{
				
				int[] origin = (int[]) volume.get(537350752).toArray();
				overlay.set(537350752, origin);
			}
		}
	}
}
