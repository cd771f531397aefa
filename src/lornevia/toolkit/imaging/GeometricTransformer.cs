/*
 * Maintains the display-area and spatial settings that map an image raster onto a screen window,
 * and turns them into forward and reverse 3x3 matrices. Each setter stores its value locally and
 * pushes it to the connection as a property whose id and type come from the per-connection Names
 * table. Every setter except setInterpolation increments serial when it applies a change. The
 * nested Transformation is created lazily by toScreen, getImageToScreen or toImage. It derives
 * zooms, shifts and a rotation centre from the owner's fields and calls the native GetTransforms
 * only when serial, the window size or the display mode differ from its last run. Policy,
 * InterpolationPolicy and Turn are fixed sets of ordinal constants for the sizing mode, resampling
 * and quarter turns.
 */
using lornevia;
using lornevia.toolkit.utility;
using System;
using System.Runtime.InteropServices;

namespace lornevia.toolkit.imaging 
{
    public sealed partial class GeometricTransformer : Proxy, Topology.Transform2Exporter 
    {
        /// <summary>
        /// Change counter. The geometric setters increment it, and Transformation compares it with
        /// its own sequence to decide whether its cached matrices are stale.
        /// </summary>
        private int serial;

        /// <summary>
        /// Table of property and type ids, shared with every other instance on the same connection
        /// through Names.getInstance.
        /// </summary>
        private readonly GeometricTransformer.Names names;

        /// <summary>
        /// Image raster size in pixels. Half of each dimension is the centre used by shift and by
        /// the twist centre, and resetDisplayedArea uses the full size as the default bottom-right
        /// corner.
        /// </summary>
        private java.awt.Dimension raster;

        private GeometricTransformer.Policy policy;

        /// <summary>
        /// Zoom factor that calculate reads only under Policy.Magnify.
        /// </summary>
        private float magnification;

        private java.awt.Dimension aspect;

        /// <summary>
        /// Pixel aspect scaled so that its larger component is 1.0. It follows setPixelAspectRatio
        /// until pixel spacing is set, after which it follows the spacing.
        /// </summary>
        private java.awt.geom.Point2D.Double aspectNormalized;

        /// <summary>
        /// Physical pixel size as {width, height}; used directly as xzoom and yzoom under TrueSize.
        /// </summary>
        private float[] pixelspacing;

        /// <summary>
        /// While true, setPixelAspectRatio leaves aspectNormalized alone; resetDisplayedArea clears
        /// it.
        /// </summary>
        private bool spacingSet;

        /// <summary>
        /// Display device pixel size; under TrueSize its reciprocals become uzoom and vzoom.
        /// </summary>
        private float[] devicespacing;

        /// <summary>
        /// Displayed-area corners in raster coordinates, treated as inclusive: calculate counts
        /// pixels as |br - tl| + 1.
        /// </summary>
        private java.awt.geom.Point2D tlhc;

        private java.awt.geom.Point2D brhc;

        private bool flip;

        /// <summary>
        /// Quarter-turn rotation. Any value other than ZeroDegrees makes calculate ignore the free
        /// twist.
        /// </summary>
        private GeometricTransformer.Turn turn;

        /// <summary>
        /// Free rotation as {unused, degrees, cx, cy}, matching the four value slots of the twist
        /// property type; slot 0 is written as 0.0.
        /// </summary>
        private double[] twist;
        /// <summary>
        /// Created on the first toScreen, getImageToScreen or toImage call and reused afterwards,
        /// so its cache persists across calls.
        /// </summary>
        private Transformation xform;

        /// <summary>
        /// Native routine. It takes the zoom, shift, raster and window sizes, rotation centre and
        /// angle, a flip sign and an orientation, and fills fmat and bmat, which are read back as
        /// the forward and reverse matrices.
        /// </summary>
        [DllImport("ixtevio.dll", EntryPoint = "GeometricTransformer_GetTransforms")]
        extern private static long GetTransforms(double xzoom, double yzoom, double xshift, double yshift, int xsize, int ysize, double uzoom, double vzoom, double ushift, double vshift, int usize, int vsize, double xcentre, double ycentre, double rotation, int flip, int orientation, double[] fmat, double[] bmat);

        /// <summary>
        /// Factory entry point; it does nothing beyond calling the constructor.
        /// </summary>
        public static GeometricTransformer newInstance(ImagingConnection toolkit)
        {
            return new GeometricTransformer(toolkit);
        }
        
