/*
 * Gives a data set an inset: a control placed in one pane of a Windowing, with its position and
 * size read from the data set. The constructor registers a listener on the data set, and each
 * change runs onModelChange. onModelChange takes the control and cell from the data set, asks the
 * host to move the control between panes, and then applies visibility and size. Subclasses supply
 * the control-specific parts: checking a control, showing or hiding it, and resizing it. getBounds
 * turns the stored origin and size into pixels inside a parent rectangle.
 */
using System;
using lornevia.core;
using lornevia.data.model;
using lornevia.data;
using Rectangle = java.awt.Rectangle;

namespace lornevia.imaging.viewer
{
    public abstract class InsetSite : DataSentry
    {
        public Object control;

        /// <summary>
        /// Starts at -1; relocateInset does nothing for a site whose cell is negative, so the first
        /// model change never tries to remove a control from a pane.
        /// </summary>
        private int cell;

        /** in the form of <x,y>, stored as <double>.
          * if double, fractional. if int, absolute.
          */
        public double[] location;
        /// <summary>
        /// Together with location, filled only by onModelChange, with defaults {0,0} and {1,1} when
        /// the data set has no entry; both stay null until the first model change.
        /// </summary>
        public double[] size;
        
        private DataPoint point;
        private String pin;
        
        private Windowing host;

        private readonly ContextAspectFactory context;
        
        private readonly StateChangeListener modelSink;

        private static readonly string _alias = "automatic";

        /// <summary>
        /// The listener added here stays registered until dispose removes it, so every site that is
        /// discarded needs dispose.
        /// </summary>
        public InsetSite(ContextAspectFactory context, DataSet ds, Windowing win) : base(ds)
        {
            this.modelSink = new SusSink(this);
            this.host = win;
            this.control = null;
            this.cell = -1;
            this.point = null;
            this.pin = "";
            
            this.context = context;
            
            addListener(this.modelSink);
        }

        public abstract bool isControlValid(Object obj);

        virtual public void dispose()
        {
            removeListener(this.modelSink);
        }

        virtual public void refresh()
        {
            // Re-reads the current data set with a null event; this is how Windowing.refreshInsets
            // places newly created sites.
            onModelChange(getDataSet(), null);
        }

        /// <summary>
        /// Follows the inset's data set: its control (the aspect the context keeps for it), the
        /// cell it sits in, its origin, size and pin. A control or cell that changed is taken out
        /// of the old pane and put into the new one; the control then gets the visibility and
        /// bounds the data set gives.
        /// </summary>
        virtual public void onModelChange(DataSet ds, StateChangeEvent e)
        {
            // A null data set leaves the control, cell, location and size as they were.
            if (ds == null)
                return;
            Object nextControl = ds.aspects(context).get(Viewer.Model.InsetSite.Context.control);
            int nextCell = ds.getIntAt(Viewer.Model.InsetSite.cell, 0, -1);
            location = ds.contains(Viewer.Model.InsetSite.origin) ? (double[]) ds.get(Viewer.Model.InsetSite.origin).toArray(new double[0]) : new double[] { 0.0, 0.0 };
            size = ds.contains(Viewer.Model.InsetSite.size) ? (double[]) ds.get(Viewer.Model.InsetSite.size).toArray(new double[0]) : new double[] { 1.0, 1.0 };
            pin = ds.getStringAt(Viewer.Model.InsetSite.pin, 0, "");
            // The removal runs before control and cell are replaced, because relocateInset reads
            // site.getControl() and site.getCell(); reversing the order would remove the new
            // control from the new pane instead of the old one.
            if (nextControl != control || nextCell != cell)
            {
                host.relocateInset(this, cell, false);
                if (nextControl != control)
                {
                    control = nextControl;
                    // The hook runs only when the control object itself changes, not when only the
                    // cell changes.
                    prepareNewInset();
                }
                cell = nextCell;
                host.relocateInset(this, cell, true);
            }
            // Visibility and size are applied on every change, not only on relocation; visibility
            // defaults to true when the data set has no entry.
            if (isControlValid(control))
            {
                setControlVisible(control, ds.getBooleanAt(Viewer.Model.InsetSite.visible, 0, true));
                resize(control);
            }
        }

        virtual public Object getControl()
        {
            return control;
        }

        virtual public int getCell()
        {
            return cell;
        }

        abstract public void setControlVisible(Object obj, bool visible);

        virtual public void prepareNewInset() { }

        abstract public void resize(Object o);

        /// <summary>
        /// Origin and size each use their own alias entry, then the shared coordinateAlias, then
        /// "automatic". Width and height are clamped to at least 0, but x and y may be negative.
        /// </summary>
        virtual public Rectangle getBounds(Rectangle parent) {
            String xORIGIN_COORDINATE_ALIAS = getDataSet().getStringAt(
                                                  Viewer.Model.InsetSite.originCoordinateAlias, 0,
                                                  getDataSet().getStringAt(Viewer.Model.InsetSite.coordinateAlias, 0, _alias)); 
            String xSIZE_COORDINATE_ALIAS = getDataSet().getStringAt(
                                                Viewer.Model.InsetSite.sizeCoordinateAlias, 0,
                                                getDataSet().getStringAt(Viewer.Model.InsetSite.coordinateAlias, 0, _alias)); 
            Rectangle result = new Rectangle(
                                    getBoundsCoordinate(location[0], parent.width,
                                        xORIGIN_COORDINATE_ALIAS),
                                    getBoundsCoordinate(location[1], parent.height,
                                        xORIGIN_COORDINATE_ALIAS),
                                    Math.Max(getBoundsCoordinate(size[0], parent.width,
                                        xSIZE_COORDINATE_ALIAS), 0),
                                    Math.Max(getBoundsCoordinate(size[1], parent.height,
                                        xSIZE_COORDINATE_ALIAS), 0));
            
            return result;
        }

        /// <summary>
        /// "fractional" scales by the parent extent, "absolute" truncates the value, and any other
        /// alias decides per value. For example, with a parent 800 wide, 0.5 gives 400, but 1.0 and
        /// -1.0 count as absolute and give 1 and -1. The case-insensitive match also accepts
        /// "Fractional".
        /// </summary>
        private int getBoundsCoordinate(double pos, int parentSize, String coordinateAlias) {
            if(coordinateAlias.Equals("fractional", StringComparison.OrdinalIgnoreCase)) {
                return (int) (pos * parentSize);
            } else if(coordinateAlias.Equals("absolute", StringComparison.OrdinalIgnoreCase)) {
                return (int) pos;
            } else {
                return ((pos >= 1.0 || pos <= -1.0) ? (int) pos :
                        (int) (pos * parentSize));
            }
        }

        /// <summary>
        /// Forwards each data-set change to its owner's onModelChange, using the origin data set of
        /// the DataSentry that fired the change.
        /// </summary>
        public class SusSink : StateChangeListener
        {
            private InsetSite owner;

            public virtual void occurred(Object source, StateChangeEvent e)
            {
                DataSet host = ((DataSentry) source).origin();
                this.owner.onModelChange(host, e);
            }

            public SusSink(InsetSite a)
            {
                this.owner = a;
            }
        }
    }
}
