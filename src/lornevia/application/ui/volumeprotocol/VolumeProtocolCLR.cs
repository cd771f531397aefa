/*
 * Hosts a ProtocolControl inside a Windows Forms control and wires it to four named ports: a model
 * DataSet, a Viewer, a DataView and an Interactor. A DataSet connected on the model port is
 * completed from Model.template and placed in a DataDomainSentry. Every state change of that
 * sentry pushes the seven show flags, read as "false" or any other string, into the
 * ProtocolControl. Viewer, data and interactor connections update fields and re-run setup, and
 * image-source notifications refresh the browser modality only when it changes. A main-menu
 * listener copies three checkbox states into the model, and updateMenuFromModel copies them back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.application.core.interfaces;
using lornevia.application.ui.mainmenu;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.application.data.utilities;
using lornevia.application.imaging.interactors;
using lornevia.util;

namespace lornevia.application.ui.volumeprotocol
{
 /**
  * Provides control over the Volume Protocol visualisation.
  */
 [JavaInterfaces("3;lornevia/core/Portal;lornevia/core/Actor;lornevia/application/core/interfaces/ViewUI;")]
 public partial class VolumeProtocolCLR : System.Windows.Forms.Control, Portal, Actor, ViewUI
 {
  /// <summary>
  /// Child control that shows the protocol UI. The constructor places it at the origin, OnResize
  /// sizes it to this control, and every model flag ends up as a call on it.
  /// </summary>
  private ProtocolControl protocolControl;

  /**
   * The name of the data model port.
   */
  public const String MODEL = "#ModelPort";

  /**
   * The name of the viewer port.
   */
  public const String VIEWER = "#ViewerPort";

  /**
   * The name of the data port.
   */
  public const String DATA = "#DataPort";

  /**
   * The name of the Interactor port.
   */
  public const String INTERACTOR = "#InteractorPort";

  /**
   * The DICOM modality tag (0008,0060).
   */
  private const int MODALITY_TAG = 0x00080060;

  /// <summary>
  /// Listener on the model port. On connection it completes the wired DataSet from the template and
  /// hands it to model.
  /// </summary>
  private Portal.Listener modelPortSink;

  /// <summary>
  /// Sentry over the connected model DataSet. It is built with a ModelQualifier that accepts every
  /// candidate, and it is observed by modelSink.
  /// </summary>
  private readonly DataSentry model;

  /// <summary>
  /// Receives the sentry's state changes and republishes all seven display flags to
  /// protocolControl.
  /// </summary>
  private readonly StateChangeListener modelSink;

  /// <summary>
  /// Listener on the viewer port. It stores the viewer and may pick an interactor from it.
  /// </summary>
  private Portal.Listener viewerPortSink;

  /**
   * The port sink that listens to the data port.
   */
  private Portal.Listener dataPortSink;

  /**
   * The port sink that listens to the interactor port.
   */
  private Portal.Listener interactorPortSink;

  /**
   * Thesink that listens to a Render3dImageSource
   */
  private Render3dImageSource.Listener r3dImageSourceSink;

  /// <summary>
  /// Backing portal. Every Portal method on this class forwards to it, so it must exist before the
  /// constructor's first port() call.
  /// </summary>
  private PortalImpl portal;

  /**
   * The state change listener that listens to main menu changes.
   */
  private readonly StateChangeListener mainMenuSink;

  /**
   * A logger for debug output.
   */
  private readonly lornevia.application.core.interfaces.Logger logger;

  /**
   * The connected <code>Viewer</code>.
   */
  private Viewer viewer;

  /**
   * The set <code>DataView</code>.
   */
  private DataView dataView;

  /**
   * The connected <code>Interactor</code>.
   */
  private Interactor interactor;

  /// <summary>
  /// Image source whose source image supplies the modality. updateBrowserModality reads it only
  /// once setUp is true.
  /// </summary>
  private Render3dImageSource r3dImageSource;

  /**
   * The Item in the main menu that controls the protocol colour maps.
   */
  private DataSet menuItemProtocol;

  private DataSet menuItemHelp;

  /**
   * Has setup been run?
   */
  private bool setUp;

  /**
   * Localisation support.
   */
  private static LocaleResourceManager[] lrm = new LocaleResourceManager[] { null };

  /**
   * Class reference for localisation.
   */
  private static java.lang.Class klass = java.lang.Class.FromType(typeof(VolumeProtocolCLR));

  /**
   * localisation file name.
   */
  private static String fileBase = "VolumeProtocol";

  /// <summary>
  /// Last modality passed to protocolControl. Null means none has been sent, so the first known
  /// modality is always forwarded.
  /// </summary>
  private string modality = null;
  /**
   * Sets the display configuration based on the dataset.
   */
  private void reconfigure()
  {
    // With no connected model there are no flags to read, so the control is left as it is.
    if (getModel() != null)
    {
    // Only the image-map and protocol-map flags are reapplied here. The other five reach
    // protocolControl through ModelStateListener.
    protocolControl.reconfigure(
      modelBoolean(VolumeProtocolCLR.Model.showImageMaps),
      modelBoolean(VolumeProtocolCLR.Model.showProtocolMaps));
    }
  } // reconfigure

  /**
   * Returns the value of a boolean in a DataSet.
   * 
   * @param tag
   *            the tag at which the boolean resides
   * @return the value of the boolean
   */
  private bool modelBoolean(int tag)
  {
   bool result;
   // Any stored value other than "false", in any letter case, counts as true, and a missing value
   // defaults to "false". For example, "FALSE" gives false, while "true", "0" or "" give true.
   if (getModel() != null && (!string.Equals((getModel().getStringAt(tag, 0, "false")), "false", StringComparison.CurrentCultureIgnoreCase)))
    result = true;
   else
    result = false;
   return result;
  } // modelBoolean

  /**
   * Updates the data model to match the state of its GUI.
   * 
   */
  private void updateModelFromMenu()
  {
    // Defaults used when there is no protocol menu item. A connected model then has all three
    // flags set to "false".
    String b1 = "false";
    String b2 = "false";
    String b3 = "false";

    if (menuItemProtocol != null)
    {
      // Menu item children 0, 1 and 2 map in that order to overlays, measurement and segmentation.
      // A checked value of 0 means off and any other value means on, so 2 gives "true".
      b1 = menuItemProtocol.getDataSetAt(MainMenu.Model.item, 0).getIntAt(MainMenu.Model.Item.@checked, 0, 0) == 0
          ? "false"
          : "true";
      b2 = menuItemProtocol.getDataSetAt(MainMenu.Model.item, 1).getIntAt(MainMenu.Model.Item.@checked, 0, 0) == 0
          ? "false"
          : "true";
      b3 = menuItemProtocol.getDataSetAt(MainMenu.Model.item, 2).getIntAt(MainMenu.Model.Item.@checked, 0, 0) == 0
          ? "false"
          : "true";
    }

    // Each flag is written only when it differs, ignoring case, from the stored string. A stored
    // "TRUE" against "true" is therefore left untouched.
    if (getModel() != null)
    {
      if (!String.Equals(getModel().getStringAt(VolumeProtocolCLR.Model.showOverlays, 0, "false"), b1, StringComparison.CurrentCultureIgnoreCase))
          getModel().setAt(VolumeProtocolCLR.Model.showOverlays, 0, b1);
      
      if (!String.Equals(getModel().getStringAt(VolumeProtocolCLR.Model.showMeasurement, 0, "false"), b2, StringComparison.CurrentCultureIgnoreCase))
          getModel().setAt(VolumeProtocolCLR.Model.showMeasurement, 0, b2);
    
      if (!String.Equals(getModel().getStringAt(VolumeProtocolCLR.Model.showSegmentation, 0, "false"), b3, StringComparison.CurrentCultureIgnoreCase))
          getModel().setAt(VolumeProtocolCLR.Model.showSegmentation, 0, b3);
    }
  } // updateModelFromMenu

  /**
   * Updates the main menu checkboxes to match the state of the data model.
   * 
   */
  private void updateMenuFromModel()
  {
    // Menu check values, where 0 is unchecked. All three stay 0 when no model is connected.
    int b1 = 0;
    int b2 = 0;
    int b3 = 0;

    if (getModel() != null)
    {
      // Same reading rule as modelBoolean: only "false" in any case maps to 0, and anything else
      // maps to 1.
      b1 = string.Equals(getModel().getStringAt(VolumeProtocolCLR.Model.showOverlays, 0, "false"), "false", StringComparison.CurrentCultureIgnoreCase)
          ? 0
          : 1;
      b2 = string.Equals(getModel().getStringAt(VolumeProtocolCLR.Model.showMeasurement, 0, "false"), "false", StringComparison.CurrentCultureIgnoreCase)
          ? 0
          : 1;
      b3 = string.Equals(getModel().getStringAt(VolumeProtocolCLR.Model.showSegmentation, 0, "false"), "false", StringComparison.CurrentCultureIgnoreCase)
          ? 0
          : 1;
    }


    // Mirrors updateModelFromMenu with the same child order. A checked value is written only when
    // it differs, so unchanged items are not rewritten.
    if (menuItemProtocol != null)
    {
      if (menuItemProtocol.getDataSetAt(MainMenu.Model.item, 0).getIntAt(MainMenu.Model.Item.@checked, 0, 0) != b1)
        menuItemProtocol.getDataSetAt(MainMenu.Model.item, 0).setAt(MainMenu.Model.Item.@checked, 0, b1);


      if (menuItemProtocol.getDataSetAt(MainMenu.Model.item, 1).getIntAt(MainMenu.Model.Item.@checked, 0, 0) != b2)
        menuItemProtocol.getDataSetAt(MainMenu.Model.item, 1).setAt(MainMenu.Model.Item.@checked, 0, b2);


      if (menuItemProtocol.getDataSetAt(MainMenu.Model.item, 2).getIntAt(MainMenu.Model.Item.@checked, 0, 0) != b3)
        menuItemProtocol.getDataSetAt(MainMenu.Model.item, 2).setAt(MainMenu.Model.Item.@checked, 0, b3);
    }
  } // updateMenuFromModel

  /**
   * Default constructor.
   */
  public VolumeProtocolCLR()
  {
    // The logger is created first because the constructor logs its start and end.
    logger = lornevia.application.core.utilities.Log.getLogger(this);

    logger.info("VolumeProtocolCLR instantiation started.");

    // The qualifier must exist before the sentry that uses it.
    DataDomainSentry.Qualifier qualifier = new ModelQualifier(this);

    // All sinks are built before any port exists. They are attached only after the portal is
    // created below.
    modelPortSink = new ModelPortListener(this);
    model = new DataDomainSentry(qualifier);
    modelSink = new ModelStateListener(this);
    viewerPortSink = new ViewerPortListener(this);
    dataPortSink = new DataPortListener(this);
    interactorPortSink = new InteractorPortListener(this);
    r3dImageSourceSink = new ImageSourceListener(this);

    // Declares the four ports with the type each accepts. port() dereferences this portal, so the
    // assignment must precede every addListener call.
    this.portal = new PortalImpl(this, new Port.Definition[]{
    	new Port.Definition(VolumeProtocolCLR.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet))}),
    	new Port.Definition(VolumeProtocolCLR.VIEWER, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(Viewer))}),
    	new Port.Definition(VolumeProtocolCLR.DATA, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView))}),
    	new Port.Definition(VolumeProtocolCLR.INTERACTOR, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(Interactor))})
    });

    // Viewer:
    viewer = null;
    // Connection-held references start empty; the port listeners fill and clear them.
    dataView = null;
    interactor = null;
    r3dImageSource = null;

    // The main-menu sink is created, but the menu items start unset.
    this.mainMenuSink = new MainMenuStateListener(this);
    menuItemProtocol = null;
    menuItemHelp = null;

    // A false setUp keeps updateBrowserModality from reading r3dImageSource.
    setUp = false;
    modality = null;
    
    //combine the code for backcolor and fore color
    String colour1 = Preference.getString(ObjectImpl.getClass(this), "BackColor", "black");
    // Colours come from preferences keyed by this class, defaulting to a "black" background and a
    // "gainsboro" foreground, and are parsed with Color.FromName.
    String colour2 = Preference.getString(ObjectImpl.getClass(this), "ForeColor", "gainsboro");

    BackColor = System.Drawing.Color.FromName(colour1);
    ForeColor = System.Drawing.Color.FromName(colour2);

    // The protocol control is added as a child at the origin, and OnResize keeps its size equal to
    // this control's.
    protocolControl = new ProtocolControl();
   
    Controls.Add(protocolControl);
    protocolControl.Location = new System.Drawing.Point(0, 0);

    // Listeners are attached after the ports exist. model.addListener ties sentry changes to
    // ModelStateListener.
    port(VolumeProtocolCLR.MODEL).addListener(modelPortSink);
    port(VolumeProtocolCLR.VIEWER).addListener(viewerPortSink);
    port(VolumeProtocolCLR.DATA).addListener(dataPortSink);
    port(VolumeProtocolCLR.INTERACTOR).addListener(interactorPortSink);
    model.addListener(modelSink);

    // Runs the static initialisation of the Infoset nested class.
    Model.Infoset.init();

    logger.info("VolumeProtocolCLR instantiation completed.");
  } // VolumeProtocolCLR

 
  /// <summary>
  /// On first use, binds the locale resource manager through ContextBroker and caches it in the
  /// one-element static array lrm. Later calls return the cached instance.
  /// </summary>
  private static LocaleResourceManager getLrmInstance()
  {
    if (lrm[0] == null)
	{
		lrm[0]=(LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
	}

    return lrm[0];
  } // getLrmInstance

  private static String getStringResource(String key)
  {
    // Looks up key in the "VolumeProtocol" resources for this class.
    return getLrmInstance().getStringResource(klass, fileBase, key);
  } // getStringResource

  [JavaFlags(4)]
  protected override void OnResize(EventArgs e)
  {
    // Keeps the child control filling this control whenever it is resized.
    protocolControl.Size=this.Size;
  }//OnResize


  /// <summary>
  /// The Portal members from here down forward unchanged to the backing portal.
  /// </summary>
  public virtual java.util.Iterator ports()
  {
   return portal.ports();
  } // ports

  public virtual Port port(String name)
  {
   return portal.port(name);
  } // port

  public virtual void addPort(Port.Definition defn)
  {
    portal.addPort(defn);
  } // addPort

  public virtual bool containsPort(String role)
  {
   return portal.containsPort(role);
  } // containsPort

  public virtual void clear()
  {
    portal.clear();
  } // clear

  public virtual void addListener(Portal.Listener listener)
  {
    portal.addListener(listener);
  } // addListener

  public virtual void removeListener(Portal.Listener listener)
  {
    portal.removeListener(listener);
  } // removeListener

  /**
   * Gets the data model.
   * 
   * @return the data model
   */
  public virtual DataSet getModel()
  {
   // The model is whatever is wired to the first pin of the model port, and an empty port yields
   // null.
   Port myPort = port(VolumeProtocolCLR.MODEL);
   return myPort.count() > 0?(DataSet)myPort.pin(0).wire():null;
  } // getModel

  public virtual void setModel(DataSet model)
  {
   // The comparison is by reference, so setting the same instance, or null over null, does
   // nothing.
   DataSet oldModel = getModel();

    if (oldModel == model)
    	return;

    // The old model is disconnected before the new one is connected, and passing null only
    // disconnects. The listeners on the model port react to each step.
    if (oldModel != null)
    	port(VolumeProtocolCLR.MODEL).disconnect(oldModel);
    if (model != null)
    	port(VolumeProtocolCLR.MODEL).connect(model);
  } // setModel

  private void updateBrowserModality()
  {
    // setUp is checked first, so r3dImageSource is dereferenced only after setup has run. Without
    // a source image nothing changes.
    if (setUp && r3dImageSource.getSourceImage() != null)
    {
    // Reads the modality tag from the source image's parent, using "OT" when the tag is absent.
    String newModality = r3dImageSource.getSourceImage().getParent().getStringAt(MODALITY_TAG,0,"OT");
      // The control is told only when the modality changes. A first "CT" is forwarded, a repeated
      // "CT" is skipped, and a later "MR" is forwarded. The comparison is ordinal and
      // case-sensitive.
      if (modality == null || !String.Equals(modality, newModality))
      {
        modality = newModality;
        protocolControl.updateBrowserModality(newModality);
      }
    }
  } // updateBrowserModality


  [JavaFlags(4227077)]
  [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
  public new virtual Object MemberwiseClone()
  {
    // Calls ObjectImpl.clone on this object, then returns the shallow copy made by
    // base.MemberwiseClone.
    ObjectImpl.clone(this);
    return base.MemberwiseClone();
  } // MemberwiseClone

  /**
   * The tags of the data model.
   */
  [JavaFlags(57)]
  public sealed partial class Model
  {
    /// <summary>
    /// Cached template, built once from the infospace's null data set on the first template() call.
    /// </summary>
    private static lornevia.data.model.DataSet templateData;
    /// <summary>
    /// A copy of the model template that connected models are completed from; its defaults
    /// are those of the infoset's empty data set.
    /// </summary>
    public static lornevia.data.model.DataSet template()
    {
      if (templateData == null)
        templateData = new lornevia.data.model.DataSet(lornevia.core.ContextBroker.infospace().nullDataSet);
      return new lornevia.data.model.DataSet(templateData);
    }

    /**
     * Whether or not to show overlays.
     */
    public  const int showOverlays = 1695093272;

    /**
     * Whether or not to show measurements.
     */
    public  const int showMeasurement = 1695093273;

    /**
     * Whether or not to show segmentations.
     */
    public  const int showSegmentation = 1695093274;

    /**
     * Whether or not to show imagemaps.
     */
    public  const int showImageMaps = 1695093275;

    /**
     * Whether or not to show the image browser.
     */
    public  const int showImageBrowser = 1695093276;

    /**
     * Whether or not to show the protocol maps.
     */
    public  const int showProtocolMaps = 1695093277;

    /**
     * Whether or not to show the protocol browser.
     */
    public  const int showProtocolBrowser = 1695093278;

    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [JavaFlags(4227077)]
    public Object MemberwiseClone()
    {
      ObjectImpl.clone(this);
      return base.MemberwiseClone();
    } // MemberwiseClone

    [JavaFlags(4227073)]
    public override String ToString()
    {
     // String formatting is delegated to ObjectImpl.jloToString.
     return ObjectImpl.jloToString(this);
    } // ToString

    /**
     * Nested class used to group together the info within the data set.
     */
    [JavaFlags(57)]
    public sealed class Infoset
    {
      /**
       * The prefix for un-labed infoset parameters from the scratchpad.
       */
      public const String prefix = "volumeprotocol";

      /**
       * Initialise the static aspects of the Infoset nested class.
       */
      public static void init()
      {
      }

      [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
      [JavaFlags(4227077)]
      public new Object MemberwiseClone()
      {
        ObjectImpl.clone(this);
        return base.MemberwiseClone();
      } // MemberwiseClone

      [JavaFlags(4227073)]
      public override String ToString()
      {
       return ObjectImpl.jloToString(this);
      } // ToString
    }
  } // Model

  /**
   * A port listener that listens to the model port.
   */
  [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
  [JavaFlags(32)]
  [InnerAttribute()]
  public class ModelPortListener : Portal.Listener
  {
    public virtual void connected(Pin pin)
    {
      owner.logger.info("Model set.");

      DataSet TEMP_DataSet;
      // A null wire is ignored. Otherwise the set is completed against a new template before the
      // sentry takes it, and the map flags are then reapplied from it.
      TEMP_DataSet = (DataSet)pin.wire();
      DataSet source = TEMP_DataSet;
      if (source == null)
      	return;

      source.complete(Model.template());
      owner.model.setDataSet(source);
      owner.reconfigure();
    } // connected

    public virtual void disconnected(Pin pin)
    {
      owner.logger.info("Model unset.");

      // The sentry drops its data set, and the map flags are reapplied from whatever getModel now
      // returns.
      owner.model.setDataSet(null);
      owner.reconfigure();
    } // disconnected

    /// <summary>
    /// The owner is stored first. A null owner then makes outer.GetType() throw a
    /// NullReferenceException, so construction fails; every listener below uses the same
    /// constructor pattern.
    /// </summary>
    public ModelPortListener(VolumeProtocolCLR outer){owner=outer;if(outer==null){outer.GetType();}}[EditorBrowsable(EditorBrowsableState.Never),JavaFlags(32770)]private VolumeProtocolCLR owner;
    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [JavaFlags(4227077)]
    public new virtual Object MemberwiseClone()
    {
      ObjectImpl.clone(this);
      return base.MemberwiseClone();
    } // MemberwiseClone

    [JavaFlags(4227073)]
    public override String ToString()
    {
     return ObjectImpl.jloToString(this);
    } // ToString
  }


  /**
   * A sentry qualifier that accepts every DataSet offered on the model port.
   */
  [JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
  [JavaFlags(32)]
  [InnerAttribute()]
  public class ModelQualifier : DataDomainSentry.Qualifier
  {
    public virtual bool belongs(DataSet candidate, DataSet parent)
    {
     // Every candidate is accepted regardless of its parent, so the sentry's domain is not
     // filtered.
     return true;
    } // belongs
    public ModelQualifier(VolumeProtocolCLR outer){owner=outer;if(outer==null){outer.GetType();}}[JavaFlags(32770)][EditorBrowsable(EditorBrowsableState.Never)]private VolumeProtocolCLR owner;
    [JavaFlags(4227077)]
    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    public new virtual Object MemberwiseClone()
    {
      ObjectImpl.clone(this);
      return base.MemberwiseClone();
    } // MemberwiseClone

    [JavaFlags(4227073)]
    public override String ToString()
    {
     return ObjectImpl.jloToString(this);
    } // ToString
  }

/**
 * A state change listener that listens to the data model.
 */
  [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
  [JavaFlags(32)]
  [InnerAttribute()]
  public class ModelStateListener : StateChangeListener
  {
    /// <summary>
    /// Any state change, whatever tag it concerns, reapplies all seven flags through modelBoolean.
    /// With no model connected, every flag goes to protocolControl as false.
    /// </summary>
    public virtual void occurred(Object source, StateChangeEvent e)
    {

      // show/hide imagebrowser
      owner.protocolControl.showImageBrowser(owner.modelBoolean(VolumeProtocolCLR.Model.showImageBrowser));
      owner.protocolControl.showImageMaps(owner.modelBoolean(VolumeProtocolCLR.Model.showImageMaps));
      owner.protocolControl.showMeasurements(owner.modelBoolean(VolumeProtocolCLR.Model.showMeasurement));
      owner.protocolControl.showOverlay(owner.modelBoolean(VolumeProtocolCLR.Model.showOverlays));
      owner.protocolControl.showProtocolBrowser(owner.modelBoolean(VolumeProtocolCLR.Model.showProtocolBrowser));
      owner.protocolControl.showProtocolMaps(owner.modelBoolean(VolumeProtocolCLR.Model.showProtocolMaps));
      owner.protocolControl.showSegmentationControl(owner.modelBoolean(VolumeProtocolCLR.Model.showSegmentation));
    } // occurred
    public ModelStateListener(VolumeProtocolCLR outer){owner=outer;if(outer==null){outer.GetType();}}[JavaFlags(32770)][EditorBrowsable(EditorBrowsableState.Never)]private VolumeProtocolCLR owner;
    [JavaFlags(4227077)]
    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    public new virtual Object MemberwiseClone()
    {
      ObjectImpl.clone(this);
      return base.MemberwiseClone();
    } // MemberwiseClone

    [JavaFlags(4227073)]
    public override String ToString()
    {
     return ObjectImpl.jloToString(this);
    } // ToString
  }

  /**
   * A port listener that listens to the viewer port.
   */
  [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
  [JavaFlags(32)]
  [InnerAttribute()]
  public class ViewerPortListener : Portal.Listener
  {
    public virtual void connected(Pin pin)
    {
      owner.logger.info("Viewer connected on pin [" + pin.name() + "].");
      // The wire is cast straight to Viewer.
      owner.viewer = (Viewer)pin.wire();

      // An interactor is looked for only when none is held yet and the viewer has a port named
      // like this class's interactor port.
      if (owner.interactor == null && owner.viewer.containsPort(VolumeProtocolCLR.INTERACTOR))
      {
        java.util.List interactors = owner.viewer.port(VolumeProtocolCLR.INTERACTOR).pins();
        // The first pin whose wire is a FormsVolume becomes the interactor, and later pins are not
        // inspected.
        for (int i = 0; i < interactors.size(); i++)
        {
          Object o = ((Pin)interactors.get(i)).wire();
          if (o is FormsVolume)
          {
            owner.interactor = (Interactor)o;
            break;
          }
        }
      }

      // setup is re-run after the viewer and any interactor found on it are stored.
      owner.setup();
    } // connected

    public virtual void disconnected(Pin pin)
    {
      owner.logger.info("Viewer disconnected from pin [" + pin.name() + "].");
      // Only the viewer is cleared; an interactor taken from it stays set.
      owner.viewer = null;

      owner.setup();
    } // disconnected
    public ViewerPortListener(VolumeProtocolCLR outer){owner=outer;if(outer==null){outer.GetType();}}[JavaFlags(32770)][EditorBrowsable(EditorBrowsableState.Never)]private VolumeProtocolCLR owner;
    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [JavaFlags(4227077)]
    public new virtual Object MemberwiseClone()
    {
      ObjectImpl.clone(this);
      return base.MemberwiseClone();
    } // MemberwiseClone

    [JavaFlags(4227073)]
    public override String ToString()
    {
     return ObjectImpl.jloToString(this);
    } // ToString
  }

  [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
  [JavaFlags(32)]
  [InnerAttribute()]
  public class DataPortListener : Portal.Listener
  {
    public virtual void connected(Pin pin)
    {
      owner.logger.info("DataView connected on pin [" + pin.name() + "].");
      // Stores the DataView and re-runs setup; disconnecting clears it the same way.
      owner.dataView = (DataView)pin.wire();

      owner.setup();
    } // connected

    public virtual void disconnected(Pin pin)
    {
      owner.logger.info("DataView disconnected from pin [" + pin.name() + "].");
      owner.dataView = null;

      owner.setup();
    } // disconnected
    public DataPortListener(VolumeProtocolCLR outer){owner=outer;if(outer==null){outer.GetType();}}[JavaFlags(32770)][EditorBrowsable(EditorBrowsableState.Never)]private VolumeProtocolCLR owner;
    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [JavaFlags(4227077)]
    public new virtual Object MemberwiseClone()
    {
      ObjectImpl.clone(this);
      return base.MemberwiseClone();
    } // MemberwiseClone

    [JavaFlags(4227073)]
    public override String ToString()
    {
     return ObjectImpl.jloToString(this);
    } // ToString
  }

  [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
  [JavaFlags(32)]
  [InnerAttribute()]
  public class InteractorPortListener : Portal.Listener
  {
    public virtual void connected(Pin pin)
    {
      owner.logger.info("Interactor connected on pin [" + pin.name() + "].");
      // A directly wired interactor replaces any interactor picked up from the viewer.
      // Disconnecting clears it even when it came from the viewer.
      owner.interactor = (Interactor)pin.wire();
      owner.setup();
    } // connected

    public virtual void disconnected(Pin pin)
    {
      owner.logger.info("Interactor disconnected from pin [" + pin.name() + "].");
      owner.interactor = null;
      owner.setup();
    } // disconnected
    public InteractorPortListener(VolumeProtocolCLR outer){owner=outer;if(outer==null){outer.GetType();}}[JavaFlags(32770)][EditorBrowsable(EditorBrowsableState.Never)]private VolumeProtocolCLR owner;
    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [JavaFlags(4227077)]
    public new virtual Object MemberwiseClone()
    {
      ObjectImpl.clone(this);
      return base.MemberwiseClone();
    } // MemberwiseClone

    [JavaFlags(4227073)]
    public override String ToString()
    {
     return ObjectImpl.jloToString(this);
    } // ToString
  }

  /// <summary>
  /// The sink that is notified when the image source changes.
  /// </summary>
  [JavaInterfaces("1;lornevia/application/data/utilities/Render3dImageSource+Listener;")]
  [JavaFlags(32)]
  [InnerAttribute()]
  public class ImageSourceListener : Render3dImageSource.Listener
  {
    /// <summary>
    /// Both a changed and an updated source lead to updateBrowserModality, which forwards the
    /// modality only when it differs.
    /// </summary>
    public virtual void sourceChanged(Render3dImageSource source)
    {
      owner.updateBrowserModality();
    }//sourceChanged

    public virtual void sourceUpdated(Render3dImageSource source)
    {
      owner.updateBrowserModality();
    }//sourceUpdated
    public ImageSourceListener(VolumeProtocolCLR outer){owner=outer;if(outer==null){outer.GetType();}}[EditorBrowsable(EditorBrowsableState.Never),JavaFlags(32770)]private VolumeProtocolCLR owner;
    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [JavaFlags(4227077)]
    public new virtual Object MemberwiseClone()
    {
      ObjectImpl.clone(this);
      return base.MemberwiseClone();
    } // MemberwiseClone

    [JavaFlags(4227073)]
    public override String ToString()
    {
     return ObjectImpl.jloToString(this);
    } // ToString

  }

  /**
   * A state change listener that listens to the gui's model.
   */
  [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
  [JavaFlags(32)]
  [InnerAttribute()]
  public class MainMenuStateListener : StateChangeListener
  {
    public virtual void occurred(Object source, StateChangeEvent e)
    {
      // Each AttributeStateChange for MainMenu.Model.chosen triggers updateModelFromMenu. Several
      // such changes in one event repeat the call, and the later calls write nothing because the
      // model already matches the menu.
      for (int i = 0; i < e.size(); i++)
      {
        if (e.get(i) is AttributeStateChange)
        {
         AttributeStateChange attribute = (AttributeStateChange)e.get(i);
         int tag = attribute.tag();
          if (tag == MainMenu.Model.chosen)
            owner.updateModelFromMenu();
        }
      }
    } // occurred
    public MainMenuStateListener(VolumeProtocolCLR outer){owner=outer;if(outer==null){outer.GetType();}}[EditorBrowsable(EditorBrowsableState.Never),JavaFlags(32770)]private VolumeProtocolCLR owner;
    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [JavaFlags(4227077)]
    public new virtual Object MemberwiseClone()
    {
      ObjectImpl.clone(this);
      return base.MemberwiseClone();
    } // MemberwiseClone

    [JavaFlags(4227073)]
    public override String ToString()
    {
     return ObjectImpl.jloToString(this);
    } // ToString
  }
}//VolumeProtocolCLR
}//namespace
