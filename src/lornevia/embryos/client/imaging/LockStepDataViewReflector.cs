/*
 * Builds a data view whose images mirror the first image of each input data view registered in
 * inputDvMap. The input views are keyed by a numeric string id, which is also the reflected
 * image's position in inner. When an input reports an added, removed or reset change, inputChanged
 * drops the old reflected image for that id, and createImage copies the input's first image under
 * a shared shadow series. reconcile then chains rasters, copies geometry and rescale attributes,
 * links the pair through a volume-context aspect and synchronizes their presentations.
 * Presentation listeners keep the pair in step in both directions afterwards. DataView queries
 * forward to inner and Portal calls to portal, while the two encipher classes take selected tags
 * from the reflected image.
 */
using System;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.net;
using lornevia.net.client;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;
using lornevia.core;
using lornevia.util;
using java.lang;
using java.util;
using java.io;

namespace lornevia.embryos.client.imaging
{
    /// <summary>
    /// A data view whose contents depend upon the data view(s) connected to its input port. It
    /// contains two basic data views: "reflected" image data view and "reflected" image parent
    /// series data view. Each input DataView will be paired with a reflected image data view
    /// (each one will contain exactly one image) in the result LockStepDataViewReflector DataView.
    /// </summary>
    public partial class LockStepDataViewReflector : lornevia.data.DataView, lornevia.core.Portal, lornevia.net.client.TransientBulkCache.Master
    {
        /// <summary>
        /// Reflected images, one per input id. outerImage and InputPortListener.disconnected read
        /// the image at position k as the one for id k, so positions must stay equal to the numeric
        /// ids.
        /// </summary>
        private lornevia.data.DataViewlet inner;

        /// <summary>
        /// map key is the id of the reflected volume image (i.e. a counter starting from 0).
        /// Map value is the DataView that is connected to the input pin that corresponds
        /// to the image represented by key i.e. the one at indexnumber.
        /// </summary>
        private java.util.HashMap inputDvMap;

        /// <summary>
        /// Keys are the image ids of the reflected images, values are the domain sentries.
        /// Sentries should be disposed when the corresponding image is no longer needed.
        /// </summary>
        private java.util.HashMap sentries;

        /// <summary>
        /// The shadow copy of the image series. This is used when reflecting an image.
        /// </summary>
        private lornevia.data.model.DataNode series;

        /// <summary>
        /// Encoder that cipher uses for inputs that are not LockStepMpr and whose geometry value
        /// 537350407 is at most 1.0.
        /// </summary>
        private lornevia.net.client.ImageEncipher encipher2D;

        /// <summary>
        /// Encoder that cipher uses for LockStepMpr inputs, or for any input whose geometry value
        /// 537350407 exceeds 1.0.
        /// </summary>
        private lornevia.net.client.ImageEncipher encipherMpr;

        /// <summary>
        /// Template passed to complete() on each newly reflected image in createImage.
        /// </summary>
        private static lornevia.data.model.DataSet imageTemplate;

        /// <summary>
        /// The input port of the reflector facilitating the addition of multiple DataViews.
        /// </summary>
        public const string INPUT = "#InputPort";

        /// <summary>
        /// Every Portal member of this class forwards to this object.
        /// </summary>
        private readonly lornevia.core.PortalImpl portal;

        /// <summary>
        /// The input sink.
        /// </summary>
        private readonly Portal.Listener inputSink;

        /// <summary>
        /// The state transition listener that responds to changes in the state of the images when new ones appear.
        /// </summary>
        private StateChangeListener imageListener;

        /// <summary>
        /// Added to each input image's presentation by reconcile and removed from it by
        /// dispose(DataNode).
        /// </summary>
        public StateChangeListener innerStateListener;

        /// <summary>
        /// Added to each reflected image's presentation. reconcile detaches it while it rewrites
        /// that presentation, and dispose(DataNode) removes it.
        /// </summary>
        public StateChangeListener outerStateListener;

        /// <summary>
        /// Presentation attribute tags kept in step between the input and the reflected presentations.
        /// </summary>
        private static readonly int[] prAspects;

        /// <summary>
        /// </summary>
        /// <param name="dv">
        /// DataView of the input. Is the image dataview that has replaced the old (perhaps empty) data
        /// view in the input.
        /// </param>
        private void inputChanged(lornevia.data.DataView dv)
        {
            {
                // find the id under which this input is registered
                string dvId = "";
                // Reverse lookup by reference equality of the map value, giving the id of the pin
                // this view is connected to. The cost grows with the number of inputs.
                Iterator itr = this.inputDvMap.entrySet().iterator();
                while (itr.hasNext())
                {
                    Map.Entry ent = (Map.Entry) itr.next();
                    if (ent.getValue() == dv)
                    {
                        dvId = (string) ent.getKey();
                        break;
                    }
                }
                // A view not found in the map leaves dvId empty, and the change is ignored.
                if (dvId.Equals(""))
                {
                    return;
                }
                int i;
                lornevia.data.model.DataSet ims;
                // Removes the existing reflected image carrying the same id before a replacement
                // is built. The loop stops at the first match.
                for (i = 0; i < this.inner.length(0); i++)
                {
                    ims = this.inner.image(new lornevia.data.DataPoint(i));
                    if (((string) ims.getStringAt(5506048, 0)).Equals(dvId))
                    {
                        this.dispose((DataNode) ims);
                        break;
                    }
                }
                // reflect a single image
                DataNode newIm = this.createImage(dvId, dv);
                // A null result means the input view had no image at position 0. In that case the
                // old image has already been removed and the slot is left empty.
                if (newIm != null)
                {
                    // The image must be in inner before presentation(newIm) is called, because
                    // presentation(DataNode) consults inner only for images it contains and
                    // otherwise searches the input views.
                    this.inner.put(newIm, null);
                    DataSet pr = this.presentation(newIm);
                    pr.addListener(this.outerStateListener);
                    // Runs last, once the image is in inner and its presentation already has the
                    // outer listener attached.
                    this.reconcile(newIm);
                }
                return;
            }
        }

