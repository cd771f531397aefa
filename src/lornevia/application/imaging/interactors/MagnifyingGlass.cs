/*
 * Magnifies part of a source viewer cell by mirroring each of its data pins into a separate glass
 * viewer and rewriting the displayed area of the copied presentation states. initNewSourceViewer
 * first wires one MagnifyingGlassDataView per source pin into the glass viewer's "#DataPort".
 * setSourceCell then selects a cell and calls cachePS, which copies each pin's presentation with
 * its annotations filtered and records its displayed area in glassPresentations; it then centres
 * and shrinks those cached areas around the pointer. pan re-centres the glass presentations on a
 * new screen point, and magnify applies a zoom factor. Glass pins, source pins and
 * glassPresentations are matched by index, so all three must keep the same order.
 */
using System;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;
using java.awt;
using java.awt.geom;
using java.lang;
using java.util;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.viewer;
using List = java.util.List;
using Math = java.lang.Math;

namespace lornevia.application.imaging.interactors
{
    /// <summary>
    /// Subclasses supply the glass window itself through the abstract methods (size, position,
    /// visibility, hit testing), while this class keeps the glass presentations in step with the
    /// source cell.
    /// </summary>
    public abstract class MagnifyingGlass
    {
        /// <summary>
        /// Presentation size modes, compared case-insensitively in magnify; SCALE_TO_FIT is also
        /// the default when a donor's displayed area selection carries no PresentationSizeMode.
        /// </summary>
        private const String MAGNIFY = "MAGNIFY";
        private const String SCALE_TO_FIT = "SCALE TO FIT";
        /// <summary>
        /// Raw attribute tags used with DataSet get, set and includes; this group is read and
        /// written by cachePS, pan and magnify.
        /// </summary>
        private const int DISPLAYED_AREA_SELECTION_SEQUENCE = 7340122;
        private const int ADDITIONAL_PRESENTATIONS = 536940650;
        private const int REQ_DISPLAY_INFO = 537350292;
        private const int PIXEL_MAGNIFICATION_RATIO = 7340291;
        private const int UNFORMATTED_TEXT_VALUE = 7340038;
        /// <summary>
        /// Unit attribute tags checked by MagnifyingGlassDataView.filterAnnotation when deciding
        /// which annotation items to drop.
        /// </summary>
        private const int BOUNDING_BOX_ANNOTATION_UNITS = 7340035;
        private const int ANCHOR_POINT_ANNOTATION_UNITS = 7340036;
        private const int GRAPHIC_ANNOTATION_UNITS = 7340037;
        /// <summary>
        /// Bound by name through ContextBroker in the constructor.
        /// </summary>
        private readonly ContextAspectFactory context;
        private readonly Viewer glassViewer;
        /// <summary>
        /// Cell currently being magnified; null until setSourceCell runs, and set back to null by
        /// initNewSourceViewer. It is kept selected while it is the source.
        /// </summary>
        private Viewer.Cell sourceCell;
        private bool glassVisible = true;
        /// <summary>
        /// One PresentationInfo per source pin, in pin order, rebuilt by cachePS; pan, magnify and
        /// setSourceCell look entries up by the glass pin index.
        /// </summary>
        private List glassPresentations = new ArrayList(2);
        /// <summary>
        /// Glass edge length as a percentage of the smaller source cell dimension; setSourceCell
        /// also zooms by 100 / sizeRatio.
        /// </summary>
        private double sizeRatio = 40;
        private Object renderSource = null;
        /// <summary>
        /// Template text data set; when set, cachePS attaches a copy of it to one glass
        /// presentation and magnify writes the zoom label into that copy.
        /// </summary>
        private DataSet zoomText = null;

        /// <summary>
        /// Called with the pointer position at the end of pan and setSourceCell, and alone from pan
        /// when there is no glass viewer or source cell.
        /// </summary>
        public abstract void adjustGlass(Point screenPt);

        /// <summary>
        /// Receives the square size computed in setSourceCell.
        /// </summary>
        public abstract void setGlassSize(Dimension dimension);

        public abstract bool sourceViewerIsHit(int x, int y);

        public abstract bool isCandidateSourceViewer(Viewer viewer);

        public abstract bool setSourceViewer(Viewer sourceViewer);

        /// <summary>
        /// Called by setGlassVisible before glassVisible is updated.
        /// </summary>
        public abstract void showGlass(bool visible);

        /// <summary>
        /// Uses the "#ImagingContext" context name.
        /// </summary>
        public MagnifyingGlass(Viewer glassViewer)
            : this("#ImagingContext", glassViewer)
        {
        }

        public MagnifyingGlass(String context, Viewer glassViewer)
        {
            this.context = (ContextAspectFactory)ContextBroker.bindToObject(context);
            this.glassViewer = glassViewer;
        }

