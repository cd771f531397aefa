/*
 * Extends the graphic annotation interactor so that drawing, measuring and editing overlays follow
 * the active layer, the user's role rights and the attached lesion manager. The layer and lesion
 * managers arrive through attached/detached pins and are read by almost every override: without an
 * editable active layer, actions stop and no annotations are offered. Drawing, moving and polygon
 * edits end by refreshing overlay data and telling the lesion manager about contours. Aspects
 * stored under the shared contextAspect key link graphics to their annotation, image and
 * presentation for later hit tests and selection. A nested ModelListener, registered in complete,
 * reacts to selection changes.
 */
using System;
using System.Reflection;
using vjcor = com.ms.vjsharp.cor;
using vjlang = com.ms.vjsharp.lang;
using lornevia.application.imaging.interactors;
using lornevia.application.imaging.utilities;
using lornevia.application.data.utilities;
using lornevia.application.mirror.imaging.interactors;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.data.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.imaging;
using lornevia.util;
using UiUtils = lornevia.application.mirror.imaging.utilities.UiUtils;

namespace lornevia.application.mirror.imaging.interactors
{   
    
    [vjcor.JavaInterfaces("1;lornevia/core/Attachable;")]
    public class GraphicAnnotationExt : lornevia.application.imaging.interactors.GraphicAnnotation, Attachable
    {
        /// <summary>
        /// Bound once at construction from the "#ImagingContext" entry. It is the key under which
        /// every aspect in this class is read or written, so graphics tagged here can only be found
        /// again through the same instance.
        /// </summary>
        private readonly ContextAspectFactory contextAspect;
        /// <summary>
        /// Used by getColor when the model has no usable colour property. Set to the RGB value
        /// 255,153,0 in the constructor.
        /// </summary>
        private int defaultColor;
        /// <summary>
        /// Created lazily by getContextMenu. The attach and detach handlers keep its lesion manager
        /// in step once it exists.
        /// </summary>
        private ObjectContextMenu contextMenu;
        private LesionManager lesionManager;
        private LayerManager layerManager;
        /// <summary>
        /// Added to each model passed to complete, so selection changes on that model reach
        /// ModelListener.occurred.
        /// </summary>
        private readonly StateChangeListener modelSink;

        public GraphicAnnotationExt()
            : base()
        {
            defaultColor = ImagingUtility.dicomRGB(255, 153, 0);
            lesionManager = null;
            layerManager = null;
            modelSink = new ModelListener(this);
            contextAspect = (ContextAspectFactory)
                ContextBroker.bindToObject("#ImagingContext");
        }

        /// <summary>
        /// Keeps a reference to a LesionManager or LayerManager peer as it attaches. An existing
        /// context menu is updated at once; a menu built later picks the manager up in
        /// getContextMenu.
        /// </summary>
        public override void attached(Pin pin)
        {
            base.attached(pin);
            Portal p = pin.port().actor;
            if (p is LesionManager)
            {
                lesionManager = (LesionManager) p;
                if (contextMenu != null)
                {
                    contextMenu.setLesionManager(lesionManager);
                }
            }
            else if (p is LayerManager)
            {
                layerManager = (LayerManager) p;
            }
        }

        /// <summary>
        /// A reference is cleared only when the detaching peer is the same instance that was
        /// stored. This way, detaching a second manager of the same type does not drop the one in
        /// use.
        /// </summary>
        public override void detached(Pin pin)
        {
            base.detached(pin);
            Portal p = pin.port().actor;
            if ((p is LesionManager) && p == lesionManager)
            {
                 lesionManager = null;
                 if (contextMenu != null)
                 {
                     contextMenu.setLesionManager(null);
                 }
            }
            else if ((p is LayerManager) && p == layerManager)
            {
                layerManager = null;
            }
        }

        [vjcor.JavaFlags(0x4)]
        public override DataSet complete(DataSet model)
        {
            // The base completes the model first, and only then is the listener added. The same
            // model instance is returned.
            base.complete(model);
            model.addListener(modelSink);
            return model;
        }

