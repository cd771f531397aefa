using System;
using System.Windows.Forms;

namespace lornevia.application.mirror.imaging.utilities {
	
	/// <summary> This class provides an interface for adding annotations to views.  Annotations
	/// are added to a view by creating a new text inset
	/// </summary>
	public partial class MirrorTextInset {
        private const int VIEWER_EMITTER_NAME = 1074221570;

        private System.Windows.Forms.TextBox clrText;
		private lornevia.data.model.DataSet inset;
		
		private lornevia.data.model.DataSet insetParent;
		
		private System.Windows.Forms.Timer focusTimer;
        private lornevia.imaging.viewer.Viewer viewer;
        private lornevia.imaging.viewer.Viewer.Cell cell;

        private lornevia.application.core.interfaces.Logger bpLogger;

        private System.String textValue;
		private Listener listener;
		
		// context aspect
		private lornevia.core.ContextAspectFactory contextAspect;

        public System.EventHandler textInsetFocusListener;
        public MouseEventHandler textInsetClickListener;

        private const int VIEWER_INSETS = 1074221857;

        /// <summary>
        /// Opens a text box holding text over the point position (image coordinates) of the
        /// viewer's focused cell (its first cell when the viewer has no focus: the right press
        /// that opened the menu does not give it), as an inset of the viewer; at most maxChars
        /// can be typed. The listener gets the text when the edit ends.
        /// </summary>
        public MirrorTextInset(lornevia.imaging.viewer.Viewer viewer, System.String text, float[] position, int maxChars, Listener listener) {
            this.viewer = viewer;
            this.textValue = text;
            this.listener = listener;
            this.bpLogger = lornevia.application.core.utilities.Log.getLogger(this);
            this.contextAspect = (lornevia.core.ContextAspectFactory) lornevia.core.ContextBroker.bindToObject("#ImagingContext");
            textInsetFocusListener = new System.EventHandler(TextInsetLostFocus);
            textInsetClickListener = new MouseEventHandler(TextInsetClicked);
            InitializeComponent();
            clrText.MaxLength = maxChars;
            clrText.Text = text;
            clrText.KeyUp += new KeyEventHandler(textInsetKeyUp);

            cell = viewer.focusedCell() != null ? viewer.focusedCell() : viewer.cell(0);
            lornevia.core.Pin pin = getPin();
            java.awt.Point at = cell.imageToCell(new java.awt.geom.Point2D.Float(position[0], position[1]));
            inset = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.imaging.viewer.Viewer.Model.InsetSite.Name);
            inset.beginUpdate();
            inset.setAspect(contextAspect, lornevia.imaging.viewer.Viewer.Model.InsetSite.Context.control, clrText);
            inset.setAt(lornevia.imaging.viewer.Viewer.Model.InsetSite.cell, 0, cell.getIndex());
            if (pin != null)
                inset.setAt(lornevia.imaging.viewer.Viewer.Model.InsetSite.pin, 0, pin.name());
            inset.set(lornevia.imaging.viewer.Viewer.Model.InsetSite.origin, new double[] { at.x, at.y });
            inset.set(lornevia.imaging.viewer.Viewer.Model.InsetSite.size, new double[] { clrText.Width, clrText.Height });
            inset.setAt(lornevia.imaging.viewer.Viewer.Model.InsetSite.visible, 0, true);
            inset.endUpdate();
            insetParent = viewer.getModel();
            insetParent.add(VIEWER_INSETS, inset);

            // The box takes the focus once it is shown in its cell.
            focusTimer = new System.Windows.Forms.Timer();
            focusTimer.Interval = 100;
            focusTimer.Tick += new System.EventHandler(setFocus);
            focusTimer.Start();
        }

