/*
 * Keeps a colour map in step with a viewer's model and writes edits back into it. A port listener
 * on "#ModelPort" points the sentry at whichever model is wired in. A change listener on that
 * sentry re-reads the map when an attribute with one of three watched tags changes. The map is
 * read from the selected fusion operation first, then from the scheme, then falls back to an empty
 * map. A changed map is stored and reported to registered listeners, and setColourMap writes the
 * other way, into the same two places.
 */
using System;
using java.util;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.util;

namespace lornevia.application.imaging.utilities
{
	public class ViewerColourMap : ColourMap
	{
		/// <summary>
		/// Follows the current viewer model; watchViewerModel retargets it, and its qualifier
		/// accepts every candidate data set.
		/// </summary>
		private readonly DataSentry sentry;
		private Portal.Listener viewerModelPortSink;
		private StateChangeListener viewerModelSink;
		private readonly Viewer viewer;
		/// <summary>
		/// Created on the first addListener and set back to null when the last listener leaves, so
		/// raiseEvent does nothing while no one listens.
		/// </summary>
		private EventMulticaster multicaster;
		/// <summary>
		/// Operation names whose colour map is used; a fusion operation with any other name is
		/// ignored by getFusionColourMapDataSet.
		/// </summary>
		private String[] fusionOperations;

		/// <summary>
		/// Follows the model of the viewer (through its model port) and takes its colour map at
		/// once.
		/// </summary>
		public ViewerColourMap(Viewer viewer, String[] fusionOperations) : base(new String[0])
		{
			this.viewer = viewer;
			this.fusionOperations = fusionOperations;
			sentry = new DataDomainSentry(new AnyDataSetQualifier(this));
			viewerModelSink = new ViewerModelChangeListener(this);
			sentry.addListener(viewerModelSink);
			viewerModelPortSink = new ViewerModelPortListener(this);
			// Registering on the port lets a later connect or disconnect retarget the sentry; the
			// next line covers a model that is already present.
			viewer.port("#ModelPort").addListener(viewerModelPortSink);
			watchViewerModel(viewer.getModel());
			updateColourMap();
		}

		/// <summary>
		/// A viewer's colour map outside a colour scheme, with the one fusion operation a viewer
		/// has when no scheme names others ("fusopex").
		/// </summary>
		public ViewerColourMap(Viewer viewer) : this(viewer, new String[] { "fusopex" })
		{
		}

		/// <summary>
		/// Stores the map, then pushes it into the model. With a matching fusion operation, the
		/// expanded form goes into its colour-map data set, and an empty map becomes the pair
		/// black, white. Otherwise the unexpanded map goes into the scheme, which is created if the
		/// viewer data set has none. Without a model nothing is written.
		/// </summary>
		public override void setColourMap(String[] colourMap)
		{
			base.setColourMap(colourMap);
			String[] ecm = base.getExpandedColourMap();
			DataSet fusionColourMapDataSet = getFusionColourMapDataSet();
			if (fusionColourMapDataSet != null)
			{
				if (colourMap.Length > 0)
				{
					fusionColourMapDataSet.set(1074221586, ecm);
				}
				else
				{
					String[] blackWhite = new String[2];
					blackWhite[0] = "#000000";
					blackWhite[1] = "#FFFFFF";
					fusionColourMapDataSet.set(1074221586, blackWhite);
				}
			}
			else
			{
				DataSet schemeColourMapDataSet = getSchemeColourMapDataSet(true);
				if (schemeColourMapDataSet != null)
				{
					schemeColourMapDataSet.set(1074221060, colourMap);
				}
			}
		}

		public virtual void addListener(Listener listener)
		{
			if (listener != null)
			{
				if (multicaster == null)
				{
					multicaster = new EventMulticaster();
				}
				multicaster.add(listener);
			}
		}

		public virtual void removeListener(Listener listener)
		{
			// Null listeners and calls made before any addListener are ignored.
			if (listener != null && multicaster != null)
			{
				multicaster.remove(listener);
				if (multicaster.isEmpty())
				{
					multicaster =  null;
				}
			}
		}

		private void raiseEvent(ViewerColourMapEvent e)
		{
			if (multicaster != null)
			{
				foreach(EventListener eventListener in multicaster.invocations())
				{
					Listener listener =  (Listener) eventListener;
					listener.occurred(e);
				}
			}
		}

		/// <summary>
		/// Uses base.setColourMap rather than the override, so a map read from the model is not
		/// written back into it. The event goes out only when the re-read map differs from the
		/// current one by Equals. oldCM is built before the stored map is replaced.
		/// </summary>
		private void updateColourMap()
		{
			ColourMap newCM = new ColourMap(getColourMapFromViewer());
			if (!Equals(newCM))
			{
				ColourMap oldCM = new ColourMap(getColourMap());
				base.setColourMap(newCM.getColourMap());
				raiseEvent(new ViewerColourMapEvent(this, oldCM, newCM));
			}
		}

		private void watchViewerModel(DataSet model)
		{
			// Comparing references keeps the sentry untouched when the port reports the model it
			// already watches; null from a disconnect is passed on too.
			if (sentry.getDataSet() != model)
			{
				sentry.setDataSet(model);
			}
		}

		/// <summary>
		/// The fusion map comes first, then the scheme map, then an empty array. An empty fusion
		/// map is returned as is, while an empty scheme map falls through to the default.
		/// </summary>
		private String[] getColourMapFromViewer()
		{
			String[] cm = getFusionColourMap();
			if (cm == null)
			{
				cm = getSchemeColourMap();
			}
			if (cm == null)
			{
				cm = getDefaultColourMap();
			}
			return cm;
		}

