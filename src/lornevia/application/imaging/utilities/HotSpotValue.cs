/*
 * Tracks groups of hot spot points held in an optional model dataset and keeps measured values and
 * on-screen text for them. The data port holds DataView wires, found by pin name. When a model
 * connects, it is completed from a template and its settings are read. reconcileGroups then
 * rebuilds hsGroupMap and pinNameToGroupName, and each grouped pin gets sentries on its image's
 * base plane and render-finish operation. Plane changes, render finishes, SUV changes and a rise
 * in requests all go to calculateHotSpotValueForPin, which delays and merges work per group
 * through a Submitter posted on the Postmaster. MeasurePixelValueSink writes the results into the
 * model inside the resultsUpdating bracket, then into a text annotation on each member's
 * presentation.
 */
using System;
using System.Resources;
using System.Collections.Generic;
using System.Windows.Forms;
using lornevia.util;
using lornevia.core;
using lornevia.toolkit;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.imaging.volume;
using lornevia.application.core.utilities;
using lornevia.application.core.interfaces;
using lornevia.application.core.exceptions;
using lornevia.application.data.utilities;

namespace lornevia.application.imaging.utilities
{
	/// <summary>
	/// This actor provides functionality around providing a summary of hot spot results.
	/// </summary>
	public partial class HotSpotValue : PortalImpl, Actor
	{
		
		//------------------------- port declarations --------------------------
		public const string MODEL = "#ModelPort";
		public const string DATA  = "#DataPort";
		
		/// <summary>
		/// The model port accepts at most one dataset of the Model type and may be empty. The data
		/// port accepts any number of DataView wires, each looked up later by its pin name.
		/// </summary>
		private static readonly Port.Definition[] PORTS =
		{
			new Port.Definition(MODEL, Model.Name, Port.SINGULAR, Port.OPTIONAL),
			new Port.Definition(DATA,  java.lang.Class.forName("lornevia.data.DataView"), Port.COLLECTIVE)
		};
		
		//------------------------- attribute and aspect tags --------------------------
		private const int OVERLAY_ANNOTATION = 7340033;
		private const int TEXT_UNITS = 7340036;
		private const int TEXT_STRING = 7340038;
		private const int GROUP_TEXT = 7340040;
		private const int TEXT_POSITION = 536940672;
		private const int TEXT_GROUP_NAME = 1074221056;
		/// <summary>
		/// An annotation whose USER_ID aspect, read through contextAspect, equals SOFTWARE_USER_ID
		/// is treated as this actor's own. getText reuses only such annotations and
		/// removeHotSpotValue deletes only such annotations.
		/// </summary>
		private const int USER_ID = 750;
		private const int SOFTWARE_USER_ID = 0;
		/// <summary>
		/// The same tag is used twice: to fetch the Renderer3D.FinishOperation aspect of an image
		/// in the volume context, and as the aspect change that renderFinishOperationClass waits
		/// for.
		/// </summary>
		private const int FINISH_OPERATION = 20;
		
		//------------------------- major ports --------------------------
		private Portal.Listener modelPortSink;
		/// <summary>
		/// Its qualifier, modelQualifierClass, accepts every candidate, and its StateChangeEvents
		/// go to modelSink.
		/// </summary>
		private readonly DataSentry model;
		private readonly StateChangeListener modelSink;
		private Portal.Listener dataPortSink;
		private StateChangeListener planeChange;
		private Renderer3D.FinishOperation.Listener finishOperationListener;
		private readonly StateChangeListener renderFinishOperation;
		/// <summary>
		/// Bound once per process and shared by every instance. It is the aspect context used to
		/// tag and recognise this actor's annotations.
		/// </summary>
		private static readonly ContextAspectFactory contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#Context.Model/Dicom:Presentation");
		private readonly SuvManager.Listener suvChangeSink;
		
		//------------------------- Getters and Setters --------------------------		
		public virtual DataSet getModel()
		{
			// Returns the dataset wired to the first pin, or null while nothing is connected.
			Port port = this.port(MODEL);
			DataSet dataSet = (port.count() > 0) ? (DataSet)port.pin(0).wire() : null;
			return dataSet;
		}
		public virtual void setModel(DataSet model)
		{
			// When the same dataset is passed again, nothing happens. Otherwise the old dataset is
			// disconnected before the new one is connected, so the singular port never holds two.
			// Each change reaches modelPortSink.
			DataSet oldDataSet = this.getModel();
			if(oldDataSet != model)
			{
				if(oldDataSet != null)
					this.port(MODEL).disconnect(oldDataSet);
				if(model != null)
					this.port(MODEL).connect(model);
			}
		}
		
