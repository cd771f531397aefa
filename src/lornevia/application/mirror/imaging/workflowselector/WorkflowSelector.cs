/*
 * Selects the page layout from a workflow model: the chosen workflow's entry names a protocol and
 * a composite, and the selector switches to them. A DataSet connected on the model port is
 * completed against the Model template and wrapped in a sentry, and ModelChangeListener is
 * subscribed to it. When the currentWorkflow attribute changes, that listener calls
 * setCurrentWorkflow, which applies the protocol and then the composite, and updates the static
 * workflowPrefix. The selector also keeps per-workflow enabled flags and maps localized display
 * names to internal names. It switches between normal composites and maximize variants whose
 * config names embed ".Maximize." plus a viewer component name.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.ui.viewpageselector;
using lornevia.core;
using lornevia.data.model;
using static lornevia.imaging.protocol.PresentationEngine;
using lornevia.imaging.viewer;
using lornevia.util;
using java.util;
using PresentationModel = lornevia.imaging.protocol.PresentationEngine.Model;

namespace lornevia.application.mirror.imaging.workflowselector {

  /// <summary>
  /// A view page selector that is also a Portal; its Portal members forward to the PortalImpl built
  /// in the constructor.
  /// </summary>
  [JavaInterfaces("2;lornevia/core/Portal;lornevia/core/Actor;")]
  public class WorkflowSelector : ViewPageSelector, Portal, Actor {

    /// <summary>
    /// Order matters here: the portal must exist before the model port gets its listener, and both
    /// maps must exist before setupEnabled and setWorkflowName fill them. Because setupEnabled is
    /// virtual, an override runs before any subclass constructor body.
    /// </summary>
    public WorkflowSelector() {
      // The model port is defined with a count of 1 and the interactor port with int.MaxValue;
      // getModel only ever reads pin 0 of the model port.
      portal = new PortalImpl(this,
        new Port.Definition[]{
          new Port.Definition(MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSet))}),
          new Port.Definition(INTERACTOR, true, int.MaxValue, new java.lang.Class[]{java.lang.Class.FromType(typeof(KernelInteractor))})});
      // The qualifier's belongs returns true for every candidate and parent.
      model = new DataDomainSentry(new ModelQualifier(this));
      modelPortSink = new ModelPortListener(this);
      modelSink = new ModelChangeListener(this);
      // Starts empty, so until the model names a workflow, name lookups match only an entry whose
      // name is missing or empty.
      currentWorkflow = "";
      logger = lornevia.application.core.utilities.Log.getLogger(this);
      // From here on, connecting or disconnecting a DataSet on the model port, for example through
      // setModel, reaches ModelPortListener.
      portal.port(MODEL).addListener(modelPortSink);

      workflowEnabled = new java.util.HashMap();
      workflowNameDisplayNameMap = new java.util.HashMap();
      setupEnabled();
      setWorkflowName();
    }

    /// <summary>
    /// Fills workflowNameDisplayNameMap from localized display name to the internal name that
    /// setupEnabled also uses as a key. Each display name comes from this assembly's
    /// ImagingWorkflowRes resource through the bound locale resource manager. If two resources give
    /// the same string, the later put replaces the earlier mapping.
    /// </summary>
    private void setWorkflowName() {
      LocaleResourceManager lrm = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
      String fDMWorkflowResultName = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.workflowselector.resources.ImagingWorkflowRes", "FDMAnalysisDisplayName");
      String lesionAnalysisResultName = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.workflowselector.resources.ImagingWorkflowRes", "LesionAnalysisDisplayName");
      String dceResultName = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.workflowselector.resources.ImagingWorkflowRes", "DCEAnalysisDisplayName");
      String petResultName = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.workflowselector.resources.ImagingWorkflowRes", "PETAnalysisDisplayName");
      String petctResultName = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.workflowselector.resources.ImagingWorkflowRes", "PETCTAnalysisDisplayName");

      workflowNameDisplayNameMap.put(fDMWorkflowResultName, "fDM Analysis");
      workflowNameDisplayNameMap.put(lesionAnalysisResultName, "Lesion Analysis");
      workflowNameDisplayNameMap.put(dceResultName, "DCE Analysis");
      workflowNameDisplayNameMap.put(petResultName, "PET Analysis");
      workflowNameDisplayNameMap.put(petctResultName, "PET-CT Analysis");
    }

    /// <summary>
    /// Returns the mapped internal name, or the input unchanged when it is not a display name.
    /// Passing an internal name such as "PET Analysis" therefore returns it as is.
    /// </summary>
    public virtual String getWorkflowName(String workflowDisplayName) {
      String workflowName = ((String) workflowNameDisplayNameMap.get(workflowDisplayName));
      if (workflowName != null) {
        return (workflowName);
      }
      return (workflowDisplayName);
    }

    /// <summary>
    /// Reverse lookup by a linear scan of the keys: the first display name whose value equals
    /// workflowName is returned, or workflowName itself when none matches. If two display names
    /// share a value, HashMap iteration order decides which one wins.
    /// </summary>
    public virtual String getWorkflowDisplayName(String workflowName) {
      Iterator iterator = workflowNameDisplayNameMap.keySet().iterator();
      while (iterator.hasNext()) {
        String workflowDisplayName = iterator.next().ToString();
        String tempWorkflowName = workflowNameDisplayNameMap.get(workflowDisplayName).ToString();
        if (tempWorkflowName.Equals(workflowName)) {
          return (workflowDisplayName);
        }
      }
      return (workflowName);
    }

    /// <summary>
    /// Keys are internal names, not display names, so isWorkflowEnabled must be given internal
    /// names; getWorkflowName converts from display names.
    /// </summary>
    [JavaFlags(4)]
    public virtual void setupEnabled() {
      workflowEnabled.put("fDM Analysis", java.lang.Boolean.TRUE);
      workflowEnabled.put("PET Analysis", java.lang.Boolean.TRUE);
      workflowEnabled.put("PET-CT Analysis", java.lang.Boolean.TRUE);
      workflowEnabled.put("Lesion Analysis", java.lang.Boolean.TRUE);
      workflowEnabled.put("DCE Analysis", java.lang.Boolean.TRUE);
      workflowEnabled.put("TELLEREN", java.lang.Boolean.TRUE);
      workflowEnabled.put("All", java.lang.Boolean.TRUE);
    }

    public virtual Iterator ports() {
      return this.portal.ports();
    }

    public virtual Port port(String name) {
      return this.portal.port(name);
    }

    public virtual void addPort(Port.Definition defn) {
      this.portal.addPort(defn);
    }

    public virtual bool containsPort(String role) {
      return this.portal.containsPort(role);
    }

    public virtual void clear() {
      this.portal.clear();
    }

    public virtual void addListener(Portal.Listener listener) {
      this.portal.addListener(listener);
    }

    public virtual void removeListener(Portal.Listener listener) {
      this.portal.removeListener(listener);
    }



    /// <summary>
    /// Null when nothing is wired to the model port.
    /// </summary>
    public override DataSet getModel() {
      Port port = this.port(MODEL);
      return (port.count() > 0) ? (DataSet) port.pin(0).wire() : null;
    }

    /// <summary>
    /// Does nothing for the same reference. Otherwise it disconnects the old model before
    /// connecting the new one, so the single-pin model port is free. Passing null only detaches.
    /// </summary>
    public virtual void setModel(DataSet model) {
      DataSet m = getModel();
      if ((m == model)) return;
      if ((m != null)) this.port(MODEL).disconnect(m);
      if ((model != null)) this.port(MODEL).connect(model);
    }

    /// <summary>
    /// Shared by all instances: the text before the first space of the last workflow applied
    /// through any selector, or null before any.
    /// </summary>
    public static String getWorkflowPrefix() {
      return workflowPrefix;
    }

    /// <summary>
    /// Drops every base name containing "Maximize" anywhere, case-sensitively, and keeps the rest
    /// in order. Both "Grid.Maximize.A" and "MaximizeAll" disappear.
    /// </summary>
    public override String[] getCompositeNames(String protocol) {
      ArrayList arrList = new ArrayList();
      String[] names = base.getCompositeNames(protocol);
      for (int i = 0; (i < names.Length); i++) {
        if (StringImpl.indexOf(names[i], "Maximize") < 0) {
          arrList.add(names[i]);
        }
      }
      return ((String[]) arrList.toArray(new String[0]));
    }

    /// <summary>
    /// Returns the protocol's Composite entries in description order. It returns the shared empty
    /// array for a null or empty protocol, a protocol with no data set, or one with no description.
    /// </summary>
    private DataSet[] getComposites(String protocol) {
      DataSet[] composites = WorkflowSelector.EMPTY_DATASET_ARRAY;
      if (!String.IsNullOrEmpty(protocol)) {
        DataSet protocolDataSet = this.getProtocolDataSet(CONFIG_NAME_TAG, protocol);
        if ((protocolDataSet != null) && protocolDataSet.contains(PresentationModel.description)) {
          ArrayList list = new ArrayList();
          SequenceAttribute description = (SequenceAttribute) protocolDataSet.get(PresentationModel.description);
          Iterator descriptions = description.iterator();
          while (descriptions.hasNext()) {
            DataSet composite = (DataSet) descriptions.next();
            if (composite.name().Equals(PresentationModel.Composite.Name)) {
              list.add(composite);
            }
          }
          // Passing a typed empty array makes toArray return a DataSet[], so the cast holds.
          composites = (DataSet[]) list.toArray(WorkflowSelector.EMPTY_DATASET_ARRAY);
        }
      }
      return (composites);
    }

    /// <summary>
    /// Parallel to getComposites: index i holds composite i's config name, or "" when it has none.
    /// </summary>
    public virtual String[] getCompositeConfigNames(String protocol) {
      DataSet[] composites = this.getComposites(protocol);
      String[] names = new String[composites.Length];
      for (int i = 0; (i < composites.Length); i++) {
        names[i] = composites[i].getStringAt(CONFIG_NAME_TAG, 0, "");
      }
      return (names);
    }

    /// <summary>
    /// getMaximizeViewerAllowed and setViewerMaximized compare whole names against this subset.
    /// </summary>
    private String[] getMaximizeCompositeConfigNames(String protocol) {
      ArrayList arrList = new ArrayList();
      String[] names = this.getCompositeConfigNames(protocol);
      for (int i = 0; (i < names.Length); i++) {
        if (StringImpl.indexOf(names[i], "Maximize") >= 0) {
          arrList.add(names[i]);
        }
      }
      return ((String[]) arrList.toArray(new String[0]));
    }

    /// <summary>
    /// Protocols of the current workflow entry, or an empty array when there is none. The array is
    /// reallocated to exactly the list's size, so toArray fills that array and returns it.
    /// </summary>
    public override String[] getProtocols() {
      ArrayList list = new ArrayList();
      String[] protocols = new String[0];
      DataSet currentWorkflowDataSet = this.getCurrentWorkflowDataSet();
      if (currentWorkflowDataSet != null) {
        protocols = (String[]) currentWorkflowDataSet.get(Model.Workflow.protocols).toArray();
        for (int i = 0; (i < protocols.Length); i++) {
          list.add(protocols[i]);
        }
        int size = list.size();
        protocols = new String[size];
      }

      return ((String[]) list.toArray(protocols));
    }

    /// <summary>
    /// Case-insensitive scan over every key; an unknown name gives false. Since setWorkflowEnabled
    /// stores names as given, keys can differ only in case, and the one visited last in HashMap
    /// order then decides.
    /// </summary>
    public virtual bool isWorkflowEnabled(String workflowName) 
    {
      bool isEnabled = false;
      Iterator iterator = workflowEnabled.keySet().iterator();
      while (iterator.hasNext())
      {
        String workflow = (String)iterator.next();
        if (StringImpl.equalsIgnoreCase(workflow, workflowName))
        {
          isEnabled = ((java.lang.Boolean)workflowEnabled.get(workflow)).booleanValue();
        }
      }
      return (isEnabled);
    }

    /// <summary>
    /// Stores the flag under the exact string, so "pet analysis" adds a key beside "PET Analysis"
    /// instead of replacing it.
    /// </summary>
    public virtual void setWorkflowEnabled(String workflowName, bool enabled) {
      workflowEnabled.put(workflowName, (!enabled ? java.lang.Boolean.FALSE : java.lang.Boolean.TRUE));
    }

    public virtual String[] getModalities() {
      return (this.getModalities(this.currentWorkflow));
    }

    /// <summary>
    /// Empty when no workflow entry has this name.
    /// </summary>
    public virtual String[] getModalities(String name) {
      String[] modalities = new String[0];
      DataSet workflow = this.getWorkflowDataSet(name);
      if (workflow != null) {
        modalities = (String[]) workflow.get(Model.Workflow.modalities).toArray();
      }
      return (modalities);
    }


    /// <summary>
    /// Finds the first workflow entry whose name equals name exactly, case-sensitively; an entry
    /// without a name compares as "". Returns null when no model is connected, the model has no
    /// workflow sequence, or nothing matches.
    /// </summary>
    public virtual DataSet getWorkflowDataSet(String name) {
      DataSet workflow = null;
      DataSet model = this.getModel();
      if ((model != null) && model.contains(Model.workflow)) {
        SequenceAttribute workflows = (SequenceAttribute) model.get(Model.workflow);
        Iterator iter = workflows.iterator();
        while (iter.hasNext()) {
          DataSet wf = ((DataSet) iter.next());
          if (wf.getStringAt(Model.Workflow.name, 0, "").Equals(name)) {
            workflow = wf;
            break;
          }
        }
      }
      return (workflow);
    }

    /// <summary>
    /// The protocol must be applied first, because getCompositeName resolves the stored composite
    /// against the composites of the now-current protocol. Each setter is skipped when its value is
    /// already current. With no matching entry, only the name is recorded.
    /// </summary>
    private void setCurrentWorkflow(String name) {
      this.currentWorkflow = name;
      DataSet current = this.getCurrentWorkflowDataSet();
      if (current != null) {
        String protocol = current.getStringAt(Model.Workflow.protocol, 0);
        String composite = current.getStringAt(Model.Workflow.composite, 0, "");
        if (!this.getProtocol().Equals(protocol)) {
          this.setProtocol(protocol);
        }

        // An unknown config name comes back unchanged and is still applied. Only an empty result
        // that no composite maps from leaves the layout alone.
        String compositeConfigName = this.getCompositeName(composite);
        if (!compositeConfigName.Equals("") && !this.getCompositeName().Equals(compositeConfigName)) {
          this.setCompositeByName(compositeConfigName);
        }
      }
    }


    private DataSet getCurrentWorkflowDataSet() {
      return (this.getWorkflowDataSet(this.currentWorkflow));
    }

    [JavaFlags(4)]
    public override void currentProtocolChanged() { }

    [JavaFlags(4)]
    public override void protocolListChanged() { }

    /// <summary>
    /// Allowed only if the current protocol has a composite whose config name is the current config
    /// name + ".Maximize." + the viewer's component name. For example, config "Grid2x2" with
    /// component "A" needs "Grid2x2.Maximize.A". A null viewer gives false.
    /// </summary>
    public virtual bool getMaximizeViewerAllowed(Viewer viewer) {
      if ((viewer != null) && (this != null)) {
        String name = this.getCompositeConfigName() + MAXIMIZE + viewer.getModel().getStringAt(PresentationModel.Component.name, 0, "");
        String[] maximizeable = this.getMaximizeCompositeConfigNames(this.getProtocol());
        foreach (String maximizeName in maximizeable)
        {
          if (maximizeName.Equals(name))
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Scans the current protocol's composites for the current composite name and returns its
    /// config name. Falls back to the composite name when nothing matches or the match has no
    /// config name.
    /// </summary>
    public virtual String getCompositeConfigName() {
      String name = this.getCompositeName();
      DataSet[] composites = this.getComposites(this.getProtocol());
      for (int i = 0; (i < composites.Length); i++) {
        if (composites[i].getStringAt(PresentationModel.Composite.name, 0, "").Equals(name)) {
          name = composites[i].getStringAt(CONFIG_NAME_TAG, 0, name);
          break;
        }
      }
      return (name);
    }

    /// <summary>
    /// Inverse of getCompositeConfigName: the first composite whose config name equals configName
    /// gives its composite name, otherwise configName is returned unchanged.
    /// </summary>
    public virtual String getCompositeName(String configName) {
      String name = configName;
      DataSet[] composites = this.getComposites(this.getProtocol());
      for (int i = 0; (i < composites.Length); i++) {
        if (composites[i].getStringAt(CONFIG_NAME_TAG, 0, "").Equals(configName)) {
          name = composites[i].getStringAt(PresentationModel.Composite.name, 0, configName);
          break;
        }
      }
      return (name);
    }

    /// <summary>
    /// True while the current config name contains ".Maximize.", the form setViewerMaximized
    /// switches to.
    /// </summary>
    public virtual bool getViewerMaximized() {
      if ((this == null)) return false;
      String name = this.getCompositeConfigName();
      return ((name != null) && (StringImpl.indexOf(name, MAXIMIZE) >= 0));
    }

    /// <summary>
    /// Builds the target config name and changes the composite only if that name exists in the
    /// current protocol; otherwise the layout stays as it is. Restoring strips everything from
    /// ".Maximize." on, so "Grid2x2.Maximize.A" goes back to "Grid2x2".
    /// </summary>
    public virtual void setViewerMaximized(bool maximize, Viewer viewer) {
      String name = this.getCompositeConfigName();
      String maximizeName;
      String[] names;
      if (maximize) {
        if (StringImpl.indexOf(name, MAXIMIZE) >= 0) return;
        // The viewer is read only in this branch, so restoring accepts any viewer argument,
        // including null.
        maximizeName = name + MAXIMIZE + viewer.getModel().getStringAt(PresentationModel.Component.name, 0, "");
        names = this.getMaximizeCompositeConfigNames(this.getProtocol());
      }
      else {
        int index = StringImpl.indexOf(name, MAXIMIZE);
        // -1 means not maximized. 0 is also rejected, since the base name would be empty.
        if (0 >= index) return;
        maximizeName = StringImpl.substring(name, 0, index);
        names = this.getCompositeConfigNames(this.getProtocol());
      }
      for (int i = 0; (i < names.Length); i++) {
        if (names[i].Equals(maximizeName)) {
          String composite = this.getCompositeName(maximizeName);
          this.setCompositeByName(composite);
          break;
        }
      }
    }

    [JavaFlags(4227077)]
    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    public new virtual Object MemberwiseClone() {
      ObjectImpl.clone(this);
      return base.MemberwiseClone();
    }

    [JavaFlags(4227073)]
    public override String ToString() {
      return ObjectImpl.jloToString(this);
    }
    /// <summary>
    /// Qualifier for the model sentry; belongs accepts every candidate whatever its parent.
    /// </summary>
    [JavaFlags(32), InnerAttribute, JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
    public class ModelQualifier : DataDomainSentry.Qualifier {
      [JavaFlags(32770)]
      [EditorBrowsable(EditorBrowsableState.Never)]
      private   WorkflowSelector selector;
      public virtual bool belongs(DataSet candidate, DataSet parent) {
        return true;
      }
      public ModelQualifier(WorkflowSelector a) {
        this.selector = a;
        if ((object)a == null) {
          ObjectImpl.getClass(a);
        }
      }
      [JavaFlags(4227077)]
      [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
      public virtual Object MemberwiseClone() {
        ObjectImpl.clone(this);
        return base.MemberwiseClone();
      }
      [JavaFlags(4227073)]
      public override String ToString() {
        return ObjectImpl.jloToString(this);
      }
    } // class WorkflowSelector.ModelQualifier

    [InnerAttribute, JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(32)]
    public class ModelPortListener : Portal.Listener {
      [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
      private   WorkflowSelector selector;
      /// <summary>
      /// Completes the connected DataSet against a fresh result of Model.template(). It then makes
      /// that DataSet the sentry's data set and subscribes the change listener. A pin carrying no
      /// DataSet is ignored.
      /// </summary>
      public virtual void connected(Pin pin) {
        DataSet data = (DataSet) pin.wire();
        if ((data == null)) {
          return;
        }
        data.complete(WorkflowSelector.Model.template());
        selector.model.setDataSet(data);
        selector.model.addListener(selector.modelSink);
      }

      /// <summary>
      /// Undoes connected in reverse order, unsubscribing before clearing, and runs even for a pin
      /// that connected ignored.
      /// </summary>
      public virtual void disconnected(Pin pin) {
        selector.model.removeListener(selector.modelSink);
        selector.model.setDataSet(null);
      }

      public ModelPortListener(WorkflowSelector a) {
        this.selector = a;
        if ((object)a == null) {
          ObjectImpl.getClass(a);
        }
      }
      [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
      public virtual Object MemberwiseClone() {
        ObjectImpl.clone(this);
        return base.MemberwiseClone();
      }
      [JavaFlags(4227073)]
      public override String ToString() {
        return ObjectImpl.jloToString(this);
      }
    } // class WorkflowSelector.ModelPortListener

    [InnerAttribute, JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(32)]
    public class ModelChangeListener : StateChangeListener {
      [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
      private   WorkflowSelector selector;
      /// <summary>
      /// Acts only on attribute changes tagged currentWorkflow; other changes in the event are
      /// skipped. Each match re-reads the value from the model, so several matches in one event
      /// apply the same value. A missing value falls back to the selector's current workflow.
      /// </summary>
      public virtual void occurred(Object source, StateChangeEvent e) {
        DataSet data = this.selector.getModel();
        for (int i = 0; (i < e.size()); i++) {
          if (e.get(i) is AttributeStateChange) {
            AttributeStateChange ascEvent = (AttributeStateChange) e.get(i);
            if (ascEvent.tag() == Model.Workflow.currentWorkflow) {
              String workflow = data.getStringAt(Model.Workflow.currentWorkflow, 0, this.selector.currentWorkflow);
              this.selector.setCurrentWorkflow(workflow);
              // "PET Analysis" gives the prefix "PET". A name without a space, or one starting
              // with a space (index 0), is used whole.
              int index = StringImpl.indexOf(workflow," ");
              if (index>0)
                workflowPrefix = StringImpl.substring(workflow, 0, index);
              else
                workflowPrefix = workflow;   
            }
          }
        }
      }

      public ModelChangeListener(WorkflowSelector a) {
        this.selector = a;
        if ((object)a == null) {
          ObjectImpl.getClass(a);
        }
      }
      [JavaFlags(4227077)]
      [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
      public virtual Object MemberwiseClone() {
        ObjectImpl.clone(this);
        return base.MemberwiseClone();
      }
      [JavaFlags(4227073)]
      public override String ToString() {
        return ObjectImpl.jloToString(this);
      }
    } // class WorkflowSelector.ModelChangeListener

    /// <summary>
    /// Tag constants and the template for the selector's model, resolved through Infoset when the
    /// type initializes.
    /// </summary>
    [JavaFlags(57)]
    public sealed class Model {
      [JavaFlags(25)]
      public static DataSet template() {
        Object obj = _template;
        Monitor.Enter(obj);
        try {
          if (_template[0] == null) {
            _template[0] = Preference.getTemplate(java.lang.Class.FromType(typeof(WorkflowSelector)), "WorkflowSelector.root", "WorkflowSelector.graft", "WorkflowSelector.xml");
          }
        }
        finally {
          Monitor.Exit(obj);
        }
        return ((DataSet) _template[0].copy());
      }
      [JavaFlags(4227077)]
      [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
      public Object MemberwiseClone() {
        ObjectImpl.clone(this);
        return base.MemberwiseClone();
      }
      [JavaFlags(4227073)]
      public override String ToString() {
        return ObjectImpl.jloToString(this);
      }

      public static readonly String Name = "workflowselector:Model";
      public static readonly int workflow = Infoset.tag("workflow");
      /// <summary>
      /// One-element holder that serves both as the lazily filled slot and as the lock object in
      /// template.
      /// </summary>
      private static readonly DataSet[] _template = new DataSet[1];
      [JavaFlags(57)]
      public sealed class Workflow {
        public static readonly String Name = "workflowselector:Workflow";
        public static readonly int name = Infoset.tag("name");
        public static readonly int featureID = Infoset.tag("featureID");
        public static readonly int protocols = Infoset.tag("protocols");
        public static readonly int protocol = Infoset.tag("protocol");
        public static readonly int modalities = Infoset.tag("modalities");
        public static readonly int composite = Infoset.tag("composite");
        public static readonly int currentWorkflow = Infoset.tag("currentWorkflow");
        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public Object MemberwiseClone() {
          ObjectImpl.clone(this);
          return base.MemberwiseClone();
        }
        [JavaFlags(4227073)]
        public override String ToString() {
          return ObjectImpl.jloToString(this);
        }
      } // class WorkflowSelector.Model.Workflow
    } // class WorkflowSelector.Model
    /// <summary>
    /// Turns attribute names into integer tags from the WorkflowSelectorInfoset.xml infoset under
    /// the "workflowselector" prefix. The Model tag fields are computed through tag.
    /// </summary>
    [JavaFlags(57)]
    public sealed class Infoset {
      [JavaFlags(25)]
      public static String prefix() {
        return "workflowselector";
      }
      /// <summary>
      /// Loaded when Infoset first initializes, before any tag call can resolve a name.
      /// </summary>
      public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "WorkflowSelectorInfoset.xml");
      public static java.lang.Class klass() {
        return java.lang.Class.FromType(typeof(Infoset));
      }
      public static int tag(String name) {
        return (instance.getAttributeDefinition(name).getTag());
      }
      [JavaFlags(4227077)]
      [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
      public Object MemberwiseClone() {
        ObjectImpl.clone(this);
        return base.MemberwiseClone();
      }
      [JavaFlags(4227073)]
      public override String ToString() {
        return ObjectImpl.jloToString(this);
      }
    } // class WorkflowSelector.Infoset

    /// <summary>
    /// Name last applied by setCurrentWorkflow; "" until the model reports one.
    /// </summary>
    [JavaFlags(4)]
    public String currentWorkflow;
    /// <summary>
    /// Internal workflow name to java.lang.Boolean, filled by setupEnabled and changed by
    /// setWorkflowEnabled.
    /// </summary>
    [JavaFlags(4)]
    public HashMap workflowEnabled;
    /// <summary>
    /// Attribute tag read for a composite's config name and used to look up protocol data sets.
    /// </summary>
    private const int CONFIG_NAME_TAG = 1074221056;
    /// <summary>
    /// Shared zero-length result, also passed to toArray to type its result.
    /// </summary>
    private static readonly DataSet[] EMPTY_DATASET_ARRAY = new DataSet[0];
    /// <summary>
    /// Joins a config name and a viewer component name in maximize config names. The name filters
    /// above test only the looser "Maximize".
    /// </summary>
    public const String MAXIMIZE = ".Maximize.";
    public const String MODEL = "#ModelPort";
    public const String INTERACTOR = "#InteractorPort";
    private PortalImpl portal;
    /// <summary>
    /// Sentry over the connected model DataSet; ModelPortListener sets and clears its data set.
    /// </summary>
    private readonly DataSentry model;
    private Portal.Listener modelPortSink;
    private readonly StateChangeListener modelSink;
    private lornevia.application.core.interfaces.Logger logger;
    /// <summary>
    /// Localized display name to internal workflow name.
    /// </summary>
    private HashMap workflowNameDisplayNameMap;
    /// <summary>
    /// Static, so the last workflow applied by any instance sets it for all.
    /// </summary>
    private static String workflowPrefix;
  } // class WorkflowSelector
}
