/*
 * Keeps the 3D rendering state of each image in a data view in step with its source series, and
 * resets that state to defaults when the series changes. The constructor hooks a listener on the
 * view; that listener and enableListeners give each image a DataSentry on its series and a
 * snapshot of its orientation, both kept in maps keyed by the image node. Series aspect changes
 * arrive in occurred, which looks up the image whose sentry fired and runs the matching reset. The
 * static getters create any missing Render3D, Geometry, Volume, Series or BasePlane dataset and
 * attach it, so resets can write through them without null checks.
 */
using System;
using lornevia.data.model;
using lornevia.toolkit.utility;
using lornevia.imaging;
using lornevia.core;
using lornevia.data;
using lornevia.imaging.volume;

namespace lornevia.application.imaging.utilities
{
    public class Resetter : StateChangeListener {
	/// <summary>
	/// Attribute tags used as keys into the image, Render3D, geometry, base plane, volume and
	/// presentation datasets.
	/// </summary>
	private const int SeriesTag = 537350400;
	private const int Render3DTag = 537350401;
	private const int GeometryTag = 537350402;
	private const int VolumeTag = 537350403;
	private const int SlabThicknessTag = 537350407;
	private const int BasePlaneTag = 537350408;
	private const int CenterTag = 537350422;
	private const int NormalDirectionTag = 537350423;
	private const int ViewDirectionTag = 537350424;
	private const int XmYmTag = 537350290;
	private const int XpYpTag = 537350291;
	private const int VolumeDataTag = 537350752;
	private const int ClassificationSetTag = 537350757;
	private const int BinaryClipLowerUpperBoundTag = 537350762;
	private const int BinaryClipCurrentLowerUpperBoundTag = 537350763;
	private const int VOIGLTrafoTag = 536940648;
	private const int AnnotationTextTag = 536940650;
	private const int VOITransformTag = 2634000;
	private const int HeightTag = 2621456;
	private const int WidthTag = 2621457;
	private const int RampSizeTag = 2621488;
	private const int DisplayedAreaTag = 7340122;
	private const int ResolutionXYTag = 7340114;
	private const int ResolutionNMTag = 7340115;
	private const int SlabSizeRangeTag = 7340289;
	private const int DescriptorTag = 7340097;
	private const int FillTag = 7340098;

	/// <summary>
	/// Keys into a series' aspects for this context; occurred switches on them, and the reset
	/// methods read their values.
	/// </summary>
	private const int ViewWidgetAspect = 1;
	private const int SeriesPixspacingAspect = 3;
	private const int SeriesCornersAspect = 5;
	private const int HeightAspect = 12;
	private const int WidthAspect = 13;

	/// <summary>
	/// Both flags feed getImageMatrix and resetOrientation; set them through the setters below so
	/// geometry is recomputed.
	/// </summary>
	public bool alignToStack = false;
	public bool feetFirst = true;
	public Matrix acqMatrix = Matrix.identity();

	public virtual bool isAlignedToStack() {
	    return alignToStack;
	}
	/// <summary>
	/// Resets geometry only when the value really changes, so setting the same value again leaves
	/// the current geometry alone.
	/// </summary>
	public virtual void setAlignedToStack( bool value ) {
	    if( value != alignToStack ) {
		alignToStack = value;
		resetAllGeometry();
	    }
	}
	public virtual bool isFeetFirstViewDirection() {
	    return feetFirst;
	}
	public virtual void setFeetFirstViewDirection( bool value ) {
	    if( value != feetFirst ) {
		feetFirst = value;
		resetAllGeometry();
	    }
	}
	public Renderer3D renderer3D = null;
	public DataView renderView = null;
	/// <summary>
	/// Maps each image node to the DataSentry watching its series; getImage searches it by value to
	/// go from a sentry back to its image.
	/// </summary>
	public java.util.HashMap sentryMap;

	private DataSource.ChangeListener dataViewChanged;

	/// <summary>
	/// Keeps the sentry and orientation maps in step with images added to or removed from the view,
	/// mirroring what enableListeners does for images present at start.
	/// </summary>
	public class DataViewChangeListener : DataSource.ChangeListener {
	    private Resetter owner;

