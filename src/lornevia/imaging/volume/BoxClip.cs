/*
 * Keeps two Constraint objects in slots 0 and 1 of the host. Their extents are refreshed from a
 * six-value box whenever the dispatcher reports a change of attribute 537350725 on volume:BoxClip
 * or of sensors 2 and 3 on volume:Series. ExtentsListener maps the box corners into stack
 * coordinates. The constructor installs the constraints before calling sync, and dispose removes
 * them only once.
 */
using System.Runtime.CompilerServices;
using lornevia.data.model;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using com.ms.vjsharp.lang;

namespace lornevia.imaging.volume
{
	public class BoxClip: Clip
	{
		public class ExtentsListener: StateChangeListener
		{
			private BoxClip owner;

			public virtual void occurred(object source, StateChangeEvent e)
			{
				// This is the default box, used when neither the attribute nor the series supplies
				// one: corner (-32768, -32768, -32768) to corner (32767, 32767, 32767).
				double[] ded = null;
				double[] ded2 = new double[6];
				ded2[0] = -32768;
				ded2[1] = -32768;
				ded2[2] = -32768;
				ded2[3] = 32767;
				ded2[4] = 32767;
				ded2[5] = 32767;
				ded = ded2;
				// Values 0–2 form one corner and 3–5 the other, so the attribute is used only when
				// it holds exactly six entries. Otherwise aspect 11 of the series host is tried,
				// and the default stays when there is no series or no series host.
				if (this.owner.host().contains(537350725) && this.owner.host().sizeOf(537350725) == 6)
				{
					ded = (double[])(object)this.owner.host().get(537350725).toArray();
				}
				else
				{
					if (this.owner.clipping().series() != null && this.owner.clipping().series().host() != null)
					{
						ded = (double[])(object)this.owner.clipping().series().host().aspects(this.owner.factory()).get(11);
					}
				}
				StackTransform z = new StackTransform(this.owner.factory(), (this.owner.clipping().series() == null) ? null : this.owner.clipping().series().host());
				Vector v = z.patientToStack(new Vector(ded[0], ded[1], ded[2]));
				Vector v2 = z.patientToStack(new Vector(ded[3], ded[4], ded[5]));
				// The agility constraint gets both corners halved, so a stack corner at (100, 40,
				// -20) becomes (50, 20, -10). The quality constraint keeps the full box.
				Extents x = new Extents(v.scale(0.5), v2.scale(0.5));
				Extents x2 = new Extents(v, v2);
				this.owner.lim3Agility.setExtents(x);
				this.owner.lim3Quality.setExtents(x2);
				return;
			}

			public ExtentsListener(BoxClip e)
			{
				this.owner = e;
				ObjectImpl.getClass(e);
				return;
			}
		}

		private Constraint lim3Agility;

		private Constraint lim3Quality;

		private bool disposed;

		private readonly StateChangeListener updateExtents;

		public BoxClip(Clipping clipping): base(clipping)
		{
			this.disposed = false;
			this.updateExtents = new BoxClip.ExtentsListener(this);
			this.lim3Agility = Constraint.newInstance(this.connection());
			this.lim3Quality = Constraint.newInstance(this.connection());
			// Both set calls go into one host update, and endUpdate runs even if a set throws.
			this.host().beginUpdate();
			try
			{
				this.set(0, this.lim3Quality);
				this.set(1, this.lim3Agility);
			}
			finally
			{
				this.host().endUpdate();
			}
			this.sync();
		}

		public override void dispose()
		{
			// The flag turns repeated dispose calls into no-ops.
			if (!this.disposed)
			{
				this.disposed = true;
				base.dispose();
				this.dispatcher().clear();
				this.lim3Agility = null;
				this.lim3Quality = null;
				this.host().beginUpdate();
				try
				{
					this.remove(0);
					this.remove(1);
				}
				finally
				{
					this.host().endUpdate();
				}
			}
		}

		public override void initializeDispatcher()
		{
			if (this.eventDispatcher == null)
			{
				this.eventDispatcher = new Dispatcher(this.factory());
				this.eventDispatcher.addListener("volume:BoxClip", 537350725, this.updateExtents);
				this.eventDispatcher.addListener("volume:Series", 2, this.updateExtents);
				this.eventDispatcher.addListener("volume:Series", 3, this.updateExtents);
			}
		}
	}
}
