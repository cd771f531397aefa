/*
 * Shows the title of one thumbnail group as a button that fills the control and can draw its text
 * turned on its side. The owning ThumbnailBarCore supplies the title text, its alignment and
 * whether titles are clickable. The control refreshes these each time set or setGroup binds it to
 * a group index. A click reaches the bound ThumbnailTitleListener only when the button is
 * clickable. Group -1 means unbound: the title is empty and the button is drawn flat.
 */
namespace lornevia.application.mirror.ui.thumbnailbar {
    using System;
    
    
    public partial class ThumbnailTitle : System.Windows.Forms.UserControl {
        private System.ComponentModel.Container components;
        private readonly lornevia.application.core.interfaces.Logger logger;
        /// <summary>
        /// Every text and clickability update reads from it, which is why the constructor rejects
        /// null.
        /// </summary>
        private readonly ThumbnailBarCore core;
        private ThumbnailTitle.RotatedButton button;
        private System.Windows.Forms.ToolTip tooltip;
        private ThumbnailTitle.ThumbnailTitleListener listener;
        /// <summary>
        /// Index of the group whose title is shown. Any negative value, such as the -1 that unset
        /// stores, leaves the title empty and unclickable.
        /// </summary>
        private int group;
        
        public ThumbnailTitle(ThumbnailBarCore core) : 
                base() {
            this.components = null;
            this.logger = lornevia.application.core.utilities.Log.getLogger(this);
            this.logger.debug("ThumbnailTitle instantiation started.");
            this.InitializeComponent();
            // The check comes after InitializeComponent, so a null core throws only after the
            // control's own layout has been set up.
            if ((core == null)) {
                throw new lornevia.application.core.exceptions.AppIllegalArgumentException("ThumbnailBarCore must be non-null.");
            }
            this.core = core;
            // The button and tooltip must exist before set runs, because set updates both through
            // updateText and updateClickable.
            this.button = new RotatedButton(this);
            this.tooltip = new System.Windows.Forms.ToolTip();
            this.initializeButton();
            this.set(null, -1);
            this.logger.debug("ThumbnailTitle instantiation completed.");
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        protected override void Dispose(bool disposing) {
            if (((disposing == true) 
                        && (this.components != null))) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Rebinds the control to another listener and group. The group update then refreshes text,
        /// alignment and clickability from the core.
        /// </summary>
        public virtual void set(ThumbnailTitle.ThumbnailTitleListener listener, int group) {
            this.setListener(listener);
            this.setGroup(group);
        }
        
        public virtual void unset() {
            this.set(null, -1);
        }
        
        private void setListener(ThumbnailTitle.ThumbnailTitleListener listener) {
            this.listener = listener;
        }
        
        private ThumbnailTitle.ThumbnailTitleListener getListener() {
            return this.listener;
        }
        
        public virtual void setGroup(int group) {
            this.group = group;
            this.updateText();
            this.updateClickable();
        }
        
        public virtual int getGroup() {
            return this.group;
        }
        
        private void updateText() {
            string titleText;
            string alignment;
            titleText = "";
            if ((this.group >= 0)) {
                titleText = this.core.getThumbnailGroupTitle(this.group);
            }
            // Alignment falls back to "center". Only the value "left" changes how drawText places
            // the text.
            alignment = this.core.getModel().getStringAt(ThumbnailBar.Model.titleAlignment, 0, "center");
            if ((alignment.Equals(this.button.getAlignment()) == false)) {
                this.button.setAlignment(alignment);
            }
            // The text and tooltip are touched only when the title really changed, and the tooltip
            // always shows the same text as the button.
            if ((titleText.Equals(this.button.Text) == false)) {
                this.button.setText(titleText);
                this.tooltip.SetToolTip(this.button, titleText);
            }
        }
        
        private void updateClickable() {
            bool newClickable;
            newClickable = false;
            if ((this.group >= 0)) {
                newClickable = this.core.areThumbnailGroupTitlesClickable();
            }
            // setClickable repaints the button at once, so it is called only when the value
            // changes.
            if ((newClickable != this.button.getClickable())) {
                this.button.setClickable(newClickable);
            }
        }
        
        private void initializeButton() {
            this.button.Dock = System.Windows.Forms.DockStyle.Fill;
            // Placeholder text; the set call in the constructor replaces it with an empty title.
            this.button.Text = "Unset";
            this.button.Visible = true;
            this.button.Click += new EventHandler(this.titleClicked);
            this.tooltip.SetToolTip(this.button, "");
            this.Controls.Add(this.button);
        }
        
        private void titleClicked(object sender, EventArgs e) {
            // Clicks are ignored unless the button is clickable and a listener is set.
            if (this.button.getClickable() && this.listener != null) {
                this.listener.clicked(this);
            }
        }
        
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThumbnailTitle));
            this.SuspendLayout();
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "ThumbnailTitle";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(34)]
        private partial class RotatedButton : System.Windows.Forms.Button {
            /// <summary>
            /// Decides both whether the owner forwards clicks and whether the button is drawn
            /// raised or flat.
            /// </summary>
            private bool clickable;
            private string alignment;
            
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private ThumbnailTitle outer;
            