         /**
         * Construct a GeometricTransformer for the specified Connection.
         *
         * @param connection the Connection
         */
        public GeometricTransformer(Connection connection) : base(connection, 1001) 
        {
            // The defaults describe an unzoomed, unrotated, scale-to-fit view with square unit
            // pixels; resetDisplayedArea restores the same display-area values.
            raster = new java.awt.Dimension(0, 0);
            policy = Policy.ScaleToFit;
            magnification = 1.0f;
            aspect = new java.awt.Dimension(1, 1);
            aspectNormalized = new java.awt.geom.Point2D.Double(1.0, 1.0);
            pixelspacing = new float[] { 1.0f, 1.0f};
            spacingSet = false;
            devicespacing = new float[] {1.0f, 1.0f};
            tlhc = new java.awt.geom.Point2D.Double();
            brhc = new java.awt.geom.Point2D.Double();
            flip = false;
            turn = Turn.ZeroDegrees;
            twist = new double[] {0.0, 0.0, 0.0, 0.0};
            // Names is shared per connection, and init resolves only the ids still at zero, so
            // later instances on the same connection reuse the ids the first one resolved.
            names = Names.getInstance(connection);
            (names).init();
        }
        
         /**
         * Set the static configuration for instances of this Class in
         * the connection.
         * <p>
         * Note that this method is only required by the init module
         * and must not be used by application programs for the reasons
         * cited in the Connection configure() method.
         *
         * @param config the Configurator for this connection
         */
        public static void configure(Configurator config)
        {
            // The keys concatenate to "Object.1001.Name" and "Object.1001.Path", which is the same
            // object id the constructor passes to its base class.
            config.putItem(("Object." + (1001 + (".Name"))), "GeomTrafo");
            config.putItem(("Object." + (1001 + (".Path"))), "PixelMarshaller");
            // Create Associations
            Names.getInstance(config.connection);
        }
        
         /**
         *  {@inheritDoc}
         */
        public void setRasterSize(java.awt.Dimension size)
        {
            // An unchanged size returns before serial is touched, so the cached matrices stay
            // valid.
            if(raster.Equals(size)) 
            {
                return;
            }
            serial++;
            raster.setSize(size);
            // The size is sent as a width and height int pair typed as IAP_SIZE.
            setProperty((names).RAS_SIZE, (names).IAP_SIZE, new int[] {size.width, size.height});
        }
        
         /**
         *  {@inheritDoc}
         */
        public void setWindowSize(Proxy sink, java.awt.Dimension size)
        {
            // Increments serial without an equality check. The matrices use the window passed to
            // the conversion methods, so the only effect here is to force the next evaluation to
            // recompute. The sink's handle takes the place of the type id in this property.
            serial++;
            setProperty((names).WIN_SIZE, sink.handle, new int[] {size.width, size.height});
        }
        
         /**
         *  {@inheritDoc}
         */
        public void setDisplayedAreaPolicy(Policy policy)
        {
            if(this.policy == policy) 
            {
                return;
            }
            this.policy = policy;
            serial++;
            // The policy's ordinal value is sent as a single integer.
            setProperty((names).DA_SIZE_MODE, (names).IAP_INTEGER, new int[] {policy.value});
        }
        
         /**
         *  {@inheritDoc}
         */
        public void setPixelMagnificationRatio(float value)
        {
            if(value == magnification) 
            {
                return;
            }
            // The value is stored even when the policy is not Magnify; calculate reads it only
            // under Magnify.
            magnification = value;
            serial++;
            setProperty((names).DA_PXL_MAGNIF_RATIO, (names).IAP_FLOAT, new float[] {value});
        }

         /**
         *  {@inheritDoc}
         */
        public void setPixelAspectRatio(java.awt.Dimension ratio)
        {
            if(aspect.Equals(ratio)) 
            {
                return;
            }
            serial++;
            aspect.setSize(ratio);
            setProperty((names).DA_PXL_ASPECT_RATIO, (names).IAP_POINT, new int[] 
            {ratio.width, ratio.height});
            // The ratio is normalised only while no pixel spacing has been set. Example: a 4x3
            // ratio gives max 4, so aspectNormalized becomes (1.0, 0.75).
            if(!spacingSet) 
            {
                double max = System.Math.Max(((double)(ratio.width)), ((double)(ratio.height)));
                aspectNormalized.x = (((double)(ratio.width)) / max);
                aspectNormalized.y = (((double)(ratio.height)) / max);
            }
        }
        
         /**
         *  {@inheritDoc}
         */
        public void setPixelSpacing(float width, float height)
        {
            // Always increments serial and marks spacing as set, so from here on aspectNormalized
            // follows the spacing rather than the aspect ratio. Example: a spacing of 0.5 by 0.25
            // normalises to (1.0, 0.5).
            serial++;
            pixelspacing[0] = width;
            pixelspacing[1] = height;
            spacingSet = true;
            // The pixelspacing array itself is passed as the property value.
            setProperty((names).DA_PXL_SPACING, (names).IAP_POINT, pixelspacing);
            double max = System.Math.Max(((double)(width)), ((double)(height)));
            aspectNormalized.x = (((double)(width)) / max);
            aspectNormalized.y = (((double)(height)) / max);
        }