        /// <summary>
        /// Create a single reflected image from a NON NULL input image
        /// </summary>
        /// <param name="imageId">
        /// Integer id of the image in the sequence of input images
        /// </param>
        /// <param name="dv">
        /// DataView of the input. Is the image dataview that has replaced the old (perhaps empty) data
        /// view in the input.
        /// </param>
        private DataNode createImage(string imageId, lornevia.data.DataView dv)
        {
            {
                DataNode result;
                // Only the input's image at position 0 is reflected, whatever its length.
                DataNode qq = dv.image(new DataPoint(0));
                if (qq == null)
                {
                    // An empty input clears the shared series shadow, so the next reflected image
                    // gets a freshly cloned ancestor chain.
                    this.series = null;
                    return null;
                }
                // While series stays non-null, every reflected image is parented to the same
                // shadow chain, which was cloned from the ancestors of whichever input image came
                // first.
                if (this.series == null)
                {
                    this.series = this.cloneImageSeries(qq);
                }
                // The copy keeps the input's attributes but gets the shadow series as parent and a
                // freshly generated UID at 524312. It also stores the pin id as a string at
                // 5506048, which inputDataView, dispose and ImageIdComparator read back.
                DataNode newImage = (DataNode) qq.copy();
                newImage.setParent(this.series);
                newImage.setAt(524312, 0, uidgen().getNextUID());

                newImage.setAt(5506048, 0, imageId);

                newImage.complete(imageTemplate);
                
                // For stack inputs, the data set at 537350401 is marked "2D" at 537350473 and the
                // base plane orientation is fixed. The fix runs inside beginUpdate/endUpdate, so
                // listeners see it as one update.
                if (dv is StackDataView)
                {
                    DataSet pl = newImage.getDataSetAt(537350401, 0, null);
                    if (pl != null)
                    {
                        pl.setAt(537350473, 0, "2D");

                        DataSet basePlane = PlaneUtils.baseplane(newImage);
                        basePlane.beginUpdate();
                        PlaneUtils.fixBasePlaneOrientation(basePlane, newImage);
                        basePlane.endUpdate();
                    }
                }
                // The input view is cast to TransientBulkDataView. Its render series is stored at
                // 537350400 inside the image's 537350401 data set.
                DataSet drvInner =
                    ((TransientBulkDataView) dv).createRenderSeries();
                
                newImage.getDataSetAt(537350401, 0, null).setAt(537350400, 0, drvInner);

                {
                    // A sentry with an accept-all qualifier watches the new image through
                    // imageListener. HashMap.put replaces any earlier sentry stored under the same
                    // id.
                    lornevia.data.model.DataDomainSentry temp_sentry = new DataDomainSentry
                                                                           (newImage,
                                                                            new AcceptAllQualifier(this));
                    temp_sentry.addListener(this.imageListener);
                    this.sentries.put(imageId, temp_sentry);
                }
                result = newImage;
                return result;
            }
        }

        /// <summary>
        /// When a new image is created, a new copy of the shadow of the image series is created.
        /// </summary>
        /// <returns>
        /// the the image series
        /// </returns>
        private DataNode cloneImageSeries(DataNode image)
        {
            {
                DataNode result;
                DataNode imgSeries = null;

                // create a root / patient / study / series chain, each the parent of the next
                string[] createTypes = new string[]
                                            {
                                                Dicom.Root,
                                                Dicom.Patient,
                                                Dicom.Study, Dicom.Series
                                            };
                int i;
                DataNode node;
                // Each new node is parented to the previously created one. Root gets a null parent
                // at i=0, and at i=3 the series node gets the study as parent, leaving imgSeries
                // pointing at the series node.
                for (i = 0; i < createTypes.Length; i++)
                {
                    node = (DataNode) this.infospace().createDataSet(createTypes[i]);
                    node.setParent(imgSeries);
                    imgSeries = node;
                }

                DataNode newParent = imgSeries;
                DataNode currentParent = newParent;
                // Walks the input image's ancestors and the shadow chain upward together. Input
                // series attributes go to the shadow series, study to study, and so on, one level
                // per iteration.
                DataNode currentParentInOld = image.getParent();

                //  loop, creating a copy of each ascending ancestor of the current image

                while (currentParentInOld != null)
                {
                    LockStepDataViewReflector.shallowCopyAttributes(currentParent, currentParentInOld);
                    currentParentInOld = currentParentInOld.getParent();
                    currentParent = currentParent.getParent();
                }
                result = newParent;
                return result;
            }
        }

        /// <summary>
        /// Passes each attribute of from, by index, to to.set. Attributes of to that from does not
        /// carry are not removed here.
        /// </summary>
        public static void shallowCopyAttributes(lornevia.data.model.DataSet to, lornevia.data.model.DataSet from)
        {
            {
                int i;
                for (i = 0; i < from.size(); i++)
                {
                    to.set(from.getAt(i));
                }
            }
        }

