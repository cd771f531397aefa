/*
 * A page that loads a presentation model into a PresentationEngine, tracks its composites,
 * components and viewers, and keeps one current viewer and one current composite. The constructor
 * validates its inputs, and resumeConstruction then hands the model to the engine. When the
 * WorkProcedure has a delay, resumeConstruction first detaches named components and attachments,
 * and WorkProcedureSink feeds them back a batch per tick through performNextConstructionStep. The
 * final step restores attachments, caches components and viewers, and re-applies the current
 * composite. CurrencySink lets at most one viewer's currency stay non-negative and makes that
 * viewer current. Registered ProtocolPageListeners receive viewer-change and construction-progress
 * events.
 */
namespace lornevia.application.imaging.viewpage
{
    #region Imports

    using System;
    using System.ComponentModel;

    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;

    using lornevia.application.core.exceptions;
    using lornevia.application.core.utilities;
    using lornevia.application.core.interfaces;
    using lornevia.application.data;
    using lornevia.application.imaging.viewpage.events;
    using lornevia.application.imaging.viewer;
    using lornevia.core;
    using lornevia.data.model;
    using lornevia.imaging.protocol;
    using lornevia.util;

    using Boolean = System.Boolean;
    using Integer = System.Int32;
    using String = System.String;

    #endregion

    [com.ms.vjsharp.cor.JavaFlags(33)]
    public partial class ProtocolPage
    {
        /// <summary>
        /// Integer values for the page's state field. None holds until resumeConstruction first
        /// runs. From None the page moves to Constructing when the work procedure has a delay, or
        /// straight to Constructed when it has none. pauseConstruction moves Constructing to
        /// Paused, and resumeConstruction moves Paused back to Constructing. Only the last branch
        /// of performNextConstructionStep sets Constructed.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(50)]
        [com.ms.vjsharp.cor.InnerAttribute]
        private sealed class ConstructionState
        {
            public const int None = 0;

            public const int Paused = 1;

            public const int Constructing = 2;

            /// <summary>
            /// isConstructed compares against this value, and once it is reached neither
            /// pauseConstruction nor resumeConstruction changes the state again.
            /// </summary>
            public const int Constructed = 3;

            [EditorBrowsable(EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private ProtocolPage page;

            private ConstructionState(ProtocolPage page)
            {
                this.page = page;
                if (page == null)
                    com.ms.vjsharp.lang.ObjectImpl.getClass((object) page);
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions(
                "1;java/lang/CloneNotSupportedException;")]
            public System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                System.String text = com.ms.vjsharp.lang.ObjectImpl.jloToString(
                    this);
                return text;
            }
        }

        /// <summary>
        /// Watches the "#ViewerList" port of one MultiViewer. Each connected pin's wired Viewer is
        /// added to page.viewers and its currency data set gets page.currencySink, so currency
        /// changes on viewers inside a MultiViewer take part in choosing the current viewer.
        /// cacheComponents creates one instance per MultiViewer and replays connected for the pins
        /// that already exist.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(34)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [com.ms.vjsharp.cor.InnerAttribute]
        private class ViewerListPortalListener : lornevia.core.Portal.Listener
        {
            /// <summary>
            /// Component name of the MultiViewer. It is joined directly to each pin name with no
            /// separator, so a MultiViewer named "MV" and a pin named "Left" give the viewer name
            /// "MVLeft".
            /// </summary>
            private readonly System.String multiViewerName;

            [EditorBrowsable(EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private ProtocolPage page;

            public virtual System.String multiViewername()
            {
                System.String name = this.multiViewerName;
                return name;
            }

            [com.ms.vjsharp.cor.JavaFlags(0)]
            public ViewerListPortalListener(ProtocolPage page, System.String name)
            {
                this.page = page;
                if (page == null)
                    com.ms.vjsharp.lang.ObjectImpl.getClass((object) page);
                this.multiViewerName = name;
            }

            /// <summary>
            /// The cast assumes every pin on this port is wired to a Viewer, and the [0] index
            /// assumes the viewer model has a currency node; otherwise the cast or the index
            /// throws.
            /// </summary>
            public virtual void connected(lornevia.core.Pin pin)
            {
                lornevia.imaging.viewer.Viewer viewer = 
                    (lornevia.imaging.viewer.Viewer) pin.wire();
                // viewers is keyed by the Viewer itself, so a viewer connected again replaces its
                // earlier name instead of adding a second entry.
                this.page.viewers.put(viewer, this.multiViewerName + pin.name());
                DataSet currency = (DataSet)
                    viewer.getModel().select(
                            "./viewer:currency/viewer:Currency")[0];
                currency.addListener(this.page.currencySink);
            }

            /// <summary>
            /// Reverses connected: the entry is removed and the same shared currencySink instance
            /// is unsubscribed, which is why the page keeps one sink for every viewer.
            /// </summary>
            public virtual void disconnected(lornevia.core.Pin pin)
            {
                lornevia.imaging.viewer.Viewer viewer = 
                    (lornevia.imaging.viewer.Viewer) pin.wire();
                this.page.viewers.remove(viewer);
                DataSet currency = (DataSet)
                    viewer.getModel().select(
                            "./viewer:currency/viewer:Currency")[0];
                currency.removeListener(this.page.currencySink);
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions(
                "1;java/lang/CloneNotSupportedException;")]
            public virtual System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                System.String text = com.ms.vjsharp.lang.ObjectImpl.jloToString(
                    this);
                return text;
            }
        }

