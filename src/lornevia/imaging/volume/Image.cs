/*
 * Maintains a 3D image aspect on a host data set. It mirrors the series and volume lists found
 * under the host's nested tag 537350401 into two AspectLists, matches each volume to a series by
 * series instance, and keeps the subset with a resolved series as the rendered-volume list. From
 * that state it picks and runs a render engine, and writes orientation, origin, pixel size, raster
 * properties and scalar values back to the host. Dispatcher listeners on host, series, volume and
 * geometry tags drive every update. The AspectList sinks and reconnectEngine tie list changes to
 * the engine. Engine finish notifications are relayed to listeners, and the engine is subscribed
 * to a finish kind only while that kind has at least one listener.
 */
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.util;
using Matrix = lornevia.toolkit.utility.Matrix;
using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.imaging.volume
{
    /// <summary>
    /// Each of the two finish kinds has its own multicaster, and each is subscribed on the engine
    /// separately, so one can be active while the other is not.
    /// </summary>
    public class Image : ImagingAspect3D, Renderer3D.FinishOperation, Renderer3D.AgileFinishOperation
    {
        /// <summary>
        /// The listener and sink objects are created before anything else because the AspectList
        /// registration and initializeDispatcher below pass them by reference.
        /// </summary>
        public Image(DataSet host, VolumeContext factory) : base(host, factory)
        {
            onRasCaptured = new RasCapturedListener(this);
            updateEngineType = new EngineTypeListener(this);
            updateGeometry = new GeometryListener(this);
            updateSeriesList = new SeriesListListener(this);
            updateVolumeList = new VolumeListListener(this);
            updateSeriesInstance = new SeriesInstanceListener(this);
            updateImageOrientation = new ImageOrientationListener(this);
            updateRasterProperties = new RasterPropertiesListener(this);
            seriesListSink = new SeriesListSink(this);
            volumeListSink = new VolumeListSink(this);
            updateInput = new InputListener(this);
            updateScalarMultiplier = new ScalarMultiplierListener(this);

            // Every change to the host between beginUpdate and endUpdate is grouped into one
            // update, and the finally block closes the bracket even if an AspectList constructor
            // throws.
            this.host().beginUpdate();
            try
            {
                set(20, this);
                set(22, this);

                // The sink is attached while the list is still empty, so it receives an added call
                // for every series that later arrives.
                seriesAspects = new AspectList("volume:Series", factory);
                seriesAspects.addListener(seriesListSink);

                volumeAspects = new AspectList("volume:Volume", factory);
                volumeAspects.addListener(volumeListSink);

                // This list has no sink. It is filled only by VolumeListSink and associateSeries,
                // and it holds just the volumes whose series has been resolved.
                renderedVolumeAspects = new AspectList("volume:Volume", factory);
                transform = new StackTransform(factory);
                set(21, transform);
            }
            finally
            {
                this.host().endUpdate();
            }

            // The dispatcher is built after the host update closes, so its listeners do not see
            // the partial state set up inside the bracket.
            initializeDispatcher();

            // Runs the dispatcher's listeners for Image's sensor tags once at construction, so the
            // state is computed from the current data instead of waiting for the first change.
            eventDispatcher.invokeListeners(sentry(), Image.aspectSensors, Image.attributeSensors);
        }

        /// <summary>
        /// The disposed flag is set before any teardown starts, so a second or re-entrant call
        /// returns without doing anything.
        /// </summary>
        public override void dispose()
        {
            if(!disposed)
            {
                disposed = true;

                host().beginUpdate();
                try
                {
                    base.dispose();

                    // Each slot is cleared only if it still holds the object this instance stored
                    // there.
                    remove(20, this);
                    remove(22, this);
                    remove(21, transform);

                    // Unsubscribes only the finish kinds that have listeners, which mirrors what
                    // startup and addListener subscribed, and then drops the engine.
                    if(engine != null)
                    {
                        if(hasFinishListeners())
                        {
                            engine.unsubscribeFromFinish();
                        }
                        if(hasAgileFinishListeners())
                        {
                            engine.unsubscribeFromAgileFinish();
                        }
                        engine.dispose();
                        engine = null;
                    }

                    // Undoes what GeometryListener set up: the parent link and the forwarding of
                    // geometry events into this dispatcher's listenerHub.
                    if(currentGeometry != null)
                    {
                        currentGeometry.removeParent(this);
                        currentGeometry.dispatcher().removeListener("volume:Geometry", dispatcher().listenerHub);
                        currentGeometry = null;
                    }

                    // The sinks are detached only after their lists are emptied, so any callbacks
                    // raised by those updates still reach them and can undo the parent links and
                    // event forwarding.
                    seriesAspects.update(new java.util.ArrayList());
                    seriesAspects.removeListener(seriesListSink);

                    volumeAspects.update(new java.util.ArrayList());
                    volumeAspects.removeListener(volumeListSink);

                    transform.setSeries(null);

                    eventDispatcher.clear();
                    eventDispatcher.removeSentry(sentry());
                }
                finally
                {
                    host().endUpdate();
                }
            }
        }

        /// <summary>
        /// Compares by reference, so an equal but different object stored under the tag is not
        /// removed.
        /// </summary>
        public virtual void remove(int tag, object aspect)
        {
            object reference = get(tag);
            if(reference == aspect)
            {
                remove(tag);
            }
        }

        /// <summary>
        /// Does nothing while any parent still holds this aspect. When the raster has an input
        /// proxy, the input is disconnected and captured through the interposer, and the base
        /// unbind is deferred until RasCapturedListener fires. With no input it unbinds at once.
        /// </summary>
        public override void unbind()
        {
            if(getParents().Length > 0)
            {
                return;
            }

            ImagingAspect.remove(host(), this);

            Proxy input = (Proxy) raster().getInput();
            if(input != null)
            {
                // The interposer is created on first need and reused by later unbind calls.
                if(interposer == null)
                {
                    interposer = Interposer.newInstance(connection());
                }
                raster().setInput(null);
                interposer.capture(onRasCaptured, null, input, raster());
                return;
            }

            superUnbind();
        }

        /// <summary>
        /// Lets the nested RasCapturedListener reach base.unbind, which it cannot call directly.
        /// </summary>
        private void superUnbind()
        {
            base.unbind();
        }

        /// <summary>
        /// Makes the target mirror the source for one tag. If the source lacks the tag, the
        /// target's entry is removed. Otherwise the target receives the result of attr.copy()
        /// instead of the source's attribute object itself.
        /// </summary>
        public static void copyAttribute(DataSet to, DataSet from, int tag)
        {
            DataAttribute attr = from.get(tag);
            if(attr == null)
            {
                to.remove(tag);
            }
            else
            {
                to.set((DataAttribute) attr.copy());
            }
        }

        public virtual Dispatcher dispatcher()
        {
            return eventDispatcher;
        }

        /// <summary>
        /// The qualifier admits data sets by name only: the Dicom image name or "volume:Render3D".
        /// </summary>
        public override DataSentry initSentry()
        {
            return new DataDomainSentry(host(), new SentryQualifier(this));
        }

        /// <summary>
        /// The null check means registration happens once. Each listener is keyed by source name
        /// and tag.
        /// </summary>
        private void initializeDispatcher()
        {
            if(eventDispatcher == null)
            {
                eventDispatcher = new Dispatcher(factory());
                eventDispatcher.addSentry(sentry());
                eventDispatcher.addListener(hostName, 537350473, updateEngineType);
                // The orientation listener reads geometry slots 0 and 1 and host tags 2621488,
                // 2621456 and 2621457, and branches on its own slots 30 to 32. It is registered
                // for each of these, so a change to any input recomputes the orientation.
                eventDispatcher.addListener("volume:Geometry", 1, updateImageOrientation);
                eventDispatcher.addListener("volume:Geometry", 0, updateImageOrientation);
                eventDispatcher.addListener(hostName, 2621488, updateImageOrientation);
                eventDispatcher.addListener(hostName, 2621456, updateImageOrientation);
                eventDispatcher.addListener(hostName, 2621457, updateImageOrientation);
                eventDispatcher.addListener(hostName, 30, updateImageOrientation);
                eventDispatcher.addListener(hostName, 31, updateImageOrientation);
                eventDispatcher.addListener(hostName, 32, updateImageOrientation);

                // Pixel size on the host and tag 537350407 on the geometry (read as thickness) are
                // the two inputs of RasterPropertiesListener.
                eventDispatcher.addListener(hostName, 2621488, updateRasterProperties);
                eventDispatcher.addListener("volume:Geometry", 537350407, updateRasterProperties);

                eventDispatcher.addListener("volume:Series", 14, updateScalarMultiplier);

                // These three host tags carry the geometry, series list and volume list, which are
                // rebuilt from the nested data set whenever they change.
                eventDispatcher.addListener(hostName, 537350402, updateGeometry);
                eventDispatcher.addListener(hostName, 537350400, updateSeriesList);
                eventDispatcher.addListener(hostName, 537350403, updateVolumeList);
                // A change to tag 537350471 on any series or volume triggers associateSeries
                // again, because series matching depends on it.
                eventDispatcher.addListener("volume:Series", 537350471, updateSeriesInstance);
                eventDispatcher.addListener("volume:Volume", 537350471, updateSeriesInstance);
            }
        }

        /// <summary>
        /// Clearing engine to null makes addListener, removeListener and reconnectEngine skip the
        /// engine until startup creates a new one.
        /// </summary>
        private void shutdown()
        {
            if(engine != null)
            {
                if(hasFinishListeners())
                {
                    engine.unsubscribeFromFinish();
                }
                if(hasAgileFinishListeners())
                {
                    engine.unsubscribeFromAgileFinish();
                }
                engine.dispose();
                engine = null;
            }
        }

        /// <summary>
        /// A "REFORMAT" type (in any case) starts a reformat engine, any other a volume render
        /// engine; the new engine is subscribed to the finish kinds that have listeners.
        /// </summary>
        private void startup(string type)
        {
            // Records the requested type exactly as given. EngineTypeListener compares it
            // case-insensitively, so "reformat" followed by "REFORMAT" does not restart the
            // engine.
            lastEngineType = type;
            if(System.String.Equals(type, "REFORMAT", System.StringComparison.OrdinalIgnoreCase))
            {
                engine = new ReformatRender(this);
            }
            else
            {
                engine = new VolumeRender(this);
            }
            // Only finish kinds that already have listeners are subscribed. addListener subscribes
            // any kind that gains its first listener later.
            if(hasFinishListeners())
            {
                engine.subscribeForFinish();
            }
            if(hasAgileFinishListeners())
            {
                engine.subscribeForAgileFinish();
            }
        }

        /// <summary>
        /// For each volume, it resolves the series by instance and then reconciles the rendered
        /// list. A volume without a series is removed, and a volume with a series is added if
        /// absent. For example, a volume whose instance now matches no series leaves the rendered
        /// list, and one that newly matches joins it at the end.
        /// </summary>
        public virtual void associateSeries()
        {
            for(int vid = 0; vid < volumeAspects.size(); vid++)
            {
                Volume volume = (Volume) volumeAspects.get(vid);
                string instance = volume.seriesInstance();
                volume.setSeries(getSeries(instance));
                if((volume.series() == null) && renderedVolumeList().contains(volume))
                {
                    renderedVolumeList().remove(volume);
                }
                if((volume.series() != null) && !renderedVolumeList().contains(volume))
                {
                    renderedVolumeList().add(volume);
                }
            }
        }

        /// <summary>
        /// This is a linear scan that returns the first series with an equal instance, or null if
        /// none matches. instance must not be null because Equals is called on it.
        /// </summary>
        public virtual Series getSeries(string instance)
        {
            for(int sid = 0; sid < seriesAspects.size(); sid++)
            {
                Series series = (Series) seriesAspects.get(sid);
                string candidateInstance = series.seriesInstance();
                if(instance.Equals(candidateInstance))
                {
                    return series;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs after every series-list or volume-list update. The engine reconnects, then the
        /// series of the first rendered volume drives the stack transform and the input
        /// subscription. Finally the series sensors are invoked so that series-dependent listeners
        /// recompute.
        /// </summary>
        private void reconnectEngine()
        {
            if(engine != null)
            {
                engine.reconnect();
            }

            // Only element 0 counts here. When the rendered list is empty, both the transform and
            // the input subscription are cleared.
            Series series = (renderedVolumeList().size() > 0) ? ((Volume) renderedVolumeList().get(0)).series() : null;
            stackTransform().setSeries((series == null) ? null : series.host());

            subscribeToInput(series);
            if(series != null)
            {
                dispatcher().invokeListeners(series.sentry(), Series.aspectSensors, Series.attributeSensors);
            }
        }

        /// <summary>
        /// The tag 26 listener is swapped only when the series actually changes. Calling
        /// updateInput right after subscribing syncs the host without waiting for a tag 26 change.
        /// </summary>
        private void subscribeToInput(Series inputSeries)
        {
            if(this.inputSeries != inputSeries)
            {
                if(this.inputSeries != null)
                {
                    eventDispatcher.removeListener("volume:Series", 26, updateInput);
                }

                this.inputSeries = inputSeries;

                if(inputSeries != null)
                {
                    eventDispatcher.addListener("volume:Series", 26, updateInput);
                    updateInput.occurred(inputSeries, null);
                }
            }
        }

        /// <summary>
        /// The downstream factory is bound to the host on the first call only, tracked by
        /// boundDownstream. Later calls just look up the raster aspect 1074598148 under that
        /// factory.
        /// </summary>
        public virtual lornevia.toolkit.imaging.Raster raster()
        {
            ContextAspectFactory factory = (ContextAspectFactory) this.factory().get("volume.downstream");
            if(!boundDownstream)
            {
                boundDownstream = true;
                factory.bind(host());
            }
            return (lornevia.toolkit.imaging.Raster) host().aspects(factory).get(1074598148);
        }

        /// <summary>
        /// With a reformat engine, this returns the first rendered volume's series whenever the
        /// list is non-empty. With a volume engine, it returns a series only when exactly one
        /// volume is rendered. For example, two rendered volumes under VolumeRender give null, as
        /// does having no engine.
        /// </summary>
        public override Series series()
        {
            if(engine != null)
            {
                if((engine is ReformatRender) && (renderedVolumeList().size() > 0))
                {
                    return ((Volume) renderedVolumeList().get(0)).series();
                }
                if((engine is VolumeRender) && (renderedVolumeList().size() == 1))
                {
                    return ((Volume) renderedVolumeList().get(0)).series();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the nested data set at tag 537350401 index 0, or null when the host has none.
        /// </summary>
        public virtual DataSet render3D()
        {
            return host().getDataSetAt(537350401, 0, null);
        }

        public virtual AspectList seriesList()
        {
            return seriesAspects;
        }

        public virtual AspectList volumeList()
        {
            return volumeAspects;
        }

        public virtual AspectList renderedVolumeList()
        {
            return renderedVolumeAspects;
        }

        public virtual StackTransform stackTransform()
        {
            return transform;
        }

        public virtual Geometry geometry()
        {
            return currentGeometry;
        }

        /// <summary>
        /// A null listener is ignored. The multicaster is created with the first listener, and that
        /// is also when a running engine is subscribed. Because removeListener discards an empty
        /// multicaster, the next add subscribes again.
        /// </summary>
        public virtual void addListener(Renderer3D.FinishOperation.Listener listener)
        {
            if(listener == null)
            {
                return;
            }
            if(multicaster == null)
            {
                multicaster = new EventMulticaster();
                if(engine != null)
                {
                    engine.subscribeForFinish();
                }
            }
            multicaster.add(listener);
        }

        /// <summary>
        /// When the last listener goes, the multicaster is dropped and the engine is unsubscribed,
        /// keeping the subscription in step with listener presence.
        /// </summary>
        public virtual void removeListener(Renderer3D.FinishOperation.Listener listener)
        {
            if((listener == null) || (multicaster == null))
            {
                return;
            }
            multicaster.remove(listener);
            if(!hasFinishListeners())
            {
                multicaster = null;
                if(engine != null)
                {
                    engine.unsubscribeFromFinish();
                }
            }
        }

        /// <summary>
        /// Each listener is called in turn with the host and the factory. Without listeners it
        /// returns immediately.
        /// </summary>
        public virtual void raiseFinish()
        {
            if(!hasFinishListeners())
            {
                return;
            }

            java.util.EventListener[] hearers = multicaster.invocations();
            for(int i = 0; i < hearers.Length; i++)
            {
                ((Renderer3D.FinishOperation.Listener) hearers[i]).occurred(host(), factory());
            }
        }

        private bool hasFinishListeners()
        {
            return (multicaster != null) && !multicaster.isEmpty();
        }

        /// <summary>
        /// Follows the same lazy create-and-subscribe pattern as the finish listeners, but uses the
        /// separate agile multicaster and agile subscription.
        /// </summary>
        public virtual void addListener(Renderer3D.AgileFinishOperation.Listener listener)
        {
            if(listener == null)
            {
                return;
            }
            if(agileMulticaster == null)
            {
                agileMulticaster = new EventMulticaster();
                if(engine != null)
                {
                    engine.subscribeForAgileFinish();
                }
            }
            agileMulticaster.add(listener);
        }

        public virtual void removeListener(Renderer3D.AgileFinishOperation.Listener listener)
        {
            if((listener == null) || (agileMulticaster == null))
            {
                return;
            }
            agileMulticaster.remove(listener);
            if(!hasAgileFinishListeners())
            {
                agileMulticaster = null;
                if(engine != null)
                {
                    engine.unsubscribeFromAgileFinish();
                }
            }
        }

        public virtual void raiseAgileFinish()
        {
            if(!hasAgileFinishListeners())
            {
                return;
            }

            java.util.EventListener[] hearers = agileMulticaster.invocations();
            for(int i = 0; i < hearers.Length; i++)
            {
                ((Renderer3D.AgileFinishOperation.Listener) hearers[i]).occurred(host(), factory());
            }
        }

        private bool hasAgileFinishListeners()
        {
            return (agileMulticaster != null) && !agileMulticaster.isEmpty();
        }

        /// <summary>
        /// Completes the unbind that was deferred while the raster's input was being captured.
        /// </summary>
        public class RasCapturedListener : Proxy.Listener
        {
            private readonly Image owner;

            public RasCapturedListener(Image owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(Proxy.Message message)
            {
                owner.superUnbind();
            }
        }

        public class EngineTypeListener : StateChangeListener
        {
            private readonly Image owner;

            public EngineTypeListener(Image owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The engine is replaced only when the type differs from the one it was started with.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                DataSet render3D = owner.render3D();
                // The type falls back to "VOLUME" when there is no Render3D data set or it lacks
                // tag 537350473. Any type other than REFORMAT therefore gives a volume render
                // engine.
                string type = (render3D == null) ? "VOLUME" : render3D.getStringAt(537350473, 0, "VOLUME");
                if((owner.engine != null) && System.String.Equals(type, owner.lastEngineType, System.StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                // The old engine is shut down before the new one starts, so at most one engine is
                // subscribed at a time.
                owner.shutdown();
                owner.startup(type);
            }
        }

        public class GeometryListener : StateChangeListener
        {
            private readonly Image owner;

            public GeometryListener(Image owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The geometry is found two levels down, at Render3D then tag 537350402, and bound
            /// through the factory. When the bound object differs from the current one, the old
            /// geometry is detached and the new one attached, and the geometry sensors are invoked
            /// at once so orientation and raster properties catch up.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                DataSet image = owner.host().getDataSetAt(537350401, 0, null);
                DataSet geometry = (image == null) ? null : image.getDataSetAt(537350402, 0, null);
                Geometry newGeometry = (Geometry) owner.factory().bind(geometry);
                if(newGeometry != owner.currentGeometry)
                {
                    if(owner.currentGeometry != null)
                    {
                        owner.currentGeometry.removeParent(owner);
                        owner.currentGeometry.dispatcher().removeListener("volume:Geometry", owner.dispatcher().listenerHub);
                    }

                    owner.currentGeometry = newGeometry;

                    if(owner.currentGeometry != null)
                    {
                        owner.currentGeometry.addParent(owner);
                        owner.currentGeometry.dispatcher().addListener("volume:Geometry", owner.dispatcher().listenerHub);
                        owner.dispatcher().invokeListeners(owner.currentGeometry.sentry(), Geometry.aspectSensors, Geometry.attributeSensors);
                    }
                }
            }
        }

        public class SeriesListListener : StateChangeListener
        {
            private readonly Image owner;

            public SeriesListListener(Image owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The list starts as an empty array, so a missing Render3D or a missing tag 537350400
            /// empties the series list instead of leaving stale entries.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                object[] seriesList = new object[0];
                DataSet image = owner.host().getDataSetAt(537350401, 0, null);
                if((image != null) && image.contains(537350400))
                {
                    seriesList = (object[]) image.get(537350400).toArray();
                }
                owner.seriesAspects.update(new java.util.ArrayList(java.util.Arrays.asList(seriesList)));
            }
        }

        public class VolumeListListener : StateChangeListener
        {
            private readonly Image owner;

            public VolumeListListener(Image owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Mirrors SeriesListListener for volumes at tag 537350403. A missing source again
            /// yields an empty volume list.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                object[] volumeList = new object[0];
                DataSet image = owner.host().getDataSetAt(537350401, 0, null);
                if((image != null) && image.contains(537350403))
                {
                    volumeList = (object[]) image.get(537350403).toArray();
                }
                owner.volumeAspects.update(new java.util.ArrayList(java.util.Arrays.asList(volumeList)));
            }
        }

        public class SeriesInstanceListener : StateChangeListener
        {
            private readonly Image owner;

            public SeriesInstanceListener(Image owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Every instance change re-matches all volumes, not just the one that changed.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                owner.associateSeries();
            }
        }

        public class ImageOrientationListener : StateChangeListener
        {
            private readonly Image owner;

            public ImageOrientationListener(Image owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Writes two direction vectors, six doubles, to tag 2097207 and an origin to tag
            /// 2097202. Which branch runs depends on whether the aspect's own slot 30 is empty.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                if(owner.currentGeometry == null)
                {
                    return;
                }

                // A missing orientation matrix falls back to identity, and a missing origin falls
                // back to the zero vector below.
                Matrix orientation = (Matrix) owner.currentGeometry.get(0);
                if(orientation == null)
                {
                    orientation = Matrix.identity();
                }

                // Both counts default to 256 when the host lacks them.
                int width = owner.host().getIntAt(2621456, 0, 256);
                int height = owner.host().getIntAt(2621457, 0, 256);

                Vector xdir = orientation.row(0);
                Vector ydir = orientation.row(1);
                xdir.normalize();
                ydir.normalize();

                // Pixel size comes from host tag 2621488 index 0 when present, otherwise from the
                // stack transform's first pixel size.
                double pixelSize = owner.host().getDoubleAt(2621488, 0, owner.stackTransform().stackPixelSize()[0]);

                if(owner.get(30) == null)
                {
                    Vector origin = (Vector) owner.currentGeometry.get(1);
                    if(origin == null)
                    {
                        origin = Vector.Zero;
                    }
                    // Shifts the origin back by half the extent along each direction. With
                    // pixelSize 0.5 and both counts 256, each shift is 0.5 × 255 × 0.5 = 63.75
                    // units.
                    origin = origin.subtract(xdir.scale(pixelSize * (height - 1) * 0.5));
                    origin = origin.subtract(ydir.scale(pixelSize * (width - 1) * 0.5));

                    owner.host().beginUpdate();
                    try
                    {
                        owner.host().set(2097207, new double[] {xdir.x(), xdir.y(), xdir.z(), ydir.x(), ydir.y(), ydir.z()});
                        owner.host().set(2097202, new double[] {origin.x(), origin.y(), origin.z()});
                    }
                    finally
                    {
                        owner.host().endUpdate();
                    }
                }
                else
                {
                    // When slot 30 is set, the first direction becomes the normalized cross
                    // product of the two rows, and the second comes from slot 32. Slots 31 and 32
                    // are expected to hold Vectors in this case.
                    Vector axdir = Vector.vectorproduct(xdir, ydir);
                    axdir.normalize();

                    Vector up = (Vector) owner.get(32);
                    Vector bcorner = (Vector) owner.get(31);
                    // Steps back half the extent along the cross-product axis from the corner in
                    // slot 31. For example, pixelSize 0.5 and height 256 give a shift of 64.
                    Vector new_origin = bcorner.subtract(axdir.scale(pixelSize * height * 0.5));

                    owner.host().beginUpdate();
                    try
                    {
                        owner.host().set(2097207, new double[] {axdir.x(), axdir.y(), axdir.z(), up.x(), up.y(), up.z()});
                        owner.host().set(2097202, new double[] {new_origin.x(), new_origin.y(), new_origin.z()});
                    }
                    finally
                    {
                        owner.host().endUpdate();
                    }
                }
            }
        }

        public class RasterPropertiesListener : StateChangeListener
        {
            private readonly Image owner;

            public RasterPropertiesListener(Image owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
                // Each pixel-size component falls back separately to the matching stack transform
                // entry when the host lacks that index of tag 2621488.
                double[] stackSize = new double[2];
                stackSize[0] = owner.host().getDoubleAt(2621488, 0, owner.stackTransform().stackPixelSize()[0]);
                stackSize[1] = owner.host().getDoubleAt(2621488, 1, owner.stackTransform().stackPixelSize()[1]);
                CrossReference.setRasterPixelSize(owner.raster(), stackSize);

                if(owner.currentGeometry != null)
                {
                    double thickness = owner.currentGeometry.host().getDoubleAt(537350407, 0, 0.0);
                    // Thickness is expressed in pixels: 2.0 units over a 0.5 pixel size gives 4.0.
                    // A geometry without tag 537350407 gives 0.
                    owner.raster().setProperty(CrossReference.getRasterThicknessTag(owner.connection()), 0, new float[] {(float)(thickness / stackSize[0])});
                }
            }
        }

        public class SeriesListSink : AspectList.Listener
        {
            private readonly Image owner;

            public SeriesListSink(Image owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// A new series gets this image as a parent, and its events are forwarded into this
            /// dispatcher. That forwarding is how the series tag listeners registered in
            /// initializeDispatcher receive them.
            /// </summary>
            public virtual void added(AspectList sender, ContextAspect aspect)
            {
                Series series = (Series) aspect;
                series.addParent(owner);
                series.dispatcher().addListener("volume:Series", owner.dispatcher().listenerHub);
            }

            public virtual void removed(AspectList sender, ContextAspect aspect)
            {
                Series series = (Series) aspect;
                series.removeParent(owner);
                series.dispatcher().removeListener("volume:Series", owner.dispatcher().listenerHub);
            }

            /// <summary>
            /// The engine reconnects once per list update, after the individual added and removed
            /// calls.
            /// </summary>
            public virtual void updated(AspectList sender)
            {
                owner.reconnectEngine();
            }
        }

        public class VolumeListSink : AspectList.Listener
        {
            private readonly Image owner;

            public VolumeListSink(Image owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The volume is matched against the current series list when it is added. If its
            /// series arrives later, the volume stays out of the rendered list until
            /// associateSeries runs.
            /// </summary>
            public virtual void added(AspectList sender, ContextAspect aspect)
            {
                Volume volume = (Volume) aspect;
                volume.addParent(owner);
                volume.dispatcher().addListener("volume:Volume", owner.dispatcher().listenerHub);
                volume.setSeries(owner.getSeries(volume.seriesInstance()));
                if(volume.series() != null)
                {
                    owner.renderedVolumeList().add(volume);
                }
            }

            /// <summary>
            /// Clearing the series and dropping the volume from the rendered list keeps that list a
            /// subset of the volume list.
            /// </summary>
            public virtual void removed(AspectList sender, ContextAspect aspect)
            {
                Volume volume = (Volume) aspect;
                volume.removeParent(owner);
                volume.dispatcher().removeListener("volume:Volume", owner.dispatcher().listenerHub);
                volume.setSeries(null);
                if(owner.renderedVolumeList().contains(volume))
                {
                    owner.renderedVolumeList().remove(volume);
                }
            }

            public virtual void updated(AspectList sender)
            {
                owner.reconnectEngine();
            }
        }

        public class InputListener : StateChangeListener
        {
            private readonly Image owner;

            public InputListener(Image owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Runs only when a series resolves and a downstream factory is configured. The first
            /// element of series tag 20 must be positive. All host writes are grouped into one
            /// update.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                Series series = owner.series();
                if(series == null)
                {
                    return;
                }

                ContextAspectFactory downstream = (ContextAspectFactory) owner.factory().get("volume.downstream");
                if(downstream == null)
                {
                    return;
                }

                int svolSize = ((int[]) series.get(20))[0];
                if(svolSize > 0)
                {
                    owner.host().beginUpdate();
                    try
                    {
                        // Series tags 23 and 24 are mirrored into host tags 2625618 and 2625619.
                        // When a series tag is present, its first element is stored. When it is
                        // absent, the host tag is removed.
                        if(series.contains(23))
                        {
                            double multIntercept = ((double[]) series.get(23))[0];
                            owner.host().setAt(2625618, 0, multIntercept);
                        }
                        else
                        {
                            owner.host().remove(2625618);
                        }

                        if(series.contains(24))
                        {
                            double multIntercept = ((double[]) series.get(24))[0];
                            owner.host().setAt(2625619, 0, multIntercept);
                        }
                        else
                        {
                            owner.host().remove(2625619);
                        }

                        // Runs after the tag 24 copy, so a series value at tag 14 overwrites host
                        // tag 2625619 last.
                        owner.updateScalarMultiplier.occurred(null, null);

                        // A pixel size already on the host wins. The series value at tag 25 only
                        // fills in a missing one.
                        if(!owner.host().contains(2621488))
                        {
                            double[] pixelSize = (double[]) series.get(25);
                            if(pixelSize == null)
                            {
                                owner.host().remove(2621488);
                            }
                            else
                            {
                                owner.host().set(2621488, pixelSize);
                            }
                        }

                        // Only the reformat engine has its pixel format reset after these changes.
                        if((owner.engine != null) && (owner.engine is ReformatRender))
                        {
                            owner.engine.resetPixelFormat();
                        }
                    }
                    finally
                    {
                        owner.host().endUpdate();
                    }
                }
            }
        }

        public class ScalarMultiplierListener : StateChangeListener
        {
            private readonly Image owner;

            public ScalarMultiplierListener(Image owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Does nothing while "volume.downsample" is true, when no series resolves, or when
            /// there is no downstream factory.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                if(((java.lang.Boolean) owner.factory().get("volume.downsample")).booleanValue())
                {
                    return;
                }
                Series series = owner.series();
                if(series == null)
                {
                    return;
                }
                ContextAspectFactory downstream = (ContextAspectFactory) owner.factory().get("volume.downstream");
                if(downstream == null)
                {
                    return;
                }

                // A tag 14 value is written both to the downstream aspect at 1074597890 and to
                // host tag 2625619. When tag 14 is absent, only the downstream entry is removed,
                // and host 2625619 keeps whatever InputListener set.
                if(series.get(14) != null)
                {
                    java.lang.Float n = (java.lang.Float) series.get(14);
                    owner.host().aspects(downstream).set(1074597890, n);
                    owner.host().set(2625619, n);
                }
                else
                {
                    if(owner.host().aspects(downstream).contains(1074597890))
                    {
                        owner.host().aspects(downstream).remove(1074597890);
                    }
                }
            }
        }

        public class SentryQualifier : DataDomainSentry.Qualifier
        {
            private readonly Image owner;

            public SentryQualifier(Image owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The parent argument is not consulted. Membership depends only on the candidate's
            /// name.
            /// </summary>
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                if(candidate.name().Equals(Image.hostName))
                {
                    return true;
                }
                else if(candidate.name().Equals("volume:Render3D"))
                {
                    return true;
                }

                return false;
            }
        }

        public static readonly string hostName = lornevia.data.dicom.Dicom.Image;

        public static readonly string[] defaultImageType = new string[] {"DERIVED", "PRIMARY", "AXIAL"};
        public static readonly string[] curvedImageType = new string[] {"DERIVED", "PRIMARY", "OTHER"};

        /// <summary>
        /// These are the tags passed to invokeListeners at construction. aspectSensors holds only
        /// the geometry tag.
        /// </summary>
        public static readonly int[] attributeSensors = new int[] {537350473, 537350400, 537350403, 537350821, 537350822, 2621444, 2621456, 2621457, 2621488, 2097207, 2097202};
        public static readonly int[] aspectSensors = new int[] {537350402};
        /// <summary>
        /// These constants equal the tags used for the geometry lookup and for the slots set in the
        /// constructor.
        /// </summary>
        public const int aspectSensor_Geometry = 537350402;
        public const int aspectSensor_Reconstruction3D = 20;
        public const int aspectSensor_StackTransform = 21;
        public const int aspectSensor_PixelGroup = 22;

        private readonly AspectList seriesAspects;
        private readonly AspectList volumeAspects;
        private readonly AspectList renderedVolumeAspects;
        private readonly StackTransform transform;
        private Geometry currentGeometry = null;
        private Dispatcher eventDispatcher = null;
        private bool disposed = false;

        /// <summary>
        /// Created lazily by unbind and kept for reuse.
        /// </summary>
        public Interposer interposer = null;
        private readonly Proxy.Listener onRasCaptured;

        /// <summary>
        /// Stays null until the engine-type listener starts an engine. After that it is either a
        /// ReformatRender or a VolumeRender.
        /// </summary>
        private RenderEngine engine = null;
        private string lastEngineType = null;

        private readonly StateChangeListener updateEngineType;
        private readonly StateChangeListener updateGeometry;
        private readonly StateChangeListener updateSeriesList;
        private readonly StateChangeListener updateVolumeList;
        private readonly StateChangeListener updateSeriesInstance;
        private readonly StateChangeListener updateImageOrientation;
        private readonly StateChangeListener updateRasterProperties;

        private readonly AspectList.Listener seriesListSink;
        private readonly AspectList.Listener volumeListSink;

        /// <summary>
        /// The series whose tag 26 listener is currently registered. subscribeToInput compares
        /// against it by reference.
        /// </summary>
        public Series inputSeries = null;
        private bool boundDownstream = false;

        private readonly StateChangeListener updateInput;
        private readonly StateChangeListener updateScalarMultiplier;

        /// <summary>
        /// Both multicasters are null whenever they hold no listeners, which hasFinishListeners and
        /// hasAgileFinishListeners rely on.
        /// </summary>
        private EventMulticaster multicaster = null;
        private EventMulticaster agileMulticaster = null;
    }
}
