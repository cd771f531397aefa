/*
 * Abstract base for a measurements table. Subclasses supply the clear and update logic, the header
 * and cell layout, and the measurement behind each row. The base resolves shared services at
 * construction and keeps the sort column and direction. The constructor registers an SUV listener,
 * and every SUV change event calls recalculatePETVolumeMeasurements, which does nothing unless
 * overridden. dispose removes that same listener. sortByColumn updates the sort state and then
 * calls the sortTable hook.
 */
using System;
using System.Collections;
using com.ms.vjsharp.cor;
using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.mirror.data;
using lornevia.application.imaging.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.mirror.ui.measurecontrols
{
	public abstract class MeasurementsTable
	{
		[JavaFlags(4)]
		public MeasureControlsCore core;
		[JavaFlags(4)]
		public MirrorContext mirrorContext;
		[JavaFlags(4)]
		public LocaleResourceManager lrm;
		[JavaFlags(4)]
		public ContextAspectFactory contextAspect;
		[JavaFlags(4)]
		public lornevia.application.core.interfaces.Logger logger;
		[JavaFlags(4)]
		public java.util.ArrayList seriesList;
		[JavaFlags(4)]
		public java.util.ArrayList dataViewList;
		[JavaFlags(4)]
		public bool ascending;
		[JavaFlags(4)]
		public int sortColumnIndex;
		
		public virtual void dispose()
		{
			// Removes the exact listener instance the constructor registered; after this, SUV
			// changes no longer trigger recalculation on this table.
			SuvUtils.removeListenerForSuvUpdates(suvManagerListener);
		}
		
		public abstract void clear();
		
		public abstract void  update();
		
		public abstract int getNumberOfHeaderRows();
		
		public abstract int getNumberOfHeaderColumns();
		
		public abstract int getNumberOfColumns();
		
		public abstract int getNumberOfRows();
		
		public abstract System.String getCellValue(int row, int col);
		
		public abstract Measurement getMeasurement(int row);
		
		/// <summary>
		/// Created first in the constructor and kept so that dispose can unregister the same
		/// instance.
		/// </summary>
		private SuvManager.Listener suvManagerListener;
		
		public MeasurementsTable(MeasureControlsCore core)
		{
			suvManagerListener = new SuvListener(this);
			this.core = core;
			lrm = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
			mirrorContext = core.getMirrorContext();
			contextAspect = (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");
			logger = Log.getLogger(this);
			dataViewList = new java.util.ArrayList();
			seriesList = new java.util.ArrayList();
			ascending = true;
			sortColumnIndex = 0;
			// Registration comes last, after every base field is set, because an event leads to
			// recalculatePETVolumeMeasurements, which subclasses may implement using these fields.
			SuvUtils.addListenerForSuvUpdates(suvManagerListener);
		
		}
		
		[JavaFlags(4)]
		public virtual java.util.ArrayList getPartitions()
		{
			// Flattens the partitions of every study in the mirror context into one list, in study
			// iteration order.
			java.util.ArrayList partitions = new java.util.ArrayList();
			{
				java.util.Iterator studyIter = mirrorContext.studies().iterator();
				
				while (studyIter.hasNext())
				{
					Study study = (Study) studyIter.next();
					partitions.addAll(study.partitions());
				}
			}
			return partitions;
		}
		
		[JavaFlags(4)]
		public virtual bool customizeExportTable()
		{
			return false;
		}
		
		[JavaFlags(4)]
		public virtual void  writeResultsTableToFile(System.String exportFileName)
		{
		}
		
		public virtual void sortByColumn(int colIndex)
		{
			// Clicking the current sort column flips the direction; a different column becomes the
			// sort column and starts ascending. E.g. column 2 clicked twice gives ascending, then
			// descending.
			if (colIndex == sortColumnIndex)
				ascending ^= true;
			else
			{
				sortColumnIndex = colIndex;
				ascending = true;
			}
			
			sortTable();
		}
		
		[JavaFlags(4)]
		public virtual void sortTable()
		{
		}
		
		[JavaFlags(4)]
		public virtual void recalculatePETVolumeMeasurements()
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
		
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/application/core/interfaces/SuvManager+Listener;")]
		[InnerAttribute()]
		public class SuvListener : SuvManager.Listener
		{
			[JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private MeasurementsTable outer;
			
			/// <summary>
			/// Each SUV change event is passed straight to the owning table.
			/// </summary>
			public virtual void  occurred(SuvChangeEvent e)
			{
				outer.recalculatePETVolumeMeasurements();
			}
			
			public SuvListener(MeasurementsTable outer)
			{
				this.outer = outer;
				// The field is assigned before the check; a null owner still throws
				// NullReferenceException.
				if (outer == null)
					throw new System.NullReferenceException();
			}
			
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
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
}