        /// <summary>
        /// Filters the offered interaction modes by role before the base chooses one. It returns
        /// null when there is no image, presentation or source series, when no layer manager is
        /// attached, or when the user may neither draw nor edit. Otherwise DRAW and MEASURE need
        /// the draw right, and every other mode needs either edit right. Example: candidates {DRAW,
        /// MOVE} with draw allowed and editing denied give {DRAW} to the base.
        /// </summary>
        [vjcor.JavaFlags(0x4)]
        public override String solicit(String[] candidates)
        {
            DataNode image = this.image();
            if (image == null || presentation() == null ||
                    DataModelUtil.getSourceSeriesFromImage(image) == null)
            {
                return null;
            }
            if (layerManager == null)
            {
                return null;
            }

            // The rights are read on each call, so a role change takes effect at the next
            // solicitation.
            UserRoleManager userRoleManager = (UserRoleManager)
                ContextBroker.bindToObject("#UserRoleManager");
            bool drawMeasurements = userRoleManager.getModel().getBooleanAt(
                        UserRoleManager.Model.drawMeasurements, 0, false);
            bool editMeasurements = userRoleManager.getModel().getBooleanAt(
                         UserRoleManager.Model.editOwnMeasurements, 0, false) ||
                    userRoleManager.getModel().getBooleanAt(UserRoleManager.Model.editOtherMeasurements,
                        0, false);

            if (!drawMeasurements && !editMeasurements)
            {
                return null;
            }
            java.util.ArrayList list = new java.util.ArrayList();
            for (int i = 0; i < candidates.Length; i++)
            {
                String candidate = candidates[i];
                if (vjlang.StringImpl.equalsIgnoreCase(candidate, "DRAW") ||
                        vjlang.StringImpl.equalsIgnoreCase(candidate, "MEASURE"))
                {
                    if (!drawMeasurements)
                    {
                        continue;
                    }
                }
                else
                {
                    if (!editMeasurements)
                    {
                        continue;
                    }
                }
                list.add(candidate);
            }
            return base.solicit((String[])list.toArray(new String[0]));

        }

        /// <summary>
        /// Without an editable layer the interaction does nothing: the "#stop" phase also shows a
        /// localized warning, and other phases return false silently. With a layer, the base action
        /// runs, but this method still returns false whatever the base does.
        /// </summary>
        [vjcor.JavaFlags(0x4)]
        public override bool action(String mode, String phase)
        {
            String layerId = this.getLayerId();

            if (vjlang.StringImpl.equalsIgnoreCase(phase, "#stop"))
            {
                if (layerId == null)
                {
                    LocaleResourceManager trm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                    String warningMsg = trm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes",
                            "InvalidLayerMsg");
                    UiUtils.displayWarning(warningMsg);
                    return false;
                }
            }
            else if (layerId == null) return false;

            base.action(mode, phase);
            return false;
        }


        [vjcor.JavaFlags(0x4)]
        public override void beginDraw(String mode)
        {
            // The base creates the graphic, which is then tagged with the current image under
            // aspect 806. ModelListener reads that aspect back when the graphic is selected.
            base.beginDraw(mode);

            if (graphic != null)
            {
                graphic.aspects(contextAspect).set(806, this.image());
            }

            // In MEASURE mode, every shape other than a POINT gets a dashed line style.
            if (mode.Equals("MEASURE"))
            {
                String shapeType = graphic.getStringAt(Dicom.graphicType, 0);
                if (!shapeType.Equals("POINT"))
                    graphic.set(Dicom.graphicLineStyle, "DASHED");
            }
        }

        [vjcor.JavaFlags(0x4)]
        public override void modifyGraphic(java.awt.geom.Point2D pt)
        {
            // Graphics that carry aspect 801 have the overlay selection cleared in the model
            // before the base changes the shape.
            if (graphic != null && graphic.aspects(contextAspect).contains(801))
                GraphicUtils.unselectOverlayFromModel(this.getModel());

            base.modifyGraphic(pt);
        }

