namespace lornevia.data
{
	/// <summary> This interface defines the interface to a PointIndexer to be used by a Point model.</summary>
	public interface PointIndexer
	{
		/// <summary> Returns the number of points in this index.</summary>
		
		int count();
		
		/// <summary> Return the indexed Point for the specified position.</summary>
		
		DataPoint point(int index);
		
		/// <summary> Returns the indices of the points equal to the input Point.<p>
		/// 
		/// If the DataPoint requested in a subclass is not found, lower index   
		/// of an adjacent DataPoint should be returned.
		/// </summary>
		
		int[] seekIndices(DataPoint point);
		
		/// <summary> Returns the indices of all the Point in the specified index range. </summary>
		
		int[] getPointIndices(int position, int length);
		
		/// <summary> Returns the indices of all the Point in the specified range of indices. </summary>
		
		int[] getPointIndices(int position);
	}
}
