using System.ComponentModel;
using com.ms.vjsharp.cor;
namespace lornevia.imaging
{
	
	using Actor = lornevia.core.Actor;
	using Pin = lornevia.core.Pin;
	using DataPoint = lornevia.data.DataPoint;
	using DataSet = lornevia.data.model.DataSet;
	
	/// <summary> Impersonates the core aspect to simplify creation of secondary capture 
	/// objects.
	/// </summary>
	public class ShadowActor:Actor
	{
		
		[JavaFlags(0x4)]
		public DataSet model;
		[JavaFlags(0x4)]
		public Pin dvpin;
		[JavaFlags(0x4)]
		public DataPoint point;
		private readonly lornevia.data.DataSource.ChangeListener dataViewSink;
		
		public virtual DataSet getModel()
		{
			return null;
		}
		
		/// <summary> Called to apply secondary capture model.
		/// 
		/// Handles model loaded after app's aspect config occurs.
		/// 
		/// </summary>
		/// <param name="model"> The secondary capture model 
		/// </param>
		public virtual void  setModel(DataSet model)
		{
			this.model = model;
			if (model == null)
			{
				return ;
			}
			applyShadowModel();
		}
		
		/// <summary> App calls this when it is ready for us to hook up dvaspect etc.</summary>
		public virtual void  setTarget(Pin dvpin, DataPoint point)
		{
			// The listener is moved from the old view to the new one, so it is never registered on
			// two views at once.
			if (this.dvpin != null)
			{
				// turn off the old dvp
				((lornevia.data.DataSource) this.dvpin.wire()).removeListener(dataViewSink);
			}
			this.dvpin = dvpin;
			this.point = point;
			if (this.dvpin != null)
			{
				// watch for changes
				((lornevia.data.DataSource) this.dvpin.wire()).addListener(dataViewSink);
			}
			// A model set before the target is applied here; applyShadowModel does nothing until
			// model, pin and point are all present.
			applyShadowModel();
		}
		
		public virtual void  reset()
		{
			if (dvpin != null)
			{
				((lornevia.data.DataSource) dvpin.wire()).removeListener(dataViewSink);
			}
			// Fields are cleared after the listener is removed, because removal needs the current
			// pin.
			model = null;
			dvpin = null;
			point = null;
		}
		
		[JavaFlags(0x4)]
		public virtual void  applyShadowModel()
		{
			if (model == null || dvpin == null || point == null)
			{
				return ;
			}
			// apply secondary capture only if the data is acquired
			lornevia.data.DataView view = (lornevia.data.DataView) dvpin.wire();
			lornevia.data.model.DataNode dataNode = view.image(point);
			// An image that has not been acquired yet is skipped; the listener applies the model
			// once the image node is added.
			if (dataNode != null)
			{
				lornevia.data.model.DataSet derived = view.presentation(point);
				derived.add(0x700001, model);
			}
		}

		public ShadowActor()
		{
			dataViewSink = new ImageListener(this);
		}
		
		/// <summary> Handles image acquisition.</summary>

		[JavaFlags(0x20), JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;"), InnerAttribute]
		public class ImageListener:lornevia.data.DataSource.ChangeListener
		{
			[JavaFlags(0x8002), EditorBrowsable(EditorBrowsableState.Never)]
			private ShadowActor owner;
			
			public virtual void  occurred(lornevia.data.DataSource sender, lornevia.data.DataSource.ChangeEvent @event)
			{
				for (int i = 0; i < @event.size(); i++)
				{
					// Only an Added transition for this actor's image node triggers the apply, and
					// at most once per event.
					if (@event.get(i).transition() == lornevia.data.model.StateTransition.Added && object.Equals((lornevia.data.model.DataNode) ((lornevia.data.DataView) owner.dvpin.wire()).image(owner.point), @event.get(i).node()))
					{
						owner.applyShadowModel();
						break;
					}
				}
			}
			public ImageListener(ShadowActor a)
			{
				owner = a;
			}
		}
	}
}
