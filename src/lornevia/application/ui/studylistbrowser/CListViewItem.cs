/*
 * Builds list-view rows for studies and series from XML nodes. The two Add methods store the node
 * in Tag and append one cell per column after the first. Later edits (AddSubItem, UpdateSubItem,
 * UpdateAllSubItems, HasPriors) read that Tag back, so a row must be filled before it is updated.
 * Each cell's text comes from GetItemValue, which looks up the column's ident first on the node's
 * own attributes, then on a child's attributes, and formats it through FormatUtil. For studies,
 * the node also gets computed attributes for counts, availability and tagging. The image index
 * encodes both the priors state and the priority.
 */
namespace lornevia.application.ui.studylistbrowser {
  using System;
  using System.Windows.Forms;
  using System.Xml;
  using java = global::java;
  using vjco = global::com.ms.vjsharp;

  /// <summary>
  /// A listview item that is easily registered/used
  /// </summary>
  public class CListViewItem : System.Windows.Forms.ListViewItem {
    /// <summary>
    /// Set only by the two-argument constructor and exposed through Inner(); otherwise false.
    /// </summary>
    private bool m_bInner = false;
    /// <summary>
    /// Chooses between the two image index sets used by UpdatePriors: 0, 1 and 2 for normal rows,
    /// and 4, 5 and 6 for high priority rows.
    /// </summary>
    private bool m_bHighPriority = false;
    
    /// <summary>
    /// The row text is empty, so the first column shows only the image given by nImageIndex.
    /// </summary>
    public CListViewItem(int nImageIndex, bool bInner): base("", nImageIndex) {
      m_bInner = bInner;
    }
    
    public CListViewItem(int nImageIndex): base("", nImageIndex) {
    }
    
    public CListViewItem(String strText): base(strText) {
    }
    
    /// <summary>
    /// Always returns true; the return value carries no outcome of the fill.
    /// </summary>
    public virtual bool AddSubItemsFromStudyNode(CNetListView parentListView, XmlNode studyNode) {
      InsertSubItemsFromStudyNode(parentListView, studyNode);
      return true;
    }
    
    public virtual bool AddSubItemsFromSeriesNode(System.Windows.Forms.ListView parentListView, XmlNode seriesNode) {
      InsertSubItemsFromSeriesNode(parentListView, seriesNode);
      return true;
    }
    
    /// <summary>
    /// Inserts one cell at nIndex, for instance after a column has been inserted there; nIndex may
    /// equal the current count, which appends. The row must belong to a CNetListView, because the
    /// explicit cast throws for any other list view type.
    /// </summary>
    public virtual void AddSubItem(int nIndex) {
        CNetListView listView = (CNetListView)this.ListView;
        if (listView == null)
            return;

        // create a dummy, we need to insert the sub item at the right position
        if (nIndex < 0 || nIndex > this.SubItems.Count)
            return;
        // Tag must already hold a study or series node; the first Series (or Image) child, when
        // present, supplies the fallback attributes.
        XmlNode node = (XmlNode)Tag;
        XmlAttributeCollection mainAttrs = node.Attributes;
        XmlNodeList nodes = node.SelectNodes("Series");

        // Prefers the first Series child, then the Image child, so a study row falls back to its
        // first series and a series row falls back to its image.
        XmlNode n = (nodes.Count > 0) ? nodes.Item(0) : node.SelectSingleNode("Image");
        XmlAttributeCollection innerAttrs = (n == null) ? null : n.Attributes;
        ListViewItem.ListViewSubItem item = new ListViewItem.ListViewSubItem(this, GetItemValue(listView, nIndex, mainAttrs, innerAttrs));
        // Copies the row colours so the new cell matches the rest of the row.
        item.BackColor = this.BackColor;
        item.ForeColor = this.ForeColor;
        this.SubItems.Insert(nIndex, item);
    }
    
    /// <summary>
    /// Ignores an out-of-range index instead of throwing.
    /// </summary>
    public virtual void RemoveSubItem(int nIndex) {
      if (nIndex < 0 || nIndex >= this.SubItems.Count)
        return;

      this.SubItems.RemoveAt(nIndex);
    }
    