        /// <summary>
        /// Reconcile the state of the reflected image node with that of its related input node.
        /// </summary>
        private void reconcile(lornevia.data.model.DataSet image)
        {
            {
                // Binding first makes the raster aspect 1074598148 available for the lookup below.
                imaging().bind(image); //make sure Raster was instantiated

                Raster individ = (Raster) image.aspects (imaging()).get(1074598148);
                // The input image is found by asking the view registered under this image's id for
                // its bestMatch. It is null when no view is registered for the id or the view
                // finds no match.
                lornevia.data.model.DataSet vRDSet = this.inputImage(image);

                if (vRDSet == null)
                {
                    // With no input image the raster is only disconnected. Attributes, link aspect
                    // and presentations stay as they were.
                    individ.setInput(null);
                }
                else
                {
                    TransientBulkDataView view = this.inputDataView(image);
                    bool imageChanged = true;

                    imaging().bind(vRDSet);
                    //prepare postinput raster
                    if (vRDSet.aspects(imaging()).contains(1074598148))
                    {
                        Raster inprocess = (Raster) vRDSet.aspects(imaging()).get(1074598148);
                        imageChanged = inprocess.Equals((object) individ.getInput());
                        if ((view is StackDataView) && ((StackDataView) view).variableRescaleSlope)
                        {
                            this.update2DImageRescaleSlope((StackDataView) view, image, vRDSet);
                        }                        
                        
                        individ.setInput(inprocess);
                    }

                    cache()
                        .promote(vRDSet);

                    // Attribute copies, the link aspect and the slope aspect are applied inside
                    // one update.
                    image.beginUpdate();

                    int[] reflectedAttrs;
                    // Stack inputs also carry instance number and slice location across. Any
                    // listed attribute missing on the input is skipped, leaving the reflected
                    // image's own value in place.
                    if (view is StackDataView)
                        reflectedAttrs = new int[]{2097207, //image orientation
                                                2097202, //image position patient
                                                2097171, //instance number
                                                2101313, //slice location
                                                2625618, //rescale intercept
                                                2625619 //rescale slope
                                                };
                    else
                        reflectedAttrs = new int[]{2097207, //image orientation
                                                2097202, //image position patient
                                                2625618, //rescale intercept
                                                2625619 //rescale slope
                                                };
                    
                    int i;
                    lornevia.data.model.DataAttribute at;
                    for (i = 0; i < reflectedAttrs.Length; i++)
                    {
                        at = vRDSet.get(reflectedAttrs[i]);
                        if (at != null)
                            image.set(at);
                    }

                    // Aspect 1074221059 links the reflected image to its input image. isDisplayed,
                    // dispose(DataNode), OuterStateListener and InputChangeListener read this link
                    // back.
                    image.setAspect(volumeCtxt(), 1074221059, vRDSet);
                    
                    // For variable-slope stacks, the input's rescale slope (default 1.0) is also
                    // stored as a Float aspect in the imaging context.
                    if (view is StackDataView && ((StackDataView) view).variableRescaleSlope) {
                        image.setAspect(imaging(), 1074597890,
                            new java.lang.Float(
                                    ((double) vRDSet.getDoubleAt(2625619, 0, 1.0))));
                    }

                    image.endUpdate();

                    // Now for presentations:
                    lornevia.data.model.DataSet innerPS = this.presentation((DataNode) vRDSet);
                    lornevia.data.model.DataSet outerPS = this.presentation((DataNode) image);

                    // The outer listener is detached while the outer presentation is rewritten, so
                    // these edits do not trigger OuterStateListener to copy them back into the
                    // input presentation. It is reattached afterwards.
                    outerPS.removeListener(this.outerStateListener);
                    // Removing 7340033 first means synchronizePresentations finds it absent on the
                    // outer side. It then sets the inner attribute outright instead of merging
                    // lists.
                    outerPS.remove(7340033);

                    this.synchronizePresentations(innerPS, outerPS, true);

                    outerPS.addListener(this.outerStateListener);
                    innerPS.addListener(this.innerStateListener);
                }
                return;
            }
        }

        /// <summary>
        /// Grabs the raster properties that we need necessary to adapt the Raster to the
        /// paging hack.
        /// </summary>
        /// <param name="image">
        /// DataSet image
        /// </param>
        private void updateRasterProperties(lornevia.data.model.DataSet image)
        {
            {
                // Binding first makes the raster aspect 1074598148 available for the lookup below.
                imaging().bind(image); //make sure Raster was instantiated
                Raster individ = (Raster) image.aspects (imaging()).get(1074598148);

                ImageCalculator calculator = new ImageCalculator(image);
                CrossReference.setRasterPixelSize(individ, calculator.pixelsize());

                // Slice thickness in pixels is the plane distance divided by the first pixel-size
                // component. For example, a distance of 2.0 with a pixel size of 0.5 gives 4.0,
                // written at index 0 under the connection's thickness tag.
                double pldist = (double) (PlaneUtils.geometry(image).getDoubleAt(537350407, 0, 0.0));
                int thicknessTag = CrossReference.getRasterThicknessTag(individ.connection);
                int index = 0;

                float[] thickness = new float[1];
                thickness[0] = (float) (pldist / (double) (calculator.pixelsize()[0]));
                individ.setProperty(thicknessTag, index, thickness);
                // The calculator is disposed only after both uses of pixelsize() above.
                calculator.dispose();
                return;
            }
        }

        /// <returns>
        /// DataSet
        /// </returns>
        public virtual DataSet inputImage(lornevia.data.model.DataSet image)
        {
            {
                DataSet result;
                TransientBulkDataView view = this.inputDataView(image);
                // Returns null when no input view is registered under the image's id.
                result = view == null ? null : view.bestMatch(image);
                return result;
            }
        }

