/*
 * Shows a modal Windows Forms dialog with two grids of small color boxes: a palette of predefined
 * colors and a set of tissue node colors. It converts between the AWT colors that callers use and
 * the System.Drawing colors shown on the boxes. Callers fill both grids through the constructors
 * or the set methods, and each set call disposes the old boxes, builds new ones in a six-column
 * grid, wires their events and lays the form out again. Double-clicking a palette box copies its
 * color into the selected node box, and a node counts as selected only because of its FixedSingle
 * border. The multi-color check box switches between editing every node and one color shared by
 * all nodes, and activate shows the dialog and reports whether OK closed it.
 */
namespace lornevia.imaging.volume {
    
    
    /// <summary>
    /// Dialog for choosing predefined colors and tissue node colors.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/volume/MultiColorTool;")]
    public partial class MultiColorDialog : System.Windows.Forms.Form, lornevia.imaging.volume.MultiColorTool {
        
        /// <summary>
        /// Owner form for ShowDialog; it stays null until setParent receives a Form.
        /// </summary>
        private System.Windows.Forms.Form parent;
        
        private System.Windows.Forms.GroupBox PredefinedColors_groupBox;
        
        private System.Windows.Forms.GroupBox TissueColors_groupBox;
        
        /// <summary>
        /// Palette boxes inside PredefinedColors_groupBox; null until a non-empty color array is
        /// set.
        /// </summary>
        private lornevia.imaging.volume.ColorBoxDragNDrop[] predefinedColors;
        
        /// <summary>
        /// Node boxes inside TissueColors_groupBox. Index 0 is the only node that stays usable when
        /// the multi-color check box is cleared.
        /// </summary>
        private lornevia.imaging.volume.ColorBoxDragNDrop[] nodeColors;
        
        private System.Windows.Forms.Button Ok_button;
        
        private System.Windows.Forms.Button Cancel_button;
        
        /// <summary>
        /// Checked (the designer default) means every node has its own color. Unchecked means node
        /// 0's color stands for all nodes.
        /// </summary>
        private System.Windows.Forms.CheckBox CheckBox_MCT;

        private System.Windows.Forms.Label ColorRGB_label;
        
        /// <summary>
        /// Size of one color box in pixels: width 25, height 20.
        /// </summary>
        private readonly int[] colorBoxDimensions = new int[] {
                25,
                20};
        
        /// <summary>
        /// Label text loaded from resources in InitializeComponent, captured before hovering over
        /// boxes replaces the label with RGB values.
        /// </summary>
        private string emptyRGBString;
        
        /// <summary>
        /// COLUMN-FIRST GEOMETRY-CALCULATION PARAMETERS:
        /// left, top, right, bottom
        /// </summary>
        private readonly int[] colorBoxMargins = new int[] {
                3,
                3,
                3,
                3};
        
        /// <summary>
        /// Margins around each group box on the form, in the same left, top, right, bottom order;
        /// rearrangeControls uses them to stack the two groups.
        /// </summary>
        private readonly int[] externalGroupBoxMargins = new int[] {
                5,
                5,
                5,
                2};
        
        /// <summary>
        /// Offset of the color grid inside its group box; the top value of 15 leaves room for the
        /// group caption.
        /// </summary>
        private readonly int[] internalGroupBoxMargins = new int[] {
                10,
                15,
                5,
                2};
        
        /// <summary>
        /// Margins around the multi-color check box; the bottom value of 10 separates it from the
        /// buttons below.
        /// </summary>
        private readonly int[] MCTcheckboxMargins = new int[] {
                5,
                5,
                5,
                10};
        
        /// <summary>
        /// Margins around the OK and Cancel buttons; the left value is doubled for the gap between
        /// the two buttons.
        /// </summary>
        private readonly int[] buttonMargins = new int[] {
                5,
                5,
                5,
                5};
        
        /// <summary>
        /// Margins around the RGB label; the left value of 20 pushes it clear of the check box and
        /// the buttons.
        /// </summary>
        private readonly int[] RGBtextMargins = new int[] {
                20,
                5,
                5,
                5};
        
        /// <summary>
        /// Columns per color grid; createListOfPictureBoxes writes the same 6 as a literal.
        /// </summary>
        private const int numOfHorizontalPictureBoxes = 6;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="numPredefined">Number of predefined colors. The predefined color is white.</param>
        /// <param name="numNodes">Number of nodes that correspond to the tissue nodes colors.
        /// The default color is white.</param>
        public MultiColorDialog(int numPredefined, int numNodes) : 
                this(numPredefined, java.awt.Color.white, numNodes, java.awt.Color.white) {
        }
        