        /// <summary>
        /// The empty override keeps the base implementation from running while a handle is moved.
        /// </summary>
        [vjcor.JavaFlags(0x4)]
        public override void updateMoveCursor(int editHandle)
        {
            // don't do anything
        }

        /// <summary>
        /// Runs after the base finishes a drawing. It returns early when no annotation or graphic
        /// resulted. It then sets the annotation's 1695094784 value from the mode and shape, fixes
        /// the label's attachment and spacing, records contours with the lesion manager, and
        /// selects the new graphic.
        /// </summary>
        [vjcor.JavaFlags(0x4)]
        public override void endDraw(String mode)
        {
            base.endDraw(mode);
            if (annotation == null || graphic == null) return;

            DataSet label;
            if ("MEASURE".Equals(mode))
            {
                label = GraphicUtils.findLabel(graphic);
                GraphicUtils.setLabelPosition(graphic, label);
                // MEASURE drawings get a positioned, editable label and are always typed
                // "annotation". DRAW uses "annotation" only for shape 9 and "contour" otherwise.
                GraphicUtils.editLabel(this.getViewer(), graphic, label);
                annotation.set(1695094784, "annotation");
            }
            else if ("DRAW".Equals(mode))
            {
                if (shape == 9)
                    annotation.set(1695094784, "annotation");
                else
                    annotation.set(1695094784, "contour");
            }

            // The label is looked up again because the MEASURE branch may have edited or created
            // it. Shapes 9 and 5 use a fixed attachment index of 1, and all other shapes take one
            // computed from the graphic.
            label = GraphicUtils.findLabel(graphic);
            if (label != null)
            {
                label.beginUpdate();
                if (shape == 9 || shape == 5)
                    label.setAt(Dicom.textAttachmentIndex, 0, 1);
                else
                    ContourUtils.setAttachmentIndex(graphic, label);
                label.setAt(Dicom.textAttachmentSpacing, 0, 7);
                label.setAt(Dicom.textAttachmentClip, 0, "IGNORE");
                label.endUpdate();
            }

            DataNode image = this.image();

            // Contour work needs an attached lesion manager that allows measurements on this
            // image. The overlay data is refreshed under the active layer and contour number
            // before the lesion is added.
            if (ContourUtils.isContour(annotation, graphic) && lesionManager != null &&
                    lesionManager.allowMeasurementsOnImage(image))
            {
                OverlayData.update(contextAspect, image, presentation(),
                        this.getLayerId(), ContourUtils.getContourNumber(graphic));

                DataView view = ImageUtils.getFirstDataView(getViewer());
                if (ImageUtils.isMPRImage(image))
                {
                    LesionData ld = new LesionData(lesionManager, image,
                            graphic, label);
                }

                lesionManager.addLesion(view, annotation, graphic);

            }
            // The graphic is selected unless it is already the one stored under the model's aspect
            // 803 or the shape is 7.
            DataSet at = (DataSet) getModel().getAspect(contextAspect, 803);
            if (at != graphic && shape != 7)
                GraphicUtils.selectOverlay(this.getModel(), graphic);

        }

        /// <summary>
        /// After a move, the graphic is reselected. The annotation stored under aspect 800 decides
        /// whether it is a contour, and if so the overlay data and the lesion are updated in the
        /// same way as in endDraw, using modifyLesion.
        /// </summary>
        [vjcor.JavaFlags(0x4)]
        public override void endMove()
        {
            base.endMove();
            if (graphic == null) return;

            GraphicUtils.selectOverlay(this.getModel(), graphic);
            DataSet annotation = (DataSet) graphic.aspects(contextAspect).get(800);

            if (ContourUtils.isContour(annotation, graphic) && lesionManager != null &&
                    lesionManager.allowMeasurementsOnImage(image()))
            {
                OverlayData.update(contextAspect, image(), presentation(),
                        this.getLayerId(), ContourUtils.getContourNumber(graphic));

                DataView view = ImageUtils.getFirstDataView(getViewer());
                lesionManager.modifyLesion(view, annotation, graphic);
            }
        }

