/*
 * Lets a thumbnail bar hand its selection step to the data-drop setup: it lays out one thumbnail
 * per distinct output pin, then marks the output shown in the current viewer as active. It exposes
 * two ports, a model port that takes a DataSet and a data-drop port that takes a DataDrop. The
 * data-drop connection is cached by a listener and must be in place before
 * updateCustomSelectedThumbnails can do anything. The model supplies the count of images to skip
 * before the first assigned thumbnail.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.util;
using lornevia.application.core.utilities;
using lornevia.application.ui.thumbnailbar;
using lornevia.core;
using lornevia.data.model;

namespace lornevia.application.telleren.ui.datadrop
{
	[JavaInterfaces("3;lornevia/core/Portal;lornevia/core/Actor;lornevia/application/ui/thumbnailbar/CustomSelect;")]
	public class ThumbnailSelector : Portal, Actor, CustomSelect
	{
		public const String MODEL = "#ModelPort"; //$NON-NLS-1$
		public const String DATADROP = "#DataDropPort"; //$NON-NLS-1$

		private PortalImpl portal;

		private lornevia.application.core.interfaces.Logger logger;

		private DataDropCore dataDrop;
		private Portal.Listener dataDropPortSink;
		private Portal.Listener modelPortSink;

		public ThumbnailSelector()
		{
			// Declares both ports up front. Each takes a single class, so getModel and the
			// listener can cast the wired object without checking its type.
			portal = new PortalImpl(
				this,
				new Port.Definition[2]
				{
					new Port.Definition(MODEL, true, 1, new java.lang.Class[1]
						{
							java.lang.Class.FromType(typeof(lornevia.data.model.DataSet))
						}
						),
					new Port.Definition(DATADROP, false, 1, new java.lang.Class[1]
						{
							java.lang.Class.FromType(typeof(lornevia.application.telleren.ui.datadrop.DataDrop))
						}
						)
				});

			this.dataDropPortSink = new ThumbnailSelector.DataDropPortListener(this);
			this.modelPortSink = new ThumbnailSelector.ModelPortListener(this);

			// The listeners are added once the ports exist, so any later connection to DATADROP
			// fills the cached dataDrop field.
			this.portal.port(MODEL).addListener(modelPortSink);
			this.portal.port(DATADROP).addListener(dataDropPortSink);

			logger = Log.getLogger(this);
		}

		//
		// Portal interface implementation
		//
		public virtual Iterator ports()
		{
			return portal.ports();
		}

		public virtual Port port(String name)
		{
			return portal.port(name);
		}

		public virtual void addPort(Port.Definition defn)
		{
			portal.addPort(defn);
		}

		public virtual bool containsPort(String role)
		{
			return portal.containsPort(role);
		}

		public virtual void clear()
		{
			portal.clear();
		}

		public virtual void addListener(Portal.Listener listener)
		{
			portal.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
			portal.removeListener(listener);
		}
    
		//
		// Convenience methods
		//

		public virtual lornevia.data.model.DataSet getModel()
		{
			Port p = port(MODEL);
			// Only the first pin counts. An unconnected port gives null rather than an exception.
			return p.count()<=0 ? 
				(lornevia.data.model.DataSet)(null) :
				(lornevia.data.model.DataSet)(p.pin(0).wire());
		}

		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			// The same instance is a no-op. A null argument only disconnects the old model, and a
			// new model replaces the old one rather than adding a second wire.
			lornevia.data.model.DataSet curr = getModel();
			if (curr == model)
				return;
			if (!(curr==null))
				port(MODEL).disconnect(curr);
			if (!(model==null))
				port(MODEL).connect(model);
		}

		/// <summary>
		/// Returns false and leaves the bar untouched when there is no data drop, no viewer
		/// entries, or no thumbnail groups. Otherwise it returns true, even if no output matched.
		/// </summary>
		public virtual bool updateCustomSelectedThumbnails(ThumbnailBar thumbnailbar)
		{
			if (this.dataDrop == null || this.dataDrop.getModel()== null || 
				!this.dataDrop.getModel().contains(lornevia.application.telleren.ui.datadrop.DataDrop.Model.viewer) || 
				this.dataDrop.getModel().sizeOf(lornevia.application.telleren.ui.datadrop.DataDrop.Model.viewer) == 0)
			{
				return false;
			}

			DataSet[] outputMappings = (DataSet[]) this.dataDrop.getModel().get(lornevia.application.telleren.ui.datadrop.DataDrop.Model.viewer).toArray();
			// This count is the number of thumbnails, across all groups in order, to pass over
			// before assignment starts.
			int selectableImageCount = this.getModel().getIntAt(1074221057, 0, 0); //Get number of images to be selected
			List thumbnailGroups = thumbnailbar.getThumbnailGroups();
			int arrayIndex = 0;
			if(thumbnailGroups.size() > 0) //If thumbnail groups exist
			{
				int currentThumbIndex = 0;
				int currentGroupIndex = 0;
				int groupThumbCount = 0; //Number of thumbnails in current group

				//Determine current group and thumbnail index based on number of thumbnails selectable
				for(int i = 0; i < thumbnailGroups.size(); i++)
				{
					ThumbnailGroup currentGroup = (ThumbnailGroup) thumbnailGroups.get(i);
					groupThumbCount = currentGroup.getThumbnails().size();
					// For example, with groups of 3 and 4 thumbnails and a count of 5, group 0
					// fits (arrayIndex becomes 3). Group 1 overflows (3+4>5), so assignment starts
					// at group 1, thumbnail 5-3=2. If every group fits, the indices stay at group
					// 0, thumbnail 0.
					if((arrayIndex + groupThumbCount) > selectableImageCount) //If number of selectable images can't be filled by first thumbnail group
					{ 
						currentThumbIndex = selectableImageCount - arrayIndex; 
						currentGroupIndex = i; 
						break; 
					}
					//Update array index for next thumbnail group
					arrayIndex += groupThumbCount;
				}
				
				//Iterate through Thumbnail Bar Output Mappings
				for(int i = 0; i < outputMappings.Length; i++)
				{				
					if(outputMappings[i].contains(lornevia.application.telleren.ui.datadrop.DataDrop.Model.Viewer.outputPin) && 
						outputMappings[i].sizeOf(lornevia.application.telleren.ui.datadrop.DataDrop.Model.Viewer.outputPin) > 0)
					{
						String outputPin = outputMappings[i].getStringAt(lornevia.application.telleren.ui.datadrop.DataDrop.Model.Viewer.outputPin, 0);
					
						// Does the output pin already exist?
						bool bUnique = true;
						// Only earlier mappings are compared, so the first mapping with a given
						// pin wins. A skipped duplicate does not use up a thumbnail.
						for(int j = 0; j < i; j++)
						{
							if(StringImpl.equals(outputPin, outputMappings[j].getStringAt(lornevia.application.telleren.ui.datadrop.DataDrop.Model.Viewer.outputPin,0, ""))){ 
								bUnique = false; 
								break; 
							}
						}
						if(!bUnique)
							continue;

						// Get the ThumbnailBar Output corresponding to the Output Pin
						DataSet thumbnailBarOutput = null;
						thumbnailBarOutput = this.getThumbnailBarOutput(thumbnailbar, outputPin);
					
						// Set selection of the Output
						if(thumbnailBarOutput != null)
						{
							// The output is flagged active only around the selectThumbnail call
							// and is cleared straight after. The selection is therefore made while
							// this output is marked.
							thumbnailBarOutput.setAt(ThumbnailBar.Model.Output.active, 0, "true"); //Select thumbnail for selection
							
							ThumbnailGroup currentGroup = (ThumbnailGroup) thumbnailGroups.get(currentGroupIndex);
							List currentGroupThumbnails = currentGroup.getThumbnails();
							Thumbnail currentThumbnail = (Thumbnail) currentGroupThumbnails.get(currentThumbIndex);
							thumbnailbar.selectThumbnail(currentThumbnail);
							
							thumbnailBarOutput.setAt(ThumbnailBar.Model.Output.active, 0, "false"); //Revoke selection
						}

						// Increment Current Thumbnail Index and Group if necessary
						if(currentThumbIndex < (groupThumbCount - 1))
							currentThumbIndex++;
						else if(currentGroupIndex < (thumbnailGroups.size() - 1))
						{
							currentGroupIndex++;
							currentThumbIndex = 0;
							// groupThumbCount has to follow the new group, because the bound check
							// above depends on it.
							groupThumbCount = ((ThumbnailGroup) thumbnailGroups.get(currentGroupIndex)).getThumbnails().size();
						}
						else
							break;
					}	
				}//End of Output Mapping Iteration
			
				// This runs after all the temporary flags have been cleared, so the output it
				// finds keeps its active flag.
				String currentOutputPin = this.getCurrentOutputPin();
				DataSet thumbnailBarCurrentOutput = this.getThumbnailBarOutput(thumbnailbar, currentOutputPin);
			
				//Mark the current output as active
				if(thumbnailBarCurrentOutput != null)
					thumbnailBarCurrentOutput.setAt(ThumbnailBar.Model.Output.active, 0, "true");
			
				return true; //Handled custom thumbnail selection
			}

			return false; //Did NOT handle thumbnail selection
		}

		/// <summary>
		/// Needs a non-null dataDrop; the only caller has already checked it. Walks the viewer
		/// entries in order and returns the output pin of the first one whose viewer has a
		/// non-negative current index. Returns "" when none qualify.
		/// </summary>
		private String getCurrentOutputPin()
		{
			DataSet dataDropModel = this.dataDrop.getModel();
			
			for(int i = 0; i < dataDropModel.sizeOf(lornevia.application.telleren.ui.datadrop.DataDrop.Model.viewer); i++)
			{
				DataSet outputMapping = dataDropModel.getDataSetAt(lornevia.application.telleren.ui.datadrop.DataDrop.Model.viewer, i);
				String viewerPin = outputMapping.getStringAt(lornevia.application.telleren.ui.datadrop.DataDrop.Model.Viewer.viewerPin, 0, "");
          
				// Entries whose viewer pin is not connected on the data drop's viewer port are
				// skipped.
				if(dataDrop.port("#ViewerPort").contains(viewerPin)) //$NON-NLS-1$
				{
					lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer)(dataDrop.port("#ViewerPort").pin(viewerPin).wire()); //$NON-NLS-1$
					// Takes the first match of the currency path, so the viewer model must contain
					// one.
					DataSet dsCurrency = (DataSet)(((DataEntity)((Actor)viewer).getModel()).select("./viewer:currency/viewer:Currency")[0]); //$NON-NLS-1$

					// Query the currency for the current image index
					// and if the index is non-negative, 
					// set its "queried" attribute to TRUE.
					int index = dsCurrency.getIntAt(1074221068, 0, -1);
					if(index >= 0)
					{
						// The index is written back together with the flag inside a single
						// begin/end update, so both changes are applied as one update.
						dsCurrency.beginUpdate();
						dsCurrency.setAt(1074221068, 0, index);
						dsCurrency.setAt(1074221316, 0, "Y");  //$NON-NLS-1$
						dsCurrency.endUpdate();
            
						return outputMapping.getStringAt(lornevia.application.telleren.ui.datadrop.DataDrop.Model.Viewer.outputPin, 0, ""); 
					}						
				}
			}
			
			return "";
		}

		//Find the specific output from the Thumbnail Bar
		private DataSet getThumbnailBarOutput(ThumbnailBar thumbnailBar, String outputPin)
		{
			// Pin comparison here ignores case, unlike the duplicate check in
			// updateCustomSelectedThumbnails. The first matching output is returned.
			lornevia.data.model.DataSet thumbnailBarModel = (lornevia.data.model.DataSet)((Actor)thumbnailBar).getModel();

			if(thumbnailBarModel.contains(lornevia.application.ui.thumbnailbar.ThumbnailBar.Model.output))
			{
				for(int i = 0; i < thumbnailBarModel.get(lornevia.application.ui.thumbnailbar.ThumbnailBar.Model.output).size(); i++)
				{
					DataSet thumbnailBarOutput = thumbnailBarModel.getDataSetAt(lornevia.application.ui.thumbnailbar.ThumbnailBar.Model.output, i);
					String thumbnailBarOutputPin = thumbnailBarOutput.getStringAt(lornevia.application.ui.thumbnailbar.ThumbnailBar.Model.Output.outputPin, 0, "");

					// are we talking about the same pins?
					if(StringImpl.equalsIgnoreCase(thumbnailBarOutputPin, outputPin)){
						return thumbnailBarOutput;
					}
				}
			}

			return null; //Thumbnail Bar Output not found
		}

		#region Inner Class Listeners
		//common methods/definitions for inner class listeners
		public class DataDropPortListener : Portal.Listener
		{
			private ThumbnailSelector owner;

			/// <summary>
			/// Caches the connected data drop so that updateCustomSelectedThumbnails and
			/// getCurrentOutputPin can reach it without a port lookup.
			/// </summary>
			public virtual void connected(Pin pin){ this.owner.dataDrop = (DataDropCore)( pin.wire() ); }
			/// <summary>
			/// Clearing the cache makes the next updateCustomSelectedThumbnails call return false.
			/// </summary>
			public virtual void disconnected(Pin pin){ this.owner.dataDrop = (DataDropCore)(null); }

			public DataDropPortListener(ThumbnailSelector enclosing) { this.owner = enclosing; }

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		public class ModelPortListener : Portal.Listener
		{
			private ThumbnailSelector owner;

			/// <summary>
			/// Model connection changes need no action, because getModel reads the port each time
			/// it is called.
			/// </summary>
			public virtual void connected(Pin pin){ }
			public virtual void disconnected(Pin pin){ }

			public ModelPortListener(ThumbnailSelector enclosing) { this.owner = enclosing; }

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		#endregion

		#region Java compatibility methods
		/// <summary>
		/// Cloning and string conversion go through the vjsharp ObjectImpl helpers, so instances
		/// follow java.lang.Object conventions.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public virtual Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		public override String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		#endregion
	}
}