		/// <summary>
		/// Create this object and send back a reference to it.
		/// </summary>
		public HotSpotValue() : base(PORTS)
		{
			// The listener objects are built before the addListener calls below, because those
			// calls register these exact instances.
			this.modelPortSink = new modelPortSinkClass(this);
			this.model = new DataDomainSentry(new modelQualifierClass());
			this.modelSink = new modelSinkClass(this);
			this.dataPortSink = new dataPortSinkClass(this);
			this.planeChange = new planeChangeClass(this);
			this.finishOperationListener = new finishOperationListenerClass(this);
			this.renderFinishOperation = new renderFinishOperationClass(this);
			this.suvChangeSink = new suvChangeSinkClass(this);
			// klass must be set before the getStringResource calls below, because each of those
			// calls passes it to the resource manager.
			this.klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			
			port(MODEL).addListener(this.modelPortSink);
			port(DATA).addListener(this.dataPortSink);
			model.addListener(this.modelSink);
			
			SuvUtils.addListenerForSuvUpdates(suvChangeSink);
			
			// Calling init forces the static Infoset.instance to load from its XML before any
			// model is read.
			Infoset.init();
			pixelValueLabel = getStringResource("PixelValueLabel");
			HULabel = getStringResource("HounsfieldUnitsLabel");
			showText = true;
			individualResults = false;
			// With requests at 0, calculateHotSpotValueForPin does nothing until a model supplies
			// a positive value.
			requests = 0;
			
			sentryBasePlane = new java.util.HashMap();
			sentryRender3DFinish = new java.util.HashMap();
			hsGroupMap = new java.util.HashMap();
			pinNameToGroupName = new java.util.HashMap();
			submitters = new java.util.HashMap();
			imagesForRenderFinish = new java.util.HashMap();
			resultsUpdating = false;
			
			logger = Log.getLogger(this);
			// Submitter posts itself on this postmaster to run after a delay.
			postmaster = (Postmaster)((ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
		}
		
		/// <summary>
		/// The one-slot array holds the lazily bound manager and also serves as the lock object.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		private static LocaleResourceManager getLrmInstance()
		{
			if (lrm[0] == null)
			{
				lock(lrm)
				{
					// The second null check inside the lock means that two threads racing past the
					// outer check still bind the manager only once.
					if (lrm[0] == null)
						lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
				}
			}
			return lrm[0];
		}
		private java.lang.Class klass;
		private String fileBase = "lornevia.application.imaging.utilities.ImagingUtilitiesResource";
		private String getStringResource(String key)
		{
			String retValue = getLrmInstance().getStringResource(klass, fileBase, key);
			return retValue;
		}
		
		//------------------------- MODEL --------------------------
		/// <summary>
		/// The Model contains the groups of points in the first port.
		/// Each group contains up to three spatial location references with accompanying 
		/// results of a measurement.
		/// </summary>
		public sealed partial class Model
		{
			public static readonly String Name = lornevia.data.model.
				Model.Name(java.lang.Class.forName("lornevia.application.imaging.utilities.HotSpotValue$Model"));
			/// <summary>
			/// These are attribute tags in the model dataset. Model.name, Group.name and
			/// Member.name share one tag value.
			/// </summary>
			public const int
				HULabel      = 1695093304,
				pixelValueLabel = 1695093305,
				group     = 1695093313,
				name    = 1695093314,
				resultMode = 1695093320,
				individualResults = 1695093321,
				philipsWarning = 1695093322,
				bqmlWarning = 1695093323,
				insufficientWarning = 1695093327,
				showText = 1695093312,
				requests = 1695093324,
				delay = 1695093326;
			/// <summary>
			/// Created lazily under the class lock on the first template() call. It is only handed
			/// out through copy().
			/// </summary>
			private static DataSet master;
			/// <summary>
			/// A copy of the empty model data set that completes a connected model, made once.
			/// </summary>
			public static DataSet template()
			{
				lock (typeof(Model))
				{
					if (master == null)
					{
						Infoset.init();
						master = ContextBroker.infospace().createDataSet(Name);
					}
				}
				return (DataSet) master.copy();
			}
			public sealed class Group
			{
				public static readonly String Name = lornevia.data.model.
					Model.Name(java.lang.Class.forName("lornevia.application.imaging.utilities.HotSpotValue$Model$Group"));
				public const int
					name = 1695093314,
					result = 1695093318,
					resultError = 1695093319,
					member   = 1695093315;
			
				public sealed class Member
				{
					public static readonly String Name = lornevia.data.model.
						Model.Name(java.lang.Class.forName("lornevia.application.imaging.utilities.HotSpotValue$Model$Group$Member"));
					/// <summary>
					/// Member.result and Member.resultError carry the same tag values as
					/// Group.result and Group.resultError. Because of this, updateMemberResult and
					/// updateMemberText can use the Group constants on member datasets and still
					/// reach the same attributes.
					/// </summary>
					public const int
						name = 1695093314,
						enabled = 1695093325,
						pin = 1695093316,
						point = 1695093317,
						result = 1695093318,
						resultError = 1695093319;
				}
			}
		}	
		
		/// <summary>
		/// InfoSet is the version of Model that is exposed to the volume context 
		/// and clients thereof (as opposed to the application context).
		/// </summary>
		public sealed class Infoset
		{
			public const string prefix = "hotspotvalue";
			/// <summary>
			/// Loaded once from HotSpotValueInfoset.xml next to this type, under the "hotspotvalue"
			/// prefix.
			/// </summary>
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(HotSpotValue)), prefix, "HotSpotValueInfoset.xml");
			public static void init()
			{
				/* does nothing, just forces loading of this class */

			}
		}
		
		/// <summary>
		/// Rebuilds both lookup maps from the model. With no model they are left empty, so every
		/// pin counts as ungrouped.
		/// </summary>
		private void reconcileGroups()
		{
			this.hsGroupMap.clear();
			this.pinNameToGroupName.clear();
			// fetch the *Model, not the presentation
			DataSet dataset = this.getModel();

			if (dataset == null)
				return;
			if (dataset.contains(Model.group))
			{
				SequenceAttribute groupSequence = (SequenceAttribute) dataset.get(Model.group);
				for(int iGroup = 0; iGroup < groupSequence.size(); iGroup++)
				{
					DataSet group = groupSequence.get(iGroup);
					string groupName = group.getStringAt(Model.Group.name, 0, "");
					// A later group that repeats a name already in hsGroupMap is skipped. A group
					// with no member sequence is never added, and its pins map nowhere.
					if (!hsGroupMap.containsKey(groupName) && group.contains(Model.Group.member))
					{
						SequenceAttribute memberSequence = (SequenceAttribute) group.get(Model.Group.member);
						List<GroupMember> groupMembers = new List<GroupMember>();
						for(int iMember = 0; iMember < memberSequence.size(); iMember++)
						{
							DataSet groupMember = memberSequence.get(iMember);
							string memberName = groupMember.getStringAt(Model.Group.Member.name, 0, "");
							String pinName = groupMember.getStringAt(Model.Group.Member.pin, 0, "");
							//see if member should be enabled from Group.Member.enabled
							bool enabled = groupMember.getStringAt(Model.Group.Member.enabled, 0, "y").Equals("y", StringComparison.OrdinalIgnoreCase);
							// get the point
							int[] point = (int[]) (groupMember.get(Model.Group.Member.point).toArray());
							// A member counts as enabled unless its enabled attribute holds
							// something other than "y" in any case; when the attribute is missing,
							// "y" is assumed. For example, "N" disables the member. The point is
							// the member's point attribute converted to int[].
							GroupMember gm = new GroupMember(memberName, pinName, point);
							gm.setEnabled(enabled);
							// Duplicates, as judged by GroupMember equality, are added once.
							if (!groupMembers.Contains(gm))
								groupMembers.Add(gm);
							// A pin that appears in several groups stays mapped to the first group
							// that named it.
							if (!pinNameToGroupName.containsKey(pinName))
								pinNameToGroupName.put(pinName, groupName);
						}
						hsGroupMap.put(groupName, groupMembers);
					}
				}
			}
		}
		
		/// <summary>
		/// With listen true, only pins named in a group are hooked. Every other pin, and every pin
		/// when listen is false, loses its software annotation and its sentries. So a call with
		/// true also clears pins that left the model's groups.
		/// </summary>
		private void listentoPlaneChanges(bool listen)
		{
			for (int index = 0; index < port(DATA).pins().size(); index++)
			{
				Pin pin = (Pin) (port(DATA).pins().get(index));
				string pinName = pin.name();
				if (listen && this.pinNameToGroupName.containsKey(pinName))
				{
					this.addToSentry(pinName);
				}
				else
				{
					this.removeHotSpotValue(pinName);
					this.removeFromSentry(pinName);
				}
			}
		}
		
		// returns the group members for this pin
		private List<GroupMember> getGroupMembers(string pinName)
		{
			// Returns null when the pin is in no group, or when its group has no entry in
			// hsGroupMap.
			List<GroupMember> membersForPin = null;
			string groupName = null;
			//each pin will either be in no group, or one group
			if (pinNameToGroupName.containsKey(pinName))
			{
				// this pin is in a group
				groupName = (string)pinNameToGroupName.get(pinName);
				if (hsGroupMap.containsKey(groupName))
				{
					membersForPin = (List<GroupMember>)hsGroupMap.get(groupName);
				}
			}
			return membersForPin;
		}
		
