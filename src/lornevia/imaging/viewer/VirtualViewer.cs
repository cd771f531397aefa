/*
 * Implements Viewer for an off-screen canvas: this class keeps the logical size, and a ViewerCore
 * (portal) holds cells, ports, bindings and the model. winman, a VirtualWindowing, lays cells out
 * as panes on a canvas sized from getSize. Size changes and model changes both end in
 * portal.resize(true), so the core lays out again against the stored size. setModel merges the
 * class template into the model before handing it to the core. Input enters only through
 * sendMouseEvent and sendKeyEvent, which pick the target cell by hit-testing the screen point and
 * fire through the core.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.imaging.viewer {
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/viewer/Viewer;")]
    public class VirtualViewer : Viewer {
        /// <summary>
        /// Owns the canvas and its panes; it reads the viewer size back through getSize, so the two
        /// stay in step without copying.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(20)]
        public readonly VirtualWindowing winman;
        
        public readonly ViewerCore portal;
    
        /// <summary>
        /// The one stored copy of the viewer size, starting at 256 by 256; setSize changes it in
        /// place and getSize hands out copies.
        /// </summary>
        private java.awt.Dimension size = new java.awt.Dimension(256, 256);
        
        /// <summary>
        /// Loaded once for the class and shared by every instance; setModel merges it into each
        /// model it receives.
        /// </summary>
        private static readonly lornevia.data.model.DataSet extemplate = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(VirtualViewer)), "VirtualViewer.model", "VirtualViewer.graft", "virtualviewer.xml");
        
        /// <summary>
        /// One object per viewer, passed unchanged as the native event with every forwarded mouse
        /// and key event.
        /// </summary>
        private object nativeEvent = new Object();
    
        public VirtualViewer() : this("#ImagingContext") {
        }
    
        /// <summary>
        /// winman is built before portal because ViewerCore receives it in its constructor.
        /// </summary>
        public VirtualViewer(String context) : base() {
            this.winman = new VirtualWindowing(this);
            this.portal = new ViewerCore(context, this, this.winman);
        }
    
        /// <summary>
        /// Returns a copy so callers cannot change the stored size without going through setSize.
        /// </summary>
        public virtual java.awt.Dimension getSize() {
            return new java.awt.Dimension(size);
        }
    
        public virtual void setSize(java.awt.Dimension size) {
            // Reads both fields, so a null size fails here; the early return for an unchanged size
            // still applies.
            setSize(size.width, size.height);
        }
    
        /// <summary>
        /// An unchanged size returns early, which avoids a full relayout through portal.resize.
        /// </summary>
        public virtual void setSize(int width, int height) {
            if (this.size.width == width && this.size.height == height) {
                return;
            }
            // Copies that getSize returned earlier keep the old values.
            this.size.setSize(width, height);
            this.portal.resize(true);
        }
    
        public virtual void setFormat(Picture.Format format) {
            // winman maps the format onto its canvas and creates the canvas if needed; an unmapped
            // format throws there.
            this.winman.setFormat(format);
        }
    
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual void updateProperty(String name, lornevia.data.model.DataSet prop) {
            // Width and height sit at positions 0 and 1 of the same attribute, so "640" and "480"
            // give setSize(640, 480). A non-numeric string throws from parseInt. A name matching
            // neither branch is ignored.
            if (StringImpl.equals(name, "#virtualSize")) {
                int width = java.lang.Integer.parseInt(prop.getStringAt(1074221060, 0));
                int height = java.lang.Integer.parseInt(prop.getStringAt(1074221060, 1));
                setSize(width, height);
            }
            else if (StringImpl.equals(name, "#virtualFormat")) {
                // Only the first string is read; parsing and any failure are left to
                // Picture.Format.parse.
                setFormat(Picture.Format.parse(prop.getStringAt(1074221060, 0)));
            }
        }
    
        /// <summary>
        /// Key, mouse, action and border listeners are accepted and dropped; input reaches the core
        /// only through sendMouseEvent and sendKeyEvent.
        /// </summary>
        public virtual void addListener(lornevia.imaging.viewer.events.KeyListener listener) {
        }
    
        public virtual void removeListener(lornevia.imaging.viewer.events.KeyListener listener) {
        }
    
        public virtual void addListener(lornevia.imaging.viewer.events.MouseListener listener) {
        }
    
        public virtual void removeListener(lornevia.imaging.viewer.events.MouseListener listener) {
        }
    
        public virtual void addListener(lornevia.imaging.viewer.events.ActionListener listener) {
        }
    
        public virtual void removeListener(lornevia.imaging.viewer.events.ActionListener listener) {
        }
    
        public virtual void addListener(lornevia.imaging.viewer.events.BorderListener listener) {
        }
    
        public virtual void removeListener(lornevia.imaging.viewer.events.BorderListener listener) {
        }
    
        /// <summary>
        /// Activation listeners, unlike the other kinds, are registered with the core and do take
        /// effect.
        /// </summary>
        public virtual void addListener(lornevia.imaging.viewer.events.ActivationListener listener) {
            this.portal.addListener(listener);
        }
    
        public virtual void removeListener(lornevia.imaging.viewer.events.ActivationListener listener) {
            this.portal.removeListener(listener);
        }
    
        public virtual Object getCursor(String cursor) {
            return this.portal.getCursor(cursor);
        }
    
        /// <summary>
        /// This and the calls below pass straight to the core, which owns the cells, ports,
        /// bindings and model.
        /// </summary>
        public virtual lornevia.data.model.Context context() {
            return this.portal.context();
        }
    
        public virtual java.awt.Dimension getViewerSize() {
            return this.portal.getViewerSize();
        }
    
        public virtual int cellCount() {
            return this.portal.cellCount();
        }
    
        public virtual Viewer.Cell cell(String name) {
            return this.portal.cell(name);
        }
    
        public virtual Viewer.Cell cell(int index) {
            return this.portal.cell(index);
        }
    
        public virtual Viewer.Cell cell(java.awt.Point screenp) {
            return this.portal.cell(screenp);
        }
    
        public virtual int pointToCell(lornevia.data.DataPoint dt, String strPin) {
            return this.portal.pointToCell(dt, strPin);
        }
    
        public virtual int pointToCell(lornevia.data.DataPoint dt) {
            return this.portal.pointToCell(dt);
        }
    
        public virtual Viewer.Cell focusedCell() {
            return this.portal.focusedCell();
        }
    
        public virtual void bind(lornevia.data.model.DataSet inset, bool bind) {
            this.portal.bind(inset, bind);
        }
    
        public virtual java.util.Iterator ports() {
            return this.portal.ports();
        }
    
        public virtual lornevia.core.Port port(String name) {
            return this.portal.port(name);
        }
    
        public virtual void addPort(lornevia.core.Port.Definition defn) {
            this.portal.addPort(defn);
        }
    
        public virtual bool containsPort(String role) {
            return this.portal.containsPort(role);
        }
    
        public virtual void clear() {
            this.portal.clear();
        }
    
        public virtual void addListener(lornevia.core.Portal.Listener listener) {
            this.portal.addListener(listener);
        }
    
        public virtual void removeListener(lornevia.core.Portal.Listener listener) {
            this.portal.removeListener(listener);
        }
    
        public virtual lornevia.data.model.DataSet getModel() {
            return this.portal.getModel();
        }
    
        /// <summary>
        /// Merges renderer properties from extemplate into the model before handing it on. A null
        /// model skips the merge but still resets the core.
        /// </summary>
        public virtual void setModel(lornevia.data.model.DataSet model) {
            if (model != null) {
                // complete runs before either select, so props is taken from the model after the
                // template has filled it in.
                model.complete(VirtualViewer.extemplate);
                lornevia.data.model.DataEntity[] props = model.select(".//viewer:Renderer/config:property/config:Property");
                lornevia.data.model.DataEntity[] exts = VirtualViewer.extemplate.select(".//viewer:Renderer/config:property/config:Property");
                // Properties are matched by name ignoring case. A match is replaced by the
                // template entry; with no match the entry is added to the first renderer property
                // list.
                for (int i = 0; i < exts.Length; i++) {
                    // The property name is the first string of its attribute, for both template
                    // and model entries.
                    String name = ((lornevia.data.model.DataSet)exts[i]).getStringAt(1074221056, 0);
                    int j = 0;
                    for (; j < props.Length; j++) {
                        if (StringImpl.equalsIgnoreCase(name, ((lornevia.data.model.DataSet)props[j]).getStringAt(1074221056, 0))) {
                            ((lornevia.data.model.DataSet)props[j]).replace((lornevia.data.model.DataSet)exts[i]);
                            break;
                        }
                    }
                    // j reaches props.Length only when no model name matched; a match breaks out
                    // with j still below it.
                    if (j >= props.Length) {
                        // If the model has no renderer property list, indexing [0] fails here.
                        lornevia.data.model.DataAttribute winprops = (lornevia.data.model.DataAttribute)model.select(".//viewer:Renderer/config:property[1]")[0];
                        // props is not refreshed after this add, so later template entries are
                        // never matched against entries added here.
                        winprops.add(exts[i]);
                    }
                }
            }
            // The core receives the model even when it is null.
            this.portal.setModel(model);
            // Resize after setting the model so the new cells are laid out on the current size.
            this.portal.resize(true);
        }
    
        public virtual java.util.Iterator activations(bool all) {
            return this.portal.activations(all);
        }
    
        /// <summary>
        /// With no argument, false is passed, the same as calling activations(false).
        /// </summary>
        public virtual java.util.Iterator activations() {
            return activations(false);
        }
    
        /// <summary>
        /// The canvas is created on the first call if beginUpdate or setFormat has not created it
        /// already.
        /// </summary>
        public virtual lornevia.toolkit.imaging.VirtualWindow window() {
            return this.winman.canvas();
        }
    
        public virtual void join(Viewer viewer) {
            // A one-element array names the single port the two viewers share.
            this.portal.join(viewer, new String[] { "#InteractorPort" });
        }
    
        /// <summary>
        /// The target cell is found by hit-testing the screen point, and the shared nativeEvent
        /// object goes with every event.
        /// </summary>
        public virtual void sendMouseEvent(int type, int button, int scrX, int scrY, int modifiers) {
            // The same screen point supplies the event coordinates and picks the target cell.
            this.portal.fireMouseEvent(type, button, scrX, scrY, modifiers, this.cell(new java.awt.Point(scrX, scrY)), this.nativeEvent);
        }
    
        public virtual void sendKeyEvent(int code, int character, bool down, int scrX, int scrY, int modifiers) {
            // The target cell is chosen by position, not by focus. The core takes modifiers before
            // down, the reverse of this method's parameter order.
            this.portal.fireKeyEvent(code, character, modifiers, down, this.cell(new java.awt.Point(scrX, scrY)), this.nativeEvent);
        }
    
        public override String ToString() {
            // The core's own string follows on a new line, indented by a tab.
            return new java.lang.StringBuffer(ObjectImpl.jloToString(this)).append("\n\t").append(this.portal.ToString()).ToString();
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone() {
            ObjectImpl.clone(this);
            // Object's MemberwiseClone is a shallow copy, so a clone shares winman, portal and the
            // size Dimension with the original.
            return base.MemberwiseClone();
        }
    }

}
