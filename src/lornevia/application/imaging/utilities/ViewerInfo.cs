/*
 * Reads a viewer's state from its model and its "#DataPort" port, with each instance method
 * wrapping the static method of the same name for the stored viewer. The primary data view is the
 * wire of the first active pin found on the data port. Active pins come from the model, or from
 * all data-port pins when the model lists none. The current image is taken from that view at a
 * data point derived from an index in the model, mapped through the pin's indexer when one exists.
 * Presentation and modality start from that image, while getViewerType inspects the image under
 * cell 0.
 */
using System;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer;

namespace lornevia.application.imaging.utilities
{
	public class ViewerInfo
	{
		public Viewer viewer;

		public ViewerInfo(Viewer viewer)
		{
			setViewer(viewer);
		}

		public virtual void setViewer(Viewer viewer)
		{
			this.viewer = viewer;
		}

		public virtual Viewer getViewer()
		{
			return  this.viewer;
		}

		public virtual DataView getPrimaryDataView()
		{
			return ViewerInfo.getPrimaryDataView(this.viewer);
		}

		/// <summary>
		/// Null for a null viewer or when no active pin name is a pin on "#DataPort"; the first
		/// match wins, so active pins {"b","a"} both on the port give the view wired to "b".
		/// </summary>
		public static DataView getPrimaryDataView(Viewer viewer)
		{
		    DataView dataview = null;

            if (viewer != null)
            {
                string[] pins = getActivePins(viewer);
                for (int i = 0; i < pins.Length; i++)
                {
                    if (viewer.containsPort("#DataPort") && viewer.port("#DataPort").contains(pins[i]))
                    {
                        dataview = (DataView)viewer.port("#DataPort").pin(pins[i]).wire();
                        break;
                    }
                }
            }

            return dataview;
		}

		public virtual DataNode getCurrentImage()
		{
			return ViewerInfo.getCurrentImage(this.viewer);
		}

		/// <summary>
		/// Null when there is no primary view or its content is empty. When no current data point
		/// can be worked out, the image at point 0 is used.
		/// </summary>
		public static DataNode getCurrentImage(Viewer viewer)
		{
		    DataView dataview = getPrimaryDataView(viewer);

            if (dataview == null || dataview.content().size() == 0)
            {
                return null;
            }

            Pin pin = getPin(viewer, dataview);

            DataPoint datapoint = getCurrentDataPoint(viewer, pin);
            if (datapoint == null)
            {
                datapoint = new DataPoint(0);
            }

            DataNode datanode = dataview.image(datapoint);

            return datanode;
		}

		/// <summary>
		/// Matches the wire by reference; null if either argument is null, the port is missing or
		/// no pin carries dv.
		/// </summary>
		public static Pin getPin(Viewer viewer, DataView dv)
		{
		    if (viewer == null || dv == null)
            {
                return null;
            }

            Port port = viewer.port("#DataPort");
            if (port == null)
            {
                return null;
            }

            for (java.util.Iterator iterator = port.pins().iterator(); iterator.hasNext(); )
            {
                Pin pin = (Pin)iterator.next();
                if (pin.wire() == dv)
                {
                    return pin;
                }
            }

            return null;
		}

		/// <summary>
		/// Reads an index from the model, and a missing or negative one gives null. Without an
		/// indexer for the pin, the index is used directly. With one, the indexer's offset is added
		/// first: index 2 with offset 5 asks the point indexer for point 7. An indexer data set
		/// without a PointIndexer gives null.
		/// </summary>
		public static DataPoint getCurrentDataPoint(Viewer viewer, Pin pin)
		{
			DataSet viewerModel = viewer.getModel();
			if (viewerModel == null)
			{
				return null;
			}
			DataSet viewerDataSet = viewerModel.getDataSetAt(1074221314, 0, (DataSet)null);
			if (viewerDataSet == null)
			{
				return null;
			}
			int index = viewerDataSet.getIntAt(1074221068, 0, -1);
			if (index < 0)
			{
				return null;
			}
			DataSet indexerDataSet = ViewerInfo.getIndexer(viewerModel, pin);
			if (indexerDataSet == null)
			{
				return new DataPoint(index);
			}
			int offset = indexerDataSet.getIntAt(1074221330, 0, 0);
			PointIndexer indexer = ViewerInfo.getPointIndexer(viewer, indexerDataSet);
			if (indexer == null)
			{
				return null;
			}
			return indexer.point(index + offset);
		}

		/// <summary>
		/// A null pin picks the first indexer. Otherwise it picks the one whose pin-name attribute
		/// equals pin.name(), or null when none matches or the sequence is missing or empty.
		/// </summary>
		public static DataSet getIndexer(DataSet viewerModel, Pin pin)
		{
			DataSet viewerDataSet = viewerModel == null ? (DataSet) null : viewerModel.getDataSetAt(1074221312, 0, (DataSet)null);
			if (viewerDataSet == null)
			{
				return null;
			}
			SequenceAttribute seqIndexers = (SequenceAttribute) viewerDataSet.get(1074221574);
			if (seqIndexers == null || seqIndexers.size() == 0)
			{
				return null;
			}
			if (pin == null)
			{
				return seqIndexers.get(0);
			}
			for (int i = 0; i < seqIndexers.size(); i++)
			{
				DataSet indexerDataSet = seqIndexers.get(i);
				String pinName = indexerDataSet.getStringAt(1074221328, 0, "");
				if (pinName.Equals(pin.name()))
				{
					return indexerDataSet;
				}
			}
			return null;
		}

