/*
 * Runs a scripted check of measurement saving and loading against a viewer, with the results
 * written to a log. The constructor creates the port listeners and registers them on the model,
 * composer and measure-controls ports. When a composer and measure controls are both connected and
 * the "Enabled" preference is true, initialize attaches a change listener to the first data view
 * and loads data. Each change that leaves frames in the view posts an Updater with a 5000 ms
 * delay, and the Updater calls runTests. runTests picks its branch from m_currentTest, and the
 * tests add graphics, save them and compare the table's values with areas computed from the
 * image's pixel spacing and slice thickness.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.net.client;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.ui;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.layercontrols;
using lornevia.application.mirror.ui.measurecontrols;
using lornevia.toolkit;
using lornevia.imaging.protocol;

namespace lornevia.application.telleren.net.servertest
{
	[JavaInterfaces("2;lornevia/core/Portal;lornevia/core/Actor;")]
	public partial class ServerTest : Portal, Actor
	{
		/// <summary>
		/// Read from the "Enabled" preference in the constructor, defaulting to false; initialize
		/// does nothing unless this is true.
		/// </summary>
		private bool m_enabled = false;
		private readonly Logger m_logger;
		private NetContext m_netContext;
		private HttpGateway m_gateway;
		private readonly PortalImpl m_portal;
		/// <summary>
		/// Resolved once, when the type is initialised; beginTests uses it to post delayed work.
		/// </summary>
		private static readonly Postmaster m_postmaster = (Postmaster)ContextBroker.bindToObject(ContextBroker.POSTMASTER);
		private DataSet m_model = null;
		private DataView m_dataview;
		private LayerControlsCLR m_layerControlsCLR;
		private ContextAspectFactory m_context;
		private Composer m_composer;
		private LesionManager m_lesionManager;
		/// <summary>
		/// Chooses the branch in runTests: zero runs tests 1 and 2, any other value runs test 3 and
		/// the cleanup.
		/// </summary>
		private int m_currentTest = 0;
		private Viewer m_viewer;
		private MeasureControlsCLR m_measureControlsCLR;
		/// <summary>
		/// Absolute tolerance used by closeEnough, so a displayed value matches when it differs
		/// from the expected one by less than 0.1.
		/// </summary>
		private const double EPSILON = .1;
		private const String logFile = @"C:\NIHtest.txt";

		/// <summary>
		/// The listeners are created before m_portal, and the ports are built from the static
		/// PORT_DEFINITIONS, so the three port lookups at the end can find their ports.
		/// </summary>
		public ServerTest()
		{
			model = new DataDomainSentry(new LocalQualifier(this));
			modelPortSink = new ModelPortListener(this);
			measureControlsPortSink = new MeasureControlsPortListener(this);
			composerPortSink = new ComposerPortListener(this);
			dataViewChanged = new LocalChangeListener(this);

            m_portal = new PortalImpl(PORT_DEFINITIONS);

			m_enabled = lornevia.util.Preference.getBoolean(ObjectImpl.getClass(this), "Enabled", false);
			m_logger = Log.getLogger(this);

			m_logger.info("ServerTest instantiation started.");

			// The gateway is taken from the net context bound here; both depend on the context
			// broker already holding "@Application.DataBackbone".
			m_netContext = (NetContext)ContextBroker.bindToObject("@Application.DataBackbone");
			m_gateway = m_netContext.getGateway();

			m_context = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");

			// These literal names equal the Ports constants used in PORT_DEFINITIONS; if either
			// side changes, port() returns a different port or none.
			port("#ComposerPort").addListener(composerPortSink);
			port("#ModelPort").addListener(modelPortSink);
			port("#MeasureControlsPort").addListener(measureControlsPortSink);
		}

		/// <summary>
		/// Called from both addComposer and addMeasureControls, so it can run more than once; it
		/// acts only once a viewer and measure controls are both set and m_enabled is true.
		/// </summary>
		public virtual void initialize()
		{
			bool enabled = true;

			if (m_viewer != null && m_measureControlsCLR != null && enabled == m_enabled)
			{
				this.writeToLog("Starting GALVOTIX tests on " + new java.util.Date(), false);
				// The change listener goes on the first data view, so a later change to that view
				// (for example after loadData) is what starts the tests.
				m_dataview = ImageUtils.getFirstDataView(m_viewer);
				m_dataview.addListener(dataViewChanged);
				loadData();
			}
		}

		/// <summary>
		/// Builds a query with fixed keys and one uid entry per list item; host "h", sid "s", usr
		/// "u", no archive and UIDs [1, 2] give "host=h&amp;sid=s&amp;usr=u&amp;uid=1&amp;uid=2".
		/// The archive and uid parts are left out when their arguments are null.
		/// </summary>
		private string formQuery(string host, string sid, string usr, string archive, java.util.ArrayList UIDList)
		{
			string query = "";

			query = "host=" + host;
			query = query + "&sid=" + sid;
			query = query + "&usr=" + usr;
			if (archive != null)
			{
				query = query + "&archive=" + archive;
			}

			if (UIDList != null)
			{
				for (int i=0; i < UIDList.size(); i++)
				{
					query = query + "&uid=" + UIDList.get(i).ToString();
				}
			}

			return query;
		}

		[JavaFlags(4)]
		public virtual void addComposer(string pin, Composer composer)
		{
			m_logger.info("Add Composer");

			// A 3D viewer is preferred and a 2D viewer is the fallback; if the composer has
			// neither, m_viewer becomes null and initialize does nothing.
			m_composer = composer;
			Portal viewerPortal;
			viewerPortal = (Portal)m_composer.component("Viewer.3D");
			if (viewerPortal == null)
			{
				viewerPortal = (Portal)m_composer.component("Viewer.2D");
			}

			m_viewer = (Viewer)viewerPortal;

			initialize();
		}

		[JavaFlags(4)]
		public virtual void removeComposer(Composer composer)
		{
			m_logger.info("Remove Composer");
			Portal viewerPortal;

			// Looks up the viewer in the same order as addComposer, but it changes no state and
			// only returns early when no viewer is found.
			viewerPortal = (Portal)composer.component("Viewer.3D");
			if (viewerPortal == null)
			{
				viewerPortal = (Portal)composer.component("Viewer.2D");
			}

			if (viewerPortal == null)
			{
				return;
			}
		}

		[JavaFlags(4)]
		public virtual void addMeasureControls(MeasureControls measureControls)
		{
			m_logger.info("Add MeasureControls");

			// The cast requires the connected object to be a MeasureControlsCLR; any other
			// MeasureControls type throws InvalidCastException here.
			m_measureControlsCLR = (MeasureControlsCLR)measureControls;
			initialize();
		}

		[JavaFlags(4)]
		public virtual void removeMeasureControls()
		{
			m_logger.info("Remove MeasureControls");

			// After this, initialize does nothing and checkTable cannot read the table until new
			// measure controls are connected.
			m_measureControlsCLR = null;
			
		}
		
		/// <summary>
		/// The port methods below all forward to m_portal, which holds the ports built from
		/// PORT_DEFINITIONS.
		/// </summary>
		public virtual java.util.Iterator ports()
		{
			java.util.Iterator r_Iterator = m_portal.ports();
			return r_Iterator;
		}

		public virtual Port port(string name)
		{
			Port r_Port = m_portal.port(name);
			return r_Port;
		}

		public virtual void addPort(Port.Definition defn)
		{
			m_portal.addPort(defn);
		}

		public virtual bool containsPort(string role)
		{
			bool r_bool = m_portal.containsPort(role);
			return r_bool;
		}

		public virtual void clear()
		{
			m_portal.clear();
		}

		public virtual void addListener(Portal.Listener listener)
		{
			m_portal.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
			m_portal.removeListener(listener);
		}

		public virtual DataSet getModel()
		{
			DataSet model = m_model;
			return model;
		}

		/// <summary>
		/// Does not set m_model itself; connecting or disconnecting the model port fires
		/// ModelPortListener, which updates m_model and the sentry. Passing the model already held
		/// returns at once.
		/// </summary>
		public virtual void setModel(DataSet model)
		{
			DataSet model2 = getModel();
			if (model2 == model)
			{
				return;
			}
			if (model2 != null)
			{
				port("#ModelPort").disconnect(model2);
			}
			if (model != null)
			{
				port("#ModelPort").connect(model);
			}
		}

		/// <summary>
		/// Every qualifying change event calls this, so several changes post several Updaters and
		/// runTests runs once for each.
		/// </summary>
		private void beginTests()
		{
			// After the DataView has been changed, call the next step in the tests from the UI thread
			// This needs to be postponed until the Viewer is fully constructed
			m_postmaster.post(new Updater(this), 5000);
		}

		/// <summary>
		/// The layer controls and lesion manager must be looked up first, because the tests call
		/// m_layerControlsCLR and m_lesionManager.
		/// </summary>
		public virtual void runTests()
		{

			if (m_currentTest == 0)
			{
				this.getLayerControls(m_composer);
				this.getLesionControls(m_composer);
				this.test1_ResultsTable();
				this.test2_SaveMeasurements();
			}
			else
			{
				this.test3_LoadMeasurements();
				this.cleanUp();
				this.writeToLog("Tests are completed at " + new java.util.Date(), true);
			}
		}

		/// <summary>
		/// Add some graphics, save the measurements, check that they are shown in the table and cleared from it, then reload the data.
		/// </summary>
		private void test2_SaveMeasurements()
		{
			// Compared with checkTable's result once the table is cleared: the test fails if the
			// expected values are still found.
			bool fails = true;

			// Clear the table because we left it dirty in test1 just to make sure we don't have
			// old data from test1 left over
			m_layerControlsCLR.clearGraphics(true);

			// The ROI and the lesion are both added to this view before saving, so the table holds
			// both measurements together.
			DataView dv = ImageUtils.getFirstDataView(m_viewer);

			// Tumor
			// Generate ROI's in slice 0
			this.addROIs(dv, new float[]{51,51, 151,51, 151,101, 51,101, 51,51});

			// Lesion
			// Generate lines for lesion 1
			this.addLesion(dv, 1, new float[]{201,201, 221,201, 211,191, 211,211}, 7);

			m_layerControlsCLR.saveGraphics(false);

			// Get the expected values
			DataNode image = dv.image(new DataPoint(0));
			// Falls back to a spacing of 1.0 in each direction, and a slice thickness of 1.0 when
			// the image has none.
			double[] pixelSpacing = ImagingUtility.getPixelSpacing((DataSet)image, new double[]{1.0, 1.0});
			// The polygon spans 51 to 151 in x and 51 to 101 in y, so 100 by 50 pixels; with
			// spacing 0.5 by 0.5 and thickness 2 this is 100*50*2*0.25 = 2500.
			double numPixels = 100 * 50 * ((DataSet)image).getDoubleAt(Dicom.sliceThickness, 0, 1.0) * pixelSpacing[0] * pixelSpacing[1];
			// Each lesion segment spans 20 pixels (201 to 221 across, 191 to 211 down), so with
			// spacing 0.5 by 0.5 this is 20*20*0.25 = 100.
			double enhPixels = 20 * 20 * pixelSpacing[0] * pixelSpacing[1];

			double[] expectedResults = new double[]{numPixels, enhPixels};

			if (!this.checkTable(expectedResults))
			{
				this.writeToLog("Test #2 FAILED, measurements are not displayed in the table", true);
				return;
			}

			// Clear the table 
			m_layerControlsCLR.clearGraphics(true);

			// Check clearing the table
			if (this.checkTable(expectedResults) == fails)
			{
				this.writeToLog("Test #2 FAILED, measurements are not cleared from the table correctly", true);
				return;
			}

			this.writeToLog("Test #2 Saving Measurements SUCCEEDED ", true);
			// Reloading the data changes the data view again, and the change listener then posts
			// another run of runTests.
			loadData();
		}

		/// <summary>
		/// Reload the UID that was saved in test2 and see that the measurements are still there.
		/// </summary>
		private void test3_LoadMeasurements()
		{
			// Computes the same two expected values as test2 from the reloaded first image, so a
			// change in spacing or thickness between save and load shows as a failure.
			DataView dv = ImageUtils.getFirstDataView(m_viewer);
			
			DataNode image = dv.image(new DataPoint(0));
			double[] pixelSpacing = ImagingUtility.getPixelSpacing((DataSet)image, new double[]{1.0, 1.0});
			double numPixels = 100 * 50 * ((DataSet)image).getDoubleAt(Dicom.sliceThickness, 0, 1.0) * pixelSpacing[0] * pixelSpacing[1];
			double enhPixels = 20 * 20 * pixelSpacing[0] * pixelSpacing[1];

			double[] expectedResults = new double[]{numPixels, enhPixels};

			if (!this.checkTable(expectedResults))
			{
				this.writeToLog("Test #3 FAILED, measurements are not displayed in the table", true);
			}
			else
			{
				this.writeToLog("Test #3 SUCCEEDED, measurements loaded correctly", true);
			}

			// Clear the table 
			m_layerControlsCLR.clearGraphics(true);
			// Clears the table first and only then saves, so the save follows the cleared state.
			m_layerControlsCLR.saveGraphics(false);

		}

		/// <summary>
		/// Adds one closed polygon (its first point is repeated at the end) as an ROI annotation on
		/// the first slice's presentation, then registers it with the lesion manager, which must
		/// already be set by getLesionControls.
		/// </summary>
		private void addROIs(DataView dataView, float[] graphicData)
		{
			DataNode image = dataView.image(new DataPoint(0));
			String layerName = "Tumor@abc";
			int graphicAnnotationType = 1;  // ROI = 1

			// Normally the presentation set is on the first slice
			DataSet presentation = dataView.presentation(new DataPoint(0));
			DataEntity[] extLayer = presentation.select(".//dicom:GraphicLayer[dicom:graphicLayer='" + layerName + "']");
				
			// The layer is created only when the presentation has no layer with this name;
			// otherwise the existing layer is reused and its settings stay as they are.
			if(extLayer == null || extLayer.Length == 0)
			{
				DataSet layer = ContextBroker.infospace().createDataSet(Dicom.GraphicLayer);
				layer.setAt(Dicom.graphicLayer, 0, layerName);
				layer.setAt(Dicom.graphicLayerOrder, 0, 1);   
				layer.setAt(Dicom.graphicLayerRecommendedDisplayRgbValue, 0, 65535);   
				layer.setAt(Dicom.graphicLayerRecommendedDisplayRgbValue, 1, 65535);   
				layer.setAt(Dicom.graphicLayerRecommendedDisplayRgbValue, 2, 65535);  
				presentation.add(Dicom.graphicLayerSequence, layer);
			}

			// Create a graphic annotation, referencing the SOPInstanceUID that we are writing this graphic annotation to
			// The GraphicAnnotation also has the Graphic sequence with the points (0070,0009)
			DataSet ga = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
			ga.setAt(Dicom.graphicLayer, 0, layerName);
			ga.setAt(Dicom.graphicAnnotationId, 0, 0);
			ga.setAt(PrivateAttributes.graphicAnnotationType, 0, 0);
			ga.setAt(1695094788, 0, graphicAnnotationType);       // graphic annotation type = 1 for ROI

			// Create the graphic
			DataSet graphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
			// The graphic's attributes are set between beginUpdate and endUpdate, so they are
			// applied as one update.
			graphic.beginUpdate();

			graphic.setAt(Dicom.graphicType, 0, "POLYGON");
			graphic.setAt(Dicom.graphicNumber, 0, 1);    // imageReference.  assign an ID so we can reference it in the annotation header later
			graphic.set(Dicom.graphicData, graphicData);  // graphicData

			// Aspects allows the point to have the SOPInstanceUID embedded so it can move between slices within
			// the DataView, which is where the Lesion is deduced from later
			graphic.aspects(m_context).set(806, image);

			graphic.endUpdate();

			ga.set(Dicom.graphicObjectSequence, new DataSet[] {graphic});   // (0070,0009) graphic sequence
			presentation.add(Dicom.graphicAnnotationSequence, new DataSet[] {ga});  // (0070,0001) graphic annotation sequence

			// The presentation is bound to the imaging context after the annotation is added, so
			// the context sees the new graphic before the lesion manager is told about it.
			m_context.bind(presentation);
			
			m_lesionManager.addLesion(dataView, ga, graphic);
		}

		/// <summary>
		/// Unlike addROIs, the annotation comes from LesionManager.findGraphicAnnotation on the
		/// same layer name, and the graphic is appended to that annotation's graphic sequence
		/// instead of a new annotation being built.
		/// </summary>
		private void addLesion(DataView dataView, int lesionID, float[] graphicData, int graphicAnnotationType) 
		{
			int frame = 0;
			DataNode image = dataView.image(new DataPoint(0));

			// Normally the presentation set is on the first slice
			DataSet presentation = dataView.presentation(new DataPoint(frame));

			String layerName = "Tumor@abc";

			DataSet ga = LesionManager.findGraphicAnnotation(presentation, layerName, graphicAnnotationType, true);

			// Create the graphic
			DataSet graphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
			graphic.beginUpdate();

			// Type 7 is the only value that gives a POLYSEGMENT graphic; every other type gives a
			// POLYLINE with a LINE constraint.
			if (graphicAnnotationType == 7) {
		    
				graphic.setAt(Dicom.graphicType, 0, "POLYSEGMENT");

			} else {

				graphic.setAt(Dicom.graphicType, 0, "POLYLINE");
				graphic.setAt(Dicom.graphicConstraint, 0, "LINE");

			}

			graphic.set(Dicom.graphicData, graphicData);  // graphicData
			// The lesion ID becomes the graphic number, so test2's lesion 1 carries graphic number
			// 1, the same number addROIs gives its polygon.
			graphic.setAt(Dicom.graphicNumber, 0, lesionID);    // imageReference.  assign an ID so we can reference it in the annotation header later
		
			// Aspects allows the point to have the SOPInstanceUID embedded so it can move between slices within
			// the DataView, which is where the Lesion is deduced from later
			graphic.aspects(m_context).set(806, image);

			graphic.endUpdate();

			ga.add(Dicom.graphicObjectSequence, graphic);   // (0070,0009) graphic sequence
		
			m_lesionManager.addLesion(dataView, ga, graphic);
		}

		private void getLayerControls(Composer composer)
		{
			// The composer must contain a component with this exact name; the cast throws if that
			// component is not a LayerControlsCLR.
			m_layerControlsCLR = (LayerControlsCLR)(composer.component("LayerControlsCLR"));
		}

		private void getLesionControls(Composer composer)
		{
			m_lesionManager = (LesionManager)(composer.component("LesionManager"));
		}

		/// <summary>
		/// Takes the text before the first space and parses it, so "2500.0 mm3" gives 2500.0. A
		/// cell with no space makes IndexOf return -1, and Substring then throws.
		/// </summary>
		private double extractMeasurement(string measurement)
		{
			string measurementValue = measurement.Substring(0, measurement.IndexOf(" "));

			double measurementDouble = new java.lang.Double(measurementValue).doubleValue();

			return measurementDouble;
		}

		private bool closeEnough(double number1, double number2)
		{
			// The comparison is strict, so 2500.05 against 2500 matches but 2500.1 does not.
			if (java.lang.Math.abs(number1 - number2) < EPSILON)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private void cleanUp()
		{
			// Detaches the change listener from the stored data view, so later changes to that
			// view no longer post test runs.
			m_dataview.removeListener(dataViewChanged);
		}

		/// <summary>
		/// Reads column 4 of the displayed rows and checks that every expected value is within
		/// EPSILON of some displayed value. Order does not matter, and one displayed value can
		/// satisfy several expected ones.
		/// </summary>
		private bool checkTable(double[] expectedResults)
		{
			bool testSucceeded = true;

			double[] actualResults = new double[m_measureControlsCLR.getNumberDisplayedRows()];
			for (int i=1; i<m_measureControlsCLR.getNumberDisplayedRows(); i++)
			{
				string measurement = m_measureControlsCLR.getDisplayedCellValue(i, 4);
				double displayedValue = this.extractMeasurement(measurement);

				actualResults[i] = displayedValue;
			}

			for (int i=0; i<expectedResults.Length; i++)
			{
				bool foundIt = false;

				for (int j=0; j<actualResults.Length; j++)
				{
					if (this.closeEnough(expectedResults[i], actualResults[j]))
					{
						foundIt = true;
					}
				}

				if (foundIt == false)
				{
					testSucceeded = false;
				}
			}

			return testSucceeded;
		}

		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		#region event sink

		private readonly DataSentry model;

		private Portal.Listener modelPortSink;

		private Portal.Listener measureControlsPortSink;

		private Portal.Listener composerPortSink;

		public DataSource.ChangeListener dataViewChanged;

		[JavaFlags(32), InnerAttribute(), JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		public class LocalQualifier : DataDomainSentry.Qualifier
		{
			[JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ServerTest instance;

			/// <summary>
			/// Accepts every candidate whatever its parent.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}

			public LocalQualifier(ServerTest instance)
			{
				
				this.instance = instance;
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		[InnerAttribute(), JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(32)]
		public class ModelPortListener : Portal.Listener
		{
			[JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ServerTest instance;

			/// <summary>
			/// A null wire is ignored. Otherwise the data set is completed from the Model template
			/// before the sentry and m_model are set, so both see the completed set.
			/// </summary>
			public virtual void connected(Pin pin)
			{
				instance.m_logger.info("Model set.");
				DataSet dataSet = (DataSet)pin.wire();
				if (dataSet == null)
				{
				}
				else
				{
					dataSet.complete(ServerTest.Model.template());
					instance.model.setDataSet(dataSet);
					instance.m_model = dataSet;
				}
			}

			/// <summary>
			/// Clears the sentry and m_model whatever the pin holds.
			/// </summary>
			public virtual void disconnected(Pin pin)
			{
				instance.m_logger.info("Model unset.");
				instance.model.setDataSet(null);
				instance.m_model = null;
			}

			public ModelPortListener(ServerTest instance)
			{
				
				this.instance = instance;
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		[JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(32), InnerAttribute()]
		public class MeasureControlsPortListener : Portal.Listener
		{
			[JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ServerTest instance;

			/// <summary>
			/// Wires that are null or not MeasureControls are ignored, so only a real
			/// MeasureControls reaches addMeasureControls.
			/// </summary>
			public virtual void connected(Pin pin)
			{
				instance.m_logger.info("MeasureControls connected on pin [" + pin.name() + "].");
				object o = pin.wire();
				if (o == null || !(o is MeasureControls))
				{
				}
				else
				{
					instance.addMeasureControls((MeasureControls)o);
				}
			}

			/// <summary>
			/// Clears the measure controls whatever was connected.
			/// </summary>
			public virtual void disconnected(Pin pin)
			{
				instance.removeMeasureControls();
				instance.m_logger.info("MeasureControls disconnected.");
			}

			public MeasureControlsPortListener(ServerTest instance)
			{
				
				this.instance = instance;
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(32), JavaInterfaces("1;lornevia/core/Portal+Listener;"), InnerAttribute()]
		public class ComposerPortListener : Portal.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), JavaFlags(32770)]
			private ServerTest instance;

			/// <summary>
			/// Only Composer wires are passed on, together with the pin name, so addComposer runs
			/// and can start the tests.
			/// </summary>
			public virtual void connected(Pin pin)
			{
				instance.m_logger.info("Composer connected on pin [" + pin.name() + "].");
				object o = pin.wire();
				if (o == null || !(o is Composer))
				{
				}
				else
				{
					instance.addComposer(pin.name(), (Composer)o);
				}
			}

			public virtual void disconnected(Pin pin)
			{
				instance.m_logger.info("Viewer disconnected.");
				// The wire is cast without a type check; a non-Composer wire throws
				// InvalidCastException here, and a null wire passes null to removeComposer.
				object o = pin.wire();
				instance.removeComposer((Composer)o);
			}

			public ComposerPortListener(ServerTest instance)
			{
				
				this.instance = instance;
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(32), JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;"), InnerAttribute()]
		public class LocalChangeListener : DataSource.ChangeListener
		{
			[JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ServerTest instance;

			/// <summary>
			/// Stores the source as the current data view; a view with no frames on axis 0 does not
			/// start a run.
			/// </summary>
			public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
			{
				instance.m_dataview = (DataView)source;
				if (instance.m_dataview.length(0) > 0)
				{
					// After the DataView has been changed, call the next step in the tests from the UI thread
					// This needs to be postponed until the Viewer is fully constructed
					instance.beginTests();
				}
			}

			public LocalChangeListener(ServerTest instance)
			{
				
				this.instance = instance;
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		#endregion

		#region ports

		/// <summary>
		/// Three ports, each accepting one type: DataSet on the model port, Composer on the
		/// composer port and MeasureControls on the measure-controls port. Being static, this array
		/// exists before any constructor reads it.
		/// </summary>
		private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[]{
			new Port.Definition(Ports.MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSet))}),
			new Port.Definition(Ports.COMPOSER, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(Composer))}),
			new Port.Definition(Ports.MEASURECONTROLS, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(MeasureControls))})};

		[JavaFlags(57)]
		public sealed class Ports
		{
			public const string MODEL = "#ModelPort";
			public const string COMPOSER = "#ComposerPort";
			public const string MEASURECONTROLS = "#MeasureControlsPort";

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		#endregion

		#region infoset

		[JavaFlags(57)]
		public sealed class Infoset
		{
			/// <summary>
			/// Loaded once, when Infoset is first used, from "ServerTestInfoset.xml" with the
			/// prefix from prefix(); tag and getTag both look names up in it.
			/// </summary>
			private static lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(ServerTest)), prefix(), "ServerTestInfoset.xml");

			public static string prefix()
			{
				string name = "servertest";
				return name;
			}

			/// <summary>
			/// Returns the tag of a named attribute; a name missing from the infoset depends on
			/// what getAttributeDefinition returns for it.
			/// </summary>
			public static int tag(string name)
			{
				int tag = instance.getAttributeDefinition(name).getTag();
				return tag;
			}

			public static java.lang.Class klass()
			{
				return java.lang.Class.FromType(typeof(Infoset));
			}

			/// <summary>
			/// Has an empty body; calling it only makes sure the class, and with it the infoset, is
			/// initialised.
			/// </summary>
			public static void init()
			{
			}

			/// <summary>
			/// Performs the same lookup as tag.
			/// </summary>
			public static int getTag(string name)
			{
				int tag = instance.getAttributeDefinition(name).getTag();
				return tag;
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		#endregion

		#region model

		[JavaFlags(57)]
		public sealed class Model
		{
			private static readonly DataSet[] _template = new DataSet[1];
			/// <summary>
			/// Each tag is resolved from the infoset when Model is first used, so a missing
			/// attribute name fails at that point.
			/// </summary>
			public static readonly int host = ServerTest.Infoset.tag("host");
			public static readonly int sid = ServerTest.Infoset.tag("sid");
			public static readonly int usr = ServerTest.Infoset.tag("usr");
			public static readonly int archive = ServerTest.Infoset.tag("archive");
			public static readonly int uid = ServerTest.Infoset.tag("uid");

			[JavaFlags(25)]
			public static DataSet template()
			{
				java.lang.Class instanceKlass = ServerTest.Infoset.klass();
				lock (_template)
				{
					if (_template[0] == null)
					{
						_template[0] = lornevia.util.Preference.getTemplate(instanceKlass, "ServerTest.template", "ServerTest.graft", "servertest.xml");
					}
				}

				return (DataSet)_template[0].copy();
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		#endregion

		#region task

		[JavaInterfaces("1;java/lang/Runnable;"), JavaFlags(34), InnerAttribute()]
		private class Updater : java.lang.Runnable
		{
			[JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ServerTest instance;

			public Updater(ServerTest instance)
			{
				this.instance = instance;
			}

			public virtual void run()
			{
				instance.runTests();
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		#endregion
	}
}