         /**
         *  {@inheritDoc}
         */
        public void setDevicePixelSpacing(Topology.DisplayExporter sink, java.awt.geom.Point2D devicePixelSpacing)
        {
            serial++;
            // The values are narrowed to float for the property; the same values become uzoom and
            // vzoom under TrueSize.
            devicespacing[0] = ((float)(devicePixelSpacing.getX()));
            devicespacing[1] = ((float)(devicePixelSpacing.getY()));
            // The sink is cast through object to Proxy so that its handle can stand in the type
            // slot, as in setWindowSize.
            setProperty((names).DEVICE_PXL_SPACING, ((Proxy)(object)(
                sink)).handle, devicespacing);
        }

         /**
         *  {@inheritDoc}
         */
        public void setTopLeftHandCorner(java.awt.geom.Point2D tlhc)
        {
            // Point2D equality compares coordinates, so a corner that is unchanged sends nothing
            // and leaves serial alone.
            if(this.tlhc.Equals(tlhc)) 
            {
                return;
            }
            serial++;
            this.tlhc.setLocation(tlhc);
            setProperty((names).DA_TLHC, (names).IAP_POINT, new float[] {((float)(
                tlhc.getX())), ((float)(tlhc.getY()))});
        }

         /**
         *  {@inheritDoc}
         */
        public void setBottomRightHandCorner(java.awt.geom.Point2D brhc)
        {
            if(this.brhc.Equals(brhc)) 
            {
                return;
            }
            serial++;
            this.brhc.setLocation(brhc);
            setProperty((names).DA_BRHC, (names).IAP_POINT, new float[] {((float)(
                brhc.getX())), ((float)(brhc.getY()))});
        }
        
         /**
         *  {@inheritDoc}
         */
        public void setCorners(java.awt.geom.Point2D tlhc, java.awt.geom.Point2D brhc)
        {
            // Returns early only when both corners are unchanged. Otherwise both corners are
            // stored and sent together as one rectangle property, not as the two single-corner
            // properties.
            if(this.brhc.Equals(brhc) && this.tlhc.Equals(tlhc)) 
            {
                return;
            }
            serial++;
            this.tlhc.setLocation(tlhc);
            this.brhc.setLocation(brhc);
            setProperty((names).DA_TLHC_BRHC, (names).IAP_RECTANGLE, new float[] 
            {((float)(tlhc.getX())), ((float)(tlhc.getY())), 
                ((float)(brhc.getX())), ((float)(brhc.getY()))});
        }
        
         /**
         *  {@inheritDoc}
         */
        public void setInterpolation(InterpolationPolicy policy)
        {
            // Leaves serial alone: neither calculate nor evaluate reads the interpolation method,
            // so the cached matrices remain correct.
            setProperty((names).DA_INTERP_METHOD, (names).IAP_INTEGER, new 
                int[] {policy.value});
        }
        
         /**
         *  {@inheritDoc}
         */
        public void resetDisplayedArea()
        {
            // Removes every display-area property and restores the constructor defaults for
            // magnification, aspect, spacing and policy, then sets the corners through their own
            // setters.
            serial++;
            removeProperty((names).DA_PXL_MAGNIF_RATIO);
            removeProperty((names).DA_PXL_ASPECT_RATIO);
            removeProperty((names).DA_PXL_SPACING);
            removeProperty((names).DEVICE_PXL_SPACING);
            removeProperty((names).DA_TLHC_BRHC);
            removeProperty((names).DA_INTERP_METHOD);
            removeProperty((names).DA_SIZE_MODE);
            magnification = 1.0f;
            spacingSet = false;
            aspect.setSize(1, 1);
            aspectNormalized.x = 1.0;
            aspectNormalized.y = 1.0;
            pixelspacing[0] = pixelspacing[1] = 1.0f;
            devicespacing[0] = devicespacing[1] = 1.0f;
            policy = Policy.ScaleToFit;
            // The corners go back to the whole raster in 1-based form: a 512x256 raster gives
            // (1,1) to (512,256). These setters skip corners that already match, so in that case
            // no property is sent.
            setTopLeftHandCorner(new java.awt.geom.Point2D.Double(1.0, 1.0));
            setBottomRightHandCorner(new java.awt.geom.Point2D.Double(((double)(raster.width)), ((double)(
                raster.height))));
        }
        