	    public DataViewChangeListener( Resetter owner ) {
		this.owner = owner;
	    }

	    public virtual void occurred( DataSource source, DataSource.ChangeEvent @event ) {
		for( int j=0; j < @event.size(); j++ ) {
		    DataSource.Change change = @event.get( j );
		    DataNode node = change.node();
		    if( change.transition() == StateTransition.Added ) {
			ImageOrientationInfo info = new ImageOrientationInfo(node);
			owner.imageOrientationMap.put(node,info);
			// The orientation snapshot is taken first, before the sentry relays, so it reflects
			// the base plane as the image arrived.
			DataSentry ss = new DataSentry( Resetter.getSeries( node ) );
			ss.addListener( owner );
			owner.sentryMap.put( node, ss );
			ss.relay( owner.context() );
		    } else if( change.transition() == StateTransition.Removed ) {
			DataSentry ss = (DataSentry) owner.sentryMap.get( node );
			ss.removeListener( owner );
			owner.sentryMap.remove( node );
			owner.imageOrientationMap.remove(node);
		    }
		}
	    }
	}

	/// <summary>
	/// The view listener is registered before enableListeners builds the maps, and images already
	/// in the view are picked up by the loop in enableListeners.
	/// </summary>
	public Resetter( Renderer3D renderer3D, DataView renderView ) {
	    dataViewChanged = new DataViewChangeListener( this );
	    this.renderer3D = renderer3D;
	    this.renderView = renderView;
	    renderView.addListener( dataViewChanged );
	    enableListeners();
	}

	public virtual Context context() {
	    return renderer3D.context();
	}

	/// <summary>
	/// Lazily creates and attaches the Render3D dataset, so calling any getter below can add
	/// datasets to the image.
	/// </summary>
	public static DataSet getRender3D( DataSet image ) {
	    DataSet render3D = image.getDataSetAt( Render3DTag, 0, null );
	    if( render3D == null ) {
		render3D = ContextBroker.infospace().createDataSet( "volume:Render3D" );
		image.setAt( Render3DTag, 0, render3D );
	    }
	    return render3D;
	}
	public static DataSet getGeometry( DataSet image ) {
	    DataSet render3D = getRender3D( image );
	    DataSet geometry = render3D.getDataSetAt( GeometryTag, 0, null );
	    if( geometry == null ) {
		geometry = ContextBroker.infospace().createDataSet( "volume:Geometry" );
		render3D.setAt( GeometryTag, 0, geometry );
	    }
	    return geometry;
	}
	public static DataSet getVolume( DataSet image ) {
	    DataSet render3D = getRender3D( image );
	    DataSet volume = render3D.getDataSetAt( VolumeTag, 0, null );
	    if( volume == null ) {
		// Created with the same dataset type as the series, but stored under the volume tag.
		volume = ContextBroker.infospace().createDataSet( "volume:Series" );
		render3D.setAt( VolumeTag, 0, volume );
	    }
	    return volume;
	}
	public static DataSet getSeries( DataSet image ) {
	    DataSet render3D = getRender3D( image );
	    DataSet series = render3D.getDataSetAt( SeriesTag, 0, null );
	    if( series == null ) {
		series = ContextBroker.infospace().createDataSet( "volume:Series" );
		render3D.setAt( SeriesTag, 0, series );
	    }
	    return series;
	}
	public static DataSet getBasePlane( DataSet image ) {
	    DataSet geometry = getGeometry( image );
	    DataSet basePlane = geometry.getDataSetAt( BasePlaneTag, 0, null );
	    if( basePlane == null ) {
		basePlane = ContextBroker.infospace().createDataSet( "volume:BasePlane" );
		geometry.setAt( BasePlaneTag, 0, basePlane );
	    }
	    return basePlane;
	}

	/// <summary>
	/// Orientation snapshot per image node; resetOrientation overwrites the base plane directions,
	/// so this copy keeps the directions an oblique image arrived with.
	/// </summary>
	public java.util.HashMap imageOrientationMap = null;

