/*
 * Links image viewers so that a point shown in one viewer is marked on related images supplied
 * through the input port. When a viewer attaches, an Activator is created for it, and each
 * activation site on that viewer gets an XRefActivation. The XRefActivation builds a toolkit cross
 * reference from the site image's raster and binds an inset to the viewer for each referenced
 * image that matches a template. Template maps from the shared model and from each site decide
 * which templates an image receives. Changes to the model, the input data views and the
 * presentation or image are funnelled through Absorber objects, which post their work to the
 * context's postmaster.
 */
namespace lornevia.imaging.viewer
{
	using System;
	using java.util;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.data.dicom;
	using lornevia.toolkit;
	using lornevia.toolkit.imaging;
	using lornevia.imaging.viewer.events;
	using lornevia.util;
	using lornevia.xml.xpath;

	/**
	 * This class provides a port to enable easy cross-referencing between
	 * connected Viewers. With templates you may specify which Images have
	 * corresponding contents. By pointing to a feature on one image the
	 * cross reference can indicate the corresponding feature on the
	 * referenced images.
	 *
	 * <p>The cross reference has two types of port/wire - the <TT>#DataPort</TT>
	 * of the attached Viewers, and its own <tt>#InputPort</tt>.
	 * Different types of port/wire connection enable quite different semantics.
	 <br><br>
	 #DataPort
	 When a Viewer is attached through its #DataPort, the cross reference makes
	 annotations (insets) on that Viewer for each activation site of the
	 cross reference model.
	 <br><br>
	 #InputPort
	 The #InputPort provides access to images that may be referenced from a
	 Viewer attached to this cross reference.
	*/
	public partial class CrossReference : PortalImpl, Actor, Attachable, Shadowable
	{
		// ---------------- Port(s) --------------------------------------

		/** Input port name - in a context this may be "#<att>InputPort</att>".
		 */
		public const System.String INPUT = "#InputPort";


		// ---------------- Static -----------------------------------

		public static readonly Port.Definition[] CONFORMANCE = new Port.Definition[] { new Port.Definition(INPUT, false, Port.Definition.Unlimited, Port.Definition.Anything) };



		// ----- Implementation ---|

		private readonly ContextAspectFactory aspectFactory;
		/// <summary>
		/// Shared cross-reference model; setModel passes it to the template map and to every
		/// Activator.
		/// </summary>
		private DataSet model;
		/// <summary>
		/// Keyed by attached Viewer, valued by that viewer's Activator; attached and detached keep
		/// at most one entry per viewer.
		/// </summary>
		private Map viewers;
		/// <summary>
		/// Keyed by input-port Pin, valued by the Indexer that InputPortListener.connected builds;
		/// getImages reads it to list a pin's images.
		/// </summary>
		private Map indexers;
		/// <summary>
		/// Model-level template map; each XRefActivation also keeps its own map for its site data
		/// and queries both.
		/// </summary>
		private TemplateMap templates;
		private const String LAYER_LINES = "Layer.lines";
		private const String LAYER_MARKERS = "Layer.markers";
		/// <summary>
		/// Shared absorber that re-runs reconfigureBase on every activation; repeated invoke calls
		/// before it runs collapse into one posted run.
		/// </summary>
		private readonly Absorber reflectAbsorber;
		private readonly Portal.Listener inputPortSink;
		private readonly DataSource.ChangeListener dataViewSink;


		/** Constructor.
		 */
		public CrossReference()
		: this(null)
		{
		}


		/** Full constructor.
		 *
		 * <p>The purpose of the constructor is to perform common function
		 * irrespective of the function of its specializations. The constructor
		 * creates data and registers all standard ports.
		 */
		public CrossReference(String context)
		: base(CONFORMANCE)
		{
			// The listener objects are created before any port listener is registered, so the
			// input port can deliver callbacks that reach them.
			reflectAbsorber = new ReflectAbsorber(this);
			inputPortSink = new InputPortListener(this);
			dataViewSink = new DataViewListener(this);

			Infoset.init();
			// A null context falls back to the "#ImagingContext" binding.
			if (context == null)
			context = "#ImagingContext";

			// The aspect factory must be bound before the input-port listener is added, because
			// InputPortListener.connected builds its Indexer from it.
			this.aspectFactory = (ContextAspectFactory)ContextBroker.bindToObject(context);
			port(INPUT).addListener(inputPortSink);

			viewers = new HashMap();
			indexers = new HashMap();
			templates = new TemplateMap(this);
		}


		/**
		 */
		public virtual DataSet getModel()
		{
			DataSet result = model;

			return result;
		}


		/**
		 */
		public virtual void setModel(DataSet model)
		{
			// Only a different reference triggers work; passing the current model again does
			// nothing, and null is passed on as is to the template map and each Activator.
			if (this.model != model)
			{
				this.model = model;
				templates.setModel(model);
				java.util.Iterator iter = viewers.values().iterator();
				while (iter.hasNext())
				{
					Activator thisActivator = (Activator)iter.next();
					thisActivator.setDataSet(model);
				}
			}
		}


		/**
		 * Callback method notifying annotator of a pin getting attached.
		 *
		 * This happens when the CrossRef is connected to a Viewer. Once
		 * the Viewer is connected we can make ActivationSets for each of the
		 * user-specified model sites.
		 */
		public virtual void attached(Pin pin)
		{
			if (pin != null)
			{
				Viewer thisViewer = (Viewer)pin.port().actor;
				// A second attach for a viewer already in the map is ignored, so each viewer has
				// exactly one Activator.
				if (viewers.containsKey(thisViewer) == false)
				{
					Activator activator = new Activator(this,
					thisViewer.port("#DataPort"), pin);

					// Set non-recursive becuase we deal with sub-changes
					// manually. This means model events fire at the level of
					// individual cross-refs (not the <Activation>). As a
					// result, Activations get notified of changes like
					// reset on point list - not just one child is removed
					// and another added.
					activator.setRecursive(false);

					// The Activator goes into the map before it receives the model, so activations
					// it creates from setDataSet can already be found through viewers.
					viewers.put(thisViewer, activator);
					activator.setDataSet(model);
				}
			}
		}


		/**
		 * Called when a Viewer detaches from this instance.
		 *
		 * <p>This is important to deal with in the context of a long-running tool
		 * (such as the aggragation of Viewers into a tool or dialog) since we
		 * need to deactivate any existing activations when the view is
		 * deactivated or closed.
		 *
		 */
		public virtual void detached(Pin pin)
		{
			if (pin != null)
			{
				Viewer thisViewer = (Viewer)pin.port().actor;
				// Removing the viewer first means later model changes and reconfigure passes no
				// longer reach this Activator.
				Activator thisActivator =
				(Activator)viewers.remove(thisViewer);

				if (thisActivator != null)
				{
					// Clearing the data set stops model events for this viewer; the loop then
					// disposes every XRefActivation still stored as site data, skipping sites with
					// none.
					thisActivator.setDataSet(null);

					Iterator iter = thisActivator.iterator();
					while (iter.hasNext())
					{
						XRefActivation xrefActivation = (XRefActivation)
						thisActivator.getSiteData((ActivationSet.Site)iter.next());
						if (xrefActivation == null)
						continue;
						xrefActivation.dispose();
					}
				}
			}
		}


