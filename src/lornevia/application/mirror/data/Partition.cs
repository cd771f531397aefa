/*
 * Groups one or more series into an array of DataViews for review, and stores the selected view
 * index as aspect 5 on the first series' node. With a list of series, the series are sorted by
 * date, time and then UID, and all their views are gathered. Images are then bucketed by slice
 * location, within 0.0001, and each new view gets one image per location, borrowed from another
 * view where its own has none. The single-series constructor uses that series' own views, and
 * setCurrentView keeps that series' current view in step.
 */
using System;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit.utility;
namespace lornevia.application.mirror.data
{
	public class Partition
	{

        public readonly MirrorContext mirrorContext;
        public DataView[] dataViews;
        public java.util.ArrayList seriesList;
        /// <summary>
        /// Shared by all partitions; SeriesComparator holds no state.
        /// </summary>
        private static readonly java.util.Comparator seriesComparator = new SeriesComparator();
		
		public class SeriesComparator:java.util.Comparator
		{
			/// <summary>
			/// Nulls sort last; otherwise the comparison is ordinal on series date, then time, then
			/// UID, with missing values read as "". Example: equal dates with times "0900" and
			/// "1000" give a negative result at the time step, so the first series sorts first.
			/// </summary>
			virtual public int compare(System.Object o1, System.Object o2)
			{
				int result = 0;
				if (o1 == o2)
					result = 0;
				else if (o1 == null)
					result = 1;
				else if (o2 == null)
					result = - 1;
				else
				{
					Series seriesA = (Series) o1;
					Series seriesB = (Series) o2;
					DataNode da = seriesA.node();
					DataNode db = seriesB.node();
					System.String dateA = da.getStringAt(0x00080021, 0, "");
					System.String dateB = db.getStringAt(0x00080021, 0, "");
					result = System.String.CompareOrdinal(dateA, dateB);
					if (result == 0)
					{
						System.String timeA = da.getStringAt(0x00080031, 0, "");
						System.String timeB = db.getStringAt(0x00080031, 0, "");
						result = System.String.CompareOrdinal(timeA, timeB);
					}
					if (result == 0)
					{
						System.String uidA = da.getStringAt(0x0020000E, 0, "");
						System.String uidB = db.getStringAt(0x0020000E, 0, "");
						result = System.String.CompareOrdinal(uidA, uidB);
					}
				}
				return result;
			}
		}
		/// <summary>
		/// Locations less than 0.0001 apart count as the same slice.
		/// </summary>
		private const double EPSILON = 0.0001;
		
		/// <summary>
		/// seriesList and dataViews stay null, so node, review, setCurrentView and setComparator
		/// need them assigned first; only getViewCount handles a null dataViews.
		/// </summary>
		public Partition(MirrorContext context)
		{
			mirrorContext = context;
			seriesList = null;
			dataViews = null;
		}
		
		public Partition(MirrorContext context, Series series)
		{
			mirrorContext = context;
            seriesList = new java.util.ArrayList(1);

			seriesList.add(series);

			// Reuses the series' own views directly, without regrouping them by location.
			dataViews = new DataView[series.getViewCount()];

			for (int i = 0; i < dataViews.Length; i++)
			{
				dataViews[i] = series.review(i);
			}

			// If the series has no views, index 0 is out of range and setCurrentView stores
			// nothing.
			setCurrentView(0);
		}
		
		public Partition(MirrorContext context, java.util.List seriesList, java.util.Comparator imageComparator)
		{
			mirrorContext = context;

			this.seriesList = new java.util.ArrayList(seriesList);
			// This sorts the copy kept in this.seriesList; the caller's list is left in its
			// input order.
			java.util.Collections.sort(this.seriesList, seriesComparator);

			// Must run after sorting, because the order of the views follows the order of the
			// series.
			generateNewViews(imageComparator);

			setCurrentView(0);
		}

