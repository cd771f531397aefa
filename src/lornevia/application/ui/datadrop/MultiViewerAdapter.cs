/*
 * Links a multi-viewer to a data drop through two ports, so that the viewers listed on the
 * multi-viewer's "#ViewerList" port are wired to the data drop's "#ViewerPort" and recorded in two
 * models. Three nested listeners share the adapter's fields. The multi-viewer and data-drop port
 * listeners store or clear the connected component. Both then replay the current viewer list
 * through the viewer-list listener, which does the actual work. That listener acts only while both
 * components are set, so they may connect in either order, and whichever arrives second triggers
 * the wiring.
 */
namespace lornevia.application.ui.datadrop {
    using lornevia.application.core.interfaces;
    using lornevia.application.imaging.viewer;
    using lornevia.core;
    using lornevia.data.model;
    using lornevia.imaging.viewer;
    using System;
    using System.ComponentModel;
    
    
    /// <summary>
    /// The multi-viewer, its pin name and the data drop are set and cleared only by the nested port
    /// listeners; the viewer-list listener reads them on every callback.
    /// </summary>
    public class MultiViewerAdapter : PortalImpl {
        
        /// <summary>
        /// Used by the viewer-list listener to report a missing thumbnail bar or thumbnail-bar
        /// model.
        /// </summary>
        private readonly Logger logger;
        
        /// <summary>
        /// Non-null only between connect and disconnect on the multi-viewer port; the viewer-list
        /// listener skips all work while it is null.
        /// </summary>
        private MultiViewer multiViewer;
        
        /// <summary>
        /// Pin name of the multi-viewer, used as the prefix of each derived viewer pin name.
        /// </summary>
        private string multiViewerName;
        
        private readonly Portal.Listener multiViewerPortSink;
        
        /// <summary>
        /// Set while the data-drop port is connected; it supplies the thumbnail bar, its own model
        /// and the "#ViewerPort" that the viewers are joined to.
        /// </summary>
        private DataDropCore dataDrop;
        
        private readonly Portal.Listener dataDropPortSink;
        
        /// <summary>
        /// The same instance is added to the multi-viewer's "#ViewerList" port on connect and
        /// passed to removeListener on disconnect, and it is also called directly to replay viewers
        /// that are already listed.
        /// </summary>
        private readonly Portal.Listener viewerListSink;

