/*
 * Converts between RT structure set contours and presentation-state graphic annotations, in both
 * directions. importContours keeps only the supplied structure sets whose referenced-frame tree
 * names the given image. For each of those it draws every closed planar contour of each target
 * ROI, chosen by name against the RTTargetContours preference, as a pixel-space polygon on a
 * per-ROI graphic layer. merge goes the other way: for each data point it takes the polygon
 * graphics on one layer, maps them back to patient coordinates and writes them into the structure
 * set named after that layer. On that path it creates the reference tree, ROI and ROI contour
 * entries as needed. The import path shares static state, the target names and the current user,
 * which importContours sets before its helpers read it.
 */
using System;
using java.util;
using System.Collections.Generic;
using lornevia.application.core;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.application.imaging.utilities;
using lornevia.application.services;
using lornevia.application.imaging;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using lornevia.imaging;
using lornevia.toolkit.utility;
using com.ms.vjsharp.lang;
using Vector = lornevia.toolkit.utility.Vector;
namespace lornevia.application.mirror.data.utilities
{
	/// <summary>
	/// Apart from the two static fields filled on each importContours call, the methods keep no
	/// state, and those fields are shared by every caller of the class, including callers on other
	/// threads.
	/// </summary>
	public class RTUtils
	{
		/// <summary>
		/// Resolved once, when the class is first used; addContour passes it to setAspect to link
		/// each new graphic to its annotation.
		/// </summary>
		private static readonly ContextAspectFactory contextAspect = (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");
		/// <summary>
		/// Preference key read on each importContours call; its value is a '/'-separated list of
		/// substrings matched against ROI names.
		/// </summary>
		public const string RTTARGETCONTOURS_PREFERENCE = "RTTargetContours";
		public const string RTTARGETCONTOURS_DEFAULT = "tumor/target/ctv/gtv";
		/// <summary>
		/// Set at the start of each public importContours call and read by the private import
		/// helper when it builds layer ids.
		/// </summary>
		private static string currentUser;
		/// <summary>
		/// A preference entry equal to this, in any letter case, makes isTargetROI accept every ROI
		/// name.
		/// </summary>
		public const string ALL_CONTOURS = "all";
		/// <summary>
		/// Null until the first importContours call; isTargetROI iterates it directly, so it relies
		/// on that call having run first.
		/// </summary>
		private static string[] targetContourNames;

		/// <summary>
		/// Private attribute keys used on annotations and graphics; merge reads back the kind, line
		/// and skip keys under the same numbers that addContour writes.
		/// </summary>
		private const int ANNOTATION_KIND = 0x65091800;
		private const int ANNOTATION_ID = 0x20011048;
		private const int LINE_STYLE = 0x20011046;
		private const int GRAPHIC_FILLED = 0x20011055;
		private const int GRAPHIC_SKIP_MARKER = 0x20011071;
		/// <summary>
		/// addContour writes the ROI value; merge accepts both ROI and arrow annotations when they
		/// lack the kind key.
		/// </summary>
		private const int GRAPHIC_ANNOTATION_TYPE_ROI = 0;
		private const int GRAPHIC_ANNOTATION_TYPE_ARROW = 1;

		private static bool isRTStructureSet(DataNode node)
		{
			// A missing SOP Class UID reads as an empty string and so gives false; the comparison
			// with the fixed UID ignores case.
			string sopClassUID = node.getStringAt(Dicom.SOPClassUID, 0, "");
			bool is_RTStructureSet = StringImpl.equalsIgnoreCase(sopClassUID, "1.2.840.10008.5.1.4.1.1.481.3");
			return is_RTStructureSet;
		}

		/// <summary>
		/// Descends through the referenced frame of reference, then RT referenced study, then
		/// series, then contour image items, entering only items whose UID matches the image's own,
		/// and returns true at the first contour image naming the image.
		/// </summary>
		private static bool hasReference(DataSet rtStructureSet, DataNode image)
		{
			// The series, study and UIDs below are all read from the normalized image and its
			// ancestors.
			image = DataModelUtil.getImageFromImage(image);
			DataNode series = DataModelUtil.getSeriesFromImage(image);
			DataNode study = series.getParent();
			string frameOfReferenceUid = series.getStringAt(Dicom.FrameOfReferenceUID, 0, "");
			string seriesUid = series.getStringAt(Dicom.SeriesInstanceUID, 0, "");
			string studyInstanceUid = study.getStringAt(Dicom.StudyInstanceUID, 0, "");
			string sopInstanceUid = image.getStringAt(Dicom.SOPInstanceUID, 0, "");
			if (rtStructureSet.contains(Dicom.referencedFrameOfReferenceSequence))
			{
				for (int i = 0; i < rtStructureSet.sizeOf(Dicom.referencedFrameOfReferenceSequence); i++)
				{
					DataSet f = rtStructureSet.getDataSetAt(Dicom.referencedFrameOfReferenceSequence, i);
					string frameInstanceUID = f.getStringAt(Dicom.FrameOfReferenceUID, 0, "");
					// match frame of reference UID
					if (StringImpl.equalsIgnoreCase(frameInstanceUID, frameOfReferenceUid) && f.contains(Dicom.RTReferencedStudy))
					{
						for (int j = 0; j < f.sizeOf(Dicom.RTReferencedStudy); j++)
						{
							DataSet s = f.getDataSetAt(Dicom.RTReferencedStudy, j);
							// The study UID is held under Referenced SOP Instance UID here, the
							// same key updateRTReferencedStudy writes it to.
							string rtStudyInstanceUID = s.getStringAt(Dicom.ReferencedSOPInstanceUID, 0, "");
							// match study UID
							if (StringImpl.equalsIgnoreCase(rtStudyInstanceUID, studyInstanceUid) && s.contains(Dicom.RTReferencedSeries))
							{
								for (int k = 0; k < s.sizeOf(Dicom.RTReferencedSeries); k++)
								{
									DataSet r = s.getDataSetAt(Dicom.RTReferencedSeries, k);
									string reSeriesInstanceUID = r.getStringAt(Dicom.SeriesInstanceUID, 0, "");
									// match series UID
									if (StringImpl.equalsIgnoreCase(reSeriesInstanceUID, seriesUid) && r.contains(Dicom.ContourImageSequence))
									{
										for (int m = 0; m < r.sizeOf(Dicom.ContourImageSequence); m++)
										{
											DataSet c = r.getDataSetAt(Dicom.ContourImageSequence, m);
											string referencedUid = c.getStringAt(Dicom.ReferencedSOPInstanceUID, 0, "");
											// match image UID
											if (StringImpl.equalsIgnoreCase(referencedUid, sopInstanceUid))
												return true;
										}
									}
								}
							}
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// True when any Contour Image Sequence item names the image's SOP Instance UID, compared
		/// case-insensitively; a contour without that sequence never matches.
		/// </summary>
		private static bool hasContourReference(DataNode image, DataSet contour)
		{
			if (contour.contains(Dicom.ContourImageSequence))
			{
				string sopInstanceUid = image.getStringAt(Dicom.SOPInstanceUID, 0, "");
				for (int i = 0; i < contour.sizeOf(Dicom.ContourImageSequence); i++)
				{
					DataSet contourImage = contour.getDataSetAt(Dicom.ContourImageSequence, i);
					string uid = contourImage.getStringAt(Dicom.ReferencedSOPInstanceUID, 0, "");
					if (StringImpl.equalsIgnoreCase(uid, sopInstanceUid))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Adds to the presentation the contours of the target ROIs (preference RTTargetContours,
		/// names separated by '/') of each RT structure set in the list that references the image.
		/// The layers are named for the current user, when one is logged in.
		/// </summary>
		public static void importContours(DataNode image, DataNode presentation, List rtStructureSets)
		{
			// Re-read on every call, so a changed preference applies from the next import; the
			// value is split on '/'.
			targetContourNames = lornevia.util.StringUtil.split(Preference.getString(java.lang.Class.FromType(typeof(RTUtils)), RTTARGETCONTOURS_PREFERENCE, RTTARGETCONTOURS_DEFAULT), "/");
			// Null when no user role manager is bound, in which case layer ids get no user suffix.
			currentUser = ContextBroker.isBound("#UserRoleManager") ? ((UserRoleManager) ContextBroker.bindToObject("#UserRoleManager")).getCurrentUser() : null;
			for (int i = 0; i < rtStructureSets.size(); i++)
			{
				DataNode rtStructureSet = (DataNode) rtStructureSets.get(i);
				// Items that are not RT structure sets, or that do not reference the image, are
				// skipped; the list itself is not changed.
				if (isRTStructureSet(rtStructureSet) && hasReference(rtStructureSet, image))
				{
					importContours(image, presentation, rtStructureSet);
				}
			}
		}

		/// <summary>
		/// For one structure set, only ROIs in the image series' frame of reference whose names
		/// pass isTargetROI are drawn, each on its own layer.
		/// </summary>
		private static void importContours(DataNode image, DataNode presentation, DataNode rtStructureSet)
		{
			image = DataModelUtil.getImageFromImage(image);
			DataNode series = DataModelUtil.getSeriesFromImage(image);
			string frameOfReferenceUid = series.getStringAt(Dicom.FrameOfReferenceUID, 0, "");
			
			// Both the ROI list and the ROI contour list are required; if either is absent,
			// nothing is added.
			if (rtStructureSet.contains(Dicom.structureSetROISequence) && rtStructureSet.contains(Dicom.ROIContour))
			{
				for (int rIdx = 0; rIdx < rtStructureSet.sizeOf(Dicom.structureSetROISequence); rIdx++)
				{
					DataSet roi = rtStructureSet.getDataSetAt(Dicom.structureSetROISequence, rIdx);
					string roiFrameOfReferenceUid = roi.getStringAt(Dicom.ReferencedFrameOfReferenceUID, 0, "");
					if (StringImpl.equalsIgnoreCase(roiFrameOfReferenceUid, frameOfReferenceUid))
					{
						int roiNumber = roi.getIntAt(Dicom.ROINumber, 0, 0);
						string roiName = roi.getStringAt(Dicom.ROIName, 0, "");
						if (isTargetROI(roiName))
						{
							// The layer id is the ROI name with '@' and the current user appended,
							// unless the name already has a non-empty part after '@'. Example: ROI
							// 'GTV' with user 'u1' gives 'GTV@u1', while ROI 'GTV@u2' stays
							// unchanged.
							string layerId = roiName;
							string userInfo = getUserInfo(roiName);
							if (StringImpl.equals(userInfo, "") && currentUser != null && !StringImpl.equals(currentUser, ""))
							{
								layerId = roiName + "@" + currentUser;
							}
							// For 'GTV@u1' this gives 'GTV'; for an id without '@' it gives an
							// empty string.
							string layerName = getLayerName(layerId);
							// A layer is created once per id; later ROIs on the same id, and
							// repeated imports, reuse it.
							if (!layerExists(presentation, layerId))
							{
								DataSet graphicLayer = ContextBroker.infospace().createDataSet(Dicom.GraphicLayer);
								graphicLayer.setAt(Dicom.graphicLayer, 0, layerId);
								// The new layer gets order 1 and the value 65535 in all three
								// recommended RGB components.
								graphicLayer.setAt(Dicom.GraphicLayerOrder, 0, 1);
								graphicLayer.setAt(Dicom.GraphicLayerRecommendedDisplayRGBValue, 0, 65535);
								graphicLayer.setAt(Dicom.GraphicLayerRecommendedDisplayRGBValue, 1, 65535);
								graphicLayer.setAt(Dicom.GraphicLayerRecommendedDisplayRGBValue, 2, 65535);
								presentation.add(Dicom.GraphicLayerSequence, graphicLayer);
							}
							
							// Only the first ROI Contour item whose referenced number matches is
							// used; the break ends the search there, even when that item has no
							// Contour Sequence.
							for (int coIdx = 0; coIdx < rtStructureSet.sizeOf(Dicom.ROIContour); coIdx++)
							{
								DataSet contour = rtStructureSet.getDataSetAt(Dicom.ROIContour, coIdx);
								int referenceNumber = contour.getIntAt(Dicom.ReferencedROINumber, 0, 0);
								if (referenceNumber == roiNumber)
								{
									if (contour.contains(Dicom.ContourSequence))
									{
										for (int cIdx = 0; cIdx < contour.sizeOf(Dicom.ContourSequence); cIdx++)
										{
											DataSet c = contour.getDataSetAt(Dicom.ContourSequence, cIdx);
											// match referenced image
											if (hasContourReference(image, c))
											{
												string geometricType = c.getStringAt(Dicom.ContourGeometricType, 0, "");
												// Contours of any other geometric type are not
												// drawn.
												if (StringImpl.equalsIgnoreCase(geometricType, "CLOSED_PLANAR"))
												{
													addContour(image, presentation, c, roiNumber,
													           layerId, layerName);
												}
											}
										}
									}
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Turns one contour's patient-space triples into a pixel polygon annotation on the given
		/// layer, then appends it with a label to the presentation.
		/// </summary>
		private static void addContour(DataNode image, DataNode presentation, DataSet contour, int roiNumber,
		                               string layerId, string layerName)
		{
			// Fewer than six values means fewer than two points, so the contour is ignored.
			if (!contour.contains(Dicom.ContourData) || contour.sizeOf(Dicom.ContourData) < 6)
			{
				return;
			}
			
			DataSet graphicAnnotation = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
			graphicAnnotation.setAt(ANNOTATION_KIND, 0, "contour");
			graphicAnnotation.setAt(ANNOTATION_ID, 0, GraphicUtils.generateGraphicAnnotationID(presentation));
			graphicAnnotation.setAt(PrivateAttributes.graphicAnnotationType, 0, GRAPHIC_ANNOTATION_TYPE_ROI);
			graphicAnnotation.setAt(Dicom.graphicLayer, 0, layerId);
			
			DataSet graphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
			
			// endUpdate runs in finally, so the graphic leaves update mode even if the conversion
			// throws.
			graphic.beginUpdate();
			try
			{
				double[] doubleArr = (double[])(Array)contour.get(Dicom.ContourData).toArray();
				// Integer division drops any trailing values that do not form a full triple.
				Vector[] vecArr = new Vector[doubleArr.Length/3];
				for (int i = 0; i < vecArr.Length; i++)
				{
					vecArr[i] = new Vector(doubleArr[3*i], doubleArr[3*i+1], doubleArr[3*i+2]);
				}
				float[] imagePos;
				// When the last point differs from the first, two extra floats are reserved and
				// the first point's image position is written there to close the ring. Example: 3
				// distinct points give 8 floats and 4 graphic points, while 4 points whose last
				// repeats the first also give 8 floats.
				if (!vecArr[0].equals(vecArr[vecArr.Length - 1]))
				{
					// close planar
					imagePos = new float[vecArr.Length * 2 + 2];
					Vector imageVec = ImageTransform.patientToImage(image, vecArr[0], true);
					imagePos[2 * vecArr.Length] = (float)imageVec.x();
					imagePos[2 * vecArr.Length + 1] = (float)imageVec.y();
				}
				else
				{
					imagePos = new float[vecArr.Length * 2];
				}
				// Each point is mapped from patient to image coordinates, and only x and y are
				// kept; this loop never reaches the two closing slots.
				for (int i = 0; i < vecArr.Length; i++)
				{
					Vector imageVec = ImageTransform.patientToImage(image, vecArr[i], true);
					imagePos[2 * i] = (float)imageVec.x();
					imagePos[2 * i + 1] = (float)imageVec.y();
				}
				
				graphic.setAt(LINE_STYLE, 0, "SOLID");
				graphic.setAt(GRAPHIC_FILLED, 0, 0);
				graphic.setAt(Dicom.GraphicType, 0, "POLYGON");
				graphic.setAt(Dicom.GraphicAnnotationUnits, 0, "PIXEL");
				graphic.setAt(Dicom.GraphicDimensions, 0, 2);
				// The point count is half the float array length, including the closing point if
				// one was added.
				graphic.setAt(Dicom.NumberOfGraphicPoints, 0, imagePos.Length/2);
				graphic.set(Dicom.GraphicData, imagePos);
				
				// The ROI number is stored on the graphic so that addRTStructureSetContour can
				// read it back during merge.
				graphic.setAt(PrivateAttributes.roiContourROINumber, 0, roiNumber);
			}
			finally
			{
				graphic.endUpdate();
			}
			// Links the graphic to its annotation before the label is generated from the graphic.
			graphic.setAspect(contextAspect, 800, graphicAnnotation);
			
			DataSet label = GraphicUtils.generateLabelForGraphic(graphic);
			// The label text is the layer name, a space and the ROI number, for example 'GTV 5'.
			label.setAt(Dicom.UnformattedTextValue, 0, layerName + " " + java.lang.Integer.toString(roiNumber));
			GraphicUtils.setLabelPosition(graphic, label);
			graphicAnnotation.add(Dicom.GraphicObject, graphic);
			presentation.add(Dicom.GraphicAnnotationSequence, graphicAnnotation);
		}
		/// <summary>
		/// Only the ROI name is lowercased; preference entries are used as written. So 'GTV Boost'
		/// contains the default entry 'gtv' and matches.
		/// </summary>
		private static bool isTargetROI(string roiName)
		{
			string lowerRoiName = StringImpl.toLowerCase(roiName);
			for (int i = 0; i < targetContourNames.Length; i++)
			{
				string targetContourName = targetContourNames[i];
				if (StringImpl.equalsIgnoreCase(targetContourName, ALL_CONTOURS) ||
				    StringImpl.indexOf(lowerRoiName, targetContourName) >= 0)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Writes the polygon graphics of one layer, taken from every data point's presentation,
		/// into the structure set named after that layer, which is found in or added to
		/// structureSetList.
		/// </summary>
		public static void merge(DataView dataView, DataPoint[] dataPoints, List structureSetList,
		                         string layerId)
		{
			// A null view, point array or list, or an empty point array, leaves everything
			// unchanged.
			if (dataView == null || dataPoints == null || structureSetList == null ||
			    dataPoints.Length == 0)
				return;
			// This may append a newly created structure set to the caller's list.
			DataNode structureSet = getRTStructureSet(structureSetList, layerId);
			// from all data points
			for (int pIdx = 0; pIdx < dataPoints.Length; pIdx++)
			{
				DataNode image = dataView.image(dataPoints[pIdx]);
				DataNode presentation = dataView.presentation(dataPoints[pIdx]);
				// For a frame node, its integral number becomes the referenced frame number and
				// its parent is used as the image; otherwise -1 means no frame number is written.
				int frameNumber = -1;
				if (StringImpl.equals(Dicom.Frame, image.name()))
				{
					frameNumber = image.getIntAt(PrivateAttributes.integralNumber, 0);
					image = image.getParent();
				}
				// Each presentation that has a character set overwrites the structure set's value,
				// so the last such presentation wins.
				if (presentation.contains(Dicom.SpecificCharacterSet)) {
					structureSet.set(Dicom.SpecificCharacterSet, presentation.getStringAt(Dicom.SpecificCharacterSet, 0));
				}
				
				// Select only graphic annotations of target layer
				foreach (DataSet graphicAnnotation in((DataEntity)presentation).select( ($".//dicom:GraphicAnnotation[dicom:graphicLayer={toXPathLiteral(layerId)}]")))
				{
					// Only annotations whose graphicLayer equals layerId are selected, with the id
					// quoted by toXPathLiteral; annotations without graphic objects are ignored.
					if (graphicAnnotation.contains(Dicom.GraphicObject)) {
						if (graphicAnnotation.contains(ANNOTATION_KIND)) {
							// When the kind key is present its value must be 'contour'; the
							// default passed to the read is also 'contour'.
							string value = graphicAnnotation.getStringAt(ANNOTATION_KIND,0,"contour");
							//Skip non-contour graphics
							if (!StringImpl.equals(value, "contour")) {
								continue;
							}
						}
						else {
							// Skip non-contour graphic
							if (graphicAnnotation.contains(PrivateAttributes.graphicAnnotationType)) {
								// Without the kind key, only ROI and arrow types pass. Here break
								// only leaves the switch, so processing goes on, while continue in
								// the default case moves to the next annotation.
								switch (graphicAnnotation.getIntAt(PrivateAttributes.graphicAnnotationType,0)) {
									case GRAPHIC_ANNOTATION_TYPE_ROI:
									case GRAPHIC_ANNOTATION_TYPE_ARROW:
										break;
									default: //Skip other graphics
										continue;
								}
							}
							else {
								// Annotations with neither the kind key nor the type key are
								// skipped.
								continue;
							}
						}
						
						for (int gIdx = 0; gIdx < graphicAnnotation.sizeOf(Dicom.GraphicObject); gIdx++)
						{
							DataSet graphic = graphicAnnotation.getDataSetAt(Dicom.GraphicObject, gIdx);
							string graphicType = graphic.getStringAt(Dicom.GraphicType, 0, "");
							// Only supporting polygon graphics
							if (StringImpl.equalsIgnoreCase(graphicType, "POLYGON"))
							{
							    // Graphics that carry the skip marker key are left out, whatever
							    // its value.
							    if (!graphic.contains(GRAPHIC_SKIP_MARKER)) {
							        addRTStructureSetContour(image, frameNumber, graphicAnnotation, graphic, structureSet);
							    }
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Builds an XPath string literal, treating null as empty. With no single quote: 'abc'.
		/// With a single but no double quote: "it's". With both, a'b"c becomes
		/// concat('a',"'",'b"c').
		/// </summary>
		private static string toXPathLiteral(string value)
		{
			if (value == null)
				value = "";
			if (value.IndexOf('\'') < 0)
				return "'" + value + "'";
			if (value.IndexOf('"') < 0)
				return "\"" + value + "\"";
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}
		
		/// <summary>
		/// Adds one pixel polygon to the structure set as a CLOSED_PLANAR contour of the ROI read
		/// from the graphic, after making sure the reference tree names the image.
		/// </summary>
		private static void addRTStructureSetContour(DataNode image, int frameNumber,
		                                             DataSet graphicAnnotation, DataSet graphic,
		                                             DataNode rtStructureSet)
		{
			addReference(rtStructureSet, image, frameNumber);

			// Defaults to ROI number 1 when the graphic has none, so all such graphics share one
			// ROI.
			int roiNumber = graphic.getIntAt(PrivateAttributes.roiContourROINumber, 0,1);
			// The layer id becomes the ROI name only when a new Structure Set ROI is created.
			string roiName = graphicAnnotation.getStringAt(Dicom.graphicLayer, 0, "");

			// The series is taken as the image's direct parent, as in addReference.
			DataNode series = image.getParent();
			string frameOfReferenceUid = series.getStringAt(Dicom.FrameOfReferenceUID, 0, "");
			updateStructureSetROI(rtStructureSet, roiNumber, roiName, frameOfReferenceUid);
			int[] roiDisplayColor = {0, 0, 0}; // black
			// An existing ROI Contour keeps its color; black is applied only when the item is
			// created.
			DataSet rtContour = updateROIContour(rtStructureSet, roiNumber, roiDisplayColor);
			DataSet contour = ContextBroker.infospace().createDataSet(Dicom.Contour);
			DataSet sopInstance = ContextBroker.infospace().createDataSet(Dicom.ContourImage);
			string sopInstanceUid = image.getStringAt(Dicom.SOPInstanceUID, 0, "");
			string sopClassUid = image.getStringAt(Dicom.SOPClassUID, 0, "");
			sopInstance.setAt(Dicom.ReferencedSOPInstanceUID, 0, sopInstanceUid);
			sopInstance.setAt(Dicom.ReferencedSOPClassUID, 0, sopClassUid);
			contour.add(Dicom.ContourImageSequence, sopInstance);
			contour.setAt(Dicom.ContourGeometricType, 0, "CLOSED_PLANAR");
			float[] points = (float[])(Array)graphic.get(Dicom.GraphicData).toArray();
			// Float pairs give the points, so 8 floats yield 4 points and 12 patient-space
			// doubles; a closing point added by addContour comes back here as its own vertex.
			int numPoints = points.Length/2;
			contour.setAt(Dicom.NumberOfContourPoints, 0, numPoints);
			double[] doubleArr = new double[numPoints * 3];
			for (int i = 0; i < numPoints; i++)
			{
				// Pixel positions are placed at z 0 and then mapped into patient coordinates.
				Vector imageVec = new Vector(points[i*2], points[i*2 + 1], 0);
				Vector patientVec = ImageTransform.imageToPatient(image, imageVec, true);
				doubleArr[i*3] = patientVec.x();
				doubleArr[i*3 + 1] = patientVec.y();
				doubleArr[i*3 + 2] = patientVec.z();
			}
			contour.set(Dicom.ContourData, doubleArr);
			// Each call appends a new Contour item, so merging the same graphic twice yields two
			// items.
			rtContour.add(Dicom.ContourSequence, contour);
		}
		
		/// <summary>
		/// Ensures the frame of reference, study, series and contour image chain exists for the
		/// image, reusing matching items at each level and creating the rest.
		/// </summary>
		private static void addReference(DataNode rtStructureSet, DataNode image, int frameNumber)
		{
			string sopInstanceUid = image.getStringAt(Dicom.SOPInstanceUID, 0, "");
			string sopClassUid = image.getStringAt(Dicom.SOPClassUID, 0, "");
			// add frame UID
			DataNode series = image.getParent();
			string seriesUid = series.getStringAt(Dicom.SeriesInstanceUID, 0, "");
			string frameOfReferenceUid = series.getStringAt(Dicom.FrameOfReferenceUID, 0, "");
			// add study UID
			DataNode study = series.getParent();
			string studyInstanceUid = study.getStringAt(Dicom.StudyInstanceUID, 0, "");
			// Each level is looked up inside the item returned by the level above, which fixes the
			// order of these calls.
			DataSet rtFrameOfRef = updateReferencedFrameOfReference(rtStructureSet, frameOfReferenceUid);
			DataSet rtStudy = updateRTReferencedStudy(rtFrameOfRef, studyInstanceUid);
			DataSet rtSeries = updateRTReferencedSeries(rtStudy, seriesUid);
			updateContourImage(rtSeries, sopInstanceUid, sopClassUid, frameNumber);
		}

		/// <summary>
		/// Find-or-create by exact, case-sensitive UID match, unlike the case-insensitive checks
		/// used on import; a new item is appended to the structure set.
		/// </summary>
		private static DataSet updateReferencedFrameOfReference(DataNode rtStructureSet, string frameOfReferenceUid)
		{
			DataSet rtFrameOfRef = null;
			if (rtStructureSet.contains(Dicom.referencedFrameOfReferenceSequence))
			{
				for (int i = 0; i < rtStructureSet.sizeOf(Dicom.referencedFrameOfReferenceSequence); i++)
				{
					DataSet f = rtStructureSet.getDataSetAt(Dicom.referencedFrameOfReferenceSequence, i);
					string uid = f.getStringAt(Dicom.FrameOfReferenceUID, 0, "");
					if (StringImpl.equals(frameOfReferenceUid, uid))
					{
						rtFrameOfRef = f;
						break;
					}
				}
			}
			if (rtFrameOfRef == null)
			{
				rtFrameOfRef = ContextBroker.infospace().createDataSet(Dicom.ReferencedFrameOfReference);
				rtFrameOfRef.setAt(Dicom.FrameOfReferenceUID, 0, frameOfReferenceUid);
				rtStructureSet.add(Dicom.referencedFrameOfReferenceSequence, rtFrameOfRef);
			}
			return rtFrameOfRef;
		}
		
		private static DataSet updateRTReferencedStudy(DataSet referencedFrameOfReference, string studyInstanceUid)
		{
			DataSet rtStudy = null;
			if (referencedFrameOfReference.contains(Dicom.RTReferencedStudy))
			{
				for (int i = 0; i < referencedFrameOfReference.sizeOf(Dicom.RTReferencedStudy); i++)
				{
					DataSet r = referencedFrameOfReference.getDataSetAt(Dicom.RTReferencedStudy, i);
					string uid = r.getStringAt(Dicom.ReferencedSOPInstanceUID, 0, "");
					if (StringImpl.equals(uid, studyInstanceUid))
					{
						rtStudy = r;
						break;
					}
				}
			}
			if (rtStudy == null)
			{
				rtStudy = ContextBroker.infospace().createDataSet(Dicom.RtReferencedStudy);
				rtStudy.setAt(Dicom.ReferencedSOPInstanceUID, 0, studyInstanceUid);
				// This fixed class UID is written only on newly created study items.
				rtStudy.setAt(Dicom.ReferencedSOPClassUID, 0, "1.2.840.10008.3.1.2.3.2");
				referencedFrameOfReference.add(Dicom.RTReferencedStudy, rtStudy);
			}
			return rtStudy;
		}
		
		private static DataSet updateRTReferencedSeries(DataSet rtReferencedStudy, string seriesInstanceUid)
		{
			DataSet rtSeries = null;
			if (rtReferencedStudy.contains(Dicom.RTReferencedSeries))
			{
				for (int i = 0; i < rtReferencedStudy.sizeOf(Dicom.RTReferencedSeries); i++)
				{
					DataSet r = rtReferencedStudy.getDataSetAt(Dicom.RTReferencedSeries, i);
					string uid = r.getStringAt(Dicom.SeriesInstanceUID, 0, "");
					if (StringImpl.equals(uid, seriesInstanceUid))
					{
						rtSeries = r;
						break;
					}
				}
			}
			if (rtSeries == null)
			{
				rtSeries = ContextBroker.infospace().createDataSet(Dicom.RtReferencedSeries);
				rtSeries.setAt(Dicom.SeriesInstanceUID, 0, seriesInstanceUid);
				rtReferencedStudy.add(Dicom.RTReferencedSeries, rtSeries);
			}
			return rtSeries;
		}
		
		/// <summary>
		/// Matching is by SOP Instance UID alone, so only the call that creates the entry writes a
		/// frame number, and only when that number is 0 or more.
		/// </summary>
		private static void updateContourImage(DataSet rtReferencedSeries, string sopInstanceUid,
			string sopClassUid, int frameNumber)
		{
			DataSet contourImage = null;
			if (rtReferencedSeries.contains(Dicom.ContourImageSequence))
			{
				for (int i = 0; i < rtReferencedSeries.sizeOf(Dicom.ContourImageSequence); i++)
				{
					DataSet s = rtReferencedSeries.getDataSetAt(Dicom.ContourImageSequence, i);
					string uid = s.getStringAt(Dicom.ReferencedSOPInstanceUID, 0, "");
					if (StringImpl.equals(uid, sopInstanceUid))
					{
						contourImage = s;
						break;
					}
				}
			}
			if (contourImage == null)
			{
				contourImage = ContextBroker.infospace().createDataSet(Dicom.ContourImage);
				contourImage.setAt(Dicom.ReferencedSOPInstanceUID, 0, sopInstanceUid);
				contourImage.setAt(Dicom.ReferencedSOPClassUID, 0, sopClassUid);
				if (frameNumber >= 0)
				{
					contourImage.setAt(Dicom.ReferencedFrameNumber, 0, frameNumber);
				}
				rtReferencedSeries.add(Dicom.ContourImageSequence, contourImage);
			}
		}

		/// <summary>
		/// Matches on both ROI number and frame of reference; name and UID are set only on a new
		/// item, so an existing ROI keeps its name.
		/// </summary>
		private static void updateStructureSetROI(DataNode rtStructureSet, int roiNumber,
			string roiName, string frameOfReferenceUid)
		{
			DataSet sROI = null;
			if (rtStructureSet.contains(Dicom.structureSetROISequence))
			{
				for (int i = 0; i < rtStructureSet.sizeOf(Dicom.structureSetROISequence); i++)
				{
					DataSet roi = rtStructureSet.getDataSetAt(Dicom.structureSetROISequence, i);
					int number = roi.getIntAt(Dicom.ROINumber, 0, 0);
					string uid = roi.getStringAt(Dicom.ReferencedFrameOfReferenceUID, 0, "");
					if (number == roiNumber && StringImpl.equals(uid, frameOfReferenceUid))
					{
						sROI = roi;
						break;
					}
				}
			}
			if (sROI == null)
			{
				sROI = ContextBroker.infospace().createDataSet(Dicom.StructureSetROI);
				sROI.setAt(Dicom.ROINumber, 0, roiNumber);
				sROI.setAt(Dicom.ReferencedFrameOfReferenceUID, 0, frameOfReferenceUid);
				sROI.setAt(Dicom.ROIName, 0, roiName);
				rtStructureSet.add(Dicom.structureSetROISequence, sROI);
			}
		}

		/// <summary>
		/// Matches on referenced ROI number alone and returns the item that new contours are
		/// appended to.
		/// </summary>
		private static DataSet updateROIContour(DataNode rtStructureSet, int roiNumber, int[] roiDisplayColor)
		{
			DataSet rtContour = null;
			if (rtStructureSet.contains(Dicom.ROIContour))
			{
				for (int i = 0; i < rtStructureSet.sizeOf(Dicom.ROIContour); i++)
				{
					DataSet c = rtStructureSet.getDataSetAt(Dicom.ROIContour, i);
					int number = c.getIntAt(Dicom.ReferencedROINumber, 0, 0);
					if (number == roiNumber)
					{
						rtContour = c;
						break;
					}
				}
			}
			if (rtContour == null)
			{
				rtContour = ContextBroker.infospace().createDataSet(Dicom.RoiContour);
				rtContour.set(Dicom.ROIDisplayColor, roiDisplayColor);
				rtContour.setAt(Dicom.ReferencedROINumber, 0, roiNumber);
				rtStructureSet.add(Dicom.ROIContour, rtContour);
			}
			return rtContour;
		}

		/// <summary>
		/// Returns the text after the first '@', or an empty string when there is no '@' or it is
		/// the last character. 'GTV@u1' gives 'u1', and 'GTV@' gives ''.
		/// </summary>
		private static string getUserInfo(string layerId)
		{
			int userDelimPos = StringImpl.indexOf(layerId, "@");
			string userInfo;
			if (userDelimPos < 0 || userDelimPos == StringImpl.length(layerId) - 1)
			{
				userInfo = "";
			}
			else
			{
				userInfo = StringImpl.substring(layerId, userDelimPos + 1);
			}
			return userInfo;
		}

		public static string getLayerName(string layerId)
		{
			int userDelimPos = StringImpl.indexOf(layerId, "@");
			string layerName;
			if (userDelimPos > 0)
			{
				layerName = StringImpl.substring(layerId, 0, userDelimPos);
			}
			else
			{
				layerName = "";
			}
			return layerName;
		}
		
		/// <summary>
		/// Returns the first structure set whose Structure Set Name equals the layer id exactly;
		/// otherwise creates one with that name and appends it to the caller's list.
		/// </summary>
		private static DataNode getRTStructureSet(List rtStructureSetList, string layerId)
		{
			DataNode matchedRTStructureSet = null;
			for (int i = 0; i < rtStructureSetList.size(); i++)
			{
				DataNode n = (DataNode) rtStructureSetList.get(i);
				string uid = n.getStringAt(Dicom.StructureSetName, 0, "");
				if (StringImpl.equals(uid, layerId))
				{
					matchedRTStructureSet = n;
					break;
				}
			}
			if (matchedRTStructureSet == null)
			{
				matchedRTStructureSet = (DataNode) ContextBroker.infospace().createDataSet(Dicom.RTStructureSet);
				matchedRTStructureSet.setAt(Dicom.StructureSetName, 0, layerId);
				rtStructureSetList.add(matchedRTStructureSet);
			}
			return matchedRTStructureSet;
		}
		
		/// <summary>
		/// Compares each layer's graphicLayer value with the id exactly and case-sensitively,
		/// returning at the first match.
		/// </summary>
		private static bool layerExists(DataNode presentation, string layerId)
		{
			// Check Graphic Layer Sequence
			if (presentation.contains(Dicom.GraphicLayerSequence))
			{
				for (int i = 0; i < presentation.sizeOf(Dicom.GraphicLayerSequence); i++)
				{
					DataSet graphicLayer = presentation.getDataSetAt(Dicom.GraphicLayerSequence, i);
					string uid = graphicLayer.getStringAt(Dicom.graphicLayer, 0, "");
					if (StringImpl.equals(uid, layerId))
					{
						return true;
					}
				}
			}
			// Not found
			return false;
		}
	}
}
