namespace lornevia.imaging.volume {
    
    /// <summary>
    /// The RGB read-out of the colour under the mouse.
    /// </summary>
    public partial class MultiColorDialog {
        
        private void displayRGBColor(System.Drawing.Color c) {
            this.ColorRGB_label.Text = "R: " + c.R + "  G: " + c.G + "  B: " + c.B;
        }
        
        private void displayEmptyRGBColorMessage() {
            this.ColorRGB_label.Text = this.emptyRGBString;
        }
    }
}