        [vjcor.JavaFlags(0x4)]
        public override void endEditPolygon(DataSet graphic, java.awt.geom.Point2D point)
        {
            // Measurement graphics are tagged with aspect 9000 set to "full" before the base edit
            // runs, unless they already carry it. getGraphics sets the same tag on hits whose
            // annotation type is 1.
            if (ContourUtils.isMeasurement(graphic) &&
                    !graphic.aspects(contextAspect).contains(9000))
            {
                graphic.setAspect(contextAspect, 9000, "full");
            }
            base.endEditPolygon(graphic, point);

            GraphicUtils.selectOverlay(this.getModel(), graphic);
            DataSet label = GraphicUtils.findLabel(graphic);
            if (label != null)
                ContourUtils.setAttachmentIndex(graphic, label);

            // Once the edit is done, any ContourUtils aspect 0 left on the graphic is removed.
            if (graphic.aspects(ContourUtils.getInstance()).contains(0))
                graphic.aspects(ContourUtils.getInstance()).remove(0);

            DataNode image = this.image();
            if (ContourUtils.isContour((DataSet)graphic.getAspect(contextAspect, 800), graphic) && lesionManager != null &&
                lesionManager.allowMeasurementsOnImage(image))
            {
                OverlayData.update(contextAspect, image, presentation(), this.getLayerId(), ContourUtils.getContourNumber(graphic));

                DataView view = ImageUtils.getFirstDataView(getViewer());
                DataSet graphicAnnotation = (DataSet)graphic.getAspect(contextAspect, 800);

                lesionManager.modifyLesion(view, graphicAnnotation, graphic);
            }
            // Selection is applied both before and after the lesion update, so the graphic ends
            // the edit selected even after the lesion manager has modified the lesion.
            GraphicUtils.selectOverlay(this.getModel(), graphic);
        }

        [vjcor.JavaFlags(0x4)]
        public override void setGraphicColour()
        {
            int currColour = this.getColor();
            graphic.setAt(Dicom.graphicLineColor, 0, currColour);
        }

        /// <summary>
        /// Collects the presentation's graphic annotations whose layer belongs to the current user,
        /// as reported by the layer manager. It skips any that carry ContourUtils aspect 1 and
        /// keeps only those whose private annotation type is 0 or 1, where a missing type reads as
        /// -1. A non-null layer id implies that the layer manager is attached, which is why it is
        /// used inside the loop without a check. With no editable layer the result is an empty
        /// array.
        /// </summary>
        [vjcor.JavaFlags(0x4)]
        public override DataEntity[] getAnnotations(DataSet presentation)
        {
            String layerId = this.getLayerId();
            java.util.ArrayList list = new java.util.ArrayList();
            if (layerId != null)
            {
                DataEntity[] annotations = presentation.select(".//dicom:GraphicAnnotation");
                java.util.ArrayList tmpList = new java.util.ArrayList();
                for (int i = 0; i < annotations.Length; i++)
                {
                    DataSet graphicAnn = (DataSet)annotations[i];

                    String layerIdTemp = graphicAnn.getStringAt(Dicom.graphicLayer,
                            0, "");
                    if (vjlang.StringImpl.equalsIgnoreCase(layerManager.getUserInfo(layerIdTemp), this.getUserName()))
                    {
                        tmpList.add(graphicAnn);
                    }
                }

                for (int i = 0; i < tmpList.size(); i++)
                {
                    DataSet graphicAnn = (DataSet)tmpList.get(i);

                    if (graphicAnn.aspects(ContourUtils.getInstance()).contains(1))
                    {
                        continue;
                    }

                    int type = graphicAnn.getIntAt(lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0, -1);
                    if (type == 0 || type == 1)
                        list.add(graphicAnn);
                }

            }
            return (DataEntity[])list.toArray(new DataEntity[list.size()]);
        }

