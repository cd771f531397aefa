namespace lornevia.application.imaging.interactors {
    /// <summary>
    /// The steps of the coordinate prober.
    /// </summary>
    public partial class CoordinateProber {
        private java.awt.geom.Point2D probedImagePoint;

        /// <summary>
        /// While the button is held in the #coordinates mode, the patient coordinates of the
        /// image point under the pointer are probed (in the volume when the image is a rendering)
        /// and shown next to a point mark; the release, or the #stop mode, removes them.
        /// </summary>
        public override bool action(string mode, string phase) {
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, QUERY_STOP) || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, STOP)) {
                this.cleanUp();
                return true;
            }
            lornevia.imaging.viewer.events.Event evt = this.getEvent();
            lornevia.imaging.viewer.Viewer.Cell cell = evt == null ? null : evt.cell();
            if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, COORDINATES) || cell == null || !(evt is lornevia.imaging.viewer.events.MouseEvent) || this.image() == null) {
                return false;
            }
            lornevia.imaging.viewer.events.MouseEvent mouse = (lornevia.imaging.viewer.events.MouseEvent)evt;
            java.awt.geom.Point2D pt = cell.cellToImage(new java.awt.Point(mouse.getCellX(), mouse.getCellY()));
            if (pt == null) {
                return false;
            }
            if (this.graphic == null && !this.setup()) {
                return false;
            }
            this.probedImagePoint = pt;
            this.graphic.set(7340066, new float[] { (float)pt.getX(), (float)pt.getY() });
            this.prober.discover(this.image(), new lornevia.toolkit.utility.Vector(pt.getX(), pt.getY()));
            return true;
        }

        /// <summary>
        /// Shows the probed patient coordinates (in mm, to two decimals) anchored at the probed
        /// image point; an estimate from the image plane, when the probe failed, is marked with
        /// a trailing '~'.
        /// </summary>
        private void showResult(lornevia.toolkit.utility.Vector point, bool estimated) {
            if (this.text == null || point == null || this.probedImagePoint == null) {
                return;
            }
            this.text.beginUpdate();
            this.text.setAt(7340036, 0, "PIXEL");
            this.text.set(7340052, new float[] { (float)this.probedImagePoint.getX(), (float)this.probedImagePoint.getY() });
            this.text.setAt(7340038, 0, "(" + this.round(point.x()) + ", " + this.round(point.y()) + ", " + this.round(point.z()) + ")" + (estimated ? " ~" : ""));
            this.text.endUpdate();
        }
    }
}
