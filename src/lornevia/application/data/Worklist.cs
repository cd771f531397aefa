/*
 * Groups the images of a connected input data source into work items, publishes the work item keys
 * to a connected control model, and copies the images of the work item the model selects into an
 * output data source. The grouping key comes from the model's granularity attribute: all, patient,
 * study, series or single image. The constructor wires nested listener objects to the ports, the
 * model sentry and the output, and each listener calls back into the private methods through its
 * owner reference. A boolean preference picks one of two representations, DataViewlet or
 * DataSourceViewlet, for the output and every map entry, and each pair of methods serves one of
 * them. Edits made in the output are copied back into the selected work item; a re-entry flag
 * keeps the output's own refill from being copied back.
 */
using System;

using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;

namespace lornevia.application.data
{
	public partial class Worklist : Actor, Portal, Attachable
	{
		/**
		 * Port for the worklist control model
		 */
		public const System.String MODEL = "#ModelPort";

		/**
		 * Port for the input data source
		 */
		public const System.String INPUTDATASOURCE = "#InputDataSourcePort";

		/**
		 * Port for the output data source
		 */
		public const System.String OUTPUTDATASOURCE = "#OutputDataSourcePort";
    
		/// <summary>
		/// Owns the three ports; the Portal interface methods delegate to it.
		/// </summary>
		private PortalImpl portal;
		private Portal.Listener modelPortSink;
		/// <summary>
		/// Holds the control model data set once it is connected; the model listener observes it.
		/// </summary>
		private readonly DataSentry model;
		private readonly StateChangeListener modelSink;
		private Portal.Listener inputDataSourcePortSink;
		private readonly DataSource.ChangeListener inputDataSourceSink;
		private readonly DataSource.ChangeListener outputDataSourceSink;
		private readonly lornevia.application.core.interfaces.Logger logger;
		private DataSource inputDataSource;
		private DataSource outputDataSource;
		/// <summary>
		/// Maps each work item key to the viewlet holding that group's images.
		/// </summary>
		private java.util.HashMap worklistMap;
		/// <summary>
		/// Last key array read from the model's worklist attribute.
		/// </summary>
		private System.String[] worklist;
		/// <summary>
		/// Key of the selected work item, or null when nothing is selected.
		/// </summary>
		private System.String currentWorkItem;
		/// <summary>
		/// Grouping mode from the model; null while no model is connected.
		/// </summary>
		private System.String granularity;
		/// <summary>
		/// True while the output is being refilled from a work item.
		/// </summary>
		private bool updatingOutputDv;
		/// <summary>
		/// Set only in the constructor; every cast of the output and of map entries depends on it.
		/// </summary>
		private bool oldSchool;