	/// <summary>
	/// Replaces both maps, then registers one sentry per image and relays it into this renderer's
	/// context.
	/// </summary>
	public virtual void enableListeners() {
	    sentryMap = new java.util.HashMap();
	    imageOrientationMap = new java.util.HashMap();
	    for( int j=0; j < renderView.length(0); j++ ) {
		DataNode image = renderView.image( new DataPoint( j ) );
		ImageOrientationInfo info = new ImageOrientationInfo(image);
		imageOrientationMap.put(image,info);
		DataSentry ss = new DataSentry( getSeries(image) );
		ss.addListener( this );
		sentryMap.put( image, ss );
		ss.relay( context() );
	    }
	}

	/// <summary>
	/// Normalizes the view type to upper case for the three named planes; any other stored value is
	/// kept as it is.
	/// </summary>
	private sealed class ImageOrientationInfo {
	    private string viewType;
	    private Matrix matrix = null;
	    public ImageOrientationInfo(DataSet image) {
		viewType = image.getStringAt(XRefReformat.Model.viewType,0,"OBLIQUE");
		if( viewType.Equals("CORONAL", StringComparison.OrdinalIgnoreCase) )
		    viewType = "CORONAL";
		else if( viewType.Equals("SAGITTAL", StringComparison.OrdinalIgnoreCase) )
		    viewType = "SAGITTAL";
		else if( viewType.Equals("AXIAL", StringComparison.OrdinalIgnoreCase) )
		    viewType = "AXIAL";

		// For oblique views, the orientation is rebuilt from the stored normal and view direction.
		// When either is missing from the base plane, no matrix is recorded.
		if( viewType.Equals("OBLIQUE") ) {
		    DataSet basePlane = Resetter.getBasePlane( image );
		    if( basePlane.get( NormalDirectionTag ) == null || basePlane.get( ViewDirectionTag ) == null )
			return;
		    Vector normal = new Vector( (double[]) basePlane.get( NormalDirectionTag ).toArray() );
		    Vector v = new Vector( (double[]) basePlane.get( ViewDirectionTag ).toArray() );
		    // The cross product of view direction and normal gives the in-plane axis that, with
		    // the view direction, defines the oblique matrix.
		    Vector y = v.vectorproduct( normal );
		    matrix = new Matrix( y, v );
		}
	    }
	    public string getViewType() {
		return viewType;
	    }
	    public Matrix getMatrix() {
		return matrix;
	    }
	}

	/// <summary>
	/// Detaches this object from each image's sentry and drops the sentry map; enableListeners must
	/// run again to rebuild it.
	/// </summary>
	public virtual void disableListeners() {
	    for( int j=0; j < renderView.length(0); j++ ) {
		DataNode image = renderView.image( new DataPoint( j ) );
		DataSentry ss = (DataSentry) sentryMap.get( image );
		ss.removeListener( this );
	    }
	    sentryMap.clear();
	    sentryMap = null;
	}

	/// <summary>
	/// Each flag makes its reset run at most once per event, even when the event carries several
	/// aspect changes of the same kind.
	/// </summary>
	public virtual void occurred( object source, StateChangeEvent @event ) {
	    bool resettedGeometry = false;
	    bool resettedGLTrafos = false;
	    bool resettedBinaryClip = false;

	    for( int j=0; j < @event.size(); j++ ) {
		if( @event.get( j ) is AspectStateChange ) {
		    AspectStateChange a = ( AspectStateChange ) @event.get( j );
		    DataNode image = getImage( (DataSentry) source );
		    if( image == null )
			continue;
		    // The binary clip is cleared only for changes made in this renderer's own context.
		    if( a.context() == context() && !resettedBinaryClip ) {
			resettedBinaryClip = true;
			resetVolumeBinaryClip(image);
		    }
		    switch(a.tag() ) {
		    // A change in corners or pixel spacing alters the volume's extent, so the whole
		    // geometry is recomputed.
		    case SeriesCornersAspect:
		    case SeriesPixspacingAspect:
			if( !resettedGeometry ) {
			    resettedGeometry = true;
			    resetGeometry(image);
			}
			break;
		    // A change in height or width rebuilds the volumes and recopies and rescales the GL
		    // transforms.
		    case HeightAspect:
		    case WidthAspect:
			if( !resettedGLTrafos ) {
			    resettedGLTrafos = true;
			    resetVolumes(image);
			    resetGLTrafos(image);
			}
			break;
		    }
		}
	    }
	}