        /// <summary>
        /// Callback handed to the page's WorkProcedure. Each run performs one construction step,
        /// and the procedure is active only while construction is underway, so ticks stop once the
        /// final step deactivates it.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/core/utilities/WorkProcedure+Listener;")]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class WorkProcedureSink : lornevia.application.core.utilities.WorkProcedure.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private ProtocolPage page;

            public virtual void run(
                lornevia.application.core.utilities.WorkProcedure sender)
            {
                // The sender is ignored because each page creates exactly one WorkProcedure with
                // this sink.
                this.page.performNextConstructionStep();
            }

            public WorkProcedureSink(ProtocolPage page)
            {
                this.page = page;
                if (page == null)
                    com.ms.vjsharp.lang.ObjectImpl.getClass((object) page);
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions(
                "1;java/lang/CloneNotSupportedException;")]
            public virtual System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                System.String text = com.ms.vjsharp.lang.ObjectImpl.jloToString(
                    this);
                return text;
            }
        }

        /// <summary>
        /// One listener shared by the currency data set of every tracked viewer. When any of them
        /// gets a non-negative value for tag 1074221068, that viewer becomes the page's current
        /// viewer and every other tracked viewer's value is reset to -1. At most one viewer
        /// therefore holds a non-negative value after each handled change.
        /// </summary>
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class CurrencySink : lornevia.data.model.StateChangeListener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private ProtocolPage page;

            public virtual void occurred(
                object source,
                lornevia.data.model.StateChangeEvent e)
            {
                // An event may carry several changes, so each one is checked, and only attribute
                // changes for the watched tag lead to any action.
                for (System.Int32 i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is lornevia.data.model.AttributeStateChange)
                    {
                        lornevia.data.model.AttributeStateChange change = 
                            (lornevia.data.model.AttributeStateChange) e.get(i);
                        if (change.tag() == 1074221068)
                        {
                            // The value is read from the source data set, not from the change
                            // record. A missing value reads as -1 and is ignored.
                            System.Int32 currencyIndex = ((lornevia.data.model.DataSet) 
                                source).getIntAt(1074221068, 0, -1);
                            // This guard also ends the cascade. With viewers A and B, B's value
                            // becomes 2, so B becomes current and A is set to -1. If that write
                            // raises a change on A, the nested call reads -1 and stops here.
                            if (currencyIndex >= 0)
                            {
                                java.util.Iterator iterator = 
                                    this.page.viewers.keySet().iterator();
                                while (iterator.hasNext())
                                {
                                    lornevia.imaging.viewer.Viewer viewer = 
                                        (lornevia.imaging.viewer.Viewer)
                                            iterator.next();
                                    DataSet currency = (DataSet)
                                        viewer.getModel().
                                        select("./viewer:currency/viewer:Currency")[0];
                                    // Reference comparison picks out the viewer whose own currency
                                    // set produced the event. The lookup repeats the currency
                                    // select for every tracked viewer on each relevant change.
                                    if (source == (object) currency)
                                        this.page.setCurrentViewer(viewer);
                                    else
                                        currency.setAt(1074221068, 0, -1);
                                }
                            }
                        }
                    }
                }
            }

