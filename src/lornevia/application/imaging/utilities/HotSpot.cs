namespace lornevia.application.imaging.utilities
{
	using System;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.application.data.utilities;

	
	/// <summary>
	/// Applies the views stored with the hot spots of a model to the planes
	/// of the data wired to its data port.
	/// </summary>
	public class HotSpot : PortalImpl, Actor
	{
		public const System.String MODEL = "#ModelPort";
		public const System.String DATA = "#DataPort";
		private Portal.Listener modelPortSink;
		private readonly lornevia.data.model.DataSentry model;
		private readonly lornevia.data.model.StateChangeListener modelSink;
		private Portal.Listener dataPortSink;
		private lornevia.application.core.interfaces.Logger logger;
		/// <summary>
		/// Equivalent to applyActivations(0, null);
		/// </summary>
		private void  applyActivations()
		{
			applyActivations(0, null);
		}
		/// <summary>
		/// Attempts all activations whose selected view carries the name
		/// of the given dataset.
		/// See applyActivations(int, String).
		/// </summary>
		/// <param name="spot">the dataset whose name is matched
		/// </param>
		private void  applyActivations(DataSet spot)
		{
			System.String hotSpotName = null;
			if (spot != null)
			{
				hotSpotName = spot.getStringAt(Model.Spot.name, 0, "");
				// An empty spot name is treated as no filter, so every activation is attempted
				// rather than none.
				if (System.String.Equals(hotSpotName, ""))
					hotSpotName = null;
			}
			applyActivations(Model.Activation.selected, hotSpotName);
		}
		
		/// <summary> Attempts all activations of the model whose value at 'tag'
		/// matches 'value'.
		/// </summary>
		/// <param name="tag">	the tag at which to find the value compared to 'value'
		/// </param>
		/// <param name="value">	the value compared to that found at 'tag'
		/// </param>
		
		private void  applyActivations(int tag, System.String value)
		{
			if (getModel() == null || !getModel().contains(Model.activation))
				return ;
			
			SequenceAttribute activations = (SequenceAttribute) getModel().@get(Model.activation);
			java.util.Iterator iter = activations.iterator();
			while (iter.hasNext())
			{
				DataSet activation = (DataSet) iter.next();
				System.String pin = activation.getStringAt(tag, 0, "");
				// A null value matches every activation. Otherwise the comparison is exact and
				// case-sensitive, and a missing field compares as "".
				if (value == null || System.String.Equals(value, pin))
				{
					applyActivation(activation);
				}
			}
		}
		
		/// <summary> Attempts the activation given. No triggering requirements are
		/// tested or enforced.
		/// </summary>
		/// <param name="activation">an activation dataset
		/// </param>
		
		private void  applyActivation(DataSet activation)
		{
			if (getModel() == null)
				return ;
			
			// A missing enabled value counts as "true". Any value other than "true", in any letter
			// case, skips the activation.
			if (System.String.Equals(activation.getStringAt(Model.Activation.enabled, 0, "true"), "true", System.StringComparison.OrdinalIgnoreCase))
			{
				System.String hotSpotName = activation.getStringAt(Model.Activation.name, 0, "");
				System.String pin = activation.getStringAt(Model.Activation.pin, 0, "");
				// bak out if we can't match the pin name
				
				int[] point = (int[]) activation.@get(Model.Activation.point).toArray();
				System.String viewName = activation.getStringAt(Model.Activation.selected, 0, "");
				DataSet view = getHotSpotView(hotSpotName, viewName);
				// bak out if we can't find the right hotspot in the model
				
				if (!pin.Equals("") && point != null && !viewName.Equals("") && view != null && port(DATA).contains(pin))
				{
					lornevia.data.DataView wired = (lornevia.data.DataView) port(DATA).pin(pin).wire();

					// The activation's point is mapped through the wired view to the data node
					// that holds it. A null result means nothing at that point, and the plane is
					// left alone.
					DataNode data = wired.image(new lornevia.data.DataPoint( point ));
					// bak out if there is no containing plane
					
					if (data != null)
					{
						// The view's stored vectors go to the plane that contains the found data,
						// not to the data node itself.
						DataSet plane = Render3dModel.getBasePlane(data);
						if (plane != null)
						{
							// The three vectors are set between beginUpdate and endUpdate, so they
							// are applied to the plane as one grouped update.
							plane.beginUpdate();
							plane.@set(537350422, (double[]) view.@get(Model.Spot.View.center).toArray());
							plane.@set(537350424, (double[]) view.@get(Model.Spot.View.upvect).toArray());
							plane.@set(537350423, (double[]) view.@get(Model.Spot.View.normal).toArray());
							plane.endUpdate();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the view dataset for the spot with name 'hotspotName' and
		/// the one of its views named 'viewName'.
		/// Null is returned if the hotspot or its named view cannot be located.
		/// </summary>
		/// <param name="hotspotName">the name of a Model.spot </param>
		/// <param name="viewName">the name of one of its Model.spot.views
		/// </param>
		/// <returns>  return the view or null 
		/// </returns>
		private DataSet getHotSpotView(System.String hotspotName, System.String viewName)
		{
			// A model with no spot sequence yields no view, so any activation that refers to it is
			// skipped.
			if (getModel() == null || !getModel().contains(Model.spot))
				return null;
			
			SequenceAttribute spots = (SequenceAttribute) getModel().@get(Model.spot);
			java.util.Iterator iter = spots.iterator();
			while (iter.hasNext())
			{
				DataSet spot = (DataSet) iter.next();
				
				// The first spot with a matching name is searched. A view is returned only from a
				// spot with that name, and the first view whose name matches wins.
				if (System.String.Equals(spot.getStringAt(Model.Spot.name, 0, ""), hotspotName))
				{
					if (spot.contains(Model.Spot.view))
					{
						SequenceAttribute views = (SequenceAttribute) spot.@get(Model.Spot.view);
						java.util.Iterator viter = views.iterator();
						while (viter.hasNext())
						{
							DataSet view = (DataSet) viter.next();
							
							if (System.String.Equals(view.getStringAt(Model.Spot.View.name, 0, ""), viewName))
								return view;
						}
					}
				}
			}
			return null;
		}
		
		public HotSpot():base(new Port.Definition[] {
			new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.model.DataSet)) }),
			new Port.Definition(DATA, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.DataView)) }) }) 
		{
			// The listeners are built here because they call back into this instance through the
			// reference passed in.
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			modelSink = new ModelChangeListener(this );
			model = new lornevia.data.model.DataDomainSentry(new AcceptAllQualifier(this ));
			model.addListener(modelSink);
			modelPortSink = new ModelPortListener(this );
			dataPortSink = new DataPortListener(this );
			port(MODEL).addListener(modelPortSink);
			port(DATA).addListener(dataPortSink);
		}

		public virtual lornevia.data.model.DataSet getModel()
		{
			Port p = port(MODEL);
			// Only pin 0 of the model port is read. With no pins connected there is no model, and
			// every apply call returns early.
			lornevia.data.model.DataSet ds = p.count() <= 0?null:(lornevia.data.model.DataSet) p.pin(0).wire();
			return ds;
		}
		public virtual void  setModel(lornevia.data.model.DataSet model)
		{
			lornevia.data.model.DataSet current = getModel();
			// Setting the current model again does nothing, which avoids a disconnect and
			// reconnect with its listener calls.
			if (current == model)
				return ;
			
			// The old model is disconnected before the new one is connected, so the port never
			// holds both at once.
			if (current != null)
				port(MODEL).disconnect(current);
			
			if (model != null)
				port(MODEL).connect(model);
		}
		/// <summary>	List of valid attributes for a point of interest in the backdrop.
		/// </summary>
		public sealed class Model
		{
			/// <summary>	an array of Hotspot datasets </summary>
			public const int spot = 1695093045;
			/// <summary>	an array of Activation datasets </summary>
			public const int activation = 1695093046;
			/// <summary>	List of valid attributes for a hot spot in a spot model
			/// </summary>
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="spot")]
			public sealed class Spot
			{
				/// <summary> Qualifier for this dataset </summary>
				public const System.String Name = "hotspot:Spot";
				
				/// <summary>	the name of this spot </summary>
				public const int name = 1695093047;
				/// <summary>	an array of datasets of type Model.spot.view
				/// describing particularized views of the hot spot </summary>
				[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
				public const int view = 1695093048;
				/// <summary>	List of valid attributes for a view of a hot spot
				/// </summary>
				public sealed class View
				{
					/// <summary> Qualifier for this dataset </summary>
					public const System.String Name = "hotspot:View";
					
					/// <summary>	the name of this view </summary>
					public const int name = 1695093047;
					/// <summary>	the center given to the plane </summary>
					public const int center = 1695093049;
					/// <summary>	the up vector given to the plane </summary>
					public const int upvect = 1695093050;
					/// <summary>	the normal given to the plane </summary>
					public const int normal = 1695093051;
				}
			}
			/// <summary>	Describes a linkage to one or hotspots (Model.spot)
			/// </summary>
			public sealed class Activation
			{
				/// <summary> Qualifier for this dataset </summary>
				public const System.String Name = "hotspot:Activation";
				
				/// <summary>	the name of the Model.spot this belongs to </summary>
				public const int name = 1695093047;
				/// <summary>	if absent, treated as true
				/// Truth/false determines if this activation applies
				/// </summary>
				public const int enabled = 1695093052;
				/// <summary>	the data pin locating the data set to be modified </summary>
				public const int pin = 1695093053;
				/// <summary>	the point used to locate the data in that pin where
				/// the model object is located --
				/// i.e., the altered views will use the point to
				/// arrive at the image containing the hotspot
				/// </summary>
				[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
				public const int point = 1695093054;
				/// <summary>	the name of the Model.spot.view this selects and modifies </summary>
				public const int selected = 1695093055;
			}
		}
		/// <summary>	hotspot:'s indexes into infoset table </summary>
		public sealed class Infoset
		{
			/// <summary>	abbreviation for hot spot </summary>
			public const System.String prefix = "hotspot";
			public static void  init()
			{
			}
		}
		
		public class ModelPortListener : Portal.Listener
		{
			public virtual void  connected(Pin pin)
			{
				DataSet ds = (DataSet) pin.wire();
				if (ds == null)
					return ;
				
				// The sentry is pointed at the new model before any activation is applied, so
				// later edits to that model reach the state-change listener.
				outerInstance.model.setDataSet(ds);
				// Tag 0 with a null value matches every activation, so each one is attempted once
				// against the newly connected model.
				outerInstance.applyActivations();
			}
			
			public virtual void  disconnected(Pin pin)
			{
				// Clearing the sentry stops model changes from being reported once the model is
				// gone. Planes already oriented keep their values.
				outerInstance.model.setDataSet((DataSet) null);
			}
			public ModelPortListener(HotSpot enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}

			private void  InitBlock(HotSpot enclosingInstance)
			{
				this.outerInstance = enclosingInstance;
			}
			private HotSpot outerInstance;
		}
		
		/// <summary>	used by model data sentry </summary>
		public class AcceptAllQualifier : DataDomainSentry.Qualifier
		{
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				// Every dataset is accepted, so changes anywhere inside the model are reported,
				// including those in nested spots, views and activations.
				return true;
			}
			public AcceptAllQualifier(HotSpot enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}

			private void  InitBlock(HotSpot enclosingInstance)
			{
				this.outerInstance = enclosingInstance;
			}
			private HotSpot outerInstance;
		}
		
		/// <summary>	Applies changes from contained spots in the model </summary>
		public class ModelChangeListener : lornevia.data.model.StateChangeListener
		{
			public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.@get(i) is AttributeStateChange)
					{
						AttributeStateChange asc = (AttributeStateChange) e.@get(i);
						switch (asc.tag())
						{
							// Changes to the spot, activation and view sequences themselves are
							// ignored; only edits to the fields inside them trigger
							// re-application.
							case Model.spot: 
							case Model.activation: 
							case HotSpot.Model.Spot.view: 
								break;
							
							// Model.Spot.name has the same tag value as Model.Spot.View.name and
							// Model.Activation.name, so renaming a spot, a view or an activation
							// all land here and re-apply every activation.
							case Model.Spot.name: 
								outerInstance.applyActivations();
								break;
							
							case Model.Spot.View.center: case Model.Spot.View.upvect: case Model.Spot.View.normal: 
								// The source here is the changed view. Because the spot name tag
								// equals the view name tag, applyActivations(DataSet) reads the
								// view's own name and re-applies only activations whose selected
								// value equals it. An unnamed view re-applies all of them.
								outerInstance.applyActivations((DataSet) e.getSource());
								break;
							
							case Model.Activation.pin: case Model.Activation.point: case Model.Activation.selected: 
								// The source is the activation whose pin, point or selection
								// changed, so only that one activation is attempted again.
								outerInstance.applyActivation((DataSet) e.getSource());
								break;
							}
					}
				}
			}
			public ModelChangeListener(HotSpot enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}

			private void  InitBlock(HotSpot enclosingInstance)
			{
				this.outerInstance = enclosingInstance;
			}
			private HotSpot outerInstance;
		}
		
		public class DataPortListener : Portal.Listener
		{
			public virtual void  connected(Pin pin)
			{
				// When a data pin connects, only activations whose pin value equals that pin's
				// name are attempted.
				outerInstance.applyActivations(Model.Activation.pin, pin.name());
			}
			
			public virtual void  disconnected(Pin pin)
			{
			}
			public DataPortListener(HotSpot enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}

			private void  InitBlock(HotSpot enclosingInstance)
			{
				this.outerInstance = enclosingInstance;
			}
			private HotSpot outerInstance;
		}
	}
}
