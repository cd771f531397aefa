using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.util;
using lornevia.application.mirror.imaging.interactors;
using lornevia.application.mirror.imaging.utilities;

namespace lornevia.application.mirror.ui.isocontourcontrol
{
  /**
   * The IsoContourControlCore is the physical representation of the ISO TBar computer
   * interface that is used to manipulate the user interface by direct visual interaction
   * with  graphical objects (icons). This representation is the CORE of the model for
   * this component.
   */
  public class IsoContourControlCore
    : IsoContourControl {


    // used to determine if the isocontour interactor is present
    private KernelInteractor isocontourInteractor;

    // used to determine if the graphic annotation interactor is present
    private KernelInteractor graphicInteractor;

    //field used to access UI
    private IsoContourControlUI ui = null;

    // the aspect object used to access the current context
    private readonly ContextAspectFactory contextAspect;

    // a boolean to indicate if the model is 3D
    private bool threeDMode = false;

    // the portal implementation that will be this object's delegate
    private readonly PortalImpl portal;
    /// <summary>
    /// One model; the interactor port is connected to two kinds of interactor, told apart in
    /// InteractorPortSink.
    /// </summary>
    private static readonly Port.Definition[] PORT_DEFINITIONS = {
      new Port.Definition(IsoContourControl.MODEL,
                          java.lang.Class.FromType(typeof(DataSet)), Port.SINGULAR),
      new Port.Definition(IsoContourControl.INTERACTOR,
                          java.lang.Class.FromType(typeof(KernelInteractor)), Port.COLLECTIVE)
    };

    // the portal listener that keeps track of the model port connections
    private Portal.Listener modelPortSink;

    // the data model is wrapped by a domain sentry instead of the usual flat sentry
    private readonly DataSentry model = new DataDomainSentry( new ModelQualifier() );

    // the portal listener that keeps track of the interactor port connections
    private Portal.Listener interactorPortSink;


    /**
     * Creates a new IsoContourControl
     * @param ui the ISO contour UI
     */
    public
    IsoContourControlCore( IsoContourControlUI ui ) {

      // The sinks are created before the portal so that they exist when they are attached to the
      // ports below.
      modelPortSink = new ModelPortSink(this);
      interactorPortSink = new InteractorPortSink(this);

      this.ui = ui;

      // initialize this actor
      portal
        = new PortalImpl((Portal)ui, IsoContourControlCore.PORT_DEFINITIONS );

      // add inbternal portal listeners
      port(IsoContourControl.MODEL).addListener(modelPortSink);
      // Connections made after this point set isocontourInteractor or graphicInteractor; until
      // then both stay null and the setters only keep local state.
      port(IsoContourControl.INTERACTOR).addListener(interactorPortSink);

      contextAspect
        = (ContextAspectFactory) ContextBroker.bindToObject( "#ImagingContext" );


    }

    /**
     * Return an iterator across all of the ports.
     *
     * The returned iterator does not support the remove() function.
     * @returns an iterator across all ports
     */
    public virtual Iterator
    ports() {

      return portal.ports();
    }

    /**
     * A convenience method that retrieves a port of a given name.
     * @return a the port of a given name
     */
    public virtual Port
    port( string name ) {

      return portal.port(name);
    }


    /**
     * @see  Portal#addPort( Port.Definition )
     */
    public virtual void
    addPort( Port.Definition defn ) {

      portal.addPort(defn);
    }

    /**
     * @see  Portal#containsPort( Port.Definition )
     */
    public virtual bool
    containsPort( string role ) {

      return portal.containsPort(role);
    }

    /**
     * @see  Portal#clear()
     */
    public virtual void
    clear() {

      portal.clear();
    }


    /**
     * @see  Portal#addListener( Portal.listener )
     */
    public virtual void
    addListener( Portal.Listener listener ) {

      portal.addListener(listener);
    }

    /**
     * @see  Portal#removeListener( Portal.listener )
     */
    public virtual void
    removeListener( Portal.Listener listener ) {

      portal.removeListener(listener);
    }


    /**
     * Called to get the data model used by this object.
     * @return the model used by this object
     */
    public virtual DataSet
    getModel() {

      Port port = this.port(IsoContourControl.MODEL);
      // Only the first pin counts; with no connection the model is null.
      return port.count() > 0 ? (DataSet) port.pin(0).wire() : null;
    }

    /**
     * Used to connect a model with this IsoContours objetc.
     * @param model the model used by this object
     */
    public virtual void
    setModel( DataSet model ) {

      DataSet oldModel = getModel();
      // Setting the same model again does nothing, so listeners do not see a spurious disconnect
      // and reconnect.
      if( oldModel == model ) {
        // nothing to do
        return;
      }

      if( oldModel != null ) {
        // The old model is disconnected before the new one is connected; setModel(null) only
        // disconnects.
        port(IsoContourControl.MODEL).disconnect(oldModel);
      }

      if( model != null ) {
        port(IsoContourControl.MODEL).connect(model);
      }
    }

    /**
     * Get the flag indicating whether the data model is 3D or not.
     * @return true if the data model is 3D, false otherwise
     */
    public virtual bool
    getDefault3DMode() {

      // This reads the preference and also overwrites the stored threeDMode, so calling it
      // discards a value set through set3DMode.
      threeDMode =  Preference.getBoolean(java.lang.Class.FromType(typeof(IsocontourHotSpot)), "Isocontour3D", false);
      return this.threeDMode;
    }

    /**
     * Set the 3D mode of this model.
     * @param true if the data is 3D, false otherwise
     */
    public virtual void
    set3DMode( bool threeD ) {

      this.threeDMode = threeD;

      // Without an isocontour interactor only the local flag changes; the value is not replayed
      // when an interactor connects later.
      if (isocontourInteractor != null) {

        DataSet prop = getPropertyDataSet(isocontourInteractor.getModel(), "#IsoContour3D");
        // The flag is stored as an integer, 1 for 3D and 0 otherwise.
        prop.setAt( 1074221074, 0, this.threeDMode ? 1 : 0);
      }

    }

    public virtual double getDefaultPercentage() {

      // The default is 0.8 when no preference is stored, shown as 80 on the slider.
      return Preference.getDouble(java.lang.Class.FromType(typeof(IsocontourHotSpot)), "IsocontourDensityFactor", 0.8);
    }

    public virtual void
    setPercentage(int percentage) {

      // Floating division is required; integer division would turn every value below 100 into 0.
      // For example 80 gives 0.8.
      double f_percent = percentage / 100.0;

      if (isocontourInteractor != null) {

        DataSet prop = getPropertyDataSet(isocontourInteractor.getModel(), "#IsoContourDensityFactor");
        prop.setAt( 1074221078, 0, f_percent);
      }

      // update any current istocontour HotSpot

      IsocontourHotSpot currentHotSpot = getCurrentHotSpot();
      if( currentHotSpot != null ) {

        // Only an existing isocontour hot spot on the current annotation is regenerated; with
        // none, only the stored property changes.
        currentHotSpot.generate( f_percent );
      }
    }

    // ***************************************************************

    /**
     * Used to retrieve a given propertyDataSet of a given DataSet.
     * If the model does not contain a property with the given name then
     * a new property is created and added to the given model.
     * @param model the model to use for the retrieval of the given
     * Property DataSet
     * @param name the name of the Property DataSet
     */
    private DataSet
    getPropertyDataSet(DataSet model, string name) {

      DataSet result = null;

      DataEntity[] prop
        = model.select(new java.lang.StringBuffer().append(".//config:Property[config:name='").append( name ).append("']").ToString());

      // When several properties match, the first one found is used.
      if((prop != null) && (prop.Length > 0)) {

        result = (DataSet) prop[0];
      } else {

        // A missing property is created and added to the model, so later calls find and reuse it
        // rather than add a duplicate.
        result = ContextBroker.infospace().createDataSet(Config.Property);
        result.setAt(1074221056, 0, name);
        model.add(1074221063, result);
      }

      return result;
    }

    /**
     * Resets this core.
     */
    private void
    reset() {

      if( ui != null ) {
        ui.reset();
      }
    }


    /**
    * Return the current isocontour hosptspot.
    */
    private IsocontourHotSpot
    getCurrentHotSpot() {

      if ((graphicInteractor != null) && (graphicInteractor.getModel() != null)) {

        // Each step can yield null; a missing interactor, model, annotation or contour all end in
        // null rather than an exception.
        DataSet annot = (DataSet) graphicInteractor.getModel().getAspect(contextAspect, 803);

        if (annot != null) {

          DataSet contour = (DataSet) annot.getAspect(contextAspect, 800);

          // The hot spot is returned only when the annotation's contour is a contour and the
          // annotation holds an isocontour aspect at index 0.
          if (ContourUtils.isContour(contour , annot) && annot.aspects(IsocontourHotSpot.context()).contains(0)) {

            return (IsocontourHotSpot) annot.getAspect(IsocontourHotSpot.context() , 0);
          }
        }
      }

      return null;
    }

    // the portal listener that keeps track of the model port connections
    private class ModelPortSink : Portal.Listener {

      private readonly IsoContourControlCore owner;

      public ModelPortSink( IsoContourControlCore owner ) {

        this.owner = owner;
      }

      public virtual void
      connected( Pin pin ) {

        DataSet candidate = (DataSet) pin.wire();
        // A null wire is ignored, so the sentry and UI keep their previous state.
        if( candidate != null ) {

          owner.model.setDataSet(candidate);
          // The UI is reset only after the sentry holds the new model.
          owner.reset();
        }
      }

      public virtual void
      disconnected( Pin pin ) {

        owner.model.setDataSet( null );
      }
    }

    // the qualifier of the domain sentry that wraps the data model
    private class ModelQualifier : DataDomainSentry.Qualifier {

      public virtual bool
      belongs( DataSet candidate, DataSet parent ) {
        // Every candidate is accepted, so the domain sentry filters nothing out.
        bool result = true;
        return result;
      }
    }

    // the portal listener that keeps track of the interactor port connections
    private class InteractorPortSink : Portal.Listener {

      private readonly IsoContourControlCore owner;

      public InteractorPortSink( IsoContourControlCore owner ) {

        this.owner = owner;
      }

      public virtual void
      connected( Pin pin ) {

        KernelInteractor candidate = (KernelInteractor) pin.wire();
        // An interactor that is neither kind is ignored; a second one of the same kind replaces
        // the first.
        if( candidate is Isocontour ) {

          owner.isocontourInteractor = candidate;

        }
        else if( ImageUtils.isGraphicAnnotationInteractor(candidate) ) {

          owner.graphicInteractor = candidate;
        }
      }

      public virtual void
      disconnected( Pin pin ) {

        KernelInteractor candidate = (KernelInteractor) pin.wire();
        // Disconnecting clears the field whether or not the disconnected interactor is the one
        // stored.
        if( candidate is Isocontour ) {

          owner.isocontourInteractor = null;
        }
        else if( ImageUtils.isGraphicAnnotationInteractor(candidate) ) {

          owner.graphicInteractor = null;
        }
      }
    }
  }
}
