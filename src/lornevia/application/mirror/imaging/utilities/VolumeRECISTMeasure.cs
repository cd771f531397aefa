/*
 * Draws and clears RECIST diameter lines as graphic annotations on image presentations, and builds
 * region-of-interest masks from contour annotations. Both showRecistLine overloads first call
 * clearRecistLine, then build a POLYSEGMENT graphic from point pairs, tag it and its annotation
 * with RECISTLineAspect under the shared static context, and attach the annotation to the
 * presentation. The clear methods find annotations by that same context and aspect, so both sides
 * must use context(). The getBitplane overloads chain contour bitplanes into caller-supplied
 * include and exclude lists and combine the last of each into one mask. m_showRecistLine is read
 * only by the clear methods.
 */
using System;
	
using lornevia.application.mirror.data;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using lornevia.toolkit.imaging;

namespace lornevia.application.mirror.imaging.utilities
{
	 public  class VolumeRECISTMeasure
	{
		/// <summary>
		/// Has no members of its own; its single instance mcontext serves as the key under which
		/// RECIST aspects are set and looked up.
		/// </summary>
		private class RecistContext:Context
		{
			public RecistContext()
			{
			}
		}

		 /// <summary>
		 /// Returns the same instance on every call, which lets clearRecistLine find the aspects
		 /// that showRecistLine set.
		 /// </summary>
		 public  static Context context()
		{
			return mcontext;
		}

		/// <summary>Disconnects bitplanes.</summary>
		/// <remarks>Disconnects bitplanes.</remarks>
		/// <param name="bpList">Bitplane list</param>
		 public static void  disconnectBitplanes(java.util.ArrayList bpList)
		{
			if  (bpList != null)
			{
				for  (int x = 0; x < bpList.size(); x++) 
				{
					Bitplane bp = (Bitplane)bpList.get(x);
					bp.setSource(null);
					bp.setModifier(null);
				}
			}
		}

		/// <summary>Shows R.E.C.I.S.T diameter lines on the presentation of the given image</summary>
		 public static void  showRecistLine(DataView dataView, String layerId, java.util.List diameterPoints, int recistImageNumber)
		{
			clearRecistLine(dataView);
			if (diameterPoints.size() > 0)
			{
				DataNode  presentation = dataView.presentation(new DataPoint(recistImageNumber));

				DataSet  annotation = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
				DataSet  graphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
				graphic.beginUpdate();
				{
					graphic.setAt(Dicom.graphicLineStyle, 0, "SOLID");
					graphic.setAt(Dicom.graphicLineColor, 0, m_recistColor );
					graphic.setAt(Dicom.graphicType, 0, "POLYSEGMENT" );

					//store actual image data into graphic dataset attribute
					int x = diameterPoints.size() * 4;
					float[] graphicData = new float[x];
					for (int i = 0 ; i < diameterPoints.size(); i++) 
					{
						java.awt.Point[] imgPoints = (java.awt.Point[])diameterPoints.get(i);
						graphicData[4 * i] = imgPoints[0].x;
						graphicData[4 * i + 1] = imgPoints[0].y;
						graphicData[4 * i + 2] = imgPoints[1].x;
						graphicData[4 * i + 3] = imgPoints[1].y;
					}
					graphic.set(Dicom.graphicData, graphicData);
					graphic.setAspect(context(), RECISTLineAspect, new java.lang.Integer(1));
				}
				graphic.endUpdate();

				// The annotation is labelled "diameter", and the graphic is nested inside it
				// before the annotation is attached to the presentation.
				annotation.setAt(1695094784, 0, "diameter");
				annotation.add(7340041, graphic);

				presentation.add(7340033, annotation);

				// The annotation-level aspect is the one clearRecistLine tests, since it inspects
				// only the direct entries of graphicAnnotationSequence.
				annotation.setAspect(context(), RECISTLineAspect, new java.lang.Integer(1));
			}
		}

		/// <summary>Shows R.E.C.I.S.T diameter lines on the given presentation and records them as lesion data</summary>
		 public static void  showRecistLine(LesionManager lesionManager, DataNode image, DataNode presentation, double location, String layerId, java.util.List diameterPoints)
		{
			clearRecistLine(presentation);
			
			if (diameterPoints.size() > 0)
			{
				DataSet  annotation = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
				DataSet  graphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);

				graphic.beginUpdate();
				{
					graphic.setAt(Dicom.graphicLineStyle, 0, "SOLID");
					graphic.setAt(Dicom.graphicLineColor, 0, m_recistColor );
					graphic.setAt(Dicom.graphicType, 0, "POLYSEGMENT" );

					//store actual image data into graphic dataset attribute
					int x = diameterPoints.size() * 4;
					float[] graphicData = new float[x];
					for (int i = 0 ; i < diameterPoints.size(); i++) 
					{
						java.awt.Point[] imgPoints = (java.awt.Point[])diameterPoints.get(i);
						graphicData[4 * i + 0] = imgPoints[0].x;
						graphicData[4 * i + 1] = imgPoints[0].y;
						graphicData[4 * i + 2] = imgPoints[1].x;
						graphicData[4 * i + 3] = imgPoints[1].y;
					}
					graphic.set(Dicom.graphicData, graphicData);
					graphic.setAspect(context(), RECISTLineAspect, new java.lang.Integer(1));

				}
				graphic.endUpdate();
				annotation.add(7340041, graphic);
				annotation.setAt(1695094784, 0, "diameter");
				presentation.add(7340033, annotation);
				
				annotation.setAspect(context(), RECISTLineAspect, new java.lang.Integer(1));
				
				// The method keeps no reference to this object, so any effect comes from its
				// constructor and setLocation.
				LesionData mlesionData = new LesionData(lesionManager, image, graphic, null);
				mlesionData.setLocation(location);
			}
		}

