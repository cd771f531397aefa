/*
 * Turns measurement annotations stored across the layers of a report data set into rows for a
 * report table, and also sums measurement totals, trims layer ids and maps measurement type codes
 * to localized labels. extractMeasurementValues makes two passes over the layers under the
 * annotation set key. The first pass collects distinct structure ids in order of first appearance.
 * The second fills one sorted map per structure, from measurement id to a row array with one cell
 * per layer. The rows are then labelled and appended to the caller's list. The type labels are
 * read once, when the class is first initialized.
 */
using System;
using System.Collections;
using com.ms.vjsharp.cor;
using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.mirror.data;
using lornevia.application.mirror.ui.lesioncontrols;
using lornevia.data.model;

namespace lornevia.application.mirror.ui.measurecontrols
{
	public class MeasureReportUtils
	{
		/// <summary>
		/// Key under which the report data set holds one annotation data set per layer;
		/// extractMeasurementValues reads it by index.
		/// </summary>
		private const int annotationSetId = 1074221062;
		
		/// <summary>
		/// These static initializers run once, so a locale change after class initialization is not
		/// reflected in these labels.
		/// </summary>
		private static System.String recistLabel = getLabel("RecistText");
		private static System.String crosshairLabel = getLabel("CrosshairText");
		private static System.String nonTargetLabel = getLabel("NonTargetText");
		private static System.String volumeLabel = getLabel("VolumeText");

		/// <summary>
		/// The measurement type's name, as the measurements table shows it.
		/// </summary>
		private static System.String getLabel(System.String key)
		{
			lornevia.util.LocaleResourceManager manager = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
			return manager.getStringResource(typeof(MeasureReportUtils).Assembly, "lornevia.application.mirror.ui.measurecontrols.resources.UImeasurecontrolsRes", key);
		}
		
		/*
		* helper function to separate measurement data for construction of report
		* datatable
		* ArrayList valuesList; 'return' value from this function
		*/
		public static void  extractMeasurementValues(int type, DataSet reportDataSet, java.util.ArrayList valuesList, bool includeUnits)
		{
			
			// A report without the annotation key, or a request for the non-target type, leaves
			// valuesList unchanged.
			if (!reportDataSet.contains(annotationSetId))
				return ;
			else if (type == LesionControls.Model.nonTargetSet)
			{
			}
			else
			{
				int layerNum = reportDataSet.sizeOf(annotationSetId);
				if (layerNum > 0)
				{
					// First pass collects distinct structure ids in first-seen order across all
					// layers; a measurement without an id adds null, which the list holds like any
					// other entry.
					java.util.List sortedStructureIds = new java.util.ArrayList();
					
					for (int i = 0; i < layerNum; i++)
					{
						DataSet layer = (DataSet) reportDataSet.getAt(annotationSetId, i);
						
						if (layer.contains(type))
						{
							DataSet[] structures = (DataSet[]) layer.get(type).toArray();
							
							for (int j = 0; j < structures.Length; j++)
							{
								System.String structureId = structures[j].getStringAt(LesionControls.Model.MeasurementSet.setId, 0, null);
								
								if (!sortedStructureIds.contains(structureId))
									sortedStructureIds.add(structureId);
							}
						}
					}
					
					{
						
						// One map per structure, at the same index as its id in
						// sortedStructureIds; TreeMap keeps measurement ids in ascending order, so
						// the rows within a structure come out sorted by id.
						java.util.TreeMap[] measurevalues = new java.util.TreeMap[sortedStructureIds.size()];
						for (int i = 0; i < measurevalues.Length; i++)
							measurevalues[i] = new java.util.TreeMap();
						
						for (int layer = 0; layer < layerNum; layer++)
						{
							
							DataSet dataLayer = (DataSet) reportDataSet.getAt(annotationSetId, layer);
							
							if (dataLayer.contains(type))
							{
								
								// default in case of no unit values
								System.String units = "undefined units";
								// Units are read per layer, so two layers calibrated differently
								// give differently suffixed cells in the same row.
								if (dataLayer.contains(MirrorDictionary.Attributes.calibrationUnits))
									units = dataLayer.getStringAt(MirrorDictionary.Attributes.calibrationUnits, 0);
								
								DataSet[] measurements = (DataSet[]) dataLayer.get(type).toArray();
								
								for (int measureind = 0; measureind < measurements.Length; measureind++)
								{
									// A measurement with no structure id goes to the null
									// structure group gathered in the first pass.
									int index = sortedStructureIds.indexOf(null);
									System.String identifier = null;
									if (measurements[measureind].contains(LesionControls.Model.MeasurementSet.setId))
									{
										identifier = measurements[measureind].getStringAt(LesionControls.Model.MeasurementSet.setId, 0);
									}
									// With an identifier, the row group is that structure's;
									// without one, it stays the null group found above.
									if (identifier != null)
									{
										index = sortedStructureIds.indexOf(identifier);
									}
									if (measurements[measureind].contains(LesionControls.Model.MeasurementSet.ids))
									{
										// ids and values are parallel arrays: values[i] belongs to
										// ids[i].
										System.String[] ids = (System.String[]) measurements[measureind].get(LesionControls.Model.MeasurementSet.ids).toArray();
										System.String[] values = (System.String[]) measurements[measureind].get(LesionControls.Model.MeasurementSet.values).toArray();
										
										for (int i = 0; i < ids.Length; i++)
										{
											System.String measureId = ids[i];
											
											if (!measurevalues[index].containsKey(measureId))
											{
												// Cells 0 and 1 are reserved for the type label and
												// the row name, filled in later; layer k writes cell
												// k+2. With 3 layers a row has 5 cells, and layers
												// without a value keep "-".
												System.String[] tempValues = new System.String[layerNum + 2];
												java.util.Arrays.fill(tempValues, "-");
												measurevalues[index].put(measureId, tempValues);
											}
											
											// Units follow the type: RECIST values are linear
											// ("12.5 mm"), crosshair values are areas, and every
											// other type is treated as a volume (cubed).
											if (includeUnits)
											{
												if (type == LesionControls.Model.recistSet)
													((System.String[]) measurevalues[index].get(measureId))[layer + 2] = values[i] + " " + units;
												else if (type == LesionControls.Model.crosshairSet)
												{
													// A parenthesized suffix stays after the unit, e.g.
													// "40(6x7)" with mm becomes "40 mm² (6x7)".
													int paren = values[i].IndexOf('(');
													if (paren >= 0)
														((System.String[]) measurevalues[index].get(measureId))[layer + 2] = values[i].Substring(0, paren) + " " + units + "² " + values[i].Substring(paren);
													else
														((System.String[]) measurevalues[index].get(measureId))[layer + 2] = values[i] + " " + units + "²";
												}
												else
													((System.String[]) measurevalues[index].get(measureId))[layer + 2] = values[i] + " " + units + "³";
											}
											else
												((System.String[]) measurevalues[index].get(measureId))[layer + 2] = values[i];
										}
									}
								}
							}
						}
						
						// add to the table model
						System.String measurementType = "";
						// Any type other than RECIST or crosshair takes the volume label.
						if (type == LesionControls.Model.recistSet)
							measurementType = MeasureReportUtils.getMeasurementIdentifier(0);
						else if (type == LesionControls.Model.crosshairSet)
							measurementType = MeasureReportUtils.getMeasurementIdentifier(1);
						else
							measurementType = MeasureReportUtils.getMeasurementIdentifier(2);
						
						java.util.ListIterator structureIter = sortedStructureIds.listIterator();
						
						// structureIter and i advance together, so structureId always matches
						// measurevalues[i].
						for (int i = 0; i < sortedStructureIds.size(); i++)
						{
							System.String structureId = (System.String) structureIter.next();
							// The null group gets no suffix; a named structure is appended after a
							// space, e.g. id "L1" with structure "S2" gives "L1 S2".
							if (structureId == null)
								structureId = "";
							else
								structureId = " " + structureId;
							
							// Both iterators walk the TreeMap in the same ascending key order, so
							// each id is paired with its own row array.
							java.util.Iterator itIds = measurevalues[i].keySet().iterator();
							java.util.Iterator itValues = measurevalues[i].values().iterator();
							
							while (itIds.hasNext())
							{
								System.String id = (System.String) itIds.next();
								System.String[] values = (System.String[]) itValues.next();
								
								values[0] = measurementType;
								values[1] = id + structureId;
								// The row array itself is appended, not a copy.
								valuesList.add(values);
							}
						}
					}
				}
			}
		}
		
