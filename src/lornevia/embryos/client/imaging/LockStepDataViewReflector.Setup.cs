using System;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.core;
using java.lang;
using java.util;

namespace lornevia.embryos.client.imaging
{
    public partial class LockStepDataViewReflector
    {
        /// <summary>Raises the recorded changes of the inner view, once per burst.</summary>
        private readonly Absorber absorber;

        /// <summary>The items of the render query of a planar image: its series and SOP instance.</summary>
        private const string Items2D =
            "<codec><item name=\"id\" tag=\"0020000E\"/><item name=\"sop\" tag=\"00080018\"/></codec>";

        /// <summary>
        /// The items of the render query of a reformatted image: its series, the plane it cuts
        /// (orientation, position, size, spacing, thickness, interpolation) and its volume.
        /// </summary>
        private const string ItemsMpr =
            "<codec><item name=\"id\" tag=\"0020000E\"/><item name=\"ori\" tag=\"00200037\"/>" +
            "<item name=\"pos\" tag=\"00200032\"/><item name=\"rows\" tag=\"00280010\"/>" +
            "<item name=\"cols\" tag=\"00280011\"/><item name=\"sp\" tag=\"00280030\"/>" +
            "<item name=\"th\" tag=\"20075107\"/><item name=\"in\" tag=\"20075105\"/>" +
            "<item name=\"vol\" tag=\"20075110\"/><item name=\"vs\" tag=\"20075262\"/></codec>";

        static LockStepDataViewReflector()
        {
            prAspects = new int[]
                            {
                                7340033, // graphic annotations
                                0x00700060, // graphic layers
                                0x0070005A, // displayed area
                                0x00283110, // softcopy VOI LUT
                                536940648 // render
                            };
        }

        public LockStepDataViewReflector()
        {
            this.inner = new DataViewlet(new ImageIdComparator(this));
            this.inputDvMap = new HashMap();
            this.sentries = new HashMap();
            this.encipher2D = new PlanarImageEncipher(this, new java.io.StringReader(Items2D));
            this.encipherMpr = new MprImageEncipher(this, new java.io.StringReader(ItemsMpr));
            this.imageListener = new ImageStateListener(this);
            this.innerStateListener = new InnerStateListener(this);
            this.outerStateListener = new OuterStateListener(this);
            this.absorber = new Absorber(this);
            if (imageTemplate == null)
            {
                imageTemplate = template();
            }
            // One input port taking any number of views, each on a pin named by its index.
            this.portal = new PortalImpl(this, new Port.Definition[] {
                new Port.Definition(INPUT, true, Integer.MAX_VALUE,
                    new java.lang.Class[] {java.lang.Class.FromType(typeof(DataView))} ) } );
            this.inputSink = new InputPortListener(this);
            this.inner.addListener(new InnerChangeListener(this));
            port(INPUT).addListener(this.inputSink);
        }

        /// <summary>
        /// The data every reflected image is completed with: the 3D render set holding the
        /// geometry (with its base plane) and the volume of the image.
        /// </summary>
        private DataSet template()
        {
            Infospace infospace = ContextBroker.infospace();
            DataSet image = infospace.createDataSet(Dicom.Image);
            DataSet render = infospace.createDataSet("volume:Render3D");
            DataSet geometry = infospace.createDataSet("volume:Geometry");
            DataSet plane = infospace.createDataSet("volume:BasePlane");
            plane.add(537350422, new double[]{0, 0, 0});
            plane.add(537350423, new double[]{0, 0, 1});
            plane.add(537350424, new double[]{0, 1, 0});
            geometry.add(537350408, plane);
            render.add(537350402, geometry);
            render.setAt(537350403, 0, infospace.createDataSet("volume:Volume"));
            image.add(537350401, render);
            return image;
        }

        /// <summary>
        /// A variable rescale slope of a stack is carried to the rendering of its input image.
        /// </summary>
        private void update2DImageRescaleSlope(StackDataView view, DataSet image, DataSet vRDSet)
        {
            object slope = vRDSet.getAspect(view, 1074597890);
            if (slope != null)
            {
                vRDSet.setAspect(imaging(), 1074597890, slope);
            }
        }

        public partial class InputPortListener
        {
            /// <summary>
            /// Registers the view under the name of its pin, listens to it and reflects its
            /// image.
            /// </summary>
            public virtual void connected(Pin pin)
            {
                DataView dv = (DataView) pin.wire();
                owner.inputDvMap.put(pin.name(), dv);
                dv.addListener(new InputChangeListener(this));
                owner.inputChanged(dv);
            }
        }

        public partial class ImageStateListener
        {
            /// <summary>
            /// A moved plane of a reflected image makes it reflect the input image that now
            /// matches it best.
            /// </summary>
            public virtual void occurred(object sender, StateChangeEvent e)
            {
                for (int k = 0; k < owner.inner.length(0); k++)
                {
                    DataNode image = owner.inner.image(new DataPoint(k));
                    if (sender == PlaneUtils.geometry(image) || sender == PlaneUtils.baseplane(image))
                    {
                        owner.reconcile(image);
                        return;
                    }
                }
            }
        }

        public partial class InnerStateListener
        {
            /// <summary>
            /// A changed input presentation is copied to the presentation of the reflected image
            /// paired with its image.
            /// </summary>
            public virtual void occurred(object sender, StateChangeEvent e)
            {
                for (int j = 0; j < e.size(); j++)
                {
                    if (!(e.get(j) is AttributeStateChange))
                    {
                        continue;
                    }
                    for (int k = 0; k < owner.inner.length(0); k++)
                    {
                        DataNode image = owner.inner.image(new DataPoint(k));
                        if (owner.presentation((DataNode) image.getAspect(volumeCtxt(), 1074221059)) == sender)
                        {
                            DataSet outerPS = owner.presentation(image);
                            outerPS.removeListener(owner.outerStateListener);
                            owner.synchronizePresentations((DataSet) sender, outerPS, true);
                            outerPS.addListener(owner.outerStateListener);
                            break;
                        }
                    }
                    break;
                }
            }
        }
    }
}
