/*
 * Keeps a live list of the images and frames from a connected DataSource that fall within a scope,
 * and pairs each one with a Couple that binds an optional presentation state and lazily derives
 * its presentation. The scope comes from the data set on the MODEL port, whose referenced SOP
 * sequence can name images, frames, presentation states or structured reports. If there is no such
 * sequence, every frame and every frameless image of the source is in scope. Port listeners and
 * model changes call reconfigure, which rebuilds the map through ReconfigureCoupler. Source events
 * go through SourceSink, which updates the scope incrementally through EventCoupler. The static
 * extract methods go the other way, building a scope data set from nodes.
 */
using System;
using System.Collections;
using lornevia;
using lornevia.xml.xpath;
using lornevia.core;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.data;
namespace lornevia.data
{
	public partial class DataScope : DataSource, lornevia.core.Actor, lornevia.core.Portal, lornevia.util.AtomicUpdateable, PresentationMap
	{
		public const System.String MODEL = "#ModelPort";
		public const System.String SOURCE = "#DataSourcePort";
		public const System.String CORRECTOR = "#CorrectorPort";
		public const System.String MATCHER = "#MatcherPort";
		/// <summary>
		/// Each port accepts a wire of the single class listed for it. The boolean argument is
		/// false only for the corrector port.
		/// </summary>
		public static readonly lornevia.core.Port.Definition[] CONFORMANCE = new lornevia.core.Port.Definition[]{
			new lornevia.core.Port.Definition(MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.model.DataSet))}),
			new lornevia.core.Port.Definition(SOURCE, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.DataSource))}),
			new lornevia.core.Port.Definition(CORRECTOR, false, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(Corrector))}),
			new lornevia.core.Port.Definition(MATCHER, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(Matcher))})};
		
		/// <summary>
		/// Image-to-state list bindings.
		/// </summary>
		private java.util.Map image2state_ = new java.util.HashMap();
		/// <summary>
		/// Holds the previous image-to-Couple map only while reconfigure runs, so that
		/// ReconfigureCoupler can reuse existing Couples and their derived presentations. It is
		/// null at other times.
		/// </summary>
		private java.util.Map oldImage2state_ = new java.util.HashMap();
		/// <summary>
		/// Images determined to be within scope.
		/// </summary>
		private java.util.List scopedImages_ = new java.util.ArrayList();
		private lornevia.core.PortalImpl portal_;
		private lornevia.data.DataSource source_;
		/// <summary>
		/// Loop guard for the frame loops in scopeImage. applyScope sets it true. EventCoupler
		/// clears it once every pending addition has been handled. SourceSink clears it before its
		/// fallback loop, so that EventCoupler leaves additions_ unchanged while that set is being
		/// iterated.
		/// </summary>
		private bool proceed_;
		/// <summary>
		/// Additions being considered.
		/// </summary>
		private java.util.Set additions_;
		/// <summary>
		/// XPath to determine if DICOM image is in scope.
		/// </summary>
		private lornevia.xml.xpath.XPathExpression filter_ = null;
		/// <summary>
		/// Strategy that scopeImage and the fallback loops send each image/state pair to.
		/// applyScope switches it between the two couplers below.
		/// </summary>
		private Coupler coupler_;
		private Coupler eventCoupler_;
		private Coupler reconfigureCoupler_;
		/// <summary>
		/// Supervises the source DataModel.
		/// </summary>
		private lornevia.data.DataSource.ChangeListener sourceSink_;
		/// <summary>
		/// Registered on modelSentry. Every model change it receives ends in reconfigure.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener modelSink_;
		private static readonly lornevia.util.Logger logger_ = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(DataScope)));
		private static readonly lornevia.xml.xpath.XPathExpression matchAll = new MatchAllExpression();
		
		private lornevia.core.Portal.Listener modelPortSink_;
		/// <summary>
		/// Monitors the model so it can be reloaded when it has changed.
		/// </summary>
		private readonly lornevia.data.model.DataSentry modelSentry;
		private lornevia.core.Portal.Listener sourcePortSink_;
		private Matcher matcher_;
		private lornevia.core.Portal.Listener matcherPortSink_;
		private Corrector corrector_;
		private lornevia.core.Portal.Listener correctorPortSink_;
		/// <summary>
		/// Looked up once when the class is initialized. The is* helpers test with isDerivedFrom,
		/// so subtypes of these definitions also count.
		/// </summary>
		private static readonly lornevia.data.model.DataSetDefinition ImageDefinition = ContextBroker.infospace().getDataSetDefinition(Dicom.Image);
		private static readonly lornevia.data.model.DataSetDefinition FrameDefinition = ContextBroker.infospace().getDataSetDefinition(Dicom.Frame);
		private static readonly lornevia.data.model.DataSetDefinition StateDefinition = ContextBroker.infospace().getDataSetDefinition(Dicom.PresentationState);
		private static readonly lornevia.data.model.DataSetDefinition ReportDefinition = ContextBroker.infospace().getDataSetDefinition(Dicom.SRDocument);
		
		public DataScope()
		{
			reconfigureCoupler_ = new ReconfigureCoupler(this); // Used when data source or model change.
			coupler_ = reconfigureCoupler_; // Value can be switched on-the-fly during update processing.
			portal_ = new lornevia.core.PortalImpl(this, CONFORMANCE);
			eventCoupler_ = new EventCoupler(this); // Used when scoping ending up in additions processing.
			sourceSink_ = new SourceSink(this);
			modelSink_ = new ModelSink(this);
			modelPortSink_ = new ModelPortSink(this);
			// The qualifier accepts every candidate, so the sentry watches the whole model data
			// set.
			modelSentry = new lornevia.data.model.DataDomainSentry(new AnyDomainQualifier(this));
			sourcePortSink_ = new SourcePortSink(this);
			matcherPortSink_ = new MatcherPortSink(this);
			correctorPortSink_ = new CorrectorPortSink(this);
			// Listeners are attached only after every sink exists, because a connect on any port
			// calls straight into them.
			portal_.port(MODEL).addListener(modelPortSink_);
			modelSentry.addListener(modelSink_);
			portal_.port(SOURCE).addListener(sourcePortSink_);
			portal_.port(CORRECTOR).addListener(correctorPortSink_);
			portal_.port(MATCHER).addListener(matcherPortSink_);
		}
		
		/// <summary>
		/// Connecting the source fires SourcePortSink.connected, which subscribes to source changes
		/// and runs reconfigure.
		/// </summary>
		public DataScope(lornevia.data.DataSource source):this()
		{
			if (source != null)
			{
				port(SOURCE).connect(source);
			}
		}
		
		public override lornevia.data.model.Infospace infospace()
		{
			// Both delegating lookups return null while no source is connected.
			return (source_ == null) ? null : source_.infospace();
		}
		
		public override lornevia.data.model.DataNode sopInstance(SopReference sopref)
		{
			return (source_ == null) ? null : source_.sopInstance(sopref);
		}
		
		/// <summary>
		/// Get the list of images that are "in scope".
		/// </summary>
		/// <returns>in-scope DICOM images</returns>
		public override java.util.Collection content()
		{
			// A read-only view over the live list, so callers see later scope changes but cannot
			// modify the list themselves.
			return java.util.Collections.unmodifiableList(scopedImages_);
		}
		
		/// <summary>
		/// Throws for any image outside the current map. Otherwise the Couple derives the
		/// presentation on first request and caches it.
		/// </summary>
		public virtual lornevia.data.model.DataNode presentation(lornevia.data.model.DataNode image)
		{
			if (!image2state_.containsKey(image))
			{
				throw new java.lang.IllegalArgumentException();
			}
			return getCouple(image).presentation();
		}
		
		/// <summary>
		/// Parses the reference, resolves it through the source, and returns the node only if it is
		/// a key of the current map. An invalid string, an unknown instance or an out-of-scope
		/// image all give null.
		/// </summary>
		public virtual lornevia.data.model.DataNode image(System.String sopReference)
		{
			if (source_ == null || sopReference == null)
			{
				return null;
			}
			SopReference sopref = new SopReference(sopReference);
			if (!sopref.isValid())
			{
				return null;
			}
			lornevia.data.model.DataNode image = source_.sopInstance(sopref.sopInstance, sopref.frame);
			if (image == null)
			{
				return null;
			}
			// image2state keys are DICOM images.
			if (!image2state_.containsKey(image))
			{
				return null;
			}
			return image;
		}

		/// <summary>
		/// Returns the existing Couple, or creates one and stores it in the map. The new entry is
		/// not added to scopedImages_; callers that need that add it themselves.
		/// </summary>
		private Couple getCouple(lornevia.data.model.DataNode image)
		{
			if (image == null)
			{
				return null;
			}
			Couple couple = (Couple)image2state_.get(image);
			if (couple == null)
			{
				couple = new Couple(this, image);
				image2state_.put(image, couple);
			}
			return couple;
		}
		
		/// <summary>
		/// Resolves one SOP reference into the images or frames it covers, and couples each with a
		/// state. A presentation state referenced inside sopref replaces the state argument. With a
		/// frame list such as [2,5] on a multi-frame image, frames 2 and 5 are coupled. Without a
		/// frame list, a frameless image is coupled itself, and a multi-frame image has each frame
		/// child coupled.
		/// </summary>
		private void scopeImage(lornevia.data.model.DataSet sopref, lornevia.data.model.DataNode state)
		{
			if (sopref == null)
			{
				return ;
			}
			System.String uid = sopref.getStringAt(Model.SOPInstanceReference.referencedSopInstanceUid, 0, null);
			lornevia.data.model.IntAttribute frameListRef = (lornevia.data.model.IntAttribute)sopref.get(Model.SOPInstanceReference.referencedFrameNumber);
			// Determine frame references.
			if (frameListRef != null)
			{
				// Only the first listed frame number is used to decide whether the reference
				// really addresses frames.
				lornevia.data.model.DataNode image = source_.sopInstance(uid, frameListRef.get(0));
				if (!isFrame(image))
				{
					if (!sopref.contains(sopref, 0x40075003))
					{
						lornevia.util.Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(this)).warn("Ignoring use of dicom:referencedFrameNumber [" + sopref.navigator() + "] in frameless image.");
						// Silently remove the bogus reference to prevent future warnings.
						sopref.setAspect(sopref, 0x40075003, null);
					}
					// Dropping the frame list sends this reference down the whole-image branch
					// below.
					frameListRef = null;
				}
			}
			// Determine PresentationState
			lornevia.data.model.DataSet psref = sopref.getDataSetAt(Model.referencedSopSequence, 0, null);
			if (psref != null)
			{
				// Frame number 0 is passed for whole instances, as in the image lookup further
				// down.
				state = source_.sopInstance(psref.getStringAt(Model.SOPInstanceReference.referencedSopInstanceUid, 0, null), 0);
			}
			if (frameListRef != null)
			{
				// Ends early once proceed_ turns false, which EventCoupler does after the last
				// pending addition.
				for (int j = 0; proceed_ && j < frameListRef.size(); j++)
				{
					lornevia.data.model.DataNode frame = source_.sopInstance(uid, frameListRef.get(j));
					if (isFrame(frame))
					{
						coupler_.couple(frame, state);
					}
				}
			}
			else
			{
				lornevia.data.model.DataNode image = source_.sopInstance(uid, 0);
				if (isImage(image))
				{
					// Prefer frames as the source content.
					if (image.children().isEmpty())
					{
						coupler_.couple(image, state);
					}
					else
					{
						java.util.Iterator it = image.children().iterator();
						while (proceed_ && it.hasNext())
						{
							lornevia.data.model.DataNode frame = (lornevia.data.model.DataNode)it.next();
							if (isFrame(frame))
							{
								coupler_.couple(frame, state);
							}
						}
					}
				}
			}
			return ;
		}
		
		/// <summary>
		/// Returns true for any presentation state, even one with no references, so applyScope does
		/// not log it as unsupported. Tag 0x00081115 holds items that each carry a nested sequence
		/// under 0x00081140. Every nested entry is scoped with this presentation state as its
		/// state.
		/// </summary>
		private bool scopePR(lornevia.data.model.DataNode pr)
		{
			if (pr == null || !isPR(pr))
			{
				return false;
			}
			lornevia.data.model.SequenceAttribute refsops = (lornevia.data.model.SequenceAttribute)pr.get(0x00081115);
			for (int i = 0; refsops != null && i < refsops.size(); i++)
			{
				lornevia.data.model.DataSet refser = refsops.get(i);
				if (refser == null)
				{
					continue;
				}
				lornevia.data.model.SequenceAttribute refsop = (lornevia.data.model.SequenceAttribute)refser.get(0x00081140);
				for (int j = 0; refsop != null && j < refsop.size(); j++)
				{
					scopeImage(refsop.get(j), pr);
				}
			}
			return true;
		}
		
		/// <summary>
		/// Returns false for null or non-report nodes so that applyScope falls through to its
		/// warning.
		/// </summary>
		private bool scopeSR(lornevia.data.model.DataNode sr)
		{
			if (sr == null || !isSR(sr))
			{
				return false;
			}
			scopeContainer(sr);
			return true;
		}
		
		/// <summary>
		/// Walks content items depth-first. Nested containers recurse, and image items are scoped
		/// with no state. A container without a content sequence yields a null iterator, which ends
		/// the loop at once.
		/// </summary>
		private void scopeContainer(lornevia.data.model.DataSet container)
		{
			java.util.Iterator items = getContent(container);
			while (items != null && items.hasNext())
			{
				lornevia.data.model.DataSet item = (lornevia.data.model.DataSet)items.next();
				System.String valueType = getValueType(item);
				if ("CONTAINER".Equals(valueType))
				{
					scopeContainer(item);
				}
				else if ("IMAGE".Equals(valueType))
				{
					// Scope image referenced in report.
					lornevia.data.model.DataSet sop = item.getDataSetAt(Model.referencedSopSequence, 0, null);
					scopeImage(sop, null);
				}
			}
		}
		
		/// <summary>
		/// Returns false when there is no model or the model has no referenced SOP sequence, and
		/// callers then scope the whole source themselves. Otherwise it returns true even if every
		/// entry was skipped. The frame number read here only serves to look up and classify the
		/// instance; scopeImage reads the frame list again.
		/// </summary>
		private bool applyScope(Coupler coupler)
		{
			this.coupler_ = coupler;
			proceed_ = true;
			lornevia.data.model.SequenceAttribute scope = (getModel() == null)?null:(lornevia.data.model.SequenceAttribute)getModel().get(Model.referencedSopSequence);
			if (scope != null)
			{
				for (int i = 0; i < scope.size(); i++)
				{
					lornevia.data.model.DataSet sopref = scope.get(i);
					System.String uid = sopref.getStringAt(Model.SOPInstanceReference.referencedSopInstanceUid, 0, null);
					if (uid == null)
					{
						// Falls back to the string under tag 0x00041511 when the usual referenced
						// instance UID is absent.
						uid = sopref.getStringAt(0x00041511, 0, null);
						if (uid == null)
						{
							logger_.warn(" Referenced Sop Instance Uid is missing.");
							continue; // No instance or frame identified.
						}
					}
					int frame = sopref.getIntAt(Model.SOPInstanceReference.referencedFrameNumber, 0, 0);
					lornevia.data.model.DataNode instance = source_.sopInstance(uid, frame);
					if (instance == null)
					{
						logger_.warn(uid + " SOP instances can't be loaded.");
						continue;
					}
					if (isImage(instance) || isFrame(instance))
					{
						scopeImage(sopref, null);
					}
					else if (scopePR(instance))
					{
						// SOP Instance is a PresentationState.
					}
					else if (scopeSR(instance))
					{
						// SOP Instance is a StructureReport.
					}
					else
					{
						logger_.warn(instance.name() + " scoping is not supported.");
					}
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Precondition: content item is a container.
		/// </summary>
		private java.util.Iterator getContent(lornevia.data.model.DataSet container)
		{
			lornevia.data.model.SequenceAttribute sequence = (lornevia.data.model.SequenceAttribute)container.get(0x0040A730);
			return (sequence == null) ? null : sequence.iterator();
		}
		
		private System.String getValueType(lornevia.data.model.DataSet item)
		{
			return item.getStringAt(0x0040A040, 0, null);
		}
		/// <summary>
		/// UPDATE SCOPE of interest with existing data structures based on current model.
		/// </summary>
		public virtual void reconfigure()
		{
			lornevia.core.Port sourcePort = port(SOURCE);
			source_ = (sourcePort.count() <= 0) ? null : (lornevia.data.DataSource)sourcePort.pin(0).wire();
			beginUpdate();
			try
			{
				// Cleared in both branches, because ReconfigureCoupler appends to this list as it
				// meets each image.
				scopedImages_.clear();
				if (source_ == null)
				{
					// No source.
					image2state_.clear();
					recordChange(lornevia.data.model.StateTransition.Reset, null);
				}
				else
				{
					this.oldImage2state_ =  this.image2state_;
					image2state_ = new java.util.HashMap();
					if (!applyScope(this.reconfigureCoupler_))
					{
						// If no such pairing exists then we will determine the scope ourselves.
						java.util.Iterator contained = source_.content().iterator();
						while (contained.hasNext())
						{
							lornevia.data.model.DataNode instance = (lornevia.data.model.DataNode)contained.next();
							if (isFrame(instance))
							{
								coupler_.couple(instance, null);
							}
							else if (isImage(instance))
							{
								if (instance.children().isEmpty())
								{
									coupler_.couple(instance, null);
								}
							}
						}
					}
					recordChanges(image2state_, oldImage2state_);
					// Released so that Couples of images that left the scope are no longer
					// referenced.
					oldImage2state_ =  null;
				}
			}
			finally
			{
                // In finally, so the update bracket is closed even if scoping throws.
                endUpdate();
            }
        }
        
        /// <summary>
        /// The port methods delegate to portal_, which was built from CONFORMANCE.
        /// </summary>
        public virtual java.util.Iterator ports()
        {
            return portal_.ports();
        }
        
        public virtual lornevia.core.Port port(System.String name)
        {
            return portal_.port(name);
        }
        
        public virtual void addPort(lornevia.core.Port.Definition defn)
        {
            portal_.addPort(defn);
        }
        
        public virtual bool containsPort(System.String role)
        {
            return portal_.containsPort(role);
        }
        
        public virtual void clear()
        {
            portal_.clear();
        }
        
        public virtual void addListener(lornevia.core.Portal.Listener listener)
        {
            portal_.addListener(listener);
        }
        
        public virtual void removeListener(lornevia.core.Portal.Listener listener)
        {
            portal_.removeListener(listener);
        }
		/// <summary>
		/// The model is whatever data set the sentry currently watches, and ModelPortSink sets it
		/// on connect and disconnect.
		/// </summary>
		public virtual lornevia.data.model.DataSet getModel()
		{
			return modelSentry.getDataSet();
		}
		
		/// <summary>
		/// Does nothing when the same model is set again. Disconnecting and connecting each run
		/// reconfigure through ModelPortSink, and the update bracket groups the resulting changes.
		/// </summary>
		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			lornevia.data.model.DataSet mapped_ = getModel();
			if (mapped_ == model)
			{
				return ;
			}
			beginUpdate();
			try
			{
				if (mapped_ != null)
				{
					port(MODEL).disconnect(mapped_);
				}
				if (model != null)
				{
					port(MODEL).connect(model);
				}
			}
			finally
			{
                endUpdate();
            }
        }
		
		// True if node is a DICOM image.
		private static bool isImage(lornevia.data.model.DataNode node)
		{
			return isTypeOf(node, ImageDefinition);
		}
		
		// True if node is a DICOM frame.
		private static bool isFrame(lornevia.data.model.DataNode node)
		{
			return isTypeOf(node, FrameDefinition);
		}
		
		private static bool isPR(lornevia.data.model.DataNode node)
		{
			return isTypeOf(node, StateDefinition);
		}
		
		private static bool isSR(lornevia.data.model.DataNode node)
		{
			return isTypeOf(node, ReportDefinition);
		}
		
		/// <summary>
		/// A null node counts as no type, so every is* helper returns false for null.
		/// </summary>
		private static bool isTypeOf(lornevia.data.model.DataNode node, lornevia.data.model.DataSetDefinition definition)
		{
			return (node != null && node.definition().isDerivedFrom(definition))?true:false;
		}
		
		/// <summary>
		/// Builds a SOP instance reference for node. When node has tag 0x00080018 it is copied as
		/// the referenced instance UID, with 0x00080016 copied as the class UID if present.
		/// Otherwise the attribute under 0x00041500 and the string under 0x00041511 are copied.
		/// Each entry in frames is appended in order as a referenced frame number; null frames adds
		/// none.
		/// </summary>
		private static lornevia.data.model.DataSet sopReference(lornevia.data.model.DataNode node, int[] frames)
		{
			lornevia.data.model.DataSet sop = node.infospace().createDataSet(Dicom.SOPInstanceReference);
			if (node.contains(0x00080018))
			{
				sop.setAt(Model.SOPInstanceReference.referencedSopInstanceUid, 0, node.getStringAt(0x00080018, 0));
				if (node.contains(0x00080016))
				{
					sop.setAt(Model.SOPInstanceReference.referencedSopClassUid, 0, node.getStringAt(0x00080016, 0));
				}
			}
			else
			{
				if (node.contains(0x00041500))
				{
					sop.set(node.get(0x00041500));
				}
				if (node.contains(0x00041511))
				{
					sop.setAt(0x00041511, 0, node.getStringAt(0x00041511, 0));
				}
			}
			for (int i = 0; frames != null && i < frames.Length; i++)
				sop.add(Model.SOPInstanceReference.referencedFrameNumber, frames[i]);
			return sop;
		}
		
		public static lornevia.data.model.DataSet extract(java.util.List refs)
		{
			return extract(null, refs);
		}
		
		public static lornevia.data.model.DataSet extract(lornevia.data.model.DataNode node)
		{
			return extract(null, node);
		}
		
		/// <summary>
		/// A null list returns scope unchanged, which may itself be null. Otherwise the scope built
		/// from the first node is threaded through the rest.
		/// </summary>
		public static lornevia.data.model.DataSet extract(lornevia.data.model.DataSet scope, java.util.List refs)
		{
			if (refs == null)
			{
				return scope;
			}
			java.util.Iterator it = refs.iterator();
			while (it.hasNext())
			{
				scope = extract(scope, (lornevia.data.model.DataNode)it.next());
			}
			return scope;
		}
		
		/// <summary>
		/// A frame is written as its parent image's reference carrying that frame's number from tag
		/// 0x2001107C. An image carries the numbers of all its children, and other nodes get a
		/// plain reference. Example: extracting frame 3 of image A and then image B with frames 1
		/// and 2 adds two items, A with [3] and B with [1,2]. Two frames of one image become two
		/// separate items.
		/// </summary>
		public static lornevia.data.model.DataSet extract(lornevia.data.model.DataSet scope, lornevia.data.model.DataNode node)
		{
			if (node == null)
			{
				return scope;
			}
			if (scope == null)
			{
				// A scope data set is created only when none was passed in, from the first
				// non-null node's infospace.
				scope = node.infospace().createDataSet(Dicom.DataScope);
			}
			if (isFrame(node))
			{
				int[] frame = new int[]{ node.getIntAt(0x2001107C, 0)};
				node = node.getParent();
				scope.add(Model.referencedSopSequence, sopReference(node, frame));
			}
			else if (isImage(node))
			{
				int[] frames = null;
				int count = node.children().size();
				if (count > 0)
				{
					frames = new int[count];
					for (int ix = 0; ix < count; ix++)
					{
						lornevia.data.model.DataNode frame = (lornevia.data.model.DataNode)node.children().get(ix);
						frames[ix] = frame.getIntAt(0x2001107C, 0);
					}
				}
				scope.add(Model.referencedSopSequence, sopReference(node, frames));
			}
			else
			{
				scope.add(Model.referencedSopSequence, sopReference(node, null));
			}
			return scope;
		}
		
		/// <summary>
		/// Binds one image to at most one presentation state. source_ always holds exactly one
		/// element; slot 0 is the state and starts as null. derived_ is computed on first request
		/// and is afterwards refreshed in place.
		/// </summary>
		private class Couple
		{
			private java.util.ArrayList source_;
			private lornevia.data.model.DataNode image_;
			private lornevia.data.model.DataNode derived_;
			private DataScope this_;
			
			public Couple(DataScope born, lornevia.data.model.DataNode image) 
			{
				this_ = born;
				source_ = new java.util.ArrayList(1);
				this.image_ = image;
				source_.add(null);
			}
			
			public virtual lornevia.data.model.DataNode presentation()
			{
				if (derived_ == null)
				{
					// A newly derived presentation goes through the corrector, if one is
					// connected, before it is cached.
					derived_ = lornevia.data.dicom.SoftcopyPresentation.derive(image_, source_);
					if (this_.corrector_ != null)
					{
						this_.corrector_.correct(image_, derived_);
					}
				}
				return derived_;
			}
			
			/// <summary>
			/// Does nothing until a presentation has been derived. Presentations derived later are
			/// corrected inside presentation().
			/// </summary>
			public virtual void correct()
			{
				if (this_.corrector_ == null || derived_ == null)
				{
					return ;
				}
				this_.corrector_.correct(image_, derived_);
				return ;
			}
			
			/// <summary>
			/// Re-derives from the state together with the current derived presentation. It then
			/// replaces derived_'s attributes in place, so holders of derived_ keep the same node,
			/// and finally reapplies the corrector inside the same update bracket.
			/// </summary>
			public virtual void update()
			{
				if (derived_ == null)
				{
					return ;
				}
				java.util.List all = new java.util.ArrayList(2);
				all.addAll(source_);
				all.add(derived_);
				lornevia.data.model.DataNode newly = lornevia.data.dicom.SoftcopyPresentation.derive(image_, all);
                derived_.beginUpdate();
                derived_.clear();
				java.util.Iterator e = newly.iterator();
				while (e.hasNext())
				{
                    derived_.set((lornevia.data.model.DataAttribute)e.next());
				}
				correct();
                derived_.endUpdate();
			}
			
			/// <summary>
			/// Setting the state already held is a no-op. A changed state refreshes an
			/// already-derived presentation at once.
			/// </summary>
			public virtual void set(lornevia.data.model.DataNode state)
			{
				if (boundTo(state))
				{
					return ;
				}
				source_.set(0, state);
				if (derived_ != null)
				{
					update();
				}
				return ;
			}
			
			/// <summary>
			/// Compares by reference, so boundTo(null) means that no state has been bound.
			/// </summary>
			public virtual bool boundTo(lornevia.data.model.DataNode state)
			{
				return (source_.get(0) == (object)state) ? true : false;
			}
		}
		
		/// <summary>
		/// Attribute tags that the scope model data set is read through.
		/// </summary>
		public class Model
		{
			public const int referencedSopSequence = 0x00081199;
			public const int filter = 0x200750A6;
			
			public Model()
			{
			}
			
			public class SOPInstanceReference
			{
				public static readonly System.String Name = Dicom.SOPInstanceReference;
				public const int referencedSopInstanceUid = 0x00081155;
				public const int referencedSopClassUid = 0x00081150;
				public const int referencedFrameNumber = 0x00081160;
				
				public SOPInstanceReference()
				{
				}
			}
		}

		/// <summary>
		/// Ignores setContext and returns null for both its context and its expression.
		/// </summary>
		internal class MatchAllExpression : lornevia.xml.xpath.XPathExpression
		{
			public virtual void setContext(lornevia.xml.xpath.XPathContext nsman)
			{
				return ;
			}
			
			public virtual lornevia.xml.xpath.XPathContext getContext()
			{
				return null;
			}
			
			public virtual System.String expression()
			{
				return null;
			}
			
			public MatchAllExpression()
			{
			}
		}
		
		/// <summary>
		/// Used during reconfigure. Images rejected by isMatch are skipped. On the first visit in a
		/// pass, an image joins scopedImages_ and gets its Couple from the old map, or a new one,
		/// bound to this state. A later visit binds a state only if none is bound yet. Example: a
		/// frameless image referenced directly (null state) and then by a presentation state ends
		/// up with that state. In the reverse order it keeps the presentation state.
		/// </summary>
		internal class ReconfigureCoupler : Coupler
		{
			private DataScope this_;
			
			public virtual void couple(lornevia.data.model.DataNode image, lornevia.data.model.DataNode state)
			{
				if (!this_.isMatch(image))
				{
					return ;
				}
				Couple found = (Couple)this_.image2state_.get(image);
				if (found == null)
				{
					this_.scopedImages_.add(image);
					found = (Couple)this_.oldImage2state_.get(image);
					if (found == null)
					{
						found = new Couple(this_, image);
					}
					this_.image2state_.put(image, found);
					found.set(state);
				}
				else if (found.boundTo(null))
				{
					found.set(state);
				}
				return ;
			}
			
			public ReconfigureCoupler(DataScope born)
			{
				this_ = born;
			}
		}
		
		/// <summary>
		/// Used while source additions are applied. Only images in additions_ are handled. While
		/// proceed_ is true, each handled image leaves additions_, and proceed_ turns false when
		/// the set empties. Images already mapped or rejected by isMatch are left as they are.
		/// Others join the scope, get any non-null state, and are recorded as Added.
		/// </summary>
		internal class EventCoupler : Coupler
		{
			private DataScope this_;
			
			public virtual void couple(lornevia.data.model.DataNode image, lornevia.data.model.DataNode state)
			{
				if (this_.additions_ != null && this_.additions_.contains(image))
				{
					if (this_.proceed_)
					{
						this_.additions_.remove(image);
						this_.proceed_ = (this_.additions_.size() > 0) ? true : false;
					}
					if (this_.image2state_.containsKey(image))
					{
					}
					else if (!this_.isMatch(image))
					{
					}
					else
					{
						this_.scopedImages_.add(image);
						Couple couple = this_.getCouple(image);
						if (state != null)
						{
							couple.set(state);
						}
						this_.recordChange(lornevia.data.model.StateTransition.Added, image);
					}
				}
				return ;
			}
			
			public EventCoupler(DataScope born)
			{
				this_ = born;
			}
		}
		
		/// <summary>
		/// Applies one batch of source changes in order inside an update bracket. Additions are
		/// only collected during the loop and are scoped afterwards. A Reset drops pending
		/// additions and recorded changes, rebuilds everything and ignores the rest of the batch.
		/// The finally block clears additions_, so they never carry over to the next batch.
		/// </summary>
		internal class SourceSink : lornevia.data.DataSource.ChangeListener
		{
			private DataScope this_;
			
			public virtual void occurred(lornevia.data.DataSource sender, lornevia.data.DataSource.ChangeEvent e)
			{
				// Modified tracking runs only when refinement is disabled. Otherwise modifications
				// are ignored here.
				java.util.HashSet modified = !lornevia.data.dicom.SoftcopyPresentation.refineEnabled() ? new java.util.HashSet() : null;
				this_.beginUpdate();
				try
				{
					for (int i = 0; i < e.size(); i++)
					{
						lornevia.data.DataSource.Change change = e.get(i);
						lornevia.data.model.StateTransition transition = change.transition();
						if (transition == lornevia.data.model.StateTransition.Added)
						{
							if (this_.additions_ == null)
							{
								this_.additions_ = new java.util.HashSet();
							}
							this_.additions_.add(change.node());
						}
						else if (transition == lornevia.data.model.StateTransition.Removed)
						{
							// Only nodes that were mapped are dropped from the scope list and
							// recorded as Removed. A pending addition is cancelled in either case.
							if (this_.image2state_.remove(change.node()) != null)
							{
								this_.scopedImages_.remove(change.node());
								this_.recordChange(lornevia.data.model.StateTransition.Removed, change.node());
							}
							if (this_.additions_ != null)
							{
								this_.additions_.remove(change.node());
							}
						}
						else if (transition == lornevia.data.model.StateTransition.Modified)
						{
							if (modified != null)
							{
								Couple found = (Couple)this_.image2state_.get(change.node());
								// The set makes each Couple record its Modified change and
								// re-derive only once per batch, however many changes name it.
								if (found != null && !modified.contains(found))
								{
									modified.add(found);
									this_.recordChange(lornevia.data.model.StateTransition.Modified, change.node());
								}
							}
						}
						else if (transition == lornevia.data.model.StateTransition.Reset)
						{
							this_.additions_ = null;
							this_.clearChanges();
							this_.reconfigure();
							break;
						}
					}
					if (modified != null)
					{
						java.util.Iterator iter = modified.iterator();
						while (iter.hasNext())
						{
							Couple couple = (Couple)iter.next();
							couple.update();
						}
					}
					// The model's scope is tried first with EventCoupler. Without a model scope,
					// each added frame or frameless image is offered directly.
					if (this_.additions_ != null && !this_.applyScope(this_.eventCoupler_))
					{
						// Failed to find an appropriate scoper to take care of these additions.
						// DO THE SCOPING OURSELF!
						this_.proceed_ = false;
						java.util.Iterator iter = this_.additions_.iterator();
						while (iter.hasNext())
						{
							lornevia.data.model.DataNode instance = (lornevia.data.model.DataNode)iter.next();
							if (isFrame(instance) || (isImage(instance) && instance.children().isEmpty()))
							{
								this_.coupler_.couple(instance, null);
							}
						}
					}
				}
				finally
				{
					this_.additions_ = null;
					this_.endUpdate();
				}
				return ;
			}
			
			public SourceSink(DataScope born)
			{
				this_ = born;
			}
		}
		
		internal class ModelSink : lornevia.data.model.StateChangeListener
		{
			private DataScope this_;
			
			/// <summary>
			/// A null event stands for a whole-model change. filter_ is also cleared when the
			/// attribute under Model.filter changes. Every call ends in reconfigure.
			/// </summary>
			public virtual void occurred(System.Object sender, lornevia.data.model.StateChangeEvent e)
			{
				if (e == null)
				{
					// Model change.
					this_.filter_ = null;
				}
				else
				{
					for (int ix = 0; ix < e.size(); ix++)
					{
						if (e.get(ix) is lornevia.data.model.AttributeStateChange)
						{
							lornevia.data.model.AttributeStateChange asc = (lornevia.data.model.AttributeStateChange)e.get(ix);
							if (asc == null)
							{
								continue;
							}
							if (asc.tag() == Model.filter)
							{
								this_.filter_ = null;
							}
						}
					}
				}
				this_.reconfigure();
				return ;
			}
			
			public ModelSink(DataScope born)
			{
				this_ = born;
			}
		}
		
		internal class ModelPortSink : lornevia.core.Portal.Listener
		{
			private DataScope this_;
			
			/// <summary>
			/// The sentry is pointed at the new model before the sink is called with a null event,
			/// so reconfigure reads the new model. A null wire is ignored.
			/// </summary>
			public virtual void connected(lornevia.core.Pin pin)
			{
				lornevia.data.model.DataSet model = (lornevia.data.model.DataSet)pin.wire();
				if (model == null)
				{
					return ;
				}
				this_.modelSentry.setDataSet(model);
				this_.modelSink_.occurred(this_.modelSentry, null);
				return ;
			}
			
			public virtual void disconnected(lornevia.core.Pin pin)
			{
				this_.modelSentry.setDataSet(null);
				this_.modelSink_.occurred(this_.modelSentry, null);
				return ;
			}
			
			public ModelPortSink(DataScope born)
			{
				this_ = born;
			}
		}
		
		internal class AnyDomainQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			private DataScope this_;
			
			public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				// The DataScope model does not distinguish different data domains.
				return true;
			}
			
			public AnyDomainQualifier(DataScope born)
			{
				this_ = born;
			}
		}
		
		internal class SourcePortSink : lornevia.core.Portal.Listener
		{
			private DataScope this_;
			
			/// <summary>
			/// Subscribes to the new source's changes before the first rebuild. A null wire only
			/// clears source_.
			/// </summary>
			public virtual void connected(lornevia.core.Pin connection)
			{
				this_.source_ = (lornevia.data.DataSource)connection.wire();
				if (this_.source_ != null)
				{
					this_.source_.addListener(this_.sourceSink_);
					this_.reconfigure();
				}
				return ;
			}
			
			public virtual void disconnected(lornevia.core.Pin connection)
			{
				// Unsubscribes from the source and rebuilds; nothing happens when no source is
				// held.
				if (this_.source_ != null)
				{
					this_.source_.removeListener(this_.sourceSink_);
					this_.source_ = null;
					this_.reconfigure();
				}
				return ;
			}
			
			public SourcePortSink(DataScope born)
			{
				this_ = born;
			}
		}
		
		internal class MatcherPortSink : lornevia.core.Portal.Listener
		{
			private DataScope this_;
			
			/// <summary>
			/// Each connect or disconnect rebuilds the scope with the new matcher_ value.
			/// </summary>
			public virtual void connected(lornevia.core.Pin connection)
			{
				this_.matcher_ = (Matcher)connection.wire();
				this_.reconfigure();
				return ;
			}
			
			public virtual void disconnected(lornevia.core.Pin connection)
			{
				this_.matcher_ = null;
				this_.reconfigure();
				return ;
			}
			
			public MatcherPortSink(DataScope born)
			{
				this_ = born;
			}
		}
		
		internal class CorrectorPortSink : lornevia.core.Portal.Listener
		{
			private DataScope this_;
			
			/// <summary>
			/// Applies the new corrector to every presentation derived so far. Couples that have
			/// not derived one yet are corrected when they do.
			/// </summary>
			public virtual void connected(lornevia.core.Pin connection)
			{
				this_.corrector_ = (Corrector)connection.wire();
				if (this_.corrector_ == null)
				{
					return ;
				}
				java.util.Iterator i = this_.image2state_.values().iterator();
				while (i.hasNext())
				{
					Couple couple = (Couple)i.next();
					couple.correct();
				}
				return ;
			}
			
			public virtual void disconnected(lornevia.core.Pin connection)
			{
				// Dropping the corrector does not undo corrections that were already applied.
				this_.corrector_ = null;
				return ;
			}
			
			public CorrectorPortSink(DataScope born)
			{
				this_ = born;
			}
		}

		public interface Corrector
		{
			void correct(lornevia.data.model.DataNode image, lornevia.data.model.DataNode presentation);
		}
		
		private interface Coupler
		{
			void couple(lornevia.data.model.DataNode image, lornevia.data.model.DataNode state);
		}
		
		public interface Matcher
		{
			bool isMatch(lornevia.data.model.DataNode node);
		}
	}
}