        /// <summary>
        /// Cache the details of the CURRENT presentation states of all pins in the source , ie not related to IC
        /// viewer, but related to what we are magnfying.  Such as Zoom state and annotation
        /// </summary>
        private void cachePS()
        {
            MagnifyingGlassDataView wire;
            DataSet presentation;
            DataSet donorPS;
            DataView donorDataView;
            DataSet donorImage, donorPresentation;
            Pin pin;
            PresentationInfo presinfo;
            bool zoomText_loaded = false;

            // Cleared first so that entry indexes restart at zero and line up with the pin indexes
            // below.
            glassPresentations.clear();

            Viewer sourceViewer = sourceCell.getViewer();
            List sourcePins = sourceViewer.port("#DataPort").pins();
            List glassPins = glassViewer.port("#DataPort").pins();

            // Assumes the glass port has at least as many pins as the source port, in the same
            // order, as initNewSourceViewer sets up.
            for (int i = 0; i < sourcePins.size(); i++)
            {
                pin = (Pin)sourcePins.get(i);
                donorDataView = (DataView)pin.wire();
                wire = (MagnifyingGlassDataView)((Pin)glassPins.get(i)).wire();

                DataPoint donorImagePoint = sourceCell.getDataPoint(pin);
                // Every glass view holds a single image at point 0, so the same point is used for
                // storing here and for reading in pan and magnify.
                DataPoint glassImagePoint = new DataPoint(0);
                // Copies the donor image and a filtered copy of its presentation into the glass
                // view; the returned status is not checked.
                wire.setPoint(glassImagePoint, donorImagePoint);
                // Starts as an empty entry, so a pin with no data point or no presentation keeps
                // an entry that pan, magnify and setSourceCell skip.
                presinfo = new PresentationInfo(this);
                if (donorImagePoint != null)
                {
                    donorImage = DataModelUtil.getImageFromImage(donorDataView.image(donorImagePoint));
                    donorPresentation = donorDataView.presentation(donorImagePoint);
                    if (donorPresentation != null)
                    {
                        // OK we have the image and presentation
                        presentation = wire.presentation(glassImagePoint);

                        // Default to 0 when the extra display info is absent. Value 0 of
                        // REQ_DISPLAY_INFO becomes PresentationInfo.ra and values 1 and 2 become
                        // rc; magnify writes the same three values back.
                        double orig_angle_f = 0;
                        double orig_centre_x = 0;
                        double orig_centre_y = 0;
                        if (donorPresentation.includes(ADDITIONAL_PRESENTATIONS))
                        {
                            DataSet dds = donorPresentation.getDataSetAt(ADDITIONAL_PRESENTATIONS, 0);
                            if (dds.includes(REQ_DISPLAY_INFO))
                            {
                                orig_angle_f = dds.getDoubleAt(REQ_DISPLAY_INFO, 0, orig_angle_f);
                                orig_centre_x = dds.getDoubleAt(REQ_DISPLAY_INFO, 1, orig_centre_x);
                                orig_centre_y = dds.getDoubleAt(REQ_DISPLAY_INFO, 2, orig_centre_y);
                            }

                        }

                        // Without a displayed area selection, the area is taken as the whole
                        // image: tl (1,1) and br (columns, rows), each falling back to 256. A 512
                        // x 512 image gives tl (1,1), br (512,512).
                        if (!donorPresentation.contains(DISPLAYED_AREA_SELECTION_SEQUENCE))
                        {
                            // Initial state not available - make it up!
                            int width = donorImage.getIntAt(Dicom.Columns, 0, 256);
                            int height = donorImage.getIntAt(Dicom.Rows, 0, 256);
                            presinfo = new PresentationInfo(this, 1,
                                                             1,
                                                            width,
                                                            height,
                                                            orig_angle_f,
                                                            orig_centre_x,
                                                            orig_centre_y);
                            // The built selection goes only into the glass copy, and only if the
                            // copy has none; the donor presentation is left unchanged.
                            DataSet donorDAS = ContextBroker.infospace().createDataSet(Dicom.DisplayedAreaSelection);
                            donorDAS.set(Dicom.PresentationSizeMode, presinfo.sizeMode);
                            donorDAS.set(Dicom.DisplayedAreaTLHCPosition, presinfo.tl);
                            donorDAS.set(Dicom.DisplayedAreaBRHCPosition, presinfo.br);

                            // Also write it into the target
                            if (!presentation.contains(DISPLAYED_AREA_SELECTION_SEQUENCE))
                                presentation.set(DISPLAYED_AREA_SELECTION_SEQUENCE, donorDAS);
                        }
                        else
                        {
                            // There is an initial state - grab it.
                            // Several of these, but we use only one...
                            donorPS = ((SequenceAttribute)donorPresentation.get(DISPLAYED_AREA_SELECTION_SEQUENCE)).get(0);
                            // Only the first item of the selection sequence is used.
                            int[] tl = (int[])(donorPS.get(Dicom.DisplayedAreaTLHCPosition)).toArray();                 // Array DataAttribute to an int[]
                            int[] br = (int[])(donorPS.get(Dicom.DisplayedAreaBRHCPosition)).toArray();
                            // This constructor marks the entry non-empty and puts
                            // activeImageCentrePt at the midpoint of tl and br.
                            presinfo = new PresentationInfo(this, tl, br,
                                orig_angle_f, new double[]{orig_centre_x,orig_centre_y});
                            presinfo.sizeMode = (String)donorPS.getAt(Dicom.PresentationSizeMode, 0, SCALE_TO_FIT);
                        }

                        // The flag limits the zoom text to the first pin that gets this far while
                        // zoomText is set.
                        if (!zoomText_loaded && this.zoomText != null)
                        {
                            presinfo.text = createText(presentation);
                            zoomText_loaded = true;
                        }
                    }
                }
                // Added for every source pin, empty or not, so that indexes stay aligned with the
                // pins.
                glassPresentations.add(presinfo);
            }

        }