		//// Static methods.
		public static Logger logger()
		{
			Logger retValue;


			retValue = Logger.getLogger("lornevia.imaging.viewer");
			return retValue;
		}


		// For data (var) lookup - needed for interface compliance
		public virtual lornevia.data.model.Context context()
		{
			lornevia.data.model.Context result = aspectFactory;

			return result;
		}


		private void reconfigure(Pin pin, DataSource.ChangeEvent @event)
		{
			// Passes the pin and event to every Activator; see the three-argument overload for the
			// per-site work.
			java.util.Iterator iter = viewers.values().iterator();
			while (iter.hasNext())
			{
				reconfigure(pin, @event, (Activator)iter.next());
			}
		}


		private void reconfigure(Pin pin, DataSource.ChangeEvent @event, Activator activator)
		{
			if (activator == null)
			return;

			// Each site whose data is an XRefActivation re-evaluates whether it references this
			// pin; sites with no data are skipped.
			Iterator iter = activator.iterator();
			while (iter.hasNext())
			{
				ActivationSet.Site site = (ActivationSet.Site)iter.next();
				XRefActivation xrefActivation = (XRefActivation)activator.getSiteData(site);
				if (xrefActivation == null)
				continue;
				xrefActivation.reconfigureReference(pin, @event);
			}
		}


		public virtual DataSet[] getImages(Pin pin)
		{
			DataSet[] retValue;


			// Returns an empty array when the pin is null, has no wire, or has no Indexer yet, so
			// callers can loop without null checks.
			if ((pin == null) || (pin.wire() == null))
			{
				retValue = new DataSet[0];
			}
			else
			{
				DataView renderer = (DataView)pin.wire();
				Indexer indexMap = (Indexer)indexers.get(pin);

				if (indexMap == null)
				{
					retValue = new DataSet[0];
				}
				else
				{
					// The array length comes from the point indices of dimension 0, and each entry
					// i is the renderer's image at the Indexer's point i.
					int[] map = indexMap.getPointIndices(0);
					retValue = new DataSet[map.Length];

					for (int i = 0; i < map.Length; i++)
					{
						retValue[i] = renderer.image(indexMap.point(i));
					}
				}
			}

			return retValue;
		}


		//// Setup a graphiclayer if absent.
		public static void setupGraphicLayer(lornevia.data.model.DataSet ps,
		String layer, int order)
		{
			if (ps == null)
			return;

			// A layer dataset is added when the presentation has no tag 0x00700060 at all, or has
			// it but no GraphicLayer with this exact layer name; an existing layer with the same
			// name is left alone, so repeated calls do not duplicate it.
			if ((ps.contains(0x00700060) == false)
			|| (ps.select(".//Dicom.graphicLayerSequence/" +
			"dicom.GraphicLayer[dicom:graphicLayer='" + layer + "']").Length
			== 0))
			{
				lornevia.data.model.DataSet neldset =
				ContextBroker.infospace().createDataSet(Dicom.GraphicLayer);
				neldset.setAt(0x00700002, 0, layer);
				neldset.setAt(0x00700062, 0, order);
				ps.add(0x00700060, neldset);
			}
		}

		// Shadowable //////////
		public virtual java.lang.Class getActorClass()
		{
			java.lang.Class retValue;


			// The shadow framework uses this class to build shadow actors; XRefShadowActor applies
			// the model that getModel(activation) returns.
			retValue = java.lang.Class.FromType(typeof(XRefShadowActor));
			return retValue;
		}

		// Shadowable //////////
		public virtual lornevia.data.model.DataSet getModel(Viewer.Activation activation)
		{
			lornevia.data.model.DataSet retValue;


			// Searches the attached viewers for one whose data port has a pin with the
			// activation's pin name, and returns the shadow model of the first matching site that
			// has an XRefActivation, or null if none does.
			Iterator itr = viewers.keySet().iterator();
			while (itr.hasNext())
			{
				Viewer viewer = (Viewer)itr.next();
				// Viewers without a like-named data-port pin cannot own this activation and are
				// skipped.
				if (viewer.port("#DataPort").pin(activation.pin().name())
				== null)
				continue;

				lornevia.data.model.DataNode image = null;
				lornevia.data.model.DataNode presentation = null;
				DataView renderer = (DataView)activation.pin().wire();
				image = renderer.image(activation.point());
				presentation = renderer.presentation(activation.point());

				Activator activator = (Activator)viewers.get(viewer);
				// The Site is rebuilt from this viewer's pin plus the image and presentation at
				// the activation point, so the lookup depends on Site equality over those three
				// values.
				XRefActivation xrefActivation = (XRefActivation)
				activator.getSiteData(
				new ActivationSet.Site(viewer.port("#DataPort").pin
				(activation.pin().name()), image, presentation));

				if (xrefActivation == null)
				continue;
				else
				{
					lornevia.data.model.DataSet shadow = xrefActivation.getShadowModel();

					retValue = shadow;
					return retValue;
				}
			}

			retValue = null;


			return retValue;
		}


		public sealed class Model
		{
			public static readonly System.String Name = "crossReference:CrossReference";


			////////// Infoset ////////// 

			public const int activation	= 1074221088;

			public const int lf		= 1074221861;

			public const int map		= 1074221872;

			////////// Templates ////////// 
			private static readonly DataSet templateCache = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(CrossReference)), "CrossReference.model", "CrossReference.graft", "crossreference.xml");


			/// <summary>
			/// Each caller gets its own copy, so edits never reach the cached template; null is
			/// returned when the resource could not be loaded.
			/// </summary>
			public static DataSet template()
			{
				return (templateCache != null) ? (DataSet)templateCache.copy() : null;
			}


			public sealed class Activation
			{
				public static readonly System.String Name = Config.Activation;

				////////// Infoset ////////// 

				public const int pin		= 1074221066;

				public const int point	= 1074221067;

				public const int intersection	= 1074221840;

				public const int referencePins	= 1074221841;

				public const int frozen	= 1074221842;

				public const int crossHairGap	= 1074221843;
				/// <summary>
				/// Unlike the other tags, this one is looked up by name in the infoset when the
				/// class initialises.
				/// </summary>
				public static readonly int crossHairMarkSize = CrossReference.Infoset.tag("crossHairMarkSize");


				public Activation()
				{
				}


				public class IntersectionType
				{
					public static String LINE = "LINE";
					public static String THICKNESS = "THICKNESS";
					public static String SURFACE = "SURFACE";
					public static String CROSSHAIR = "CROSSHAIR";


					public IntersectionType()
					{
					}
				}


				public sealed class XReference
				{
					public static readonly System.String Name = "crossReference:XReference";


					public XReference()
					{
					}


					public sealed class Aspect
					{
						/** Image */
						public const int Image			= 0;

						public const int IntersectionType	= 1;

						public const int XRef			= 2;

						public const int ShadowModel		= 3;
					}
				}
			}