            public RotatedButton(ThumbnailTitle outer) : 
                    base() {
                this.outer = outer;
                if ((outer == null)) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
                }
                this.clickable = false;
                this.ResizeRedraw = true;
            }
            
            public virtual void setAlignment(string alignment) {
                this.alignment = alignment;
            }
            
            public virtual string getAlignment() {
                return this.alignment;
            }
            
            /// <summary>
            /// Redraws straight away through CreateGraphics, so the new look appears without
            /// waiting for a paint message.
            /// </summary>
            public virtual void setClickable(bool clickable) {
                System.Drawing.Graphics g;
                this.clickable = clickable;
                g = this.CreateGraphics();
                this.draw(g);
                g.Dispose();
            }
            
            public virtual bool getClickable() {
                return this.clickable;
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4)]
            protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
                this.draw(e.Graphics);
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4)]
            protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) {
                System.Drawing.Graphics g;
                g = this.CreateGraphics();
                if (this.ClientRectangle.Contains(this.PointToClient(System.Windows.Forms.Control.MousePosition))) {
                    if (e.Button.Equals(System.Windows.Forms.MouseButtons.Left)) {
                        this.PerformClick();
                    }
                    System.Windows.Forms.ControlPaint.DrawButton(g, 0, 0, this.Width, this.Height, (this.clickable ? System.Windows.Forms.ButtonState.Normal : System.Windows.Forms.ButtonState.Flat));
                }
                this.drawText(g);
                g.Dispose();
            }
            
            private void draw(System.Drawing.Graphics g) {
                // While the mouse is held down over the button it is drawn pushed. A button that
                // is not clickable stays flat in every state.
                if ((this.Capture 
                            && this.ClientRectangle.Contains(this.PointToClient(System.Windows.Forms.Control.MousePosition)))) {
                    System.Windows.Forms.ControlPaint.DrawButton(g, 0, 0, this.Width, this.Height, (this.clickable ? System.Windows.Forms.ButtonState.Pushed : System.Windows.Forms.ButtonState.Flat));
                }
                else {
                    System.Windows.Forms.ControlPaint.DrawButton(g, 0, 0, this.Width, this.Height, (this.clickable ? System.Windows.Forms.ButtonState.Normal : System.Windows.Forms.ButtonState.Flat));
                }
                this.drawText(g);
            }
            
            /// <summary>
            /// The text is drawn at the origin and positioned by the matrix. When the button is
            /// wider than tall there is no rotation: the text is centred vertically and either
            /// starts at the left edge or is centred. For example, 100 by 20 with text measuring 40
            /// by 12 gives a shift of (30, 4) when centred.
            /// </summary>
            private void drawText(System.Drawing.Graphics g) {
                System.Drawing.SizeF textSize;
                textSize = g.MeasureString(this.Text, this.Font);
                System.Drawing.Drawing2D.Matrix graphicsMatrix = new System.Drawing.Drawing2D.Matrix();
                if ((this.Width > this.Height)) {
                    graphicsMatrix.Rotate(0, System.Drawing.Drawing2D.MatrixOrder.Append);
                    if (this.alignment.Equals("left")) {
                        graphicsMatrix.Translate(0, ((float)(((this.Height - textSize.Height) / 2))), System.Drawing.Drawing2D.MatrixOrder.Append);
                    }
                    else {
                        graphicsMatrix.Translate(((float)(((this.Width - textSize.Width) / 2))), ((float)(((this.Height - textSize.Height) / 2))), System.Drawing.Drawing2D.MatrixOrder.Append);
                    }
                }
                else {
                    // When the button is taller than wide, a 90 degree turn makes the text read
                    // downward and puts it left of the origin. The shift of Width - (Width -
                    // textHeight) / 2 then centres it across. For example, 20 wide and 100 high
                    // with text 40 by 12 gives x 16, and y 30 when centred; "left" keeps y at 0,
                    // the top.
                    graphicsMatrix.Rotate(90, System.Drawing.Drawing2D.MatrixOrder.Append);
                    if (this.alignment.Equals("left")) {
                        graphicsMatrix.Translate(((float)((this.Width - ((this.Width - textSize.Height) / 2)))), 0, System.Drawing.Drawing2D.MatrixOrder.Append);
                    }
                    else {
                        graphicsMatrix.Translate(((float)((this.Width - ((this.Width - textSize.Height) / 2)))), ((float)(((this.Height - textSize.Width) / 2))), System.Drawing.Drawing2D.MatrixOrder.Append);
                    }
                }
                g.Transform = graphicsMatrix;
                g.DrawString(this.Text, this.Font, new System.Drawing.SolidBrush(this.ForeColor), ((float)(0)), ((float)(0)));
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }
        
        [com.ms.vjsharp.cor.JavaInterface]
        [com.ms.vjsharp.cor.JavaFlags(1545)]
        public interface ThumbnailTitleListener {
            
            /// <summary>
            /// Receives the title that was clicked, so one listener can serve several titles and
            /// read the group through getGroup.
            /// </summary>
            void clicked(ThumbnailTitle sender);
        }
    }
}
