/*
 * Adds Windows Forms drag-and-drop handling on top of DataDropCore. Adding a FormsViewer makes it
 * a drop target and wires it to the enter and drop handlers, and removing it unwires them. On drag
 * enter, a DataSource payload is checked with validData to choose the Copy or None effect. On
 * drop, the payload is passed to updateOutputThumbnailPin, or a localized error is shown if the
 * dropped data is not a DataSource.
 */
using System;
using lornevia.core;
using lornevia.util;
using lornevia.imaging.viewer;
using lornevia.application.mirror.imaging.utilities;
using System.Reflection;
using lornevia.data.model;
using lornevia.data;
using System.Windows.Forms;

namespace lornevia.application.mirror.ui.datadrop
{
    public class DataDropCLR : lornevia.application.mirror.ui.datadrop.DataDropCore
    {
        public DataDropCLR() : base()
        {
        }


        // Need a special treatment for a viewer, basically perform additional task viewers
        public override void addViewer(lornevia.imaging.viewer.Viewer viewer)
        {
            base.addViewer(viewer);
            // The base registration runs first for every viewer; only FormsViewer instances also
            // get drop handling.
            if (viewer is lornevia.imaging.viewer.FormsViewer)
            {
                FormsViewer formsViewer = (FormsViewer)viewer;
                formsViewer.AllowDrop = true;
                formsViewer.DragEnter += new DragEventHandler(viewerDragEnter);
                formsViewer.DragDrop += new DragEventHandler(viewerDragDrop);
            }


        }
        public override void removeViewer(lornevia.imaging.viewer.Viewer viewer)
        {
            base.removeViewer(viewer);
            if (viewer is lornevia.imaging.viewer.FormsViewer)
            {
                FormsViewer formsViewer = (FormsViewer)viewer;
                // Removing a newly created delegate still detaches the handler added in addViewer,
                // because delegates compare equal when their target and method match.
                formsViewer.DragEnter -= new DragEventHandler(viewerDragEnter);
                formsViewer.DragDrop -= new DragEventHandler(viewerDragDrop);
            }
        }
        public virtual void viewerDragEnter(object sender, DragEventArgs e)
        {
            // If the data has no "DataSource" format, the payload is not a DataSource, or the
            // sender is not a FormsViewer, e.Effect is left unchanged.
            if (e.Data.GetDataPresent("DataSource"))
            {
                IDataObject data = e.Data;
                Object obj = data.GetData("DataSource");
                if (obj is DataSource)
                {
                    DataSource existingData = (DataSource)obj;
                    if (sender is FormsViewer)
                    {
                        FormsViewer viewer = (FormsViewer)sender;

                        // Accept only if valid
                        if (validData(viewer, existingData))
                        {
                            e.Effect = DragDropEffects.Copy;
                        }
                        else
                        {
                            e.Effect = DragDropEffects.None;
                        }
                    }
                }

            }
        }
        public virtual void viewerDragDrop(object sender, DragEventArgs e)
        {

            IDataObject data = e.Data;
            // There is no presence check here: GetData yields null when the format is absent,
            // which fails the type test and leads to the error branch.
            Object obj = data.GetData("DataSource");
            if (obj is DataSource)
            {
                DataSource existingData = (DataSource)obj;
                // A DataSource dropped on a sender that is not a FormsViewer is ignored and no
                // message is shown.
                if (sender is FormsViewer)
                {
                    FormsViewer viewer = (FormsViewer)sender;

                    updateOutputThumbnailPin(viewer, existingData);

                }
            }
            else
            {
                // The error text comes from the locale resource manager bound in the context
                // broker, read from this assembly's UIdatadropRes resources.
                LocaleResourceManager rm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");

                String errorMessage = rm.getStringResource(Assembly.GetExecutingAssembly(),
                      "lornevia.application.mirror.ui.datadrop.resources.UIdatadropRes", "DataErrorMsg");
                lornevia.application.mirror.imaging.utilities.UiUtils.displayError(errorMessage);
            }
        }
    }
}
