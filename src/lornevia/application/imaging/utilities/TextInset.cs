namespace lornevia.application.imaging.utilities {
    using System;

    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;

    using lornevia.application.core.interfaces;
    using lornevia.application.data.utilities;
    using lornevia.core;
    using lornevia.data.model;
    using lornevia.imaging.viewer;
    using lornevia.util;
    using System.Windows;

    using r = System.Resources.ResourceManager;

    ///<summary>
    ///<para>This class represents the control that is employed to allow
    ///users to edit the textual annotations in the Viewport.</para>
    ///</summary>
    public partial class TextInset : ITextInset {
        
        private System.Windows.Forms.TextBox clrText;

        private DataSet inset;

        private DataSet text;

        private DataSet insetParent;

        private System.Windows.Forms.Timer focusTimer;

        private Viewer viewer;

        private Viewer.Cell cell;

        private static readonly ContextAspectFactory contextAspect = (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");

        private lornevia.application.core.interfaces.Logger bpLogger;

        private bool forceMeasurement;

        private DataIndexer dataIndexer;

        public System.Windows.Forms.Control userControl;

        private readonly DataIndexer.ChangeListener dataIndexerSink;

        private StateChangeListener graphicSink;

        public System.Collections.ArrayList _endEditListeners;

        public System.EventHandler textInsetFocusListener;

        public System.Windows.Forms.MouseEventHandler textInsetClickListener;

        /// <summary>
        /// <para>constructor without issuing a forced measurement or
        /// that the component should be framed in a UI element.</para>
        /// </summary>
        /// <param name="i_viewer">the viewer</param>
        /// <param name="text">the data chunk that will hold the text itself</param>
        /// <param name="maxCharLimit">controls maximum number of characters that can be typed into the TextInset
        /// by the user</param>
        public TextInset(Object i_viewer, DataSet text, int maxCharLimit)
            : this(i_viewer, text, maxCharLimit, false, null) {
        }

        /// <summary>
        /// <para>constructor without specifying option for a UI component to be passed to create a
        /// container. The UI component is treated as null.</para>
        /// </summary>
        /// <param name="i_viewer">the viewer</param>
        /// <param name="text">the data chunk that will hold the text itself</param>
        /// <param name="maxCharLimit">controls maximum number of characters that can be typed into the TextInset
        /// by the user</param>
        /// <param name="forceMeasurement">whether new text is clipped to fit within the current text size</param>
        public TextInset(Object i_viewer, DataSet text, int maxCharLimit, bool forceMeasurement)
            : this(i_viewer, text, maxCharLimit, forceMeasurement, null) {
        }

        /// <summary>
        /// <para>constructor without issuing a forced measurement</para>
        /// </summary>
        /// <param name="i_viewer">the viewer</param>
        /// <param name="text">the data chunk that will hold the text itself</param>
        /// <param name="maxCharLimit">controls maximum number of characters that can be typed into the TextInset
        /// by the user</param>
        /// <param name="userControl">allows a UI component to be passed to create a framing container
        /// for the text inset. if this is the case the focus event is passed to the container
        /// not to the text inset control, allowing a background colour or other framing feature
        /// to be used.</param>
        public TextInset(Object i_viewer, DataSet text, int maxCharLimit,
                         System.Windows.Forms.Control userControl) : this(i_viewer, text, maxCharLimit,
            false, userControl) {
        }

        /// <summary>
        /// <para>places a text box with the text's value over the viewer, at the text's anchor
        /// point in the focused cell (the top left of the cell when it has none), and gives it
        /// the focus; Return, Escape, a click outside it, losing the focus, a change of the
        /// viewer's data or the text's state set to "N" end the edit.</para>
        /// </summary>
        public TextInset(Object i_viewer, DataSet text, int maxCharLimit, bool forceMeasurement,
                         System.Windows.Forms.Control userControl) {
            this.viewer = (Viewer) i_viewer;
            this.text = text;
            this.forceMeasurement = forceMeasurement;
            this.userControl = userControl;
            bpLogger = lornevia.application.core.utilities.Log.getLogger(this);
            _endEditListeners = new System.Collections.ArrayList();
            textInsetFocusListener = new System.EventHandler(TextInsetLostFocus);
            textInsetClickListener = new System.Windows.Forms.MouseEventHandler(TextInsetClicked);
            clrText = new System.Windows.Forms.TextBox();
            if (maxCharLimit > 0) {
                clrText.MaxLength = maxCharLimit;
            }
            clrText.Text = text.getStringAt(0x00700006, 0, "");
            clrText.KeyUp += new System.Windows.Forms.KeyEventHandler(textInsetKeyUp);
            cell = viewer.focusedCell() != null ? viewer.focusedCell() : viewer.cell(0);
            java.awt.Point location = cell == null ? new java.awt.Point(0, 0) : cell.getLocation();
            if (cell != null && text.contains(0x00700014)) {
                float[] anchor = (float[]) text.get(0x00700014).toArray(new float[0]);
                java.awt.Point p = cell.imageToCell(new java.awt.geom.Point2D.Float(anchor[0], anchor[1]));
                if (p != null) {
                    location = new java.awt.Point(location.x + p.x, location.y + p.y);
                }
            }
            System.Windows.Forms.Control frame = userControl != null ? userControl : clrText;
            if (userControl != null) {
                userControl.Controls.Add(clrText);
            }
            frame.Location = new System.Drawing.Point(location.x, location.y);
            if (viewer is System.Windows.Forms.Control) {
                ((System.Windows.Forms.Control) viewer).Controls.Add(frame);
                frame.BringToFront();
            }
            graphicSink = new TextStateListener(this);
            text.addListener(graphicSink);
            dataIndexerSink = new TextRemovedListener(this);
            dataIndexer = new DataIndexer(viewer);
            dataIndexer.setListener(dataIndexerSink);
            focusTimer = new System.Windows.Forms.Timer();
            focusTimer.Interval = 50;
            focusTimer.Tick += new System.EventHandler(setFocus);
            focusTimer.Start();
        }

        ///<summary>
        ///<para>stores the typed text in the text object, takes the text box away (giving the focus
        ///it had back to the text's cell) and tells the end edit listeners; later calls do nothing.</para>
        ///</summary>
        public virtual void endEdit() {
            if (clrText == null) {
                return;
            }
            System.Windows.Forms.TextBox box = clrText;
            clrText = null;
            focusTimer.Stop();
            focusTimer.Dispose();
            dataIndexer.setListener(null);
            text.removeListener(graphicSink);
            System.Windows.Forms.Control frame = userControl != null ? userControl : box;
            frame.LostFocus -= textInsetFocusListener;
            frame.Capture = false;
            box.MouseDown -= textInsetClickListener;
            text.setAt(0x00700006, 0, box.Text);
            if (box.Focused && cell != null) {
                cell.focus();
            }
            if (frame.Parent != null) {
                frame.Parent.Controls.Remove(frame);
            }
            // disposed once the pointer's buttons are up: a press outside the box ends the edit while the box
            // holds the pointer, so the press's release may be reported to the box, and Mono drops a release for
            // a window already gone (the button then stays held in every later pointer event)
            System.Windows.Forms.Timer disposeTimer = new System.Windows.Forms.Timer();
            disposeTimer.Interval = 50;
            disposeTimer.Tick += delegate {
                if (System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.None) {
                    disposeTimer.Dispose();
                    box.Dispose();
                }
            };
            disposeTimer.Start();
            text.aspects(contextAspect).remove(GraphicUtils.AspectTypes.textInset);
            endEditCompleted();
        }

        ///<summary>
        ///<para>adds a new listener for end edit events, in particular obtaining the text
        ///so that the new text object can be saved</para>
        ///</summary>
        ///<param name="listener">the object/method 'listener' to invoke on an end edit event</param>
        public virtual void addEndEditListener(ITextInset.EndEditListener listener) {
            // Listeners are one-shot: endEditCompleted clears the list after notifying them, so
            // they must be added again for each edit.
            _endEditListeners.Add(listener);
        }

        ///<summary>
        ///<para>sends an end edit signal to all registered listeners</para>
        ///</summary>
        private void endEditCompleted() {
            // Null entries are skipped, so a null listener added here never causes a failure.
            for (int _i = 0; _i < _endEditListeners.Count; _i++) {
                ITextInset.EndEditListener l = (ITextInset.EndEditListener) _endEditListeners[_i];
                if (l != null) {
                    l.onEndEditCompleted(this);
                }
            }

            // Cleared after the loop so that a second end-edit signal does not notify the same
            // listeners twice.
            _endEditListeners.Clear();
        }

        /// <summary>
        /// <para>sets the focus to the text box of this component.</para>
        /// <para>if the component was created with a UI control, that control receives the
        /// lost focus event and captures the mouse; otherwise the text box does.</para>
        /// </summary>
        /// <param name="sender">the sender of this current event</param>
        /// <param name="e">the event being signalled</param>
        public virtual void setFocus(Object sender, System.EventArgs e) {
            // The timer only delays focus until the control can take it; stopping it first makes
            // this run once per start.
            focusTimer.Stop();
            if (userControl != null) {
                // With a framing control, it rather than the text box owns lost-focus and mouse
                // capture, so the text box gets neither below.
                userControl.LostFocus += textInsetFocusListener;
                userControl.Capture = true;
            }
            if (clrText != null) {
                clrText.Focus();
                // Handlers are added on each call and never removed here, so repeated calls
                // subscribe the same listener more than once.
                clrText.MouseDown += textInsetClickListener;

                if (userControl == null) {
                    clrText.LostFocus += textInsetFocusListener;
                    clrText.Capture = true;
                }
            }
        }

        /// <summary>
        /// <para>losing the focus will signal an end edit.</para>
        /// </summary>
        /// <param name="sender">the control that has lost focus</param>
        /// <param name="e">the focus event (not interrogated)</param>
        public virtual void TextInsetLostFocus(Object sender, System.EventArgs e) {
            endEdit();
        }

        /// <summary>
        /// <para> if the user clicks away from the text component, this will 'end edit' mode for
        /// the component.</para>
        /// </summary>
        /// <param name="sender">the object which it the source of the mouse event </param>
        /// <param name="e">the event object which contains the descriptors for this event
        /// which triggered this handler to be called </param>
        public virtual void TextInsetClicked(Object sender, System.Windows.Forms.MouseEventArgs e) {
            // Coordinates are taken as they come in e; a click outside the text box's display
            // rectangle ends the edit.
            System.Drawing.Point point = new System.Drawing.Point(e.X, e.Y);

            if (!(clrText.DisplayRectangle.Contains(point))) {
                endEdit();
            }
        }

        /// <summary>
        /// <para>the act of pressing return or escape will signal an end edit.</para>
        /// </summary>
        /// <param name="sender">the control that received the key</param>
        /// <param name="e">key event</param>
        public virtual void textInsetKeyUp(Object sender, System.Windows.Forms.KeyEventArgs e) {
            // Return and Escape both end the edit; neither one discards the typed text here.
            if ((e.KeyCode.Equals(System.Windows.Forms.Keys.Return)) || ((e.KeyCode.Equals(System.Windows.Forms.Keys.Escape)))) {
                endEdit();
            }
        }

        ///<summary>
        ///<para>gets the pin of the viewer's data port named by the default line record
        ///of the viewer's renderer. A null return result indicates that the default
        ///line record is not present.</para>
        ///</summary>
        private Pin getPin() {
            /* can be null, see docs above*/
            String line = null;

            /* gets the record sitting in the viewer, with the PIN's default value */
            DataSet viewerSet = (DataSet)viewer.getModel().select(".//viewer:Renderer")[0];

            // 0x40075202 holds the name of the default line pin; an absent or empty value gives a
            // null result.
            if ((viewerSet != null) && (viewerSet.contains(0x40075202))) {
                /* picks the default constraint for the printed string */
                if ((viewerSet.contains(0x40075202)) &&
                        (viewerSet.sizeOf(0x40075202) > 0)) {
                    line = viewerSet.getStringAt(0x40075202, 0);
                }
            }

            if (line == null) {
                // the default line is NULL
                return null;
            }

            /* gets the pins of the data port */
            java.util.List _pinEnum = viewer.port("#DataPort").pins();
            Pin currentPin = null;
            
            /* searches across the PINS to find the required pin, identified by name */
            bool found = false;
            // Stops at the first name match, compared case-insensitively.
            for (int _i = 0; (_i<_pinEnum.size()) && (!found); _i++) {
                currentPin = (Pin)_pinEnum.get(_i);
                if (StringImpl.equalsIgnoreCase(currentPin.name(), line)) {
                    found = true;
                }
            }
            
            // When no pin matches, this still returns the last pin looked at, or null if the port
            // has no pins.
            return currentPin;
        }

        ///<summary>
        ///<para>gets the viewer object which is the parent of this text component.
        ///this public acesor method is provided for those calling classes which
        ///need to access the top level viewer object to which this text object
        ///belongs.</para>
        ///</summary>
        ///<returns>the viewer which is the parent of this text object</returns>
        public virtual Viewer getViewer() {
            return viewer;
        }

        ///<summary>
        ///<para>gets the childmost DataSet containing the text object. </para>
        ///</summary>
        public virtual DataSet getText() {
            return text;
        }

        /// <summary>
        /// Ends the edit when the indexed data changes, e.g. when the text is removed.
        /// </summary>
        public class TextRemovedListener : DataIndexer.ChangeListener {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private TextInset owner;

            public TextRemovedListener(TextInset owner) {
                this.owner = owner;
            }

            ///<summary>
            ///<para>ends the edit when the indexed data changes.</para>
            ///</summary>
            ///<param name="source">DataIndexer source object</param>
            public virtual void changed(DataIndexer source) {
                owner.endEdit();
            }
        }

        public class TextStateListener : StateChangeListener {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private TextInset owner;

            public TextStateListener(TextInset owner) {
                this.owner = owner;
            }

            ///<summary>
            ///<para>ends the edit when the text's state attribute is set to "N".</para>
            ///</summary>
            ///<param name="source">the DataSet whose state changed</param>
            ///<param name="e">the state change event</param>
            public virtual void occurred(System.Object source, StateChangeEvent e) {
                // Only a change to attribute 0x20075010 whose new value is exactly "N" ends the
                // edit; other changes in the same event are ignored.
                for (int _i = 0; _i < e.size(); _i++) {
                    if (e.@get(_i) is AttributeStateChange) {
                        AttributeStateChange change = (AttributeStateChange) e.@get(_i);
                        if ((change.tag() == 0x20075010)
                                && (StringImpl.equals(
                                        ((DataSet) source).getStringAt(0x20075010, 0), "N"))) {
                            owner.endEdit();
                        }
                    }
                }
            }
        }
    }
}
