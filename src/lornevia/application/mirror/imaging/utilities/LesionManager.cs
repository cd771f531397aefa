/*
 * Finds, counts, numbers and deletes lesion measurement graphics stored as graphic annotation
 * entries inside the presentations of a data view, and announces lesion additions, changes and
 * removals to registered listeners. Lookups walk each presentation's tag 7340033 entries, match
 * them by layer id and by RECIST, crosshair, non-target or contour kind, then read each graphic's
 * lesion number from tag 536940699 (contours use ContourUtils.getContourNumber). The add, modify
 * and remove methods store nothing; they build a LesionEvent that raiseEvent hands to every
 * listener in the multicaster. A settings DataSet arrives through the model port, is completed
 * from a cached template and given to a DataDomainSentry. The trial manager, when bound, overrides
 * the RECIST and crosshair limits and sets the valid value ranges.
 */
using System;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.util;
using lornevia.application.core.utilities;

namespace lornevia.application.mirror.imaging.utilities
{

/// <summary>This class manages access to lesion objects.</summary>
public class LesionManager: lornevia.core.Actor, lornevia.core.Portal, lornevia.data.model.Context
{
/// <summary>
/// Defines two ports: MODEL for DataSet wires and LESIONINTERACTOR for KernelInteractor wires. The
/// portal must exist, and modelPortSink must be built, before the listener is added to the MODEL
/// port, so ListenerImpl hears every later setModel connection. maxLesions comes from the
/// MaximumLesions preference, 10 when unset. trialManager stays null unless "#TrialManager" is
/// bound. In that case the max-number methods fall back to maxLesions and the is...Valid checks
/// accept any value.
/// </summary>
public LesionManager()
{
   Port.Definition[] modelPortTypes = new Port.Definition[ 2 ];
   modelPortTypes[ 0 ] = new Port.Definition( LesionManager.MODEL, true, 1, new java.lang.Class[ 1 ] { java.lang.Class.FromType( typeof(DataSet) ) } );
   modelPortTypes[ 1 ] = new Port.Definition( LesionManager.LESIONINTERACTOR, false, int.MaxValue, new java.lang.Class[ 1 ] { java.lang.Class.FromType( typeof(lornevia.imaging.viewer.KernelInteractor) ) } );

   this.portal = new PortalImpl( this, modelPortTypes );

   lesionComparator = new ComparatorImpl(this);

   modelPortSink = new ListenerImpl(this);

   model = new DataDomainSentry(new QualifierImpl(this));

   logger = Log.getLogger( this );

   portal.port( LesionManager.MODEL ).addListener( modelPortSink );

   imagingContext = (ImagingContext)ContextBroker.bindToObject( "#ImagingContext" );

   maxLesions = Preference.getInt( java.lang.Class.FromType( GetType() ), "MaximumLesions", 10 );

   trialManager = null;
   if( ContextBroker.isBound( "#TrialManager" ) )
       trialManager = (lornevia.application.mirror.data.utilities.TrialManager) ContextBroker.bindToObject( "#TrialManager" );

   currentLesion = 0;
}

/// <summary>
/// The Portal members pass straight through to the PortalImpl built in the constructor.
/// </summary>
public virtual java.util.Iterator ports() { return portal.ports(); }

public virtual Port port(  String name ) { return portal.port( name ); }

public virtual void addPort(  Port.Definition defn ) { portal.addPort( defn ); }

public virtual bool containsPort(  String role ) { return portal.containsPort( role ); }

public virtual void clear() { portal.clear(); }

public virtual void addListener(  Portal.Listener listener ) { portal.addListener( listener ); }

public virtual void removeListener(  Portal.Listener listener ) { portal.removeListener( listener ); }

///<summary>Returns the <code>DataSet</code> that contains a model of the
/// lesion manager, as connected to the lesion model port.  <p>
/// If none is connected, null is returned.</summary>
///<returns>
///the lesion manager model, or null
///</returns>

 
public virtual DataSet getModel()
{
   // Only pin 0 is read, and its wire is cast to DataSet; an empty port gives null.
   Port modelPort = port( MODEL );
   return modelPort.count() > 0? (DataSet) modelPort.pin( 0 ).wire(): null;
}

///<summary>Sets the <code>DataSet</code> that contains a model of the
/// lesion manager.</summary>
///<param name="model">
///a lesion manager data set
///</param>

public virtual void setModel(  DataSet model )
{
   // Setting the same instance again returns early. Otherwise the old set is disconnected before
   // the new one is connected. Passing null only disconnects the current set.
   DataSet currentModel = getModel();

   if( currentModel == model )
      return;

   if( currentModel != null )
      port( LesionManager.MODEL ).disconnect( currentModel );

   if( model != null )
      port( LesionManager.MODEL ).connect( model );
}

/// <summary>
/// Nothing is stored here; the arguments travel unchanged inside the event to the listeners, and
/// the same holds for modifyLesion.
/// </summary>
public virtual void addLesion(  DataView dataView, DataSet graphicAnnotation, DataSet graphic )
{
   raiseEvent( new LesionManager.LesionAddedEvent( this, dataView, graphicAnnotation, graphic ) );
}

public virtual void modifyLesion(  DataView dataView, DataSet graphicAnnotation, DataSet graphic )
{
   raiseEvent( new LesionManager.LesionModifiedEvent( this, dataView, graphicAnnotation, graphic ) );
}

public virtual void removeLesion(  DataView dataView, DataSet graphicAnnotation, DataSet graphic )
{
   // -1 equals MeasurementType.none and marks an unclassified graphic; if no test below matches,
   // no event is raised.
   int measurementType = -1;
   int lesionNumber = 0;
   // setID stays empty except for MPR images, where it becomes the view name of the image stored
   // under context aspect 806 of the graphic (see getContour).
   string setID = "";

   DataNode image = (DataNode) graphic.aspects( LesionManager.contextAspect ).get( 806 );
   if( ImageUtils.isMPRImage( image ) )
       setID = ImageUtils.viewName( image );

   string layerId = graphicAnnotation.getStringAt( 7340034, 0, "" );

      
   // The tests run in this order and the first match wins, so a graphic passing both isLesion and
   // isContour is reported as recist. Only contours take their number from
   // ContourUtils.getContourNumber; the others read tag 536940699 with 0 as default.
   if( ContourUtils.isLesion( graphicAnnotation, graphic ) ) 
   {
      measurementType = LesionManager.MeasurementType.recist;
      lesionNumber = graphic.getIntAt( 536940699, 0, 0 );
   }
   else if( ContourUtils.isCrosshair( graphicAnnotation, graphic ) )
   {
      measurementType = LesionManager.MeasurementType.crosshair;
      lesionNumber = graphic.getIntAt( 536940699, 0, 0 );
      
   }
   else if( ContourUtils.isNonTarget( graphicAnnotation, graphic ) ) 
   {
      measurementType = LesionManager.MeasurementType.nontarget;
      lesionNumber = graphic.getIntAt( 536940699, 0, 0 );
   }
   else if( ContourUtils.isContour( graphicAnnotation, graphic ) ) 
   {
      measurementType = LesionManager.MeasurementType.volume;
      lesionNumber = ContourUtils.getContourNumber( graphic );
   }

   if( measurementType != -1 )
    removeLesion( dataView, layerId, measurementType, lesionNumber, setID );
}

/// <summary>
/// Raises the removal event directly from already known values, with no DataSets involved.
/// </summary>
public virtual void removeLesion(  DataView dataView, String layerId, int measurementType, int lesionNumber, String setID ) { raiseEvent( new LesionManager.LesionRemovedEvent( this, dataView, layerId, measurementType, lesionNumber, setID ) ); }

public virtual void removeAllLesions(  DataView dataView, String userName, int measurementType ) { raiseEvent( new LesionManager.LesionAllRemovedEvent( this, dataView, userName, measurementType ) ); }

public virtual void updateLesions( DataView dataView ) { raiseEvent( new LesionManager.LesionAllChangedEvent( this, dataView ) ); }

/// <summary>
/// Returns the first tag 7340033 entry whose layer id equals layerId and whose kind matches. An
/// unknown lesionGraphicType is logged and gives null, even when create is true.
/// </summary>
public static DataSet findGraphicAnnotation(  DataSet presentationState, String layerId, int lesionGraphicType, bool create )
{
   string graphicAnnotationType = ContourUtils.graphicAnnotationTypeToDescription( lesionGraphicType );
   if( graphicAnnotationType == null )
   {
      Log.getLogger( java.lang.Class.FromType( typeof( LesionManager ) ) ).error( "unsupported graphic type" );
      return null;
   }

   DataSet result = null;

   if( presentationState.sizeOf(7340033, 0) > 0 )
   {
      // Look for any graphic annotations.
      DataSet[] graphicAnnotations = (DataSet[]) presentationState.get( 7340033 ).toArray();
      for( int i = 0; i < graphicAnnotations.Length; ++i )
      {
         String matchedLayerId = graphicAnnotations[ i ].getStringAt( 7340034, 0, (string) null );
         if( layerId.Equals( matchedLayerId ) )
         {
            // A match on either the description string at tag 1695094784 or the private integer
            // type is enough, so an entry carrying only one of them is still found.
            if( ( graphicAnnotationType == graphicAnnotations[ i ].getStringAt( 1695094784, 0, (string) null ) ) || 
            ( ( graphicAnnotations[ i ].contains( lornevia.application.data.PrivateAttributes.graphicAnnotationType ) ) && 
            ( lesionGraphicType == graphicAnnotations[ i ].getIntAt( lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0 ) ) ))
            {
               result = graphicAnnotations[ i ];
               break;
            }
         }
      }
   }

   // If we didn't find anything and were asked to create
   // something, do so.

   if( result == null )
   {
      // The new entry gets the description, the private type and the layer id, and is appended
      // under tag 7340033, so the next call with the same arguments finds it instead of creating
      // another.
      if( create )
      {
         result = ContextBroker.infospace().createDataSet( Dicom.GraphicAnnotation );
         result.setAt( 1695094784, 0, graphicAnnotationType );
         result.setAt( lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0, lesionGraphicType );
         result.setAt( 7340034, 0, layerId );
         presentationState.add( 7340033, result );

         // search for a graphic layer with this name, if there is none, add one
         string quote = ( layerId != null && layerId.IndexOf( '\'' ) >= 0 ) ? "\"" : "'";
         // The quote is chosen so layerId fits inside the XPath string literal: a'b is written as
         // "a'b", and any other id is wrapped in single quotes. A graphic layer is added only when
         // select finds none with that name, so repeated creation keeps one layer per name.
         DataEntity[] foundGL = ((DataEntity) presentationState).select( ".//dicom:GraphicLayer[dicom:graphicLayer=" + quote + layerId + quote + "]" );
         if( (foundGL == null) || (foundGL.Length == 0) )
         {
             DataSet graphicLayer = ContextBroker.infospace().createDataSet( Dicom.GraphicLayer );
             graphicLayer.setAt( 7340034, 0, layerId );
             graphicLayer.setAt( 7340130, 0, 1 );
             graphicLayer.setAt( 7340135, 0, 65535 );
             graphicLayer.setAt( 7340135, 1, 65535 );
             graphicLayer.setAt( 7340135, 2, 65535 );
             presentationState.add( 7340128, graphicLayer );
         }
      }
   }

   return result;
}

/// <summary>
/// Unlike findGraphicAnnotation, this matches by user rather than exact layer. It compares
/// userName, ignoring case, with LayerUtils.getUserInfo of each layer id, and collects every
/// matching entry of the requested kind. A missing layer id reads as "". An unknown type returns
/// null rather than an empty list.
/// </summary>
public static java.util.ArrayList findAllGraphicAnnotations( DataSet presentationState, string userName, int lesionGraphicType )
{
   java.util.ArrayList graphicAnnotations = new java.util.ArrayList();

   string graphicAnnotationType = ContourUtils.graphicAnnotationTypeToDescription( lesionGraphicType );
   if( graphicAnnotationType == null )
   {
      Log.getLogger( java.lang.Class.FromType( typeof( LesionManager ) ) ).error( "unsupported graphic type" );
      return null;
   }

   if( presentationState.sizeOf(7340033, 0) > 0 )
   {
      // Look for any graphic annotations.
      DataSet[] annotations = (DataSet[]) presentationState.get( 7340033 ).toArray();
      for( int i = 0; i < annotations.Length; ++i )
      {
         String matchedLayer = annotations[ i ].getStringAt( 7340034, 0, "" );
         if( userName.Equals( LayerUtils.getUserInfo(matchedLayer), StringComparison.OrdinalIgnoreCase ) )
            if( ( graphicAnnotationType == annotations[ i ].getStringAt( 1695094784, 0, (string) null ) ) || 
                ( ( annotations[ i ].contains( lornevia.application.data.PrivateAttributes.graphicAnnotationType ) ) && 
                ( lesionGraphicType == annotations[ i ].getIntAt( lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0 ) ) ))
               graphicAnnotations.add( annotations[ i ] );
      }
   }

   return graphicAnnotations;
}

/// <summary>
/// Search for the DataSet that contains the given lesion identifier
/// in the given view.
/// </summary>
/// <param name="dataView">The data view to search.</param>
/// <param name="layerId">The graphic layer identifier.</param>
/// <param name="measurementType">The type of measurement.</param>
/// <param name="lesionId">The lesion identifier.</param>
/// <returns>The index of the found DataNode, or -1</returns>
public virtual int findImageIndex( DataView dataView, String layerId, int measurementType, int lesionId )
{
    // Returns the first index along dimension 0 whose presentation holds a match, so a lesion on
    // several images reports only the earliest. Annotations with no entries under tag 7340041 are
    // skipped before any kind test.
    if( layerId == null )
        return -1;

    for( int i = 0; i < dataView.length(0); ++i )
    {
        DataSet presentation = dataView.presentation( new DataPoint(i) );

        DataSet graphicAnnotation = null;
        
        for( int j = 0; (j < presentation.sizeOf(7340033, 0)) && (graphicAnnotation == null); ++j )
        {
            DataSet graphicAnnot = presentation.getDataSetAt( 7340033, j );

            String match = graphicAnnot.getStringAt( 7340034, 0, "" );
            if( ( layerId.Equals( match ) ) && ( graphicAnnot.sizeOf(7340041, 0) > 0 ) )
            {
                // RECIST, crosshair and non-target annotations are searched graphic by graphic for
                // the lesion number at tag 536940699. A graphic without that tag reads as 0, so a
                // lesionId of 0 matches it.
                if( ( ContourUtils.isLesion( graphicAnnot, null ) && measurementType == LesionManager.MeasurementType.recist ) ||
                    ( ContourUtils.isCrosshair( graphicAnnot, null ) && measurementType == LesionManager.MeasurementType.crosshair ) ||
                    ( ContourUtils.isNonTarget( graphicAnnot, null ) && measurementType == LesionManager.MeasurementType.nontarget ) )
                {
                    for( int k = 0; k < graphicAnnot.sizeOf(7340041); ++k )
                    {
                        DataSet graphic = graphicAnnot.getDataSetAt( 7340041, k );
                        int lesionNumber = graphic.getIntAt( 536940699, 0, 0 );
                        if( lesionNumber == lesionId )
                        {
                            graphicAnnotation = graphicAnnot;
                            break;
                        }
                    }
                }
                else if( measurementType == LesionManager.MeasurementType.volume )
                {
                    // Volume annotations are judged by their first graphic only, numbered through
                    // ContourUtils.getContourNumber.
                    DataSet graphic = graphicAnnot.getDataSetAt( 7340041, 0 );
                    if( ( ContourUtils.isContour( graphicAnnot, graphic ) ) &&
                        ( ContourUtils.getContourNumber( graphic ) == lesionId ) )
                    {
                        graphicAnnotation = graphicAnnot;
                        break;
                    }                
                } 
            }
        }

        if( graphicAnnotation != null )
            return i;
    }
    return -1;
}

/// <summary>
/// Uses the same matching as findImageIndex but returns the graphic itself. It walks
/// getAnnotatedPresentations(dataView), so null presentations and those without tag 7340033 are
/// skipped, and it stops at the first hit.
/// </summary>
public virtual DataSet findGraphic( DataView dataView, String layerId, int measurementType, int lesionId )
{
    if( layerId == null )
        return null;

    DataSet resultGraphic = null;

    java.util.ListIterator iter = getAnnotatedPresentations( dataView ).listIterator();
    while( iter.hasNext() && ( resultGraphic == null ) )
    {
        DataSet presentation = (DataSet) iter.next();

        for( int i = 0; (i < presentation.sizeOf( 7340033 ) && (resultGraphic == null)); ++i )
        {
            DataSet graphicAnnotation = presentation.getDataSetAt( 7340033, i );
            String matchedLayerId = graphicAnnotation.getStringAt( 7340034, 0, "" );
            if( ( layerId.Equals( matchedLayerId ) ) && ( graphicAnnotation.sizeOf(7340041, 0) > 0 ) ) 
            {
                if( ( ContourUtils.isLesion( graphicAnnotation, null ) && measurementType == LesionManager.MeasurementType.recist ) ||
                    ( ContourUtils.isCrosshair( graphicAnnotation, null ) && measurementType == LesionManager.MeasurementType.crosshair ) ||
                         ( ContourUtils.isNonTarget( graphicAnnotation, null ) && measurementType == LesionManager.MeasurementType.nontarget ) )
                {
                    for( int j = 0; j < graphicAnnotation.sizeOf(7340041); ++j )
                    {
                        DataSet graphic = graphicAnnotation.getDataSetAt( 7340041, j );
                        int lesionNumber = graphic.getIntAt( 536940699, 0, 0 );
                        if( lesionNumber == lesionId )
                        {
                            resultGraphic = graphic;
                            break;
                        }
                    }
                }
                else if( measurementType == LesionManager.MeasurementType.volume )
                {
                    DataSet graphic = graphicAnnotation.getDataSetAt( 7340041, 0 );
                    if( ( ContourUtils.isContour( graphicAnnotation, graphic ) ) &&
                        ( ContourUtils.getContourNumber( graphic ) == lesionId ) )
                    {
                        resultGraphic = graphic;
                        break;
                    }                
                } 
            }
        }
    }

    return resultGraphic;
}

/// <summary>
/// Lesion numbers come back as decimal strings, one per numbered graphic, with repeats across
/// presentations kept, then sorted numerically by ComparatorImpl. For MPR views only the current
/// slice is read.
/// </summary>
public virtual java.util.ArrayList getLesionList( Viewer viewer, string layerId, int graphicAnnotationType )
{
    java.util.ArrayList lesionList = new java.util.ArrayList();

    java.util.ListIterator iter = getAnnotatedPresentations( viewer ).listIterator();
    while( iter.hasNext() )
    {
        DataSet presentation = (DataSet) iter.next();
        DataSet graphicAnnotation = findGraphicAnnotation( presentation, layerId, graphicAnnotationType, false );

        if( (graphicAnnotation != null) && graphicAnnotation.contains( 7340041 ) && (graphicAnnotation.sizeOf( 7340041 ) > 0) )
        {
            DataSet[] graphics = (DataSet[]) graphicAnnotation.get( 7340041 ).toArray();
            for( int j = 0; j < graphics.Length; ++j )
                if( graphics[ j ].contains( 536940699 ) )
                {
                    int lesionNumber = graphics[ j ].getIntAt( 536940699, 0 );
                    lesionList.add( java.lang.Integer.toString( lesionNumber) );
                }
        } 
    }

    java.util.Collections.sort( lesionList, lesionComparator );

    return lesionList;
}

/// <summary>
/// Keeps presentations in data view order, dropping null ones and those that do not include tag
/// 7340033.
/// </summary>
public virtual java.util.List getAnnotatedPresentations( DataView dataView )
{
    java.util.List presentations = new java.util.ArrayList();

    for( int i = 0; i < dataView.length(0); ++i )
    {
        DataNode presentation = dataView.presentation( new DataPoint(i) );
        if( presentation != null )
            if( ( ((DataSet) presentation).includes( 7340033 ) ) )
                presentations.add( presentation );
    }

    return presentations;
}

/// <summary>
/// Gets the list of annotated presentations for the given viewer.
/// </summary>
/// <param name="viewer">The viewer.</param>
/// <returns>The list of annotated presentations.</returns>
public virtual java.util.List getAnnotatedPresentations( Viewer viewer )
{
    // When the first image is MPR, only the presentation at the DataIndexer offset is kept, so
    // lookups follow the visible slice; other views keep every annotated presentation. A missing
    // or empty data view gives an empty list.
    java.util.List presentations = new java.util.ArrayList();
    
    DataView dataView = getDataView( viewer );

    if( (dataView != null) && (dataView.length(0) > 0) )
    {
        DataNode image = dataView.image( new DataPoint(0) );
        if( ImageUtils.isMPRImage( image ) )
        {
            lornevia.application.imaging.utilities.DataIndexer indexer = new lornevia.application.imaging.utilities.DataIndexer( viewer );
            int sliceIndex = indexer.getOffset();
            DataNode presentation = dataView.presentation( new DataPoint( sliceIndex ) );
            if( ( presentation != null ) && ( ((DataSet) presentation).includes( 7340033 ) ) )
                presentations.add( presentation );
        }
        else
        {
            for( int i = 0; i < dataView.length(0); ++i )
            {
                DataNode presentation = dataView.presentation( new DataPoint( i ) );
                if( ( presentation != null ) && ( ((DataSet) presentation).includes( 7340033 ) ) )
                    presentations.add( presentation );
            }
        }
    }

    return presentations;
}

public virtual DataView getDataView( Viewer viewer, DataNode image )
{
    return getDataView( viewer );
}

/// <summary>
/// Resolves to the first data view of the viewer through ImageUtils.getFirstDataView.
/// </summary>
public virtual DataView getDataView( Viewer viewer )
{
    return ImageUtils.getFirstDataView( viewer );
}

/// <summary>
/// Null listeners are ignored. The multicaster is created on the first add and dropped again once
/// empty, so raiseEvent's null check also covers the no-listener case.
/// </summary>
public virtual void addListener( Listener listener )
{
   if( listener != null )
   {
      if( multicaster == null )
         multicaster = new EventMulticaster();

      multicaster.add( listener );
   }
}

public virtual void removeListener( Listener listener )
{
   if( (listener != null) && (multicaster != null) )
   {
      multicaster.remove( listener );

      if( multicaster.isEmpty() )
         multicaster = null;
   }
}

/// <summary>
/// Only types 5, 7 and 9 (the RECIST, crosshair and non-target cases of getMaximumLesions) are
/// read; any other type, or a null layerId, gives an empty list.
/// </summary>
public virtual java.util.ArrayList getLesionIds( DataView dataView, string layerId, int graphicAnnotationType )
{
    java.util.ArrayList lesionList = new java.util.ArrayList();

    if( layerId != null )
    {
        if( graphicAnnotationType == 5 ||
            graphicAnnotationType == 7 ||
            graphicAnnotationType == 9 )
        {
            java.util.ListIterator iter = getAnnotatedPresentations( dataView ).listIterator();
            while( iter.hasNext() )
            {
                DataSet presentation = (DataSet) iter.next();
                DataSet graphicAnnotation = findGraphicAnnotation( presentation, layerId, graphicAnnotationType, false );

                if( (graphicAnnotation != null) && graphicAnnotation.contains( 7340041 ) && (graphicAnnotation.sizeOf( 7340041 ) > 0) )
                {
                    DataSet[] graphics = (DataSet[]) graphicAnnotation.get( 7340041 ).toArray();
                    for( int j = 0; j < graphics.Length; ++j )
                        if( graphics[ j ].contains( 536940699 ) )
                        {
                            int lesionNumber = graphics[ j ].getIntAt( 536940699, 0 );
                            // Numbers of 0 or below are skipped. Each positive number is kept
                            // once, inserted before the first larger entry so the list stays
                            // ascending: reading 3, 1, 3, 2 gives [3], then [1, 3], no change,
                            // then [1, 2, 3].
                            if(lesionNumber > 0)
                            {
                                java.lang.Integer id = new java.lang.Integer(lesionNumber);
                                if(!lesionList.contains(id))
                                {
                                    int i=0;
                                    int size = lesionList.size();
                                    for (;  i < size;  ++i)
                                    {
                                        if(id.compareTo(lesionList.get(i))<0)
                                        {
                                            lesionList.add(i, id);
                                            break;
                                        }
                                    }
                                    if(i==size)
                                        lesionList.add(id);
                                }
                            } 
                        }
                } 
            }
        } 
    } 

    return lesionList;
}

/// <summary>
/// Returns true as soon as any annotation of that user and kind, in any annotated presentation, has
/// at least one graphic. A null userName or a type other than 5, 7 or 9 gives false.
/// </summary>
public virtual bool hasLesionsForUser( DataView dataView, string userName, int graphicAnnotationType )
{
    if( userName != null )
    {
        if( graphicAnnotationType == 5 ||
            graphicAnnotationType == 7 ||
            graphicAnnotationType == 9 )
        {
            java.util.ListIterator iter = getAnnotatedPresentations( dataView ).listIterator();
            while( iter.hasNext() )
            {
                DataSet presentation = (DataSet) iter.next();
                java.util.ArrayList graphicAnnotations = findAllGraphicAnnotations( presentation, userName, graphicAnnotationType );

                for( int i = 0; i < graphicAnnotations.size(); ++i )
                {
                    DataSet graphicAnnotation = (DataSet) graphicAnnotations.get( i );
                    if( (graphicAnnotation.contains( 7340041 )) && (graphicAnnotation.sizeOf(7340041) > 0) )
                    {
                        DataSet[] graphics = (DataSet[]) graphicAnnotation.get( 7340041 ).toArray();
                        if( graphics.Length > 0 )
                            return true;
                    }
                }
            }
        } 
    }

    return false;
}

/// <summary>
/// Proposes a free lesion number from the ascending list of getLesionList: one past the largest if
/// that is below the limit, otherwise the lowest gap from 1 upward, or 0 when none is free. With
/// [1, 2, 4] and limit 10 it returns 5. With limit 4 the scan steps 1 to 2 to 3, stops at 4 and
/// returns 3. With [1, 2, 3, 4] and limit 4 it reaches 5 and returns 0. An empty list gives 1.
/// </summary>
public virtual int getFirstLesionId( Viewer viewer, string layerId, int graphicAnnotationType )
{
    java.util.ArrayList lesionList = getLesionList( viewer, layerId, graphicAnnotationType );
    int max = getMaximumLesions( graphicAnnotationType );
    int firstLesion = 1;
    if( lesionList.size() > 0 )
    {
        string id = (string) lesionList.get( lesionList.size() - 1 );
        int largestLesionNumber = java.lang.Integer.valueOf( id ).intValue();
        if( largestLesionNumber < max )
            firstLesion = largestLesionNumber + 1;
        else
        {
            for( int i = 0; i < lesionList.size(); ++i )
            {
                id = (string) lesionList.get( i );
                int lesionNumber = java.lang.Integer.valueOf( id ).intValue();
                if( lesionNumber > firstLesion )
                    break;
                else
                    if( lesionNumber == firstLesion )
                    firstLesion++;
            }
            if( firstLesion > max )
                firstLesion = 0;
        }
    }

    return firstLesion;
}

/// <summary>
/// On an MPR image only the current image's presentation is searched. Otherwise images are tried in
/// data view order and the first contour found is returned, or null.
/// </summary>
public virtual DataSet getContour(  DataView dataView, String layerId, int contourNumber, Viewer viewer, DataNode currentImage )
{
   DataSet contour = null;

   if( ImageUtils.isMPRImage( currentImage ) )
   {
       contour = getContour( viewer, currentImage, dataView.presentation( currentImage ), layerId, contourNumber );
   }
   else
   {
       for( int i = 0; i < dataView.length(0); ++i )
       {
          DataNode image = dataView.image( new DataPoint(i) );
          DataNode presentation = dataView.presentation( image );
          contour = getContour( viewer, image, presentation, layerId, contourNumber );
          if( contour != null )
          {
             break;
          }
       }
   }
   return contour;
}

/// <summary>
/// Matches on layer id, presence of tag 536940699, ContourUtils.isContour and contour number.
/// Before returning, it sets context aspects 800, 806 and 807 on the contour to its annotation,
/// image and presentation, and aspect 809 on the annotation to the viewer. removeLesion reads the
/// image back through aspect 806.
/// </summary>
public virtual DataSet getContour(  Viewer viewer, DataNode image, DataNode presentation, String layerId, int contourNumber )
{
    for( int i = 0; i < ((DataSet) presentation).sizeOf(7340033, 0); ++i )
    {
        DataSet graphicAnnotation = ((DataSet) presentation).getDataSetAt( 7340033, i );

        String matchedLayerId = graphicAnnotation.getStringAt( 7340034, 0, "" );
        if( !layerId.Equals( matchedLayerId ) || ( graphicAnnotation.sizeOf(7340041, 0) == 0 ) )
        {
            continue;
        }

        for( int j = 0; j < graphicAnnotation.sizeOf(7340041); ++j )
        {
            DataSet contour = graphicAnnotation.getDataSetAt( 7340041, j );

            if( contour.contains( 536940699 ) && ContourUtils.isContour( graphicAnnotation, contour ) && 
                ( ContourUtils.getContourNumber( contour ) == contourNumber ) )
            {
                // Create link from contour to parent
                contour.setAspect( LesionManager.contextAspect, 800, graphicAnnotation );
                contour.setAspect( LesionManager.contextAspect, 806, image );
                contour.setAspect( LesionManager.contextAspect, 807, presentation );

                graphicAnnotation.setAspect( graphicAnnotation, 809, viewer );

                return contour;
            }
        }
    }

    return null;
}

/// <summary>
/// Type 5 maps to the RECIST limit, 7 to crosshair and 9 to non-target; every other type has a
/// limit of 0.
/// </summary>
public virtual int getMaximumLesions( int graphicAnnotationType )
{
    switch( graphicAnnotationType )
    {
        case 5 :
            return getMaxNumRECIST();
        case 7 :
            return getMaxNumCrosshair();
        case 9 :
            return getMaxNumNonTarget();  
        default :
            return 0;
    }
}

/// <summary>
/// Counts every graphic carrying tag 536940699 across all presentations, so a number present on two
/// images counts twice, unlike getLesionIds, which keeps each number once.
/// </summary>
public static int getNumberOfLesions( DataView dataView, string layerId, int graphicAnnotationType )
{
    int num = 0;

    for( int i = 0; i < dataView.length(0); ++i )
    {
        DataSet presentation = dataView.presentation( new DataPoint(i) );
        DataSet graphicAnnotation = LesionManager.findGraphicAnnotation( presentation, layerId, graphicAnnotationType, false );

        if( (graphicAnnotation != null) && graphicAnnotation.contains( 7340041 ) && (graphicAnnotation.sizeOf( 7340041 ) > 0) )
        {
            DataSet[] graphics = (DataSet[]) graphicAnnotation.get( 7340041 ).toArray();
            for( int j = 0; j < graphics.Length; ++j )
                if( graphics[ j ].contains( 536940699 ) )
                    ++num;
        }
    }

    return num;
}

/// <summary>
/// currentLesion starts at 0 and is stored as given, with no range check.
/// </summary>
public virtual int getCurrentLesion() { return currentLesion; }

public virtual void setCurrentLesion( int currentLesion ) { this.currentLesion = currentLesion; }

/// <summary>
/// Non-target lesions always use maxLesions, with no trial override.
/// </summary>
public virtual int getMaxNumNonTarget() { return maxLesions; }

/// <summary>
/// A trial manager value wins when present; otherwise the MaximumLesions preference applies, and
/// getMaxNumCrosshair follows the same rule.
/// </summary>
public virtual int getMaxNumRECIST() 
{ 
    if( trialManager != null )
    {
        java.lang.Integer maxNum = trialManager.getMaxNumRECIST();
        if( maxNum != null )
            return maxNum.intValue();
    }

    return maxLesions;
}

public virtual int getMaxNumCrosshair() 
{ 
    if( trialManager != null )
    {
        java.lang.Integer maxNum = trialManager.getMaxNumCrosshair();
        if( maxNum != null )
            return maxNum.intValue();
    }

    return maxLesions;
}

/// <summary>
/// Each listener is called through occurred in turn, on the calling thread, in the order
/// invocations() returns; with no listeners nothing happens.
/// </summary>
private void raiseEvent(  LesionEvent e )
{
   if( multicaster != null )
   {
      java.util.EventListener[] listeners = multicaster.invocations();
      for( int i = 0; i < listeners.Length; ++i )
         ((Listener) listeners[ i ]).occurred( e );
   }
}

/// <summary>
/// Reads four consecutive values at tag 7340066 from index as x1, y1, x2, y2 of the image found by
/// DataModelUtil.getImageFromImage. It scales the differences by the pixel spacing ({1.0, 1.0}
/// passed as default) and returns the Euclidean distance. Points (10, 20) and (13, 24) with spacing
/// 0.5 give differences 1.5 and 2, so the length is 2.5.
/// </summary>
public static double getLength(DataNode image, DataNode presentation, DataSet graphic, int index)
{
    image = lornevia.application.data.utilities.DataModelUtil.getImageFromImage(image);
    double[] pixelSpacing = ImagingUtility.getPixelSpacing((DataSet) image, (DataSet) presentation, new double[]{1.0,1.0});
    double x1 = (graphic.getDoubleAt(7340066, index) - graphic.getDoubleAt(7340066, index + 2)) * pixelSpacing[0];
    double y1 = (graphic.getDoubleAt(7340066, index + 1) - graphic.getDoubleAt(7340066, index + 3)) * pixelSpacing[1];
    double v = java.lang.Math.sqrt(x1*x1+y1*y1);
    return v;
}

/// <summary>
/// Secondary capture and 3D images are refused only when MeasureUtils disallows measurements on
/// that kind; all other images pass.
/// </summary>
public virtual bool isMeasurementAllowedOnImage( DataNode image )
{
    if( ( lornevia.application.imaging.utilities.MeasureUtils.isSecondaryCaptureImage( (DataSet) image ) &&
        !lornevia.application.imaging.utilities.MeasureUtils.allowMeasurementsOnSC() ) ||
        ( lornevia.application.imaging.utilities.MeasureUtils.is3DImage( (DataSet) image ) && 
        !lornevia.application.imaging.utilities.MeasureUtils.allowMeasurementsOn3D() ) )
        return false;

    return true;
}

/// <summary>
/// Defaults to true when the model lacks the attribute; any non-zero stored integer means true and
/// 0 means false.
/// </summary>
public virtual bool isAssociateMPRLesionToPlane()
{   
    bool result = true;
    if( getModel().contains(LesionManager.Model.associateMPRLesionToPlane) )
    {
        int flag = (getModel().getIntAt( LesionManager.Model.associateMPRLesionToPlane, 0 ) == 0) ? 0: 1;
        result = flag != 0;
    }
    return result;
}

/// <summary>
/// MPR images are refused unless the model string differs from "false" in any letter case. A
/// missing value reads as "false", so MPR measurement is off by default, while non-MPR images
/// always pass.
/// </summary>
public virtual bool allowMeasurementsOnImage( DataNode image )
{
    if( ImageUtils.isMPRImage( image ) && 
        ( getModel().getStringAt( LesionManager.Model.allowMeasurementsOnMPR, 0, "false" ).Equals( "false", StringComparison.OrdinalIgnoreCase ) ) )
        return false;

    return true;
}

/// <summary>
/// When the annotation holds exactly one graphic, the whole annotation goes: its tag 7340034 value
/// is removed, then either all of tag 7340033 (if it was the only annotation) or just this entry.
/// Otherwise only the graphic and the tag 7340040 text entries with the same lesion number are
/// removed, between beginUpdate and endUpdate. A missing lesion number reads as -1 on both sides,
/// so such a graphic also takes text entries without a number.
/// </summary>
public virtual void deleteGraphic( DataView dataView, DataSet presentation, DataSet graphicAnnotation, DataSet graphic )
{
    if( graphicAnnotation.sizeOf(7340041) == 1 )
    {
        graphicAnnotation.remove( 7340034 );
        if( presentation.sizeOf(7340033) == 1 )
            presentation.remove( 7340033 );
        else
            presentation.remove( 7340033, graphicAnnotation );
    }
    else
    {
        graphicAnnotation.beginUpdate();
        graphicAnnotation.remove( 7340041, graphic );

        if( graphicAnnotation.sizeOf( 7340040, 0 ) > 0 )
        {
            int lesionNumber = graphic.getIntAt( 536940699, 0, -1 );
            DataSet[] textDataSets = (DataSet[]) graphicAnnotation.get( 7340040 ).toArray();
            for( int i = 0; i < textDataSets.Length; ++i )
                if( textDataSets[i].getIntAt( 536940699, 0, -1 ) == lesionNumber )
                    graphicAnnotation.remove( 7340040, textDataSets[i] );
        }

        graphicAnnotation.endUpdate();
    }
}

/// <summary>
/// Removes each annotation of the user and kind as in deleteGraphic's one-graphic case, without
/// looking at the graphics inside. The list is gathered before removal, so removing entries does
/// not disturb the loop.
/// </summary>
public virtual void deleteAllGraphic( DataView dataView, string userName, int graphicAnnotationType )
{
    java.util.ListIterator iter = getAnnotatedPresentations( dataView ).listIterator();
    while( iter.hasNext() )
    {
        DataSet presentation = (DataSet) iter.next();
        java.util.ArrayList graphicAnnotations = findAllGraphicAnnotations( presentation, userName, graphicAnnotationType );

        for( int i = 0; i < graphicAnnotations.size(); ++i )
        {
            DataSet graphicAnnotation = (DataSet) graphicAnnotations.get( i );
            if( graphicAnnotation != null )
            {
                graphicAnnotation.remove( 7340034 );

                if(presentation.sizeOf( 7340033 ) > 1)
                    presentation.remove( 7340033, graphicAnnotation );
                else
                    presentation.remove( 7340033 );
            }
        } 
    }
}

/// <summary>
/// Without a trial manager any value is valid. Otherwise each bound is checked only when set, and a
/// value equal to a bound passes: with min 10 and max 300, both 10 and 300 pass while 9.9 fails.
/// The crosshair and volume checks follow the same rule with their own bounds.
/// </summary>
public virtual bool isRECISTValid( double value )
{
    if( trialManager == null )
        return true;

    java.lang.Double minValue = trialManager.getMinRECISTValue();
    if( minValue != null && value < minValue.doubleValue() )
        return false;

    java.lang.Double maxValue = trialManager.getMaxRECISTValue();
    if( maxValue != null && value > maxValue.doubleValue() )
        return false;

    return true;
}

public virtual bool isCrosshairValid( double value )
{
    if( trialManager == null )
        return true;

    java.lang.Double minValue = trialManager.getMinCrosshairValue();
    if( minValue != null && value < minValue.doubleValue() )
        return false;

    java.lang.Double maxValue = trialManager.getMaxCrosshairValue();
    if( maxValue != null && value > maxValue.doubleValue() )
        return false;

    return true;
}

public virtual bool isVolumeValid( double value )
{
    if( trialManager == null )
        return true;

    java.lang.Double minValue = trialManager.getMinVolumeValue();
    if( minValue != null && value < minValue.doubleValue() )
        return false;

    java.lang.Double maxValue = trialManager.getMaxVolumeValue();
    if( maxValue != null && value > maxValue.doubleValue() )
        return false;

    return true;
}

/// <summary>
/// Builds "min-max" with the measurement decimal format. An unset minimum prints as 0 in that
/// format, and an unset maximum as the unformatted Double.MAX_VALUE text; getCrosshairAllowedRange
/// does the same with crosshair bounds.
/// </summary>
public virtual string getRECISTAllowedRange()
{
    java.text.DecimalFormat decimalFormat = new java.text.DecimalFormat( ImageUtils.getMeasurementsDecimalFormat() );

    String minValue;
    java.lang.Double minordinal = trialManager.getMinRECISTValue();
    if( minordinal != null )
        minValue = decimalFormat.format( minordinal.doubleValue() );
    else
        minValue = decimalFormat.format( 0L );

    String maxValue;
    java.lang.Double maxordinal = trialManager.getMaxRECISTValue();
    if( maxordinal != null )
        maxValue = decimalFormat.format( maxordinal.doubleValue() );
    else
        maxValue = java.lang.Double.toString( java.lang.Double.MAX_VALUE );

    return minValue + "-" + maxValue;
}

public virtual string getCrosshairAllowedRange()
{
    java.text.DecimalFormat decimalFormat = new java.text.DecimalFormat( ImageUtils.getMeasurementsDecimalFormat() );

    String minValue;
    java.lang.Double minordinal = trialManager.getMinCrosshairValue();
    if( minordinal != null )
        minValue = decimalFormat.format( minordinal.doubleValue() );
    else
        minValue = decimalFormat.format( 0L );

    String maxValue;
    java.lang.Double maxordinal = trialManager.getMaxCrosshairValue();
    if( maxordinal != null )
        maxValue = decimalFormat.format( maxordinal.doubleValue() );
    else
        maxValue = java.lang.Double.toString( java.lang.Double.MAX_VALUE );

    return minValue + "-" + maxValue;
}

public class Aspects
{
    public const int lesionData = 0;
}

/// <summary>
/// Kinds carried by LesionRemovedEvent and LesionAllRemovedEvent; none (-1) is the unclassified
/// value in removeLesion.
/// </summary>
public sealed class MeasurementType 
{
    public const int none = -1;
    public const int recist = 0;
    public const int crosshair = 1;
    public const int volume = 2;
    public const int nontarget = 3;
}

//##############################################################################
// EVENT OBJECT, EVENT CLASSES AND EVENT LISTENER
//##############################################################################

//==============================================================================
// ** EVENT OBJECT

public abstract class LesionEvent: java.util.EventObject
{
   /// <summary>
   /// Every lesion event carries the manager as its EventObject source plus the data view it
   /// concerns.
   /// </summary>
   public LesionEvent( LesionManager source, DataView dataView ): base( source )
   { 
      this.dataView = dataView;
   }
   
