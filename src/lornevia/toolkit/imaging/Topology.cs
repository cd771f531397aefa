using System;
using com.ms.vjsharp.cor;
using lornevia.toolkit.utility;
namespace lornevia.toolkit.imaging
{
	/// <summary>
	/// Holder type for the exporter interfaces that define which proxies may feed which inputs.
	/// Each proxy that exports an output of the server implements the exporter of that kind, and
	/// each input selector takes the exporter it accepts.
	/// </summary>
	public class Topology
	{
		public Topology()
		{
		}
		
		public new virtual Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		public override String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}

		/// <summary> Any proxy whose output may be the input of another proxy. </summary>
		[JavaInterface]
		public interface Exporter
		{
		}

		/// <summary> Exports a 2D raster (image plane). </summary>
		[JavaInterface]
		public interface RasterExporter : Exporter
		{
		}

		/// <summary> Exports a 2D binary (bit) plane. </summary>
		[JavaInterface]
		public interface BinaryExporter : Exporter
		{
		}

		/// <summary> Exports a 3D binary volume. </summary>
		[JavaInterface]
		public interface BinaryVolumeExporter : Exporter
		{
		}

		/// <summary> Exports a region volume (a binary volume of grown regions). </summary>
		[JavaInterface]
		public interface RegionVolume : Exporter
		{
		}

		/// <summary> Exports a pixel value lookup table. </summary>
		[JavaInterface]
		public interface PixelTableExporter : Exporter
		{
		}

		/// <summary> Exports a stack of slices. </summary>
		[JavaInterface]
		public interface StackExporter : Exporter
		{
		}

		/// <summary> Exports a volume for rendering. </summary>
		[JavaInterface]
		public interface VolumeExporter : Exporter
		{
		}

		/// <summary> Exports a 3D constraint (clip box). </summary>
		[JavaInterface]
		public interface ConstraintExporter : Exporter
		{
		}

		/// <summary> Exports a light source. </summary>
		[JavaInterface]
		public interface LightExporter : Exporter
		{
		}

		/// <summary> Exports a 2D transformation. </summary>
		[JavaInterface]
		public interface Transform2Exporter : Exporter
		{
		}

		/// <summary> Exports a 3D transformation. </summary>
		[JavaInterface]
		public interface Transform3Exporter : Exporter
		{
		}

		/// <summary> Exports a bounding surface. </summary>
		[JavaInterface]
		public interface SurfaceExporter : Exporter
		{
		}

		/// <summary> Exports a cut surface (plane or curved surface through a volume). </summary>
		[JavaInterface]
		public interface CutSurfaceExporter : Exporter
		{
		}

		/// <summary> Exports vector graphics. </summary>
		[JavaInterface]
		public interface GeometryExporter : Exporter
		{
		}

		/// <summary> Exports something to display. </summary>
		[JavaInterface]
		public interface DisplayExporter : Exporter
		{
		}

		/// <summary> Exports a visibility filter on a volume. </summary>
		[JavaInterface]
		public interface VisibilityFilterExporter : Exporter
		{
		}

		/// <summary> Exports text. </summary>
		[JavaInterface]
		public interface TextExporter : Exporter
		{
		}

		/// <summary> Exports a classification (opacity and colour mapping of a volume). </summary>
		[JavaInterface]
		public interface ClassificationExporter : Exporter
		{
		}

		/// <summary> Exports a synchronisation source. </summary>
		[JavaInterface]
		public interface SyncExporter : Exporter
		{
		}

		/// <summary> Bases of the server's resource option keys. </summary>
		public sealed class ResourceConstants : Ordinal
		{
			public static readonly ResourceConstants Tuple = new ResourceConstants("Tuple", 0);

			private ResourceConstants(string name, int value) : base(name, value)
			{
			}
		}
	}
}
