/*
 * Coordinates the registration of a homologous image series onto a reference series, and the
 * saving of registered copies. Port sinks store the wired data views, viewers, registration
 * manager, data registration and context in fields, and the input change listeners reset points
 * and transformation whenever a different series is selected. A transformation comes either from
 * the registration manager (automatic, finished through RegistrationProgressListener) or from the
 * current base planes of both views (manual, triggered by ManualRegistrationSink).
 * acceptRegistration writes it into the transform entries of the data registration model and links
 * the viewers. The Render3DReset hooks delegate to the data registration only after a series
 * change. Saving queues series in registeredSeriesMap, where a Registration builds empty output
 * images and drives the shared image generator, and a posted task then calls registerNextSeries
 * for the next one.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;
using java.lang;
using java.util;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.data.comparators;
using lornevia.application.data.utilities;
using lornevia.application.imaging;
using lornevia.application.imaging.interactors;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror.data;
using lornevia.application.mirror.data.utilities;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.registrationcontrols;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.imaging.volume;
using lornevia.toolkit;
using lornevia.toolkit.utility;
using lornevia.util;
using Point = lornevia.data.DataPoint;
using Vector = lornevia.toolkit.utility.Vector;
using Series = lornevia.application.mirror.data.Series;

namespace lornevia.application.mirror.ui.registrationcontrols
{
		/// <summary>The core implementation of ui component RegistrationControls.</summary>
		
		public partial class RegistrationControlsCore : RegistrationControls, lornevia.application.core.interfaces.Render3DReset
		{

				// DICOM attribute tags

				private const int TRANSFER_SYNTAX_UID = 131088;
				private const int REFERENCED_FILE_ID = 267520;
				private const int SOP_CLASS_UID = 524310;
				private const int SOP_INSTANCE_UID = 524312;
				private const int STUDY_DATE = 524320;
				private const int SERIES_DESCRIPTION = 528446;
				private const int DERIVATION_DESCRIPTION = 532753;
				private const int PATIENT_NAME = 1048592;
				private const int PATIENT_ID = 1048608;
				private const int SLICE_THICKNESS = 1572944;
				private const int TRIGGER_TIME = 1577056;
				private const int ESTIMATED_RADIOGRAPHIC_MAGNIFICATION_FACTOR = 1577236;
				private const int STUDY_INSTANCE_UID = 2097165;
				private const int SERIES_INSTANCE_UID = 2097166;
				private const int INSTANCE_NUMBER = 2097171;
				private const int IMAGE_POSITION_PATIENT = 2097202;
				private const int IMAGE_ORIENTATION_PATIENT = 2097207;
				private const int SLICE_LOCATION = 2101313;
				private const int NUMBER_OF_FRAMES = 2621448;
				private const int FRAME_INCREMENT_POINTER = 2621449;
				private const int ROWS = 2621456;
				private const int COLUMNS = 2621457;
				private const int PIXEL_SPACING = 2621488;
				private const int LOSSY_IMAGE_COMPRESSION = 2629904;
				private const int LOSSY_IMAGE_COMPRESSION_RATIO = 2629906;
				private const int LOSSY_IMAGE_COMPRESSION_METHOD = 2629908;
				private const int SLICE_VECTOR = 5505152;
				private const int NUMBER_OF_SLICES = 5505153;
				private const int DISPLAYED_AREA_SELECTION_SEQUENCE = 7340122;
				private const int PRESENTATION_PIXEL_SPACING = 7340289;
				private const int PIXEL_DATA = 2145386512;

				// Volume and visualization tags

				private const int VISUALIZATION = 537350401;
				private const int VISUALIZATION_PLOT = 537350403;
				private const int BASE_POINT = 537350422;
				private const int NORMAL_VECTOR = 537350423;
				private const int UP_VECTOR = 537350424;
				private const int LEVEL = 537350754;

				// Viewer tags

				private const int INTERACTION_TAG = 1074221056;
				private const int CURRENT_ROW = 1074221068;
				private const int REGISTRATION_MODE = 1074221074;
				private const int CELL_REFERENCE = 1074221314;

				// Data registration tags

				private const int REGISTRATION_GROUP = 1695093140;
				private const int HOMOLOGOUS_ID = 1695093141;
				private const int LINK_SWITCH_ON = 1695093142;
				private const int REFERENCE_ID = 1695093143;
				private const int TRANSFORMS = 1695093145;
				private const int TRANSFORM_ACTIVE = 1695093147;
				private const int TRANSFORM_TRANSLATION = 1695093148;
				private const int TRANSFORM_ROTATION = 1695093149;

				/// <summary>
				/// UI counterpart; Reconfigure, Reset and ResetAll check it for null before
				/// forwarding, so the core also works without a UI.
				/// </summary>
				private readonly RegistrationControlsUI ui;
				private readonly PortalImpl portal;
				/// <summary>
				/// Taken from the product when the product port connects and cleared with it on
				/// disconnect; getSeriesList, isRegistrationSaved and Registration read studies,
				/// series, status aspects and the sort comparator from it.
				/// </summary>
				private MirrorContext mirrorContext;
				private IResponseProduct product;
				/// <summary>
				/// Bound once when the type is initialised; RegisteredSeriesCreatedListener takes
				/// the Postmaster from it to post the next-series task.
				/// </summary>
				private static readonly ContextAspectFactory contextAspect = (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");
				/// <summary>
				/// Static context passed to series.aspects in getStackCentre; resetBackground binds
				/// its own local of the same name instead of using this field.
				/// </summary>
				private static readonly VolumeContext volumeContext = (VolumeContext) ContextBroker.bindToObject("#VolumeContext");
				private const double EPSILON = 0.0001;
				/// <summary>
				/// Display-side views wired to DATAVIEW1/DATAVIEW2; their images carry the volume
				/// base planes that restoreInitialSettings, updateCentre and the manual
				/// transformation read and write.
				/// </summary>
				private DataView referenceDataView;
				private DataView homologousDataView;
				/// <summary>
				/// Input-side views wired to INPUT1/INPUT2; their change events decide whether a
				/// new series was chosen, and they supply the stack centres and the
				/// patient-to-stack matrices.
				/// </summary>
				private DataView referenceInputDataView;
				private DataView homologousInputDataView;
				/// <summary>
				/// Whole input source; when it is absent or empty, inputChanged forgets both
				/// remembered series.
				/// </summary>
				private DataSource inputDataSource;
				private Viewer referenceViewer;
				private Viewer homologousViewer;
				private Viewer fusedViewer;
				private lornevia.application.core.interfaces.Logger logger;
				/// <summary>
				/// Null until its port connects; every public entry point that uses it checks for
				/// null except validateInput and showRegistrationPoints.
				/// </summary>
				private RegistrationManager registrationManager;
				/// <summary>
				/// First image of the display view, captured at connection time;
				/// resetTransformation reads the stack centre of its series.
				/// </summary>
				private DataNode referenceImage;
				private DataNode homologousImage;
				private DataNode registrationImage;
				private bool displayPostRegistration;
				/// <summary>
				/// Schedule names fetched from the registration manager when it connects;
				/// setCurrentScheduleIndex only accepts indexes inside this array.
				/// </summary>
				private string[] schedules;
				private int currentScheduleIndex;
				/// <summary>
				/// Holds the registration group model with the link switch and the per-series
				/// transforms; the reset hooks, linkViewers and both transform writers do nothing
				/// useful while it is null.
				/// </summary>
				private DataRegistration dataRegistration;
				/// <summary>
				/// Created lazily by createProgressDataSet; updateProgress is a no-op until then,
				/// so progress before the first start or save is dropped.
				/// </summary>
				private DataSet progressDataSet;
				/// <summary>
				/// Maps series DataNodes to Registration objects; saveSeries and saveAllSeries
				/// insert keys with a null value as a queue, and isRegistrationSaved and
				/// generationInProgress skip null values.
				/// </summary>
				private HashMap registeredSeriesMap;
				/// <summary>
				/// True only right after the reference or homologous input switched to another
				/// series; while false, each Render3DReset hook returns true without asking
				/// dataRegistration.
				/// </summary>
				private bool reset;
				/// <summary>
				/// Series last seen on each input; compared by reference to detect a real series
				/// change and reset to null when the input source empties.
				/// </summary>
				private DataNode referenceSeries;
				private DataNode homologousSeries;
				private Postmaster postmaster;
				private KernelInteractor manualRegistration;
				/// <summary>
				/// Both null until a transformation is computed and again after cancelRegistration;
				/// rotation is a 3x3 matrix stored row-major, so element (i,j) sits at 3*i+j.
				/// </summary>
				private double[] translation;
				private double[] rotation;
				/// <summary>
				/// Shared cluster that receives every output image created by Registration; set to
				/// null on accept and cancel so the next save builds a fresh one.
				/// </summary>
				private DataCluster registrationDataCluster;
				/// <summary>
				/// Single generator shared by all Registration objects; its input and output ports
				/// are connected per view pair and cleared on completion or stop.
				/// </summary>
				private RegistrationImageGenerator imageGenerator;
				private InteractionScheme interactionScheme;
				/// <summary>
				/// Per-image up and normal vectors indexed like the reference display view;
				/// restoreInitialSettings reads entries 0 to 2.
				/// </summary>
				private double[][] initialRefUpVect;
				private double[][] initialRefNormal;
				/// <summary>
				/// Text entered in the save dialog; prepended to the compared series description to
				/// name the registered series.
				/// </summary>
				private string registeredSeriesPrefix;
				/// <summary>
				/// Consulted by isRegistrationSaved only for series that have no entry in
				/// registeredSeriesMap; cleared together with that map.
				/// </summary>
				private ArrayList savedSeries;
				/// <summary>
				/// Fourteen singular port definitions; the model port takes a DataSet, the two
				/// input views and two display views take DataViews, and the remaining ports take
				/// the viewers, source, manager, data registration, interactor and interaction
				/// scheme.
				/// </summary>
				private static readonly lornevia.core.Port.Definition[] PORT_DEFINITIONS = new lornevia.core.Port.Definition[] {
					new lornevia.core.Port.Definition(RegistrationControls.MODEL, typeof(DataSet), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition("#ProductPort", typeof(IResponseProduct), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition(RegistrationControls.DATAVIEW1, typeof(DataView), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition(RegistrationControls.DATAVIEW2, typeof(DataView), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition(RegistrationControls.VIEWER1, typeof(Viewer), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition(RegistrationControls.VIEWER2, typeof(Viewer), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition(RegistrationControls.VIEWER3, typeof(Viewer), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition(RegistrationControls.INPUT1, typeof(DataView), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition(RegistrationControls.INPUT2, typeof(DataView), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition(RegistrationControls.INPUT, typeof(DataSource), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition(RegistrationControls.REGISTRATIONMANAGER, typeof(RegistrationManager), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition(RegistrationControls.DATAREGISTRATION, typeof(DataRegistration), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition(RegistrationControls.INTERACTOR, typeof(KernelInteractor), lornevia.core.Port.SINGULAR, 0),
					new lornevia.core.Port.Definition(RegistrationControls.INTERACTIONSCHEME, typeof(InteractionScheme), lornevia.core.Port.SINGULAR, 0) };
				/// <summary>
				/// Connected to the registration manager's PERSISTENCE port under the name
				/// "RegistrationControls" each time the manager is wired.
				/// </summary>
				private lornevia.application.core.interfaces.Persistence pointPersistor;
				/// <summary>
				/// Receives the model data set from ModelPortSink and null when it disconnects.
				/// </summary>
				private readonly DataSentry model;
				private lornevia.core.Portal.Listener modelPortSink;
				private lornevia.core.Portal.Listener productPortSink;
				private lornevia.core.Portal.Listener dataview1PortSink;
				private lornevia.core.Portal.Listener dataview2PortSink;
				private lornevia.core.Portal.Listener input1PortSink;
				private lornevia.core.Portal.Listener inputPortSink;
				private lornevia.core.Portal.Listener input2PortSink;
				private lornevia.core.Portal.Listener interactionSchemePortSink;
				/// <summary>
				/// Public so the port sinks can add and remove the same instance; removal only
				/// works with the instance that was added.
				/// </summary>
				public DataSource.ChangeListener referenceInputDataViewChanged;
				public DataSource.ChangeListener homologousInputDataViewChanged;
				public DataSource.ChangeListener inputDataSourceChanged;
				private lornevia.core.Portal.Listener viewer1PortSink;
				private lornevia.core.Portal.Listener viewer2PortSink;
				private lornevia.core.Portal.Listener viewer3PortSink;
				private lornevia.core.Portal.Listener registrationManagerPortSink;
				private lornevia.core.Portal.Listener dataRegistrationPortSink;
				private lornevia.core.Portal.Listener interactorPortSink;
				/// <summary>
				/// Listens for attribute changes carrying REGISTRATION_MODE and either unlinks the
				/// viewers or accepts a manual registration.
				/// </summary>
				private readonly StateChangeListener manualRegistrationSink;
				/// <summary>
				/// Added to the registration manager right before each start and removed on finish
				/// or reset, so only one run reports at a time.
				/// </summary>
				private RegistrationManager.Listener registrationListener;
				private RegistrationManager.RegisteredSeriesListener registeredSeriesCreated;

				/// <summary>Gets the collection of ports supported by this component.</summary>
				/// <value>An iterator, iterating over the port collection.</value>
				public virtual Iterator ports()
				{
					// The port methods in this group forward to portal unchanged; behaviour on
					// connection lives in the sink classes below.
					return portal.ports();
				}
				
				/// <summary>Finds a specific port by its name.</summary>
				/// <param name="name">The port name.</param>
				/// <returns>The port with the specified name, <em>null</em> if there is no such port.</returns>
				public virtual lornevia.core.Port port(string name)
				{
					return portal.port(name);
				}
				
				/// <summary>Adds a port to this component.</summary>
				/// <param name="defn">The port definition.</param>
				public virtual void addPort(lornevia.core.Port.Definition defn)
				{
					portal.addPort(defn);
				}
				
				/// <summary>Checks if this component contains a port with the specified role.</summary>
				/// <param name="role">The port role.</param>
				/// <returns><em>True</em> if this component contains a port with the specified role,
				/// <em>false</em> otherwise.</returns>
				public virtual bool containsPort(string role)
				{
					return portal.containsPort(role);
				}
				
				/// <summary>Clears the port collection of this component.</summary>
				public virtual void clear()
				{
					portal.clear();
				}
				
				/// <summary>Add a portal listener to this component. The listener is not bound
				/// to a specific port and receives all kinds of notifications on ports owned by
				/// this component.</summary>
				/// <param name="listener">The portal listener to be added.</param>
				public virtual void addListener(lornevia.core.Portal.Listener listener)
				{
					portal.addListener(listener);
				}
				
				/// <summary>Removes a portal listener that is not bound to a particular port
				/// from this component.</summary>
				/// <param name="listener">The portal listener to be removed.</param>
				public virtual void removeListener(lornevia.core.Portal.Listener listener)
				{
					portal.removeListener(listener);
				}

				/// <summary>Gets the model data set which was wired to the model port.</summary>
				/// <returns>The requested data set.</returns>
				
				public virtual lornevia.data.model.DataSet getModel()
				{
					// Reads the first pin of the model port and returns null when nothing is
					// connected; callers such as resetCenter call getIntAt on the result directly.
					lornevia.core.Port p = port("#ModelPort");
					return p.count() <= 0 ? null : (lornevia.data.model.DataSet)p.pin(0).wire();
				}
				
				/// <summary>Sets the model data set by connecting it to the model port.</summary>
				/// <param name="model">The new value to be set.</param>
				
				public virtual void setModel(lornevia.data.model.DataSet model)
				{
					// The same instance returns early, so no disconnect or connect happens; a null
					// model only disconnects the current one, and the old model is always removed
					// before the new one is connected.
					lornevia.data.model.DataSet current = getModel();
					
					if (current == model)
						return;
					if (current != null)
						port("#ModelPort").disconnect(current);
					if (model != null)
						port("#ModelPort").connect(model);
				}

				public virtual bool resetSize( DataView dv, Point pt )
				{
					bool retval;
					// Returns true without consulting dataRegistration unless a series change set
					// reset, or when no data registration is wired.
					if ( !reset || dataRegistration == null )
						retval = true;
					else if ( viewersLinked() )
						retval = dataRegistration.resetSize( dv, pt );
					else
					{
						// This sequence ensures that the initial transformations are
						//  applied to all viewers.

						linkViewers( true );
						// The viewers are linked only for this call and then unlinked again, so
						// the caller's unlinked state is kept afterwards.
						retval = dataRegistration.resetSize( dv, pt );
						linkViewers( false );
					}

					return ( retval );
				}

				public virtual bool resetCenter( DataView dv, Point pt )
				{
					// An imageReset value of 1 in the model refuses the reset with false before
					// the reset flag is even checked; any other value, including the default 0,
					// continues.
					int modelResetValue = getModel().getIntAt( RegistrationControls.Model.imageReset, 0, 0 );

					if ( modelResetValue == 1 )
						return false;

					bool retval;
					// Same three-way choice as resetSize; the extra true argument is passed to
					// dataRegistration.resetCenter in both branches.
					if ( !reset || dataRegistration == null )
						retval = true;
					else if ( viewersLinked() )
						retval = dataRegistration.resetCenter( dv, pt, true );
					else
					{
						// This sequence ensures that the initial transformations are
						//  applied to all viewers.

						linkViewers( true );
						bool another_result = dataRegistration.resetCenter( dv, pt, true );
						linkViewers( false );
						retval = another_result;
					}

					return ( retval );
				}

				public virtual bool resetDisplayedArea( DataView dv, Point pt )
				{
					// Refused with false when the model's imageReset is 1, before any presentation
					// state is touched.
					int modelResetValue = getModel().getIntAt( RegistrationControls.Model.imageReset, 0, 0 );

					if ( modelResetValue == 1 )
						return false;

					bool retval;
					if ( !reset || dataRegistration == null )
						retval = true;
					else
					{
						// The source data view is recovered from the displayed image, so the pixel
						// spacing comes from the first input image rather than from the displayed
						// one.
						DataNode image = dv.image( pt );
						DataView sourceDataView = DataModelUtil.getSourceDataViewFromImage( image );
						DataNode presentation = dv.presentation( pt );
						DataSet displayedArea = presentation.getDataSetAt( DISPLAYED_AREA_SELECTION_SEQUENCE, 0, null );

						// Only done when the source view has images and the presentation holds a
						// displayed area selection; otherwise the spacing is left as it is.
						if ( sourceDataView.length(0) > 0 && displayedArea != null )
						{
							DataNode inputImage = sourceDataView.image( new Point( 0 ) );
							double[] imagePixelSize = ImagingUtility.getPixelSpacing( inputImage, null );
							// Both presentation values take element 0 of the pixel spacing, so a
							// spacing of 0.5 by 0.7 is written as 0.5 by 0.5; without a spacing
							// any old entry is removed.
							if ( imagePixelSize != null )
								displayedArea.set( PRESENTATION_PIXEL_SPACING,
											   new double[] { imagePixelSize[0], imagePixelSize[0] } );
							else if ( displayedArea.contains( PRESENTATION_PIXEL_SPACING ) )
								displayedArea.remove( PRESENTATION_PIXEL_SPACING );
						}

						// After the spacing update, the reset itself is delegated exactly as in
						// the other hooks.
						if ( viewersLinked() )
							retval = dataRegistration.resetDisplayedArea( dv, pt );
						else
						{
							// This sequence ensures that the initial transformations are
							//  applied to all viewers.

							linkViewers( true );
							bool another_result = dataRegistration.resetDisplayedArea( dv, pt );
							linkViewers( false );
							retval = another_result;
						}
					}

					return ( retval );
				}

				/// <summary>
				/// Same pattern as resetSize: delegates orientation resets to dataRegistration,
				/// linking unlinked viewers around the call.
				/// </summary>
				public virtual bool resetOrientation( DataView dv, Point pt )
				{
					bool retval;
					if ( !reset || dataRegistration == null )
						retval = true;
					else if ( viewersLinked() )
						retval = dataRegistration.resetOrientation( dv, pt );
					else
					{
						// This sequence ensures that the initial transformations are
						//  applied to all viewers.

						linkViewers( true );
						retval = dataRegistration.resetOrientation( dv, pt );
						linkViewers( false );
					}

					return ( retval );
				}

				/// <summary>
				/// Thickness reset follows the same pattern and is not gated by the model's
				/// imageReset value.
				/// </summary>
				public virtual bool resetThickness( DataView dv, Point pt )
				{
					bool retval;
					if ( !reset || dataRegistration == null )
						retval = true;
					else if ( viewersLinked() )
						retval = dataRegistration.resetThickness( dv, pt );
					else
					{
						// This sequence ensures that the initial transformations are
						//  applied to all viewers.

						linkViewers( true );
						retval = dataRegistration.resetThickness( dv, pt );
						linkViewers( false );
					}

					return ( retval );
				}

				/// <summary>
				/// Pixel range reset follows the same pattern and is not gated by the model's
				/// imageReset value.
				/// </summary>
				public virtual bool resetPixelRange( DataView dv, Point pt )
				{
					bool retval;
					if ( !reset || dataRegistration == null )
						retval = true;
					else if ( viewersLinked() )
						retval = dataRegistration.resetPixelRange( dv, pt );
					else
					{
						// This sequence ensures that the initial transformations are
						//  applied to all viewers.

						linkViewers( true );
						retval = dataRegistration.resetPixelRange( dv, pt );
						linkViewers( false );
					}

					return ( retval );
				}

				/// <summary>
				/// Gated by the model's imageReset value like resetCenter and resetDisplayedArea,
				/// then delegated with the same linking sequence.
				/// </summary>
				public virtual bool resetGLTrafos( DataView dv, Point pt )
				{
					int modelResetValue = getModel().getIntAt( RegistrationControls.Model.imageReset, 0, 0 );

					if ( modelResetValue == 1 )
						return false;

					bool retval;
					if ( !reset || dataRegistration == null )
						retval = true;
					else if ( viewersLinked() )
						retval = dataRegistration.resetGLTrafos( dv, pt );
					else
					{
						// This sequence ensures that the initial transformations are
						//  applied to all viewers.

						linkViewers( true );
						bool another_result = dataRegistration.resetGLTrafos( dv, pt );
						linkViewers( false );
						retval = another_result;
					}

					return ( retval );
				}

				public virtual bool resetBackground( DataView dv, Point pt )
				{
					if ( !reset || dataRegistration == null )
						return ( true );

					DataNode image = dv.image( pt );
					// A missing SOP class UID yields "", which never matches the compared UID, so
					// such images take the delegating branch.
					string sopclassuid = image.getStringAt( SOP_CLASS_UID, 0, "" );

					// The comparison ignores case; only images of this one SOP class take the
					// second branch, which resets a window level instead of delegating.
					if ( !StringImpl.equalsIgnoreCase( sopclassuid, "1.2.840.10008.5.1.4.1.1.2" ) )
					{
						// reset drr window if not registering to the drr image

						if ( viewersLinked() )
							return dataRegistration.resetBackground( dv, pt );
						else
						{
							// This sequence ensures that the initial transformations are
							//  applied to all viewers.

							linkViewers( true );
							bool result = dataRegistration.resetBackground( dv, pt );
							linkViewers( false );
							return ( result );
						}
					}
					else
					{
						// reset the level setting of DRR registered window

						DataSet visualization = image.getDataSetAt( VISUALIZATION, 0 );
						// Visualization and its plot are read at index 0 of the image without null
						// checks.
						DataSet visualizationPlot = visualization.getDataSetAt( VISUALIZATION_PLOT, 0 );
						ContextAspectFactory volumeContext = (ContextAspectFactory) ContextBroker.bindToObject( "#VolumeContext" );
						// The default LEVEL is asked from Renderer3D for this plot; only its first
						// element is written back, and a null or empty result leaves the level
						// unchanged while still returning true.
						int[] value = (int[]) Renderer3D.defaultValue( visualizationPlot, LEVEL, volumeContext );
						if ( value != null && value.Length > 0 )
							visualizationPlot.setAt( LEVEL, 0, value[0] );

						return ( true );
					}
				}

				/// <summary>Stores the points for the currently saved proportions.</summary>
				public virtual void savePoints()
				{
					// Does nothing without a registration manager; the manager saves first, then
					// storePointsToHost runs.
					if ( registrationManager == null )
						return;
					registrationManager.savePoints();
					storePointsToHost();
				}

				private void storePointsToHost()
				{
				}

                private void retrievePointsFromHost()
                {
                }
				
				/// <summary>Reads points for the currently chosen image proportions.</summary>
				public virtual void loadPoints()
				{
					// Does nothing without a registration manager.
					if ( registrationManager == null )
						return;
                    retrievePointsFromHost();
                    // A confirmation is asked only when either viewer already holds points, since
                    // loading replaces them; with no points, loading starts directly.
                    if ( registrationManager.hasPoints( referenceViewer ) || registrationManager.hasPoints( homologousViewer ) )
                    {
                        LocaleResourceManager localeResourceManager = (LocaleResourceManager) ContextBroker.bindToObject( "#LocaleResourceManager" );

                        string msg = localeResourceManager.getStringResource( Assembly.GetExecutingAssembly(),
                                    "lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes", "LoadPointMsg" );
                        string title = localeResourceManager.getStringResource( Assembly.GetExecutingAssembly(),
                                    "lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes", "LoadPointitleMsg" );

                        // Cancel returns before loadPoints, leaving the current points untouched;
                        // OK falls through to the load.
                        if ( MessageBox.Show( msg, title,
                             MessageBoxButtons.OKCancel, MessageBoxIcon.Warning ).Equals( DialogResult.Cancel ) )
                            return;
                    }
                    registrationManager.loadPoints();
				}

				/// <summary>Clears the points for the currently chosen image proportions.</summary>
				public virtual void clearPoints()
				{
					// Without a manager the call is ignored; otherwise the manager clears its
					// points.
					if ( registrationManager == null )
						return;
					registrationManager.clearPoints();
				}

				public virtual void startRegistration()
				{
					// Without a manager nothing happens, not even the series cleanup.
					if ( registrationManager != null )
					{
						// The progress data set must exist before the run starts, because
						// RegistrationProgressListener reports through updateProgress, which
						// ignores calls while it is null.
						if ( progressDataSet == null )
							createProgressDataSet();

						// The listener is attached before startRegistration, so events raised
						// during the start call already reach it; registrationFinished removes it
						// again.
						registrationManager.addListener( registrationListener );
						// Registered copies built from the previous transformation are stopped and
						// forgotten after the start, since they no longer match.
						registrationManager.startRegistration();

						// Clear the invalid registered series

						clearRegisteredSeries();
					}
				}

				public virtual void restoreInitialSettings()
				{
					// Walks the reference display images but stops after three, because only three
					// initial vectors are restored.
					for (int i = 0; i < referenceDataView.length(0); i++)
					{
						if ( i == 3 )
							break;

						DataNode image = referenceDataView.image( new Point( i ) );
						// The first base plane found below the image is edited; beginUpdate and
						// endUpdate group the three writes into one change.
						DataSet basePlane = (DataSet) image.select( ".//volume:BasePlane" )[ 0 ];
						basePlane.beginUpdate();
						basePlane.set( NORMAL_VECTOR, initialRefNormal[ i ] );
						basePlane.set( UP_VECTOR, initialRefUpVect[ i ] );
						// The base point falls back to computeStackCentre of the reference input
						// when the series has no usable bounding box.
						Vector stackCenter = getStackCentre( image );
						if ( stackCenter == null )
							stackCenter = computeStackCentre( referenceInputDataView );

						basePlane.set( BASE_POINT, stackCenter.toArray() );
						basePlane.endUpdate();
					}

					// After the planes are restored, the transformation, manager state and dialog
					// are reset as well.
					resetRegistration();
				}

				private void  resetRegistration()
				{
					// Without a manager nothing is reset, not even the transformation.
					if ( registrationManager != null )
					{
						// Passing total and count equal clears the progress bar through
						// updateProgress's completion branch.
						updateProgress( 0, 0, "" );
						registrationManager.removeListener( registrationListener );
                        // Removing the listener first keeps a still-running registration from
                        // accepting a result; linking makes the centre-aligned transform written
                        // next apply to all viewers.
                        linkViewers( true );
						resetTransformation();
						// Order matters: the data registration transform is reset before the
						// manager, and cancelRegistration then unlinks and clears the stored
						// arrays.
						registrationManager.resetRegistration();
						cancelRegistration(); // Reset the registration dialog
					}
				}

				public virtual bool isRegistrationAvailable()
				{
					// Both arrays must be present; acceptRegistration relies on this before
					// writing the transform, and saveTransformation before persisting it.
					if ( translation == null || rotation == null )
						return ( false );
					return ( true );
				}

				public virtual bool validateInput()
				{
					// Missing or empty input views fail quietly, without a warning and without
					// changing the manager's registerable flag.
					if ( referenceInputDataView == null || referenceInputDataView.length( 0 ) == 0 || homologousInputDataView == null || homologousInputDataView.length( 0 ) == 0 )
						return false;

					// Each series is checked separately so that the warning can name which side
					// failed and why.
					SeriesInfo info1 = isSeriesRegisterable( referenceSeries );
					SeriesInfo info2 = isSeriesRegisterable( homologousSeries );

					// msg stays null when both series pass; any text in it marks the input as not
					// registerable.
					string msg = null;
					if ( info1 != null && !info1.IsValid() )
					{
						LocaleResourceManager localeResourceManager = (LocaleResourceManager) ContextBroker.bindToObject( "#LocaleResourceManager" );
						string infomgs = localeResourceManager.getStringResource( Assembly.GetExecutingAssembly(),
																				  "lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes", "RefInfoMsg" );
						msg = string.Format( infomgs, new object[] { info1.getStudyDate_SeriesDescription(), info1.getErrorMessage() } );
					}
					if ( info2 != null && !info2.IsValid() )
					{
						// When only the homologous series failed, a lead-in text is placed before
						// its message; when both failed, the reference message already leads.
						if ( msg == null )
						{
							LocaleResourceManager localeResourceManager = (LocaleResourceManager) ContextBroker.bindToObject( "#LocaleResourceManager" );
							string infomgs = localeResourceManager.getStringResource( Assembly.GetExecutingAssembly(),
																					  "lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes", "HomInfoNullMsg" );
							msg = infomgs;
						}
						LocaleResourceManager localeResourceManager2 = (LocaleResourceManager) ContextBroker.bindToObject( "#LocaleResourceManager" );
						string homMsg = localeResourceManager2.getStringResource( Assembly.GetExecutingAssembly(),
																				  "lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes", "HomInfoMsg" );
						homMsg = string.Format( homMsg, new object[] { info2.getStudyDate_SeriesDescription(), info2.getErrorMessage() } );
						// Reference and homologous messages are concatenated in that order without
						// a separator.
						msg = new java.lang.StringBuffer().append( msg ).append( homMsg ).ToString();
					}

					// Make the registration button sensitive, if the reference and
					//  the homologous series is registerable.

					if ( msg != null )
					{
						// The warning is posted to the postmaster as a RegistrationWarning, so the
						// dialog opens later while the registerable flag is already cleared.
						registrationManager.setIsRegisterable( false );
						postmaster.post( new RegistrationControlsCore.RegistrationWarning( this, msg ) );
						return false;
					}
					else
					{
						registrationManager.setIsRegisterable( true );
						return true;
					}
				}

				public virtual void saveSeries()
				{
					// Cancelling the dialog leaves the prefix, the queue and the generator
					// transform unchanged.
					RegistrationSaveDialogCLR saveDialog = new RegistrationSaveDialogCLR();

					// Input registered series name

					if ( saveDialog.ShowDialog().Equals( DialogResult.Cancel ) )
						return;

					registeredSeriesPrefix = saveDialog.getPrefix();

					if ( progressDataSet == null )
						createProgressDataSet();
					// The generator receives the current transform before anything is queued, so
					// every later generation uses it.
					setImageGeneratorTransformation();

					// The series to save is the one owning the first homologous input image.
					DataNode image = homologousInputDataView.image( new Point( 0 ) );
					DataNode series = DataModelUtil.getSeriesFromImage( image );
					// A series counts as saved when its registration reports status 1 or it is a
					// preloaded saved series; then only an info message is shown.
					if ( isRegistrationSaved( series ) )
					{
						LocaleResourceManager localeResourceManager = (LocaleResourceManager) ContextBroker.bindToObject( "#LocaleResourceManager" );
						string UImsg_Res = localeResourceManager.getStringResource( Assembly.GetExecutingAssembly(),
																					"lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes", "AlreadySavedCurrentSeriesMsg" );
						UiUtils.displayInfo( UImsg_Res );
						return;
					}

					// A null value marks the series as queued without a Registration yet; an
					// existing entry is left as it is.
					if ( !registeredSeriesMap.containsKey( series ) )
						registeredSeriesMap.put( series, null );

					// Only register the next one when no other series is being
					//  generated.

					if ( !generationInProgress() )
						registerNextSeries();
				}

				public virtual void saveAllSeries()
				{
					// Same dialog and setup as saveSeries, but every registerable series except
					// the reference one is considered.
					RegistrationSaveDialogCLR saveDialog = new RegistrationSaveDialogCLR();

					// Input registered series name prefix

					if ( saveDialog.ShowDialog().Equals( DialogResult.Cancel ) )
						return;

					registeredSeriesPrefix = saveDialog.getPrefix();

					// Stays true only if each listed series is either the reference series or
					// already saved.
					bool allSeriesAreSaved = true;

					if ( progressDataSet == null )
						createProgressDataSet();
					setImageGeneratorTransformation();

					// Save series that are not saved and is not selected by user;

					ArrayList list = getSeriesList();
					// Compared by reference against each candidate, so the reference series itself
					// is never registered onto itself.
					DataNode alignedSeries = ImageUtils.getSeries( referenceInputDataView );
					for ( int i = 0; i < list.size(); i++ )
					{
						DataNode series = (DataNode) list.@get( i );
						// getSeriesList has already dropped unregisterable series and shown a
						// warning listing them.
						if ( series == alignedSeries || isRegistrationSaved( series ) )
							continue;

						allSeriesAreSaved = false;
						if ( !registeredSeriesMap.containsKey( series ) )
							registeredSeriesMap.put( series, null );
					}

					// When nothing needed saving, an info message is shown and no generation is
					// started.
					if ( allSeriesAreSaved )
					{
						LocaleResourceManager localeResourceManager = (LocaleResourceManager) ContextBroker.bindToObject( "#LocaleResourceManager" );
						string UImsg_Res = localeResourceManager.getStringResource( Assembly.GetExecutingAssembly(),
																					"lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes", "AlreadySavedSeriesMsg" );
						UiUtils.displayInfo( UImsg_Res );
						return;
					}

					// Only register the next one when no other series is being
					//  generated.

					if ( !generationInProgress() )
						registerNextSeries();
				}

				public virtual void setFullyAutomatedMode( bool fullyAutomated )
				{
					// Stored as the string "true" or "false" in the manager model; without a
					// manager the setting is dropped.
					if ( registrationManager != null )
						registrationManager.getModel().setAt( RegistrationManager.Model.fullyAutomated, 0, !fullyAutomated ? "false" : "true" );
				}

				public virtual bool getFullyAutomatedMode()
				{
					// Missing values default to "false" and the comparison ignores case, so "TRUE"
					// also counts; without a manager the answer is false.
					if ( registrationManager != null )
						return StringImpl.equalsIgnoreCase( registrationManager.getModel().getStringAt( RegistrationManager.Model.fullyAutomated, 0, "false" ), "true" );

					return ( false );
				}

				public virtual string[] getSchedules()
				{
					return schedules;
				}

				public virtual void setCurrentScheduleIndex( int index )
				{
					// Out-of-range indexes such as -1 or schedules.Length are ignored, leaving the
					// current index and the manager schedule unchanged.
					if (index >= 0 && index < schedules.Length)
					{
						currentScheduleIndex = index;
						if ( registrationManager != null )
							registrationManager.setSchedule( schedules[ index ] );
					}
				}

				public virtual int getCurrentScheduleIndex()
				{
					return currentScheduleIndex;
				}

				public virtual void showRegistrationPoints( Integer id )
				{
					// The homologous viewer's currency decides which side is focused; a
					// CURRENT_ROW of -1 (also the default) means the reference side.
					DataSet currency = (DataSet)homologousViewer.getModel().select( "./viewer:currency/viewer:Currency" )[ 0 ];
					// Point ids unknown to the manager give a null point, and then no plane is
					// moved.
					int row = currency.getIntAt( CURRENT_ROW, 0, -1 );
					if ( row >= 0 )
					{
						// Homologous image is focused

						RegistrationPoint rp = registrationManager.getHomologousPoint( id.intValue() );
						if ( rp != null )
						{
							updateCentre( homologousDataView, rp.getPoint() );
						}

					}
					else
					{
						// Reference image is focused

						RegistrationPoint rp = registrationManager.getReferencePoint( id.intValue() );
						if ( rp != null )
						{
							updateCentre( referenceDataView, rp.getPoint() );
						}
					}
				}

				public virtual void linkViewers( bool link )
				{
					if ( dataRegistration != null )
					{
						// The link state lives in the LINK_SWITCH_ON string of the registration
						// group; nothing happens while no data registration is wired.
						DataSet model = dataRegistration.getModel()
								.getDataSetAt( REGISTRATION_GROUP, 0, null );
						string linkString = model.getStringAt( LINK_SWITCH_ON, 0, "false" );
						bool wasLinked = StringImpl.equalsIgnoreCase( linkString, "true" );

						// The attribute is written only when the requested state differs from the
						// stored one, so repeated calls make no change.
						if ( link != wasLinked )
							model.setAt( LINK_SWITCH_ON,
										 0, !link ? "false" : "true" );
					}
				}

				public virtual bool viewersLinked()
				{
					if ( dataRegistration != null )
					{
						DataSet model = dataRegistration.getModel()
								.getDataSetAt( REGISTRATION_GROUP, 0, null );
						string linkString = model.getStringAt( LINK_SWITCH_ON, 0, "false" );
						return StringImpl.equalsIgnoreCase( linkString, "true" );
					}
					return false;
				}

				public virtual void saveTransformation()
				{
					if (isRegistrationAvailable())
					{
						// Missing series UIDs are passed as empty strings; nothing is saved until
						// translation and rotation exist.
						string refSeriesUID = referenceSeries.getStringAt(SERIES_INSTANCE_UID, 0, "");
						string homSeriesUID = homologousSeries.getStringAt(SERIES_INSTANCE_UID, 0, "");						
						dataRegistration.saveCurrentXform(refSeriesUID, homSeriesUID);
					}
				}
				
				private void Reconfigure()
				{
					if (this.ui != null)
						this.ui.Reconfigure();
				}

				private void Reset()
				{
					if (this.ui != null)
						this.ui.Reset();
				}

				private void ResetAll()
				{
					// Points are cleared before the registration is reset, and the UI is reset
					// last.
					clearPoints();
					resetRegistration();
					if (this.ui != null)
						this.ui.ResetAll();
				}

				private Vector getStackCentre( DataSet image )
				{
					// The series is found from the image through Render3dModel, and its volume
					// aspect at index 5 is read as six numbers.
					DataSet series = Render3dModel.getSeries( image );
					double[] stackBB = (double[]) series.aspects( volumeContext ).get( 5 );

					if ( stackBB == null )
						return ( null );
					// Six zeros are treated like a missing box, and the caller then falls back to
					// computeStackCentre.
					if ( stackBB[ 0 ] == 0d && stackBB[ 1 ] == 0d && stackBB[ 2 ] == 0d && stackBB[ 3 ] == 0d && stackBB[ 4 ] == 0d && stackBB[ 5 ] == 0d )
						return ( null );

					// The centre is the midpoint of values 0..2 and 3..5; for example
					// [0,0,0,10,20,30] gives (5,10,15).
					return new Vector( 0.5 * ( stackBB[ 0 ] + stackBB[ 3 ] ), 0.5 * ( stackBB[ 1 ] + stackBB[ 4 ] ), 0.5 * ( stackBB[ 2 ] + stackBB[ 5 ] ) );
				}
				
				private void updateCentre( DataView dataView, Vector p )
				{
					// Moves every image's base plane along its own normal until it passes through
					// p, keeping the in-plane position.
					for ( int i = 0; i < dataView.length( 0 ); i++ )
					{
						DataNode image = dataView.image( new Point( i ) );
						DataSet basePlane = (DataSet)image.select( ".//volume:BasePlane" )[ 0 ];
						double[] x = (double[])basePlane.get( BASE_POINT ).toArray();
						double[] n = (double[])basePlane.get( NORMAL_VECTOR ).toArray();
						Vector cd1 = new Vector( x[ 0 ], x[ 1 ], x[ 2 ] );
						Vector cd2 = new Vector( n[ 0 ], n[ 1 ], n[ 2 ] );
						Vector pPlane = p.subtract( cd1 );
						// s = x + n((p−x)·n); with x=(0,0,0), n=(0,0,1) and p=(3,4,5) this gives
						// s=(0,0,5); the step equals the distance only when n has unit length.
						Vector s = cd1.add( cd2.scale( pPlane.scalarproduct( cd2 ) ) );
						basePlane.set( BASE_POINT, Vector.toArray( s ) );
					}
				}

				/// <summary>
				/// Takes this panel's progress data set from the progress hub (see ProgressHub).
				/// </summary>
				private void createProgressDataSet()
				{
					// Each call replaces the field with a new data set from the progress hub under
					// the name "RegistrationControls".
					progressDataSet = lornevia.application.mirror.ui.progress.ProgressHub.createProgressDataSet("RegistrationControls");
				}

				private void updateProgress( int total, int count, string message )
				{
					if ( progressDataSet != null )
					{
						// Equal total and count mean finished, so both are written as 0 while the
						// message is kept; for example (100,100,"msg") stores 0, 0 and "msg".
						if ( count == total )
						{
							// The finally block closes the update even if a setAt throws, so the
							// data set is not left inside an open update.
							progressDataSet.beginUpdate();
							try
							{
								progressDataSet.setAt( lornevia.application.ui.progressbar.ProgressBar.Model.Progress.total, 0, 0 );
								progressDataSet.setAt( lornevia.application.ui.progressbar.ProgressBar.Model.Progress.count, 0, 0 );
								progressDataSet.setAt( lornevia.application.ui.progressbar.ProgressBar.Model.Progress.message, 0, message );
							}
							finally
							{
								progressDataSet.endUpdate();
							}
						}
						else
						{
							progressDataSet.beginUpdate();
							try
							{
								progressDataSet.setAt( lornevia.application.ui.progressbar.ProgressBar.Model.Progress.total, 0, total );
								progressDataSet.setAt( lornevia.application.ui.progressbar.ProgressBar.Model.Progress.count, 0, count );
								progressDataSet.setAt( lornevia.application.ui.progressbar.ProgressBar.Model.Progress.message, 0, message );
							}
							finally
							{
								progressDataSet.endUpdate();
							}
						}
					}
				}

				private ArrayList getSeriesList()
				{
					// Let list contains all the series that can be registered

					ArrayList list = new ArrayList();

					string excludeSeries = null;
					// Every series of every study in the mirror context is checked, including the
					// reference series, which saveAllSeries skips afterwards.
					Iterator iterStudy = mirrorContext.studies().iterator();
					while ( iterStudy.hasNext() )
					{
						Study study = (Study) iterStudy.next();
						Iterator iterSeries = study.series().iterator();
						while ( iterSeries.hasNext() )
						{
							Series series = (Series) iterSeries.next();
							SeriesInfo info = isSeriesRegisterable( series.node() );
							// Valid series are kept; invalid ones are only appended to a single
							// warning that is built lazily with its header text.
							if ( info.IsValid() )
								list.add( series.node() );
							else
							{
								// Collect the excluded series for the warning

								if ( excludeSeries == null )
								{
									LocaleResourceManager localeResourceManager = (LocaleResourceManager) ContextBroker.bindToObject( "#LocaleResourceManager" );
									string excludemsg = localeResourceManager.getStringResource( Assembly.GetExecutingAssembly(),
																								 "lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes", "SeriesExcluMsg" );
									excludeSeries = new java.lang.StringBuffer().append( excludemsg ).append( "\n" ).ToString();
								}
								excludeSeries = new java.lang.StringBuffer().append( excludeSeries ).append( info.getStudyDate_SeriesDescription() ).append( " : " ).append( info.getErrorMessage() ).append( "\n" ).ToString();
							}
						}
					}

					// The warning is shown once, after the scan, and only when at least one series
					// was excluded.
					if ( excludeSeries != null )
						UiUtils.displayWarning( excludeSeries );

					return list;
				}

				private bool isRegistrationSaved( DataNode series )
				{
					// For a mapped series the result is true only when a Registration exists, its
					// registered series exists and its status aspect 4 equals 1; a queued null
					// entry counts as not saved.
					if ( registeredSeriesMap.containsKey( series ) )
					{
						Registration registration = (Registration) registeredSeriesMap.@get( series );
						if ( registration != null )
						{
							DataNode registeredSeries = registration.getRegisteredSeries();
							if ( registeredSeries != null )
							{
								// A missing status aspect also yields false.
								Integer status = (Integer) registeredSeries.getAspect( mirrorContext, 4 );
								if ( status != null )
									return ( status.intValue() == 1 );
							}
						}
					}

					// The following is to allow user to save preloaded series.

					else if ( savedSeries.contains( series ) )
						return true;

					return false;
				}

				/// <summary>Clear all the registered series.</summary>
				private void clearRegisteredSeries()
				{
					// Clear previously register series

					Iterator iter = registeredSeriesMap.values().iterator();
					// Each running Registration is stopped, which drops its listener and clears
					// the generator ports; null queue entries are skipped.
					while ( iter.hasNext() )
					{
						Registration registration = (Registration) iter.next();
						if ( registration != null )
							registration.stopRegistration();
					}
					// Both the queue and the preloaded saved series are emptied, so every series
					// counts as unsaved afterwards.
					registeredSeriesMap.clear();

					// Clear the preloaded series

					savedSeries.clear();
				}

				private void referenceDataViewChanged()
				{
					// The series is found through the view's wired data source when present; the
					// reference test below compares object identity.
					DataNode series = getSeries( referenceInputDataView );
					// A null series, which getSeries returns for an empty view, is treated as no
					// change.
					if ( series != null && series != referenceSeries )
					{
						// Reference series is selected to be changed

						referenceSeries = series;
						reset = true;
						ResetAll();
					}
					else
					{
						// Reset the graphics

						reset = false;
						// For the same series only the point graphics are refreshed, and reset is
						// cleared so later reset hooks skip dataRegistration.
						if ( registrationManager != null )
							registrationManager.updatePointGraphics();
					}
				}

				private void homologousDataViewChanged()
				{
					// Mirrors referenceDataViewChanged for the homologous side; either side
					// changing triggers the full ResetAll.
					DataNode series = getSeries( homologousInputDataView );
					if ( series != null && series != homologousSeries )
					{
						// Homologous series is selected to be changed

						homologousSeries = series;
						reset = true;
						ResetAll();
					}
					else
					{
						// Reset the graphics

						reset = false;
						if ( registrationManager != null )
							registrationManager.updatePointGraphics();
					}
				}

				private void inputChanged()
				{
					// Forgetting both series makes the next non-empty selection count as a change
					// and trigger a reset.
					if (inputDataSource == null || inputDataSource.content().size() == 0)
					{
						referenceSeries = null;
						homologousSeries = null;
					}
				}

				private void resetTransformation()
				{
					// Each centre falls back to computeStackCentre on its input view when the
					// series has no usable bounding box.
					Vector referenceCenter = getStackCentre( referenceImage );
					if ( referenceCenter == null )
						referenceCenter = computeStackCentre( referenceInputDataView );

					Vector compareCenter = getStackCentre( homologousImage );
					if ( compareCenter == null )
						compareCenter = computeStackCentre( homologousInputDataView );

					// When either centre is missing, the data registration transform is left
					// untouched.
					if ( referenceCenter != null && compareCenter != null )
					{
						// Translation moves the homologous centre onto the reference centre:
						// reference (10,0,0) and homologous (4,2,0) give (6,−2,0).
						Vector translateVector = referenceCenter.subtract( compareCenter );
						double[] translate = translateVector.toArray();

						// Identity rotation in row-major order, so only the centres are aligned.
						double[] rotate = new double[] {1, 0, 0,
													  0, 1, 0,
													  0, 0, 1};

						setDataRegistrationTransformation( translate, rotate );
					}
				}

				private void calculateAutomaticModeTransformation()
				{
					// Calculate the transformation

					double[] trans = registrationManager.getTranslation();
					// The manager's rotation is read row-major: rotate[3*i+j] fills element (i,j).
					double[] rotate = registrationManager.getRotation();
					Vector p = new Vector( trans[ 0 ], trans[ 1 ], trans[ 2 ] );
					Matrix m = new Matrix( );
					for ( int i = 0; i < 3; i++ )
					{
						for ( int j = 0; j < 3; j++ )
						{
							m.set(i,j,rotate[3 * i + j] );
						}
					}

					// Combine the boundingbox and display transformation

					Matrix w2sH = getPatientToStackMatrix( homologousInputDataView );
					// The manager result is converted by the patient-to-stack matrices of both
					// input views.
					Matrix w2sR = getPatientToStackMatrix( referenceInputDataView );
					// m becomes transpose(w2sR)·m·w2sH; the new m is the one used for the
					// translation on the next line.
					m = Matrix.multiply(w2sR.transpose(), Matrix.multiply(m, w2sH));
					// Translation is (m·inverse(w2sH)) applied to the negated manager translation,
					// using the already combined m.
					p = Vector.multiply(Matrix.multiply(m, w2sH.invert()), p.scale(-1));
					// Assign transformations

					translation = Vector.toArray( p );

					// The initial rotation matrix

					rotation = new double[ 9 ];

					// The combined matrix is stored back row-major, the same layout
					// setDataRegistrationTransformation writes into the model.
					for ( int i = 0; i < 3; i++ )
					{
						for ( int j = 0; j < 3; j++ )
						{
							rotation[ 3 * i + j ] = m.get( i, j );
						}
					}
				}

				private void calculateManualModeTransformation()
				{
					// Calculate the transformation

					Point currentPoint;

					// prefer reference image

					Viewer.Cell cell = getCurrentCell( referenceViewer );
					// Fallback order: reference viewer, then homologous viewer, then fused viewer;
					// with no current cell anywhere, point 0 is used.
					if ( cell == null )
						cell = getCurrentCell( homologousViewer );
					if ( cell == null )
						cell = getCurrentCell( fusedViewer );

					if ( cell != null )
						currentPoint = cell.getDataPoint();
					else
						currentPoint = new Point( 0 );

					DataNode refImage = referenceDataView.image( currentPoint );
					DataSet refBasePlane = (DataSet) refImage.select( ".//volume:BasePlane" )[ 0 ];
					double[] xr = (double[]) refBasePlane.get( BASE_POINT ).toArray();
					double[] nr = (double[]) refBasePlane.get( NORMAL_VECTOR ).toArray();
					double[] ur = (double[]) refBasePlane.get( UP_VECTOR ).toArray();
					Vector r1 = new Vector( xr );
					Vector r2 = new Vector( nr );
					Vector r3 = new Vector( ur );
					// The third axis is up × normal; r3 and r4 then serve as two basis vectors of
					// the plane's frame.
					Vector r4 = r3.vectorproduct( r2 );

					DataNode compareImage = homologousDataView.image( currentPoint );
					DataSet compareBasePlane = (DataSet) compareImage.select( ".//volume:BasePlane" )[ 0 ];
					double[] xc = (double[]) compareBasePlane.get( BASE_POINT ).toArray();
					double[] nc = (double[]) compareBasePlane.get( NORMAL_VECTOR ).toArray();
					double[] uc = (double[]) compareBasePlane.get( UP_VECTOR ).toArray();
					Vector c1 = new Vector( xc );
					Vector c2 = new Vector( nc );
					Vector c3 = new Vector( uc );
					Vector c4 = c3.vectorproduct( c2 );

					// Each third axis is orthonormalized against its up vector before the bases
					// are built.
					r4.orthonormalize( r3 );
					c4.orthonormalize( c3 );

					Matrix bR = new Matrix( r4, r3 );
					Matrix bH = new Matrix( c4, c3 );
					// The rotation maps the homologous frame onto the reference frame:
					// inverse(bR)·bH.
					Matrix r = Matrix.multiply(Matrix.inverse(bR), bH);

					// With t = xr − r·xc, the homologous base point maps exactly onto the
					// reference base point: r·xc + t = xr.
					Vector t = r1.subtract( Vector.multiply(r, c1) );

					// Assign transformations

					translation = Vector.toArray( t );

					// Stored row-major, like the automatic result.
					rotation = new double[ 9 ];

					for ( int i = 0; i < 3; i++ )
					{
						for ( int j = 0; j < 3; j++ )
						{
							rotation[ 3 * i + j ] = r.get( i, j );
						}
					}
				}

				/// <summary>Sets the given transformation to the data registration
				/// component.</summary>
				/// <param name="translation">The given translation array.</param>
				/// <param name="rotation">The given rotation 3x3 matrix.</param>
				public virtual void setDataRegistrationTransformation( double[] translation, double[] rotation )
				{
					// Does nothing without a data registration or its model; the registration
					// group sequence is then read without a null check.
					if ( dataRegistration != null )
					{
						DataSet data = dataRegistration.getModel();
						if ( data != null )
						{
							SequenceAttribute transformations = (SequenceAttribute) data.get( REGISTRATION_GROUP );
							// Each group holds a reference series UID and a list of transforms;
							// groups without transforms are skipped.
							for ( int i = 0; i < transformations.size(); i++ )
							{
								DataSet registration = transformations.@get( i );
								string referenceSeriesInstanceUID = registration.getStringAt( REFERENCE_ID, 0, "" );
								SequenceAttribute transforms = (SequenceAttribute) registration.@get( TRANSFORMS );

								if (transforms != null)
								{
									for (int j = 0; j < transforms.size(); j++)
									{
										DataSet transform = transforms.@get(j);
										string homologousSeriesInstanceUID = transform.getStringAt(HOMOLOGOUS_ID, 0, "");
										// A transform whose homologous UID equals its group's
										// reference UID is the identity entry and is left alone;
										// every other entry is overwritten.
										if (!StringImpl.equals( homologousSeriesInstanceUID, referenceSeriesInstanceUID ) )
										{
											// Translation, rotation and the active flag [1] are
											// written inside one update so listeners see a single
											// change.
											transform.beginUpdate();
											transform.set(TRANSFORM_TRANSLATION, translation);
											transform.set(TRANSFORM_ROTATION, rotation);
											transform.set(TRANSFORM_ACTIVE, new double[] { 1 });
											transform.endUpdate();
										}
									}
								}
							}
						}
					}
				}

				/// <summary>Checks whether the image series is can be registered.</summary>
				/// <param name="series">The image series.</param>
				/// <returns>The matching error code for the image series.</returns>
				private SeriesInfo isSeriesRegisterable( DataNode series )
				{
					// Two validation checks (codes 4 and 7) are run; each non-null result
					// contributes its error message.
					ImageValidation validation = ImageValidation.getInstance();

					SeriesInfo info1 = validation.getSeriesInfo( series, 4 );
					SeriesInfo info2 = validation.getSeriesInfo( series, 7 );

					string sizeMsg = "";
					if ( info1 != null )
					{
						sizeMsg = new java.lang.StringBuffer().append( sizeMsg ).append( info1.getErrorMessage() ).ToString();
					}
					// Messages are joined with a newline only once sizeMsg is not empty, so a
					// single message has no leading newline.
					if ( info2 != null )
					{
						if ( !StringImpl.equals( sizeMsg, "" ) )
							sizeMsg = new java.lang.StringBuffer().append( sizeMsg ).append( "\n" ).ToString();
						sizeMsg = new java.lang.StringBuffer().append( sizeMsg ).append( info2.getErrorMessage() ).ToString();
					}

					// The spatial-slice check looks only at the first child image, and only when
					// that image has children itself.
					if ( series.children().size() > 0 )
					{
						DataNode image = (DataNode)series.children().@get( 0 );
						if ( image.children().size() > 0 && !ImageUtils.hasSpatialSlices( image ) )
						{
							if ( !StringImpl.equals( sizeMsg, "" ) )
								sizeMsg = new java.lang.StringBuffer().append( sizeMsg ).append( "\n" ).ToString();

							LocaleResourceManager localeResourceManager = (LocaleResourceManager) ContextBroker.bindToObject( "#LocaleResourceManager" );
							string intervalUI_Res = localeResourceManager.getStringResource( Assembly.GetExecutingAssembly(),
																							 "lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes", "NoSpatialSlicesMsg" );
							sizeMsg = new java.lang.StringBuffer().append( sizeMsg ).append( intervalUI_Res ).ToString();
						}
					}

					SeriesInfo result;
					// An empty message builds the one-argument SeriesInfo; any text builds the
					// variant carrying that message, which getSeriesList treats as not valid.
					if ( StringImpl.equals( sizeMsg, "" ) )
						result = new SeriesInfo( series );
					else
						result = new SeriesInfo( series, sizeMsg );

					return result;
				}

				public virtual void acceptRegistration( bool manual )
				{
					// Calculate the transformation

					if ( manual )
						calculateManualModeTransformation();
					else
						calculateAutomaticModeTransformation();

					// Set the transformation

					if ( isRegistrationAvailable() )
					{
						// The transform is only written when both arrays were produced; the steps
						// after this run in either case.
						setDataRegistrationTransformation( translation, rotation );
					}

					// Linking makes all viewers follow the new transform; registered copies made
					// with the old transform are then stopped, the image cluster dropped and the
					// UI reset.
					linkViewers( true );

					// Clear the invalid registered series

					clearRegisteredSeries();

					// Clear the data cluster for generating images

					registrationDataCluster = null;

					// Close the progress dialog

					Reset();
				}

				public virtual void cancelRegistration()
				{
					// Clearing both arrays makes isRegistrationAvailable false, so
					// saveTransformation does nothing until a new result is accepted.
					translation = null;
					rotation = null;
					// Unlinking and dropping the registered copies and the image cluster mirror
					// acceptRegistration, without applying any transform.
					linkViewers( false );

					// Clear the invalid registered series

					clearRegisteredSeries();

					// Clear the data cluster for generating images

					registrationDataCluster = null;

					// Close the progress dialog

					Reset();
				}

				/// <summary>Passes the transformation from homologous to reference
				/// series to the image generator.</summary>
				private void setImageGeneratorTransformation()
				{
					// Called by both save paths; the model is read from dataRegistration without a
					// null check on the component itself.
					DataSet data = dataRegistration.getModel();
					if ( data != null )
					{
						SequenceAttribute transformations = (SequenceAttribute) data.get( REGISTRATION_GROUP );
						for ( int i = 0; i < transformations.size(); i++ )
						{
							DataSet registration = transformations.@get( i );
							string referenceSeriesInstanceUID = registration.getStringAt( REFERENCE_ID, 0, "" );
							SequenceAttribute transforms = (SequenceAttribute)registration.@get( TRANSFORMS );

							if (transforms != null)
							{
								for (int j = 0; j < transforms.size(); j++)
								{
									DataSet transform = transforms.@get(j);
									string homologousSeriesInstanceUID = transform.getStringAt(HOMOLOGOUS_ID, 0, "");
									// The first non-identity transform found in the group order is
									// copied to the generator, and the method returns right after
									// it.
									if (!StringImpl.equals(homologousSeriesInstanceUID, referenceSeriesInstanceUID))
									{
										// Homologous image to reference rotation and translation

										double[] t = (double[])transform.@get(TRANSFORM_TRANSLATION).toArray();
										double[] r = (double[])transform.@get(TRANSFORM_ROTATION).toArray();

										DataSet imageGeneratorData = imageGenerator.getModel();
										imageGeneratorData.beginUpdate();
										imageGeneratorData.set( RegistrationImageGenerator.Model.translation, t );
										imageGeneratorData.set( RegistrationImageGenerator.Model.rotation, r );
										imageGeneratorData.endUpdate();
										// Later groups or transforms are ignored, so the generator
										// uses a single translation and rotation.
										return;
									}
								}
							}
						}
					}
				}

				private bool generationInProgress()
				{
					// True as soon as one Registration in the queue still reports generating;
					// queued null entries are ignored.
					Iterator iter = registeredSeriesMap.keySet().iterator();
					while ( iter.hasNext() )
					{
						DataNode series = (DataNode) iter.next();
						if ( registeredSeriesMap.@get( series ) != null )
						{
							Registration registration = (Registration) registeredSeriesMap.@get( series );
							if ( registration.inProgress() )
							{
								return ( true );
							}
						}
					}

					return ( false );
				}

				private Viewer.Cell getCurrentCell( Viewer viewer )
				{
					// The focused cell wins; otherwise the viewer model's cell reference supplies
					// the current row (default 0), and without a cell reference the result is
					// null.
					Viewer.Cell cell;

					// First try to get the focused cell.

					if ( viewer.focusedCell() != null )
						cell = viewer.focusedCell();
					else
					{
						// The focused cell can be null in sync mode, but the current cell
						// still exists.

						DataSet cellref = viewer.getModel().getDataSetAt( CELL_REFERENCE, 0, null );
						// Row 0 is used when the cell reference has no CURRENT_ROW value.
						if ( cellref != null )
						{
							int currentRow = cellref.getIntAt( CURRENT_ROW, 0, 0 );
							cell = viewer.cell( currentRow );
						}
						else
							cell = null;
					}
					return ( cell );
				}

				public virtual void enableRegistrationTools( bool enable )
				{
					// Quietly returns unless the scheme has exactly one configuration holding
					// exactly one group; other layouts are left untouched.
					if ( interactionScheme == null )
						return;
					DataSet model = interactionScheme.getModel();
					if ( model == null )
						return;
					SequenceAttribute configuration = (SequenceAttribute) model.@get( InteractionScheme.Model.configuration );
					if ( configuration == null || configuration.size() != 1 )
						return;
					DataSet config = configuration.@get( 0 );
					SequenceAttribute group = (SequenceAttribute) config.@get( InteractionScheme.Model.group );
					if ( group == null || group.size() != 1 )
						return;
					DataSet grp = group.@get( 0 );
					SequenceAttribute interaction = (SequenceAttribute) grp.@get( InteractionScheme.Model.interaction );
					for ( int i = 0; i < interaction.size(); i++ )
					{
						DataSet interact = interaction.@get( i );
						string interactTag = interact.getStringAt( INTERACTION_TAG, 0 );
						// Only the first interaction tagged "registration.point" is changed; the
						// loop stops after it.
						if ( StringImpl.equals( interactTag, "registration.point" ) )
						{
							// change to panning in case registration.point mouse tool was active

							string current_interaction = interactionScheme.getCurrentInteraction();
							// If the point tool is active it is switched to "displayedarea.pan" on
							// both enable and disable, before the button state changes.
							if ( StringImpl.equals( current_interaction, "registration.point" ) )
								interactionScheme.setCurrentInteraction( "displayedarea.pan" );

							// enable or disable the registration point button

							interact.set( InteractionScheme.Model.enableUI, new Integer( !enable ? 0 : 1 ) );
							// The enableUI value is 1 to enable and 0 to disable the tool button.
							break;
						}
					}
				}

				private DataNode getSeries( DataView dataView )
				{
					// A ContextDataView with a wired "#DataSourcePort" is resolved to that source;
					// any other view is used directly.
					DataSource dataSource = dataView;
					if ( dataView is ContextDataView )
					{
						ContextDataView contextDataView = (ContextDataView) dataView;
						if ( contextDataView.port( "#DataSourcePort" ).count() > 0 )
							dataSource = (DataSource) contextDataView.port( "#DataSourcePort" ).pin( 0 ).wire();
					}
					return ImageUtils.getSeries( dataSource );
				}
				
				private class Registration
				{
						/// <summary>
						/// Per-series job: builds the empty registered images, connects them to the
						/// shared image generator, and reports completion through its listener.
						/// </summary>
						private Series referenceSeries;
						private Series compareSeries;
						private DataNode registeredSeries;
						private RegistrationManager.RegisteredSeriesListener listener;
						/// <summary>
						/// Built by registerImages from the study date and the registered series
						/// description; ImageGeneratorListener shows it with every progress step.
						/// </summary>
						private string progressMessage;
						private string errorMessage;
						/// <summary>
						/// Set when at least one view pair was connected to the generator; cleared
						/// on completion or stop; generationInProgress reads it.
						/// </summary>
						private bool generating;
						public Comparator comparator;
						private RegistrationImageGenerator.Listener imageGeneratorListner;
						private RegistrationControlsCore outer;

						public Registration(RegistrationControlsCore  outer, DataNode referenceNode, DataNode compareNode, RegistrationManager.RegisteredSeriesListener listener)
						{
								this.outer = outer;
								this.comparator = new ComparatorDefault();
								this.imageGeneratorListner = new ImageGeneratorListener(this);

								// Both series are looked up in the mirror context from their
								// nodes.
								this.referenceSeries = outer.mirrorContext.getSeries(referenceNode);
								this.compareSeries = outer.mirrorContext.getSeries(compareNode);
								this.registeredSeries = null;
								this.listener = listener;
								this.errorMessage = null;
								this.generating = false;

								// Make sure the number of views of both series are identical

								if (this.referenceSeries.getViewCount() != this.compareSeries.getViewCount())
								{
									// With different view counts, only the default review of each
									// series is paired, connected under the pin name "0".
									DataView referenceView = this.referenceSeries.review();
									DataView compareView = this.compareSeries.review();
									// A pair is connected only when both views hold more than four
									// images; with four or fewer, nothing is generated for it.
									if (referenceView.length(0) > 4 && compareView.length(0) > 4)
									{
										DataView outputView = createOutputImages(referenceView, compareView);
										// The compared view is the generator input and the new
										// empty images are its output, so the generator fills them
										// from the homologous data.
										outer.imageGenerator.port("#InputPort").connect("0", compareView);
										outer.imageGenerator.port("#OutputPort").connect("0", outputView);
										this.generating =  true;
									}
								}
								else
								{
									// With equal view counts, view i of each series is paired and
									// connected under the pin name i, for example "2" for the
									// third view.
									for (int i = 0; i < this.referenceSeries.getViewCount(); i++)
									{
										DataView referenceView = this.referenceSeries.review(i);
										DataView compareView = this.compareSeries.review(i);
										if (referenceView.length(0) > 4 && compareView.length(0) > 4)
										{
											DataView outputView = createOutputImages(referenceView, compareView);
											outer.imageGenerator.port("#InputPort").connect(Integer.toString(i), compareView);
											outer.imageGenerator.port("#OutputPort").connect(Integer.toString(i), outputView);
											this.generating = true;
										}
									}
								}
						}

						public virtual void registerImages()
						{
							// Needs registeredSeries, which createOutputImages sets when the first
							// pair is built; its parent study provides the date.
							DataNode studyNode = registeredSeries.getParent();
							// The study date is formatted by ImageUtils.dicomDate with style 3; an
							// empty date string is passed on when missing.
							string studyDateCompleted = ImageUtils.dicomDate(
								studyNode.getStringAt(STUDY_DATE, 0, ""),
								3);

							LocaleResourceManager localeResource_Res = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
							string progressUI_Res = localeResource_Res.getStringResource(Assembly.GetExecutingAssembly(),
								"lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes",
								"ProgressMsg");
							object[] obj = new object[] {
								studyDateCompleted,
								registeredSeries.getStringAt(SERIES_DESCRIPTION, 0, "")
							};
							// The message template gets the formatted date as {0} and the
							// registered series description as {1}.
							progressUI_Res = string.Format(progressUI_Res, obj);
							this.progressMessage = progressUI_Res;

							// Multi-cores support: images can be progressively generated

							outer.imageGenerator.generateImages(imageGeneratorListner);
						}

						public virtual void stopRegistration()
						{
							// Dropping the listener first means a late completed() no longer
							// triggers the next series; progress is cleared and both generator
							// ports are emptied.
							listener = null;
							outer.updateProgress(0, 0, "");
							this.generating = false;
							outer.imageGenerator.port("#InputPort").clear();
							outer.imageGenerator.port("#OutputPort").clear();
						}

						public virtual string getErrorMessage()
						{
							return errorMessage;
						}

						public virtual DataNode getRegisteredSeries()
						{
							return registeredSeries;
						}

						public virtual bool inProgress()
						{
							return this.generating;
						}

						private DataView createOutputImages(DataView referenceDataView,  DataView compareDataView)
						{
							// All registrations share one cluster until accept or cancel sets it
							// to null.
							if (outer.registrationDataCluster == null)
							{
								outer.registrationDataCluster = new DataCluster(ContextBroker.infospace());
							}

							// create output images and reference the proper fragments

							ArrayList outputImages = new ArrayList();

							// Every node below is built inside this update and dataset, which are
							// closed only after the hierarchy has been linked.
							outer.registrationDataCluster.beginUpdate();
							outer.registrationDataCluster.beginDataset("\\OT");

							// Homologous image could be frame

							bool isHomologousFrame = false;

							/*
							 * The series is created a copy of the compared series; the
							 * study is created a copy of the compared study; the patient is
							 * created with the same patient_name and patient_id.
							 */

							DataNode compareImage = compareDataView.image(new Point(0));
							// When the homologous image is a frame, its parent image is used as
							// the template, and the frame-only attributes are stripped later.
							if (ImageUtils.isFrame(compareImage))
							{
								compareImage = compareImage.getParent();
								isHomologousFrame = true;
							}

							DataNode compareSeries = DataModelUtil.getSeriesFromImage(compareImage);
							DataNode compareStudy = compareSeries.getParent();
							DataNode comparePatient = compareStudy.getParent();
							string patientName = comparePatient.getStringAt(PATIENT_NAME, 0, "");
							string patientID = comparePatient.getStringAt(PATIENT_ID, 0, "");
							DataNode patientNode = null;

							// An existing patient in the cluster with the same name and ID is
							// reused, so repeated saves collect under one patient; otherwise the
							// compared patient is copied.
							DataEntity[] entities = outer.registrationDataCluster.getRoot().select("//dicom:Patient");
							for (int k = 0; entities != null && k < entities.Length && patientNode == null; k++)
							{
								DataNode candidate = (DataNode)entities[k];
								if (patientName.Equals(candidate.getStringAt(PATIENT_NAME, 0, "")) && patientID.Equals(candidate.getStringAt(PATIENT_ID, 0, "")))
									patientNode = candidate;
							}
							// The copy is only linked to the cluster root at the end, after all
							// images exist.
							if (patientNode == null)
								patientNode = (DataNode)comparePatient.copy();

							string compareStudyInstanceUID = compareStudy.getStringAt(STUDY_INSTANCE_UID, 0, "");
							DataNode studyNode = null;

							// Studies are matched by study instance UID alone; a miss copies the
							// compared study.
							entities = outer.registrationDataCluster.getRoot().select("//dicom:Study");
							for (int k = 0; entities != null && k < entities.Length && studyNode == null; k++)
							{
								DataNode candidate = (DataNode)entities[k];
								if (compareStudyInstanceUID.Equals(candidate.getStringAt(STUDY_INSTANCE_UID, 0, "")))
									studyNode = candidate;
							}
							if (studyNode == null)
								studyNode = (DataNode)compareStudy.copy();

							// Created only on the first call; later view pairs of the same
							// Registration add images to this same series.
							if (registeredSeries == null)
							{
								registeredSeries = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Series);
								registeredSeries.complete(compareSeries);

								// Update the series UID to new series

								string UID = Identifiers.DICOM.generateUID();
								// The new series gets a fresh UID and the prefixed description,
								// for example prefix "Reg_" and "Chest" give "Reg_Chest".
								registeredSeries.setAt(SERIES_INSTANCE_UID,
													   0, UID);
								registeredSeries.setAt(SERIES_DESCRIPTION,
													   0, outer.registeredSeriesPrefix + compareSeries.getStringAt(
													   SERIES_DESCRIPTION, 0, ""));
							}

							// Create registered image for each reference images

							ArrayList list = new ArrayList(referenceDataView.content());
							// Reference images are ordered by the default comparator so output
							// index i matches the i-th sorted reference image.
							Collections.sort(list, comparator);
							for (int i = 0; i < list.size(); i++)
							{
								DataNode referenceImage = (DataNode)list.@get(i);
								DataNode outputImage = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Image);
								// Each output image starts as a copy of the homologous image's
								// attributes; file references are removed so it refers to no
								// stored file.
								outputImage.complete(compareImage);
								if (outputImage.contains(Dicom.referencedFilePath))
									outputImage.remove(Dicom.referencedFilePath);
								if (outputImage.contains(Dicom.referencedDataUri))
									outputImage.remove(Dicom.referencedDataUri);
								if (outputImage.contains(REFERENCED_FILE_ID))
									outputImage.remove(REFERENCED_FILE_ID);

								outputImage.setParent(registeredSeries);

								// Every output image gets its own new SOP instance UID.
								string imageUID = Identifiers.DICOM.generateUID();
								// Instance numbers: for a frame template the sorted position plus
								// one (the third image gets 3); otherwise the reference number,
								// falling back to the homologous number, then to i+1.
								outputImage.setAt(SOP_INSTANCE_UID,
												  0, imageUID);

								// Image number shoule be the same with compare series

								if (isHomologousFrame)
									outputImage.setAt(INSTANCE_NUMBER,
													  0, (i + 1));
								else
									outputImage.setAt(INSTANCE_NUMBER,
												  0, referenceImage.getIntAt(INSTANCE_NUMBER,
													  0, compareImage.getIntAt(INSTANCE_NUMBER, 0, i + 1)));

								// Take the pixel spacing from the reference image

								double[] pixelSpacing = ImagingUtility.getPixelSpacing(referenceImage, null);
								// Pixel spacing comes from the reference image, so the output
								// matches the reference geometry; without one, the copied value
								// stays.
								if (pixelSpacing != null)
								{
									outputImage.@set(PIXEL_SPACING,
													 pixelSpacing);
								}

								// The magnification factor is copied only when the reference has
								// one; otherwise the homologous value stays.
								if (referenceImage.sizeOf(ESTIMATED_RADIOGRAPHIC_MAGNIFICATION_FACTOR, 0) > 0)
								{
									outputImage.setAt(ESTIMATED_RADIOGRAPHIC_MAGNIFICATION_FACTOR,
													  0, referenceImage.getAt(ESTIMATED_RADIOGRAPHIC_MAGNIFICATION_FACTOR, 0));
								}

								// Let the image position and orientation be reference image's
								// own; not of the homlogous image.

								if (ImageUtils.isFrame(referenceImage))
								{
									// For a frame reference, rows, columns and thickness come from
									// the parent node, and position and orientation from
									// ImageCalculator.
									DataNode frameNode = referenceImage.getParent();
									outputImage.setAt(ROWS,
													  0, frameNode.getAt(ROWS, 0));

									outputImage.setAt(COLUMNS,
													  0, frameNode.getAt(COLUMNS, 0));
									
									// The calculator's patientposition result supplies the
									// position at index 0 and the two orientation vectors at
									// indexes 1 and 2.
									Vector[] iopp = new ImageCalculator(referenceImage).patientposition();
									Vector io = iopp[1];
									Vector pp = iopp[2];

									// The six orientation values are written as io followed by pp.
									outputImage.@set(IMAGE_ORIENTATION_PATIENT,
													 new double[] 
													{
														io.get(0),io.get(1),io.get(2),
														pp.get(0),pp.get(1),pp.get(2)
													}
									);

									outputImage.@set(IMAGE_POSITION_PATIENT,
													 iopp[0].toArray());
									
									if (frameNode.sizeOf(SLICE_THICKNESS, 0) > 0)
									{
										outputImage.setAt(SLICE_THICKNESS,
														  0, frameNode.getDoubleAt(SLICE_THICKNESS, 0));
									}
									else if (outputImage.contains(SLICE_THICKNESS))
									{
										outputImage.remove(SLICE_THICKNESS);
									}
								}
								else
								{
									// For a normal reference image, rows and columns are copied
									// directly.
									outputImage.setAt(ROWS,
													  0, referenceImage.getAt(ROWS, 0));

									outputImage.setAt(COLUMNS,
													  0, referenceImage.getAt(COLUMNS, 0));

									// Position and orientation are copied only when present;
									// otherwise the copied homologous values stay.
									if (referenceImage.sizeOf(IMAGE_POSITION_PATIENT, 0) > 0)
									{
										outputImage.@set(IMAGE_POSITION_PATIENT,
														 referenceImage.@get(IMAGE_POSITION_PATIENT).toArray());
									}
									if (referenceImage.sizeOf(IMAGE_ORIENTATION_PATIENT, 0) > 0)
									{
										outputImage.@set(IMAGE_ORIENTATION_PATIENT,
														 referenceImage.@get(IMAGE_ORIENTATION_PATIENT).toArray());
									}

									// Thickness follows the reference: copied when present,
									// removed otherwise, so a homologous value never survives.
									if (referenceImage.sizeOf(SLICE_THICKNESS, 0) > 0)
									{
										outputImage.setAt(SLICE_THICKNESS,
														  0, referenceImage.getDoubleAt(SLICE_THICKNESS, 0));
									}
									else if (outputImage.contains(SLICE_THICKNESS))
									{
										outputImage.remove(SLICE_THICKNESS);
									}
								}

								// Remove the pixel data

								if (outputImage.contains(PIXEL_DATA))
									outputImage.remove(PIXEL_DATA);

								// Remove compareImage frame related entries

								if (isHomologousFrame)
								{
									// Frame attributes copied from the homologous multi-frame
									// parent are removed, since each output is a single image.
									outputImage.remove(NUMBER_OF_FRAMES);
									outputImage.remove(SLICE_VECTOR);
									outputImage.remove(FRAME_INCREMENT_POINTER);
									outputImage.remove(NUMBER_OF_SLICES);
								}

								// Slice location and trigger time follow the same rule as
								// thickness: copied from the reference or removed.
								if (referenceImage.sizeOf(SLICE_LOCATION, 0) > 0)
								{
									outputImage.setAt(SLICE_LOCATION,
													  0, referenceImage.getDoubleAt(SLICE_LOCATION, 0));
								}
								else if (outputImage.contains(SLICE_LOCATION))
									outputImage.remove(SLICE_LOCATION);

								if (referenceImage.sizeOf(TRIGGER_TIME, 0) > 0)
								{
									outputImage.setAt(TRIGGER_TIME,
													  0, referenceImage.getDoubleAt(TRIGGER_TIME, 0));
								}
								else if (outputImage.contains(TRIGGER_TIME))
									outputImage.remove(TRIGGER_TIME);

								// File stamp, derivation and lossy compression entries from the
								// homologous image are removed, along with the transfer syntax.
								if (outputImage.contains(Dicom.referencedFileStamp))
									outputImage.remove(Dicom.referencedFileStamp);

								if (outputImage.contains(DERIVATION_DESCRIPTION))
									outputImage.remove(DERIVATION_DESCRIPTION);

								if (outputImage.contains(LOSSY_IMAGE_COMPRESSION))
									outputImage.remove(LOSSY_IMAGE_COMPRESSION);

								if (outputImage.contains(LOSSY_IMAGE_COMPRESSION_METHOD))
									outputImage.remove(LOSSY_IMAGE_COMPRESSION_METHOD);

								if (outputImage.contains(LOSSY_IMAGE_COMPRESSION_RATIO))
									outputImage.remove(LOSSY_IMAGE_COMPRESSION_RATIO);

								if (outputImage.contains(TRANSFER_SYNTAX_UID))
									outputImage.remove(TRANSFER_SYNTAX_UID);

								outputImages.add(outputImage);
							}

							// The series, study and patient are linked upward only now, so the
							// whole hierarchy appears under the root in one step.
							registeredSeries.setParent(studyNode);
							studyNode.setParent(patientNode);
							patientNode.setParent(outer.registrationDataCluster.getRoot());

							// The dataset and the update are closed after reconfigure, in reverse
							// order of opening.
							outer.registrationDataCluster.endDataset();
							outer.registrationDataCluster.reconfigure();
							outer.registrationDataCluster.endUpdate();

							// sort images in accordance with current sorting criterion
							Comparator sortComparator = outer.mirrorContext
									.getComparator(outer.mirrorContext.getCurrentSortComparator());
							// The output list is re-sorted with the mirror context's current sort
							// comparator, so the view order can differ from the creation order.
							Collections.sort(outputImages, sortComparator);

							// The images are put into the viewlet with null values, in the sorted
							// order.
							DataViewlet view = new DataViewlet();
							for (int i = 0; i < outputImages.size(); i++)
								view.put((DataNode)outputImages.@get(i),
										 null);

							return view;
						}

						public class ImageGeneratorListener : RegistrationImageGenerator.Listener
						{
								private Registration outer;

								public ImageGeneratorListener(Registration outer )
								{
									this.outer = outer;
								}

								/// <summary>
								/// The generator reports (count, total), and updateProgress takes
								/// (total, count); when they are equal the bar is cleared.
								/// </summary>
								public virtual void  progress(int count, int total)
								{
									outer.outer.updateProgress(total, count, outer.progressMessage);
								}

								public virtual void  completed()
								{
									// Completion clears progress and the generator ports, marks
									// the Registration idle, and only then notifies the listener,
									// so generationInProgress is already false when the next
									// series starts.
									outer.outer.updateProgress(0, 0, "");
									outer.outer.imageGenerator.port("#InputPort").clear();
									outer.outer.imageGenerator.port("#OutputPort").clear();
									outer.generating = false;
									// A stopped Registration has a null listener, so its
									// completion does not chain to the next series.
									if (outer.listener != null)
										outer.listener.seriesCreated(outer.registeredSeries);
								}
						}
				}
				
				private class RegistrationWarning : System.Object, java.lang.Runnable
				{
						private string message;
						private RegistrationControlsCore outer;

						public RegistrationWarning(RegistrationControlsCore outer, string message)
						{
							this.outer = outer;
							this.message = message;
						}
						public virtual void  run()
						{
							// Runs when the postmaster executes the posted task and shows the
							// stored message as a warning.
							UiUtils.displayWarning(message);
						}
				}

				public partial class PointPersistence : lornevia.application.core.interfaces.Persistence
				{
						private RegistrationControlsCore outer;

						//       
						// Public methods
						//      

						public PointPersistence(RegistrationControlsCore outer )
						{
								this.outer = outer;
						}

						/// <summary>Indicates whether save is supported.</summary>
						/// <returns><tt>true</tt> if save is supported, <tt>false</tt> otherwise.</returns>
						public virtual bool isSaveSupported() {

								// Saving and loading are both reported as supported.
								return true;
						}

						/// <summary>Indicates whether load is supported.</summary>
						/// <returns><tt>true</tt> if load is supported, <tt>false</tt> otherwise.</returns>
						public virtual bool isLoadSupported()
						{

							return true;
						}

						/// <summary>Deletes the specified objects.</summary>
						/// <param name="identifier">The identifier of the object.</param>
						/// <param name="dicom">The dicom of the object.</param>
						/// <returns><tt>true</tt> if the specified objects are deleted,
						/// <tt>false</tt> otherwise.</returns>
						public virtual bool delete(string[] identifier,  string dicom) {
						
							// Both delete overloads report false and delete nothing.
							return false;
						}

						/// <summary>Deletes the specified objects.</summary>
						/// <param name="dicom">The dicom of the object.</param>
						/// <returns><tt>true</tt> if the specified objects are deleted,
						/// <tt>false</tt> otherwise.</returns>
						public virtual bool delete(string dicom) {
						
							return false;
						}

						//       
						// Helper methods
						//      

						/// <summary>Returns a fully-qualified file name for accessing objects.</summary>
						/// <param name="identifier">The identifier of the object.</param>
						/// <param name="dicom">The dicom of the object.</param>
						/// <returns>A fully-qualified file name.</returns>
						private  string getFileName(string[] identifier, string dicom) {

							// Build the file name.

							StringBuffer result = new StringBuffer();
							// All identifiers but the last become path parts joined with
							// File.separator, and the last follows a hyphen before ".xml"; for
							// example ["a","b","c"] on a "/" system gives "a/b-c.xml", and ["x"]
							// gives "-x.xml".
							int i = 0;
							while (i < identifier.Length - 1) {
								if (i > 0)
									result.append(File.separator);
								result.append(identifier[i]);
								i++;
							}
							result.append('-').append(identifier[identifier.Length - 1]).append(".xml");

							// Return the *.xml name.

							return result.ToString();
						}
				}

				public class ModelQualifier : DataDomainSentry.Qualifier
				{
						private RegistrationControlsCore outer;

						public ModelQualifier(RegistrationControlsCore outer )
						{
							this.outer = outer;
						}
						
						/// <summary>Accepts every candidate data set as part of the model.</summary>
						/// <param name="candidate">An arbitrary data set.</param>
						/// <param name="parent">The parent data set.</param>
						/// <returns>Always <tt>true</tt>.</returns>
						public virtual bool belongs(DataSet candidate,  DataSet parent)
						{
							// Every candidate belongs to the model, whatever the parent.
							return (true);
						}
				}
				
				public class ModelPortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public ModelPortSink(RegistrationControlsCore outer )
						{
							this.outer = outer;
						}

						public virtual void  connected(Pin pin)
						{
							// A null wire is ignored; otherwise the data set is completed with the
							// template before the sentry sees it.
							DataSet newModel = (DataSet) pin.wire();
							if (newModel == null)
								return;

							newModel.complete(RegistrationControls.Model.template());
							outer.model.setDataSet( newModel );
							outer.Reconfigure();
						}
						public virtual void  disconnected(Pin pin)
						{
							// Disconnecting clears the sentry and reconfigures the UI in the same
							// way as a connect.
							outer.model.setDataSet( null );
							outer.Reconfigure();
						}
				}

				public class ProductPortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public ProductPortSink(RegistrationControlsCore outer )
						{
							this.outer = outer;
						}

						public virtual void  connected(Pin pin)
						{
							// The mirror context is taken from the product at connect time and
							// cleared together with it.
							outer.product = ((IResponseProduct)pin.wire());
							outer.mirrorContext = outer.product.getMirrorContext();
						}
						public virtual void  disconnected(Pin pin)
						{
							outer.product = null;
							outer.mirrorContext = null;
						}
				}

				public class Dataview1PortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public Dataview1PortSink(RegistrationControlsCore outer )
						{
							this.outer = outer;
						}

						public virtual void  connected(Pin pin)
						{
							outer.referenceDataView = (DataView) pin.wire();
							// The reference image is captured before the base plane settings are
							// stored, and the stored vectors index images in this view's order.
							outer.referenceImage = outer.referenceDataView.image( new Point( 0 ) );

							// Remember the initial base plane settings of the reference image
							outer.memorizeInitialRefBasePlaneSettings();
						}
						public virtual void  disconnected(Pin pin)
						{
							// Fields are cleared only when an image had been captured.
							if (outer.referenceImage != null)
							{
								outer.referenceDataView = null;
								outer.referenceImage = null;
							}
						}
				}

				public class Dataview2PortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public Dataview2PortSink(RegistrationControlsCore outer )
						{
							this.outer = outer;
						}

						public virtual void  connected(Pin pin)
						{
							// Only the view and its first image are kept; nothing is memorized for
							// the homologous side.
							outer.homologousDataView = (DataView) pin.wire();
							outer.homologousImage = outer.homologousDataView.image(new Point(0));
						}
						public virtual void  disconnected(Pin pin)
						{
							if (outer.homologousImage != null)
							{
								outer.homologousDataView = null;
								outer.homologousImage = null;
							}
						}
				}

				public class Input1PortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public Input1PortSink(RegistrationControlsCore outer )
						{
							this.outer = outer;
						}

						public virtual void  connected(Pin pin)
						{
							outer.referenceInputDataView = (DataView) pin.wire();
							// The listener is added without an immediate check; the first change
							// event from the view triggers referenceDataViewChanged.
							outer.referenceInputDataView.addListener(outer.referenceInputDataViewChanged);
						}
						public virtual void  disconnected(Pin pin)
						{
							// The same listener instance that was added is removed before the
							// field is cleared.
							if (outer.referenceInputDataView != null)
							{
								outer.referenceInputDataView.removeListener(outer.referenceInputDataViewChanged);
								outer.referenceInputDataView = null;
							}
						}
				}

				public class InputPortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public InputPortSink(RegistrationControlsCore outer )
						{
							this.outer = outer;
						}

						public virtual void  connected(Pin pin)
						{
							outer.inputDataSource = (DataSource) pin.wire();
							outer.inputDataSource.addListener(outer.inputDataSourceChanged);
							// Unlike the view inputs, the source is checked at once on connect and
							// again after disconnect, so an empty or missing input clears the
							// remembered series.
							outer.inputChanged();
						}
						public virtual void  disconnected(Pin pin)
						{
							if (outer.inputDataSource != null)
							{
								outer.inputDataSource.removeListener(outer.inputDataSourceChanged);
								outer.inputDataSource = null;
								outer.inputChanged();
							}
						}
				}

				public class Input2PortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public Input2PortSink(RegistrationControlsCore outer )
						{
							this.outer = outer;
						}

						public virtual void  connected(Pin pin)
						{
							// Mirrors Input1PortSink for the homologous side.
							outer.homologousInputDataView = (DataView) pin.wire();
							outer.homologousInputDataView.addListener(outer.homologousInputDataViewChanged);
						}
						public virtual void  disconnected(Pin pin)
						{
							if (outer.homologousInputDataView != null)
							{
								outer.homologousInputDataView.removeListener(outer.homologousInputDataViewChanged);
								outer.homologousInputDataView = null;
							}
						}
				}

				public class InteractionSchemePortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public InteractionSchemePortSink(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}

						public virtual void connected(Pin pin)
						{
							// enableRegistrationTools returns quietly while this is null.
							outer.interactionScheme = ((InteractionScheme)pin.wire());
						}
						public virtual void disconnected(Pin pin)
						{
							outer.interactionScheme = null;
						}
				}

				public class ReferenceInputChangeListener : DataSource.ChangeListener
				{
						private RegistrationControlsCore outer;

						public ReferenceInputChangeListener(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}

						public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
						{
							// Any change event on the reference input re-runs the series
							// comparison, whatever the event holds.
							outer.referenceDataViewChanged();
						}
				}

				public class HomologousInputChangeListener : DataSource.ChangeListener
				{
						private RegistrationControlsCore outer;

						public HomologousInputChangeListener(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}

						public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
						{
							// Any change event on the homologous input re-runs its series
							// comparison.
							outer.homologousDataViewChanged();
						}
				}

				public class InputDataSourceChangeListener : DataSource.ChangeListener
				{
						private RegistrationControlsCore outer;

						public InputDataSourceChangeListener(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}

						public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
						{
							// The null test keeps a late event after disconnect from clearing the
							// remembered series again.
							if (outer.inputDataSource != null)
							{
								outer.inputChanged();
							}
						}
				}

				public class Viewer1PortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public Viewer1PortSink(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}

						public virtual void connected(Pin pin)
						{
							// The viewers are only stored; the current cell and point lookups read
							// them later.
							outer.referenceViewer = (Viewer)pin.wire();
						}
						public virtual void disconnected(Pin pin)
						{
							outer.referenceViewer = null;
						}
				}

				public class Viewer2PortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public Viewer2PortSink(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}

						public virtual void connected(Pin pin)
						{
							outer.homologousViewer = (Viewer)pin.wire();
						}
						public virtual void disconnected(Pin pin)
						{
							outer.homologousViewer = null;
						}
				}

				public class Viewer3PortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public Viewer3PortSink(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}

						public virtual void connected(Pin pin)
						{
							// Fused viewer is the last fallback when
							// calculateManualModeTransformation looks for a current cell.
							outer.fusedViewer = (Viewer)pin.wire();
						}
						public virtual void disconnected(Pin pin)
						{
							outer.fusedViewer = null;
						}
				}

				public class RegistrationManagerPortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public RegistrationManagerPortSink(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}

						public virtual void connected(Pin pin)
						{
							// The manager is stored first, so setCurrentScheduleIndex below can
							// pass the chosen schedule on to it.
							outer.registrationManager = (RegistrationManager)pin.wire();
							// The point persistor is connected on every connect under the same
							// name.
							outer.registrationManager.port(RegistrationManager.PERSISTENCE).connect("RegistrationControls", outer.pointPersistor);
							outer.schedules = outer.registrationManager.getSchedules();
							// The preferred index comes from RegistrationSchedule and passes
							// through the same range check as user choices; an out-of-range value
							// leaves index and schedule unchanged.
							int curScheduleIndex = RegistrationSchedule.queryIndexPreference(outer.schedules);
							outer.setCurrentScheduleIndex(curScheduleIndex);
							outer.Reconfigure();
						}
						public virtual void disconnected(Pin pin)
						{
							outer.registrationManager = null;
						}
				}

				public class DataRegistrationPortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public DataRegistrationPortSink(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}

						public virtual void connected(Pin pin)
						{
							outer.dataRegistration = (DataRegistration)pin.wire();
							// The current user from the UserRoleManager is handed to the data
							// registration on every connect.
							string userID = ( (UserRoleManager)ContextBroker.bindToObject( "#UserRoleManager" ) ).getCurrentUser();
							outer.dataRegistration.setUserID( userID );
						}
						public virtual void disconnected(Pin pin)
						{
							outer.dataRegistration = null;
						}
				}

				public partial class InteractorPortSink : lornevia.core.Portal.Listener
				{
						private RegistrationControlsCore outer;

						public InteractorPortSink(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}
				}

				public class ManualRegistrationSink : StateChangeListener
				{
						private RegistrationControlsCore outer;

						public ManualRegistrationSink(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}

						public virtual void occurred(object source, StateChangeEvent e)
						{
							// Each AttributeStateChange in the event re-reads the mode, so an
							// event with two attribute changes runs the branch twice.
							for (int i = 0; i < e.size(); i++)
							{
								if (e.@get(i) is AttributeStateChange)
								{
									DataSet attribute = (DataSet) source;
									// The source is cast to a data set, and a missing
									// REGISTRATION_MODE reads as 0.
									int mode = attribute.getIntAt(REGISTRATION_MODE, 0, 0);

									// Mode 0 only unlinks the viewers; any other value computes
									// and accepts the manual transformation.
									if (mode == 0)
									{
										outer.linkViewers(false);
									}
									else
									{
										outer.acceptRegistration(true);
									}
								}
							}
						}
				}

				public class RegistrationProgressListener : RegistrationManager.Listener
				{
						private RegistrationControlsCore outer;

						public RegistrationProgressListener(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}

						public virtual void occurred(RegistrationManager.PointEvent e)
						{
						}

						/// <summary>This handler is called when the registration process is finished.</summary>
						/// <param name="e">A registration event encapsulating the result state
						/// of the registration.</param>
						public virtual void registrationFinished(RegistrationManager.RegistrationEvent e)
						{
							// The listener removes itself first, so a later run needs
							// startRegistration to add it again.
							outer.registrationManager.removeListener(outer.registrationListener);
							// Success accepts the automatic result; failure only shows the error,
							// leaving the previous transformation in place.
							if (e.succeeded())
							{
								outer.acceptRegistration(false);
							}
							else
							{
                                UiUtils.displayError(e.getErrorMessage());
							}
						}
						
						public virtual void registrationProgress(RegistrationManager.RegistrationProgressEvent e)
						{
							LocaleResourceManager localeResource_Res = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
							string progressUI_Res = localeResource_Res.getStringResource(Assembly.GetExecutingAssembly(),
							   "lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes",
							   "RegistrationMsg");
							// Progress becomes a whole percent rounded down: 7 of 20 gives 35, and
							// 20 of 20 gives 100, which updateProgress treats as finished and
							// clears.
							int count = com.ms.vjsharp.util.Utilities.doubleToInt( java.lang.Math.floor( e.getCount() * 100d / e.getTotal() ) );
							// Total is fixed at 100, so the completion branch is reached only when
							// the percent reaches 100.
							outer.updateProgress( 100, count, progressUI_Res );
						}
				}

				public class RegisteredSeriesCreatedListener : RegistrationManager.RegisteredSeriesListener
				{
						private RegistrationControlsCore outer;

						public RegisteredSeriesCreatedListener(RegistrationControlsCore outer)
						{
							this.outer = outer;
						}

						public virtual void seriesCreated(DataNode registeredSeries)
						{
							// The next step is posted to the postmaster instead of being run
							// inside the generator's completion callback.
							Postmaster postmaster = (Postmaster)contextAspect.get("#Postmaster");
							postmaster.post(
									new RegisterNextSeriesTask(this));
						}
						
						public class RegisterNextSeriesTask : System.Object, java.lang.Runnable
						{
								private RegistrationControlsCore.RegisteredSeriesCreatedListener outer;

								public RegisterNextSeriesTask(RegistrationControlsCore.RegisteredSeriesCreatedListener outer)
								{
										this.outer = outer;
								}

								public virtual void  run()
								{
									// Runs later on the postmaster and calls registerNextSeries on
									// the owning RegistrationControlsCore.
									outer.outer.registerNextSeries();
								}
						}
				}
		}
}
