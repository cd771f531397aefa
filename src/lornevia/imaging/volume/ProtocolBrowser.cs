/*
 * Shows a 3D protocol as a tree and tracks edits to the image the user is working on. A
 * ProtocolPortListener binds the browser to the connected ProtocolContext and shows that
 * protocol's view for the current modality. A CurrencyPortListener keeps the ProtocolApplier that
 * apply and captureImage use. The configuration model, given through setModel and watched by
 * ModelChangeListener, sets the tree's location and size, the modality and the authoring flag.
 * Outside authoring mode, selecting a different image snapshots it with a DataCharger, and a
 * transaction sentry flags any later change, so the user can keep or roll back those edits before
 * leaving that image.
 */
using System;
using System.Windows.Forms;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.imaging.volume
{
    /// <summary> Browser component for browsing 3d protocol.</summary>
    [JavaInterfaces("1;lornevia/imaging/volume/ProtocolContext+ProtocolViewChangeListener;")]
    public class ProtocolBrowser : BaseBrowser, ProtocolContext.ProtocolViewChangeListener
    {
        /// <summary>
        /// Attribute tags read and written below: a property's name, its value, the model's image
        /// reference, and an integer pair that holds either an origin or a width and height.
        /// </summary>
        private const int NAME_TAG = 1074221056;
        private const int VALUE_TAG = 1074221060;
        private const int IMAGE_TAG = 1074221064;
        private const int ORIGIN_TAG = 1074221075;

        /// <summary>
        /// Non-null only while the protocol port is connected; addImage, saveProtocol and
        /// removeImage expect it to be set.
        /// </summary>
        private ProtocolContext protocol;

        /// <summary>
        /// Null unless the currency port has wired in a ProtocolApplier.
        /// </summary>
        private ProtocolApplier applier;

        private Portal.Listener protocolPortSink;

        private Portal.Listener currencyPortSink;

        /// <summary>
        /// Metadata template, loaded once by the static constructor and merged into every model
        /// passed to complete.
        /// </summary>
        private static readonly XDataSet _template;

        /// <summary>
        /// Binds the shared LocaleResourceManager on first use, checking the slot again inside the
        /// lock so that only one caller under contention performs the lookup.
        /// </summary>
        private static LocaleResourceManager getLrmInstance()
        {
            if (lrm[0] == null)
            {
                lock (lrm)
                {
                    if (lrm[0] == null)
                    {
                        lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                    }
                }
            }
            return lrm[0];
        }

        /// <summary>
        /// One-element array that serves as both the holder and the lock object; the reference is
        /// readonly but its slot is filled lazily.
        /// </summary>
        private static readonly LocaleResourceManager[] lrm = {null};

        private const string resourceFileBaseName = "lornevia.imaging.volume.ProtocolBrowserResource";

        public virtual ProtocolContext getProtocolContext()
        {
            return protocol;
        }

        /// <summary>
        /// Ignores parent and style and builds the same browser as the default constructor.
        /// </summary>
        public ProtocolBrowser(object parent, int style) : this()
        {
        }

        /// <summary> Create browser with default settings.</summary>
        public ProtocolBrowser()
        {
            protocolPortSink = new ProtocolPortListener(this);
            currencyPortSink = new CurrencyPortListener(this);
            // The transaction sentry starts without a data set; recordingTransactions later points
            // it at one image at a time.
            sentry = new DataDomainSentry(new TransactionSentryQualifier(this));
            transactionListener = new TransactionListener(this);

            nodes.add("Element");
			nodes.add("Image"); 
            nodes.add("Render3D");
            nodes.add("Volume");
            nodes.add("Classification");

            invisibleNodes.add("Render3D");
            invisibleNodes.add("Volume"); 

            sequences.add("element");
            sequences.add("render3D");
            sequences.add("volume");
            sequences.add("classification");

            // The protocol and the applier arrive only through these ports, so both stay null
            // until the ports connect.
            portal.port(PROTOCOL).addListener(protocolPortSink);
            portal.port(CURRENCY).addListener(currencyPortSink);

            // The model sentry accepts every data set and forwards its change events to
            // onModelChanged through ModelChangeListener.
            model = new DataDomainSentry(new ModelQualifier(this));
            model.addListener(new ModelChangeListener(this));
        }

        /// <summary>
        /// Walks every change in the event and reacts only to attribute changes on the pair tag or
        /// the value tag; the name of the changed property then decides the effect.
        /// </summary>
        private void  onModelChanged(DataSet dataSet, StateChangeEvent changeEvent)
        { 
            for (int i = 0; i < changeEvent.size(); i++)
            {
                StateChange sc = changeEvent.get(i);
                
                if (sc is AttributeStateChange)
                {
                    if (((ContentStateChange) ((AttributeStateChange) sc)).tag() == ORIGIN_TAG)
                    {
                        int x = dataSet.getIntAt(ORIGIN_TAG, 0);
                        int y = dataSet.getIntAt(ORIGIN_TAG, 1);
                        string name = dataSet.getStringAt(NAME_TAG, 0, "");
                        // Names compare case-insensitively; for example a pair (120, 40) on the
                        // origin property moves the tree to 120,40, on the size property it makes
                        // the tree 120 by 40, and under any other name it is ignored.
                        if (StringImpl.equalsIgnoreCase(name, ORIGIN))
                        {
                            setTreeLocation(x, y);
                        }
                        else if(StringImpl.equalsIgnoreCase(name, SIZE))
                        {
                            setTreeSize(x, y);
                        }
                    }
                    else if (((ContentStateChange)((AttributeStateChange)sc)).tag() == VALUE_TAG)
                    {
                        string name = dataSet.getStringAt(NAME_TAG, 0, "");
                        if (StringImpl.equalsIgnoreCase(name, "#modality"))
                        {
                            // Stored even with no protocol, so the port listener can open the
                            // matching view when it connects.
                            strModality = dataSet.getStringAt(VALUE_TAG, 0, null);
                            // Needs protocol to be connected; before the protocol port connects
                            // only the modality is stored and the data source is set on connect.
                            if (protocol != null)
                            {
                                setDataSource(protocol.protocolView(strModality));
                            }
                        }
                        else if (StringImpl.equalsIgnoreCase(name, "#authoring"))
                        {
                            System.String authoringValue = dataSet.getStringAt(VALUE_TAG, 0, null);
                            // Only "Y", in any case, turns authoring on; null, "N" or any other
                            // value turns it off.
                            if (authoringValue != null && StringImpl.equalsIgnoreCase(authoringValue, "Y"))
                            {
                                switchProtocolAuthoringMode(true);
                            }
                            else
                            {
                                switchProtocolAuthoringMode(false);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns early for the same instance, so the same model is not applied twice. Otherwise
        /// it detaches the old model, completes the new one with the template and reads the origin,
        /// size, modality and authoring properties from it. Unlike onModelChanged, modality is only
        /// stored here: a connected protocol keeps its current view.
        /// </summary>
        public override void setModel(DataSet inputModel)
        {
            DataSet currentModel = getModel();
            if (currentModel == inputModel)
                return;
            
            if (currentModel != null)
            {
                // Clearing the sentry first stops change events from the old model from reaching
                // onModelChanged.
                model.setDataSet(null);
            }
            
            if (inputModel != null)
            {
                // The selects below run on the completed model that is now held by the sentry.
                model.setDataSet(complete(inputModel));
                // Takes the first config:Property named '#origin'; its integer pair becomes the
                // tree location.
                DataSet originProp = (DataSet)getModel().select(".//config:Property[config:name='#origin'][1]")[0];
                if (originProp != null)
                {
                    int x = originProp.getIntAt(ORIGIN_TAG, 0);
                    int y = originProp.getIntAt(ORIGIN_TAG, 1);
                    setTreeLocation(x, y);
                }
                
                originProp = (DataSet)getModel().select(".//config:Property[config:name='#size'][1]")[0];
                if (originProp != null)
                {
                    int w = originProp.getIntAt(ORIGIN_TAG, 0);
                    int h = originProp.getIntAt(ORIGIN_TAG, 1);
                    setTreeSize(w, h);
                }

                originProp = (DataSet)getModel().select(".//config:Property[config:name='#modality'][1]")[0];
                if (originProp != null)
                {
                    strModality = originProp.getStringAt(VALUE_TAG, 0, null); 
                }

                // The mode is switched only when the property exists; without it the current mode
                // stays.
                originProp = (DataSet)getModel().select(".//config:Property[config:name='#authoring'][1]")[0];
                if (originProp != null)
                {
                    System.String authoringValue = originProp.getStringAt(VALUE_TAG, 0, null);
                    if (authoringValue != null && StringImpl.equalsIgnoreCase(authoringValue, "Y"))
                    {
                        switchProtocolAuthoringMode(true);
                    }
                    else
                    {
                        switchProtocolAuthoringMode(false);
                    }
                    
                }
            }
        }
        
        [JavaFlags(0x4)]
        public override DataSet complete(DataSet model)
        {
            model.complete(_template);
            return model;
        }
        
        [JavaThrownExceptions("1;java/io/IOException;")]
        static ProtocolBrowser()
        {
            // Reads the whole metadata resource as text and parses it into the template before any
            // instance exists.
            _template = new XDataSet("");
            var r = new System.IO.StreamReader(SupportClass.GetResourceAsStream("/lornevia/imaging/volume/ProtocolBrowserResource.metadata.xml")).ReadToEnd();
                _template.parse(r);
        }

        /// <summary>
        /// Turning authoring off snapshots the parent image of the model's referenced image: push
        /// saves its state and recordingTransactions starts flagging its changes. Turning it on
        /// commits the last snapshot, so edits made outside authoring are kept. previousImage is
        /// not cleared after a commit.
        /// </summary>
        private void switchProtocolAuthoringMode(bool on)
        {
            this.authoring = on;
            if (!this.authoring)
            {
                // if this protocol becomes non-authoring view, save the state of 
                // the image referenced by the 3d protocol
                DataSet image = getModel().getDataSetAt(IMAGE_TAG, 0, null);
                if (image != null)
                {
                    this.previousImage = new DataCharger(getParentImage(image));
                    this.previousImage.push();
                    recordingTransactions(this.previousImage.state);
                }
            }
            else
            {
                // if this mode is 'authoring' then commit the change made to 
                // any image by routing it back to protocol
                if (this.previousImage != null)
                {
                    this.previousImage.commit();
                }
            }
        }

        private DataCharger previousImage = null;
        private bool authoring = false;
        
        [JavaFlags(4)]
        public override void setSelectedNode(DataSet set, DataSet tissue)
        {
            bool changeImage = false;
            if (!this.authoring && set != null)
            {
                // Do not save the state of image and its currency if user is merely moving around the tree 
                // still on the source image. If current model is different image, the previous image has to be
                // saved before refreshing the model - if user choose to so do so.
                if (this.previousImage == null || this.previousImage != null && !set.Equals(this.previousImage.state))
                {
                    if (this.previousImage != null && this.hasTransaction)
                    {
                        DialogResult result = MessageBox.Show("Keep changes made to the protocol?", "", MessageBoxButtons.YesNo);
                        if (result.Equals(DialogResult.No))
                        {
                            // The tree item is looked up before pop, so its branch can be rebuilt
                            // from the restored state.
                            TreeNode pivot = getTreeItem(topNode, previousImage.state);
                            this.previousImage.pop();
                            if (pivot != null)
                            {
                                rebuildTree(pivot, this.previousImage.state);
                            }
                        }
                        else
                        {
                            this.previousImage.commit();
                        }
                    }
                
                    // save the previous state of the image and its currency in the browser
                    this.previousImage = new DataCharger(set);
                    this.previousImage.push();
                    changeImage = true;
                }
            }
            
            
            // Recording starts only after setCurrent, so changes made while switching are not
            // counted as edits to the new image.
            setCurrent(set, tissue);
            
            if (changeImage)
            {
                this.recordingTransactions(this.previousImage.state);
            }
        }
        
        /// <summary>
        /// Re-points the transaction sentry at one image. The listener is removed before the switch
        /// and added again after the flag is reset, so hasTransaction turns true only on the first
        /// later change.
        /// </summary>
        private void  recordingTransactions(DataSet image)
        {
            if (this.sentry != null)
            {
                this.sentry.removeListener(this.transactionListener);
            }
            this.sentry.setDataSet(image);
            this.hasTransaction = false;
            this.sentry.addListener(this.transactionListener);
        }
        
        /// <summary>
        /// Called back by the protocol when a data set in its view changes. If the tree has an item
        /// for that set, the item's branch is rebuilt and expanded; otherwise updateTree searches
        /// the image nodes.
        /// </summary>
        public virtual void  occurred(DataSet set)
        {
            TreeNode pivot = getTreeItem(topNode, set);
            
            if (pivot != null)
            {
                rebuildTree(pivot, set);
                pivot.Expand();
            }
            else
            {
                updateTree(set);
            }
        }
        
        private void  updateTree(DataSet set)
        {
            // Acts only on a Volume change while the tree's top source is a config Element. It
            // scans the top-level children tagged with a dicom Image and rebuilds each image that
            // holds this exact Volume instance, compared by reference. In any other case the tree
            // is left unchanged.
            if (StringImpl.equalsIgnoreCase(set.name(), "volume:Volume") && this.topNodeSource != null && StringImpl.equalsIgnoreCase(this.topNodeSource.name(), "config:Element"))
            {
                TreeNodeCollection children = topNode.Nodes;
                if (children != null && children.Count > 0)
                {
                    System.Collections.IEnumerator iterator = children.GetEnumerator();
                    if (iterator != null)
                    {
                        while (iterator.MoveNext())
                        {
                            TreeNode child = (TreeNode) iterator.Current;

                            DataSet image = (DataSet) child.Tag;
                            if (image != null && StringImpl.equalsIgnoreCase(image.name(), "dicom:Image"))
                            {
                                DataEntity[] volumes = image.select(".//volume:Volume");
                                for (int k = 0; k < volumes.Length; k++)
                                {
                                    if (set == volumes[k])
                                    {
                                        rebuildTree(child, image);
                                        child.Expand();
                                    }
                                }
                            }
                        }
                    }
                }   
            }
        }
        
        public virtual void  saveProtocol()
        {
            // Clearing the flag after saving means the next change of image does not prompt for
            // edits that are already saved.
            protocol.saveProtocol();
            this.hasTransaction = false;
        }
        
        private DataDomainSentry sentry;
        private bool hasTransaction = false;
        private lornevia.data.model.StateChangeListener transactionListener;
        
        /// <summary>
        /// Writes "Y" or "N" into the authoring property and does not switch the mode directly; the
        /// switch comes from onModelChanged when the model reports the value change. Nothing is
        /// written if the property is absent.
        /// </summary>
        public virtual void  setAuthorMode(bool mode)
        {
            System.String value = mode ? "Y" : "N";
            DataSet set = (DataSet) getModel().select(".//config:Property[config:name='#authoring'][1]")[0];
            if (set != null)
            {
                set.set(VALUE_TAG, value);
            }
        }

        /// <summary> Synchronize all image views (for dev test only)</summary>
        public virtual void  apply()
        {
            // Does nothing when no applier is connected.
            if (applier != null)
                applier.apply();
        }
        
        /// <summary> Add new image to protocol.</summary>
        public virtual void  addImage()
        {
            // Creates the image for the stored modality on the connected protocol.
            protocol.createImage(strModality, true);
        }

        /// <summary> Capture image from current view.</summary>
        public virtual void  captureImage()
        {
            if (applier != null && protocol != null)
            {
                // The first two active objects are passed as the captured image's two data nodes,
                // so the array needs at least two entries.
                DataNode[] image = applier.getActiveDataObjects();
                if (image != null)
                {
                    protocol.captureImage(image[0], image[1], strModality);
                }
            }
        }

        /// <summary> Remove image from protocol.</summary>
        public virtual void  removeImage(TreeNode item)
        {
            if (item != null)
            {
                DataEntity image = (DataEntity) item.Tag;
                // Only data nodes whose local name is Image are removed; other tree items are
                // ignored.
                if (image is DataNode && StringImpl.equalsIgnoreCase(image.localName(), "Image"))
                {
                    protocol.removeImage((DataNode) image);
                }
            }
        }
        
        /// <summary> Listener on the protocol port that binds the browser to the connected protocol.</summary>
        [JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(0x20), InnerAttribute]
        public class ProtocolPortListener : Portal.Listener
        {
            private void  InitBlock(ProtocolBrowser enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            private ProtocolBrowser enclosingInstance;
            public ProtocolBrowser Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
                
            }
            
            /// <summary>
            /// Takes the ProtocolContext from the wire and shows its view for the stored modality,
            /// which may still be null. It then registers the browser so that occurred receives
            /// view changes. disconnected undoes these steps in reverse order.
            /// </summary>
            public virtual void  connected(Pin pin)
            {
                Enclosing_Instance.protocol = (ProtocolContext) pin.wire();
                Enclosing_Instance.setDataSource(Enclosing_Instance.protocol.protocolView(Enclosing_Instance.strModality));
                Enclosing_Instance.protocol.addListener(Enclosing_Instance);
            }
            
            public virtual void  disconnected(Pin pin)
            {
                Enclosing_Instance.setDataSource(null);
                Enclosing_Instance.protocol.removeListener(Enclosing_Instance);
                Enclosing_Instance.protocol = null;
            }
            
            public ProtocolPortListener(ProtocolBrowser enclosingInstance)
            {
                this.InitBlock(enclosingInstance);
            }
        }
        
        /// <summary> Listener on the currency port that keeps track of the connected protocol applier.</summary>
        [InnerAttribute, JavaFlags(0x20), JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class CurrencyPortListener : Portal.Listener
        {
            private void  InitBlock(ProtocolBrowser enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            private ProtocolBrowser enclosingInstance;
            public ProtocolBrowser Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
                
            }
            
            public virtual void  connected(Pin pin)
            {
                // The currency pin can carry other objects; only a ProtocolApplier is kept, and
                // disconnecting a non-applier leaves the current applier as it is.
                if (((object)pin.wire()) is ProtocolApplier)
                {
                    Enclosing_Instance.applier = (ProtocolApplier) pin.wire();
                }
            }
            
            public virtual void  disconnected(Pin pin)
            {
                if (((object)pin.wire()) is ProtocolApplier)
                {
                    Enclosing_Instance.applier = null;
                }
            }
            
            public CurrencyPortListener(ProtocolBrowser enclosingInstance)
            {
                this.InitBlock(enclosingInstance);
            }
        }

        [InnerAttribute, JavaFlags(0x20), JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
        public class TransactionSentryQualifier : DataDomainSentry.Qualifier
        {
            private void  InitBlock(ProtocolBrowser enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            private ProtocolBrowser enclosingInstance;
            
            /// <summary>
            /// Accepts every candidate, so no data set is filtered out of the transaction sentry.
            /// </summary>
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
            
            public TransactionSentryQualifier(ProtocolBrowser enclosingInstance)
            {
                this.InitBlock(enclosingInstance);
            }
        }

        [InnerAttribute, JavaFlags(0x20), JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class TransactionListener : lornevia.data.model.StateChangeListener
        {
            private void  InitBlock(ProtocolBrowser enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            private ProtocolBrowser enclosingInstance;
            public ProtocolBrowser Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
                
            }
            
            /// <summary>
            /// Any event marks pending edits; the flag is cleared only by recordingTransactions and
            /// saveProtocol.
            /// </summary>
            public virtual void  occurred(System.Object source, StateChangeEvent changeEvent)
            {
                Enclosing_Instance.hasTransaction = true;
            }
            
            public TransactionListener(ProtocolBrowser enclosingInstance)
            {
                this.InitBlock(enclosingInstance);
            }
        }

        [InnerAttribute, JavaFlags(0x20), JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
        public class ModelQualifier : DataDomainSentry.Qualifier
        {
            private void  InitBlock(ProtocolBrowser enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            private ProtocolBrowser enclosingInstance;
            
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
            
            public ModelQualifier(ProtocolBrowser enclosingInstance)
            {
                this.InitBlock(enclosingInstance);
            }
        }

        [JavaFlags(0x20), JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), InnerAttribute]
        public class ModelChangeListener : lornevia.data.model.StateChangeListener
        {
            private void  InitBlock(ProtocolBrowser enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            private ProtocolBrowser enclosingInstance;
            public ProtocolBrowser Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
                
            }
            
            public virtual void  occurred(System.Object source, StateChangeEvent changeEvent)
            {
                // The source is the model sentry; its origin is the data set that onModelChanged
                // reads property names and values from.
                Enclosing_Instance.onModelChanged(((DataSentry) source).origin(), changeEvent);
            }
            
            public ModelChangeListener(ProtocolBrowser enclosingInstance)
            {
                this.InitBlock(enclosingInstance);
            }
        }
    }
}