		/// <summary>Clears line</summary>
		 public static void  clearRecistLine(DataView dataView)
		{
			if (!m_showRecistLine)
				return ;
			Context recistContext = context();
			Boolean deleted = false;
			for  (int i = 0; i < dataView.length(0) && !deleted; i++) 
			{
				DataNode p = dataView.presentation(new DataPoint(i));
				
				if  (p.sizeOf(Dicom.graphicAnnotationSequence, 0) > 0)
				{

					// The loop walks the array from toArray and breaks right after p.remove, so no
					// entry is visited once the sequence has changed.
					object[] subEntities = (object[])p.get(Dicom.graphicAnnotationSequence).toArray();
					
					for  (int j = 0; j < subEntities.Length; j++) 
					{
						DataSet childDset = (DataSet) subEntities[j];
						if (childDset.aspects(recistContext).contains(RECISTLineAspect))
						{
							p.remove(Dicom.graphicAnnotationSequence, childDset);
							deleted = true;
							break; // break out of subEntities loop
						}
					}
				}
			}
		}

		/// <summary>Clears current image recist line</summary>
		 public static void  clearRecistLine(DataNode presentation)
		{
			if (!m_showRecistLine)
				return ;
			Context recistContext = context();
			Boolean deleted = false;
			if  (presentation.sizeOf(Dicom.graphicAnnotationSequence, 0) > 0)
			{

				object[] subEntities = (object[])presentation.get(Dicom.graphicAnnotationSequence).toArray();
				
				for  (int j = 0; j < subEntities.Length; j++) 
				{
					DataSet childDset = (DataSet) subEntities[j];
					if (childDset.aspects(recistContext).contains(RECISTLineAspect))
					{
						presentation.remove(Dicom.graphicAnnotationSequence, childDset);
						deleted = true;
						break; // break out of subEntities loop
					}
				}
			}
		}


		 /// <summary>
		 /// Builds bitplanes for annotations that have a graphic object, whose layer equals
		 /// layerId, and whose graphic is a contour numbered contourNumber. An annotation on that
		 /// layer with visibility "N", ignoring case, makes the method return null at once. Planes
		 /// are appended to the caller's lists, so if the lists already hold planes, new planes
		 /// chain onto their last element.
		 /// </summary>
		 public static Bitplane getBitplane(ContextAspectFactory factory, DataNode presentation, String layerId, int contourNumber, java.util.ArrayList bpIncludeROIList, java.util.ArrayList bpExcludeROIList)
		{
			ImagingConnection connection = (ImagingConnection) factory.get("#Toolkit");
			Bitplane mask = null;
			
			for  (int j = 0; j < presentation.sizeOf(Dicom.graphicAnnotationSequence, 0); j++) 
			{
				
				DataSet annot = presentation.getDataSetAt(Dicom.graphicAnnotationSequence, j);
				
				String result = annot.getStringAt(Dicom.graphicLayer, 0, "");

				if (annot.sizeOf(Dicom.graphicObjectSequence, 0) > 0)
				{
					if (result.Equals(layerId))
					{
						if (String.Equals(annot.getStringAt(Dicom.graphicAnnotationVisibility, 0, "Y"), "N", StringComparison.OrdinalIgnoreCase))
							return null;
						
						DataSet graphic = annot.getDataSetAt(Dicom.graphicObjectSequence, 0);
						if (ContourUtils.isContour(annot,graphic)
						    && ContourUtils.getContourNumber(graphic) == contourNumber)
						{
							Geometry geom = (Geometry) annot.aspects(factory).get(1074598153);
							Bitplane bitplane = Bitplane.newInstance(connection);
							bitplane.setSource(geom);
							// An annotation whose value here is 1, or missing, goes to the include
							// list, and any other value goes to the exclude list. Each new plane
							// takes the list's previous last plane as modifier with Add, so the
							// last plane stands for the whole list: adding A, B and C gives C+B,
							// where B is B+A.
							java.util.ArrayList bpROIList = (annot.getIntAt(1695094788, 0, 1) == 1)?bpIncludeROIList:bpExcludeROIList;
							if (bpROIList.size() > 0)
							{
								Bitplane bp = (Bitplane) bpROIList.get(bpROIList.size() - 1);
								bitplane.setModifier(bp);
								bitplane.setOperation(Bitplane.OperationType.Add);
							}
							bpROIList.add(bitplane);
						}
				
					}
				}
			}
			
			// With no include planes there is nothing to mask, so the exclude chain is
			// disconnected and null is returned.
			if (bpIncludeROIList.size() == 0)
			{
				disconnectBitplanes(bpExcludeROIList);
				return null;
			}
			
			Bitplane lastIncludePlane = (Bitplane) bpIncludeROIList.get(bpIncludeROIList.size() - 1);
			
			
			// When both lists have planes, a new Modify-mode plane subtracts the last exclude
			// plane from the last include plane; otherwise the last include plane itself is
			// returned.
			if (bpExcludeROIList.size() > 0)
			{
				Bitplane lastExcludePlane = (Bitplane) bpExcludeROIList.get(bpExcludeROIList.size() - 1);
				
				mask = Bitplane.newInstance(connection);
				//build include + exclude masks
				mask.setIncrementalMode(Bitplane.Mode.Modify);
				mask.setSource(lastIncludePlane);
				mask.setModifier(lastExcludePlane);
				mask.setOperation(Bitplane.OperationType.Minus);
			}
			else
				mask = lastIncludePlane;
			
			return mask;
		}