	/// <summary>
	/// Linear search of the view for the image whose sentry is this exact instance; returns null
	/// when none matches.
	/// </summary>
	public virtual DataNode getImage( DataSentry sentry ) {
	    for( int j=0; j < renderView.length(0); j++ ) {
		DataNode image = renderView.image( new DataPoint( j ) );
		if( sentry == sentryMap.get( image ) ) {
		    return image;
		}
	    }
	    return null;
	}

	public virtual DataPoint getPoint( DataSentry sentry ) {
	    return getPoint(getImage(sentry));
	}

	public virtual DataPoint getPoint( DataSet image ) {
	    DataPoint point = null;
	    for( int j=0; j < renderView.length(0); j++ ) {
		point = new DataPoint(j);
		if( image == renderView.image(point) )
		    break;
	    }
	    return point;
	}

	/// <summary>
	/// Returns a new array of the current sentries.
	/// </summary>
	public virtual DataSentry[] getSentries() {
	    java.util.Collection values = sentryMap.values();
	    return (DataSentry[]) values.toArray( new DataSentry[0] );
	}

	/// <summary>
	/// Runs the three resets in turn for every image in the view.
	/// </summary>
	public virtual void resetAll() {
	    resetAllVolumeBinaryClip();
	    resetAllGeometry();
	    resetAllVOIGLTrafo();
	}

	public virtual void resetAllVolumeBinaryClip() {
	    for( int j=0; j < renderView.length(0); j++ ) {
		DataNode image = renderView.image( new DataPoint( j ) );
		resetVolumeBinaryClip( image );
	    }
	}
	/// <summary>
	/// Removing both bounds clears any binary clipping set on the volume.
	/// </summary>
	public virtual void resetVolumeBinaryClip( DataSet image ) {
	    DataSet volume = getVolume( image );
	    volume.remove( BinaryClipLowerUpperBoundTag );
	    volume.remove( BinaryClipCurrentLowerUpperBoundTag );
	}

	public virtual void resetAllGeometry() {
	    for( int j=0; j < renderView.length(0); j++ ) {
		resetGeometry( renderView.image( new DataPoint( j ) ) );
	    }
	}
	/// <summary>
	/// Order matters: resetDisplayedArea reads the width, height and ramp size that resetImageSize
	/// has just written.
	/// </summary>
	public virtual void resetGeometry( DataSet image ) {
	    center( image );
	    resetImageSize( image );
	    resetDisplayedArea(image);
	    resetOrientation(image);
	    resetThickness(image);
	}

	public virtual void resetAllVOIGLTrafo() {
	    for( int j=0; j < renderView.length(0); j++ ) {
		resetGLTrafos( renderView.image( new DataPoint( j ) ) );
	    }
	}
	/// <summary>
	/// Copies the transforms first and then scales them, so scaling works on the freshly copied
	/// values.
	/// </summary>
	public virtual void resetGLTrafos( DataSet image ) {
	    copyGLTrafos( image, new int [] {
		VOIGLTrafoTag, VOITransformTag
	    } );
	    scaleGLTrafos( image );
	}
	public virtual void scaleGLTrafos( DataSet image ) {
	    renderer3D.scaleGLTrafos( renderView, getPoint( image ) );
	}

	/// <summary>
	/// Returns the length of the diagonal between the two corners stored in the bounds array, in
	/// pixels, truncated; for example corners {0,0,0,30,40,0} with spacing 0.5 give a diagonal of
	/// 50 and a size of 100.
	/// </summary>
	public virtual int size( double[] bounds, double pixsz ) {
	    Vector temp = new Vector(
		bounds[0] - bounds[3],
		bounds[1] - bounds[4],
		bounds[2] - bounds[5] );
	    return (int)( temp.magnitude() / pixsz );
	}

