/*
 * Turns the images arriving on any number of input data sources into thumbnails, sorts the
 * thumbnails into groups, and binds thumbnails to output data sources that are described in a
 * model dataset. InputPortListener attaches the shared InputListener to each source. Input changes
 * either schedule a full rebuild through ReconcileAbsorber and the postmaster, or add single
 * images through addNewData. Each thumbnail's viewlet is wired to the thumbnail port as pin "tN",
 * and a thumbnail model entry records its pin, input pins, group and position. Output models point
 * at thumbnail pins; ModelListenerImp reacts to edits of them and refills the output viewlets. The
 * thumbnails, thumbnailGroups, image2inputPin and image2state collections are shared by all of
 * these paths.
 */
using System;
using java.lang;
using java.util;
using com.ms.vjsharp.lang;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.data.comparators;
using lornevia.application.data.utilities;
using lornevia.application.ui.thumbnailbar.events;
using lornevia.core;
using lornevia.toolkit;
using lornevia.util;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;

namespace lornevia.application.ui.thumbnailbar
{
    public partial class ThumbnailBarCore : PortalImpl, ThumbnailBar
	{

        /// <summary>
        /// Collapses repeated reconcile requests into one posted run. While a run is posted but has
        /// not started, further postpone calls do nothing.
        /// </summary>
        private class ReconcileAbsorber : Runnable
		{
			/// <summary>
			/// True from the moment the absorber is posted until invoke starts.
			/// </summary>
			private bool busy;

			private ThumbnailBarCore owner;

			public ReconcileAbsorber(ThumbnailBarCore owner)
            {
                this.owner = owner;
			}

			public virtual void invoke()
            {
				// The flag is cleared before reconciling, so a request raised while
				// doReconcileThumbnails runs posts a new run instead of being dropped.
				busy = false;
				owner.doReconcileThumbnails();
			}

			public virtual void postpone()
            {
                if (busy)
                {
                }
                else
                {
                    busy = true;
                    // Posting defers the work to the postmaster, so several input changes in one
                    // burst lead to a single reconcile.
                    owner.postmaster.post(this);
                }
			}

			public void run()
            {
                invoke();
            }
		}

        /// <summary>
        /// Tests whether a node carries every attribute of a criteria dataset with an equal value.
        /// Null criteria match nothing. Empty criteria match every node, because the loop never
        /// runs and true is returned.
        /// </summary>
        public class Matcher : DataScope.Matcher
		{
            public DataSet criteria;

			private ThumbnailBarCore owner;

			/// <summary>
			/// Chains to the two-argument constructor with null criteria, so this matcher rejects
			/// every node until setCriteria is called.
			/// </summary>
			public Matcher(ThumbnailBarCore owner) : this(owner, null)
            {
                this.owner = owner;
			}

			public Matcher(ThumbnailBarCore owner, DataSet criteria)
            {
                this.owner = owner;
                setCriteria(criteria);
			}

			public virtual void setCriteria(DataSet criteria)
            {
				this.criteria = criteria;
			}

			public virtual DataSet getCriteria()
            {
				return this.criteria;
			}

			/// <summary>
			/// Example: criteria {Modality=CT, SeriesNumber=3} accept a node holding CT and 3. They
			/// reject a node holding CT and 4, and they reject a node with no SeriesNumber, because
			/// a null lookup returns false.
			/// </summary>
			public virtual bool isMatch(DataNode node)
            {
                if (this.criteria == null)
                {
					return false;
				}
				Iterator a = this.criteria.iterator();
				while (a.hasNext())
                {
					DataAttribute b = (DataAttribute)a.next();
					// A criterion that holds a database null rejects every node, whatever the node
					// carries for that tag.
					if (b.isDBNull())
                    {
						return false;
					}
					// The node's value is found by the criterion's tag through DataModelUtil, so
					// only tags that are present in the criteria are compared.
					DataAttribute c = DataModelUtil.getAttributeFromImage(node, b.tag());
                    if (c == null)
						return false;
                    if (!c.Equals(b))
					    return false;
                }
				return true;
			}
        }

    /// <summary>
    /// Orders thumbnails and thumbnail groups by the first image of each, using the wrapped image
    /// comparator. Null items and thumbnails without images sort after the others.
    /// </summary>
    public class ComparatorDate : Comparator
	{
		private Comparator comparatorSeriesDateTime;

		/// <summary>
		/// By default the first images are compared with ComparatorSeriesDateTime.
		/// </summary>
		public ComparatorDate() : this(new ComparatorSeriesDateTime())
        {
		}

		/// <summary>Orders by the given comparator of the first images instead.</summary>
		public ComparatorDate(Comparator imageComparator)
        {
			comparatorSeriesDateTime = imageComparator;
		}

		/// <summary>
		/// Null handling: the same reference gives 0, a null o1 gives 1 and a null o2 gives -1, so
		/// nulls end up last in an ascending sort.
		/// </summary>
		public virtual int compare(object o1, object o2)
        {
            int rc;
			Thumbnail thumb1;
			Thumbnail thumb2;
			if (o1 == o2)
            {
				rc = 0;
            }
            else if (o1 == null)
            {
				rc = 1;
            }
            else if (o2 == null)
            {
				rc = -1;
            }
            else
            {
				// A group is represented by the thumbnail at index 0 of its thumbnail list.
				if (o1 is ThumbnailGroup)
                {
					ThumbnailGroup group1 = (ThumbnailGroup)o1;
					thumb1 = (Thumbnail)group1.getThumbnails().get(0);
				}
                else
                {
					thumb1 = (Thumbnail)o1;
				}
				if (o2 is ThumbnailGroup)
                {
					ThumbnailGroup group2 = (ThumbnailGroup)o2;
					thumb2 = (Thumbnail)group2.getThumbnails().get(0);
				}
                else
                {
					thumb2 = (Thumbnail)o2;
				}
                // The empty check on thumb1 comes first. A thumbnail with null or empty images
                // therefore ranks after one that has images.
                if (thumb1.getImages() == null || thumb1.getImages().content().size() == 0) 
                {
                    rc = 1;
                }
                else if (thumb2.getImages() == null || thumb2.getImages().content().size() == 0)
                {
                    rc = -1;
                }
                else
                {
					// Only the first image each view's iterator yields takes part in the
					// comparison.
					DataNode image1 = (DataNode)thumb1.getImages().content().iterator().next();
					DataNode image2 = (DataNode)thumb2.getImages().content().iterator().next();
					rc = this.comparatorSeriesDateTime.compare(image1, image2);
				}
			}
			return rc;
		}
	}

    /// <summary>
    /// Follows the model port. Connecting fills in the dataset from the model template and hands it
    /// to the model sentry. Disconnecting hands the sentry null.
    /// </summary>
    public class ModelListener : Portal.Listener
	{
		private ThumbnailBarCore owner;

		public ModelListener(ThumbnailBarCore owner)
        {
            this.owner = owner;
        }

		public virtual void connected(Pin pin)
        {
			owner.logger.info("Model set.");
			DataSet model = (DataSet)pin.wire();
			if (model != null)
            {
				// Completes the incoming dataset against ThumbnailBar.Model.template() before
				// anything reads it.
				model.complete(ThumbnailBar.Model.template());
				// The sentry's changes reach ModelListenerImp, which the constructor registered on
				// it.
				owner.model.setDataSet(model);
				owner.model.relay((Context)null);
			}
		}

		public virtual void disconnected(Pin pin)
        {
			owner.logger.info("Model unset.");
			owner.model.setDataSet(null);
		}
	}

    /// <summary>
    /// Follows the input port. Each connected DataSource gets the shared inputSink, and each
    /// connect or disconnect schedules a full thumbnail reconcile.
    /// </summary>
    public class InputPortListener : Portal.Listener
	{
		private ThumbnailBarCore owner;

		public InputPortListener(ThumbnailBarCore owner)
        {
            this.owner = owner;
        }

		public virtual void connected(Pin pin)
        {
			owner.logger.info("Input set.");
			DataSource source = (DataSource)pin.wire();
			// One listener instance serves every input source. InputListener tells sources apart
			// by the source argument of each event.
			source.addListener(owner.inputSink);
			owner.reconcileThumbnails();
		}

		public virtual void disconnected(Pin pin)
        {
			owner.logger.info("Input unset.");
			DataSource source = (DataSource)pin.wire();
			source.removeListener(owner.inputSink);
			owner.reconcileThumbnails();
		}
	}

    /// <summary>
    /// Handles content changes on an input source. It tries to add new images to the existing
    /// thumbnails and falls back to a full rebuild when that cannot be done.
    /// </summary>
    public class InputListener : DataSource.ChangeListener
	{
		private ThumbnailBarCore owner;

		public InputListener(ThumbnailBarCore owner)
        {
            this.owner = owner;
        }

		/// <summary>
		/// Flow: with no known images it only schedules a rebuild. Otherwise it collects the added
		/// image and state nodes that are not yet known and rebuilds the image maps. If every
		/// previously known image is still present, it adds the new images one by one; if not, it
		/// unbinds all outputs and schedules a rebuild.
		/// </summary>
		public virtual void occurred(DataSource source, DataSource.ChangeEvent e)
        {
			int cursize = owner.image2state.size();
			if (cursize == 0)
            {
				owner.reconcileThumbnails();
				return;
			}
			ArrayList images = new ArrayList();
			ArrayList states = new ArrayList();
			List currentImages = null;
			ArrayList newImages = new ArrayList();
			if (source.content().size() > 0)
            {
				// The known images are snapshotted before reconcileInputImages clears the maps,
				// because the containsAll check below needs the old set. currentStates is a live
				// view of the values and is only read before that clear.
				currentImages = Arrays.asList(owner.image2state.keySet().toArray());
				Collection currentStates = owner.image2state.values();
				for (int i = 0; i < e.size(); i++)
                {
					DataSource.Change ch = e.get(i);
					// Only additions are collected here. Removals show up later as missing entries
					// in the containsAll check.
					if (ch.transition() != StateTransition.Added)
                    {
						continue;
					}
					DataNode node = ch.node();
					string name = node.name();
					// Image nodes and presentation-state nodes go into separate lists. Other node
					// names are ignored.
					if (StringImpl.equals(name, Dicom.Image) && !currentImages.contains(node))
                    {
						images.add(node);
					}
					else if (StringImpl.equals(name, Dicom.PresentationState) && !currentStates.contains(node))
                    {
						states.add(node);
					}
				}
				// Rebuilds image2inputPin and image2state from every input pin, and returns every
				// image now present on any input.
				newImages = owner.reconcileInputImages();
			}
			// The || order keeps containsAll from being reached with a null currentImages. An
			// empty source or an empty newImages list short-circuits first.
			if (source.content().size() == 0 || newImages.size() == 0 || !newImages.containsAll(currentImages))
            {
				// Outputs are unbound because the rebuilt thumbnails get new pins, and old
				// bindings could point at other images.
				owner.clearOutputModel();
				if (owner.getModel().contains(ThumbnailBar.Model.output2sop))
                {
					// Removing output2sop makes the "predefined" policy fall back to the single
					// sopInstanceUid after the rebuild.
					owner.getModel().remove(ThumbnailBar.Model.output2sop);
				}
				owner.reconcileThumbnails();
			}
            else
            {
				// The name of the input pin that carries this source, or "" when no pin wires it.
				string pin = owner.getPin(source);
				bool changed = false;
				for (int i = 0; i < images.size(); i++)
                {
					DataNode image = (DataNode)images.get(i);
					// Only DataView sources supply a presentation state for an image. Other
					// sources give null.
					DataNode state = ((source is DataView) ? ((DataView)source).presentation(image) : null);
					// A state that travels with a new image is taken out of the list here, so the
					// later loop does not apply it a second time.
					if (!states.isEmpty() && states.contains(state))
                    {
						states.remove(state);
					}
					// addNewData reports true only when it created a new thumbnail. Images merged
					// into an existing thumbnail do not trigger a display refresh by themselves.
					changed |= owner.addNewData(image, state, pin);
				}
                if (changed)
                {
					owner.reconcileDisplay();
				}
			}
			// The states left over are new states for images that were already known. Each one is
			// put into the viewlet of the thumbnail that holds its image.
			if (states.size() != 0)
            {
				for (int i = 0; i < states.size(); i++)
                {
					DataNode state = (DataNode)states.get(i);
					// getImage finds the image by the identity of its presentation state. Images
					// that cannot be found are skipped.
					DataNode image = owner.getImage(source, state);
					if (image == null)
                    {
						continue;
					}
					Thumbnail thumbnail = owner.getThumbnail(image);
					DataViewlet view = (DataViewlet)thumbnail.getImages();
					view.put(image, state);
				}
			}
		}
	}