		private String[] getFusionColourMap()
		{
			DataSet cmDataSet = getFusionColourMapDataSet();
			if (cmDataSet != null)
			{
				DataAttribute colourMap = cmDataSet.get(1074221586);
				if (colourMap != null)
				{
					return (String[]) colourMap.toArray(new String[0]);
				}
			}
			return null;
		}

		private String[] getSchemeColourMap()
		{
			DataSet cmDataSet = getSchemeColourMapDataSet();
			if (cmDataSet != null)
			{
				DataAttribute colourMap = cmDataSet.get(1074221060);
				if (colourMap != null)
				{
					String[] sa = (String[]) colourMap.toArray(new String[0]);
					if (sa != null && sa.Length > 0)
					{
						return sa;
					}
				}
			}
			return null;
		}

		private String[] getDefaultColourMap()
		{
			String[] defaultColourMap =  new String[0];
			return defaultColourMap;
		}

		/// <summary>
		/// Gives a data set only when several steps hold. The viewer data set must name a fusion
		/// operation, and an Operation with that config:name must exist. The first such Operation's
		/// own name must equal one of fusionOperations. Finally, it must have a data set at index 1
		/// of tag 1074221081. An empty name or any failed step gives null.
		/// </summary>
		private DataSet getFusionColourMapDataSet()
		{
			if (this.viewer.getModel() == null)
			{
				return null;
			}
			DataSet viewerDataSet = this.viewer.getModel().getDataSetAt(1074221312, 0);
			String fusionOperationName = viewerDataSet.getStringAt(1074221569, 0, "");
			if (!fusionOperationName.Equals(""))
			{
				DataEntity[] entities = viewerDataSet.select(".//viewer:Operation[config:name='" + fusionOperationName + "']");
				if (entities.Length > 0)
				{
					DataSet opDataset = (DataSet) entities[0];
					String name = opDataset.getStringAt(1074221587, 0, "");
					for (int i = 0; i < fusionOperations.Length; i++)
					{
						if (name.Equals(fusionOperations[i]))
						{
							DataSet ccdataset = opDataset.getDataSetAt(1074221081, 1, (DataSet)null);
							if (ccdataset != null)
							{
								return ccdataset;
							}
						}
					}
				}
			}
			return null;
		}

		private DataSet getSchemeColourMapDataSet()
		{
			return getSchemeColourMapDataSet(false);
		}

		private DataSet getSchemeColourMapDataSet(bool create)
		{
			DataSet viewerModel = this.viewer.getModel();
			if (viewerModel == null)
			{
				return null;
			}
			DataSet viewerDataSet = viewerModel.getDataSetAt(1074221312, 0);
			DataSet schemeDataset = viewerDataSet.getDataSetAt(1074221573, 0, (DataSet)null);
			if (schemeDataset == null && create)
			{
				schemeDataset = viewerDataSet.infospace().createDataSet("viewer:Scheme");
				viewerDataSet.set(1074221573, schemeDataset);
			}
			return schemeDataset;
		}

		/// <summary>
		/// Carries the previous and the new map; the event source is the ViewerColourMap that
		/// changed.
		/// </summary>
		public class ViewerColourMapEvent : EventObject
		{
			private ColourMap oldColourMap;
			private ColourMap newColourMap;
			private ViewerColourMap owner;

			public ViewerColourMapEvent(ViewerColourMap mc, ColourMap oldColourMap, ColourMap newColourMap)
				: base(mc)
			{
				this.owner = mc;
				this.oldColourMap = oldColourMap;
				this.newColourMap = newColourMap;
			}

			public virtual ColourMap getOldColourMap()
			{
				return this.oldColourMap;
			}

			public virtual ColourMap getNewColourMap()
			{
				return this.newColourMap;
			}
		}

		public class AnyDataSetQualifier : DataDomainSentry.Qualifier
		{
			private ViewerColourMap owner;

			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}

			public AnyDataSetQualifier(ViewerColourMap owner)
			{
				this.owner = owner;
			}
		}

		/// <summary>
		/// Connect points the sentry at the data set wired to the pin; disconnect passes null.
		/// </summary>
		public class ViewerModelPortListener : Portal.Listener
		{
			private ViewerColourMap owner;

			public virtual void connected(Pin pin)
			{
				owner.watchViewerModel((DataSet) pin.wire());
			}

			public virtual void disconnected(Pin pin)
			{
				owner.watchViewerModel((DataSet)null);
			}

			public ViewerModelPortListener(ViewerColourMap owner)
			{
				this.owner = owner;
			}
		}

		public class ViewerModelChangeListener : StateChangeListener
		{
			private ViewerColourMap owner;

			/// <summary>
			/// Calls updateColourMap once per matching attribute change, so one event can cause
			/// several re-reads; only re-reads that find a different map notify listeners.
			/// </summary>
			public virtual void occurred(Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						AttributeStateChange asc = (AttributeStateChange) e.get(i);
						if (asc != null && (asc.tag() == 1074221060 || asc.tag() == 1074221586 || asc.tag() == 1074221569))
						{
							owner.updateColourMap();
						}
					}
				}
			}

			public ViewerModelChangeListener(ViewerColourMap owner)
			{
				this.owner = owner;
			}
		}

		public interface Listener : EventListener
		{
			void occurred(ViewerColourMapEvent e);
		}
	}
}
