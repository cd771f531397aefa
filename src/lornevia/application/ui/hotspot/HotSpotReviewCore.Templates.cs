using lornevia.application.imaging.utilities;
using lornevia.core;
using lornevia.data.model;

namespace lornevia.application.ui.hotspot
{
	public partial class HotSpotReviewCore
	{
		/// <summary>
		/// Shows the combined output of every active source in the viewer, each on its source's
		/// pin, and follows the viewer's currency and paging.
		/// </summary>
		private void buildViewer()
		{
			java.util.Iterator iter = activeSources.iterator();
			while (iter.hasNext())
			{
				Source source = (Source)iter.next();
				viewer.port("#DataPort").connect(this.buildPinName(source), source.getOutput());
			}
			((DataSet)viewer.getModel().select(".//viewer:Currency")[0]).addListener(currencySink);
			indexer = new DataIndexer(viewer);
			indexer.setListener(indexerSink);
		}

		/// <summary>A fresh copy of the images one hot spot shows for a source (its three views).</summary>
		private DataSet getOutputTemplate()
		{
			if (outputTemplate == null)
				outputTemplate = HotSpotUI.Model.template("hotspotreviewoutput.xml");
			return new DataSet(outputTemplate);
		}

		/// <summary>A fresh copy of the value group a hot spot's values are reported in.</summary>
		private DataSet getHotSpotValueGroupTemplate()
		{
			if (hsvgTemplate == null)
				hsvgTemplate = HotSpotUI.Model.template("hotspotvaluegroup.xml");
			return new DataSet(hsvgTemplate);
		}

		/// <summary>A fresh copy of the cross reference model the views are linked by.</summary>
		private DataSet getCrossReferenceTemplate()
		{
			if (xrefTemplate == null)
				xrefTemplate = HotSpotUI.Model.template("hotspotcrossreference.xml");
			return new DataSet(xrefTemplate);
		}

		/// <summary>Orders the images of a combined output by their instance index.</summary>
		private class InstanceIndexComparator : java.util.Comparator
		{
			public virtual int compare(object o1, object o2)
			{
				int i1 = ((DataSet)o1).getIntAt(INSTANCE_INDEX_TAG, 0, 0);
				int i2 = ((DataSet)o2).getIntAt(INSTANCE_INDEX_TAG, 0, 0);
				return i1 < i2 ? -1 : (i1 == i2 ? 0 : 1);
			}
		}
	}
}