         /**
         *  {@inheritDoc}
         */
        public void setHorizontalFlip(bool value)
        {
            if(this.flip == value) 
            {
                return;
            }
            serial++;
            flip = value;
            // The flip is sent as the integer 1 or 0.
            setProperty((names).ST_HORIZONTAL_FLIP, (names).IAP_INTEGER, new int[] 
            {(!(value) ? 0 : 1)});
        }
        
         /**
         *  {@inheritDoc}
         */
        public void rotate(Turn amount)
        {
            if(this.turn == amount) 
            {
                return;
            }
            serial++;
            turn = amount;
            // The turn's degree value, such as 90, is sent as the integer.
            setProperty((names).ST_ROTATION, (names).IAP_INTEGER, new int[] {
                amount.value});
        }
        
         /**
         *  {@inheritDoc}
         */
        public void rotate(double degrees, double cx, double cy)
        {
            // Slot 0 is left out of the comparison because it is always written as 0.0.
            if(degrees == (twist[1]) && cx == (twist[2]) && cy == (twist[3])) 
            {
                return;
            }
            serial++;
            twist[0] = 0.0;
            twist[1] = degrees;
            twist[2] = cx;
            twist[3] = cy;
            setProperty((names).ST_TWIST, (names).IAP_TWIST, twist);
        }

         /**
         *  {@inheritDoc}
         */
        public void resetSpatialTransformation()
        {
            // Returns early when there is already no flip, turn or twist, so serial does not
            // change. Otherwise all three spatial properties are removed from the connection.
            if(this.turn == Turn.ZeroDegrees && this.flip == false 
                && twist[1] == 0.0 && twist[2] == 0.0 && twist[3] == 0.0) 
            {
                return;
            }
            serial++;
            turn = Turn.ZeroDegrees;
            flip = false;
            twist[0] = 0.0;
            twist[1] = 0.0;
            twist[2] = 0.0;
            twist[3] = 0.0;
            removeProperty((names).ST_HORIZONTAL_FLIP);
            removeProperty((names).ST_ROTATION);
            removeProperty((names).ST_TWIST);
        }
        
         /**
         *  {@inheritDoc}
         */
        public java.awt.Point toScreen(java.awt.geom.Point2D p, java.awt.Dimension window, bool isDisplay)
        {
            // All three conversion methods build the same Transformation on first use, so they
            // share its cached matrices.
            if(xform == null) 
            {
                xform = new Transformation(this);
            }
            return xform.toScreen(p, window, isDisplay);
        }

        /**
         * Computes a transformation matrix that transforms points in the
         * image (as sent to the PixelSink in configureS()) to points in the
         * screen.
         *
         * @param window the display window size (in pixels)
         * @param isDisplay true if the the display pixels are to be used
         * instead of the window pixels in the computation, false otherwise
         * @return a nine element array that represents a transformation matrix
         * that transforms points in the image (as sent to the PixelSink
         * in configures()) to points in the screen.
         */
        public double[] getImageToScreen(java.awt.Dimension window, bool isDisplay)
        {
            if(xform == null) 
            {
                xform = new Transformation(this);
            }
            // The result has six entries, forward elements 0, 1, 3, 4, 6 and 7, which form the
            // affine part of the forward matrix.
            return xform.getImageToScreen(window, isDisplay);
        }

         /**
         *  {@inheritDoc}
         */
        public java.awt.geom.Point2D toImage(java.awt.Point p, java.awt.Dimension window, bool isDisplay)
        {
            if(xform == null) 
            {
                xform = new Transformation(this);
            }
            return xform.toImage(p, window, isDisplay);
        }

        /**
         * Object to handle persistent and support the shared names between
         * this instance and other instances in the space.
         */
        private class Names : lornevia.toolkit.utility.Atoms 
        {

            /// <summary>
            /// Key under which the connection's association store keeps the single Names instance.
            /// </summary>
            private static readonly String KEY = "..oereserved.GeometricTransformer.Names";
            
            /// <summary>
            /// Type descriptor for the twist property. Its four values line up with the four slots
            /// of the twist array.
            /// </summary>
            private const String TWIST_TYPE = (
                "<property inputFormat=\"Int\"><value>unused</value><value>de" +
                "grees</value><value>cx</value><value>cy</value></property>");
            