	/// <summary>
	/// Sets the base plane center to the midpoint of the two series corners, e.g. {0,0,0,10,20,30}
	/// gives (5,10,15); does nothing if the corners aspect is missing.
	/// </summary>
	public virtual void center( DataSet image ) {
	    DataSet series = getSeries( image );
	    if( series.aspects(context()) == null )
		return;
	    if( series.aspects(context()).get( SeriesCornersAspect ) == null )
		return;
	    double[] corners = (double[]) series.aspects(context()).get( SeriesCornersAspect );
	    Vector c = new Vector(
		0.5 * ( corners[0] + corners[3] ),
		0.5 * ( corners[1] + corners[4] ),
		0.5 * ( corners[2] + corners[5] ) );
	    DataSet basePlane = getBasePlane( image );
	    basePlane.set( CenterTag, Vector.toArray( c ) );
	}

	/// <summary>
	/// Makes the image square, with both sides equal to the corner diagonal in pixels, so any
	/// orientation of the plane fits the volume.
	/// </summary>
	public virtual void resetImageSize( DataSet image ) {
	    DataSet series = getSeries( image );
	    if( series.aspects(context()) == null )
		return;
	    if( series.aspects(context()).get( SeriesCornersAspect ) == null )
		return;
	    if( series.aspects(context()).get( SeriesPixspacingAspect ) == null )
		return;
	    double[] corners = (double[]) series.aspects(context()).get( SeriesCornersAspect );
	    double pixsz = ((double[]) series.aspects(context()).get( SeriesPixspacingAspect ))[ 0 ];
	    int resolution = size( corners, pixsz );
	    // A zero or negative size, such as coincident corners, leaves the image size unchanged.
	    if( resolution <=0 )
		return;
	    image.beginUpdate();
	    image.set( WidthTag, new short [] { (short)resolution } );
	    image.set( HeightTag, new short [] { (short)resolution } );
	    // Spacing is taken from the first pixel-spacing value and used for both axes.
	    image.set( RampSizeTag, new double[] { pixsz, pixsz } );
	    image.endUpdate();
	}

	/// <summary>
	/// Resets the presentation's displayed area to the image's full width and height, using 256 for
	/// a missing value, with zero offsets and the ramp size as slab size range.
	/// </summary>
	public virtual void resetDisplayedArea( DataSet image ) {
	    DataPoint point = getPoint( image );
	    DataSet presentationT = renderView.presentation(point).getDataSetAt( DisplayedAreaTag, 0 );
	    presentationT.beginUpdate();
	    presentationT.set( ResolutionXYTag, new int [] { 1, 1 } );
	    presentationT.set( ResolutionNMTag, new int [] {
		image.getIntAt( WidthTag, 0, 256 ),
		image.getIntAt( HeightTag, 0, 256 ) } );
	    presentationT.set( XmYmTag, new float[]{ 0f, 0f } );
	    presentationT.set( XpYpTag, new float[]{ 0f, 0f } );
	    presentationT.set( SlabSizeRangeTag, image.get( RampSizeTag ).toArray() );
	    presentationT.endUpdate();

	    DataSet presentationA = null;
	    // The annotation dataset is updated only if the presentation has one; otherwise null is
	    // passed to correlate.
	    if( ((DataSet) renderView.presentation( point )).get( AnnotationTextTag ) != null ) {
		presentationA = renderView.presentation(point).getDataSetAt( AnnotationTextTag, 0 );
		if( presentationA != null ) {
		    presentationA.setAt( DescriptorTag, 0, "N");
		    presentationA.setAt( FillTag, 0, 0);
		}
	    }

	    GeomTrafo.correlate(presentationT,presentationA);
	}

