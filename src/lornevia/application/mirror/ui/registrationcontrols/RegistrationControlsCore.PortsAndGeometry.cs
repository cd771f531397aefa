using System;
using java.util;
using lornevia.application.core.utilities;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror.imaging.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.toolkit;
using lornevia.toolkit.utility;
using Point = lornevia.data.DataPoint;
using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.application.mirror.ui.registrationcontrols
{
		public partial class RegistrationControlsCore
		{
				/// <summary>
				/// Creates the ports of the panel (through the UI, which is the portal seen from
				/// outside) with their listeners, the model sentry and the image generator that
				/// resamples registered series.
				/// </summary>
				public RegistrationControlsCore( RegistrationControlsUI ui )
				{
					modelPortSink = new ModelPortSink( this );
					productPortSink = new ProductPortSink( this );
					dataview1PortSink = new Dataview1PortSink( this );
					dataview2PortSink = new Dataview2PortSink( this );
					input1PortSink = new Input1PortSink( this );
					inputPortSink = new InputPortSink( this );
					input2PortSink = new Input2PortSink( this );
					interactionSchemePortSink = new InteractionSchemePortSink( this );
					referenceInputDataViewChanged = new ReferenceInputChangeListener( this );
					homologousInputDataViewChanged = new HomologousInputChangeListener( this );
					inputDataSourceChanged = new InputDataSourceChangeListener( this );
					viewer1PortSink = new Viewer1PortSink( this );
					viewer2PortSink = new Viewer2PortSink( this );
					viewer3PortSink = new Viewer3PortSink( this );
					registrationManagerPortSink = new RegistrationManagerPortSink( this );
					dataRegistrationPortSink = new DataRegistrationPortSink( this );
					interactorPortSink = new InteractorPortSink( this );
					manualRegistrationSink = new ManualRegistrationSink( this );
					registrationListener = new RegistrationProgressListener( this );
					registeredSeriesCreated = new RegisteredSeriesCreatedListener( this );
					model = new DataDomainSentry( new ModelQualifier( this ) );
					logger = Log.getLogger( this );
					registeredSeriesMap = new HashMap();
					savedSeries = new ArrayList();
					schedules = new string[ 0 ];
					postmaster = (Postmaster) contextAspect.get( "#Postmaster" );
					imageGenerator = new RegistrationImageGenerator();
					imageGenerator.setModel( RegistrationImageGenerator.Model.template() );
					pointPersistor = new PointPersistence( this );

					this.ui = ui;
					portal = new PortalImpl( (Portal) ui, PORT_DEFINITIONS );
					port( RegistrationControls.MODEL ).addListener( modelPortSink );
					port( "#ProductPort" ).addListener( productPortSink );
					port( RegistrationControls.DATAVIEW1 ).addListener( dataview1PortSink );
					port( RegistrationControls.DATAVIEW2 ).addListener( dataview2PortSink );
					port( RegistrationControls.INPUT1 ).addListener( input1PortSink );
					port( RegistrationControls.INPUT ).addListener( inputPortSink );
					port( RegistrationControls.INPUT2 ).addListener( input2PortSink );
					port( RegistrationControls.INTERACTIONSCHEME ).addListener( interactionSchemePortSink );
					port( RegistrationControls.VIEWER1 ).addListener( viewer1PortSink );
					port( RegistrationControls.VIEWER2 ).addListener( viewer2PortSink );
					port( RegistrationControls.VIEWER3 ).addListener( viewer3PortSink );
					port( RegistrationControls.REGISTRATIONMANAGER ).addListener( registrationManagerPortSink );
					port( RegistrationControls.DATAREGISTRATION ).addListener( dataRegistrationPortSink );
					port( RegistrationControls.INTERACTOR ).addListener( interactorPortSink );
				}

				/// <summary>
				/// Stores the series already registered (handed to the product's output port, once
				/// each), then starts the first queued series: it is resampled onto the reference
				/// series, and when its images are made this is called for the next one.
				/// </summary>
				private void registerNextSeries()
				{
					DataNode next = null;
					Iterator iter = registeredSeriesMap.keySet().iterator();
					while ( iter.hasNext() )
					{
						DataNode series = (DataNode) iter.next();
						Registration registration = (Registration) registeredSeriesMap.@get( series );
						if ( registration == null )
						{
							if ( next == null )
								next = series;
						}
						else if ( !registration.inProgress() && registration.getRegisteredSeries() != null
							&& registration.getRegisteredSeries().getAspect( mirrorContext, 4 ) == null && product != null )
						{
							registration.getRegisteredSeries().setAspect( mirrorContext, 4, new java.lang.Integer( 2 ) );
							( (lornevia.application.core.interfaces.Product) product ).port( "#OutputPort" ).connect( registration.getRegisteredSeries() );
						}
					}
					if ( next == null )
						return;
					Registration nextRegistration = new Registration( this, ImageUtils.getSeries( referenceInputDataView ), next, registeredSeriesCreated );
					registeredSeriesMap.put( next, nextRegistration );
					if ( nextRegistration.inProgress() )
						nextRegistration.registerImages();
					else
						registeredSeriesCreated.seriesCreated( nextRegistration.getRegisteredSeries() );
				}

				/// <summary>
				/// The patient-space centre of a view's stack: midway between the centres of its
				/// first and last images; null for an empty view.
				/// </summary>
				private Vector computeStackCentre( DataView dataView )
				{
					if ( dataView == null || dataView.length( 0 ) == 0 )
						return ( null );
					Vector first = getImageCentre( dataView.image( new Point( 0 ) ) );
					Vector last = getImageCentre( dataView.image( new Point( dataView.length( 0 ) - 1 ) ) );
					return Vector.scale( Vector.add( first, last ), 0.5 );
				}

				private static Vector getImageCentre( DataNode image )
				{
					int columns = image.getIntAt( COLUMNS, 0, 1 ) - 1;
					int rows = image.getIntAt( ROWS, 0, 1 ) - 1;
					return ImageTransform.imageToPatient( image, new Vector( columns / 2.0, rows / 2.0, 0.0 ), true );
				}

				/// <summary>
				/// The rotation from patient space into the stack of a view: its rows are the
				/// stack's row and column directions and their normal (from the first image's
				/// orientation).
				/// </summary>
				private Matrix getPatientToStackMatrix( DataView dataView )
				{
					double[] orientation = (double[]) dataView.image( new Point( 0 ) ).@get( IMAGE_ORIENTATION_PATIENT ).toArray();
					Vector row = new Vector( orientation[ 0 ], orientation[ 1 ], orientation[ 2 ] ).unit();
					Vector column = new Vector( orientation[ 3 ], orientation[ 4 ], orientation[ 5 ] ).unit();
					Vector normal = Vector.vectorproduct( row, column ).unit();
					Vector[] axes = new Vector[] { row, column, normal };
					Matrix m = new Matrix();
					for ( int i = 0; i < 3; i++ )
					{
						double[] axis = axes[ i ].toArray();
						for ( int j = 0; j < 3; j++ )
							m.set( i, j, axis[ j ] );
					}
					return m;
				}

				/// <summary>
				/// Keeps the normals and up vectors of the reference view's base planes (at most
				/// three), which restoreInitialSettings puts back.
				/// </summary>
				private void memorizeInitialRefBasePlaneSettings()
				{
					int count = Math.Min( 3, referenceDataView.length( 0 ) );
					initialRefNormal = new double[ count ][];
					initialRefUpVect = new double[ count ][];
					for ( int i = 0; i < count; i++ )
					{
						DataSet basePlane = (DataSet) referenceDataView.image( new Point( i ) ).select( ".//volume:BasePlane" )[ 0 ];
						initialRefNormal[ i ] = (double[]) basePlane.@get( NORMAL_VECTOR ).toArray();
						initialRefUpVect[ i ] = (double[]) basePlane.@get( UP_VECTOR ).toArray();
					}
				}

				public partial class PointPersistence
				{
						/// <summary>
						/// Writes the points as XML into their file under the registration points
						/// directory (the preference RegistrationPointsDir).
						/// </summary>
						public virtual bool save( string[] identifier, string dicom, DataSet dataSet )
						{
							java.io.File file = getFile( identifier, dicom );
							file.getParentFile().mkdirs();
							System.IO.File.WriteAllText( file.getPath(), dataSet.navigator().ToString() );
							return true;
						}

						/// <summary>Reads the points saved for the identifier; null when there are none.</summary>
						public virtual DataSet load( string[] identifier, string dicom )
						{
							java.io.File file = getFile( identifier, dicom );
							if ( !file.exists() )
								return null;
							java.io.Reader reader = new java.io.FileReader( file );
							try
							{
								return (DataSet) DataReader.read( reader, ContextBroker.infospace() );
							}
							finally
							{
								reader.close();
							}
						}

						private java.io.File getFile( string[] identifier, string dicom )
						{
							string directory = Locator.getAbsolutePath( lornevia.util.Preference.getString( java.lang.Class.FromType( typeof( RegistrationControlsCore ) ),
								"RegistrationPointsDir", "${ProductDataPath}/RegistrationPoints" ) );
							return new java.io.File( directory, getFileName( identifier, dicom ) );
						}
				}

				public partial class InteractorPortSink
				{
						/// <summary>
						/// Follows the manual registration interactor's registration flag, its
						/// #registration property (see ManualRegistrationSink).
						/// </summary>
						public virtual void connected( Pin pin )
						{
							outer.manualRegistration = (KernelInteractor) pin.wire();
							if ( outer.manualRegistration != null )
								registrationFlag().addListener( outer.manualRegistrationSink );
						}

						public virtual void disconnected( Pin pin )
						{
							if ( outer.manualRegistration != null )
								registrationFlag().removeListener( outer.manualRegistrationSink );
							outer.manualRegistration = null;
						}

						private DataSet registrationFlag()
						{
							return (DataSet) outer.manualRegistration.getModel().select( ".//config:Property[config:name='#registration']" )[ 0 ];
						}
				}
		}
}