            /// <summary>
            /// Each string that init resolves; the constructor passes the whole list to preload.
            /// </summary>
            private static readonly string[] names = { "GeometricTransformer.devicePixelSpacing", "GeometricTransformer.rasterSize", "GeometricTransformer.presentationSizeMode", "GeometricTransformer.magnificationRatio", "GeometricTransformer.topLeftHandCorner", "GeometricTransformer.bottomRightHandCorner", "GeometricTransformer.topLeftBottomRightCorners", "GeometricTransformer.pixelSpacing", "GeometricTransformer.pixelAspectRatio", "GeometricTransformer.interpolation", "GeometricTransformer.horizontalFlip", "GeometricTransformer.imageRotation", "GeometricTransformer.twist", "GeometricTransformer.windowSize", "IAP_INTEGER", "IAP_FLOAT", "<property inputFormat=\"Int\"><value>Width</value><value>Height</value></property>", "<property inputFormat=\"Float\"><value>x</value><value>y</value></property>", "<property inputFormat=\"Float\"><value>x1</value><value>y1</value><value>x2</value><value>y2</value></property>", TWIST_TYPE };
            
            /// <summary>
            /// Resolved ids. Zero means not yet resolved, and init relies on that to skip ids it
            /// already has.
            /// </summary>
            public int DEVICE_PXL_SPACING;
            
            public int RAS_SIZE;
            
            public int DA_SIZE_MODE;
            
            public int DA_PXL_MAGNIF_RATIO;
            
            public int DA_TLHC;
            
            public int DA_BRHC;
            
            public int DA_TLHC_BRHC;
            
            public int DA_PXL_ASPECT_RATIO;
            
            public int DA_PXL_SPACING;
            
            public int DA_INTERP_METHOD;
            
            public int WIN_SIZE;
            
            public int ST_HORIZONTAL_FLIP;
            
            public int ST_ROTATION;
            
            public int ST_TWIST;
            
            public int IAP_INTEGER;
            
            public int IAP_FLOAT;
            
            public int IAP_SIZE;
            
            public int IAP_POINT;
            
            public int IAP_RECTANGLE;
            
            public int IAP_TWIST;

            /// <summary>
            /// Used by getInstance to build the Names instance the first time a connection asks for
            /// it.
            /// </summary>
            private static readonly Association.Factory FACTORY 
              = (new NamesFactory());

             /**
             * Construct a Names for the specified Connection.
             *
             * @param connection the Connection
             */
             private Names(Connection connection) : base(connection) 
             {
                // Preloading hands the whole names list to the base class before any single get
                // call in init.
                preload(GeometricTransformer.Names.names);
             }

             /// <summary>
             /// Resolves each id only while it is still zero. Every new GeometricTransformer calls
             /// this on the shared instance, so after the first call each check is a plain field
             /// test. Each string passed to get also appears in the preload list.
             /// </summary>
             public virtual void init() 
             {
                if(DEVICE_PXL_SPACING == 0) 
                {
                    DEVICE_PXL_SPACING = get("GeometricTransformer.devi" +
                        "cePixelSpacing");
                }
                if(RAS_SIZE == 0) 
                {
                    RAS_SIZE = get("GeometricTransformer.rasterSize");
                }
                if(DA_SIZE_MODE == 0) 
                {
                    DA_SIZE_MODE = get(
                        "GeometricTransformer.presentationSizeMode");
                }
                if(DA_PXL_MAGNIF_RATIO == 0) 
                {
                    DA_PXL_MAGNIF_RATIO = get("GeometricTransformer." +
                        "magnificationRatio");
                }
                if(DA_TLHC == 0) 
                {
                    DA_TLHC = get(
                        "GeometricTransformer.topLeftHandCorner");
                }
                if(DA_BRHC == 0) 
                {
                    DA_BRHC = get(
                        "GeometricTransformer.bottomRightHandCorner");
                }
                if(DA_TLHC_BRHC == 0) 
                {
                    DA_TLHC_BRHC = get(
                        "GeometricTransformer.topLeftBottomRightCorners");
                }
                if(DA_PXL_SPACING == 0) 
                {
                    DA_PXL_SPACING = get("GeometricTransformer.pixelSpac" +
                        "ing");
                }
                if(DA_PXL_ASPECT_RATIO == 0) 
                {
                    DA_PXL_ASPECT_RATIO = get("GeometricTransformer.pixel" +
                        "AspectRatio");
                }
                if(DA_INTERP_METHOD == 0) 
                {
                    DA_INTERP_METHOD = get("GeometricTransformer.interpo" +
                        "lation");
                }
                if(ST_HORIZONTAL_FLIP == 0) 
                {
                    ST_HORIZONTAL_FLIP = get(
                        "GeometricTransformer.horizontalFlip");
                }
                if(ST_ROTATION == 0) 
                {
                    ST_ROTATION = get("GeometricTransformer.imageRotatio" +
                        "n");
                }
                if(ST_TWIST == 0) 
                {
                    ST_TWIST = get("GeometricTransformer.twist");
                }
                if(WIN_SIZE == 0) 
                {
                    WIN_SIZE = get("GeometricTransformer.windowSize");
                }
                if(IAP_INTEGER == 0) 
                {
                    IAP_INTEGER = get("IAP_INTEGER");
                }
                if(IAP_FLOAT == 0) 
                {
                    IAP_FLOAT = get("IAP_FLOAT");
                }
                if(IAP_SIZE == 0) 
                {
                    IAP_SIZE = get("<property inputFormat=\"Int\"><value>" +
                        "Width</value><value>Height</value></property>");
                }
                if(IAP_POINT == 0) 
                {
                    IAP_POINT = get("<property inputFormat=\"Float\"><valu" +
                        "e>x</value><value>y</value></property>");
                }
                if(IAP_RECTANGLE == 0) 
                {
                    IAP_RECTANGLE = get("<property inputFormat=\"Float\"><" +
                        "value>x1</value><value>y1</value><value>x2</value><" +
                        "value>y2</value></property>");
                }
                if(IAP_TWIST == 0) 
                {
                    IAP_TWIST = get(TWIST_TYPE);
                }
            }

