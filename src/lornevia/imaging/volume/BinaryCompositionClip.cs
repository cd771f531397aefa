/*
 * Combines two operand clippings into a pair of BinaryVolume results, which are published as
 * aspects 2 and 3 of the host. Operand A, bound from host attribute 537350800, feeds the volumes'
 * sources, and operand B, from 537350801, feeds their modifiers. Attribute 537350802 picks the
 * operation and 537350803 the bounds. Each change reaches one of the nested listeners registered
 * in initializeDispatcher, and that listener updates the shared volumes, operand fields and
 * complement flag in place. Changes to an operand's aspects 2 and 3, and to the series aspects 2
 * and 3, are relayed the same way.
 */
using System;
using lornevia.data.model;
using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;
using lornevia.toolkit.utility;

namespace lornevia.imaging.volume
{
    public class BinaryCompositionClip : Clip
    {
        /// <summary>
        /// Half-scale result published as aspect 3 and fed from each operand's aspect 3.
        /// </summary>
        private BinaryVolume bvAgility;
        /// <summary>
        /// Full-scale result published as aspect 2 and fed from each operand's aspect 2.
        /// </summary>
        private BinaryVolume bvQuality;
        /// <summary>
        /// True only while the operation attribute is COMPLEMENT; it makes ExtentsListener choose
        /// the padded boxes.
        /// </summary>
        private bool complementOperation;
        /// <summary>
        /// Lets dispose run its teardown only once.
        /// </summary>
        private bool disposed;
        private readonly StateChangeListener updateStackTransform;
        private Clipping operatorA;
        private readonly StateChangeListener updateOperatorA;
        private Clipping operatorB;
        private readonly StateChangeListener updateOperatorB;
        private readonly StateChangeListener updateOperation;
        private readonly StateChangeListener updateExtents;
        /// <summary>
        /// Registered on operand A's aspects 2 and 3; the same instance is passed to add and
        /// remove, so removal finds it.
        /// </summary>
        private readonly StateChangeListener updateBvA;
        /// <summary>
        /// Registered on operand B's aspects 2 and 3 in the same way.
        /// </summary>
        private readonly StateChangeListener updateBvB;

        public BinaryCompositionClip(Clipping clipping)
            : base(clipping)
        {
            this.disposed = false;
            this.updateStackTransform = new StackTransformListener(this);
            this.operatorA = null;
            this.updateOperatorA = new OperatorAListener(this);
            this.operatorB = null;
            this.updateOperatorB = new OperatorBListener(this);
            this.updateOperation = new OperationListener(this);
            this.updateExtents = new ExtentsListener(this);
            this.updateBvA = new SourceListener(this);
            this.updateBvB = new ModifierListener(this);
            this.complementOperation = false;
            // Both volumes exist before anything is stored or synced, because the nested listeners
            // dereference them.
            this.bvAgility = BinaryVolume.newInstance(this.connection());
            this.bvQuality = BinaryVolume.newInstance(this.connection());
            this.bvAgility.setIncrementalMode(BinaryVolume.Mode.Static);
            this.bvQuality.setIncrementalMode(BinaryVolume.Mode.Static);
            // Groups the two aspect writes in one host update; the finally block closes the update
            // even if a set throws.
            this.host().beginUpdate();

            try
            {
                this.set(2, this.bvQuality);
                this.set(3, this.bvAgility);
            }
            finally
            {
                this.host().endUpdate();
            }

            this.sync();
        }

