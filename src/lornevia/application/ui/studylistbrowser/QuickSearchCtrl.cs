/*
 * A search panel that collects a patient name, patient ID, accession number, an optional study
 * date range, a priors flag and one extra field, builds a QuickSearch Filter from them and hands
 * it to a controller's public ApplyFilter method through reflection. The constructor builds the
 * controls and picks the first-focus control. AddExtraFieldsForSearch fills the extra-field list,
 * and SetController must be called before any search runs. Text and checkbox handlers only enable
 * the Go and Clear All buttons; Clear resets everything. Leave and Enter handlers track focus so a
 * search can return the cursor to the field the user left.
 */
namespace lornevia.application.ui.studylistbrowser
{
	using System;
	using lornevia.application.ui.studylistbrowser.filters;

	/// <summary>
	/// Summary description for QuickSearchCtrl.
	/// </summary>
	public class QuickSearchCtrl : System.Windows.Forms.UserControl
	{
		//--
		#region Load resource

		private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];

		/// <summary>
		/// Passed together with fileBase to the resource manager, which uses both to find the
		/// string table for a key.
		/// </summary>
		private static java.lang.Class klass = java.lang.Class.FromType(typeof(QuickSearchCtrl));
		private static System.String fileBase = "lornevia.application.ui.studylistbrowser.StudyListResource";
		public static System.String getStringResource(System.String key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		/// <summary>
		/// Lazily binds the shared manager by name through ContextBroker and keeps it in the
		/// one-slot static array, which also serves as the lock object because the array itself is
		/// never null.
		/// </summary>
		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			if (lrm[0]==null)
			{
				lock(lrm)
				{
					// Checked again inside the lock so that when two threads both see null, only
					// the first one binds and the second reuses the result.
					if (lrm[0] == null)
						lrm[0] = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
				}
			}
			return lrm[0];
		}

		#endregion

		#region CONSTRUCTOR

		/// <summary>
		/// The order matters: InitializeComponent creates the designer controls, createUserControls
		/// adds the combo box, and only then can handlers be attached to those fields.
		/// </summary>
		public QuickSearchCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			System.String temp;
			// With temp set to NAME, the case-insensitive comparisons below choose the patient
			// name box as the first-focus control.
			temp = "NAME";

			createUserControls();

			m_FromDate.ValueChanged += new System.EventHandler(this.dateValueChanged);

			m_ToDate.ValueChanged += new System.EventHandler(this.dateValueChanged);

			// The prompt is set before the TextChanged handler is attached at the next steps, so
			// this assignment does not run ExtraFieldCB_TextChanged.
			m_ExtraFieldsCB.Text = getStringResource("SelectAField");

			m_ExtraFieldsCB.setReadOnly(true);

			m_ExtraFieldsCB.TextChanged += new System.EventHandler(this.ExtraFieldCB_TextChanged);

			this.Font = new System.Drawing.Font(getStringResource("MicrosoftSansSerifFontFamily"),
				8.25F,System.Drawing.FontStyle.Regular,
				System.Drawing.GraphicsUnit.Point, 0);

			// The height is recorded after the font is applied; OnResize treats it as the baseline
			// it grows from and shrinks back to.
			m_nHeight = this.Size.Height;