        /// <summary>
        /// Polygon hits are offered only to users with the edit-own-measurements right.
        /// </summary>
        [vjcor.JavaFlags(0x4)]
        public override DataSet GetHitPolygon(Viewer.Cell cell, java.awt.geom.Point2D ptImg,
                float tolImg)
        {
            UserRoleManager userRoleManager = (UserRoleManager)
                ContextBroker.bindToObject("#UserRoleManager");

            if (!userRoleManager.getModel().getBooleanAt(
                    UserRoleManager.Model.editOwnMeasurements, 0, false))
            {
                return null;
            }

            return base.GetHitPolygon(cell, ptImg, tolImg);
        }
        
        /// <summary>
        /// A tolerant probe is tried first, and its hits are filtered down to this user's
        /// annotations. If that yields nothing, including when getGraphics returns null for lack of
        /// rights, the innermost probe result is returned unfiltered.
        /// </summary>
        [vjcor.JavaFlags(0x4)]
        public override DataSet[] getHitGraphics(Viewer.Cell cell, java.awt.Point point,
                int tolerance)
        {
            DataSet[] hits = cell.probe(null, point,
                    Viewer.Cell.ProbePolicy.Tolerant, tolerance);

            DataSet[] graphics = getGraphics(presentation(), hits);

            if (graphics == null || graphics.Length == 0)
            {
                graphics = cell.probe(null, point, 
                        Viewer.Cell.ProbePolicy.Innermost, tolerance);
            }
            return graphics;
        }

        /// <summary>
        /// Keeps the hits that belong to one of this user's annotations. Each one is tagged with
        /// its annotation (800), the presentation (807) and the image (806), so later edits and
        /// selection can find them. Its label gets the annotation tag as well, and type-1
        /// annotations mark the hit "full" under 9000. Returns null without the edit-own right, and
        /// an empty array when nothing matches.
        /// </summary>
        [vjcor.JavaFlags(0x4)]
        public override DataSet[] getGraphics(DataSet presentation,
                DataSet[] hitGraphics)
        {
            UserRoleManager userRoleManager = (UserRoleManager)
                ContextBroker.bindToObject("#UserRoleManager");

            if (!userRoleManager.getModel().getBooleanAt(
                    UserRoleManager.Model.editOwnMeasurements, 0, false))
            {
                return null;
            }

            DataNode series = image();
            DataSet[] returnedArray = new DataSet[0];
            java.util.ArrayList list = new java.util.ArrayList();
            DataEntity[] annotations = getAnnotations(presentation);

            for (int i = 0;i < hitGraphics.Length;i++)
            {
                for (int j = 0; j < annotations.Length; j++)
                {
                    DataSet graphicAnn = (DataSet)annotations[j];
                    if (graphicAnn.contains(Dicom.graphicObjectSequence, hitGraphics[i]))
                    {
                        hitGraphics[i].aspects(contextAspect).set(800,
                                annotations[j]);
                        hitGraphics[i].aspects(contextAspect).set(807, presentation);
                        hitGraphics[i].aspects(contextAspect).set(806, series);

                        DataSet label = GraphicUtils.findLabel(hitGraphics[i]);
                        if (label != null)
                        {
                            label.aspects(contextAspect).set(800, annotations[j]);
                        }

                        // set the viewer as the probe context aspect on the annotation
                        graphicAnn.aspects(graphicAnn).set(809, this.getViewer());

                        if (graphicAnn.getIntAt(lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0, -1) == 1)
                        {
                            hitGraphics[i].setAspect(contextAspect,
                                    9000,
                                    "full");
                        }
                        list.add(hitGraphics[i]);
                    }
                }
            }

            returnedArray = (DataSet[])list.toArray(returnedArray);
            return returnedArray;
        }

