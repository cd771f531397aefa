namespace lornevia.toolkit.imaging
{
    using java.awt;
public sealed partial class PerspectiveProjector : lornevia.toolkit.Proxy, lornevia.toolkit.imaging.Topology.RasterExporter
{
        /// <summary>
        /// Initial width and height; the constructor builds a 256 by 256 Dimension from it.
        /// </summary>
        private const int DEFAULT_SIZE = 256;
        /// <summary>
        /// Initial quality stored by the constructor body, which only assigns it locally;
        /// setQuality is what packs and sends a quality value.
        /// </summary>
        private const double DEFAULT_QUALITY = 0.5d;
        /// <summary>
        /// The far plane a new Frustum gets, the same 3000 that the volume renderer falls back to.
        /// </summary>
        private const double DEFAULT_FAR = 3000.0d;
        /// <summary>
        /// Held frustum. setFrustum copies into this instance rather than replacing it, and
        /// getFrustum hands out this same object, so changes made through the returned object stay
        /// local until setFrustum is called again.
        /// </summary>
        private Frustum frustum;
        /// <summary>
        /// Last value passed to setDeltaPriority; starts at 0.
        /// </summary>
        private int deltaPriority;
        /// <summary>
        /// Volume inputs, read by position through getKeyAt in getVolume and counted by
        /// getVolumeCount.
        /// </summary>
        private LinkMap volInputs;

        /*package*/ public Topology.RasterExporter scene;
        /// <summary>
        /// Constraint input, swapped only through setInput in setConstrainer; null until set.
        /// </summary>
        private Topology.ConstraintExporter bounds;
        /// <summary>
        /// Transform input, swapped only through setInput in setTransformer3D; null until set.
        /// </summary>
        private Topology.Transform3Exporter xform;
        /// <summary>
        /// Directional lights, kept apart from the single ambient light held in ambient.
        /// </summary>
        private LinkMap lightInputs;
        /// <summary>
        /// Ambient light; setAmbient sends ADD_LIGHT only when this ends up non-null.
        /// </summary>
        private Topology.LightExporter ambient;

        /*package*/ public java.awt.Dimension sz;
        /*package*/ public double zoom;
      
        /*package*/ public bool atomic;
        /*package*/ public int background;
        /// <summary>
        /// Consulted by constructReply to choose which CoordinateReply subclass decodes a
        /// coordinate reply; starts as Monochrome.
        /// </summary>
        private lornevia.toolkit.imaging.PerspectiveProjector.ColorMode colorMode;
        /*package*/ public double quality;
   
        /// <summary>
        /// Event type codes: constructEvent matches incoming types against them and the listener
        /// methods register under the same values, so both uses must stay in step.
        /// </summary>
        private const int PRE_PPROJCOMPUTE = 700306;
        private const int PRE_PPROJPIXCHANGE = 700307;
   
        /// <summary>
        /// Simply calls the constructor, which takes the broader Connection type.
        /// </summary>
        public static PerspectiveProjector newInstance(ImagingConnection connection)
        {
            return new PerspectiveProjector(connection);
        }

        /*package*/public PerspectiveProjector(Connection connection)
            : base(connection, 700)
            {
            // The constructor body sets local defaults only; none of them is packed or sent here,
            // so each reaches the server only through its setter.
            deltaPriority = 0;

            volInputs = new LinkMap(this, 18);

            bounds = null;
            xform = null;

            lightInputs = new LinkMap(this, 6);
            ambient = null;

            sz = new Dimension(DEFAULT_SIZE, DEFAULT_SIZE);
            zoom = 1.0d;
          
            atomic = false;
            background = 0;

            frustum = new Frustum();
            colorMode = ColorMode.Monochrome;
            quality = DEFAULT_QUALITY;
        }


        /// <summary>
        /// Maps an incoming event type to its decoder: PRE_PPROJCOMPUTE yields a ComputeEvent,
        /// PRE_PPROJPIXCHANGE a PixelFormatEvent, and any other type null. Both decoders read their
        /// fixed fields from message in order.
        /// </summary>
        public override Event constructEvent(int type, ReadBuffer message)
        {
            PerspectiveProjector.Event ret;

            switch (type)
            {
                case PRE_PPROJCOMPUTE:
                    {
                        ret = new ComputeEvent(this, message);
                        break;
                    }
                case PRE_PPROJPIXCHANGE:
                    {
                        ret = new PixelFormatEvent(this, message);
                        break;
                    }
                default:
                    {
                        ret = null;
                        break;
                    }

            }
            return ret;
        }

        /// <summary>
        /// Only REPLY_COORD is decoded. The subclass is chosen from colorMode at the moment the
        /// reply is decoded, not when the query was sent, so a setColorMode call between
        /// coordinateQuery and the reply changes which accessors the reply offers. A colorMode
        /// other than the two known values, or any other reply type, gives null.
        /// </summary>
        public override Reply constructReply(int type, ReadBuffer message)
        {
            PerspectiveProjector.Reply ret;
            if (type != PerspectiveProjector.ToClient.REPLY_COORD.value)
            {
                ret = null;
            }
            else
            {
                if (this.colorMode == ColorMode.Monochrome)
                {
                    ret = new MonochromeCoordinateReply(this, message);
                }
                else
                {
                    if (this.colorMode == ColorMode.Color)
                    {
                        ret = new ColorCoordinateReply(this, message);
                    }
                    else
                    {
                        ret = null;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Stores the value, sends it under DELTA_PRIORITY and returns the argument unchanged; the
        /// parameter shadows the field, so the final return reads the parameter.
        /// </summary>
        public int setDeltaPriority(int deltaPriority)
        {
            this.deltaPriority = deltaPriority;

            Specific it = new PerspectiveProjector.Specific(this, PerspectiveProjector.ToServer.DELTA_PRIORITY.value);
            it.pack(this.deltaPriority);
            it.send();

            return deltaPriority;
        }

        public int getDeltaPriority()
        {
            int ret = this.deltaPriority;

            return ret;
        }

        /// <summary>
        /// Null is rejected with NullPointerException here, whereas removeVolume ignores null and
        /// containsVolume reports false for it.
        /// </summary>
        public void addVolume(Topology.VolumeExporter vol)
        {
            if (vol == null)
            {
                throw new java.lang.NullPointerException();
            }

            this.volInputs.put(vol);

        }

      
        /// <summary>
        /// Null is ignored rather than rejected.
        /// </summary>
        public void removeVolume(Topology.VolumeExporter vol)
        {
            if (vol != null)
            {
                this.volInputs.remove(vol);
            }
        }

        public void clearVolume()
        {
            this.volInputs.clear();
        }

        public bool containsVolume(Topology.VolumeExporter source)
        {
            bool ret;
            if (source == null)
            {
                ret = false;
            }
            else
            {
                ret = this.volInputs.containsKey(source);
            }

            return ret;
        }

        public int getVolumeCount()
        {
            int ret = this.volInputs.size();

            return ret;
        }

        /// <summary>
        /// Returns null instead of throwing for an index outside 0 to size minus 1; with three
        /// volumes, index 3 or -1 both give null.
        /// </summary>
        public Topology.VolumeExporter getVolume(int index)
        {
            Topology.VolumeExporter ret;

            if (this.volInputs.size() == 0
                || index < 0
                || index >= this.volInputs.size())
            {
                ret = null;
            }
            else
            {
                ret = (Topology.VolumeExporter)this.volInputs.getKeyAt(index);
            }
            return ret;
        }
        /// <summary>
        /// Swaps the scene input through setInput, passing the old proxy, the new one and 1, and
        /// keeps whatever setInput returns as the current scene.
        /// </summary>
        private void setScene(Topology.RasterExporter raster)
        {
            this.scene = (Topology.RasterExporter)this.setInput((Proxy)this.scene, (Proxy)raster, 1);

        }
        public Topology.RasterExporter getScene()
        {
            Topology.RasterExporter ret = this.scene;

            return ret;
        }
        /// <summary>
        /// Same pattern as setScene with 16 as the third argument; null is passed on to setInput
        /// like any other value.
        /// </summary>
        public void setConstrainer(Topology.ConstraintExporter lim3)
        {
            this.bounds = (Topology.ConstraintExporter)this.setInput((Proxy)this.bounds, (Proxy)lim3, 16);
        }
        public Topology.ConstraintExporter getConstrainer()
        {
            return this.bounds;
        }
        /// <summary>
        /// Same pattern as setScene with 5 as the third argument.
        /// </summary>
        public void setTransformer3D(Topology.Transform3Exporter tx3)
        {
            this.xform = (Topology.Transform3Exporter)this.setInput((Proxy)this.xform, (Proxy)tx3, 5);
        }
        public Topology.Transform3Exporter getTransformer3D()
        {
            return this.xform;
        }

        /// <summary>
        /// Null is rejected with NullPointerException, while removeLight ignores null and
        /// containsLight reports false for it.
        /// </summary>
        public void addLight(Topology.LightExporter directionalLight)
        {
            if (directionalLight == null)
            {
                throw new java.lang.NullPointerException();
            }
            this.lightInputs.put(directionalLight);
        }
        public void removeLight(Topology.LightExporter directionalLight)
        {
            if (directionalLight != null)
            {
                this.lightInputs.remove(directionalLight);
            }

        }

        public void clearLight()
        {
            this.lightInputs.clear();
        }

        public bool containsLight(Topology.LightExporter source)
        {
            bool ret;
            if (source == null)
            {
                ret = false;
            }
            else
            {
                ret = this.lightInputs.containsKey(source);
            }

            return ret;
        }
        public int getLightCount()
        {
            int ret = this.lightInputs.size();

            return ret;
        }

        /// <summary>
        /// Returns null instead of throwing for an index outside 0 to size minus 1.
        /// </summary>
        public Topology.LightExporter getLight(int index)
        {
            Topology.LightExporter ret;

            if (this.lightInputs.size() == 0 || index < 0 || index >= this.lightInputs.size())
            {
                ret = null;
            }
            else
            {
                ret = (Topology.LightExporter)this.lightInputs.getKeyAt(index);
            }

            return ret;
        }
        public Topology.LightExporter getAmbient()
        {
            Topology.LightExporter ret = this.ambient;

            return ret;
        }
        /// <summary>
        /// Returns early when value is the same reference as the current ambient, so repeating a
        /// call sends nothing. Otherwise setInput swaps the input with 6 as its third argument, and
        /// if the result is non-null an ADD_LIGHT message carries the handle of value; setting null
        /// sends no ADD_LIGHT.
        /// </summary>
        public void setAmbient(Topology.LightExporter value)
        {
            if (ambient == value)
            {
                return;
            }
            this.ambient = (Topology.LightExporter)this.setInput((Proxy)this.ambient, (Proxy)value, 6);
            if (this.ambient != null)
            {
                Specific it = new PerspectiveProjector.Specific(this, PerspectiveProjector.ToServer.ADD_LIGHT.value);
                it.pack(((Proxy)value).handle);
                it.send();
            }

        }

        /// <summary>
        /// Keeps the caller's Dimension object itself, so later changes to it alter what getSize
        /// returns without being sent; width is packed before height.
        /// </summary>
        public java.awt.Dimension setSize(java.awt.Dimension sz)
        {
            this.sz = sz;

            Specific it = new PerspectiveProjector.Specific(this, PerspectiveProjector.ToServer.SET_SIZE.value);
            it.pack(this.sz.width);
            it.pack(this.sz.height);
            it.send();

            return this.sz;
        }

        public java.awt.Dimension getSize()
        {
            java.awt.Dimension ret = this.sz;

            return ret;
        }

        /// <summary>
        /// Stores the zoom, sends it under SET_ZOOM as a double and returns the stored value.
        /// </summary>
        public double setZoom(double zm)
        {
            this.zoom = zm;

            Specific it = new PerspectiveProjector.Specific(this, PerspectiveProjector.ToServer.SET_ZOOM.value);
            it.pack(this.zoom);
            it.send();

            return this.zoom;
        }

        public double getZoom()
        {
            double ret = this.zoom;

            return ret;
        }
      

        /// <summary>
        /// Stores the flag, sends it under SET_ATOMIC packed as a bool and returns it.
        /// </summary>
        public bool setAtomic(bool atom)
        {
            this.atomic = atom;

            Specific it = new PerspectiveProjector.Specific(this, PerspectiveProjector.ToServer.SET_ATOMIC.value);
            it.pack(this.atomic);
            it.send();

            return this.atomic;
        }

        public bool getAtomic()
        {
            bool ret = this.atomic;

            return ret;
        }

        /// <summary>
        /// Stores the value, sends it under SET_BACKGROUND as an int and returns it; the parameter
        /// shadows the field but both hold the same value by then.
        /// </summary>
        public int setBackground(int background)
        {
            this.background = background;

            Specific it = new PerspectiveProjector.Specific(this, PerspectiveProjector.ToServer.SET_BACKGROUND.value);
            it.pack(this.background);
            it.send();

            return this.background;
        }

        public int getBackground()
        {
            int ret = this.background;

            return ret;
        }
        /// <summary>
        /// Sends nothing when src is null or not among the volume inputs, since containsVolume is
        /// false in both cases, and the call then returns with no error. The message carries the
        /// mode's value, the volume's handle and order, in that order.
        /// </summary>
        public void setRender(RenderMode mode, Topology.VolumeExporter src, int order)
        {
            // sanity
            if (!containsVolume(src))
            {
                return;
            }

            Specific it = new PerspectiveProjector.Specific(this, PerspectiveProjector.ToServer.SET_RENDER.value);
            it.pack(mode.value);
            it.pack(((Proxy)src).handle);
            it.pack(order);
            it.send();
        }

        /// <summary>
        /// Copies value into the held frustum, then packs it through Specific.pack(Frustum), which
        /// delegates to Frustum.pack, and sends the Specific that call returns.
        /// </summary>
        public void setFrustum(Frustum value)
        {
            this.frustum.copy(value);

            Specific it = new PerspectiveProjector.Specific(this, PerspectiveProjector.ToServer.SET_FRUSTUM.value).pack(this.frustum);
            it.send();
           
        }

        public Frustum getFrustum()
        {
            Frustum ret = this.frustum;

            return ret;
        }
       
       
        /// <summary>
        /// The local mode is set before sending, and it is this local value that constructReply
        /// consults for later coordinate replies.
        /// </summary>
        public void setColorMode(ColorMode mode)
        {
            this.colorMode = mode;
            
            Specific it = new PerspectiveProjector.Specific(this, PerspectiveProjector.ToServer.SET_COLOR.value);
            it.pack(colorMode.value);
            it.send();
        }

        public ColorMode getColorMode()
        {
            ColorMode ret = this.colorMode;

            return ret;
        }

       
        /// <summary>
        /// Stores the quality, sends it under SET_QUALITY as a double; the initial 0.5 is only
        /// local until this is called.
        /// </summary>
        public void setQuality(double val)
        {
            this.quality = val;

            Specific it = new PerspectiveProjector.Specific(this, PerspectiveProjector.ToServer.SET_QUALITY.value);
            it.pack(this.quality);
            it.send();
        }

        public double getQuality()
        {
            double ret = this.quality;

            return ret;
        }
       
        /// <summary>
        /// Packs a 0, then the byte count from options.totalBytes(), then the options themselves,
        /// under SET_OPTIONS. Nothing from options is kept in a field.
        /// </summary>
        public void setOptions(RenderOptions options)
        {
            Specific it = new PerspectiveProjector.Specific(this, PerspectiveProjector.ToServer.SET_OPTIONS.value);

            int totalBytes = options.totalBytes();
            int pointer = 0;
            it.pack(pointer);
            it.pack(totalBytes);
            it.pack(options);
            it.send();
        }

        /// <summary>
        /// Sends QUERY_COORD with the value addListener returns for listener and token, then a
        /// literal 1, then point. The method returns nothing; listener and token are handed only to
        /// addListener.
        /// </summary>
        public void coordinateQuery(lornevia.toolkit.utility.Coordinate point, Listener listener, object token)
        {
            Specific it = new PerspectiveProjector.Specific(this, PerspectiveProjector.ToServer.QUERY_COORD.value);
            it.pack(addListener(listener, token));
            it.pack(1);
            it.pack(point);
            it.send();
        }
 
        /// <summary>
        /// Compute listeners are keyed by PRE_PPROJCOMPUTE, the same code constructEvent turns into
        /// a ComputeEvent.
        /// </summary>
        public void addComputeListener(Listener listener)
        {
            addEventListener(PRE_PPROJCOMPUTE, listener);
        }

        public void removeComputeListener(Listener listener)
        {
            removeEventListener(PRE_PPROJCOMPUTE, listener);
        }

        /// <summary>
        /// Pixel-format listeners are keyed by PRE_PPROJPIXCHANGE, the code constructEvent turns
        /// into a PixelFormatEvent.
        /// </summary>
        public void addPixelFormatListener(Listener listener)
        {
            addEventListener(PRE_PPROJPIXCHANGE, listener);
        }

        public void removePixelFormatListener(Listener listener)
        {
            removeEventListener(PRE_PPROJPIXCHANGE, listener);
        }

        /// <summary>
        /// Maps major code 700401 to BadParameterWarning and 700402 to InternalError, and passes
        /// every other major, with minor, to the base Proxy handling; minor is used only in that
        /// base call.
        /// </summary>
        public override Error constructError(int major, int minor, ReadBuffer message)
        {
            PerspectiveProjector.Error ret;

            switch (major)
            {
                case BaseError.BadParameter:
                    {
                        ret = new BadParameterWarning(this, message);
                        break;
                    }
                case BaseError.InternalError:
                    {
                        ret = new InternalError(this, message);
                        break;
                    }
                default:
                    {
                        ret = base.constructError(major, minor, message);
                        break;
                    }

            }
            return ret;
        }

        /// <summary>
        /// Message builder tied to the projector's me() value; its one addition is a Frustum
        /// overload that lets the frustum write itself into this message.
        /// </summary>
        internal class Specific : Proxy.Specific
        {
            public Specific(PerspectiveProjector owner, int type) :
                base(owner.me(), type){
            }
            /*package*/
            public virtual Specific pack(PerspectiveProjector.Frustum f)
            {
                // Frustum.pack returns a Specific, which becomes the result here and is what
                // setFrustum then sends.
                Specific ret = f.pack(this);

                return ret;
            }
        }
        /// <summary>
        /// Message codes sent to the server; each setter packs the value of one of these as the
        /// Specific type, so renumbering or reordering them changes the codes that are sent.
        /// </summary>
        public sealed class ToServer : lornevia.toolkit.utility.Ordinal
        {
           public static readonly ToServer TO_SERVER_BASE = new ToServer("TO_SERVER_BASE", 0);
           public static readonly ToServer DELTA_PRIORITY = new ToServer("DELTA_PRIORITY", 1);
           public static readonly ToServer ADD_LIGHT = new ToServer("ADD_LIGHT", 2);
           public static readonly ToServer SET_FRUSTUM = new ToServer("SET_FRUSTUM", 3);
           public static readonly ToServer SET_SIZE = new ToServer("SET_SIZE", 4);
           public static readonly ToServer SET_QUALITY = new ToServer("SET_QUALITY", 5);
           public static readonly ToServer SET_ZOOM = new ToServer("SET_ZOOM", 6);
           public static readonly ToServer SET_ATOMIC = new ToServer("SET_ATOMIC", 7);
           public static readonly ToServer SET_RENDER = new ToServer("SET_RENDER", 8);
           public static readonly ToServer SET_COLOR = new ToServer("SET_COLOR", 9);
           public static readonly ToServer QUERY_COORD = new ToServer("QUERY_COORD", 10);
           public static readonly ToServer QUERY_INFO = new ToServer("QUERY_INFO", 11);
           public static readonly ToServer QUERY_PARAM = new ToServer("QUERY_PARAM", 12);
           public static readonly ToServer SET_OPTIONS = new ToServer("SET_OPTIONS", 13);
           public static readonly ToServer QUERY_OPTIONS = new ToServer("QUERY_OPTIONS", 14);
           public static readonly ToServer QUERY_PARAM_OLD_FORMAT = new ToServer("QUERY_PARAM_OLD_FORMAT", 15);
           public static readonly ToServer SET_BACKGROUND = new ToServer("SET_BACKGROUND", 16);

            private ToServer(string name, int value) :
                base(name, value)
            {
            }    
                        
            /// <summary>
            /// Hides object.MemberwiseClone with a public method: the runtime clone call's result
            /// is discarded and the shallow copy from object.MemberwiseClone is returned. The
            /// nested classes below repeat this pattern.
            /// </summary>
            public new object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }

        /// <summary>
        /// Reply codes; constructReply compares the incoming type with REPLY_COORD.value.
        /// </summary>
        public sealed class ToClient : lornevia.toolkit.utility.Ordinal
        {
            public static readonly ToClient TO_CLIENT_BASE = new ToClient("TO_CLIENT_BASE", 0);
            public static readonly ToClient REPLY_COORD = new ToClient("REPLY_COORD", 1);
            public static readonly ToClient REPLY_INFO = new ToClient("REPLY_INFO", 2);
            public static readonly ToClient REPLY_PARAM = new ToClient("REPLY_PARAM", 3);
            public static readonly ToClient REPLY_OPTIONS = new ToClient("REPLY_OPTIONS", 4);

            private ToClient(string name, int value) :
                base(name, value)
            {
            }
            public new object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }

        /// <summary>
        /// Render modes sent by setRender as their value; decodeDensity treats Shaded specially.
        /// </summary>
        public sealed class RenderMode : lornevia.toolkit.utility.Ordinal
        {
            public static readonly RenderMode MaxIP = new RenderMode("MaxIP", 0);
            public static readonly RenderMode MinIP = new RenderMode("MinIP", 1);
            public static readonly RenderMode Xray = new RenderMode("Xray", 2);
            public static readonly RenderMode Unshaded = new RenderMode("Unshaded", 3);
            public static readonly RenderMode Shaded = new RenderMode("Shaded", 4);

            private RenderMode(string name, int value) :
                base(name, value)
            {
            }
            public new object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }

        /// <summary>
        /// Colour modes sent by setColorMode and consulted by constructReply.
        /// </summary>
        public sealed class ColorMode : lornevia.toolkit.utility.Ordinal
        {
            public static readonly ColorMode Monochrome = new ColorMode("Monochrome", 0);
            public static readonly ColorMode Color = new ColorMode("Color", 1);
                
            private ColorMode(string name, int value) :
                base(name, value)
            {
            }
            public new object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }
        /// <summary>
        /// Keys under which RenderOptions stores each option, 0 to 6; private, so callers reach
        /// them only through the builder methods.
        /// </summary>
        private sealed class RenderOptionConstants : lornevia.toolkit.utility.Ordinal
        {
           public static readonly RenderOptionConstants RaySaturationThreshold = new RenderOptionConstants("RaySaturationThreshold", 0);
           public static readonly RenderOptionConstants EnableSpecularLighting = new RenderOptionConstants("EnableSpecularLighting", 1);
           public static readonly RenderOptionConstants MaximumLight = new RenderOptionConstants("MaximumLight", 2);
           public static readonly RenderOptionConstants SamplingSpacing = new RenderOptionConstants("SamplingSpacing", 3);
           public static readonly RenderOptionConstants ExportDepthBuffer = new RenderOptionConstants("ExportDepthBuffer", 4);
           public static readonly RenderOptionConstants EnablePproj = new RenderOptionConstants("EnablePproj", 5);
           public static readonly RenderOptionConstants EnableGpu = new RenderOptionConstants("EnableGpu", 6);

            private RenderOptionConstants(string name, int value) :
                base(name, value)
            {
            }
            public new object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }
        /// <summary>
        /// Builder for SET_OPTIONS payloads: each setter adds one keyed value and returns this, so
        /// calls chain, for example new RenderOptions().setSamplingSpacing(0.5f).enableGpu(1).
        /// </summary>
        public class RenderOptions : lornevia.toolkit.utility.Options
        {
            public RenderOptions()
            {
            }

            private RenderOptions(lornevia.toolkit.utility.Options inner)
                : base(inner)
            {

            }

            public virtual RenderOptions setRaySaturationThreshold(float value)
            {
                add(RenderOptionConstants.RaySaturationThreshold.value, value);
                return this;
            }

            /// <summary>
            /// Like enableGpu, enablePproj and exportDepthBuffer, this takes an int rather than a
            /// bool, and the int is added exactly as passed.
            /// </summary>
            public virtual RenderOptions enableSpecularLighting(int value)
            {
                add(RenderOptionConstants.EnableSpecularLighting.value, value);
                return this;
            }

            public virtual RenderOptions setMaximumLight(float value)
            {
                add(RenderOptionConstants.MaximumLight.value, value);
                return this;
            }

            public virtual RenderOptions setSamplingSpacing(float value)
            {
                add(RenderOptionConstants.SamplingSpacing.value, value);
                return this;
            }

            public virtual RenderOptions exportDepthBuffer(int value)
            {
                add(RenderOptionConstants.ExportDepthBuffer.value, value);
                return this;
            }

            public virtual RenderOptions enableGpu(int value)
            {
                add(RenderOptionConstants.EnableGpu.value, value);
                return this;
            }

            public virtual RenderOptions enablePproj(int value)
            {
                add(RenderOptionConstants.EnablePproj.value, value);
                return this;
            }
        

            /*package*/
            public static lornevia.toolkit.utility.Options construct(ReadBuffer message, int total)
            {
                // Rebuilds options by passing message and total to Options.unpack; the result is a
                // plain Options, not a RenderOptions, so the builder setters are not available on
                // it.
                return new lornevia.toolkit.utility.Options(lornevia.toolkit.utility.Options.unpack(message, total));
            }
        }
      
        /// <summary>
        /// Decoded answer to a coordinate query. The constructor reads key, status, volume count,
        /// point count, start point, one SampleVoxel per point, then for each volume one VoxelInfo
        /// per point.
        /// </summary>
        public class CoordinateReply : Reply
        {
            private readonly int key;
            private readonly ReplyStatus status;
            private readonly int nvols;
            private readonly int npoints;
            private readonly SampleVoxel[] axyz;
            private readonly lornevia.toolkit.utility.Coordinate startPoint;
            private readonly java.util.Vector vi;

            /*package*/
            public CoordinateReply(Proxy source, ReadBuffer message) :
                base(source, message)
            {
                this.key = message.getInt();
                this.status = ReplyStatus.lookup(message.getInt());
                this.nvols = message.getInt();
                this.npoints = message.getInt();
                // Both counts are checked before they serve as array sizes or loop bounds; a
                // negative count throws IllegalArgumentException instead of reaching new
                // SampleVoxel[npoints].
                if (this.nvols < 0 || this.npoints < 0)
                {
                    throw new java.lang.IllegalArgumentException("negative count in coordinate reply");
                }
                this.startPoint = lornevia.toolkit.utility.Coordinate.unpack(message);
                // Samples are gathered in a Vector and then copied into an array of exactly
                // npoints entries.
                java.util.Vector samples = new java.util.Vector();
                for (int point = 0; point < this.npoints; point++)
                {
                    samples.addElement(SampleVoxel.unpack(message));

                }
                this.axyz = new SampleVoxel[this.npoints];
                samples.copyInto(this.axyz);
                this.vi = new java.util.Vector();
                // VoxelInfo blocks are stored volume by volume: with nvols 2 and npoints 3 the
                // message holds six entries, the first three for volume 0. When npoints is 0 no
                // blocks are read at all, so vi stays empty even if nvols is positive.
                for (int vol = 0; this.npoints > 0 && vol < this.nvols; vol++)
                {
                    VoxelInfo[] voxel = new VoxelInfo[ this.npoints ];
             
                    for (int point = 0; point < this.npoints; point++)
                    {
                      
                        voxel[point] = VoxelInfo.unpack(message);
                    }
                    this.vi.addElement(voxel);
                }

            }
            public virtual SampleVoxel getSampleVoxel(int point)
            {
                SampleVoxel ret;
                if (point < 0 || point >= this.npoints)
                {
                    ret = null;
                }
                else
                {
                    ret = this.axyz[point];
                }
                return ret;
            }
            /// <summary>
            /// Both indices are range checked before vi is touched, which keeps elementAt from
            /// being reached on an empty vi when npoints is 0.
            /// </summary>
            public virtual VoxelInfo getVoxelInfo(int volume, int point)
            {
                VoxelInfo ret;
                if (volume < 0 || volume >= this.nvols || point < 0 || point >= this.npoints)
                {
                    ret = null;
                }
                else
                {
                    VoxelInfo[] voxel = (VoxelInfo[])this.vi.elementAt(volume);
                    ret = voxel[point];
                }

                return ret;
            }

            public virtual int getVolumeCount()
            {
                int ret = this.nvols;

                return ret;
            }
            public virtual int getVoxelCount()
            {
                int ret = this.npoints;

                return ret;
            }

            public virtual lornevia.toolkit.utility.Coordinate getStartPoint()
            {
                lornevia.toolkit.utility.Coordinate ret = this.startPoint;

                return ret;
            }

            public virtual ReplyStatus getStatus()
            {
                ReplyStatus ret = this.status;

                return ret;
            }


            /// <summary>
            /// Returns -1 for an out-of-range volume or point, otherwise the stored dens.
            /// </summary>
            public virtual int getDensity(int volume, int point)
            {

                VoxelInfo voxel = getVoxelInfo(volume, point);
                return voxel == null ? -1 : voxel.dens;
            }

            /// <summary>
            /// Returns -1 for an out-of-range volume or point, otherwise the stored csfc.
            /// </summary>
            public virtual int getClassification(int volume, int point)
            {

                VoxelInfo voxel = getVoxelInfo(volume, point);
                return voxel == null ? -1 : voxel.csfc;
            }

            /// <summary>
            /// Builds a new Vector from the sample's x, y and z on each call; null when point is
            /// out of range.
            /// </summary>
            public virtual lornevia.toolkit.utility.Vector getCoordinate(int point)
            {
                SampleVoxel voxel = getSampleVoxel(point);
                lornevia.toolkit.utility.Vector ret = voxel == null ? null : new lornevia.toolkit.utility.Vector(voxel.x, voxel.y, voxel.z);

                return ret;
            }
           
            /// <summary>
            /// In Shaded mode only the low 16 bits are kept: 0x000301F4 (197108) becomes 0x01F4,
            /// which is 500. Other modes, and a null mode, return density unchanged because the
            /// comparison fails.
            /// </summary>
            public static int decodeDensity(int density, RenderMode mode)
            {
                int ret = PerspectiveProjector.RenderMode.Shaded == mode ? density & 0xFFFF : density;

                return ret;
            }
            #region ReplyStatus enum
            /// <summary>
            /// Status codes read from the reply. The static ordinals vector is declared before the
            /// three instances, and C# runs static initializers in text order, so it exists when
            /// each constructor passes it to the base; moving it below them would hand the base a
            /// null vector.
            /// </summary>
            public sealed class ReplyStatus : lornevia.toolkit.utility.Ordinal
            {
                private static java.util.Vector ordinals = new java.util.Vector();

                public static readonly ReplyStatus NoPath = new ReplyStatus("NoPath");
                public static readonly ReplyStatus Unresolved = new ReplyStatus("Unresolved");
                public static readonly ReplyStatus Okay = new ReplyStatus("Okay");


               private ReplyStatus(string name)
                    : base(name, ordinals)
                {
                }

                /*package*/
                public new static ReplyStatus lookup(int value)
                {
                    // Resolves an integer from the message against the instances registered in
                    // ordinals.
                    ReplyStatus ret =  (ReplyStatus)lornevia.toolkit.utility.Ordinal.lookup(value, ordinals);

                    return ret;
                }
                public new object MemberwiseClone()
                {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }
            }
            #endregion
            #region PixelFormat enum
            /// <summary>
            /// Same registration pattern as ReplyStatus, but each instance also gets an explicit
            /// value, 0 to 2.
            /// </summary>
            public sealed class PixelFormat : lornevia.toolkit.utility.Ordinal
            {
                private static java.util.Vector ordinals = new java.util.Vector();

               public static readonly PixelFormat Unsigned8 = new PixelFormat("Unsigned8", 0);
               public static readonly PixelFormat Unsigned12 = new PixelFormat("Unsigned12", 1);
               public static readonly PixelFormat Unsigned16 = new PixelFormat("Unsigned16", 2);

                private PixelFormat(string name, int value) :
                    base(name, value, ordinals)
                {
                }

                /*package*/
                public new static PixelFormat lookup(int value)
                {
                    PixelFormat ret = (PixelFormat) lornevia.toolkit.utility.Ordinal.lookup(value, ordinals);

                    return ret;
                }

                public new object MemberwiseClone()
                {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }
            }
            #endregion
            #region SampleVoxel class
            /// <summary>
            /// One sample per queried point: argb holds the packed accumulated value that the
            /// subclasses split into fields, and x, y, z its position.
            /// </summary>
            public sealed class SampleVoxel
            {
                public readonly int argb;
                public readonly double x, y, z;

                
                /*package*/
                public SampleVoxel(int argb, double x, double y, double z)
                {
                    this.argb = argb;
                    this.x = x;
                    this.y = y;
                    this.z = z;
                }

                /// <summary>
                /// Reads an int, skips the next int, then reads three doubles; the skip keeps the
                /// reader in step with the message, and dropping it would shift every later field.
                /// </summary>
                public static SampleVoxel unpack(ReadBuffer message)
                {
                    int argb = message.getInt();

                    message.skipInt();

                    double x = message.getDouble();
                    double y = message.getDouble();
                    double z = message.getDouble();

                    SampleVoxel ret = new SampleVoxel(argb, x, y, z);

                    return ret;
                }
       
                public new object MemberwiseClone()
                {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }

                public override string ToString()
                {
                    string ret = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);

                    return ret;
                }
            }
            #endregion
            #region VoxelInfo class
            /// <summary>
            /// Per-volume data for one point, read as three ints in the order dens, orgb, csfc;
            /// getDensity reads dens and getClassification reads csfc.
            /// </summary>
            public sealed class VoxelInfo
            {
                public readonly int dens;
                public readonly int orgb;
                public readonly int csfc;
                    
                public VoxelInfo(int dens, int orgb, int csfc)
                {
                    this.dens = dens;
                    this.orgb = orgb;
                    this.csfc = csfc;
                }

                public static VoxelInfo unpack(ReadBuffer message)
                {
                    int dens = message.getInt();
                    int orgb = message.getInt();
                    int csfc= message.getInt();

                    VoxelInfo ret = new VoxelInfo(dens, orgb, csfc);

                    return ret;
                }
           
                public new object MemberwiseClone()
                {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }
                public override string ToString()
                {
                    string ret = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                        
                    return ret;
                }
            }
            #endregion
        }

        /// <summary>
        /// Built by constructReply when colorMode is Monochrome; splits argb into two 16-bit
        /// halves.
        /// </summary>
        public sealed class MonochromeCoordinateReply : CoordinateReply
        {
            /*package*/
            public MonochromeCoordinateReply(Proxy source, ReadBuffer message) :
                base(source, message)
            {

            }
            /// <summary>
            /// Low 16 bits of argb: 0x00C80064 gives 100; -1 when point is out of range.
            /// </summary>
            public int getAccumulatedIntensity(int point)
            {
                lornevia.toolkit.imaging.PerspectiveProjector.CoordinateReply.SampleVoxel voxel = getSampleVoxel(point);
                return voxel == null ? -1 : voxel.argb & 0xFFFF;
            }

            /// <summary>
            /// The opacity accumulated along the ray, the high 16 bits of argb; -1 out of range.
            /// </summary>
            public int getAccumulatedOpacity(int point)
            {
                lornevia.toolkit.imaging.PerspectiveProjector.CoordinateReply.SampleVoxel voxel = getSampleVoxel(point);
                // The mask after the shift matters because >> on an int keeps the sign: argb
                // 0xFFFF0000 shifts to -1, and the mask turns it into 65535. With 0x00C80064 the
                // result is 200.
                return voxel == null ? -1 : (voxel.argb >> 16) & 0xFFFF;
            }
        }
        /// <summary>
        /// Plain channel holder returned by ColorCoordinateReply; the constructor stores the values
        /// as given, without range checks.
        /// </summary>
        public class Color
        {
            public readonly int alpha;
            public readonly int red;
            public readonly int green;
            public readonly int blue;

            /*package*/
            public Color(int alpha, int red, int green, int blue)
            {
                this.alpha = alpha;
                this.red = red;
                this.green = green;
                this.blue = blue;
            }

            public override string ToString()
            {
 
                // Produces text such as Color [A=128, R=255, G=64, B=32].
                string ret = new java.lang.StringBuffer().append("Color [A=").append(java.lang.Integer.toString(this.alpha)).append(", R=").append(java.lang.Integer.toString(this.red)).append(", G=").append(java.lang.Integer.toString(this.green)).append(", B=").append(java.lang.Integer.toString(this.blue)).append("]").ToString();
 
                return ret;
            }
           
            public new virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }

        public sealed class ColorCoordinateReply : CoordinateReply
        {
            /*package*/
            public ColorCoordinateReply(Proxy source, ReadBuffer message) :
                base(source, message)
            {
            }

            /// <summary>
            /// The colour accumulated along the ray, argb as four 8-bit channels; null out of
            /// range.
            /// </summary>
            public Color getAccumulatedColor(int point)
            {
                lornevia.toolkit.imaging.PerspectiveProjector.CoordinateReply.SampleVoxel voxel = getSampleVoxel(point);
                // Each channel is shifted down and masked to 8 bits: 0x80FF4020 gives A=128,
                // R=255, G=64, B=32. The mask on the alpha shift is needed because a negative argb
                // would otherwise sign-extend to a negative alpha.
                return voxel == null ? null : new Color((voxel.argb >> 24) & 0xFF, (voxel.argb >> 16) & 0xFF, (voxel.argb >> 8) & 0xFF, voxel.argb & 0xFF);
            }
           
            
        }
        /// <summary>
        /// Progress report from a compute pass; three ints are read in order: percentage, current
        /// pass and total passes.
        /// </summary>
        public sealed class ComputeEvent : Event
        {
            public readonly int percentage_complete;
            public readonly int current_pass;
            public readonly int total_passes;

            /*package*/
            public ComputeEvent(Proxy source, ReadBuffer message) :
                base(source, message)
            {
                this.percentage_complete = message.getInt();
                this.current_pass = message.getInt();
                this.total_passes = message.getInt();

            }

            /// <summary>
            /// True only when the percentage is exactly 100 and the current pass equals the total:
            /// 100 percent on pass 2 of 3 is not complete, and neither is pass 3 of 3 at 99
            /// percent.
            /// </summary>
            public bool isComplete()
            {
                int done;
                if (this.percentage_complete != 100 || this.current_pass != this.total_passes)
                {
                    done = 0;
                }
                else
                {
                    done = 1;
                }
                return done != 0;
            }
        }
        /// <summary>
        /// Describes the output's pixel layout: the kind read from the message is mapped to a
        /// Format, while the bit counts and scalar are kept as sent.
        /// </summary>
        public sealed class PixelFormatEvent : Event
        {
            public Format format;
            public int bits_per_pixel;
            public int bits_skip;
            public float scalar;

            /*package*/
            public PixelFormatEvent(Proxy source, ReadBuffer mess) :
                base(source, mess)
            {
                this.format = PerspectiveProjector.PixelFormatEvent.Format.Grey;
                int kind = mess.getInt();
                this.bits_per_pixel = mess.getInt();
                this.bits_skip = mess.getInt();
                this.scalar = mess.getFloat();

                // Kinds 1, 3 and 5 map to TrueColor, GreyScalar and GreySigned; every other kind,
                // including 0, 2 and 4, falls back to Grey. So the Format values 0 to 3 are not
                // the kind numbers: kind 3 becomes GreyScalar, whose value is 2.
                if (kind == 1)
                {
                    this.format = PerspectiveProjector.PixelFormatEvent.Format.TrueColor;
                }
                else
                {
                    if (kind == 3)
                    {
                        this.format = PerspectiveProjector.PixelFormatEvent.Format.GreyScalar;
                    }
                    else
                    {
                        if (kind == 5)
                        {
                            this.format = PerspectiveProjector.PixelFormatEvent.Format.GreySigned;
                        }
                        else
                        {
                            this.format = PerspectiveProjector.PixelFormatEvent.Format.Grey;
                        }
                    }
                }
            }
            public PerspectiveProjector.PixelFormatEvent.Format getFormat()
            {
                return this.format;
            }
            public int getBitsPerPixel()
            {
                return this.bits_per_pixel;
            }
            public int getBitsSkipped()
            {
                return this.bits_skip;
            }
            public float getScalar()
            {
                return this.scalar;
            }
            #region Format enum
            /// <summary>
            /// Same registration pattern as PixelFormat; instances are picked by the if chain in
            /// the PixelFormatEvent constructor rather than looked up by value.
            /// </summary>
            public sealed class Format : lornevia.toolkit.utility.Ordinal
            {
                private static java.util.Vector ordinals = new java.util.Vector();

                public static readonly Format Grey = new Format("Grey", 0);
                public static readonly Format TrueColor = new Format("TrueColor", 1);
                public static readonly Format GreyScalar = new Format("GreyScalar", 2);
                public static readonly Format GreySigned = new Format("GreySigned", 3);

                private Format(string name, int value) :
                    base(name, value, ordinals)
                {
                }

                public new object MemberwiseClone()
                {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }
            }
            #endregion
        }
        /// <summary>
        /// Error codes: BadParameter is 700401 and InternalError 700402; constructError compares
        /// the major code with them.
        /// </summary>
        public class BaseError : Proxy.BaseError
        {
            private const int PPROJ_ERR_BASE = 700400;
            public const int BadParameter = PPROJ_ERR_BASE + 1;
            public const int InternalError = PPROJ_ERR_BASE + 2;

            /*package*/
            public BaseError(PerspectiveProjector owner, ReadBuffer message) :
                base(owner, message)
            {
            }
        }
        public class BadParameterWarning : BaseError
        {
            /*package*/
            public BadParameterWarning(PerspectiveProjector owner, ReadBuffer message) :
                base(owner, message)
            {

            }
            /// <summary>
            /// The text carries the minor code; minor 3 gives "... invalid parameter [3]".
            /// </summary>
            public override string specific()
            {
                string ret = new java.lang.StringBuffer().append("... invalid parameter [").append(getMinor()).append("]").ToString();
 
                return ret;
            }
        }
        public class InternalError : BaseError
        {
            /*package*/
            public InternalError(PerspectiveProjector owner, ReadBuffer message) :
                base(owner, message)
            {

            }

            /// <summary>
            /// The text carries the minor code; minor 3 gives "... internal error  [3]", with two
            /// spaces before the bracket.
            /// </summary>
            public override string specific()
            {
                return new java.lang.StringBuffer().append("... internal error  [").append(getMinor()).append("]").ToString();
            }
        }
    }
}