        virtual public Viewer getGlassViewer()
        {
            return glassViewer;
        }

        virtual public bool getGlassVisible()
        {
            return glassVisible;
        }

        virtual public Viewer.Cell getSourceCell()
        {
            return sourceCell;
        }


        virtual public Viewer getSourceViewer()
        {
            // Null when no source cell has been set.
            return (sourceCell == null) ? null : sourceCell.getViewer();
        }

        /// <summary>
        /// Each call starts from the cached area in glassPresentations, never from the current
        /// glass state, so the factor is absolute: calling magnify(2) twice gives the same area as
        /// calling it once.
        /// </summary>
        virtual public void magnify(double factor)
        {
            DataSet presentation, das;
            PresentationInfo PI;
            Pin target;
            DataPoint dataPoint = new DataPoint(0);

            // These are the glass viewer's pins; entry index follows pin order.
            List sourcePins = glassViewer.port("#DataPort").pins();

            int index = 0;
            Iterator i1 = sourcePins.iterator();
            while (i1.hasNext())
            {
                target = (Pin)i1.next();
                DataSet presObject = ((DataViewlet)target.wire()).presentation(dataPoint);
                PI = (PresentationInfo)glassPresentations.get(index);
                index++;
                // Pins without a glass presentation, or with an empty cached entry, are skipped
                // but still advance the index.
                if (presObject != null && !PI.empty)
                {
                    // Local copies keep the cached entry unchanged; move centres them on the last
                    // pointer position stored by pan or setSourceCell.
                    int[] localTL = { PI.tl[0], PI.tl[1] };
                    int[] localBR = { PI.br[0], PI.br[1] };
                    double[] localRC = { PI.rc[0], PI.rc[1] };

                    // main bit does the zoom...
                    move(localTL, localBR, localRC, PI.activeImageCentrePt);

                    // The edits between beginUpdate and endUpdate are applied to the presentation
                    // as one update.
                    presObject.beginUpdate();
                    // The glass copy holds a displayed area selection, either copied from the
                    // donor in setPoint or written by cachePS.
                    das = ((SequenceAttribute)presObject.get(DISPLAYED_AREA_SELECTION_SEQUENCE)).get(0);
                    // In MAGNIFY mode only the ratio changes and the moved corners are not written
                    // back, though the moved rc still is below.
                    if (StringImpl.equalsIgnoreCase(PI.sizeMode, MAGNIFY))
                    {
                        das.setAt(PIXEL_MAGNIFICATION_RATIO, 0, factor);
                    }
                    else if (StringImpl.equalsIgnoreCase(PI.sizeMode, SCALE_TO_FIT))
                    {
                        // In SCALE_TO_FIT mode the area shrinks about its centre by the factor;
                        // see zoom for the arithmetic.
                        zoom(localTL, localBR, factor);
                        das.set(Dicom.DisplayedAreaTLHCPosition, localTL);
                        das.set(Dicom.DisplayedAreaBRHCPosition, localBR);
                    }
                    // Writes the cached angle and the moved centre back in the same three-value
                    // order that cachePS reads.
                    if (presObject.includes(ADDITIONAL_PRESENTATIONS))
                    {
                        presentation = presObject.getDataSetAt(ADDITIONAL_PRESENTATIONS, 0);
                        presentation.set(REQ_DISPLAY_INFO, new
                            double[] { PI.ra, localRC[0], localRC[1] });
                    }
                    presObject.endUpdate();

                    if (PI.text != null)
                    {
                        // The factor goes through Utilities.doubleToInt, so 2.0 yields the label
                        // "2x".
                        String theText = new StringBuffer().append(Utilities.doubleToInt(factor)).append("x").ToString();
                        PI.text.setAt(UNFORMATTED_TEXT_VALUE, 0, theText);
                    }
                }
            }


        }

