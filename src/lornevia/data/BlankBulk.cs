/*
 * Fills a target's display raster with a placeholder picture scaled to the raster's size. clear
 * looks up the raster kept for the target's context, reads its column and row counts, and calls
 * blank. blank loads a configurable image resource and wires it through a scale-to-fit resampler
 * into the raster. Image and Fitter objects are built by factories and fetched from the imaging
 * connection's association, so repeated blanking on one connection can reuse them.
 */
namespace lornevia.data
{
	using System;
	using System.Drawing;
	using System.Management;

	using lornevia.imaging;
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/BulkSupplier+Blank;")]
	[com.ms.vjsharp.cor.JavaFlags(32)]
	public partial class BlankBulk : lornevia.data.BulkSupplier.Blank {
		public virtual void  clear(lornevia.data.MemoryBulk target, lornevia.data.model.DataSet host, lornevia.data.model.DataSet opts, java.lang.Exception reason) {
			// Does nothing when the host holds no raster under this key for the target's context.
			if (host.contains(target.context(), 1074598148)) {
				lornevia.toolkit.imaging.Raster sink = (lornevia.toolkit.imaging.Raster) host.getAspect(target.context(), 1074598148);
				lornevia.toolkit.imaging.RasterOptions opt = new lornevia.imaging.ImageMarshaller(sink, host).options("0.0.0.0.0.0.0");
				// Columns become the width and rows the height, so a raster with 512 columns and
				// 256 rows gives a 512x256 output size.
				blank(sink, new java.awt.Dimension(opt.getColumns(), opt.getRows()));
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(12)]
		public static void  blank(lornevia.toolkit.imaging.Raster sink, java.awt.Dimension dim) {
			lornevia.toolkit.imaging.ImagingConnection connection = (lornevia.toolkit.imaging.ImagingConnection)sink.connection;
			// The resource name comes from preferences, with nocompress.jpg as the default.
			System.String resource = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(BlankBulk)), "BlankBulk.image", "nocompress.jpg");
			Image image = Image.instance(connection, resource);
			Fitter fits = Fitter.instance(connection, image.dim, dim);
			// Connects the placeholder's raster to the sink through the fitter's resampler.
			fits.interpose(image.raster, sink);
		}
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public BlankBulk()
		{
		}

		[com.ms.vjsharp.cor.JavaFlags(42)]
		private partial class Image {
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaFlags(32)]
			[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Association+Factory;")]
			public class ImageFactory : lornevia.toolkit.Association.Factory {
				public virtual System.Object newInstance(System.String key, System.Object arg) {
					System.Object[] args = (System.Object[]) arg;
					return new Image((lornevia.toolkit.imaging.ImagingConnection) args[0], (System.String) args[1]);
				}
				public ImageFactory() {
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(18)]
			public readonly lornevia.toolkit.imaging.Raster raster;
			public readonly java.awt.Dimension dim;
			/// <summary>
			/// Association key made from the class name plus '#'. It does not include the resource
			/// name, so every request on one connection uses the same key.
			/// </summary>
			private static System.String INSTANCE = (java.lang.Class.FromType(typeof(Image))).getName() + '#';
			private static lornevia.toolkit.Association.Factory FACTORY = new Image.ImageFactory();
			public static Image instance(lornevia.toolkit.imaging.ImagingConnection c, System.String resource) {
				// The argument order, connection then resource, must match what ImageFactory
				// unpacks.
				return (Image)c.getAssociation().get(INSTANCE, FACTORY, new System.Object[] { c, resource });
			}
		} //end of class Image

		[com.ms.vjsharp.cor.JavaFlags(42)]
		private class Fitter {
			private readonly lornevia.toolkit.imaging.Resampler rs;
			private static System.String INSTANCE = (java.lang.Class.FromType(typeof(Fitter))).getName() + '#';
			private static lornevia.toolkit.Association.Factory FACTORY = new Fitter.FitterFactory();
			/// <summary>
			/// The output size drives both the resampler and the transformer's window, and the
			/// input size sets the raster extent, so ScaleToFit can fit the whole image into the
			/// output.
			/// </summary>
			private Fitter(lornevia.toolkit.imaging.ImagingConnection connection, java.awt.Dimension inSize, java.awt.Dimension outSize) {
				rs = lornevia.toolkit.imaging.Resampler.newInstance(connection);
				lornevia.toolkit.imaging.GeometricTransformer geo = lornevia.toolkit.imaging.GeometricTransformer.newInstance(connection);
				geo.setDisplayedAreaPolicy(lornevia.toolkit.imaging.GeometricTransformer.Policy.ScaleToFit);
				rs.setTransformer(geo);
				rs.setSize(outSize);
				geo.setWindowSize(rs, outSize);
				geo.setRasterSize(inSize);
			}
			public virtual void  interpose(lornevia.toolkit.imaging.Raster source, lornevia.toolkit.imaging.Raster sink) {
				// Builds the chain sink, then resampler, then source, so the sink reads the
				// resampled image and not the raw one.
				sink.setInput(rs);
				rs.setInput(source);
			}
			public static Fitter instance(lornevia.toolkit.imaging.ImagingConnection c, java.awt.Dimension inSize, java.awt.Dimension outSize) {
				// The key carries only the output size; a 512x256 target appends 512x256 to the
				// class-name key. The input size is not part of the key, so a fitter found under
				// it keeps the input size it was built with.
				System.String resource = INSTANCE + outSize.width + 'x' + outSize.height;
				return (Fitter)c.getAssociation().get(resource, FACTORY, new System.Object[] { c, inSize, outSize });
			}

			[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Association+Factory;")]
			[com.ms.vjsharp.cor.InnerAttribute]
			[com.ms.vjsharp.cor.JavaFlags(32)]
			public class FitterFactory : lornevia.toolkit.Association.Factory {
				public virtual System.Object newInstance(System.String key, System.Object arg) {
					// Expects connection, input size and output size in that order, as
					// Fitter.instance packs them.
					System.Object[] args = (System.Object[]) arg;
					lornevia.toolkit.imaging.ImagingConnection connection = (lornevia.toolkit.imaging.ImagingConnection) args[0];
					java.awt.Dimension inSize = (java.awt.Dimension) args[1];
					java.awt.Dimension outSize = (java.awt.Dimension) args[2];
					return new lornevia.data.BlankBulk.Fitter(connection, inSize, outSize);
				}
				public FitterFactory() {
				}
			}
		} //end of class Fitter
	} //end of class BlankBulk
} //end of namespace lornevia.data