			public sealed class Template
			{
				public static readonly System.String Name = "crossReference:Template";
				public static System.Int32 name = 1074221056;


				public Template()
				{
				}
			}

			////////// Mapping //////////
			public sealed class Map
			{
				public static readonly System.String Name = "crossReference:Map";

				////////// Infoset ////////// 

				public const int expression	= 1074221873;

				public const int templates	= 1074221874;

				public const int @override		= 1074221875;


				public Map()
				{
				}
			}
		}


		/**
		 */
		public sealed class Infoset
		{
			////////// Statics //////////

			/** The cross reference infoset.
			*/
			public static readonly lornevia.data.model.Infoset instance = ContextBroker.infospace().getInfosetByPrefix(prefix());


			/** Obtain the standard namespace prefix for the Crossref -
			 * <tt>crossReference</tt>.
			 *
			 * @return The standard Crossref <att>infoset</att> prefix -
			 * <tt>crossReference</tt>.
			 */
			public static String prefix()
			{
				String retValue;


				retValue = "crossReference";
				return retValue;
			}


			/** Register the CrossRef infoset using the default prefix.
			 *
			 * <p>This method is defined explicitly since referring to the
			 * Infoset <seealso>#prefix</seealso> method tag would cause the
			 * static intialization order problems.
			 */
			public static void init()
			{
			}


			public static int tag(String name)
			{
				int retValue;


				// Resolves an attribute name to its tag through the cross-reference infoset.
				retValue = instance.getAttributeDefinition(name).getTag();
				return retValue;
			}
		}


		/// <summary>
		/// Coalesces work: invoke posts the absorber to the context's "#Postmaster" only when it is
		/// not already pending, and run clears the flag after execute, so bursts of invoke calls
		/// lead to one execute.
		/// </summary>
		private abstract class Absorber: java.lang.Runnable
		{
			private bool busy = false;


			public abstract void execute();


			public abstract ContextAspectFactory context();


			/// <summary>
			/// While busy, later calls return at once; the work already posted will see the latest
			/// state when it runs.
			/// </summary>
			public virtual void invoke()
			{
				if (busy)
				return;
				busy = true;
				((Postable)context().get("#Postmaster"))
				.post(this);
			}


			/// <summary>
			/// The busy flag is cleared only after execute returns, so invoke calls made during
			/// execute are dropped.
			/// </summary>
			public void run()
			{
				execute();
				busy = false;
			}
		}


		/// <summary>
		/// ActivationSet for one viewer's data port; it creates an XRefActivation for each
		/// activated site and routes activation attribute changes to it.
		/// </summary>
		internal class Activator: ActivationSet
		{
			public readonly Viewer viewer;
			public readonly Pin pin;
			private CrossReference annotator;

			public Activator(CrossReference annotator, Port port, Pin pin)
			: base(port)
			{
				this.annotator = annotator;

				this.viewer = (Viewer)pin.port().actor;
				this.pin = pin;
			}

			/// <summary>
			/// The returned XRefActivation becomes the site's data, which getSiteData returns
			/// elsewhere in this class.
			/// </summary>
			public override System.Object activate(Site site)
			{
				System.Object retValue;


				XRefActivation xrefActivation = new XRefActivation(annotator, this, site);
				retValue = xrefActivation;
				return retValue;
			}


			/// <summary>
			/// The cookie is the XRefActivation made by activate; null cookies are ignored.
			/// </summary>
			public override void deactivate(ActivationSet.Site site,
			System.Object cookie)
			{
				XRefActivation xrefActivation = (XRefActivation)cookie;

				if (xrefActivation != null)
				xrefActivation.dispose();
			}


			public override void reflect(StateChangeEvent @event)
			{
				// Only changes whose origin is an activation dataset are handled; each attribute
				// change is routed by tag to the site's XRefActivation.
				if (origin().name().Equals(Config.Activation))
				{
					ActivationSet.Site site = getSite(origin());
					XRefActivation xrefActivation = (XRefActivation)getSiteData(site);

					for (int i = 0; i < @event.size(); i++)
					{
						StateChange change = @event.get(i);
						if (!(change is AttributeStateChange))
						continue;

						int tag = ((AttributeStateChange)change).tag();
						switch (tag)
						{
							case Model.Activation.intersection:
							{
								if (xrefActivation != null)
								xrefActivation.updateReferences(tag);
								break;
							}

							case Model.Activation.frozen:
							{
								if (xrefActivation != null)
								xrefActivation.updateReferences(tag);
								break;
							}

							case Model.Activation.crossHairGap:
							{
								if (xrefActivation != null)
								xrefActivation.updateReferences(tag);
								break;
							}

							case Model.Activation.referencePins:
							{
								if (xrefActivation != null)
								xrefActivation.reconfigureBase();
								break;
							}

							// Any other attribute change rebuilds every activation's base through
							// the shared ReflectAbsorber rather than just this site.
							default:
							{
								annotator.reflectAbsorber.invoke();
								break;
							}
						}
					}
				}
			}
		}


		private class ReflectAbsorber: Absorber
		{
			private CrossReference annotator;

			/// <summary>
			/// Runs on the postmaster; calls reconfigureBase on every XRefActivation of every
			/// attached viewer and skips sites without one.
			/// </summary>
			public override void execute()
			{
				java.util.Iterator itr = annotator.viewers.values().iterator();
				while (itr.hasNext())
				{
					Activator viewerActivator = (Activator)itr.next();
					java.util.Iterator activationItr = viewerActivator.iterator();

					while (activationItr.hasNext())
					{
						XRefActivation activation = (XRefActivation)
						viewerActivator.getSiteData((ActivationSet.Site)activationItr.next());
						if (activation == null)
						continue;

						activation.reconfigureBase();
					}
				}
			}

			public override ContextAspectFactory context()
			{
				ContextAspectFactory retValue;


				retValue = annotator.aspectFactory;
				return retValue;
			}

			public ReflectAbsorber(CrossReference annotator)
			{
				this.annotator = annotator;
			}
		}


		/// <summary>
		/// Carries one pin and data-view change event into reconfigure; DataViewListener makes a
		/// new instance per event, so its busy flag only guards that single instance.
		/// </summary>
		private class ReferenceAbsorber: Absorber
		{
			public Pin pin;
			public DataSource.ChangeEvent @event;
			private CrossReference annotator;

			public ReferenceAbsorber(CrossReference annotator, Pin pin,
			DataSource.ChangeEvent @event)
			{
				this.annotator = annotator;

				this.pin = pin;
				this.@event = @event;
			}

			public override void execute()
			{
				annotator.reconfigure(pin, @event);
			}

			public override ContextAspectFactory context()
			{
				ContextAspectFactory retValue;


				retValue = annotator.aspectFactory;
				return retValue;
			}
		}


		private partial class TemplateMap
		{
			public CrossReference annotator;
			public DataSentry model;
			public HashMap templateMap;
			public ArrayList mappingAttributes;


			public TemplateMap(CrossReference annotator)
			{
				templateMap = new HashMap();
				mappingAttributes = new ArrayList();
				this.annotator = annotator;
				// The sentry tracks the model without recursion, and the qualifier drops
				// activation datasets, so edits to activations do not rebuild the template map.
				model = new DataDomainSentry(
				new NonActivationQualifier(this));

				model.setRecursive(false);
				model.addListener(new ModelChangeListener(this));
			}


			public virtual void setModel(DataSet model)
			{
				// Rebuilds only when the model reference changes.
				if (this.model.getDataSet() != model)
				{
					this.model.setDataSet(model);
					reconfigure();
				}
			}


			private void reconfigure()
			{
				// Does nothing when there is no model or it has no map entries; in that case the
				// existing templateMap is kept rather than cleared.
				if ((model.getDataSet() == null) ||
				(model.getDataSet().contains(
				Model.map) == false))
				return;
				templateMap.clear();

				DataSet[] maps = (DataSet[])
				model.getDataSet().get(Model.map).toArray();

				for (int idx = 0; idx < maps.Length; idx++)
				{
					// A map without an expression gets the empty string, which
					// TemplateExpression.match treats as matching every non-null image.
					String xpath = "";

					if (maps[idx].contains(Model.Map.expression))
					xpath = maps[idx].getStringAt(Model.Map.expression, 0, "");

					TemplateExpression testExpression = new TemplateExpression(this, xpath);
					java.util.ArrayList templates = new java.util.ArrayList();
					// A nonzero override value, default 0, marks the expression as overriding.
					testExpression.@override =
					(maps[idx].getIntAt(Model.Map.@override, 0, 0) == 0) ? false : true;

					if (maps[idx].contains(Model.Map.templates))
					{
						String[] names = (String[])maps[idx].get(Model.Map.templates)
						.toArray();

						for (int nIdx = 0; nIdx < names.Length; nIdx++)
						{
							// Each template name is resolved by selecting Template datasets with
							// that config:name anywhere in the annotator's model; all matches
							// contribute their datasets under tags 0x00700009 and 0x00700008, in
							// that order.
							DataEntity[] matches = annotator.getModel().select(
							".//" + Model.Template.Name
							+ "[config:name='" + names[nIdx] + "']");

							for (int mIdx = 0; mIdx < matches.Length; mIdx++)
							{
								if (((DataSet)matches[mIdx]).contains(0x00700009))
								{
									templates.addAll(java.util.Arrays.asList((DataSet[])
									((DataSet)matches[mIdx]).get(0x00700009).toArray()));
								}
								if (((DataSet)matches[mIdx]).contains(0x00700008))
								{
									templates.addAll(java.util.Arrays.asList((DataSet[])
									((DataSet)matches[mIdx]).get(0x00700008).toArray()));
								}
							}
						}
					}

					// Each map entry becomes one key, so two maps with the same expression text
					// still produce two entries.
					templateMap.put(testExpression, templates);
				}

				// After the map changes, every activation rebuilds its base so the new template
				// choice reaches the insets.
				annotator.reflectAbsorber.invoke();
			}


			/// <summary>
			/// Appends the template lists of every expression that matches the image. A matching
			/// override expression first clears what was gathered, then adds its own list and
			/// stops, so it wins over earlier entries; entries are visited in HashMap order.
			/// Callers pass the model-level map first and the site map second, so a site-level
			/// override can replace model-level templates.
			/// </summary>
			public virtual void getTemplates(DataSet image, List templates)
			{
				if (templateMap.size() == 0)
				return;

				Iterator itr = templateMap.entrySet().iterator();
				while (itr.hasNext())
				{
					Map.Entry entry = (Map.Entry)itr.next();
					TemplateExpression expression = (TemplateExpression)entry.getKey();

					if (expression.match(image) == false)
					continue;

					// With override, the list is cleared, including templates added by an earlier
					// getTemplates call on the same list.
					if (expression.@override)
					templates.clear();

					templates.addAll((List)entry.getValue());

					if (expression.@override)
					break;
				}
			}


			private partial class TemplateExpression
			{
				public String xpath;
				public String attr;
				public String value;
				public XPathExpression xpathExp;
				public bool @override = false;
				private TemplateMap owner;

				public virtual bool parse(String @string)
				{
					bool retValue;


					if (@string.Equals(""))
					{
						retValue = true;
					}
					else
					{
						// Parses the form name[attr='value']. For "x[Modality='CT']", '[' is at 1
						// and '=' at 10, so attr is "Modality"; the quotes are at 11 and 14, so
						// value is "CT", and the character at 15 must be ']'.
						int start = @string.IndexOf('[');
						int stop = @string.IndexOf('=');

						if ((start < 0) || (stop < 0))
						{
							retValue = false;
						}
						else
						{
							attr = @string.Substring(start + 1, stop - (start + 1));

							start = @string.IndexOf('\'', stop);
							stop = @string.IndexOf('\'', start + 1);

							if ((start < 0) || (stop < 0))
							{
								retValue = false;
							}
							else
							{
								value = @string.Substring(start + 1, stop - (start + 1));

								// Any text after the closing quote other than ']' makes the parse
								// fail.
								if (@string[stop + 1] == ']')
								retValue = true;
								else
								retValue = false;
							}
						}
					}

					return retValue;
				}


				/// <summary>
				/// Checks in order: a null image never matches, an empty expression always matches,
				/// a set attr compares the image's attribute as a DCM string with value, and
				/// otherwise the compiled XPath must select at least one node.
				/// </summary>
				public virtual bool match(DataSet image)
				{
					bool retValue;


					if (image == null)
					{
						retValue = false;
					}
					else if (xpath.Equals(""))
					{
						retValue = true;
					}
					else if (attr.Equals("") == false)
					{
						DataAttribute value = image.get(attr);
						if (value == null)
						{
							retValue = false;
						}
						else
						{
							// Each attribute definition used in a comparison is recorded once;
							// ImageAttributeListener later reacts only to changes of recorded
							// attributes.
							if (owner.mappingAttributes.contains(value.definition()) == false)
							owner.mappingAttributes.add(value.definition());

							retValue = this.value.Equals(value.toDcmString());
						}
					}
					else if ((xpathExp != null)
					&& (image.select(xpathExp).Length > 0))
					{
						retValue = true;
					}
					else
					{
						retValue = false;
					}

					return retValue;
				}
			}


			public class NonActivationQualifier: DataDomainSentry.Qualifier
			{
				private TemplateMap owner;

				public virtual bool belongs(DataSet dataset, DataSet parent)
				{
					// Activation datasets are kept out of the template sentry's domain.
					bool retValue = !dataset.name().Equals(Config.Activation);

					return retValue;
				}

				public NonActivationQualifier(TemplateMap owner)
				{
					this.owner = owner;
				}
			}


			public class ModelChangeListener: lornevia.data.model.StateChangeListener
			{
				private TemplateMap owner;


				public virtual void occurred(System.Object source, StateChangeEvent @event)
				{
					int tag;


					// Attribute changes on activation tags and on crossHairMarkSize are ignored
					// here, since activations handle them; the first other attribute change
					// rebuilds the template map and ends handling of the event.
					for (int i = 0; i < @event.size(); i++)
					{
						StateChange change = @event.get(i);
						if (!(change is AttributeStateChange))
						continue;
						tag = ((AttributeStateChange)change).tag();
						switch (tag)
						{
							case Model.activation:
							case Model.Activation.intersection:
							case Model.Activation.frozen:
							case Model.Activation.crossHairGap:
							case Model.Activation.referencePins:
							{
								break;
							}

							default:
							{
								// crossHairMarkSize is not a constant, so it cannot be a case
								// label and is tested in the default branch.
								if (tag == Model.Activation.crossHairMarkSize)
								break;

								owner.reconfigure();
								return;
							}
						}
					}
				}

				public ModelChangeListener(TemplateMap owner)
				{
					this.owner = owner;
				}
			}
		}


		/**
		 * The "master" shadow actor - inherit from this one when you want to
		 * create additional custom shadows.
		 */
		public class XRefShadowActor : ShadowActor
		{
			public override void applyShadowModel()
			{
				// Uses the inherited model, pin and point; if any is null nothing is applied.
				if (((model == null) || (dvpin == null)) || (point == null))
				return;

				DataView dv = (DataView)dvpin.wire();
				DataNode node = dv.image(point);

				if (node != null)
				{
					DataSet kp = dv.presentation(point);
					CrossReference.setupGraphicLayer(kp, CrossReference.LAYER_LINES, 0);
					CrossReference.setupGraphicLayer(kp, CrossReference.LAYER_MARKERS, 1);
					// The graphic layers are set up before the model is added under tag
					// 0x00700001, so the lines and markers layers exist with orders 0 and 1.
					kp.add(0x00700001, model);
				}
			}
		}


		public partial class XRefActivation
		{
			public readonly ActivationSet.Site site;
			public readonly CrossReference annotator;
			public readonly lornevia.data.model.Context context;
			public readonly DataSentry presentationSentry;
			public readonly DataSentry imageSentry;
			/// <summary>
			/// Per referenced image, the XReference inset bound to the viewer; entries are added
			/// only for images that matched at least one template.
			/// </summary>
			public Map insets;
			/// <summary>
			/// Per referenced image, the template list last applied to its inset, used to detect
			/// when the match changes.
			/// </summary>
			public Map matchingTemplates;
			/// <summary>
			/// Per referenced image, the input pins that supply it; an image stays connected while
			/// its list is non-empty.
			/// </summary>
			public Map image2pins;
			/// <summary>
			/// Site-level template map whose model is this site's activation data.
			/// </summary>
			private TemplateMap templates;
			public lornevia.toolkit.imaging.CrossReference xref;
			public lornevia.toolkit.imaging.CrossReference.IntersectionType intersectionType;
			public static readonly double[] UNITY = new double[]
			{1f,1f,1f};
			private readonly lornevia.data.model.StateChangeListener presentationChanged;
			private readonly lornevia.data.model.StateChangeListener imageChanged;
			private readonly ActionListener viewerListener;
			private readonly Absorber gapAbsorber;
			/// <summary>
			/// Attribute tags whose changes on a referenced image never trigger a template recheck.
			/// </summary>
			public static int[] excludedImageAtributes = new int[]
			{
				Model.Activation.frozen,
				Model.Activation.crossHairGap,
				Model.Activation.intersection,
				Model.Template.name
			};
			public lornevia.data.model.StateChangeListener imageSink;


			internal XRefActivation(CrossReference annotator, Activator activator,
			ActivationSet.Site site)
			{
				// The presentation sentry only tracks presentation-state and displayed-area
				// datasets, so PresentationChangeListener sees changes there alone.
				presentationSentry = new DataDomainSentry(
				new PresentationQualifier(this));

				imageSentry = new DataSentry();
				intersectionType = lornevia.toolkit.imaging.CrossReference.IntersectionType.Line;
				presentationChanged = new PresentationChangeListener(this);
				imageChanged = new ImageChangeListener(this);
				viewerListener = new ViewerActionListener(this);
				gapAbsorber = new GapAbsorber(this);
				imageSink = new ImageAttributeListener(this);

				this.annotator = annotator;
				this.activator = activator;
				context = activator.viewer.context();
				this.site = site;
				presentationSentry.addListener(presentationChanged);
				imageSentry.addListener(imageChanged);
				insets = Collections.synchronizedMap(new HashMap());
				matchingTemplates = Collections.synchronizedMap(new HashMap());
				// The site template map is given the site data before connectBase, so the first
				// insets are built from both template maps.
				templates = new TemplateMap(annotator);
				image2pins = Collections.synchronizedMap(new HashMap());
				templates.setModel(activator.getDataSet(site));
				connectBase();
			}


			public virtual void dispose()
			{
				presentationSentry.removeListener(presentationChanged);
				imageSentry.removeListener(imageChanged);
				this.activator.viewer.removeListener(viewerListener);
				disconnectBase();
			}


			public virtual bool active()
			{
				bool retValue;
				{
					if (xref == null)
					{
						retValue = false;
					}
					else
					{
						retValue = true;
					}
				}

				return retValue;
			}


			public virtual void reconfigureBase()
			{
				disconnectBase();
				connectBase();
			}


			/// <summary>
			/// Without a raster aspect on the site image, only the image is watched, so
			/// ImageChangeListener can call reconfigureBase once the raster aspect changes.
			/// </summary>
			private void connectBase()
			{
				Raster raster = (Raster)
				(site.image.aspects(context))
				.get(1074598148);

				if (raster == null)
				{
					imageSentry.setDataSet(site.image);
				}
				else
				{
					// With a raster, a toolkit cross reference is built on it; the pixel spacing
					// falls back to UNITY (1,1,1) when the image gives none.
					xref = lornevia.toolkit.imaging.CrossReference.newInstance
					((ImagingConnection)raster.connection);
					xref.setBasis(raster);
					xref.setBasisPixelSize(ImagingUtility.getPixelSpacing
					(site.image, UNITY));

					// References are connected before the intersection type is applied, so
					// updateReferences can push the type to all insets that were just created.
					connectReferences(true);
					updateReferences(Model.Activation.intersection);

					// The presentation sentry has a data set only when the crosshair type is
					// active; otherwise setupGraphicLayer receives null and returns at once.
					setupGraphicLayer(presentationSentry.getDataSet(),
					LAYER_LINES, 0);

					setupGraphicLayer(presentationSentry.getDataSet(),
					LAYER_MARKERS, 1);
				}
			}


			private void adjustCrossHairGap()
			{
				gapAbsorber.invoke();
			}


			private Viewer.Cell getCell()
			{
				// Finds the viewer cell whose data point on the site pin renders the site's
				// presentation; returns null when the pin has no wire or no cell matches.
				DataView renderer = (DataView)site.pin.wire();
				Viewer.Cell retValue;


				if (renderer == null)
				{
					retValue = null;
				}
				else
				{
					for (int i = 0; i < activator.viewer.cellCount(); i++)
					{
						Viewer.Cell cell = activator.viewer.cell(i);
						DataPoint point = cell.getDataPoint(site.pin);

						if (point == null)
						continue;

						if ((site.presentation).Equals(renderer.presentation(point)))
						{
							retValue = cell;
							return retValue;
						}
					}
					retValue = null;
				}

				return retValue;
			}


			private void disconnectBase()
			{
				// Acts only after connectBase has built an xref; it then stops both sentries,
				// disconnects every referenced image and drops the xref, so active() returns
				// false.
				if (xref == null)
				return;

				presentationSentry.setDataSet(null);
				imageSentry.setDataSet(null);
				connectReferences(false);
				xref = null;
			}


			public virtual void reconfigureReference(Pin pin,
			DataSource.ChangeEvent @event)
			{
				// A pin counts as a reference only if its name is in the site's referencePins list
				// and the input port still contains a pin of that name.
				bool refOK = false;
				DataSet siteData = activator.getDataSet(site);

				if ((siteData != null) &&
				siteData.contains(Model.Activation.referencePins))
				{
					String[] names = (String[])siteData.get(Model.Activation.referencePins)
					.toArray();
					for (int idx = 0; idx < names.Length; idx++)
					{
						if (pin.name().Equals(names[idx]))
						{
							refOK = true;
							break;
						}
					}
				}

				refOK = ((refOK == true) &&
				(annotator.port(INPUT).contains(pin.name()))) ? true : false;

				// With no event, all images of the pin are connected or disconnected according to
				// refOK; with an event, only a referenced pin is handled, node by node.
				if (@event == null)
				{
					connectReferences(refOK, pin);
				}
				else if (refOK == true)
				{
					for (int i = 0; i < @event.size(); i++)
					{
						if (@event.get(i).transition() == StateTransition.Added)
						connectReference(true, @event.get(i).node(), pin);
						else if (@event.get(i).transition() == StateTransition.Removed)
						connectReference(false, @event.get(i).node(), pin);
						else if (@event.get(i).transition() == StateTransition.Reset)
						{
							// get all the relevant pins and reconnect them
							DataNode[] nodes = (DataNode[])image2pins.keySet().toArray
							(new DataNode[0]);

							// For a reset, every image that lists this pin is disconnected from
							// it, then all images the pin supplies now are connected again.
							for (int nodeIdx = 0; nodeIdx < nodes.Length; nodeIdx++)
							{
								List pins = (List)image2pins.get(nodes[nodeIdx]);

								if (pins.contains(pin))
								connectReference(false, nodes[nodeIdx], pin);
							}

							connectReferences(refOK, pin);
						}
					}
				}
			}


			public virtual void connectReferences(bool connect)
			{
				// Connecting first disconnects everything, then connects the images of each pin
				// named in referencePins, so the result reflects only the current list.
				if (connect)
				{
					connectReferences(false);
					DataSet siteData = activator.getDataSet(site);

					if (siteData != null &&
					siteData.contains(Model.Activation.referencePins))
					{
						String[] names = (String[])siteData.get(Model.Activation.referencePins)
						.toArray();
						for (int idx = 0; idx < names.Length; idx++)
						{
							Pin pin = annotator.port(INPUT).pin(names[idx]);
							connectReferences(connect, pin);
						}
					}
				}
				else
				{
					// Images and pins are copied to arrays first, because connectReference removes
					// entries from image2pins and the pin lists while this loop runs.
					DataNode[] images = (DataNode[])image2pins.keySet().toArray
					(new DataNode[0]);

					for (int idx = 0; idx < images.Length; idx++)
					{
						List pins = (List)image2pins.get(images[idx]);
						Pin[] pinArray = (Pin[])pins.toArray(new Pin[0]);

						for (int pidx = 0; pidx < pinArray.Length; pidx++)
						connectReference(connect, images[idx], pinArray[pidx]);
					}
				}
			}


			public virtual void connectReferences(bool connect, Pin pin)
			{
				// Connects or disconnects every image the pin currently supplies, as listed by
				// getImages.
				DataSet[] images = annotator.getImages(pin);

				for (int i = 0; i < images.Length; i++)
				connectReference(connect, images[i], pin);
			}


			virtual public void connectReference(bool connect,
			DataSet image, Pin pin)
			{
				// Connecting removes the pair first, so the pin ends up listed once; an inset is
				// built only when the image gains its first pin.
				if (image == null)
				return;
				if (connect)
				{
					// Just incase it's already here ...
					connectReference(false, image, pin);

					List pins = (List)image2pins.get(image);
					if (pins != null)
					{
						if (pins.contains(pin) == false)
						pins.add(pin);
					}
					else
					{
						// if there are templates in the annotation and there
						// are also templates in the cross reference build the
						// inset, otherwise store the image and pin into the
						// image
						// insets map and return.
						pins = new ArrayList();
						pins.add(pin);
						image2pins.put(image, pins);

						DataSet siteData = activator.getDataSet(site);
						if (siteData == null)
						return;

						// Model-level templates are gathered before site-level ones; with none
						// matching, the image stays in image2pins but gets no inset and no
						// listener.
						ArrayList matches = new ArrayList(0);
						annotator.templates.getTemplates(image, matches);
						templates.getTemplates(image, matches);

						if (matches.size() == 0)
						return;
						matchingTemplates.put(image, matches);
						image.addListener(imageSink);

						DataSet inset = ContextBroker.infospace()
						.createDataSet(Model.Activation.XReference.Name);

						inset.add(0x00700001,
						ContextBroker.infospace().createDataSet
						(Dicom.GraphicAnnotation));

						setupInset(inset, matches, image);
						inset.aspects(context)
						.set(Model.Activation.XReference.Aspect.Image, image);

						inset.aspects(context)
						.set(Model.Activation.XReference.Aspect.XRef, xref);

						inset.aspects(context)
						.set(Model.Activation.XReference.Aspect.IntersectionType, intersectionType);

						// The inset's point is taken from the cell whose image has the same SOP
						// reference as the string under tag 1074221082 in the site data; the first
						// such cell wins.
						int[] points = new int[0];

						if (siteData.contains(1074221082) && (site.pin.wire() != null))
						{
							DataView renderer = (DataView)site.pin.wire();

							lornevia.data.SopReference originalSop =
							new lornevia.data.SopReference(
							siteData.getStringAt(1074221082, 0));

							for (int i = 0; i < activator.viewer.cellCount(); i++)
							{
								Viewer.Cell cell = activator.viewer.cell(i);
								if (cell == null)
								continue;

								DataPoint point = cell.getDataPoint(site.pin);
								if (point == null)
								continue;

								DataSet picture = renderer.image(point);
								if (picture == null)
								continue;

								if (originalSop.Equals(
								new lornevia.data.SopReference((DataNode) picture)) == false)
								continue;

								points = point.toArray();

								break;
							}
						}

						// When no cell matches, the activation's stored point is used, and when
						// that is also absent the point stays empty.
						if ((points.Length == 0) && siteData.contains(Model.Activation.point))
						points = (int[])siteData.get(Model.Activation.point).toArray();

						inset.setAt(Model.Activation.pin, 0, site.pin.name());
						inset.set(Model.Activation.point, points);
						insets.put(image, inset);
						// Binding the inset to the viewer displays it; the inset carries the
						// image, xref and intersection type as aspects.
						activator.viewer.bind(inset, true);
					}
				}
				else // if disconnecting
				{
					// When the last pin is removed, the image's map entries, listener and inset
					// are dropped and the inset is unbound.
					List pins = (List)image2pins.get(image);
					if (pins != null)
					if (pins.contains(pin))
					{
						pins.remove(pin);
						if (pins.size() == 0)
						{
							image2pins.remove(image);
							matchingTemplates.remove(image);
							image.removeListener(imageSink);
							activator.viewer.bind((DataSet)insets.get(image), false);
							insets.remove(image);
						}
					}
				}
			}


			public virtual void updateReferenceTemplates(lornevia.data.model.DataSet image)
			{
				// Recomputes templates from both maps and does nothing when the list equals the
				// one last applied.
				ArrayList oldMatches = (ArrayList)matchingTemplates.get(image);
				ArrayList matches = new ArrayList(0);
				annotator.templates.getTemplates(image, matches);
				templates.getTemplates(image, matches);
				if (matches.Equals(oldMatches))
				return;

				// The inset is unbound first; when templates still match, it is rebuilt in one
				// update and bound again, and when none match it stays unbound.
				activator.viewer.bind((DataSet)insets.get(image), false);
				if (matches.size() > 0)
				{
					lornevia.data.model.DataSet inset =
					(lornevia.data.model.DataSet)insets.get(image);

					lornevia.data.model.DataSet graphicAnnotation =
					inset.getDataSetAt(0x00700001, 0);

					graphicAnnotation.beginUpdate();
					graphicAnnotation.remove(0x00700008);
					graphicAnnotation.remove(0x00700009);
					setupInset(inset, matches, image);
					graphicAnnotation.endUpdate();
					activator.viewer.bind(inset, true);
					matchingTemplates.put(image, matches);
				}
			}


			public virtual void updateReferences(int tag)
			{
				DataSet siteData = activator.getDataSet(site);
				if (siteData == null)
				return;

				if (tag == Model.Activation.intersection)
				{
					// The intersection attribute defaults to LINE and is resolved to the toolkit
					// type, which is then set on every inset.
					intersectionType = lornevia.toolkit.imaging.CrossReference.IntersectionType
					.lookup(lornevia.toolkit.imaging.CrossReference.IntersectionType
					.lookup(
					siteData.getStringAt(tag, 0, Model.Activation.IntersectionType.LINE)
					));

					java.util.Iterator itr = insets.values().iterator();
					while (itr.hasNext())
					{
						DataSet inset = (DataSet)itr.next();
						inset.aspects(context).set(
						Model.Activation.XReference.Aspect.IntersectionType,	intersectionType);
					}

					// Only the crosshair type needs the gap logic: it watches presentation and
					// image and listens to the viewer, while other types stop watching if the xref
					// is active.
					if (intersectionType ==
					lornevia.toolkit.imaging.CrossReference.IntersectionType.CrossHair)
					{
						presentationSentry.setDataSet(site.presentation);
						imageSentry.setDataSet(site.image);
						// Removing before adding keeps the viewer listener from being registered
						// twice on repeated crosshair updates.
						this.activator.viewer.removeListener(viewerListener);
						this.activator.viewer.addListener(viewerListener);
						adjustCrossHairGap();
					}
					else if (active())
					{
						presentationSentry.setDataSet(null);
						imageSentry.setDataSet(null);
						this.activator.viewer.removeListener(viewerListener);
					}
				}
				else if (tag == Model.Activation.frozen)
				{
					// A nonzero frozen value, default 0, freezes the xref; without an xref it is
					// ignored.
					if (xref != null)
					xref.setFrozen((siteData.getIntAt(tag, 0, 0) == 0) ? false : true);
				}
				else if ((tag == Model.Activation.crossHairGap) ||
				(tag == Model.Activation.crossHairMarkSize))
				{
					adjustCrossHairGap();
				}
			}


			public virtual lornevia.data.model.DataSet getShadowModel()
			{
				// Gives each inset a new empty GraphicAnnotation as its shadow-model aspect and
				// collects all of them under tag 0x00700001 of one returned dataset.
				DataSet shadow = ContextBroker.infospace()
				.createDataSet(Dicom.GraphicAnnotation);

				java.util.Iterator itr = insets.values().iterator();
				while (itr.hasNext())
				{
					DataSet inset = (DataSet)itr.next();
					DataSet cookie = ContextBroker.infospace()
					.createDataSet(Dicom.GraphicAnnotation);
					inset.aspects(context).set(
					Model.Activation.XReference.Aspect.ShadowModel, cookie);
					shadow.add(0x00700001, cookie);
				}

				return shadow;
			}


			private class GapAbsorber: Absorber
			{
				private XRefActivation activation;

				public override void execute()
				{
					// Acts only for the crosshair type. The gap, default 10, is read in cell
					// pixels and turned into image distance: if the cell maps (10,0) to a point 5
					// image units from the image of (0,0), the gap becomes 5.
					if (activation.intersectionType != lornevia.toolkit.imaging.CrossReference.IntersectionType.CrossHair)
					return;

					DataSet siteData = activation.activator.getDataSet(activation.site);
					if (siteData == null)
					return;

					double gap = siteData.getDoubleAt(Model.Activation.crossHairGap, 0,
					10f);

					Viewer.Cell cell = activation.getCell();

					if (cell == null)
					return;

					java.awt.geom.Point2D pNull = cell.cellToImage(new java.awt.Point(0,0));
					java.awt.geom.Point2D pPoint =
					cell.cellToImage(new java.awt.Point((int)gap, 0));

					gap = pNull.distance(pPoint);

					// A zero distance or an unchanged gap leaves the xref as it is.
					if ((gap > 0f) && (gap != activation.xref.getCrossHairGap()))
					activation.xref.setCrossHairGap(gap);

					double markSize = siteData.getDoubleAt(
					Model.Activation.crossHairMarkSize, 0, 0f);

					// The mark size, default 0, is clamped to the range 0 to 1, so 1.5 becomes 1
					// and -0.2 becomes 0.
					if (markSize > 1f)
					markSize = 1f;
					if (markSize < 0f)
					markSize = 0f;

					if (markSize != activation.xref.getCrossHairMarkSize())
					activation.xref.setCrossHairMarkSize(markSize);
				}

				public override ContextAspectFactory context()
				{
					ContextAspectFactory retValue;


					retValue = activation.annotator.aspectFactory;
					return retValue;
				}

				public GapAbsorber(XRefActivation activation)
				{
					this.activation = activation;
				}
			}


			public class PresentationQualifier:
			DataDomainSentry.Qualifier
			{
				private XRefActivation activation;

				/// <summary>
				/// Accepts only presentation-state and displayed-area datasets into the
				/// presentation sentry.
				/// </summary>
				public virtual bool belongs(DataSet candidate, DataSet parent)
				{
					bool retValue;

					if (candidate.name().Equals(lornevia.data.dicom.Dicom.PresentationState))
					{
						retValue = true;
					}
					else if (candidate.name().Equals(lornevia.data.dicom.Dicom.DisplayedAreaSelection))
					{
						retValue = true;
					}
					else
					{
						retValue = false;
					}

					return retValue;
				}

				public PresentationQualifier(XRefActivation activation)
				{
					this.activation = activation;
				}
			}


			public class PresentationChangeListener:
			lornevia.data.model.StateChangeListener
			{
				private XRefActivation activation;

				public virtual void occurred(System.Object source,
				StateChangeEvent e)
				{
					for (int i = 0; i < e.size(); i++)
					{
						if (!(e.get(i) is AttributeStateChange))
						continue;

						AttributeStateChange change = (AttributeStateChange)e.get(i);
						// A change to any of these presentation tags rechecks the crosshair gap
						// once and ends handling of the event.
						switch (change.tag())
						{
							case 0x0070005A:
							case 0x00700100:
							case 0x00700103:
							case 0x00700052:
							case 0x20075092:
							case 0x00700053:
							case 0x20075093:
							{
								activation.adjustCrossHairGap();
								return;
							}
						}
					}
				}

				public PresentationChangeListener(XRefActivation activation)
				{
					this.activation = activation;
				}
			}


			public class ImageChangeListener:
			lornevia.data.model.StateChangeListener
			{
				private XRefActivation activation;

				public virtual void occurred(object source, StateChangeEvent e)
				{
					for (int i = 0; i < e.size(); i++)
					{
						if ((e.get(i) is AttributeStateChange) == true)
						{
							AttributeStateChange change = (AttributeStateChange) e.get(i);
							// Changes to tags 0x00280010 or 0x00280011 recheck the crosshair gap
							// and end handling.
							switch (change.tag())
							{
								case 0x00280010 :
								case 0x00280011 :
								{
									activation.adjustCrossHairGap();
									return;
								}
							}
						}
						else if ((e.get(i) is AspectStateChange) == true)
						{
							AspectStateChange change = (AspectStateChange) e.get(i);
							int tag = change.tag();

							// An aspect change with tag 1074598148, the raster aspect read in
							// connectBase, rebuilds the base; other aspects are ignored.
							if (tag != 1074598148)
							continue;

							activation.reconfigureBase();
						}
					}
				}

				public ImageChangeListener(XRefActivation activation)
				{
					this.activation = activation;
				}
			}


			public class ViewerActionListener:
			ActionListener
			{
				private XRefActivation activation;

				public virtual void occurred(ActionEvent e)
				{
					// Only viewer events of type 1 recheck the gap.
					if (e.getType() == 1)
					activation.adjustCrossHairGap();
				}

				public ViewerActionListener(XRefActivation activation)
				{
					this.activation = activation;
				}
			}


			public class ImageAttributeListener
			: lornevia.data.model.StateChangeListener
			{
				private XRefActivation activation;

				public virtual void occurred(System.Object source,
				StateChangeEvent e)
				{
					for (int i = 0; i < e.size(); i++)
					{
						if (!(e.get(i) is AttributeStateChange))
						continue;

						int tag = ((AttributeStateChange)e.get(i)).tag();

						bool exclude = false;

						// Changes to tags in excludedImageAtributes are skipped.
						for (int exIdx = 0;
						exIdx < XRefActivation.excludedImageAtributes.Length; exIdx++)
						{
							if (tag == XRefActivation.excludedImageAtributes[exIdx])
							{
								exclude = true;
								break;
							}
						}

						// Only attributes recorded by the model-level template map can change an
						// image's template match; all others are skipped.
						if ((exclude == true) ||
						(activation.annotator.templates.mappingAttributes.contains(
						((AttributeStateChange)e.get(i)).definition()) == false))
						continue;

						lornevia.data.model.DataSet ds = (DataSet)source;

						// The source must be an image that already has matching templates; one
						// update per event is enough, so the loop stops there.
						if (activation.matchingTemplates.containsKey(ds) == true)
						{
							activation.updateReferenceTemplates(ds);
							break;
						}
					}
				}

				public ImageAttributeListener(XRefActivation activation)
				{
					this.activation = activation;
				}
			}
		}


		public class InputPortListener: Portal.Listener
		{
			private CrossReference annotator;

			/// <summary>
			/// Watches the new pin's data view and builds an Indexer for it before reconfigure,
			/// because getImages needs the Indexer to list the pin's images.
			/// </summary>
			public virtual void connected(Pin pin)
			{
				if (pin == null)
				return;

				DataView renderer = (DataView)pin.wire();
				renderer.addListener(annotator.dataViewSink);

				Indexer map = new Indexer(annotator.aspectFactory);
				map.setSwitcher(new PassiveSwitchBoard(this));
				map.setConnection(pin);
				map.setModel(ContextBroker.infospace().createDataSet("viewer:Indexer"));
				// The Indexer model holds the pin name under tag 1074221328 and the string "skip"
				// under tag 1074221344.
				map.getModel().setAt(1074221328, 0, pin.name());

				map.getModel().setAt(1074221344, 0, "skip");

				annotator.indexers.put(pin, map);
				// A null event makes every activation connect or disconnect this pin's images
				// according to its referencePins.
				annotator.reconfigure(pin, null);
			}


			public virtual void disconnected(Pin pin)
			{
				if (pin == null)
				return;

				// The Indexer is removed only after reconfigure, so getImages can still list this
				// pin's images during that call.
				DataView renderer = (DataView)pin.wire();

				renderer.removeListener(annotator.dataViewSink);
				annotator.reconfigure(pin, null);

				// Only pins on a port whose role is the input port name lose their Indexer.
				if ((pin != null) && pin.port().role().Equals(INPUT))
				annotator.indexers.remove(pin);
			}

			public InputPortListener(CrossReference annotator)
			{
				this.annotator = annotator;
			}


			public class PassiveSwitchBoard: Indexer.SwitchBoard
			{
				private InputPortListener listener;


				/// <summary>
				/// Reports an unlimited number of sites and ignores every switchboard callback, so
				/// the Indexer does no switching of its own.
				/// </summary>
				public virtual System.Int32 getNumSites()
				{
					return int.MaxValue;
				}


				public virtual void reconcile(Pin cn,
				lornevia.data.DataSource.ChangeEvent @event)
				{
				}


				public virtual void updatePoints(Pin cn, DataPoint[] points)
				{
				}


				public virtual void setPosition(Pin cn, System.Int32 position)
				{
				}


				public virtual bool isCineActive()
				{
					return false;
				}

				public PassiveSwitchBoard(InputPortListener listener)
				{
					this.listener = listener;
				}
			}
		}


		public class DataViewListener:
		DataSource.ChangeListener
		{
			private CrossReference annotator;

			public virtual void occurred(DataSource sender, DataSource.ChangeEvent e)
			{
				// Finds the input pin wired to the sending data view and posts the change for it;
				// only the first such pin is handled.
				Iterator iter = annotator.port(INPUT).pins().iterator();
				while (iter.hasNext())
				{
					Pin pin = (Pin)iter.next();
					if (pin.wire() == sender)
					{
						new ReferenceAbsorber(annotator, pin, e).invoke();
						break;
					}
				}
			}

			public DataViewListener(CrossReference annotator)
			{
				this.annotator = annotator;
			}
		}
	}
}