        /// <summary>
        /// Fills each grid with one repeated color. A count of zero or less leaves that array null,
        /// so the matching set method clears any boxes and returns without building or laying out
        /// anything.
        /// </summary>
        public MultiColorDialog(int numPre, java.awt.Color colPre, int numNodes, java.awt.Color colNodes) {
            java.awt.Color[] cPre;
            java.awt.Color[] cNodes;
            this.InitializeComponent();
            cPre = null;
            cNodes = null;
            if ((numPre > 0)) {
                cPre = new java.awt.Color[numPre];
                for (int i = 0; (i < cPre.Length); i++) {
                    cPre[i] = colPre;
                }
            }
            if ((numNodes > 0)) {
                cNodes = new java.awt.Color[numNodes];
                for (int i = 0; (i < cNodes.Length); i++) {
                    cNodes[i] = colNodes;
                }
            }
            this.setPredefinedColors(cPre);
            this.setNodeColors(cNodes);
        }
        
        /// <summary>
        /// Takes the arrays as given; either may be null or empty, which leaves that grid without
        /// boxes.
        /// </summary>
        public MultiColorDialog(java.awt.Color[] colPre, java.awt.Color[] colNodes) {
            this.InitializeComponent();
            this.setPredefinedColors(colPre);
            this.setNodeColors(colNodes);
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        protected override void Dispose(bool disposing) {
            // Palette and node boxes are created in code, not by the designer, so they are
            // disposed here along with the designer container.
            if (disposing) {
                if ((this.components != null)) {
                    this.components.Dispose();
                }
                if (((this.predefinedColors != null) 
                            && (this.predefinedColors.Length != 0))) {
                    for (int i = 0; (i < this.predefinedColors.Length); i++) {
                        this.predefinedColors[i].Dispose();
                    }
                }
                if (((this.nodeColors != null) 
                            && (this.nodeColors.Length != 0))) {
                    for (int i = 0; (i < this.nodeColors.Length); i++) {
                        this.nodeColors[i].Dispose();
                    }
                }
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(lornevia.imaging.volume.MultiColorDialog));
            this.PredefinedColors_groupBox = new System.Windows.Forms.GroupBox();
            this.TissueColors_groupBox = new System.Windows.Forms.GroupBox();
            this.Ok_button = new System.Windows.Forms.Button();
            this.Cancel_button = new System.Windows.Forms.Button();
            this.ColorRGB_label = new System.Windows.Forms.Label();
            this.CheckBox_MCT = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // PredefinedColors_groupBox
            // 
            resources.ApplyResources(this.PredefinedColors_groupBox, "PredefinedColors_groupBox");
            this.PredefinedColors_groupBox.AccessibleName = null;
            this.PredefinedColors_groupBox.BackgroundImage = null;
            this.PredefinedColors_groupBox.Font = null;
            this.PredefinedColors_groupBox.Name = "PredefinedColors_groupBox";
            this.PredefinedColors_groupBox.TabStop = false;
            // 
            // TissueColors_groupBox
            // 
            this.TissueColors_groupBox.AccessibleDescription = null;
            this.TissueColors_groupBox.AccessibleName = null;
            resources.ApplyResources(this.TissueColors_groupBox, "TissueColors_groupBox");
            this.TissueColors_groupBox.BackgroundImage = null;
            this.TissueColors_groupBox.Font = null;
            this.TissueColors_groupBox.Name = "TissueColors_groupBox";
            this.TissueColors_groupBox.TabStop = false;
            // 
            // Ok_button
            // 
            this.Ok_button.AccessibleDescription = null;
            this.Ok_button.AccessibleName = null;
            resources.ApplyResources(this.Ok_button, "Ok_button");
            this.Ok_button.BackgroundImage = null;
            this.Ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Ok_button.Font = null;
            this.Ok_button.Name = "Ok_button";
            // 
            // Cancel_button
            // 
            this.Cancel_button.AccessibleDescription = null;
            this.Cancel_button.AccessibleName = null;
            resources.ApplyResources(this.Cancel_button, "Cancel_button");
            this.Cancel_button.BackgroundImage = null;
            this.Cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel_button.Font = null;
            this.Cancel_button.Name = "Cancel_button";
            // 
            // ColorRGB_label
            // 
            this.ColorRGB_label.AccessibleDescription = null;
            this.ColorRGB_label.AccessibleName = null;
            resources.ApplyResources(this.ColorRGB_label, "ColorRGB_label");
            this.emptyRGBString = this.ColorRGB_label.Text;
            this.ColorRGB_label.Font = null;
            this.ColorRGB_label.Name = "ColorRGB_label";
            // 
            // CheckBox_MCT
            // 
            this.CheckBox_MCT.AccessibleDescription = null;
            this.CheckBox_MCT.AccessibleName = null;
            resources.ApplyResources(this.CheckBox_MCT, "CheckBox_MCT");
            this.CheckBox_MCT.BackgroundImage = null;
            this.CheckBox_MCT.Checked = true;
            this.CheckBox_MCT.CheckState = System.Windows.Forms.CheckState.Checked;
            this.CheckBox_MCT.Font = null;
            this.CheckBox_MCT.Name = "CheckBox_MCT";
            this.CheckBox_MCT.CheckedChanged += new System.EventHandler(this.MCT_checkBox_CheckedChanged);
            // 
            // $this
            // 
            this.AcceptButton = this.Ok_button;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.CancelButton = this.Cancel_button;
            this.Controls.Add(this.CheckBox_MCT);
            this.Controls.Add(this.ColorRGB_label);
            this.Controls.Add(this.Cancel_button);
            this.Controls.Add(this.Ok_button);
            this.Controls.Add(this.TissueColors_groupBox);
            this.Controls.Add(this.PredefinedColors_groupBox);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MultiColorDialog";
            this.ResumeLayout(false);
        }
        
        /// <summary>
        /// Reads back the current palette colors as opaque AWT colors, or null when there are no
        /// boxes.
        /// </summary>
        public virtual java.awt.Color[] getPredefinedColors() {
            return this.getPredefinedColorsFromCLRbox(this.predefinedColors);
        }
        
        public virtual void setPredefinedColors(int num) {
            this.setPredefinedColors(num, java.awt.Color.white);
        }
        
        /// <summary>
        /// Expands the count into an array of the one color. A count of zero or less returns at
        /// once and leaves the existing boxes in place, unlike passing a null array.
        /// </summary>
        public virtual void setPredefinedColors(int num, java.awt.Color c) {
            if ((num <= 0)) {
                return;
            }
            java.awt.Color[] colors;
            colors = new java.awt.Color[num];
            for (int i = 0; (i < num); i++) {
                colors[i] = c;
            }
            this.setPredefinedColors(colors);
        }
        
        /// <summary>
        /// Disposes the old boxes before building the new grid; a null or empty array leaves
        /// predefinedColors null. Only palette boxes get the DoubleClick handler that copies a
        /// color to a node.
        /// </summary>
        public virtual void setPredefinedColors(java.awt.Color[] c) {
            if ((this.predefinedColors != null)) {
                for (int i = 0; (i < this.predefinedColors.Length); i++) {
                    if ((this.predefinedColors[i] != null)) {
                        this.predefinedColors[i].Dispose();
                    }
                }
            }
            this.predefinedColors = this.createListOfPictureBoxes(c, this.PredefinedColors_groupBox);
            if (((this.predefinedColors == null) 
                        || (this.predefinedColors.Length == 0))) {
                return;
            }
            for (int i = 0; (i < this.predefinedColors.Length); i++) {
                this.predefinedColors[i].DoubleClick += new System.EventHandler(this.colorSelected);
            }
            // Layout runs only when boxes exist, so an empty palette keeps the previous form size.
            this.rearrangeControls();
        }
        
        public virtual java.awt.Color[] getNodeColors() {
            return this.getNodeColorsFromPictureBoxList(this.nodeColors);
        }
        
        public virtual void setNodeColors(int num) {
            this.setNodeColors(num, java.awt.Color.white);
        }
        
        /// <summary>
        /// Same expansion as the palette overload; a count of zero or less changes nothing.
        /// </summary>
        public virtual void setNodeColors(int num, java.awt.Color c) {
            if ((num <= 0)) {
                return;
            }
            java.awt.Color[] colors;
            colors = new java.awt.Color[num];
            for (int i = 0; (i < num); i++) {
                colors[i] = c;
            }
            this.setNodeColors(colors);
        }
        
        /// <summary>
        /// Rebuilds the node grid, attaches mouse-down selection, hides the extra nodes when
        /// single-color mode is active, and then selects node 0 so a palette double-click always
        /// has a target.
        /// </summary>
        public virtual void setNodeColors(java.awt.Color[] c) {
            if ((this.nodeColors != null)) {
                for (int i = 0; (i < this.nodeColors.Length); i++) {
                    if ((this.nodeColors[i] != null)) {
                        this.nodeColors[i].Dispose();
                    }
                }
            }
            this.nodeColors = this.createListOfPictureBoxes(c, this.TissueColors_groupBox);
            if (((this.nodeColors == null) 
                        || (this.nodeColors.Length == 0))) {
                return;
            }
            for (int i = 0; (i < this.nodeColors.Length); i++) {
                this.nodeColors[i].MouseDown += new System.Windows.Forms.MouseEventHandler(this.nodeSelected);
            }
            // Setting alpha to 0 hides the box but keeps its RGB, so checking the box again can
            // restore the same color by setting alpha back to 255.
            if (!this.CheckBox_MCT.Checked) {
                for (int i = 1; (i < this.nodeColors.Length); i++) {
                    this.nodeColors[i].BackColor = System.Drawing.Color.FromArgb(0, this.nodeColors[i].BackColor);
                    this.nodeColors[i].Enabled = false;
                }
            }
            this.rearrangeControls();
            this.selectNode(0);
        }
        
        /// <summary>
        /// Anything other than a Form is ignored and leaves the earlier parent in place. Setting a
        /// parent also centers the dialog on it.
        /// </summary>
        public virtual void setParent(object parent) {
            if ((parent is System.Windows.Forms.Form)) {
                this.parent = ((System.Windows.Forms.Form)(parent));
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            }
        }
        
        public virtual object getParent() {
            return this.parent;
        }
        
        /// <summary>
        /// Blocks until the dialog closes. The OK button's DialogResult is what makes this return
        /// true; Cancel, Escape or closing the window return false.
        /// </summary>
        public virtual bool activate() {
            if ((this.parent != null)) {
                return (this.ShowDialog(this.parent) 
                            == System.Windows.Forms.DialogResult.OK);
            }
            else {
                return (this.ShowDialog() == System.Windows.Forms.DialogResult.OK);
            }
        }
        
        /// <summary>
        /// Recomputes every position from the current group box sizes and stacks them from top to
        /// bottom. The predefined group sits at (5,5). The tissue group starts at predefined.Bottom
        /// + 5 + 2. The check box starts at tissue.Bottom + 2 + 5, and both buttons start at
        /// checkbox.Bottom + 10 + 5.
        /// </summary>
        private void rearrangeControls() {
            this.SuspendLayout();
            this.PredefinedColors_groupBox.Location = new System.Drawing.Point(this.externalGroupBoxMargins[0], this.externalGroupBoxMargins[1]);
            this.TissueColors_groupBox.Location = new System.Drawing.Point(this.externalGroupBoxMargins[0], ((this.PredefinedColors_groupBox.Bottom + this.externalGroupBoxMargins[1]) 
                            + this.externalGroupBoxMargins[3]));
            this.CheckBox_MCT.Location = new System.Drawing.Point(this.MCTcheckboxMargins[0], ((this.TissueColors_groupBox.Bottom + this.externalGroupBoxMargins[3]) 
                            + this.MCTcheckboxMargins[1]));
            this.Ok_button.Location = new System.Drawing.Point(this.buttonMargins[0], ((this.CheckBox_MCT.Bottom + this.MCTcheckboxMargins[3]) 
                            + this.buttonMargins[1]));
            // Cancel sits to the right of OK with a gap of twice the left button margin (10 px).
            this.Cancel_button.Location = new System.Drawing.Point(((this.buttonMargins[0] * 2) 
                            + this.Ok_button.Right), ((this.CheckBox_MCT.Bottom + this.MCTcheckboxMargins[3]) 
                            + this.buttonMargins[1]));
            // The RGB label goes to the right of whichever ends further right, the check box or
            // Cancel, plus 20 px, level with the check box row.
            int[] labelLefts = new int[] {
                    (this.CheckBox_MCT.Right + this.MCTcheckboxMargins[2]),
                    (this.Cancel_button.Right + this.buttonMargins[2])};
            this.ColorRGB_label.Location = new System.Drawing.Point((max(labelLefts) + this.RGBtextMargins[0]), ((this.TissueColors_groupBox.Bottom + this.externalGroupBoxMargins[3]) 
                            + this.RGBtextMargins[1]));
            // The client width is the furthest right edge among the label and both group boxes,
            // each plus its right margin. The height is the lowest bottom among the buttons and
            // the label.
            int[] rights = new int[] {
                    (this.ColorRGB_label.Right + this.RGBtextMargins[2]),
                    (this.TissueColors_groupBox.Right + this.externalGroupBoxMargins[2]),
                    (this.PredefinedColors_groupBox.Right + this.externalGroupBoxMargins[2])};
            int width = max(rights);
            int[] bottoms = new int[] {
                    (this.Cancel_button.Bottom + this.buttonMargins[3]),
                    (this.Ok_button.Bottom + this.buttonMargins[3]),
                    (this.ColorRGB_label.Bottom + this.RGBtextMargins[3])};
            this.ClientSize = new System.Drawing.Size(width, max(bottoms));
            this.ResumeLayout(false);
        }
        
        private java.awt.Color[] getPredefinedColorsFromCLRbox(lornevia.imaging.volume.ColorBoxDragNDrop[] cb) {
            java.awt.Color[] c;
            if (((cb == null) 
                        || (cb.Length == 0))) {
                return null;
            }
            c = new java.awt.Color[cb.Length];
            for (int i = 0; (i < cb.Length); i++) {
                c[i] = MultiColorDialog.clrToAwtColour(cb[i].BackColor);
            }
            return c;
        }
        
        /// <summary>
        /// In single-color mode every returned entry is node 0's color, so the hidden RGB values
        /// still held by the other boxes are not reported. For example, nodes red, green and blue
        /// with the box unchecked give red, red, red.
        /// </summary>
        private java.awt.Color[] getNodeColorsFromPictureBoxList(lornevia.imaging.volume.ColorBoxDragNDrop[] cb) {
            java.awt.Color[] c;
            if (((cb == null) 
                        || (cb.Length == 0))) {
                return null;
            }
            c = new java.awt.Color[cb.Length];
            if (this.CheckBox_MCT.Checked) {
                for (int i = 0; (i < cb.Length); i++) {
                    c[i] = MultiColorDialog.clrToAwtColour(cb[i].BackColor);
                }
            }
            else {
                for (int i = 0; (i < cb.Length); i++) {
                    c[i] = MultiColorDialog.clrToAwtColour(cb[0].BackColor);
                }
            }
            return c;
        }
        
        /// <summary>
        /// Each grid cell is 25+3+3 = 31 px wide and 20+3+3 = 26 px high. Box i goes in column i %
        /// 6 and row i / 6. For i = 7 that is column 1, row 1, placed at x = 31 + 3 + 10 = 44 and y
        /// = 26 + 3 + 15 = 44.
        /// </summary>
        private lornevia.imaging.volume.ColorBoxDragNDrop[] createListOfPictureBoxes(java.awt.Color[] c, System.Windows.Forms.GroupBox gb) {
            int width = (((this.colorBoxDimensions[0] + this.colorBoxMargins[0]) 
                        + this.colorBoxMargins[2]));
            int height = (((this.colorBoxDimensions[1] + this.colorBoxMargins[1]) 
                        + this.colorBoxMargins[3]));
            if (((c == null) 
                        || (c.Length == 0))) {
                return null;
            }
            this.SuspendLayout();
            lornevia.imaging.volume.ColorBoxDragNDrop[] colorBoxes = new lornevia.imaging.volume.ColorBoxDragNDrop[c.Length];
            for (int i = 0; (i < c.Length); i++) {
                colorBoxes[i] = new lornevia.imaging.volume.ColorBoxDragNDrop();
                gb.Controls.Add(colorBoxes[i]);
                // The AWT color's alpha is dropped here, so every new box is fully opaque.
                colorBoxes[i].BackColor = MultiColorDialog.awtToClrColour(c[i]);
                // Fixed3D is the unselected border, so a freshly built grid has no selected node.
                colorBoxes[i].BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                colorBoxes[i].Location = new System.Drawing.Point((((i % 6) 
                                * width) 
                                + (this.colorBoxMargins[0] + this.internalGroupBoxMargins[0])), (((i / 6) 
                                * height) 
                                + (this.colorBoxMargins[1] + this.internalGroupBoxMargins[1])));
                colorBoxes[i].Size = new System.Drawing.Size(this.colorBoxDimensions[0], this.colorBoxDimensions[1]);
                colorBoxes[i].TabIndex = i;
                colorBoxes[i].TabStop = false;
                colorBoxes[i].MouseEnter += new System.EventHandler(this.mouseEnteredColorBox);
                colorBoxes[i].MouseLeave += new System.EventHandler(this.mouseLeftColorBox);
            }
            // The width always allows for six columns: 31*6 + 3+3+10+5 = 207. The row count rounds
            // up: 7 colors give (7-1)/6 + 1 = 2 rows, so the height is 26*2 + 3+3+15+2 = 75.
            gb.Size = new System.Drawing.Size(((width * 6) 
                            + (((((this.colorBoxMargins[0] + this.colorBoxMargins[2]) 
                            + this.internalGroupBoxMargins[0]) 
                            + this.internalGroupBoxMargins[2])))), ((height * (((c.Length - 1) 
                            / 6) 
                            + 1)) 
                            + (((((this.colorBoxMargins[1] + this.colorBoxMargins[3]) 
                            + this.internalGroupBoxMargins[1]) 
                            + this.internalGroupBoxMargins[3])))));
            this.ResumeLayout(false);
            return colorBoxes;
        }
        
        /// <summary>
        /// Both grids share these hover handlers, so the label shows the RGB of whichever box is
        /// under the cursor.
        /// </summary>
        private void mouseEnteredColorBox(object sender, System.EventArgs e) {
            this.displayRGBColor(((System.Windows.Forms.Control)(sender)).BackColor);
        }
        
        private void mouseLeftColorBox(object sender, System.EventArgs e) {
            this.displayEmptyRGBColorMessage();
        }
        
        /// <summary>
        /// Does nothing when no node is selected. In multi-color mode the selection moves on and
        /// wraps around: with 4 nodes, filling node 3 selects node 0 next. In single-color mode
        /// node 0 stays selected.
        /// </summary>
        private void colorSelected(object sender, System.EventArgs e) {
            int nodeIndex = this.findSelectedNodeIndex();
            if ((nodeIndex < 0)) {
                return;
            }
            System.Drawing.Color c = ((System.Windows.Forms.Control)(sender)).BackColor;
            this.nodeColors[nodeIndex].BackColor = c;
            if (this.CheckBox_MCT.Checked) {
                this.selectNode(((nodeIndex + 1) 
                                % this.nodeColors.Length));
            }
        }
        
        /// <summary>
        /// Sets the GUI state to show that the node with given index has been selected.
        /// </summary>
        /// <param name="i">Index of the node that should be selected in the GUI(0-based).
        /// Note that the current program tries to avoid handling particular GUI elements
        /// as well as to remain consistent between different implementations that
        /// the GUI components might have, thus indexes are used instead of references or
        /// unique ID's. 
        /// </param>
        /// <returns>True if the node with given index was successfully selected in the
        /// GUI, False if such node(index) does not exist.
        /// </returns>
        private bool selectNode(int i) {
            // Returns false for a negative index. Otherwise it clears the border of the node
            // currently selected and marks node i.
            int selectedIndex;
            if (((i < 0) 
                        || (i > this.nodeColors.Length))) {
                return false;
            }
            // Find an index of the previously selected node.
            selectedIndex = this.findSelectedNodeIndex();
            // Deselect the previous node.
            if ((selectedIndex >= 0)) {
                this.unSelectPictureBox(this.nodeColors[selectedIndex]);
            }
            // Select a new node.
            this.selectPictureBox(this.nodeColors[i]);
            return true;
        }
        
        /// <summary>
        /// Checking the box makes every node opaque and enabled again with its earlier RGB.
        /// Clearing it hides and disables nodes 1 and up and moves the selection back to node 0,
        /// the only node still editable. The group caption set here replaces the resource text.
        /// </summary>
        private void MCT_checkBox_CheckedChanged(object sender, System.EventArgs e) {
            if (((System.Windows.Forms.CheckBox)(sender)).Checked) {
                for (int i = 1; ((this.nodeColors != null) && (i < this.nodeColors.Length)); i++) {
                    this.nodeColors[i].BackColor = System.Drawing.Color.FromArgb(255, this.nodeColors[i].BackColor);
                    this.nodeColors[i].Enabled = true;
                }
                this.TissueColors_groupBox.Text = "Tissue Nodes Colors";
            }
            else {
                for (int i = 1; ((this.nodeColors != null) && (i < this.nodeColors.Length)); i++) {
                    this.nodeColors[i].BackColor = System.Drawing.Color.FromArgb(0, this.nodeColors[i].BackColor);
                    this.nodeColors[i].Enabled = false;
                }
                this.TissueColors_groupBox.Text = "Tissue Color";
                if ((this.nodeColors != null)) {
                    this.selectNode(0);
                }
            }
        }
        
        /// <param name="sender">Instance, that is pressed(with a mouse).</param>
        private void nodeSelected(object sender, System.Windows.Forms.MouseEventArgs e) {
            int index;
            // Only a left click in multi-color mode changes the selection; in single-color mode
            // node 0 stays selected.
            if ((e.Button.Equals(System.Windows.Forms.MouseButtons.Left) 
                        && this.CheckBox_MCT.Checked)) {
                index = this.findSelectedNodeIndex();
                if ((index >= 0)) {
                    this.unSelectPictureBox(this.nodeColors[index]);
                }
                index = this.findNodeIndex(((System.Windows.Forms.Control)(sender)));
                if ((index >= 0)) {
                    this.selectNode(index);
                }
            }
        }
        
        /// <summary>
        /// Finds the animated color picture box (tissue node color) that is currently 
        /// selected.
        /// </summary>
        /// <returns>An index of the selected animated node color in the list.
        /// Indexes are 0 based. Returns -1 if such node is not found.
        /// </returns>
        private int findSelectedNodeIndex() {
            // Selection lives only in the border style, so this scans the boxes for the first
            // FixedSingle border and returns -1 when none is found.
            int i;
            if (((this.nodeColors == null) 
                        || (this.nodeColors.Length == 0))) {
                return -1;
            }
            for (i = 0; (i < this.nodeColors.Length); i++) {
                if (this.isSelected(this.nodeColors[i])) {
                    return i;
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Maps a clicked control back to its index with Equals; returns -1 for a null control or
        /// one that is not a node box.
        /// </summary>
        private int findNodeIndex(System.Windows.Forms.Control control) {
            int i;
            if ((((this.nodeColors == null) 
                        || (this.nodeColors.Length == 0)) 
                        || (control == null))) {
                return -1;
            }
            for (i = 0; (i < this.nodeColors.Length); i++) {
                // For the nodes list
                if (this.nodeColors[i].Equals(control)) {
                    return i;
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Select a color node.
        /// </summary>
        /// <param name="cb">Color box of the node to be selected.</param>
        private void selectPictureBox(lornevia.imaging.volume.ColorBoxDragNDrop cb) {
            cb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        private void unSelectPictureBox(lornevia.imaging.volume.ColorBoxDragNDrop cb) {
            cb.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        }
        
        /// <summary>
        /// Returns true if the given color box is selected, false otherwise.
        /// Uses the gui animation to decide if the node is selected.
        /// </summary>
        private bool isSelected(lornevia.imaging.volume.ColorBoxDragNDrop cb) {
            // Any border other than FixedSingle counts as unselected, including the Fixed3D that
            // new boxes get.
            if (cb.BorderStyle.Equals(System.Windows.Forms.BorderStyle.FixedSingle)) {
                return true;
            }
            else {
                return false;
            }
        }
        
        /// <summary>
        /// Returns -1 for a null or empty array, which would turn into a negative size or position
        /// in rearrangeControls. The callers there always pass two or three values.
        /// </summary>
        private static int max(int[] nums) {
            int max;
            int i;
            if (((nums == null) 
                        || (nums.Length == 0))) {
                return -1;
            }
            max = nums[0];
            for (i = 0; (i < nums.Length); i++) {
                if ((nums[i] > max)) {
                    max = nums[i];
                }
            }
            return max;
        }
        
        /// <summary>
        /// Only red, green and blue carry over; the result is always opaque.
        /// </summary>
        private static System.Drawing.Color awtToClrColour(java.awt.Color awtColour) {
            return System.Drawing.Color.FromArgb(awtColour.getRed(), awtColour.getGreen(), awtColour.getBlue());
        }
        
        /// <summary>
        /// The box's alpha is dropped, so a node hidden with alpha 0 still returns its stored RGB
        /// as an opaque AWT color.
        /// </summary>
        private static java.awt.Color clrToAwtColour(System.Drawing.Color clrColour) {
            return new java.awt.Color(clrColour.R, clrColour.G, clrColour.B);
        }
    }
}