		private void addToSentry(string pinName)
		{
			// Pins that already have a base-plane sentry, or that the data port no longer holds,
			// are skipped.
			if (!this.sentryBasePlane.containsValue(pinName) && port(DATA).contains(pinName))
			{
				DataView dataview = (DataView)port(DATA).pin(pinName).wire();
				if (dataview != null)
				{
					List<GroupMember> groupMembersForPin = getGroupMembers(pinName);
					// find the matching GroupMember in this pin's groupMembers list (in this port)
					for(int member = 0; member < groupMembersForPin.Count; member++)
					{
						string memberPinName = groupMembersForPin[member].getPinName();
						if (memberPinName.Equals( pinName ))
						{
							// get() that 2*fan member
							int[] point = groupMembersForPin[member].getPoint();
							if (point.Length > 0)
							{
								// For each member on this pin with a non-empty point, the image at
								// that point is used for both hooks below.
								DataNode dataNode = dataview.image(new DataPoint(point));
								if (dataNode != null)
								{
									// Changes to the base plane reach planeChange, which looks the
									// sentry up in sentryBasePlane to find this pin.
									DataSet basePlane = Render3dModel.getBasePlane(dataNode);
									if (basePlane != null)
									{
										// add the basePlane to the sentry
										DataSentry sentry = new DataSentry(basePlane);
										sentry.addListener(planeChange);
										this.sentryBasePlane.put(sentry, pinName);								
									}
									// This runs even when the image has no base plane, so a render
									// finish alone can still trigger a recalculation.
									this.listentoRenderFinish(dataNode, pinName);
								}
							}
						}
					}
				}
			}
		}
		
		private void removeFromSentry(string pinName)
		{
			this.unlistentoRenderFinish(pinName);
			// The key set is copied first because entries are removed from sentryBasePlane while
			// the loop runs.
			java.util.HashSet entries = new java.util.HashSet(this.sentryBasePlane.keySet());
			for (java.util.Iterator it = entries.iterator(); it.hasNext(); ) 
			{
				DataSentry sentry = (DataSentry)it.next();
				if ((pinName.Equals( (string)(this.sentryBasePlane.get(sentry)) )))
				{
					sentry.removeListener(this.planeChange);
					this.sentryBasePlane.remove(sentry);
				}
			}
		}
		
		/////////////////////// actually calculating value and setting text ////////////////
		private bool individualResults;
		private int requests;
		private bool resultsUpdating;
		
		/// <summary>
		/// Merges repeated requests for one group into a single later calculation. Example with the
		/// default delay of 400: a call at t=0 creates a Submitter due at 400. A call at 100 marks
		/// it dirty. At 400 it reposts itself for 800, and at 800 it calculates. Pins outside any
		/// group are ignored.
		/// </summary>
		private void calculateHotSpotValueForPin(string pinName)
		{
			if (pinName == null)
				return;
			// if no requests desired, return
			if (this.requests < 1)
				return;
			if (pinNameToGroupName.containsKey(pinName))
			{
				// this pin is in a group
				string groupName = (string)pinNameToGroupName.get(pinName);
				Submitter submitter = (Submitter)submitters.get(groupName);
				// At most one Submitter per group is pending at a time; the map entry is removed
				// when it calculates.
				if (submitter == null)
				{
					submitter = new Submitter(this, groupName, this.getDelay());
					submitters.put(groupName, submitter);
				}
				else
				{
					submitter.update(groupName);
				}
			}
		}

		private void calculateHotSpotValueForGroup(string groupName)
		{
			List<GroupMember> membersForGroup = null;
			// Groups that reconcileGroups did not store, including groups with no members, produce
			// no calculation.
			if (!hsGroupMap.containsKey(groupName))
			{
				// not a group with members
				return;
			}
			
			membersForGroup =(List<GroupMember> )hsGroupMap.get(groupName);
			// there will always only be three members
			GroupMember[] members = new GroupMember[3] {null,null,null};
			// Only the first three members are used. A slot stays null when its pin is not
			// connected, its wire is null, or its point is empty, and calculateHotSpotValue skips
			// null slots.
			DataNode[] dataNodes = new DataNode[3] {null,null,null};
			DataNode[] presentationNodes = new DataNode[3] {null,null,null};
			
			// create tmp variables to make calculateHotSpotValue easier to break up into multiple functions
			for (int i = 0; i < 3 && i < membersForGroup.Count; i++)
			{
				GroupMember gm = membersForGroup[i];
				String pinName = gm.getPinName();
				if (port(DATA).contains(pinName))
				{
					DataView dataview = (DataView)port(DATA).pin(pinName).wire();
					if (dataview != null)
					{
						int[] point = gm.getPoint();
						if (point.Length > 0)
						{
							members[i] = gm;
							dataNodes[i] = dataview.image(new DataPoint(point));
							presentationNodes[i] = dataview.presentation(dataNodes[i]);
						}
					}
				}
			}
			// ok, tmp variables gathered, now call the function to do the math.
			// Listener will update the PixelValue server, hence this call is asynchronous
			calculateHotSpotValue(groupName, members, dataNodes, presentationNodes);
		}
		
		/// <summary>
		/// Asks for the value under the centre of each enabled member's image, where its plane
		/// passes through the hot spot; PET values are scaled to SUV. Each member keeps its
		/// measuring worker (as its data) while the image stays the same; the results come back
		/// through MeasurePixelValueSink.
		/// </summary>
		private void calculateHotSpotValue(string groupName, GroupMember[] members, DataNode[] dataNodes, DataNode[] presentationNodes)
		{
			for (int i = 0; i < members.Length; i++)
			{
				if (members[i] == null || !members[i].getEnabled() || dataNodes[i] == null)
					continue;
				DataSet image = dataNodes[i];
				MeasurePixelValue measurer = members[i].getData() as MeasurePixelValue;
				// A worker is reused only while it belongs to the exact same image node. Otherwise
				// a new worker with a sink bound to this group, member and image replaces it.
				if (measurer == null || measurer.image() != dataNodes[i])
				{
					measurer = new MeasurePixelValue(dataNodes[i], presentationNodes[i], new MeasurePixelValueSink(this, groupName, members[i], dataNodes[i], presentationNodes[i]));
					members[i].setData(measurer);
				}
				// SuvUtils supplies the scale only when the modality is exactly "PT"; every other
				// modality uses 1.0. Any non-positive scale, zero included, is replaced by 1.0.
				double scale = "PT".Equals(MeasureUtils.getModality(image)) ? SuvUtils.getCurrentPixelScaleValue(image) : 1.0;
				// A PET image without SUV information (scale -1) is left unscaled.
				if (scale <= 0) scale = 1.0;
				// The centre is half of the integer values under tags 2621457 and 2621456 of the
				// image. Integer division rounds down, so 513 gives 256, and missing tags give 0.
				lornevia.toolkit.utility.Vector centre = new lornevia.toolkit.utility.Vector(image.getIntAt(2621457, 0, 0) / 2, image.getIntAt(2621456, 0, 0) / 2);
				measurer.request(centre, scale, this.getDelay());
			}
		}