        /// <summary>
        /// For a contour on an editable layer, the label takes the layer name and a contour number,
        /// and new text properties get spacing 7 and clipping IGNORE. The number comes from the
        /// MPR-specific counter when the lesion manager ties MPR lesions to planes, and from the
        /// presentation-wide counter otherwise. With PromptMeasurementID enabled, the user may
        /// override it: for example, a proposed 4 stays 4 if the dialog returns 0, and becomes 7 if
        /// it returns 7. Non-contours on a layer get no label from here. The base labelling is used
        /// only when the layer id equals the empty string.
        /// </summary>
        [vjcor.JavaFlags(0x4)]
        public override void setLabel(DataSet annotation, DataSet graphic)
        {
            String layerId = this.getLayerId();

            if (!vjlang.StringImpl.equals(layerId, ""))
            {
                if (ContourUtils.isContour(annotation, graphic))
                {
                    String layerName = layerManager.getLayerName(layerId);
                    int contourIndex;

                    if (ImageUtils.isMPRImage(this.image()) && lesionManager != null
                            && lesionManager.isAssociateMPRLesionToPlane())
                    {
                        contourIndex = ContourUtils.getNextMPRContourNumber(
                                lesionManager, this.image(),
                                presentation(), layerId);
                    }
                    else
                    {
                        contourIndex = ContourUtils.getNextContourNumber(presentation(), layerId);
                    }

                    if (Preference.getBoolean(vjlang.ObjectImpl.getClass(this), "PromptMeasurementID", false))
                    {
                        int newContourIndex = getContextMenu().getIndexDialog().getNewIndex(contourIndex);
                        if (newContourIndex >= 1)
                        {
                            contourIndex = newContourIndex;
                        }
                    }

                    DataSet textProps = GraphicUtils.generateLabelForGraphic(graphic);

                    // Writes to the text properties are bracketed by beginUpdate and endUpdate,
                    // which groups the label changes into one update.
                    textProps.beginUpdate();
                    textProps.setAt(Dicom.textAttachmentSpacing, 0, 7);
                    textProps.setAt(Dicom.textAttachmentClip, 0, "IGNORE");

                    ContourUtils.setContourNumberAndLabel(
                            annotation, graphic, textProps, layerName, contourIndex);
                    GraphicUtils.setLabelPosition(graphic, textProps);

                    textProps.endUpdate();
                }
            }
            else
            {
                base.setLabel(annotation, graphic);
            }
        }

        /// <summary>
        /// Puts the annotation on the active editable layer. If the presentation has no
        /// GraphicLayer with that id yet, one is added first with order 1 and three recommended
        /// display values of 65535. Nothing changes when there is no editable layer.
        /// </summary>
        [vjcor.JavaFlags(0x4)]
        public override void setLayer(DataSet presentation, DataSet annotation)
        {
            String layerId = this.getLayerId();

            if (layerId != null)
            {
                DataEntity[] layers = presentation.select(
                        ".//dicom:GraphicLayer[dicom:graphicLayer='" + layerId + "']");

                if (layers == null || layers.Length == 0)
                {
                    DataSet dsLayer = lornevia.core.ContextBroker.infospace().createDataSet(Dicom.GraphicLayer);
                    dsLayer.setAt(Dicom.graphicLayer, 0, layerId);
                    dsLayer.setAt(Dicom.graphicLayerOrder, 0, 1);
                    dsLayer.setAt(Dicom.graphicLayerRecommendedDisplayRgbValue, 0, 65535);
                    dsLayer.setAt(Dicom.graphicLayerRecommendedDisplayRgbValue, 1, 65535);
                    dsLayer.setAt(Dicom.graphicLayerRecommendedDisplayRgbValue, 2, 65535);
                    presentation.add(7340128, dsLayer);
                }

                annotation.setAt(Dicom.graphicLayer, 0, layerId);
            }
        }

        /// <summary>
        /// Builds the menu on first call with whatever lesion manager is attached at that moment.
        /// Later calls return the same instance.
        /// </summary>
        [vjcor.JavaFlags(0x4)]
        public virtual ObjectContextMenu getContextMenu()
        {
            if (contextMenu == null)
            {
                contextMenu = new ObjectContextMenu(this.getViewer());
                contextMenu.setLesionManager(lesionManager);
            }
            return contextMenu;
        }

        [vjcor.JavaFlags(0x4)]
        public override void showContextMenu(java.awt.Point pointInViewer, DataSet graphic)
        {
            getContextMenu().show(this, pointInViewer, graphic, false);
        }