        /// <param name="tl">old, updated in place</param>
        /// <param name="br">old, updated in place</param>
        private void move(int[] tl, int[] br, double[] rc, Point2D newCentrePt)
        {

            // Shifts the rectangle so that its centre lands on newCentrePt. Example: tl (100,100),
            // br (300,200), target (250,180) gives old centre (200,150), offset (50,30), so tl
            // becomes (150,130) and br (350,230).
            int[] delta = { br[0] - tl[0], br[1] - tl[1] };

            // The sign and abs make the centre tl + delta/2 for reversed corners too; with a zero
            // delta the direction has no effect.
            int xdir = (delta[0] <= 0) ? -1 : 1; // but zero - who cares which dir! small risk of NaN otherwise
            int ydir = (delta[1] <= 0) ? -1 : 1;

            double[] oldCentrePt = {tl[0] + xdir * Math.abs(delta[0]) / 2.0,
                                    tl[1] +  ydir * Math.abs(delta[1]) / 2.0 };

            // The offset is rounded to whole pixels so the int corners and rc all move by the same
            // amount.
            double[] xy = {Math.round(newCentrePt.getX() - oldCentrePt[0]),
                            Math.round(newCentrePt.getY() - oldCentrePt[1])};



            tl[0] = (tl[0] + (int)xy[0]);
            tl[1] = (tl[1] + (int)xy[1]);

            br[0] = (br[0] + (int)xy[0]);
            br[1] = (br[1] + (int)xy[1]);

            // rc may be null when pan finds no extra display info; only the corners move then.
            if (rc != null)
            {
                rc[0] = (rc[0] + (int)xy[0]);
                rc[1] = (rc[1] + (int)xy[1]);
            }
        }


        virtual public void pan(Point screenPt)
        {
            // With nothing to magnify, only the glass window is repositioned.
            if (glassViewer == null || sourceCell == null)
            {
                adjustGlass(screenPt);
                return;
            }


            DataSet presentationState;
            MagnifyingGlassDataView wire;
            Pin donorPin;
            DataSet pres2;
            int index = 0;
            PresentationInfo presinfo;

            DataPoint dataPoint = new DataPoint(0);

            Viewer sourceViewer = sourceCell.getViewer();
            Point cellPt = sourceCell.screenToCell(screenPt);
            List glassPins = glassViewer.port("#DataPort").pins();

            // The source pin at the same index supplies the mapping from cell point to image
            // point.
            for (int i = 0; i < glassPins.size(); i++)
            {
                wire = (MagnifyingGlassDataView)((Pin)glassPins.get(i)).wire();
                presentationState = wire.presentation(dataPoint);

                presinfo = (PresentationInfo)glassPresentations.get(index);
                index++;
                if (presentationState != null && !presinfo.empty)
                {
                    donorPin = sourceViewer.port("#DataPort").pin(i);
                    // Stored so that a later magnify centres on this point.
                    presinfo.activeImageCentrePt = sourceCell.cellToImage(cellPt, donorPin);

                    // Unlike magnify, pan moves the current glass area, so the zoom level is kept
                    // and only the centre changes.
                    DataSet das = ((SequenceAttribute)presentationState.get(DISPLAYED_AREA_SELECTION_SEQUENCE)).get(0);
                    int[] das_tl = (int[])(das.get(Dicom.DisplayedAreaTLHCPosition)).toArray();
                    int[] das_br = (int[])(das.get(Dicom.DisplayedAreaBRHCPosition)).toArray();

                    // Stays null when there is no extra display info, in which case pres2 is not
                    // written.
                    double[] axis = null;
                    if (presentationState.includes(ADDITIONAL_PRESENTATIONS))
                    {
                        pres2 = presentationState.getDataSetAt(ADDITIONAL_PRESENTATIONS, 0);
                        if (pres2.includes(REQ_DISPLAY_INFO))
                        {
                            axis = new double[]{pres2.getDoubleAt(REQ_DISPLAY_INFO, 1, 0),
                                             pres2.getDoubleAt(REQ_DISPLAY_INFO, 2, 0)
                            };
                        }
                    }
                    else
                        pres2 = null;


                    move(das_tl, das_br, axis, presinfo.activeImageCentrePt);

                    presentationState.beginUpdate();
                    das.set(Dicom.DisplayedAreaTLHCPosition, das_tl);
                    das.set(Dicom.DisplayedAreaBRHCPosition, das_br);
                    if (pres2 != null && axis != null)
                    {
                        pres2.setAt(REQ_DISPLAY_INFO,
                            1,
                             axis[0]);
                        pres2.setAt(REQ_DISPLAY_INFO,
                                2,
                                 axis[1]);
                    }
                    presentationState.endUpdate();
                }
            }
            // The glass window follows the pointer after the content has moved.
            adjustGlass(screenPt);

        }


        virtual public void setCursor(Object cursor)
        {
            // Only cell 0 of the glass viewer gets the cursor.
            if (glassViewer.cell(0) != null)
                glassViewer.cell(0).setCursor(cursor);
        }

        virtual public void setGlassVisible(bool visible)
        {
            // showGlass runs before the flag changes.
            showGlass(visible);
            glassVisible = visible;

            // selected only when glass is visible
            if (sourceCell != null && visible != false)
            {
                // The source cell is selected and the glass cell focused only when the glass is
                // shown.
                sourceCell.select();
                glassViewer.cell(0).focus();
            }
            else if (sourceCell != null && !visible)
            {
                sourceCell.unselect();
            }
        }


        virtual public void setRelativeSize(double percentage)
        {
            // Zero, negative and NaN values all fail the test and fall back to 50.
            sizeRatio = !(percentage > 0) ? 50.0 : percentage;
        }