        /// <summary>
        /// Joins the viewers of a multi-viewer (by its pin name) to a data drop: each viewer gets an
        /// output of the drop's thumbnail bar and an entry in the drop's model.
        /// </summary>
        public MultiViewerAdapter() : base(new Port.Definition[] {
            new Port.Definition(Ports.MULTIVIEWER, false, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(MultiViewer)) }),
            new Port.Definition(Ports.DATADROP, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataDrop)) }) }) {
            logger = lornevia.application.core.utilities.Log.getLogger(this);
            multiViewerPortSink = new MultiViewerPortListener(this);
            dataDropPortSink = new DataDropPortListener(this);
            viewerListSink = new ViewerListListener(this);
            // The listeners are registered only after all three sinks exist, because the port
            // callbacks use viewerListSink.
            port(Ports.MULTIVIEWER).addListener(multiViewerPortSink);
            port(Ports.DATADROP).addListener(dataDropPortSink);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public class Ports {
        
            /// <summary>
            /// Pin name of the port whose wire is cast to MultiViewer on connect.
            /// </summary>
            public const string MULTIVIEWER = "#MultiViewer";
        
            /// <summary>
            /// Pin name of the port whose wire is cast to DataDropCore on connect.
            /// </summary>
            public const string DATADROP = "#DataDrop";

            [EditorBrowsable(EditorBrowsableState.Never)]
            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public class MultiViewerPortListener : Portal.Listener {
            
            [EditorBrowsable(EditorBrowsableState.Never)]
            private MultiViewerAdapter adapter;

            /// <summary>
            /// Records the multi-viewer and its pin name, then subscribes to its viewer list so
            /// later viewers are handled. It then replays the viewers already listed, because
            /// without the replay those viewers would never be wired. The name must be stored
            /// before the replay, since each derived viewer pin name starts with it.
            /// </summary>
            public virtual void connected(Pin pin) {
        
                adapter.multiViewer = ((MultiViewer)pin.wire());
                adapter.multiViewerName = pin.name();
                Port port = adapter.multiViewer.port("#ViewerList");
                port.addListener(adapter.viewerListSink);
                java.util.Iterator iterator = port.pins().iterator();
                while (iterator.hasNext()) {
                    Pin vPin = ((Pin)iterator.next());
                    adapter.viewerListSink.connected(vPin);
                }
            }

            /// <summary>
            /// Reverses connected by first stopping listening, then replaying each listed viewer as
            /// disconnected. The fields are cleared only after the loop, because the viewer-list
            /// listener does nothing once the multi-viewer is null, which would leave model entries
            /// and port connections behind.
            /// </summary>
            public virtual void disconnected(Pin pin) {
        
                Port port = adapter.multiViewer.port("#ViewerList");
                port.removeListener(adapter.viewerListSink);
                java.util.Iterator iterator = port.pins().iterator();
                while (iterator.hasNext()) {
                    Pin vPin = ((Pin)iterator.next());
                    adapter.viewerListSink.disconnected(vPin);
                }
                adapter.multiViewer = null;
                adapter.multiViewerName = null;
            }

            public MultiViewerPortListener(MultiViewerAdapter adapter) {
                this.adapter = adapter;
                if (adapter == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(adapter);
                }
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public class DataDropPortListener : Portal.Listener {
            
            [EditorBrowsable(EditorBrowsableState.Never)]
            private MultiViewerAdapter adapter;
        
            [EditorBrowsable(EditorBrowsableState.Never)]
            public DataDropPortListener(MultiViewerAdapter adapter) {
                this.adapter = adapter;
                if (adapter == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(adapter);
                }
            }
        
            /// <summary>
            /// Stores the data drop and, if a multi-viewer is already connected, replays its
            /// current viewers so they are wired now; otherwise the multi-viewer listener does this
            /// when it connects.
            /// </summary>
            public virtual void connected(Pin pin) {
        
                adapter.dataDrop = ((DataDropCore)pin.wire());
                if (adapter.multiViewer != null) {
                    Port port = adapter.multiViewer.port("#ViewerList");
                    java.util.Iterator iterator = port.pins().iterator();
                    while (iterator.hasNext()) {
                        Pin vPin = ((Pin)iterator.next());
                        adapter.viewerListSink.connected(vPin);
                    }
                }
            }
        
            /// <summary>
            /// Unwires every current viewer while the data drop is still set, and only then clears
            /// it; clearing it first would turn each replayed call into a no-op.
            /// </summary>
            public virtual void disconnected(Pin pin) {
        
                if (adapter.multiViewer != null) {
                    Port port = adapter.multiViewer.port("#ViewerList");
                    java.util.Iterator iterator = port.pins().iterator();
                    while (iterator.hasNext()) {
                        Pin vPin = ((Pin)iterator.next());
                        adapter.viewerListSink.disconnected(vPin);
                    }
                }
                adapter.dataDrop = null;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public class ViewerListListener : Portal.Listener {
            
            [EditorBrowsable(EditorBrowsableState.Never)]
            private MultiViewerAdapter adapter;
        
            [EditorBrowsable(EditorBrowsableState.Never)]
            public ViewerListListener(MultiViewerAdapter adapter) {
                this.adapter = adapter;
                if (adapter == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(adapter);
                }
            }
        
            /// <summary>
            /// Does nothing unless both the data drop and the multi-viewer are set; the same viewer
            /// is replayed when the missing one connects. The viewer pin name is the multi-viewer's
            /// pin name followed directly by the viewer's own, with no separator: "MV" and "Left"
            /// give "MVLeft".
            /// </summary>
            public virtual void connected(Pin pin) {
        
                if (adapter.dataDrop != null && adapter.multiViewer != null) {
                    Viewer viewer = ((Viewer)pin.wire());
                    String viewerPin = new java.lang.StringBuffer().append(adapter.multiViewerName).append(pin.name()).ToString();

                    lornevia.application.ui.thumbnailbar.ThumbnailBar thumbnailBar = adapter.dataDrop.thumbnailBar;
                    // A missing thumbnail bar or model ends the call after logging, before either
                    // model or the port is touched.
                    if (thumbnailBar == null) {
                        adapter.logger.error("The Thumbnail Bar instance is not connected to the DataDrop component.");
                        return;
                    }

                    DataSet model = thumbnailBar.getModel();
                    if (model == null) {
                        adapter.logger.error("The Thumbnail Bar's model is not defined.");
                        return;
                    }

                    // The output attribute is created on first use, so the lookup below always has
                    // a list to search.
                    DataAttribute outputAttr = null;
                    if (model.contains(lornevia.application.ui.thumbnailbar.ThumbnailBar.Model.output)) {
                        outputAttr = model.get(lornevia.application.ui.thumbnailbar.ThumbnailBar.Model.output);
                    } else {
                        outputAttr = lornevia.application.ui.thumbnailbar.ThumbnailBar.Infoset.instance.createDataAttribute(lornevia.application.ui.thumbnailbar.ThumbnailBar.Model.output);
                        model.set(outputAttr);
                    }

                    // Adds an Output entry only when none already carries this pin name, so
                    // replaying the same viewer adds no duplicate; an empty list skips the query.
                    if (outputAttr.size() == 0 || outputAttr.select(new java.lang.StringBuffer().append("thumbnailbar:Output[thumbnailbar:outputPin='").append(viewerPin).append("']").ToString()).Length == 0) {
                        DataSet output = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.application.ui.thumbnailbar.ThumbnailBar.Model.Output.Name);
                        output.setAt(lornevia.application.ui.thumbnailbar.ThumbnailBar.Model.Output.outputPin, 0, viewerPin);
                        outputAttr.add(output);
                    }

                    DataAttribute viewerAttr = null;
                    // The same create-if-absent step, now applied to the data drop's own model.
                    model = adapter.dataDrop.getModel();
                    if (model.contains(DataDrop.Model.viewer)) {
                        viewerAttr = model.get(DataDrop.Model.viewer);
                    } else {
                        viewerAttr = DataDrop.Model.Infoset.instance.createDataAttribute(DataDrop.Model.viewer);
                        model.set(viewerAttr);
                    }

                    // Keeps one Viewer entry per pin name; its viewer, output and data pin fields
                    // all hold the same derived name, matching the thumbnail bar's Output entry
                    // above.
                    if (viewerAttr.size() == 0 || viewerAttr.select(new java.lang.StringBuffer().append("datadrop:Viewer[datadrop:viewerPin='").append(viewerPin).append("']").ToString()).Length == 0) {
                        DataSet viewerSet = lornevia.core.ContextBroker.infospace().createDataSet(DataDrop.Model.Viewer.Name);
                        viewerSet.setAt(DataDrop.Model.Viewer.viewerPin, 0, viewerPin);
                        viewerSet.setAt(DataDrop.Model.Viewer.outputPin, 0, viewerPin);
                        viewerSet.setAt(DataDrop.Model.Viewer.dataPin, 0, viewerPin);
                        viewerAttr.add(viewerSet);
                    }

                    // Joins the viewer to the data drop under the derived name; this step runs
                    // even when both model entries already existed.
                    Port port = adapter.dataDrop.port("#ViewerPort");
                    port.connect(viewerPin, viewer);
                }
            }
        
            /// <summary>
            /// Mirrors connected and derives the pin name the same way, so it matches the entries
            /// connected added. A missing thumbnail bar or model logs an error and returns with
            /// nothing removed.
            /// </summary>
            public virtual void disconnected(Pin pin) {

                if (adapter.dataDrop != null && adapter.multiViewer != null) {
                    Viewer viewer = ((Viewer)pin.wire());
                    String viewerPin = new java.lang.StringBuffer().append(adapter.multiViewerName).append(pin.name()).ToString();

                    lornevia.application.ui.thumbnailbar.ThumbnailBar thumbnailBar = adapter.dataDrop.thumbnailBar;
                    if (thumbnailBar == null) {
                        adapter.logger.error("The Thumbnail Bar instance is not connected to the DataDrop component.");
                        return;
                    }

                    DataSet model = thumbnailBar.getModel();
                    if (model == null) {
                        adapter.logger.error("The Thumbnail Bar's model is not defined.");
                        return;
                    }

                    // Removes only the first Output entry whose pin equals the derived name, then
                    // stops; when the attribute is absent, this step is skipped. An entry without
                    // the field is read as an empty string.
                    DataAttribute outputAttr = model.get(lornevia.application.ui.thumbnailbar.ThumbnailBar.Model.output);
                    if (outputAttr != null) {
                        for (int i = 0; i < outputAttr.size(); ++i) {
                            DataSet outputSet = ((DataSet)outputAttr.getAt(i));
                            String outputDataPin = outputSet.getStringAt(lornevia.application.ui.thumbnailbar.ThumbnailBar.Model.Output.outputPin, 0, "");
                            if (outputDataPin.Equals(viewerPin)) {
                                outputAttr.remove(i);
                                break;
                            }
                        }
                    }

                    // The same first-match removal for the data drop's Viewer entries, matched on
                    // their viewer pin field.
                    model = adapter.dataDrop.getModel();
                    DataAttribute viewerAttr = model.get(DataDrop.Model.viewer);
                    if (viewerAttr != null) {
                        for (int i = 0; i < viewerAttr.size(); ++i) {
                            DataSet viewerSet = ((DataSet)viewerAttr.getAt(i));
                            String viewerPinAttr = viewerSet.getStringAt(DataDrop.Model.Viewer.viewerPin, 0, "");
                            if (viewerPinAttr.Equals(viewerPin)) {
                                viewerAttr.remove(i);
                                break;
                            }
                        }
                    }

                    // The viewer is disconnected by its object, not by the derived name used to
                    // connect it.
                    adapter.dataDrop.port("#ViewerPort").disconnect(viewer);
                }
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
}
