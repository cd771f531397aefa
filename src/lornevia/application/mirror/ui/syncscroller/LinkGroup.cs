/*
 * Tracks a group of series and the viewers showing them, and mirrors the links into a
 * DataRegistration model. The constructor builds a Registration dataset with a Group child, then
 * copies syncScroller's persistence pins and the current user onto the registration. Before
 * linkViewer accepts a series, addSeries must have added it. For each newly connected series,
 * linkViewer adds an Activation holding the viewer's transform and a Member under the Group. It
 * also connects the series' review to the data port and saves each non-reference transform against
 * the reference series. unlinkViewer and unlinkAllViewers remove these entries again, and belongs
 * tests whether slice normals lie within 30°.
 */
using System;
using System.Collections;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.application.core.interfaces;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror.data.utilities;
using lornevia.data.model;
using lornevia.application.mirror.data;
using lornevia.imaging.viewer;
using lornevia.toolkit.utility;
using java.util;
using java.lang;
using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.application.mirror.ui.syncscroller
{
	
	public class LinkGroup
	{
		/// <summary>
		/// Holds series added through addSeries, in insertion order. linkViewer only accepts series
		/// found here, and belongs compares a candidate against these entries.
		/// </summary>
		private java.util.ArrayList seriesList;
		private DataRegistration dataRegistration;
		private MirrorContext mirrorContext;
		
		/// <summary>
		/// Passed into each LinkInfo that linkViewer creates.
		/// </summary>
		private int groupIndex;
		/// <summary>
		/// The first viewer to get past linkViewer's data-port check becomes the reference, and
		/// later links save their transform against its series. When the reference viewer is
		/// unlinked, this is reassigned or cleared.
		/// </summary>
		private Viewer referenceViewer;
		/// <summary>
		/// Maps each viewer to its series. Several viewers may share one series, and that series'
		/// registration entries stay until its last viewer is unlinked.
		/// </summary>
		private HashMap viewerSeriesMap;
		private SyncScroller syncScroller;
		
		public LinkGroup(SyncScroller syncScroller, MirrorContext context, int grpIndex)
		{
			this.syncScroller = syncScroller;
			seriesList = new java.util.ArrayList();
			viewerSeriesMap = new HashMap();
			mirrorContext = context;
			groupIndex = grpIndex;
			
			// The Registration dataset built here, together with the Group inside it, is what
			// linkViewer and both unlink methods later fetch by the same tags.
			dataRegistration = new DataRegistration();
						
			DataSet modelvector = ContextBroker.infospace().createDataSet(lornevia.data.Config.Set);
			DataSet registration = ContextBroker.infospace().createDataSet("dataregistration:Registration");
			registration.beginUpdate();
			registration.setAt(1695093141, 0, "Registration");
			registration.setAt(1695093142, 0, "true");
			DataSet dsGroupRegistration = ContextBroker.infospace().createDataSet("dataregistration:Group");
			dsGroupRegistration.setAt(1695093141, 0, "Group");
			registration.add(1695093146, dsGroupRegistration);
			registration.endUpdate();
			modelvector.add(1695093140, registration);
			
			dataRegistration.setModel(modelvector);
			
			// Each persistence pin of syncScroller is connected by name to the same wire on the
			// registration's persistence port.
			for (int i = 0; i < syncScroller.port("#PersistencePort").count(); i++)
			{
				Pin pin = syncScroller.port("#PersistencePort").pin(i);
				dataRegistration.port("#PersistencePort").connect(pin.name(), pin.wire());
			}
			
			// The user ID is taken once, at construction.
			UserRoleManager urm = ((UserRoleManager) ContextBroker.bindToObject("#UserRoleManager"));
			System.String user = urm.getCurrentUser();
			dataRegistration.setUserID(user);
		}
		
		public virtual void  addSeries(DataNode series)
		{
			// ArrayList.add does not check for duplicates, so adding a series twice stores it
			// twice.
			seriesList.add(series);
		}
		
		public virtual void  removeSeries(DataNode series)
		{
			// Only the first equal entry is removed. Viewers already linked to this series stay in
			// viewerSeriesMap until they are unlinked.
			seriesList.remove(series);
		}
		
		public virtual bool belongs(DataNode series)
		{
			// Only the first entry that differs from series is tested. With [A, B], belongs(A)
			// compares A with B, while belongs(B) and belongs(C) both compare against A. A sole
			// member belongs to its own group, and an empty list returns false.
			for (int i = 0; i < seriesList.size(); i++)
			{
				DataNode dn = (DataNode) seriesList.get(i);
				
				if ((System.Object) dn == (System.Object) series)
				{
					if (seriesList.size() == 1)
					{
						return true;
					}
				}
				else
				{
					Vector[] frameOne = getFrame(series);
					Vector[] frameTwo = getFrame(dn);
					
					bool parallel = isParallel(frameOne, frameTwo);
					
					return parallel;
				}
			}
			
			return false;
		}
		
		public virtual void  linkViewer(Viewer viewer, DataNode series, Xform xform)
		{
			// A series that was never added, or a viewer that is already linked, is ignored, so a
			// repeated link adds nothing.
			if (!seriesList.contains(series) || viewerSeriesMap.containsKey(viewer))
			{
				return ;
			}
			
			// The viewer is recorded before the port check. A second viewer on an already
			// connected series is therefore tracked for unlinking but adds no registration
			// entries.
			viewerSeriesMap.put(viewer, series);
			System.String seriesUID = series.getStringAt(2097166, 0, "");
			if (dataRegistration.port("#DataPort").contains(seriesUID))
			{
				return ;
			}
			
			Partition partition = mirrorContext.getPartition(series);
			DataSet dataset = dataRegistration.getModel().getDataSetAt(1695093140, 0);
			if (referenceViewer == null)
			{
				referenceViewer = viewer;
				dataset.setAt(1695093143, 0, seriesUID);
			}
			
			// The LinkInfo aspect is created once per series and refreshed with each new link's
			// transform.
			LinkInfo syncdata = (LinkInfo)series.getAspect(syncScroller, 6);
			if (syncdata == null)
			{
				syncdata = new LinkInfo(syncScroller, groupIndex, partition);
				series.setAspect(syncScroller, 6, syncdata);
			}
			syncdata.setTranslation(xform.getTranslation());
			syncdata.setRotation(xform.getRotation());
			syncdata.setScale(xform.getScaleXYZ());
			
			//set a transform for this viewer in the dataset
			DataSet activation = ContextBroker.infospace().createDataSet("dataregistration:Activation");
			// Stores rotation, translation and only the first scale component. The entry is keyed
			// by the series UID, which is the field the unlink methods match on.
			activation.beginUpdate();
			activation.setAt(1695093141, 0, seriesUID);
			activation.set(1695093149, xform.getRotation());
			activation.set(1695093148, xform.getTranslation());
			activation.setAt(1695093147, 0, xform.getScaleXYZ()[0]);
			activation.endUpdate();
			dataset.add(1695093145, activation);
			
			// Create a subject
			
			DataSet caseSubject = dataset.getDataSetAt(1695093146, 0);
			DataSet subject = ContextBroker.infospace().createDataSet("dataregistration:Member");
			subject.beginUpdate();
			subject.setAt(1695093141, 0, seriesUID);
			subject.setAt(1695093151, 0, seriesUID);
			subject.setAt(1695093153, 0, seriesUID);
			subject.setAt(1695093156, 0, seriesUID);
			subject.endUpdate();
			caseSubject.add(1695093150, subject);
			
			// End of subject creation
			
			dataRegistration.port("#DataPort").connect(seriesUID, partition.review());
			
			// Each non-reference series has its transform saved against the reference series, and
			// getLastSavedXform can read it back later.
			if ((System.Object) viewer != (System.Object) referenceViewer)
			{
				DataNode refSeries = (DataNode) viewerSeriesMap.get(referenceViewer);
				System.String refSeriesUID = refSeries.getStringAt(2097166, 0, "");
				
				dataRegistration.saveCurrentXform(refSeriesUID, seriesUID);
			}
		}
		
		public virtual void  unlinkViewer(Viewer viewer)
		{
			if (!viewerSeriesMap.containsKey(viewer))
			{
				return ;
			}
			
			DataNode series = (DataNode) viewerSeriesMap.get(viewer);
			viewerSeriesMap.remove(viewer);
			// The next reference follows HashMap key order, not the order in which viewers were
			// linked.
			if ((System.Object) viewer == (System.Object) referenceViewer)
			{
				// The reference passes to a viewer still linked, if any.
				referenceViewer = viewerSeriesMap.isEmpty() ? null : (Viewer) viewerSeriesMap.keySet().iterator().next();
			}
			
			// Another viewer still shows this series, so its data-port connection and registration
			// entries are kept.
			if (viewerSeriesMap.containsValue(series))
			{
				return ;
			}
			
			LinkInfo syncdata = (LinkInfo)series.getAspect(syncScroller, 6);
			if (syncdata != null)
			{
				syncdata.removeNotLinkedText(viewer);
			}
			System.String sUID = series.getStringAt(2097166, 0, "");
			dataRegistration.port("#DataPort").disconnect(sUID);
			DataSet dataset = dataRegistration.getModel().getDataSetAt(1695093140, 0);
			// Remove subject
			DataSet subject = dataset.getDataSetAt(1695093146, 0);
			
			subject.beginUpdate();
			// toArray takes a snapshot, so removing an entry does not disturb the loop. linkViewer
			// skips UIDs already on the data port, so stopping at the first match suffices.
			DataSet[] subjectList = (DataSet[]) subject.get(1695093150).toArray();
			for (int i = 0; i < subjectList.Length; i++)
			{
				System.String sid = subjectList[i].getStringAt(1695093141, 0, "");
				if (com.ms.vjsharp.lang.StringImpl.equals(sid, sUID))
				{
					subject.remove(1695093150, subjectList[i]);
					break;
				}
			}
			subject.endUpdate();
			
			// Remove the activation tree
			dataset.beginUpdate();
			DataSet[] activationList = (DataSet[]) dataset.get(1695093145).toArray();
			for (int i = 0; i < activationList.Length; i++)
			{
				System.String sid = activationList[i].getStringAt(1695093141, 0, "");
				if (com.ms.vjsharp.lang.StringImpl.equals(sid, sUID))
				{
					dataset.remove(1695093145, activationList[i]);
					break;
				}
			}
			dataset.endUpdate();
		}
		
		
		public virtual void  unlinkAllViewers()
		{
			// Clears the viewer links and registration entries but keeps seriesList, the
			// Registration and its Group, so viewers can be relinked without rebuilding the model.
			Iterator iterator = viewerSeriesMap.keySet().iterator();
			while (iterator.hasNext())
			{
				Viewer viewer = (Viewer) iterator.next();
				DataNode series = (DataNode) viewerSeriesMap.get(viewer);
				LinkInfo syncdata = (LinkInfo)series.getAspect(syncScroller, 6);
				if (syncdata != null)
				{
					syncdata.removeNotLinkedText(viewer);
				}
			}
			viewerSeriesMap.clear();
			dataRegistration.port("#DataPort").clear();
			referenceViewer = null;
			
			DataSet dataset = dataRegistration.getModel().getDataSetAt(1695093140, 0);
			
			// Cleanup the subject list
			DataSet caseSubject = dataset.getDataSetAt(1695093146, 0);
			
			caseSubject.beginUpdate();
			// This guard covers the case where no viewer was ever linked and no Member entries
			// exist yet.
			if (caseSubject.contains(1695093150))
			{
				DataSet[] subjectList = (DataSet[]) caseSubject.get(1695093150).toArray();
				for (int i = 0; i < subjectList.Length; i++)
				{
					caseSubject.remove(1695093150, subjectList[i]);
				}
			}
			
			caseSubject.endUpdate();
			
			// Cleanup the movies list
			
			dataset.beginUpdate();
			if (dataset.contains(1695093145))
			{
				// These are the Activation entries that linkViewer added.
				DataSet[] movieList = (DataSet[]) dataset.get(1695093145).toArray();
				for (int i = 0; i < movieList.Length; i++)
				{
					dataset.remove(1695093145, movieList[i]);
				}
			}
			dataset.endUpdate();
		}
		
		public virtual bool containsSeries(DataNode series)
		{
			bool contains = seriesList.contains(series);
			return contains;
		}
		
		public virtual bool containsViewer(Viewer viewer)
		{
			bool contains = viewerSeriesMap.containsKey(viewer);
			return contains;
		}
		
		public virtual java.util.List getSeriesList()
		{
			// Returns a read-only view backed by seriesList. Later addSeries and removeSeries
			// calls show through it, and trying to modify it throws.
			java.util.List list = java.util.Collections.unmodifiableList(seriesList);
			return list;
		}
		
		public virtual Viewer getReferenceViewer()
		{
			Viewer viewer = referenceViewer;
			return viewer;
		}
		
		public virtual Xform getLastSavedXform(DataNode referenceSeries, DataNode series)
		{
			System.String refSeriesUID = referenceSeries.getStringAt(2097166, 0, "");
			System.String sUID = series.getStringAt(2097166, 0, "");
			
			// Returns the transform that linkViewer saved through saveCurrentXform for this pair
			// of series UIDs.
			Xform xform = dataRegistration.getLastSavedXform(refSeriesUID, sUID);
			return xform;
		}
		
		private Vector[] getFrame(DataNode series)
		{
			Partition partition = mirrorContext.getPartition(series);
			// Reads the frame from the image at data point 0 of the series' review partition.
			DataNode image = partition.review().image(new lornevia.data.DataPoint(0));
			lornevia.imaging.ImageCalculator gc = new lornevia.imaging.ImageCalculator(image);
			Vector[] frame = gc.patientposition();
			
			return frame;
		}
		
		private bool isParallel(Vector[] frame1, Vector[] frame2)
		{
			// The normals are cross products of frame entries 1 and 2, and the chord test below
			// uses them at whatever length they have.
			Vector normalVector1 = frame1[1].vectorproduct(frame1[2]);
			Vector normalVector2 = frame2[1].vectorproduct(frame2[2]);
			
			bool isParallel = this.isParallel(normalVector1, normalVector2);
			return isParallel;
		}
		
		/// <summary>
		/// Accepts normals when 2·asin(|v1−v2|/2) is at most π/6 (30°), which means |v1−v2| of
		/// about 0.518 or less. A difference of 2 or more is rejected before Asin is called.
		/// </summary>
		private bool isParallel(Vector v1, Vector v2)
		{
			// For unit vectors the chord |v1−v2| equals 2·sin(θ/2), so the code recovers the angle
			// θ. Example: normals 20° apart give half ≈ 0.174, an angle of 20°, and are accepted.
			double TOLERANCE_RAD = System.Math.PI / 6;
			double angle;
			
			double half = v1.subtract(v2).magnitude() / 2;
			
			// Asin is defined only up to 1. Opposite unit normals give half = 1, so antiparallel
			// normals do not count as parallel.
			if (half >= 1)
			{
				return false;
			}
			
			angle = 2 * System.Math.Asin(half);
			return (angle <= TOLERANCE_RAD?1:0) != 0;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