        virtual public Dimension setSourceCell(Viewer.Cell sourceCell, Point screenPt)
        {
            Dimension returnDimension = new Dimension(0, 0);
            Viewer sourceViewer = sourceCell.getViewer();
            if (glassViewer == null || sourceViewer == null)
            {
                return returnDimension;
            }

            // The previous source cell is unselected before it is replaced.
            if (this.sourceCell != null)
            {
                this.sourceCell.unselect();
            }
            this.sourceCell = sourceCell;
            sourceCell.select();

            // cachePS must run after this.sourceCell is set, because it reads the source viewer
            // and data points from it.
            cachePS();


            Point cellPt = sourceCell.screenToCell(screenPt);
            Dimension cellSize = sourceCell.getSize();
            // Example: a 400 x 300 cell with sizeRatio 40 gives min 300 * 40 / 100 = 120, so the
            // glass is 120 x 120.
            int scaledSize = Utilities.doubleToInt(Math.min(cellSize.width, cellSize.height) * sizeRatio / 100);
            returnDimension = new Dimension(scaledSize, scaledSize);

            List glassPins = glassViewer.port("#DataPort").pins();
            int index = 0;
            DataPoint dataPoint = new DataPoint(0);
            for (int i = 0; i < glassPins.size(); i++)
            {
                Pin pin2 = (Pin)glassPins.get(i);
                DataSet das = ((MagnifyingGlassDataView)pin2.wire()).presentation(dataPoint);
                PresentationInfo presinfo = (PresentationInfo)glassPresentations.get(index);
                index++;
                // Entries whose glass view has no presentation, or which are empty, are skipped.
                if (das != null && !presinfo.empty)
                {
                    Pin pin = sourceViewer.port("#DataPort").pin(i);
                    // The pointer position is mapped into the image coordinates of the matching
                    // source pin.
                    presinfo.activeImageCentrePt = sourceCell.cellToImage(cellPt, pin);

                    // Centres the cached area on the pointer, then shrinks it by 100 / sizeRatio,
                    // so with sizeRatio 40 a 500-wide area becomes 200 wide. Only the cached entry
                    // changes here; the glass displayed area takes it up when magnify writes it.
                    move(presinfo.tl, presinfo.br, presinfo.rc, presinfo.activeImageCentrePt);
                    zoom(presinfo.tl, presinfo.br, 100.0 / sizeRatio);
                }
            }
            // The glass is sized and placed only after the cache is ready.
            setGlassSize(returnDimension);
            adjustGlass(screenPt);
            return returnDimension;
        }

        /// <summary>
        /// Gives the glass viewer one filtered copy of each of the new source viewer's data pins,
        /// in the same order and under the same names, and drops the old source cell.
        /// </summary>
        /// <returns>Whether there is a source viewer to magnify.</returns>
        virtual public bool initNewSourceViewer(Viewer sourceViewer)
        {
            if (sourceCell != null)
            {
                sourceCell.unselect();
                sourceCell = null;
            }
            // The glass port is cleared before the null check, so a null viewer leaves the glass
            // with no pins.
            glassViewer.port("#DataPort").clear();
            if (sourceViewer == null)
            {
                return false;
            }
            List sourcePins = sourceViewer.port("#DataPort").pins();
            for (int i = 0; i < sourcePins.size(); i++)
            {
                Pin pin = (Pin)sourcePins.get(i);
                glassViewer.port("#DataPort").connect(pin.name(), new MagnifyingGlassDataView(this, (DataView)pin.wire()));
            }
            return true;
        }

        /// <summary>
        /// Takes effect at the next cachePS, which runs from setSourceCell.
        /// </summary>
        virtual public void setZoomText(DataSet zoomText)
        {
            this.zoomText = zoomText;
        }


        /// <summary>
        /// Zoom the rect in place, by a factor
        /// </summary>
        /// <param name="tl">Old area, IC</param>
        /// <param name="br">Old area, IC</param>
        private void zoom(int[] tl, int[] br, double factor)
        {
            // Shrinks the rectangle about its centre by the factor. Example: tl (150,130), br
            // (350,230), factor 2 gives rx 200, ry 100 and dxdy (50,25), so tl becomes (200,155)
            // and br (300,205). A factor below 1 makes dxdy negative and grows the area.
            int[] delta = { br[0] - tl[0], br[1] - tl[1] };

            int xdir = (delta[0] <= 0) ? -1 : 1; // but zero - who cares which dir! small risk of NaN otherwise
            int ydir = (delta[1] <= 0) ? -1 : 1;

            int rx = Math.abs(delta[0]);
            int ry = Math.abs(delta[1]);

            int[] dxdy = {(int)Math.round((rx - (rx / factor))/2.0),
                          (int)Math.round((ry - (ry / factor))/2.0)};

            // Both axes must keep a positive size, otherwise nothing changes. Example: rx 200 with
            // factor 1000 gives dxdy 100, 2 * 100 is not below 200, so the area is left as it was;
            // a zero-size area is also left unchanged.
            if ((2 * dxdy[0]) < rx && (2 * dxdy[1]) < ry)
            {
                tl[0] = tl[0] + (xdir * dxdy[0]);
                tl[1] = tl[1] + (ydir * dxdy[1]);
                br[0] = br[0] - (xdir * dxdy[0]);
                br[1] = br[1] - (ydir * dxdy[1]);
            }
        }



