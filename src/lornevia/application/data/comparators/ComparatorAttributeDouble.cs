using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.data.model;

namespace lornevia.application.data.comparators
{
	/// <summary> This comparator is used to compare the two double attributes of the given
	/// tag and index.
	/// </summary>
	[JavaInterfaces("1;java/util/Comparator;")]
	public class ComparatorAttributeDouble:java.util.Comparator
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
		/// Initialise the comparator to compare the specified attribute, and sort using ascending order.
		/// </summary>
		/// <param name="tag">Attribute of the database tag to be compared.</param>
		public ComparatorAttributeDouble(int tag):this(tag, 0)
		{
		}

		/// <summary>
		/// Initialise the comparator to compare the specified attribute, and sort using ascending order.
		/// </summary>
		/// <param name="tag">Attribute of the database tag to be compared.</param>
		/// <param name="index">Attribute of the database tag's index to be compared. </param>
		public ComparatorAttributeDouble(int tag, int index):this(tag, index, false)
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
		public ComparatorAttributeDouble(int tag, int index, bool reverse)
		{
			this.tag = tag;
			this.index = index;
			this.reverse = reverse;
			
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
				// Nulls sort first. With reverse set, that also flips, and nulls sort last.
				compare_to = -1;
			}
			else if (o2 == null)
			{
				compare_to = 1;
			}
			else
			{
				// A missing attribute reads as negative infinity, so it sorts before every real
				// value. Two missing values compare equal.
				double d1 = ((DataNode) o1).getDoubleAt(tag, index, double.NegativeInfinity);
				double d2 = ((DataNode) o2).getDoubleAt(tag, index, double.NegativeInfinity);
	
				if (d1 == d2)
				{
					compare_to = 0;
				}
				else if (d1 == double.NegativeInfinity)
				{
					compare_to = -1;
				}
				else if (d2 == double.NegativeInfinity)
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
			//Sort in descending order
			if (reverse)
			{
				// Results are only ever -1, 0 or 1, so negating them cannot overflow.
				compare_to *= - 1;
			}

			return compare_to;
		}
	}
}