			if (temp != null)
			{
				if (System.String.Compare(temp,"NAME",true) == 0)
				{
					m_InitialFocusedControl = m_PatientNameEdit;
				}
				else if (System.String.Compare(temp,"ID",true) == 0)
				{
					m_InitialFocusedControl = m_PatientIDEdit;
				}
				else if (System.String.Compare(temp,"ACCESSION",true) == 0)
				{
					m_InitialFocusedControl = m_AccessionNoEdit;
				}
			}
		}

		#endregion
		//--


		// methods

		#region SetController
		public virtual void  SetController(System.Object oController)
		{
			// GoSearch finds ApplyFilter on this object by name, so any object with such a public
			// method works; if none is found, the search does nothing.
			m_oController = oController;
		}
		#endregion

		#region AddExtraFieldsForSearch
		/// <summary>
		/// Each node's resolved Name becomes a combo item and maps to the node's Ident attribute; a
		/// repeated name is listed twice but keeps only the last Ident. An empty node list hides
		/// both the combo box and its edit box.
		/// </summary>
		public virtual void  AddExtraFieldsForSearch(System.Xml.XmlNodeList nodes)
		{
			m_ExtraFieldTable = new java.util.HashMap(nodes.Count);
			
			m_ExtraFieldsCB.Items.Clear();

			for (int i = 0;i < nodes.Count;i++)
			{
				System.Xml.XmlNode node = nodes.Item(i);
				System.String temp = StudyListXmlUtil.resolveItem(node, "Name");
				m_ExtraFieldsCB.Items.Add(temp);
				m_ExtraFieldTable.put(temp, node.Attributes.GetNamedItem("Ident").Value);
			}

			m_ExtraFieldsCB.Visible = (m_ExtraFieldTable.size() > 0)?true:false;
			
			m_ExtraFieldsEdit.Visible = (m_ExtraFieldTable.size() > 0)?true:false;
		}
		#endregion


		#region Clear

		/// <summary>
		/// Setting the text boxes to empty runs their TextChanged handlers, but those act only on
		/// non-blank text, so the buttons stay disabled. Unchecking the date boxes runs their
		/// handlers, which disable the date pickers.
		/// </summary>
		public virtual void  Clear()
		{
			m_ExtraFieldsCB.SelectedIndex = - 1;

			m_ExtraFieldsCB.Text = getStringResource("SelectAField");

			m_PatientNameEdit.Text = "";

			m_PatientIDEdit.Text = "";

			m_AccessionNoEdit.Text = "";

			m_PriorsCB.Checked = false;
			m_PriorsCB.Enabled = false;

			m_FromDate.Value = System.DateTime.Today;

			m_FromDate.Update();

			m_FromCB.Checked = false;

			m_ToDate.Value = System.DateTime.Today;

			m_ToDate.Update();

			m_ToCB.Checked = false;

			m_GoBtn.Enabled = false;

			m_ClearAll.Enabled = false;

			m_ExtraFieldsEdit.Text = "";

			m_ExtraFieldsEdit.Enabled = false;

			// Cleared so that Search_Click does not return focus to a field from before the reset.
			m_LastFocusedControl = null;

			this.Update();
		}
		#endregion
		//--
		#region PriorsEnabledInSearchChanged

		public virtual void  PriorsEnabledInSearchChanged()
		{
			// when from search changed, just uncheck the check box
			m_PriorsCB.Checked = false;
		}

		#endregion
		//--

		// dispose
		#region Designer Created Code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Control Event Handlers
		/// <summary>
		/// When the client area is too narrow to show the Go button's right edge, the control grows
		/// 10 pixels taller once and turns on auto-scroll. Example: Go at x 600 with width 75 gives
		/// 675, so a width of 650 grows the control. Once the button fits again, auto-scroll is
		/// turned off and the height returns to m_nHeight.
		/// </summary>
		private void OnResize(System.Object sender, System.EventArgs e)
		{
			if (this.DesignMode)
			{
			}
			else if (this.ClientSize.Width <= m_GoBtn.Location.X + m_GoBtn.Size.Width)
			{
				if (m_nHeight == this.Size.Height)
				{
					this.Size = new System.Drawing.Size( this.Size.Width, this.Size.Height + 10);
					this.AutoScroll = true;
					this.AutoScrollMargin = new System.Drawing.Size( 5, 5);
				}
			}
			else
			{
				this.AutoScroll = false;
				if (m_nHeight < this.Size.Height)
				{
					this.Size = new System.Drawing.Size( this.Size.Width, m_nHeight);
				}
			}
		}

		/// <summary>
		/// The name, ID and accession handlers only enable the buttons; deleting the text leaves
		/// them enabled until Clear runs.
		/// </summary>
		private void PatientName_TextChanged(System.Object sender, System.EventArgs e)
		{
			if (System.String.Copy(m_PatientNameEdit.Text).Trim().Length > 0)
			{
				m_GoBtn.Enabled = true;

				m_ClearAll.Enabled = true;
			}
		}

		private void m_PatientID_TextChanged(System.Object sender, System.EventArgs e)
		{
			if (System.String.Copy(m_PatientIDEdit.Text).Trim().Length > 0)
			{
				m_GoBtn.Enabled = true;

				m_ClearAll.Enabled = true;
			}
		}

		private void m_Accession_TextChanged(System.Object sender, System.EventArgs e)
		{
			if (System.String.Copy(m_AccessionNoEdit.Text).Trim().Length > 0)
			{
				m_GoBtn.Enabled = true;

				m_ClearAll.Enabled = true;
			}
			
			m_PriorsCB.Enabled = IsPriorsCBEnabled();
		}

		/// <summary>
		/// The priors box is enabled once an accession number, a date bound or an extra-field value is given.
		/// </summary>
		private bool IsPriorsCBEnabled()
		{
			// Patient name and ID alone do not enable priors; only an accession number, either
			// date bound or extra-field text does.
			if (System.String.Copy(m_AccessionNoEdit.Text).Trim().Length > 0
				|| m_FromCB.Checked
				|| m_ToCB.Checked
				|| (System.String.Copy(m_ExtraFieldsEdit.Text).Trim().Length > 0))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Unchecking disables only the picker; the Go button stays enabled.
		/// </summary>
		private void FromCB_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (m_FromCB.Checked)
			{
				m_GoBtn.Enabled = true;

				m_FromDate.Enabled = true;

				m_ClearAll.Enabled = true;
			}
			else
			{
				m_FromDate.Enabled = false;
			}
			m_PriorsCB.Enabled = IsPriorsCBEnabled();
		}

		private void ToCB_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (m_ToCB.Checked)
			{
				m_GoBtn.Enabled = true;

				m_ToDate.Enabled = true;

				m_ClearAll.Enabled = true;
			}
			else
			{
				m_ToDate.Enabled = false;
			}
			m_PriorsCB.Enabled = IsPriorsCBEnabled();
		}

		/// <summary>
		/// Clicking Go takes focus to the button, so the last field the user left gets focus back
		/// after the search.
		/// </summary>
		private void Search_Click(System.Object sender, System.EventArgs e)
		{
			GoSearch();

			if (m_LastFocusedControl != null)
			{
				SetFocusToControl(m_LastFocusedControl);
			}
		}

		/// <summary>
		/// Builds a new filter each time, adds one field per non-blank input, and passes it to the
		/// controller. An input that is exactly "*" adds no criterion. The description helper is
		/// created on first use and reused after that.
		/// </summary>
		private void GoSearch()
		{
			if (m_DescHelper==null)
				m_DescHelper = new FilterDescrHelper(true);

			Filter curFilter = new Filter("QuickSearch", m_DescHelper);

			System.Xml.XmlNode thenode = null;
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><Filter/>");

			//name of filter
			System.Xml.XmlAttribute attr = doc.CreateAttribute("Name", curFilter.getName());

			thenode = doc.SelectSingleNode("Filter");

			thenode.Attributes.Append(attr);
			
			if (thenode != null)
			{
				curFilter.setXmlNode(thenode);
			}

			curFilter.setIsNew(true);

			// A name in double quotes is used as typed, without the quotes. Otherwise the text is
			// split at commas into last, first and middle names, each is passed through
			// FormatUtil.convert, and the parts are joined with ^. Example: "Smith, John, A" gives
			// Smith, then John, then A.
			if (System.String.Copy(m_PatientNameEdit.Text.TrimEnd()).Length > 0)
			{
				if (System.String.Compare(m_PatientNameEdit.Text, "*") != 0)
				{
					System.String keyValue = m_PatientNameEdit.Text.TrimEnd();

					if (keyValue.Length > 1 && (keyValue.ToCharArray())[0] == '"' && (keyValue.ToCharArray())[keyValue.Length-1] == '"')
					{
						keyValue = FormatUtil.convert(keyValue.Substring(1, keyValue.Length-2));
					}
					else 
					{
						//last name, i.e. LastName, FirstName and MiddleName
						System.String strFirstName, strLastName, strMiddleName;
						strFirstName = "";
						strMiddleName = "";

						int nIndx = keyValue.IndexOf(',');
						// Requiring an index above zero means text that starts with a comma is
						// taken whole as the last name.
						if (nIndx > 0)
						{
							strLastName = keyValue.Substring(0, nIndx);
							if (nIndx < keyValue.Length - 1) 
								keyValue = keyValue.Substring(nIndx + 1);
							else
								keyValue = "";
							
							keyValue = keyValue.Trim();

							nIndx = keyValue.IndexOf(',');
							if (nIndx > 0)
							{
								strFirstName = keyValue.Substring(0, nIndx);
								if (nIndx < keyValue.Length - 1) 
									keyValue = keyValue.Substring(nIndx + 1);
								else
									keyValue = "";
								
								keyValue = keyValue.Trim();

								nIndx = keyValue.IndexOf(',');
								// Any text after a third comma is dropped.
								if (nIndx > 0)
								{
									strMiddleName = keyValue.Substring(0, nIndx);
								}
								else
								{
									strMiddleName = keyValue;
								}
							}
							else
							{
								strFirstName = keyValue;
							}
						}
						else
						{
							strLastName = keyValue;
						}
						keyValue = FormatUtil.convert(strLastName);
						
						if (!System.String.Equals(strFirstName , ""))
						{
							keyValue = keyValue +  "^" + FormatUtil.convert(strFirstName);
							
							if (!System.String.Equals(strMiddleName, ""))
								keyValue = keyValue + "^" + FormatUtil.convert(strMiddleName);
						}
					}

					curFilter.UpdateField("T00100010", //patient name
						0, 
						keyValue,
						false);

				}
			}

			if (System.String.Copy(m_PatientIDEdit.Text.TrimEnd()).Length > 0)
			{
				if (System.String.Compare(m_PatientIDEdit.Text, "*") != 0)
				{
					curFilter.UpdateField("T00100020", //patient id
						0, 
						FormatUtil.convert(m_PatientIDEdit.Text.TrimEnd()),
						false);
				}
			}

			if (System.String.Copy(m_AccessionNoEdit.Text.TrimEnd()).Length > 0)
			{
				if (System.String.Compare(m_AccessionNoEdit.Text, "*") != 0)
				{
					curFilter.UpdateField("T00080050", //AccessionNumber
						0, 
						FormatUtil.convert(m_AccessionNoEdit.Text.TrimEnd()),
						false);
				}
			}

			// An unchecked bound is replaced by the picker's MinDate or MaxDate, so checking only
			// one box gives an open-ended range.
			if (m_FromCB.Checked || m_ToCB.Checked)
			{
				System.DateTime from, to;
				if (m_FromCB.Checked)
				{
					from = m_FromDate.Value;
				}
				else
				{
					from = m_FromDate.MinDate;
				}

				if (m_ToCB.Checked)
				{
					to = m_ToDate.Value;
				}
				else
				{
					to = m_ToDate.MaxDate;
				}

				// If the range is reversed, a warning is shown and the method returns before the
				// controller is called, so no search runs.
				if (from.Ticks > to.Ticks)
				{
					System.String strTmp = getStringResource("InvalidStudyDateRange");
					System.Windows.Forms.MessageBox.Show(this, strTmp, getStringResource("Error"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);

					m_FromDate.Focus();
					return;
				}
				else
				{
					// In a .NET custom format the / stands for the current culture's date
					// separator, so the text can differ between machines.
					System.String strfrom = from.ToString("yyyy/MM/dd");
					System.String strto = to.ToString("yyyy/MM/dd");

					curFilter.UpdateField("StudyDateTimeRange",  //studydate
						3, 
						"<DateRange>" + strfrom + "," + strto + "</DateRange>",
						false);					
				}
			}

			if (m_PriorsCB.Checked)
			{
				// The value is empty; adding the Priors field is what marks the request.
				curFilter.UpdateField("Priors", 0, "", false);
			}

			// The combo handlers keep its text either a listed name or the prompt, and the map
			// turns the displayed name back into its Ident key.
			if (m_ExtraFieldsEdit.Enabled && !System.String.Equals(m_ExtraFieldsEdit.Text, ""))
			{
				System.String strKey = (System.String) m_ExtraFieldTable.get(m_ExtraFieldsCB.Text);
				curFilter.UpdateField(strKey,
					0, 
					FormatUtil.convert(m_ExtraFieldsEdit.Text),
					false);
			}

			System.Type klass = m_oController.GetType();

			System.Reflection.MethodInfo mi;
			// GetMethod matches by name only, so the controller needs exactly one public
			// ApplyFilter; with overloads it throws AmbiguousMatchException. The true argument is
			// passed as a boxed java.lang.Boolean.
			mi = klass.GetMethod("ApplyFilter");

			if (mi != null)
				mi.Invoke(m_oController, new System.Object[]{curFilter, java.lang.Boolean.TRUE});
		}
	
		/// <summary>
		/// Focus goes to the first-focus control chosen in the constructor, or to the patient name
		/// box if none was chosen.
		/// </summary>
		private void ClearAll_Click(System.Object sender, System.EventArgs e)
		{
			Clear();

			// when user cilcked ClearAll, we should let the m_InitialFocusedControl focus!
			if(m_InitialFocusedControl!=null)
				m_InitialFocusedControl.Focus();
			else
				m_PatientNameEdit.Focus();
		}

		private void Hide_click(System.Object sender, System.EventArgs e)
		{
			this.Visible = false;
		}

		/// <summary>
		/// Enter or Return runs a search only while Go is enabled, then puts focus back in the
		/// control that received the key.
		/// </summary>
		private void Control_KeyDown(System.Object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (m_GoBtn.Enabled)
			{
				if (e.KeyCode.Equals(System.Windows.Forms.Keys.Enter) || e.KeyCode.Equals(System.Windows.Forms.Keys.Return))
				{
					GoSearch();

					SetFocusToControl(sender);
				}
			}
		}

		/// <summary>
		/// The exact runtime type name is compared, so subclasses of TextBox or DateTimePicker and
		/// all other controls are left alone; a text box also has its text selected.
		/// </summary>
		private void SetFocusToControl(System.Object sender)
		{
			System.String temp = sender.GetType().ToString();
			if (System.String.Equals(temp, "System.Windows.Forms.TextBox"))
			{
				System.Windows.Forms.TextBox tb = (System.Windows.Forms.TextBox) sender;
				tb.SelectAll();
				tb.Focus();
			}
			else if (System.String.Equals(temp, "System.Windows.Forms.DateTimePicker"))  
			{
				System.Windows.Forms.DateTimePicker dtp = (System.Windows.Forms.DateTimePicker) sender;
				dtp.Focus();
			}
		}

		/// <summary>
		/// SelectionChangeCommitted fires only when the user picks an item, so a new choice empties
		/// and enables the value box.
		/// </summary>
		private void ExtraField_SelectionChanged(System.Object sender, System.EventArgs e)
		{
			m_ExtraFieldsEdit.Enabled = true;
			m_ExtraFieldsEdit.Text = "";
			m_ExtraFieldsEdit.Focus();
		}

		private void ExtraFieldEdit_TextChanged(System.Object sender, System.EventArgs e)
		{
			if (System.String.Copy(m_ExtraFieldsEdit.Text).Trim().Length != 0)
			{
				m_GoBtn.Enabled = true;

				m_ClearAll.Enabled = true;

				m_PriorsCB.Enabled = IsPriorsCBEnabled();
			}
		}

		/// <summary>
		/// Typed text that is not a listed name brings back the prompt and disables the value box,
		/// so GoSearch never looks up an unknown name.
		/// </summary>
		private void ExtraFieldCB_TextChanged(System.Object sender, System.EventArgs e)
		{
			// when user input field that is not in list, just restore
			if (! m_ExtraFieldsCB.Items.Contains(m_ExtraFieldsCB.Text))
			{
				m_ExtraFieldsCB.Text = getStringResource("SelectAField");
				m_ExtraFieldsEdit.Enabled = false;
			}
		}

		private void Control_Leave(System.Object sender, System.EventArgs e)
		{
			// Search_Click and Control_KeyDown use this to return focus after a search.
			m_LastFocusedControl = (System.Windows.Forms.Control) sender;
		}

		private void Control_Enter(System.Object sender, System.EventArgs e)
		{
			// Only the patient name box is wired to this handler. On its first entry focus moves
			// to the first-focus control, and the flag stops later entries from being redirected.
			if (m_bFirstTimeFocus)
			{
				if (m_InitialFocusedControl != null)
				{  
					//when the user clicked the fold, our cursor should be in the patient name field
					m_InitialFocusedControl.Focus();
				}

				m_bFirstTimeFocus = false;
			}
		}

		private void dateValueChanged(System.Object sender, System.EventArgs e)
		{
			System.String strTmp = (((System.Windows.Forms.DateTimePicker) sender).Text);

			System.DateTime time1 = ((System.Windows.Forms.DateTimePicker) sender).Value;

			if (System.String.Compare(strTmp, null) != 0)
			{
				if (System.String.Copy(strTmp).Length > 0)
				{
					// Today is midnight, so any later time is pulled back; for example, today at
					// 14:30 becomes today at 00:00. Setting Value runs this handler again, but the
					// value is then no longer later, so it stops.
					if (time1.Ticks > System.DateTime.Today.Ticks)
					{
						((System.Windows.Forms.DateTimePicker) sender).Value = System.DateTime.Today;
					}
				}
			}		
		}

		
		#endregion
//--
		#region General Utilities
	
		private void createUserControls()
		{
			// The custom combo box is created here rather than in InitializeComponent, at fixed
			// location 680,8 with tab index 14.
			m_ExtraFieldsCB = new lornevia.application.ui.studylistbrowser.CustomComboBox();
			this.SuspendLayout();
			//
			// m_ExtraFieldsCB
			//
			this.m_ExtraFieldsCB.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
			this.m_ExtraFieldsCB.Dock = System.Windows.Forms.DockStyle.None;
			this.m_ExtraFieldsCB.Enabled = true;
			this.m_ExtraFieldsCB.ImeMode = System.Windows.Forms.ImeMode.Inherit;
			this.m_ExtraFieldsCB.IntegralHeight = true;
			this.m_ExtraFieldsCB.ItemHeight = 13;
			this.m_ExtraFieldsCB.Location = new System.Drawing.Point(680, 8);
			this.m_ExtraFieldsCB.MaxDropDownItems = 8;
			this.m_ExtraFieldsCB.MaxLength = 0;
			this.m_ExtraFieldsCB.Name = "m_ExtraFieldsCB";
			this.m_ExtraFieldsCB.RightToLeft = System.Windows.Forms.RightToLeft.Inherit;
			this.m_ExtraFieldsCB.Size = new System.Drawing.Size(136, 21);
			this.m_ExtraFieldsCB.TabIndex = 14;
			// This text is replaced by the localized prompt in the constructor.
			this.m_ExtraFieldsCB.Text = "Select a field";
			this.m_ExtraFieldsCB.Visible = true;
			this.m_ExtraFieldsCB.SelectionChangeCommitted += new System.EventHandler(this.ExtraField_SelectionChanged);
			this.Controls.Add(this.m_ExtraFieldsCB);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Most layout and captions come from the resource file. Only the patient name box gets the
		/// Enter handler, and the text boxes and date pickers share the Leave and KeyDown handlers.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickSearchCtrl));
			this.m_QuickSearchContextMenu = new System.Windows.Forms.ContextMenu();
			this.m_HideMenuItem = new System.Windows.Forms.MenuItem();
			this.m_ExtraFieldsEdit = new System.Windows.Forms.TextBox();
			this.m_ClearAll = new System.Windows.Forms.Button();
			this.label = new System.Windows.Forms.Label();
			this.m_ToDate = new System.Windows.Forms.DateTimePicker();
			this.m_ToCB = new System.Windows.Forms.CheckBox();
			this.m_FromDate = new System.Windows.Forms.DateTimePicker();
			this.m_FromCB = new System.Windows.Forms.CheckBox();
			this.m_GoBtn = new System.Windows.Forms.Button();
			this.m_PriorsCB = new System.Windows.Forms.CheckBox();
			this.m_AccessionNoEdit = new System.Windows.Forms.TextBox();
			this.m_Label4 = new System.Windows.Forms.Label();
			this.m_PatientIDEdit = new System.Windows.Forms.TextBox();
			this.m_Label3 = new System.Windows.Forms.Label();
			this.m_PatientNameEdit = new System.Windows.Forms.TextBox();
			this.m_Label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_QuickSearchContextMenu
			// 
			this.m_QuickSearchContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									 this.m_HideMenuItem});
			// 
			// m_HideMenuItem
			// 
			this.m_HideMenuItem.Index = 0;
			resources.ApplyResources(this.m_HideMenuItem, "m_HideMenuItem");
			this.m_HideMenuItem.Click += new System.EventHandler(this.Hide_click);
			// 
			// m_ExtraFieldsEdit
			// 
			resources.ApplyResources(this.m_ExtraFieldsEdit, "m_ExtraFieldsEdit");
			this.m_ExtraFieldsEdit.Name = "m_ExtraFieldsEdit";
			this.m_ExtraFieldsEdit.TabIndex = 17;
			this.m_ExtraFieldsEdit.Leave += new System.EventHandler(this.Control_Leave);
			this.m_ExtraFieldsEdit.TextChanged += new System.EventHandler(this.ExtraFieldEdit_TextChanged);
			this.m_ExtraFieldsEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Control_KeyDown);
			// 
			// m_ClearAll
			// 
			this.m_ClearAll.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.m_ClearAll, "m_ClearAll");
			this.m_ClearAll.Name = "m_ClearAll";
			this.m_ClearAll.TabIndex = 11;
			this.m_ClearAll.Click += new System.EventHandler(this.ClearAll_Click);
			// 
			// label
			// 
			this.label.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			this.label.TabIndex = 44;
			// 
			// m_ToDate
			// 
			resources.ApplyResources(this.m_ToDate, "m_ToDate");
			this.m_ToDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.m_ToDate.Name = "m_ToDate";
			this.m_ToDate.TabIndex = 8;
			this.m_ToDate.Leave += new System.EventHandler(this.Control_Leave);
			this.m_ToDate.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Control_KeyDown);
			// 
			// m_ToCB
			// 
			resources.ApplyResources(this.m_ToCB, "m_ToCB");
			this.m_ToCB.Name = "m_ToCB";
			this.m_ToCB.CheckedChanged += new System.EventHandler(this.ToCB_CheckedChanged);
			// 
			// m_FromDate
			// 
			resources.ApplyResources(this.m_FromDate, "m_FromDate");
			this.m_FromDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.m_FromDate.Name = "m_FromDate";
			this.m_FromDate.TabIndex = 6;
			this.m_FromDate.Leave += new System.EventHandler(this.Control_Leave);
			this.m_FromDate.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Control_KeyDown);
			// 
			// m_FromCB
			// 
			resources.ApplyResources(this.m_FromCB, "m_FromCB");
			this.m_FromCB.Name = "m_FromCB";
			this.m_FromCB.CheckedChanged += new System.EventHandler(this.FromCB_CheckedChanged);
			// 
			// m_GoBtn
			// 
			this.m_GoBtn.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.m_GoBtn, "m_GoBtn");
			this.m_GoBtn.Name = "m_GoBtn";
			this.m_GoBtn.TabIndex = 10;
			this.m_GoBtn.Click += new System.EventHandler(this.Search_Click);
			// 
			// m_PriorsCB
			// 
			resources.ApplyResources(this.m_PriorsCB, "m_PriorsCB");
			this.m_PriorsCB.Name = "m_PriorsCB";
			// 
			// m_AccessionNoEdit
			// 
			resources.ApplyResources(this.m_AccessionNoEdit, "m_AccessionNoEdit");
			this.m_AccessionNoEdit.Name = "m_AccessionNoEdit";
			this.m_AccessionNoEdit.Leave += new System.EventHandler(this.Control_Leave);
			this.m_AccessionNoEdit.TextChanged += new System.EventHandler(this.m_Accession_TextChanged);
			this.m_AccessionNoEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Control_KeyDown);
			// 
			// m_Label4
			// 
			resources.ApplyResources(this.m_Label4, "m_Label4");
			this.m_Label4.Name = "m_Label4";
			this.m_Label4.TabIndex = 42;
			// 
			// m_PatientIDEdit
			// 
			resources.ApplyResources(this.m_PatientIDEdit, "m_PatientIDEdit");
			this.m_PatientIDEdit.Name = "m_PatientIDEdit";
			this.m_PatientIDEdit.Leave += new System.EventHandler(this.Control_Leave);
			this.m_PatientIDEdit.TextChanged += new System.EventHandler(this.m_PatientID_TextChanged);
			this.m_PatientIDEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Control_KeyDown);
			// 
			// m_Label3
			// 
			resources.ApplyResources(this.m_Label3, "m_Label3");
			this.m_Label3.Name = "m_Label3";
			this.m_Label3.TabIndex = 40;
			// 
			// m_PatientNameEdit
			// 
			resources.ApplyResources(this.m_PatientNameEdit, "m_PatientNameEdit");
			this.m_PatientNameEdit.Name = "m_PatientNameEdit";
			this.m_PatientNameEdit.Enter += new System.EventHandler(this.Control_Enter);
			this.m_PatientNameEdit.Leave += new System.EventHandler(this.Control_Leave);
			this.m_PatientNameEdit.TextChanged += new System.EventHandler(this.PatientName_TextChanged);
			this.m_PatientNameEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Control_KeyDown);
			// 
			// m_Label1
			// 
			resources.ApplyResources(this.m_Label1, "m_Label1");
			this.m_Label1.Name = "m_Label1";
			this.m_Label1.TabIndex = 36;
			// 
			// QuickSearchCtrl
			// 
			resources.ApplyResources(this, "$this");
			this.ContextMenu = this.m_QuickSearchContextMenu;
			this.Controls.Add(this.m_ClearAll);
			this.Controls.Add(this.label);
			this.Controls.Add(this.m_ToDate);
			this.Controls.Add(this.m_ToCB);
			this.Controls.Add(this.m_FromDate);
			this.Controls.Add(this.m_FromCB);
			this.Controls.Add(this.m_GoBtn);
			this.Controls.Add(this.m_PriorsCB);
			this.Controls.Add(this.m_AccessionNoEdit);
			this.Controls.Add(this.m_Label4);
			this.Controls.Add(this.m_PatientIDEdit);
			this.Controls.Add(this.m_Label3);
			this.Controls.Add(this.m_PatientNameEdit);
			this.Controls.Add(this.m_Label1);
			this.Controls.Add(this.m_ExtraFieldsEdit);
			this.Name = "QuickSearchCtrl";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Control_KeyDown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