             /**
             * Return the sole instance of this Class for the supplied
             * Connection.
             *
             * @param connection the Connection for which this shared Object is
             * required
             * @return the shared instance
             */
            public static GeometricTransformer.Names getInstance(Connection connection) 
            {
                // The association store returns the Names already held under KEY, or builds one
                // through FACTORY with the connection as its argument.
                return ((Names)connection.getAssociation().get(
                    KEY, FACTORY, connection));
            }

            public class NamesFactory : Association.Factory 
            {
                public virtual object newInstance(
                    string key,
                    object args)
                {
                    // args is the connection that getInstance passed through the association
                    // store.
                    return new GeometricTransformer.Names((Connection)args);
                }
            }
        }

        /// <summary>
        /// Display-area sizing modes. ScaleToFit fits the displayed area into the window, Magnify
        /// uses the magnification ratio, and TrueSize, the fallback branch in calculate, uses pixel
        /// and device spacing.
        /// </summary>
        public sealed class Policy : lornevia.toolkit.utility.Ordinal 
        {
            /// <summary>
            /// Registry filled by the constants below through the base constructor; lookup searches
            /// it.
            /// </summary>
            private static readonly java.util.Vector ordinals 
              = new java.util.Vector();
            
            public static readonly Policy ScaleToFit 
              = new Policy("ScaleToFit");
            
            public static readonly Policy TrueSize 
              = new Policy("TrueSize");
            
            public static readonly Policy Magnify 
              = new Policy("Magnify");
            
             private Policy(string name) : base(name, ordinals) 
             {}

            /// <summary>
            /// Finds the registered policy whose name matches.
            /// </summary>
            public static Policy getPolicy(string name) 
            {
                return (Policy)lookup(name, ordinals);
            }
        }

        /// <summary>
        /// Resampling method sent by setInterpolation; it plays no part in the computed matrices.
        /// </summary>
        public sealed class InterpolationPolicy : lornevia.toolkit.utility.Ordinal
        {
            private static readonly java.util.Vector ordinals = new java.util.Vector();
            
            public static readonly InterpolationPolicy Replicate 
              = new InterpolationPolicy("Replicate");
            public static readonly InterpolationPolicy Bilinear 
              = new InterpolationPolicy("Bilinear");
            public static readonly InterpolationPolicy Bicubic 
              = new InterpolationPolicy("Bicubic");

            private InterpolationPolicy(string name) : base(name, ordinals) 
            {}
        }

        /// <summary>
        /// Quarter turns, each carrying its angle in degrees as its ordinal value.
        /// </summary>
        public sealed class Turn : lornevia.toolkit.utility.Ordinal 
        {
            private static readonly java.util.Vector ordinals = new java.util.Vector();
            
            public static readonly Turn ZeroDegrees 
              = new Turn("ZeroDegrees", 0);
            
            public static readonly Turn NinetyDegrees 
              = new Turn("NinetyDegrees", 90);
            
            public static readonly Turn OneHundredEightyDegrees 
              = new Turn("OneHundredEightyDegrees", 180);
            
            public static readonly Turn TwoHundredSeventyDegrees 
              = new Turn("TwoHundredSeventyDegrees", 270);

            private Turn(string name, int value) : base(name, value, ordinals) {}

            /// <summary>
            /// Finds the registered turn by its degree value.
            /// </summary>
            public static Turn getTurn(int angle) 
            {
                return (Turn)lookup(angle, ordinals);
            }
        }