   public virtual DataView getDataView() { return dataView; }

   private DataView dataView;
}

//==============================================================================
// ** EVENT CLASSES

public class LesionAddedEvent: LesionEvent
{
   public LesionAddedEvent( LesionManager source, DataView dataView, DataSet graphicAnnotation, DataSet graphic ): base( source, dataView )
   {
      this.graphicAnnotation = graphicAnnotation;
      this.graphic = graphic;
   }

   public virtual DataSet getGraphicAnnotation() { return graphicAnnotation; }

   public virtual DataSet getGraphic() { return graphic; }

   private DataSet graphic;

   private DataSet graphicAnnotation;
}

public class LesionRemovedEvent: LesionEvent
{
   /// <summary>
   /// Describes a removal by layer, kind and number rather than by DataSets. When raised from the
   /// three-argument removeLesion, setID holds the MPR view name or "".
   /// </summary>
   public LesionRemovedEvent( LesionManager source, DataView dataView, String layerId, int measurementType, int lesionNumber, String setID ): base( source, dataView )
   { 
      this.measurementType = measurementType;
      this.lesionNumber = lesionNumber;
      this.layerId = layerId;
      this.setID = setID;
   }

   public virtual int getMeasurementType() { return measurementType; }

   public virtual int getLesionNumber() { return lesionNumber; }

