using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.data.model;

namespace lornevia.application.data.comparators
{
	/// <summary>
	/// This comparator is used to compare the two string attributes of the given tag and index.
	/// </summary>
	[JavaInterfaces("1;java/util/Comparator;")]
	public class ComparatorAttributeString:java.util.Comparator
	{
		/// <summary> Tag of the attribute that will be compared.
		/// 
		/// </summary>
		private int tag;
		/// <summary>Index of the attribute that will be compared.
		/// 
		/// </summary>
		private int index;
		/// <summary>Whether the comparison result should be reversed.
		/// 
		/// </summary>
		private bool reverse;

		/// <summary>
		/// Initialise the comparator to compare the specified attribute, and sort using ascending order.
		/// </summary>
		/// <param name="tag">Attribute of the database tag to be compared.</param>
		public ComparatorAttributeString(int tag):this(tag, 0)
		{
		}

		/// <summary>
		/// Initialise the comparator to compare the specified attribute, and sort using ascending order.
		/// </summary>
		/// <param name="tag">Attribute of the database tag to be compared.</param>
		/// <param name="index">Attribute of the database tag's index to be compared. </param>
		public ComparatorAttributeString(int tag, int index):this(tag, index, false)
		{
		}

		/// <summary>
		/// Initialise the comparator to compare the specified attribute, with the option to reverse the result.
		/// </summary>
		/// <param name="tag">Attribute of database-tag to be compared.</param>
		/// <param name="reverse">
		/// Whether comparison results should be reversed.  This results 
		/// in images being displayed in descending rather
		/// than ascending order.
		/// </param>
		public ComparatorAttributeString(int tag, int index, bool reverse)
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
				// Null nodes sort before all others, and after them when reverse is set.
				compare_to = - 1;
			}
			else if (o2 == null)
			{
				compare_to = 1;
			}
			else
			{
				// A missing string reads as null and sorts before any present string, including
				// the empty string.
				String s1 = ((DataNode) o1).getStringAt(tag, index, null);
				String s2 = ((DataNode) o2).getStringAt(tag, index, null);
				if (s1 == null && s2 == null)
				{
					compare_to = 0;
				}
				else if (s1 == null)
				{
					compare_to = - 1;
				}
				else if (s2 == null)
				{
					compare_to = 1;
				}
				else
				{
					// This is an ordinal comparison of characters, not culture-aware. The result
					// is clamped to -1/0/1 so that reversing it is a plain sign flip.
					compare_to = StringImpl.compareTo(s1, s2);
					if (compare_to < 0)
					{
						compare_to = - 1;
					}
					else if (compare_to > 0)
					{
						compare_to = 1;
					}
				}
			}
			//sort in descending order if reversed
			if (reverse)
			{
				compare_to *= - 1;
			}

			return compare_to;
		}
	}
}
