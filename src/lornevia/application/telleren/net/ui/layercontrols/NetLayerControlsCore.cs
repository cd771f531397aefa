/*
 * Manages per-user annotation layers for network-connected viewers: it clears, hides, shows or
 * recolors DICOM graphic annotations whose graphic layer label belongs to a given user. Lock-step
 * reflector views are walked through their annotated images and other views through their content,
 * skipping presentation-state nodes. User entries take their edit and visibility rights from the
 * net context's markup manager. A data-scope port is declared; when a scope connects, each
 * LockStepMpr view wired into its input port gets a change listener, so its graphics are recolored
 * and shown or hidden again whenever the view changes.
 */
using System;
using java.awt;
using java.util;
using lornevia;
using lornevia.core;
using lornevia.application.mirror.data;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.layercontrols;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.embryos.client.imaging;
using lornevia.imaging.viewer;
using lornevia.net.client;
using lornevia.util;
using lornevia.application.telleren.net.imaging.utilities;
namespace lornevia.application.telleren.net.ui.layercontrols
{
    public class NetLayerControlsCore : LayerControlsCore
    {
        /// <summary>
        /// One NetContext is shared by every instance; it supplies markup read and write
        /// permissions and performs the save.
        /// </summary>
        private static readonly NetContext netContext = (NetContext)ContextBroker.bindToObject(NetContext.PATH);
        /// <summary>
        /// Emptied whenever updateCurrentUser runs.
        /// </summary>
        private HashMap userMap;
        /// <summary>
        /// Name of the port declared in the constructor, typed to accept a TransientBulkDataScope.
        /// </summary>
        private static string DATASCOPE = "#DataScopePort";
        /// <summary>
        /// Set when a scope connects to the DATASCOPE port and reset to null when it disconnects;
        /// its "#InputPort" is where the MPR views are found.
        /// </summary>
        private TransientBulkDataScope dataScope;
        /// <summary>
        /// LockStepMpr views that currently carry mprDataViewSink; contains() checks keep each view
        /// in the list once.
        /// </summary>
        private ArrayList mprDataViewList;
        /// <summary>
        /// The three listeners are built once so that the same object passed to addListener can
        /// later be passed to removeListener.
        /// </summary>
        private DataSource.ChangeListener mprDataViewSink;
        private Portal.Listener dataScopeInputPortSink;
        private Portal.Listener dataScopePortSink;
        /// <summary>
        /// The listener objects are created before the port is added and observed, because
        /// connection callbacks use them straight away.
        /// </summary>
        public NetLayerControlsCore(LayerControlsUI ui) : base(ui)
        {
            userMap = new HashMap();
            mprDataViewSink = new MprDataViewListener(this);
            dataScopeInputPortSink = new DataScopeInputPortListener(this);
            dataScopePortSink = new DataScopePortListener(this);
            addPort(new Port.Definition(DATASCOPE, true, 1, new java.lang.Class[] {java.lang.Class.FromType(typeof(TransientBulkDataScope))}));
            port(DATASCOPE).addListener(dataScopePortSink);
            mprDataViewList = new ArrayList();
        }
        /// <summary>
        /// Unless silentMode is set, asks the user to confirm first; on a decline nothing changes.
        /// </summary>
        public override void clearGraphics(bool silentMode)
        {
            string message = @"Are you sure you want to delete all active graphics and text?";
            if (silentMode
                || UiUtils.displayConfirmation(message))
            {
                string layerId = getLayerId(activeLayerName, activeUserName);
                clearGraphics(activeUserName);
                // Records the deletion in the model by writing 1 at index 0 of
                // activeGraphicsDeleted, after the graphics are cleared.
                getModel().setAt(LayerControls.Model.activeGraphicsDeleted, 0, 1);
            }
        }
        /// <summary>
        /// Works on the first data view of the current viewer; a lock-step reflector supplies its
        /// annotated images, any other view its own content.
        /// </summary>
        public override void clearGraphics(string userName)
        {
            DataView dataView = ImageUtils.getFirstDataView(getCurrentViewer());
            if (dataView is LockStepDataViewReflector lockStepDataViewReflector)
            {
                clearGraphics(dataView,
                              (Collection)lockStepDataViewReflector.annotatedImages(),
                              userName);
            }
            else
            {
                clearGraphics(dataView,
                              dataView.content(),
                              userName);
            }
        }
        /// <summary>
        /// Calls NetUtils.clearGraphics on each node's presentation for userName; nodes named as a
        /// DICOM presentation state are skipped.
        /// </summary>
        private void clearGraphics(DataView dataView,
                                   Collection nodes,
                                   string userName)
        {
            Iterator iter = nodes.iterator();
            while (iter.hasNext())
            {
                DataNode node = (DataNode)iter.next();
                if (((DataEntity)node).name().Equals(Dicom.PresentationState))
                {
                    continue;
                }
                NetUtils.clearGraphics(dataView.presentation(node),
                                       userName);
            }
        }
        /// <summary>
        /// For every node except presentation-state nodes, selects the GraphicAnnotation items in
        /// the node's presentation and changes only those whose layer label maps to userName,
        /// compared without case.
        /// </summary>
        private void modifyGraphics(DataView dataView,
                                    Collection nodes,
                                    string userName,
                                    bool visible,
                                    int color)
        {
            Iterator iter = nodes.iterator();
            while (iter.hasNext())
            {
                DataNode node = (DataNode)iter.next();
                if (((DataEntity)node).name().Equals(Dicom.PresentationState))
                {
                    continue;
                }
                DataSet overlayDataSet = dataView.presentation(node);
                DataEntity[] anArray = ((DataEntity)overlayDataSet).select(@".//dicom:GraphicAnnotation");
                // A null selection means the presentation has no annotations, so the node is
                // passed over.
                if (anArray != null)
                {
                    for (int i = 0;
                         i < anArray.Length;
                         i++)
                    {
                        DataSet graphicAnnotation = (DataSet)anArray[i];
                        // An annotation without a graphic layer reads as "", which is then handed
                        // to LayerUtils.getUserInfo.
                        string label = graphicAnnotation.getStringAt(Dicom.graphicLayer, 0, "");
                        if (userName.Equals(LayerUtils.getUserInfo(label), StringComparison.OrdinalIgnoreCase))
                        {
                            // Visibility is stored as the DICOM flag "Y" or "N".
                            graphicAnnotation.setAt(Dicom.graphicAnnotationVisibility, 0, (visible ? "Y" : "N"));
                            // int.MaxValue means "leave colors alone": the three-argument overload
                            // passes it, so modifyGraphics(view, "userA", false) only sets
                            // visibility to "N".
                            if (color != int.MaxValue)
                            {
                                // Line color goes on every Graphic item and foreground color on
                                // every Text item under the matched annotation.
                                foreach (DataSet ds in ((DataEntity)graphicAnnotation).select(@".//dicom:Graphic"))
                                {
                                    ds.setAt(Dicom.graphicLineColor, 0, color);
                                }
                                foreach (DataSet ds in ((DataEntity)graphicAnnotation).select(@".//dicom:Text"))
                                {
                                    ds.setAt(Dicom.textColorForeground, 0, color);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Picks the node collection the same way clearGraphics does, then applies visibility and,
        /// unless color is int.MaxValue, the color.
        /// </summary>
        public virtual void modifyGraphics(DataView dataView,
                                    string userName,
                                    bool visible,
                                    int color)
        {
            if (dataView is LockStepDataViewReflector lockStepDataViewReflector)
            {
                modifyGraphics(dataView,
                               (Collection)lockStepDataViewReflector.annotatedImages(),
                               userName,
                               visible,
                               color);
            }
            else
            {
                modifyGraphics(dataView,
                               dataView.content(),
                               userName,
                               visible,
                               color);
            }
        }
        public override void modifyGraphics(DataView dataView, string userName, bool visible)
        {
            modifyGraphics(dataView, userName, visible, int.MaxValue);
        }
        /// <summary>
        /// Saving is offered whenever a viewer is current, whatever it shows.
        /// </summary>
        public override bool canSavePresentation()
        {
            return (getCurrentViewer() != null);
        }
        /// <summary>
        /// Lock-step reflectors are read through NetUtils.annotatedPresentations; each annotation
        /// with a non-empty graphic layer in a presentation that has a graphic layer sequence is
        /// passed to getUserLayerFromGraphicLayer. A null view or any other view goes to the base
        /// class.
        /// </summary>
        public override void getAllLayersFromGeneratedImages(DataView dataView)
        {
            if ((dataView != null) && (dataView is LockStepDataViewReflector))
            {
                ListIterator iter = NetUtils.annotatedPresentations((LockStepDataViewReflector)dataView).listIterator();
                while (iter.hasNext())
                {
                    DataSet imageNode = (DataSet)iter.next();
                    if (imageNode.contains(Dicom.graphicLayerSequence))
                    {
                        for (int x = 0; x < imageNode.sizeOf(Dicom.graphicLayerSequence); x++)
                        {
                            for (int y = 0; y < imageNode.sizeOf(Dicom.graphicAnnotationSequence); y++)
                            {
                                DataSet graphic = imageNode.getDataSetAt(Dicom.graphicAnnotationSequence, y);
                                // Both checks are needed before reading index 0 of the graphic
                                // layer value.
                                if (graphic.contains(Dicom.graphicLayer) && (graphic.sizeOf(Dicom.graphicLayer) > 0))
                                {
                                    string lbl = graphic.getStringAt(Dicom.graphicLayer, 0);
                                    getUserLayerFromGraphicLayer(graphic, lbl);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                base.getAllLayersFromGeneratedImages(dataView);
            }
        }
        /// <summary>
        /// The new entry is appended to userList, gets currentUser's permissions, and then gets
        /// edit and visible permissions from the markup manager for this name.
        /// </summary>
        public override LayerControlsCore.UserData addUser(string userName)
        {
            UserData newUser = new UserData(this, userName, false);
            userList.add(newUser);
            newUser.setPermissions(currentUser);
            bool active = userName.Equals(activeUserName, StringComparison.OrdinalIgnoreCase);
            bool editEnabled = netContext.getMarkupManager().getWritable(userName);
            newUser.setEditPermission(editEnabled);
            bool visiblePermission = netContext.getMarkupManager().getReadable(userName);
            newUser.setVisiblePermission(visiblePermission);
            // With showViewableLayersByDefault set, a user is visible exactly when readable;
            // otherwise only the active user starts visible. Example: readable, not active,
            // default off gives hidden.
            newUser.setVisible(((showViewableLayersByDefault)
                    ? newUser.getVisiblePermission()
                    : active));
            return newUser;
        }
        /// <summary>
        /// Reconfiguration runs only when a non-null, non-empty current user is set.
        /// </summary>
        public override void updateCurrentUser()
        {
            userMap.clear();
            string cu = getCurrentUser();
            if (cu != null && !cu.Equals(""))
            {
                reconfigure();
            }
        }
        /// <summary>
        /// Saving goes entirely through the net context's saveMarkups, which receives the silent
        /// flag.
        /// </summary>
        public override void savePresentationStates(bool silentMode)
        {
            netContext.saveMarkups(silentMode);
        }
        /// <summary>
        /// Does nothing while the active layer id is "". Otherwise it visits each presentation
        /// along dimension 0 of the view and restyles every annotation with a layer label, using
        /// activeColor for the active user, inactiveColor for others, and the owning user's
        /// visibility.
        /// </summary>
        private void modifyMprGraphics(DataView dataView)
        {
            string currentLayerId = getActiveLayerId();
            if (currentLayerId.Equals(""))
            {
                return;
            }
            for (int j = 0; j < dataView.length(0); j++)
            {
                DataSet imageNode = (DataSet)dataView.presentation(new DataPoint(j));
                for (int k = 0; k < imageNode.sizeOf(Dicom.graphicAnnotationSequence, 0); k++)
                {
                    DataSet graphic = imageNode.getDataSetAt(Dicom.graphicAnnotationSequence, k);
                    string graphicLayerId = graphic.getStringAt(Dicom.graphicLayer, 0, "");
                    if (graphicLayerId.Equals(""))
                    {
                        // Annotations without a layer label have no owner and are left unchanged.
                        continue;
                    }
                    string userName = getUserInfo(graphicLayerId);
                    string layerName = getLayerName(graphicLayerId);
                    UserData ud = getUserData(userName);
                    // An owner not yet listed is registered through addUser, so its visibility
                    // follows the defaults applied there.
                    if (ud == null)
                    {
                        ud = addUser(userName);
                    }
                    bool active = userName.Equals(activeUserName, StringComparison.OrdinalIgnoreCase);
                    int color = ((!active) ? inactiveColor : activeColor);
                    bool visible = ud.getVisible();
                    modifyGraphics(graphic, visible, color);
                }
            }
        }
        /// <summary>
        /// Restyles the MPR graphics of whichever view raised the change; the sender is cast to
        /// DataView.
        /// </summary>
        private class MprDataViewListener : DataSource.ChangeListener
        {
            public MprDataViewListener(NetLayerControlsCore paramNetLayerControlsCore)
            {
                owner = paramNetLayerControlsCore;
            }
            public virtual void occurred(DataSource sender, DataSource.ChangeEvent e)
            {
                DataView dv = (DataView)sender;
                owner.modifyMprGraphics(dv);
            }
            private NetLayerControlsCore owner;
        }
        
        /// <summary>
        /// Tracks views wired in and out of the scope's "#InputPort" after the scope is connected;
        /// only LockStepMpr views are subscribed, listed and restyled, and a disconnect undoes both
        /// the subscription and the list entry.
        /// </summary>
        private class DataScopeInputPortListener : Portal.Listener
        {
            public DataScopeInputPortListener(NetLayerControlsCore paramNetLayerControlsCore)
            {
                owner = paramNetLayerControlsCore;
            }
            public virtual void connected(Pin pin)
            {
                DataView lockStepDataView = (DataView)pin.wire();
                if (lockStepDataView is LockStepMpr)
                {
                    lockStepDataView.addListener(owner.mprDataViewSink);
                    if (!owner.mprDataViewList.contains(lockStepDataView))
                    {
                        owner.mprDataViewList.add(lockStepDataView);
                    }
                    owner.modifyMprGraphics(lockStepDataView);
                }
            }
            public virtual void disconnected(Pin pin)
            {
                DataView lockStepDataView = (DataView)pin.wire();
                if (lockStepDataView is LockStepMpr)
                {
                    lockStepDataView.removeListener(owner.mprDataViewSink);
                    owner.mprDataViewList.remove(lockStepDataView);
                }
            }
            private NetLayerControlsCore owner;
        }
        
        /// <summary>
        /// On connect, stores the scope, watches its "#InputPort", and also handles the views
        /// already wired there, so those present before the scope arrived are subscribed and
        /// restyled too.
        /// </summary>
        private class DataScopePortListener : Portal.Listener
        {
            public DataScopePortListener(NetLayerControlsCore paramNetLayerControlsCore)
            {
                owner = paramNetLayerControlsCore;
            }
            public virtual void connected(Pin pin)
            {
                owner.dataScope = (TransientBulkDataScope)pin.wire();
                owner.dataScope.port("#InputPort").addListener(owner.dataScopeInputPortSink);
                for (int k = 0; k < owner.dataScope.port("#InputPort").count(); k++)
                {
                    DataView lockStepDataView = (DataView)owner.dataScope.port("#InputPort").pin(k).wire();
                    if (lockStepDataView is LockStepMpr)
                    {
                        lockStepDataView.addListener(owner.mprDataViewSink);
                        if (!owner.mprDataViewList.contains(lockStepDataView))
                        {
                            owner.mprDataViewList.add(lockStepDataView);
                        }
                        owner.modifyMprGraphics(lockStepDataView);
                    }
                }
            }
            /// <summary>
            /// Reverses the connect step: stops watching "#InputPort", unsubscribes and unlists
            /// every LockStepMpr view still wired, then drops the scope; with no stored scope,
            /// nothing happens.
            /// </summary>
            public virtual void disconnected(Pin pin)
            {
                if (owner.dataScope != null)
                {
                    owner.dataScope.port("#InputPort").removeListener(owner.dataScopeInputPortSink);
                    for (int i = 0; i < owner.dataScope.port("#InputPort").count(); i++)
                    {
                        DataView lockStepDataView = (DataView)owner.dataScope.port("#InputPort").pin(i).wire();
                        if (lockStepDataView is LockStepMpr)
                        {
                            lockStepDataView.removeListener(owner.mprDataViewSink);
                            owner.mprDataViewList.remove(lockStepDataView);
                        }
                    }
                    owner.dataScope = null;
                }
            }
            private NetLayerControlsCore owner;
        }
    }
}