    /// <summary>
    /// Refreshes only the cell whose column ident equals strTag. Returns false only when the row is
    /// not in a list view, and returns true even when no column matches.
    /// </summary>
    public virtual bool UpdateSubItem(String strTag) {
      if (this.ListView == null)
        return false;

      ListView.ColumnHeaderCollection columns = this.ListView.Columns;
      int nCount = columns.Count;

      // From 1 cause we dont want to update the image
      for (int i = 1; i < nCount; i++)
      {
          CColumnHeader column = (CColumnHeader)columns[i];
          if (!column.getIdent().Equals(strTag))
              continue;

          XmlNode node = (XmlNode)Tag;

          XmlAttributeCollection mainAttrs = node.Attributes;

          // Unlike AddSubItem, the fallback here is the first Series, PR_Series, SR_Series or
          // KO_Series child in document order. One of them must exist, because its attributes are
          // read directly.
          XmlNode n = node.SelectSingleNode("Series | PR_Series | SR_Series | KO_Series");

          XmlAttributeCollection innerAttrs = n.Attributes;
          // The index equals i, so the cell at the column's position is rewritten; cell 0 is the
          // row text and lines up with column 0.
          int o = columns.IndexOf(columns[i]);
          this.SubItems[o].Text = GetItemValue((CNetListView)this.ListView, o, mainAttrs, innerAttrs);
          break;
      }

      return true;
    }
    
    /// <summary>Rewrites the text of every column (but the icon column) from the node.</summary>
    public virtual void UpdateAllSubItems() {
      if (this.ListView == null)
        return;
      // Each UpdateSubItem call rescans the columns for that ident, so if two columns share an
      // ident, only the first of them is refreshed.
      foreach (ColumnHeader column in this.ListView.Columns)
      {
        if (column.Index > 0)
          UpdateSubItem(((CColumnHeader)column).getIdent());
      }
    }

    /// <summary>
    /// True only when the node has a Priors child that has at least one child node; Tag must
    /// already be set.
    /// </summary>
    public virtual bool HasPriors() {
      XmlNode node = (XmlNode)Tag;
      XmlNode nodePriors = node.SelectSingleNode("Priors");

      if (nodePriors == null || nodePriors.ChildNodes.Count <= 0)
        return false;

      return true;
    }
    
    /// <summary>
    /// No priors gives image 0, or 4 when high priority. With priors, a collapsed row gets 1 or 5
    /// and an expanded row gets 2 or 6. The expanded state is read from the current image, so this
    /// call keeps it.
    /// </summary>
    public virtual void UpdatePriors() {
      if (HasPriors())
      {
        if (getHighPriority())
        {
          if (getHasExpandedPriors())
            ImageIndex = 6;
          else
            ImageIndex = 5;
        }
        else
        {
          if (getHasExpandedPriors())
            ImageIndex = 2;
          else
            ImageIndex = 1;
        }
      }
      else
      {
        if (getHighPriority())
        {
          ImageIndex = 4;
        }
        else
        {
          ImageIndex = 0;
        }
      }
    }
    
    public virtual bool getHighPriority() {
      return m_bHighPriority;
    }

    public virtual void setHighPriority(bool value) {
      m_bHighPriority = value;
    }
		
    public virtual bool Inner() {
      return m_bInner;
    }
    
    /// <summary>
    /// The expanded state is not stored anywhere else; it is inferred from the image. For example,
    /// a high priority row showing image 6 is expanded, and one showing image 2 is not.
    /// </summary>
    public virtual bool getHasExpandedPriors() {
      if (getHighPriority())
        return ImageIndex == 6;
      else
        return ImageIndex == 2;
    }
    
    /// <summary>
    /// Picks the expanded or collapsed priors image for the current priority. It does not check
    /// HasPriors, so a row without priors still gets a priors image.
    /// </summary>
    public virtual void setHasExpectedPriors(bool value) {
      if (value)
      {
        if (!getHighPriority())
          ImageIndex = 2;
        else
          ImageIndex = 6;
      }
      else
      {
        if (!getHighPriority())
          ImageIndex = 1;
        else
          ImageIndex = 5;
      }
    }
    
