/*
 * Turns an overlay dataset's bit-packed bulk data into a bitplane drawn through a geometry, hangs
 * that geometry under a parent presentation state or overlay, and can export the bitplane back
 * into the dataset. The constructor fills the aspect slots for bitplane, geometry and bulk
 * exporter, then registers an attribute listener. Later attribute changes go through
 * AttributeListener into updateAspect, which re-runs only the affected step and flushes the
 * geometry. parentAdded binds the matching graphic layer, links the geometries and calls
 * setContext, which rebuilds bitplane, colour and visibility in a fixed order. Exports go from
 * BulkExporter through export and ExportListener to one Relay per reply, whose RelayWriter writes
 * the result back onto the host.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using lornevia.util;

namespace lornevia.imaging
{
    public class OverlayPlane:ImagingAspect,Probeable,Measurable
    {
        /// <summary>
        /// Tags that MapID is seeded with, so it holds an id/operation pair for each of them from
        /// the start. The first is the tag under which the host keeps the encoded bulk; the second
        /// is the tag whose colour feeds setForegroundColor.
        /// </summary>
        public static int[] m_tags = { 0x60003000, 0x20075041 };

        /// <summary>
        /// Key of the aspect slot that holds a Geometry. parentAdded and parentRemoved use the same
        /// key on a parent to find the parent's geometry.
        /// </summary>
        public int selfGeometry()
        {
            return 0x400D1109;
        }
        /// <summary>
        /// Key of the aspect slot that holds this plane's Bitplane, read back by bitplane().
        /// </summary>
        public int selfBitplane()
        {
            return 0x400D1108;
        }

        private bool m_disposed;
        private bool m_visible;
        private Geometry m_geom;
        private Bitplane m_bp;
        private MapID m_id;
        private glID m_gl;
        private MapGraphicLayerSetting m_glset;
        private ResourceProvider m_rm;

        /// <summary>
        /// Relays for exports still in flight. Each one stays here until its RelayWriter.available
        /// removes it. The list is created lazily by ExportListener.
        /// </summary>
        private java.util.ArrayList relays;
        /// <summary>
        /// Set by RelayWriter once an export has been written back, and cleared when a new export
        /// reply arrives. isBulkReady also requires bulk data to be present.
        /// </summary>
        private bool bulkReady = false;

        private StateChangeListener attributeListener;

        /// <summary>
        /// Incremented per export reply in ExportListener and decremented when that reply's
        /// RelayWriter finishes, so it counts exports not yet written back.
        /// </summary>
        private int nwriters = 0;
        /// <summary>
        /// True when the bitplane comes from a referenced dataset instead of this host's bulk.
        /// setBitdata then skips loading, and sync waits for the reference.
        /// </summary>
        private bool embedded = false;
        /// <summary>
        /// Set by EmbeddedReader when the referenced dataset's bulk mapping is available. It ends
        /// the polling loop in sync.
        /// </summary>
        private bool synced = false;

        public OverlayPlane(DataSet host, ContextAspectFactory factory): base(host, factory)
        {
            OverlayPlane _this = this;
            this.attributeListener = new AttributeListener(this);
            this.m_disposed = false;
            // The map starts with id 0 and Operation.New for each tag, so the first putBitplane
            // and putForeground calls create entries.
            this.m_id = new MapID(this, OverlayPlane.m_tags);
            this.m_gl = new glID(this);
            this.m_glset = new MapGraphicLayerSetting(this);
            this.m_visible = true;
            // The resource manager is resolved by name through the context broker at construction
            // time.
            this.m_rm = (ResourceProvider)ContextBroker.bindToObject("#ResourceManager");
            this.m_geom = Geometry.newInstance(connection());
            // Records this plane in the geometry's association list so it can be found as a
            // probeable for that geometry.
            _this.register(this.m_geom);
            // The embedded path is taken when the host's aspects hold an entry under 0x00081140.
            // That dataset is bound with the same factory, and this plane reuses the Bitplane
            // already in its own slot instead of creating one.
            if (host.contains(host) && host.aspects(host).contains(0x00081140))
            {
                factory.bind((DataSet)host.aspects(host).@get(0x00081140));
                this.m_bp = (Bitplane)this.@get(0x400D1108);
                // Starts the asynchronous read of the referenced dataset. Its completion sets
                // synced, which export waits for.
                _this.initembedded();
            }
            else
            {
                // Without a reference, this plane owns a fresh bitplane and publishes it in its
                // slot so bitplane() and other aspects can reach it.
                this.m_bp = Bitplane.newInstance(connection());
                this.@set(0x400D1108, this.m_bp);
            }
            this.@set(0x400D1109, this.m_geom);
            // Any caller asking this aspect for its bulk mapping under 0x400D1001 gets a
            // BulkExporter, which routes the request into export.
            this.@set(0x400D1001, new BulkExporter(this));
            if ((this.m_geom != null && this.m_bp != null))
            {
                // The bitplane becomes an input of this plane's geometry. dispose removes it
                // again.
                this.m_geom.addInput(this.m_bp);
            }
            // The listener is added after every slot is filled. Attribute events delivered from
            // here on reach updateAspect, which uses m_geom and m_id.
            host.addListener(this.attributeListener);
        }
        /// <summary>
        /// Only the first call does anything. After it, m_geom and m_bp are null, so methods that
        /// draw through the geometry must not run on a disposed plane.
        /// </summary>
        public virtual void dispose()
        {
            if (this.m_disposed)
            {
                return;
            }
            this.m_disposed = true;
            // The bitplane is detached only while both native handles are non-zero, that is while
            // both objects still hold a native resource.
            if ((this.m_geom != null && this.m_geom.handle != 0))
            {
                if (this.m_bp != null && this.m_bp.handle != 0)
                {
                    this.m_geom.removeInput(this.m_bp);
                }
            }
            this.host().removeListener(this.attributeListener);
            this.m_geom = null;
            this.m_bp = null;
        }
        /// <summary>
        /// Reads the bitplane from the aspect slot rather than from m_bp. On the embedded path this
        /// is the instance that was already in the slot.
        /// </summary>
        private Bitplane bitplane()
        {
            return (Bitplane)this.@get(0x400D1108);
        }
        /// <summary>
        /// Returns the host's value under 0x60003000 cast to EncodedBulk. It is null when the host
        /// has no such value, which setBitdata and isBulkReady treat as no data.
        /// </summary>
        private EncodedBulk bulk()
        {
            return (EncodedBulk)this.host().getAt(0x60003000, 0, null);
        }
        private BulkMappingAsync async()
        {
            return (BulkMappingAsync)this.@get(0x400D1001);
        }
        public virtual bool isBulkReady()
        {
            OverlayPlane _this = this;
            return (this.bulkReady && (_this.bulk() != null));
        }
        public virtual void setBulkReady(bool bulkReady)
        {
            this.bulkReady = bulkReady;
        }
        /// <summary>
        /// Only called from the constructor, after the referenced dataset has been bound with the
        /// factory. It asks that dataset's bulk mapping for a read, with EmbeddedReader as the
        /// callback.
        /// </summary>
        private void initembedded()
        {
            this.embedded = true;
            DataSet _ref = (DataSet)this.host().aspects(this.host()).@get(0x00081140);
            BulkMappingAsync sync = (BulkMappingAsync)_ref.aspects(this.factory()).@get(0x400D1001);
            sync.obtain(new EmbeddedReader(this), null);
        }
        /// <summary>
        /// Blocks only for embedded planes. It loops until synced is set or the counter reaches
        /// 10000, adding 10 per wait(10, true) call, which gives at most 1000 calls.
        /// </summary>
        private void sync()
        {
            OverlayPlane _this = this;
            if (!this.embedded)
            {
                return;
            }
            for (int elapsed = 0; elapsed < 10000 && !this.synced; elapsed += 10)
            {
                _this.connection().wait(10, true);
            }
        }
        /// <summary>
        /// Waits for the embedded read first, so an export never starts before the referenced data
        /// is mapped. Only listeners that are BulkMappingAsync.Writer start an export. Anything
        /// else returns after the wait.
        /// </summary>
        private void export(object listener, string syntax)
        {
            OverlayPlane _this = this;
            _this.sync();
            if (listener is BulkMappingAsync.Writer)
            {
                // The bitplane is exported in Map format. Each reply reaches a new ExportListener
                // carrying the requested syntax, which starts a Relay.
                _this.bitplane().export(new ExportListener(this, syntax), listener, Bitplane.Format.Map);
            }
        }
        // Event Handling
        public override void parentAdded(ImagingAspect parent)
        {
            OverlayPlane _this = this;
            // Only parents whose host is a presentation state or another overlay plane are
            // handled. Any other parent, or null, is ignored.
            if (parent == null || !parent.host().name().Equals(Dicom.PresentationState) && !parent.host().name().Equals(Dicom.OverlayPlane))
            {
                return;
            }
            // MARSHAL GRAPHIC LAYER SETTINGS
            this.setGraphicLayer(parent.host());
            // The parent's geometry is found under the same slot key this plane uses for its own
            // geometry, so overlays nest geometry inside geometry.
            Geometry geom = (Geometry)parent.@get(_this.selfGeometry());
            if ((geom != null && this.m_geom != null))
            {
                // This geometry is linked only when it is visible and not already an input, so a
                // repeated parentAdded does not add it twice.
                if (!geom.hasInput(this.m_geom) && this.m_visible)
                {
                    geom.addInput(this.m_geom);
                }
                // The context is rebuilt only when both geometries exist. Visibility is then
                // re-applied in every case.
                this.setContext();
            }
            _this.setVisibility();
        }
        public override void parentRemoved(ImagingAspect parent)
        {
            // Accepts the same parent kinds as parentAdded, so every link made there can be undone
            // here.
            if (parent == null || !parent.host().name().Equals(Dicom.PresentationState) && !parent.host().name().Equals(Dicom.OverlayPlane))
            {
                return;
            }
            Geometry geom = (Geometry)parent.@get(this.selfGeometry());
            if (geom != null && this.m_geom != null && geom.hasInput(this.m_geom))
            {
                geom.removeInput(this.m_geom);
            }
            this.removeGraphicLayer(parent);
        }
        /// <summary>
        /// Clears the graphic-layer binding only when it came from this parent's host. A binding
        /// made by another presentation state is kept. Hosts without 0x00700002 never bind a layer.
        /// </summary>
        public virtual void removeGraphicLayer(ImagingAspect data)
        {
            if (!this.host().contains(0x00700002))
            {
                return;
            }
            if (this.m_gl.getPS() == data.host() && this.m_gl.getGL() != null)
            {
                this.m_gl.setGL(null);
                this.m_gl.setPS(null);
            }
        }
        /// <summary>
        /// The steps run in this order because later ones depend on earlier ones. The foreground
        /// needs the space set first. setVisibility reads the id that putBitplane has just stored
        /// under 0x60003000. The overlay colour and flush come last.
        /// </summary>
        public virtual void setContext()
        {
            OverlayPlane _this = this;
            if (this.m_geom == null)
            {
                return;
            }
            // reset geom
            this.m_geom.putSpaceBitplane(this.m_bp, CoordinateAlias.Image);
            _this.setForegroundColor();
            // The previous operation is used for this putBitplane and Replace is stored for later
            // calls. The first context build therefore creates the geometry entry with New, and
            // every rebuild replaces it.
            Operation op = this.m_id.getOp(0x60003000);
            this.m_id.putOp(0x60003000, Operation.Replace);
            // reset Binary
            this.m_id.putId(0x60003000, this.m_geom.putBitplane(this.m_id.getId(0x60003000), op, this.m_bp));
            // The flag is true only when the host's 0x200750C1 value is exactly "Y". A missing
            // value defaults to "N" and gives false.
            this.m_geom.convertBitplane(1.0D, 2, "Y".Equals(this.host().getStringAt(0x200750C1, 0, "N")));
            _this.setBitdata();
            _this.setVisibility();
            // set DataSetGraphLayer Settings
            if (this.m_glset.containsTag(0x00700062))
            {
                // The colour cached from the bound graphic layer under 0x00700062 is applied after
                // the bitplane rebuild, as an overlay with inherit policy.
                this.m_geom.setOverlay((int)this.m_glset.getValue(0x00700062), Geometry.OverlayPolicy.Inherit);
            }
            this.m_geom.flush();
        }
        /// <summary>
        /// Ignores changes from any dataset other than the host, and hosts whose name is not one of
        /// the three listed. Each handled tag re-runs only the step it affects, then the geometry
        /// is flushed once.
        /// </summary>
        public virtual void updateAspect(DataSet data, int tag)
        {
            if (data != this.host())
            {
                return;
            }
            OverlayPlane _this = this;
            if (data.name().Equals(Dicom.OverlayPlane) || data.name().Equals(Dicom.PresentationState) || data.name().Equals(Dicom.GraphicLayer))
            {
                switch (tag)
                {
                    case 0x00700002:
                        {
                            this.setGraphicLayerId(data, tag);
                            break;
                        }
                    case 0x00700062:
                    case 0x00700066:
                    case 0x00700067:
                        {
                            this.setGraphicLayerDefaults(data, tag);
                            break;
                        }
                    // These tags are accepted but only logged at debug level, with the tag printed
                    // as eight hex digits.
                    case 0x20011051:
                    case 0x60001500:
                    case 0x60000022:
                    case 0x60000040:
                    case 0x60000102:
                    case 0x60000100:
                        {
                            ImagingContext.logger().debug("OverlayPlane " + this + "::UpdateAttribute: tag <" + toHexString(tag, 8) + "> not used");
                            break;
                        }
                    case 0x20075041:
                        {
                            this.setForegroundColor();
                            break;
                        }
                    // Origin, height, width or the bulk itself changed, so the bitmap is reloaded
                    // and visibility re-applied to the current bitplane id.
                    case 0x60000050:
                    case 0x60000010:
                    case 0x60000011:
                    case 0x60003000:
                        {
                            this.setBitdata();
                            _this.setVisibility();
                            break;
                        }
                    // Visibility alone changed. Only the geometry's visible flag for the bitplane
                    // id is updated.
                    case 0x20075040:
                        {
                            _this.setVisibility();
                            break;
                        }
                    case 0x200750C1:
                        {
                            this.m_geom.convertBitplane(1.0D, 2, "Y".Equals(this.host().getStringAt(0x200750C1, 0, "N")));
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
                this.m_geom.flush();
            }
        }
        // Maintain Graphic Layer
        public virtual void setGraphicLayerId(DataSet data, int tag)
        {
            if (!this.host().contains(0x00700002))
            {
                return;
            }
            ImagingAspect[] entities = this.getParents();
            for (int i = 0; i < entities.Length; i++)
            {
                if (entities[i].host().contains(0x00700060))
                {
                    this.setGraphicLayer(entities[i].host());
                    if (this.m_gl.getGL() != null)
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Binds the layer in a presentation state whose name matches this host's 0x00700002 value,
        /// ignoring case; for example "Layer1" matches "LAYER1". Any earlier binding is cleared
        /// first, so when no name matches, the plane ends up with no layer.
        /// </summary>
        public virtual void setGraphicLayer(DataSet data)
        {
            if (!data.name().Equals(Dicom.PresentationState) || !this.host().contains(Dicom.GraphicLayer))
            {
                return;
            }
            // Appending "" turns the value into a string. A missing value gives the empty string.
            string name = (this.host().getAt(0x00700002, 0, "") + "");
            if (this.m_gl.getGL() != null)
            {
                this.m_gl.setGL(null);
                this.m_gl.setPS(null);
            }
            string layer_name;
            DataSet[] layers = ((DataSet[])data.getAt(0x00700060, 0));
            for (int i = 0; i < layers.Length; i++)
            {
                if (layers[i].contains(0x00700002))
                {
                    layer_name = "";
                    layer_name = (layers[i].getAt(0x00700002, 0, layer_name) + "");
                    // if names match
                    if (name.Equals(layer_name, StringComparison.OrdinalIgnoreCase))
                    {
                        this.m_gl.setPS(data);
                        this.m_gl.setGL(layers[i]);
                        if (this.m_gl.getGL() != null)
                        {
                            // The three colour settings are pulled from the newly bound layer
                            // right away, so setForegroundColor and setContext find them in
                            // m_glset.
                            this.setGraphicLayerDefaults(this.m_gl.getGL(), 0x00700062);
                            this.setGraphicLayerDefaults(this.m_gl.getGL(), 0x00700066);
                            this.setGraphicLayerDefaults(this.m_gl.getGL(), 0x00700067);
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Caches one colour for the bound layer. The call does nothing unless data is that very
        /// layer, it contains the tag, and the host has a layer name. A computed value of 0 counts
        /// as unset and is not stored, so an earlier cached value stays.
        /// </summary>
        public virtual void setGraphicLayerDefaults(DataSet data, int tag)
        {
            // Graphic Layer
            if (!data.contains(tag) || !this.host().contains(0x00700002) || this.m_gl.getGL() != data)
            {
                return;
            }
            long rgb = 0L;
            long gs;
            switch (tag)
            {
                case 0x00700062:
                    {
                        // The value under 0x00700062 is read from the layer and also pushed to the
                        // geometry immediately, not only cached.
                        rgb = this.m_gl.getGL().getIntAt(tag, 0, 0);
                        if (this.m_geom != null)
                        {
                            this.m_geom.setOverlay((int)rgb, Geometry.OverlayPolicy.Inherit);
                        }
                        break;
                    }
                case 0x00700066:
                    {
                        // For 0x00700066 and 0x00700067 the values are read from this plane's
                        // host, not from the layer. The layer only has to contain the tag. A
                        // missing component defaults to 65535.
                        if (this.host().contains(tag))
                        {
                            gs = this.host().getIntAt(tag, 0, 65535);
                            // A single grey value is repeated into all three channels, for example
                            // 32768 becomes dicomRGB(32768, 32768, 32768).
                            rgb = ImagingUtility.dicomRGB(gs, gs, gs);
                        }
                        break;
                    }
                case 0x00700067:
                    {
                        if (this.host().contains(tag))
                        {
                            rgb = ImagingUtility.dicomRGB((long)this.host().getIntAt(tag, 0, 65535), (long)this.host().getIntAt(tag, 1, 65535), (long)this.host().getIntAt(tag, 2, 65535));
                        }
                        break;
                    }
            }
            if (rgb != 0L)
            {
                this.m_glset.put(tag, rgb);
            }
        }
        /// <summary>
        /// Picks the colour by precedence. The cached 0x00700067 setting comes first, then
        /// 0x00700066, then the host's own 0x20075041. If none is present, the default string is
        /// used. The result replaces the geometry's foreground entry under the stored id.
        /// </summary>
        public virtual void setForegroundColor()
        {
            string rgb = "#ffffffffffff";
            if (this.m_glset.containsTag(0x00700067))
            {
                rgb = ImagingUtility.dicomRGB(this.m_glset.getValue(0x00700067));
            }
            else if (this.m_glset.containsTag(0x00700066))
            {
                rgb = ImagingUtility.dicomRGB(this.m_glset.getValue(0x00700066));
            }
            else if (this.host().contains(0x20075041))
            {
                rgb = ImagingUtility.dicomRGB(this.host().getIntAt(0x20075041, 0, 0));
            }
            int id = this.m_id.getId(0x20075041);
            Operation op = this.m_id.getOp(0x20075041);
            // The id returned by putForeground is stored with Replace, so after the first call
            // (New) every later call replaces the same entry.
            this.m_id.put(0x20075041, this.m_geom.putForeground(id, op, rgb), Operation.Replace);
        }
        /// <summary>
        /// Formats a number as lowercase hex, left-padded with zeros to len characters; for example
        /// 0x00700002 gives "700002", which is padded to "00700002". Longer strings are returned
        /// unchanged.
        /// </summary>
        private static string toHexString(int number, int len)
        {
            string hString = Convert.ToString(number, 16);
            int hLen = hString.Length;
            if (len <= hLen)
            {
                return hString;
            }
            else
            {
                // Append zeros
                System.Text.StringBuilder prefix = new System.Text.StringBuilder();
                for (int l = 0; l < len - hLen; l++)
                {
                    prefix.Append('0');
                }
                prefix.Append(hString);
                return prefix.ToString();
            }
        }
        /// <summary>
        /// Rebuilds the bitmap from the host's bulk data. Embedded planes are skipped, since their
        /// bitplane is filled from the referenced dataset. Empty bulk, zero length or non-positive
        /// size clears the bitplane instead.
        /// </summary>
        public virtual void setBitdata()
        {
            OverlayPlane _this = this;
            if (this.embedded)
            {
                return;
            }
            EncodedBulk bulk = _this.bulk();
            // The origin values are 1-based and are shifted to 0-based, so (1, 1) becomes (0, 0).
            // A missing origin gives -1. Both are narrowed to short.
            short ulcx = (short)(this.host().getIntAt(0x60000050, 0, 0) - 1), ulcy = (short)(this.host().getIntAt(0x60000050, 1, 0) - 1);
            int height = this.host().getIntAt(0x60000010, 0, 0), width = this.host().getIntAt(0x60000011, 0, 0);
            java.awt.Rectangle image = new java.awt.Rectangle(ulcx, ulcy, width, height);
            if ((bulk == null || width <= 0 || height <= 0))
            {
                this.m_bp.clear();
            }
            else
            {
                LocalMarshal.Reader reader = null;
                int nbytes = 0;
                if (bulk is BulkMapping)
                {
                    if ((nbytes = ((BulkMapping)bulk).getLength()) == 0)
                    {
                        this.m_bp.clear();
                        return;
                    }
                    // A mapped bulk is read in place through its address. That address is released
                    // only after the bitmap has been loaded below.
                    reader = new LocalMarshal.Reader(((BulkMapping)bulk).obtainAddress(), nbytes);
                }
                else if (bulk is BulkStreaming)
                {
                    BulkStream stream = (bulk is BulkStreaming) ? ((BulkStreaming)bulk).getStream() : null;
                    if (stream == null)
                    {
                        this.m_bp.clear();
                        return;
                    }
                    if ((nbytes = stream.getLength()) == 0)
                    {
                        this.m_bp.clear();
                        return;
                    }
                    // A streamed bulk is copied into a fresh native buffer of nbytes before it is
                    // decoded.
                    reader = new LocalMarshal.Reader(nbytes);
                    stream.read(reader.getAddress(), nbytes);
                }
                else
                {
                    // Any EncodedBulk that is neither mapped nor streamed is rejected.
                    throw new java.lang.UnsupportedOperationException();
                }
                // The buffer holds at least one bit per pixel, rounded up to whole bytes. For a 10
                // by 10 plane that is (100 + 7) / 8 = 13 bytes. A 12-byte payload is therefore
                // padded with a zero byte, while a longer payload is kept whole.
                sbyte[] data = new sbyte[Math.Max(nbytes, (width * height + 7) / 8)];
                LocalMarshal.copy(reader.getAddress(), nbytes, 0, data, 0);
                this.m_bp.loadBitmap(image, data);
                if (bulk is BulkMapping)
                {
                    ((BulkMapping)bulk).releaseAddress();
                }
                reader.reset();
            }
        }

        /// <summary>
        /// Any value other than Y or N, in either case, counts as Y, and so does a missing value.
        /// The flag is applied to the geometry entry of the current bitplane id.
        /// </summary>
        private void setVisibility()
        {
            string value = ("" + this.host().getAt(0x20075040, 0, "Y"));
            if (!"Y".Equals(value, StringComparison.OrdinalIgnoreCase) && !"N".Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                value = "Y";
            }
            this.m_visible = ("Y".Equals(value, StringComparison.OrdinalIgnoreCase));
            this.m_geom.setVisible(this.m_id.getId(0x60003000), this.m_visible);
        }
        // Probeable
        private void register(Proxy proxy)
        {
            java.util.ArrayList probeables;
            if (proxy.getAssociation().containsKey("..oereserved.probeable.key"))
            {
                probeables = (java.util.ArrayList)proxy.getAssociation().@get("..oereserved.probeable.key");
                probeables.add(this);
            }
            else
            {
                probeables = new java.util.ArrayList();
                probeables.add(this);
                proxy.getAssociation().put("..oereserved.probeable.key", probeables);
            }
        }
        /// <summary>
        /// Used for probing: it returns the host only when the given id is the geometry id of this
        /// plane's bitplane, and otherwise null. The name is not consulted.
        /// </summary>
        public virtual DataSet match(string name, int id)
        {
            return (id != this.m_id.getId(0x60003000)) ? null : this.host();
        }
        public virtual Geometry getGeometry()
        {
            return this.m_geom;
        }
        public virtual Measure2.Filter getFilter()
        {
            return null;
        }

        #region Nested Type: Type

        /// <summary>
        /// Holds the two flag strings used for visibility, along with the owning plane.
        /// </summary>
        public class Type
        {
            public const string yes = "Y";
            public const string no = "N";
            private OverlayPlane _enclosing_instance;
            #region INNER

            /// <summary>
            /// Calling GetType on a null reference throws NullReferenceException, so construction
            /// fails when no owner is given. The other nested types use the same check.
            /// </summary>
            public Type(OverlayPlane a)
            {
                _enclosing_instance = a;
                if (a == null)
                {
                    a.GetType();
                }
            }

            #endregion
        }

        #endregion

        #region Nested Type: MapGraphicLayerSetting

        /// <summary>
        /// Caches graphic-layer colours as boxed int tag to long value pairs.
        /// setGraphicLayerDefaults fills it; setForegroundColor and setContext read it.
        /// </summary>
        public class MapGraphicLayerSetting:java.util.HashMap
        {
            private OverlayPlane _enclosing_instance;

            #region INNER

            public virtual void put(int tag, long value)
            {
                this.put(new int?(tag), new long?(value));
            }

            #endregion

            #region INNER

            public virtual bool containsTag(int tag)
            {
                return this.containsKey(new int?(tag));
            }

            #endregion

            #region INNER

            /// <summary>
            /// Call only after containsTag returns true, as every caller here does. A missing tag
            /// gives a null long?, and reading Value from it throws.
            /// </summary>
            public virtual long getValue(int tag)
            {
                return  ((long?)this.@get(new int?(tag))).Value;
            }

            #endregion

            #region INNER

            public MapGraphicLayerSetting(OverlayPlane a)
            {
                _enclosing_instance = a;
                if (a == null)
                {
                    a.GetType();
                }
            }

            #endregion
        }

        #endregion

        #region Nested Type: MapID

        /// <summary>
        /// Maps each tag to a two-element array of the geometry entry id and the operation to use
        /// on the next write of that entry. Only tags passed to the constructor are present, so the
        /// getters and partial setters are only valid for those.
        /// </summary>
        public class MapID: java.util.HashMap
        {
            private OverlayPlane _enclosing_instance;

            #region INNER

            /// <summary>
            /// The tag count is used as the initial capacity, and each tag starts as id 0 with
            /// Operation.New.
            /// </summary>
            public MapID(OverlayPlane a, int[] tags): base(tags.Length)
            {
                _enclosing_instance = a;
                if (a == null)
                {
                    a.GetType();
                }
                for (int i = 0; i < tags.Length; i++)
                {
                    this.put(tags[i], 0, Operation.New);
                }
            }

            #endregion

            #region INNER

            public virtual void put(int tag, int id, Operation op)
            {
                int? m_tag = new int?(tag);
                object[] m_val = new object[2];
                m_val[0] = new int?(id);
                m_val[1] = op;
                this.put(m_tag, m_val);
            }

            #endregion

            #region INNER

            /// <summary>
            /// Updates the id inside the existing array and keeps the operation. The tag must
            /// already be present.
            /// </summary>
            public virtual void putId(int tag, int id)
            {
                int? m_tag = new int?(tag);
                object[] _val = (object[])this.@get(m_tag);
                _val[0] = new int?(id);
                this.put(m_tag, _val);
            }

            #endregion

            #region INNER

            /// <summary>
            /// Updates the operation and keeps the id. setContext uses this to switch the bitplane
            /// entry to Replace after its first use.
            /// </summary>
            public virtual void putOp(int tag, Operation op)
            {
                int? m_tag = new int?(tag);
                object[] _val = (object[])this.@get(m_tag);
                _val[1] = op;
                this.put(m_tag, _val);
            }

            #endregion

            #region INNER

            public virtual int getId(int tag)
            {
                int? m_tag = new int?(tag);
                object[] _val = (object[])this.@get(m_tag);
                return ((int?)_val[0]).Value;
            }

            #endregion

            #region INNER

            public virtual Operation getOp(int tag)
            {
                int? m_tag = new int?(tag);
                object[] _val = (object[])this.@get(m_tag);
                return (Operation)_val[1];
            }

            #endregion
        }

        #endregion

        #region Nested Type: glID

        /// <summary>
        /// Holds the presentation state and the graphic layer bound to this plane. Both are set
        /// together and cleared together.
        /// </summary>
        public class glID
        {
            private DataSet ps;
            private DataSet gl;
            private OverlayPlane _enclosing_instance;
            public virtual DataSet getPS()
            {
                return ps;
            }

            public virtual void setPS(DataSet ps)
            {
                this.ps = ps;
            }

            public virtual DataSet getGL()
            {
                return gl;
            }

            public virtual void setGL(DataSet gl)
            {
                this.gl = gl;
            }

            #region INNER

            public glID(OverlayPlane a)
            {
                _enclosing_instance = a;
                if (a == null)
                {
                    a.GetType();
                }
            }

            #endregion
        }

        #endregion

        #region Nested Type: Relay

        /// <summary>
        /// Carries one export reply back into the host. The constructor wraps the exported data in
        /// a temporary image dataset, binds it, and asks for its bulk mapping with a RelayWriter
        /// that finishes the job.
        /// </summary>
        private class Relay
        {
            private readonly Bitplane.ExportReply export;
            private OverlayPlane _enclosing_instance;
            #region INNER

            public Relay(OverlayPlane a, Bitplane.ExportReply export, string syntax)
            {
                _enclosing_instance = a;
                if (a == null)
                {
                    a.GetType();
                }
                this.export = export;
                Infospace space = ContextBroker.infospace();
                DataSet _ref = space.createDataSet(Dicom.Image);
                _ref.setAt(0x00280100, 0, 8);
                _ref.setAt(0x00280101, 0, 8);
                _ref.setAt(0x00280102, 0, 7);
                // The stored value is the height rounded up to whole groups of 8, for example a
                // height of 20 gives (20 + 7) / 8 = 3. The width is stored unchanged.
                _ref.setAt(0x00280010, 0, (export.getHeight() + 7) / 8);
                _ref.setAt(0x00280011, 0, export.getWidth());
                // The exported bytes are offered to the temporary dataset as a stream over the
                // same array.
                _ref.setAt(0x7FE00010, 0, new Streaming(a, new Stream(a, export.getData())));
                a.factory().bind(_ref);
                BulkMappingAsync async = (BulkMappingAsync)_ref.aspects(a.factory()).@get(0x400D1001);
                // The write is requested in the syntax passed to export. The actual copy happens
                // later, in RelayWriter.available.
                async.obtain(new RelayWriter(this, export), syntax);
            }

            #endregion
            #region INNER

            public class RelayWriter:BulkMappingAsync.Writer
            {
                private OverlayPlane.Relay _enclosing_instance;
                public readonly Bitplane.ExportReply export;

                #region INNER

                /// <summary>
                /// Fills the mapping from the exported bytes and rewinds the stream so the same
                /// stream can then be stored on the host. It writes origin, height and width onto
                /// the host. setBitdata subtracts 1 from the origin values when it reads them back.
                /// </summary>
                public virtual void available(BulkMappingAsync source, BulkMapping mapping)
                {
                    Stream Stream = new Stream(_enclosing_instance._enclosing_instance, export.getData());
                    Stream.read(mapping.obtainAddress(), mapping.getLength());
                    Stream.setPosition(0);
                    _enclosing_instance._enclosing_instance.host().setAt(0x60000050, 0, export.getX());
                    _enclosing_instance._enclosing_instance.host().setAt(0x60000050, 1, export.getY());
                    _enclosing_instance._enclosing_instance.host().setAt(0x60000010, 0, export.getHeight());
                    _enclosing_instance._enclosing_instance.host().setAt(0x60000011, 0, export.getWidth());
                    _enclosing_instance._enclosing_instance.host().@set(0x60003000, new Streaming(_enclosing_instance._enclosing_instance, Stream));
                    mapping.releaseAddress();
                    // Completion bookkeeping: the export is marked ready, the outstanding count
                    // drops by one, and this relay leaves the list that kept it referenced.
                    _enclosing_instance._enclosing_instance.bulkReady = true;
                    _enclosing_instance._enclosing_instance.nwriters--;
                    _enclosing_instance._enclosing_instance.relays.remove(_enclosing_instance);
                }

                #endregion
                public RelayWriter(OverlayPlane.Relay a, Bitplane.ExportReply b)
                {
                    _enclosing_instance = a;
                    if (a == null)
                    {
                        a.GetType();
                    }
                    this.export = b;
                }
            }

            #endregion
        }

        #endregion

        #region Nested Type: Streaming

        /// <summary>
        /// Presents a Stream as a BulkStreaming value so it can be stored on the host under the
        /// bulk tag. It has no file name, and its syntax comes from the stream.
        /// </summary>
        public class Streaming:BulkStreaming
        {
            public Stream stream;

            private OverlayPlane _enclosing_instance;
            #region INNER

            public Streaming(OverlayPlane a, Stream stream)
            {
                _enclosing_instance = a;
                if (a == null)
                {
                    a.GetType();
                }
                this.stream = stream;
            }

            #endregion

            #region INNER

            public virtual BulkStream getStream()
            {
                return this.stream;
            }

            #endregion

            #region INNER

            public virtual string getFileName()
            {
                return "";
            }

            #endregion

            #region INNER

            public virtual string getTransferSyntax()
            {
                return stream.getTransferSyntax();
            }

            #endregion
        }

        #endregion

        #region Nested Type: Stream

        /// <summary>
        /// Read-only, seekable stream over an sbyte array. It copies bytes to a native address and
        /// advances position.
        /// </summary>
        public class Stream:BulkStream
        {
            private sbyte[] data;
            private int position;
            private OverlayPlane _enclosing_instance;

            #region INNER

            public Stream(OverlayPlane a, sbyte[] data)
            {
                _enclosing_instance = a;
                if (a == null)
                {
                    a.GetType();
                }
                this.data = data;
                this.position = 0;
            }

            #endregion

            #region INNER

            public virtual bool canRead()
            {
                return true;
            }

            #endregion

            #region INNER

            public virtual bool canWrite()
            {
                return false;
            }

            #endregion

            #region INNER

            public virtual bool canSeek()
            {
                return true;
            }

            #endregion

            #region INNER

            public virtual int getLength()
            {
                return (this.data.Length);
            }

            #endregion

            #region INNER

            public virtual void setLength(int length)
            {
                throw new java.lang.UnsupportedOperationException();
            }
            #endregion

            #region INNER

            public virtual int getPosition()
            {
                return position;
            }

            #endregion

            #region INNER

            public virtual void setPosition(int position)
            {
                this.position = position;
            }

            #endregion

            #region INNER

            /// <summary>
            /// Negative position or count throws. A position past the end returns 0. Otherwise
            /// count is clipped to the remaining bytes: with 10 bytes, position 8 and count 5, it
            /// copies 2, moves position to 10 and returns 2.
            /// </summary>
            public virtual int read(long address, int count)
            {
                if (this.position < 0 || count < 0)
                {
                    throw new java.lang.IllegalArgumentException();
                }
                else if (this.position > this.data.Length)
                {
                    return 0;
                }
                else
                {
                    if ((this.position + count) > this.data.Length)
                    {
                        count = (this.data.Length - this.position);
                    }
                    WriteBuffer output = WriteBuffer.wrap(address, count);
                    for (int j = position; j < position + count; j++)
                    {
                        output.putByte(this.data[j]);
                    }
                    this.position += count;
                    return count;
                }
            }

            #endregion

            #region INNER

            public virtual void write(long address, int count)
            {
                throw new java.lang.UnsupportedOperationException();
            }
            #endregion

            #region INNER

            public virtual string getTransferSyntax()
            {
                return "1.2.840.10008.1.2";
            }

            #endregion

            #region INNER

            /// <summary>
            /// Returns the array the stream reads from, not a copy of it.
            /// </summary>
            public virtual sbyte[] getData()
            {
                return this.data;
            }

            #endregion
        }

        #endregion

        #region Nested Type: AttributeListener

        /// <summary>
        /// Forwards every attribute change to updateAspect with the event's source and the changed
        /// tag. Recurrent events and entries that are not attribute changes are skipped.
        /// </summary>
        public class AttributeListener:StateChangeListener
        {
            private OverlayPlane _enclosing_instance;
            #region INNER

            public virtual void occurred(object sender, StateChangeEvent e)
            {
                if (e.isRecurrent())
                {
                    return;
                }
                DataSet _ref = (DataSet)e.getSource();
                if (_ref != null)
                {
                    for (int i = 0; i < e.size(); i++)
                    {
                        // paint for each change
                        if (!(e.@get(i) is AttributeStateChange))
                        {
                            continue;
                        }
                        else
                        {
                            _enclosing_instance.updateAspect(_ref, ((ContentStateChange)((AttributeStateChange)e.@get(i))).tag());
                        }
                    }
                }
            }
            
            #endregion

            public AttributeListener(OverlayPlane a)
            {
                _enclosing_instance = a;
                if (a == null)
                {
                    a.GetType();
                }
            }
        }

        #endregion

        #region Nested Type: BulkExporter

        /// <summary>
        /// The bulk mapping published in this plane's 0x400D1001 slot. Both obtain overloads go to
        /// export, which starts an export only for writers; a reader that is not also a Writer only
        /// triggers the embedded sync wait.
        /// </summary>
        public class BulkExporter:BulkMappingAsync
        {
            private OverlayPlane _enclosing_instance;
            #region INNER

            public virtual void obtain(BulkMappingAsync.Reader reader, string syntax)
            {
                _enclosing_instance.export(reader, syntax);
            }

            #endregion

            #region INNER

            public virtual void obtain(BulkMappingAsync.Writer writer, string syntax)
            {
                _enclosing_instance.export(writer, syntax);
            }

            #endregion

            #region INNER

            public virtual bool canRead()
            {
                return true;
            }

            #endregion

            #region INNER

            public virtual bool canWrite()
            {
                return true;
            }

            #endregion

            public BulkExporter(OverlayPlane a)
            {
                _enclosing_instance = a;
                if (a == null)
                {
                    a.GetType();
                }
            }
        }

        #endregion
        
        #region Nested Type: EmbeddedReader

        /// <summary>
        /// Callback for the referenced dataset's mapping. Its only effect is to set synced, which
        /// releases the wait in sync.
        /// </summary>
        public class EmbeddedReader:BulkMappingAsync.Reader
        {
            private OverlayPlane _enclosing_instance;
            #region INNER

            public virtual void available(BulkMappingAsync source, BulkMapping mapping)
            {
                _enclosing_instance.synced = true;
            }

            #endregion

            public EmbeddedReader(OverlayPlane a)
            {
                _enclosing_instance = a;
                if (a == null)
                {
                    a.GetType();
                }
            }
        }

        #endregion

        #region Nested Type: ExportListener

        /// <summary>
        /// Receives the bitplane's export replies for one export call and starts a Relay for each.
        /// Each export call creates a new listener with its own mutex, so the lock only orders
        /// replies that belong to that call.
        /// </summary>
        public class ExportListener:Proxy.Listener
        {
            private readonly object mutex;
            private OverlayPlane _enclosing_instance;
            public readonly string syntax;
            #region INNER-LISTENER&EVENT-IMPLEMENTATION

            public virtual void occurred(Proxy.Message m)
            {
                // Clearing the flag before the relay starts means isBulkReady reports false until
                // that relay's writer has stored the new data.
                _enclosing_instance.bulkReady = false;
                Bitplane.ExportReply r;

                // recorded export
                lock(this.mutex)
                {
                    _enclosing_instance.nwriters++;
                    r = (Bitplane.ExportReply)m;
                    if (_enclosing_instance.relays == null)
                    {
                        _enclosing_instance.relays = new java.util.ArrayList();
                    }
                    _enclosing_instance.relays.add(new Relay(_enclosing_instance, r, this.syntax));
                }
            }

            #endregion

            public ExportListener(OverlayPlane a, string b)
            {
                _enclosing_instance = a;
                if (a == null)
                {
                    a.GetType();
                }
                syntax = b;
                mutex = new object();
            }
        }

        #endregion
    }
}