        public override void dispose()
        {
            if(!this.disposed)
            {
                // Set first, so a repeated call finds the clip already disposed.
                this.disposed = true;
                if(this.operatorA != null)
                {
                    // Undoes what OperatorAListener did on attach: the parent link, the shared
                    // series and the listeners on aspects 2 and 3, removed under the operand's
                    // host name as they were added.
                    this.operatorA.removeParent(this.clipping());
                    this.operatorA.setSeries(null);
                    this.operatorA.dispatcher().removeListener(this.operatorA.host().name(), 2, this.updateBvA);
                    this.operatorA.dispatcher().removeListener(this.operatorA.host().name(), 3, this.updateBvA);
                    this.operatorA = null;
                }

                if(this.operatorB != null)
                {
                    this.operatorB.removeParent(this.clipping());
                    this.operatorB.setSeries(null);
                    this.operatorB.dispatcher().removeListener(this.operatorB.host().name(), 2, this.updateBvB);
                    this.operatorB.dispatcher().removeListener(this.operatorB.host().name(), 3, this.updateBvB);
                    this.operatorB = null;
                }

                base.dispose();
                // The dispatcher is cleared before the volumes are nulled, and the listeners
                // dereference those volumes.
                this.dispatcher().clear();
                // Detaching source and modifier releases the operands' exporters before the
                // references are dropped.
                this.bvAgility.setSource(null);
                this.bvAgility.setModifier(null);
                this.bvAgility = null;
                this.bvQuality.setSource(null);
                this.bvQuality.setModifier(null);
                this.bvQuality = null;
                // Removes the published aspects 2 and 3 in one host update, as the constructor
                // stored them.
                this.host().beginUpdate();

                try
                {
                    this.remove(2);
                    this.remove(3);
                }
                finally
                {
                    this.host().endUpdate();
                }
            }
        }

        /// <summary>
        /// Runs once; later calls keep the existing dispatcher. The four attribute ids on this
        /// clip's host name map to operand A, operand B, operation and bounds. Series aspects 2 and
        /// 3 trigger a bounds recompute through StackTransformListener.
        /// </summary>
        public override void initializeDispatcher()
        {
            if(this.eventDispatcher == null)
            {
                this.eventDispatcher = new Dispatcher(this.factory());
                this.eventDispatcher.addListener("volume:BinaryCompositionClip", 537350800, this.updateOperatorA);
                this.eventDispatcher.addListener("volume:BinaryCompositionClip", 537350801, this.updateOperatorB);
                this.eventDispatcher.addListener("volume:BinaryCompositionClip", 537350802, this.updateOperation);
                this.eventDispatcher.addListener("volume:BinaryCompositionClip", 537350803, this.updateExtents);
                this.eventDispatcher.addListener("volume:Series", 2, this.updateStackTransform);
                this.eventDispatcher.addListener("volume:Series", 3, this.updateStackTransform);
            }
        }

        /// <summary>
        /// Builds the four candidate boxes from the current host and series state; ExtentsListener
        /// creates a new one on every call, so nothing is cached.
        /// </summary>
        private class ExtentsPair
        {
            public readonly Extents qualityExtents;
            public readonly Extents agilityExtents;
            public readonly Extents qualityExtentsVolume;
            public readonly Extents agilityExtentsVolume;

            public ExtentsPair(BinaryCompositionClip owner)
            {
                // Fallback bounds, ordered as min x, y, z and then max x, y, z.
                double[] bounds = new double[] { -256d, -256d, -256d, 256d, 256d, 256d };
                // The bounds attribute wins only when it holds exactly six values; any other count
                // falls through to the series.
                if(owner.host().contains(537350803) && owner.host().sizeOf(537350803) == 6)
                {
                    bounds = (double[])(object)owner.host().get(537350803).toArray();
                }
                else if(owner.clipping().series() != null && owner.clipping().series().host() != null)
                {
                    // Aspect 11 of the series host is cast to double[] and read at indices 0 to 5,
                    // so it must hold at least six values.
                    bounds = (double[])(object)owner.clipping().series().host().aspects(owner.factory()).get(11);
                }

                // Patient-space corners are mapped into stack coordinates; with no series, the
                // transform is built with a null host.
                StackTransform transform = new StackTransform(owner.factory(), owner.clipping().series() == null ? null : owner.clipping().series().host());
                Vector lower = transform.patientToStack(new Vector(bounds[0], bounds[1], bounds[2]));
                Vector upper = transform.patientToStack(new Vector(bounds[3], bounds[4], bounds[5]));
                // Example with an identity transform and the default bounds: quality spans -256 to
                // 256 on each axis and agility -128 to 128. The padded boxes span -257 to 257 and
                // -129 to 129.
                this.agilityExtents = new Extents(lower.scale(0.5), upper.scale(0.5));
                this.qualityExtents = new Extents(lower, upper);
                // The Volume variants widen each box by one unit on every side and are used only
                // under COMPLEMENT.
                this.agilityExtentsVolume = new Extents(this.agilityExtents.getCorner().add(new Vector(-1d, -1d, -1d)), this.agilityExtents.getOtherCorner().add(new Vector(1d, 1d, 1d)));
                this.qualityExtentsVolume = new Extents(this.qualityExtents.getCorner().add(new Vector(-1d, -1d, -1d)), this.qualityExtents.getOtherCorner().add(new Vector(1d, 1d, 1d)));
            }
        }

