/*
 * Lays out viewer cells as child windows inside one shared VirtualWindow canvas, made from the
 * viewer's imaging connection. VirtualWindowing keeps a list of Pane objects indexed like the
 * viewer's cells: addPane grows the list on demand, and endUpdate trims it to the viewer's cell
 * count. Each Pane lazily binds its own VirtualWindow, registers it as an input of the canvas and
 * places it there at its bounds. Coordinate conversion, probing and data lookup are passed on to
 * the viewer's core. A pane's border color comes from a lazily built decorator, which reruns
 * whenever selection, focus or position change.
 */
using System;
using System.ComponentModel;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.imaging.viewer {
    public class VirtualWindowing : Windowing {
        /// <summary>
        /// The viewer whose size, cell count and core back every pane; set once by the constructor.
        /// </summary>
        private VirtualViewer parent;
        
        /// <summary>
        /// Created on the first call to canvas(). updateImageAreaLocation reads this field
        /// directly; it is already set there because bind() calls attach(), which calls canvas().
        /// </summary>
        private lornevia.toolkit.imaging.VirtualWindow canvasWindow;
    
        public VirtualWindowing(VirtualViewer parent) : base() {
            this.parent = parent;
        }
    
        private lornevia.toolkit.imaging.ImagingConnection connection() {
            return parent.portal.connection();
        }
    
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual lornevia.toolkit.imaging.VirtualWindow canvas() {
            // The canvas is sized to the viewer when it is created; later size changes are applied
            // in beginUpdate.
            if (this.canvasWindow == null) {
                this.canvasWindow = lornevia.toolkit.imaging.VirtualWindow.newInstance(connection());
                this.canvasWindow.setPosition(null, new java.awt.Rectangle(getSize()));
            }
            return this.canvasWindow;
        }
    
        /// <summary>
        /// Maps each Picture.Format to the canvas format of the same name. Any other value throws
        /// IncompatibleClassChangeError carrying the format's text.
        /// </summary>
        public virtual void setFormat(Picture.Format format) {
            if (format == Picture.Format.TrueColor32) {
                canvas().setFormat(lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor32);
            }
            else if (format == Picture.Format.TrueColor24) {
                canvas().setFormat(lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor24);
            }
            else if (format == Picture.Format.TrueColor15) {
                canvas().setFormat(lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor15);
            }
            else if (format == Picture.Format.TrueColor16) {
                canvas().setFormat(lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor16);
            }
            else if (format == Picture.Format.Grayscale16) {
                canvas().setFormat(lornevia.toolkit.imaging.VirtualWindow.Format.Grayscale16);
            }
            else if (format == Picture.Format.PseudoColor8) {
                canvas().setFormat(lornevia.toolkit.imaging.VirtualWindow.Format.PseudoColor8);
            }
            else {
                throw new java.lang.IncompatibleClassChangeError(format.ToString());
            }
        }
    
        public override java.awt.Dimension getSize() {
            return parent.getSize();
        }
    
        public override void beginUpdate() {
            // The canvas is resized to the viewer's current size before the base class begins the
            // update.
            canvas().setPosition(null, new java.awt.Rectangle(getSize()));
            base.beginUpdate();
        }
    
        public override void endUpdate() {
            base.endUpdate();
            // Passes the viewer's current cell count to trimToSize once the base update has
            // finished.
            trimToSize(parent.cellCount());
        }
    
        /// <summary>
        /// Returns the pane already at index, or appends new panes until the list reaches index + 1
        /// and returns the last one. Example: with 2 panes and index 4, panes are added at 2, 3 and
        /// 4, and the one at 4 is returned. If getPane gives null for an index below the list size,
        /// nothing is added and null is returned.
        /// </summary>
        public override WindowPane addPane(int index) {
            VirtualWindowing.Pane pn = (VirtualWindowing.Pane) getPane(index);
            WindowPane result;
            if (pn != null) {
                result = pn;
            }
            else {
                while (index >= panes.size()) {
                    pn = new VirtualWindowing.Pane(this);
                    panes.add(pn);
                }
                result = pn;
            }
            return result;
        }
    
        public override void removePane(int index) {
            VirtualWindowing.Pane pn = (VirtualWindowing.Pane) getPane(index);
            if (pn == null) {
                return;
            }
            // Unbinding first takes the pane's window out of the canvas inputs, and then the pane
            // leaves the list. Panes after it move down one list position, but their stored index
            // fields are left unchanged.
            pn.unbind();
            pn.hide();
            panes.remove(index);
        }
    
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override InsetSite createInset(lornevia.core.ContextAspectFactory context, lornevia.data.model.DataSet ds, Windowing win) {
            // The inset site accepts only VirtualWindow controls; see VirtualInsetSite.
            return new VirtualWindowing.VirtualInsetSite(this, context, ds, win);
        }
    
        public override WindowPane pointToPane(lornevia.data.DataPoint dt, String pinName) {
            // The core maps the data point and pin name to a cell index, which is then looked up
            // among the panes.
            return getPane(parent.portal.pointToCell(dt, pinName));
        }
    
        public override WindowPane pointToPane(lornevia.data.DataPoint dt) {
            return getPane(parent.portal.pointToCell(dt));
        }
    
        /// <summary>
        /// Every pane is told which pane now has focus. Each pane sets its own flag and
        /// redecorates, so only the pane equal to focus keeps its flag set.
        /// </summary>
        private void applyFocus(WindowPane focus) {
            for (int i = 0; i < panes.size(); i++) {
                VirtualWindowing.Pane pane = (VirtualWindowing.Pane) panes.get(i);
                pane.transferFocus(focus);
            }
        }
    
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual java.awt.Dimension getScreenSize(int index) {
            return lornevia.toolkit.utility.DisplayDeviceImpl.newInstance().getScreenSize(index);
        }
    
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual int getMonitorIndex() {
            // Returns 0 on every call.
            return 0;
        }
    
        [com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/imaging/viewer/WindowPane;lornevia/imaging/viewer/Viewer+Cell+DrawableArea;")]
        [com.ms.vjsharp.cor.JavaFlags(33)]
        [com.ms.vjsharp.cor.InnerAttribute()]
        public class Pane : WindowPane, Viewer.Cell.DrawableArea {
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public String name;
    
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public int index;
            
            private Object cursor;
            
            private bool capture;
            
            private bool selected;
            
            private bool focused;
    
            /// <summary>
            /// This pane's own window inside the canvas; null until bind() runs and again after
            /// unbind().
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public lornevia.toolkit.imaging.VirtualWindow vp;
    
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public java.awt.Rectangle posn;
    
            /// <summary>
            /// Recomputed only by updateImageAreaLocation, with its origin at (border, border).
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public java.awt.Rectangle inner;
            
            private Viewer.Cell.Decorator cellDecorator;
    
            [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private VirtualWindowing owner;
    
            public virtual lornevia.toolkit.imaging.ImagingConnection connection() {
                return portal().connection();
            }
    
            public virtual Windowing windowing() {
                return owner;
            }
    
            private ViewerCore portal() {
                return owner.parent.portal;
            }
    
            public virtual Viewer getViewer() {
                return owner.parent;
            }
    
            public virtual java.awt.Point getLocation() {
                return posn.getLocation();
            }
    
            /// <summary>
            /// The size of the inner area, so it excludes the border.
            /// </summary>
            public virtual java.awt.Dimension getSize() {
                return inner.getSize();
            }
    
            public virtual java.awt.Rectangle getBounds() {
                // A copy is returned, so changing it does not move the pane.
                return new java.awt.Rectangle(posn);
            }
    
            public virtual Object setCursor(String cursor) {
                // Resolves the cursor name through the viewer, stores the result and returns the
                // previous cursor object.
                return setCursor(getViewer().getCursor(cursor));
            }
    
            public virtual int getIndex() {
                return index;
            }
    
            public virtual void setIndex(int index) {
                this.index = index;
            }
    
            /// <summary>
            /// Converts to pane-local coordinates, then tests against inner with both edges
            /// inclusive. Example: posn at (100,50) with size 40x30 and border 2 gives inner (2,2)
            /// 36x26. Screen point (138,78) becomes (38,28), which hits because 38 &lt;= 2+36 and
            /// 28 &lt;= 2+26.
            /// </summary>
            public virtual bool isHit(java.awt.Point screenp) {
                bool hit;
                java.awt.Point cellp = screenToCell(screenp);
                if (inner.x > cellp.x || cellp.x > inner.x + inner.width || inner.y > cellp.y || cellp.y > inner.y + inner.height) {
                    hit = false;
                }
                else {
                    hit = true;
                }
                return hit;
            }
    
            public virtual java.awt.Point cellToScreen(java.awt.Point c) {
                // Only posn's location is added, not the border offset.
                java.awt.Point location = getLocation();
                return new java.awt.Point(c.x + location.x, c.y + location.y);
            }
    
            public virtual java.awt.Point screenToCell(java.awt.Point c) {
                java.awt.Point location = getLocation();
                return new java.awt.Point(c.x - location.x, c.y - location.y);
            }
    
            public virtual java.awt.geom.Dimension2D getVirtualSize(lornevia.core.Pin pin) {
                // Image geometry, data lookups and probing are all computed by the viewer core for
                // this pane.
                return portal().getVirtualSize(this, pin);
            }
    
            public virtual java.awt.geom.Point2D cellToImage(java.awt.Point p) {
                return portal().cellToImage(this, p);
            }
    
            public virtual java.awt.geom.Point2D cellToImage(java.awt.Point p, lornevia.core.Pin pin) {
                return portal().cellToImage(this, p, pin);
            }
    
            public virtual java.awt.Point imageToCell(java.awt.geom.Point2D p) {
                return portal().imageToCell(this, p);
            }
    
            public virtual java.awt.Point imageToCell(java.awt.geom.Point2D p, lornevia.core.Pin pin) {
                return portal().imageToCell(this, p, pin);
            }
    
            public virtual lornevia.data.DataPoint getDataPoint() {
                return portal().getDataPoint(this);
            }
    
            public virtual lornevia.data.DataPoint getDataPoint(lornevia.core.Pin pin) {
                return portal().getDataPoint(this, pin);
            }
    
            public virtual lornevia.data.model.DataSet[] probe(lornevia.data.model.DataSet scope, java.awt.Point p, Viewer.Cell.ProbePolicy policy, int tolerance) {
                return portal().probe(this, scope, p, policy, tolerance);
            }
    
            public virtual Object getWindow() {
                return vp;
            }
    
            public virtual void beginUpdate() {
            }
    
            public virtual void endUpdate() {
            }
    
            public virtual void bind() {
                // Creates the window once and registers it with the canvas. Repeated calls do
                // nothing while the pane is bound.
                if (vp == null) {
                    vp = lornevia.toolkit.imaging.VirtualWindow.newInstance(connection());
                    attach();
                }
            }
    
            public virtual void unbind() {
                if (vp != null) {
                    // detach runs before vp is cleared because it needs vp to find the canvas
                    // input.
                    detach();
                    vp = null;
                }
            }
    
            public virtual void suspend() {
            }
    
            public virtual void resume() {
            }
    
            public virtual bool isBound() {
                return vp != null;
            }
    
            public virtual lornevia.toolkit.Proxy peer() {
                return vp;
            }
            
            private void attach() {
                // The containsInput checks keep attach and detach from adding or removing the same
                // window twice.
                if (!owner.canvas().containsInput(vp)) {
                    owner.canvas().addInput(vp);
                }
            }
            
            private void detach() {
                if (owner.canvas().containsInput(vp)) {
                    owner.canvas().removeInput(vp);
                }
            }
    
            public virtual void show() {
            }
    
            public virtual void hide() {
            }
    
            public virtual bool isShown() {
                return true;
            }
    
            public virtual void setPosition(java.awt.Rectangle rc) {
                // posn is changed in place, and then the window is placed again on the canvas.
                posn.setBounds(rc);
                updateImageAreaLocation();
            }
    
            public virtual java.awt.Rectangle getPosition() {
                return getBounds();
            }
    
            public virtual void select() {
                selected = true;
                // decorate runs right after the flag changes, so the border shows the selection
                // state at once.
                decorator().decorate();
            }
    
            public virtual void unselect() {
                selected = false;
                decorator().decorate();
            }
    
            public virtual bool isSelected() {
                return selected;
            }
    
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual void transferFocus(WindowPane pane) {
                // focused is true only when the given pane is this one, so any other pane, or
                // null, clears it.
                focused = object.Equals(pane, this);
                decorator().decorate();
            }
    
            public virtual void focus() {
                // Focus goes through the owner so that every other pane loses it in the same pass.
                owner.applyFocus(this);
            }
    
            public virtual bool hasFocus() {
                return focused;
            }
    
            public virtual void setName(String name) {
                this.name = name;
            }
    
            public virtual String getName() {
                return name;
            }
    
            public virtual Object setCursor(Object cursor) {
                Object previous = getCursor();
                this.cursor = cursor;
                return previous;
            }
    
            public virtual Object getCursor() {
                return cursor;
            }
    
            public virtual void grabMouse() {
                capture = true;
            }
    
            public virtual void releaseMouse() {
                capture = false;
            }
    
            public virtual bool hasMouse() {
                return capture;
            }
    
            /// <summary>
            /// The thickness argument is ignored; the owner's border thickness is read when the
            /// area is recomputed.
            /// </summary>
            public virtual void setHighlightThickness(int thickness) {
                updateImageAreaLocation();
            }
            
            public Pane(VirtualWindowing owner) : base() {
                this.owner = owner;
                this.posn = new java.awt.Rectangle();
                this.inner = new java.awt.Rectangle();
            }
    
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public virtual void updateImageAreaLocation() {
                bind();
                owner.canvasWindow.setPosition(vp, posn);
                decorator().decorate();
                inner.setBounds(posn);
                if (posn.width > 2 * owner.getBorderThickness()) {
                    inner.width = inner.width - 2 * owner.getBorderThickness();
                }
                else {
                    inner.width = 1;
                }
                if (posn.height > 2 * owner.getBorderThickness()) {
                    inner.height = inner.height - 2 * owner.getBorderThickness();
                }
                else {
                    inner.height = 1;
                }
                inner.x = inner.y = owner.getBorderThickness();
            }
    
            public virtual void add(Object o) {
                // Only VirtualWindow objects are nested into this pane's window, each at most
                // once; other types are ignored. vp must already be bound.
                if (o != null && o is lornevia.toolkit.imaging.VirtualWindow) {
                    lornevia.toolkit.imaging.VirtualWindow obj = (lornevia.toolkit.imaging.VirtualWindow) o;
                    if (!vp.containsInput(obj)) {
                        vp.addInput(obj);
                    }
                }
            }
    
            public virtual void remove(Object o) {
                if (o != null && o is lornevia.toolkit.imaging.VirtualWindow) {
                    lornevia.toolkit.imaging.VirtualWindow obj = (lornevia.toolkit.imaging.VirtualWindow) o;
                    if (vp.containsInput(obj)) {
                        vp.removeInput(obj);
                    }
                }
            }
    
            public virtual java.awt.geom.Point2D getDevicePixelSpacing() {
                // The owner derives pixel spacing from monitor 0 and that screen's size.
                return owner.getPixelSpacing(getMonitorIndex(), getPixelSize(getMonitorIndex()));
            }
    
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual java.awt.Dimension getPixelSize(int index) {
                return lornevia.toolkit.utility.DisplayDeviceImpl.newInstance().getScreenSize(index);
            }
    
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual int getMonitorIndex() {
                return 0;
            }
    
            public virtual Viewer.Cell.Decorator decorator() {
                // The class name comes from the core, or falls back to VirtualDecorator.
                // ContextBroker builds it once, with this pane as the only constructor argument,
                // and the result is cached.
                if (cellDecorator == null) {
                    String klass = portal().getDecoratorKlass();
                    if (klass == null) {
                        klass = "lornevia.imaging.viewer.VirtualDecorator";
                    }
                    cellDecorator = (Viewer.Cell.Decorator)lornevia.core.ContextBroker.construct(klass, new Object[] { this });
                }
                return cellDecorator;
            }
    
            public virtual void resetDecorator() {
                // Drops the cached decorator, so the next call builds it again from the core's
                // class name, and applies the new one right away.
                cellDecorator = null;
                decorator().decorate();
            }
            
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone() {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override String ToString() {
                return ObjectImpl.jloToString(this);
            }
        }
    
        [com.ms.vjsharp.cor.InnerAttribute()]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class VirtualInsetSite : InsetSite {
            [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private VirtualWindowing owner;
    
            public VirtualInsetSite(VirtualWindowing owner, lornevia.core.ContextAspectFactory context, lornevia.data.model.DataSet ds, Windowing win) : base(context, ds, win) {
                this.owner = owner;
            }
    
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override bool isControlValid(Object obj) {
                return obj != null && obj is lornevia.toolkit.imaging.VirtualWindow;
            }
    
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override void setControlVisible(Object obj, bool visible) {
            }
    
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override void resize(Object o) {
            }
        }
    }

}
