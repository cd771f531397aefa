/*
 * Shows one page per protocol listed in the data-set model wired on the model port, keeps the
 * model's selected protocol and composite in step with the shown page, and publishes that page's
 * viewer, objects and viewables on ports. Model, data-port and page events arrive through the
 * nested sink classes, which call back into reconfigure, updateSelectedPage,
 * updateSelectedComposite, updateSourceConnections, pageConstructionProgress and updateViewer.
 * Reconfigure prunes pages and templates for protocols no longer listed, loads templates and
 * creates pages for new ones, then reselects. Page construction either follows the selection
 * (lazy) or runs one page at a time in the background.
 */
using System;
using com.ms.vjsharp.cor;
using System.Collections;
using System.ComponentModel;

namespace lornevia.application.imaging.viewpage 
{
    [JavaInterfaces("1;lornevia/application/imaging/viewpage/ViewPage;")]
	[JavaFlags(0x20)]
	public partial class ViewPageCore : lornevia.core.PortalImpl, ViewPage
	{
        /// <summary>
        /// Five ports: the model, a data source, and the viewer, objects and viewables ports, which
        /// this class fills itself through keys the constructor acquires.
        /// </summary>
        private static lornevia.core.Port.Definition[] portDefinitions = new lornevia.core.Port.Definition[] {
            new lornevia.core.Port.Definition(ViewPage.Ports.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.model.DataSet)) }),
            new lornevia.core.Port.Definition(ViewPage.Ports.DATA, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.DataSource)) }),
            new lornevia.core.Port.Definition(ViewPage.Ports.VIEWER, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.imaging.viewer.Viewer)) }, true),
            new lornevia.core.Port.Definition(ViewPage.Ports.OBJECTS, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(java.util.Map)) }, true),
            new lornevia.core.Port.Definition(ViewPage.Ports.VIEWABLES, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(java.util.Map)) }, true) };

		/// <summary>
		/// Tag of the model's sequence attribute that holds loaded protocol templates;
		/// loadProtocolTemplate adds entries and removeObsoleteTemplates prunes them.
		/// </summary>
		private const int templatesTag = 1074221062;
		/// <summary>
		/// Tag inside each template that stores the protocol name it was loaded for;
		/// getProtocolTemplate and removeObsoleteTemplates match on it.
		/// </summary>
		private const int templateProtocolTag = 1074221056;

		private lornevia.core.Portal.Listener modelPortSink;
		/// <summary>
		/// Sentry over the data set on the model port, rebound by ModelPortSink; modelSink listens
		/// to it for protocol, composite, directory and protocols changes.
		/// </summary>
		private readonly lornevia.data.model.DataSentry model;
		private readonly lornevia.data.model.StateChangeListener modelSink;
		private lornevia.core.Portal.Listener dataPortSink;
    	private lornevia.application.imaging.viewpage.events.ProtocolPageListener protocolPageSink;
    	private readonly ViewPageUI ui;
		private readonly lornevia.core.Port.Key viewerPortKey;
		private readonly lornevia.core.Port.Key objectsPortKey;
		private readonly lornevia.core.Port.Key viewablesPortKey;
		/// <summary>
		/// Protocol name to ProtocolPage; an entry exists only once createPage succeeded, so a
		/// listed name missing here is tried again on the next reconfigure.
		/// </summary>
		private java.util.Map pages;
		/// <summary>
		/// Page being shown, or null when the model names no listed protocol that has a page; only
		/// updateSelectedPage changes it.
		/// </summary>
		private ProtocolPage currentPage;
		private lornevia.application.core.interfaces.Logger logger;


		/// <summary>
		/// Sinks are built before the ports and the sentry get listeners, and the three published
		/// ports' keys are acquired here so updateMap and updateViewer can later clear and connect
		/// them.
		/// </summary>
		public ViewPageCore(ViewPageUI ui): base(portDefinitions)
		{
			modelPortSink = new ViewPageCore.ModelPortSink(this);
			model = new lornevia.data.model.DataDomainSentry(new ViewPageCore.DataDomainSentryQualifier(this));
			modelSink = new ViewPageCore.ModelSink(this);
			dataPortSink = new ViewPageCore.DataPortSink(this);
			protocolPageSink = new ViewPageCore.ProtocolPageSink(this);
			this.ui = ui;
			pages = new java.util.HashMap();
			currentPage = null;
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			viewerPortKey = port("#ViewerPort").acquireKey();
			objectsPortKey = port("#ObjectsPort").acquireKey();
			viewablesPortKey = port("#ViewablesPort").acquireKey();
			port("#DataPort").addListener(dataPortSink);
			port("#ModelPort").addListener(modelPortSink);
			model.addListener(modelSink);
			ViewPage.Infoset.init();
		}

        #region Getters

        public virtual ProtocolPage getCurrentPage()
        {
            return currentPage;
        }

		#endregion

		/// <summary>
		/// Focuses the first cell of the viewer that getTopLeftViewer picks; does nothing when no
		/// viewable viewer has a cell.
		/// </summary>
		public virtual void makeTopLeftViewportCurrent()
		{
			lornevia.imaging.viewer.Viewer topLeftViewer = this.getTopLeftViewer();
			if (topLeftViewer != null)
			{
				topLeftViewer.cell(0).focus();
			}
		}

		/// <summary>
		/// Derives the page to show from the model's protocol: null when there is no model, the
		/// protocol is empty, or its page is missing. Only when that choice differs from
		/// currentPage does it switch pages and republish.
		/// </summary>
		private void updateSelectedPage()
		{
			ProtocolPage pageToSelect = null;
			if (this.getModel() != null)
			{
				string protocol = this.getModel().getStringAt(ViewPage.Model.protocol, 0, "");
				if (!String.Equals(protocol, ""))
				{
					// A protocol not in the list is replaced in the model by the first listed one
					// and the method returns at once; the switch is left to the call ModelSink
					// makes on seeing that protocol change. With an empty list the shown page is
					// cleared instead.
					if (!this.hasProtocol(protocol))
					{
						string[] protocols = this.getProtocolNames();
						if (protocols.Length > 0)
						{
							this.getModel().setAt(ViewPage.Model.protocol, 0, protocols[0]);
							return;
						}
					}
					else if (this.pages.containsKey(protocol))
					{
						pageToSelect = (ProtocolPage) this.pages.get(protocol);
					}
				}
			}
			if (pageToSelect != this.currentPage)
			{
				object page = null;
				int complete = 0;
				string composite = "";
				java.util.Map objects = null;
				java.util.Map viewables = null;
				// Under lazy construction only the shown page builds, so the outgoing page is
				// paused and the incoming one resumed; otherwise setPageConstruction at the end
				// decides what builds.
				if (this.currentPage != null)
				{
					this.currentPage.deactivate();
					if (this.lazy())
					{
						this.currentPage.pauseConstruction();
					}
				}
				this.currentPage = pageToSelect;
				if (this.currentPage != null)
				{
					if (this.lazy())
					{
						this.currentPage.resumeConstruction();
					}
					this.currentPage.activate();
					page = this.currentPage.getControl();
					complete = (!this.currentPage.isConstructed()) ? 0 : 1;
					composite = this.currentPage.getCurrentComposite();
					objects = this.currentPage.getObjects();
					viewables = this.currentPage.getViewables();
				}
				// A null page tells the UI to show no page.
				this.ui.selectPage(page);
				if (this.getModel() != null)
				{
					// Complete and composite are written only when they differ from the model; a
					// composite write reaches updateSelectedComposite, which then finds the page
					// already on that composite and does nothing.
					if (this.getModel().getIntAt(ViewPage.Model.complete, 0, 0) != complete)
					{
						this.getModel().setAt(ViewPage.Model.complete, 0, complete);
					}
					if (!String.Equals(this.getModel().getStringAt(ViewPage.Model.composite, 0, ""), composite))
					{
						this.getModel().setAt(ViewPage.Model.composite, 0, composite);
					}
				}
				// Ports, viewer and construction order now follow the new page; with no page both
				// maps and the viewer are cleared.
				this.updateMap(this.objectsPortKey, objects);
				this.updateMap(this.viewablesPortKey, viewables);
				this.updateViewer();
				this.setPageConstruction();
			}
		}

		/// <summary>
		/// Applies a composite chosen in the model to the current page and republishes the
		/// viewables, which depend on it; ignored with no model or no page.
		/// </summary>
		private void updateSelectedComposite()
		{
			if (this.getModel() != null && this.currentPage != null)
			{
				string composite = this.getModel().getStringAt(ViewPage.Model.composite, 0, "");
				if (!String.Equals(composite, this.currentPage.getCurrentComposite()))
				{
					this.currentPage.setCurrentComposite(composite);
					this.updateMap(this.viewablesPortKey, this.currentPage.getViewables());
				}
			}
		}

		/// <summary>
		/// Logs and returns null when no template is loaded for the protocol; otherwise adds a UI
		/// page, hooks the ProtocolPage's events and data links, and stores it under its name.
		/// </summary>
		private ProtocolPage createPage(string protocolName)
		{
			System.Object result;
			lornevia.data.model.DataSet protocol = this.getProtocolTemplate(protocolName);
			if (protocol != null)
			{
				string composite;
				object tabPage = this.ui.addPage(protocolName);
				composite = null;
				// Only the model's selected protocol starts on the model's composite; every other
				// page starts with null.
				if (String.Equals(protocolName, this.getModel().getStringAt(ViewPage.Model.protocol, 0, "")))
				{
					composite = this.getModel().getStringAt(ViewPage.Model.composite, 0, null);
				}
				// Delay, yield, lazy and context-data-view settings are read from the model here
				// and handed to the page.
				ProtocolPage page = new ProtocolPage(protocolName, protocol, tabPage, composite, this.delay(), this.yield(), this.lazy(), this.enableContextDataViews());
				page.addListener(this.protocolPageSink);
				this.pages.put(protocolName, page);
				this.updateSourceConnections(page);
				return page;
			}
			else
			{
				this.logger.error((new java.lang.StringBuffer()).append("Protocol [").append(protocolName).append("] has no control model.").ToString());
				result = null;
			}
			return (ProtocolPage)result;
		}

		/// <summary>
		/// Order matters: pages of dropped protocols go first, then their templates, then missing
		/// templates are loaded and pages created, and only then is a page selected, so the
		/// selected protocol already has its page.
		/// </summary>
		private void reconfigure()
		{
			this.removeObsoletePages();
			this.removeObsoleteTemplates();
			this.loadMissingTemplates();
			this.updateSelectedPage();
		}

		/// <summary>
		/// Removes the UI page and map entry of every page whose protocol is no longer listed;
		/// names are gathered first and removed after the scan, since java.util iterators fail when
		/// their map changes under them.
		/// </summary>
		private void removeObsoletePages()
		{
			ArrayList deadProtocols = new ArrayList();
			java.util.Iterator etr = this.pages.entrySet().iterator();
			while (etr.hasNext())
			{
				java.util.Map.Entry entry = (java.util.Map.Entry) etr.next();
				string protocolName = (string) entry.getKey();
				ProtocolPage page = (ProtocolPage) entry.getValue();
				if (!this.hasProtocol(protocolName))
				{
					this.ui.removePage(this.pages.get(protocolName));
					this.updateSourceConnections(page);
					deadProtocols.Add(protocolName);
				}
			}
			IEnumerator deadEtr = deadProtocols.GetEnumerator();
			while (deadEtr.MoveNext())
			{
				this.pages.remove((string) deadEtr.Current);
			}
		}

		private void removeObsoleteTemplates()
		{
			// Templates whose protocol is no longer listed are collected during the index loop and
			// removed afterwards, so the loop's indices stay valid. Example: templates A, B, C
			// with protocols A, C leave A and C.
			if (this.getModel() != null)
			{
				ArrayList deadTemplates = new ArrayList();
				lornevia.data.model.SequenceAttribute templates = (lornevia.data.model.SequenceAttribute) this.getModel().get(templatesTag);
				if (templates != null)
				{
					int i;
					for (i = 0; i < templates.size(); i++)
					{
						lornevia.data.model.DataSet template = templates.get(i);
						if (template != null)
						{
							string protocolName = template.getStringAt(templateProtocolTag, 0, "");
							if (!this.hasProtocol(protocolName))
							{
								deadTemplates.Add(template);
							}
						}
					}
					IEnumerator etr = deadTemplates.GetEnumerator();
					while (etr.MoveNext())
					{
						 lornevia.data.model.DataSet template = (lornevia.data.model.DataSet) etr.Current;
						 this.getModel().remove(templatesTag, template);
					}
				}
			}
		}

		/// <summary>
		/// A page is created for every listed protocol that has no page yet, whether its template
		/// was just loaded or already existed.
		/// </summary>
		private void loadMissingTemplates()
		{
			if (this.getModel() != null)
			{
				string[] protocolNames;
				protocolNames = this.getProtocolNames();
				int i;
				for (i = 0; i < protocolNames.Length; i++)
				{
					string protocolName = protocolNames[i];
					if (!this.hasProtocolTemplate(protocolName))
					{
						this.loadProtocolTemplate(protocolName);
					}
					// A protocol whose template could not be loaded gets no entry from createPage,
					// so it is tried again on the next reconfigure.
					if (!this.pages.containsKey(protocolName))
					{
						this.createPage(protocolName);
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty array when the model or its protocols attribute is missing, so callers
		/// can loop without checks.
		/// </summary>
		private string[] getProtocolNames()
		{
			lornevia.data.model.DataAttribute protocols;
			if (this.getModel() != null)
			{
				protocols = this.getModel().get(ViewPage.Model.protocols);
				if (protocols != null)
				{
					return (string[]) (object) protocols.toArray(new string[0]);
				}
			}
			return new string[0];
		}

		/// <summary>
		/// Linear search that rereads the protocol list on every call; false whenever there is no
		/// model.
		/// </summary>
		private bool hasProtocol(string protocolName)
		{
			if (this.getModel() != null)
			{
				string[] protocolNames = this.getProtocolNames();
				foreach (string protocolName2 in protocolNames)
				{
					if (String.Equals(protocolName2, protocolName))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Reads the protocol's template, the protocol file of that name in the model's directory
		/// (a resource path beside this class or a file), names it after the protocol and adds it
		/// to the model's templates; a protocol that can't be read is logged by createPage.
		/// </summary>
		private void loadProtocolTemplate(string protocolName)
		{
			string directory = this.getModel() == null ? "" : this.getModel().getStringAt(ViewPage.Model.directory, 0, "");
			// Example: directory "protocols" and name "Head" give "protocols/Head"; an empty
			// directory gives just "Head".
			string path = directory.Length > 0 ? directory + "/" + protocolName : protocolName;
			lornevia.data.model.DataSet template = (lornevia.data.model.DataSet) lornevia.util.Preference.getDataEntity(com.ms.vjsharp.lang.ObjectImpl.getClass(this), null, path);
			if (template != null && this.getModel() != null)
			{
				// Stamping the name lets getProtocolTemplate and removeObsoleteTemplates find this
				// template later.
				template.setAt(templateProtocolTag, 0, protocolName);
				this.getModel().add(templatesTag, template);
			}
		}

		private bool hasProtocolTemplate(string protocolName)
		{
			int num;
			if (this.getProtocolTemplate(protocolName) == null)
				num = 0;
			else
				num = 1;
			return num != 0;
		}

		/// <summary>
		/// Returns the first template stamped with the name, so a later duplicate in the sequence
		/// is never used; null with no model or no match.
		/// </summary>
		private lornevia.data.model.DataSet getProtocolTemplate(string protocolName)
		{
			lornevia.data.model.SequenceAttribute templates;
			int i;
			if (this.getModel() != null)
			{
				templates = (lornevia.data.model.SequenceAttribute) this.getModel().get(templatesTag);
				if (templates != null)
				{
					for (i = 0; i < templates.size(); i++)
					{
						lornevia.data.model.DataSet template = templates.get(i);
						if (template != null)
						{
							string protocolName2 = template.getStringAt(templateProtocolTag, 0, "");
							if (String.Equals(protocolName2, protocolName))
							{
								return template;
							}
						}
					}
				}
			}
			return (lornevia.data.model.DataSet) null;
		}

		/// <summary>
		/// Picks, among viewable viewers with at least one cell, the one whose first cell's origin
		/// maps highest on screen, ties going to the leftmost. p starts at the largest int so a
		/// real point beats it. Example: origins (300,0) and (0,200) pick the first, as the higher
		/// row wins over the left column.
		/// </summary>
		private lornevia.imaging.viewer.Viewer getTopLeftViewer()
		{
			lornevia.imaging.viewer.Viewer viewer = null;
			java.awt.Point p;
			java.util.Iterator etr;
			java.util.Map viewables;
			if (this.port("#ViewablesPort").count() > 0)
			{
				p = new java.awt.Point(0x7FFFFFFF, 0x7FFFFFFF);
				viewables = (java.util.Map) this.port("#ViewablesPort").pin(0).wire();
				etr = viewables.values().iterator();
				while (etr.hasNext())
				{
					System.Object o = etr.next();
					if (o is lornevia.imaging.viewer.Viewer)
					{
						lornevia.imaging.viewer.Viewer v = (lornevia.imaging.viewer.Viewer) o;
						if (v.cellCount() > 0)
						{
							lornevia.imaging.viewer.Viewer.Cell cell = v.cell(0);
							java.awt.Point q = new java.awt.Point(0, 0);
							q = cell.cellToScreen(q);
							if (q.y < p.y || (q.y == p.y && q.x < p.x))
							{
								viewer = v;
								p = q;
							}
						}
					}
				}
			}
			return viewer;
		}

		/// <summary>
		/// Keeps the published ports, the completion flag and shared data links in step as a page
		/// builds (the objects are published before the data views are linked, so the panels that
		/// the objects' receivers hand on have them when the data comes); when a page finishes, the
		/// next page to build is chosen.
		/// </summary>
		private void pageConstructionProgress(ProtocolPage page, bool complete)
		{
			// Progress of a page other than the shown one leaves the ports and the completion flag
			// alone.
			if (page == this.currentPage)
			{
				this.updateMap(this.objectsPortKey, page.getObjects());
				this.updateMap(this.viewablesPortKey, page.getViewables());
				int completeInt = ((!complete) ? 0 : 1);
				if (this.getModel().getIntAt(ViewPage.Model.complete, 0, 0) != completeInt)
				{
					this.getModel().setAt(ViewPage.Model.complete, 0, completeInt);
				}
			}
			// Data views created since the last progress call are linked only while exactly one
			// data source is wired; DataPortSink covers sources connected later.
			if (this.port("#DataPort").count() == 1)
			{
				this.updateSourceConnections(page);
			}
			if (complete)
			{
				this.setPageConstruction();
			}
		}

		/// <summary>
		/// Republishes the current page's viewer on the viewer port only when it changed; with no
		/// page the port is cleared.
		/// </summary>
		private void updateViewer()
		{
			lornevia.imaging.viewer.Viewer oldViewer = (this.viewerPortKey.port().count() <= 0) ? null : (lornevia.imaging.viewer.Viewer) this.viewerPortKey.port().pin(0).wire();
			lornevia.imaging.viewer.Viewer newViewer = (this.currentPage == null) ? null : this.currentPage.getCurrentViewer();
			if (oldViewer != newViewer)
			{
				this.viewerPortKey.clear();
				if (newViewer != null)
				{
					this.viewerPortKey.connect(newViewer);
				}
			}
		}

		/// <summary>
		/// Without lazy construction, keeps at most one page building: the unfinished current page,
		/// else the first unfinished page in the map's iteration order; every page met after that
		/// choice is paused and the choice resumed. Example: current built, then X built, Y and Z
		/// unfinished: Y resumes, Z pauses.
		/// </summary>
		private void setPageConstruction()
		{
			if (!this.lazy())
			{
				ProtocolPage satisfied = (this.currentPage == null || this.currentPage.isConstructed()) ? null : currentPage;
				java.util.Iterator etr = this.pages.values().iterator();
                while (etr.hasNext())
                {
                    ProtocolPage page = (ProtocolPage) etr.next();
                    // Pages met before a choice exists are all finished, so they need no pause.
                    if (satisfied == null)
                    {
                        if (!page.isConstructed())
                        {
                            satisfied = page;
                        }
                        continue;
                    }
                    if (page != satisfied)
                    {
                        page.pauseConstruction();
                    }
                }
                if (satisfied != null)
                {
                    satisfied.resumeConstruction();
                }
			}
		}

		/// <summary>
		/// Relinks data views on every page after the data port connects or disconnects.
		/// </summary>
		private void updateSourceConnections()
		{
            java.util.Iterator etr = this.pages.values().iterator();
			while (etr.hasNext())
			{
				ProtocolPage page = (ProtocolPage) etr.next();
				this.updateSourceConnections(page);
			}
		}

		/// <summary>
		/// With exactly one data source wired, links it under the name _ViewPageGlobalData_ to each
		/// context data view on the page whose data-source port is empty; otherwise removes only
		/// links carrying that name, leaving views wired elsewhere alone.
		/// </summary>
		private void updateSourceConnections(ProtocolPage page)
		{
			lornevia.data.DataSource dataSource = null;
			if (this.port("#DataPort").count() == 1)
			{
				dataSource = (lornevia.data.DataSource) this.port("#DataPort").pin(0).wire();
			}
            java.util.Iterator etr = page.getObjects().values().iterator();
            while (etr.hasNext())
            {
                System.Object o = etr.next();
                if (o is lornevia.application.data.ContextDataView)
                {
                    lornevia.application.data.ContextDataView view = (lornevia.application.data.ContextDataView) o;
                    if (dataSource != null)
                    {
                        // A view that already has a source, this one or another, is left as it is.
                        if (view.port("#DataSourcePort").count() == 0)
                        {
                            view.port("#DataSourcePort").connect("_ViewPageGlobalData_", dataSource);
                        }
                        continue;
                    }
                    if (view.port("#DataSourcePort").count() == 1 &&
                        String.Equals(view.port("#DataSourcePort").pin(0).name(), "_ViewPageGlobalData_"))
                    {
                        view.port("#DataSourcePort").clear();
                    }
                }
            }
		}

		/// <summary>
		/// Publishes a copy of map on the key's port when it differs, by Equals with two nulls
		/// counted equal, from the map already there; a null map just clears the port.
		/// </summary>
		private void updateMap(lornevia.core.Port.Key portKey, java.util.Map map)
		{
			bool equal = false;
			java.util.Map oldMap = (portKey.port().count() <= 0) ? null : (java.util.Map) portKey.port().pin(0).wire();
			if (map == null || oldMap == null)
			{
				equal = map == oldMap;
			}
			else
			{
				equal = oldMap.Equals(map);
			}
			if (!equal)
			{
				// If pins remain after the key is cleared, the check repeats against the first
				// remaining one; the copy is connected only once the port is empty.
				portKey.clear();
				if (map != null)
				{
					if (portKey.port().count() > 0)
					{
						this.updateMap(portKey, map);
					}
					else
					{
						// Connecting a copy keeps later changes to the page's own map off the port
						// until the next call.
						portKey.connect(new java.util.HashMap(map));
					}
				}
			}
		}

		/// <summary>
		/// Lazy construction needs a nonzero lazy attribute; with no model it is off.
		/// </summary>
		private bool lazy()
		{
			int val;
			if (this.getModel() == null)
				val = 0;
			else if (this.getModel().getIntAt(ViewPage.Model.lazy, 0, 0) == 0)
				val = 0;
			else
				val = 1;
			bool lazy = val != 0;
			return lazy;
		}

		/// <summary>
		/// The AllowBackgroundCreation preference, true when unset, gates the model's delay; when
		/// it is false, or there is no model, the delay is 0.
		/// </summary>
		private int delay()
		{
			int delay;
			if (lornevia.util.Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "AllowBackgroundCreation", true))
			{
				delay = (this.getModel() == null) ? 0 : this.getModel().getIntAt(ViewPage.Model.delay, 0, 0);
			}
			else
			{
				delay = 0;
			}
			return delay;
		}

		private int yield()
		{
			int yield = (this.getModel() == null) ? 0 : this.getModel().getIntAt(ViewPage.Model.yield, 0, 0);
			return yield;
		}

		/// <summary>
		/// Enabled when the model lacks the attribute, but disabled when there is no model at all.
		/// </summary>
		private bool enableContextDataViews()
		{
			int val;
			if (this.getModel() == null)
				val = 0;
			else if (this.getModel().getIntAt(ViewPage.Model.enableContextDataViews, 0, 1) == 0)
				val = 0;
			else
				val = 1;
			bool enableContextDataViews = val != 0;
			return enableContextDataViews;
		}

		/// <summary>
		/// Returns the data set on the first model-port pin, or null when nothing is wired.
		/// </summary>
		public virtual lornevia.data.model.DataSet getModel()
		{
			lornevia.core.Port port = this.port("#ModelPort");
			lornevia.data.model.DataSet model = (port.count() <= 0) ? null : (lornevia.data.model.DataSet) port.pin(0).wire();
			return model;
		}

		/// <summary>
		/// Connection changes on the model port reach ModelPortSink, which rebinds the sentry and
		/// reconfigures; passing the current model does nothing.
		/// </summary>
		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			lornevia.data.model.DataSet old = this.getModel();
			if (old != model)
			{
				if (old != null)
				{
					this.port("#ModelPort").disconnect(old);
				}
				if (model != null)
				{
					this.port("#ModelPort").connect(model);
				}
			}
		}

        [JavaFlags(0x408005)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public override object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [JavaFlags(0x20)]
        [InnerAttribute()]
        public class ModelPortSink : lornevia.core.Portal.Listener
        {
            [JavaFlags(0x8002)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private ViewPageCore _enclosing;
            /// <summary>
            /// The sentry is bound before reconfigure so that writes reconfigure makes to the
            /// model, such as a replaced protocol, are already seen by modelSink.
            /// </summary>
            public virtual void connected(lornevia.core.Pin pin)
            {
                lornevia.data.model.DataSet data = (lornevia.data.model.DataSet) pin.wire();
                if (data != null)
                {
                    data.complete(ViewPage.Model.template());
                    _enclosing.model.setDataSet(data);
                    _enclosing.reconfigure();
                }
            }
            public virtual void disconnected(lornevia.core.Pin pin)
            {
                // Unbinds the sentry and reconfigures; once the port yields no model, hasProtocol
                // is false for every name, so all pages are removed and none is selected.
                _enclosing.model.setDataSet(null);
                _enclosing.reconfigure();
            }

            public ModelPortSink(ViewPageCore _enclosing)
            {
                this._enclosing = _enclosing;

                if ((object)(_enclosing) == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(_enclosing);
                }
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(0x408005)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(0x408001)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

		[InnerAttribute()]
		[JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[JavaFlags(0x20)]
		public class DataDomainSentryQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(0x8002)]
			private ViewPageCore _enclosing;
			/// <summary>
			/// Accepts every candidate data set, whatever its parent.
			/// </summary>
			public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				return true;
			}

			public DataDomainSentryQualifier(ViewPageCore _enclosing)
			{
				this._enclosing = _enclosing;
				if ((object)(_enclosing) == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(_enclosing);
				}
			}

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(0x408005)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(0x408001)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
		}

		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[JavaFlags(0x20)]
		[InnerAttribute()]
		public class ModelSink : lornevia.data.model.StateChangeListener
		{
			[JavaFlags(0x8002)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private ViewPageCore _enclosing;
			/// <summary>
			/// Protocol and composite changes are applied as each is seen; directory or protocols
			/// changes only set a flag, so one reconfigure runs after the whole event however many
			/// it holds. Other state changes are ignored.
			/// </summary>
			public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				bool reconfiguration = false;
				int i;
				for (i = 0; i < e.size(); i++)
				{
					if (e.get(i) is lornevia.data.model.AttributeStateChange)
					{
						int tag = ((lornevia.data.model.AttributeStateChange) e.get(i)).tag();
						if (tag == ViewPage.Model.protocol)
						{
							this._enclosing.updateSelectedPage();
							continue;
						}
						if (tag == ViewPage.Model.composite)
						{
							this._enclosing.updateSelectedComposite();
							continue;
						}
						if (tag == ViewPage.Model.directory || tag == ViewPage.Model.protocols)
						{
							reconfiguration = true;
						}
					}
				}
				if (reconfiguration)
				{
					this._enclosing.reconfigure();
				}
			}

			public ModelSink(ViewPageCore _enclosing)
			{
				this._enclosing = _enclosing;
				if ((object)(_enclosing) == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(_enclosing);
				}
			}

            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(0x408001)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
		}

		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[JavaFlags(0x20)]
		[InnerAttribute()]
		public class DataPortSink : lornevia.core.Portal.Listener
		{
			[JavaFlags(0x8002)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private ViewPageCore _enclosing;
			public virtual void connected(lornevia.core.Pin pin)
			{
				this._enclosing.updateSourceConnections();
			}
			public virtual void disconnected(lornevia.core.Pin pin)
			{
				this._enclosing.updateSourceConnections();
			}

			public DataPortSink(ViewPageCore _enclosing)
			{
				this._enclosing = _enclosing;
				if ((object)(_enclosing) == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(_enclosing);
				}
			}

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(0x408005)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(0x408001)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
		}

        [InnerAttribute()]
        [JavaFlags(0x20)]
        [JavaInterfaces("1;lornevia/application/imaging/viewpage/events/ProtocolPageListener;")]
		public class ProtocolPageSink : lornevia.application.imaging.viewpage.events.ProtocolPageListener
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(0x8002)]
			private ViewPageCore _enclosing;
			/// <summary>
			/// Construction progress goes to pageConstructionProgress with the page that raised it;
			/// a viewer change republishes the viewer; other events are ignored.
			/// </summary>
			public virtual void occurred(lornevia.application.imaging.viewpage.events.ProtocolPageEvent e)
			{
                if (e is lornevia.application.imaging.viewpage.events.ProtocolPageConstructionProgressEvent)
                {
                    this._enclosing.pageConstructionProgress((ProtocolPage)e.getSource(), ((lornevia.application.imaging.viewpage.events.ProtocolPageConstructionProgressEvent)e).complete());
                }
                else
                    if ((e is lornevia.application.imaging.viewpage.events.ProtocolPageViewerChangedEvent))
                    {
                        this._enclosing.updateViewer();
                    }
			}

			public ProtocolPageSink(ViewPageCore _enclosing)
			{
				this._enclosing = _enclosing;
				
				if ((object)(_enclosing) == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(_enclosing);
				}
			}

            [JavaFlags(0x408005)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(0x408001)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
		}
	}
}