        /// <summary>
        /// Lets series aspect changes reuse ExtentsListener, because the stack transform the bounds
        /// depend on is built from the series host.
        /// </summary>
        public class StackTransformListener : StateChangeListener
        {
            private readonly BinaryCompositionClip owner;

            public StackTransformListener(BinaryCompositionClip owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
                this.owner.updateExtents.occurred(source, e);
            }
        }

        public class OperatorAListener : StateChangeListener
        {
            private readonly BinaryCompositionClip owner;

            public OperatorAListener(BinaryCompositionClip owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Binds the first data set of attribute 537350800; if this yields the same Clipping
            /// instance already held, nothing happens.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
                Clipping operand = (Clipping)this.owner.factory().bind(this.owner.host().getDataSetAt(537350800, 0, null));
                if(this.owner.operatorA != operand)
                {
                    // The old operand is detached before the field is replaced, so it stops
                    // reporting to this clip and no longer shares its series.
                    if(this.owner.operatorA != null)
                    {
                        this.owner.operatorA.removeParent(this.owner.clipping());
                        this.owner.operatorA.setSeries(null);
                        this.owner.operatorA.dispatcher().removeListener(this.owner.operatorA.host().name(), 2, this.owner.updateBvA);
                        this.owner.operatorA.dispatcher().removeListener(this.owner.operatorA.host().name(), 3, this.owner.updateBvA);
                    }

                    this.owner.operatorA = operand;
                    if(this.owner.operatorA != null)
                    {
                        // The new operand gets this clipping as parent and the same series. Its
                        // aspects 2 and 3 are watched under its own host name, so any rebuild of
                        // its volumes reaches SourceListener.
                        this.owner.operatorA.addParent(this.owner.clipping());
                        this.owner.operatorA.setSeries(this.owner.clipping().series());
                        this.owner.operatorA.dispatcher().addListener(this.owner.operatorA.host().name(), 2, this.owner.updateBvA);
                        this.owner.operatorA.dispatcher().addListener(this.owner.operatorA.host().name(), 3, this.owner.updateBvA);
                    }

                    // Called directly, so the volumes take the new source now instead of waiting
                    // for the operand's next aspect event. With no operand, both sources are
                    // cleared.
                    this.owner.updateBvA.occurred(this.owner.operatorA == null ? null : this.owner.operatorA.sentry(), null);
                }
            }
        }

        public class OperatorBListener : StateChangeListener
        {
            private readonly BinaryCompositionClip owner;

            public OperatorBListener(BinaryCompositionClip owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
                // Works like OperatorAListener but for attribute 537350801; the operand feeds the
                // modifiers through ModifierListener.
                Clipping operand = (Clipping)this.owner.factory().bind(this.owner.host().getDataSetAt(537350801, 0, null));
                if(this.owner.operatorB != operand)
                {
                    if(this.owner.operatorB != null)
                    {
                        this.owner.operatorB.removeParent(this.owner.clipping());
                        this.owner.operatorB.setSeries(null);
                        this.owner.operatorB.dispatcher().removeListener(this.owner.operatorB.host().name(), 2, this.owner.updateBvB);
                        this.owner.operatorB.dispatcher().removeListener(this.owner.operatorB.host().name(), 3, this.owner.updateBvB);
                    }

                    this.owner.operatorB = operand;
                    if(this.owner.operatorB != null)
                    {
                        this.owner.operatorB.addParent(this.owner.clipping());
                        this.owner.operatorB.setSeries(this.owner.clipping().series());
                        this.owner.operatorB.dispatcher().addListener(this.owner.operatorB.host().name(), 2, this.owner.updateBvB);
                        this.owner.operatorB.dispatcher().addListener(this.owner.operatorB.host().name(), 3, this.owner.updateBvB);
                    }

                    this.owner.updateBvB.occurred(this.owner.operatorB == null ? null : this.owner.operatorB.sentry(), null);
                }
            }
        }

        public class OperationListener : StateChangeListener
        {
            private readonly BinaryCompositionClip owner;

