/*
 * Actor that tracks the pins attached to it and a data set watched through a sentry. Attaching,
 * detaching, switching models or any change inside the model each charge one Absorber, so a burst
 * of these events leads to a single deferred LinkRefresher run.
 */
using System;
namespace lornevia.imaging.protocol
{
	
	sealed public partial class Linker:lornevia.core.Actor, lornevia.core.Attachable
	{
		private readonly lornevia.data.model.DataSentry sentry;
		/// <summary>
		/// Pins currently attached; being a set, a pin attached twice is held once.
		/// </summary>
		private readonly java.util.HashSet pins;
		private lornevia.core.Pin link;
		private ComposerImpl.Absorber absorber;
		private static int _source;
		private static int _target;
		private static int _port;
		private static int _pin;
		
		public Linker()
		{
			this.absorber = new ComposerImpl.Absorber(new LinkRefresher(this));
			this.sentry = new lornevia.data.model.DataSentry();
			this.pins = new java.util.HashSet(3);
			this.sentry.addListener(new ModelListener(this));
		}
		public void  attached(lornevia.core.Pin pin)
		{
			this.pins.add(pin);
			this.absorber.charge();
		}
		public void  detached(lornevia.core.Pin pin)
		{
			this.pins.remove(pin);
			this.absorber.charge();
		}
		public lornevia.data.model.DataSet getModel()
		{
			return this.sentry.getDataSet();
		}
		public void  setModel(lornevia.data.model.DataSet model)
		{
			// Setting the model already held posts nothing.
			if (model == getModel())
				return ;
			this.sentry.setDataSet(model);
			this.absorber.charge();
		}
		public partial class LinkRefresher:java.lang.Runnable
		{
			public LinkRefresher(Linker enclosing_instance)
			{
				this.enclosing_instance = enclosing_instance;
			}
			private Linker enclosing_instance;
		}
		public class ModelListener:lornevia.data.model.StateChangeListener
		{
			public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent event_Renamed)
			{
				// Every change in the watched data set, of any kind, requests a refresh.
				enclosing_instance.absorber.charge();
			}
			public ModelListener(Linker enclosing_instance)
			{
				this.enclosing_instance = enclosing_instance;
			}
			private Linker enclosing_instance;
		}
	}
}