        private DataSet createText(DataSet ps)
        {
            // An empty annotation sequence is removed so that the next test falls through to
            // creating a new annotation.
            if (ps.contains(Dicom.GraphicAnnotationSequence))
            {
                if (ps.sizeOf(Dicom.GraphicAnnotationSequence) == 0)
                {
                    ps.remove(Dicom.GraphicAnnotationSequence);
                }
            }
            DataSet annotation;
            if (ps.contains(Dicom.GraphicAnnotationSequence))
            {
                // The first existing annotation is reused; otherwise a new GraphicAnnotation is
                // created.
                annotation = (DataSet)ps.getAt(Dicom.GraphicAnnotationSequence, 0);
            }
            else
            {
                annotation = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
            }
            ps.add(Dicom.GraphicAnnotationSequence, new DataSet[]{annotation});

            // The template is copied, so zoomText can be attached again at the next cachePS.
            DataSet theClonedText = (DataSet)zoomText.copy();
            // Set the text  field of the clone
            DataSet[] list = new DataSet[1];
            // Existing text objects stay in front and the zoom text is appended as the last item.
            if (annotation.contains(Dicom.TextObjectSequence))
            {
                DataSet[] ds = (DataSet[])annotation.get(Dicom.TextObjectSequence).toArray();
                DataSet[] copy = new DataSet[ds.Length + 1];
                java.lang.System.arraycopy(ds, 0, copy, 0, ds.Length);
                copy[ds.Length] = theClonedText;
                list = copy;
            }
            else
            {
                list[0] = theClonedText;
            }
            annotation.set(Dicom.TextObjectSequence, list);
            // The returned data set is the one placed in the text list, and magnify later writes
            // the zoom label into it through PresentationInfo.text.
            return theClonedText;
        }

        /// <summary>
        /// Deletes all the annotation information contained within the specified
        /// dataset node.
        /// </summary>
        /// <param name="ds">dataset containing annotation
        ///            information</param>
        private void deleteAnnotations(DataSet ds)
        {
            // Recurses into nested annotation sequences before clearing each item's text and
            // graphics and then removing the outer sequence.
            if (ds.contains(Dicom.GraphicAnnotationSequence))
            {
                SequenceAttribute gaSeq = (SequenceAttribute)ds
                    .get(Dicom.GraphicAnnotationSequence);
                for (int i = 0; i < gaSeq.size(); i++)
                {
                    DataSet gaObj = gaSeq.get(i);
                    // delete nested annotations
                    deleteAnnotations(gaObj);
                    // delete other annotation sequences
                    deleteText(gaObj);
                    deleteGraphics(gaObj);
                }
                ds.remove(Dicom.GraphicAnnotationSequence);
            }
        }
        /// <summary>
        /// Deletes any text objects within the specified dataset node.
        /// </summary>
        /// <param name="ds">dataset containing text information</param>
        private void deleteText(DataSet ds)
        {
            if (ds.contains(Dicom.TextObjectSequence))
            {
                SequenceAttribute txtSeq = (SequenceAttribute)ds
                    .get(Dicom.TextObjectSequence);
                // Items are removed from the sequence before the attribute itself is removed.
                txtSeq.remove(0, txtSeq.size() - 1);
                ds.remove(Dicom.TextObjectSequence);
            }
        }
        /// <summary>
        /// Deletes any graphical objects within the specified dataset node.
        /// </summary>
        /// <param name="ds">dataset containing graphical information</param>
        private void deleteGraphics(DataSet ds)
        {
            if (ds.contains(Dicom.GraphicObjectSequence))
            {
                SequenceAttribute graphSeq = (SequenceAttribute)ds
                    .get(Dicom.GraphicObjectSequence);
                graphSeq.remove(0, graphSeq.size() - 1);
                ds.remove(Dicom.GraphicObjectSequence);
            }
        }

        public virtual object MemberwiseClone()
        {
            // Calls ObjectImpl.clone, then returns the base shallow copy.
            ObjectImpl.clone(this);
            Object o = base.MemberwiseClone();
            return o;
        }

        override public string ToString()
        {
            return ObjectImpl.jloToString(this);
        }

        /// <summary>
        /// This interface simply notes the fact that any class implementing
        /// it is holding a magnifying glass. This can then be queried
        /// generically to discover if a mag glass exists and to return it. A
        /// glass container can be a viewer or containing cell.
        /// </summary>
        public interface Container
        {
            /// <summary>
            /// Returns the mag glass held by this container.
            /// </summary>
            /// <returns>mag glass if this present, null otherwise</returns>
            interactors.MagnifyingGlass magnifier();
        }

