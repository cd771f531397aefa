/*
 * Maps each on-screen column position of the measurements table to a column code, and answers
 * three questions per position: its header text, the text a Measurement shows there, and the
 * comparators used to sort by it. Every lookup first reads columns[index] to get the code, then
 * walks an if-else chain that compares it against the ColumnID fields. A code that matches no
 * branch yields an empty string or a null comparator array. One class can therefore present any
 * subset or order of columns, as set by the array passed to the constructor.
 */
using System;

namespace lornevia.application.mirror.ui.measurecontrols {
	public class TableLayout {
		

		
		/// <summary>
		/// The index is the display position and the value is a ColumnID code; for example {8, 1,
		/// 4} shows Position, Type and Measurement in that order. The constructor keeps the
		/// caller's array reference, so later edits to that array change this layout.
		/// </summary>
		public int[] columns;
		
		
		public TableLayout(int[] columns) : base() {
			this.columns = columns;
		}

		
		/// <summary>
		/// Equals columns.Length; getComparators and getColumnHeader treat any index at or above
		/// this value as out of range.
		/// </summary>
		public virtual int getNumberOfColumns() {
			int numColumns = this.columns.Length;
			return numColumns;
		}

		
		/// <summary>
		/// Builds a three-level sort for the column at colIndex: the first comparator orders by
		/// that column and the next two break ties. Returns null when colIndex is at or past the
		/// end of columns or when the code matches no ColumnID; a negative colIndex is not checked
		/// and throws. Example: with columns {2, 0, 1} and colIndex 0 the code is label, giving
		/// label, then type, then study date.
		/// </summary>
		public virtual java.util.Comparator[] getComparators(int colIndex) {
			if (colIndex >= this.columns.Length) {
				return null;
			}

			int comparatorSize;
			
			java.util.Comparator[] comparators = null;
			// Study date ties fall back to type, then label.
			if (this.columns[colIndex] == ColumnID.studyDate) {
				comparatorSize = 3;

				comparators = new java.util.Comparator[comparatorSize];
				// Each MeasurementComparator is given a column code: the primary one takes the
				// array entry itself, and the tie-breakers take fixed codes.
				comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
				comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.measurementType);
				comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.label);
			}
			else {
				// Type ties fall back to label, then study date, so rows of one type come out in
				// label order.
				if (this.columns[colIndex] == ColumnID.measurementType) {
					comparatorSize = 3;

					comparators = new java.util.Comparator[comparatorSize];

					comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
					comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.label);
					comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.studyDate);
				}
				else {
					// Label ties fall back to type, then study date.
					if (this.columns[colIndex] == ColumnID.label) {
						comparatorSize = 3;

						comparators = new java.util.Comparator[comparatorSize];
						comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
						comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.measurementType);
						comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.studyDate);
					}
					else {
						// From series description on, every remaining column uses the same
						// tie-breakers: type, then label.
						if (this.columns[colIndex] == ColumnID.seriesDescription) {
							comparatorSize = 3;

							comparators = new java.util.Comparator[comparatorSize];
							comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
							comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.measurementType);
							comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.label);

						}
						else {
							if (this.columns[colIndex] == ColumnID.measurementValue) {
								comparatorSize = 3;

								comparators = new java.util.Comparator[comparatorSize];

								comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
								comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.measurementType);
								comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.label);
							}
							else {
								if (this.columns[colIndex] == ColumnID.diameter) {
									comparatorSize = 3;

									comparators = new java.util.Comparator[comparatorSize];

									comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
									comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.measurementType);
									comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.label);
								}
								else {
									if (this.columns[colIndex] == ColumnID.perpendicular) {
										comparatorSize = 3;

										comparators = new java.util.Comparator[comparatorSize];

										comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
										comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.measurementType);
										comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.label);
									}
									else {
										if (this.columns[colIndex] == ColumnID.height) {
											comparatorSize = 3;

											comparators = new java.util.Comparator[comparatorSize];

											comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
											comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.measurementType);
											comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.label);
										}
										else {
											if (this.columns[colIndex] == ColumnID.position) {
												comparatorSize = 3;

												comparators = new java.util.Comparator[comparatorSize];

												comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
												comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.measurementType);
												comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.label);
											}
											else {
												if (this.columns[colIndex] == ColumnID.user) {
													comparatorSize = 3;

													comparators = new java.util.Comparator[comparatorSize];

													comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
													comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.measurementType);
													comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.label);
												}
												else {
													if (this.columns[colIndex] == ColumnID.min) {
														comparatorSize = 3;

														comparators = new java.util.Comparator[comparatorSize];

														comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
														comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.measurementType);
														comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.label);

													}
													else {
														if (this.columns[colIndex] == ColumnID.max) {
															comparatorSize = 3;

															comparators = new java.util.Comparator[comparatorSize];

															comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
															comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.measurementType);
															comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.label);
														}
														else {
															if (this.columns[colIndex] == ColumnID.mean) {
																comparatorSize = 3;

																comparators = new java.util.Comparator[comparatorSize];

																comparators[0] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(this.columns[colIndex]);
																comparators[1] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.measurementType);
																comparators[2] = new lornevia.application.mirror.ui.measurecontrols.comparators.MeasurementComparator(ColumnID.label);
															}
														}
													}
												}
											}
										}
									}
								}
							}

						}
					}
				}
			}

			// Still null if no branch matched, for example for a code outside 0 to 12.
			return comparators;
		}


		
		/// <summary>
		/// Integer codes for the thirteen possible columns, numbered 0 to 12; these are the values
		/// stored in columns. They are plain static fields, and every chain in this class compares
		/// against their current values with ==.
		/// </summary>
		public class ColumnID {
			public static int studyDate = 0;
			public static int measurementType = 1;
			public static int label = 2;
			public static int seriesDescription = 3;
			public static int measurementValue = 4;
			public static int diameter = 5;
			public static int perpendicular = 6;
			public static int height = 7;
			public static int position = 8;
			public static int user = 9;
			public static int min = 10;
			public static int max = 11;
			public static int mean = 12;
			
			public ColumnID() : base() {
			}
		}

		
		/// <summary>
		/// Returns the header text for a display position. When column is at or past the end of
		/// columns the result is an empty string; for example, 3 in a three-column layout gives "".
		/// Negative positions are not checked and throw.
		/// </summary>
		public virtual string getColumnHeader(int column) {
			string columnHeader;
			if (column >= this.columns.Length) {
				columnHeader = "";
			}
			else {
				columnHeader = this.getColumnHeaderForColumnID(this.columns[column]);
			}

			return columnHeader;
		}

		
		/// <summary>
		/// Translates a column code into its fixed English header text.
		/// </summary>
		private string getColumnHeaderForColumnID(int columnId) {
			string columnHeader;
			if (columnId == ColumnID.studyDate) {
				columnHeader = "Study Date";
			}
			else {
				if (columnId == ColumnID.measurementType) {
					columnHeader = "Type";
				}
				else {
					if (columnId == ColumnID.label) {
						columnHeader = "Label";
					}
					else {
						if (columnId == ColumnID.seriesDescription) {
							columnHeader = "Series";
						}
						else {
							if (columnId == ColumnID.measurementValue) {
								columnHeader = "Measurement";
							}
							else {
								if (columnId == ColumnID.diameter) {
									columnHeader = "(X) Diameter";
								}
								else {
									if (columnId == ColumnID.perpendicular) {
										columnHeader = "(Y) Perpendicular";
									}
									else {
										if (columnId == ColumnID.height) {
											columnHeader = "(Z) Height";
										}
										else {
											if (columnId == ColumnID.position) {
												columnHeader = "Position";
											}
											else {
												if (columnId == ColumnID.user) {
													columnHeader = "User";
												}
												else {
													if (columnId == ColumnID.min) {
														columnHeader = "Min";
													}
													else {
														if (columnId == ColumnID.max) {
															columnHeader = "Max";
														}
														else {
															if (columnId == ColumnID.mean) {
																columnHeader = "Mean";
															}
															else {
																// Reached for any code outside 0 to 12, so an
																// unrecognised column shows a blank header.
																columnHeader = "";
															}
														}
													}
												}
											}
										}
									}
								}
							}

						}
					}
				}
			}

			return columnHeader;
		}


		// Unused
		private int getColumnIndexForColumnID(int columnId) {
			int num2;
			int num = 0;
			while (true) {
				if (num >= this.columns.Length) {
					num2 = -1;
					break;
				}

				if (this.columns[num] == columnId) {
					num2 = num;
					break;
				}

				num++;
			}
			return num2;
		}


		/// <summary>
		/// Reads the code at position col and calls the matching Measurement getter. For example,
		/// with columns {0, 4} and col 1 the code is measurementValue, so the cell shows
		/// getDisplayValue(). Unlike getColumnHeader, col is not range-checked and a position
		/// outside columns throws; an unknown code yields an empty string.
		/// </summary>
		public virtual string getDisplayedValue(Measurement measurement, int col) {
			int columnID = this.columns[col];
			string value;
			// Study date, label, series description and user come from plain getters, while the
			// other columns use the getDisplay* variants.
			if (columnID == ColumnID.studyDate) {
				value = measurement.getStudyDate();
			}
			else {
				if (columnID == ColumnID.measurementType) {
					value = measurement.getDisplayMeasurementType();
				}
				else {
					if (columnID == ColumnID.label) {
						value = measurement.getLabel();
					}
					else {
						if (columnID == ColumnID.seriesDescription) {
							value = measurement.getSeriesDescription();
						}
						else {
							if (columnID == ColumnID.measurementValue) {
								value = measurement.getDisplayValue();
							}
							else {
								if (columnID == ColumnID.diameter) {
									value = measurement.getDisplayDiameter();
								}
								else {
									if (columnID == ColumnID.perpendicular) {
										value = measurement.getDisplayPerpendicular();
									}
									else {
										if (columnID == ColumnID.height) {
											value = measurement.getDisplayHeight();
										}
										else {
											if (columnID == ColumnID.position) {
												value = measurement.getDisplayPosition();
											}
											else {
												if (columnID == ColumnID.user) {
													value = measurement.getUserName();
												}
												else {
													if (columnID == ColumnID.min) {
														value = measurement.getDisplayMin();
													}
													else {
														if (columnID == ColumnID.max) {
															value = measurement.getDisplayMax();
														}
														else {
															if (columnID == ColumnID.mean) {
																value = measurement.getDisplayMean();
															}
															else {
																// Reached for any code outside 0 to 12, so an
																// unrecognised column renders as an empty cell.
																value = "";
															}
														}
													}
												}
											}
										}
									}
								}
							}

						}
					}
				}
			}
			return value;
		}

	}
}
