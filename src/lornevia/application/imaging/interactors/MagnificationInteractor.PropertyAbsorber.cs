using System;
namespace lornevia.application.imaging.interactors
{
	using DataAttribute = lornevia.data.model.DataAttribute;
	using DataSet = lornevia.data.model.DataSet;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	using Postmaster = lornevia.toolkit.Postmaster;
	using ContextBroker = lornevia.core.ContextBroker;
	
	public partial class MagnificationInteractor
	{
		/// <summary>Queues a resync of the interactor when one of its properties changes. </summary>
		public class PropertyAbsorber:StateChangeListener
		{
			private MagnificationInteractor owner;
			
			public virtual  void  occurred(System.Object source, StateChangeEvent e){
				// This tells the magnifier that the world has changed ; a single
				// resync is queued until the posted runnable has run.
				if (owner.resync == null)
				{
					owner.resync = new ResyncRunnable(this);
	                ((Postmaster)ContextBroker.bindToObject("#Postmaster")).post(owner.resync);
				}
			}
			
			public PropertyAbsorber(MagnificationInteractor interactor) {
				owner = interactor;
				if (interactor == null)
				{
					throw new System.NullReferenceException();
				}
			}
			
			/// <summary>Synchronizes the interactor to its model. </summary>
			public class ResyncRunnable:java.lang.Runnable
			{
				private PropertyAbsorber listener;
				
				public virtual  void  run(){
					// Cleared before syncing, so a change raised during sync queues a fresh resync
					// instead of being lost.
					listener.owner.resync = null;
					// Resyncs from the interactor's current model, not from the changed property
					// alone.
					listener.owner.sync(listener.owner.getModel());
				}
				
				public ResyncRunnable(PropertyAbsorber absorber) {
					listener = absorber;
					if (absorber == null)
					{
						throw new System.NullReferenceException();
					}
				}
			}
		}
	}
}
