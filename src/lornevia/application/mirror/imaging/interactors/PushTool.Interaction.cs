namespace lornevia.application.mirror.imaging.interactors {
    using System.Drawing;
    using com.ms.vjsharp.lang;
    using lornevia.core;
    using lornevia.data.model;
    using lornevia.imaging.viewer.events;
    using lornevia.application.core.utilities;
    using lornevia.application.imaging.interactors;

    public partial class PushTool {
        /// <summary>
        /// The push space and the brush sizes (comma separated, in cell or image pixels) come from
        /// the preferences; the brush starts at the first size.
        /// </summary>
        public PushTool() : base() {
            this.contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
            this.logger = Log.getLogger(this);
            java.lang.Class klass = java.lang.Class.FromType(typeof(PushTool));
            this.screenSpace = StringImpl.equalsIgnoreCase(lornevia.util.Preference.getString(klass, Preference.SPACE, Preference.Space.IMAGE), Preference.Space.SCREEN);
            string[] sizes = lornevia.util.Preference.getString(klass, Preference.CURSOR_SIZES, "10,20,30,40").Split(',');
            this.cursorSizes = new int[sizes.Length];
            for (int i = 0; i < sizes.Length; i++) {
                this.cursorSizes[i] = System.Int32.Parse(sizes[i].Trim());
            }
            this.cursorIndex = 0;
            this.cursor = Lornevia.Segmentation.PushTool.PushTool.CreateCircleCursor(this.cursorSizes[0]);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override DataSet complete(DataSet model) {
            return KernelInteractorExt.complete(model, template());
        }

        /// <summary>
        /// Push mode: a press takes up the contours the user may edit on the image, a drag pushes
        /// their edges with the brush (each changed contour is written back at once) and the
        /// release tells the lesion manager about the changed ones. The phases "enlarge" and
        /// "shrink" step the brush size. Always returns false.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override bool action(string mode, string phase) {
            if (!(this.getEvent() is MouseEvent)) {
                return false;
            }
            if (StringImpl.equalsIgnoreCase(phase, "enlarge")) {
                this.enlargeCursor();
            }
            else if (StringImpl.equalsIgnoreCase(phase, "shrink")) {
                this.shrinkCursor();
            }
            else if (StringImpl.equalsIgnoreCase(mode, Mode.PUSH) && StringImpl.equalsIgnoreCase(phase, "#start")) {
                this.getEvent().cell().setCursor(this.cursor);
                this.contours = this.findContours();
                this.updateRequired = new bool[this.contours.Length];
                this.createTools(this.contours.Length);
                for (int i = 0; i < this.contours.Length; i++) {
                    float[] data = (float[])this.contours[i].get(7340066).toArray();
                    PointF[] points = new PointF[data.Length / 2];
                    for (int j = 0; j < points.Length; j++) {
                        points[j] = new PointF(data[2 * j], data[2 * j + 1]);
                    }
                    this.toPushTool(points);
                    this.pushTools[i].Contour = points;
                }
                java.awt.Point location = this.getMousePosition(true);
                this.lastMouseLocation = new int[] { location.x, location.y };
                this.pushing = true;
            }
            else if (StringImpl.equalsIgnoreCase(mode, Mode.PUSH) && this.pushing && (StringImpl.equalsIgnoreCase(phase, "#continue") || StringImpl.equalsIgnoreCase(phase, "#stop"))) {
                java.awt.Point location = this.getMousePosition(true);
                PointF from = new PointF(this.lastMouseLocation[0], this.lastMouseLocation[1]);
                for (int i = 0; i < this.contours.Length; i++) {
                    if (this.pushTools[i].Push(from, new PointF(location.x, location.y))) {
                        PointF[] points = this.pushTools[i].Contour;
                        this.fromPushTool(points);
                        this.applyPoints(this.contours[i], points);
                        this.updateRequired[i] = true;
                    }
                }
                this.lastMouseLocation = new int[] { location.x, location.y };
                if (StringImpl.equalsIgnoreCase(phase, "#stop")) {
                    for (int i = 0; i < this.contours.Length; i++) {
                        if (this.updateRequired[i]) {
                            this.notifyChange(this.contours[i]);
                        }
                    }
                    this.pushing = false;
                }
            }
            return false;
        }

        /// <summary>
        /// One brush per contour, of the current size (in the push space).
        /// </summary>
        private void createTools(int count) {
            int radius = this.getRadius();
            this.pushTools = new Lornevia.Segmentation.PushTool.PushTool[count];
            for (int i = 0; i < count; i++) {
                this.pushTools[i] = new Lornevia.Segmentation.PushTool.PushTool(radius);
            }
        }
    }
}
