/*
 * A portal base class that keeps a page-selector data model on a single model port and tells
 * subclasses when to redraw. When a DataSet is connected, ModelPortListener fills it from the
 * template, hands it to a DataDomainSentry filtered to pageselector:Page data sets, normalizes the
 * selected page and calls reconfigure. ModelChangeListener then sorts incoming changes: a new
 * selectedPage renormalizes and rebuilds everything, a page appearance attribute redraws through
 * reconfigureSingle, and other attribute or aspect changes trigger one full reconfigure. Attribute
 * tags are looked up by name in the PageSelectorInfoset.xml infoset.
 */
namespace lornevia.application.ui.pageselector
{
	using System;

	using Port = lornevia.core.Port;
	using PortTransitListener = lornevia.core.Portal.Listener;
	using PortalImpl = lornevia.core.PortalImpl;

	using DataSet = lornevia.data.model.DataSet;
	using DataDomainSentry = lornevia.data.model.DataDomainSentry;
	using DataSentry = lornevia.data.model.DataSentry;
	using SequenceAttribute = lornevia.data.model.SequenceAttribute;
	using AttributeStateChange = lornevia.data.model.AttributeStateChange;
	using AspectStateChange = lornevia.data.model.AspectStateChange;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	
	/// <summary>Abstract common functionality for page selector implementations.</summary>
	public abstract class PageSelector:PortalImpl, lornevia.core.Actor, lornevia.core.Viewable
	{
		public const string MODEL = "#ModelPort";
		/// <summary>
		/// The model port takes DataSet wires and is the only port this portal defines.
		/// </summary>
		private static readonly Port.Definition[] DEFN = new Port.Definition[]{new Port.Definition(MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.model.DataSet))})};

		/// <summary>Encapsulation of the data model and related resources used by this portal.</summary>
		public sealed class Model
		{
			/// <summary>
			/// These tags are resolved by name through Infoset.tag when Model is first used, rather
			/// than being fixed numbers.
			/// </summary>
			public static readonly int page = Infoset.tag("page");
			public static readonly int selectedPage = Infoset.tag("selectedPage");
			public static readonly int orientation = Infoset.tag("orientation");
			public static readonly int height = Infoset.tag("height");
			public static readonly int width = Infoset.tag("width");
			public static readonly int background = Infoset.tag("background");
			private static DataSet mg;
			
			public static DataSet template()
			{
				// Returns a copy so callers can fill in a model without altering the shared
				// template; its defaults are those of the infoset's empty data set.
				if (mg == null)
					mg = new DataSet(lornevia.core.ContextBroker.infospace().nullDataSet);
				return (DataSet) mg.copy();
			}
			
			public Model()
			{
			}

			public sealed class Page
			{
				public const string Name = "pageselector:Page";
				/// <summary>
				/// name and index are fixed numeric tags, unlike the other Page tags, which are
				/// looked up by name.
				/// </summary>
				public const int name = 0x40075000;
				public const int index = 0x40075001;
				public static readonly int visible = Infoset.tag("visible");
				public static readonly int disabled = Infoset.tag("disabled");
				public static readonly int highlighted = Infoset.tag("highlighted");
				public static readonly int selected = Infoset.tag("selected");
				public static readonly int text = Infoset.tag("text");
				public static readonly int normalImage = Infoset.tag("normalImage");
				public static readonly int disabledImage = Infoset.tag("disabledImage");
				public static readonly int highlightedImage = Infoset.tag("highlightedImage");
				public static readonly int selectedImage = Infoset.tag("selectedImage");
				public static readonly int toolTip = Infoset.tag("toolTip");
				
				public Page()
				{
				}
			}
		}
		
		public sealed class Infoset
		{
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "PageSelectorInfoset.xml");
			
			public static string prefix()
			{
				return "pageselector";
			}
			
			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(lornevia.application.ui.pageselector.PageSelector.Infoset));
			}
			
			public static void init()
			{
			}
			
			public static int tag(string name)
			{
				return instance.getAttributeDefinition(name).getTag();
			}
			
			
			public Infoset()
			{
			}
		}
		
		private PortTransitListener modelPortSink;
		
		/// <summary>Contains state and selection information.</summary>
		private readonly DataSentry m_model;
		
		private readonly lornevia.data.model.StateChangeListener modelSink;
		
		public PageSelector(lornevia.core.Portal owner):base(owner, DEFN)
		{
			modelPortSink = new lornevia.application.ui.pageselector.PageSelector.ModelPortListener(this);
			m_model = new lornevia.data.model.DataDomainSentry(new lornevia.application.ui.pageselector.PageSelector.PageQualifier());
			modelSink = new lornevia.application.ui.pageselector.PageSelector.ModelChangeListener(this);
			port(MODEL).addListener(modelPortSink);
			m_model.addListener(modelSink);
			Infoset.init();
		}
		
		/// <summary>
		/// Rebuilds the whole display; it is also called right after the model leaves the sentry.
		/// </summary>
		public abstract void reconfigure();
		
		/// <summary>
		/// Redraws for a change to one page's appearance attribute, given the sentry's origin data
		/// set.
		/// </summary>
		public abstract void reconfigureSingle(DataSet page);
		
		/// <summary>
		/// Keeps selectedPage naming an existing page and each page's selected flag in step with
		/// it. With pages A, B, C and selectedPage "B", B gets selected 1 and A and C get 0. With
		/// selectedPage empty or "Z", selectedPage becomes "A" and the flags are left for a later
		/// pass, once the name matches.
		/// </summary>
		private void  resetSelected()
		{
			string selected_name = getModel().getStringAt(Model.selectedPage, 0, "");
			SequenceAttribute sa = (SequenceAttribute) getModel().get(Model.page);
			if (sa == null)
			{
				if (!System.Object.ReferenceEquals(selected_name, ""))
				{
					getModel().setAt(Model.selectedPage, 0, "");
				}
			}
			else
			{
				// A path query over the model for a Page whose name equals the current selection;
				// no match is treated like no selection.
				string query = "//" + Infoset.prefix() + ":Page[config:name='" + selected_name + "']";
				if ((System.Object.ReferenceEquals(selected_name, "") || getModel().select(query).Length < 1))
				{
					getModel().setAt(Model.selectedPage, 0, ((DataSet) sa.getAt(0)).getStringAt(Model.Page.name, 0, ""));
				}
				else
				{
					for (int i = 0; i < sa.size(); i++)
					{
						DataSet page_attributes = sa.get(i);
						if (page_attributes.getStringAt(Model.Page.name, 0, "").Equals(selected_name))
						{
							page_attributes.setAt(Model.Page.selected, 0, 1);
						}
						else
						{
							page_attributes.setAt(Model.Page.selected, 0, 0);
						}
					}
				}
			}
		}
		
		public override DataSet getModel()
		{
			Port modelPort = port(MODEL);
			// No pin means no model is connected, so callers get null.
			return modelPort.count() <= 0?null:(DataSet) modelPort.pin(0).wire();
		}
		
		/// <summary>
		/// Connects the given data set to the model port, replacing the one connected before.
		/// </summary>
		/// <param name="model">the new model
		/// </param>
		public override void  setModel(DataSet model)
		{
			DataSet registered = getModel();
			// Setting the same model again does nothing, so no port events fire.
			if ((System.Object.ReferenceEquals(registered, model)))
			{
				return ;
			}
			
			// Disconnecting first means listeners see the old model leave before the new one
			// arrives; passing null only detaches.
			if (registered != null) port(MODEL).disconnect(registered);
			if (model != null) port(MODEL).connect(model);
		}

        public class ModelPortListener : PortTransitListener
		{
			private PageSelector owner;
            public virtual void connected(lornevia.core.Pin pin)
            {
                DataSet model = (DataSet)pin.wire();
                if ((System.Object)model == null)
                {
                    return;
                }
                // Template defaults are applied before the sentry and subclasses see the model,
                // and reconfigure runs last so it reads the normalized selection.
                model.complete(Model.template());
                owner.m_model.setDataSet(model);
                owner.resetSelected();
                owner.reconfigure();
            }

            public virtual void disconnected(lornevia.core.Pin pin)
            {
                // reconfigure runs on detach as well, after the sentry has dropped the model.
                owner.m_model.setDataSet(null);
                owner.reconfigure();
            }

            public ModelPortListener(PageSelector owner)
            {
                this.owner = owner;
            }
		}
		
		public class PageQualifier : DataDomainSentry.Qualifier
		{
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return candidate.name().Equals(Infoset.prefix() + ":Page");
			}
			
			
			public PageQualifier()
			{
			}

		}
		
		public class ModelChangeListener : StateChangeListener
		{
			private PageSelector owner;
            public virtual void occurred(object source, StateChangeEvent e)
            {
                // reconf gathers the need for a full rebuild, so reconfigure runs at most once per
                // event, after every change is examined; reconfigureSingle may run once per
                // matching change. For example, an event changing one page's text and the width
                // gives one reconfigureSingle call, then one reconfigure.
                bool reconf = false;
                DataSet originModel = owner.m_model.origin();
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        AttributeStateChange asc = (AttributeStateChange)e.get(i);
                        int tag = asc.tag();
                        if (tag == PageSelector.Model.selectedPage)
                        {
                            owner.resetSelected();
                            reconf = true;
                        }
                        else if (tag == Model.Page.disabled || tag == Model.Page.highlighted || tag == Model.Page.selected || tag == Model.Page.text || tag == Model.Page.normalImage || tag == Model.Page.disabledImage || tag == Model.Page.highlightedImage || tag == Model.Page.selectedImage || tag == Model.Page.toolTip)
                        {
                            // visible is not in this list, so a change to a page's visibility
                            // takes the full reconfigure path.
                            owner.reconfigureSingle(originModel);
                        }
                        else
                        {
                            reconf = true;
                        }
                    }
                    else if (e.get(i) is AspectStateChange)
                    {
                        reconf = true;
                    }
                }
                // Changes that are neither attribute nor aspect changes set nothing, so an event
                // made only of them causes no redraw.
                if (reconf)
                {
                    owner.reconfigure();
                }
            }

            public ModelChangeListener(PageSelector owner)
            {
                this.owner = owner;
            }
		}
	}
}
