/*
 * Owns one Transformer3D that is shared by a composite projector and a perspective projector built
 * on the same connection. It sets both up for agile (fast) or full-quality rendering. The
 * perspective projector copies delta priority, zoom and atomic mode from the composite projector,
 * so the two stay matched. setRenderMode sends one mode string to both projectors, and dispose
 * detaches and drops them.
 */
using System;

using com.ms.vjsharp;

namespace lornevia.imaging.volume
{
	public class ViewPipe
	{
		public ViewPipe(lornevia.toolkit.imaging.ImagingConnection connection, bool agile)
		{
			disposed = false;
			this.agile = agile;
			transformer3D = lornevia.toolkit.imaging.Transformer3D.newInstance(connection);
			compositeProjector = lornevia.toolkit.imaging.CompositeProjector.newInstance(connection);
			compositeProjector.setTransformer3D(transformer3D);
			perspectiveProjector = lornevia.toolkit.imaging.PerspectiveProjector.newInstance(connection);
			perspectiveProjector.setTransformer3D(transformer3D);
			// Agile mode renders at zoom 2 with preprocessing, atomic updates and quality 0.
			// Otherwise it uses zoom 1, no preprocessing and quality 1. Both branches pass
			// UNSHADED, so cprojQuality never doubles the value here.
			if ((agile))
			{
				compositeProjector.setZoom(2.0);
				compositeProjector.setPreprocess(1.0);
				compositeProjector.setAtomic(true);
				compositeProjector.setQuality(cprojQuality("UNSHADED", 0d, 1));
				perspectiveProjector.setQuality(pprojQuality(0.0));
			}
			else
			{
				compositeProjector.setZoom(1.0);
				compositeProjector.setPreprocess(0.0);
				compositeProjector.setAtomic(false);
				compositeProjector.setQuality(cprojQuality("UNSHADED", 1d, 1));
				perspectiveProjector.setQuality(pprojQuality(1.0));
			}
			perspectiveProjector.setDeltaPriority(compositeProjector.getDeltaPriority());
			perspectiveProjector.setZoom(compositeProjector.getZoom());
			perspectiveProjector.setAtomic(compositeProjector.getAtomic());
		}

		public virtual void dispose()
		{
			// Runs once, and later calls do nothing. Afterwards cproj, pproj and tx3 return null.
			if (!(disposed))
			{
				disposed = true;
				compositeProjector.clearVolume();
				compositeProjector.clearLight();
				compositeProjector.setTransformer3D(null);
				compositeProjector.setAmbient(null);
				compositeProjector.setConstrainer(null);
				if (!(perspectiveProjector == null))
				{
					perspectiveProjector.clearVolume();
					perspectiveProjector.clearLight();
					perspectiveProjector.setTransformer3D(null);
					perspectiveProjector.setAmbient(null);
					perspectiveProjector.setConstrainer(null);
				}
				transformer3D = null;
				compositeProjector = null;
				perspectiveProjector = null;
			}
		}

		/// <summary>
		/// Maps a quality clamped at zero onto a continuous piecewise-linear scale: 0 gives 0.3, 1
		/// gives 0.8, 2 gives 1.0 and 3 gives 2.0. Negative input is treated as 0.
		/// </summary>
		public static double pprojQuality(double quality)
		{
			double val = Math.Max(quality, 0.0);
			double tmp;
			if (val <= 1.0)
				tmp = (5.0 * val + 3.0) / 10.0;
			else if (val <= 2.0)
				tmp = (2.0 * val + 6.0) / 10.0;
			else
				tmp = val - 1.0;
			return tmp;
		}

		/// <summary>
		/// Clamps quality to the range 0 to 1, then doubles it for single-volume MaxIP, so 0.7
		/// becomes 1.4 there. The mode is compared case-insensitively.
		/// </summary>
		public static double cprojQuality(string renderMode, double quality, int numVolumes)
		{
			quality = Math.Max(quality, 0.0);
			quality = Math.Min(quality, 1.0);
			if (renderMode.ToLower() == "maxip".ToLower() && numVolumes == 1)
			{
				quality *= 2;
			}
			return quality;
		}

		public virtual bool isAgile()
		{
			return agile;
		}

		public virtual lornevia.toolkit.imaging.CompositeProjector cproj()
		{
			return compositeProjector;
		}

		public virtual lornevia.toolkit.imaging.PerspectiveProjector pproj()
		{
			return perspectiveProjector;
		}

		public virtual lornevia.toolkit.imaging.Transformer3D tx3()
		{
			return transformer3D;
		}

		/// <summary>
		/// Mode names match case-insensitively. Any name other than maxip, minip or shaded selects
		/// unshaded on both projectors.
		/// </summary>
		public virtual void setRenderMode(lornevia.toolkit.imaging.Topology.VolumeExporter vol, string render, int index)
		{
			this.setCprojRenderMode(vol, render, index);
			this.setPprojRenderMode(vol, render, index);
		}

		private void setPprojRenderMode(lornevia.toolkit.imaging.Topology.VolumeExporter vol, string render, int index)
		{
			if (render.ToLower() == "maxip".ToLower())
			{
				perspectiveProjector.setRender(lornevia.toolkit.imaging.PerspectiveProjector.RenderMode.MaxIP, vol, index);
			}
			else if (render.ToLower() == "minip".ToLower())
			{
				perspectiveProjector.setRender(lornevia.toolkit.imaging.PerspectiveProjector.RenderMode.MinIP, vol, index);
			}
			else if (render.ToLower() == "shaded".ToLower())
			{
				perspectiveProjector.setRender(lornevia.toolkit.imaging.PerspectiveProjector.RenderMode.Shaded, vol, index);
			}
			else
			{
				perspectiveProjector.setRender(lornevia.toolkit.imaging.PerspectiveProjector.RenderMode.Unshaded, vol, index);
			}
		}

		private void setCprojRenderMode(lornevia.toolkit.imaging.Topology.VolumeExporter vol, string render, int index)
		{
			if (render.ToLower() == "maxip".ToLower())
			{
				compositeProjector.setCompositing(vol, lornevia.toolkit.imaging.CompositeProjector.CompositingType.MaxIP, index);
			}
			else if (render.ToLower() == "minip".ToLower())
			{
				compositeProjector.setCompositing(vol, lornevia.toolkit.imaging.CompositeProjector.CompositingType.MinIP, index);
			}
			else if (render.ToLower() == "shaded".ToLower())
			{
				compositeProjector.setCompositing(vol, lornevia.toolkit.imaging.CompositeProjector.CompositingType.Shaded, index);
			}
			else 
			{
				compositeProjector.setCompositing(vol, lornevia.toolkit.imaging.CompositeProjector.CompositingType.Unshaded, index);
			}
		}

		/// <summary>
		/// Fixed at construction; it chooses between the two sets of projector settings.
		/// </summary>
		private bool agile;

		private lornevia.toolkit.imaging.CompositeProjector compositeProjector;

		private lornevia.toolkit.imaging.PerspectiveProjector perspectiveProjector;

		private lornevia.toolkit.imaging.Transformer3D transformer3D;

		private bool disposed;
	}
}