		/*
		 * Construct an instance.
		 */
		public Worklist() 
		{
			// The model port accepts DataSet wires, and the input and output ports accept
			// DataSource wires.
			portal = new PortalImpl(this, new Port.Definition[]{new Port.Definition(MODEL,true,1,new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSet))}),
				new Port.Definition(INPUTDATASOURCE, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSource))}),
				new Port.Definition(OUTPUTDATASOURCE, false, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSource))})});

			modelPortSink = new ModelPortListener(this);

			model = new DataDomainSentry(new ModelQualifier(this));
			modelSink = new ModelStateListener(this);

			inputDataSourcePortSink = new InputDataSourcePortListener(this);

			inputDataSourceSink = new InputDataSourceListener(this);
			outputDataSourceSink = new OutputDataSourceListener(this);

			logger = lornevia.application.core.utilities.Log.getLogger(this);
			logger.info("Worklist instantiation started.");

			// Reads the preference for this class, defaulting to true, that picks the viewlet
			// representation.
			oldSchool = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(this.GetType()), "OldSchool", true);
			inputDataSource = null;	// must be set prior to data view configuration
			outputDataSource = null;	// ditto
			worklistMap = new java.util.HashMap();
			worklist = null;
			currentWorkItem = null;
			granularity = null;
			updatingOutputDv = false;

			// The output is created once here and kept for the life of the worklist; its type must
			// match oldSchool.
			if (oldSchool)
				outputDataSource = new DataViewlet();
			else
				outputDataSource = new lornevia.application.data.DataSourceViewlet();

  			//
			// Receive notification when connections occur
			//

			portal.port(MODEL).addListener(modelPortSink);

			//
			// Listen for changes to the model content
			//

			model.addListener(modelSink);

			//
			// Receive notification when connections to data sources occur
			//

			portal.port(INPUTDATASOURCE).addListener(inputDataSourcePortSink);

			//
			// Receive notification for changes to our data view
			//

			outputDataSource.addListener(outputDataSourceSink);

			//
			// Initialise the worklist infoset
			//

			Infoset.init();

			logger.info("Worklist instantiation completed.");
		}//public Worklist();

		/*
		 * Configure our worklist based on a data view as input.
		 */
		private void  reconfigureWorklistOldSchool(bool clearList)
		{
			// With no input or an empty one, the output is cleared and all groups and the
			// selection are dropped; control then falls through to publish the now empty key list.
			if (inputDataSource == null || inputDataSource.content().size() == 0)
			{
				logger.debug("No images in input data source.");
				
				if (outputDataSource.content() != null && outputDataSource.content().size() > 0)
				{
					((DataViewlet) outputDataSource).clear();
				}
				
				currentWorkItem = null;
				worklistMap.clear();
			}
			else if (clearList || isReconfigureRequired())
			{
				// With clearList true, the map is rebuilt from scratch, even when every image is in
				// a work item already; this happens on connection and on a change of granularity.
				// With clearList false, the existing groups are kept and images are added to them,
				// but the current selection is dropped.
				if (clearList)
				{
					worklistMap.clear();
				}
				else
				{
					currentWorkItem = null;
				}
				
				// Each image with a non-empty key is placed into the group for that key, creating
				// the group on first use.
				java.util.Iterator images = inputDataSource.content().iterator();
				while (images.hasNext())
				{
					DataNode image = (DataNode) images.next();
					System.String id = getWorklistID(image);
					
					if (id != null && id.Length > 0)
					{
						// get the presentation corresponding to this image or create a new one
						DataNode presentation = null;
						// The presentation comes from the input when it maps images to
						// presentations; otherwise a new presentation state data set is created.
						if (inputDataSource is PresentationMap)
						{
							presentation = ((PresentationMap) inputDataSource).presentation(image);
						}
						
						if (presentation == null)
						{
							presentation = (DataNode) ContextBroker.infospace().createDataSet(Dicom.PresentationState);
						}
						
						// update worklist map based on presentation
						DataViewlet dataViewlet = null;
						
						if (!worklistMap.containsKey(id))
						{
							dataViewlet = new DataViewlet();
							worklistMap.put(id, dataViewlet);
						}
						else
						{
							dataViewlet = (DataViewlet) worklistMap.get(id);
							// An image already in the group is removed first, so the put below
							// stores it with the presentation just found.
							if (dataViewlet.contains(image))
							{
								dataViewlet.beginUpdate();
								dataViewlet.remove(image);
								dataViewlet.endUpdate();
							}
						}
						
						dataViewlet.beginUpdate();
						dataViewlet.put(image, presentation);
						dataViewlet.endUpdate();
					}
				}
			}
			else
			{
				// Every image is already grouped, so nothing is republished.
				return;
			}
			
			// The published order follows the HashMap key set and is not sorted.
			if (getModel() != null)
			{
				// push a worklist update to the data model
				getModel().set(Model.worklist, (System.String[]) worklistMap.keySet().toArray(new System.String[0]));
			}
		}

		private void  reconfigureWorklistNewSchool(bool clearList)
		{
			if (inputDataSource == null || inputDataSource.content().size() == 0)
			{
				logger.debug("No images in input data source.");
				
				if (outputDataSource.content() != null && outputDataSource.content().size() > 0)
				{
					((DataSourceViewlet) outputDataSource).clear();
				}
				
				currentWorkItem = null;
				worklistMap.clear();
			}
			else if (clearList || isReconfigureRequired())
			{
				if (clearList)
				{
					worklistMap.clear();
				}
				else
				{
					currentWorkItem = null;
				}
				
				// Unlike the other mode, images are read from dicomContent and groups hold nodes
				// only, without presentations.
				java.util.Iterator images = inputDataSource.dicomContent().iterator();
				while (images.hasNext())
				{
					DataNode image = (DataNode) images.next();
					System.String id = getWorklistID(image);
					
					if (id != null && id.Length > 0)
					{
						// update worklist map
						DataSourceViewlet dsv = null;
						
						if (!worklistMap.containsKey(id))
						{
							dsv = new DataSourceViewlet();
							worklistMap.put(id, dsv);
						}
						else
						{
							dsv = (DataSourceViewlet) worklistMap.get(id);
						}
						
						dsv.beginUpdate();
						// Removal and re-add happen in one update bracket, so the node appears
						// once in the group.
						if (dsv.containsNode(image))
						{
							dsv.removeNode(image);
						}
						dsv.addNode(image);
        				dsv.endUpdate();
					}
				}
			}
			else
			{
				return;
			}
			
			if (getModel() != null)
			{
				// push a worklist update to the data model
				getModel().set(Model.worklist, (System.String[]) worklistMap.keySet().toArray(new System.String[0]));
			}
		}
		
		/*
		 * Check for configuration changes to our data views.
		 */

		private bool  isReconfigureRequired()
		{
			// Returns true as soon as one input image is missing from every group, and false when
			// all are found. For example, input A and B with one group holding A finds A, misses
			// B, and returns true; an empty map misses the first image. Callers ensure the input
			// is non-null and non-empty.
			bool reconfigureRequired = false;
			bool found = true;
			
			// The outer loop stops at the first image that no group contains.
			for (java.util.Iterator iterator = inputDataSource.content().iterator(); iterator.hasNext() && found; )
			{
				DataNode pixelData = (DataNode) iterator.next();
				
				found = false;
				for (java.util.Iterator iterator1 = worklistMap.values().iterator(); iterator1.hasNext() && !found; )
				{
					System.Object worklistItem = iterator1.next();
					
					if (worklistItem is DataViewlet)
					{
						if (((DataViewlet) worklistItem).image(pixelData.getStringAt(Tag.SOPInstanceUID, 0, "")) != null)
						{
							found = true;
						}
					}
					else if (worklistItem is DataSourceViewlet)
					{
						System.String sopInstanceUID;
						int frameNumber = 0;
						
						// A frame is looked up by its parent's SOP instance UID and the integer at
						// tag 0x2001107C of the parent; other nodes use their own UID with frame
						// number 0.
						if (pixelData.definition().isDerivedFrom(ContextBroker.infospace().getDataSetDefinition(Dicom.Frame)))
						{
							sopInstanceUID = pixelData.getParent().getStringAt(Tag.SOPInstanceUID, 0, "");
							frameNumber = pixelData.getParent().getIntAt(0x2001107C, 0, 0);
						}
						else
						{
							sopInstanceUID = pixelData.getStringAt(Tag.SOPInstanceUID, 0, "");
						}
						
						if (((DataSourceViewlet) worklistItem).sopInstance(sopInstanceUID, frameNumber) != null)
						{
							found = true;
						}
					}
					else
					{
						// A map entry of any other type ends the check with false.
						return false;
					}
				}
			}
			
			if (!found)
			{
				// no worklist item contains this data node, so...
				reconfigureRequired = true; // ...we do need to reconfigure
			}
			
			return reconfigureRequired;
		}
		
		/// <summary>
		/// Matching is case-insensitive, and the model defaults to "study". An unrecognised
		/// granularity is logged and keeps the key "all", putting every image in one group.
		/// </summary>
		private System.String getWorklistID(DataNode image)
		{
			// Granularity "all" puts every image under the single key "all". Granularity is
			// null while no model is connected: until then no image is grouped, and the
			// model's connect groups them by its granularity.
			System.String id = "all";
			
			if (granularity == null)
			{
				return null;
			}
			
			if (!granularity.Equals("all", System.StringComparison.OrdinalIgnoreCase))
			{
				if (granularity.Equals("Patient", System.StringComparison.OrdinalIgnoreCase))
				{
					DataNode patient = utilities.DataModelUtil.getPatientFromImage(image);
					// The key joins ID and name, so ID "123" and name "DOE" give "123DOE"; if both
					// are empty the key is empty and the image is skipped.
					id = patient.getStringAt(Tag.PatientID, 0, "") + patient.getStringAt(Tag.PatientName, 0, "");
				}
				else if (granularity.Equals("Study", System.StringComparison.OrdinalIgnoreCase))
				{
					DataNode study = utilities.DataModelUtil.getStudyFromImage(image);
					// A missing UID gives null here, and the caller then skips the image.
					id = study.getStringAt(Tag.StudyInstanceUID, 0, null);
				}
				else if (granularity.Equals("Series", System.StringComparison.OrdinalIgnoreCase))
				{
					DataNode series = utilities.DataModelUtil.getSeriesFromImage(image);
					id = series.getStringAt(Tag.SeriesInstanceUID, 0, null);
				}
				else if (granularity.Equals("Images", System.StringComparison.OrdinalIgnoreCase))
				{
					id = image.getStringAt(Tag.SOPInstanceUID, 0, null);
				}
				else
				{
					logger.debug("Invalid worklist granularity.");
				}
			}
			
			return id;
		}
		
		/*
		 * Update the source data view for the active worklist item when content is modified.
		 */
		private void  updateWorkItemContents(DataViewlet source)
		{
			// The output listener calls here for every output change, including those made while
			// the output is being refilled; the flag stops those from being copied back into the
			// work item they came from.
			if (updatingOutputDv)
			{
				return ;
			}

			if (oldSchool)
			{
				DataViewlet activeWorkItem = (DataViewlet) worklistMap.get(currentWorkItem);
				
				// No work item is current from an incremental change of the input, which drops the
				// selection, until one is selected again: an edit then has no work item to go to.
				if (activeWorkItem != null && source.content().size() != 0)
				{
					// Images and their presentations are gathered as parallel lists and stored in
					// one put inside a single update bracket.
					java.util.List keys = new java.util.ArrayList();
					java.util.List values = new java.util.ArrayList();
					
					for (java.util.Iterator iterator = source.content().iterator(); iterator.hasNext(); )
					{
						DataNode key = (DataNode) iterator.next();
						
						keys.add(key);
						values.add(source.presentation(key));
					}
					
					activeWorkItem.beginUpdate();
					activeWorkItem.put(keys, values);
					activeWorkItem.endUpdate();
				}
			}
		}
		
		private void  updateWorkItemContents(DataSourceViewlet source)
		{
			if (updatingOutputDv)
			{
				return ;
			}

			// This overload acts only in the DataSourceViewlet mode; the other overload checks the
			// opposite mode.
			if (!oldSchool)
			{
				// As above, an edit made while no work item is current has no work item to go to.
				DataSourceViewlet activeWorkItem = (DataSourceViewlet) worklistMap.get(currentWorkItem);
				if (activeWorkItem != null && source.content().size() != 0)
				{
					activeWorkItem.beginUpdate();

					// Output images are only added to the work item; nothing is removed from it
					// here.
					for (java.util.Iterator iterator = source.dicomContent().iterator(); iterator.hasNext(); )
					{
						DataNode dicomImage = (DataNode)iterator.next();
						activeWorkItem.addNode(dicomImage);
					}
					
					activeWorkItem.endUpdate();
				}
			}
		}

		/*
		 * Update the output data source.
		 */
		private void  updateOutputDataSourceOldSchool()
		{
			// Raised before the output is cleared, so that change events raised by the clear and
			// the refill are ignored by updateWorkItemContents.
			updatingOutputDv = true;
			
			((DataViewlet) outputDataSource).clear();
			outputDataSource.beginUpdate();
			
			// The caller checks that currentWorkItem is a key in the map before calling.
			DataViewlet activeWorkItem = (DataViewlet) worklistMap.get(currentWorkItem);
			java.util.List keys = new java.util.ArrayList();
			java.util.List values = new java.util.ArrayList();
			
			for (java.util.Iterator iterator = activeWorkItem.content().iterator(); iterator.hasNext(); )
			{
				DataNode key = (DataNode) iterator.next();
				
				keys.add(key);
				values.add(activeWorkItem.presentation(key));
			}
			
			((DataViewlet) outputDataSource).put(keys, values);
			outputDataSource.endUpdate();
			
			updatingOutputDv = false;
		}

		private void  updateOutputDataSourceNewSchool()
		{
			// Same flag rule as the other mode, but here the clear happens inside the update
			// bracket.
			updatingOutputDv = true;
			
			outputDataSource.beginUpdate();
			((DataSourceViewlet) outputDataSource).clear();
			
			DataSourceViewlet activeWorkItem = (DataSourceViewlet) worklistMap.get(currentWorkItem);
			
			for (java.util.Iterator iterator = activeWorkItem.dicomContent().iterator(); iterator.hasNext(); )
			{
				DataNode dicomImage = (DataNode)iterator.next();
				((DataSourceViewlet) outputDataSource).addNode(dicomImage);
			}
			outputDataSource.endUpdate();
			
			updatingOutputDv = false;
		}
		
		/*
		 * Reset the worklist.
		 */
		private void  resetWorklist()
		{
			// With the input set to null, the rebuild below takes its empty branch: it clears the
			// output, drops all groups and publishes an empty key list.
			inputDataSource = null;
			currentWorkItem = null;
			worklist = null;
			
			if (oldSchool)
			{
				reconfigureWorklistOldSchool(true);
			}
			else
			{
				reconfigureWorklistNewSchool(true);
			}
		}
		
		/* Portal methods */
		
		public virtual java.util.Iterator ports()
		{
			// The Portal methods all forward to the owned PortalImpl.
			return portal.ports();
		}
		
		public virtual Port port(System.String name)
		{
			return portal.port(name);
		}
		
		public virtual void  addPort(Port.Definition defn)
		{
			portal.addPort(defn);
		}
		
		public virtual bool containsPort(System.String role)
		{
			return portal.containsPort(role);
		}
		
		public virtual void  clear()
		{
			portal.clear();
		}
		
		public virtual void  addListener(Portal.Listener listener)
		{
			portal.addListener(listener);
		}

		public virtual void  removeListener(Portal.Listener listener)
		{
			portal.removeListener(listener);
		}

		/* Worklist control model accessor and mutator methods */
		public virtual DataSet getModel()
		{
			// The model is whatever is wired to the first pin of the model port, or null when
			// nothing is connected.
			Port modelPort = port(MODEL);
			return modelPort.count() > 0?(DataSet) modelPort.pin(0).wire():null;
		}

		/// <summary>
		/// Connecting or disconnecting through the port triggers the model port listener, which
		/// does the setup and teardown.
		/// </summary>
		public virtual void  setModel(DataSet model)
		{
			DataSet currModel = getModel();
			
			if (currModel == model)
			{
				return ;
			}
			else
			{
				if (currModel != null)
				{
					port(MODEL).disconnect(currModel);
				}
				
				if (model != null)
				{
					port(MODEL).connect(model);
				}
			}
		}

		/* Attachable methods */
		public virtual void  attached(Pin pin)
		{
		}

		/// <summary>
		/// Both Attachable callbacks have empty bodies.
		/// </summary>
		public virtual void  detached(Pin pin)
		{
		}

		public sealed partial class Model
		{
		    /// <summary>
		    /// Holds the model's attribute tags and a template data set field.
		    /// </summary>
		    private static DataSet templateDataSet;
		    public static readonly System.String Name = Worklist.Infoset.prefix + ":Worklist";
		    /// <summary>
		    /// Each tag is resolved once, by attribute name, from the worklist infoset during
		    /// static initialisation.
		    /// </summary>
		    public static readonly int granularity = getTag("granularity");
		    public static readonly int currentWorkItem = getTag("currentWorkItem");
		    public static readonly int worklist = getTag("worklist");

		    private static int getTag(System.String name)
		    {
		        int tag = Worklist.Infoset.instance.getAttributeDefinition(name).getTag();
		        return tag;
		    }
		}
		
		public sealed class Infoset
		{
		    /**
		     * The unique prefix for worklist-specific attributes.
		     */
		    public const System.String prefix = "worklist";
		    /** Name of the infoset resource */
		    private const System.String infosetFile = "WorklistInfoset.xml";
		    
		    /**
		     * The infoset instance.
		     */
		    public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(Worklist)), prefix, infosetFile);
		    /// <summary>
		    /// The body is empty; the constructor calls it, and the infoset itself is loaded by the
		    /// static instance field initializer.
		    /// </summary>
		    public static void init()
		    {
		    }
		}

		public class ModelPortListener : Portal.Listener
		{
		    private Worklist owner;

		    public ModelPortListener(Worklist paramWorklist)
		    {
		        this.owner = paramWorklist;
		    }

		    /// <summary>
		    /// Completes the model from the template, hands it to the sentry, connects the output
		    /// under the name "#Worklist", then regroups from scratch if the model's granularity
		    /// differs from the one held. For example, on the first connect the held value is null,
		    /// so a model saying "Series" triggers a full regroup by series.
		    /// </summary>
		    public virtual void  connected(Pin pin)
		    {
		        DataSet model = (DataSet) pin.wire();
		        
		        if (model != null)
		        {
		            owner.logger.debug("Model connected.");
		            
		            // synthesise content for control model from template
		            model.complete(Model.template());
		            
		            // insert data set into data model as object graph;
		            // observers of the worklist manager will now receive
		            // notification of the above additions
		            owner.model.setDataSet(model);
		            
		            // connect worklist output data source to worklist client application model
		            owner.port(OUTPUTDATASOURCE).connect("#Worklist", owner.outputDataSource);
		            
		            System.String currentGranularity = owner.getModel().getStringAt(Model.granularity, 0, "study");
		            
		            if (!currentGranularity.Equals(owner.granularity, System.StringComparison.OrdinalIgnoreCase))
		            {
		                owner.granularity = currentGranularity;
		                
		                if (owner.oldSchool)
		                {
		                    owner.reconfigureWorklistOldSchool(true);
		                }
		                else
		                {
		                    owner.reconfigureWorklistNewSchool(true);
		                }
		            }
		        }
		    }

		    public virtual void  disconnected(Pin pin)
		    {
		        owner.logger.debug("Model disconnected.");
		        // The data set is detached before the reset; the output, connected for the model,
		        // goes with it, so a model connected again can connect it.
		        owner.model.setDataSet(null);
		        owner.port(OUTPUTDATASOURCE).disconnect("#Worklist");
		        // Kept aside because resetWorklist sets the input to null.
		        DataSource input = owner.inputDataSource;
		        owner.resetWorklist();
		        // The input stays connected, and no granularity is held until a model is connected
		        // again, whose connect then groups the input by its granularity.
		        owner.inputDataSource = input;
		        owner.granularity = null;
		    }

		}

		public class ModelQualifier : DataDomainSentry.Qualifier
		{
		    private Worklist owner;

		    public ModelQualifier(Worklist paramWorklist)
		    {
		        this.owner = paramWorklist;
		    }

		    /// <summary>
		    /// Every candidate is accepted, whatever its parent.
		    /// </summary>
		    public virtual bool belongs(DataSet candidate, DataSet parent)
		    {
		        // allow all collateral attributes to penetrate the data model
		        return true;
		    }

		}

		public class ModelStateListener : StateChangeListener
		{
		    private Worklist owner;

		    public ModelStateListener(Worklist paramWorklist)
		    {
		        this.owner = paramWorklist;
		    }

		    /// <summary>
		    /// Handles each attribute change in the event in order: a new granularity regroups from
		    /// scratch, a new current work item refills the output, and a new worklist value is
		    /// cached. A current work item that is absent or unchanged hits the break, which also
		    /// skips any changes after it in the same event.
		    /// </summary>
		    public virtual void  occurred(System.Object source, StateChangeEvent e)
		    {
		        for (int i = 0; i < e.size(); i++)
		        {
		            if (e.get(i) is AttributeStateChange)
		            {
		                DataSet model = ((DataSentry) source).getDataSet();
		                AttributeStateChange change = (AttributeStateChange) e.get(i);
		                
		                if (change.tag() == Model.granularity)
		                {
		                    if (!owner.granularity.Equals(model.getStringAt(Model.granularity, 0, "study"), System.StringComparison.OrdinalIgnoreCase))
		                    {
		                        owner.granularity = model.getStringAt(Model.granularity, 0, "study");
		                        
		                        if (owner.oldSchool)
		                        {
		                            owner.reconfigureWorklistOldSchool(true);
		                        }
		                        else
		                        {
		                            owner.reconfigureWorklistNewSchool(true);
		                        }
		                    }
		                }
		                else if (change.tag() == Model.currentWorkItem)
		                {
		                    if (!model.contains(Model.currentWorkItem) || model.getStringAt(Model.currentWorkItem, 0, "").Equals(owner.currentWorkItem))
		                    {
		                        break;
		                    }
		                    
		                    owner.currentWorkItem = model.getStringAt(Model.currentWorkItem, 0, "");
		                    
		                    // A key with no group is logged; the selection is still stored, but
		                    // the output keeps its previous content.
		                    if (owner.worklistMap.containsKey(owner.currentWorkItem))
		                    {
		                        if (owner.oldSchool)
		                        {
		                            owner.updateOutputDataSourceOldSchool();
		                        }
		                        else
		                        {
		                            owner.updateOutputDataSourceNewSchool();
		                        }
		                    }
		                    else
		                    {
		                        owner.logger.debug("Work item not found in worklist");
		                    }
		                }
		                else if (change.tag() == Model.worklist)
		                {
		                    owner.worklist = (System.String[]) model.get(Model.worklist).toArray();
		                }
		                else
		                {
		                    owner.logger.debug("Unknown worklist control model attribute");
		                }
		            }
		        }
		    }

		}
		
		public class InputDataSourcePortListener : Portal.Listener
		{
		    private Worklist owner;

		    public InputDataSourcePortListener(Worklist paramWorklist)
		    {
		        this.owner = paramWorklist;
		    }

		    /// <summary>
		    /// The input listener is registered before the input is stored and the groups are
		    /// rebuilt from scratch.
		    /// </summary>
		    public virtual void  connected(Pin pin)
		    {
		        owner.logger.debug("DataSource connected.");
		        
		        DataSource newDataSource = (DataSource) pin.wire();
		        
		        if (newDataSource != null)
		        {
		            newDataSource.addListener(owner.inputDataSourceSink);
		            owner.inputDataSource = newDataSource;
		            
		            if (owner.oldSchool)
		            {
		                owner.reconfigureWorklistOldSchool(true);
		            }
		            else
		            {
		                owner.reconfigureWorklistNewSchool(true);
		            }
		        }
		    }

		    public virtual void  disconnected(Pin pin)
		    {
		        owner.logger.debug("DataSource disconnected.");
		        // The reset runs before the old input's listener is removed.
		        owner.resetWorklist();
		        
		        DataSource oldDataSource = (DataSource) pin.wire();
		        if (oldDataSource != null)
		        {
		            oldDataSource.removeListener(owner.inputDataSourceSink);
		        }
		    }

		}

		public class InputDataSourceListener : DataSource.ChangeListener
		{
		    private Worklist owner;

		    public InputDataSourceListener(Worklist paramWorklist)
		    {
		        this.owner = paramWorklist;
		    }

		    public virtual void  occurred(DataSource source, DataSource.ChangeEvent @event)
		    {
		        // The source of the event becomes the input, and the rebuild is incremental:
		        // existing groups are kept and new images are added.
		        owner.inputDataSource = source;
		        
		        if (owner.oldSchool)
		        {
		            owner.reconfigureWorklistOldSchool(false);
		        }
		        else
		        {
		            owner.reconfigureWorklistNewSchool(false);
		        }
		    }

		}

		public class OutputDataSourceListener : DataSource.ChangeListener
		{
		    private Worklist owner;

		    public OutputDataSourceListener(Worklist paramWorklist)
		    {
		        this.owner = paramWorklist;
		    }

		    /// <summary>
		    /// An output change is routed only when its type matches the selected mode.
		    /// </summary>
		    public virtual void  occurred(DataSource source, DataSource.ChangeEvent @event)
		    {
		        if (source is DataViewlet && owner.oldSchool)
		        {
		            owner.updateWorkItemContents((DataViewlet) source);
		        }
		        else if (source is DataSourceViewlet && !owner.oldSchool)
		        {
		            owner.updateWorkItemContents((DataSourceViewlet) source);
		        }
		    }

		}
    }
}
