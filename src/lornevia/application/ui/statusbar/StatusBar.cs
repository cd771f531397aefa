/*
 * Turns a status-bar description held in a data set into typed values, and tells a subclass when
 * to redraw all of it or one panel. The data set comes through the MODEL port. On connection the
 * portal listener completes it against a template copy, hands it to a DataDomainSentry, and calls
 * reconfigure. reconfigure clears the PANEL port and calls the subclass's refresh. Later attribute
 * changes reach the state-change listener, which picks a full reconfigure or a single
 * refreshPanel. Subclasses read the model back through the getters such as isBold, getFontSize and
 * getPanelText.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace lornevia.application.ui.statusbar
{
    using core = lornevia.core;
    using data = lornevia.data.model;

    /// <summary>
    /// Derived classes would provide the framework-specific representation
    /// of a status bar.
    /// 
    /// The model is a simple description of the panels in the status bar.
    /// </summary>
    public abstract class StatusBar : lornevia.core.PortalImpl, lornevia.core.Actor
    {
        #region Nested type: Infoset

        public sealed class Infoset
        {
            public const String prefix = "statusbar";
            /// <summary>
            /// Loaded once per process when the class is first used; tag() resolves attribute names
            /// against this instance.
            /// </summary>
            public static readonly data.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix, "StatusBarInfoset.xml");

            public static java.lang.Class klass()
            {
                return java.lang.Class.FromType(typeof(Infoset));
            }

            /// <summary>
            /// Empty body; calling it from the StatusBar constructor makes the static fields above
            /// run.
            /// </summary>
            public static void init() {}

            /// <summary>
            /// Returns the numeric tag of the named attribute definition from the loaded infoset;
            /// Model and Panel cache these tags in static fields.
            /// </summary>
            public static int tag(String name)
            {
                return instance.getAttributeDefinition(name).getTag();
            }
        }

        #endregion

        #region Nested type: Model

        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "Translated from a compatible Java class")]
        public sealed class Model
        {
            public static readonly int panel = Infoset.tag("panel");
            public static readonly int bold = Infoset.tag("bold");
            public static readonly int fontSize = Infoset.tag("fontSize");
            /// <summary>
            /// Shared template read through Preference; template() hands out copies of it for
            /// completing newly connected models.
            /// </summary>
            private static readonly data.DataSet na = lornevia.util.Preference.getTemplate(Infoset.klass(), "StatusBar.template", "StatusBar.graft", "statusbar.xml");

            [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "Translated from a compatible Java class")]
            public sealed class Panel
            {
                public const String Name = "statusbar:Panel";
                public const int name = 1074221056;
                public const int index = 1074221057;
                public static readonly int visible = Infoset.tag("visible");
                public static readonly int text = Infoset.tag("text");
                public static readonly int klass = Infoset.tag("klass");
                public static readonly int width = Infoset.tag("width");
            }

            /// <summary>
            /// Returns the result of na.copy() rather than na itself, so complete() in the portal
            /// listener works on that result instead of the static field.
            /// </summary>
            public static data.DataSet template()
            {
                var template = (data.DataSet) na.copy();
                return template;
            }
        }

        #endregion

        /// <summary>
        /// MODEL is declared with DataSet as its type and 1 as its count argument, and getModel
        /// reads only its first pin. PANEL takes any Object with an Int32.MaxValue count and is
        /// keyed by panel name.
        /// </summary>
        public const String MODEL = "#ModelPort";
// ReSharper disable InconsistentNaming
        public const String PANEL = "#PanelPort";
// ReSharper restore InconsistentNaming
        static readonly core.Port.Definition[] DEFN = {
            new core.Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(data.DataSet)) }),
            new core.Port.Definition(PANEL, false, System.Int32.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(System.Object)) }) };
        readonly data.DataSentry model;
        readonly data.StateChangeListener modelSink;
        private core.Portal.Listener modelPortSink;
        private application.core.interfaces.Logger logger;

        /// <summary>
        /// The base constructor builds the ports from DEFN, so port(MODEL) is usable below. The
        /// sentry's qualifier accepts every data set, so listener events from anywhere in the model
        /// reach modelSink.
        /// </summary>
        public StatusBar(core.Portal owner)
            : base(owner, DEFN)
        {
            modelPortSink =
                new StatusBarPortalListenerImpl(this);

            model = new data.DataDomainSentry(new StatusBarQualifierImpl(this));

            modelSink =
                new StatusBarStateChangeListenerImpl(this);
            logger = application.core.utilities.Log.getLogger(this);

            port(MODEL).addListener(modelPortSink);
            model.addListener(modelSink);
            Infoset.init();
        }

        /// <summary>
        /// Drops every pin on the PANEL port before the subclass rebuilds, so pins for panels no
        /// longer in the model do not survive a full refresh.
        /// </summary>
        void reconfigure()
        {
            port(PANEL).clear();
            refresh();
        }

        public abstract void refresh();
        public abstract void refreshPanel(int panelIndex);

        /// <summary>
        /// Reads element 0 of the bold attribute with "N" as default and compares ignoring case:
        /// "Y" or "y" gives true, anything else or no model gives false.
        /// </summary>
        public virtual bool isBold()
        {
            return getModel() != null
                ? getModel().getStringAt(Model.bold, 0, "N").
                      Equals("Y", StringComparison.OrdinalIgnoreCase)
                : false;
        }

        /// <summary>
        /// Only the first value of the fontSize array is used. Missing model or attribute yields 0,
        /// which the subclasses treat as "keep the current size".
        /// </summary>
        public virtual float getFontSize()
        {
            return getModel() != null && getModel().includes(Model.fontSize)
                ? ((float[])
                    getModel().get(Model.fontSize).toArray(new float[0]))[0]
                : 0;
        }

        /// <summary>
        /// Counts entries in the panel sequence; 0 when there is no model or no panel attribute.
        /// getPanel(index) relies on this as its bound.
        /// </summary>
        public virtual int getNumPanels()
        {
            if (getModel() != null)
            {
                var panels = (data.SequenceAttribute)
                             getModel().get(Model.panel);
                if (panels != null)
                {
                    return panels.size();
                }
            }

            return 0;
        }

        public virtual string getPanelName(int index)
        {
            return getPanelValue(
                index, Model.Panel.name, "");
        }


        /// <summary>
        /// Only the exact, case-sensitive string "false" hides a panel. A missing attribute
        /// defaults to "false" and hides it, while "False" counts as visible.
        /// </summary>
        public virtual bool isPanelVisible(int index)
        {
            return ! getPanelValue(
                      index, Model.Panel.visible, "false").
                      Equals("false");
        }

        public virtual string getPanelText(int index)
        {
            return getPanelValue(
                index, Model.Panel.text, "");
        }

        public virtual string getPanelClass(int index)
        {
            return getPanelValue(
                index, Model.Panel.klass, "");
        }

        public virtual string getPanelWidth(int index)
        {
            return getPanelValue(
                index, Model.Panel.width, "");
        }

        /// <summary>
        /// Shared by the panel getters: element 0 of the tagged attribute, or def when the index is
        /// past the last panel.
        /// </summary>
        private string getPanelValue(int index, int tag, String def)
        {
            data.DataSet panel = getPanel(index);
            return panel != null
                ? panel.getStringAt(tag, 0, def)
                : def;
        }

        /// <summary>
        /// An index equal to or above getNumPanels() returns null. For example, with 3 panels,
        /// index 3 gives null and getPanelValue falls back to its default.
        /// </summary>
        private data.DataSet getPanel(int index)
        {
            return index < getNumPanels()
                ? ((data.SequenceAttribute)
                getModel().get(Model.panel)).get(index)
                : null;
        }

        /// <summary>
        /// Linear search returning the first panel whose name matches exactly (ordinal,
        /// case-sensitive); null when none match or there is no model.
        /// </summary>
        private data.DataSet getPanel(String name)
        {
            if (getModel() != null)
            {
                var panels = (data.SequenceAttribute)
                             getModel().get(Model.panel);
                if (panels != null)
                {
                    for (int i = 0; i < panels.size(); ++i)
                    {
                        data.DataSet panel = panels.get(i);
                        if (panel.getStringAt(Model.Panel.name, 0, "").
                            Equals(name))
                        {
                            return panel;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by reference, not by content, so only the panel object held in the sequence is
        /// found; otherwise -1.
        /// </summary>
        private int getPanelIndex(data.DataSet panel)
        {
            if (getModel() != null)
            {
                var panels = (data.SequenceAttribute)getModel().get(Model.panel);
                if (panels != null)
                {
                    for (int i = 0; i < panels.size(); ++i)
                    {
                        if (panel == panels.get(i))
                        {
                            return i;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Disconnects PANEL pins whose name no longer matches any panel. Removal is kept for a
        /// second loop so disconnect does not change the pin collection while the iterator walks
        /// it.
        /// </summary>
        void trimPanelPort()
        {
            var toRemove = new System.Collections.Generic.List<core.Pin>();
            java.util.Iterator pins = port(PANEL).pins().iterator();
            while (pins.hasNext())
            {
                var pin = (core.Pin) pins.next();
                if (getPanel(pin.name()) == null)
                {
                    toRemove.Add(pin);
                }
            }

            foreach (core.Pin pin in toRemove)
            {
                port(PANEL).disconnect(pin.name());
            }
        }

        /// <summary>
        /// The model is whatever is wired to pin 0 of the MODEL port; null when no pin is
        /// connected.
        /// </summary>
        public override data.DataSet getModel()
        {
            core.Port wire = port(MODEL);
            return wire.count() <= 0
                ? null
                : (data.DataSet) wire.pin(0).wire();
        }

        /// <summary>
        /// Passing the current model returns early with no events. Otherwise the old one is
        /// disconnected before the new one is connected, and each step fires the portal listener,
        /// which calls reconfigure.
        /// </summary>
        public override void setModel(data.DataSet model)
        {
            data.DataSet old = getModel();
            if (old == model)
            {
                return;
            }

            if (old != null)
            {
                port(MODEL).disconnect(old);
            }

            if (model != null)
            {
                port(MODEL).connect(model);
            }
        }

        #region Nested type: StatusBarPortalListenerImpl

        public class StatusBarPortalListenerImpl : core.Portal.Listener
        {
            private readonly StatusBar statusBar;

            public StatusBarPortalListenerImpl(StatusBar statusBar)
            {
                this.statusBar = statusBar;
            }

            /// <summary>
            /// A pin without a data set is ignored. Otherwise the data set gets any attributes it
            /// lacks from a template copy before the sentry watches it, so the getters see template
            /// defaults.
            /// </summary>
            public virtual void connected(core.Pin pin)
            {
                var dataSet = (data.DataSet) pin.wire();
                if (dataSet == null)
                {
                    return;
                }

                dataSet.complete(Model.template());
                statusBar.model.setDataSet(dataSet);
                statusBar.reconfigure();
            }

            public virtual void disconnected(core.Pin pin)
            {
                statusBar.model.setDataSet(null);
                statusBar.reconfigure();
            }
        }

        #endregion

        #region Nested type: StatusBarQualifierImpl

        public class StatusBarQualifierImpl : data.DataDomainSentry.Qualifier
        {
            private readonly StatusBar statusBar;

            public StatusBarQualifierImpl(StatusBar statusBar)
            {
                this.statusBar = statusBar;
            }

            public virtual bool belongs(data.DataSet candidate, data.DataSet parent)
            {
                return true;
            }
        }

        #endregion

        #region Nested type: StatusBarStateChangeListenerImpl

        public class StatusBarStateChangeListenerImpl : data.StateChangeListener
        {
            private readonly StatusBar statusBar;

            public StatusBarStateChangeListenerImpl(StatusBar statusBar)
            {
                this.statusBar = statusBar;
            }

            /// <summary>
            /// Handles each attribute change in the event; other change kinds are skipped. A change
            /// to the panel sequence rebuilds everything. A name or klass change drops the PANEL
            /// pin under the panel's current name and redraws that panel; a name change also trims
            /// orphaned pins first. Changes to visible, text or width only redraw the panel. Other
            /// tags, including bold and fontSize, cause no redraw here.
            /// </summary>
            public virtual void occurred(object source, data.StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    var change = e.get(i) as data.AttributeStateChange;
                    if (change == null)
                    {
                        continue;
                    }

                    var panel = (data.DataSet) e.getSource();
                    int panelIndex = statusBar.getPanelIndex(panel);
                    int tag = change.tag();
                    if (tag == Model.panel)
                    {
                        statusBar.reconfigure();
                    }
                    else if (tag == Model.Panel.name || tag == Model.Panel.klass)
                    {
                        if (tag == Model.Panel.name)
                        {
                            statusBar.trimPanelPort();
                            statusBar.refreshPanel(panelIndex);
                        }

                        statusBar.port(PANEL).disconnect(statusBar.getPanelName(panelIndex));
                        statusBar.refreshPanel(panelIndex);
                    }
                    else if (tag == Model.Panel.visible ||
                             tag == Model.Panel.text ||
                             tag == Model.Panel.width)
                    {
                        statusBar.refreshPanel(panelIndex);
                    }
                }
            }
        }

        #endregion
    }
}
