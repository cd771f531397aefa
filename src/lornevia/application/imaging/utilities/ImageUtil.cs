/*
 * Edits a presentation state's geometry and preprocessing, and writes an image with its ancestors
 * to a DICOM file. zoom, rotate and flip act through a GeomTrafo built from the first
 * displayed-area and spatial-transformation items of the presentation, and do nothing when either
 * item is missing. edgeEnhance stores an unsharp-mask setting in a preprocessing item of the
 * presentation. saveImage streams the image's nodes into one dataset through writeDataSet, which
 * recurses into sequences.
 */
using System;
using java.util;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.data;
using lornevia.imaging.viewer;
using lornevia.imaging;


namespace lornevia.application.imaging.utilities
{
	public class ImageUtil
	{
		/// <summary>
		/// Each tag holds the group in the high 16 bits and the element in the low 16, so
		/// 0x00280010 is group 0028, element 0010.
		/// </summary>
		private const int TagSopClassUid = 0x00080016;
		private const int TagNumberOfRows = 0x00280010;
		private const int TagImageHorizontalFlip = 0x00700041;
		private const int TagUpperLeftDrawingCoordinates = 0x00700052;
		private const int TagLowerRightDrawingCoordinates = 0x00700053;
		private const int TagDisplayedAreaSelectionSequence = 0x0070005A;
		private const int TagSpatialTransformationOfImage = 0x2001106A;
		private const int TagPreProcessingFunction = 0x2001106B;
		private const int TagPreprocessingFunctionName = 0x20075200;
		private const int TagMaskRows = 0x20075201;
		private const int TagMaskColumns = 0x20075202;
		private const int TagPreprocessingArguments = 0x20075204;
		private const int TagSamplingDensity = 0x20075205;
		private const int TagScalingFactorFloat = 0x2007520D;

		public sealed class EdgeKernelSizes 
		{
			public const int ExtraSmall = 1;
			public const int Small = 2;
			public const int Medium = 4;
			public const int Large = 8;
		
		} //EdgeKernelSizes

		/// <summary>
		/// The offset given to trafo.zoom is half the gap, in integer arithmetic, between the area
		/// width and the rows shown at this factor. For example, 512 rows at factor 2 show 256, and
		/// an area 512 wide gives (512 - 256) / 2 = 128. A negative factor changes nothing.
		/// </summary>
		public static void zoom (DataNode image, DataNode ps, double factor)
		{
			DataSet area = getDisplayedArea (ps);
			GeomTrafo trafo = getGeomTrafo (ps);
			if ((image != null) && (trafo != null) && (factor >= 0))
			{
				int imSize = image.getIntAt (TagNumberOfRows, 0, 0);
				// assumes that size of displayed area is square!
				int[] ll = (int[])area.@get (TagUpperLeftDrawingCoordinates).toArray ();
				int[] ur = (int[])area.@get (TagLowerRightDrawingCoordinates).toArray ();
				int areaSize = System.Math.Abs (ur[0] - ll[0]);
				trafo.zoom ((float)((areaSize - com.ms.vjsharp.util.Utilities.doubleToInt (imSize / factor)) / 2));
			}
		} //zoom
	
		public static void rotate (DataNode image, DataNode ps, int delta)
		{
			DataSet st = getSpatialTransformation (ps);
			GeomTrafo trafo = getGeomTrafo (ps);
			if (trafo != null)
			{
				// A non-null trafo implies st is not null as well. An absent flip attribute reads
				// as N, and a Y in either case adds 180 degrees, so a delta of 90 turns 270.
				if (String.Equals (st.getStringAt (TagImageHorizontalFlip, 0, "N"), "Y", StringComparison.OrdinalIgnoreCase)) 
				{
					trafo.turn(delta + 180);
				}
				else
				{
					trafo.turn(delta);
				}
			}
		} //rotate
	
		public static void flip (DataNode image, DataNode ps, bool horizontal)
		{
			GeomTrafo trafo = getGeomTrafo (ps);
			if (trafo != null)
			{
				// A vertical flip is made as a 180-degree turn followed by the same flip call.
				if (horizontal == false)
				{
					trafo.turn(180);
				}
				trafo.flip();
			}
		} //flip
	
		public static GeomTrafo getGeomTrafo (DataNode ps)
		{
			if (ps != null)
			{
				DataSet area = getDisplayedArea (ps);
				DataSet st = getSpatialTransformation (ps);
				if ((area != null) && (st != null))
				{
					return new GeomTrafo(area, st);
				}
			}	
			return null;
		} //getGeomTrafo
	