   public virtual String getLayerId() { return layerId; }

   public virtual String getSetID() { return setID; }

   private int lesionNumber;

   private int measurementType;

   private String layerId;

   private String setID;
}

public class LesionModifiedEvent: LesionEvent
{
   public LesionModifiedEvent( LesionManager source, DataView dataView, DataSet graphicAnnotation, DataSet graphic ): base( source, dataView )
   { 
      this.graphicAnnotation = graphicAnnotation;
      this.graphic = graphic;
   }

   public virtual DataSet getGraphicAnnotation() { return graphicAnnotation; }

   public virtual DataSet getGraphic() { return graphic; }

   private DataSet graphic;

   private DataSet graphicAnnotation;
}

public class LesionAllRemovedEvent: LesionEvent
{
   /// <summary>
   /// Carries the user name and kind given to removeAllLesions; it names no single lesion.
   /// </summary>
   public LesionAllRemovedEvent( LesionManager source, DataView dataView, string userName, int measurementType ): base( source, dataView )
   { 
      this.measurementType = measurementType;
      this.userName = userName;
   }

   public virtual int getMeasurementType() { return measurementType; }

   public virtual string getUserName() { return userName; }

   private int measurementType;

   private string userName;
}

public class LesionAllChangedEvent: LesionEvent
{
   /// <summary>
   /// Carries only the data view and is raised by updateLesions.
   /// </summary>
   public LesionAllChangedEvent( LesionManager source, DataView dataView ): base( source, dataView )
   { 
   }

}

/// <summary>
/// The two tags are resolved through LesionManager.Infoset when this type initializes.
/// </summary>
public sealed class Model
{
    public static readonly int associateMPRLesionToPlane = Infoset.tag("associateMPRLesionToPlane");
    public static readonly int allowMeasurementsOnMPR = Infoset.tag("allowMeasurementsOnMPR");

