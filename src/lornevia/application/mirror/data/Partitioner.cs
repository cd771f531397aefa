/*
 * Declares the operations for sorting data nodes into studies and series and for reading them back
 * as arrays or per-node lookups, plus membership checks, reset, and loader and image-order
 * settings.
 */
using lornevia.data;
using lornevia.data.model;

namespace lornevia.application.mirror.data
{
	public interface Partitioner
	{
		Partition[] getPartitions();
		Study[] getStudies();
		DataNode[] getStudyNodes();
		Series[] getSeries();
		DataNode[] getSeriesNodes();
		Series getSeries(DataNode node);
		Study getStudy(DataNode node);
		Study addStudy(DataNode node);
		bool containsStudy(DataNode node);
		bool containsSeries(DataNode node);
		/// <summary>
		/// The comparator is an untyped java.util.Comparator.
		/// </summary>
		void setImageComparator(java.util.Comparator comparator);
		void setLoadMaster(LoadMaster loader);
		void clear();
		void addSeries(DataNode series);
	}
}
