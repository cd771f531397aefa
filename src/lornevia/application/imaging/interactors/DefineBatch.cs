namespace lornevia.application.imaging.interactors
{
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.util;
using System;
using java.awt;
using java.awt.geom;
using java.util;

public class DefineBatch : KernelInteractor
{

    private const string Mode = "draw point";
    private const string Start = "#start";

    private StateChangeListener modelChanged;
    [JavaFlags(0)]
    public DataSet graphicAnnotation = null;
    private Point2D[] points = new Point2D[0];
    private Point prevPoint;
    private EventMulticaster multicaster = null;

    public DefineBatch()
    {
        modelChanged = new BatchModelListener(this);
    }

    ///
    /// <summary>
    /// Set the model that this interactor needs.  Note that, when the model
    /// is being changed, we need to remove the listener that we previously
    /// added, and then add one to the new model.
    /// </summary>
    /// <param name="inputModel"> of the model
    /// @exception Exception
    /// </param>
    public override void setModel(DataSet inputModel)
    {
        // The listener must come off the old model before the base class swaps it, since
        // afterwards getModel returns the new model and the old toggle data set could no longer be
        // reached.
        removeEnableListener();
        base.setModel(inputModel);
        addEnableListener();
    }

    ///
    /// <summary>
    /// Adds a listener to the portion of the model for the segmentation
    /// mode to enforce the required selection of that mode.
    /// </summary>
    private void addEnableListener()
    {
        DataSet model = getModel();
        if (model != null)
        {
            DataSet toggleDataSet = getModel().getDataSetAt(1074221985, 0, null);
            if (toggleDataSet != null)
            {
                toggleDataSet.addListener(modelChanged);
            }
        }
    }

    ///
    /// <summary>
    /// Removes the listener previously added.
    /// </summary>
    private void removeEnableListener()
    {
        DataSet model = getModel();
        if (model != null)
        {
            DataSet toggleDataSet = getModel().getDataSetAt(1074221985, 0, null);
            if (toggleDataSet != null)
            {
                toggleDataSet.removeListener(modelChanged);
            }
        }
    }

    /// <summary>
    /// This method checks if the candidates array contains the draw point mode 
    /// which can be interacted with.
    /// </summary>
    /// <param name="candidates"> the modes to be checked
    /// @return the candidates string modified or not </param>
    [JavaFlags(4)]
    public override string solicit(string[] candidates)
    {
        string result = null;
        // Once two points exist the interactor declines every mode, so further clicks are ignored
        // until the toggle resets the points.
        if (points.Length == 2 || candidates.Length == 0)
        {
            return null;
        }
        else
        {
            for (int i = 0; i < candidates.Length; i++)
            {
                if (candidates[i].Equals(Mode, StringComparison.OrdinalIgnoreCase))
                {
                    result = candidates[i];
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// This method will solve the action, which is to be performed with
    /// the selected string in the candidates array.
    /// </summary>
    /// <param name="mode"> the mode that will be checked to perform the adequate action
    /// @return true of false </param>
    [JavaFlags(4)]
    public override bool action(string mode, string phase)
    {
        if (!(mode.Equals(Mode, StringComparison.OrdinalIgnoreCase) && phase.Equals(Start, StringComparison.OrdinalIgnoreCase)))
        {
            return false;
        }
        // Only mouse events carry a cell and a position, so any other event is refused.
        if (getEvent() == null || !(getEvent() is MouseEvent))
        {
            return false;
        }
        drawMarker((MouseEvent) getEvent());
        if (points.Length == 2)
        {
            // Listeners are told before the annotation is dropped, because getImage reads the port
            // and frame from graphicAnnotation and returns null once it is cleared.
            raiseEvent();
            deleteGraphicAnnotation();
        }
        return true;
    }

    ///
    /// <summary>
    /// Draw a mark at the current mouse location.  The mark is placed in an inset
    /// anchored to the most recently clicked image.
    /// </summary>
    /// <param name="event"> the current mouse event </param>
    private void drawMarker(MouseEvent @event)
    {
        Viewer.Cell cell = @event.cell();
        DataPoint origin = cell.getDataPoint();
        // A click outside any image gives no data point and leaves the markers unchanged.
        if (origin == null)
        {
            return;
        }
        int frame = origin.get(0);
        // Markers from two different frames never share an annotation: clicking another frame
        // drops the old annotation, so the points restart from that new click.
        if (graphicAnnotation != null && graphicAnnotation.getIntAt(1074221067, 0, -1) != frame)
        {
            deleteGraphicAnnotation();
        }

        if (graphicAnnotation == null)
        {
            graphicAnnotation = ContextBroker.infospace().createDataSet(Dicom.InsetAnnotation);
            DataSet portHolder = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
            graphicAnnotation.add(7340033, portHolder);
            // The annotation records the data port pin name and frame so that getImage can later
            // find the image that was clicked.
            string port = getViewer().port("#DataPort").pin(0).name();
            graphicAnnotation.setAt(1074221066, 0, port);
            graphicAnnotation.setAt(1074221067, 0, frame);
            getViewer().bind(graphicAnnotation, true);
        }

        DataSet graphicItem = ContextBroker.infospace().createDataSet(Dicom.Graphic);
        Point mouseLocation = new Point(@event.getCellX(), @event.getCellY());
        // Points are kept in image coordinates, so they stay valid when the cell is zoomed or
        // panned.
        Point2D imageLocation = cell.cellToImage(mouseLocation);
        graphicItem.set(7340066, new float[] {(float) imageLocation.getX(), (float) imageLocation.getY()});
        graphicItem.setAt(536940624, 0, "xmark.png");
        graphicItem.setAt(536940628, 0, 0.0);
        graphicItem.setAt(7340068, 0, "N");
        graphicItem.setAt(536940629, 0, ImagingUtility.dicomRGB(0, 255, 255));

        DataSet graphicSequences = graphicAnnotation.getDataSetAt(7340033, 0, null);
        DataAttribute glsAttribute = graphicSequences.get(7340041);
        DataSet[] graphicLayers = new DataSet[0];
        if (glsAttribute != null)
        {
            graphicLayers = (DataSet[]) glsAttribute.toArray();
        }
        DataSet[] updates = new DataSet[graphicLayers.Length + 1];
        // The point array is rebuilt from every marker now in the layer, so its length equals the
        // number of markers; solicit and action test this length to detect the second click.
        points = new Point2D[graphicLayers.Length + 1];
        for (int i = 0; i < graphicLayers.Length; i++)
        {
            updates[i] = graphicLayers[i];
        }
        updates[graphicLayers.Length] = graphicItem;
        for (int i = 0; i < updates.Length; i++)
        {
            // Each marker must hold exactly an x and a y; anything else aborts the click with an
            // exception before the layer is updated.
            float[] locations = (float[]) updates[i].get(7340066).toArray();
            if (locations.Length != 2)
            {
                throw new java.lang.RuntimeException("Badly defined marker.");
            }
            points[i] = new Point2D.Float(locations[0], locations[1]);
        }
        graphicSequences.set(7340041, updates);
        prevPoint = mouseLocation;
    }

    ///
    /// <summary>
    /// Remove the graphic annotation created by this interactor, if one exists.
    /// </summary>
    private void deleteGraphicAnnotation()
    {
        if (graphicAnnotation == null)
        {
            return;
        }
        // Unbinding removes the markers from the viewer; the stored points stay as they are.
        getViewer().bind(graphicAnnotation, false);
        graphicAnnotation = null;
    }

    ///
    /// <summary>
    /// Inform listeners the batch has been defined.
    /// </summary>
    private void raiseEvent()
    {
        // With no listeners registered the defined line is not reported anywhere.
        if (multicaster == null)
        {
            return;
        }
        foreach (Listener l in multicaster.invocations())
        {
            l.batchDefined(getImage(), points[0], points[1]);
        }
    }

    ///
    /// <summary>
    /// Get the image data in which the line is drawn.
    /// </summary>
    /// <returns> the data </returns>
    private DataNode getImage()
    {
        DataNode image = null;
        if (graphicAnnotation != null)
        {
            string port = graphicAnnotation.getStringAt(1074221066, 0, "");
            DataView view = (DataView)getViewer().port("#DataPort").pin(port).wire();
            int frame = graphicAnnotation.getIntAt(1074221067, 0, -1);
            image = view.image(new DataPoint(frame));
        }
        return image;
    }

    ///
    /// <summary>
    /// Adds a listener for changes to the points selected by this tool.
    /// </summary>
    /// <param name="listener"> the object to be informed of the change </param>
    public virtual void addListener(Listener listener)
    {
        if (listener == null)
        {
            return;
        }
        if (multicaster == null)
        {
            multicaster = new EventMulticaster();
        }
        multicaster.add(listener);
    }

    ///
    /// <summary>
    /// Removes a listener for changes to the points selected by this tool.
    /// </summary>
    /// <param name="listener"> the object to be removed </param>
    public virtual void removeListener(Listener listener)
    {
        if (listener == null || multicaster == null)
        {
            return;
        }
        multicaster.remove(listener);
        if (multicaster.isEmpty())
        {
            // The multicaster is dropped when empty, so raiseEvent can skip all work on the null
            // check alone.
            multicaster = null;
        }
    }
    /*******************************************************************/
    /***************************Inner Classes***************************/
    /*******************************************************************/
    [InnerAttribute]
    private class BatchModelListener : StateChangeListener
    {
        public BatchModelListener(DefineBatch enclosingInstance)
        {
            outer = enclosingInstance;
            if (enclosingInstance == null)
            {
                // The field is assigned before this check, but the throw still stops a listener
                // being built without an owner.
                throw new System.NullReferenceException();
            }
        }

        public virtual void occurred(object source, StateChangeEvent @event)
        {
            for (int i = 0; i < @event.size(); i++)
            {
                if (@event.get(i) is AttributeStateChange)
                {
                    int tag = ((AttributeStateChange)@event.get(i)).tag();
                    if (tag == 1074221993)
                    {
                        // Any value other than "N" counts as switching the mode on, which clears
                        // the stored points so a new pair can be picked; "N" only removes the
                        // markers and keeps the points.
                        if (!((DataSet) source).getStringAt(tag, 0, "").Equals("N", StringComparison.OrdinalIgnoreCase))
                        {
                            // The annotation is left bound here; the next click on the same frame
                            // adds to its existing layer, so the point count starts from that
                            // layer's markers rather than from zero.
                            outer.points = new Point2D[0];
                            outer.prevPoint = null;
                        }
                        else
                        {
                            outer.deleteGraphicAnnotation();
                        }
                    }
                }
            }
        }
        private DefineBatch outer;
    }

    ///
    /// <summary>
    /// Captures events emitted when new batch regions are defined.
    /// </summary>
    [JavaInterfaces("1;java/util/EventListener;")]
    [JavaInterface]
    public interface Listener : EventListener
    {
        ///
        /// <summary>
        /// React to the user defining a new batch region.
        /// </summary>
        /// <param name="image"> the image containing the region of interest </param>
        /// <param name="start"> the beginning of the selection line </param>
        /// <param name="end"> the end of the selection line </param>
        void batchDefined(DataNode image, Point2D start, Point2D end);
    }

}

}
