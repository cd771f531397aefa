/*
 * Orders list view items by the text of one sub-item column, compared as text, as a date or as an
 * integer according to a type code from eComparerType, ascending or descending. Column, type and
 * order are set in the constructor; column and order can change later through the setters and
 * ReverseSortingOrder, so one instance can be reused when the sort column or direction changes.
 * Compare casts both arguments to ListViewItem, so it works only on list view items.
 */
namespace lornevia.application.ui.studylistbrowser {
  using System;
  using System.Collections;
  using System.Globalization;
  using System.Windows.Forms;
  using java = global::java;
  using vjco = global::com.ms.vjsharp;


  [vjco.cor.JavaInterfaces("1;System/Collections/IComparer;")]
  public class CListViewItemComparer : System.Collections.IComparer {
    /// <summary>
    /// Holds the patterns the date comparison tries; it is public, so replacing it after
    /// construction changes which texts count as dates.
    /// </summary>
    [vjco.cor.JavaFlags(0)]
    public System.String[] formats;
    private int m_nColumn = 0;
    /// <summary>
    /// Holds one of the eComparerType constants; any other value skips every switch case and makes
    /// Compare return 0 for every pair.
    /// </summary>
    private int m_ComparerType = eComparerType.StringComparer;
    /// <summary>
    /// None acts as descending in Compare, because only Ascending takes the branches that put X
    /// first.
    /// </summary>
    private System.Windows.Forms.SortOrder m_SortingOrder = System.Windows.Forms.SortOrder.None;
    public CListViewItemComparer(int nColumn, int type, System.Windows.Forms.SortOrder sortingOrder): base() {
      // Dates are matched against date+time, date only, then time only, all in the current
      // culture.
      formats = new System.String[new java.lang.Integer(3).intValue()];
      // The first pattern joins the short date and long time patterns with no separator between
      // them.
      formats[new java.lang.Integer(0).intValue()] = new java.lang.StringBuffer(2).append(System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern).append(System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern).ToString();
      formats[new java.lang.Integer(1).intValue()] = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
      formats[new java.lang.Integer(2).intValue()] = System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern;
      m_nColumn = nColumn;
      m_ComparerType = type;
      m_SortingOrder = sortingOrder;
    }
	