        /// <summary>
        /// Ends the edit (once): the text box leaves the viewer, giving the focus it had back to
        /// its cell, and the listener gets its text.
        /// </summary>
        public virtual void endEdit() {
            if (inset == null)
                return;
            focusTimer.Stop();
            clrText.LostFocus -= textInsetFocusListener;
            clrText.MouseDown -= textInsetClickListener;
            clrText.Capture = false;
            textValue = clrText.Text;
            if (clrText.Focused)
                cell.focus();
            insetParent.remove(VIEWER_INSETS, inset);
            inset = null;
            if (listener != null)
                listener.occurred(new TextEditEvent(this, textValue));
        }

		/// <summary>
		/// Runs once from the focus timer, which is stopped first so the text box is not refocused
		/// and the listeners are not added twice.
		/// </summary>
		private void  setFocus(System.Object sender, System.EventArgs e) {
			// Stop the setFocus timer
			focusTimer.Stop();

			if (this.clrText != null)
            {
                // Set focus to the selected widget
                clrText.Focus();
                
                // Set a Listener to the control
                clrText.LostFocus += textInsetFocusListener;
                
                // Set another Listener
                clrText.MouseDown += textInsetClickListener;
                
                // Capture mouse
                clrText.Capture = true;
            }
		}
		
		private void  TextInsetLostFocus(System.Object sender, System.EventArgs e) {
			endEdit();
		}

		private void TextInsetClicked(System.Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Drawing.Point location = new System.Drawing.Point(e.X, e.Y);
			// Location is relative to the text box, so any click outside its display rectangle
			// ends the edit.
			if (!clrText.DisplayRectangle.Contains(location))
				endEdit();
		}
		
		private void  textInsetKeyUp(System.Object sender, System.Windows.Forms.KeyEventArgs e) {
			// Both Return and Escape end the edit.
			if (System.Enum.Equals(e.KeyCode, Keys.Return) || System.Enum.Equals(e.KeyCode, Keys.Escape))
				endEdit();
		}
		
		private void  InitializeComponent()
		{
			this.clrText = new System.Windows.Forms.TextBox();

			//
			// clrText
			//
			this.clrText.Location = new System.Drawing.Point(0, 0);
			this.clrText.Name = "clrText";
			this.clrText.Size = new System.Drawing.Size(120, 20);
			this.clrText.TabIndex = 0;
			this.clrText.Text = "";
			this.clrText.Visible = true;
		}
		
		/// <summary>Finds the pin of the viewer's data port that is named
		/// by the renderer's emitter.
		/// </summary>
		private lornevia.core.Pin getPin() {
			// find the pin
			System.String pinId = null;
			// Assumes the viewer model has at least one Renderer node; an empty selection fails on
			// indexing rather than returning null.
			lornevia.data.model.DataSet renderer = (lornevia.data.model.DataSet)viewer.getModel().select(".//viewer:Renderer")[0];
			if (renderer != null && renderer.contains(VIEWER_EMITTER_NAME) && renderer.sizeOf(VIEWER_EMITTER_NAME) > 0)
				pinId = renderer.getStringAt(VIEWER_EMITTER_NAME, 0);

			if (pinId == null)
				return null;
			
			java.util.List pinList = viewer.port("#DataPort").pins();
			
			lornevia.core.Pin pin = null;
			bool index = false;
			// Pin names are compared ignoring case; the first match wins, and null is returned if
			// there is none.
			for (int i = 0; i < pinList.size() && !index; i++) {
				pin = (lornevia.core.Pin) pinList.get(i);
				if (pin.name().Equals(pinId, System.StringComparison.OrdinalIgnoreCase))
					index = true;
			}
			return index ? pin : null;
		}

        /// <summary> Event raised when the text of the inset has been edited.
        /// </summary>
        public class TextEditEvent : java.util.EventObject
        {
            private System.String text;
         
            public TextEditEvent(MirrorTextInset source, System.String text): base(source) 
            {
                this.text = text;
            }

            public virtual System.String getText()
            {
                return text;
            }
        }

        public interface Listener: java.util.EventListener 
        {
            void  occurred(TextEditEvent e);
        }
    }
}
