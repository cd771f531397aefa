using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace lornevia.application.ui.studylistbrowser
{
    /// <summary>
    /// CustomComboBox that has a settable ReadOnly property.
    /// </summary>
    public class CustomComboBox : ComboBox
	{
		#region Constructors

		/// <summary>
		/// Default Constructor
		/// </summary>
		public CustomComboBox() 
		{
			m_bReadOnly = false;

			InitializeComponent();
		}

        #endregion

        #region Public Methods

        /// <summary>
        /// Checks to see if this object is readonly or not
        /// </summary>
        /// <returns> Boolean value relating to whether this control is readonly </returns>
        public virtual bool isReadOnly()
        {
            // The read-only flag only suppresses keyboard input in the key handlers below; mouse
            // selection from the list is not blocked.
            return m_bReadOnly;
        }

        /// <summary>
        /// Sets the object to be readonly or readwrite
        /// </summary>
        /// <param name="value">Boolean value telling whether the object should be readonly or not</param>
        public virtual void setReadOnly(bool value) 
		{
			// The change takes effect on the next key event; the control is not repainted or
			// disabled.
			m_bReadOnly = value;
		}
		#endregion

		#region Protected Methods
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
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}
		#endregion

        #region Event Handlers
        /// <summary>
        /// Handles Paint event of a ComboBox
        /// </summary>

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }


        /// <summary>
        /// Handles control keydown event. Does not allow event to propagate if the
        /// control is readonly.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The readonly state of the active panel is maintained in the
            // dropdown list.
            if(isReadOnly()) 
			{
                // Marking the event handled and skipping the base call keeps key presses from
                // changing the selection while read-only.
                e.Handled = true;
            } 
			else 
			{
                base.OnKeyDown(e);
            }
        }


        /// <summary>
        /// Handles control keypress event. Does not allow event to propagate if the
        /// control is readonly.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // The readonly state of the active panel is maintained in the
            // dropdown list.
            if(isReadOnly()) 
			{
                // Key presses are swallowed the same way, so typed characters cannot alter the
                // text while read-only.
                e.Handled = true;
            } 
			else 
			{
                base.OnKeyPress(e);
            }
		}
		#endregion

		#region variables

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Boolean representing whether the object is readonly or not
        /// </summary>
		private bool m_bReadOnly;

		#endregion


	}

}