        /// <summary>
        /// Turns the owner's state into a forward matrix from image to screen and a reverse matrix
        /// from screen to image. The matrices are cached until serial, the window size or the
        /// display mode changes.
        /// </summary>
        private sealed class Transformation 
        {
            /// <summary>
            /// The owner's serial as seen at the last evaluation.
            /// </summary>
            private int sequence;

            private java.awt.Dimension window;

            private bool display;

            /// <summary>
            /// Column-major 3x3 layout: screen x = f[0]*x + f[3]*y + f[6] and screen y = f[1]*x +
            /// f[4]*y + f[7]. The reverse matrix uses the same layout.
            /// </summary>
            private double[] forward;

            private double[] reverse;

            /// <summary>
            /// Image-side zoom factors, set by calculate from the owner's policy.
            /// </summary>
            private double xzoom;

            private double yzoom;

            private double xshift;

            private double yshift;

            /// <summary>
            /// Device-side zoom factors; calculate sets them to 1.0 except under TrueSize.
            /// </summary>
            private double uzoom;

            private double vzoom;

            private double ushift;

            private double vshift;

            /// <summary>
            /// Twist centre measured from the raster centre; 0 when there is no twist.
            /// </summary>
            private double xcentre;

            private double ycentre;

            private double rotation;

            private GeometricTransformer owner;

             private void evaluate(java.awt.Dimension window, bool isDisplay) 
             {
                // The matrices are recomputed only when a setter has bumped serial since the last
                // evaluation, or the window size or display mode changed; otherwise the cached forward and reverse
                // arrays are reused. Because sequence starts at -1 and serial at 0, the first call
                // always computes.
                if(sequence == (this.owner.serial) && this.window.Equals(window) && this.display == isDisplay) 
                {
                    return;
                }
                sequence = this.owner.serial;
                this.display = isDisplay;
                this.window.setSize(window);
                calculate();
                // calculate has already run against the unadjusted window. Only the size handed to
                // the native call goes through ScreenWindow.adjustWidth in display mode, and the
                // height is passed as given.
                int W = !(isDisplay) ? window.width : 
                    ScreenWindow.adjustWidth(window.width);
                int H = window.height;
                int orientation;
                // A flip mirrors the quarter turns: 90 is sent as -90, and 270 (normally -90) is
                // sent as 90. 0 and 180 are the same with or without a flip.
                if(this.owner.turn == Turn.ZeroDegrees) 
                {
                    orientation = 0;
                }
                else if(this.owner.turn == Turn.NinetyDegrees) 
                {
                    orientation = !(this.owner.flip) ? 90 : -90;
                }
                else if(this.owner.turn == Turn.OneHundredEightyDegrees) 
                {
                    orientation = 180;
                }
                else 
                {
                    orientation = !(this.owner.flip) ? -90 : 90;
                }
                // The flip goes in as a sign, 1 for normal and -1 for mirrored. The forward and
                // reverse arrays are filled in place, so the cached matrices change only here.
                GeometricTransformer.GetTransforms(xzoom, yzoom, xshift, yshift, 
                    this.owner.raster.width, this.owner.raster.height, uzoom, vzoom, ushift, 
                    vshift, W, H, xcentre, ycentre, rotation, !(this.owner.flip) ? 1 : 
                    (-1), orientation, forward, reverse);
            }

             public java.awt.Point toScreen(java.awt.geom.Point2D p, java.awt.Dimension window, bool isDisplay) 
             {
                this.evaluate(window, isDisplay);
                // Applies the forward matrix and rounds each coordinate to the nearest whole
                // pixel.
                return new java.awt.Point(((int)(java.lang.Math.round(this.forward[0] * 
                    p.getX() + this.forward[3] * p.getY() + this.forward[6]))), 
                    ((int)(java.lang.Math.round(this.forward[1] * p.getX() + this.forward[4] * 
                    p.getY() + this.forward[7]))));
            }

            public double[] getImageToScreen(java.awt.Dimension window, bool isDisplay)
            {
                this.evaluate(window, isDisplay);
                double[] retValue = new double[] {this.forward[0], this.forward[1], this.forward[3], this.forward[4], this.forward[6], 
                    this.forward[7]};
                return retValue;
            }

            public java.awt.geom.Point2D toImage(java.awt.Point p, java.awt.Dimension window, bool isDisplay)
            {
                this.evaluate(window, isDisplay);
                // Applies the reverse matrix without rounding, so image coordinates keep their
                // fractional part.
                return new java.awt.geom.Point2D.Double(this.reverse[0] * ((double)(p.x)) + this.reverse[3] * 
                    ((double)(p.y)) + this.reverse[6], this.reverse[1] * ((double)(p.x)) + 
                    this.reverse[4] * ((double)(p.y)) + this.reverse[7]);
            }