		/// <summary>
		/// The indexer is the aspect under tag 1074221059 of the indexer data set, resolved in the
		/// viewer's context.
		/// </summary>
		private static PointIndexer getPointIndexer(Viewer viewer, DataSet dsIndexer)
		{
			if (viewer == null || dsIndexer == null)
			{
				return null;
			}
			Context context = viewer.context();
			PointIndexer indexer = (PointIndexer) dsIndexer.aspects(context).get(1074221059);
			return indexer;
		}

		public virtual DataNode getCurrentPresentation()
		{
			return ViewerInfo.getCurrentPresentation(this.viewer);
		}

		public static DataNode getCurrentPresentation(Viewer viewer)
		{
			DataView dv = ViewerInfo.getPrimaryDataView(viewer);
			DataNode n = ViewerInfo.getCurrentImage(viewer);
			if (dv != null && n != null)
			{
				return dv.presentation(n);
			}
			return (DataNode) null;
		}

		public virtual String[] getActivePins()
		{
			return  ViewerInfo.getActivePins(this.viewer);
		}

		/// <summary>
		/// Prefers the list stored in the viewer data set. If that is absent or empty, it falls
		/// back to the names of every pin on "#DataPort" in port order. A null viewer gives an
		/// empty array.
		/// </summary>
		public static String[] getActivePins(Viewer viewer)
		{
			String[] activePins =  new String[0];
			if (viewer != null)
			{
				DataSet viewerModel = viewer.getModel();
				if (viewerModel != null && viewerModel.contains(1074221312))
				{
					DataSet viewerDataSet = viewerModel.getDataSetAt(1074221312, 0);
					if (viewerDataSet != null && viewerDataSet.contains(1074221570))
					{
						activePins = (String[]) viewerDataSet.get(1074221570).toArray();
					}
				}
				if (activePins.Length == 0)
				{
					Port port = viewer.port("#DataPort");
					if (port != null)
					{
						java.util.List pinList = port.pins();
						activePins = new String[pinList.size()];
						for (int i = 0; i < pinList.size(); i++)
						{
							activePins[i] = ((Pin) pinList.get(i)).name();
						}
					}
				}
			}
			return activePins;
		}

		public virtual String getModality()
		{
			return  ViewerInfo.getModality(this.viewer);
		}

		/// <summary>
		/// Empty string when there is no current image, no series for it or no such attribute on
		/// the series.
		/// </summary>
		public static String getModality(Viewer viewer)
		{
			DataNode image = ViewerInfo.getCurrentImage(viewer);
			if (image != null)
			{
				DataNode series = DataModelUtil.getSeriesFromImage(image);
				if (series != null)
				{
					return  series.getStringAt(524384, 0, "");
				}
			}
			return "";
		}

		/// <summary>
		/// Classifies by the image at cell 0's data point: an image without tag 537350401 is 2D.
		/// With that tag, the type string of its first volume:Render3D entry is compared
		/// case-insensitively to "volume" and "reformat". Any other type, or a missing cell, view
		/// or image, gives NoViewer.
		/// </summary>
		public static int getViewerType(Viewer viewer)
		{
			Viewer.Cell cell = viewer.cell(0);
			if (cell != null)
			{
				DataView dataView = ViewerInfo.getPrimaryDataView(viewer);
				if (dataView != null)
				{
					DataNode image = dataView.image(cell.getDataPoint());
					if (image != null)
					{
						if (image.contains(537350401))
						{
							DataSet basePlane =  (DataSet) image.select(".//volume:Render3D")[0];
							if (basePlane != null)
							{
								String type =  basePlane.getStringAt(537350473, 0, "");
								if (type.ToLower().Equals("volume"))
								{
									return ViewerType.Volume;
								}
								if (type.ToLower().Equals("reformat"))
								{
									return ViewerType.Reformatter;
								}
							}
						}
						else
						{
							return ViewerType.Viewer2D;
						}
					}
				}
			}
			return ViewerType.NoViewer;
		}

		public virtual Viewer.Cell getSelectedCell()
		{
			return ViewerInfo.getSelectedCell(this.viewer);
		}

		/// <summary>
		/// Reads the same model index as getCurrentDataPoint but uses it as a cell number; a
		/// missing index asks for cell -1.
		/// </summary>
		public static Viewer.Cell getSelectedCell(Viewer viewer)
		{
			DataSet highlightedDataSet = viewer.getModel().getDataSetAt(1074221314, 0, (DataSet)null);
			if (highlightedDataSet == null)
			{
				return null;
			}
			Viewer.Cell highlightedCell =  viewer.cell(highlightedDataSet.getIntAt(1074221068, 0, -1));
			return highlightedCell;
		}

		/// <summary>
		/// Int codes returned by getViewerType.
		/// </summary>
		public class ViewerType
		{
			public const int NoViewer = 0;
			public const int Viewer2D = 1;
			public const int Reformatter = 2;
			public const int Volume = 3;
		}
	}
}
