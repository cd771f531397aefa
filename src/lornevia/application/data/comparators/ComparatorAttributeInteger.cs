using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.data.model;

namespace lornevia.application.data.comparators
{
	/// <summary> This comparator is used to compare the two integer attributes of the given
	/// tag and index.
	/// </summary>
	[JavaInterfaces("1;java/util/Comparator;")]
	public class ComparatorAttributeInteger:java.util.Comparator
	{
		/// <summary>Tag of the attribute that will be compared.
		/// </summary>
		private int tag;
		/// <summary>Index of the attribute that will be compared.
		/// </summary>
		private int index;
		
		/// <summary>Whether the comparison result should be reversed.
		/// </summary>
		private bool reverse;	
		
		/// <summary>
		/// The default result if a compared icon has no value for compared attribute.
		/// </summary>
		/// <remarks>
		/// If an attribute is not specified, the comparator will
		/// return this value if one element is the default and the other element is not
		/// the default.  By default, the default value of system integer's minimum value
		/// (System.Int32.MinValue) is used,
		/// causing unspecified values to be sorted before all others.
		/// </remarks>
		private int defaultValue;

		/// <summary>
		/// Initialise the comparator to compare the specified attribute, and sort using ascending order.
		/// </summary>
		/// <param name="tag">Attribute of the database tag to be compared.</param>
		public ComparatorAttributeInteger(int tag):this(tag, 0)
		{
		}
		
		/// <summary>
		/// Initialise the comparator to compare the specified attribute, and sort using ascending order.
		/// </summary>
		/// <param name="tag">Attribute of the database tag to be compared.</param>
		/// <param name="index">Attribute of the database tag's index to be compared. </param>
		public ComparatorAttributeInteger(int tag, int index):this(tag, index, false, System.Int32.MinValue)
		{
		}
		
		/// <summary>
		/// Initialise the comparator to compare the specified attribute, with the option to reverse the result.
		/// </summary>
		/// <param name="tag">Attribute of database-tag to be compared.
		/// </param>
		/// <param name="reverse">
		/// Whether comparison results should be reversed.  This results in images being displayed in descending rather
		/// than ascending order.
		/// </param>
		public ComparatorAttributeInteger(int tag, int index, bool reverse):this(tag, index, reverse, System.Int32.MinValue)
		{
		}
		
		/// <summary>
		/// Initialise the comparator to compare the specified attribute using the specified default value, and sort using
		/// ascending order.
		/// </summary>
		/// <param name="tag">Attribute of the database tag to be compared.</param>
		/// <param name="defaultValue">
		/// The default result if a compared item has no value for compared attribute.
		/// </param>
		public ComparatorAttributeInteger(int tag, int index, int defaultValue):this(tag, index, false, defaultValue)
		{
		}
		
		/// <summary>
		/// Initialise the comparator to compare the specified attribute using the specified default value,
		/// and with the option to reverse the result.
		/// </summary>
		/// <param name="tag">Attribute of database-tag to be compared.</param>
		/// <param name="reverse">
		/// Whether comparison results should be reversed.  This results in images being displayed in descending rather
		/// than ascending order.
		/// </param>
		/// <param name="defaultValue">
		/// The default result if a compared item has no value for compared attribute.
		/// </param>
		public ComparatorAttributeInteger(int tag, int index, bool reverse, int defaultValue)
		{
			this.tag = tag;
			this.index = index;
			this.reverse = reverse;
			this.defaultValue = defaultValue;
		}
		
		/// <summary>
		/// Compares its two arguments for order.  Returns a negative integer,
		/// zero, or a positive integer as the first argument is less than, equal
		/// to, or greater than the second.
		/// </summary>
		public virtual int compare(Object o1, Object o2)
		{
			int compare_to = 0;
			if (o1 == o2)
			{
				compare_to = 0;
			}
			else if (o1 == null)
			{
				// Nulls sort first here. The reverse flag flips this along with the value order.
				compare_to = -1;
			}
			else if (o2 == null)
			{
				compare_to = 1;
			}
			else
			{
				// A missing attribute takes defaultValue. With the default Int32.MinValue it sorts
				// before all values. With another default, for example 100, it sorts exactly as if
				// the value were 100.
				int d1 = ((DataSet) o1).getIntAt(tag, index, defaultValue);
				int d2 = ((DataSet) o2).getIntAt(tag, index, defaultValue);
				
				if (d1 == d2)
				{
					compare_to = 0;
				}
				else if (d1 == System.Int32.MinValue)
				{
					compare_to = -1;
				}
				else if (d2 == System.Int32.MinValue)
				{
					compare_to = 1;
				}
				else if (d1 < d2)
				{
					compare_to = -1;
				}
				else if (d1 > d2)
				{
					compare_to = 1;
				}
			}
			//sort in descending order
			if (reverse)
			{
				// The result is always in -1..1, so negation is safe from overflow.
				compare_to *= - 1;
			}

			return compare_to;
		}
	}
}