		private void removeHotSpotValue(string pinName)
		{
			if (!port(DATA).contains(pinName))
				return;

			DataView dataview = (DataView)port(DATA).pin(pinName).wire();
			if (dataview == null)
				return;
			
			// Pins that belong to no group have nothing to remove.
			List<GroupMember> groupMembersForPin = getGroupMembers(pinName);
			if (groupMembersForPin == null)
				return;
			// find the matching GroupMember in this pin's groupMembers list
			for(int member = 0; member < groupMembersForPin.Count; member++)
			{
				String memberPinName = groupMembersForPin[member].getPinName();
				if (memberPinName.Equals( pinName ))
				{
					// get the 2*fan member
					int[] point = groupMembersForPin[member].getPoint();
					if (point.Length > 0)
					{
						// tell the daemon about the update request
						DataNode presentation = dataview.presentation(new DataPoint(point));
						// The annotation is looked up on the presentation at each member's point
						// on this pin.
						if ((presentation != null) && presentation.contains(OVERLAY_ANNOTATION)
							 && (presentation.sizeOf(OVERLAY_ANNOTATION) > 0))
						{
							DataSet[] overlayAnnotations = (DataSet[])presentation.get(OVERLAY_ANNOTATION).toArray();
							for (int i = 0; i < overlayAnnotations.Length; i++)
							{
								DataSet annSet = overlayAnnotations[i];
								if (annSet.aspects(contextAspect).contains(USER_ID))
								{
									int userId = ((java.lang.Integer)annSet.aspects(contextAspect).get(USER_ID)).intValue();
									if (userId == SOFTWARE_USER_ID) {
										// The loop breaks after one removal, because i indexes the
										// array taken before the removal and later indexes would
										// be out of step.
										presentation.remove(OVERLAY_ANNOTATION, i);
										break;
									}
								}
							}
						}
					}
				}
			}
		}
		
		private void getLabels()
		{
			DataSet dataset = this.getModel();
			if (dataset != null)
			{
				// A label changes only when the model holds that attribute. Otherwise the value
				// from the resource file, or from an earlier read, stays.
				if (dataset.contains(Model.HULabel))
					this.HULabel = dataset.getStringAt(Model.HULabel, 0, this.pixelValueLabel);
				if (dataset.contains(Model.pixelValueLabel))
					this.pixelValueLabel = dataset.getStringAt(Model.pixelValueLabel, 0, this.pixelValueLabel);
			}
		}
		
		/// <summary>
		/// When the attribute is present, only "Y" in any case shows text. When it is missing, the
		/// current value (true at construction) is kept.
		/// </summary>
		private void getShowText()
		{
			DataSet dataset = this.getModel();
			if (dataset != null)
				if (dataset.contains(Model.showText))
					this.showText = dataset.getStringAt(Model.showText, 0, "Y").Equals("Y", StringComparison.OrdinalIgnoreCase);
		}
		
		/// <summary>
		/// When the attribute is present, only "Y" in any case turns on per-member results. When it
		/// is missing, the current value is kept.
		/// </summary>
		private void getIndividualResults()
		{
			DataSet dataset = this.getModel();
			if (dataset != null)
				if (dataset.contains(Model.individualResults))
					this.individualResults = ((dataset.getStringAt(Model.individualResults, 0, "N")).Equals("Y", StringComparison.OrdinalIgnoreCase));
		}
		
		/// <summary>
		/// Each of these three methods returns an empty string when there is no model or the
		/// attribute is missing.
		/// </summary>
		private string philipsWarning()
		{
			DataSet dataset = this.getModel();
			return (dataset != null)? dataset.getStringAt(Model.philipsWarning, 0, "") : "";
		}
		private string bqmlWarning()
		{
			DataSet dataset = this.getModel();
			return (dataset != null)? dataset.getStringAt(Model.bqmlWarning, 0, "") : "";
		}
		private string insufficientWarning()
		{
			DataSet dataset = this.getModel();
			return (dataset != null)? dataset.getStringAt(Model.insufficientWarning, 0, "") : "";
		}
		
		/// <summary>
		/// Looks first for a Text element whose config:name matches the group, then falls back to
		/// the one named '#Text.Template'. An empty group name goes straight to the fallback.
		/// Returns null when there is no model or neither element is found.
		/// </summary>
		private DataSet getTextTemplate(string groupName)
		{
			DataSet textDS = null;
			DataSet dataset = this.getModel();
			if (dataset != null)
			{
				if (!groupName.Equals( "" ))
				{
					DataEntity[] nodes = dataset.select("//dicom:Text[config:name='" + groupName + "']");
					if (nodes != null && nodes.Length > 0)
						textDS = (DataSet)nodes[0];
				}
				if (textDS == null)
				{
					DataEntity[] nodes = dataset.select("//dicom:Text[config:name='#Text.Template']");
					if (nodes != null && nodes.Length > 0)
						textDS = (DataSet)nodes[0];
				}
			}
			return textDS;
		}
		
		// gets the text that contains the given name, adding it if necessary
		private DataSet getText(DataNode presentationState, String groupName)
		{
			// Returns this group's text from an annotation that this actor owns, creating the
			// annotation and text when none exists. The first result update for a group therefore
			// adds an annotation to the presentation.
			DataSet annotationText = null;
			
			if (presentationState.contains(OVERLAY_ANNOTATION) 
				 && presentationState.sizeOf(OVERLAY_ANNOTATION) > 0)
			{
				
				DataSet[] overlayAnnotations = (DataSet[])presentationState.get(OVERLAY_ANNOTATION).toArray();
				
				//find the graphic annotation created by this software
				foreach(DataSet annSet in overlayAnnotations)
				{
					if (annSet.aspects(contextAspect).contains(USER_ID))
					{			
						int userId = ((java.lang.Integer)annSet.aspects(contextAspect).get(USER_ID)).intValue();
						if (userId == SOFTWARE_USER_ID && annSet.contains(GROUP_TEXT) && annSet.sizeOf(GROUP_TEXT) > 0)
						{
							DataSet[] textGroup = (DataSet[])(annSet.get(GROUP_TEXT).toArray());
							// The break inside this loop ends only the text loop. The outer scan
							// goes on, so a later matching annotation replaces an earlier match.
							for (int i = 0; i < textGroup.Length; i++)
							{
								if (textGroup[i].contains(TEXT_GROUP_NAME))
								{
									string name = textGroup[i].getStringAt(TEXT_GROUP_NAME, 0, "");
									if (name.Equals( groupName ))
									{
										annotationText = textGroup[i];
										break;
									}
								}
							}
						}
					}
				}
			}
			if (annotationText == null)
			{
				// there is no text for this group in the presentation, so this is a first update
				//create annotation
				DataSet overlayAnnotationDS = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
				// The annotation is added to the presentation before it is filled in; its USER_ID
				// aspect is set next so that later calls recognise it.
				presentationState.add(OVERLAY_ANNOTATION, overlayAnnotationDS);

				//set name for soft write protection
				overlayAnnotationDS.aspects(contextAspect).set(USER_ID, new java.lang.Integer(SOFTWARE_USER_ID));

				// create annotation text
				annotationText = ContextBroker.infospace().createDataSet(Dicom.Text);
				// get text template, which actually contains formatting information
				DataSet templateText = this.getTextTemplate( groupName );
				// The template supplies formatting attributes. The group name, position and units
				// are then set explicitly.
				annotationText.complete(templateText);
				//set group name
				annotationText.setAt(TEXT_GROUP_NAME, (0), groupName);
				// place the text in the top right corner of the window
				annotationText.setAt(TEXT_POSITION, 0, "TOPRIGHT");
				annotationText.setAt(TEXT_UNITS, 0, "WINDOW");
				// and put it in the graphic annotation
				overlayAnnotationDS.add(GROUP_TEXT, annotationText);
			}
			return annotationText;
		}
		