		 /// <summary>
		 /// Same as the layerId overload, except that annotations are selected when
		 /// LayerUtils.getUserInfo of their layer equals userName, and every contour qualifies
		 /// regardless of its number.
		 /// </summary>
		 public static Bitplane getBitplane(ContextAspectFactory factory, DataNode presentation, String userName, java.util.ArrayList bpIncludeROIList, java.util.ArrayList bpExcludeROIList)
		{
			ImagingConnection connection = (ImagingConnection) factory.get("#Toolkit");
			Bitplane mask = null;
			
			for  (int j = 0; j < presentation.sizeOf(Dicom.graphicAnnotationSequence, 0); j++) 
			{
					
				DataSet annot = presentation.getDataSetAt(Dicom.graphicAnnotationSequence, j);
					
				String result = annot.getStringAt(Dicom.graphicLayer, 0, "");

				if (annot.sizeOf(Dicom.graphicObjectSequence, 0) > 0)
				{
					if (LayerUtils.getUserInfo(result).Equals(userName))
					{
						if (String.Equals(annot.getStringAt(Dicom.graphicAnnotationVisibility, 0, "Y"), "N", StringComparison.OrdinalIgnoreCase))
							return null;
						
						DataSet graphic = annot.getDataSetAt(Dicom.graphicObjectSequence, 0);
						if (ContourUtils.isContour(annot,graphic))
						{
							Geometry geom = (Geometry) annot.aspects(factory).get(1074598153);
							Bitplane bitplane = Bitplane.newInstance(connection);
							bitplane.setSource(geom);
							java.util.ArrayList bpROIList = (annot.getIntAt(1695094788, 0, 1) == 1)?bpIncludeROIList:bpExcludeROIList;
							if (bpROIList.size() > 0)
							{
								Bitplane bp = (Bitplane) bpROIList.get(bpROIList.size() - 1);
								bitplane.setModifier(bp);
								bitplane.setOperation(Bitplane.OperationType.Add);
							}
							bpROIList.add(bitplane);
						}
					}
				}
			}
			
			if (bpIncludeROIList.size() == 0)
			{
				disconnectBitplanes(bpExcludeROIList);
				return null;
			}
			
			Bitplane lastIncludePlane = (Bitplane) bpIncludeROIList.get(bpIncludeROIList.size() - 1);
			
			
			if (bpExcludeROIList.size() > 0)
			{
				Bitplane lastExcludePlane = (Bitplane) bpExcludeROIList.get(bpExcludeROIList.size() - 1);
				
				mask = Bitplane.newInstance(connection);
				//build include + exclude masks
				mask.setIncrementalMode(Bitplane.Mode.Modify);
				mask.setSource(lastIncludePlane);
				mask.setModifier(lastExcludePlane);
				mask.setOperation(Bitplane.OperationType.Minus);
			}
			else
				mask = lastIncludePlane;
			
			return mask;
		}
		
		
		/// <summary>
		/// This value is written into graphicLineColor by both showRecistLine overloads.
		/// </summary>
		private static System.Int32 m_recistColor = 0;
		/// <summary>True if R.E.C.I.S.T lines should be shown</summary>
		private static bool m_showRecistLine = true;
		public const string SHOWRECIST_PREFERENCE = "ShowRECISTLine";
		public const bool SHOWRECIST_DEFAULT = true;
		public const string RECISTCOLOR_PREFERENCE = "RecistColor";
		public const string RECISTCOLOR_DEFAULT = "#FF0000";//Red by default
		/// <summary>
		/// Used as the aspect key; showRecistLine stores Integer(1) under it, and clearRecistLine
		/// tests only whether the key is present.
		/// </summary>
		public const int RECISTLineAspect = 0;
		/// <summary>
		/// Static and readonly, so every drawing and clearing call shares this one context.
		/// </summary>
		private static readonly Context mcontext = new RecistContext();
	}
}
