/*
 * Keeps the DataSet wired to the model port and the DataSet of the most recent image currency
 * change, and writes a protocol on demand. The constructor hooks a ModelPortListener onto the
 * MODEL port, so connecting a DataSet calls setModel, which completes it against a shared
 * template, and disconnecting clears it. occurred() records the image DataSet, and save() resolves
 * a DataView pin, an image node and a presentation node from the model before handing them to
 * ProtocolContext.save. save() returns silently as soon as any lookup yields null.
 */
using System;

using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.imaging.volume {

/// <summary>
/// Database update of the current 3D protocol.
/// </summary>
public class ProtocolSaver : PortalImpl, Actor, VolumeCurrencyAttachable {
    
    private DataSet model;
    
    private DataSet currentProtocol;
    
    /// <summary>
    /// A one-element array serves both as the lazily filled holder and as the lock object for
    /// getLrmInstance.
    /// </summary>
    private static readonly LocaleResourceManager[] lrm = new LocaleResourceManager[1];
    
    public const string MODEL = "#ModelPort";
    
    public const string DATAVIEW = "#DataViewPort";
    
    /// <summary>
    /// Passed to the base constructor; save() later looks up pins on DATAVIEW by name and casts
    /// their wires to DataView.
    /// </summary>
    public static readonly Port.Definition[] CONFORMANCE = new Port.Definition[] {
        new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
        new Port.Definition(DATAVIEW, false, int.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }) };
    
    private Portal.Listener modelPortSink;
    
    /// <summary>
    /// Built once when the type loads and shared by every instance as the reference for complete().
    /// </summary>
    private static readonly DataSet _template = ContextBroker.infospace().createDataSet(Config.Element);
    
    /// <summary>
    /// Double-checked lookup: the second null test inside the lock keeps two racing threads from
    /// each binding the manager.
    /// </summary>
    private static LocaleResourceManager getLrmInstance() {
        if (ProtocolSaver.lrm[0] == null) {
            lock (ProtocolSaver.lrm) {
                if (ProtocolSaver.lrm[0] == null) {
                    ProtocolSaver.lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                }
            }
        }
        return ProtocolSaver.lrm[0];
    }
    private static Logger logger() {
        return Logger.getLogger("lornevia.imaging.Protocol3D");
    }
    public ProtocolSaver() : base(ProtocolSaver.CONFORMANCE) {
        this.model = null;
        this.currentProtocol = null;
        // The listener is registered here, so any connection on MODEL made after construction
        // reaches setModel.
        this.modelPortSink = new ModelPortListener(this);
        Port t_3 = this.port(MODEL);
        t_3.addListener(this.modelPortSink);
    }
    public virtual void attached(Pin pin) {
    }
    public virtual void detached(Pin pin) {
    }
    /// <summary>
    /// Receiving events fired by objects like VolumeDataContext and vice versa
    /// such as well handling attach/detach-events between these objects.
    /// </summary>
    /// <param name="sender">
    /// sender may be one of ImageSelectionTable, ClassificationEditor/Tool,
    /// SegmentationPanel, ImageBrowser, ProtocolBrowser, or VolumeDataContext
    /// </param>
    /// <param name="e">identifies the type of currency change and its value</param>
    public virtual void occurred(Object sender, VolumeCurrencyChangeEvent e) {
        {
            int t_4 = 0;
            int t_5 = 0;
            t_5 = e.size();
            // Every change in the event is visited, so with changes [Image A, other, Image B] the
            // later one wins and currentProtocol ends as B.
            while (t_4 < t_5) {
                int i0 = t_4++;
                VolumeCurrencyChange o = e.get(i0);
                CurrencyChange t_6 = o.change();
                if (t_6 == CurrencyChange.Image) {
                    this.currentProtocol = o.getDataSet();
                }
            }
        }
    }
    public virtual DataSet getModel() {
        return this.model;
    }
    /// <summary>
    /// Completes the given model against the template and keeps it as the current model.
    /// </summary>
    public virtual void setModel(DataSet inputModel) {
        ProtocolSaver t_8 = this;
        t_8.model = t_8.complete(inputModel);
    }
    /// <summary>
    /// A null model is passed through so a disconnect clears the field; otherwise the given
    /// instance is completed in place and returned, not copied.
    /// </summary>
    private DataSet complete(DataSet model) {
        if (model == null) {
            return null;
        }
        model.complete(ProtocolSaver._template);
        return model;
    }
    public virtual void save() {
        if (this.model == null) {
            return;
        }
        // Each step depends on the previous one: a nested DataSet supplies the pin name and an int
        // array used as the same DataPoint for both image and presentation lookups.
        DataSet t_6 = this.model.getDataSetAt(1074221088, 0, null);
        if (t_6 == null) {
            return;
        }
        String t_7 = t_6.getStringAt(1074221066, 0, null);
        if (t_7 == null) {
            return;
        }
        int[] t_8 = (int[])t_6.get(1074221067).toArray();
        if (t_8 == null) {
            return;
        }
        Pin t_9 = this.port(DATAVIEW).pin(t_7);
        if (t_9 == null) {
            return;
        }
        DataView t_10 = (DataView)t_9.wire();
        if (t_10 == null) {
            return;
        }
        DataNode t_11 = t_10.image(new DataPoint(t_8));
        if (t_11 == null) {
            return;
        }
        DataNode t_12 = t_10.presentation(new DataPoint(t_8));
        if (t_12 == null) {
            return;
        }
        // Checked only after all model lookups; a missing image currency still aborts the save.
        if (this.currentProtocol == null) {
            return;
        }
        // This string may be null and is passed on unchecked.
        String t_13 = t_6.getStringAt(1074221060, 0, null);
        ProtocolContext.save(t_11, t_12, t_13, this.currentProtocol);
    }
    public class ModelPortListener : Portal.Listener {
        private ProtocolSaver saver;
        /// <summary>
        /// A null wire is ignored, leaving any earlier model in place.
        /// </summary>
        public virtual void connected(Pin pin) {
            DataSet t_0 = (DataSet)pin.wire();
            if (t_0 == null) {
                return;
            }
            this.saver.setModel(t_0);
        }
        public virtual void disconnected(Pin pin) {
            this.saver.setModel(null);
        }
        public ModelPortListener(ProtocolSaver saver) {
            this.saver = saver;
        }
    }
}

}
