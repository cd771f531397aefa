using System;
using lornevia.core;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
namespace lornevia.imaging
{
	public class PetImageFrame:ImageFrame, ImageMarshaller.Hook
	{
		private static ContextAspect.Factory _factory;
		
		private ContextAspectFactory volumeContext;
		
		/// <summary> Creates the frame and listens for changes of the scale factor on the host dataset.
		/// 
		/// </summary>
		/// <param name="host">host dataset representing a PetImage
		/// </param>
		public PetImageFrame(DataSet host, ContextAspectFactory factory):base(host, factory)
		{
			volumeContext = (ContextAspectFactory) ContextBroker.bindToObject("#VolumeContext");
			// The listener keeps the new slope in step with the raster scalar, the frame attribute
			// and the series multiplier.
			base.host().addListener(new PetImageFrame.ScaleFactorListener(this));
		}
		
		public override ImageMarshaller.Hook hook()
		{
			return this;
		}
		
		public virtual RasterOptions modify(ImageMarshaller outer, System.String syntax, RasterOptions opts)
		{
			/*
			* If scalar option has been set then allow caller defined
			* layout, otherwise construct standard layout and field.
			*/
			if (opts.get(RAS_FLT_SCALAR) == null)
			{
				opts.remove(RAS_PIX_FMT);
				opts.setGreyFloatScalar();
				// The host's rescale slope is used as the scalar; a missing slope reads as 1.0.
				opts.setScalar((float) host().getDoubleAt(RESCALE_SLOPE, 0, 1.0));
			}
			
			return opts;
		}
		
		private void  updateSeriesScalarMultiplier(DataNode image, float imageScalar)
		{
			DataNode series = image.getParent();
			if (series != null)
			{
				System.Object _o = series.aspects(volumeContext).get(VOX_MULTIPLIER);
				java.lang.Float voxelMultiplier = (java.lang.Float) _o;
				// A series without a multiplier aspect is left untouched; this method never
				// creates one.
				if (voxelMultiplier != null)
				{
					// The series multiplier only ever grows, so it ends up holding the largest
					// slope seen across its images.
					if (voxelMultiplier.floatValue() < imageScalar)
					{
						series.setAspect(volumeContext, VOX_MULTIPLIER, new java.lang.Float(imageScalar));
					}
				}
			}
		}
		
		private const int RAS_PIX_FMT = 12;
		public const int RAS_FLT_SCALAR = 19;
		//A number *less* than the minimum zero, but not zero. We map zero to this number
		//in floating point image data, so that zero is reserved as a special background
		//colour.
		private const float MIN_POSITIVE_FLOAT = 0.0000001f;
		private const int VOX_MULTIPLIER = 14;
		private const int IMAGE_READ_SCALAR_MULTIPLIER = 1074597890;
		private const int RESCALE_SLOPE = 2625619;
		
		public class ScaleFactorListener : StateChangeListener
		{
			public virtual void  occurred(System.Object sender, StateChangeEvent event_Renamed)
			{
				// Recurrent events are skipped so that the same change is not applied twice.
				if (event_Renamed.isRecurrent())
					return ;
				for (int i = 0; i < event_Renamed.size(); i++)
				{
					StateChange change = event_Renamed.get(i);
					if (change is AttributeStateChange)
					{
						AttributeStateChange ch = (AttributeStateChange) change;
						if (ch.tag() == RESCALE_SLOPE)
						{
							// A missing rescale slope reads as 1.0, which leaves the values
							// unscaled.
							System.Single scale = (System.Single) enclosing_instance.host().getDoubleAt(RESCALE_SLOPE, 0, 1.0);
							enclosing_instance.raster().setInfo(new RasterOptions().setScalar(scale));
							//here we also store the scalar in the attributes, so that it can be
							//accessed by  the presentation for windowing
							enclosing_instance.set(IMAGE_READ_SCALAR_MULTIPLIER, new java.lang.Float(scale));
							//get the parent series node and update the multipler property if needed
							enclosing_instance.updateSeriesScalarMultiplier((DataNode) enclosing_instance.host(), scale);
						}
					}
				}
			}
			private PetImageFrame enclosing_instance;
			public ScaleFactorListener(PetImageFrame enclosing_instance)
			{
				this.enclosing_instance = enclosing_instance;
			}
		}
	}
}
