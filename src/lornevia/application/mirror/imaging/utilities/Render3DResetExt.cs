/*
 * Reset extension for 3D rendering that acts only on the background and pixel range of volume
 * renderings and returns false from every other reset. Both active resets read the render
 * description stored under the displayed image and check that its modality is VOLUME, compared
 * without regard to case. Pixel-range reset is asynchronous: it asks Measurer3D for the volume's
 * pixel statistics, and StatisticsSink later rewrites four maps in each classification to span the
 * measured minimum to maximum.
 */
using System;
using lornevia.application.core.utilities;
using lornevia.application.core.interfaces;
namespace lornevia.application.mirror.imaging.utilities
{
	/// <summary> This class is an extension of the class lornevia.application.core.interfaces.Render3DReset to support registration program specific reset.
	/// </summary>
	public partial class Render3DResetExt:lornevia.application.core.interfaces.Render3DReset
	{
		private Logger m_logger;
		
		private lornevia.imaging.volume.Measurer3D m_Measurer3D;
		
		/// <summary>
		/// A single StatisticsSink serves every request; it finds the volume to update from the
		/// reply token, not from shared state.
		/// </summary>
		private lornevia.util.AsyncResult.Listener statisticsListener;
		
		public Render3DResetExt():base()
		{
			statisticsListener = new StatisticsSink(this);
			m_Measurer3D = new lornevia.imaging.volume.Measurer3D();
			m_logger = Log.getLogger(this);
			m_logger.info("Render3DResetExt instantiation started.");
			
			m_logger.info("Render3DResetExt instantiation completed.");
		}
		
		/// <summary>
		/// Like the other DataView-based resets that only return false, this one changes nothing.
		/// </summary>
		public virtual bool resetSize(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
		{
			return false;
		}
		
		public virtual bool resetCenter(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
		{
			return false;
		}
		
		public virtual bool resetDisplayedArea(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
		{
			return false;
		}
		
		public virtual bool resetOrientation(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
		{
			return false;
		}
		
		public virtual bool resetThickness(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
		{
			return false;
		}
		
		public virtual bool resetColorRange(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
		{
			return false;
		}
		
		public virtual bool resetGLTrafos(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
		{
			return false;
		}
		
		public virtual bool resetBackground(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
		{
			// The volume context factory is passed to Renderer3D.defaultValue when the default is
			// looked up.
			lornevia.core.ContextAspectFactory factory = (lornevia.core.ContextAspectFactory) lornevia.core.ContextBroker.bindToObject("#VolumeContext");
			
			lornevia.data.model.DataNode image = dv.image(pt);
			lornevia.data.model.DataSet render3D = this.render3D(image);
			System.String modality = render3D.getStringAt(537350473, 0);
			if (!System.String.Equals(modality, "VOLUME", System.StringComparison.OrdinalIgnoreCase))
				return false;
			// When the render description holds no volume entry, nothing is written but the method
			// still returns true.
			if (render3D.contains(537350403) && render3D.sizeOf(537350403) > 0)
			{
				lornevia.data.model.DataSet volume = render3D.getDataSetAt(537350403, 0);
				
				// Only the first element of the default array is written to tag 537350754, and
				// only when the array is non-null and non-empty.
				int[] maxDefault = (int[]) lornevia.imaging.volume.Renderer3D.defaultValue(volume, 537350754, factory);
				
				if (maxDefault != null && maxDefault.Length > 0)
					volume.setAt(537350754, 0, maxDefault[0]);
			}
			return true;
		}
		
		/// <summary>
		/// Only volume rendering is handled: the pixel statistics of the volume are asked for, and
		/// when they arrive its classification maps are spread over its minimum to maximum value.
		/// Other modalities return false, meaning nothing was reset.
		/// </summary>
		public virtual bool resetPixelRange(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
		{
			lornevia.data.model.DataSet render3D = this.render3D(dv.image(pt));
			if (!System.String.Equals(render3D.getStringAt(537350473, 0), "VOLUME", System.StringComparison.OrdinalIgnoreCase))
				return false;
			lornevia.data.model.DataSet volume = render3D.getDataSetAt(537350403, 0);
			// The volume is passed as both arguments. It comes back as the reply token, so the
			// completion handler knows which data set to update.
			m_Measurer3D.pixelStatistics(volume, volume).notify(statisticsListener);
			// True is returned as soon as the request is made; the maps change only later, when
			// statistics arrive.
			return true;
		}
		
		/// <summary>
		/// Reads the first data set under tag 537350401 of the image; volume() reaches through it.
		/// </summary>
		private lornevia.data.model.DataSet render3D(lornevia.data.model.DataSet image)
		{
			return image.getDataSetAt(537350401, 0);
		}
		
		private lornevia.data.model.DataSet volume(lornevia.data.model.DataSet image)
		{
			return render3D(image).getDataSetAt(537350403, 0);
		}
		
		private lornevia.data.model.DataSet geometry(lornevia.data.model.DataSet image)
		{
			return render3D(image).getDataSetAt(537350402, 0);
		}
		
		/// <summary>
		/// Writes four (position, value) pairs. The positions become lo, hi, hi, hi, and the values
		/// are the existing odd-index entries, with defaults 0, 1, 1 and 0 where missing. With lo
		/// -1000 and hi 3000 the array becomes [-1000, v1, 3000, v3, 3000, v5, 3000, v7].
		/// </summary>
		private void  resetColorRange(lornevia.data.model.DataSet classification, int tag, int lo, int hi)
		{
			double[] lhs2 = new double[8];
			lhs2[0] = lo;
			lhs2[1] = classification.getDoubleAt(tag, 1, 0d);
			lhs2[2] = hi;
			lhs2[3] = classification.getDoubleAt(tag, 3, 1d);
			lhs2[4] = hi;
			lhs2[5] = classification.getDoubleAt(tag, 5, 1d);
			lhs2[6] = hi;
			lhs2[7] = classification.getDoubleAt(tag, 7, 0d);
			double[] lhs = lhs2;
			classification.set(tag, lhs);
		}
		
		public partial class StatisticsSink : lornevia.util.AsyncResult.Listener
		{
			public StatisticsSink(Render3DResetExt enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			
			private Render3DResetExt enclosingInstance;
			public Render3DResetExt Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			private void  InitBlock(Render3DResetExt enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			/// <summary>
			/// The red, green, blue and opacity maps of every classification of the measured
			/// volume (the request's token) are reset to its pixel range.
			/// </summary>
			public virtual void completed(lornevia.util.AsyncResult result)
			{
				lornevia.data.model.DataSet volume = (lornevia.data.model.DataSet) ((lornevia.toolkit.imaging.Measure3.Reply) result.state()).token;
				lornevia.imaging.volume.Measurer3D.Reply.Statistics statistics = Enclosing_Instance.m_Measurer3D.statistic(result);
				// The minimum is floored and the maximum ceiled, so the integer range covers all
				// measured values; 12.2 to 98.7 becomes 12 to 99.
				int lo = (int) System.Math.Floor(statistics.getMinimum());
				int hi = (int) System.Math.Ceiling(statistics.getMaximum());
				// With no classification entries the loop does nothing.
				for (int i = 0; i < volume.sizeOf(537350757, 0); i++)
				{
					lornevia.data.model.DataSet classification = volume.getDataSetAt(537350757, i);
					// Tags 537350784 through 537350787 are four consecutive maps, each reset over
					// the same lo to hi range.
					for (int tag = 537350784; tag <= 537350787; tag++)
						Enclosing_Instance.resetColorRange(classification, tag, lo, hi);
				}
			}
		}
	}
}