        /// <returns>
        /// DataSet
        /// </returns>
        public virtual DataSet next(lornevia.data.model.DataSet image, bool forward)
        {
            {
                DataSet result;
                DataSet nextDataSet = null;
                TransientBulkDataView view = this.inputDataView(image);

                // Stepping is delegated to the input view owning this image's id. The result is
                // null when there is none.
                if (view != null) nextDataSet = view.next(image, forward);
                result = nextDataSet;
                return result;
            }
        }

        /// <returns>
        /// boolean
        /// </returns>
        public virtual bool isDisplayed(lornevia.data.model.DataSet image)
        {
            {
                // The image counts as displayed only if some input view reports it current and the
                // reflected image found for it is linked to this very object through aspect
                // 1074221059.
                DataSet outer = (DataNode) outerImage(image);
                bool result;
                if (outer == null)
                {
                    result = false;
                }
                else
                {
                    DataNode pair = (DataNode) ((DataNode) outer).getAspect(volumeCtxt(), 1074221059);
                    result = pair == image;
                }
                return result;
            }
        }

        /// <returns>
        /// DataView
        /// </returns>
        private TransientBulkDataView inputDataView(lornevia.data.model.DataSet image)
        {
            {
                // Looks up the input view by the id stored at 5506048. An image without a
                // registered id yields null.
                return (TransientBulkDataView) this.inputDvMap.get(image.getStringAt(5506048, 0));
            }
        }

        /// <returns>
        /// Reflected DataSet
        /// </returns>
        public virtual lornevia.data.model.DataSet outerImage(lornevia.data.model.DataSet image)
        {
            {
                // Returns the reflected image for the first input view that reports the image
                // current. The map key is parsed as an integer position in inner, so a non-numeric
                // key throws NumberFormatException.
                Iterator itr = inputDvMap.entrySet().iterator();
                while (itr.hasNext())
                {
                    Map.Entry ent = (Map.Entry) itr.next();
                    TransientBulkDataView view = (TransientBulkDataView)ent.getValue();
                    if (view == null) continue;
                    if (view.current(image))
                    {
                        lornevia.data.model.DataSet result =
                            this.inner.image(new DataPoint(Integer.parseInt((string) ent.getKey())));
                        return result;
                    }
                }
                return null;
            }
        }

        private void dispose()
        {
            {
                this.inner.beginUpdate();

                // Removes from the last position down. The loop re-reads the length on each pass,
                // so it ends once inner is empty, and all removals fall inside one update.
                while (this.inner.length(0) > 0)
                {
                    this.dispose(this.inner.image(new DataPoint(this.inner.length(0) - 1)));
                }

                this.inner.endUpdate();
                return;
            }
        }

        private void dispose(DataNode image)
        {
            {
                // Presentations are looked up before inner.remove. Once the image leaves inner,
                // presentation(DataNode) would search the input views instead.
                DataSet ps = presentation(image);
                if (ps != null)
                {
                    ps.removeListener(this.outerStateListener);
                }

                // The input image's presentation is reached through the link aspect, so the inner
                // listener can be detached from it.
                DataNode i =
                    (presentation((DataNode) image.getAspect(volumeCtxt(), 1074221059)));
                if (i != null)
                {
                    i.removeListener(this.innerStateListener);
                }
                image.removeListener(this.imageListener);
                // After removal the image is detached from the shadow series, and its sentry is
                // dropped under the id read from 5506048.
                this.inner.remove(image);
                image.setParent(null);
                this.sentries.remove((string) image.getStringAt(5506048, 0));
                return;
            }
        }

        /// <summary>
        /// Orders images by the numeric id at 5506048, treating a missing id as "0". For example,
        /// ids "3" and "1" give 2, so "1" sorts first.
        /// </summary>
        public class ImageIdComparator : Comparator
        {
            private LockStepDataViewReflector owner;

            /// <returns>
            /// int
            /// </returns>
            public virtual int compare(object o1, object o2)
            {
                lornevia.data.model.DataSet frame1 = (DataSet) o1;
                lornevia.data.model.DataSet frame2 = (DataSet) o2;
                int result =
                    Integer.parseInt((string) frame1.getStringAt(5506048, 0, "0"))
                    - Integer.parseInt((string) frame2.getStringAt(5506048, 0, "0"));
                return result;
            }

            public ImageIdComparator(LockStepDataViewReflector owner)
                : base()
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Coalesces bursts of invoke() calls into one posted run. While a run is pending, busy
        /// makes further invokes do nothing. run clears busy before calling raise(), so a change
        /// during raise() can post again.
        /// </summary>
        private class Absorber : Runnable
        {
            private Postable postmaster;
            private bool busy;
            private LockStepDataViewReflector owner;

            public virtual void invoke()
            {
                if (this.busy)
                {
                }
                else
                {
                    this.busy = true;

                    // The postmaster is looked up from the imaging context on first use and cached
                    // afterwards.
                    if (this.postmaster == null)
                    {
                        this.postmaster =
                            (Postable) (LockStepDataViewReflector.imaging()).get("#Postmaster");
                    }

                    this.postmaster.post(this);
                }
            }

            public void run()
            {
                this.busy = false;

                this.owner.raise();
            }

            public Absorber(LockStepDataViewReflector owner)
                : base()
            {
                this.owner = owner;
            }
        }

        public partial class InputPortListener : Portal.Listener
        {
            private LockStepDataViewReflector owner;