    /// <summary>
    /// Follows the thumbnail port. When a pin goes away, every output bound to that pin name is
    /// unbound.
    /// </summary>
    public class ThumbnailPortListener : Portal.Listener
	{
		private ThumbnailBarCore owner;

		public ThumbnailPortListener(ThumbnailBarCore owner)
        {
            this.owner = owner;
        }

		public virtual void connected(Pin pin)
        {
			owner.logger.info("Thumbnail set.");
		}

		public virtual void disconnected(Pin pin)
        {
			owner.logger.info("Thumbnail unset.");
			owner.clearOutputModel(pin.name());
		}
	}

    /// <summary>
    /// Qualifies datasets for the model sentry by accepting every candidate.
    /// </summary>
    public class ModelQualifier : DataDomainSentry.Qualifier
	{
		private ThumbnailBarCore owner;

		public ModelQualifier(ThumbnailBarCore owner)
        {
            this.owner = owner;
        }

		public virtual bool belongs(DataSet candidate, DataSet parent)
        {
			return true;
		}
	}

    /// <summary>
    /// Reacts to model attribute changes by dispatching on the changed tag. Output-list and
    /// comparator changes are batched into one posted reconcileOutputs per event. Display-only
    /// changes raise a coalesced contents event.
    /// </summary>
    public class ModelListenerImp : StateChangeListener
	{
		private ThumbnailBarCore owner;

		public ModelListenerImp(ThumbnailBarCore owner)
        {
            this.owner = owner;
        }

