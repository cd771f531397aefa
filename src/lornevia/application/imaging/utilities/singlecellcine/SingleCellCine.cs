using System;

namespace lornevia.application.imaging.utilities.singlecellcine
{
	public partial class SingleCellCine:lornevia.core.Actor, lornevia.core.Attachable
	{
		private lornevia.application.core.interfaces.Logger logger = null;
		private static readonly lornevia.core.ContextAspectFactory contextAspect = (lornevia.core.ContextAspectFactory) lornevia.core.ContextBroker.bindToObject("#ImagingContext");
		private lornevia.data.model.DataSentry controlModel = null;
		private lornevia.imaging.viewer.Viewer attachedViewer = null;
		private lornevia.imaging.viewer.Viewer cineViewer = null;
		private lornevia.data.model.StateChangeListener cineChanged;
		private lornevia.core.Portal.Listener dataChanged;
		private bool activated = false;
		
		public sealed partial class Model
		{
			public static readonly int cineViewer = tag("cineViewer");
			public static readonly int insetSite = tag("insetSite");
			public static readonly int cine = tag("cine");
			private static lornevia.data.model.DataSet master;
			private static int tag(System.String name)
			{
				return Infoset.instance.getAttributeDefinition(name).getTag();
			}
			/// <summary>
			/// A copy of the empty SingleCellCine data set that completes a connected model, made once.
			/// </summary>
			public static lornevia.data.model.DataSet template()
			{
				lock (typeof(Model))
				{
					if (master == null)
					{
						master = lornevia.core.ContextBroker.infospace().createDataSet(Infoset.prefix + ":SingleCellCine");
					}
				}
				return (lornevia.data.model.DataSet) master.copy();
			}
		}

