/*
 * Connects a thumbnail bar to the viewers of a data drop so that viewer outputs can be pointed at
 * consecutive thumbnails. Two ports are exposed through a PortalImpl that this class forwards to.
 * The model port carries a DataSet holding the starting position; the data-drop port carries the
 * DataDrop, whose listener stores it in the dataDrop field. updateCustomSelectedThumbnails walks
 * the data drop's viewer entries and selects one thumbnail per distinct output pin, in bar order.
 * It then marks as active the output of the viewer found by getCurrentOutputPin. A model and a
 * data drop must both be connected before that call can do its work.
 */
namespace lornevia.application.mirror.ui.thumbnailbar {
    
    
    [com.ms.vjsharp.cor.JavaInterfaces("3;lornevia/core/Portal;lornevia/core/Actor;lornevia/application/mirror/ui/thumbnailbar/CustomSelect;")]
    public class ThumbnailSelector : lornevia.core.Portal, lornevia.core.Actor, CustomSelect {
        /// <summary>
        /// Role names of the two ports, used to find them again in the portal.
        /// </summary>
        public const string MODEL = "#ModelPort";
        public const string DATADROP = "#DataDropPort";
        private lornevia.core.PortalImpl portal;
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public lornevia.application.core.interfaces.Logger logger;
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public lornevia.application.mirror.ui.datadrop.DataDropCore dataDrop;
        private lornevia.core.Portal.Listener dataDropPortSink;
        private lornevia.core.Portal.Listener modelPortSink;
        
        public ThumbnailSelector() {
            // The model port takes DataSet wires and the data-drop port takes DataDrop wires. The
            // listeners are created and attached only after the portal exists, because they are
            // added to its ports.
            this.portal = new lornevia.core.PortalImpl(this, new lornevia.core.Port.Definition[] {
                        new lornevia.core.Port.Definition(MODEL, true, 1, new java.lang.Class[] {
                                    java.lang.Class.FromType(typeof(lornevia.data.model.DataSet))}), 
                        new lornevia.core.Port.Definition(DATADROP, false, 1, new java.lang.Class[] {
                                    java.lang.Class.FromType(typeof(lornevia.application.mirror.ui.datadrop.DataDrop))})});
            this.dataDropPortSink = new DataDropPortListener(this);
            this.modelPortSink = new ModelPortListener(this);
            this.portal.port(MODEL).addListener(this.modelPortSink);
            this.portal.port(DATADROP).addListener(this.dataDropPortSink);
            this.logger = lornevia.application.core.utilities.Log.getLogger(this);
        }
        
        /// <summary>
        /// This and the following portal methods forward directly to the PortalImpl built in the
        /// constructor.
        /// </summary>
        public virtual java.util.Iterator ports() {
            return this.portal.ports();
        }
        
        public virtual lornevia.core.Port port(string name) {
            lornevia.core.Port port;
            port = this.portal.port(name);
            return port;
        }
        
        public virtual void addPort(lornevia.core.Port.Definition defn) {
            this.portal.addPort(defn);
        }
        