            public CurrencySink(ProtocolPage page)
            {
                this.page = page;
                if (page == null)
                    com.ms.vjsharp.lang.ObjectImpl.getClass((object) page);
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions(
                "1;java/lang/CloneNotSupportedException;")]
            public virtual System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                System.String text = com.ms.vjsharp.lang.ObjectImpl.jloToString(
                    this);
                return text;
            }
        }

        /// <summary>
        /// Created first in the constructor because the WorkProcedure built later needs it as its
        /// callback.
        /// </summary>
        private lornevia.application.core.utilities.WorkProcedure.Listener workProcSink;

        /// <summary>
        /// A single shared instance, so addListener in cacheComponents and removeListener in
        /// ViewerListPortalListener refer to the same object.
        /// </summary>
        private StateChangeListener currencySink;

        /// <summary>
        /// Static comparator shared by all pages. It sorts the detached components in ascending
        /// order before they are fed back to the engine.
        /// </summary>
        private static java.util.Comparator
            indexComparator = new IndexComparator(IndexComparator.Order.ASCENDING);

        private readonly lornevia.application.core.interfaces.Logger logger;

        private readonly PresentationEngine engine;

        /// <summary>
        /// Components detached from the model, waiting to be re-added. resumeConstruction fills it
        /// and sorts it, and each construction step drains it from the front.
        /// </summary>
        private readonly java.util.List template;

        /// <summary>
        /// Names already queued in template. It is used to keep only the first component of each
        /// name and is never cleared.
        /// </summary>
        private readonly java.util.List templateNames;

        /// <summary>
        /// Attachment entries removed from the model. The final construction step adds them back
        /// all at once, after every component.
        /// </summary>
        private readonly java.util.List attachments;

        /// <summary>
        /// Window control that setCurrentComposite gives the engine for the current composite and
        /// takes back (sets to null) when the composite changes.
        /// </summary>
        private readonly Object control;

        /// <summary>
        /// Number of components re-added per construction step. Values below 1 act as 1 because of
        /// Math.max in performNextConstructionStep.
        /// </summary>
        private readonly Int32 @yield;

        /// <summary>
        /// Model given to the constructor. When the work procedure has a delay, resumeConstruction
        /// removes components and attachments from it before passing it to the engine.
        /// </summary>
        private readonly DataSet fullModel;

        /// <summary>
        /// Used only when it is non-empty and names a cached composite; otherwise the first
        /// composite is chosen.
        /// </summary>
        private readonly String initialComposite;

        private Int32 state;

        /// <summary>
        /// Set through activate and deactivate. It decides whether views in the current composite
        /// may be selected and, when enabled, the enabled flag of context data views.
        /// </summary>
        private Boolean active;

        /// <summary>
        /// Names of the description's top-level protocol:Composite entries, in description order,
        /// with empty names left out. It never holds null, so setCurrentComposite(null) is ignored.
        /// </summary>
        private readonly java.util.List composites;

        private String currentComposite;

        /// <summary>
        /// Maps component name to the engine's control object, including dotted names for
        /// components nested inside Composers. It stays empty until the final construction step.
        /// </summary>
        private readonly java.util.Map components;

        /// <summary>
        /// Maps each tracked Viewer to its name. These are the viewers whose currency sets
        /// currencySink listens to.
        /// </summary>
        private readonly java.util.Map viewers;

        /// <summary>
        /// May be null when the current composite holds no viewer.
        /// </summary>
        private lornevia.imaging.viewer.Viewer currentViewer;

        private readonly EventMulticaster multicaster;

        /// <summary>
        /// Its delay() decides whether construction is spread over ticks (greater than zero) or
        /// finished inside resumeConstruction.
        /// </summary>
        private readonly WorkProcedure workProc;

        private readonly Boolean enableContextDataViews;

        /// <summary>
        /// Uses startPaused false, so construction begins at once, and turns context data views on.
        /// </summary>
        public ProtocolPage(String name, DataSet model, Object control, String initialComposite, Int32 interval, Int32 @yield) : 
            this(name, model, control, initialComposite, interval, @yield, false, 
                 true)
        {
        }

        /// <summary>
        /// Starts construction at once; only the choice about context data views is passed on.
        /// </summary>
        public ProtocolPage(String name, 
                            DataSet model, 
                            Object control, 
                            String initialComposite, 
                            Int32 interval, 
                            Int32 @yield, 
                            Boolean enableContextDataViews) : this(name, model, 
                                 control, 
                                 initialComposite, 
                                 interval, 
                                 @yield, 
                                 false, 
                                 enableContextDataViews)
        {
        }

        /// <summary>
        /// Throws AppIllegalArgumentException when the name, model or control is null, while
        /// initialComposite may be null. The name is used only in the log line. With startPaused
        /// true the state stays None, and the first later resumeConstruction performs the whole
        /// setup, which pauseConstruction cannot skip because it acts only while Constructing.
        /// </summary>
        public ProtocolPage(String name, 
                            DataSet model, 
                            Object control, 
                            String initialComposite, 
                            Int32 interval, 
                            Int32 @yield, 
                            Boolean startPaused, 
                            Boolean enableContextDataViews) : base()
        {
            this.workProcSink = new ProtocolPage.WorkProcedureSink(this);
            this.currencySink = new ProtocolPage.CurrencySink(this);
            if (name == null)
                throw new AppIllegalArgumentException(
                    "Must specify a name.");
            if (model == null)
                throw new AppIllegalArgumentException(
                    "Must specify a model.");
            if (control == null)
                throw new AppIllegalArgumentException(
                    "Must specify a control.");
            this.logger = lornevia.application.core.utilities.Log.getLogger(this);
            this.logger.info("ProtocolPage [" + name + "] instantiated.");
            this.engine = new PresentationEngine();
            this.template = new java.util.ArrayList();
            this.templateNames = new java.util.ArrayList();
            this.attachments = new java.util.ArrayList();
            this.control = control;
            this.@yield = @yield;
            this.fullModel = model;
            this.initialComposite = initialComposite;
            this.state = ConstructionState.None;
            this.active = false;
            this.composites = new java.util.ArrayList();
            this.currentComposite = (String) null;
            this.components = new java.util.HashMap();
            this.viewers = new java.util.HashMap();
            this.currentViewer = (lornevia.imaging.viewer.Viewer) null;
            this.multicaster = new EventMulticaster();
            this.workProc = new WorkProcedure(this.workProcSink, interval);
            this.enableContextDataViews = enableContextDataViews;
            // Keeps the procedure from ticking before resumeConstruction has set the state and
            // filled the template.
            this.workProc.active(false);
            if (!startPaused)
                this.resumeConstruction();
        }

        public virtual PresentationEngine getPresentationEngine()
        {
            PresentationEngine presentationEngine = this.engine;
            return presentationEngine;
        }

        public virtual Object getControl()
        {
            Object windowControl = this.control;
            return windowControl;
        }

        /// <summary>
        /// Names not in composites are ignored. Passing the current name re-applies it: views are
        /// deselected and the control detached, then the control is attached and views selected
        /// again. setActive and the final construction step rely on this to refresh selection.
        /// </summary>
        public virtual void setCurrentComposite(String compositeName)
        {
            if (this.composites.contains(compositeName))
            {
                if (this.currentComposite != null)
                {
                    // Deselection runs while currentComposite still names the old composite,
                    // because selectCompositeComponents looks views up through that field.
                    this.selectCompositeComponents(false);
                    this.engine.setWindowControl(this.currentComposite, 
                                                 (Object) null);
                }
                this.currentComposite = compositeName;
                if (this.currentComposite != null)
                {
                    this.engine.setWindowControl(this.currentComposite, 
                                                 this.control);
                    this.selectCompositeComponents(true);
                }
                // When the current viewer is not part of the new composite, the first viewer found
                // there takes over, which may be null.
                if (!this.isViewerInComposite(this.currentViewer, 
                                              this.currentComposite))
                    this.setCurrentViewer(this.getFirstViewer());
            }
        }

        public virtual String getCurrentComposite()
        {
            String compositeName = this.currentComposite;
            return compositeName;
        }

        /// <summary>
        /// Compared by reference, so setting the same viewer again raises no event. A null viewer
        /// is accepted and reported like any other change.
        /// </summary>
        public virtual void setCurrentViewer(lornevia.imaging.viewer.Viewer
                                                 viewer)
        {
            if ((object) this.currentViewer != (object) viewer)
            {
                this.currentViewer = viewer;
                this.raiseEvent(
                    new ProtocolPageViewerChangedEvent(this, viewer));
            }
        }

        public virtual lornevia.imaging.viewer.Viewer getCurrentViewer()
        {
            lornevia.imaging.viewer.Viewer viewer = this.currentViewer;
            return viewer;
        }

        /// <summary>
        /// Returns the page's own map rather than a copy, so callers see updates from
        /// cacheComponents and any change they make affects the page.
        /// </summary>
        public virtual java.util.Map getObjects()
        {
            java.util.Map objects = this.components;
            return objects;
        }

        /// <summary>
        /// Builds a name-to-component map for every component placed in the current composite,
        /// finding each name by a reference scan of components. It is empty when there is no
        /// current composite and before construction finishes, since components is filled only
        /// then.
        /// </summary>
        public virtual java.util.Map getViewables()
        {
            java.util.Map viewables = new java.util.HashMap();
            if (this.currentComposite != null)
            {
                java.util.List compositeComponents = this.findComponentsInComposite(
                    this.currentComposite, null);
                java.util.Iterator iterator = compositeComponents.iterator();
                while (iterator.hasNext())
                {
                    object component = iterator.next();
                    java.util.Iterator entries = this.components.entrySet().iterator();
                    while (entries.hasNext())
                    {
                        java.util.Map.Entry entry = 
                            (java.util.Map.Entry)
                                entries.next();
                        if (entry.getValue() == component)
                        {
                            viewables.put(entry.getKey(), entry.getValue());
                            break;
                        }
                    }
                }
            }
            return viewables;
        }

        public virtual Boolean isConstructed()
        {
            Boolean constructed = this.state == ConstructionState.Constructed;
            return constructed;
        }

        /// <summary>
        /// Acts only in the None and Paused states. From None it optionally detaches components and
        /// attachments, gives the model to the engine, caches composites and picks the starting
        /// composite. It then either starts ticking or finishes construction in this same call.
        /// From Paused it only restarts the ticks.
        /// </summary>
        public virtual void resumeConstruction()
        {
            if (this.state == ConstructionState.None)
            {
                DataSet model = this.fullModel;
                if (this.workProc.delay() > 0)
                {
                    // The detaching happens only for incremental construction. With no delay the
                    // engine gets the model whole, and the synchronous step below has nothing to
                    // re-add.
                    DataEntity[] componentEntities = model.select(
                        ".//protocol:Component");
                    for (System.Int32 i = 0; i < componentEntities.Length; i++)
                    {
                        DataSet component = (DataSet) componentEntities[i];
                        System.String componentName = component.getStringAt(
                                PresentationEngine.Model.Component.name, 
                                0, (System.String) null);
                        // Components with a null or repeated name are not removed and stay in the
                        // model from the start. For components "A", "B", another "A" and one with
                        // no name, template gets the first A and B, and two warnings are logged.
                        if (componentName != null && !this.templateNames.
                                contains(componentName))
                        {
                            model.remove(PresentationEngine.Model.description, 
                                     (object) component);
                            this.template.add((object) component);
                            this.templateNames.add((object) componentName);
                        }
                        else
                        {
                            this.logger.warning(
                                "Component found with null or duplicate name [" + (componentName != null ? componentName : "null") + "].");
                        }
                    }
                    // Sorting after collection makes the re-add order independent of the order in
                    // which the select returned the components.
                    java.util.Collections.sort(this.template, 
                                               indexComparator);
                    DataEntity[] attachmentEntities = model.select(
                        ".//protocol:Attachment");
                    for (System.Int32 i = 0; i < attachmentEntities.Length; i++)
                    {
                        model.remove(PresentationEngine.Model.description, 
                                 (object) attachmentEntities[i]);
                        this.attachments.add((object) attachmentEntities[i]);
                    }
                }
                // Composites were not detached, so they can be cached and chosen right after the
                // engine receives the model.
                this.engine.setModel(model);
                this.cacheComposites();
                // At this point components is still empty, so choosing a composite attaches the
                // control but finds no views or viewers. The current viewer stays null until the
                // final construction step re-applies the composite.
                if (this.composites.size() > 0)
                {
                    if (this.initialComposite != null && 
                        !(StringImpl.equals(
                              this.initialComposite, 
                          ""))
                        && this.composites.contains(
                                                 this.initialComposite))
                        this.setCurrentComposite(this.initialComposite);
                    else
                        this.setCurrentComposite(
                            (String) this.composites.get(0));
                }
                if (this.workProc.delay() > 0)
                {
                    this.state = ConstructionState.Constructing;
                    this.workProc.active(true);
                }
                else
                {
                    this.workProc.active(false);
                    // With nothing in template, this single call goes straight to the final
                    // branch, so the page is Constructed when resumeConstruction returns.
                    this.performNextConstructionStep();
                }
            }
            else if (this.state == ConstructionState.Paused)
            {
                this.state = ConstructionState.Constructing;
                this.workProc.active(true);
            }
        }

        /// <summary>
        /// Has no effect unless construction is underway, so calling it before the first resume or
        /// after completion does nothing.
        /// </summary>
        public virtual void pauseConstruction()
        {
            if (this.state == ConstructionState.Constructing)
            {
                this.state = ConstructionState.Paused;
                this.workProc.active(false);
            }
        }

        public virtual void activate()
        {
            this.setActive(true);
        }

        public virtual void deactivate()
        {
            this.setActive(false);
        }

        /// <summary>
        /// Null and already-registered listeners are ignored, so a listener is notified at most
        /// once per event.
        /// </summary>
        public virtual void addListener(ProtocolPageListener listener)
        {
            if (listener != null
                && !this.multicaster.contains(
                         listener))
                this.multicaster.add(
                    listener);
        }

        /// <summary>
        /// Removing a listener that is not registered, or null, is a no-op.
        /// </summary>
        public virtual void removeListener(ProtocolPageListener listener)
        {
            if (listener != null
                && this.multicaster.contains(
                        listener))
                this.multicaster.remove(
                    listener);
        }

        /// <summary>
        /// Listeners are called in the order the multicaster returns them. An exception thrown by
        /// one propagates and skips the rest.
        /// </summary>
        private void raiseEvent(ProtocolPageEvent e)
        {
            java.util.EventListener[] listeners = this.multicaster.invocations();
            for (System.Int32 i = 0; i < listeners.Length; i++)
                ((ProtocolPageListener) (object) listeners[i]).occurred(e);
        }

        private void initiateCreation(DataSet model, String initialComposite)
        {
        }

        /// <summary>
        /// One step of construction. While the template holds components, the next ones (yield
        /// of them, at least one) go back into the engine's description in index order. When none
        /// are left the attachments follow, the components are cached, the current composite is
        /// applied again so its views are selected, and the page is constructed. Every step reports
        /// its progress.
        /// </summary>
        private void performNextConstructionStep()
        {
            DataSet model = this.engine.getModel();
            if (this.template.size() > 0)
            {
                // Each tick re-adds up to yield components. With yield 3 and seven components,
                // three ticks add 3, 3 and 1, raising three progress events marked false, and a
                // fourth tick finalizes.
                for (System.Int32 i = 0; i < java.lang.Math.max(1, this.@yield) && this.template.size() > 0; i++)
                {
                    // Taking from the front keeps the order set by the sort in resumeConstruction.
                    model.add(PresentationEngine.Model.description, (DataSet) this.template.remove(0));
                }
                this.raiseEvent(new ProtocolPageConstructionProgressEvent(this, false));
                // Returning here means the attachments and final caching happen on the tick after
                // the last batch, not in the same one.
                return;
            }
            for (System.Int32 i = 0; i < this.attachments.size(); i++)
            {
                model.add(PresentationEngine.Model.description, (DataSet) this.attachments.get(i));
            }
            this.attachments.clear();
            // Stopping the procedure before setting Constructed ends the ticks, and pause/resume
            // then leave the state alone.
            this.workProc.active(false);
            this.state = ConstructionState.Constructed;
            // Runs only after every component is back in the model, because it reads the
            // description and asks the engine for each component's control.
            this.cacheComponents();
            // Re-applying the same composite now that components are known selects its views and,
            // if needed, picks its first viewer. When no composite exists, currentComposite is
            // null and this does nothing.
            this.setCurrentComposite(this.currentComposite);
            this.logger.info("ProtocolPage constructed.");
            this.raiseEvent(new ProtocolPageConstructionProgressEvent(this, true));
        }

        /// <summary>
        /// The flag is set before the composite is re-applied, and that order matters. On
        /// deactivate, the re-apply deselects the views and then skips selecting them because
        /// active is false, leaving them deselected. On activate, they are selected again.
        /// </summary>
        private void setActive(Boolean active)
        {
            this.active = active;
            this.setCurrentComposite(this.currentComposite);
            // A missing enabled value counts as enabled (default 1). The value is written only
            // when it differs from the page's active flag, so redundant changes are avoided.
            if (this.enableContextDataViews)
            {
                java.util.Iterator iterator = this.components.values().iterator();
                while (iterator.hasNext())
                {
                    object component = iterator.next();
                    if (component is lornevia.application.data.ContextDataView)
                    {
                        // The cast assumes every ContextDataView is also an Actor.
                        lornevia.core.Actor actor = (lornevia.core.Actor) component;
                        if (actor.getModel() != null)
                        {
                            Boolean enabled = actor.getModel().getIntAt(
                                                lornevia.application.data.DataDictionary.Attributes.enabled, 
                                          0, 
                                          1) == 1;
                            if (this.active != enabled)
                                actor.getModel().setAt(
                                          lornevia.application.data.DataDictionary.Attributes.enabled, 
                                          0, 
                                          this.active ? 1 : 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks only at top-level items of the engine model's description and keeps those named
        /// protocol:Composite with a non-empty name.
        /// </summary>
        private void cacheComposites()
        {
            this.composites.clear();
            SequenceAttribute description = (SequenceAttribute)
                                      this.engine.getModel().get(
                                          PresentationEngine.Model.description);
            if (description != null)
            {
                for (System.Int32 i = 0; i < description.size(); i++)
                {
                    DataSet item = description.get(i);
                    if (item != null
                        && item.name()
                           .Equals("protocol:Composite"))
                    {
                        String compositeName = item.getStringAt(
                                               PresentationEngine.Model.Component.name, 
                                 0, 
                                 "");
                        if (!compositeName.Equals(""))
                            this.composites.add((object) compositeName);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds both maps from the top-level protocol:Component entries that have a name and a
        /// control in the engine. Plain Viewers are tracked directly. A MultiViewer gets a portal
        /// listener for its current and future pins. A Composer contributes its nested viewers and
        /// all its nested components under dotted names. It is called only from the final
        /// construction step.
        /// </summary>
        private void cacheComponents()
        {
            this.components.clear();
            this.viewers.clear();
            SequenceAttribute description = (SequenceAttribute)
                                      this.engine.getModel().get(
                                          PresentationEngine.Model.description);
            if (description != null)
            {
                for (System.Int32 i = 0; i < description.size(); i++)
                {
                    DataSet item = description.get(i);
                    if (item != null
                        && item.name()
                            .Equals(
                                "protocol:Component"))
                    {
                        String componentName = item.getStringAt(
                                               PresentationEngine.Model.Component.name, 
                                 0, 
                                 "");
                        if (!componentName.Equals(""))
                        {
                            object component = 
                                this.engine.getComponentControl(componentName);
                            if (component != null)
                            {
                                this.components.put(componentName, component);
                                // The Viewer and MultiViewer checks exclude each other, but the
                                // Composer check below is separate, so a component that is also a
                                // Composer is handled twice.
                                if (component is lornevia.imaging.viewer.Viewer)
                                {
                                    lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) component;
                                    this.viewers.put((object) viewer, (object) componentName);
                                    DataSet currency = (DataSet)viewer.getModel().select("./viewer:currency/viewer:Currency")[0];
                                    currency.addListener(this.currencySink);
                                }
                                else if (component is MultiViewer)
                                {
                                    MultiViewer multiViewer = (MultiViewer) component;
                                    java.util.List pins = multiViewer.port("#ViewerList").pins();
                                    // A new listener is created and added to the port each time
                                    // this runs for that MultiViewer.
                                    ViewerListPortalListener portalListener = new ViewerListPortalListener(this, componentName);
                                    java.util.Iterator iterator = pins.iterator();
                                    while (iterator.hasNext())
                                        portalListener.connected((Pin) iterator.next());
                                    multiViewer.port("#ViewerList").addListener(portalListener);
                                }
                                if (component is Composer)
                                {
                                    Composer composer = (Composer) component;
                                    // Nested viewers are named by their path: composer "C" with a
                                    // viewer cell "V" gives "C.V". A composer "D" inside C holding
                                    // viewer "W" gives "C.D.W".
                                    java.util.HashMap viewableComponents = 
                                                                    this.findComponentsInComposer(
                                                    composer, componentName, 
                                                    java.lang.Class.FromType(
                                                    typeof(lornevia.imaging.viewer.Viewer)));
                                    java.util.Iterator iterator2 = viewableComponents.
                                                                        entrySet().iterator();
                                    while (iterator2.hasNext())
                                    {
                                        java.util.Map.Entry
                                        entry = (java.util.Map.Entry)
                                                    iterator2.next();
                                        lornevia.imaging.viewer.Viewer viewer = 
                                            (lornevia.imaging.viewer.Viewer) entry.getValue();
                                        this.viewers.put(
                                            viewer, 
                                            (String) entry.getKey());
                                        DataSet model = 
                                            (DataSet)viewer.getModel().
                                                        select(
                                                            "./viewer:currency/viewer:Currency")[0];
                                        model.addListener(this.currencySink);
                                    }
                                    // Nested components are merged under dotted names, while the
                                    // composer itself stays registered under its plain name.
                                    this.components.
                                            putAll(this.
                                                   getComponentsInComposer(composer, componentName));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches the current composite in three stages: plain viewers first, then the first
        /// MultiViewer with at least one pin (taking pin 0's viewer), then viewers inside
        /// Composers. Returns null when none is found. Within a stage, order follows the components
        /// HashMap, so "first" is not layout order.
        /// </summary>
        private lornevia.imaging.viewer.Viewer getFirstViewer()
        {
            java.util.List viewerComponents = this.findComponentsInComposite(this.currentComposite, 
                                                    java.lang.Class.FromType(
                                                        typeof(lornevia.imaging.viewer.
                                                        Viewer)));
            if (viewerComponents.size() > 0)
                return (lornevia.imaging.viewer.Viewer) viewerComponents.get(0);

            java.util.List multiViewers = this.findComponentsInComposite(this.currentComposite, 
                                                                   java.lang.Class.FromType(
                                                                typeof(
                                                                lornevia.application.imaging.viewer.
                                                                MultiViewer)));
            java.util.Iterator iterator = multiViewers.iterator();
            while (iterator.hasNext())
            {
                MultiViewer multiViewer = (MultiViewer) iterator.next();
                if (multiViewer.port("#ViewerList").pins().size() > 0)
                    return (lornevia.imaging.viewer.Viewer)multiViewer.port("#ViewerList").pin(0).wire();
            }
            java.util.List composers = this.findComponentsInComposite(this.currentComposite, 
                                                                java.lang.Class.FromType(
                                                                typeof(
                                                                lornevia.imaging.protocol.
                                                                Composer)));
            iterator = composers.iterator();
            while (iterator.hasNext())
            {
                Composer composer = (Composer) iterator.next();
                // The empty prefix only affects the keys, and only the values are used here.
                java.util.Iterator iterator2 = this.findComponentsInComposer(composer, "", 
                                                     java.lang.Class.FromType(
                                                     typeof(
                                                     lornevia.imaging.viewer.
                                                     Viewer))).
                                values().
                                iterator();
                if (iterator2.hasNext())
                    return (lornevia.imaging.viewer.Viewer) iterator2.next();
            }
            return (lornevia.imaging.viewer.Viewer) null;
        }

        /// <summary>
        /// Checks the same three sources as getFirstViewer, comparing by reference. The search
        /// reads currentComposite; the one caller passes that same value.
        /// </summary>
        private Boolean isViewerInComposite(lornevia.imaging.viewer.
                                                Viewer viewer, 
                                            String compositeName)
        {
            java.util.List components = this.findComponentsInComposite(
                this.currentComposite, 
                                              java.lang.Class.FromType(
                                                  typeof(
                                                  lornevia.imaging.viewer.
                                                  Viewer)));
            for (java.util.Iterator iterator1 = components.iterator(); iterator1.hasNext();)
            {
                lornevia.imaging.viewer.Viewer candidate = 
                    (lornevia.imaging.viewer.Viewer)
                        iterator1.next();
                if ((object) viewer == (object) candidate)
                {
                    return true;
                }
            }
            java.util.List multiViewers = this.findComponentsInComposite(this.currentComposite, 
                                                                          java.lang.Class.FromType(
                                                                       typeof
                                                                       (
                                                                       lornevia.application.imaging.viewer.
                                                                       MultiViewer)));
            java.util.Iterator iterator = multiViewers.iterator();
            while (iterator.hasNext())
            {
                lornevia.application.imaging.viewer.MultiViewer multiViewer = (lornevia.application.imaging.viewer.MultiViewer) iterator.next();
                java.util.List pins =
                           multiViewer.port("#ViewerList").
                           pins();
                java.util.Iterator iterator2 = pins.iterator();
                while (iterator2.hasNext())
                {
                    Pin pin = (Pin) iterator2.next();
                    
                    lornevia.imaging.viewer.Viewer value = 
                        (lornevia.imaging.viewer.Viewer) pin.wire();
                    if ((object) viewer == (object) value)
                        return true;
                }
            }
            java.util.List composerComponents = this.findComponentsInComposite(this.currentComposite, 
                                                                                java.lang.Class.FromType(
                                                                                typeof(
                                                                                lornevia.imaging.protocol.
                                                                                Composer)));

            java.util.Iterator iterator3 = composerComponents.iterator();
            while (iterator3.hasNext())
            {
                Composer composer = (Composer) iterator3.next();
                java.util.Collection composerViewerComponents = this.findComponentsInComposer(
                                                                                               composer, "", 
                                                                                               java.lang.Class.FromType(
                                                                                               typeof(
                                                                                               lornevia.imaging.viewer.
                                                                                               Viewer))).
                                               values();
                java.util.Iterator iterator4 = composerViewerComponents.iterator();
                while (iterator4.hasNext())
                {
                    lornevia.imaging.viewer.Viewer value 
                        = 
                        (lornevia.imaging.viewer.Viewer) 
                            iterator4.next();
                    if ((object) viewer == (object) value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the first description entry that is a composite with the given name and takes its
        /// layout string. It then returns every cached component whose name appears in that layout
        /// in double quotes and that matches classType, with null meaning any type. Layout
        /// "\"Left\"" matches component Left but not Left2. Returns an empty list for a null name,
        /// a model without a description, or no match.
        /// </summary>
        private java.util.List findComponentsInComposite(String compositeName, 
                                               java.lang.Class classType)
        {
            java.util.List found = new java.util.ArrayList();
            if (compositeName != null)
            {
                DataSet model = this.engine.getModel();
                if (model != null
                    && model.contains(
                           PresentationEngine.Model.description))
                {
                    SequenceAttribute description = (SequenceAttribute)
                                              model.get(
                                                  PresentationEngine.Model.description);
                    java.util.Iterator iterator = description.iterator();
                    while (iterator.hasNext())
                    {
                        // The cast assumes every description item is a DataSet.
                        DataSet composite = (DataSet)
                                        iterator.next();
                        if (composite.name()
                                .Equals(
                                    PresentationEngine.Model.Composite.Name)
                            &&
                            composite.getStringAt(
                                         PresentationEngine.Model.Composite.name, 
                                     0, "").Equals(
                                                            compositeName))
                        {
                            String layout = composite.getStringAt(
                                                PresentationEngine.Model.Composite.layout, 
                                                0, 
                                         "");
                            java.util.Iterator entries = this.components.entrySet().iterator();
                            while (entries.hasNext())
                            {
                                java.util.Map.Entry entry = 
                                    (java.util.Map.Entry)
                                        entries.next();
                                String key = (String) entry.getKey();
                                object value = entry.getValue();
                                if (classType == null
                                    || classType.isInstance(value))
                                {
                                    if (layout.IndexOf("\"" + key + "\"", 
                                                       StringComparison.Ordinal) >= 0)
                                        found.add(value);
                                }
                            }
                            // Only the first composite with a matching name is used.
                            break;
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Walks every protocol:Composite anywhere in the composer's model, splits its layout into
        /// cell names, and keys each matching component as composerName + "." + cell. classType
        /// must not be null here, since isInstance is called on it. Matches from later composites
        /// overwrite earlier ones with the same key.
        /// </summary>
        private java.util.HashMap findComponentsInComposer(Composer composer, 
                                                           String composerName,
                                                           java.lang.Class classType)
        {
            DataEntity[] composites = composer.getModel().select(
                        ".//protocol:Composite");
            if (composites.Length == 0)
                return new java.util.HashMap(0);
            else
            {
                java.util.HashMap found = new java.util.HashMap();
                for (System.Int32 compositeIndex = 0; compositeIndex < composites.Length; compositeIndex++)
                {
                    String[] cellNames = lornevia.imaging.LayoutEngine.Outline.
                                     getCellNames(
                                     (String) ((DataSet) composites[compositeIndex]).getAt(
                                             PresentationEngine.Model.Composite.layout, 
                                     0, (object) null));
                    for (System.Int32 cellIndex = 0; cellIndex < cellNames.Length; cellIndex++)
                    {
                        object component = composer.component(cellNames[cellIndex]);
                        // The type test comes first, so a cell that matches classType is not
                        // searched even if it is also a Composer.
                        if (classType.isInstance(component))
                        {
                            found.put(composerName + "." + cellNames[cellIndex], component);
                        }
                        else if (component is Composer)
                        {
                            // The nested call uses the cell name as its prefix, and this level
                            // prepends its own name, which produces paths such as "C.D.W".
                            java.util.HashMap compositeComponents = 
                                this.findComponentsInComposer((Composer) component, 
                                                              cellNames[cellIndex], classType);
                            java.util.Iterator entries = compositeComponents.entrySet().iterator();
                            while (entries.hasNext())
                            {
                                java.util.Map.Entry entry = 
                                    (java.util.Map.Entry)
                                        entries.next();
                                found.put(composerName + "." + (String) entry.getKey(), 
                                                          entry.getValue());
                            }
                        }
                    }
                }
                return found;
            }
        }

        /// <summary>
        /// Unlike findComponentsInComposer, this lists components declared as protocol:Component
        /// entries rather than layout cells, and keeps every type. Entries with an empty name or no
        /// control are skipped. A nested Composer contributes only its children, so for C holding
        /// composer D with child X the result has "C.D.X" but no "C.D".
        /// </summary>
        private java.util.HashMap getComponentsInComposer(Composer composer, 
                                                          String composerName)
        {
            java.util.HashMap found = new java.util.HashMap();
            DataEntity[] componentEntities = composer.getModel().
                select(
                    ".//protocol:Component");
            for (System.Int32 i = 0; i < componentEntities.Length; i++)
            {
                String componentName = ((DataSet) componentEntities[i]).getStringAt(
                                   PresentationEngine.Model.Component.name, 
                                 0, "");
                if (componentName.Equals(""))
                    continue;
                object component = composer.component(componentName);
                if (component == null)
                    continue;
                if (component is Composer)
                {
                    java.util.HashMap nested = this.getComponentsInComposer(
                                                  (Composer) component, componentName);
                    java.util.Iterator entries = nested.entrySet().iterator();
                    while (entries.hasNext())
                    {
                        java.util.Map.Entry entry = (java.util.Map.Entry) entries.next();
                        found.put(composerName + "." + (String) entry.getKey(), 
                              entry.getValue());
                    }
                }
                else
                {
                    found.put(composerName + "." + componentName, component);
                }
            }
            return found;
        }

        /// <summary>
        /// Deselecting is allowed in any state, but selecting happens only while the page is
        /// active. Views are found among the current composite's components that implement ViewUI.
        /// </summary>
        private void selectCompositeComponents(Boolean selected)
        {
            if (!selected || this.active)
            {
                java.util.Iterator iterator = this.
                                                  findComponentsInComposite(
                                                      this.currentComposite, 
                                                      java.lang.Class.FromType(
                                                          typeof(
                                                          lornevia.application.core.interfaces.
                                                          ViewUI))).iterator();
                while (iterator.hasNext())
                {
                    lornevia.application.core.interfaces.ViewUI view = 
                        (lornevia.application.core.interfaces.ViewUI)
                            iterator.next();
                    view.selected(selected);
                }
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions(
            "1;java/lang/CloneNotSupportedException;")]
        public virtual System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override System.String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
