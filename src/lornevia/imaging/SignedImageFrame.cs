/*
 * Registers, through ImageFrameExt, a factory that supplies special image frames for signed 16-bit
 * images. The first call to init adds one SignedFrameFactory to the imaging context. The factory
 * answers only for the Dicom.Image moniker on hosts that pass qualifies. It returns a
 * PetImageFrame for one SOP class UID and a SignedImageFrame otherwise. Both frames act as their
 * own marshaller hook.
 */
using System;
using lornevia.core;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
namespace lornevia.imaging
{
	public class ImageFrameExt
	{
		private static bool imageMarshallerRescale;
		private static ContextAspect.Factory _factory = null;
		
		public ImageFrameExt(DataSet host, ContextAspectFactory factory) : base()
		{
		}
		
		private static bool qualifies(DataSet ds)
		{
			
			// A missing PixelRepresentation or BitsAllocated reads as 0 and fails the test.
			return imageMarshallerRescale && ds.getIntAt(Dicom.PixelRepresentation, 0, 0) != 0 && ds.getIntAt(Dicom.BitsAllocated, 0, 0) == 16;
		}
		
		public class SignedFrameFactory : ContextAspect.Factory
		{
			public virtual ContextAspect instantiate(System.String moniker, DataSet host, ContextAspectFactory factory)
			{
				if (lornevia.data.dicom.Dicom.Image.Equals((System.Object) moniker) == true && ImageFrameExt.qualifies(host) == true)
				{
					// A host without a SOPClassUID gets the default literal, which differs from
					// the compared one, so it receives a SignedImageFrame.
					if ("1.2.840.10008.5.1.4.1.1.128".Equals((System.Object) host.getStringAt(Dicom.SOPClassUID, 0, "1.2.840.10008.5.1.4.1.1.1")) == true)
					{
						return new PetImageFrame(host, factory);
					}
					else
					{
						return new SignedImageFrame(host, factory);
					}
				}
				// Returns null for any other moniker or for a host that does not qualify.
				return null;
			}
		}
		
		public static void  init(ImagingContext context)
		{
			// Later calls do nothing, so the factory is added to a context only once.
			if (_factory == null)
			{
				_factory = new ImageFrameExt.SignedFrameFactory();
				context.add(_factory);
			}
		}
		
		public static void  init()
		{
			init((ImagingContext) ContextBroker.bindToObject("#ImagingContext"));
		}
	}
	
	/// <summary> Provide a lightweight signedness hint in {@link ImageFrame} for the marshaller.
	/// 
	/// </summary>
	public class SignedImageFrame:ImageFrame, ImageMarshaller.Hook
	{
		public override ImageMarshaller.Hook hook()
		{
			return this;
		}
		
		public SignedImageFrame(DataSet host, ContextAspectFactory factory):base(host, factory)
		{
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
				opts.setScalar(SCALAR_VALUE);
			}
			
			return opts;
		}
		
		private const int RAS_PIX_FMT = 12;
		public const int RAS_FLT_SCALAR = 19;
		private const float SCALAR_VALUE = 1.0f;
	}
}