		public virtual void occurred(object source, StateChangeEvent e)
        {
			// The dataset is taken from the event's source, not from the source parameter.
			DataSet model = (DataSet)e.getSource();
			if (model == null)
            {
				return;
			}
			// The local name is used below to tell output-entry datasets from other datasets.
			string modelName = model.localName();
			bool outputChanged = false;
			bool dataChanged = false;
			for (int i = 0; i < e.size(); i++)
            {
                if (!(e.get(i) is AttributeStateChange))
                    continue;
				AttributeStateChange sch = (AttributeStateChange)e.get(i);
				int tag = sch.tag();
				if (tag == ThumbnailBar.Model.output)
                {
					outputChanged = true;
				}
                else if (tag == ThumbnailBar.Model.Output.inputPin || tag == ThumbnailBar.Model.Output.outputPin)
                {
					// StringImpl.indexOf gives a position, and only a positive one counts. A match
					// at position 0, or no match at all, skips the output handling.
					if (StringImpl.indexOf(ThumbnailBar.Model.Output.Name, modelName) > 0)
                    {
						// An edit to an output's input or output pin re-checks whether the bound
						// thumbnail still fits, and unbinds it if not.
						owner.validateOutput(model);
					}
				}
                else if (tag == ThumbnailBar.Model.Output.thumbnailPin)
                {
					if (StringImpl.indexOf(ThumbnailBar.Model.Output.Name, modelName) > 0)
                    {
						// A new thumbnail binding refills the output viewlet from scratch, then
						// the selected flags are resynced with the bindings.
						owner.reconcileOutput(model, true);
						owner.updateThumbnailsSelection();
					}
				}
                else if (tag == ThumbnailBar.Model.locationInSource || tag == ThumbnailBar.Model.titlePolicy || tag == ThumbnailBar.Model.groupTitle || tag == ThumbnailBar.Model.titleAlignment || tag == ThumbnailBar.Model.Output.active)
                {
					// These tags only affect how thumbnails are shown, so only a contents event is
					// raised.
					dataChanged = true;
				}
                else if (tag == ThumbnailBar.Model.display || tag == ThumbnailBar.Model.Display.division || tag == ThumbnailBar.Model.Display.group)
                {
					// Grouping and display changes need the thumbnails rebuilt, which goes through
					// the absorber.
					owner.reconcileThumbnails();
				}
                else if (tag == DataDictionary.Attributes.comparatorClass)
                {
					// A new comparator class changes output ordering, so outputs are reconciled
					// too.
					owner.setComparator();
					outputChanged = true;
				}
			}
			if (outputChanged)
            {
				// The postmaster is fetched from the imaging context by the same lookup the
				// constructor uses.
				Postmaster postmaster = (Postmaster)((ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
                postmaster.post(new ModelListenerImp.ModelListenerImpRunnable(this));
            }
			if (dataChanged)
            {
				owner.reconcileDisplay();
			}
		}

        /// <summary>
        /// Runs reconcileOutputs on the owner once the postmaster delivers it.
        /// </summary>
        public class ModelListenerImpRunnable : Runnable
		{
			private ModelListenerImp listener;

			public ModelListenerImpRunnable(ModelListenerImp listener)
            {
                this.listener = listener;
            }

			public virtual void run()
            {
                listener.owner.reconcileOutputs();
            }
		}
	}

    /// <summary>
    /// Keeps the selectors list in step with the pins of the selector port.
    /// updateCustomSelectedThumbnails asks the selectors in the order they were connected.
    /// </summary>
    public class SelectorPortListener : Portal.Listener
    {
        private ThumbnailBarCore owner;

        public SelectorPortListener(ThumbnailBarCore owner)
        {
            this.owner = owner;
        }

        public virtual void connected(Pin pin)
        {
            if (pin.wire() != null)
            {
                owner.logger.info("Selector connected on pin [" + pin.name() + "].");
                owner.selectors.add(pin.wire());
            }
        }

        public virtual void disconnected(Pin pin)
        {
            if (pin.wire() != null)
            {
                owner.logger.info("Selector disconnected from pin [" + pin.name() + "].");
                owner.selectors.remove(pin.wire());
            }
        }
    }

    /// <summary>
    /// Holds at most one custom grouping implementation. Disconnecting sets customGroup to null, so
    /// the "custom" policy then logs a warning and falls back to attribute grouping.
    /// </summary>
    public class GroupPortListener : Portal.Listener
    {
        private ThumbnailBarCore owner;

        public GroupPortListener(ThumbnailBarCore owner)
        {
            this.owner = owner;
        }

        public virtual void connected(Pin pin)
        {
            if (pin.wire() != null)
            {
                owner.logger.info("Custom Group connected on pin [" + pin.name() + "].");
                owner.customGroup = (CustomGroup)pin.wire();
            }
        }

        public virtual void disconnected(Pin pin)
        {
            if (pin.wire() != null)
            {
                owner.logger.info("Custom Group disconnected from pin [" + pin.name() + "].");
                owner.customGroup = null;
            }
        }
    }

    // The model and the custom group are wired without a name; inputs, outputs, thumbnails, selectors
    // and the spy pin by name.
    private static Port.Definition[] portDefinitions = new Port.Definition[] {
        new Port.Definition(ThumbnailBar.Ports.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
        new Port.Definition(ThumbnailBar.Ports.INPUT, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSource)) }),
        new Port.Definition(ThumbnailBar.Ports.OUTPUT, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSource)) }),
        new Port.Definition(ThumbnailBar.Ports.THUMBNAIL, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSource)) }),
        new Port.Definition(ThumbnailBar.Ports.SELECTOR, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(CustomSelect)) }),
        new Port.Definition(ThumbnailBar.Ports.GROUP, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(CustomGroup)) }),
        new Port.Definition(ThumbnailBar.Ports.SPY, false, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSource)) }) };
    private Portal.Listener modelPortSink;
    private Portal.Listener inputPortSink;
    /// <summary>
    /// One change listener shared by every input source.
    /// </summary>
    private readonly DataSource.ChangeListener inputSink;
    private Portal.Listener thumbnailPortSink;
    /// <summary>
    /// Wraps the model dataset so that ModelListenerImp sees its attribute changes.
    /// </summary>
    private readonly DataSentry model;
    private readonly StateChangeListener modelSink;
    private Portal.Listener selectorPortSink;
    private Portal.Listener groupPortSink;
    /// <summary>
    /// Static, and reassigned by every constructor. getDicomTag is static and reads it.
    /// </summary>
    private static Infospace infospace;
    private readonly Postmaster postmaster;
    private readonly lornevia.application.core.interfaces.Logger logger;
    private readonly EventMulticaster multicaster;
    /// <summary>
    /// Groups in comparator order. Group indexes used by the public UI methods are positions in
    /// this list.
    /// </summary>
    private List thumbnailGroups;
    private List selectors;
    private CustomGroup customGroup;
    /// <summary>
    /// True while a posted contents-event runnable has not yet run. It keeps at most one such
    /// runnable pending.
    /// </summary>
    private bool updatePosted;
    private bool reconciling;
    /// <summary>
    /// Maps each known image to the name of the first input pin where it was found.
    /// </summary>
    private Map image2inputPin;
    /// <summary>
    /// Maps each known image to its presentation state, or to null. The key set doubles as the set
    /// of known images.
    /// </summary>
    private Map image2state;
    /// <summary>
    /// Flat thumbnail list in creation order. attachThumbnails numbers the pins t1..tN by this
    /// order.
    /// </summary>
    private ArrayList thumbnails;
    /// <summary>
    /// The order applied to images in output viewlets.
    /// </summary>
    private Comparator imageComparator;
    private static readonly Comparator thumbnailDateTimeComparator = new ComparatorDate();
    /// <summary>
    /// The order applied to groups and to thumbnail choice. It starts as the shared ComparatorDate.
    /// </summary>
    private Comparator comparator;

	/// <summary>Create a new instance . </summary>
	/// <param name="ui"> the front-end </param>
	public ThumbnailBarCore(ThumbnailBar ui) : base(ui, portDefinitions)
    {
        // Listener objects are created before the ports are given them below.
        modelPortSink = new ModelListener(this);
        inputPortSink = new InputPortListener(this);
        inputSink = new InputListener(this);
        thumbnailPortSink = new ThumbnailPortListener(this);
        model = new DataDomainSentry(new ModelQualifier(this));
        modelSink = new ModelListenerImp(this);
        selectorPortSink = new SelectorPortListener(this);
        groupPortSink = new GroupPortListener(this);
        reconcileAbsorber = new ReconcileAbsorber(this);
        imageComparator = new ComparatorDefault();
        comparator = thumbnailDateTimeComparator;
        logger = Log.getLogger(this);

        this.logger.info("ThumbnailBarCore instantiation started.");
		// The static infospace is overwritten here each time an instance is built.
		infospace = ContextBroker.infospace();
		this.postmaster = (Postmaster)((ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
		multicaster = new EventMulticaster();

		port("#ModelPort").addListener(modelPortSink);
		port("#InputPort").addListener(inputPortSink);
		port("#ThumbnailPort").addListener(thumbnailPortSink);

		thumbnailGroups = new ArrayList();
		selectors = new ArrayList();
		customGroup = null;
		updatePosted = false;
		reconciling = false;
		thumbnails = new ArrayList();
		image2inputPin = new HashMap();
		image2state = new HashMap();

		port("#CustomSelectorPort").addListener(selectorPortSink);
		port("#CustomGroupPort").addListener(groupPortSink);
		// The spy pin gets its own DataViewlet. setThumbnailData later casts this wire back and
		// fills it.
		port("#SpyPort").connect("spy", new DataViewlet());
		// From here on, model changes reach ModelListenerImp.
		model.addListener(modelSink);
		ThumbnailBar.Infoset.init();
        this.logger.info("ThumbnailBarCore instantiation completed.");
    }

	/// <summary>
	/// Goes through raiseEvent, so several refresh requests before the posted runnable runs produce
	/// one event.
	/// </summary>
	private void reconcileDisplay()
    {
		raiseEvent(new ThumbnailBarContentsEvent(this));
	}

	/// <summary>
	/// Schedules the rebuild instead of running it, so bursts of input changes rebuild once.
	/// </summary>
	private void reconcileThumbnails()
    {
		reconcileAbsorber.postpone();
	}

	/// <summary>
	/// Unwires all thumbnail pins first, then drops the thumbnail and group lists.
	/// </summary>
	private void deleteThumbnails()
    {
		port("#ThumbnailPort").clear();
		if (thumbnails != null && thumbnails.size() > 0)
        {
			thumbnails.clear();
		}
		if (thumbnailGroups != null && thumbnailGroups.size() > 0)
        {
			thumbnailGroups.clear();
		}
	}

	/// <summary>
	/// Rebuilds both image maps from scratch by walking every input pin and every image in its
	/// source. An image seen on more than one pin keeps the first pin's name and is returned once.
	/// Example: image X on pins "a" then "b" is mapped to "a".
	/// </summary>
	private ArrayList reconcileInputImages()
    {
		if (image2inputPin != null && image2inputPin.size() > 0)
        {
			image2inputPin.clear();
		}
		if (image2state != null && image2state.size() > 0)
        {
			image2state.clear();
		}

		ArrayList array = new ArrayList();
        List pins = port("#InputPort").pins();
		if (pins == null || pins.size() == 0)
        {
			return array;
		}
		Iterator iPins = pins.iterator();
		while (iPins.hasNext())
        {
			Pin inPin = (Pin)iPins.next();
			DataSource source = (DataSource)inPin.wire();
			// Pins without a wire, and sources without content, add nothing.
			if (source == null || source.content().size() == 0)
            {
				continue;
			}
			Iterator nodes = source.content().iterator();
			while (nodes.hasNext())
            {
				DataNode image = (DataNode)nodes.next();
				if (image2inputPin.containsKey(image))
                {
					continue;
				}
				image2inputPin.put(image, inPin.name());
				DataNode state = ((source is DataView) ? ((DataView)source).presentation(image) : null);
				image2state.put(image, state);
				array.add(image);
			}
		}
		return array;
	}

	/// <summary>
	/// Builds the thumbnails list from the images. Under the "custom" policy the CustomGroup
	/// supplies per-image criteria. Otherwise the display's group attributes do. With neither,
	/// every image lands in one thumbnail. Each unprocessed image then seeds a thumbnail, and later
	/// images matching its criteria join it.
	/// </summary>
	private void createThumbnails(ArrayList images)
    {
		if (images == null || images.size() == 0)
        {
			return;
		}
		if (thumbnails.size() > 0)
        {
			thumbnails.clear();
		}
		DataSet model = getModel();
		// A missing model or missing attribute means "default". Only "custom" consults the
		// CustomGroup.
		string groupPolicy = (model != null ? model.getStringAt(ThumbnailBar.Model.groupPolicy, 0, "default") : "default");
		HashMap image2criteria = new HashMap();
		if (StringImpl.equals(groupPolicy, "custom"))
        {
			image2criteria = getCustomGroupingCriteria(images);
			// getCustomGroupingCriteria returns null when no group is wired. Turning that into an
			// empty map sends the code into the attribute fallback below.
			if (image2criteria == null)
            {
				image2criteria = new HashMap();
			}
		}
		// This branch also covers a custom group that returned an empty map.
		if (image2criteria.isEmpty())
        {
			string[] divs = getGroupingAttributes();
			if (divs == null || divs.Length == 0)
            {
				// Single-thumbnail case. Its input pins are deduplicated, and null or empty pin
				// names are skipped.
				ArrayList pins = new ArrayList();
				DataViewlet view = new DataViewlet();
				view.beginUpdate();
				for (int i = 0; i < images.size(); i++)
                {
					DataNode image = (DataNode)images.get(i);
					view.put(image, (DataNode)this.image2state.get(image));
					string pin = (string)this.image2inputPin.get(image);
					if (pin != null && !StringImpl.equals(pin, "") && !pins.contains(pin))
                    {
						pins.add(pin);
					}
				}
				view.endUpdate();
				thumbnails.add(new Thumbnail(view, pins));
				return;
			}
            else
            {
				for (int i = 0; i < images.size(); i++)
                {
					DataNode image = (DataNode)images.get(i);
					DataSet criteria = createCriteria(image, divs);
					image2criteria.put(image, criteria);
				}
			}
		}
		// Example: grouping by SeriesNumber with images A(3), B(4), C(3). A seeds a thumbnail and
		// C joins it. B then seeds a second one, giving [A,C] and [B].
		ArrayList processed = new ArrayList();
		for (int i = 0; i < images.size(); i++)
        {
			DataNode image = (DataNode)images.get(i);
			if (processed.contains(image))
            {
				continue;
			}
			processed.add(image);
			DataSet criteria = (DataSet)image2criteria.get(image);
			// An image without an entry gets null criteria, so its matcher matches nothing and the
			// image stays alone in its own thumbnail.
			Matcher matcher = new Matcher(this, criteria);
			ArrayList pins = new ArrayList();
			DataViewlet view = new DataViewlet();
			view.beginUpdate();
			view.put(image, (DataNode)image2state.get(image));
			string pin = (string)image2inputPin.get(image);
			if (!pins.contains(pin))
            {
				pins.add(pin);
			}
			// Only later images are tried. Earlier ones have already seeded or joined a thumbnail.
			for (int j = i + 1; j < images.size(); j++)
            {
				DataNode src = (DataNode)images.get(j);
				if (processed.contains(src))
                {
					continue;
				}
				if (matcher.isMatch(src))
                {
					view.put(src, (DataNode)image2state.get(src));
					pin = (string)image2inputPin.get(src);
					if (!pins.contains(pin))
                    {
						pins.add(pin);
					}
					processed.add(src);
				}
			}
			view.endUpdate();
			thumbnails.add(new Thumbnail(view, pins));
		}
	}

	/// <summary>
	/// Finds the existing thumbnail that a new image belongs in. It builds criteria for every known
	/// image, then looks for another known image matching the new image's criteria and returns that
	/// image's thumbnail. Without grouping attributes the single thumbnail is returned.
	/// </summary>
	private Thumbnail getMatchedThumbnail(DataNode image)
    {
		// With no known images or no thumbnails there is nothing to join, and the caller creates a
		// new thumbnail.
		if (image2state == null || image2state.size() == 0 || thumbnails.size() == 0)
        {
			return null;
		}
		DataSet model = getModel();
		string groupPolicy = (model != null ? model.getStringAt(ThumbnailBar.Model.groupPolicy, 0, "default") : "default");
		HashMap image2criteria = new HashMap();
		ArrayList states = new ArrayList();
		// Despite its name, this list holds the image keys of image2state.
		Iterator iter2 = image2state.keySet().iterator();
		while (iter2.hasNext())
        {
			states.add(iter2.next());
		}
		if (StringImpl.equals(groupPolicy, "custom"))
        {
			image2criteria = getCustomGroupingCriteria(states);
		}
		if (image2criteria == null || image2criteria.isEmpty())
        {
			string[] divs = getGroupingAttributes();
			if (divs == null || divs.Length == 0)
            {
				// Without grouping all images share one thumbnail, so any count other than one is
				// logged and gives null.
				if (thumbnails.size() != 1)
                {
					logger.error("No grouping criteria is specified, only one thumbnail should be present");
					return null;
				}
				return (Thumbnail)thumbnails.get(0);
			}
            else
            {
				for (int i = 0; i < states.size(); i++)
                {
					DataNode state = (DataNode)states.get(i);
					DataSet criteria = createCriteria(state, divs);
					image2criteria.put(state, criteria);
				}
			}
		}
        DataSet cur;
        // The image's own criteria are preferred. When it has no entry, the custom group is asked
        // for this image alone.
        if (image2criteria != null && image2criteria.containsKey(image))
        {
            cur = ((DataSet)image2criteria.get(image));
        }
        else
        {
            cur = getCustomGroupingCriteria(image);
        }
		Matcher matcher = new Matcher(this, cur);
		for (int i = 0; i < states.size(); i++)
        {
			DataNode state = (DataNode)states.get(i);
			// The image must not match itself.
			if (state == image)
            {
				continue;
			}
			if (matcher.isMatch(state))
            {
				// The first matching image that already sits in a thumbnail decides the result.
				Thumbnail thumbnail = getThumbnail(state);
				if (thumbnail != null)
                {
					return thumbnail;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first thumbnail whose viewlet contains the image, by a linear scan.
	/// </summary>
	private Thumbnail getThumbnail(DataNode image)
    {
		if (thumbnails == null || thumbnails.size() == 0)
        {
			return null;
		}
		for (int i = 0; i < thumbnails.size(); i++)
        {
			Thumbnail thumb = (Thumbnail)thumbnails.get(i);
			if (thumb.getImages().content().contains(image))
            {
				return thumb;
			}
		}
		return null;
	}

	private ThumbnailGroup getThumbnailGroup(Thumbnail thumbnail)
    {
		if (thumbnailGroups == null || thumbnailGroups.size() == 0)
        {
			return null;
		}
		for (int i = 0; i < thumbnailGroups.size(); i++)
        {
			ThumbnailGroup thumb = (ThumbnailGroup)thumbnailGroups.get(i);
			if (thumb.getThumbnails().contains(thumbnail))
            {
				return thumb;
			}
		}
		return null;
	}

	/// <summary>
	/// Reverse lookup from presentation state to image, by identity, over a DataView's DICOM
	/// content. Other source types give null.
	/// </summary>
	private DataNode getImage(DataSource source, DataNode state)
    {
		if (source is DataView)
        {
			Iterator iter = ((DataView)source).dicomContent().iterator();
			while (iter.hasNext())
            {
				DataNode image = (DataNode)iter.next();
				if (((DataView)source).presentation(image) == state)
                {
					return image;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the input pin whose wire is this exact source object. It returns "" when no pin
	/// matches.
	/// </summary>
	private string getPin(DataSource source)
    {
		List pins = port("#InputPort").pins();
        if (pins == null || pins.size() == 0)
        {
		    return "";
		}
		Iterator iPins = pins.iterator();
		while (iPins.hasNext())
        {
			Pin pin = (Pin)iPins.next();
			if (((DataSource)pin.wire()) == source)
            {
				return pin.name();
			}
		}
		return "";
	}

	/// <summary>
	/// Adds one image. If a matching thumbnail exists, the image and its state go into that
	/// viewlet, the input pin is appended, and false is returned. Otherwise a new thumbnail is
	/// created and wired to a pin, placed in a matching group or in a new group, the maps are
	/// updated, and true is returned.
	/// </summary>
	private bool addNewData(DataNode image, DataNode state, string inputPin)
    {
		bool changed = false;
		Thumbnail matchedThumbnail = getMatchedThumbnail(image);
        if (matchedThumbnail != null)
        {
			DataViewlet images = (DataViewlet)matchedThumbnail.getImages();
			images.put(image, state);
			matchedThumbnail.getInputPins().add(inputPin);
		}
        else
        {
            var pins = new ArrayList();
			pins.add(inputPin);
			DataViewlet images = new DataViewlet();
			images.put(image, state);
			matchedThumbnail = new Thumbnail(images, pins);
			this.thumbnails.add(matchedThumbnail);//Add the new created Thumbnail to the Thumbnail array in the Thumbnailbar core module
            // The new thumbnail is wired before grouping, so it has a pin when sorting writes
            // group numbers into thumbnail models.
            this.attachThumbnail(matchedThumbnail);
            ThumbnailGroup groupmatched = this.getMatchedGroup(matchedThumbnail);
            if (groupmatched == null)
            {
                // Groups are formed from the division attributes. Thumbnails are formed from the
                // grouping attributes.
                string[] alignments = this.getDivisionAttributes();
                DataSet criteria = ThumbnailBarCore.createCriteria(image, alignments);
                groupmatched = new ThumbnailGroup(criteria, this.getComparator());
                groupmatched.addThumbnail(matchedThumbnail);
                this.thumbnailGroups.add(groupmatched);
                // Sorting also renumbers groupNumber and numberInGroup in every thumbnail model.
                this.sortThumbnailGroups();
            }
            else
            {
				groupmatched.addThumbnail(matchedThumbnail);
			}
			// The maps are only written in this branch.
			image2inputPin.put(image, inputPin);
			image2state.put(image, state);
			changed = true;
		}
		return changed;
	}

	/// <summary>
	/// Asks the wired CustomGroup for per-image criteria. With no group it warns and returns null.
	/// A null or empty answer is also warned about, but is returned as it is.
	/// </summary>
	private HashMap getCustomGroupingCriteria(ArrayList images)
    {
		if (customGroup == null)
        {
			logger.warning("The grouping policy is set to 'custom', but no CustomGroup implementation was connected.");
			return null;
		}
		HashMap rc = this.customGroup.getGroupingCriteria(this, images);
		if (rc == null || rc.isEmpty())
        {
			logger.warning("Invalid custom grouping criteria was provided. The default grouping criteria will be used.");
		}
		return rc;
	}

	/// <summary>
	/// Single-image wrapper. It yields null when the group gives no criteria or has no entry for
	/// the image.
	/// </summary>
	private DataSet getCustomGroupingCriteria(DataNode image)
    {
		ArrayList images = new ArrayList();
		images.add(image);
		HashMap criteria = getCustomGroupingCriteria(images);
		return (criteria == null || criteria.isEmpty()) ? null : (DataSet)criteria.get(image);
	}

	/// <summary>
	/// Rebuilds thumbnailGroups from thumbnails using the division attributes and the first image
	/// of each thumbnail. It uses the same seed-and-join scheme as createThumbnails. Without
	/// division attributes every thumbnail goes into one group with empty criteria.
	/// </summary>
	private void groupThumbnails()
    {
		if (thumbnails == null || thumbnails.size() == 0)
        {
			return;
		}
		if (thumbnailGroups.size() > 0)
        {
			thumbnailGroups.clear();
		}
		string[] divs = getDivisionAttributes();
		if (divs == null || divs.Length == 0)
        {
			// If the first thumbnail has null images or null content, no group is built, and the
			// method returns before sorting.
			Thumbnail first = (Thumbnail)thumbnails.get(0);
			if (first.getImages() == null || first.getImages().content() == null)
            {
				return;
			}
			DataNode image = (DataNode)first.getImages().content().iterator().next();
			// Null attributes give an empty criteria dataset.
			DataSet criteria = createCriteria(image, null);
			ThumbnailGroup group = new ThumbnailGroup(criteria, getComparator());
			thumbnailGroups.add(group);
			for (int i = 0; i < thumbnails.size(); i++)
            {
				group.addThumbnail((Thumbnail)thumbnails.get(i));
			}
		}
        else
        {
			ArrayList processed = new ArrayList();
			for (int i = 0; i < thumbnails.size(); i++)
            {
				Thumbnail nail = (Thumbnail)thumbnails.get(i);
				if (processed.contains(nail))
                {
					continue;
				}
				processed.add(nail);
				if (nail.getImages() == null || nail.getImages().content() == null)
                {
					continue;
				}
				DataNode image = (DataNode)nail.getImages().content().iterator().next();
				DataSet criteria = createCriteria(image, divs);
				Matcher matcher = new Matcher(this, criteria);
				ThumbnailGroup group = new ThumbnailGroup(criteria, getComparator());
				group.addThumbnail(nail);
				thumbnailGroups.add(group);
				for (int j = i + 1; j < thumbnails.size(); j++)
                {
					Thumbnail nail2 = (Thumbnail)thumbnails.get(j);
					if (processed.contains(nail2))
                    {
						continue;
					}
					// Only the first image of each thumbnail is matched.
					DataNode image2 = (DataNode)nail2.getImages().content().iterator().next();
					if (matcher.isMatch(image2))
                    {
						processed.add(nail2);
						group.addThumbnail(nail2);
					}
				}
			}
		}
		// Sorting renumbers the group info in the thumbnail models.
		sortThumbnailGroups();
	}

	/// <summary>
	/// Finds the group of another thumbnail whose first image matches this thumbnail's division
	/// criteria. The result is null when there are no groups, or when no other thumbnail matches.
	/// </summary>
	private ThumbnailGroup getMatchedGroup(Thumbnail thumbnail)
    {
		if (thumbnail.getImages() == null || thumbnail.getImages().content() == null || thumbnailGroups.size() == 0)
        {
			return null;
		}
		string[] divs = getDivisionAttributes();
		if (divs == null || divs.Length == 0)
        {
			// Without division attributes there is only one group, so it is returned.
			return (ThumbnailGroup)thumbnailGroups.get(0);
		}
        else
        {
			DataNode image = (DataNode)thumbnail.getImages().content().iterator().next();
			DataSet criteria = createCriteria(image, divs);
			Matcher matcher = new Matcher(this, criteria);
			// The thumbnail itself is skipped, because addNewData has already put it in the
			// thumbnails list.
			for (int i = 0; i < thumbnails.size(); i++)
            {
				Thumbnail tmp = (Thumbnail)thumbnails.get(i);
				if (tmp == thumbnail)
                {
					continue;
				}
				DataNode image2 = (DataNode)tmp.getImages().content().iterator().next();
				if (matcher.isMatch(image2))
                {
					return getThumbnailGroup(tmp);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The group numbers written by setThumbnailsGroupInfo come from list positions, so sorting
	/// must come first.
	/// </summary>
	private void sortThumbnailGroups()
    {
		Collections.sort(thumbnailGroups, getComparator());
		setThumbnailsGroupInfo();
	}

	/// <summary>
	/// Builds a criteria dataset that copies, from the image, each named attribute the image has.
	/// Example: names ["Modality","SeriesNumber"] on an image with only a Modality of CT give
	/// {Modality=CT}, and a Matcher then checks Modality alone.
	/// </summary>
	public static DataSet createCriteria(DataNode image, string[] attributes)
    {
		DataSet criteria = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
		// A null image or no names yields empty criteria. Matcher treats empty criteria as
		// matching every node.
		if (image == null || attributes == null || attributes.Length == 0)
        {
			return criteria;
		}
        for (int i = 0; i < attributes.Length; i++)
        {
            string name = attributes[i];
            // Names are resolved to tags through the infospace. Unknown names give -1.
            int tag = getDicomTag(name);
            DataAttribute att = lornevia.application.data.utilities.DataModelUtil.getAttributeFromImage(image, tag);
				if (att != null)
            {
					criteria.set(att);
				}
			}
		return criteria;
	}

	/// <summary>
	/// Wires one thumbnail to the next free pin and records it in the model. Example: with 3 pins
	/// already wired the new pin is "t4". It requires a model, because getModel() is used without a
	/// null check.
	/// </summary>
	private void attachThumbnail(Thumbnail thumbnail)
    {
		Port thumbPort = port("#ThumbnailPort");
		DataSource source = thumbnail.getImages();
		int count = thumbPort.pins().size();
		string thumbPin = "t" + (count + 1);
		thumbPort.connect(thumbPin, source);
		DataSet model = ContextBroker.infospace().createDataSet(ThumbnailBar.Model.Thumbnail.Name);
		model.setAt(ThumbnailBar.Model.Thumbnail.thumbnailPin, 0, thumbPin);
		ArrayList pins = thumbnail.getInputPins();
		model.set(ThumbnailBar.Model.Thumbnail.inputPin, ((string[])pins.toArray(new string[0])));
		DataAttribute att;
		// The thumbnail sequence attribute is created on first use.
		if (getModel().contains(ThumbnailBar.Model.thumbnail))
        {
			att = getModel().@get(ThumbnailBar.Model.thumbnail);
		}
        else
        {
			att = ThumbnailBar.Infoset.instance.createDataAttribute(ThumbnailBar.Model.thumbnail);
			getModel().set(att);
		}
		att.add(model);
	}

	/// <summary>
	/// Rewires all thumbnails from scratch. Pins are t1..tN in thumbnails-list order, and the
	/// thumbnail sequence is emptied and refilled to match.
	/// </summary>
	private void attachThumbnails()
    {
		Port thumbPort = port("#ThumbnailPort");
		thumbPort.clear();
		DataAttribute att = getModel().@get(ThumbnailBar.Model.thumbnail);
		if (att != null && att.size() > 0)
        {
			att.remove(0, att.size());
		}
		for (int i = 0; i < thumbnails.size(); i++)
        {
			Thumbnail thumbnail = (Thumbnail)thumbnails.get(i);
			DataSource source = thumbnail.getImages();
			string thumbPin = "t" + (i + 1);
			thumbPort.connect(thumbPin, source);
			DataSet model = ContextBroker.infospace().createDataSet(ThumbnailBar.Model.Thumbnail.Name);
			model.setAt(ThumbnailBar.Model.Thumbnail.thumbnailPin, 0, thumbPin);
			ArrayList pins = thumbnail.getInputPins();
			model.set(ThumbnailBar.Model.Thumbnail.inputPin, ((string[])pins.toArray(new string[0])));
			DataAttribute att2;
			if (getModel().contains(ThumbnailBar.Model.thumbnail))
            {
				att2 = getModel().@get(ThumbnailBar.Model.thumbnail);
			}
			else
            {
				att2 = ThumbnailBar.Infoset.instance.createDataAttribute(ThumbnailBar.Model.thumbnail);
				getModel().set(att2);
			}
			att2.add(model);
		}
	}

	private void updateOutputModels()
    {
		ArrayList oms = (ArrayList)getOutputModels();
		for (int i = 0; i < oms.size(); i++)
        {
			DataSet model = (DataSet)oms.get(i);
			string pin = model.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			// An output that points at a pin without a thumbnail model is unbound. Unbound outputs
			// are left as they are.
			if (!StringImpl.equals(pin, "") && !valid(pin))
            {
				model.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			}
		}
	}

	/// <summary>
	/// Finds the thumbnail pin by the identity of the viewlet. An unwired thumbnail gives "".
	/// </summary>
	private string getThumbnailPin(Thumbnail thumbnail)
    {
		DataSource source = thumbnail.getImages();
        List pins = port("#ThumbnailPort").pins();
        Iterator iPins = pins.iterator();
		while (iPins.hasNext())
        {
			Pin pin = (Pin)iPins.next();
			DataSource value = (DataSource)pin.wire();
			if (value == source)
            {
				return pin.name();
			}
		}
		return "";
	}

	/// <summary>
	/// Maps a pin name back to its thumbnail through the wired viewlet. It gives null for an
	/// unknown pin.
	/// </summary>
	private Thumbnail getThumbnail(string thumbnailPin)
    {
		Port thumbPort = port("#ThumbnailPort");
		if (!thumbPort.contains(thumbnailPin))
        {
			return null;
		}
		DataSource image = (DataSource)thumbPort.pin(thumbnailPin).wire();
		for (int i = 0; i < thumbnails.size(); i++)
        {
			Thumbnail nail = (Thumbnail)thumbnails.get(i);
			if (nail.getImages() == image)
            {
				return nail;
			}
		}
		return null;
	}

	/// <summary>
	/// True when any output model is bound to this thumbnail's pin. Unwired thumbnails are never
	/// referenced.
	/// </summary>
	private bool isReferenced(Thumbnail thumbnail)
    {
		string thumbnailPin = getThumbnailPin(thumbnail);
		if (StringImpl.equals(thumbnailPin, ""))
        {
			return false;
		}
		List oms = getOutputModels();
		for (int i = 0; i < oms.size(); i++)
        {
			DataSet model = (DataSet)oms.get(i);
			string pin = model.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (StringImpl.equals(pin, thumbnailPin))
            {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Makes each thumbnail's selected flag equal to whether some output is bound to it. A contents
	/// event is raised only if a flag changed.
	/// </summary>
	private bool updateThumbnailsSelection()
    {
		bool b = false;
		for (int i = 0; i < thumbnails.size(); i++)
        {
			Thumbnail thumb = (Thumbnail)thumbnails.get(i);
			bool cur1 = isReferenced(thumb);
			bool cur2 = thumb.getSelected();
			if (cur1 && !cur2)
            {
				setThumbnailSelection(thumb, true);
				b = true;
			}
			if (!cur1 && cur2)
            {
				setThumbnailSelection(thumb, false);
				b = true;
			}
		}
		if (b)
        {
			raiseEvent(new ThumbnailBarContentsEvent(this));
		}
		return b;
	}

	private void setThumbnailSelection(Thumbnail thumbnail, bool select)
    {
		thumbnail.setSelected(select);
		string pin = getThumbnailPin(thumbnail);
		if (!StringImpl.equals(pin, ""))
        {
			DataSet model = getThumbnailModel(pin);
			if (model != null)
            {
				// Stored as 1 or 0 in the thumbnail model.
				model.setAt(ThumbnailBar.Model.Thumbnail.selected, 0, (!select) ? 0 : 1);
			}
		}
	}

	public virtual int groupCount()
    {
		return thumbnailGroups.size();
	}

	/// <summary>
	/// An index at or past the group count gives 0.
	/// </summary>
	public virtual int thumbnailCount(int index)
    {
		int i;
        if (index < groupCount())
        {
			i = ((ThumbnailGroup)thumbnailGroups.get(index)).getThumbnails()
					.size();
        }
        else
        {
			i = 0;
        }
		return i;
	}

	/// <summary>
	/// Defaults to 50 and is clamped to 0..100. Example: 130 becomes 100, and -5 becomes 0.
	/// </summary>
	public virtual int getLocationInSource()
    {
		int location = 50;
		if (getModel() != null)
        {
			location = (getModel().getIntAt(ThumbnailBar.Model.locationInSource, 0, 50));
			if (location < 0)
            {
				location = 0;
			}
            else if (location > 100)
            {
				location = 100;
			}
		}
		return location;
	}

	public virtual DataSource getThumbnailSource(int groupIndex, int nailIndex)
    {
		Thumbnail thumbnail = getThumbnail(groupIndex, nailIndex);
        DataSource retval;
        if (thumbnail != null)
        {
			retval = thumbnail.getImages();
        }
        else
        {
			retval = null;
        }
		return retval;
	}

	/// <summary>
	/// Builds the title from the first image of the group's first thumbnail. Example: index 2
	/// without a usable title gives "Group2".
	/// </summary>
	public virtual string getThumbnailGroupTitle(int groupIndex)
    {
		ThumbnailGroup group = getThumbnailGroup(groupIndex);
		DataSource source = (getThumbnail(groupIndex, 0).getImages());
		string title = null;
		if (group != null && group.getThumbnails().size() > 0 && source.content().size() > 0)
        {
			DataNode image = (DataNode)source.content().iterator().next();
			if (getModel().contains(ThumbnailBar.Model.groupTitle))
            {
				title = getGroupTitle(image);
			}
		}
        return (title == null || StringImpl.length(title) <= 0)
            ? ("Group" + StringImpl.valueOf(groupIndex))
            : title;
	}

	/// <summary>
	/// Joins the XML strings of the listed attributes with backslashes. Absent or empty attributes
	/// are skipped, and the trailing backslash is removed. Example: values CT and 3 give "CT\3".
	/// </summary>
	private string getGroupTitle(DataNode image)
    {
		if (!getModel().contains(ThumbnailBar.Model.groupTitle))
        {
			return null;
		}
		DataAttribute attribute = getModel().@get(ThumbnailBar.Model.groupTitle);
		string[] tags = (string[])attribute.toArray(new string[0]);
		if (tags == null)
        {
			return null;
		}
		string titile = "";
		for (int i = 0; i < tags.Length; i++)
        {
			int tag = getDicomTag(tags[i]);
			DataAttribute att = DataModelUtil.getAttributeFromImage(image, tag);
			if (att != null && att.size() > 0)
            {
				titile = titile + att.toXmlString() + "\\";
			}
		}
		if (titile != null && StringImpl.endsWith(titile, "\\"))
        {
			titile = StringImpl.substring(titile, 0, StringImpl.length(titile) - 1);
		}
		return titile;
	}

	/// <summary>
	/// Maps a button to an action from the model. Left defaults to "loadthumbnail" and right to
	/// "setspydata". Any other button gives "" and does nothing.
	/// </summary>
	public virtual void mouseAction(string button, int groupIndex, int nailIndex)
    {
		string action = "";
		if (StringImpl.equalsIgnoreCase(button, "left"))
        {
			action = getModel().getStringAt(ThumbnailBar.Model.leftClickPolicy, 0, "loadthumbnail");
		}
        else if (StringImpl.equalsIgnoreCase(button, "right"))
        {
			action = getModel().getStringAt(ThumbnailBar.Model.rightClickPolicy, 0, "setspydata");
		}
		// Matching is case-insensitive. Unknown actions are ignored.
		if (StringImpl.equalsIgnoreCase(action, "loadthumbnail"))
        {
			selectThumbnail(groupIndex, nailIndex);
		}
        else if (StringImpl.equalsIgnoreCase(action, "loadgroup"))
        {
			selectThumbnailGroup(groupIndex);
		}
        else if (StringImpl.equalsIgnoreCase(action, "setspydata"))
        {
			setThumbnailData(groupIndex, nailIndex);
		}
	}

	public virtual bool allowGroupButton()
    {
        bool rc;
        if (getModel() != null)
        {
            var s = getModel().getStringAt(ThumbnailBar.Model.allowGroupButton, 0, "false");
            if (StringImpl.equalsIgnoreCase(s, "true"))
            {
                rc = true;
            }
            else
            {
                rc = false;
            }

        }
        else
        {
            rc = false;
        }
		return rc;
	}

	public virtual bool areThumbnailGroupTitlesClickable()
    {
        bool rc;
        if (getModel() != null)
        {
            var s = getModel().getStringAt(ThumbnailBar.Model.titlePolicy, 0, "normal");
            if (StringImpl.equalsIgnoreCase(s, "clickable"))
            {
                rc = true;
            }
            else
            {
                rc = false;
            }

        }
        else
        {
            rc = false;
        }
		return rc;
	}

	/// <summary>
	/// Any titlePolicy except "none" shows titles, but without a model they are hidden.
	/// </summary>
	public virtual bool areThumbnailGroupTitlesVisible()
    {
        bool rc;
        if (getModel() != null)
        {
            var s = getModel().getStringAt(ThumbnailBar.Model.titlePolicy, 0, "normal");
            if (StringImpl.equalsIgnoreCase(s, "none"))
            {
                rc = false;
            }
            else
            {
                rc = true;
            }

        }
        else
        {
            rc = false;
        }
		return rc;
	}

	public virtual void selectThumbnail(int groupIndex, int nailIndex)
    {
		Thumbnail thumbnail = getThumbnail(groupIndex, nailIndex);
		if (thumbnail != null)
        {
			selectThumbnail(thumbnail);
		}
	}

	public virtual void selectThumbnailGroup(int groupIndex)
    {
		selectThumbnailGroup(getThumbnailGroup(groupIndex));
	}

	public virtual bool isThumbnailSelected(int groupIndex, int nailIndex)
    {
		Thumbnail thumbnail = getThumbnail(groupIndex, nailIndex);
        bool retval;
        if (thumbnail != null)
        {
			retval = thumbnail.getSelected();
        }
        else
        {
			retval = false;
        }
		return retval;
	}

	public virtual bool thumbnailHasActiveOutput(int groupIndex, int nailIndex)
    {
		bool rc = false;
		Thumbnail thumbnail = getThumbnail(groupIndex, nailIndex);
        if (thumbnail != null)
        {
			string p = getThumbnailPin(thumbnail);
			if (!StringImpl.equals(p, ""))
            {
				Iterator iOutputs = getOutputModels().iterator();
				while (iOutputs.hasNext())
                {
					DataSet output = (DataSet)iOutputs.next();
					string t = output.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
					// A thumbnail counts only when a bound output is also active.
					if (StringImpl.equals(t, p) && DataSetUtil.getBoolean(output, ThumbnailBar.Model.Output.active, false))
                    {
						rc = true;
						break;
					}
				}
			}
		}
		return rc;
	}

	public virtual void setThumbnailData(int groupIndex, int nailIndex)
    {
		Thumbnail thumbnail = getThumbnail(groupIndex, nailIndex);
		if (thumbnail != null)
        {
			setThumbnailData(thumbnail);
		}
	}

	/// <summary>
	/// Disconnects every output pin that no output model names. It holds the output port's lock
	/// while walking the pins.
	/// </summary>
	private void trimOutputs()
    {
		Port outputPort = port("#OutputPort");
		lock (outputPort)
		{
            List pins = outputPort.pins();
			Iterator iResults = pins.iterator();
			while (iResults.hasNext())
            {
                string pin = ((Pin)iResults.next()).name();
				if (getOutputModelForPin(pin) == null)
                {
					outputPort.disconnect(pin);
				}
			}
		}
	}

	/// <summary>
	/// Trims the output pins, then reconciles each output without forcing a refresh. Existing
	/// viewlets keep their content, and newly created ones are filled.
	/// </summary>
	private void reconcileOutputs()
    {
		trimOutputs();
        List oms = getOutputModels();
		if (oms == null)
        {
			return;
		}
		for (int i = 0; i < oms.size(); i++)
        {
			DataSet model = (DataSet)oms.get(i);
			this.reconcileOutput(model, false);
		}
	}

	/// <summary>
	/// Makes sure the output pin has a viewlet and fills it from the bound thumbnail. An existing
	/// pin is cleared and reused only when reconcileContent is true. A missing pin gets a new
	/// viewlet, and filling is forced. With no thumbnail pin the output stays empty.
	/// </summary>
	private void reconcileOutput(DataSet outputModel, bool reconcileContent)
    {
		string thumbPin = outputModel.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
		string outputPin = outputModel.getStringAt(ThumbnailBar.Model.Output.outputPin, 0, "");
		// An output model without an output pin cannot be wired.
		if (StringImpl.equals(outputPin, ""))
        {
			logger.warning("Invalid output pin:" + outputPin);
			return;
		}
		DataViewlet output = null;
        Port outputPort = port("#OutputPort");
        lock (outputPort)
		{
			if (outputPort.contains(outputPin))
            {
				if (reconcileContent)
                {
					output = (DataViewlet)outputPort.pin(outputPin).wire();
					// The comparator is applied again, because imageComparator may have changed
					// since the viewlet was created.
					output.setComparator(imageComparator);
					output.clear();
				}
			}
            else
            {
				output = new DataViewlet(imageComparator);
                outputPort.connect(outputPin, output);
				reconcileContent = true;
			}
		}
		// An unbound output keeps its just-created or just-cleared viewlet, which is empty.
		if (StringImpl.equals(thumbPin, ""))
        {
			return;
		}
		DataSource source = getThumbnailDataSource(thumbPin);
		if (source == null)
        {
			logger.warning("The DataSource was not found on thumbnail pin:" + thumbPin);
			return;
		}
		if (reconcileContent)
        {
			output.beginUpdate();
			Iterator states = source.content().iterator();
			while (states.hasNext())
            {
				DataNode node = (DataNode)states.next();
				// Only nodes not already present are added. DataView sources also pass their
				// presentation state.
				if (!output.contains(node))
                {
					DataNode state = null;
					if (source is DataView)
                    {
						state = ((DataView)source).presentation(node);
					}
					output.put(node, state);
				}
			}
			output.endUpdate();
		}
	}

	/// <summary>
	/// Unbinds an output whose bound thumbnail no longer fits its input pins.
	/// </summary>
	private void validateOutput(DataSet outputModel)
    {
		string thumbPin = outputModel.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
		if (StringImpl.equals(thumbPin, ""))
        {
			return;
		}
		Thumbnail thumbnail = getThumbnail(thumbPin);
		if (!validData(outputModel, thumbnail))
        {
			outputModel.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
		}
	}

	/// <summary>
	/// Out-of-range indexes give null rather than throwing.
	/// </summary>
	private ThumbnailGroup getThumbnailGroup(int groupIndex)
    {
        ThumbnailGroup rc;
		if (groupIndex >= 0 && groupIndex < thumbnailGroups.size())
        {
			rc = ((ThumbnailGroup)thumbnailGroups.get(groupIndex));
		}
        else
        {
            rc = null;
		}
        return rc;
	}

	private Thumbnail getThumbnail(int groupIndex, int nailIndex)
    {
		ThumbnailGroup group = getThumbnailGroup(groupIndex);
		Thumbnail rc;
        if (group != null && nailIndex >= 0 && nailIndex < group.getThumbnails().size())
        {
			rc = ((Thumbnail)group.getThumbnails().get(nailIndex));
		}
        else
        {
			rc = null;
		}
        return rc;
	}

	private void setThumbnailsGroupInfo()
    {
        for (int i = 0; i < thumbnailGroups.size(); i++)
        {
            ThumbnailGroup group = ((ThumbnailGroup)thumbnailGroups.get(i));
			for (int j = 0; j < group.getThumbnails().size(); j++)
            {
				Thumbnail thumbnail = (Thumbnail)group.getThumbnails().get(j);
				string thumbPin = getThumbnailPin(thumbnail);
				if (StringImpl.equals(thumbPin, ""))
                {
					continue;
				}
				DataSet model = getThumbnailModel(thumbPin);
				if (model != null)
                {
					// Records the group index and the position inside the group on the thumbnail's
					// model entry.
					model.setAt(ThumbnailBar.Model.Thumbnail.groupNumber, 0, i);
					model.setAt(ThumbnailBar.Model.Thumbnail.numberInGroup, 0, j);
				}
			}
		}
	}

	private Thumbnail getThumbnailFromSource(DataSource source)
    {
        for (int i = 0; i < thumbnailGroups.size(); i++)
        {
			ThumbnailGroup group = ((ThumbnailGroup)thumbnailGroups.get(i));
			for (int j = 0; j < group.getThumbnails().size(); j++)
            {
				Thumbnail thumbnail = (Thumbnail)group.getThumbnails().get(j);
				if (source == thumbnail.getImages())
                {
					return thumbnail;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first output model bound to this thumbnail's pin, or null.
	/// </summary>
	private DataSet getOutputFromThumbnail(Thumbnail thumbnail)
    {
		string thumbnailPin = getThumbnailPin(thumbnail);
		List oms = getOutputModels();
        for (int i = 0; i < oms.size(); i++)
        {
			DataSet model = (DataSet)oms.get(i);
			string pin = model.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (StringImpl.equals(pin, thumbnailPin))
            {
				return model;
			}
		}
		return null;
	}

    private ArrayList getArray(StringAttribute att)
    {
		ArrayList array = new ArrayList();
		if (att == null || att.size() == 0)
        {
			return array;
		}
		for (int j = 0; j < att.size(); j++)
        {
            array.add(((string)att.getAt(j)));
		}
		return array;
	}

	/// <summary>
	/// An output with no input pins accepts any thumbnail. Otherwise each of the thumbnail's input
	/// pins must be in the output's list. Example: output {a,b} accepts {a} and {a,b}, and rejects
	/// {c} and {a,b,c}.
	/// </summary>
	public virtual bool validData(DataSet outputModel, Thumbnail thumbnail)
    {
		DataAttribute inputPin = outputModel.@get(ThumbnailBar.Model.Output.inputPin);
		ArrayList pins = getArray((StringAttribute)inputPin);
		if (pins == null || pins.size() == 0)
        {
			return true;
		}
		ArrayList thumbPins = thumbnail.getInputPins();
		if (thumbPins == null || thumbPins.size() == 0)
        {
			logger.warning("No input pins specified for the Thumbnail");
			return false;
		}
		// A thumbnail with more pins than the output cannot fit.
		if (thumbPins.size() > pins.size())
        {
			return false;
		}
		for (int i = 0; i < thumbPins.size(); i++)
        {
			string pin = (string)thumbPins.get(i);
			if (!pins.contains(pin))
            {
				return false;
			}
		}
		return true;
	}

	public virtual List getThumbnailsFromOutput(DataSet outputModel)
    {
		return getThumbnailsFromOutput(outputModel, null);
	}

	/// <summary>
	/// Lists the unselected thumbnails that fit an unbound output. When a SOP is given, the first
	/// one holding that image is returned alone. The result is null when there are no thumbnails at
	/// all.
	/// </summary>
	public virtual List getThumbnailsFromOutput(DataSet outputModel, string sop)
    {
		if (thumbnails == null || thumbnails.size() == 0)
        {
			return null;
		}
		ArrayList matched = new ArrayList();
		string pin = outputModel.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
		// An output that is already bound gets an empty list.
		if (!StringImpl.equals(pin, ""))
        {
			return matched;
		}
		for (int k = 0; k < thumbnails.size(); k++)
        {
			Thumbnail thumb = (Thumbnail)thumbnails.get(k);
			if (thumb.getSelected())
            {
				continue;
			}
			if (!validData(outputModel, thumb))
            {
				continue;
			}
			if (sop == null || StringImpl.equals(sop, ""))
            {
				matched.add(thumb);
				continue;
			}
			DataSource images = thumb.getImages();
			Iterator iImgs = images.content().iterator();
			while (iImgs.hasNext())
            {
				var node = (DataNode)iImgs.next();
				// Tag 0x00080018 is the DICOM SOP Instance UID, compared case-insensitively.
				if (StringImpl.equalsIgnoreCase(node.getStringAt(0x00080018, 0, ""), sop))
                {
					matched.add(thumb);
					return matched;
				}
			}
		}
		return matched;
	}

	/// <summary>
	/// Chooses thumbnails for outputs by the model's initialPolicy: "bestfit", "customfit",
	/// "predefined", or anything else, which acts as "first". The result is false when there is no
	/// model.
	/// </summary>
	private bool updateSelectedThumbnails()
    {
		if (getModel() == null)
        {
			return false;
		}
        string policy = getModel().getStringAt(ThumbnailBar.Model.initialPolicy, 0, "first");
        bool retval;
        if (StringImpl.equalsIgnoreCase(policy, "bestfit"))
        {
			retval = updateSelectedThumbnailsBestFit();
        }
        else if (StringImpl.equalsIgnoreCase(policy, "customfit"))
        {
			retval = updateCustomSelectedThumbnails(this);
        }
        else if (StringImpl.equalsIgnoreCase(policy, "predefined"))
        {
			// "predefined" uses the per-output output2sop pairs when present. Otherwise it uses
			// one sopInstanceUid for all outputs.
			lornevia.data.model.SequenceAttribute att = (lornevia.data.model.SequenceAttribute)getModel().@get(
					ThumbnailBar.Model.output2sop);
            if (att == null || att.size() == 0)
            {
				string sop = getModel().getStringAt(ThumbnailBar.Model.sopInstanceUid, 0, null);
				retval = updateSelectedThumbnails(sop);
			}
            else
            {
				HashMap map = new HashMap();
				for (int i = 0; i < att.size(); i++)
                {
					DataSet pair = att.@get(i);
					// When two pairs name the same output pin, the later pair's SOP wins in the
					// map.
					map.put(pair.getStringAt(ThumbnailBar.Model.Output.outputPin, 0, ""), pair.getStringAt(ThumbnailBar.Model.Output2Sop.sop, 0, ""));
				}
				retval = updateSelectedThumbnails(map);
			}
		}
        else
        {
			retval = updateSelectedThumbnailsFirst();
        }
		return retval;
	}

	/// <summary>
	/// Asks the selectors in connection order and stops at the first one that reports a change.
	/// </summary>
	public virtual bool updateCustomSelectedThumbnails(ThumbnailBar thumbnailbar)
    {
        Iterator iSelectors = selectors.iterator();
        while (iSelectors.hasNext())
        {
            var selector = (CustomSelect)iSelectors.next();
            if (selector.updateCustomSelectedThumbnails(thumbnailbar))
            {
                return true;
            }
        }

        return false;
	}

	/// <summary>
	/// Picks the group whose thumbnails account for the most needy outputs, then fills the needy
	/// outputs that are left. Ties are sorted with the comparator and the last one is taken. If no
	/// group counts any output, every group ties at 0 and the last group after sorting is selected.
	/// </summary>
	private bool updateSelectedThumbnailsBestFit()
    {
		bool b = false;
        ArrayList oms = (ArrayList)getNeedyOutputs();
        if (oms.size() == 0)
        {
           return false;
        }
		ArrayList result = new ArrayList();
		int mostMatched = 0;
		Iterator iter1 = thumbnailGroups.iterator();
		while (iter1.hasNext())
        {
			ArrayList notmatched = new ArrayList(oms);
			ThumbnailGroup group = (ThumbnailGroup)iter1.next();
			Iterator iter2 = group.getThumbnails().iterator();
			while (iter2.hasNext())
            {
				Thumbnail thumb = (Thumbnail)iter2.next();
				DataSet o = getOutputFromThumbnail(thumb);
				if (notmatched.contains(o))
                {
					notmatched.remove(o);
					if (notmatched.size() == 0)
                    {
						break;
					}
				}
			}
			// Example: 3 needy outputs with 1 left unmatched give c = 2.
			int c = oms.size() - notmatched.size();
			if (c > mostMatched)
            {
				result.clear();
				result.add(group);
				mostMatched = c;
				continue;
			}
			if (c != mostMatched)
            {
				continue;
			}
			result.add(group);
		}
		if (result.size() > 0)
        {
			Collections.sort(result, getComparator());
			selectThumbnailGroup((ThumbnailGroup)result.get(result.size() - 1));
			b = true;
		}
		// The needy outputs are computed again, because the group selection may have bound some of
		// them.
		oms = (ArrayList)getNeedyOutputs();
		Iterator iter3 = oms.iterator();
		while (iter3.hasNext())
        {
			DataSet om = (DataSet)iter3.next();
			List matched = getThumbnailsFromOutput(om);
			if (matched != null && matched.size() > 0)
            {
				Collections.sort(matched, getComparator());
                selectThumbnail((Thumbnail)matched.get(matched.size() - 1));
				b = true;
			}
		}
		return b;
	}

	/// <summary>
	/// For each needy output, it binds the fitting thumbnail that holds the SOP. Without the SOP,
	/// or without a match, it binds the first fitting thumbnail.
	/// </summary>
	private bool updateSelectedThumbnails(string sopInstanceUid)
    {
		bool b = false;
		List oms = getNeedyOutputs();
		Iterator iter = oms.iterator();
		while (iter.hasNext())
        {
			DataSet om = (DataSet)iter.next();
			List matched = getThumbnailsFromOutput(om);
			if (matched != null && matched.size() > 0)
            {
				int index = ((sopInstanceUid == null) ? 0 : getThumbnailIndex(matched, sopInstanceUid));
				if (index == -1)
                {
					index = 0;
				}
				selectThumbnail((Thumbnail)matched.get(index));
				b = true;
			}
		}
		return b;
	}

	/// <summary>
	/// For each output pin, it binds the first fitting thumbnail that holds the mapped SOP. An
	/// empty SOP binds the first fitting thumbnail.
	/// </summary>
	private bool updateSelectedThumbnails(HashMap outputPin2Sop)
    {
		bool b = false;
		Iterator iter = outputPin2Sop.keySet().iterator();
		while (iter.hasNext())
        {
			string outputPin = (string)iter.next();
			string sop = (string)outputPin2Sop.get(outputPin);
			DataSet outputModel = getOutputModelForPin(outputPin);
			List matched = getThumbnailsFromOutput(outputModel, sop);
			if (matched != null && matched.size() > 0)
            {
                selectThumbnail((Thumbnail)matched.get(0), outputModel);
                b = true;
			}
		}
		return b;
	}

	/// <summary>
	/// Returns the list index of the first thumbnail that holds an image with this SOP Instance
	/// UID, or -1.
	/// </summary>
	private int getThumbnailIndex(List thumbnails, string sopInstanceUid)
    {
		if (sopInstanceUid == null || thumbnails.size() == 0)
        {
			return -1;
		}
		for (int i = 0; i < thumbnails.size(); i++)
        {
			Thumbnail thumb = (Thumbnail)thumbnails.get(i);
			DataSource ds = thumb.getImages();
			Collection images = ds.content();
			Iterator iImgs = images.iterator();
			while (iImgs.hasNext())
            {
				DataNode node = (DataNode)iImgs.next();
				if (StringImpl.equalsIgnoreCase(node.getStringAt(0x00080018, 0, ""), sopInstanceUid))
                {
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Sorts the fitting thumbnails per needy output and binds the first one by writing its pin
	/// directly. This path does not apply the multipleOutputsPerThumbnail check that
	/// selectThumbnail does.
	/// </summary>
	private bool updateSelectedThumbnailsFirst()
    {
		bool b = false;
        ArrayList oms = (ArrayList)getNeedyOutputs();
        Iterator iter = oms.iterator();
		while (iter.hasNext())
        {
			DataSet om = (DataSet)iter.next();
			List matched = getThumbnailsFromOutput(om);
			if (matched != null && matched.size() > 0)
            {
				Collections.sort(matched, getComparator());
				Thumbnail thumbnail = (Thumbnail)matched.get(0);
				string pin = getThumbnailPin(thumbnail);
				if (StringImpl.equals(pin, ""))
                {
					logger.error("No connection associated with the given DataSource is found");
				}
                else
                {
					om.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, pin);
					b = true;
				}
			}
		}
		return b;
	}

	/// <summary>
	/// Needy means active, spelled exactly "true", and not yet bound to a thumbnail pin.
	/// </summary>
	private List getNeedyOutputs()
    {
		ArrayList result = new ArrayList();
		List oms = getOutputModels();
		for (int i = 0; i < oms.size(); i++)
        {
			DataSet om = (DataSet)oms.get(i);
			string active = om.getStringAt(ThumbnailBar.Model.Output.active, 0, "false");
			if (!StringImpl.equals(active, "true"))
            {
				continue;
			}
			string tPin = om.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (!StringImpl.equals(tPin, ""))
            {
				continue;
			}
			result.add(om);
		}
		return result;
	}

	/// <summary>
	/// Unbinds every output bound to the thumbnail's pin. The selected flag is not changed here;
	/// updateThumbnailsSelection resyncs it from the bindings.
	/// </summary>
	public virtual void unselectThumbnail(Thumbnail thumbnail)
    {
		if (!thumbnail.getSelected())
        {
			return;
		}
		string pin = getThumbnailPin(thumbnail);
		if (StringImpl.equals(pin, ""))
        {
			logger.error("No connection associated with the given Thumbnail is found");
			return;
		}
        List oms = getOutputModels();
		for (int i = 0; i < oms.size(); i++)
        {
			DataSet om = (DataSet)oms.get(i);
			string t = om.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (!StringImpl.equals(t, pin))
            {
				continue;
			}
			om.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
		}
	}

	/// <summary>
	/// Public selection passes referenced = true, so the first fitting active output is taken even
	/// if it is already bound.
	/// </summary>
	public virtual void selectThumbnail(Thumbnail thumbnail)
    {
		selectThumbnail(thumbnail, true);
	}

    /// <summary>
    /// Unbinds every output bound to the given thumbnail pin.
    /// </summary>
    private void clearOutputModel(string thumbnailPin)
    {
		List oms = getOutputModels();
        for (var i = 0; i < oms.size(); i++)
        {
            var output = (DataSet)oms.get(i);
            var p = output.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (StringImpl.equals(p, thumbnailPin))
            {
				output.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			}
		}
	}

	/// <summary>
	/// Unbinds every output.
	/// </summary>
	private void clearOutputModel()
    {
        List oms = getOutputModels();
        for (var i = 0; i < oms.size(); i++)
        {
            var output = (DataSet)oms.get(i);
            var p = output.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (!StringImpl.equals(p, ""))
            {
				output.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			}
		}
	}

	/// <summary>
	/// Requires a model, because getModel() is used without a null check.
	/// </summary>
	public virtual bool isOutputConnected(string thumbnailPin)
    {
		bool b = false;
		DataSet model = getModel();
		if (!model.contains(ThumbnailBar.Model.output))
        {
			return b;
		}
		int size = model.@get(ThumbnailBar.Model.output).size();
		for (int i = 0; i < size; i++)
        {
			DataSet output = model.getDataSetAt(ThumbnailBar.Model.output, i);
			string tPin = output.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (StringImpl.equals(tPin, thumbnailPin))
            {
				return true;
			}
		}
		return b;
	}

	/// <summary>
	/// Binds the thumbnail to one fitting active output. With referenced set, the first fitting
	/// output is taken and its old binding overwritten. Without it, only an unbound output is
	/// taken. The result is false when no output was bound.
	/// </summary>
	private bool selectThumbnail(Thumbnail thumbnail, bool referenced)
    {
		bool b = false;
		string pin = getThumbnailPin(thumbnail);
		if (StringImpl.equals(pin, ""))
        {
			logger.error("No connection associated with the given DataSource is found");
			return false;
		}
		if (getModel() != null)
        {
			// "N" moves the thumbnail, clearing its other bindings first. "Ignore" refuses if it
			// is already bound. The default "Y" allows several outputs per thumbnail.
			string multGroup = getModel().getStringAt(ThumbnailBar.Model.multipleOutputsPerThumbnail, 0, "Y");
			if (StringImpl.equalsIgnoreCase(multGroup, "N"))
            {
				clearOutputModel(pin);
			}
            else if (StringImpl.equalsIgnoreCase(multGroup, "Ignore") && isOutputConnected(pin))
            {
				return false;
			}
		}
		ArrayList inputPins = thumbnail.getInputPins();
		List outputs = getActiveOutputs(inputPins);
		if (outputs == null || outputs.size() == 0)
        {
			return false;
		}
		DataSet om = null;
		if (referenced)
        {
			om = (DataSet)outputs.get(0);
		}
		else
        {
			for (int i = 0; i < outputs.size(); i++)
            {
				DataSet tem = (DataSet)outputs.get(i);
				if (StringImpl.equals(tem.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, ""), ""))
                {
					om = tem;
					break;
				}
			}
		}
		if (om != null)
        {
			om.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, pin);
			b = true;
		}
		return b;
	}

	private bool selectThumbnail(Thumbnail thumbnail, DataSet output)
    {
		if (output == null || thumbnail == null)
        {
			return false;
		}
		string pin = getThumbnailPin(thumbnail);
		if (StringImpl.equals(pin, ""))
        {
			logger.error("No connection associated with the given DataSource is found");
			return false;
		}
		// Existing bindings are cleared before the fit check, so a thumbnail that does not fit
		// ends up unbound.
		clearOutputModel(pin);
		ArrayList inputPins = thumbnail.getInputPins();
		if (!match(output, inputPins))
        {
			return false;
		}
		output.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, pin);
		return true;
	}

	/// <summary>
	/// Uses the same fit rule as validData: no input pins on the output accepts everything, and
	/// otherwise the thumbnail's pins must be a subset that is no larger.
	/// </summary>
	private bool match(DataSet model, ArrayList pins)
    {
		if (!model.contains(ThumbnailBar.Model.Output.inputPin) || model.@get(ThumbnailBar.Model.Output.inputPin).size() == 0)
        {
			return true;
		}
        DataAttribute att = model.@get(ThumbnailBar.Model.Output.inputPin);
        if (pins.size() > att.size())
        {
			return false;
		}
		ArrayList inputPins = getArray((StringAttribute)att);
        bool contains = true;
        for (int i = 0; i < pins.size(); i++)
        {
            string pin = (string)pins.get(i);
				if (!inputPins.contains(pin))
            {
                contains = false;
                break;
            }
        }
        return contains;
	}

	/// <summary>
	/// Filters the output models down to the active ones that fit the given input pins.
	/// </summary>
	private List getActiveOutputs(ArrayList pins)
    {
		List oms = getOutputModels();
		// Walking backwards lets entries be removed without shifting the ones still to visit.
		// getOutputModels returns a new list, so the model itself is not changed.
		for (int i = oms.size() - 1; i >= 0; i += -1)
        {
			DataSet output = (DataSet)oms.get(i);
			string active = output.getStringAt(ThumbnailBar.Model.Output.active, 0, java.lang.Boolean.FALSE.ToString());
			if (!StringImpl.equals(active, java.lang.Boolean.TRUE.ToString()))
            {
				oms.remove(output);
				continue;
			}
			if (!output.contains(ThumbnailBar.Model.Output.inputPin) || output.@get(ThumbnailBar.Model.Output.inputPin).size() == 0)
            {
				continue;
			}
			var att = output.@get(ThumbnailBar.Model.Output.inputPin);
			if (pins.size() > att.size())
            {
				oms.remove(output);
				continue;
			}
            var inputPins = getArray((StringAttribute)att);
			bool contains = true;
			for (int j = 0; j < pins.size(); j++)
            {
				var pin = (string)pins.get(j);
				if (!inputPins.contains(pin))
                {
					contains = false;
					break;
				}
			}
			if (!contains)
            {
				oms.remove(output);
			}
		}
		return oms;
	}

	public virtual void selectThumbnailGroup(ThumbnailGroup group)
    {
		if (group == null)
        {
			return;
		}
		else if (DataSetUtil.getBoolean(getModel(), ThumbnailBar.Model.multipleSelection, false))
        {
			// With multipleSelection on, each thumbnail of the group is bound with referenced =
			// true, and other groups are left untouched.
			Iterator iAll = group.getThumbnails().iterator();
			while (iAll.hasNext())
            {
				Thumbnail thumb = (Thumbnail)iAll.next();
				this.selectThumbnail(thumb, true);
			}
			return;
		}
		// Single-selection mode unbinds every other group, then binds each unselected thumbnail of
		// this group to a free output.
		for (int i = 0 ; i < thumbnailGroups.size(); i++)
        {
			ThumbnailGroup tmp = (ThumbnailGroup)thumbnailGroups.get(i);
			if (tmp == group)
            {
				continue;
			}
			unselectThumbnailGroup(tmp);
		}
		Iterator iter = group.getThumbnails().iterator();
		while (iter.hasNext())
        {
			Thumbnail thumb = (Thumbnail)iter.next();
			if (thumb.getSelected())
            {
				continue;
			}
			this.selectThumbnail(thumb, false);
		}
	}

	public virtual void unselectThumbnailGroup(ThumbnailGroup group)
    {
		if (group == null)
        {
			return;
		}
		List thumbs = group.getThumbnails();
		for (int i = 0; i < thumbs.size(); i++)
        {
			Thumbnail thumb = (Thumbnail)thumbs.get(i);
			unselectThumbnail(thumb);
		}
	}

	/// <summary>
	/// Replaces the spy viewlet's content with this thumbnail's images, without presentation
	/// states, inside one update batch.
	/// </summary>
	private void setThumbnailData(Thumbnail thumbnail)
    {
		DataSource source = thumbnail.getImages();
		DataViewlet spy = (DataViewlet)port("#SpyPort").pin("spy").wire();
		spy.beginUpdate();
		spy.clear();
		if (!source.content().isEmpty())
        {
			object[] images = source.content().toArray();
			for (int i = 0; i < images.Length; i++)
            {
				spy.put((DataNode)images[i], null);
			}
		}
		spy.endUpdate();
	}

	/// <summary>
	/// Contents events are coalesced into one posted delivery at a time. Other events are delivered
	/// at once.
	/// </summary>
	private void raiseEvent(ThumbnailBarEvent e)
    {
		if (e is ThumbnailBarContentsEvent)
        {
			if (!updatePosted)
            {
				updatePosted = true;
				postmaster.post(new ThumbnailBarCore.ThumbnailBarCoreRunnable(this));
			}
            return;
		}
        doRaiseEvent(e);
	}

	private void doRaiseEvent(ThumbnailBarEvent e)
    {
		if (multicaster.isEmpty())
        {
			return;
		}
		foreach (EventListener listener in multicaster.invocations())
        {
			((ThumbnailBarListener)listener).occurred(e);
		}
	}

	public virtual void addListener(ThumbnailBarListener listener)
    {
		if (listener == null)
        {
			return;
		}
		multicaster.add(listener);
	}

	public virtual void removeListener(ThumbnailBarListener listener)
    {
		if (listener == null)
        {
			return;
		}
		multicaster.remove(listener);
	}

	public virtual List getThumbnailGroups()
    {
		var list = thumbnailGroups;
		return list;
	}

	public virtual Comparator getComparator()
    {
		return comparator;
	}

	private void setComparator()
    {
		setThumbnailComparator();
		setImageComparator();
	}

	/// <summary>
	/// The model is whatever is wired on the model port's first pin, or null when nothing is wired.
	/// </summary>
	public virtual DataSet getModel()
    {
		var thePort = port("#ModelPort");
        DataSet device = thePort.count() <= 0 ? null : (DataSet)thePort.pin(0).wire();
        var rc = device;
        return rc; 
	}

	/// <summary>
	/// The old model is disconnected before the new one is connected, which drives ModelListener
	/// through disconnected then connected.
	/// </summary>
	public virtual void setModel(DataSet model)
    {
		DataSet selfModel = getModel();
		if (selfModel == model)
        {
			return;
		}
		if (selfModel != null)
        {
			port("#ModelPort").disconnect(selfModel);
		}
		if (model != null)
        {
			port("#ModelPort").connect(model);
		}
	}

	/// <summary>
	/// Unknown attribute names give -1.
	/// </summary>
	private static int getDicomTag(string name)
    {
		AttributeDefinition definition = infospace.getAttributeDefinition(name);
        return ((definition == null) ? -1 : definition.getTag());
	}

	/// <summary>
	/// Builds a new list of the output entries on each call. It is empty without a model or an
	/// output attribute.
	/// </summary>
	private List getOutputModels()
    {
		List array = new ArrayList();
		if (getModel() == null || !getModel().contains(ThumbnailBar.Model.output))
        {
			return array;
		}
		DataAttribute att = getModel().@get(ThumbnailBar.Model.output);
		if (att != null)
        {
			Iterator iter = att.iterator();
			while (iter.hasNext())
            {
				DataSet output = (DataSet)iter.next();
				array.add(output);
			}
		}
		return array;
	}

	private List getThumbnailModels()
    {
		List array = new ArrayList();
        if (getModel() == null || !getModel().contains(ThumbnailBar.Model.thumbnail))
        {
			return array;
		}
		var att = (SequenceAttribute)getModel().@get(ThumbnailBar.Model.thumbnail);
		if (att != null)
        {
			Iterator iter = att.iterator();
			while (iter.hasNext())
            {
				var model = (DataSet)iter.next();
				array.add(model);
			}
		}
		return array;
	}

	/// <summary>
	/// Returns the first output model whose outputPin equals the pin, or null.
	/// </summary>
	public virtual DataSet getOutputModelForPin(string pin)
    {
		List oms = getOutputModels();
		for (int i = 0; i < oms.size(); i++)
        {
			DataSet om = (DataSet)oms.get(i);
			if (StringImpl.equals(pin, om.getStringAt(ThumbnailBar.Model.Output.outputPin, 0, "")))
            {
                return om;
			}
		}
		return null;
	}

	private DataSource getThumbnailDataSource(string pin)
    {
		Port thumbPort = port("#ThumbnailPort");
		if (!thumbPort.contains(pin))
        {
			logger.warning("Invalid pin for the Thumbnail port connection: " + pin);
			return null;
		}
		return (DataSource)thumbPort.pin(pin).wire();
	}

	private DataSet getThumbnailModel(string pin)
    {
		Iterator iter = getThumbnailModels().iterator();
        while (iter.hasNext())
        {
			DataSet model = (DataSet)iter.next();
			if (StringImpl.equals(pin, model.getStringAt(ThumbnailBar.Model.Thumbnail.thumbnailPin, 0, "")))
            {
				return model;
			}
		}
		return null;
	}

	/// <summary>
	/// These attributes decide which images share a thumbnail. This method requires a model.
	/// </summary>
	private string[] getGroupingAttributes()
    {
		DataSet display = getModel().getDataSetAt(ThumbnailBar.Model.display, 0, null);
		lornevia.data.model.StringAttribute gAtt;
        if (display == null || !display.contains(ThumbnailBar.Model.Display.group))
        {
			return null;
		}
			gAtt = (StringAttribute)display.@get(ThumbnailBar.Model.Display.group);
        return (string[])gAtt.toArray(new string[0]);
	}

	/// <summary>
	/// These attributes decide which thumbnails share a group. This method requires a model.
	/// </summary>
	private string[] getDivisionAttributes()
    {
		DataSet display = getModel().getDataSetAt(ThumbnailBar.Model.display, 0, null);
        lornevia.data.model.StringAttribute gAtt;
        if (display == null || !display.contains(ThumbnailBar.Model.Display.division))
        {
			return null;
		}
        gAtt = (StringAttribute)display.@get(ThumbnailBar.Model.Display.division);
        return (string[])gAtt.toArray(new string[0]);
	}

	private bool valid(string thumbnailPin)
    {
        return getThumbnailModel(thumbnailPin) != null;
	}

    #region Local class ThumbnailBarCoreRunnable
    /// <summary>
    /// Posted by raiseEvent to deliver one contents event to all listeners.
    /// </summary>
    public class ThumbnailBarCoreRunnable: Runnable
    {
        #region Constructor
        public ThumbnailBarCoreRunnable(ThumbnailBarCore a)
        {
            this.that = a;
        }
        #endregion

        #region Method run
        public virtual void run()
        {
            that.doRaiseEvent(new ThumbnailBarContentsEvent(that));
            // The flag is cleared only after delivery. A contents event raised by a listener
            // during delivery finds updatePosted still true and is not posted again.
            that.updatePosted = false;
        }
        #endregion

        private ThumbnailBarCore that;
    }
    #endregion 
}

}
