/*
 * Turns a viewer's image series and an MPR plane graphic into inputs for contour segmentation, and
 * writes the resulting contours back as presentation-state annotations. The nested InputStack
 * copies the viewer's first data view into a location-sorted view. Its constructor reads geometry
 * (pixel spacing, orientation matrix, stack extent) once from the first and last sorted images.
 * getZStack and getStack reuse that cached geometry, convert pixels through the presentation LUT
 * and give each image a z position in pixel-spacing steps from the last sorted slice.
 * createContours walks a stack index by index alongside the sorted view and adds one annotation
 * per contoured image to that image's presentation state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using lornevia.application.mirror.imaging.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.application.mirror.data.comparators;
using lornevia.application.imaging.utilities;
using lornevia.toolkit.utility;
using Lornevia.Segmentation.Framework;
using Lornevia.Segmentation.LesionContouring;
using DICOMTags = lornevia.data.dicom.Dicom;

namespace lornevia.application.mirror.ui.mprsegment
{
    public partial class ContourGenerator : java.lang.Runnable
    {
        /// <summary>
        /// Resolves the imaging context aspect from the context broker once here;
        /// InputStack.getStack later uses it to reach the aspects of a graphic.
        /// </summary>
        public ContourGenerator(DataSet graphic, DataSet graphic2, Viewer viewer, ContourGenerator.Listener listener)
        {
            this.listener = listener;
            this.contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
            this.graphic = graphic;
            this.graphic2 = graphic2;
            this.viewer = viewer;
        }

        /// <summary>
        /// Geometry and pixel source for one viewer's series; every field is set in the constructor
        /// and only read afterwards.
        /// </summary>
        private class InputStack
        {
            private int cols;

            private int rows;

            /// <summary>
            /// Only the first element is used, as the sampling step both in-plane and along the
            /// stack, so resampled images are treated as isotropic at that spacing.
            /// </summary>
            private double[] pixelSpacing;

            /// <summary>
            /// Built from the first image's orientation; getStack also reads its row(2) alongside
            /// the two orientation rows.
            /// </summary>
            private Matrix matrix2D;

            /// <summary>
            /// Position of the last sorted image in matrix2D coordinates; z indices and plane
            /// offsets are measured from here.
            /// </summary>
            private Vector stackTop;

            private DataView sortedDataView;

            /// <summary>
            /// Number of pixel-spacing steps between the first and last sorted slice, used as the
            /// height of the image getStack builds.
            /// </summary>
            private int stackZSize;

            private ContourGenerator _enclosing;

            public InputStack(ContourGenerator _enclosing, Viewer viewer)
            {
                this._enclosing = _enclosing;
                // Copies each image with its presentation into a new viewlet so the sort applies
                // to the copy.
                DataView originalDataView = ImageUtils.getFirstDataView(viewer);
                DataViewlet viewlet = new DataViewlet();
                for (int i = 0; i < originalDataView.length(0); i++)
                {
                    DataNode image = originalDataView.image(new DataPoint(i));
                    DataNode presentation = originalDataView.presentation(image);
                    viewlet.put(image, presentation);
                }
                // Orders the copy by location; index 0 and the last index below are the two ends
                // of the stack.
                viewlet.setComparator(new ComparatorLocation(false));
                this.sortedDataView = viewlet;
                DataNode image0 = viewlet.image(new DataPoint(0));
                // Falls back to 1 x 1 when the spacing is missing.
                this.pixelSpacing = ImagingUtility.getPixelSpacing(image0, new double[] { 1, 1 });
                double[] iopArray = (double[])image0.get(DICOMTags.ImageOrientationPatient).toArray();
                Vector iop0 = new Vector(iopArray[0], iopArray[1], iopArray[2]);
                Vector iop1 = new Vector(iopArray[3], iopArray[4], iopArray[5]);
                iop0.normalize();
                iop1.normalize();
                // Orthonormalizes the two direction vectors against each other before the matrix
                // is built, so later projections use perpendicular axes.
                iop0.orthonormalize(iop1);
                this.matrix2D = new Matrix(iop0, iop1);
                // Rows and columns default to 256 when absent.
                this.rows = image0.getIntAt(DICOMTags.Rows, 0, 256);
                this.cols = image0.getIntAt(DICOMTags.Columns, 0, 256);
                double[] ippArray = (double[])image0.get(DICOMTags.ImagePositionPatient).toArray();
                Vector ipp = new Vector(ippArray[0], ippArray[1], ippArray[2]);
                Vector topIPP = Vector.multiply(matrix2D, ipp);
                DataNode image1 = viewlet.image(new DataPoint(viewlet.length(0) - 1));
                double[] lippArray = (double[])image1.get(DICOMTags.ImagePositionPatient).toArray();
                Vector lipp = new Vector(lippArray[0], lippArray[1], lippArray[2]);
                this.stackTop = Vector.multiply(matrix2D, lipp);

                // Example: first slice at projected z 0, last at z 100, spacing 0.7 gives 100 /
                // 0.7 = 142.86, rounded up to 143.
                this.stackZSize = (int)System.Math.Round(System.Math.Ceiling((stackTop.z() - topIPP.z()) / pixelSpacing[0]));

            }

            /// <summary>
            /// Returns one modality-converted image per sorted slice, in sorted order and without
            /// contours; its indices line up with sortedDataView, which createContours relies on.
            /// </summary>
            public virtual System.Collections.Generic.List<SegmentedMprImage> getZStack()
            {
                System.Collections.Generic.List<SegmentedMprImage> zStack = new System.Collections.Generic.List<SegmentedMprImage>();
                for (int t = 0; t < sortedDataView.length(0); t++)
                {
                    DataNode dataNode = sortedDataView.image(new DataPoint(t));
                    DataNode presentationState = sortedDataView.presentation(dataNode);
                    // Uses the first item of the presentation's modality transform sequence, or
                    // null if there is none.
                    DataSet presentationLUT = presentationState.getDataSetAt(Dicom.modalityGlTrafoSequence, 0, null);
                    ContourUtils.Image2Modality image2ModalityPresentationLUT = new ContourUtils.Image2Modality(presentationLUT, dataNode);

                    // apply presentation LUT
                    Image2D image = image2ModalityPresentationLUT.clone2modality();

                    double[] ippArray = (double[])dataNode.get(DICOMTags.ImagePositionPatient).toArray();
                    Vector ipp = new Vector(ippArray[0], ippArray[1], ippArray[2]);

                    Vector newIPP = Vector.multiply(matrix2D, ipp);

                    // The z index counts spacing steps back from the last slice: that slice gets
                    // 0, and a slice whose projected z is 7 below stackTop at spacing 0.5 gets 14.
                    zStack.Add(new SegmentedMprImage(image, (stackTop.z() - newIPP.z()) / pixelSpacing[0], null));
                }

                return zStack;
            }

            /// <summary>
            /// Resamples the MPR plane referenced by graphic into one image that is rows (isXDir)
            /// or cols wide and stackZSize high, and maps the graphic's outline into that image's
            /// pixel grid.
            /// </summary>
            public virtual System.Collections.Generic.List<SegmentedMprImage> getStack(DataSet graphic,
                                                                                        bool isXDir)
            {
                // new stack
                int newStackX = this.stackZSize;
                int newStackZ = isXDir ? this.rows : this.cols;
                Vector transform0 = this.matrix2D.row(0);
                Vector transform1 = this.matrix2D.row(1);
                Vector transform2 = this.matrix2D.row(2);

                Vector newTransform1;
                Vector newTransform2;

                // In both cases the new frame negates row 2 of matrix2D; the in-plane direction is
                // either the negated row 0 or row 1 unchanged.
                if (isXDir)
                {
                    newTransform1 = transform0.scale(-1);
                    newTransform2 = transform2.scale(-1);
                }
                else
                {
                    newTransform1 = transform1;
                    newTransform2 = transform2.scale(-1);
                }

                // The third axis comes from the cross product of the two chosen ones and is then
                // orthonormalized, so newMatrix3D projects onto perpendicular axes.
                Vector newTransform0 = newTransform2.vectorproduct(newTransform1);
                newTransform0.normalize();
                newTransform0.orthonormalize(newTransform2); 

                Matrix newMatrix3D = new Matrix(newTransform0, newTransform2);

                // Aspect entries 806 and 807 of the graphic give the plane section and the image
                // whose LUT is used; the first BasePlane under the section supplies the plane's
                // directions and origin.
                DataNode planeSection = (DataNode)graphic.aspects(this._enclosing.contextAspect).get(806);
                DataSet basePlane = (DataSet)planeSection.select(".//volume:BasePlane")[0];

                double[] dirAxisArray = (double[])basePlane.get(537350423).toArray();
                Vector dirAxis = new Vector(dirAxisArray);

                double[] dirOrthonormalArray = (double[])basePlane.get(537350424).toArray();
                Vector dirOrthonormal = new Vector(dirOrthonormalArray);
                dirOrthonormal.normalize();

                // Same construction as for the new frame: the cross product of the two stored
                // directions gives the axis paired with dirOrthonormal.
                Vector projectAxisVector = dirOrthonormal.vectorproduct(dirAxis);
                projectAxisVector.normalize();
                projectAxisVector.orthonormalize(dirOrthonormal);

                Matrix projectMatrix3D = new Matrix(projectAxisVector, dirOrthonormal);

                double[] originArray = (double[])basePlane.get(537350422).toArray();
                Vector origin = new Vector(originArray[0], originArray[1], originArray[2]);

                int originalRows = planeSection.getIntAt(DICOMTags.Rows, 0, 256);
                int originalColumns = planeSection.getIntAt(DICOMTags.Columns, 0, 256);

                // Centres the target window inside the source plane. Example: 512 source columns
                // and a 256-wide target give cropX = 128; a source narrower than the target gives
                // 0.
                int cropX = System.Math.Max(0, (originalColumns - newStackZ) / 2);
                int cropY = System.Math.Max(0, (originalRows - newStackX) / 2);

                DataNode image = (DataNode)graphic.aspects(this._enclosing.contextAspect).get(807);
                DataSet presentationLUT = image.getDataSetAt(Dicom.modalityGlTrafoSequence, 0, null);
                // The LUT comes from entry 807 but is applied to the pixel data of the plane
                // section.
                ContourUtils.Image2Modality image2ModalityPresentationLUT = new ContourUtils.Image2Modality(presentationLUT, planeSection);
                Image2D baseImage = image2ModalityPresentationLUT.clone2modality();

                // Target pixels that no source pixel maps onto keep the values the new image was
                // created with.
                Image2D newImage = new Image2D(newStackZ, newStackX);

                // Corner of the source plane: origin is taken as its centre, stepping back half
                // the width along projectAxisVector and half the height along dirOrthonormal, in
                // pixelSpacing[0] units.
                Vector newOrigin = origin.subtract(projectAxisVector.scale(originalColumns * this.pixelSpacing[0] / 2)).subtract(
                        dirOrthonormal.scale(originalRows * this.pixelSpacing[0] / 2));
                // Matching corner in the new frame, so projected coordinates start near zero.
                Vector projectionOriginForImage = origin.subtract(newTransform0.scale(originalColumns * this.pixelSpacing[0] / 2)).subtract(
                        newTransform2.scale(originalRows * this.pixelSpacing[0] / 2));

                Matrix projectMatrix3DTransposed = projectMatrix3D.transpose();
                // Forward mapping: each source pixel goes to world coordinates, then into the new
                // frame in pixel units, rounded and shifted by the crop. When several source
                // pixels round to one target, the last in u-then-v order wins.
                for (int u = 0; u < originalColumns; u++)
                {
                    for (int v = 0; v < originalRows; v++)
                    {
                        Vector imageCoords = new Vector(u, v, 0);
                        Vector globalCoords = Vector.multiply(projectMatrix3DTransposed, imageCoords.scale(pixelSpacing[0])).add(newOrigin);
                        Vector projection = Vector.multiply(newMatrix3D, globalCoords.subtract(projectionOriginForImage)).scale(1 / pixelSpacing[0]);
                        int posx = (int)java.lang.Math.round(projection.x()) - cropX;
                        int posy = (int)java.lang.Math.round(projection.y()) - cropY;
                        if ((posx >= 0) && (posx < newStackZ) && (posy >= 0) && (posy < newStackX))
                        {
                            newImage[posx, posy] = baseImage[u, v];
                        }
                    }
                }

                // Outline points are read as x,y pairs; an odd trailing value is dropped by the
                // integer division.
                float[] xy = (float[])graphic.get(Dicom.graphicData).toArray();
                PointF[] contourData = new PointF[xy.Length / 2];

                // calculate contourData
                for (int i = 0; i < contourData.Length; i++)
                {
                    Vector point = new Vector(xy[2 * i], xy[2 * i + 1], 0);

                    // Each point goes through the same transforms, rounding and crop as the
                    // pixels, so the outline lines up with newImage in whole-pixel positions.
                    Vector point3D = Vector.multiply(projectMatrix3DTransposed, point.scale(pixelSpacing[0])).add(newOrigin);

                    Vector contourPoint = Vector.multiply(newMatrix3D, point3D.subtract(projectionOriginForImage)).scale(1 / pixelSpacing[0]);

                    int posx = (int)java.lang.Math.round(contourPoint.x()) - cropX;
                    int posy = (int)java.lang.Math.round(contourPoint.y()) - cropY;
                    contourData[i] = new PointF(posx, posy);
                }
                SegmentedItem segItem = new SegmentedItem(contourData);

                // The plane origin's offset from stackTop along x or y of matrix2D, in spacing
                // steps, places this image across the series.
                Vector planeCoordinates = Vector.multiply(matrix2D, origin);

                double zIndex;
                if (isXDir)
                {
                    zIndex = (planeCoordinates.x() - this.stackTop.x()) / pixelSpacing[0];
                }
                else
                {
                    zIndex = (planeCoordinates.y() - this.stackTop.y()) / pixelSpacing[0];
                }

                SegmentedMprImage baseMprImage = new SegmentedMprImage(newImage, zIndex, segItem);

                // The returned list always holds exactly one image.
                List<SegmentedMprImage> stack = new List<SegmentedMprImage>();
                stack.Add(baseMprImage);
                return stack;
            }

            /// <summary>
            /// Writes each contour in zStack into the presentation of the image at the same index
            /// in sortedDataView; zStack needs at least as many entries as the sorted view, or the
            /// indexer throws.
            /// </summary>
            public virtual void createContours (List<SegmentedMprImage> zStack,
                                                            DataSet graphicAnnotation,
                                                            DataSet graphic)
            {
                string layerId = graphicAnnotation.getStringAt(DICOMTags.graphicLayer, 0, "");
                for (int layerNumber = 0; layerNumber < this.sortedDataView.length(0); layerNumber++)
                {
                    SegmentedMprImage segMprImageData = zStack[layerNumber];

                    PointF[] contourData = segMprImageData.Contour;
                    // Images with no contour or only one point are skipped.
                    if ((contourData != null) && (contourData.Length > 1))
                    {
                        // Works on copies so the passed annotation and graphic stay unchanged as
                        // templates for every layer.
                        DataSet copyGraphicAnnotation = (DataSet)graphicAnnotation.copy();
                        DataSet copyGraphic = (DataSet)graphic.copy();


                        //set data
                        float[] contourDataFloat = new float[contourData.Length * 2];
                        for (int c = 0; c < contourData.Length; c++)
                        {
                            contourDataFloat[2 * c] = contourData[c].X;
                            contourDataFloat[2 * c + 1] = contourData[c].Y;
                        }
                        copyGraphic.set(Dicom.graphicData, contourDataFloat);
                        copyGraphic.setAt(Dicom.numberOfGraphicPoints, 0, contourData.Length);
                        copyGraphicAnnotation.set(DICOMTags.GraphicObjectSequence, copyGraphic);
                        DataNode pLabels = this.sortedDataView.presentation(new DataPoint(layerNumber));
                        // The ID is generated from the target presentation before that
                        // presentation is modified.
                        copyGraphicAnnotation.setAt(Dicom.graphicAnnotationId, 0, GraphicUtils.generateGraphicAnnotationID(pLabels));
                        // Layer lookup, optional layer creation and the annotation insert all
                        // happen between beginUpdate and endUpdate.
                        pLabels.beginUpdate();
                        DataEntity[] dataEntity = pLabels.select(".//dicom:GraphicLayer[dicom:graphicLayer='" + layerId + "']");
                        // Adds the layer only when the presentation has none with this ID, so
                        // repeated contours on one image share it; a new layer gets order 1 and
                        // 0xffff in all three display color components.
                        if ((dataEntity == null) || (dataEntity.Length == 0))
                        {
                            DataSet presentationStateLayer = ContextBroker.infospace().createDataSet(Dicom.GraphicLayer);
                            presentationStateLayer.setAt(DICOMTags.graphicLayer, 0, layerId);
                            presentationStateLayer.setAt(DICOMTags.GraphicLayerOrder, 0, 1);
                            presentationStateLayer.setAt(DICOMTags.GraphicLayerRecommendedDisplayRGBValue, 0, 0xffff);
                            presentationStateLayer.setAt(DICOMTags.GraphicLayerRecommendedDisplayRGBValue, 1, 0xffff);
                            presentationStateLayer.setAt(DICOMTags.GraphicLayerRecommendedDisplayRGBValue, 2, 0xffff);
                            pLabels.add(DICOMTags.GraphicLayerSequence, presentationStateLayer);
                        }
                        pLabels.add(DICOMTags.GraphicAnnotationSequence, copyGraphicAnnotation);
                        pLabels.endUpdate();
                        // The attachment index is set only when the annotation carries a text
                        // object sequence item.
                        DataSet annotationUnits = copyGraphicAnnotation.getDataSetAt(Dicom.textObjectSequence, 0, null);
                        if (annotationUnits != null)
                        {
                            ContourUtils.setAttachmentIndex(copyGraphic, annotationUnits);
                        }

                    }
                }
            }
        }

        public interface Listener : java.util.EventListener
        {
            /// <summary>
            /// Receives the viewer, the layer ID and a contour count.
            /// </summary>
            void contoursGenerated(Viewer viewer, string layerId, int contourNumber);
        }

        private static string defaultSegmentParamName;

        private ContourGenerator.Listener listener;

        private ContextAspectFactory contextAspect;

        private DataSet graphic;

        private DataSet graphic2;

        private Viewer viewer;
    }
}