	/// <summary>
	/// Oblique images use the snapshot matrix; the three named planes use fixed axes, mirrored in x
	/// for coronal and axial when feetFirst is false. Sagittal ignores feetFirst, and an image with
	/// no snapshot or another view type gives null.
	/// </summary>
	private Matrix getImageMatrix( DataSet image ) {
	    ImageOrientationInfo info = (ImageOrientationInfo) imageOrientationMap.get(image);
	    if(info == null ) return null;
	    string viewType = info.getViewType();
	    Matrix M = null;
	    if( viewType.Equals("OBLIQUE") ) {
		M = info.getMatrix();
	    } else if( viewType.Equals("CORONAL") ) {
		if( feetFirst )
		    M = new Matrix( new Vector( 1, 0, 0 ), new Vector( 0, 0, -1 ) );
		else
		    M = new Matrix( new Vector( -1, 0, 0 ), new Vector( 0, 0, -1 ) );
	    } else if( viewType.Equals("SAGITTAL") ) {
		M = new Matrix( new Vector( 0, 1, 0 ), new Vector( 0, 0, -1 ) );
	    } else if( viewType.Equals("AXIAL") ) {
		if( feetFirst )
		    M = new Matrix( new Vector( 1, 0, 0 ), new Vector( 0, 1, 0 ) );
		else
		    M = new Matrix( new Vector( -1, 0, 0 ), new Vector( 0, 1, 0 ) );
	    }
	    return M;
	}
	/// <summary>
	/// With a null matrix the base plane is left as it is; otherwise row 1 becomes the view
	/// direction and row 2 the normal.
	/// </summary>
	public virtual void resetOrientation( DataSet image ) {
	    Matrix M = getImageMatrix( image );
	    if( M == null )
		return;
	    // Aligning to the stack multiplies the view matrix by the acquisition matrix before the
	    // rows are read.
	    if( alignToStack )
		M = Matrix.multiply( M, acqMatrix );

	    DataSet basePlane = getBasePlane( image );
	    basePlane.beginUpdate();
	    basePlane.set( ViewDirectionTag, Vector.toArray( M.row( 1 ) ) );
	    basePlane.set( NormalDirectionTag, Vector.toArray( M.row( 2 ) ) );
	    basePlane.endUpdate();
	}

	/// <summary>
	/// Sets the slab thickness back to zero.
	/// </summary>
	public virtual void resetThickness( DataSet image ) {
	    DataSet geometry = getGeometry( image );
	    geometry.set(SlabThicknessTag, new double[] { 0 } );
	}

	/// <summary>
	/// The volume tag may hold several datasets; each one loses its volume data and gets a new,
	/// empty classification.
	/// </summary>
	public virtual void resetVolumes( DataNode image ) {
	    DataSet render3D = getRender3D( image );
	    DataSet[] volumes = (DataSet[]) render3D.get( VolumeTag ).toArray();
	    for( int j=0; j < volumes.Length; j++ ) {
		volumes[j].remove( VolumeDataTag );
		DataSet classification = ContextBroker.infospace().createDataSet( "volume:Classification" );
		volumes[j].set( ClassificationSetTag, classification );
	    }
	}

	/// <summary>
	/// Copies the listed attributes from the presentation of the first item in the series' widget
	/// view into this view's presentation for the image; stops if there is no widget or
	/// presentation.
	/// </summary>
	public virtual void copyGLTrafos( DataSet image, int[] glTags ) {
	    DataSet series = getSeries( image );
	    DataView widget = (DataView) (series.aspects(context()).get( ViewWidgetAspect ) );
	    if (widget == null ) return;
	    DataSet presentation = widget.presentation(new DataPoint(0));
	    if( presentation == null ) return;

	    DataSet presentationT = renderView.presentation( getPoint( image ) );
	    for( int j=0; j < glTags.Length; j++ ) {
		copyAttribute( presentationT, presentation, glTags[j] );
	    }
	}

	/// <summary>
	/// Makes the target match the source for this tag: a copy of the attribute when the source has
	/// it, otherwise removal from the target.
	/// </summary>
	public static void copyAttribute( DataSet to, DataSet from, int tag ) {
	    if( from.contains( tag ) ) {
		to.set( (DataAttribute) from.get(tag).copy() );
	    } else {
		if( to.contains( tag ) ) {
		    to.remove( tag );
		}
	    }
	}
    }
}
