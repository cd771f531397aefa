/*
 * Declares the contracts of the imaging viewer and contains no logic. A Composer exposes named
 * components. A WindowManager places children and surfaces using java.awt rectangles. Interactors
 * volunteer for events through solicit, and an InteractorArbitrator picks between two candidates,
 * either for handling an event or for choosing the cursor. A RenderSource receives a RenderSink in
 * connect and reports back through the sink's on-callbacks, with sites addressed by integer index.
 */
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer.events;
using lornevia.util;

namespace lornevia.imaging.protocol
{
    public interface Composer : Actor, Portal, Viewable
    {
        /// <summary>
        /// Interface constants are implicitly static, so callers read this as Composer.INPUT
        /// without needing an instance.
        /// </summary>
        public const string INPUT = "#Input";

        /// <summary>
        /// Returns object, so callers must cast the result to the type they expect.
        /// </summary>
        object component(string name);
    }


    public interface WindowManager : Actor
    {
        /// <summary>
        /// Both the composite and its arguments are untyped, so how they are interpreted is left to
        /// each implementation.
        /// </summary>
        void setComposite(object c, object[] args);

        void addChild(string name, object c);

        void removeChild(string name);

        object getParent(string name);

        object setComponent(string name, object[] args);

        void createSurface(DataSet surface);

        void move(object child, java.awt.Rectangle position);

        void removeControl(object child);

        java.awt.Rectangle getPosition(object site);

        java.awt.Rectangle[] getSurfaces();
    }
}

namespace lornevia.imaging.viewer
{
    public interface CursorProvider
    {
        object getCursor(string name);
    }

    public interface Interactor
    {
        // determine whether to volunteer to handle an event
        // (false says 'no, leave me out')
        bool solicit(Event e);

        // try handling an event
        // (that was solicited by a previous call to 'solicit')
        // true indicates the event has been handled
        bool activate(Event e);

        // return name for cursor
        string queryCursor(Event e);
    }

    public interface InteractorArbitrator
    {
        /// <summary>
        /// Given the current candidate and a new one, returns the Interactor to keep.
        /// arbitrateCursor makes the same choice separately for the cursor, so the two results may
        /// differ.
        /// </summary>
        Interactor arbitrate(Event e, Interactor originalCandidate, Interactor newCandidate);

        Interactor arbitrateCursor(Event e, Interactor originalCandidate, Interactor newCandidate);
    }

    public interface InteractorService
    {
        Viewer getViewer();

        Event getEvent();

        DataNode image();

        DataNode presentation();

        DataNode[] images();

        DataNode[] presentations();
    }

    public interface RenderSink
    {

        int getNumSites();

        lornevia.toolkit.Proxy get(int index);

        java.awt.Dimension getSize(int index);

        ContextAspectFactory context();

        java.awt.geom.Point2D getDevicePixelSpacing(int index);

        /// <summary>
        /// Sites are identified by an int index on both sides, and a Proxy cookie travels with each
        /// socket; RenderSource.getCookie returns a cookie by index.
        /// </summary>
        void onSocketAdded(int site, Pin pin, DataPoint point, PresentationStateView psv, lornevia.toolkit.Proxy cookie);

        void onSocketResized(PresentationStateView psv, lornevia.toolkit.Proxy cookie);

        void onCacheReset();

        void onPositionChanged(Pin pin);

        void onCineSwitched(bool cineActive);
    }

    public interface RenderSource
    {
        void connect(RenderSink sink, Port port, DataSet model);

        void disconnect();

        /// <summary>
        /// Passes, for one index, the same site, size and spacing values that a RenderSink exposes
        /// through get, getSize and getDevicePixelSpacing.
        /// </summary>
        void update(int index, lornevia.toolkit.Proxy site, java.awt.Dimension size, java.awt.geom.Point2D devicePixelSpacing);

        void reconfigure();

        void focus(lornevia.toolkit.Proxy site);

        lornevia.toolkit.Proxy getCookie(int index);

        DataPoint getDataPoint(Pin pin, int index);

        int[] getSiteIndices(Pin pin);

        bool isCineActive();

        Pin getPrimaryPin();

        void defineIncrStates(int start);
    }

    public interface WindowPane : Viewer.Cell, AtomicUpdateable
    {
        void beginUpdate();

        void endUpdate();

        void suspend();

        void resume();

        void bind();

        void unbind();

        bool isBound();

        lornevia.toolkit.Proxy peer();

        void setPosition(java.awt.Rectangle bounds);

        java.awt.Rectangle getPosition();

        void show();

        void hide();

        void setIndex(int index);

        void setName(string name);

        void add(object o);

        void remove(object o);

        java.awt.geom.Point2D getDevicePixelSpacing();

        void setHighlightThickness(int thickness);

        Viewer.Cell.Decorator decorator();

        void resetDecorator();
    }
}
