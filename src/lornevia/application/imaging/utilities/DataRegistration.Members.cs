using java.awt.geom;
using java.lang;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.activator;
using lornevia.toolkit.utility;

namespace lornevia.application.imaging.utilities {
    [com.ms.vjsharp.cor.JavaInterfaces("3;lornevia/core/Actor;lornevia/application/core/interfaces/Render2DReset;lornevia/application/core/interfaces/Render3DReset;")]
    public partial class DataRegistration : PortalImpl, Actor, Render2DReset, Render3DReset {
        [com.ms.vjsharp.cor.InnerAttribute()]
    [com.ms.vjsharp.cor.JavaFlags(1060)]
        private abstract partial class Member {
            [com.ms.vjsharp.cor.InnerAttribute()]
    [com.ms.vjsharp.cor.JavaFlags(52)]
            public sealed partial class Gates {
                [com.ms.vjsharp.cor.JavaFlags(4)]
                public Gates(DataRegistration.Member a) {
                    owner = a;
                }
            }
            [com.ms.vjsharp.cor.InnerAttribute()]
    [com.ms.vjsharp.cor.JavaFlags(52)]
            public sealed partial class Checkpoints {
                [com.ms.vjsharp.cor.JavaFlags(4)]
                public Checkpoints(DataRegistration.Member a) {
                    owner = a;
                }
            }
            [com.ms.vjsharp.cor.InnerAttribute()]
    [com.ms.vjsharp.cor.JavaFlags(36)]
            public partial class Checkpoint {
                /// <summary>
                /// Every field starts null, and checkOperation reads a null field as "this part of
                /// the geometry is not captured yet".
                /// </summary>
                public Checkpoint(DataRegistration.Member a) {
                    owner = a;
                    center = null;
                    size = null;
                    dimensions = null;
                    pixelSpacing = null;
                    upvect = null;
                    normal = null;
                    scale = null;
                    daCenter = null;
                }
                /// <summary>
                /// Copies a checkpoint field by field into newly constructed Vector and Double
                /// objects, so a later change to one checkpoint's vector fields does not show
                /// through in the other; null fields stay null.
                /// </summary>
                public Checkpoint(DataRegistration.Member a, DataRegistration.Member.Checkpoint cp) {
                    owner = a;
                    center = null;
                    size = null;
                    dimensions = null;
                    pixelSpacing = null;
                    upvect = null;
                    normal = null;
                    scale = null;
                    daCenter = null;
                    center = (object)cp.center != null ? new Vector(cp.center) : null;
                    size = (object)cp.size != null ? new Vector(cp.size) : null;
                    dimensions = (object)cp.dimensions != null ? new Vector(cp.dimensions) : null;
                    pixelSpacing = (object)cp.pixelSpacing != null ? new Vector(cp.pixelSpacing) : null;
                    upvect = (object)cp.upvect != null ? new Vector(cp.upvect) : null;
                    normal = (object)cp.normal != null ? new Vector(cp.normal) : null;
                    scale = (object)cp.scale != null ? new java.lang.Double(cp.scale.doubleValue()) : null;
                    daCenter = (object)cp.daCenter != null ? new Vector(cp.daCenter) : null;
                }
            }
            [com.ms.vjsharp.cor.InnerAttribute()]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    [com.ms.vjsharp.cor.JavaFlags(32)]
            public partial class MemberSink: StateChangeListener {
                public virtual void occurred(object source, StateChangeEvent e) {
                }
                public MemberSink(DataRegistration.Member a) {
                    owner = a;
                }
            }
            [com.ms.vjsharp.cor.InnerAttribute()]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
    [com.ms.vjsharp.cor.JavaFlags(32)]
            public partial class DataPortSink: Portal.Listener {
                /// <summary>
                /// Re-resolves the member only when the pin that connected is the member's own, and
                /// runs initMember only if checkImage reports that the view, image or presentation
                /// actually changed.
                /// </summary>
                public virtual void connected(Pin pin) {
                    if (com.ms.vjsharp.lang.StringImpl.equals(pin.name(), owner.pin()) && owner.checkImage()) {
                        owner.initMember();
                    }
                }
                /// <summary>
                /// On disconnect of the member's own pin, checkImage runs again so the member drops
                /// the view, image and presentation it held through that pin; initMember is not
                /// called.
                /// </summary>
                public virtual void disconnected(Pin pin) {
                    if (com.ms.vjsharp.lang.StringImpl.equals(pin.name(), owner.pin())) {
                        owner.checkImage();
                    }
                }
                public DataPortSink(DataRegistration.Member a) {
                    owner = a;
                }
            }
            [com.ms.vjsharp.cor.InnerAttribute()]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
    [com.ms.vjsharp.cor.JavaFlags(32)]
            public partial class DataViewSink: lornevia.data.DataSource.ChangeListener {
                /// <summary>
                /// Runs when the member's DataView changes: the image or presentation may now
                /// differ, so the member is re-resolved and initialized again if checkImage reports
                /// a change.
                /// </summary>
                public virtual void occurred(lornevia.data.DataSource dataSource, lornevia.data.DataSource.ChangeEvent @event) {
                    if (owner.checkImage()) {
                        owner.initMember();
                    }
                    // checkImage leaves a differing series UID in seriesUid instead of writing it
                    // itself; it is stored into the member dataset here and then cleared so it is
                    // written once. This also runs when checkImage reported no change.
                    if (owner.seriesUid != null) {
                        owner.member.getDataSet().set(Model.Registration.Group.Member.seriesID, owner.seriesUid);
                        owner.seriesUid = null;
                    }
                }
                public DataViewSink(DataRegistration.Member a) {
                    owner = a;
                }
            }
            [com.ms.vjsharp.cor.InnerAttribute()]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    [com.ms.vjsharp.cor.JavaFlags(32)]
            public partial class DisplayedAreaSink: StateChangeListener {
                /// <summary>
                /// Handles changes to the displayed-area dataset. Only changes to the two tags
                /// listed count. When the gate is idle, the old and new corners are compared and
                /// the registration is told whether the scale or the center of the area moved.
                /// </summary>
                public virtual void occurred(object source, StateChangeEvent e) {
                    bool a = false;
                    for (int b = 0; b < e.size(); b++) {
                        if (e.get(b) is AttributeStateChange) {
                            AttributeStateChange c = (AttributeStateChange)e.get(b);
                            switch (c.tag()) {
                                case 7340114:
                                case 7340115:
                                    a = true;
                                    break;
                            }
                        }
                    }
                    // Until the original checkpoint has a displayed-area center, nothing is
                    // compared; the return also skips recording the corners, so oldTLHC and
                    // oldBRHC keep their earlier values.
                    if (owner.checkpoints[0].daCenter == null) {
                        return;
                    }
                    if (a) {
                        Point2D f = GeomTrafo.getTLHC(owner.displayedArea());
                        Point2D i = GeomTrafo.getBRHC(owner.displayedArea());
                        // Only an idle gate (0) means an outside edit. A gate of 1 or 2 means the
                        // member is writing the area itself, so the change is ignored apart from
                        // recording the new corners.
                        if (owner.displayedAreaGate == 0) {
                            if (!NumericUtil.closeEnough(f.getX(), owner.oldTLHC.getX()) || !NumericUtil.closeEnough(f.getY(), owner.oldTLHC.getY()) || !NumericUtil.closeEnough(i.getX(), owner.oldBRHC.getX()) || !NumericUtil.closeEnough(i.getY(), owner.oldBRHC.getY())) {
                                // Gate 3 while the callbacks run makes any updateDisplayedArea
                                // triggered by the setters return at once, so the area just edited
                                // is not written back over.
                                owner.displayedAreaGate = 3;
                                double l = owner.oldBRHC.getX() - owner.oldTLHC.getX();
                                double m = owner.oldBRHC.getY() - owner.oldTLHC.getY();
                                double o = i.getX() - f.getX();
                                double p = i.getY() - f.getY();
                                double s = owner.oldTLHC.getX() + l / 2;
                                double t = owner.oldTLHC.getY() + m / 2;
                                double v = f.getX() + o / 2;
                                double w = f.getY() + p / 2;
                                owner.displayedAreaChanged();
                                // A scale change is a width or height that differs from before,
                                // checked only when the old extent is non-zero. Example: old
                                // corners (1,1)-(101,101) and new (11,11)-(91,91) give l=100
                                // against o=80, so memberScaleChanged fires; both centers are
                                // (51,51), so memberDACenterChanged does not.
                                if (l != 0 && !NumericUtil.closeEnough(l, o) || m != 0 && !NumericUtil.closeEnough(m, p)) {
                                    owner.registration.memberScaleChanged(owner);
                                }
                                // Compares the midpoints of the old and new areas within
                                // NumericUtil tolerance; a pure pan moves the midpoint but keeps
                                // the extent, so only memberDACenterChanged fires.
                                if (!NumericUtil.closeEnough(s, v) || !NumericUtil.closeEnough(t, w)) {
                                    owner.registration.memberDACenterChanged(owner);
                                }
                                owner.displayedAreaGate = 0;
                            }
                        }
                        else if (owner.displayedAreaGate != 1 && owner.displayedAreaGate != 2) {
                            // A gate of 3 here means the area changed inside an initialize bracket
                            // or during another sink-driven update; this is logged, and the
                            // corners are still recorded below.
                            owner.registration.logger.error("displayedAreaSink with gate set to External.");
                        }
                        // The new corners become the baseline for the next event whenever one of
                        // the tags changed and a displayed-area center has been captured, whatever
                        // the gate.
                        owner.oldTLHC = f;
                        owner.oldBRHC = i;
                    }
                }
                public DisplayedAreaSink(DataRegistration.Member a) {
                    owner = a;
                }
            }
            /// <summary>
            /// Builds the sink objects before registering any of them, puts the member dataset
            /// behind a DataSentry, allocates the three checkpoint slots, then resolves the image
            /// once through reconcile.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(2)]
            protected Member(DataRegistration a, DataRegistration.Group group, DataSet member) {
                DataRegistration.Member e = this;
                registration = a;
                memberSink = new DataRegistration.Member.MemberSink(this);
                dataPortSink = new DataRegistration.Member.DataPortSink(this);
                dataViewSink = new DataRegistration.Member.DataViewSink(this);
                displayedAreaSink = new DataRegistration.Member.DisplayedAreaSink(this);
                memberGroup = group;
                this.member = new DataSentry(member);
                view = null;
                imageNode = null;
                presentationNode = null;
                // Index 0 holds the original values, 1 an intermediate checkpoint, and 2 the
                // current values; the loop in clearCheckpoints and every accessor rely on exactly
                // three slots.
                checkpoints = new DataRegistration.Member.Checkpoint[3];
                displayedAreaSentry = new DataSentry();
                displayedAreaGate = 0;
                oldTLHC = new Point2D.Double(0, 0);
                oldBRHC = new Point2D.Double(0, 0);
                lastDaCenter = null;
                seriesUid = null;
                // The displayed-area sentry has no dataset yet; checkImage attaches one later, and
                // the sink already registered here then receives its events.
                this.member.addListener(memberSink);
                displayedAreaSentry.addListener(displayedAreaSink);
                a.port(DataRegistration.DATA).addListener(dataPortSink);
                // The slots must be filled before reconcile, because checkImage is virtual and
                // subclass overrides and setters read checkpoint fields; clearCheckpoint is
                // virtual too, so Member2d puts its defaults in place here.
                clearCheckpoints();
                e.reconcile();
            }
            public virtual DataSet dataset() {
                return member.getDataSet();
            }
            public virtual DataRegistration.Group group() {
                return memberGroup;
            }
            /// <summary>
            /// Returns null both when the member has no dataset and when the name attribute is
            /// absent.
            /// </summary>
            public virtual string name() {
                string a;
                if (member.getDataSet() != null) {
                    a = member.getDataSet().getStringAt(Model.Registration.Group.Member.name, 0, null);
                }
                else {
                    a = null;
                }
                return a;
            }
            /// <summary>
            /// A member is the reference when its uses() string equals the name of the
            /// registration's reference; a member without a dataset has a null uses() and never
            /// matches a non-null name.
            /// </summary>
            public virtual bool isReference() {
                return com.ms.vjsharp.lang.StringImpl.equals(uses(), memberGroup.registration().reference().name());
            }
            public virtual string pin() {
                string a;
                if (member.getDataSet() != null) {
                    a = member.getDataSet().getStringAt(Model.Registration.Group.Member.pin, 0, null);
                }
                else {
                    a = null;
                }
                return a;
            }
            /// <summary>
            /// Calls checkImage first so the returned view reflects the current port wiring rather
            /// than what was cached at the last event.
            /// </summary>
            public virtual DataView dataView() {
                checkImage();
                return view;
            }
            public virtual DataNode image() {
                checkImage();
                return imageNode;
            }
            public virtual DataNode presentation() {
                return presentationNode;
            }
            /// <summary>
            /// Returns "" when the dataset exists but lacks the attribute, and null only when there
            /// is no dataset; seriesID below follows the same rule.
            /// </summary>
            public virtual string uses() {
                string a;
                if (member.getDataSet() != null) {
                    a = member.getDataSet().getStringAt(Model.Registration.Group.Member.uses, 0, "");
                }
                else {
                    a = null;
                }
                return a;
            }
            /// <summary>
            /// Returns null when the scope attribute is absent; listenToDA treats null as "no
            /// scopes to update".
            /// </summary>
            public virtual string[] scope() {
                string[] a;
                if (member.getDataSet() != null && member.getDataSet().contains(Model.Registration.Group.Member.scope)) {
                    a = (string[])member.getDataSet().get(Model.Registration.Group.Member.scope).toArray();
                }
                else {
                    a = null;
                }
                return a;
            }
            public virtual string seriesID() {
                string a;
                if (member.getDataSet() != null) {
                    a = member.getDataSet().getStringAt(Model.Registration.Group.Member.seriesID, 0, "");
                }
                else {
                    a = null;
                }
                return a;
            }
            /// <summary>
            /// True exactly when the subclass's sourceImage finds an image, so it depends on the
            /// last checkImage having set imageNode.
            /// </summary>
            public virtual bool isAvailable() {
                int b;
                if (sourceImage() == null) {
                    b = 0;
                }
                else {
                    b = 1;
                }
                return b != 0;
            }
            /// <summary>
            /// Checks only the original slot, so an operation counts as initialized once its
            /// original values were captured, whatever the current values are.
            /// </summary>
            public virtual bool isOperationInitialized(string operation) {
                DataRegistration.Member b = this;
                return b.checkOperation(checkpoints[0], operation);
            }
            /// <summary>
            /// Slot 2, the current values, is never touched here; passing both=true also drops the
            /// originals.
            /// </summary>
            public virtual void clearCheckpoints(bool both) {
                clearCheckpoint(1);
                if (both) {
                    clearCheckpoint(0);
                }
            }
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual void clearCheckpoints() {
                for (int a = 0; a < 3; a++) {
                    clearCheckpoint(a);
                }
            }
            /// <summary>
            /// Replaces the slot with a fresh all-null Checkpoint rather than nulling fields, so no
            /// other reference to the old object sees the change.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual void clearCheckpoint(int checkpoint) {
                checkpoints[checkpoint] = new DataRegistration.Member.Checkpoint(this);
            }
            /// <summary>
            /// An operation is captured only when all fields it needs are non-null: Center needs
            /// center; Orientation needs upvect and normal; Size needs size, dimensions and
            /// pixelSpacing; DisplayedArea needs daCenter and size. Any other name returns false.
            /// </summary>
            private bool checkOperation(DataRegistration.Member.Checkpoint cp, string operation) {
                bool a;
                if (com.ms.vjsharp.lang.StringImpl.equals(operation, "Center")) {
                    int b;
                    if (cp.center == null) {
                        b = 0;
                    }
                    else {
                        b = 1;
                    }
                    a = b != 0;
                }
                else if (com.ms.vjsharp.lang.StringImpl.equals(operation, "Orientation")) {
                    int c;
                    if (cp.upvect == null || cp.normal == null) {
                        c = 0;
                    }
                    else {
                        c = 1;
                    }
                    a = c != 0;
                }
                else if (com.ms.vjsharp.lang.StringImpl.equals(operation, "Size")) {
                    int e;
                    if (cp.size == null || cp.dimensions == null || cp.pixelSpacing == null) {
                        e = 0;
                    }
                    else {
                        e = 1;
                    }
                    a = e != 0;
                }
                else if (com.ms.vjsharp.lang.StringImpl.equals(operation, "DisplayedArea")) {
                    int f;
                    if (cp.daCenter == null || cp.size == null) {
                        f = 0;
                    }
                    else {
                        f = 1;
                    }
                    a = f != 0;
                }
                else {
                    a = false;
                }
                return a;
            }
            /// <summary>
            /// Captures all four operations from the current slot, into the originals when original
            /// is true, otherwise into the intermediate slot.
            /// </summary>
            public virtual void checkpoint(bool original) {
                checkpoint("Center", original);
                checkpoint("Orientation", original);
                checkpoint("Size", original);
                checkpoint("DisplayedArea", original);
            }
            /// <summary>
            /// Copies one operation's current values from slot 2 into slot 0 (original) or slot 1.
            /// The intermediate slot's fields for that operation are always nulled first, so after
            /// an original checkpoint a reset falls back to the new originals.
            /// </summary>
            public virtual void checkpoint(string operation, bool original) {
                DataRegistration.Member.Checkpoint a = checkpoints[2];
                DataRegistration.Member.Checkpoint b = checkpoints[1];
                DataRegistration.Member.Checkpoint[] e = checkpoints;
                int f;
                if (original) {
                    f = 0;
                }
                else {
                    f = 1;
                }
                DataRegistration.Member.Checkpoint c = e[f];
                if (com.ms.vjsharp.lang.StringImpl.equals(operation, "Center")) {
                    // When original is false, b and c are the same object, so the null must come
                    // before the copy; the other order would wipe out the value just copied.
                    b.center = null;
                    c.center = (object)a.center != null ? new Vector(a.center) : null;
                }
                else if (com.ms.vjsharp.lang.StringImpl.equals(operation, "Orientation")) {
                    b.upvect = null;
                    b.normal = null;
                    c.upvect = (object)a.upvect != null ? new Vector(a.upvect) : null;
                    c.normal = (object)a.normal != null ? new Vector(a.normal) : null;
                }
                else if (com.ms.vjsharp.lang.StringImpl.equals(operation, "Size")) {
                    b.size = null;
                    b.dimensions = null;
                    b.pixelSpacing = null;
                    c.size = (object)a.size != null ? new Vector(a.size) : null;
                    c.dimensions = (object)a.dimensions != null ? new Vector(a.dimensions) : null;
                    c.pixelSpacing = (object)a.pixelSpacing != null ? new Vector(a.pixelSpacing) : null;
                }
                else if (com.ms.vjsharp.lang.StringImpl.equals(operation, "DisplayedArea")) {
                    b.daCenter = null;
                    b.scale = null;
                    c.daCenter = (object)a.daCenter != null ? new Vector(a.daCenter) : null;
                    c.scale = (object)a.scale != null ? new java.lang.Double(a.scale.doubleValue()) : null;
                }
            }
            /// <summary>
            /// Restores one operation's current values from the intermediate checkpoint when it has
            /// a value, otherwise from the original; a field null in both slots keeps its current
            /// value.
            /// </summary>
            public virtual void resetOperation(string operation) {
                DataRegistration.Member.Checkpoint a = checkpoints[0];
                DataRegistration.Member.Checkpoint b = checkpoints[1];
                // The bracket sets gate 2, so the virtual setters in subclasses may still
                // recompute the displayed area, but the sink ignores the resulting events until
                // endUpdate.
                beginUpdate();
                if (com.ms.vjsharp.lang.StringImpl.equals(operation, "Center")) {
                    if (b.center != null) {
                        center(b.center);
                    }
                    else if (a.center != null) {
                        center(a.center);
                    }
                }
                else if (com.ms.vjsharp.lang.StringImpl.equals(operation, "Orientation")) {
                    if (b.upvect != null) {
                        upvect(b.upvect);
                    }
                    else if (a.upvect != null) {
                        upvect(a.upvect);
                    }
                    if (b.normal != null) {
                        normal(b.normal);
                    }
                    else if (a.normal != null) {
                        normal(a.normal);
                    }
                }
                else if (com.ms.vjsharp.lang.StringImpl.equals(operation, "Size")) {
                    if (b.size != null) {
                        size(b.size);
                    }
                    else if (a.size != null) {
                        size(a.size);
                    }
                    if (b.dimensions != null) {
                        dimensions(b.dimensions);
                    }
                    else if (a.dimensions != null) {
                        dimensions(a.dimensions);
                    }
                    if (b.pixelSpacing != null) {
                        pixelSpacing(b.pixelSpacing);
                    }
                    else if (a.pixelSpacing != null) {
                        pixelSpacing(a.pixelSpacing);
                    }
                }
                else if (com.ms.vjsharp.lang.StringImpl.equals(operation, "DisplayedArea")) {
                    if (b.scale != null) {
                        scale(b.scale);
                    }
                    else if (a.scale != null) {
                        scale(a.scale);
                    }
                    if (b.daCenter != null) {
                        daCenter(b.daCenter);
                    }
                    else if (a.daCenter != null) {
                        daCenter(a.daCenter);
                    }
                }
                endUpdate();
            }
            /// <summary>
            /// Drops all three slots and the daCenter snapshot, so daCenterInc returns null until
            /// checkDaCenter runs again.
            /// </summary>
            public virtual void clear() {
                clearCheckpoints();
                lastDaCenter = null;
            }
            /// <summary>
            /// Builds the data point from the member's point attribute, or returns null when it is
            /// absent; checkImage passes it to the view to pick image and presentation.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual DataPoint dataPoint() {
                DataPoint a;
                if (member.getDataSet() != null && member.getDataSet().contains(Model.Registration.Group.Member.point)) {
                    a = new DataPoint((int[])member.getDataSet().get(Model.Registration.Group.Member.point).toArray());
                }
                else {
                    a = null;
                }
                return a;
            }
            public virtual DataRegistration.Activation activation() {
                return memberGroup.registration().activation(uses());
            }
            /// <summary>
            /// Getters read slot 2 and return the stored instance itself, so a caller that changes
            /// the returned vector changes the current value.
            /// </summary>
            public virtual Vector center() {
                return checkpoints[2].center;
            }
            public virtual Vector size() {
                return checkpoints[2].size;
            }
            public virtual Vector dimensions() {
                return checkpoints[2].dimensions;
            }
            public virtual Vector pixelSpacing() {
                return checkpoints[2].pixelSpacing;
            }
            public virtual Vector upvect() {
                return checkpoints[2].upvect;
            }
            public virtual Vector normal() {
                return checkpoints[2].normal;
            }
            public virtual java.lang.Double scale() {
                return checkpoints[2].scale;
            }
            public virtual Vector daCenter() {
                return checkpoints[2].daCenter;
            }
            /// <summary>
            /// Setters store a new instance built from the argument, so later changes to the
            /// caller's vector do not reach the checkpoint; null clears the field.
            /// </summary>
            public virtual void center(Vector center) {
                checkpoints[2].center = (object)center != null ? new Vector(center) : null;
            }
            public virtual void size(Vector size) {
                checkpoints[2].size = (object)size != null ? new Vector(size) : null;
            }
            public virtual void dimensions(Vector dimensions) {
                checkpoints[2].dimensions = (object)dimensions != null ? new Vector(dimensions) : null;
            }
            public virtual void pixelSpacing(Vector pixelSpacing) {
                checkpoints[2].pixelSpacing = (object)pixelSpacing != null ? new Vector(pixelSpacing) : null;
            }
            public virtual void upvect(Vector upvect) {
                checkpoints[2].upvect = (object)upvect != null ? new Vector(upvect) : null;
            }
            public virtual void normal(Vector normal) {
                checkpoints[2].normal = (object)normal != null ? new Vector(normal) : null;
            }
            public virtual void daCenter(Vector daCenter) {
                checkpoints[2].daCenter = (object)daCenter != null ? new Vector(daCenter) : null;
            }
            public virtual void scale(java.lang.Double scale) {
                checkpoints[2].scale = (object)scale != null ? new java.lang.Double(scale.doubleValue()) : null;
            }
            /// <summary>
            /// Convenience overloads that build the vector or Double and go through the virtual
            /// single-argument setter, so subclass overrides still run.
            /// </summary>
            public virtual void center(double x, double y, double z) {
                center(new Vector(x, y, z));
            }
            public virtual void size(double width, double height) {
                size(new Vector(width, height));
            }
            public virtual void dimensions(double columns, double rows) {
                dimensions(new Vector(columns, rows));
            }
            public virtual void pixelSpacing(double x, double y) {
                pixelSpacing(new Vector(x, y));
            }
            public virtual void upvect(double x, double y, double z) {
                upvect(new Vector(x, y, z));
            }
            public virtual void normal(double x, double y, double z) {
                normal(new Vector(x, y, z));
            }
            public virtual void daCenter(double x, double y) {
                daCenter(new Vector(x, y));
            }
            public virtual void scale(double scale) {
                this.scale(new java.lang.Double(scale));
            }
            /// <summary>
            /// Snapshots the current displayed-area center so daCenterInc can report how far a
            /// later update moved it.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual void checkDaCenter() {
                lastDaCenter = (object)daCenter() != null ? new Vector(daCenter()) : null;
            }
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual Vector checkedDaCenter() {
                return lastDaCenter;
            }
            /// <summary>
            /// Returns the current center minus the snapshot, or null if either is missing.
            /// Example: snapshot (10,5) and a current center of (12,2) give (2,-3).
            /// </summary>
            public virtual Vector daCenterInc() {
                Vector a;
                if (daCenter() != null && lastDaCenter != null) {
                    a = daCenter().subtract(lastDaCenter);
                }
                else {
                    a = null;
                }
                return a;
            }
            /// <summary>
            /// Gate 2 marks a bracketed update, and the displayed-area dataset's own update bracket
            /// groups the changes made before endUpdate.
            /// </summary>
            public virtual void beginUpdate() {
                displayedAreaGate = 2;
                DataSet a = displayedArea();
                if (a != null) {
                    a.beginUpdate();
                }
            }
            /// <summary>
            /// Resets the gate to 0 unconditionally, so nested brackets are not counted and the
            /// inner endUpdate already reopens the sink.
            /// </summary>
            public virtual void endUpdate() {
                DataSet a = displayedArea();
                if (a != null) {
                    a.endUpdate();
                }
                displayedAreaGate = 0;
            }
            /// <summary>
            /// Gate 3 makes updateDisplayedArea return without writing, so the area is computed
            /// once in endInitialize.
            /// </summary>
            public virtual void beginInitialize() {
                displayedAreaGate = 3;
                DataSet a = displayedArea();
                if (a != null) {
                    a.beginUpdate();
                }
            }
            /// <summary>
            /// Reopens the gate before recomputing; with the gate still at 3, updateDisplayedArea
            /// would return without writing.
            /// </summary>
            public virtual void endInitialize() {
                DataSet a = displayedArea();
                if (a != null) {
                    a.endUpdate();
                }
                displayedAreaGate = 0;
                updateDisplayedArea();
            }
            public virtual DataSet displayedArea() {
                return displayedAreaSentry.getDataSet();
            }
            /// <summary>
            /// Lets callers detach the displayed-area sink while they edit the area themselves,
            /// then reattach it.
            /// </summary>
            public virtual void connectDASink(bool connect) {
                if (displayedAreaSentry != null && displayedAreaSink != null) {
                    if (connect) {
                        displayedAreaSentry.addListener(displayedAreaSink);
                    }
                    else {
                        displayedAreaSentry.removeListener(displayedAreaSink);
                    }
                }
            }
            /// <summary>
            /// Undoes every registration made in the constructor and checkImage; the view listener
            /// is removed only when a view is currently held.
            /// </summary>
            public virtual void removeListeners() {
                displayedAreaSentry.removeListener(displayedAreaSink);
                registration.port(DataRegistration.DATA).removeListener(dataPortSink);
                member.removeListener(memberSink);
                if (view != null) {
                    view.removeListener(dataViewSink);
                }
            }
            /// <summary>
            /// Without a member dataset there is no pin or data point to resolve, so the image
            /// lookup is skipped.
            /// </summary>
            private void reconcile() {
                if (member.getDataSet() == null) {
                    return;
                }
                checkImage();
            }
            /// <summary>
            /// Resolves the view, image and presentation for the member's pin and data point, and
            /// rewires listeners and the displayed-area sentry when any of them changed. Returns
            /// true only on such a change; initMember and the subclass overrides run only then.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual bool checkImage() {
                bool a = false;
                DataView b = null;
                DataNode c = null;
                DataNode e = null;
                string f = pin();
                DataPoint i = dataPoint();
                string l = "";
                // If the pin is not on the port, the view, image and presentation stay null, and
                // comparing them with the cached fields makes the member drop what it held.
                if (registration.port(DataRegistration.DATA).contains(f)) {
                    b = (DataView)registration.port(DataRegistration.DATA).pin(f).wire();
                    c = DataModelUtil.getImageFromImage(b.image(i));
                    e = b.presentation(i);
                }
                // The series UID is read from the image's source series; with no image or no
                // series it stays "".
                if (c != null) {
                    DataNode m = DataModelUtil.getSourceSeriesFromImage(c);
                    if (m != null) {
                        l = m.getStringAt(2097166, 0, "");
                    }
                }
                // A differing UID is stored in seriesUid rather than written here; DataViewSink
                // writes it to the member dataset on the next view change.
                if (!com.ms.vjsharp.lang.StringImpl.equals(seriesID(), l)) {
                    seriesUid = l;
                }
                DataSet o;
                // The comparison is by reference, so a new but equal object still counts as a
                // change.
                if (b != view || c != imageNode || e != presentationNode) {
                    if (view != null) {
                        view.removeListener(dataViewSink);
                    }
                    a = true;
                    view = b;
                    imageNode = c;
                    presentationNode = e;
                    if (presentationNode == null) {
                        displayedAreaSentry.setDataSet((DataSet)null);
                    }
                    else {
                        // A presentation without a displayed-area selection gets a new one created
                        // through the infospace and stored on it, so the sentry always has a
                        // dataset while a presentation is present.
                        o = presentationNode.getDataSetAt(7340122, 0, (DataSet)null);
                        if (o == null) {
                            o = ContextBroker.infospace().createDataSet(Dicom.DisplayedAreaSelection);
                            presentationNode.setAt(7340122, 0, o);
                        }
                        displayedAreaSentry.setDataSet(o);
                    }
                    // The new view is subscribed only after the old one was unsubscribed above, so
                    // at most one view feeds dataViewSink.
                    if (view != null) {
                        view.addListener(dataViewSink);
                    }
                }
                bool p = a;
                return p;
            }
        }
        [com.ms.vjsharp.cor.InnerAttribute()]
    [com.ms.vjsharp.cor.JavaFlags(34)]
        private partial class Member3d: DataRegistration.Member {
            [com.ms.vjsharp.cor.InnerAttribute()]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    [com.ms.vjsharp.cor.JavaFlags(32)]
            public partial class BaseplaneSink: StateChangeListener {
                /// <summary>
                /// Mirrors base-plane edits back into the member: a change to the attribute that
                /// center(Vector) writes updates center, and changes to either orientation
                /// attribute update upvect and normal. The registration is notified only when a
                /// value actually differs.
                /// </summary>
                public virtual void occurred(object source, StateChangeEvent e) {
                    bool a = false;
                    bool b = false;
                    for (int c = 0; c < e.size(); c++) {
                        if (e.get(c) is AttributeStateChange) {
                            AttributeStateChange f = (AttributeStateChange)e.get(c);
                            int i = f.tag();
                            switch (i) {
                                case 537350422:
                                    a = true;
                                    break;
                                case 537350424:
                                case 537350423:
                                    b = true;
                                    break;
                            }
                        }
                    }
                    if (a) {
                        // Returning when no original center exists also skips the orientation
                        // branch for the same event.
                        if (owner.checkpoints[0].center == null) {
                            return;
                        }
                        Vector l = new Vector((double[])owner.baseplane().get(537350422).toArray());
                        if (owner.center() == null || !l.equals(owner.center())) {
                            owner.center(l);
                            owner.registration3d.memberCenterChanged(owner);
                        }
                    }
                    // Both orientation vectors are compared and stored before a single
                    // memberOrientationChanged call, so a change to both raises one notification.
                    if (b) {
                        bool m = false;
                        if (owner.checkpoints[0].upvect == null) {
                            return;
                        }
                        Vector o = new Vector((double[])owner.baseplane().get(537350424).toArray());
                        if (owner.upvect() == null || !o.equals(owner.upvect())) {
                            owner.upvect(o);
                            m = true;
                        }
                        Vector p = new Vector((double[])owner.baseplane().get(537350423).toArray());
                        if (owner.normal() == null || !p.equals(owner.normal())) {
                            owner.normal(p);
                            m = true;
                        }
                        if (m) {
                            owner.registration3d.memberOrientationChanged(owner);
                        }
                    }
                }
                public BaseplaneSink(DataRegistration.Member3d a) {
                    owner = a;
                }
            }
            /// <summary>
            /// The base constructor's call to checkImage dispatches to the override below, which
            /// can already create baseplaneSentry, so it is created here only when still null.
            /// </summary>
            public Member3d(DataRegistration a, DataRegistration.Group group, DataSet member) : base(a, group, member) {
                registration3d = a;
                baseplaneSink = new DataRegistration.Member3d.BaseplaneSink(this);
                if (baseplaneSentry == null) {
                    baseplaneSentry = new DataSentry();
                }
                baseplaneSentry.addListener(baseplaneSink);
            }
            /// <summary>
            /// Removes the base listeners and then the base-plane subscription, which the base
            /// class does not know about.
            /// </summary>
            public override void removeListeners() {
                base.removeListeners();
                if (baseplaneSentry != null) {
                    baseplaneSentry.removeListener(baseplaneSink);
                }
            }
            /// <summary>
            /// The base plane comes from Render3dModel for the current image node and may be null,
            /// so each caller checks it.
            /// </summary>
            private DataSet baseplane() {
                return Render3dModel.getBasePlane(imageNode);
            }
            /// <summary>
            /// Unlike dataPoint, this falls back to a DataPoint(0) instead of null when the
            /// attribute is missing.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual DataPoint point() {
                DataPoint a;
                if (member.getDataSet() != null && member.getDataSet().contains(Model.Registration.Group.Member.point)) {
                    a = new DataPoint((int[])member.getDataSet().get(Model.Registration.Group.Member.point).toArray());
                }
                else {
                    a = new DataPoint(0);
                }
                return a;
            }
            /// <summary>
            /// Adds base-plane handling on top of the base check, and only when the base reports a
            /// new view, image or presentation.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override bool checkImage() {
                DataRegistration.Member3d e = this;
                bool c;
                if (base.checkImage()) {
                    if (baseplaneSentry == null) {
                        baseplaneSentry = new DataSentry();
                    }
                    // Seeds the member dataset with the base plane's orientation attributes when
                    // either is missing, copying both under the same tags.
                    if (!dataset().contains(537350424) || !dataset().contains(537350423)) {
                        if (e.baseplane() != null) {
                            double[] a = (double[])e.baseplane().get(537350424).toArray();
                            double[] b = (double[])e.baseplane().get(537350423).toArray();
                            dataset().set(537350424, a);
                            dataset().set(537350423, b);
                        }
                    }
                    // Points the sentry at the current base plane so BaseplaneSink hears its
                    // edits; a null base plane detaches it.
                    baseplaneSentry.setDataSet(e.baseplane());
                    c = true;
                }
                else {
                    c = false;
                }
                return c;
            }
            /// <summary>
            /// Stores the center, then writes it to the base plane when the base plane exists and
            /// lacks the attribute or holds a different value; the equality check stops
            /// BaseplaneSink from echoing an unchanged value.
            /// </summary>
            public override void center(Vector center) {
                DataRegistration.Member3d c = this;
                base.center(center);
                DataSet a = c.baseplane();
                Vector b = null;
                if (a != null && a.contains(537350422)) {
                    b = new Vector((double[])a.get(537350422).toArray());
                }
                if (a != null && (b == null || !b.equals(center))) {
                    registration3d.logger.debug(new StringBuffer().append("Member: ").append(name()).append(", Center=").append(center.ToString()).append(".").ToString());
                    a.set(537350422, Vector.toArray(center));
                }
            }
            /// <summary>
            /// Unlike center, orientation is written only when the base plane already has the
            /// attribute and it differs; normal(Vector) below follows the same rule.
            /// </summary>
            public override void upvect(Vector upvect) {
                DataRegistration.Member3d c = this;
                base.upvect(upvect);
                DataSet a = c.baseplane();
                if (a != null && a.contains(537350424)) {
                    Vector b = new Vector((double[])a.get(537350424).toArray());
                    if (!b.equals(upvect)) {
                        registration3d.logger.debug(new StringBuffer().append("Member: ").append(name()).append(", UpVect=").append(upvect.ToString()).append(".").ToString());
                        a.set(537350424, Vector.toArray(upvect));
                    }
                }
            }
            public override void normal(Vector normal) {
                DataRegistration.Member3d c = this;
                base.normal(normal);
                DataSet a = c.baseplane();
                if (a != null && a.contains(537350423)) {
                    Vector b = new Vector((double[])a.get(537350423).toArray());
                    if (!b.equals(normal)) {
                        registration3d.logger.debug(new StringBuffer().append("Member: ").append(name()).append(", Normal=").append(normal.ToString()).append(".").ToString());
                        a.set(537350423, Vector.toArray(normal));
                    }
                }
            }
            /// <summary>
            /// Both scale and daCenter setters recompute the displayed area at once, which the gate
            /// may turn into a no-op.
            /// </summary>
            public override void scale(java.lang.Double scale) {
                base.scale(scale);
                updateDisplayedArea();
            }
            public override void daCenter(Vector daCenter) {
                base.daCenter(daCenter);
                updateDisplayedArea();
            }
            /// <summary>
            /// The source image is the first node in the content of the volume-context aspect of
            /// the image's series; null when the series, aspect or content is missing.
            /// </summary>
            public override DataNode sourceImage() {
                DataSet a = Render3dModel.getSeries(imageNode);
                if (a != null) {
                    DataView b = (DataView)a.aspects(DataRegistration.volumeContext).get(1);
                    if (b != null) {
                        java.util.Iterator c = b.content().iterator();
                        if (c.hasNext()) {
                            return (DataNode)c.next();
                        }
                    }
                }
                return null;
            }
            /// <summary>
            /// Extends the base bracket to the base plane so center and orientation writes during
            /// resetOperation are grouped too.
            /// </summary>
            public override void beginUpdate() {
                DataRegistration.Member3d b = this;
                base.beginUpdate();
                DataSet a = b.baseplane();
                if (a != null) {
                    a.beginUpdate();
                }
            }
            public override void endUpdate() {
                DataRegistration.Member3d b = this;
                base.endUpdate();
                DataSet a = b.baseplane();
                if (a != null) {
                    a.endUpdate();
                }
            }
            /// <summary>
            /// No initialization runs for 3D members when the port connects or the view changes.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override void initMember() {
            }
            /// <summary>
            /// From idle (0) the method takes gate 1 for its own writes and then releases it; in a
            /// bracket (2) it writes but leaves the gate for endUpdate to reset. Gate 3 returns
            /// silently, and gate 1 means a reentrant call and is logged.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override void updateDisplayedArea() {
                if (displayedAreaGate == 0 || displayedAreaGate == 2) {
                    if (displayedAreaGate == 0) {
                        displayedAreaGate = 1;
                    }
                    DataSet a = displayedArea();
                    // Needs the image, a displayed-area dataset, current daCenter and scale, an
                    // original size and a pixel spacing attribute; if any is missing, no corners
                    // are written.
                    if (imageNode != null && a != null && daCenter() != null && scale() != null && checkpoints[0].size != null && ImagingUtility.getActingPixelSpacingAttribute(imageNode) != null) {
                        double[] b = ImagingUtility.getPixelSpacing(imageNode, new double[] {0.0, 0.0});
                        int c = imageNode.getIntAt(2621456, 0, 0) - 1;
                        int e = imageNode.getIntAt(2621457, 0, 0) - 1;
                        // f is the raster extent, columns times column spacing by rows times row
                        // spacing, after each count read from the image is reduced by one.
                        double[] f = new double[] {e * b[0], c * b[1]};
                        double[] i = Vector.toArray(checkpoints[0].size);
                        double l = i[0] * scale().doubleValue();
                        double m = i[1] * scale().doubleValue();
                        double[] o = Vector.toArray(daCenter());
                        double[] p = new double[] {o[0] - l / 2, o[1] - m / 2};
                        // Corners are pixel indices counted from 1, measured from the raster
                        // center. Example: spacing 0.5, f=(256,256), original size (100,100),
                        // scale 2 and daCenter (0,0) give l=m=200, top-left (57,57) and
                        // bottom-right (456,456).
                        double s = (p[0] + f[0] / 2) / b[0] + 1;
                        double t = (p[1] + f[1] / 2) / b[1] + 1;
                        double v = s - 1 + l / b[0];
                        double w = t - 1 + m / b[1];
                        Point2D x = GeomTrafo.getTLHC(a);
                        Point2D y = GeomTrafo.getBRHC(a);
                        // Writes only when a corner differs beyond NumericUtil tolerance, so a
                        // recomputation giving the same area raises no change event.
                        if (!NumericUtil.closeEnough(x.getX(), s) || !NumericUtil.closeEnough(x.getY(), t) || !NumericUtil.closeEnough(y.getX(), v) || !NumericUtil.closeEnough(y.getY(), w)) {
                            registration3d.logger.debug(new StringBuffer().append("Member: ").append(name()).append(", TLx=").append(s).append(", TLy=").append(t).append(", BRx=").append(v).append(", BRy=").append(w).append(".").ToString());
                            Point2D z = new Point2D.Double(s, t);
                            Point2D ar = new Point2D.Double(v, w);
                            a.beginUpdate();
                            GeomTrafo.setCorners(a, z, ar);
                            a.set(536940607, "INTERPOLATE");
                            a.endUpdate();
                        }
                    }
                    if (displayedAreaGate == 1) {
                        displayedAreaGate = 0;
                    }
                }
                else {
                    // Gate 3 is an initialize bracket or a sink-driven update, where skipping the
                    // write is expected.
                    if (displayedAreaGate == 3) {
                        return;
                    }
                    registration3d.logger.error("updateDisplayedArea called with gate set to Internal.");
                }
            }
            /// <summary>
            /// Reverses updateDisplayedArea by reading the corners back into scale and daCenter.
            /// Example: spacing 0.5, f=(256,256), size (100,100) and corners (57,57)-(456,456) give
            /// scale (456-57+1)*0.5/100 = 2 and center x (57-1)*0.5-128+100 = 0.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override void displayedAreaChanged() {
                if (checkpoints[0].size != null) {
                    DataSet a = displayedArea();
                    Point2D b = GeomTrafo.getTLHC(a);
                    Point2D c = GeomTrafo.getBRHC(a);
                    double[] e = ImagingUtility.getPixelSpacing(imageNode, new double[] {0.0, 0.0});
                    int f = imageNode.getIntAt(2621456, 0, 0) - 1;
                    int i = imageNode.getIntAt(2621457, 0, 0) - 1;
                    double[] l = new double[] {i * e[0], f * e[1]};
                    double[] m = Vector.toArray(checkpoints[0].size);
                    java.lang.Double o = new java.lang.Double((c.getX() - b.getX() + 1) * e[0] / m[0]);
                    double p = m[0] * o.doubleValue();
                    double s = m[1] * o.doubleValue();
                    Vector t = new Vector((b.getX() - 1) * e[0] - l[0] / 2 + p / 2, (b.getY() - 1) * e[1] - l[1] / 2 + s / 2);
                    // The snapshot is taken before the new center is stored, so daCenterInc
                    // reports the move this change caused.
                    checkDaCenter();
                    if (daCenter() == null || !t.equals(daCenter())) {
                        daCenter(t);
                    }
                    if (scale() == null || !NumericUtil.closeEnough(o.doubleValue(), scale().doubleValue())) {
                        scale(o);
                    }
                }
            }
        }
        [com.ms.vjsharp.cor.InnerAttribute()]
    [com.ms.vjsharp.cor.JavaFlags(34)]
        private partial class Member2d: DataRegistration.Member {
            /// <summary>
            /// Starts without a stack center or raster size; initMember or updateDisplayedArea
            /// computes them on first use.
            /// </summary>
            public Member2d(DataRegistration a, DataRegistration.Group group, DataSet member) : base(a, group, member) {
                registration2d = a;
                firstPoint = null;
                stackCenterVector = null;
                rasterSizeArray = null;
            }
            /// <summary>
            /// The stack center and raster size are dropped too, so the next initMember computes
            /// them from the current image.
            /// </summary>
            public override void clear() {
                base.clear();
                stackCenterVector = null;
                rasterSizeArray = null;
            }
            /// <summary>
            /// 2D members always use a single DataPoint(0), created once and reused, whatever the
            /// member dataset holds.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override DataPoint dataPoint() {
                if (firstPoint == null) {
                    firstPoint = new DataPoint(0);
                }
                return firstPoint;
            }
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual double[] rasterSize() {
                return rasterSizeArray;
            }
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual Vector stackCenter() {
                return stackCenterVector;
            }
            /// <summary>
            /// center, scale and daCenter setters recompute the displayed area right away; the
            /// matching set* methods store the value only.
            /// </summary>
            public override void center(Vector center) {
                base.center(center);
                updateDisplayedArea();
            }
            /// <summary>
            /// Stores the center without recomputing the displayed area; copy3DRegisteredTx sets
            /// three values this way with no recomputation after each.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual void setCenter(Vector center) {
                base.center(center);
            }
            public override void scale(java.lang.Double scale) {
                base.scale(scale);
                updateDisplayedArea();
            }
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual void setScale(java.lang.Double scale) {
                base.scale(scale);
            }
            public override void daCenter(Vector daCenter) {
                base.daCenter(daCenter);
                updateDisplayedArea();
            }
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual void setDaCenter(Vector daCenter) {
                base.daCenter(daCenter);
            }
            /// <summary>
            /// For 2D members the resolved image itself is the source image.
            /// </summary>
            public override DataNode sourceImage() {
                return imageNode;
            }
            /// <summary>
            /// Slots 0 and 2 get a default geometry (origin center, up (0,1,0), normal (0,0,1),
            /// unit dimensions and spacing), so Center and Orientation count as initialized from
            /// the start; slot 1 stays empty.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override void clearCheckpoint(int checkpoint) {
                base.clearCheckpoint(checkpoint);
                if (checkpoint == 0) {
                    checkpoints[0].center = new Vector(0, 0, 0);
                    checkpoints[0].upvect = new Vector(0, 1, 0);
                    checkpoints[0].normal = new Vector(0, 0, 1);
                    checkpoints[0].dimensions = new Vector(1, 1);
                    checkpoints[0].pixelSpacing = new Vector(1, 1);
                }
                if (checkpoint == 2) {
                    checkpoints[2].center = new Vector(0, 0, 0);
                    checkpoints[2].upvect = new Vector(0, 1, 0);
                    checkpoints[2].normal = new Vector(0, 0, 1);
                    checkpoints[2].dimensions = new Vector(1, 1);
                    checkpoints[2].pixelSpacing = new Vector(1, 1);
                }
            }
            /// <summary>
            /// Sets up the member's geometry once an image is available. A non-reference member
            /// takes size, scale and displayed-area center from the group's reference; the
            /// reference computes its own and captures it as the original.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override void initMember() {
                DataRegistration.Group a = group();
                if (!isAvailable()) {
                    return;
                }
                // Runs before clear, so the check sees the state the member had before
                // reinitialization.
                registration2d.checkForNewSeries(a.registration(), this);
                clear();
                DataNode t = imageNode;
                double b;
                int c;
                double e;
                int l;
                DataRegistration.Member m;
                Matrix o;
                Vector p;
                b = ImagingUtility.getPixelSpacing(t, new double[] {0.0, 0.0})[0];
                c = imageNode.getIntAt(2621456, 0, 0) - 1;
                e = c * b;
                DataNode w = imageNode;
                double[] f = ImagingUtility.getPixelSpacing(w, new double[] {0.0, 0.0});
                // Always true here because clear just reset it; raster size is columns times
                // column spacing by rows times row spacing, each count reduced by one, and the
                // stack center is computed from it.
                if (stackCenterVector == null) {
                    int i = imageNode.getIntAt(2621456, 0, 0) - 1;
                    l = imageNode.getIntAt(2621457, 0, 0) - 1;
                    double[] z = new double[3];
                    z[0] = l * f[0];
                    z[1] = i * f[1];
                    z[2] = 0;
                    this.rasterSizeArray = z;
                    stackCenterVector = registration2d.calculateCenter(this);
                }
                m = a.reference();
                // The reference member is read from the group; only a non-reference member derives
                // its values from it.
                if (!isReference()) {
                    size(m.size());
                    o = activation().rotation();
                    // Maps the reference center into this member's frame by subtracting the
                    // activation translation and applying the transposed rotation, the inverse of
                    // a rigid rotation plus translation.
                    center(new Vector(Vector.multiply(o.transpose(), Vector.subtract(m.center(), activation().translation()))));
                    registration2d.memberScale(m, this);
                    daCenter(m.daCenter());
                }
                else {
                    // The reference uses a square size whose side is the extent along the first
                    // pixel-spacing component, e.g. 512 counts times 0.5 gives (256,256).
                    size(e, e);
                    p = registration2d.calculateCenter(this);
                    center(p);
                    // Capturing now copies size into slot 0, which displayedAreaChanged needs
                    // before it can derive scale and daCenter from the presentation's current
                    // area.
                    checkpoint(true);
                    displayedAreaChanged();
                }
                // Captures the final values as originals for both branches, then writes the
                // displayed area from them.
                checkpoint(true);
                updateDisplayedArea();
            }
            /// <summary>
            /// Uses the same gate rules as the 3D version but places the area relative to the image
            /// center's offset from the stack center, so a member whose center moved shows a
            /// shifted area.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override void updateDisplayedArea() {
                if (displayedAreaGate == 0 || displayedAreaGate == 2) {
                    if (displayedAreaGate == 0) {
                        displayedAreaGate = 1;
                    }
                    DataSet displayedArea = this.displayedArea();
                    // Needs an image, a reference image, a displayed-area dataset, current center,
                    // daCenter and scale, and an original size; otherwise nothing is written.
                    if (imageNode != null && group().reference() != null && group().reference().image() != null && displayedArea != null && center() != null && daCenter() != null && scale() != null && checkpoints[0].size != null) {
                        DataNode reference = group().reference().image();
                        double[] spacing1 = ImagingUtility.getPixelSpacing(reference, new double[] {0.0, 0.0});
                        DataNode j = imageNode;
                        double[] spacing2 = ImagingUtility.getPixelSpacing(j, new double[] {0.0, 0.0});

                        if (spacing1.Length >= 2 && spacing2.Length >= 2) {
                            if (stackCenterVector == null) {
                                int rows = imageNode.getIntAt(2621456, 0, 0) - 1;
                                int columns = imageNode.getIntAt(2621457, 0, 0) - 1;
                                double[] size = new double[] {(columns * spacing2[0]), (rows * spacing2[1]), 0};
                                this.rasterSizeArray = size;
                                stackCenterVector = registration2d.calculateCenter(this);
                            }
                            if (stackCenterVector != null) {
                                // The offset of the current center from the stack center goes
                                // through patientToImage and is then multiplied by pixel spacing
                                // for the horizontal and vertical terms.
                                Vector imageCenter = center().subtract(stackCenterVector);
                                imageCenter = ImageTransform.patientToImage(imageNode, imageCenter, false);
                                double[] imageCenterArray = new double[] {imageCenter.x() * spacing2[0], imageCenter.y() * spacing2[1]};
                                double[] areaSize = Vector.toArray(checkpoints[0].size);
                                double[] areaSizeScaled = new double[] {areaSize[0] * scale().doubleValue(), areaSize[1] * scale().doubleValue() };
                                double[] daCenterArray = Vector.toArray(daCenter());
                                // Example: spacing 0.5, raster (256,256), scaled size (200,200),
                                // daCenter and image offset zero: top-left (0+0+28)/0.5+1 = 57 and
                                // bottom-right 57+200/0.5 = 457.
                                Point2D tlhc = new Point2D.Double((daCenterArray[0] + imageCenterArray[0] + (rasterSizeArray[0] - areaSizeScaled[0]) / 2) / spacing2[0] + 1, (daCenterArray[1] + imageCenterArray[1] + (rasterSizeArray[1] - areaSizeScaled[1]) / 2) / spacing2[1] + 1);
                                Point2D brhc = new Point2D.Double(tlhc.getX() + areaSizeScaled[0] / spacing2[0], tlhc.getY() + areaSizeScaled[1] / spacing2[1]);
                                GeomTrafo.setCorners(displayedArea, tlhc, brhc);
                            }
                        }
                    }
                    if (displayedAreaGate == 1) {
                        displayedAreaGate = 0;
                    }
                }
                else {
                    if (displayedAreaGate == 3) {
                        return;
                    }
                    registration2d.logger.error("updateDisplayedArea called with gate set to Internal.");
                }
            }
            /// <summary>
            /// Reverses Member2d.updateDisplayedArea: scale comes from the corner width and
            /// daCenter from the top-left corner, with the image-center offset and half the unused
            /// raster taken away.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override void displayedAreaChanged() {
                if (checkpoints[0].size != null && group().reference() != null && group().reference().image() != null) {
                    DataNode reference = group().reference().image();
                    double[] spacing1 = ImagingUtility.getPixelSpacing(reference, new double[] {0.0, 0.0});
                    DataNode j = imageNode;
                    double[] spacing2 = ImagingUtility.getPixelSpacing(j, new double[] {0.0, 0.0});
                    if (spacing1.Length >= 2 && spacing2.Length >= 2 && rasterSizeArray != null) {
                        DataSet displayedArea = this.displayedArea();
                        Point2D tlhc = GeomTrafo.getTLHC(displayedArea);
                        Point2D brhc = GeomTrafo.getBRHC(displayedArea);
                        Vector imageCenter = center().subtract(stackCenterVector);
                        imageCenter = ImageTransform.patientToImage(imageNode, imageCenter, false);
                        double[] imageCenterArray = new double[] {imageCenter.x() * spacing2[0], imageCenter.y() * spacing2[1]};
                        double[] areaSize = Vector.toArray(checkpoints[0].size);
                        // Example: corners 57 to 457, spacing 0.5 and original width 100 give
                        // scale 2; center x is (57-1)*0.5-0-(256-200)/2 = 0, matching the forward
                        // example.
                        java.lang.Double newScale = new java.lang.Double((brhc.getX() - tlhc.getX()) * spacing2[0] / areaSize[0]);
                        double[] areaSizeScaled = new double[] {areaSize[0] * newScale.doubleValue(), areaSize[1] * newScale.doubleValue()};
                        Vector newDaCenter = new Vector((tlhc.getX() - 1) * spacing2[0] - imageCenterArray[0] - (rasterSizeArray[0] - areaSizeScaled[0]) / 2, (tlhc.getY() - 1) * spacing2[1] - imageCenterArray[1] - (rasterSizeArray[1] - areaSizeScaled[1]) / 2);
                        checkDaCenter();
                        if (daCenter() == null || !newDaCenter.equals(daCenter())) {
                            daCenter(newDaCenter);
                        }
                        if (scale() == null || !NumericUtil.closeEnough(newScale.doubleValue(), scale().doubleValue())) {
                            scale(newScale);
                        }
                    }
                }
            }
            /// <summary>
            /// After the base reports a change, the scoped presentations are linked to this
            /// member's displayed area only while a presentation exists, and unlinked otherwise.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override bool checkImage() {
                bool a;
                if (base.checkImage()) {
                    int e;
                    if (presentationNode == null) {
                        e = 0;
                    }
                    else {
                        e = 1;
                    }
                    this.listenToDA(this, e != 0);
                    a = true;
                }
                else {
                    a = false;
                }
                return a;
            }
            /// <summary>
            /// For each scope on the SCOPE port, shares the member presentation's datasets under
            /// the two tags used here with the scope's model, or removes both from the model when
            /// listen is false. Scopes not on the port are skipped.
            /// </summary>
            private void listenToDA(DataRegistration.Member member, bool listen) {
                string[] a = member.scope();
                if (a == null) {
                    return;
                }
                for (int b = 0; b < a.Length; b++) {
                    string c = a[b];
                    if (registration2d.port(DataRegistration.SCOPE).contains(c)) {
                        PresentationScope e = (PresentationScope)registration2d.port(DataRegistration.SCOPE).pin(c).wire();
                        DataSet f = e.getModel();
                        if (f != null) {
                            // The update bracket groups the removals or replacements into one
                            // batch for the scope model's listeners.
                            f.beginUpdate();
                            if (!listen) {
                                f.remove(7340122);
                                f.remove(536940650);
                            }
                            else {
                                DataNode i = member.presentation();
                                if (i != null) {
                                    DataSet l = i.getDataSetAt(7340122, 0, null);
                                    // The comparison is by reference; a value is stored only when
                                    // the model does not already hold that same dataset.
                                    if (l != f.getDataSetAt(7340122, 0, null)) {
                                        f.setAt(7340122, 0, l);
                                    }
                                    DataSet m = i.getDataSetAt(536940650, 0, null);
                                    if (m != f.getDataSetAt(536940650, 0, null)) {
                                        f.setAt(536940650, 0, m);
                                    }
                                }
                            }
                            f.endUpdate();
                        }
                    }
                }
            }
            /// <summary>
            /// Copies center, displayed-area center and scale from 3D members that share this
            /// member's activation object and whose normal points the same way (positive scalar
            /// product). When several match, the last one in iteration order wins.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public virtual void copy3DRegisteredTx() {
                java.util.Iterator a = group().registration().members().iterator();
                while (a.hasNext()) {
                    DataRegistration.Member b = (DataRegistration.Member)a.next();
                    // The set* methods store values without recomputing the displayed area, so the
                    // area is not updated here.
                    if (b.activation() == activation() && b is Member3d && normal() != null && b.normal() != null && normal().scalarproduct(b.normal()) > 0 && b.center() != null && b.daCenter() != null && b.scale() != null) {
                        setCenter(b.center());
                        setDaCenter(b.daCenter());
                        setScale(b.scale());
                    }
                }
            }
        }
    }
}