		/// <summary>
		/// Concatenates views series by series in seriesList order; a view's position in this list
		/// is the slot index used by generateLocationMap and generateNewViews.
		/// </summary>
		virtual public java.util.List extractAllViews()
		{
			java.util.ArrayList result = new java.util.ArrayList();

			for (int i = 0; i < seriesList.size(); i++)
			{
				Series series = (Series) seriesList.get(i);
				for (int j = 0; j < series.getViewCount(); j++)
				{
					DataView view = series.review(j);
					result.add(view);
				}
			}

			return result;
		}

		/// <summary>
		/// Maps each slice location to an array with one slot per view, where slot i holds view i's
		/// image at that location or null. Example: view 0 at 10.0 creates key 10.0 with [img0,
		/// null], and view 1 at 10.00005 is within EPSILON, so it fills slot 1. If a later image in
		/// the same view lands on the same key, it overwrites the earlier one.
		/// </summary>
		virtual public java.util.Map generateLocationMap(java.util.List dataViewList)
		{
			java.util.HashMap result = new java.util.HashMap();
			int i;
			int j;
			for (i = 0; i < dataViewList.size(); i++)
			{
			    DataView dataView = (DataView)dataViewList.get(i);
				for (j = 0; j < dataView.length(0); j++)
				{
					DataNode image = dataView.image(new DataPoint(j));
					double location = getSliceLocation(image);
					// findLocation scans every key, so building the map takes time quadratic in
					// the number of distinct locations.
					DataNode[] existingLocationGroup = findLocation(result, location);
					if (existingLocationGroup == null)
					{
						DataNode[] description = new DataNode[dataViewList.size()];
						for (int k = 0; k < description.Length; k++)
						{
							if (k == i)
							{
								description[i] = image;
							}
							else
							{
								description[k] = null;
							}
						}
						result.put(new java.lang.Double(location), description);
					}
					else
					{
						existingLocationGroup[i] = image;
					}
				}
			}
			return result;
		}

		virtual public void  generateNewViews(java.util.Comparator imageComparator)
		{
			java.util.List allViews = extractAllViews();
			java.util.Map allImages = generateLocationMap(allViews);
			
			// One output view per input view, each covering every location in the map.
			dataViews = new DataView[allViews.size()];
			for (int i = 0; i < dataViews.Length; i++)
			{
				dataViews[i] = new DataViewlet(imageComparator);
				java.util.ArrayList imageList = new java.util.ArrayList();
				java.util.ArrayList presentationList = new java.util.ArrayList();
				// Locations are visited in HashMap key order, which is unrelated to their numeric
				// order.
				for (java.util.Iterator e = allImages.keySet().iterator(); e.hasNext(); )
				{
				    java.lang.Double location = (java.lang.Double) e.next();
					DataNode[] thisLocationGroup = (DataNode[]) allImages.get(location);
					if (thisLocationGroup[i] != null)
					{
						DataView view = (DataView) allViews.get(i);
						imageList.add(thisLocationGroup[i]);
						presentationList.add(view.presentation(thisLocationGroup[i]));
					}
					else
					{
						// Find a replacement to keep this location
						for (int j = 0; j < thisLocationGroup.Length; j++)
						{
							// The first non-null slot fills the gap, using the presentation from
							// the view that owns that image; every key was created with one image,
							// so each output view covers every location.
							if (thisLocationGroup[j] != null)
							{
								DataView replacementView = (DataView) allViews.get(j);
								imageList.add(thisLocationGroup[j]);
								presentationList.add(replacementView.presentation(thisLocationGroup[j]));
								break;
							}
						}
					}
				}
				
				((DataViewlet) dataViews[i]).put(imageList, presentationList);
			}
		}
		
		/// <summary>
		/// Out-of-range indexes return null instead of throwing.
		/// </summary>
		virtual public DataView review(int index)
		{
			int length = dataViews.Length;
			DataView result;
            if (index >= 0 && index < length)
                result = dataViews[index];
            else
                result = null;
            return result;
        }