        /// <summary>
        /// An id is returned only when a layer manager is attached and its active layer is editable
        /// for its active user; callers treat null as "do not act".
        /// </summary>
        private String getLayerId()
        {
            if (layerManager != null &&
                    layerManager.getEditable(layerManager.getActiveLayerName(), layerManager.getActiveUserName()))
            {
                return layerManager.getActiveLayerId();
            }
            return null;
        }

        private String getUserName()
        {
            if (layerManager != null)
            {
                return layerManager.getActiveUserName();
            }
            return null;
        }

        /// <summary>
        /// Takes the first '#colour' config property in the model. Its 0x40075012 value is used
        /// only when that tag is present and non-empty; in every other case the default colour
        /// applies.
        /// </summary>
        private int getColor()
        {
            DataEntity[] colours = getModel().select(".//config:Property[config:name='#colour']");
            if (colours != null && colours.Length > 0)
            {
                DataSet colour = (DataSet)colours[0];
                if (colour.contains(0x40075012) && colour.sizeOf(0x40075012) > 0)
                    return colour.getIntAt(0x40075012, 0);
            }
            return defaultColor;
        }

        private bool isRecistLine(DataSet graphic)
        {
            return graphic.aspects(VolumeRECISTMeasure.context()).contains(0);
        }

        [vjcor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [vjcor.JavaFlags(0x408005)]
        public override Object MemberwiseClone()
        {
            vjlang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        [vjcor.JavaFlags(0x408001)]
        public override String ToString()
        {
            return vjlang.ObjectImpl.jloToString(this);
        }

        [vjcor.InnerAttribute]
        [vjcor.JavaFlags(0x20)]
        [vjcor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class ModelListener : StateChangeListener
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [vjcor.JavaFlags(0x8002)]
            private GraphicAnnotationExt owner;

            /// <summary>
            /// Reacts only to aspect changes with tag 803. For each one it reads the newly selected
            /// graphic from the owner's model in that change's context and applies marker
            /// attributes when the graphic carries aspect 801. When the graphic is an MPR contour
            /// and the lesion manager ties MPR lesions to planes, it constructs a LesionData if
            /// none is stored under the lesion manager's aspect 0. Other entries in the event are
            /// skipped.
            /// </summary>
            public virtual void occurred(Object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (!(e.get(i) is AspectStateChange))
                        continue;

                    AspectStateChange st = (AspectStateChange) e.get(i);

                    if (st.tag() != 803)
                        continue;

                    //the new selected dataSet
                    DataSet selectGraphic = (DataSet) (owner.getModel().aspects(st.context()).get
                                                        (803));
                    if (selectGraphic == null)
                        continue;

                    // set the attributes in case the loaded graphic is a marker
                    DataSet marker = (DataSet)selectGraphic.aspects(owner.contextAspect).get(801);

                    if(marker != null) ImageUtils.setMarkerAttributes(marker);

                    DataNode image = (DataNode) selectGraphic.aspects(owner.contextAspect).get(806);

                    DataSet annotation = (DataSet) selectGraphic.getAspect(owner.contextAspect, 800);

                    if (ImageUtils.isMPRImage(image) && ContourUtils.isContour(annotation, selectGraphic) &&
                            owner.lesionManager != null && owner.lesionManager.isAssociateMPRLesionToPlane())
                    {
                        LesionData ld = (LesionData) selectGraphic.getAspect(owner.lesionManager, 0);

                        if (ld == null)
                        {
                            DataSet textProps = GraphicUtils.findLabel(selectGraphic);
                            ld = new LesionData(owner.lesionManager, image, selectGraphic, textProps);
                        }
                    }
                }
            }


            public ModelListener(GraphicAnnotationExt owner)
                : base()
            {
                this.owner = owner;
                if ((owner) == null)
                    vjlang.ObjectImpl.getClass(owner);
            }

			[vjcor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[vjcor.JavaFlags(0x408005)]
			public virtual Object MemberwiseClone()
			{
				vjlang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[vjcor.JavaFlags(0x408001)]
			public override String ToString()
			{
				return vjlang.ObjectImpl.jloToString(this);
			}
        }
    }
}
