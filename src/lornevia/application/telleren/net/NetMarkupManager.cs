/*
 * Builds and saves presentation states that carry markup measurements for an image series, and
 * tracks which users may read or write markups. The class is a portal with a single input port
 * wired to a TransientBulkDataScope. PortListener captures that scope on connection, and read and
 * createPresentationState return early while it is still null. createPresentationState gathers
 * measures from the scope's own input pins, merges the scope's presentation state for the series,
 * fills in identity and ancestor attributes, then attaches one measurement data set per measure.
 * Permission state lives in currentUser and the permissions map, which getReadable and getWritable
 * consult.
 */
using System;
using lornevia.data.model;

namespace lornevia.application.telleren.net
{
    /// <summary>
    /// The NetMarkupManager reads and writes AccessControlledMarkup segments
    /// from the markup datasource.
    /// </summary>
    public partial class NetMarkupManager : lornevia.core.Portal
    {
    	/// <summary>
    	/// Fetches the logger for this type on every call rather than keeping it in a field.
    	/// </summary>
    	private static lornevia.util.Logger logger()
    	{
    		return lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(NetMarkupManager)));
    	}
    	/// <summary>
    	/// These Portal members delegate to the PortalImpl created in the constructor, so none of
    	/// them may run before that field is assigned.
    	/// </summary>
    	public virtual java.util.Iterator ports()
    	{
    		return portal.ports();
    	}
    	public virtual lornevia.core.Port port(System.String name)
    	{
    		return portal.port(name);
    	}
    	public virtual void  addPort(lornevia.core.Port.Definition defn)
    	{
    		portal.addPort(defn);
    	}
    	public virtual bool containsPort(System.String role)
    	{
    		return portal.containsPort(role);
    	}
    	public virtual void  clear()
    	{
    		portal.clear();
    	}
    	public virtual void  addListener(lornevia.core.Portal.Listener listener)
    	{
    		portal.addListener(listener);
    	}
    	public virtual void  removeListener(lornevia.core.Portal.Listener listener)
    	{
    		portal.removeListener(listener);
    	}
    	
    	public NetMarkupManager()
    	{
    		currentUser = "";
    		counter = 0;
    		outputAIM = false;
    		// Declares the single INPUT port, typed to accept a TransientBulkDataScope.
    		lornevia.core.Port.Definition[] defn = new lornevia.core.Port.Definition[]{new lornevia.core.Port.Definition(INPUT, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.embryos.client.imaging.TransientBulkDataScope))})};
    		// The portal must exist before port(INPUT) below, since port delegates to it.
    		portal = new lornevia.core.PortalImpl(this, defn);
    		readListener = new AsyncListener(this);
    		scopeListener = new NetMarkupManager.ScopeStatusListener(this);
    		gateway = netContext.gateway;
    		// PortListener sets the scope field when a pin is connected, so scope stays null until
    		// then.
    		port(INPUT).addListener(new PortListener(this));
    		permissions = new java.util.HashMap(5);
    		ref2OriginalSOP = new java.util.HashMap(2);
    		readCount = 0;
    		// The preference value replaces the false assigned above, with OUTPUT_AIM_DEFAULT
    		// passed as the fallback.
    		outputAIM = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(this.GetType()), OUTPUT_AIM_PREFERENCE, OUTPUT_AIM_DEFAULT);
    	}
    	
    	public virtual System.String getCurrentUser()
    	{
    		return currentUser;
    	}
    	
    	/// <summary>
    	/// Returns true only when user matches currentUser ignoring case and the permissions entry
    	/// stored under user is true; a missing entry gives false, and any other user always gets
    	/// false.
    	/// </summary>
    	public virtual bool getWritable(System.String user)
    	{
    		if (!user.Equals(currentUser, System.StringComparison.OrdinalIgnoreCase))
    		{
    			return false;
    		}
    		else
    		{
    			if (permissions.containsKey(user))
    			{
    				return ((java.lang.Boolean) permissions.get(user)).booleanValue();
    			}
    		}
    		return false;
    	}
    	
    	/// <summary>
    	/// The current user can always read; otherwise an explicit entry for other_user decides,
    	/// and only without one does the ANY_USER wildcard apply. For example with permissions
    	/// {bob: false, *: true}, bob is refused while carol is allowed; with an empty map everyone
    	/// but the current user is refused.
    	/// </summary>
    	public virtual bool getReadable(System.String other_user)
    	{
    		if (other_user.Equals(currentUser, System.StringComparison.OrdinalIgnoreCase))
    			return true;
    		if (permissions.containsKey(other_user))
    		{
    			return ((java.lang.Boolean) permissions.get(other_user)).booleanValue();
    		}
    		else if (permissions.containsKey(ANY_USER))
    		{
    			return ((java.lang.Boolean) permissions.get(ANY_USER)).booleanValue();
    		}
    		return false;
    	}
    	
    	/// <summary>
    	/// Does nothing until a scope is connected; otherwise stores the series and resets counter
    	/// to 0 before readSeries, which MipRunnable also invokes.
    	/// </summary>
    	public virtual void  read(lornevia.data.model.DataNode series)
    	{
    		if (scope == null)
    			return ;
    		this.currentSeries = series;
    		this.counter = 0;
    		readSeries();
    	}
    	
    	/// <summary>
    	/// Reports readCount, the same counter ScopeStatusListener.finished compares with the
    	/// number of series.
    	/// </summary>
    	public virtual int markupsRead()
    	{
    		return readCount;
    	}
    	
    	public virtual lornevia.data.model.DataNode createPresentationState(lornevia.data.model.DataNode series)
    	{
    		logger().debug("createPresentationState");
    		
    		if (scope == null)
    			return null;
    		
    		// get the presentation state that matches this image series
    		System.String instUID = series.getStringAt(lornevia.data.dicom.Dicom.SERIES_INSTANCE_UID, 0, "");
    		
    		// Measures are collected before the merge, from every pin of the scope's input port,
    		// and only for images of this series UID.
    		System.Collections.ArrayList measures = this.updateMeasurements(instUID);
    		
    		// The first element of the scope's merge result for the series UID is taken as the
    		// presentation state to fill in.
    		lornevia.data.model.DataNode presentationState = (lornevia.data.model.DataNode) scope.merge(instUID).get(0);
    		presentationState = this.composePresentationState(series, presentationState);
    		// composePresentationState passes a null state straight through, so a null here means
    		// the merge yielded no state.
    		if (presentationState == null)
    			return null;
    		
    		// Each measure becomes one dicom:Measurement data set holding its series UID, instance
    		// number, type, layer id, lesion number and value. The array is set as MEASUREMENT;
    		// with no measures that attribute is not touched.
    		if (measures.Count > 0)
    		{
    			lornevia.data.model.DataSet[] aims = new lornevia.data.model.DataSet[measures.Count];
    			for (int i = 0; i < measures.Count; i++)
    			{
    				NetMarkupUtils.Measure measure = (NetMarkupUtils.Measure) measures[i];
    				aims[i] = lornevia.core.ContextBroker.infospace().createDataSet("dicom:Measurement");
    				aims[i].setAt(lornevia.data.dicom.Dicom.SERIES_INSTANCE_UID, 0, measure.getSeriesUid());
    				aims[i].setAt(lornevia.data.dicom.Dicom.INSTANCE_NUMBER, 0, measure.getInstanceNumber());
    				aims[i].setAt(NetContext.MEASUREMENT_TYPE, 0, measure.getType());
    				aims[i].setAt(NetContext.GRAPHIC_CREATED_BY, 0, measure.getLayerId());
    				aims[i].setAt(NetContext.LESION_NUMBER, 0, measure.getLesionNumber());
    				aims[i].set(NetContext.MEASUREMENT_VALUE, measure.getValue());
    			}
    			presentationState.set(NetContext.MEASUREMENT, aims);
    		}
    		return presentationState;
    	}
    	/// <summary>
    	/// Nothing is pushed when createPresentationState yields null, which happens with no
    	/// connected scope or no merged state.
    	/// </summary>
    	public virtual void  save(lornevia.data.model.DataNode series)
    	{
    		lornevia.data.model.DataNode presentationState = createPresentationState(series);
    		if (presentationState != null)
    		{
    			// push the markup to the host system
    			savePresentationStateSeries(series, presentationState);
    		}
    	}
    	
    	private lornevia.data.model.DataNode composePresentationState(lornevia.data.model.DataNode imageSeries, lornevia.data.model.DataNode ps)
    	{
    		// Null inputs are returned unchanged, so a null state stays null for the caller.
    		if (imageSeries == null || ps == null)
    			return ps;
    		
    		lornevia.data.model.DataNode study = imageSeries.getParent();
    		lornevia.data.dicom.DicomUIDGenerator uidg = (lornevia.data.dicom.DicomUIDGenerator) lornevia.core.ContextBroker.bindToObject("#UIDGenerator");
    		
    		// A fresh UID is drawn on every call, so composing the same series twice produces two
    		// distinct instance UIDs.
    		ps.set(lornevia.data.dicom.Dicom.SOP_INSTANCE_UID, uidg.getNextUID());
    		ps.set(lornevia.data.dicom.Dicom.SOP_CLASS_UID, "1.2.840.10008.5.1.4.1.1.11.1");
    		ps.set(NetContext.SERIES_DESCRIPTION, "Markups");
    		ps.set(lornevia.data.dicom.Dicom.MANUFACTURER, "VISTAMED");
    		ps.set(NetContext.OPERATORS, "I-Response");
    		ps.setAt(lornevia.data.dicom.Dicom.INSTANCE_NUMBER, 0, 1);
    		
    		System.String imageSeriesUid = imageSeries.getStringAt(lornevia.data.dicom.Dicom.SERIES_INSTANCE_UID, 0, "");
    		// ref2OriginalSOP maps an image series UID to the value stored as the referenced SOP
    		// instance UID; with no entry the attribute is not set here.
    		if (ref2OriginalSOP.containsKey(imageSeriesUid))
    		{
    			ps.set(lornevia.data.dicom.Dicom.REFERENCED_SOP_INSTANCE_UID, ref2OriginalSOP.get(imageSeriesUid));
    		}
    		
    		// A state without a parent gets a new series with its own UID, modality PR and series
    		// number 8. That series is attached under the image series' study, so the ancestor
    		// walk below reaches the study.
    		if (ps.getParent() == null)
    		{
    			// make a default series for this
    			lornevia.data.model.DataNode series = (lornevia.data.model.DataNode) lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Series);
    			series.add(lornevia.data.dicom.Dicom.SERIES_INSTANCE_UID, uidg.getNextUID());
    			series.add(lornevia.data.dicom.Dicom.MODALITY, "PR");
    			series.add(lornevia.data.dicom.Dicom.SERIES_NUMBER, 8);
    			series.children().add(ps);
    			series.setParent(study);
    		}
    		
    		// Attributes of every ancestor, nearest first, are copied into the state.
    		for (lornevia.data.model.DataNode node = ps.getParent(); node != null; node = node.getParent())
    		{
    			copyAttributes(ps, node);
    		}
    		return ps;
    	}
    	/// <summary>
    	/// Copies each attribute of from into to, in index order, skipping those whose definition
    	/// has the Bulk type code. In the shown caller, to is the presentation state and from is
    	/// one of its ancestors.
    	/// </summary>
    	private static void  copyAttributes(lornevia.data.model.DataSet to, lornevia.data.model.DataSet from)
    	{
    		for (int i = 0; i < from.size(); i++)
    		{
    			DataAttribute attr = from.getAt(i);
    			// don't copy anything with a context value: bulk values are read through their source.
    			if (attr.definition().getTypeCode() == lornevia.data.model.TypeCode.Bulk)
    				continue;
    			to.set(attr);
    		}
    	}
    	
    	/// <summary>
    	/// Marks every GraphicAnnotation found under node as not displayed by setting
    	/// GRAPHIC_ANNOTATION_DISPLAYED to NO; a null node is ignored.
    	/// </summary>
    	private void  hideLayers(lornevia.data.model.DataNode node)
    	{
    		if (node == null)
    			return ;
    		DataEntity[] annotations = node.select(".//dicom:GraphicAnnotation");
    		for (int i = 0; i < annotations.Length; i++)
    		{
    			((DataSet) annotations[i]).setAt(lornevia.data.dicom.Dicom.GRAPHIC_ANNOTATION_DISPLAYED, 0, NetContext.NO);
    		}
    	}
    	
    	/// <summary>
    	/// Merges a markup's permission map into permissions. A new key is copied; a repeated key
    	/// is ANDed with its stored value, so one false entry keeps that user false from then on.
    	/// For example, stored {*: true} and incoming {*: false} leave * false. The current user's
    	/// entry is then overwritten with markup.writable(), whatever the merge produced.
    	/// </summary>
    	private void  updatePermissions(lornevia.net.client.HttpGateway.Markup markup)
    	{
    		// currentUser takes the markup's username each time, so the last markup processed
    		// decides it.
    		currentUser = markup.username();
    		logger().debug("updatePermissions - currentUser " + currentUser);
    		
    		
    		java.util.Iterator iter = markup.permissions().entrySet().iterator();
    		while (iter.hasNext())
    		{
    			java.util.Map.Entry entry = (java.util.Map.Entry) iter.next();
    			System.String key = ((System.String) entry.getKey());
    			if (!permissions.containsKey(key))
    			{
    				permissions.put(key, entry.getValue());
    			}
    			else
    			{
    				permissions.put(key, new java.lang.Boolean(((java.lang.Boolean) permissions.get(key)).booleanValue() & ((java.lang.Boolean) entry.getValue()).booleanValue()));
    			}
    		}
    		
    		permissions.put(currentUser, new java.lang.Boolean(markup.writable()));
    	}
    	
    	/// <summary>
    	/// Walks each pin of the scope's INPUT port and each image in that pin's view. It keeps
    	/// images whose parent series UID equals seriesInstanceUid and whose presentation has at
    	/// least one GRAPHIC_ANNOTATION. Every measurement group carrying a lesion number yields at
    	/// most one Measure per type, lesion number, layer id and pin index. Callers must ensure
    	/// scope is not null.
    	/// </summary>
    	private System.Collections.ArrayList updateMeasurements(System.String seriesInstanceUid)
    	{
    		System.Collections.ArrayList measurements = new System.Collections.ArrayList();
    		lornevia.core.Port markupIn = scope.port(INPUT);
    		
    		if (markupIn == null)
    			return measurements;
    		// index is the position of the current pin. It is advanced before the null-wire check,
    		// so unwired pins still use up a position and later indices stay aligned with pin
    		// order.
    		int index = - 1;
    		
    		measurements.Clear();
    		java.util.Iterator pinIterator = markupIn.pins().iterator();
    		while (pinIterator.hasNext())
    		{
    			index++;
    			lornevia.data.DataView view = (lornevia.data.DataView) ((lornevia.core.Pin) pinIterator.next()).wire();
    			if (view == null)
    				continue;
    			java.util.Iterator imageIter = view.content().iterator();
    			while (imageIter.hasNext())
    			{
    				lornevia.data.model.DataNode image = (lornevia.data.model.DataNode) imageIter.next();
    				lornevia.data.model.DataNode imgPresentation = view.presentation(image);
    				if (image == null || imgPresentation == null)
    					continue;
    				if (!((DataSet) image.getParent()).getStringAt(lornevia.data.dicom.Dicom.SERIES_INSTANCE_UID, 0, "").Equals(seriesInstanceUid))
    					continue;
    				if (!imgPresentation.includes(NetContext.GRAPHIC_ANNOTATION) || imgPresentation.get(NetContext.GRAPHIC_ANNOTATION).size() <= 0)
    					continue;
    				for (int i = 0; i < imgPresentation.sizeOf(NetContext.GRAPHIC_ANNOTATION); i++)
    				{
    					DataSet graphicAnnotation = imgPresentation.getDataSetAt(NetContext.GRAPHIC_ANNOTATION, i);
    					System.String layerId = graphicAnnotation.getStringAt(NetContext.GRAPHIC_CREATED_BY, 0, "");
    					for (int j = 0; j < graphicAnnotation.sizeOf(NetContext.MEASUREMENT_GROUP, 0); j++)
    					{
    						DataSet measurementGroup = graphicAnnotation.getDataSetAt(NetContext.MEASUREMENT_GROUP, j);
    						if (!measurementGroup.contains(NetContext.LESION_NUMBER))
    							continue;
    						
    						int lesionNumber = measurementGroup.getIntAt(NetContext.LESION_NUMBER, 0, 1);
    						
    						int measurementType = NetMarkupUtils.getMeasurementType(graphicAnnotation, measurementGroup);
    						
    						// Groups on the same pin with equal type, lesion number and layer id
    						// collapse into the first Measure built. For example, the same lesion
    						// measured on two images of pin 0 gives one Measure, while the same
    						// match on pin 1 adds a second Measure tagged through setId(1).
    						NetMarkupUtils.Measure result = this.getMeasurement(measurements, layerId, measurementType, lesionNumber, index);
    						if (result == null)
    						{
    							result = NetMarkupUtils.getMeasurement(view, image, imgPresentation, graphicAnnotation, measurementGroup);
    							result.setId(index);
    							measurements.Add(result);
    						}
    					}
    				}
    			}
    		}
    		return measurements;
    	}
    	
    	/// <summary>
    	/// Linear search that returns the first measure whose type, lesion number, layer id
    	/// (compared exactly) and getSetId() all match, or null when none does.
    	/// </summary>
    	private NetMarkupUtils.Measure getMeasurement(System.Collections.ArrayList measurementList, System.String layerId, int measurementType, int lesionNumber, int setId)
    	{
    		NetMarkupUtils.Measure isFound = null;
    		for (int j = 0; j < measurementList.Count; j++)
    		{
    			NetMarkupUtils.Measure result = (NetMarkupUtils.Measure) measurementList[j];
    			if (result.getType() == measurementType && result.getLesionNumber() == lesionNumber && result.getLayerId().Equals(layerId) && result.getSetId() == setId)
    			{
    				isFound = result;
    				break;
    			}
    		}
    		return isFound;
    	}
    	
    	/// <summary>
    	/// Internal AsyncResult Listener
    	/// </summary>
        public partial class AsyncListener : lornevia.util.AsyncResult.Listener
    	{
            private NetMarkupManager manager;

            public AsyncListener(NetMarkupManager manager)
            {
                this.manager = manager;
            }
    	}
    	
    	/// <summary>
    	/// The Scope monitor is responsible for setting user for Net
    	/// </summary>
        public class ScopeStatusListener : lornevia.embryos.client.imaging.TransientBulkDataScope.StatusListener
        {
            private NetMarkupManager manager;

            public ScopeStatusListener(NetMarkupManager manager)
            {
                this.manager = manager;
            }

            /// <summary>
            /// Acts only once readCount equals the size of netContext.seriesList(). It then hands
            /// the current user to the context and detaches this listener from the scope. For
            /// example, with three series and readCount 2, nothing happens.
            /// </summary>
            public virtual void finished()
            {
                if (manager.readCount == NetMarkupManager.netContext.seriesList().size())
                {
                    NetMarkupManager.netContext.setUser(manager.getCurrentUser());
                    manager.scope.removeStatusListener(manager.scopeListener);
                }
            }
        }
    	
    	/// <summary>
    	/// Port listenet for scope - establish connection, disconnection
    	/// </summary>
        public class PortListener : lornevia.core.Portal.Listener
        {
            private NetMarkupManager manager;

            public PortListener(NetMarkupManager manager)
            {
                this.manager = manager;
            }

            /// <summary>
            /// Takes the wire of pin 0 as the scope, whichever pin was connected, and casts it to
            /// TransientBulkDataScope.
            /// </summary>
            public virtual void connected(lornevia.core.Pin pin)
    		{
    			this.manager.scope = (lornevia.embryos.client.imaging.TransientBulkDataScope) this.manager.port(INPUT).pin(0).wire();
    		}
    		
    		/// <summary>
    		/// Detaches the scope status listener from the scope captured on connection.
    		/// </summary>
    		public virtual void  disconnected(lornevia.core.Pin pin)
    		{
    			this.manager.scope.removeStatusListener(manager.scopeListener);
    		}
    		// end of connected, disconected
    	}
    	
    	/// <summary>
    	/// Callback executor that reads the current series
    	/// </summary>
        public class MipRunnable : java.lang.Runnable
        {
            private NetMarkupManager manager;

            public MipRunnable(NetMarkupManager manager)
            {
                this.manager = manager;
            }

            public virtual void run()
            {
                // Calls readSeries on whichever thread executes this runnable.
                manager.readSeries();
            }
        }
    	
        /// <summary>
        /// Bound once from ContextBroker when the type is initialized and shared by all managers;
        /// ScopeStatusListener reads its series list and sets its user through it.
        /// </summary>
        private static readonly NetContext netContext = (NetContext)lornevia.core.ContextBroker.bindToObject(NetContext.PATH);
    	
    	/// <summary>
    	/// Null until PortListener.connected runs; read and createPresentationState return early
    	/// while it is null.
    	/// </summary>
    	private lornevia.embryos.client.imaging.TransientBulkDataScope scope;
    	private lornevia.net.client.HttpGateway gateway;

    	/// <summary>Constants for tag semantics</summary>
    	private const System.String ANY_USER = "*";
    	
    	/// <summary>
    	/// Set from the last markup's username in updatePermissions; empty until then.
    	/// </summary>
    	private System.String currentUser;
    	
    	/// <summary>
    	/// Maps user name to java.lang.Boolean; the ANY_USER key serves as the fallback for readers
    	/// without their own entry.
    	/// </summary>
    	private java.util.HashMap permissions;
    	/// <summary>
    	/// Maps an image series UID to the referenced SOP instance UID that
    	/// composePresentationState writes.
    	/// </summary>
    	private java.util.HashMap ref2OriginalSOP;
    	
    	/// <summary>
    	/// Returned by markupsRead and compared against the series count in
    	/// ScopeStatusListener.finished.
    	/// </summary>
    	private int readCount;
    	
    	// used to store temporary information about what has to be read.
    	private int counter;
    	/// <summary>
    	/// Series stored by read just before readSeries is called.
    	/// </summary>
    	private lornevia.data.model.DataNode currentSeries;
    	
    	private static readonly lornevia.toolkit.Postmaster postmaster = (lornevia.toolkit.Postmaster) lornevia.core.ContextBroker.bindToObject(lornevia.core.ContextBroker.POSTMASTER);
    	
    	/// <summary>
    	/// Loaded from the OUTPUT_AIM_PREFERENCE preference in the constructor.
    	/// </summary>
    	private bool outputAIM;
    	public const System.String OUTPUT_AIM_PREFERENCE = "OutputAIM";
    	public const bool OUTPUT_AIM_DEFAULT = false;

        /// <summary>
        /// Port for markup input. The pin wire is a TransientBulkDataScope.
        /// </summary>
        public const System.String INPUT = "#InputPort";
        
        /// <summary>
        /// Backing implementation for every Portal member of this class.
        /// </summary>
        private readonly lornevia.core.PortalImpl portal;
        
        private lornevia.util.AsyncResult.Listener readListener;
        /// <summary>
        /// Listener for scope changes (availability of markup)
        /// </summary>
        private lornevia.embryos.client.imaging.TransientBulkDataScope.StatusListener scopeListener;
        // end of private fields
    }
}