//--


		// variables
		private System.Windows.Forms.ContextMenu m_QuickSearchContextMenu;

		private System.Windows.Forms.MenuItem m_HideMenuItem;

		private System.Windows.Forms.TextBox m_ExtraFieldsEdit;

		private System.Windows.Forms.Button m_ClearAll;

		private System.Windows.Forms.Label label;

		private System.Windows.Forms.DateTimePicker m_ToDate;

		private System.Windows.Forms.CheckBox m_ToCB;

		private System.Windows.Forms.DateTimePicker m_FromDate;

		private System.Windows.Forms.CheckBox m_FromCB;

		private System.Windows.Forms.Button m_GoBtn;

		private System.Windows.Forms.CheckBox m_PriorsCB;

		private System.Windows.Forms.TextBox m_AccessionNoEdit;

		private System.Windows.Forms.Label m_Label4;

		private System.Windows.Forms.TextBox m_PatientIDEdit;

		private System.Windows.Forms.Label m_Label3;

		private System.Windows.Forms.TextBox m_PatientNameEdit;

		private System.Windows.Forms.Label m_Label1;

		private System.Object m_oController;

		/// <summary>
		/// The height recorded in the constructor, used by OnResize as the normal height.
		/// </summary>
		private int m_nHeight;

		/// <summary>
		/// Maps each extra-field display name to its Ident; it is replaced on every call to
		/// AddExtraFieldsForSearch.
		/// </summary>
		private java.util.HashMap m_ExtraFieldTable;

		private FilterDescrHelper m_DescHelper;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		private lornevia.application.ui.studylistbrowser.CustomComboBox m_ExtraFieldsCB;

		private System.Windows.Forms.Control		m_LastFocusedControl;

		/// <summary>
		/// Chosen once in the constructor and used by Control_Enter and ClearAll_Click.
		/// </summary>
		private System.Windows.Forms.Control		m_InitialFocusedControl;

		/// <summary>
		/// Cleared after the first Enter on the patient name box, so the focus redirect happens
		/// only once.
		/// </summary>
		private bool								m_bFirstTimeFocus = true;


	}
}