		private void unlistentoRenderFinish(string pinName)
		{
			// The key set is copied because matching entries are removed during the loop. An entry
			// stays when its image no longer carries a FinishOperation to detach from.
			java.util.HashSet fans = new java.util.HashSet(this.imagesForRenderFinish.keySet());
			for (java.util.Iterator it = fans.iterator(); it.hasNext(); ) 
			{
				DataNode fan = (DataNode)it.next();
				if (pinName.Equals(( (string)this.imagesForRenderFinish.get(fan) )) && this.listentoRenderFinish(fan,false))
				{
					this.imagesForRenderFinish.remove(fan);
				}
			}
		}
		
		/// <summary>
		/// When the image's FinishOperation already exists, the listener is attached and the image
		/// is recorded against its pin. Otherwise a sentry on the image waits for that aspect to
		/// appear, and renderFinishOperationClass completes the attachment. Images already recorded
		/// are skipped.
		/// </summary>
		private void listentoRenderFinish(DataNode image, String pinName)
		{
			if (!this.imagesForRenderFinish.containsKey(image))
			{
				if (this.listentoRenderFinish(image,true))
				{
					this.imagesForRenderFinish.put(image, pinName);
				}
				else
				{
					DataSentry sentry = new DataSentry(image);
					sentry.addListener(this.renderFinishOperation);
					ImagePinPair pair = new ImagePinPair(image,pinName);
					this.sentryRender3DFinish.put(sentry, pair);
				}
			}
		}