    /// <summary>
    /// Storing the node in Tag lets later updates reread it. The computed attributes are appended
    /// to the study node itself, so GetItemValue can show them in columns like any other attribute.
    /// </summary>
    private void InsertSubItemsFromStudyNode(CNetListView parentListView, XmlNode studyNode) {
      // Should never be called
      if (parentListView == null)
        return;

      Tag = studyNode;

      // Initially fill all the subitems of the listview item
      XmlAttributeCollection mainAttrs = studyNode.Attributes;
      XmlNodeList nodes = studyNode.SelectNodes("Series");
      // Add series count as new attribute
      XmlAttribute attr = studyNode.OwnerDocument.CreateAttribute("NbSeriesImages");
      // Starts as the series count; the image total is appended later, so three series with 10, 20
      // and 5 images give 3/35.
      attr.Value = System.Convert.ToString(nodes.Count);

      int nbImages = 0;
      XmlAttribute attr2 = studyNode.OwnerDocument.CreateAttribute("Availability");
      for (int i = 0; i < nodes.Count; i++)
      {
          XmlNode serieNode = nodes.Item(i);
          // A series without a non-empty T00653010 attribute adds nothing to the total; a
          // non-numeric value makes ToInt32 throw.
          if (serieNode.Attributes.GetNamedItem("T00653010") != null &&
              serieNode.Attributes.GetNamedItem("T00653010").Value.Length > 0)
          {
              nbImages += System.Convert.ToInt32(serieNode.Attributes.GetNamedItem("T00653010").Value);
          }
          // If one series exists only in PACS, we wont have info about the number of images there.
          if (serieNode.SelectSingleNode("SeriesXml") == null)
              attr2.Value = "Unknown";
      }

      // The value starts empty, so it becomes Yes only when every series has a SeriesXml child,
      // which includes the case of no series at all.
      if (attr2.Value.Length == 0)
          attr2.Value = "Yes";

      studyNode.Attributes.Append(attr2);
      // With no counted images, the value stays the bare series count, for example 3.
      if (nbImages > 0)
      {
          String nbImagesInPacs = "/" + nbImages;
          attr.Value = String.Concat(attr.Value, nbImagesInPacs);
      }
      studyNode.Attributes.Append(attr);


      // Tagged is added only when a KO_Series child exists. It is Only when the ClientNode already
      // says Only, and Y otherwise.
      if (studyNode.SelectSingleNode("KO_Series") != null)
      {
          attr = studyNode.OwnerDocument.CreateAttribute("Tagged");
          XmlNode clientNode = studyNode.SelectSingleNode("ClientNode");// figure out it there is tagged with something else
          if (clientNode != null && clientNode.Attributes.GetNamedItem("Tagged") != null && clientNode.Attributes.GetNamedItem("Tagged").Value.Equals("Only"))
          {
              attr.Value = "Only";
          }
          else
          {
              attr.Value = "Y";
          }
          studyNode.Attributes.Append(attr);
      }

      // Stays null when the study has no series, and then only the study's own attributes are
      // read.
      XmlAttributeCollection innerAttrs = null;
      if (nodes.Count > 0)
      {
          XmlNode inner = nodes.Item(0);
          innerAttrs = inner.Attributes;
      }

      int nbCols = parentListView.Columns.Count;

      // We need to find the index of the modality column, so we can add the default
      //   modality for the study (and not just the one from the first series)
      // Default modality is: first series modality that is not 'OT' (Other), or 'OT' otherwise.
      int nIndex_modality = -1;
      // From 1 cause we dont want to update the image
      for (int i = 1;i < nbCols;i++)
      {
          CColumnHeader column = (CColumnHeader)parentListView.Columns[i];
          if (column.getIdent().Equals("T00080060"))
          {
              nIndex_modality = i;
          }
          
          // Cells are appended in column order, so cell i lines up with column i because the row
          // text occupies cell 0.
          this.SubItems.Add(GetItemValue(parentListView, i, mainAttrs, innerAttrs));
      }

      String strDefaultModality = String.Empty;
      for (int iSerie = 0; iSerie < nodes.Count; iSerie++)
      {
          String serModality = SeriesListCtrl.getModality(nodes.Item(iSerie));
          if (!serModality.Equals("OT"))
          {
              // We have found our first non-'OT' modality.
              strDefaultModality = serModality;
              break;
          }
      }
      // The modality cell is overwritten only when a non-OT series and a modality column both
      // exist; otherwise it keeps the first series' value, which may be OT.
      if (strDefaultModality.Length > 0 && nIndex_modality >= 0)
      {
          this.SubItems[nIndex_modality].Text = strDefaultModality;
      }
    }
    