            /// <param name="pin">
            /// The pin being disconnected from the input port.
            /// </param>
            public virtual void disconnected(Pin pin)
            {
                // remove dataview from map
                owner.inputDvMap.remove(pin.name());
                // The pin name is parsed as the reflected image's position in inner. Pin names
                // therefore have to be integer strings matching the ids used elsewhere.
                DataNode im = owner.inner.image(new DataPoint(Integer.parseInt(pin.name())));
                if (im != null)
                {
                    owner.dispose(im);
                }
            }

            public InputPortListener(LockStepDataViewReflector owner)
                : base()
            {
                this.owner = owner;
            }

            public class InputChangeListener : DataSource.ChangeListener
            {
                private LockStepDataViewReflector.InputPortListener portListener;

                /// <param name="source">
                /// DataView affected
                /// </param>
                /// <param name="e">
                /// ChangeEvent
                /// </param>
                public virtual void occurred(DataSource source, DataSource.ChangeEvent e)
                {
                    // reflage marks a structural change (Added, Removed or Reset). qualaff marks a
                    // Modified change with no node attached.
                    bool reflage = false;
                    bool qualaff = false;

                    int k = 0;
                    // Scanning stops at the first structural change, since one rebuild covers the
                    // whole event.
                    while (k < e.size() && !reflage)
                    {
                        DataSource.Change c = e.get(k);
                        if (((StateChange) c).transition() == StateTransition.Added
                            || ((StateChange) c).transition() == StateTransition.Removed
                            || ((StateChange) c).transition() == StateTransition.Reset)
                        {
                            reflage = true;
                        }
                        else
                        {
                            if (((StateChange) c).transition() == StateTransition.Modified
                                && c.node() == null)
                            {
                                qualaff = true;
                            }
                        }
                        k++;
                    }

                    // Structural changes rebuild the reflected image for this source through
                    // inputChanged.
                    if (reflage)
                    {
                        portListener.owner.inputChanged((DataView) source);
                    }
                    else
                    {
                        // Node-less modifications are acted on only for StackDataView sources.
                        if (source is StackDataView)
                        {
                            if (qualaff)
                            {
                                Iterator itr = portListener.owner.inputDvMap.keySet().iterator();
                                while (itr.hasNext())
                                {
                                    string key = (string) itr.next();
                                    TransientBulkDataView innerview = (TransientBulkDataView)portListener.owner.inputDvMap.get(key);
                                    if (innerview == source)
                                    {
                                        // The key is parsed as a position in this view to find the
                                        // reflected image for the matching input.
                                        lornevia.data.model.DataNode image = portListener.owner.image(new DataPoint(Integer.parseInt(key)));
                                        if (image != null)
                                        {
                                            // Writes the link aspect back with its own current
                                            // value. The link itself stays unchanged.
                                            image.setAspect(volumeCtxt(), 1074221059, image.getAspect(volumeCtxt(), 1074221059));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                public InputChangeListener(LockStepDataViewReflector.InputPortListener portListener)
                    : base()
                {
                    this.portListener = portListener;
                }
            }
        }

        public partial class ImageStateListener : lornevia.data.model.StateChangeListener
        {
            private LockStepDataViewReflector owner;

            public ImageStateListener(LockStepDataViewReflector owner)
                : base()
            {
                this.owner = owner;
            }
        }

        public partial class InnerStateListener : lornevia.data.model.StateChangeListener
        {
            private LockStepDataViewReflector owner;

            public InnerStateListener(LockStepDataViewReflector owner)
                : base()
            {
                this.owner = owner;
            }
        }

        public class OuterStateListener : lornevia.data.model.StateChangeListener
        {
            private LockStepDataViewReflector owner;

            public virtual void occurred(object sender, lornevia.data.model.StateChangeEvent e)
            {
                for (int j = 0; j < e.size(); j++)
                {
                    StateChange ev = e.get(j);

                    // Events that are not attribute changes are skipped.
                    if (!(ev is AttributeStateChange))
                    {
                        continue;
                    }
                    DataSet set = (DataSet) sender;
                    int k = 0;
                    do
                    {
                        // A linear search over inner for the reflected image whose presentation is
                        // the sender. It ends without syncing when none matches.
                        if (k >= this.owner.inner.length(0))
                        {
                            break;
                        }

                        lornevia.data.model.DataNode image = this.owner.inner.image(new DataPoint(k));
                        if (this.owner.presentation(image) == set)
                        {
                            lornevia.data.model.DataSet pr =
                                owner.presentation((DataNode)image.getAspect(volumeCtxt(), 1074221059));
                            if (pr == null)
                            {
                                break;
                            }

                            // Copies outer changes into the input presentation. This is the
                            // outer-to-inner direction of synchronizePresentations.
                            this.owner.synchronizePresentations(pr, set, false);
                            break;
                        }
                        k++;
                    }
                    while (true);
                    // The outer loop ends after the first attribute change, so one event causes at
                    // most one synchronization.
                    break;
                }
            }

            public OuterStateListener(LockStepDataViewReflector owner)
                : base()
            {
                this.owner = owner;
            }
        }

        public class InnerChangeListener : lornevia.data.DataSource.ChangeListener
        {
            private LockStepDataViewReflector owner;

            public virtual void occurred(lornevia.data.DataSource sender, lornevia.data.DataSource.ChangeEvent e)
            {
                // Records the change, then asks the absorber for a single deferred raise() that
                // covers a burst of changes.
                this.owner.recordChange(e);
                this.owner.absorber.invoke();
            }

            public InnerChangeListener(LockStepDataViewReflector owner)
                : base()
            {
                this.owner = owner;
            }
        }

        public class MprImageEncipher : lornevia.net.client.ImageEncipher
        {
            private LockStepDataViewReflector owner;

            /// <returns>
            /// DataAttribute
            /// </returns>
            public override lornevia.data.model.DataAttribute get(lornevia.data.model.DataSet source, int tag)
            {
                // The tag decides where the value comes from. Plane and volume tags are read from
                // the reflected image's geometry and volume data sets, and the series UID from its
                // parent, the shadow series. Other tags use the base behaviour.
                lornevia.data.model.DataAttribute result;
                switch (tag)
                {
                    case 537350407:
                    case 537350405: //plane attributes
                        result =
                            LockStepDataViewReflector.attribute(PlaneUtils.geometry(owner.outerImage(source)), tag);
                        break;

                    case 537350416:
                    case 537350754: //volume attributes
                        result =
                            LockStepDataViewReflector.attribute(PlaneUtils.volume(owner.outerImage(source)), tag);
                        break;

                    case 2097166: //series instance uid
                        result = LockStepDataViewReflector.attribute(LockStepDataViewReflector.parent(owner.outerImage(source)), tag);
                        break;

                    default:
                        result = base.get(source, tag);
                        break;
                }
                return result;
            }

            public MprImageEncipher(LockStepDataViewReflector owner, java.io.Reader p)
                : base(p)
            {
                this.owner = owner;
            }
        }

        public class PlanarImageEncipher : lornevia.net.client.ImageEncipher
        {
            private LockStepDataViewReflector owner;

            /// <returns>
            /// DataAttribute
            /// </returns>
            public override lornevia.data.model.DataAttribute get(lornevia.data.model.DataSet source, int tag)
            {
                // Only the series UID is redirected, to the reflected image's parent. Other tags
                // use the base behaviour.
                lornevia.data.model.DataAttribute result;
                switch (tag)
                {
                    case 2097166: //series instance uid
                        result = LockStepDataViewReflector.attribute(
                            LockStepDataViewReflector.parent(owner.outerImage(source)), tag);
                        break;

                    default:
                        result = base.get(source, tag);
                        break;
                }
                return result;
            }

            public PlanarImageEncipher(LockStepDataViewReflector owner, java.io.Reader p)
                : base(p)
            {
                this.owner = owner;
            }
        }

        public class AcceptAllQualifier : DataDomainSentry.Qualifier
        {
            private LockStepDataViewReflector owner;

            /// <summary>
            /// This method returns true to always qualify the element.
            /// </summary>
            /// <param name="dataset">
            /// the DataSet to qualify
            /// </param>
            /// <param name="parent">
            /// the potential qualifying parent
            /// </param>
            /// <returns>
            /// qualified
            /// </returns>
            public virtual bool belongs(lornevia.data.model.DataSet dataset, lornevia.data.model.DataSet parent)
            {
                // Accepts every data set whatever the parent, so the sentry in createImage covers
                // the whole image.
                return true;
            }

            public AcceptAllQualifier(LockStepDataViewReflector owner)
                : base()
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Synchronizes the presentation data sets of the LockStep reflected
        /// image/image series pair.
        /// <p/>
        /// There are two main senarios we wish to handle:
        /// <p/>
        /// The more common scenario is to synchronize the outer presentation from the inner presentation.
        /// This is required when creating a new  pair or replacing a pair with a new pair.
        /// <p/>
        /// The dual of the above scenario is to synchronize the inner presentation from the outer presentation.
        /// This is in response to events where the annotated is changed, e.g. from the user interface level, the scale policy
        /// has been changed, etc.
        /// </summary>
        /// <param name="innerPS">
        /// The inner presentation DataSet
        /// </param>
        /// <param name="outerPS">
        /// The outer presentation DataSet
        /// </param>
        /// <param name="inner2outer">
        /// Synchronization direction
        /// </param>
        private void synchronizePresentations(lornevia.data.model.DataSet innerPS, lornevia.data.model.DataSet outerPS, bool inner2outer)
        {
            {
                // Both presentations are updated in one batch each, so listeners see a single
                // update per side.
                outerPS.beginUpdate();
                innerPS.beginUpdate();

                for (int t = 0; t < LockStepDataViewReflector.prAspects.Length; t++)
                {
                    lornevia.data.model.DataAttribute at = attribute(innerPS, LockStepDataViewReflector.prAspects[t]);
                    lornevia.data.model.DataAttribute ot = attribute(outerPS, LockStepDataViewReflector.prAspects[t]);


                    // Skips a tag when both sides hold the same attribute object or both lack it.
                    if ((object) ot == (object) at)
                        continue;

                    if (inner2outer)
                    {
                        // Inner-to-outer direction: an attribute absent on the inner side is
                        // removed from the outer side.
                        if (at == null)
                        {
                            outerPS.remove(LockStepDataViewReflector.prAspects[t]);
                            continue;
                        }

                        if (ot == null)
                        {
                            outerPS.set(at);
                            continue;
                        }

                        // For tag 7340033 the inner elements are appended to the outer attribute,
                        // which is then set on the inner side. For example, 2 inner elements and 1
                        // outer element leave 3 on the outer attribute, which both presentations
                        // then carry.
                        if (LockStepDataViewReflector.prAspects[t] == 7340033)
                        {
                            for (int i = 0; i < at.size(); i++)
                            {
                                lornevia.data.model.DataSet ds = (lornevia.data.model.DataSet) at.getAt(i);
                                ot.add(ds);
                            }

                            innerPS.set(ot);
                            continue;
                        }

                        // Tag 536940648 is not copied. Instead the reflected image owning outerPS
                        // is found by presentation equality and used for a rescale slope update.
                        if (LockStepDataViewReflector.prAspects[t] == 536940648)
                        {
                            // Track down the reflected image owning this presentation.
                            DataNode reflected = null;
                            int j;
                            for (j = 0; j < inner.length(0); j++)
                            {
                                if (presentation(new DataPoint(j)).Equals(outerPS))
                                {
                                    reflected = image(new DataPoint(j));
                                    break;
                                }
                            }

                            if (reflected == null)
                            {
                                continue;
                            }

                            DataSet renderPS = outerPS.getDataSetAt(536940648, 0, null);
                            // Nothing changes unless the outer presentation has a 536940648 data
                            // set and the reflected image carries tag 2625619.
                            if (renderPS == null || reflected == null || !((DataSet) reflected).includes(2625619))
                            {
                                continue;
                            }

                            // update the rescale slope of the rendering:
                            TransientBulkDataView view = this.inputDataView(reflected);
                            // Only variable-slope stacks get the reflected image's slope (default
                            // 1.0) written into that data set.
                            if (view is StackDataView && ((StackDataView) view).variableRescaleSlope)
                                renderPS.setAt(2625619, 0, ((double) reflected.getDoubleAt(2625619, 0, 1.0)));
                        }
                        else
                            outerPS.set(at);
                    }
                    else
                    {
                        // Outer-to-inner direction: 536940648 is never copied back. A tag absent
                        // on the outer side leaves the inner side untouched, unlike the opposite
                        // direction, which removes it.
                        if (LockStepDataViewReflector.prAspects[t] == 536940648)
                        {
                            continue;
                        }
                        if (ot == null)
                            continue;
                        if (ot != at)
                            innerPS.set(ot);
                    }
                }
                outerPS.endUpdate();
                innerPS.endUpdate();
            }
        }


        /// <returns>
        /// DataAttribute
        /// </returns>
        private static lornevia.data.model.DataAttribute attribute(lornevia.data.model.DataSet set, int tag)
        {
            {
                // Null-tolerant lookup, so callers can pass a missing data set and get null back.
                return set == null ? null : ((DataAttribute) set.get(tag));
            }
        }

        /// <returns>
        /// DataSet
        /// </returns>
        private static lornevia.data.model.DataSet parent(lornevia.data.model.DataSet image)
        {
            {
                // Casts to DataNode and returns its parent. For reflected images this is the
                // shadow series.
                DataSet result = ((DataNode) image).getParent();
                return result;
            }
        }

        /// <returns>
        /// Cache
        /// </returns>
        private static lornevia.net.client.TransientBulk.Cache cache()
        {
            {
                // Each call resolves the cache through ContextBroker by class name. Nothing is
                // cached in this class.
                lornevia.net.client.TransientBulk.Cache result =
                    (lornevia.net.client.TransientBulk.Cache)
                    ContextBroker.bindToObject(Class.FromType(typeof (TransientBulk.Cache)).getName());
                return result;
            }
        }

        /// <returns>
        /// UIDGenerator
        /// </returns>
        private static lornevia.util.UIDGenerator uidgen()
        {
            {
                // Resolved through ContextBroker on every call.
                lornevia.util.UIDGenerator result =
                    (lornevia.util.UIDGenerator) ContextBroker.bindToObject("#UIDGenerator");
                return result;
            }
        }

        /// <returns>
        /// Logger
        /// </returns>
        private static lornevia.util.Logger logger()
        {
            {
                Logger result = Logger.getLogger(Class.FromType(typeof(LockStepDataViewReflector)));
                return result;
            }
        }

        /// <returns>
        /// ImagingContext
        /// </returns>
        private static lornevia.imaging.ImagingContext imaging()
        {
            {
                // Resolved through ContextBroker on every call, including from Absorber.
                lornevia.imaging.ImagingContext result =
                    (lornevia.imaging.ImagingContext) ContextBroker.bindToObject("#ImagingContext");
                return result;
            }
        }

        /// <returns>
        /// volume context
        /// </returns>
        private static lornevia.data.model.Context volumeCtxt()
        {
            {
                // Every aspect read or write of the link tag 1074221059 goes through this context.
                lornevia.data.model.Context result =
                    (lornevia.data.model.Context) ContextBroker.bindToObject("#VolumeContext");
                return result;
            }
        }

        /// <returns>
        /// Iterator
        /// </returns>
        public virtual java.util.Iterator ports()
        {
            {
                // This and the following Portal members forward directly to portal without adding
                // any logic.
                return this.portal.ports();
            }
        }

        /// <returns>
        /// Port
        /// </returns>
        public virtual lornevia.core.Port port(string name)
        {
            {
                return this.portal.port(name);
            }
        }

        /// <param name="defn">
        /// Port.Definition
        /// </param>
        public virtual void addPort(lornevia.core.Port.Definition defn)
        {
            {
                this.portal.addPort(defn);
                return;
            }
        }
        
        /// <summary>
        /// Determines whether the portal contains a port with a given role.
        /// </summary>
        /// <param name="role">
        /// String
        /// </param>
        /// <returns>
        /// True if the portal contains such a port, false otherwise.
        /// </returns>
        public virtual bool containsPort(string role)
        {
            {
                return this.portal.containsPort(role);
            }
        }
        
        public virtual void clear()
        {
            {
                this.portal.clear();
                return;
            }
        }
        
        /// <param name="listener">
        /// Portal.Listener
        /// </param>
        public virtual void addListener(lornevia.core.Portal.Listener listener)
        {
            {
                this.portal.addListener(listener);
                return;
            }
        }

        /// <param name="listener">
        /// Portal.listener
        /// </param>
        public virtual void removeListener(lornevia.core.Portal.Listener listener)
        {
            {
                this.portal.removeListener(listener);
                return;
            }
        }

        /// <returns>
        /// int
        /// </returns>
        public override int rank()
        {
            {
                // This and the following DataView queries forward to inner, so they see only
                // reflected images.
                return this.inner.rank();
            }
        }

        /// <returns>
        /// int
        /// </returns>
        public override int length(int dimension)
        {
            {
                return this.inner.length(dimension);
            }
        }

        /// <returns>
        /// DataNode
        /// </returns>
        public override lornevia.data.model.DataNode image(DataPoint point)
        {
            {
                DataNode result = this.inner.image(point);
                return result;
            }
        }

        /// <returns>
        /// DataNode
        /// </returns>
        public override lornevia.data.model.DataNode image(string sopInstance)
        {
            {
                DataNode result = this.inner.image(sopInstance);
                return result;
            }
        }

        /// <returns>
        /// DataNode
        /// </returns>
        public override lornevia.data.model.DataNode presentation(DataPoint point)
        {
            {
                DataNode result = this.inner.presentation(point);
                return result;
            }
        }

        /// <returns>
        /// DataNode
        /// </returns>
        public override lornevia.data.model.DataNode presentation(DataNode image)
        {
            {
                DataNode result;

                // A null image yields null.
                if (image == null)
                {
                    result = null;
                }
                else if (this.contains(image))
                {
                    result = this.inner.presentation(image);
                }
                else
                {
                    // For images not held in inner, the presentation comes from the first input
                    // view reporting the image current. Null means no view owns it.
                    Iterator itr = inputDvMap.values().iterator();
                    while (itr.hasNext())
                    {
                        TransientBulkDataView view = (TransientBulkDataView) itr.next();
                        if (view == null) continue;
                        if (view.current(image))
                            return view.presentation(image);
                    }
                    result = null;
                }

                return result;
            }
        }

        /// <returns>
        /// boolean
        /// </returns>
        public override bool contains(lornevia.data.model.DataNode image)
        {
            {
                return this.inner.contains(image);
            }
        }

        /// <returns>
        /// Infospace
        /// </returns>
        public override lornevia.data.model.Infospace infospace()
        {
            {
                // Uses the broker's infospace. cloneImageSeries creates the shadow chain nodes
                // there.
                return ContextBroker.infospace();
            }
        }

        /// <returns>
        /// DataNode
        /// </returns>
        public override lornevia.data.model.DataNode sopInstance(lornevia.data.SopReference sopref)
        {
            {
                DataNode result = this.inner.sopInstance(sopref);
                return result;
            }
        }

        /// <returns>
        /// Collection
        /// </returns>
        public override java.util.Collection content()
        {
            {
                return this.inner.content();
            }
        }

        /// <returns>
        /// String
        /// </returns>
        public virtual string cipher(lornevia.data.model.DataSet image)
        {
            {
                string cipher;

                // Finds the first input view that reports the image current. Null is returned when
                // no view does or no reflected image exists for it.
                Iterator itr = inputDvMap.values().iterator();
                while (itr.hasNext())
                {
                    TransientBulkDataView view = (TransientBulkDataView) itr.next(); 
                    if (view.current(image))
                    {
                        DataSet outer = this.outerImage(image);
                        if (outer == null)
                        {
                            cipher = null;
                        }
                        else
                        {
                            // The MPR encoder is chosen for LockStepMpr views or when geometry
                            // value 537350407 exceeds 1.0. For example, 2.5 selects encipherMpr
                            // and 1.0 selects encipher2D.
                            bool rotatedSlice = PlaneUtils.geometry(this.outerImage(image)).getDoubleAt(537350407, 0, 0.0) > 1.0;
                            ImageEncipher enc =
                                view is LockStepMpr || rotatedSlice ? this.encipherMpr : this.encipher2D;
                            cipher = (string) enc.encode(image);
                        }
                        return cipher;
                    }
                }
            }
            return null; //couldn't find it
        }

        /// <returns>
        /// boolean
        /// </returns>
        public virtual bool current(lornevia.data.model.DataSet image)
        {
            {
                // True as soon as any input view reports the image current.
                Iterator itr = inputDvMap.values().iterator();
                TransientBulkDataView view;
                while (itr.hasNext())
                {
                    view = (TransientBulkDataView) itr.next();
                    if (view.current(image))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the input images whose presentations carry annotations.
        /// </summary>
        /// <returns>
        /// List
        /// </returns>
        public virtual java.util.List annotatedImages()
        {
            {
                java.util.ArrayList qualifiedImages = new java.util.ArrayList();

                // Unlike the other queries, this scans every position of every input view, not
                // only position 0. It collects the input images whose presentation includes tag
                // 7340033.
                Iterator itr = this.inputDvMap.values().iterator();
                int i;
                DataPoint p;
                while (itr.hasNext())
                {
                    DataView view = (DataView) itr.next();
                    for (i = 0; i < view.length(0); i++)
                    {
                        p = new DataPoint(i);
                        DataNode inner = view.image(p);
                        DataSet ps = view.presentation(p);
                        if (ps != null && ps.includes(7340033))
                        {
                            qualifiedImages.add(inner);
                        }
                    }
                }

                return qualifiedImages;
            }
        }
    }
}