        /// <summary>
        /// DataViewlet that holds the glass copy of one source pin's image and presentation, with
        /// annotations filtered.
        /// </summary>
        public class MagnifyingGlassDataView : DataViewlet
        {
            /// <summary>
            /// The view that setPoint reads the image and presentation from.
            /// </summary>
            private DataView sourceDataView;
            /// <summary>
            /// Sequences inside an annotation whose items filterAnnotation checks for units.
            /// </summary>
            private readonly int[] GA_SEQUENCE_OBJECT_TAGS = { Dicom.TextObjectSequence, Dicom.GraphicObjectSequence };
            /// <summary>
            /// An item is dropped if any of these unit attributes is "WINDOW" or "DISPLAY",
            /// compared case-insensitively.
            /// </summary>
            private readonly int[] UNIT_ATT_TAGS = { BOUNDING_BOX_ANNOTATION_UNITS, ANCHOR_POINT_ANNOTATION_UNITS, GRAPHIC_ANNOTATION_UNITS };

            public MagnifyingGlassDataView(MagnifyingGlass owner, DataView sourceDataView)
            {
                // Only the source view is kept.
                this.sourceDataView = sourceDataView;
            }

            /// <summary>
            /// Remove graphical and text objects from the specified Presentation State dataset that are
            /// not associated with the image display. This normally removes
            /// text objects etc. drawm on the image, but it leaves the DAS and other functional
            /// elements of the PS untouched.
            /// </summary>
            /// <param name="ps">dataset containing presentation state</param>
            private void filterPSAnnotations(DataSet ps)
            {

                // Work is done only when the sequence exists and has items. The original attribute
                // is removed, and a sequence is added back only if at least one annotation
                // survives, so a fully filtered presentation has no annotation sequence at all.
                if (ps.contains(Dicom.GraphicAnnotationSequence) &&
                    ps.sizeOf(Dicom.GraphicAnnotationSequence) > 0)
                {
                    SequenceAttribute gaSeq = (SequenceAttribute)ps
                        .get(Dicom.GraphicAnnotationSequence).copy();
                    ps.remove(Dicom.GraphicAnnotationSequence);
                    ArrayList valid = getValidAnnotations(gaSeq);
                    if (valid.size() > 0)
                    {
                        ps.add(Dicom.GraphicAnnotationSequence, (DataSet[])valid.toArray(new DataSet[valid.size()]));
                    }
                }
            }
            private ArrayList getValidAnnotations(SequenceAttribute gaSequence)
            {
                // Each annotation is filtered in place, then kept only if it still holds text
                // objects, graphic objects or nested annotations. An annotation whose only text is
                // in DISPLAY units is dropped.
                DataSet[] annCopy = (DataSet[])gaSequence.toArray();
                ArrayList valid = new ArrayList();
                int i;
                for (i = 0; i < annCopy.Length; i++)
                {
                    filterAnnotation(annCopy[i]);
                    if (annCopy[i].contains(Dicom.TextObjectSequence) ||
                        annCopy[i].contains(Dicom.GraphicObjectSequence) ||
                        annCopy[i].contains(Dicom.GraphicAnnotationSequence))
                    {
                        valid.add(annCopy[i]);
                    }
                }
                return valid;
            }

            private void filterAnnotation(DataSet annotation)
            {
                // Collects the items to drop for one tag; it is cleared after each tag.
                ArrayList list = new ArrayList();

                for (int i = 0; i < GA_SEQUENCE_OBJECT_TAGS.Length; i++)
                {
                    int dicomTag = GA_SEQUENCE_OBJECT_TAGS[i];

                    if (annotation.contains(dicomTag))
                    {
                        SequenceAttribute gaSeq = (SequenceAttribute)annotation
                                .get(dicomTag);
                        for (int j = 0; j < gaSeq.size(); j++)
                        {
                            DataSet ds = gaSeq.get(j);
                            for (int k = 0; k < UNIT_ATT_TAGS.Length; k++)
                            {
                                if (ds.contains(UNIT_ATT_TAGS[k]))
                                {
                                    String units = ds.getStringAt(
                                            UNIT_ATT_TAGS[k], 0, null);
                                    if (StringImpl.equalsIgnoreCase(units, "WINDOW")
                                            || StringImpl.equalsIgnoreCase(units, "DISPLAY"))
                                    {
                                        list.add(ds);
                                        // Stops at the first matching unit attribute so an item is
                                        // added to the list only once.
                                        break;
                                    }
                                }
                            }
                        }
                        // If every item matches, the whole attribute is removed, so
                        // getValidAnnotations treats it as absent. Otherwise the items are removed
                        // one at a time: with 3 text objects of which 1 is in DISPLAY units, 2
                        // remain.
                        if (list.size() == gaSeq.size())
                        {
                            annotation.remove(dicomTag);
                        }
                        else
                        {
                            for (int k = 0; k < list.size(); k++)
                            {
                                annotation.remove(dicomTag, list.get(k));
                            }
                        }
                        list.clear();
                    }
                }
                // Nested annotations are filtered by recursion through getValidAnnotations and
                // kept only if some survive.
                if (annotation.contains(Dicom.GraphicAnnotationSequence))
                {
                    ArrayList valid = getValidAnnotations((SequenceAttribute)annotation.get(Dicom.GraphicAnnotationSequence));
                    annotation.remove(Dicom.GraphicAnnotationSequence);
                    if (valid.size() > 0)
                    {
                        annotation.add(Dicom.GraphicAnnotationSequence,
                                (DataSet[])valid.toArray(new DataSet[valid.size()]));
                    }
                }
            }

