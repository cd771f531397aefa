/*
 * Wraps one interaction's model and its kernel interactor, and plugs that interactor into a
 * viewer's "#InteractorPort" under the interaction's klass string. The name and klass come from
 * the first entries of the model's name and klass attributes, and setModel reads them again
 * whenever the model is swapped. attach and detach use the current klass as the port key.
 * available checks the attached viewer's port for a wired object of that class.
 */
using System;



using lornevia.imaging.viewer;

using lornevia.data.model;

namespace lornevia.application.services.interactionmgr
{	
	public partial class Interaction {
		private System.String name;
		private System.String klass;
		private KernelInteractor interactor;
		private Viewer viewer;
		private bool isEnabled;
		private DataSet interactionModel;
		public java.util.HashMap enableInteractionInstructions;
		public java.util.HashMap disableInteractionInstructions;
		public Interaction(KernelInteractor i_interactor,DataSet i_interactionModel) {
			isEnabled = false;
			enableInteractionInstructions = new java.util.HashMap();
			disableInteractionInstructions = new java.util.HashMap();
			interactor = i_interactor;
			interactionModel = i_interactionModel;
			name = interactionModel.getStringAt(InteractionMgr.InteractionAttribute.name,0);
			klass = interactionModel.getStringAt(InteractionMgr.InteractionAttribute.klass,0);
			{
				getEnableInstructions();
				getDisableInstructions();
			}
		}

		public virtual void  attach(Viewer i_viewer) {
			if (i_viewer != default(Viewer)) {
				viewer = i_viewer;
				// Connecting only when the key is absent leaves in place any interactor already
				// wired under this klass, possibly one from another Interaction of the same class.
				if (!viewer.port("#InteractorPort").contains(klass)) {
					((lornevia.core.Portal) viewer).port("#InteractorPort").connect(klass,(System.Object) interactor);
				}
			}
		}
		
		public virtual void  detach(Viewer i_viewer) {
			if (i_viewer != default(Viewer)) {
				// The stored viewer is cleared even when i_viewer is a different viewer from the
				// one attached.
				viewer = null;
				if (i_viewer.port("#InteractorPort").contains(klass)) {
					i_viewer.port("#InteractorPort").disconnect(klass);
				}
			}
		}
		
		public virtual bool enabled() {
			return isEnabled;
		}
		
		public virtual bool available() {
			KernelInteractor kernelInteractor = null;
			if (viewer != default(Viewer)) {
				for (java.util.Iterator iterator = viewer.port("#InteractorPort").pins().iterator(); iterator.hasNext(); ) {
					System.Object o = ((lornevia.core.Pin)iterator.next()).wire();
					System.Type type = o.GetType();
					// Matching is by the wired object's runtime type name, so any interactor of
					// this class on the port counts, not only this Interaction's own one. With no
					// attached viewer the result is false.
					if (type.FullName.Equals(klass)) {
						kernelInteractor = (KernelInteractor) o;
						break;
					}
				}
			}
			bool available = kernelInteractor != default(KernelInteractor);
			return available;
		}
		
		public virtual System.String getKlass() {
			return klass;
		}
		
		public virtual void  setModel(DataSet interactionDs) {
			interactionModel = interactionDs;
			name = interactionModel.getStringAt(InteractionMgr.InteractionAttribute.name,0);
			// After a klass change, detach looks for the new key, so an interactor connected
			// earlier under the old key stays on the port.
			klass = interactionModel.getStringAt(InteractionMgr.InteractionAttribute.klass,0);
		}
		
		public virtual DataSet getModel() {
			return interactionModel;
		}
		
		public virtual KernelInteractor getInteractor() {
			return interactor;
		}
	}
}
