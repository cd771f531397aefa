/*
 * Tracks the viewers wired to its viewer port and, for each one, the MPR images shown through that
 * viewer's data port, wrapping each image in a Render3dImageSource whose change events come back
 * to RenderSourceSink. When a source changes, each viewer holding it is decorated if any of its
 * sources has a source image and undecorated otherwise. Undecorating disconnects the viewer's
 * Activator and CrossReference attachments and records their port and pin, so that decorate can
 * reconnect them. The first connection on the input port undecorates every tracked viewer that has
 * no source image yet. The two hashtables keyed by viewer are filled by addViewer and emptied by
 * removeViewer, and the render-source methods expect the viewer to have been added already.
 */
using System;
using System.Collections;
using lornevia.application.imaging.utilities;

namespace lornevia.application.mirror.imaging.utilities {
	
	/// <summary>Render3dImageSource toggles the decoration of its target viewer.
	/// This activator causes an unfinished viewer to lose its decoration upon
	/// its connection to a navigator.
	/// 
	/// </summary>
	/// <seealso cref="lornevia.application.data.utilities.Render3dImageSource">
	/// </seealso>
	/// <seealso cref="lornevia.core.Portal">
	/// </seealso>
	/// <seealso cref="lornevia.core.Actor">
	/// </seealso>
	/// <seealso cref="lornevia.imaging.viewer.Viewer">
	/// </seealso>
	public class MPRActivatorResetter : lornevia.core.Portal, lornevia.core.Actor {
        /// <summary> The model port type
        /// </summary>
        public const System.String MODEL = "#ModelPort";

        /// <summary> The type for the viewer ports
        /// </summary>
        public const System.String VIEWER = "#ViewerPort";

        /// <summary> The type for the input ports
        /// </summary>
        public const System.String INPUT = "#InputPort";

        /// <summary>
        /// Holds the port bookkeeping; every Portal method on this class forwards to it.
        /// </summary>
        private lornevia.core.PortalImpl portal;

        /// <summary>
        /// Qualifier for the model sentry that accepts every candidate data set, whatever its
        /// parent.
        /// </summary>
        public class AcceptAllQualifier : lornevia.data.model.DataDomainSentry.Qualifier
        {
            private MPRActivatorResetter owner;

            public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent) 
            {
                return true;
            }
            public AcceptAllQualifier(MPRActivatorResetter owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Receives the data set wired to the model port through ModelPortSink, and is reset to
        /// null when that wire disconnects.
        /// </summary>
        private readonly lornevia.data.model.DataSentry model;
        
        private lornevia.core.Portal.Listener modelPortSink;
        
        private lornevia.core.Portal.Listener viewerPortSink;
        
        /// <summary>
        /// A single listener shared by all tracked viewers; it is added to each viewer's #DataPort
        /// in addViewer, not to this portal's ports.
        /// </summary>
        private lornevia.core.Portal.Listener viewerDataPortSink;
        
        private lornevia.core.Portal.Listener inputPortSink;
        
        /// <summary>
        /// Maps each Viewer to an ArrayList of Render3dImageSource, with one entry per MPR image
        /// registered for that viewer.
        /// </summary>
        private System.Collections.Hashtable viewerRenderSourceMap;
        
        /// <summary>
        /// Maps each Viewer to a Hashtable from a detached attachment object to a string array
        /// holding the port role and, when the pin had a name, the pin name; undecorate fills it
        /// and decorate empties it.
        /// </summary>
        private System.Collections.Hashtable viewerAttachmentsMap;
        
        public class ModelPortSink: lornevia.core.Portal.Listener
        {
            private MPRActivatorResetter owner;

            public virtual void connected(lornevia.core.Pin pin)
            {
                // Portal.Listener method
                lornevia.data.model.DataSet dataSet = (lornevia.data.model.DataSet) pin.wire();
                // A null wire returns without touching the sentry, so it keeps whatever data set
                // it already had.
                if (dataSet == null)
                    return;
                dataSet.complete(Model.template());
                owner.model.setDataSet(dataSet);
            }
            
            public virtual void disconnected(lornevia.core.Pin pin)
            {
                // Portal.Listener method
                owner.model.setDataSet(null);
            }
            public ModelPortSink(MPRActivatorResetter owner)
            {
                this.owner = owner;
            }
        }

        public class ViewerPortSink : lornevia.core.Portal.Listener
        {
            private MPRActivatorResetter owner;


            public virtual void connected(lornevia.core.Pin pin) 
            {
                // Portal.Listener method
                lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) pin.wire();
                // Starts tracking the viewer, including the views already connected to its data
                // port.
                owner.addViewer(viewer);
            }
            public virtual void disconnected(lornevia.core.Pin pin) 
            {
                // Portal.Listener method
                lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) pin.wire();
                owner.removeViewer(viewer);
            }
            public ViewerPortSink(MPRActivatorResetter owner)
            {
                this.owner = owner;
            }
        }