		virtual public DataNode node()
		{
		    // The first series in sorted order supplies the node, which also holds the current
		    // view aspect.
		    Series series = (Series) seriesList.get(0);
			return series.node();
		}

		virtual public DataView review()
		{
			return review(getCurrentView());
		}

        /// <summary>
        /// Out-of-range indexes are ignored. With exactly one series, the series' own current view
        /// is also moved, but only when it differs.
        /// </summary>
        virtual public void setCurrentView(int index)
        {
            if (index >= 0 && index < dataViews.Length)
            {
                node().setAspect(mirrorContext, 5, new java.lang.Integer(index));
                
                if (seriesList.size() == 1)
                {
                    Series singleSeries = mirrorContext.getSeries(node());
                    if (singleSeries != null && singleSeries.getCurrentView() != index)
                    {
                        singleSeries.setCurrentView(index);
                    }
                }
            }
        }

		virtual public int getCurrentView()
		{
			// Reads back the Integer that setCurrentView stored under aspect 5 for this context.
			return ((java.lang.Integer)node().getAspect(mirrorContext, 5)).intValue();
		}
		
		virtual public int getViewCount()
		{
			int result;
			// The only view accessor that accepts the null dataViews left by the context-only
			// constructor.
			if (dataViews == null)
				result = 0;
			else
				result = dataViews.Length;
			return result;
		}

		virtual public void  setComparator(java.util.Comparator comparator)
		{
			// Each view is cast to DataViewlet; a partition built from one series holds views from
			// Series.review, so the cast relies on those being DataViewlets.
			for (int i = 0; i < dataViews.Length; i++)
			{
				((DataViewlet) dataViews[i]).setComparator(comparator);
			}
		}

		virtual public bool containsSeries(DataNode seriesNode)
		{
		    int i;
			for (i = 0; i < seriesList.size(); i++)
			{
				Series series = (Series) seriesList.get(i);
				// Compares node identity, not contents.
				if (series.node() == seriesNode)
				{
					return true;
				}
			}
			return false;
		}

		override public System.String ToString()
		{
			System.Text.StringBuilder buff = new System.Text.StringBuilder(this.GetType().FullName + ':');
			// The tag value and the child count both come from the first series' node.
			return buff.Append(node().getStringAt(0x00080060, 0, "")).Append('[').Append(node().children().size()).Append(']').ToString();
		}
		
		/// <summary>
		/// Takes the cross product of vectors[1] and vectors[2] and dots it with vectors[0].
		/// Example: (1,0,0) × (0,1,0) = (0,0,1), and dotted with (5,5,12) this gives 12.
		/// </summary>
		public static double getSliceLocation(DataSet image)
		{
			Vector[] vectors = new ImageCalculator(image).patientposition();
			return vectors[1].vectorproduct(vectors[2]).scalarproduct(vectors[0]);
		}

		/// <summary>
		/// Returns the first key within EPSILON in iteration order; keys can lie up to twice
		/// EPSILON apart, so a location near two keys goes to whichever key is reached first.
		/// </summary>
		public static DataNode[] findLocation(java.util.HashMap imageLocations, double location)
		{
		    for (java.util.Iterator i = imageLocations.keySet().iterator(); i.hasNext(); )
		    {
			    java.lang.Double currentLocation = (java.lang.Double) i.next();
                
			    if (closeEnough(currentLocation.doubleValue(), location))
				    return (DataNode[]) imageLocations.get(currentLocation);
						
		    }
		    return null;
        }//findLocation
		
		public static bool closeEnough(double a, double b)
		{
			// Strict comparison: a difference of exactly EPSILON does not count as close enough.
			return System.Math.Abs(a - b) < EPSILON;
		}
		
		virtual public void  addSeries(DataNode seriesNode)
		{
		}
	}
}