    /// <summary>
    /// Same fill as for studies, but no attributes are computed, and fallback values come from the
    /// series' Image child.
    /// </summary>
    private void InsertSubItemsFromSeriesNode(System.Windows.Forms.ListView parentListView, XmlNode seriesNode) {
      // Should never be called
      if (parentListView == null)
        return;
	
      CNetListView listView = (CNetListView)parentListView;
	
      Tag = seriesNode;

      // Initially fill all the subitems of the listview item
      XmlAttributeCollection mainAttrs = seriesNode.Attributes;
      XmlNode imageNode = seriesNode.SelectSingleNode("Image");
      XmlAttributeCollection innerAttrs = null;
      if (imageNode != null)
        innerAttrs = imageNode.Attributes;

      int nbCols = listView.Columns.Count;

      for (int i = 1; i < nbCols; i++)
        this.SubItems.Add(GetItemValue(listView, i, mainAttrs, innerAttrs));
    }
    
    /// <summary>
    /// For a multi-tag column, the ident lists tags joined by +, and each non-empty value is
    /// formatted and prefixed by the separator. For example, T1+T2 with values x and y and a
    /// separator of ", " gives ", x, y", so the result starts with the separator. Empty values are
    /// skipped, so with only T2 set the result is ", y".
    /// </summary>
    private String GetItemValue(CNetListView listView, int nItem, XmlAttributeCollection mainAttrs, XmlAttributeCollection innerAttrs) {
      if (listView == null)
        return String.Empty;

      CColumnHeader column = (CColumnHeader)listView.Columns[nItem];

      if (column.getMultiTags() == true)
      {
        System.Text.StringBuilder currentValue = new System.Text.StringBuilder(32);
        int i = 0;
        int j = column.getIdent().IndexOf("+", i);

        if (j < 0)
          j = column.getIdent().Length;

        String strTag = null;
        while ((i >= 0) && (j > i))
        {
          strTag = column.getIdent().Substring(i, (j) - (i));
          String value = GetAttrValue(strTag, mainAttrs, innerAttrs).Trim();
          if (value.Length > 0)
          {
              // The main node's T00080005 attribute, or an empty string, is passed to the
              // formatter with each value.
              String pathtype = (mainAttrs.GetNamedItem("T00080005") == null) ? "" : mainAttrs.GetNamedItem("T00080005").Value;
              value = FormatUtil.TagSpecificFormat(strTag, value, pathtype, true, true);
              currentValue.Append(column.getMultiTagsSep());
              currentValue.Append(value);
          }
          i = j = j + 1;
          if (i < (column.getIdent().Length - 1))
          {
              j = column.getIdent().IndexOf("+", i + 1);
              if (j < 0)
                  j = column.getIdent().Length;
          }
        }
        return currentValue.ToString();
      }
      else
      {
          String value = GetAttrValue(column.getIdent(), mainAttrs, innerAttrs);
          String pathType = (mainAttrs.GetNamedItem("T00080005") == null) ? "" : mainAttrs.GetNamedItem("T00080005").Value;
          value = FormatUtil.TagSpecificFormat(column.getIdent(), value, pathType, true, true);
          return value;
      }
    }
    
    /// <summary>
    /// Main attributes take precedence, and inner ones are read only when the main node lacks the
    /// attribute. A missing attribute yields an empty string rather than null.
    /// </summary>
    private String GetAttrValue(String strIdent, XmlAttributeCollection mainAttrs, XmlAttributeCollection innerAttrs) {
      XmlAttribute xmlAttribute = (XmlAttribute)mainAttrs.GetNamedItem(strIdent);
      if (xmlAttribute == null)
      {
        if (innerAttrs != null)
          xmlAttribute = (XmlAttribute)innerAttrs.GetNamedItem(strIdent);
      }

      return (xmlAttribute == null) ? "" : xmlAttribute.Value;
    }
    /// <summary>
    /// Runs the vjco clone hook, discarding its result, and returns the base shallow copy.
    /// </summary>
    [vjco.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [vjco.cor.JavaFlags(4227077)]
    public virtual Object MemberwiseClone() {
      vjco.lang.ObjectImpl.clone(this);
      return base.MemberwiseClone();
    }
  }
}