        public class ViewerDataPortSink: lornevia.core.Portal.Listener 
        {
            private MPRActivatorResetter owner;


            public virtual void connected(lornevia.core.Pin pin)
            {
                // Portal.Listener method
                lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) pin.port().actor;
                lornevia.data.DataView view = (lornevia.data.DataView) pin.wire();
                owner.addRenderSource(viewer, view);
            }
            public virtual void disconnected(lornevia.core.Pin pin) 
            {
                // Portal.Listener method
                lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) pin.port().actor;
                lornevia.data.DataView view = (lornevia.data.DataView) pin.wire();
                owner.removeRenderSource(viewer, view);
            }
            public ViewerDataPortSink(MPRActivatorResetter owner)
            {
                this.owner = owner;
            }
        }

        public class InputPortSink : lornevia.core.Portal.Listener
        {
            private MPRActivatorResetter owner;

            /// <summary>
            /// Only the connection matters here; inputConnected unregisters this sink, so it reacts
            /// a single time.
            /// </summary>
            public virtual void  connected(lornevia.core.Pin pin) {
                // Portal.Listener method
                owner.inputConnected();
            }
            public virtual void disconnected(lornevia.core.Pin pin)
            {
                // Portal.Listener method
            }


            public InputPortSink(MPRActivatorResetter owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Passed to every Render3dImageSource created by addRenderSource, so all of their change
        /// events reach RenderSourceSink.
        /// </summary>
        private readonly lornevia.application.data.utilities.Render3dImageSource.Listener render3DImageSourceSink;

        public class RenderSourceSink: lornevia.application.data.utilities.Render3dImageSource.Listener
        {
            private MPRActivatorResetter owner;

            public virtual void sourceChanged(lornevia.application.data.utilities.Render3dImageSource source)
            {
                // Render3dImageSource.Listener method
                System.Collections.IEnumerator itor = owner.viewerRenderSourceMap.Keys.GetEnumerator();
                while (itor.MoveNext())
                {
                    lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) itor.Current;
                    System.Collections.ArrayList list = (System.Collections.ArrayList) owner.viewerRenderSourceMap[viewer];
                    bool decorate = false;
                    if (list.Contains(source)) 
                    {
                        for (int n = 0; n < list.Count; n++) 
                        {
                            lornevia.application.data.utilities.Render3dImageSource rsource = (lornevia.application.data.utilities.Render3dImageSource) list[n];
                            if(rsource.getSourceImage() != null)
							{
                                decorate = true;
							}
                        }
                        if (decorate)
                            owner.decorate(viewer);
                        else
                            owner.undecorate(viewer);
                    }
                }
            }

            /// <summary>
            /// An update that is not a change of source leaves decoration as it is.
            /// </summary>
            public virtual void sourceUpdated(lornevia.application.data.utilities.Render3dImageSource source)
            {
                // Render3dImageSource.Listener method
            }

            public RenderSourceSink(MPRActivatorResetter owner)
            {
                this.owner = owner;
            }
        }

        /// <summary> Create a new portal
        /// </summary>
        
        public MPRActivatorResetter():base()
		{
            // Defines three ports: the model port takes DataSet wires, the viewer port takes
            // Viewer wires and the input port takes DataSource wires. Only the viewer port gets
            // int.MaxValue as its third argument.
            lornevia.core.Port.Definition[] ports = new lornevia.core.Port.Definition[3];
            ports[0] = new lornevia.core.Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.model.DataSet)) });
            ports[1] = new lornevia.core.Port.Definition(VIEWER, false, int.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.imaging.viewer.Viewer)) });
            ports[2] = new lornevia.core.Port.Definition(INPUT, false, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.DataSource)) });
            portal = new lornevia.core.PortalImpl(this, ports);
            model = new lornevia.data.model.DataDomainSentry(new AcceptAllQualifier(this)); // connecting the sentry
            // The sinks are built before they are registered, and the registrations need the
            // portal to exist first. viewerDataPortSink is not registered here but on each viewer
            // in addViewer.
            modelPortSink = new ModelPortSink(this);
            viewerPortSink = new ViewerPortSink(this);
            viewerDataPortSink = new ViewerDataPortSink(this);
            inputPortSink = new InputPortSink(this);
            render3DImageSourceSink = new RenderSourceSink(this);
            portal.port(VIEWER).addListener(viewerPortSink);
            portal.port(MODEL).addListener(modelPortSink);
            portal.port(INPUT).addListener(inputPortSink);
            viewerRenderSourceMap = new System.Collections.Hashtable(); // handles viewer-source relationship
            viewerAttachmentsMap = new System.Collections.Hashtable(); // handles attachments on viewers
		}

        /// <summary>
        /// This method and the Portal methods after it forward directly to the PortalImpl.
        /// </summary>
        public virtual java.util.Iterator ports()
        {
            // Portal method
            return portal.ports();
        }

        public virtual lornevia.core.Port port(System.String name)
        {
            // Portal method
            return portal.port(name);
        }

        public virtual void addPort(lornevia.core.Port.Definition defn)
        {
            // Portal method
            portal.addPort(defn);
        }

        public virtual bool containsPort(System.String role)
        {
            // Portal method
            return portal.containsPort(role);
        }

        public virtual void clear()
        {
            // Portal method
            portal.clear();
        }

        public virtual void addListener(lornevia.core.Portal.Listener listener)
        {
            // Portal method
            portal.addListener(listener);
        }

        public virtual void removeListener(lornevia.core.Portal.Listener listener)
        {
            // Portal method
            portal.removeListener(listener);
        }

        public virtual lornevia.data.model.DataSet getModel()
        {
            // Portal method
            lornevia.core.Port port = this.port(MODEL);
            // Returns null when nothing is wired to the model port; otherwise it returns the wire
            // of the first pin.
            return port.count() <= 0?null:(lornevia.data.model.DataSet) port.pin(0).wire();
        }

        public virtual void setModel(lornevia.data.model.DataSet model)
        {
            // Portal method
            lornevia.data.model.DataSet prior = getModel();
            // Setting the same reference again does nothing. Otherwise the prior set is
            // disconnected before the new one connects, and passing null only disconnects.
            if (prior == model)
                return ;
            if (prior != null)
                port(MODEL).disconnect(prior);
            if (model != null)
                port(MODEL).connect(model);
        }

        private void addViewer(lornevia.imaging.viewer.Viewer viewer)
        {
            // Adding the same viewer a second time replaces its list and its attachments with
            // empty ones.
            viewerRenderSourceMap[viewer] = new System.Collections.ArrayList();
            viewerAttachmentsMap[viewer] = new System.Collections.Hashtable();
            // The listener catches data connections made later, and the loop registers views that
            // were connected before, since no event would report those.
            viewer.port("#DataPort").addListener(viewerDataPortSink);
            for (int n = 0; n < viewer.port("#DataPort").count(); n++)
            {
                lornevia.data.DataView view = (lornevia.data.DataView) viewer.port("#DataPort").pin(n).wire();
                addRenderSource(viewer, view);
            }
        }

        private void removeViewer(lornevia.imaging.viewer.Viewer viewer)
        {
            // Drops the viewer's render sources and any stored attachments without reconnecting
            // them.
            viewerRenderSourceMap.Remove(viewer);
            viewerAttachmentsMap.Remove(viewer);
            viewer.port("#DataPort").removeListener(viewerDataPortSink);
        }

        private void addRenderSource(lornevia.imaging.viewer.Viewer viewer, lornevia.data.DataView dataView)
        {
            // Views with no elements along dimension 0 are ignored; otherwise only the image at
            // the first point is looked at, and it is tracked only if it is an MPR image. The
            // viewer's list is looked up here, not created, so addViewer must have run for this
            // viewer.
            if (dataView.length(0) > 0)
            {
                lornevia.data.model.DataNode source = dataView.image(new lornevia.data.DataPoint(0));
                if (ImageUtils.isMPRImage(source)) 
                {
                    System.Collections.ArrayList list = (System.Collections.ArrayList) viewerRenderSourceMap[viewer];
                    lornevia.application.data.utilities.Render3dImageSource rsource = new lornevia.application.data.utilities.Render3dImageSource(source, render3DImageSourceSink);
                    list.Add(rsource);
                }
            }
        }

        private void removeRenderSource(lornevia.imaging.viewer.Viewer viewer, lornevia.data.DataView dataView)
        {
            // Mirrors addRenderSource by looking up the same first image, then removes the first
            // wrapper whose render image is that very instance (a reference comparison). One call
            // removes at most one entry.
            if (dataView.length(0) > 0)
            {
                lornevia.data.model.DataNode source = dataView.image(new lornevia.data.DataPoint(0));
                if (ImageUtils.isMPRImage(source)) 
                {
                    System.Collections.ArrayList list = (System.Collections.ArrayList) viewerRenderSourceMap[viewer];
                    for (int n = 0; n < list.Count; n++)
                    {
                        lornevia.application.data.utilities.Render3dImageSource rsource = (lornevia.application.data.utilities.Render3dImageSource) list[n];
                        if ((System.Object) rsource.getRender3dImage() == (System.Object) source)
                        {
                            list.Remove(rsource);
                            break;
                        }
                    }
                }
            }
        }

        private void inputConnected()
        {
            // Unregistering first makes this body run only for the first input connection.
            portal.port(INPUT).removeListener(inputPortSink);
            System.Collections.IEnumerator itor = viewerRenderSourceMap.Keys.GetEnumerator();
            while (itor.MoveNext())
            {
                lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) itor.Current;
                System.Collections.ArrayList list = (System.Collections.ArrayList) viewerRenderSourceMap[viewer];
                // A viewer is undecorated only when none of its sources has a source image;
                // viewers that have one are left as they are.
                bool destroy = false;
                for (int n = 0; n < list.Count; n++) 
                {
                    lornevia.application.data.utilities.Render3dImageSource rsource = (lornevia.application.data.utilities.Render3dImageSource) list[n];
                    if (rsource.getSourceImage() != null)
                        destroy = true;
                }
                if(!destroy)
                {
                    undecorate(viewer);
                }

            }
        }

        private void decorate(lornevia.imaging.viewer.Viewer viewer)
        {
            // Reconnect any disconnected attachments
            System.Collections.Hashtable attachments = (System.Collections.Hashtable) viewerAttachmentsMap[viewer];
            // Entries with two names reconnect through the named pin, and one-name entries
            // reconnect to the port alone. Clearing afterwards stops a later decorate from
            // reconnecting the same objects again.
            System.Collections.IEnumerator itor = attachments.Keys.GetEnumerator();
            while (itor.MoveNext())
            {
                System.Object dataPortOwner = itor.Current;
                System.String[] names = (System.String[]) attachments[dataPortOwner];
                if (names.Length > 1)
                    viewer.port(names[0]).connect(names[1], dataPortOwner);
                else
                    viewer.port(names[0]).connect(dataPortOwner);
            }
            attachments.Clear();
        }

        private void undecorate(lornevia.imaging.viewer.Viewer viewer)
        {
            // Disconnect any attachments for garbage collection, place in Hash table for reconnect
            System.Collections.Hashtable attachments = (System.Collections.Hashtable) viewerAttachmentsMap[viewer];
            // Walks every pin of every port on the viewer and records attachments that are
            // Activators or CrossReferences but not PresentationScopes. The attached objects are
            // the keys, so an object found on several pins keeps only the last port and pin seen.
            java.util.Iterator outer = viewer.ports();
            while (outer.hasNext())
            {
                lornevia.core.Port port = (lornevia.core.Port) outer.next();
                java.util.Iterator inner = port.pins().iterator();
                while (inner.hasNext())
                {
                    lornevia.core.Pin pin = (lornevia.core.Pin) inner.next();
                    System.Object owner = pin.wire();
                    if (!(owner is lornevia.imaging.activator.PresentationScope) && (owner is lornevia.imaging.activator.Activator || owner is lornevia.imaging.viewer.CrossReference))
                    {
                        // Note, need to store port for CrossReference and Activators
                        // as the instances cannot be compared for PortSink case.
                        if (pin.name() != null && !pin.name().Equals("")) // There is a pin (indexed set ports have no pins)
                            attachments[owner] = new System.String[]{port.role(), pin.name()};
                        else
                            attachments[owner] = new System.String[]{port.role()};
                    }
                }
            }
            
            // Disconnect temporarily
            System.Collections.IEnumerator itor = attachments.Keys.GetEnumerator();
            // Disconnecting only after the scan has finished leaves the pin lists walked above
            // untouched during the walk. Only the port role is used here, not the pin name.
            while (itor.MoveNext())
            {
                System.Object dataPortOwner = itor.Current;
                System.String[] names = (System.String[]) attachments[dataPortOwner];
                viewer.port(names[0]).disconnect(dataPortOwner);
            }
        }

        /// <summary>
        /// ModelPortSink passes the result of template() to DataSet.complete when a model data set
        /// connects.
        /// </summary>
        public sealed class Model
        {
            private static readonly lornevia.data.model.DataSet[] _template;

            public static lornevia.data.model.DataSet template()
            {
                return null;
            }

            public Model()
            {
            }
        }
    }
}