        public virtual bool containsPort(string role) {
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
        
        /// <summary>
        /// The model is whatever is wired to the first pin of the model port, or null when the port
        /// has no pins.
        /// </summary>
        public virtual lornevia.data.model.DataSet getModel() {
            lornevia.core.Port activeImageSet;
            lornevia.data.model.DataSet model;
            activeImageSet = this.port(MODEL);
            if ((activeImageSet.count() > 0)) {
                model = ((lornevia.data.model.DataSet)(activeImageSet.pin(0).wire()));
            }
            else {
                model = null;
            }
            return model;
        }
        
        /// <summary>
        /// Swaps the model wired to the model port: the old one is disconnected before the new one
        /// is connected. Passing the same reference does nothing, and passing null only
        /// disconnects.
        /// </summary>
        public virtual void setModel(lornevia.data.model.DataSet model) {
            lornevia.data.model.DataSet existing;
            existing = this.getModel();
            if ((existing == model)) {
            }
            else {
                if ((existing != null)) {
                    this.port(MODEL).disconnect(existing);
                }
                if ((model != null)) {
                    this.port(MODEL).connect(model);
                }
            }
        }
        
        /// <summary>
        /// Returns false without selecting anything when there is no data drop, its model has no
        /// viewer entries, or the bar has no thumbnail groups. Otherwise it selects thumbnails and
        /// returns true.
        /// </summary>
        public virtual bool updateCustomSelectedThumbnails(ThumbnailBar thumbnailbar) {
            lornevia.data.model.DataSet[] dataDropModel;
            int dataDropViewerPrevImage;
            java.util.List thumbGroups;
            int currentPosition;
            int groupCount;
            int colCount;
            int currentGroup;
            int numThumbnailsInGroup;
            int dataDropViewerIndex;
            string output;
            bool skip;
            int j;
            lornevia.data.model.DataSet activeSelection;
            ThumbnailGroup group;
            java.util.List thumbNails;
            Thumbnail nextSelection;
            string pin;
            lornevia.data.model.DataSet activeOutput;
            if (((this.dataDrop == null) 
                        || ((this.dataDrop.getModel() == null) 
                        || ((this.dataDrop.getModel().contains(lornevia.application.mirror.ui.datadrop.DataDrop.Model.viewer) == false) 
                        || (this.dataDrop.getModel().sizeOf(lornevia.application.mirror.ui.datadrop.DataDrop.Model.viewer) == 0))))) {
                return false;
            }
            dataDropModel = ((lornevia.data.model.DataSet[])(this.dataDrop.getModel().get(lornevia.application.mirror.ui.datadrop.DataDrop.Model.viewer).toArray()));
            // The starting thumbnail is a flat index across all groups. It is read from this
            // selector's model at the numeric tag, index 0, defaulting to 0.
            dataDropViewerPrevImage = this.getModel().getIntAt(1074221057, 0, 0);
            thumbGroups = thumbnailbar.getThumbnailGroups();
            currentPosition = 0;
            if ((thumbGroups.size() <= 0)) {
                return false;
            }
            groupCount = 0;
            colCount = 0;
            currentGroup = 0;
            numThumbnailsInGroup = 0;
            // Turns the flat index into a group and a column by adding up group sizes. For
            // example, with groups of 3, 2 and 4 thumbnails and a start of 4, the first group
            // brings the position to 3. In the second group 3 + 2 > 4, so groupCount is 1 and
            // colCount is 1. A start at or past the total never breaks, leaving both at 0, which
            // is the first thumbnail of the first group.
            for (currentGroup = 0; (currentGroup < thumbGroups.size()); currentGroup = (currentGroup + 1)) {
                group = ((ThumbnailGroup)(thumbGroups.get(currentGroup)));
                thumbNails = group.getThumbnails();
                numThumbnailsInGroup = thumbNails.size();
                if (((currentPosition + numThumbnailsInGroup) 
                            > dataDropViewerPrevImage)) {
                    colCount = (dataDropViewerPrevImage - currentPosition);
                    groupCount = currentGroup;
                    break;
                }
                currentPosition = (currentPosition + numThumbnailsInGroup);
            }
            for (dataDropViewerIndex = 0; (dataDropViewerIndex < dataDropModel.Length); dataDropViewerIndex = (dataDropViewerIndex + 1)) {
                // Viewers without an output pin are passed over and do not move the position.
                if ((dataDropModel[dataDropViewerIndex].contains(lornevia.application.mirror.ui.datadrop.DataDrop.Model.Viewer.outputPin) 
                            && (dataDropModel[dataDropViewerIndex].sizeOf(lornevia.application.mirror.ui.datadrop.DataDrop.Model.Viewer.outputPin) > 0))) {
                    output = dataDropModel[dataDropViewerIndex].getStringAt(lornevia.application.mirror.ui.datadrop.DataDrop.Model.Viewer.outputPin, 0);
                    // skip stays true only when no earlier viewer has the same output pin, so each
                    // distinct output is handled once, by its first viewer. Later viewers sharing
                    // that pin neither select nor advance. The comparison here is case-sensitive.
                    skip = true;
                    j = 0;
                    for (; (j < dataDropViewerIndex); j = (j + 1)) {
                        if (com.ms.vjsharp.lang.StringImpl.equals(output, dataDropModel[j].getStringAt(lornevia.application.mirror.ui.datadrop.DataDrop.Model.Viewer.outputPin, 0, ""))) {
                            skip = false;
                            break;
                        }
                    }
                    if (skip) {
                        // When the bar has no matching output, nothing is selected, but the
                        // position still advances below.
                        activeSelection = this.getThumbnailBarOutput(thumbnailbar, output);
                        if ((activeSelection != null)) {
                            // The output's active flag is "true" only around the selectThumbnail
                            // call and is set back to "false" straight after.
                            activeSelection.setAt(ThumbnailBar.Model.Output.active, 0, "true");
                            group = ((ThumbnailGroup)(thumbGroups.get(groupCount)));
                            thumbNails = group.getThumbnails();
                            nextSelection = ((Thumbnail)(thumbNails.get(colCount)));
                            thumbnailbar.selectThumbnail(nextSelection);
                            activeSelection.setAt(ThumbnailBar.Model.Output.active, 0, "false");
                        }
                        // The size of the group at groupCount decides when the walk moves on. At
                        // the last thumbnail of the last group the position stays put, and later
                        // viewers get that same thumbnail again.
                        if ((colCount < (((ThumbnailGroup)(thumbGroups.get(groupCount))).getThumbnails().size() - 1))) {
                            colCount = (colCount + 1);
                        }
                        else {
                            if ((groupCount < (thumbGroups.size() - 1))) {
                                groupCount = (groupCount + 1);
                                colCount = 0;
                            }
                        }
                    }
                }
            }
            // After the walk, the output of the viewer picked by getCurrentOutputPin is marked
            // active and left that way. With no such viewer the pin is "", which matches an output
            // whose pin is missing or empty, if one exists.
            pin = this.getCurrentOutputPin();
            activeOutput = this.getThumbnailBarOutput(thumbnailbar, pin);
            if ((activeOutput != null)) {
                activeOutput.setAt(ThumbnailBar.Model.Output.active, 0, "true");
            }
            return true;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual string getCurrentOutputPin() {
            lornevia.data.model.DataSet dataDropModel;
            int dataDropViewerIndex;
            lornevia.data.model.DataSet viewer;
            string viewerPin;
            lornevia.imaging.viewer.Viewer viewerInstance;
            lornevia.data.model.DataSet currencies;
            int outputCur;
            dataDropModel = this.dataDrop.getModel();
            for (dataDropViewerIndex = 0; (dataDropViewerIndex < dataDropModel.sizeOf(lornevia.application.mirror.ui.datadrop.DataDrop.Model.viewer)); dataDropViewerIndex = (dataDropViewerIndex + 1)) {
                viewer = dataDropModel.getDataSetAt(lornevia.application.mirror.ui.datadrop.DataDrop.Model.viewer, dataDropViewerIndex);
                viewerPin = viewer.getStringAt(lornevia.application.mirror.ui.datadrop.DataDrop.Model.Viewer.viewerPin, 0, "");
                if (this.dataDrop.port("#ViewerPort").contains(viewerPin)) {
                    viewerInstance = ((lornevia.imaging.viewer.Viewer)(this.dataDrop.port("#ViewerPort").pin(viewerPin).wire()));
                    currencies = ((lornevia.data.model.DataSet)(viewerInstance.getModel().select("./viewer:currency/viewer:Currency")[0]));
                    outputCur = currencies.getIntAt(1074221068, 0, -1);
                    if ((outputCur >= 0)) {
                        // Both writes happen between beginUpdate and endUpdate: the read value
                        // goes back unchanged and "Y" goes to the second tag. The search ends at
                        // this viewer.
                        currencies.beginUpdate();
                        currencies.setAt(1074221068, 0, outputCur);
                        currencies.setAt(1074221316, 0, "Y");
                        currencies.endUpdate();
                        return viewer.getStringAt(lornevia.application.mirror.ui.datadrop.DataDrop.Model.Viewer.outputPin, 0, "");
                    }
                }
            }
            return "";
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual lornevia.data.model.DataSet getThumbnailBarOutput(ThumbnailBar thumbnailBar, string outputPin) {
            lornevia.data.model.DataSet model;
            int i;
            lornevia.data.model.DataSet torg;
            string pinName;
            lornevia.data.model.DataSet output;
            model = thumbnailBar.getModel();
            if (model.contains(ThumbnailBar.Model.output)) {
                for (i = 0; (i < model.get(ThumbnailBar.Model.output).size()); i = (i + 1)) {
                    torg = model.getDataSetAt(ThumbnailBar.Model.output, i);
                    pinName = torg.getStringAt(ThumbnailBar.Model.Output.outputPin, 0, "");
                    if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(pinName, outputPin)) {
                        output = torg;
                        return output;
                    }
                }
            }
            output = null;
            return output;
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
        
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class DataDropPortListener : lornevia.core.Portal.Listener {
            
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private ThumbnailSelector outer;
            
            public virtual void connected(lornevia.core.Pin pin) {
                // The wire is cast to DataDropCore, so the data-drop port must be wired to one.
                this.outer.dataDrop = ((lornevia.application.mirror.ui.datadrop.DataDropCore)(pin.wire()));
            }
            
            public virtual void disconnected(lornevia.core.Pin pin) {
                this.outer.dataDrop = null;
            }
            
            public DataDropPortListener(ThumbnailSelector outer) {
                this.outer = outer;
                if ((outer == null)) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
                }
            }
            
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
        
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class ModelPortListener : lornevia.core.Portal.Listener {
            
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private ThumbnailSelector outer;
            
            /// <summary>
            /// Model changes need no reaction here, because getModel reads the port each time it is
            /// called.
            /// </summary>
            public virtual void connected(lornevia.core.Pin pin) {
            }
            
            public virtual void disconnected(lornevia.core.Pin pin) {
            }
            
            public ModelPortListener(ThumbnailSelector outer) {
                this.outer = outer;
                if ((outer == null)) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
                }
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
}