		/*
		* return the sum total of all measurements of the specified type
		*/
		public static double getTotal(int type, DataSet lesionDataSet)
		{
			// Adds the first total value of each structure under type; structures without a total
			// are skipped, and an absent type gives 0.
			double total = 0;
			
			if (lesionDataSet.contains(type))
			{
				DataSet[] structures = (DataSet[]) lesionDataSet.get(type).toArray();
				
				for (int structureind = 0; structureind < structures.Length; structureind++)
				{
					if (structures[structureind].contains(LesionControls.Model.MeasurementSet.total))
					{
						double tempTotal = structures[structureind].getDoubleAt(LesionControls.Model.MeasurementSet.total, 0);
						total += tempTotal;
					}
				}
			}
			
			return total;
		}
		
		/*
		*  'CT Axial' from 'CT Axial@1'
		*/
		public static System.String getLayerId(DataSet reportDataSet)
		{
			// A missing active layer attribute yields "", which passes through unchanged.
			System.String id = reportDataSet.getStringAt(MirrorDictionary.Attributes.activeLayer, 0, "");
			
			// Only the last '@' splits, so "CT Axial@1" becomes "CT Axial ", with a trailing space
			// for the caller to join to following text.
			int index = id.LastIndexOf('@');
			if (index >= 0)
				id = id.Substring(0, index);
			if (!id.Equals(""))
				id += " ";
			
			return id;
		}
		
		/// <summary>
		/// Codes map as 0 RECIST, 1 crosshair, 2 volume and 3 non-target; any other code throws
		/// AppIllegalArgumentException.
		/// </summary>
		public static System.String getMeasurementIdentifier(int measurementType)
		{
			switch (measurementType)
			{
				
				case 0: 
					return recistLabel;
				
				case 1: 
					return crosshairLabel;
				
				case 3: 
					return nonTargetLabel;
				
				case 2: 
					return volumeLabel;
				}
			throw new AppIllegalArgumentException("Unknown measurement type " + java.lang.Integer.toString(measurementType));
		}
		
		/// <summary>
		/// Private, so the class is used only through its static members.
		/// </summary>
		private MeasureReportUtils()
		{
		}
		
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public virtual System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