		public static DataSet getDisplayedArea (DataNode ps)
		{
			if ((ps != null) && (ps.contains (TagDisplayedAreaSelectionSequence)))
			{
				return ps.getDataSetAt (TagDisplayedAreaSelectionSequence, 0);
			}
			else
			{
				return null;
			}
		} //getDisplayedArea
	
		public static DataSet getSpatialTransformation (DataNode ps)
		{
			if ((ps != null) && (ps.contains (TagSpatialTransformationOfImage)))
			{
				return ps.getDataSetAt (TagSpatialTransformationOfImage, 0);
			}
			else
			{
				return null;
			}
		} //getSpatialTransformation
	
		public static void edgeEnhance(DataNode im, DataNode ps, int kernel, double factor)
		{
			if ((im != null) && (ps != null))
			{
				DataSet pp = null;
				// The first item named Dicom.Preprocessing is reused, so later calls update that
				// item.
				if (ps.contains (TagPreProcessingFunction)) 
				{
					foreach (DataSet ppcandidate in (DataSet[])ps.@get (TagPreProcessingFunction).toArray())
					{
						if (ppcandidate.name().Equals(Dicom.Preprocessing))
						{
							pp = ppcandidate;
							break;
						}
					}
				}
				if (pp == null)
				{	
					pp = ContextBroker.infospace().createDataSet(Dicom.Preprocessing);
					ps.set(TagPreProcessingFunction, pp);
				}
				// Clamps the factor to 0..16: 20 becomes 16, -1 becomes 0, and 3.5 stays.
				double factorCap = factor;
				if (NumericUtil.lessEnough (factorCap, 0))
				{factorCap = 0;}
				else if (NumericUtil.greatEnough (factorCap, 16))
				{factorCap = 16;}
				DataSet args = ContextBroker.infospace().createDataSet(Dicom.PreprocessingParameter);
				args.setAt(TagSamplingDensity, 0, (int)0);
				args.setAt(TagScalingFactorFloat, 0, factorCap);
				// beginUpdate and endUpdate group the four writes as one update of pp.
				pp.beginUpdate();
				pp.setAt(TagPreprocessingArguments, 0, args);
				pp.setAt(TagPreprocessingFunctionName, 0, "enhancedunsharp");
				pp.setAt(TagMaskRows, 0, kernel);
				pp.setAt(TagMaskColumns, 0, kernel);
				pp.endUpdate();
			}
		} //edgeEnhance
	
		public static void saveImage(DataNode image, String fileName)
		{
			saveImage(image, fileName, null);
		} //saveImage
	
		public static void saveImage(DataNode image, String fileName, DicomContext context)
		{
			DataTransformer t = new DcmWriter(fileName);
			if (context != null)
			{
				((DcmWriter)t).setDicomContext(context);
			}
			t.beginUpdate();
 			t.beginDataset(image.getStringAt(TagSopClassUid, 0));
			DataNode i = image;
			// Writes the image first, then each parent in turn. The loop stops after writing the
			// first node whose definition derives from the patient definition, so every level up
			// to the patient lands in the one dataset.
			while(true)
			{
				writeDataSet(t, i);
				if (i.definition().isDerivedFrom(ContextBroker.infospace().getDataSetDefinition(Dicom.Patient)))
				{
					break;
				}
				i = i.getParent();
			}
			t.endDataset();
			t.endUpdate();
		} //saveImage
	
		private static void writeDataSet (DataTransformer wrt, DataSet set)
		{
			Iterator iter = set.iterator();
			while (iter.hasNext())
			{
				DataAttribute att = (DataAttribute)iter.next();

				// Each sequence item gets its own beginSequence and endSequence under the
				// attribute's tag, and an empty sequence writes nothing. Other attributes add one
				// entry per value, all under the same tag.
				if (att is SequenceAttribute)
				{
					Iterator seqIter = att.iterator();
					while(seqIter.hasNext()) 
					{
						wrt.beginSequence(att.tag());
						writeDataSet(wrt, (DataSet)seqIter.next());
						wrt.endSequence ();
					}
				}
				else
				{
					for (int i=0 ; i < att.size() ; i++)
					{
						wrt.addAttribute(att.tag(), att.getAt(i));
					}
				}
			}
		} //writeDataSet
	} //ImageUtil
} //namespace lornevia.application.imaging.utilities