    /// <summary>
    /// Items too short to have the sorted column come first, whatever the sort order: X missing
    /// gives -1, Y missing gives 1, and both missing gives -1 + 1 = 0.
    /// </summary>
    public virtual int Compare(Object obj1, Object obj2) {
      ListViewItem listViewItemX = (ListViewItem)obj1;
      ListViewItem listViewItemY = (ListViewItem)obj2;

      // Prevent unnecessary sorting
      if (m_nColumn >= listViewItemX.SubItems.Count || m_nColumn >= listViewItemY.SubItems.Count)
        return (m_nColumn >= listViewItemX.SubItems.Count ? -1 : 0) + (m_nColumn >= listViewItemY.SubItems.Count ? 1 : 0);

      int result = 0;

      switch (m_ComparerType)
      {
        case eComparerType.StringComparer:
        {
            // Comparison ignores case and uses the current UI culture; descending swaps the
            // arguments instead of negating the result.
            if (m_SortingOrder == System.Windows.Forms.SortOrder.Ascending)
            {
                result = String.Compare(listViewItemX.SubItems[m_nColumn].Text,
                                       listViewItemY.SubItems[m_nColumn].Text, true, System.Globalization.CultureInfo.CurrentUICulture);
            }
            else
            {
                result = String.Compare(listViewItemY.SubItems[m_nColumn].Text,
                                        listViewItemX.SubItems[m_nColumn].Text, true, System.Globalization.CultureInfo.CurrentUICulture);
            }
            break;
        }
        case eComparerType.DateComparer:
        {
            String sX = listViewItemX.SubItems[m_nColumn].Text.Trim();
            String sY = listViewItemY.SubItems[m_nColumn].Text.Trim();
            
            // Empty and unparsable dates sort after valid ones in both orders, because these
            // returns bypass the sort-order check.
            if (sX.Length == 0)
                return sY.Length == 0 ? 0 : 1;
            if (sY.Length == 0)
                return -1;

            // Today is only a starting value; every parse failure returns before the dates are
            // compared.
            System.DateTime dtX = System.DateTime.Today;
            try 
            {
              // Each entry of formats is tried with a null provider, so the current culture
              // applies; a text matching none of them throws, which is caught below.
              dtX = System.DateTime.ParseExact(sX, formats, null, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
            }
            catch (Exception x)
            {
                // X did not parse: if Y does not parse either they tie, otherwise X sorts after Y.
                try
                {
                    System.DateTime.ParseExact(sY, formats, null, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
                }
                catch (Exception y)
                {
                    return 0;
                }
                return 1;
            }
            
            System.DateTime dtY = System.DateTime.Today;
            try 
            {
                dtY = System.DateTime.ParseExact(sY, formats, null, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
            } 
            catch (Exception x)
            {
                // Only Y failed to parse, so the valid X sorts first.
                return -1;
            }
            
            if (m_SortingOrder == System.Windows.Forms.SortOrder.Ascending)
                result = System.DateTime.Compare(dtX, dtY);
            else
                result = System.DateTime.Compare(dtY, dtX);

            break;
        }
        case eComparerType.IntegerComparer:
        {
            int nX = 0;
            int nY = 0;

            // If either value fails to parse, the one not yet parsed stays 0; nY stays 0 even when
            // only nY failed, and nX as well when nX failed first.
            try
            {
                // Example: "12" against "abc" in ascending order gives nX = 12 and nY = 0, so the
                // result is 12 and "abc" sorts before "12".
                nX = System.Convert.ToInt32(listViewItemX.SubItems[m_nColumn].Text);
                nY = System.Convert.ToInt32( listViewItemY.SubItems[m_nColumn].Text);
            }
            catch (Exception x)
            {              
            }
            finally
            {
                // Plain subtraction can overflow for values of opposite sign near the int limits.
                if (m_SortingOrder == System.Windows.Forms.SortOrder.Ascending)
                    result = nX - nY;
                else
                    result = nY - nX;
            }
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// A comparer created with None sorts descending by default and flips to Ascending here.
    /// </summary>
    public virtual void ReverseSortingOrder() {
      if (m_SortingOrder == System.Windows.Forms.SortOrder.Ascending)
        m_SortingOrder = System.Windows.Forms.SortOrder.Descending;
      else
        m_SortingOrder = System.Windows.Forms.SortOrder.Ascending;
    }

    public virtual int getColumn() {
      return m_nColumn;
    }

    /// <summary>
    /// Changing the column leaves the sort order as it is; the order is set separately.
    /// </summary>
    public virtual void setColumn(int value) {
      m_nColumn = value;
    }

    public virtual System.Windows.Forms.SortOrder getSortingOrder() {
      return m_SortingOrder;
    }

    public virtual void setSortingOrder(System.Windows.Forms.SortOrder value) {
      m_SortingOrder = value;
    }

    /// <summary>
    /// Comparer type constants
    /// </summary>
    [vjco.cor.JavaFlags(33), vjco.cor.InnerAttribute()]
    public class eComparerType {  
        // definitions
        public const int StringComparer = 0;
        /// <summary>
        /// These codes are passed as a plain int to the comparer's constructor and matched in the
        /// Compare switch.
        /// </summary>
        public const int DateComparer = 1;
        public const int IntegerComparer = 2;

        /// <summary>
        /// Keeps the enclosing comparer; nothing else in this class reads it.
        /// </summary>
        [vjco.cor.JavaFlags(0x8002)]
        private CListViewItemComparer ni = null;

        /// <summary>
        /// A null enclosing instance is rejected by throwing.
        /// </summary>
        public eComparerType(CListViewItemComparer enclosingInstance) {
            ni = enclosingInstance;
            if (enclosingInstance == null)
                throw new System.NullReferenceException();
        }
        [vjco.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [vjco.cor.JavaFlags(4227077)]
        public virtual Object MemberwiseClone() {
          vjco.lang.ObjectImpl.clone(this);
          return base.MemberwiseClone();
        }
        [vjco.cor.JavaFlags(4227073)]
        public override System.String ToString() {
          return vjco.lang.ObjectImpl.jloToString(this);
        }
    }
    /// <summary>
    /// Calls vjco.lang.ObjectImpl.clone on this item, then returns the shallow copy made by the
    /// base MemberwiseClone.
    /// </summary>
    [vjco.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [vjco.cor.JavaFlags(4227077)]
    public virtual Object MemberwiseClone() {
      vjco.lang.ObjectImpl.clone(this);
      return base.MemberwiseClone();
    }
    /// <summary>
    /// The text comes from vjco.lang.ObjectImpl.jloToString, not from the default object ToString.
    /// </summary>
    [vjco.cor.JavaFlags(4227073)]
    public override System.String ToString() {
      return vjco.lang.ObjectImpl.jloToString(this);
    }
  }
}
