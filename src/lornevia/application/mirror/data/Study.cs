using System;
using lornevia.data.model;

namespace lornevia.application.mirror.data
{
  /// <summary>Utility class that manages the selection of partitions with a "series" axis.
  /// </summary>
  public class Study
  {
    /// <summary>Note that seriesMap should be the same size as partitions.
    /// </summary>
    /// <param name="study">The data node for the study.
    /// </param>
    /// <param name="series">A list of SeriesView objects.
    /// </param>
    /// <param name="partitions">A list of Partition objects.
    /// </param>
	  public Study(MirrorContext context, lornevia.data.model.DataNode study, java.util.List series, java.util.List partitions)
	  {
		  // Counted here; series added later through addPartition add to the count.
		  imageCount = 0;
		  this.seriesMap = new java.util.HashMap();
		  this.context = context;
		  this.study = study;
		  this.partitionList = partitions;
		  java.util.Iterator iterator = series.iterator();
		  while (iterator.hasNext())
		  {
			  Series currentSeries = (Series)iterator.next();
			  // Keyed by series node, so two series on one node keep only the last.
			  this.seriesMap.put(currentSeries.node(), currentSeries);
			  imageCount += currentSeries.imageSequence().members().size();
		  }
	  }

    /// <summary> Convenience function that extracts all the series of the partitions from
    /// the seriesMap.
    /// 
    /// </summary>
    /// <returns> an unmodifiable collection of all the series.
    /// </returns>
    public virtual java.util.Collection series()
    {
      return java.util.Collections.unmodifiableCollection(seriesMap.values());
    }

	  /// <summary> Utility method that returns the partition corresponding to the series node.  The
	  /// equality function is evaluated using series.equals().
	  /// 
	  /// </summary>
	  /// <param name="series">A nonnull node representing a data series
	  /// </param>
	  /// <returns> A partition containing the Series.
	  /// 
	  /// </returns>
      /// <invariant>  series != null;
	  /// </invariant>
	  public virtual Partition getPartition(DataNode series)
	  {
		  for (int index = 0; index < partitionList.size(); index++)
		  {
			  Partition entry = (Partition)partitionList.get(index);
			  // Linear search in list order; the first partition holding the series wins.
			  if (entry.containsSeries(series))
			  {
				  return entry;
			  }
		  }
		  // Null when no partition holds the series.
		  return null;
	  }

	  public virtual Series getSeries(DataNode series)
	  {
		  // Null when the node is not a key in the map.
		  return (Series)seriesMap.get(series);
	  }

    /// <summary> Convenience function that returns an unmodifiable list of
    /// all the partitions.
    /// 
    /// </summary>
    /// <returns> an unmodifiable list of all the partitions.
    /// </returns>
    public virtual java.util.Collection partitions()
    {
      return java.util.Collections.unmodifiableCollection(partitionList);
    }

    /// <returns> the study data node corresponding to this study.
    /// </returns>
    /// <invariant>  (node() != null);
    /// </invariant>
    public virtual lornevia.data.model.DataNode node()
    {
      return study;
    }

    /* (non-Javadoc)
    * @see java.lang.Object#toString()
    */
    public override System.String ToString()
    {
      System.Text.StringBuilder str = new System.Text.StringBuilder(GetType().FullName);
      return str.Append(':').Append(study.getStringAt(528432, 0, "")).Append('[').Append(series().size()).Append(']').ToString();
    }

    /// <summary> Returns the number of images in the study
    /// 
    /// </summary>
    /// <returns>Length
    /// 
    /// </returns>
    public virtual int getImageCount()
    {
      return imageCount;
    }


	  public virtual void addPartition(Series series, Partition partition)
	  {
		  // The series and the partition are kept in two separate places; only this call adds to
		  // both.
		  seriesMap.put(series.node(), series);
		  partitionList.add(partition);
		  imageCount += series.imageSequence().members().size();
	  }

    public readonly lornevia.data.model.DataNode study;
    private int imageCount;
    public java.util.List partitionList;
    public java.util.Map seriesMap;
    public readonly MirrorContext context;
  }
}