		public sealed class Infoset
		{
			public const System.String prefix = "singlecellcine";
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(SingleCellCine)), prefix, "SingleCellCineInfoset.xml");
			public static void  init()
			{
			}
		}
		
		public partial class CineChanged : lornevia.data.model.StateChangeListener
		{
			private void InitBlock(SingleCellCine enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private SingleCellCine enclosingInstance;
			public CineChanged(SingleCellCine enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			/// <summary>
			/// Forwards each change of a forwarded cine attribute to the cine viewer.
			/// </summary>
			virtual public void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is lornevia.data.model.AttributeStateChange)
					{
						int tag = ((lornevia.data.model.AttributeStateChange) e.get(i)).tag();
						if (tag == 1074221348 || tag == 1074221347 || tag == 1074221350)
							enclosingInstance.forwardCineAttribute(tag);
					}
				}
			}
		}
		public class DataChanged : lornevia.core.Portal.Listener
		{
			private SingleCellCine enclosingInstance;
			virtual public void  connected(lornevia.core.Pin pin)
			{
				// Only pins of the viewer this cine is attached to are mirrored; pins from other
				// actors are ignored.
				if (pin.port().actor == enclosingInstance.attachedViewer)
				{
					// Guarding with containsWire keeps a wire from being connected twice and keeps
					// activation from being re-evaluated for no change.
					if (!enclosingInstance.cineViewer.port("#DataPort").containsWire(pin.wire()))
					{
						enclosingInstance.cineViewer.port("#DataPort").connect(pin.name(), pin.wire());
						enclosingInstance.changeActivation();
					}
				}
			}
			virtual public void  disconnected(lornevia.core.Pin pin)
			{
				if (pin.port().actor == enclosingInstance.attachedViewer)
				{
					if (enclosingInstance.cineViewer.port("#DataPort").containsWire(pin.wire()))
					{
						enclosingInstance.cineViewer.port("#DataPort").disconnect(pin.wire());
						enclosingInstance.changeActivation();
					}
				}
			}
			public DataChanged(SingleCellCine enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}
		public SingleCellCine()
		{
			cineChanged = new CineChanged(this);
			dataChanged = new DataChanged(this);
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			controlModel = new lornevia.data.model.DataSentry();
			cineViewer = (lornevia.imaging.viewer.Viewer) lornevia.core.ContextBroker.construct("VIEWER_ALIAS", new System.Object[]{});
			Infoset.init();
		}
		
		virtual public lornevia.data.model.DataSet getModel()
		{
			return controlModel.getDataSet();
		}
		
		virtual public void  setModel(lornevia.data.model.DataSet model)
		{
			lornevia.data.model.DataSet currentModel = controlModel.getDataSet();
			// Setting the same model again is a no-op, so listeners are not added twice.
			if (model == currentModel)
				return ;
			
			lornevia.data.model.DataSet currentViewer, currentCine;
			// The old model is fully released and activation re-evaluated before the new one is
			// installed, so the inset never stays bound to a stale model.
			if (currentModel != null)
			{
				// release anything from the current model
				currentViewer = currentModel.getDataSetAt(Model.cineViewer, 0, null);
				if (currentViewer != null)
					cineViewer.setModel(null);
				
				currentCine = currentModel.getDataSetAt(Model.cine, 0, null);
				if (currentCine != null)
					currentCine.removeListener(cineChanged);
				
				// remove the model
				if (isActivated())
					deactivate();
				controlModel.setDataSet(null);
				
				// changes means a change in activation status
				changeActivation();
			}
			
			if (model != null)
			{
				// complete the model wrt the model template
				// uninitialized data in the model will be filled from the template
				model.complete(Model.template());
				
				// set the model
				controlModel.setDataSet(model);
				
				// make the changes of new model
				currentViewer = model.getDataSetAt(Model.cineViewer, 0, null);
				if (currentViewer != null)
					cineViewer.setModel(currentViewer);
				
				currentCine = model.getDataSetAt(Model.cine, 0, null);
				if (currentCine != null)
				{
					// The listener is added before the cine attributes are forwarded, and the
					// three listed attributes are pushed once so the cine viewer starts in step
					// with the model.
					currentCine.addListener(cineChanged);
					forwardCineAttribute(1074221348);
					forwardCineAttribute(1074221347);
					forwardCineAttribute(1074221350);
				}
				
				// changes means a change in activation status
				changeActivation();
			}
		}
		
		virtual public void  attached(lornevia.core.Pin pin)
		{
			// Only the first viewer is attached; later attach calls are ignored until detach
			// clears it.
			if (attachedViewer == null)
			{
				if (pin.port().actor is lornevia.imaging.viewer.Viewer)
				{
					// remember the viewer
					attachedViewer = (lornevia.imaging.viewer.Viewer) pin.port().actor;
					
					// duplicate the viewer data set
					lornevia.core.Port dataPort = attachedViewer.port("#DataPort");
					for (java.util.Iterator it = dataPort.pins().iterator(); it.hasNext(); )
					{
						lornevia.core.Pin p = (lornevia.core.Pin) it.next();
						// Every current data wire of the attached viewer is connected to the cine
						// viewer so both show the same data.
						cineViewer.port("#DataPort").connect(p.name(), p.wire());
					}
					
					// set up a listener for data changes
					dataPort.addListener(dataChanged);
					
					// changes means a change in activation status
					changeActivation();
				}
			}
		}
		
		virtual public void  detached(lornevia.core.Pin pin)
		{
			if (attachedViewer != null)
			{
				if (pin.port().actor is lornevia.imaging.viewer.Viewer)
				{
					lornevia.core.Port dataPort = attachedViewer.port("#DataPort");
					
					// remove listener
					dataPort.removeListener(dataChanged);
					
					// remove the duplicate data set
					for (java.util.Iterator it = dataPort.pins().iterator(); it.hasNext(); )
					{
						lornevia.core.Pin p = (lornevia.core.Pin) it.next();
						cineViewer.port("#DataPort").disconnect(p.wire());
					}
					
					// remove current viewer
					if (isActivated())
						deactivate();
					attachedViewer = null;
					
					// changes means a change in activation status
					changeActivation();
				}
			}
		}
		
		/// <summary>
		/// Copies a cine attribute of the model's cine to the cine of the cine viewer.
		/// </summary>
		private void  forwardCineAttribute(int tag)
		{
			lornevia.data.model.DataSet cine = getModel() == null ? null : getModel().getDataSetAt(Model.cine, 0, null);
			lornevia.data.model.DataSet viewerModel = cineViewer.getModel();
			if (cine == null || viewerModel == null || !cine.contains(tag))
				return ;
			lornevia.data.model.DataEntity[] viewerCine = viewerModel.select(".//viewer:Cine");
			if (viewerCine.Length > 0 && viewerCine[0] != null)
				((lornevia.data.model.DataSet) viewerCine[0]).set((lornevia.data.model.DataAttribute) cine.get(tag).copy());
		}
		
		/// <summary>
		/// The cine shows once there is a model with an inset site and a viewer to show it in.
		/// </summary>
		private bool canActivate()
		{
			return getModel() != null && getModel().getDataSetAt(Model.insetSite, 0, null) != null && attachedViewer != null;
		}
		
		private bool isActivated()
		{
			return activated;
		}
		
		private void  changeActivation()
		{
			// Acts only on a change of state, so repeated calls never bind or unbind the inset
			// twice.
			if (!isActivated() && canActivate())
				activate();
			else if (isActivated() && !canActivate())
				deactivate();
		}
		
		private void  activate()
		{
			// Binding happens before the flag is set; if binding throws, the cine stays marked
			// inactive.
			bindInsetSite();
			activated = true;
		}
		
		private void  deactivate()
		{
			unbindInsetSite();
			activated = false;
		}
		
		/// <summary>
		/// Requires a model with an inset site and an attached viewer; canActivate is expected to
		/// ensure both.
		/// </summary>
		private void  bindInsetSite()
		{
			lornevia.data.model.DataSet insetSite = getModel().getDataSetAt(Model.insetSite, 0, null);
			lornevia.data.model.DataSet attachedSite = attachedViewer.getModel();
			
			// Both changes are grouped in one update so listeners see the cine viewer bound and
			// the inset placed together.
			insetSite.beginUpdate();
			
			// bind the viewer with the inset site
			insetSite.aspects(contextAspect).set(1074221424, cineViewer);
			
			// bind the inset to the viewer's site
			attachedSite.add(1074221857, insetSite);
			
			insetSite.endUpdate();
		}
		
		/// <summary>
		/// Reverses bindInsetSite in the same order within one update.
		/// </summary>
		private void  unbindInsetSite()
		{
			lornevia.data.model.DataSet insetSite = getModel().getDataSetAt(Model.insetSite, 0, null);
			lornevia.data.model.DataSet attachedSite = attachedViewer.getModel();
			
			insetSite.beginUpdate();
			
			// unbind the viewer from the inset site
			insetSite.aspects(contextAspect).remove(1074221424);
			
			// unbind the inset from the viewer's site
			attachedSite.remove(1074221857, insetSite);
			
			insetSite.endUpdate();
		}
	}

}
