using System;
using System.Collections;
using System.Reflection;
using java.util;
using lornevia.application.mirror.ui.measurecontrols;
using lornevia.application.mirror.ui.viewingcontrols;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.telleren.net.imaging.utilities;
using lornevia.application.data.utilities;
using lornevia.application.imaging.viewpage;
using ArrayList=java.util.ArrayList;
using MPR=lornevia.embryos.client.imaging.LockStepDataViewReflector;

using Viewer = lornevia.imaging.viewer.Viewer;

namespace lornevia.application.telleren.net.ui.measurecontrols
{
	/// <summary>
	/// Desktop measurement-controls core: builds titles that mark the side of a two-series
	/// comparison, picks the measurement table and routes MPR lesion scrolling.
	/// </summary>
	public class NetMeasureControlsCore:MeasureControlsCore
	{
		public NetMeasureControlsCore(MeasureControlsUI ui):base(ui)
		{
		}// public NetMeasureControlsCore(MeasureControlsUI ui)

		/// <summary>
		/// Title is the study date, then "-" and the description if that is not empty, then a side
		/// suffix only when a second viewer holds images.
		/// </summary>
		public virtual String getTitleString(String studayDate, String seriesDescription, String seriesInstanceUid)
		{
			String currentTitle = studayDate;
			if (!"".Equals(seriesDescription))
			{
				currentTitle += "-" + seriesDescription;
			}// if (!"".Equals(seriesDescription))
			List viewers = getViewers();
			if (viewers.size()>1)
			{
				DataView dummyDataView = ImageUtils.getFirstDataView((Viewer)viewers.get(1));
				// A second viewer with no images means no comparison is shown, so the title gets
				// no side suffix.
				if(dummyDataView.length(0) > 0)
				{
					Viewer viewer = (Viewer)viewers.get(0);
					DataView dataView = ImageUtils.getFirstDataView(viewer);
					DataNode image = dataView.image(new DataPoint(0));
					DataNode annotationSeries = DataModelUtil.getSourceSeriesFromImage(image);
					ViewPage viewPage = (ViewPage)((ToolbarCore)ContextBroker.bindToObject("@Application.ToolbarCore")).port("#ViewPagePort").pin(0).wire();
					// Only the "2d_telleren.xml" protocol lays the two series out side by side;
					// every other protocol stacks them, so they are named top and bottom.
					bool LeftRight = "2d_telleren.xml".Equals(viewPage.getModel().getStringAt(ViewPage.Model.protocol, 0));
					// The series whose tag 2097166 matches the first viewer's source series takes
					// the left or top suffix; any other series takes the right or bottom one.
					if (((DataSet)annotationSeries).getStringAt(lornevia.data.dicom.Dicom.seriesInstanceUid, 0, "").Equals(seriesInstanceUid))
					{
						if (LeftRight)
						{
							String Left= getResourceString("LeftText");
							currentTitle += Left;
						}
						else
						{
							String Top= getResourceString("TopText");
							currentTitle += Top;
						}
					}
					else
					{
						if (LeftRight)
						{
							String Right = getResourceString("RightText");
							currentTitle += Right;
						}
						else
						{
							String Bottom = getResourceString("BottomText");
							currentTitle += Bottom;
						}
					}
				}
			}// if (viewers.size()>1)
			return currentTitle;
		}// public virtual String getTitleString(String studayDate, String seriesDescription, String seriesInstanceUid)

		public override void reconfigure()
		{
			// The old table is disposed before it is replaced, so it does not stay attached once
			// the new one exists.
			if (m_measurementsTable != null)
			{
				m_measurementsTable.dispose();
			}// if (m_measurementsTable != null)
			// compareAll picks a table with rows for all users; otherwise the table holds one
			// user's rows. Either way it is filled straight away.
			if (compareAll())
			{
				m_measurementsTable = new NetAllUsersRowMeasurementTable(this);
				m_measurementsTable.update();
			}// if (compareAll())
			else
			{
				m_measurementsTable = new NetOneUserRowMeasurementTable(this);
				m_measurementsTable.update();
			}// if (compareAll()) else
		}// public override void reconfigure()

		public override void scrollToMPRLesion(DataView dataView, String identifier, String layerId, int measurementType, int lesionNum)
		{
			LesionManager manager = getLesionManager();
			// Only a NetLesionManager paired with an MPR view can scroll the linked planes; every
			// other pairing falls back to the base behaviour.
			if (manager is NetLesionManager && (dataView is MPR))
			{
				((NetLesionManager)manager).scrollToLesion((MPR)dataView, identifier, layerId, measurementType, lesionNum);
			}// if (manager is NetLesionManager)
			else
			{
				base.scrollToMPRLesion(dataView, identifier, layerId, measurementType, lesionNum);
			}// if (manager is NetLesionManager) else
		}// public override void scrollToMPRLesion(DataView dataView, String identifier, String layerId, int measurementType, int lesionNum)

		public override LesionManager getLesionManager()
		{
			return base.getLesionManager();
		}// public override LesionManager getLesionManager()

		public override LayerManager getLayerManager()
		{
			return base.getLayerManager();
		}// public override LayerManager getLayerManager()

		private static String getResourceString(String key)
		{
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			LocaleResourceManager bindToObject = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
			String resString = bindToObject.getStringResource(executingAssembly, "lornevia.application.telleren.net.ui.measurecontrols.resources.NetUiMeasureRes", key);
			return resString;
		}// private static String getResourceString(String key)

		public virtual void addMeasurement(TableRow row, int measurementType, String layerId, String label, int lesionNumber, Object value)
		{
		}// public virtual void addMeasurement(TableRow row, int measurementType, String layerId, String label, int lesionNumber, Object value)

		public virtual void updateMeasurement(TableRow row, int measurementType, String layerId, String label, int lesionNumber, Object value)
		{
			// value must be a java ArrayList with at least three entries; index 2 holds the row
			// label.
			if(m_measurementsTable!=null && !lesions2D())
			{
				String smallLesionHighlighted = "";
				// The label always gains a trailing space, since the appended text is empty.
				label = label + " " + smallLesionHighlighted;
				ArrayList arrayLips = (ArrayList)value;
				arrayLips.set(2, label);
			}// if(m_measurementsTable!=null && !lesions2D())
		}// public virtual void updateMeasurement(TableRow row, int measurementType, String layerId, String label, int lesionNumber, Object value)
		public override String getSetID(DataSet image)
		{
			// A null image gives an empty set ID instead of a call on null.
			return (image == null) ? "" : NetUtils.viewName(image);
		}
	}// NetMeasureControlsCore : MeasureControlsCore
}// namespace lornevia.application.telleren.net.ui.measurecontrols