    private static readonly DataSet[] _template = new DataSet[ 1 ];

    /// <summary>
    /// Loads the template on the first call, under a lock on the holder array so concurrent first
    /// calls load it once, then returns copy() of the cached set on every call.
    /// </summary>
    public static DataSet template()
    {
       lock( _template )
       {
          if( _template[ 0 ] == null )
          {
              _template[ 0 ] = Preference.getTemplate( LesionManager.Infoset.klass(),
                         "LesionManager.template", "LesionManager.graft", "LesionManager.xml" );
          }
       }

       return (DataSet) _template[ 0 ].copy();
    }
}

public sealed class Infoset
{
    /// <summary>
    /// Resolved once at type initialization by the "lesionmanager" prefix; tag() maps an attribute
    /// name to its numeric tag for Model's fields.
    /// </summary>
    private static readonly lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix());

    public static java.lang.Class klass() { return java.lang.Class.FromType( typeof(LesionManager.Infoset) ); }

    public static string prefix() { return "lesionmanager"; }

    public static int tag( string name ) { return instance.getAttributeDefinition( name ).getTag(); }
}

/// <summary>
/// Role names of the two ports defined in the constructor; getModel and setModel work on MODEL.
/// </summary>
public const string MODEL = "#ModelPort";
public const string LESIONINTERACTOR = "#LesionInteractorPort";

private PortalImpl portal;

/// <summary>
/// Bound from the same "#ImagingContext" name as imagingContext, and used as the aspect factory by
/// removeLesion and getContour.
/// </summary>
public static ContextAspectFactory contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");

/// <summary>
/// Null while no listeners are registered; see addListener and removeListener.
/// </summary>
private EventMulticaster multicaster;

private ImagingContext imagingContext;

private int currentLesion;

/// <summary>
/// Default lesion limit from the MaximumLesions preference, 10 when unset.
/// </summary>
private int maxLesions;

private lornevia.application.core.interfaces.Logger logger;

/// <summary>
/// Null unless "#TrialManager" was bound when the manager was built.
/// </summary>
private lornevia.application.mirror.data.utilities.TrialManager trialManager;

/// <summary>
/// Sorts lesion numbers held as strings by value, so "10" follows "9".
/// </summary>
private java.util.Comparator lesionComparator;

private Portal.Listener modelPortSink;

/// <summary>
/// Receives the model DataSet from ListenerImpl on connect and null on disconnect.
/// </summary>
private readonly DataSentry model;

/// <summary>
/// Comparator class to sort two values in ascending order.
/// </summary>

public class ComparatorImpl: java.util.Comparator
{
    /// <summary>
    /// Parses both strings as ints, so a non-numeric string throws NumberFormatException instead of
    /// being ordered; equal numbers give 0.
    /// </summary>
    public virtual int compare( object o1, object o2 )
    {
        string s1 = ( string ) o1;
        int l1 = java.lang.Integer.valueOf( s1 ).intValue();
        string s2 = ( string ) o2;
        int l2 = java.lang.Integer.valueOf( s2 ).intValue();
        if( l1 < l2 )
            return -1;
        else if( l1 > l2 )
            return 1;
        else
            return 0;
    }