            public OperationListener(BinaryCompositionClip owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
                // Names match without regard to case. A missing value defaults to COPY, and an
                // unrecognized name also gives Copy. Both volumes always receive the same
                // operation.
                string operation = this.owner.host().getStringAt(537350802, 0, "COPY");
                if(string.Equals(operation, "ADD", StringComparison.OrdinalIgnoreCase))
                {
                    this.owner.bvAgility.setOperation(BinaryVolume.OperationType.Add);
                    this.owner.bvQuality.setOperation(BinaryVolume.OperationType.Add);
                    this.owner.complementOperation = false;
                }
                else if(string.Equals(operation, "SUBTRACT", StringComparison.OrdinalIgnoreCase))
                {
                    this.owner.bvAgility.setOperation(BinaryVolume.OperationType.Minus);
                    this.owner.bvQuality.setOperation(BinaryVolume.OperationType.Minus);
                    this.owner.complementOperation = false;
                }
                else if(string.Equals(operation, "COMPLEMENT", StringComparison.OrdinalIgnoreCase))
                {
                    this.owner.bvAgility.setOperation(BinaryVolume.OperationType.Complement);
                    this.owner.bvQuality.setOperation(BinaryVolume.OperationType.Complement);
                    // The flag is set before the extents update, so ExtentsListener picks the
                    // padded boxes.
                    this.owner.complementOperation = true;
                    this.owner.updateExtents.occurred(source, e);
                }
                else if(string.Equals(operation, "INTERSECT", StringComparison.OrdinalIgnoreCase))
                {
                    this.owner.bvAgility.setOperation(BinaryVolume.OperationType.Intersect);
                    this.owner.bvQuality.setOperation(BinaryVolume.OperationType.Intersect);
                    this.owner.complementOperation = false;
                }
                else
                {
                    this.owner.bvAgility.setOperation(BinaryVolume.OperationType.Copy);
                    this.owner.bvQuality.setOperation(BinaryVolume.OperationType.Copy);
                    this.owner.complementOperation = false;
                }
            }
        }

        public class ExtentsListener : StateChangeListener
        {
            private readonly BinaryCompositionClip owner;

            public ExtentsListener(BinaryCompositionClip owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
                // Bounds are recomputed from scratch; which set is applied depends on
                // complementOperation at the moment of this call.
                ExtentsPair extents = new ExtentsPair(this.owner);
                if(this.owner.complementOperation)
                {
                    this.owner.bvAgility.setBoundingBox(extents.agilityExtentsVolume);
                    this.owner.bvQuality.setBoundingBox(extents.qualityExtentsVolume);
                }
                else
                {
                    this.owner.bvAgility.setBoundingBox(extents.agilityExtents);
                    this.owner.bvQuality.setBoundingBox(extents.qualityExtents);
                }
            }
        }

        public class SourceListener : StateChangeListener
        {
            private readonly BinaryCompositionClip owner;

            public SourceListener(BinaryCompositionClip owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
                // The arguments are ignored, so the operator listeners can call this with a null
                // event. A's aspect 3 goes to bvAgility and its aspect 2 to bvQuality; both casts
                // throw unless the aspects are BinaryVolumeExporter.
                if(this.owner.operatorA != null)
                {
                    this.owner.bvAgility.setSource((BinaryVolumeExporter)this.owner.operatorA.get(3));
                    this.owner.bvQuality.setSource((BinaryVolumeExporter)this.owner.operatorA.get(2));
                }
                else
                {
                    this.owner.bvAgility.setSource(null);
                    this.owner.bvQuality.setSource(null);
                }
            }
        }

        public class ModifierListener : StateChangeListener
        {
            private readonly BinaryCompositionClip owner;

            public ModifierListener(BinaryCompositionClip owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
                // Same as SourceListener but for operand B, setting modifiers instead of sources.
                if(this.owner.operatorB != null)
                {
                    this.owner.bvAgility.setModifier((BinaryVolumeExporter)this.owner.operatorB.get(3));
                    this.owner.bvQuality.setModifier((BinaryVolumeExporter)this.owner.operatorB.get(2));
                }
                else
                {
                    this.owner.bvAgility.setModifier(null);
                    this.owner.bvQuality.setModifier(null);
                }
            }
        }
    }
}