            private void calculate()
            {
                java.awt.geom.Point2D tl = new java.awt.geom.Point2D.Double(this.owner.tlhc.getX(), this.owner.tlhc.getY());
                java.awt.geom.Point2D br = new java.awt.geom.Point2D.Double(this.owner.brhc.getX(), this.owner.brhc.getY());
                // Under a 90 or 270 degree turn, the window's width and height swap roles in the
                // fit.
                bool turn90 = this.owner.turn == Turn.NinetyDegrees || this.owner.turn == 
                    Turn.TwoHundredSeventyDegrees;
                if(this.owner.policy == Policy.ScaleToFit) 
                {
                    // Example: corners (1,1) to (512,256) with square pixels in an 800x600 window
                    // give dw 512 and dh 256. The ratio is min(1.5625, 2.34375) = 1.5625. With a
                    // 90 degree turn it becomes min(600/512, 800/256) = 1.171875.
                    double dw = System.Math.Abs(br.getX() - tl.getX()) + 1;
                    dw *= this.owner.aspectNormalized.x;
                    double dh = System.Math.Abs(br.getY() - tl.getY()) + 1;
                    dh *= this.owner.aspectNormalized.y;
                    double wW = !(turn90) ? window.width : window.height;
                    double wH = !(turn90) ? window.height : window.width;
                    double ratio = System.Math.Min(wW / dw, wH / dh);
                    xzoom = ratio * (this.owner.aspectNormalized.x);
                    yzoom = ratio * (this.owner.aspectNormalized.y);
                    uzoom = 1.0;
                    vzoom = 1.0;
                }
                else if(this.owner.policy == Policy.Magnify) 
                {
                    xzoom = this.owner.magnification * (this.owner.aspectNormalized.x);
                    yzoom = this.owner.magnification * (this.owner.aspectNormalized.y);
                    uzoom = 1.0;
                    vzoom = 1.0;
                }
                else 
                {
                    // TrueSize: zoom comes from the physical pixel spacing, and device spacing
                    // enters as its reciprocal through uzoom and vzoom.
                    xzoom = this.owner.pixelspacing[(0)];
                    yzoom = this.owner.pixelspacing[(1)];
                    uzoom = 1.0 / this.owner.devicespacing[(0)];
                    vzoom = 1.0 / this.owner.devicespacing[(1)];
                }
                // Each shift moves the centre of the displayed area onto the centre of the raster;
                // see shift for a worked case.
                this.xshift = this.shift(tl.getX(), br.getX(), this.owner.raster.width / 2.0);
                this.yshift = this.shift(tl.getY(), br.getY(), this.owner.raster.height / 2.0);
                // The twist applies only when its angle is nonzero and no quarter turn is set;
                // otherwise rotation and centre are zeroed.
                if(this.owner.twist[1] == 0 || this.owner.turn != Turn.ZeroDegrees) 
                {
                    this.rotation = 0.0;
                    this.xcentre = 0.0;
                    this.ycentre = 0.0;
                }
                else 
                {
                    // Example: a cx of 300 in a 512-wide raster gives an xcentre of 300 - 256 =
                    // 44.
                    this.xcentre = this.owner.twist[2] - this.owner.raster.width * 0.5;
                    this.ycentre = this.owner.twist[3] - this.owner.raster.height * 0.5;
                    this.rotation = this.owner.twist[1];
                }
            }

             public double shift(double nearest, double farthest, double center) 
             {
                // Example: nearest 101 and farthest 300 with centre 256 give 100 + 100 - 256 =
                // -56, so the returned shift is 56. For the whole 512 raster, corners 1 and 512
                // give 0. A centre of zero, as from an empty raster dimension, gives no shift.
                double Shift = center == 0 ? 0 : nearest - (1) + (farthest - (nearest - 
                    (1))) / 2 - center;
                return -Shift;
            }

            /// <summary>
            /// Starts with identity matrices and neutral zoom, shift and rotation values. A
            /// sequence of -1 cannot equal a serial that only counts up from 0.
            /// </summary>
            public Transformation(GeometricTransformer outer) 
            {
                owner = outer;
                sequence = -1;
                window = new java.awt.Dimension();
                this.forward = new double[] {1.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 1.0};
                this.reverse = new double[] {1.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 1.0};
                this.xzoom = 1.0;
                this.yzoom = 1.0;
                this.xshift = 0.0;
                this.yshift = 0.0;
                this.uzoom = 1.0;
                this.vzoom = 1.0;
                this.ushift = 0.0;
                this.vshift = 0.0;
                this.xcentre = 0.0;
                this.ycentre = 0.0;
                this.rotation = 0.0;
            }
        }
    }
}