		/// <summary>
		/// Returns true only when the image has a FinishOperation aspect at FINISH_OPERATION in the
		/// volume context and the listener was added or removed. A null image returns false.
		/// </summary>
		private bool listentoRenderFinish(DataNode image, bool listen)
		{
			if (image != null)
			{
				Renderer3D.FinishOperation renderOp = (Renderer3D.FinishOperation)image.aspects(Singletons.getVolumeContext()).get(FINISH_OPERATION);
				if (renderOp != null)
				{
					if (listen)
					{
						renderOp.addListener(this.finishOperationListener);
					}
					else
					{
						renderOp.removeListener(this.finishOperationListener);
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first group in the model whose name matches, or null. The model is fetched
		/// again from the port on each use.
		/// </summary>
		private DataSet getGroupDataSet(string groupName)
		{
			if (this.getModel() != null && this.getModel().contains(Model.group))
			{
				SequenceAttribute groups = (SequenceAttribute)this.getModel().get(Model.group);
				if (groups!=null)
				{
					for (java.util.Iterator it = groups.iterator(); it.hasNext(); )
					{
						DataSet group = (DataSet)it.next();
						if (group!=null && group.getStringAt(Model.Group.name, 0, "").Equals( groupName ))
						{
							return group;
						}
					}
				}
			}
			return null;
		}
		
		private DataSet getMemberDataSet(string groupName, string memberName)
		{
			DataSet group = this.getGroupDataSet(groupName);
			// Returns the first member with a matching name in the first matching group, or null.
			if (group!=null && group.getStringAt(Model.Group.name, 0, "").Equals(groupName) && group.contains(Model.Group.member))
			{
				SequenceAttribute members = (SequenceAttribute)group.get(Model.Group.member);
				for (java.util.Iterator it = members.iterator(); it.hasNext(); )
				{
					DataSet member = (DataSet)it.next();
					if (member != null && member.getStringAt(Model.Group.Member.name, 0, "").Equals( memberName ))
					{
						return member;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Brackets the writes to the group and member results. resultsUpdating is raised before beginUpdate, so
		/// the result-change events fired while the datasets update are accepted by modelSinkClass.
		/// It is cleared only after endUpdate, so events flushed at that point are still accepted.
		/// Changing this order makes modelSinkClass throw AppIllegalStateException for this
		/// software's own writes.
		/// </summary>
		private void updatingResults(DataSet[] datasets, bool updating)
		{
			if (updating)
			{
				this.resultsUpdating = true;//let the datasets update
			}
			for (int i = 0; i < datasets.Length; i++)
			{
				if (updating)
					datasets[i].beginUpdate();
				else
					datasets[i].endUpdate();
			}
			if (!updating)
			{
				this.resultsUpdating = false;//make sure the datasets can no longer update
			}
		}

		private void updateMemberResult(DataSet member, double result, string resultError)
		{
			// The result is written only when it is missing or not close enough to the stored
			// value, so repeated equal results fire no change event. The error is written only
			// when it differs.
			if (!member.contains(Model.Group.result) || !(NumericUtil.closeEnough(member.getDoubleAt(Model.Group.result, 0, 0), result)))
			{
				member.setAt(Model.Group.result, 0, result);
			}
			if (!member.contains(Model.Group.resultError) || !(member.getStringAt(Model.Group.resultError, 0, "").Equals( resultError )))
			{
				member.setAt(Model.Group.resultError, 0, resultError);
			}
		}
		
		/// <summary>
		/// Combines the enabled members' results according to the result mode. Example in "max"
		/// mode: enabled members 3.2 and 5.1 plus a disabled 9.0 start from -Infinity and end at
		/// 5.1. In "avg" mode, enabled 2 and 4 give 6/2 = 3. In "one" mode, the last enabled member
		/// wins. An unknown mode leaves 0.
		/// </summary>
		private void updateGroupResult(string groupName)
		{
			DataSet group = this.getGroupDataSet(groupName);
			if (group != null && group.contains(Model.Group.member))
			{
				// The starting value is +Infinity for min, -Infinity for max, and 0 otherwise.
				double result = this.getStartingResult();
				string resultError = "";
				int enabledMembers = 0;
				
				SequenceAttribute members = (SequenceAttribute)group.get(Model.Group.member);
				for (int i = 0; i < members.size(); i++)
				{
					DataSet member = members.get(i);
					double memberResult = member.getDoubleAt(Model.Group.Member.result, 0, 0);
					// A member with no stored error reads as " ", which is non-empty and so counts
					// as an error below.
					String memberResultError = member.getStringAt(Model.Group.Member.resultError, 0, " ");
					bool enabled = (member.getStringAt(Model.Group.Member.enabled, 0, "y").Equals( "y", StringComparison.OrdinalIgnoreCase ));
					if (enabled)
					{
						enabledMembers = enabledMembers + 1;
					}
					if (enabled)
					{
						// The first enabled member with an error sets the group result to 0,
						// copies its error, and stops the scan. Members after it are not counted.
						if (!memberResultError.Equals( "" ))
						{
							result = 0;
							// display the error -- there should only be one 
							// error per group, but there could be multiple results
							resultError = memberResultError;
							break;
						}
						if (this.getResultMode().Equals( "min", StringComparison.OrdinalIgnoreCase ))
						{
							if (memberResult < result)
							{
								result = memberResult;
							}
						}
						else if (this.getResultMode().Equals( "max", StringComparison.OrdinalIgnoreCase ))
						{
							if (memberResult > result)
							{
								result = memberResult;
							}
						}
						else if (this.getResultMode().Equals( "avg", StringComparison.OrdinalIgnoreCase ))
						{
							result = result + memberResult;
						}
						else if (this.getResultMode().Equals( "one", StringComparison.OrdinalIgnoreCase ))
						{
							result = memberResult;
						}
					}
				}
				// This division cannot be by zero: when enabledMembers is 0, the error below is
				// set instead, and the result keeps its starting value.
				if (this.getResultMode().Equals( "avg", StringComparison.OrdinalIgnoreCase ) && enabledMembers > 0)
				{
					result = result / enabledMembers;
				}
				if (enabledMembers == 0)
				{
					resultError = this.getStringResource("AllMembersDisabled");
				}
				
				// The group result and error follow the same write-only-on-change rule as
				// updateMemberResult.
				if (!group.contains(Model.Group.result) || !(NumericUtil.closeEnough(group.getDoubleAt(Model.Group.result, 0, 0), result)))
				{
					group.setAt(Model.Group.result, 0, result);
				}
				if (!group.contains(Model.Group.resultError) || !(group.getStringAt(Model.Group.resultError, 0, "").Equals( resultError )))
				{
					group.setAt(Model.Group.resultError, 0, resultError);
				}
			}
		}
		
		private double getStartingResult()
		{
			return (this.getResultMode().Equals( "min", StringComparison.OrdinalIgnoreCase )?double.PositiveInfinity:((this.getResultMode().Equals( "max", StringComparison.OrdinalIgnoreCase ))?double.NegativeInfinity:0));
		}
		
		/// <summary>
		/// "max" is used when there is no model or no resultMode attribute.
		/// </summary>
		private string getResultMode()
		{
			return ((this.getModel() != null)? this.getModel().getStringAt(Model.resultMode, 0, "max") : "max");
		}
		
		/// <summary>
		/// Stores the value as well as returning it. calculateHotSpotValueForPin reads that stored
		/// value. With no model, 0 is stored.
		/// </summary>
		private int getRequests()
		{
			this.requests = (getModel()!=null)? getModel().getIntAt(Model.requests, 0, 0) : 0;
			return requests;
		}
		
		/// <summary>
		/// The default of 400 is used when there is no model or no delay attribute. The same value
		/// is used for Submitter posting and for measurement requests.
		/// </summary>
		private int getDelay()
		{
			return (getModel()!=null)? getModel().getIntAt(Model.delay, 0, 400) : 400;
		}
		/// <summary>
		/// Writes one text line per member onto the presentation of that member's image, using the
		/// group's stored result, or the member's own result when individualResults is on.
		/// </summary>
		private void updateMemberText(string groupName)
		{
			DataSet group = this.getGroupDataSet(groupName);
			if (group != null && group.contains(Model.Group.member))
			{
				double runningResult = group.getDoubleAt(Model.Group.result, 0, 0);
				string runningResultError = group.getStringAt(Model.Group.resultError, 0, " ");
				SequenceAttribute members = (SequenceAttribute)group.get(Model.Group.member);
				for (java.util.Iterator it = members.iterator(); it.hasNext(); )
				{
					DataSet member = (DataSet)it.next();
					double memberResult = member.getDoubleAt(Model.Group.result, 0, 0);
					String memberResultError = member.getStringAt(Model.Group.resultError, 0, " ");
					// The member result is read through the Group.result tag, which has the same
					// value as Member.result.
					double result = !this.individualResults ? runningResult : memberResult;
					String resultError = !this.individualResults ? runningResultError : memberResultError;
					string pinName = member.getStringAt(Model.Group.Member.pin, 0, "");
					int[] point = (int[])(member.get(Model.Group.Member.point).toArray());
					if (port(DATA).contains(pinName))
					{
						DataView dataview = (DataView)port(DATA).pin(pinName).wire();
						if (dataview != null)
						{
							DataNode image = dataview.image(new DataPoint(point));
							DataNode presentation = dataview.presentation(image);
							DataSet text = this.getText(presentation,groupName);
							string textResult = null;
							// With showText off, the error is forced to " ". The formatting branch
							// is then skipped and the text becomes a single space.
							if (!this.showText)
							{
								resultError = " ";
							}
							if (resultError.Equals( "" ))
							{
								// setUnits(image) is called first so that the shared
								// MeasureUtils.unit read on the next line is set for this image.
								MeasureUtils.setUnits(image);
								textResult = MeasureUtils.unit + ": " + MeasureUtils.measurementToString(image, "PIXELVALUE", result);
							}
							else
							{
								textResult = resultError;
							}
							// TEXT_STRING is rewritten only when the text differs, which avoids
							// change events for unchanged text.
							if (!text.contains(TEXT_STRING) || !(text.getStringAt(TEXT_STRING, 0, "").Equals( textResult )))
							{
								text.setAt(TEXT_STRING, 0, textResult);
							}
						}
					}
				}
			}
		}
		
		private string pixelValueLabel;
		private string HULabel;
		// store the plane sentries for the metric planes
		private java.util.Map sentryBasePlane;
		// Map keyed on group (string) returns a list of 3 groupMembers
		private java.util.Map hsGroupMap;
		// Map keyed on string, returns group name (string)
		private java.util.Map pinNameToGroupName;
		// Submit point information to Daemon
		private java.util.Map submitters;
		// Timer
		private Postmaster postmaster;
		// Logger
		private lornevia.application.core.interfaces.Logger logger;
		/// <summary>
		/// Maps a DataSentry to an ImagePinPair for each image whose FinishOperation did not exist
		/// yet when hooking was tried.
		/// </summary>
		private java.util.Map sentryRender3DFinish;
		/// <summary>
		/// Maps an image to its pin name for each image whose FinishOperation currently has
		/// finishOperationListener attached.
		/// </summary>
		private java.util.Map imagesForRenderFinish;
		
		private bool showText;
		
		/// <summary>
		/// Runs one group calculation after a quiet period. Every update that arrives before run
		/// pushes the calculation back by one more delay.
		/// </summary>
		private class Submitter : java.lang.Runnable
		{
			public Submitter(HotSpotValue __enclosingInstance, string groupName, int delay)
			{
				this.__enclosingInstance = __enclosingInstance;
				// The constructor itself posts the first run, so the Submitter starts clean.
				this.dirty = false;
				this.groupName = groupName;
				this.delay = delay;
				__enclosingInstance.postmaster.post(this, this.delay);
			}
			
			public virtual void  update(string groupName)
			{
				this.groupName = groupName;
				this.dirty = true;
			}
			
			/// <summary>
			/// A dirty Submitter clears the flag and reposts itself. A clean one calculates and
			/// then removes itself, so the next change creates a fresh Submitter.
			/// </summary>
			public virtual void  run()
			{
				if (this.dirty)
				{
					this.dirty = false;
					__enclosingInstance.postmaster.post(this, this.delay);
				}
				else
				{
					__enclosingInstance.calculateHotSpotValueForGroup(groupName);
					__enclosingInstance.submitters.remove(this.groupName);
				}
			}
			
			public bool dirty;
			public string groupName;
			public int delay;
			private HotSpotValue __enclosingInstance;
		}

		private class MeasurePixelValueSink : MeasurePixelValue.MeasurePixelValueListener
		{
			public MeasurePixelValueSink(HotSpotValue enclosingInstance, string group, GroupMember member, DataNode image, DataNode presentation)
			{
				this.__enclosingInstance = enclosingInstance;
				this.group = group;
				this.member = member;
				this.image = image;
				this.presentation = presentation;
			}

			private string group;
			private GroupMember member;
			private DataNode image;
			private DataNode presentation;
			
			/// <summary>
			/// The group and member datasets are looked up by name when the result arrives, so a
			/// member removed from the model in the meantime writes nothing.
			/// </summary>
			public virtual void complete(double result, string resultError)
			{
				DataSet root = this.__enclosingInstance.getGroupDataSet(this.group);
				DataSet leaf = this.__enclosingInstance.getMemberDataSet(this.group, this.member.getGroupName());
				DataSet[] datasets = new DataSet[] {root, leaf};
				if (leaf != null)
				{
					// The member and group results are written inside the resultsUpdating bracket
					// so that modelSinkClass accepts them.
					this.__enclosingInstance.updatingResults(datasets, true);
					this.__enclosingInstance.updateMemberResult(leaf, result, resultError);
					this.__enclosingInstance.updateGroupResult(this.group);
					this.__enclosingInstance.updatingResults(datasets, false);
					// Text goes to presentations, not to the model, so it is written after the
					// bracket closes.
					this.__enclosingInstance.updateMemberText(this.group);
				}
			}


			private HotSpotValue __enclosingInstance;
		}
		
		/// <summary>
		/// Holds an image and its pin until the image's FinishOperation appears.
		/// </summary>
		private sealed class ImagePinPair
		{
			public ImagePinPair(DataNode image, string pinName)
			{
				this.image = image;
				this.pinName = pinName;
			}
			private DataNode image;
			private string pinName;
			
			public DataNode getImage()
			{
				return this.image;
			}
			
			public string getPinName()
			{
				return this.pinName;
			}
		}

		class modelSinkClass : StateChangeListener
		{
			private HotSpotValue __enclosingInstance;
			public modelSinkClass(HotSpotValue enclosingInstance)
			{
				this.__enclosingInstance = enclosingInstance;
			}
			
			/// <summary>
			/// Each attribute change is routed by tag. Any tag not listed, including group, member,
			/// name, point, pin and enabled changes, rebuilds the groups and re-hooks the data
			/// pins.
			/// </summary>
			public virtual void  occurred(object source, StateChangeEvent e)
			{
				for (int index = 0; index < e.size(); index++)
				{
					if (e.get(index) is AttributeStateChange)
					{
						int attribute = ((AttributeStateChange)e.get(index)).tag();
						// Writes to a result or error tag from outside the resultsUpdating bracket
						// cause an AppIllegalStateException to be thrown below. Because member and
						// group results share tags, both are covered.
						if (attribute == Model.HULabel || attribute == Model.pixelValueLabel)
						{
							__enclosingInstance.getLabels();
						} 
						else if (attribute == Model.showText)
						{
							__enclosingInstance.getShowText();
						} 
						else if (attribute == Model.individualResults)
						{
							__enclosingInstance.getIndividualResults();
						} 
						else if (attribute == Model.Group.result || attribute == Model.Group.resultError)
						{
							// this software updates the result
							if (!__enclosingInstance.resultsUpdating)
							{
								// if the result has been updated, this is not allowed
								throw new AppIllegalStateException("Results cannot be modified externally.");
							}
						}
						else if (attribute == Model.requests)
						{
							// Recalculation happens only when requests rises from 0 to a positive
							// value. getRequests in the condition stores the new count first, so
							// the calls below pass the requests check. For example, 0 to 2
							// recalculates every pin, 2 to 5 only stores 5, and a drop to 0 makes
							// later calls return early.
							if (__enclosingInstance.requests == 0 && __enclosingInstance.getRequests() > 0)
							{
								//recalculate for each pin
								for (java.util.Iterator it = __enclosingInstance.port(DATA).pins().iterator(); it.hasNext(); )
								{
									Pin pin = (Pin)it.next();
									__enclosingInstance.calculateHotSpotValueForPin(pin.name());
								}
							}
							__enclosingInstance.requests = __enclosingInstance.getRequests();
						} 
						else
						{
							__enclosingInstance.reconcileGroups();
							__enclosingInstance.listentoPlaneChanges(true);
						}
					}
				}
			}
		}


		class planeChangeClass : StateChangeListener
		{
			private HotSpotValue __enclosingInstance;
			public planeChangeClass(HotSpotValue enclosingInstance)
			{
				this.__enclosingInstance = enclosingInstance;
			}
			
			public virtual void  occurred(object sender, StateChangeEvent e)
			{
				// Each sentry maps to one pin, so the list holds at most one name. A burst of
				// attribute changes in one event then schedules that pin once.
				List<string> pinsChanged = new List<string>();
				for (int index = 0; index < e.size(); index++)
				{
					if (e.get(index) is AttributeStateChange)
					{
						DataSentry sentry = (DataSentry)sender;
						if (__enclosingInstance.sentryBasePlane.containsKey(sentry))
						{
							string pinName = (string)__enclosingInstance.sentryBasePlane.get(sentry);                       
							if (!pinsChanged.Contains(pinName))
							{
								pinsChanged.Add(pinName);
							}
						}
					}
				}
				foreach (var item in pinsChanged)
				{
					string pinName = item;
					__enclosingInstance.calculateHotSpotValueForPin(pinName);
				}
			}
		}
		
		class modelPortSinkClass : Portal.Listener
		{
			private HotSpotValue __enclosingInstance;
			public modelPortSinkClass(HotSpotValue enclosingInstance)
			{
				this.__enclosingInstance = enclosingInstance;
			}
			
			/// <summary>
			/// A null wire is handled like a disconnect. Otherwise the model is completed from a
			/// template copy so defaults are present, the sentry is pointed at it, and the settings
			/// are read.
			/// </summary>
			public virtual void  connected(Pin pin)
			{
				DataSet set = (DataSet)(pin.wire());
				if (set == null)
				{
					__enclosingInstance.listentoPlaneChanges(false);
				}
				else
				{
					set.complete(Model.template()); 
					__enclosingInstance.model.setDataSet(set); 

					__enclosingInstance.getLabels();
					__enclosingInstance.getShowText();
					__enclosingInstance.getRequests(); 
					__enclosingInstance.getIndividualResults(); 
					// reconcileGroups must run before listentoPlaneChanges, because the hooking
					// reads pinNameToGroupName.
					__enclosingInstance.reconcileGroups(); 
					__enclosingInstance.listentoPlaneChanges(true);
				}
			}
			
			public virtual void  disconnected(Pin pin)
			{
				// Unhooking runs while the group maps still describe the old model, so that its
				// annotations can still be found and removed.
				__enclosingInstance.listentoPlaneChanges(false);
				__enclosingInstance.model.setDataSet(null);
				// This stores requests again, which becomes 0 once getModel returns null, and that
				// stops further calculations.
				__enclosingInstance.getRequests();
			}
		}
		
		class modelQualifierClass : DataDomainSentry.Qualifier
		{
			/// <summary>
			/// Accepts every candidate.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}
		}
		
		class dataPortSinkClass : Portal.Listener
		{
			private HotSpotValue __enclosingInstance;
			public dataPortSinkClass(HotSpotValue enclosingInstance)
			{
				this.__enclosingInstance = enclosingInstance;
			}
			
			/// <summary>
			/// Only pins named in the current model's groups are hooked when they connect.
			/// </summary>
			public virtual void connected(Pin pin)
			{
				if (__enclosingInstance.pinNameToGroupName.containsKey(pin.name()))
				{
					__enclosingInstance.addToSentry(pin.name());
				}
			}
			
			/// <summary>
			/// The software annotation is removed first and the sentries second. This is the same
			/// order that listentoPlaneChanges uses.
			/// </summary>
			public virtual void  disconnected(Pin pin)
			{
				__enclosingInstance.removeHotSpotValue(pin.name());
				__enclosingInstance.removeFromSentry(pin.name());
			}
		}
		
		class renderFinishOperationClass : lornevia.data.model.StateChangeListener
		{
			private HotSpotValue __enclosingInstance;
			public renderFinishOperationClass(HotSpotValue enclosingInstance)
			{
				this.__enclosingInstance = enclosingInstance;
			}
			
			/// <summary>
			/// The listener is attached only once the FINISH_OPERATION aspect changes on a waiting
			/// image and the attachment then succeeds. On success the image is moved into
			/// imagesForRenderFinish.
			/// </summary>
			public virtual void occurred(object sender, lornevia.data.model.StateChangeEvent e)
			{
				for (int index = 0; index < e.size(); index++)
				{
					if (e.get(index) is lornevia.data.model.AspectStateChange)
					{
						lornevia.data.model.AspectStateChange asc = (lornevia.data.model.AspectStateChange)e.get(index);
						if ((asc.tag() == FINISH_OPERATION))
						{
							DataSentry sentry = (DataSentry)sender;
							if (__enclosingInstance.sentryRender3DFinish.containsKey(sentry))
							{
								ImagePinPair pair = (ImagePinPair)__enclosingInstance.sentryRender3DFinish.get(sentry);
								if (pair != null) 
								{
									if (__enclosingInstance.listentoRenderFinish(pair.getImage(), true))
									{
										__enclosingInstance.imagesForRenderFinish.put(pair.getImage(), pair.getPinName());
									}
								}
							}
						}
					}
				}
			}
		}
		
		class finishOperationListenerClass : Renderer3D.FinishOperation.Listener
		{
			private HotSpotValue __enclosingInstance;
			public finishOperationListenerClass(HotSpotValue enclosingInstance)
			{
				this.__enclosingInstance = enclosingInstance;
			}
			
			/// <summary>
			/// Images not recorded in imagesForRenderFinish are ignored.
			/// </summary>
			public virtual void occurred(DataSet image, lornevia.data.model.Context context)
			{
				if (image != null)
					if (__enclosingInstance.imagesForRenderFinish.containsKey(image))
				{
					// calculate the hot spot value for the *pin* which corresponds to this fan
					string pinname = (string)__enclosingInstance.imagesForRenderFinish.get(image);
					__enclosingInstance.calculateHotSpotValueForPin(pinname);
				}
			}
		}
		
		class suvChangeSinkClass : SuvManager.Listener
		{
			private HotSpotValue __enclosingInstance;
			public suvChangeSinkClass(HotSpotValue enclosingInstance)
			{
				this.__enclosingInstance = enclosingInstance;
			}
			
			/// <summary>
			/// Every SUV change triggers a refresh of the PET hot spot values.
			/// </summary>
			public virtual void occurred(SuvChangeEvent e)
			{
				__enclosingInstance.updateCurrentHotSpotSUV();
			}
		}

		/// <summary>
		/// For each grouped data pin, the image is taken at the point of the first member of the
		/// pin's group. A recalculation is requested only when that image's modality is "PT" in any
		/// case.
		/// </summary>
		private void updateCurrentHotSpotSUV()
		{
			for (int index = 0; index < port(DATA).pins().size(); index++)
			{
				Pin pin = (Pin)(port(DATA).pins().get(index));
				string pinName = pin.name();
				if (pinNameToGroupName.containsKey(pinName))
				{
					// this pin is in a group
					string groupName = (string)pinNameToGroupName.get(pinName);
					
					List<GroupMember> membersForPin = null;
					if (!hsGroupMap.containsKey(groupName))
					{
						break;
					}
					
					// get the first member of that pin's group
					membersForPin =(List<GroupMember> )hsGroupMap.get(groupName);
					GroupMember member = membersForPin[0];
					DataView dataview = (DataView)pin.wire();
					if (dataview != null)
					{
						int[] point = member.getPoint();
						if (point.Length > 0)
						{
							DataNode dataNode = dataview.image(new DataPoint(point));
							if (string.Equals(MeasureUtils.getModality(dataNode), "PT", StringComparison.OrdinalIgnoreCase))
							{
								// only update PT studies' hotspot SUV values                               
								this.calculateHotSpotValueForPin(pinName);
							}
						}
					}
				}
			}
		}
	}
}