            public virtual void setSourceDataView(DataView sourceDataView)
            {
                // Any image and presentation already held are dropped before the new source is
                // used.
                clear();
                this.sourceDataView = sourceDataView;
            }

            /// <param name="target">the DataPOint for which the presentation is being provided</param>
            public virtual bool setPoint(DataPoint target, DataPoint source)
            {
                // Returns false, leaving the view unchanged, when source is null, there is no
                // source view, or the source has no presentation.
                bool status = false;
                DataNode image, presentation;
                DataNode image2;
                if (source != null && sourceDataView != null)
                {
                    image = sourceDataView.image(source);
                    presentation = sourceDataView.presentation(source);
                    if (presentation != null)
                    {
                        DataSet presentation2;
                        // The displayed area selection and additional presentations are replaced
                        // with their copy() results, so pan and magnify rewrite those copies.
                        presentation2 = (DataSet)presentation.MemberwiseClone();
                        if (presentation2.contains(DISPLAYED_AREA_SELECTION_SEQUENCE))
                            presentation2.set((DataAttribute)presentation2.get(DISPLAYED_AREA_SELECTION_SEQUENCE).copy());
                        if (presentation2.contains(ADDITIONAL_PRESENTATIONS))
                            presentation2.set((DataAttribute)presentation2.get(ADDITIONAL_PRESENTATIONS).copy());
                        filterPSAnnotations(presentation2);

                        // Any image already stored at the target point is removed first, so the
                        // view holds one image; put stores the image with the filtered
                        // presentation.
                        image2 = this.image(target);
                        this.beginUpdate();
                        if (image2 != null)
                        {
                            remove(image2);
                        }
                        put(image, (DataNode)presentation2);
                        this.endUpdate();
                        status = true;
                    }
                }
                return status;
            }

            public new Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }

        /// <summary>
        /// Cached display state for one pin: the displayed area corners, angle, centre, size mode,
        /// centre point and zoom text.
        /// </summary>
        public class PresentationInfo
        {
            /// <summary>
            /// True means the pin has no usable presentation, and pan, magnify and setSourceCell
            /// skip it.
            /// </summary>
            public bool empty = true;
            public int[] tl = { 0, 0 };
            public int[] br = { 256, 256 };
            /// <summary>
            /// ra is written back as value 0 of REQ_DISPLAY_INFO, and rc as values 1 and 2.
            /// </summary>
            public double ra = 0;
            public double[] rc = { 0.0, 0.0 };

            public String sizeMode;
            /// <summary>
            /// Image coordinates that the area is centred on; set by setSourceCell and pan, read by
            /// magnify.
            /// </summary>
            public Point2D activeImageCentrePt;
            /// <summary>
            /// Zoom text copy created by createText; null for every other entry.
            /// </summary>
            public DataSet text = null;

            /// <summary>
            /// Builds an empty entry in SCALE_TO_FIT mode.
            /// </summary>
            public PresentationInfo(MagnifyingGlass owner)
            {
                sizeMode = MagnifyingGlass.SCALE_TO_FIT;
                empty = true;
            }

            /// <summary>
            /// Copies the arrays element by element so the entry does not share the caller's
            /// arrays. The centre is the corner midpoint: tl (1,1), br (512,512) gives (256.5,
            /// 256.5).
            /// </summary>
            public PresentationInfo(MagnifyingGlass owner, int[] tl, int[] br, double ra, double[] rc)
            {
                empty = true;
                this.ra = 0;
                this.rc = new[] { 0.0, 0.0 };
                sizeMode = MagnifyingGlass.SCALE_TO_FIT;
                text = null;

                this.tl[0] = tl[0];
                this.tl[1] = tl[1];
                this.br[0] = br[0];
                this.br[1] = br[1];
                activeImageCentrePt = new Point2D.Double((tl[0] + br[0]) * .5, (tl[1] + br[1]) * .5);
                this.ra = ra;
                this.rc[0] = rc[0];
                this.rc[1] = rc[1];

                empty = false;

            }
            /// <summary>
            /// Same result as the array form, taking the corners and rc as separate values.
            /// </summary>
            public PresentationInfo(MagnifyingGlass owner, int tlx, int tly, int brx, int bry, double ra, double rcx, double rcy)
            {
                empty = true;
                this.ra = 0;
                this.rc = new[] { 0.0, 0.0 };
                sizeMode = MagnifyingGlass.SCALE_TO_FIT;
                text = null;

                tl[0] = tlx;
                tl[1] = tly;
                br[0] = brx;
                br[1] = bry;

                activeImageCentrePt = new Point2D.Double((tl[0] + br[0]) * .5, (tl[1] + br[1]) * .5);
                this.ra = ra;
                rc[0] = rcx;
                rc[1] = rcy;

                empty = false;
            }

            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                Object presinfo = base.MemberwiseClone();
                return presinfo;
            }

            override public String ToString()
            {
                return ObjectImpl.jloToString(this);
            }

        }
    }
}
