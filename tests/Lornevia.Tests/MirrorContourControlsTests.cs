using System;
using System.Linq;
using lornevia.application.mirror;
using lornevia.application.mirror.imaging.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The review page's contour controls (beside the layer, lesion and measure controls) on the loaded
    /// series, as the review protocol and the viewing controls wire them.
    /// </summary>
    public class MirrorContourControlsTests : IDisposable
    {
        public MirrorContourControlsTests()
        {
            MirrorProductTests.Unbind();
        }

        public void Dispose()
        {
            MirrorProductTests.Unbind();
        }

        /// <summary>
        /// alice's contour (number 1, on her layer) on the first image of the loaded series, selected in the viewer's
        /// graphic annotation interactor (the page's, which the review protocol joins to the viewer and the panel's
        /// interactor port), as the interactor selects a contour it hits. The panel's Next Image
        /// (offered only with the refused "contouring.base" licence: its click is driven just behind that check)
        /// propagates it to the series' second image: that image's presentation gets a contour annotation on alice's
        /// layer, holding the propagated outline and its label, and alice is told of no failure.
        /// </summary>
        [Fact]
        public void NextImagePropagatesTheSelectedContourToTheSeriesNextImage()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            IResponse product = MirrorReviewTests.Review(2, out page);
            object controls = Ui.Call(() => page.getObjects().get("ContourControls"));
            Assert.True(Ui.Until(() => ((Portal)controls).port("#ProductPort").containsWire(product)), "the contour controls have no product");
            lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer)Ui.Call(() => page.getObjects().get("Viewer"));
            DataView view = Ui.Call(() => ImageUtils.getFirstDataView(viewer));
            Func<int, string[]> contours = image => Ui.Call(() =>
            {
                DataSet presentation = view.presentation(new DataPoint(image));
                return Enumerable.Range(0, presentation.sizeOf(Dicom.graphicAnnotationSequence, 0)).Select(i => presentation.getDataSetAt(Dicom.graphicAnnotationSequence, i))
                    .Where(a => "contour".Equals(a.getStringAt(lornevia.application.data.PrivateAttributes.graphicElementType, 0, null)))
                    .Select(a => a.getStringAt(Dicom.graphicLayer, 0, "")).ToArray();
            });
            Assert.Empty(contours(1));
            using (MirrorProductTests.Dialogs dialogs = new MirrorProductTests.Dialogs("OK"))
            {
                Ui.Call(() =>
                {
                    DataNode image = view.image(new DataPoint(0));
                    DataSet presentation = view.presentation(image);
                    DataSet annotation = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
                    annotation.setAt(Dicom.graphicLayer, 0, "Lesion@alice");
                    annotation.setAt(lornevia.application.data.PrivateAttributes.graphicElementType, 0, "contour");
                    DataSet contour = ImagingTests.Graphic("POLYGON", 4, 4, 11, 4, 11, 11, 4, 11);
                    contour.setAt(lornevia.application.data.PrivateAttributes.contourNumber, 0, 1);
                    annotation.add(Dicom.graphicObjectSequence, contour);
                    presentation.add(Dicom.graphicAnnotationSequence, annotation);

                    // the page's graphic annotation interactor, which the protocol joins to the viewer and the panel
                    lornevia.application.mirror.imaging.interactors.GraphicAnnotationExt interactor = (lornevia.application.mirror.imaging.interactors.GraphicAnnotationExt)page.getObjects().get("GraphicAnnotation");
                    Assert.True(((Portal)controls).port("#InteractorPort").containsWire(interactor));
                    Assert.True(viewer.port("#InteractorPort").containsWire(interactor));
                    // alice clicks the contour: the interactor links it to its annotation, image, presentation and viewer, and selects it.
                    Context imaging = (Context)ContextBroker.bindToObject("#ImagingContext");
                    contour.setAspect(imaging, ContourUtils.CONTOURED_OVERLAY, annotation);
                    contour.setAspect(imaging, ContourUtils.CURRENT_IMAGE, image);
                    contour.setAspect(imaging, ContourUtils.CURRENT_PRESENTATION, presentation);
                    annotation.setAspect(annotation, ContourUtils.MAIN_VIEWER, viewer);
                    lornevia.application.imaging.utilities.GraphicUtils.selectOverlay(interactor.getModel(), contour);

                    // Next Image stays off without the licence.
                    Assert.False(((System.Windows.Forms.Button)controls.GetType().GetField("nextImageButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(controls)).Enabled);
                    controls.GetType().GetMethod("nextImageButton_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(controls, new object[] { null, EventArgs.Empty });
                });
                lornevia.application.mirror.ui.contourcontrols.ContourControlsCore core = (lornevia.application.mirror.ui.contourcontrols.ContourControlsCore)controls.GetType()
                    .GetField("core", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(controls);
                // (the panel tells alice when the propagation brings no contour back; the dialogs answer it)
                Assert.True(Ui.Until(() => !core.inProgress() && !System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Any(f => f.GetType().Name.Contains("MessageBox"))), "the propagation did not finish");
                Assert.Empty(dialogs.Texts());
            }
            Assert.Equal(new[] { "Lesion@alice" }, contours(1));
            Ui.Call(() =>
            {
                DataSet annotation = Enumerable.Range(0, view.presentation(new DataPoint(1)).sizeOf(Dicom.graphicAnnotationSequence, 0))
                    .Select(i => view.presentation(new DataPoint(1)).getDataSetAt(Dicom.graphicAnnotationSequence, i))
                    .Single(a => "contour".Equals(a.getStringAt(lornevia.application.data.PrivateAttributes.graphicElementType, 0, null)));
                Assert.Equal("POLYGON", annotation.getDataSetAt(Dicom.graphicObjectSequence, 0).getStringAt(Dicom.graphicType, 0, null));
                Assert.Equal(1, annotation.sizeOf(Dicom.textObjectSequence, 0));
            });
        }

        /// <summary>
        /// A second viewer (the page's left viewer) connected to the contour controls in the slot after the review viewer's,
        /// then disconnected: the series after the current one can no longer be contoured.
        /// </summary>
        [Fact]
        public void NoNextSeriesAfterTheViewerAboveWasDisconnected()
        {
            lornevia.application.imaging.viewpage.ProtocolPage page;
            MirrorReviewTests.Review(1, out page);
            object controls = Ui.Call(() => page.getObjects().get("ContourControls"));
            lornevia.application.mirror.ui.contourcontrols.ContourControlsCore core = (lornevia.application.mirror.ui.contourcontrols.ContourControlsCore)controls.GetType()
                .GetField("core", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(controls);
            Assert.False(Ui.Call(() =>
            {
                lornevia.imaging.viewer.Viewer left = (lornevia.imaging.viewer.Viewer)page.getObjects().get("LeftViewer");
                ((Portal)controls).port("#ViewerPort").connect("1", left);
                ((Portal)controls).port("#ViewerPort").disconnect(left);
                return core.canPropagateToNextSeries();
            }));
        }
    }
}
