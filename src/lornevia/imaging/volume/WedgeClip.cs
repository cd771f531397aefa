/*
 * Clips a volume with a wedge by driving two visibility filters, one for agile rendering and one
 * for quality rendering, from the host's attributes. The constructor stores the filters in slots 5
 * and 6 and then syncs. The dispatcher sends position changes to PositionListener and axis, extent
 * and type changes to OrientationListener. Series changes go to both listeners. The agile filter
 * gets positions and oblique extents at half scale.
 */
using System;

using com.ms.vjsharp;
using lornevia.data.model;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;

namespace lornevia.imaging.volume
{
	public class WedgeClip : Clip
	{
		public WedgeClip(Clipping clipping)
			: base(clipping)
		{
			disposed = false;
            updateStackTransform = new StackTransformListener(this);
            updatePosition = new PositionListener(this);
			updateOrientation = new OrientationListener(this);
			vfAgility = VisibilityFilter.newInstance(connection());
			vfQuality = VisibilityFilter.newInstance(connection());
			// Both slots are set inside one begin/end update pair, and endUpdate runs even if a
			// set throws.
			host().beginUpdate();
			try
			{
				set(5, vfQuality);
				set(6, vfAgility);
			}
			finally
			{
				host().endUpdate();
			}
			sync();
		}

		public override void dispose()
		{
			// Runs once. Base disposal and clearing the dispatcher come before the filter slots
			// are removed, which again happens inside one update pair.
			if (!(disposed))
			{
				disposed = true;
				base.dispose();
				dispatcher().clear();
				vfAgility = null;
				vfQuality = null;
				host().beginUpdate();
				try
				{
					remove(5);
					remove(6);
				}
				finally
				{
					host().endUpdate();
				}
			}
		}

		public override void initializeDispatcher()
		{
			// Builds the dispatcher only once. Tag 537350723 carries the position. Tags 537350724,
			// 537350725 and 537350726 carry the axis, the oblique extents and the type, and all
			// three go to the orientation listener. Series events 2 and 3 re-run both listeners.
			if (eventDispatcher == null)
			{
				eventDispatcher = new Dispatcher(factory());
				eventDispatcher.addListener("volume:WedgeClip", 537350723, updatePosition);
				eventDispatcher.addListener("volume:WedgeClip", 537350724, updateOrientation);
				eventDispatcher.addListener("volume:WedgeClip", 537350725, updateOrientation);
				eventDispatcher.addListener("volume:WedgeClip", 537350726, updateOrientation);
				eventDispatcher.addListener("volume:Series", 2, updateStackTransform);
				eventDispatcher.addListener("volume:Series", 3, updateStackTransform);
			}
		}

		/// <summary>
		/// A series change can alter the stack transform, so both position and orientation are
		/// recomputed from the patient-space attributes.
		/// </summary>
		public class StackTransformListener : StateChangeListener
			{
                public StackTransformListener(WedgeClip e)
                {
                    owner = e;
                }

				public virtual void occurred(object source, StateChangeEvent e)
				{
					owner.updatePosition.occurred(source, e);
					owner.updateOrientation.occurred(source, e);
				}

				private WedgeClip owner;
		}

        public class PositionListener : StateChangeListener
		{
			public PositionListener(WedgeClip e)
			{
				owner = e;
			}

			public virtual void occurred(object source, StateChangeEvent e)
			{
				// Missing components default to 0. The patient-space point is mapped into stack
				// space, and the agile filter gets half of it: (40, 20, 10) becomes (20, 10, 5).
				Vector v = new Vector(owner.host().getDoubleAt(537350723, 0, 0.0), owner.host().getDoubleAt(537350723, 1, 0.0), owner.host().getDoubleAt(537350723, 2, 0.0));
				StackTransform px = new StackTransform(owner.factory(), owner.clipping().series() == null ? null : owner.clipping().series().host());
				v = px.patientToStack(v);
				owner.vfAgility.setPosition(v.scale(0.5));
				owner.vfQuality.setPosition(v);
			}

			private WedgeClip owner;
		}

        public class OrientationListener : StateChangeListener
		{
			public OrientationListener(WedgeClip e)
			{
				owner = e;
			}

			public virtual void occurred(object source, StateChangeEvent e)
			{
				// Missing axis components default to 1.
				Vector axis = new Vector(owner.host().getDoubleAt(537350724, 0, 1.0), owner.host().getDoubleAt(537350724, 1, 1.0), owner.host().getDoubleAt(537350724, 2, 1.0));
				StackTransform trx = new StackTransform(owner.factory(), owner.clipping().series() == null ? null : owner.clipping().series().host());
				axis = trx.patientToStack(axis);
				// The type defaults to WEDGE and is compared case-insensitively. Any other type is
				// treated as an oblique wedge.
				string type = owner.host().getStringAt(537350726, 0, "WEDGE");
				if (type.ToLower() == "wedge".ToLower())
				{
					owner.vfAgility.setWedge(axis);
					owner.vfQuality.setWedge(axis);
				}
				else
				{
					// The extents come from the host's values when exactly six are present, else
					// from series aspect 11, else from this default box. The first three values
					// are one corner and the last three are the other.
					double[] vals = new double[] { -32768.0, -32768.0, -32768.0, 32767.0, 32767.0, 32767.0 };
					if (owner.host().contains(537350725) && owner.host().sizeOf(537350725) == 6)
						vals = (double[])(object) owner.host().get(537350725).toArray();
					else if (owner.clipping().series() != null && owner.clipping().series().host() != null)
						vals = (double[]) owner.clipping().series().host().aspects(owner.factory()).get(11);
					Vector obl0 = trx.patientToStack(new Vector(vals[0], vals[1], vals[2]));
					Vector obl1 = trx.patientToStack(new Vector(vals[3], vals[4], vals[5]));
					// Both corners are already in stack space, and the agile filter gets them at
					// half scale, like the position.
					Extents halfExtent = new Extents(obl0.scale(0.5), obl1.scale(0.5));
					Extents fullExtent = new Extents(obl0, obl1);
					owner.vfAgility.setObliqueWedge(axis, halfExtent);
					owner.vfQuality.setObliqueWedge(axis, fullExtent);
				}
			}

			private WedgeClip owner;
		}

		private VisibilityFilter vfAgility;

		private VisibilityFilter vfQuality;

		private bool disposed;

		private readonly StateChangeListener updateStackTransform;

		private readonly StateChangeListener updatePosition;

		private readonly StateChangeListener updateOrientation;
	}
}