    public ComparatorImpl( LesionManager manager )
    {
        this.manager = manager;
    }

    private LesionManager manager;
}

public class ListenerImpl: Portal.Listener
{
   /// <summary>
   /// A null wire is ignored; otherwise the set is completed from Model.template() before the
   /// sentry receives it.
   /// </summary>
   public virtual void connected(Pin pin)
   {
      DataSet set = ( DataSet ) pin.wire();

      if( set == null )
         return;

      set.complete( LesionManager.Model.template() );
      manager.model.setDataSet( set );
   }

   public virtual void disconnected(Pin pin)
   {
      manager.model.setDataSet( null );
   }

   public ListenerImpl( LesionManager manager )
   {
      this.manager = manager;
   }

   private LesionManager manager;
}

public class QualifierImpl: DataDomainSentry.Qualifier
{
    /// <summary>
    /// Accepts every candidate, so the sentry filters nothing out.
    /// </summary>
    public virtual bool belongs( DataSet candidate, DataSet parent ) 
    {
        return true;
    }
   
    public QualifierImpl( LesionManager manager )
    {
        this.manager = manager;
    }

    private LesionManager manager;
}

//==============================================================================
// ** EVENT LISTENER CLASSES

public interface Listener: java.util.EventListener
{
    /// <summary>
    /// Called once for each raised event on every registered listener.
    /// </summary>
    void occurred(  LesionEvent e );
}

}
}
