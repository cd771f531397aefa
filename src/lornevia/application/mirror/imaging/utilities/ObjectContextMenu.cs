/*
 * Builds and shows a right-click menu for a selected overlay graphic or text object in an imaging
 * viewer, then applies the chosen action to that object's data sets. show() must run before any
 * click handler, because it records the interactor, viewer, selected overlay, its label and the
 * text flag. It also sets each item's visibility, enablement and localized caption from the
 * overlay's state. Several handlers later branch by comparing an item's caption with a localized
 * string, so captions set in show() also serve as state. When a lesion manager has been supplied,
 * contour edits are also pushed into overlay data and the lesion manager.
 */
namespace lornevia.application.mirror.imaging.utilities
{
    using com.ms.vjsharp.cor;
    using lornevia.application.core.interfaces;
    using lornevia.application.data;
    using lornevia.application.imaging.utilities;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.dicom;
    using lornevia.data.model;
    using lornevia.imaging;
    using lornevia.imaging.viewer;
    using lornevia.util;
    using java.lang.reflect;
    using java.util;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ObjectContextMenu : UserControl
    {
        /// <summary>
        /// Only builds the menu items and reads settings; no overlay is attached until show() is
        /// called.
        /// </summary>
        public ObjectContextMenu(Viewer viewer)
        {
            this.InitializeComponent();
            this.core = new ObjectContextMenuCore();
            this.viewer = viewer;
            // Stays null until setLesionManager is called, and every lesion-related branch below
            // is skipped while it is null.
            this.lesionManager = null;

            this.lrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");

            //Flag to deterime if excluded ROI are shown, controlled by user preference
            this.showExclueROIs = Preference.getBoolean(java.lang.Class.FromType(typeof(ObjectContextMenu)), ObjectContextMenu.EXCLUDEROI_PREFERENCE, ObjectContextMenu.EXCLUDEROI_DEFAULT);
        }

        /// <summary>
        /// Stores the interactor and refreshes the viewer before the null check, so both are
        /// updated even when no menu is shown. The text argument chooses between the text-object
        /// layout and the graphic layout.
        /// </summary>
        public virtual void show(KernelInteractor interactor, java.awt.Point point, DataSet overlay, bool text)
        {
            this.interactor = interactor;
            if (this.viewer != interactor.getViewer())
            {
                this.viewer = interactor.getViewer();
            }
            Control owner = (Control)this.viewer;
            // A null overlay shows nothing and leaves the previous overlay, label and text flag in
            // place.
            if (overlay == null)
            {
                return;
            }
            this.text = text;
            this.selectedOverlay = overlay;
            // The dataset stored under aspect key 800 on the overlay is read here and reused for
            // the contour, exclude-flag and annotation-type checks.
            DataSet graphic = (DataSet)selectedOverlay.aspects(contextAspect).get(800);
            // Text objects only offer the edit-text item, captioned with the edit-text string; the
            // label, measurement, contour-number and exclude items are hidden.
            if (text)
            {
                showHideLabelMenuItem.Visible = false;
                addEditLabelMenuItem.Visible = true;
                addEditLabelMenuItem.Text = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "EditTextText");
                showMeasurementsMenuItem.Visible = false;
                changeContourNumberMenuItem.Visible = false;
                excludeROIMenuItem.Visible = false;
            }
            else
            {
                // Contours get the contour-number item instead of the label items, and the exclude
                // item only if the preference allows it.
                bool isContour = ContourUtils.isContour(graphic, selectedOverlay);
                showHideLabelMenuItem.Visible = !isContour;
                addEditLabelMenuItem.Visible = !isContour;
                showMeasurementsMenuItem.Visible = true;
                changeContourNumberMenuItem.Visible = isContour;
                excludeROIMenuItem.Visible = isContour && this.showExclueROIs;
                // The exclude flag reads as 1 when the tag is absent. A value of 1 offers the
                // exclude action and any other value offers include, which matches the toggle in
                // excludeROIMenuItem_Click.
                if (graphic.getIntAt(1695094788, 0, 1) == 1)
                {
                    excludeROIMenuItem.Text = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "ExcludeROIText");
                }
                else
                {
                    excludeROIMenuItem.Text = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "IncludeROIText");
                }
                string graphicType = selectedOverlay.getStringAt(Dicom.graphicType, 0);
                labelForGraphic = GraphicUtils.findLabel(selectedOverlay);
                // With no label, the add caption is used and show/hide is disabled.
                // labelForGraphic is kept for the handlers, so they see null in this case.
                if (labelForGraphic == null)
                {
                    showHideLabelMenuItem.Enabled = false;
                    addEditLabelMenuItem.Text = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "AddLabelText");
                    addEditLabelMenuItem.Enabled = true;
                }
                else
                {
                    showHideLabelMenuItem.Enabled = true;
                    // A cached label text marks a hidden label: the item then offers Show and
                    // editing is disabled until the label is shown again. Otherwise it offers Hide
                    // and the add/edit item is captioned Edit.
                    if (labelForGraphic.contains(DataDictionary.Attributes.graphicLabelCache))
                    {
                        showHideLabelMenuItem.Text = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "ShowLabelText");
                        addEditLabelMenuItem.Enabled = false;
                    }
                    else
                    {
                        addEditLabelMenuItem.Enabled = true;
                        showHideLabelMenuItem.Text = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "HideLabelText");
                        addEditLabelMenuItem.Text = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "EditLabelText");
                    }
                }
                // An entry under aspect key 804 is the text editor that editLabel stores and
                // LabelEditor removes. While it is present, add/edit is disabled so a second
                // editor is not opened on the same graphic.
                if (selectedOverlay.aspects(contextAspect).get(804) != null)
                {
                    addEditLabelMenuItem.Enabled = false;
                }
                undoRoiEditMenuItem.Enabled = selectedOverlay.aspects(contextAspect).contains(818);
                int annotationType = graphic.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
                // Both conditions must hold to offer Hide. For example, a non-null graphic type
                // with annotation type 0 falls through to the Show branch and its availability
                // checks.
                if (graphicType != null && annotationType == 1)
                {
                    showMeasurementsMenuItem.Text = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "HideMeasurementsText");
                    showMeasurementsMenuItem.Enabled = true;
                }
                else
                {
                    showMeasurementsMenuItem.Text = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "ShowMeasurementsText");
                    DataNode measurement = (DataNode)selectedOverlay.aspects(contextAspect).get(807);
                    DataNode image = (DataNode)selectedOverlay.aspects(contextAspect).get(806);
                    // Show is enabled only when all three MeasureUtils checks pass. It is also
                    // blocked for a contour on an MPR image when a lesion manager is set and it
                    // associates MPR lesions to a plane.
                    showMeasurementsMenuItem.Enabled = MeasureUtils.isMeasurementsAvailable(measurement)
                        && MeasureUtils.canMeasureGraphic(selectedOverlay)
                        && MeasureUtils.isMeasurementsAllowedOnImage(image)
                        && !(this.lesionManager != null && ContourUtils.isContour(graphic, selectedOverlay) && ImageUtils.isMPRImage(image) && this.lesionManager.isAssociateMPRLesionToPlane());
                }
            }
            undoRoiEditMenuItem.Visible = false;
            // The menu opens on the viewer control, at the given AWT point converted to a
            // System.Drawing point.
            objContextMenu.Show(owner, new System.Drawing.Point(point.x, point.y));
        }

        [JavaFlags(4)]
        protected override void Dispose(bool disposing)
        {
            // Frees the designer component container only on explicit disposal, then lets the base
            // class release the control.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the menu items, adds them to the context menu in order, gives each an explicit
        /// Index matching that order, and loads captions and other properties from the form's
        /// resources. menuItem1 gets no click handler.
        /// </summary>
        private void InitializeComponent()
        {

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectContextMenu));
            this.objContextMenu = new System.Windows.Forms.ContextMenu();
            this.showMeasurementsMenuItem = new System.Windows.Forms.MenuItem();
            this.showHideLabelMenuItem = new System.Windows.Forms.MenuItem();
            this.addEditLabelMenuItem = new System.Windows.Forms.MenuItem();
            this.changeContourNumberMenuItem = new System.Windows.Forms.MenuItem();
            this.deleteObjectMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.undoRoiEditMenuItem = new System.Windows.Forms.MenuItem();
            this.excludeROIMenuItem = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();

            this.objContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.showMeasurementsMenuItem,
            this.showHideLabelMenuItem,
            this.addEditLabelMenuItem,
            this.changeContourNumberMenuItem,
            this.excludeROIMenuItem,
            this.deleteObjectMenuItem,
            this.menuItem1,
            this.undoRoiEditMenuItem});
            // 
            // showMeasurementsMenuItem
            // 
            this.showMeasurementsMenuItem.Index = 0;
            resources.ApplyResources(this.showMeasurementsMenuItem, "showMeasurementsMenuItem");
            this.showMeasurementsMenuItem.Click += new System.EventHandler(this.showMeasurementsMenuItem_Click);
            // 
            // showHideLabelMenuItem
            // 
            this.showHideLabelMenuItem.Index = 1;
            resources.ApplyResources(this.showHideLabelMenuItem, "showHideLabelMenuItem");
            this.showHideLabelMenuItem.Click += new System.EventHandler(this.showHideLabelMenuItem_Click);
            // 
            // addEditLabelMenuItem
            // 
            this.addEditLabelMenuItem.Index = 2;
            resources.ApplyResources(this.addEditLabelMenuItem, "addEditLabelMenuItem");
            this.addEditLabelMenuItem.Click += new System.EventHandler(this.addEditLabelMenuItem_Click);
            // 
            // changeContourNumberMenuItem
            // 
            this.changeContourNumberMenuItem.Index = 3;
            resources.ApplyResources(this.changeContourNumberMenuItem, "changeContourNumberMenuItem");
            this.changeContourNumberMenuItem.Click += new System.EventHandler(this.changeContourNumberMenuItem_Click);
            // 
            // deleteObjectMenuItem
            // 
            this.deleteObjectMenuItem.Index = 5;
            resources.ApplyResources(this.deleteObjectMenuItem, "deleteObjectMenuItem");
            this.deleteObjectMenuItem.Click += new System.EventHandler(this.deleteObjectMenuItem_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 6;
            resources.ApplyResources(this.menuItem1, "menuItem1");
            // 
            // undoRoiEditMenuItem
            // 
            resources.ApplyResources(this.undoRoiEditMenuItem, "undoRoiEditMenuItem");
            this.undoRoiEditMenuItem.Index = 7;
            this.undoRoiEditMenuItem.Click += new System.EventHandler(this.undoRoiEditMenuItem_Click);
            // 
            // excludeROIMenuItem
            // 
            this.excludeROIMenuItem.Index = 4;
            resources.ApplyResources(this.excludeROIMenuItem, "excludeROIMenuItem");
            this.excludeROIMenuItem.Click += new System.EventHandler(this.excludeROIMenuItem_Click);
            // 
            // ObjectContextMenu
            // 
            this.Name = "ObjectContextMenu";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        
        /// <summary>
        /// Applies the chosen colour as a packed ARGB integer. For graphics it sets the line colour
        /// and, when a label exists, the label's text colour. For text objects it sets only the
        /// text colour.
        /// </summary>
        private void objectColourMenuItem_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.ColorDialog colourDialog = new ColorDialog();
            if (System.Windows.Forms.DialogResult.OK.Equals(colourDialog.ShowDialog()))
            {
                int intColour = colourDialog.Color.ToArgb();
                if (!this.text)
                {                                        
                    this.selectedOverlay.setAt(Dicom.graphicLineColor, 0, intColour);
                    if (this.labelForGraphic != null)
                    {                        
                        this.labelForGraphic.setAt(Dicom.textColorForeground, 0, intColour);
                    }
                }
                else
                {                    
                    this.selectedOverlay.setAt(Dicom.textColorForeground, 0, intColour);
                }
            }
        }

        /// <summary>
        /// Chooses add or remove by comparing the current caption with the localized Show string,
        /// ignoring case, so it depends on the caption show() set.
        /// </summary>
        private void showMeasurementsMenuItem_Click(object sender, EventArgs e)
        {
            string resourceString = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "ShowMeasurementsText");
            if (string.Equals(showMeasurementsMenuItem.Text, resourceString, StringComparison.OrdinalIgnoreCase))
            {
                // Marks the overlay, and the dataset under aspect key 815 when present, with value
                // "full" under key 9000 before the measurement is added and modified.
                selectedOverlay.aspects(contextAspect).set(9000, "full");
                if (selectedOverlay.aspects(contextAspect).contains(815))
                {
                    DataSet aspect = (DataSet)selectedOverlay.aspects(contextAspect).get(815);
                    aspect.aspects(contextAspect).set(9000, "full");
                }
                MeasureUtils.addMeasurement(selectedOverlay);
                MeasureUtils.modifyMeasurement(selectedOverlay);
            }
            else
            {
                // Reads the label text before removing the measurement and writes it back
                // afterwards, so the label keeps the text it had before removal.
                DataNode measurement = (DataNode)selectedOverlay.aspects(contextAspect).get(807);
                DataSet contour = (DataSet)selectedOverlay.aspects(contextAspect).get(800);
                string labelText = ContourUtils.getGraphicLabel(contour, selectedOverlay, labelForGraphic);
                MeasureUtils.removeMeasurement(selectedOverlay, measurement);
                ContourUtils.setGraphicLabel(contour, selectedOverlay, labelForGraphic, labelText);
            }
        }

        /// <summary>
        /// Hiding copies the current label text into the label cache attribute and sets the visible
        /// label to an empty string. Showing writes the cached text back and deletes the cache,
        /// which is the same attribute show() checks.
        /// </summary>
        private void showHideLabelMenuItem_Click(object sender, EventArgs e)
        {
            string resourceString = this.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "ShowLabelText");
            if (string.Equals(showHideLabelMenuItem.Text, resourceString, StringComparison.OrdinalIgnoreCase))
            {
                if (labelForGraphic.contains(DataDictionary.Attributes.graphicLabelCache))
                {
                    // A missing cached value falls back to a single space.
                    string labelText = labelForGraphic.getStringAt(DataDictionary.Attributes.graphicLabelCache, 0, " ");
                    DataSet graphic = (DataSet)selectedOverlay.aspects(contextAspect).get(800);
                    ContourUtils.setGraphicLabel(graphic, selectedOverlay, labelForGraphic, labelText);
                    labelForGraphic.remove(DataDictionary.Attributes.graphicLabelCache);
                }
            }
            else
            {
                DataSet dataSetAt = (DataSet)selectedOverlay.aspects(contextAspect).get(800);
                string labelText = ContourUtils.getGraphicLabel(dataSetAt, selectedOverlay, labelForGraphic);
                labelForGraphic.setAt(DataDictionary.Attributes.graphicLabelCache, 0, labelText);
                ContourUtils.setGraphicLabel(dataSetAt, selectedOverlay, labelForGraphic, "");
            }
        }

        /// <summary>
        /// Text objects go to the text editor, and graphics go to editLabel, which creates a label
        /// first if none exists.
        /// </summary>
        private void addEditLabelMenuItem_Click(object sender, EventArgs e)
        {
            bool flag = true;
            if (this.text == flag)
            {
                GraphicUtils.editText(this.viewer, selectedOverlay);
            }
            else
            {
                editLabel(this.viewer, selectedOverlay);
            }
        }

        private void deleteObjectMenuItem_Click(object sender, EventArgs e)
        {
            bool flag = true;            
            // The overlay is unselected in the model before the null checks, so it stays
            // unselected even when the early return below deletes nothing.
            GraphicUtils.unselectOverlayFromModel(this.interactor.getModel());
            DataSet graphic = (DataSet)selectedOverlay.aspects(contextAspect).get(800);
            DataNode measurement = (DataNode)selectedOverlay.aspects(contextAspect).get(807);
            DataNode image = (DataNode)selectedOverlay.aspects(contextAspect).get(806);
            // The contour number and, below, the graphic layer are read before any removal,
            // because the lesion update at the end needs them after the overlay has left its
            // sequences.
            int contourNumber = ContourUtils.getContourNumber(selectedOverlay);
            // Without both the aspect-800 dataset and the measurement node, nothing is removed.
            if (graphic == null || measurement == null)
            {
                return;
            }
            if (ContourUtils.isMeasurement(selectedOverlay))
            {
                MeasureUtils.removeMeasurement(selectedOverlay, measurement);
            }
            DataSet measurementSeq = measurement;
            DataSet dataSetIterator = graphic;
            // When the graphic holds an annotation sequence, its first item is the one edited and
            // the graphic is its parent. Otherwise the graphic itself is the item and the
            // measurement is its parent.
            if (dataSetIterator.contains(Dicom.graphicAnnotationSequence))
            {
                measurementSeq = graphic;
                dataSetIterator = dataSetIterator.getDataSetAt(Dicom.graphicAnnotationSequence, 0);
            }
            string type = dataSetIterator.getStringAt(Dicom.graphicLayer, 0, "");
            DataSet exclude = (DataSet)selectedOverlay.aspects(contextAspect).get(801);
            if (exclude != null)
            {
                // The dataset under aspect key 801, when present, is removed from the graphic
                // object sequence along with the overlay.
                dataSetIterator.remove(Dicom.graphicObjectSequence, exclude);
            }
            if (dataSetIterator.contains(Dicom.textObjectSequence))
            {
                dataSetIterator.remove(Dicom.textObjectSequence);
            }
            // A text object removes its whole annotation item. A graphic removes only itself, and
            // the item is dropped only once its graphic object sequence is empty. For example, an
            // item with two graphics keeps one and survives.
            if (this.text == flag)
            {
                dataSetIterator.remove(Dicom.graphicLayer);
                measurementSeq.remove(Dicom.graphicAnnotationSequence, dataSetIterator);
            }
            else
            {
                dataSetIterator.remove(Dicom.graphicObjectSequence, selectedOverlay);
                if (dataSetIterator.sizeOf(Dicom.graphicObjectSequence) == 0)
                {
                    dataSetIterator.remove(Dicom.graphicLayer);
                    measurementSeq.remove(Dicom.graphicAnnotationSequence, dataSetIterator);
                }
            }
            DataSet graphicData = (DataSet)selectedOverlay.aspects(contextAspect).get(800);
            // For contours on images that allow measurements, overlay data is refreshed for the
            // old layer and number, then the lesion manager is asked for a contour with that layer
            // and number that still exists.
            if (this.lesionManager != null && ContourUtils.isContour(graphicData, selectedOverlay) && this.lesionManager.allowMeasurementsOnImage(image))
            {
                DataView viewProducingContour = this.lesionManager.getDataView(this.viewer, image);                
                OverlayData.update(contextAspect, image, measurement, type, contourNumber);
                DataSet contour = this.lesionManager.getContour(viewProducingContour, type, contourNumber, this.viewer, image);
                // If another contour still carries the number, the lesion is modified from it.
                // Otherwise the lesion is removed, with a view name only for MPR images and an
                // empty one otherwise.
                if (contour != null)
                {
                    DataSet contourGraphic = (DataSet)contour.aspects(contextAspect).get(800);
                    this.lesionManager.modifyLesion(viewProducingContour, contourGraphic, contour);
                }
                else
                {
                    string viewName = "";
                    if (ImageUtils.isMPRImage(image))
                    {
                        viewName = ImageUtils.viewName(image);
                    }
                    this.lesionManager.removeLesion(viewProducingContour, type, 2, contourNumber, viewName);
                }
            }
        }
        
        /// <summary>
        /// Restores the vertex array stored under aspect key 818 as the overlay's graphic data.
        /// </summary>
        private void undoRoiEditMenuItem_Click(object sender, EventArgs e)
        {
            float[] vertices = (float[])selectedOverlay.aspects(contextAspect).get(818);            
            // The update bracket is closed in a finally block, so endUpdate runs even if setting
            // the data throws.
            selectedOverlay.beginUpdate();
            try
            {
                selectedOverlay.set(Dicom.graphicData, vertices);
                // The point count is half the number of values, since the data holds x,y pairs;
                // for example, 8 floats give 4 points.
                selectedOverlay.setAt(Dicom.numberOfGraphicPoints, 0, selectedOverlay.sizeOf(Dicom.graphicData) / 2);
            }
            finally
            {
                selectedOverlay.endUpdate();
            }
            // The saved vertices are dropped after use, so the same snapshot cannot be applied
            // twice. Marker data is then rebuilt from the dataset under aspect key 801.
            selectedOverlay.aspects(contextAspect).remove(818);
            DataSet localizer = (DataSet)selectedOverlay.aspects(contextAspect).get(801);
            GraphicUtils.setMarkerData(selectedOverlay, localizer);
            if (ContourUtils.isMeasurement(selectedOverlay))
            {
                MeasureUtils.modifyMeasurement(selectedOverlay);
            }
            DataNode image = (DataNode)selectedOverlay.aspects(contextAspect).get(806);
            // With a lesion manager and an image that allows measurements, overlay data and the
            // lesion are refreshed against the first data view of the viewer.
            if (this.lesionManager != null && this.lesionManager.allowMeasurementsOnImage(image))
            {
                DataNode measurement = (DataNode)selectedOverlay.aspects(contextAspect).get(807);
                DataSet graphic = (DataSet)selectedOverlay.getAspect(contextAspect, 800);
                string text = graphic.getStringAt(Dicom.graphicLayer, 0, "");
                OverlayData.update(contextAspect, image, measurement, text, ContourUtils.getContourNumber(selectedOverlay));
                DataView dataView = ImageUtils.getFirstDataView(this.viewer);
                this.lesionManager.modifyLesion(dataView, graphic, selectedOverlay);
            }
        }
        
        /// <summary>
        /// Renumbers a contour through the index dialog and moves its lesion data from the old
        /// number to the new one.
        /// </summary>
        private void changeContourNumberMenuItem_Click(object sender, EventArgs e)
        {
            if (this.selectedOverlay == null)
            {
                return;
            }
            // Only overlays whose name equals Dicom.Graphic are renumbered.
            if (Dicom.Graphic.Equals(this.selectedOverlay.name()))
            {
                int currentIndex = ContourUtils.getContourNumber(this.selectedOverlay);
                int newIndex = this.getIndexDialog().getNewIndex(currentIndex);
                // Any returned index below 1 leaves the contour and lesion data unchanged.
                if (newIndex < 1)
                {
                    return;
                }
                DataSet graphic = (DataSet)selectedOverlay.getAspect(contextAspect, 800);                
                ContourUtils.setContourNumber(graphic, this.selectedOverlay, this.labelForGraphic, newIndex);
                DataNode image = (DataNode)this.selectedOverlay.aspects(contextAspect).get(806);                
                if (this.lesionManager != null && this.lesionManager.allowMeasurementsOnImage(image))
                {
                    DataView dataView = ImageUtils.getFirstDataView(this.viewer);
                    string text = graphic.getStringAt(Dicom.graphicLayer, 0, "");
                    DataNode measurement = (DataNode)this.selectedOverlay.aspects(contextAspect).get(807);                    
                    // Overlay data is updated for both the old and the new number, because each
                    // may now describe a different set of contours.
                    OverlayData.update(contextAspect, image, measurement, text, currentIndex);
                    OverlayData.update(contextAspect, image, measurement, text, newIndex);                    
                    // If a contour with the old number remains, its lesion is modified; otherwise
                    // the old-number lesion is removed, with a view name only for MPR images.
                    DataSet contour = this.lesionManager.getContour(dataView, text, currentIndex, this.viewer, image);
                    if (contour != null)
                    {
                        DataSet contourGraphic = (DataSet)contour.getAspect(contextAspect, 800);
                        this.lesionManager.modifyLesion(dataView, contourGraphic, contour);
                    }
                    else
                    {
                        string viewName = "";
                        if (ImageUtils.isMPRImage(image))
                        {
                            viewName = ImageUtils.viewName(image);
                        }
                        this.lesionManager.removeLesion(dataView, text, 2, currentIndex, viewName);
                    }                    
                    // Finally, the lesion for the renumbered graphic is modified under its new
                    // number.
                    this.lesionManager.modifyLesion(dataView, graphic, this.selectedOverlay);
                }
            }
        }
        
        /// <summary>
        /// Ensures the graphic has a label, creating and positioning one if needed, then opens a
        /// text editor at the label's anchor point with the current label text and the label
        /// character limit.
        /// </summary>
        [JavaFlags(4)]
        public virtual void editLabel(object viewer, DataSet graphic)
        {
            DataSet label = GraphicUtils.findLabel(graphic);
            if (label == null)
            {
                label = GraphicUtils.generateLabelForGraphic(graphic);                
                GraphicUtils.setLabelPosition(graphic);                
            }
            float[] labelPosition = (float[])label.get(Dicom.anchorPoint).toArray();
            DataSet contour = (DataSet)graphic.aspects(contextAspect).get(800);
            string labelText = ContourUtils.getGraphicLabel(contour, graphic, label);            
            lornevia.application.mirror.imaging.utilities.MirrorTextInset.Listener listener = new ObjectContextMenuCore.LabelEditor(graphic, label);
            MirrorTextInset editor = new MirrorTextInset((Viewer)viewer, labelText, labelPosition, GraphicUtils.getMaxLabelChars(), listener);
            // The editor is stored under aspect key 804 on the graphic. show() disables add/edit
            // while the key is present, and LabelEditor removes it when the edit completes.
            graphic.aspects(this.contextAspect).set(804, editor);
        }

        /// <summary>
        /// Creates the contour index dialog on first use and reuses the same instance afterwards.
        /// </summary>
        public virtual ContourIndexSelectorCLR getIndexDialog()
        {
            if (this.indexDialog == null)
            {
                this.indexDialog = new ContourIndexSelectorCLR();
            }
            return this.indexDialog;
        }

        /// <summary>
        /// Enables the lesion and overlay-data updates in the delete, undo, renumber and exclude
        /// handlers and the MPR check in show(); passing null disables them again.
        /// </summary>
        public virtual void setLesionManager(LesionManager lesionManager)
        {
            this.lesionManager = lesionManager;
        }

        /// <summary>
        /// Toggles the contour's include/exclude flag and keeps the label text in step with it.
        /// </summary>
        private void excludeROIMenuItem_Click(object sender, EventArgs e)
        {            
            DataSet contour = (DataSet)selectedOverlay.aspects(contextAspect).get(800);      
            //Toggle segmentation flag from INCLUDE(1) to EXCLUDE(0) and vice versa
            bool bCurrentFlagExclude = ((contour.getIntAt(1695094788, 0, 1) == 1) ? true : false);
            // An absent tag reads as 1, so the first toggle on such a contour writes 0. For
            // example, 1 becomes 0 and the exclude text is added, and 0 becomes 1 and the exclude
            // text is removed.
            contour.setAt(1695094788, 0, bCurrentFlagExclude ? 0 : 1);
            DataSet label = GraphicUtils.findLabel(selectedOverlay);
            // A graphic without a label only has its flag changed.
            if (label != null)
            {
                string labelText = label.getStringAt(Dicom.unformattedTextValue, 0, "");
                if (bCurrentFlagExclude)
                {
                    labelText = ContourUtils.addExcludeText(labelText);
                }
                else
                {
                    labelText = ContourUtils.removeExcludeText(labelText);
                }
                label.setAt(Dicom.unformattedTextValue, 0, labelText);
            }
            DataNode image = (DataNode)selectedOverlay.aspects(contextAspect).get(806);
            // With a lesion manager and an image that allows measurements, overlay data is
            // refreshed and the lesion is modified so it reflects the new flag.
            if (this.lesionManager != null && this.lesionManager.allowMeasurementsOnImage(image))
            {
                DataView dataView = ImageUtils.getFirstDataView(this.viewer);
                string text = contour.getStringAt(Dicom.graphicLayer, 0, "");
                DataNode measurement = (DataNode)selectedOverlay.aspects(contextAspect).get(807);
                OverlayData.update(contextAspect, image, measurement, text, ContourUtils.getContourNumber(selectedOverlay));
                this.lesionManager.modifyLesion(dataView, contour, selectedOverlay);
            }
        }
        
        /// <summary>
        /// Runs ObjectImpl.clone on this instance before returning the shallow copy from the base
        /// MemberwiseClone.
        /// </summary>
        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        // Fields
        private static lornevia.application.core.interfaces.Logger logger = lornevia.application.core.utilities.Log.getLogger("lornevia.application.mirror.imaging.utilities.ObjectContextMenu");
        private const string EXCLUDEROI_PREFERENCE = "ExcludeROIs";
        private const bool EXCLUDEROI_DEFAULT = true;
        private ContextMenu objContextMenu;
        private MenuItem showMeasurementsMenuItem;
        private MenuItem deleteObjectMenuItem;
        private MenuItem showHideLabelMenuItem;
        private MenuItem menuItem1;
        private MenuItem addEditLabelMenuItem;
        private MenuItem undoRoiEditMenuItem;
        private MenuItem changeContourNumberMenuItem;        
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Set by show() and read by every click handler; a handler run before any show() finds it
        /// null.
        /// </summary>
        private DataSet selectedOverlay = null;
        /// <summary>
        /// Label found for the selected overlay in the non-text branch of show(); it can be null,
        /// and it keeps its previous value after a text object is shown.
        /// </summary>
        private DataSet labelForGraphic = null;
        /// <summary>
        /// True when the selected overlay is a text object rather than a graphic; it chooses the
        /// branch in the add/edit, delete and colour handlers.
        /// </summary>
        private bool text = false;
        private string lastMeasMode;
        /// <summary>
        /// Resolved from the context broker at construction and used to read and write aspects on
        /// overlays.
        /// </summary>
        private readonly ContextAspectFactory contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
        private Viewer viewer = null;
        private KernelInteractor interactor;
        private ObjectContextMenuCore core;        
        private ContourIndexSelectorCLR indexDialog = null;
        private LesionManager lesionManager = null;
        private MenuItem excludeROIMenuItem;
        private LocaleResourceManager lrm;
        private bool showExclueROIs;
    }
}
