using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using com.ms.vjsharp.lang;
using lornevia.data.model;
using static lornevia.application.ui.studylistbrowser.StudyListBrowser.Model;



namespace lornevia.application.ui.studylistbrowser
{
	/// <summary> 
	/// Summary description for CColumnHeader.
	/// </summary>
	public class CColumnHeader : ColumnHeader
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public CColumnHeader(DataSet columnDefinition)
		{

			// Both constructors reset every field to the same neutral state before reading
			// configuration, so any setting the source omits stays off, unsorted or null.
			m_XmlNode = null;

            this.columnDefinition = null;

			m_strIdent = null;
			m_bMultiTags = false;
			m_strMultiTagsSep = null;
			m_SortingOrder = SortOrder.None;

			m_ComparerType = 0;
			m_ClickEventHandler = null;
			m_bSortable = false;
            m_bQuickFilter = false;

			InitializeComponent();

            this.columnDefinition = columnDefinition;
            // Missing entries fall back to an empty ident and name and to DEF_WIDTH, so a sparse
            // definition still yields a usable header.
            m_strIdent = columnDefinition.getStringAt(ListColumn.identity, 0, "");
            Text = columnDefinition.getStringAt(ListColumn.columnName, 0, "");

            Width = columnDefinition.getIntAt(ListColumn.columnWidth, 0, DEF_WIDTH);

            // Only the exact word "Yes", in any letter case, turns sorting or quick filter on; any
            // other value, including a missing one, leaves it off.
            m_bSortable = StringImpl.equalsIgnoreCase(columnDefinition.getStringAt(ListColumn.sortable, 0, "No"), "Yes");
            m_bQuickFilter = StringImpl.equalsIgnoreCase(columnDefinition.getStringAt(ListColumn.quickFilter, 0, "No"), "Yes");

			// temp left align
			TextAlign = HorizontalAlignment.Left;
		}


    	/// <summary>
    	/// Builds the header from an XML column element; the node is kept so getContextMenuIdent
    	/// can read the Menu attribute later.
    	/// </summary>
    	public CColumnHeader(XmlNode XmlNodeColumn)
		{
			
			m_XmlNode = null;

            columnDefinition = null;

			m_strIdent = null;
			m_bMultiTags = false;
			m_strMultiTagsSep = null;
			m_SortingOrder = SortOrder.None;

			m_ComparerType = 0;
			m_ClickEventHandler = null;
			m_bSortable = false;
            m_bQuickFilter = false;

			InitializeComponent();

			m_XmlNode = XmlNodeColumn;

			// Read ident of column
			XmlNode IdentNode = XmlNodeColumn.SelectSingleNode("@Ident");
			if( (IdentNode != null) ) 
			{
				m_strIdent = IdentNode.Value;
			}

			//read name of column
			XmlNode NameNode = XmlNodeColumn.SelectSingleNode("@Name");
			if( (NameNode != null) ) 
			{
				// Ampersands in the configured name are shown as spaces, so "Study&Date" appears
				// as "Study Date".
				Text = NameNode.Value.Replace("&", " ");
			}

			//read width of column
			XmlNode Width = XmlNodeColumn.SelectSingleNode("@Width");
			if ( (Width != null) )
			{
				// A Width attribute that is not a whole number makes Convert.ToInt32 throw, so the
				// header is not created.
				this.Width = Convert.ToInt32( Width.Value );
			}
			else
			{
				this.Width = DEF_WIDTH;
			}

			//read multitags sep of column
			XmlNode MultiSep = XmlNodeColumn.SelectSingleNode("@MultiTagsSep");
			// The mere presence of MultiTagsSep marks the column as multi-tag; an empty value
			// leaves the separator null while the flag is still true.
			m_bMultiTags = false;
			if( (MultiSep != null) )
			{
				m_bMultiTags = true;
				if( (MultiSep.Value.Length != 0) )
				{
					m_strMultiTagsSep = MultiSep.Value;
				}
			}

			XmlNode Sortable = XmlNodeColumn.SelectSingleNode("@Sortable");
			// Unlike the data-definition constructor, this comparison is case sensitive: only
			// "YES" enables sorting or quick filter.
			if( (Sortable != null) && (Sortable.Value == "YES")){
				m_bSortable = true;
			}

			XmlNode QuickFilter = XmlNodeColumn.SelectSingleNode("@QuickFilter");
			if( (QuickFilter != null) && (QuickFilter.Value == "YES")){
				m_bQuickFilter = true;
			}


			//read ClickEvent
			XmlNode ClickEvent = XmlNodeColumn.SelectSingleNode("Event[@Ident=\"Click\"]");
			// Only the Handler of the child Event whose Ident is "Click" is read; without one the
			// handler stays null.
			if( (ClickEvent != null) )
			{
				if( (ClickEvent.Attributes.GetNamedItem("Handler") != null) && 
					(ClickEvent.Attributes.GetNamedItem("Handler").Value != null) )
				{
					m_ClickEventHandler = ClickEvent.Attributes.GetNamedItem("Handler").Value;
				}
			}


			// temp left align
			TextAlign = HorizontalAlignment.Left;
		}
		#endregion	
		
		
		#region	Protected Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion


		#region Public Methods

		/// <summary>
		/// invert the sorting order
		/// </summary>
		public virtual void ReverseSortingOrder() 
		{
			// Any order other than Ascending, including None, flips to Ascending, so the first
			// reversal of an unsorted column sorts ascending.
			if(m_SortingOrder.Equals(SortOrder.Ascending)) 
			{
				m_SortingOrder = SortOrder.Descending;
			} 
			else 
			{
				m_SortingOrder = SortOrder.Ascending;
			}
		}



		/// <summary>
		/// returns the contextual menu ident
		/// </summary>
		public virtual string getContextMenuIdent()
		{

			XmlNode MenuNode = null;
			// Headers built from a data definition have no XML node and therefore never report a
			// context menu.
			if( m_XmlNode != null )
			{
				MenuNode = m_XmlNode.SelectSingleNode("@Menu");
			}
			 
			
			return ((MenuNode != null)?MenuNode.Value:null);
		}

		/// <summary>
		/// returns ident
		/// </summary>
		public virtual String getIdent()
		{
			return m_strIdent;
		}
        		/// <summary>
		/// returns true if the column contains multiple tags and false otherwise
		/// </summary>
		public virtual bool getMultiTags() 
		{
			return m_bMultiTags;
		}

		/// <summary>
		/// Get seperator for multiple tags
		/// </summary>
		public virtual String getMultiTagsSep() 
		{
			return m_strMultiTagsSep;
		}



		/// <summary>
		/// returns true if the list should be sortable by this column and false otherwise
		/// </summary>
		public virtual bool getSortable() 
		{
			return m_bSortable;
		}

        /// <summary>
        /// returns true if quick filter available on column
        /// </summary>
     
        public virtual bool getQuickFilter()
        {
            return m_bQuickFilter;
        }


		/// <summary>
		/// Get the current sorting order for this column
		/// </summary>
		public virtual SortOrder getSortingOrder() 
		{
			return m_SortingOrder;
		}

		/// <summary>
		/// Set the sorting order for the column
		/// </summary>
		public virtual void setSortingOrder(SortOrder value) 
		{
			m_SortingOrder = value;
		}


		/// <summary>
		/// Get the comparer type for this column
		/// </summary>
		public virtual int getComparerType() 
		{
			return m_ComparerType;
		}

		/// <summary>
		/// Set the comparer type for this column
		/// </summary>
		public virtual void setComparerType(int value) 
		{
			m_ComparerType = value;
		}

		/// <summary>
		/// Get the Event Handler for this column
		/// </summary>
		public virtual String getEventHandler() 
		{
			return m_ClickEventHandler;
		}


		#endregion


		#region Variables

		/// <summary>
		/// Xml description of the column
		/// </summary>
		private XmlNode m_XmlNode;

        private DataSet columnDefinition;

        /// <summary>
		/// Default value to width of the column
		/// </summary>
		private const int DEF_WIDTH = 100;

		/// <summary>
		/// Indentefier of the column
		/// </summary>
		private string m_strIdent;

		/// <summary>
		/// Y/N whether the column contains multiple tags
		/// </summary>
		private bool m_bMultiTags;

		/// <summary>
		/// Seperator for multiple tags
		/// </summary>
		private string m_strMultiTagsSep;

		/// <summary>
		/// the current sorting order of the column
		/// </summary>
		private SortOrder m_SortingOrder;


		/// <summary>
		/// represnts the class that should be used to compare the elements in this column
		/// </summary>
		/// <remarks>
		/// either dicom data or database data
		///</remarks>
		private int m_ComparerType; 

		/// <summary>
		/// Name of the Event Handler that is called when the column is double clicked.
		/// </summary>
		/// <remarks>
		/// Only valid if not null.
		///</remarks>
		private string m_ClickEventHandler;
		
		/// <summary>
		/// Booleab to set whether this column is sortable or not
		/// </summary>
		private bool m_bSortable;

        /// <summary>
        /// Boolean to set whether this column is quick searchable or not
        /// </summary>
        private bool m_bQuickFilter;

		#endregion

		#region attributes

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion
	}
}
