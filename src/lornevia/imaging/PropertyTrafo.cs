/*
 * Mirrors a host DataSet's attributes into a toolkit PropertySet and keeps the mirror current. The
 * constructor registers a HostListener and the trafo itself as the host's aspect, then copies
 * existing attributes through reflect. Later changes reach reflect(int, StateTransition) through
 * the listener. Plain attributes are written or removed, while sequence attributes become child
 * trafos bound through the aspect factory. Each addition or removal is announced through link,
 * which subclasses may extend.
 */
namespace lornevia.imaging {
using Connection = lornevia.toolkit.Connection ;
using PropertySet = lornevia.toolkit.imaging.PropertySet ;
using ContextAspect = lornevia.core.ContextAspect ;
using ContextAspectFactory = lornevia.core.ContextAspectFactory ;
using Context = lornevia.data.model.Context ;
using DataSet = lornevia.data.model.DataSet ;
using DataAttribute = lornevia.data.model.DataAttribute ;
using EntityDefinition = lornevia.data.model.EntityDefinition ;
using StateChangeEvent = lornevia.data.model.StateChangeEvent ;
using StateChangeListener = lornevia.data.model.StateChangeListener ;
using StateChange = lornevia.data.model.StateChange ;
using ValueRepresentation = lornevia.data.dicom.ValueRepresentation ;
using System ;
using Integer = java.lang.Integer ;
using StateTransition = lornevia.data.model.StateTransition ;


/// <summary>
/// Receives change events from the host DataSet and passes them on to the
/// wrapped PropertySet.
/// </summary>
public class PropertyTrafo : ContextAspect {
  [com.ms.vjsharp.cor.JavaFlags(28)]
  public const int SELF = -2;
  [com.ms.vjsharp.cor.JavaFlags(20)]
  public readonly PropertySet propertySet;
  [com.ms.vjsharp.cor.JavaFlags(20)]
  public readonly DataSet hostSet;
  [com.ms.vjsharp.cor.JavaFlags(20)]
  public readonly ContextAspectFactory aspectFactory;
  /// <summary>
  /// Forwards the host's attribute changes to reflect, and is created and added to the host in the
  /// constructor.
  /// </summary>
  private readonly StateChangeListener listener;
  /// <summary>
  /// Child trafos for sequence items, newest first. It starts as the shared empty array and is only
  /// ever swapped for a fresh copy, never edited in place.
  /// </summary>
  private PropertyTrafo[] children;
  private static readonly PropertyTrafo.Factory DEFAULT_GENERATOR = new DefaultGenerator();
  private static readonly PropertyTrafo[] CHILDLESS = new PropertyTrafo[0];
  
  
  public virtual ContextAspectFactory factory(){
    return aspectFactory;
  }
  
  [com.ms.vjsharp.cor.JavaFlags(17)]
  public DataSet host(){
    var DataSet = this.hostSet;
    return DataSet;
  }
  
  public virtual void unbind(){
  }

  [com.ms.vjsharp.cor.JavaFlags(17)]
  public PropertySet proxy()
  {
    var PropertySet = this.propertySet;
    return PropertySet;
  }

  public PropertyTrafo(DataSet host, String type, ContextAspectFactory factory) : this(host, type, factory, DEFAULT_GENERATOR)
  {
  }

  /// <summary>
  /// Fields are assigned before the listener, aspect registration and initial copy, because reflect
  /// reads all of them.
  /// </summary>
  public PropertyTrafo(DataSet host, String type, ContextAspectFactory factory, PropertyTrafo.Factory generator){
    this.children = CHILDLESS;
    this.listener = new HostListener(this);
    this.propertySet = generator.newInstance((Connection)factory.get("#Toolkit"), type);
    this.hostSet = host;
    this.aspectFactory = factory;
    host.addListener(this.listener);
    host.setAspect(factory, -2, this);
    // Copies the attributes present at construction, marked Relayed, so the property set starts in
    // step with the host.
    reflect();
  }
  private void reflect(){
    java.util.Iterator iterator = this.host().iterator();
    while (iterator.hasNext()) {
      var dataAttribute = (DataAttribute)iterator.next();
      reflect(dataAttribute.tag(), StateTransition.Relayed);
    }
  }
  /// <summary>
  /// Sequences (VR SQ) rebuild the children whatever the transition. A Removed transition deletes
  /// the property, and any other transition writes the attribute's current value from index 0.
  /// </summary>
  [com.ms.vjsharp.cor.JavaFlags(4)]
  public virtual void reflect(int n, StateTransition transition){
    PropertyTrafo DicomRecord = this;
    var attributeDefinition = DicomRecord.host().definition().getInfoset().getAttributeDefinition(n);
    if (attributeDefinition.getValueRepresentation() == ValueRepresentation.SQ) {
      DicomRecord.updateChildren(n);
    }
    else if (transition == StateTransition.Removed) {
      DicomRecord.propertySet.removeProperty(n);
    }
    else {
      var DataAttribute = DicomRecord.host().get(n);
      var innerArray = DataAttribute.getInnerArray();
      // The inner array type picks the setProperty overload, and only the first size() entries are
      // passed. Any other array type leaves the property untouched. Strings also carry the isUTF8
      // flag for the tag.
      if (innerArray is String[]) {
        DicomRecord.propertySet.setProperty(n, 0, DicomRecord.isUTF8(n), (String[])innerArray, 0, DataAttribute.size());
      }
      else if (innerArray is int[]) {
        DicomRecord.propertySet.setProperty(n, 0, (int[])innerArray, 0, DataAttribute.size());
      }
      else if (innerArray is short[]) {
        DicomRecord.propertySet.setProperty(n, 0, (short[])innerArray, 0, DataAttribute.size());
      }
      else if (innerArray is double[]) {
        DicomRecord.propertySet.setProperty(n, 0, (double[])innerArray, 0, DataAttribute.size());
      }
      else if (innerArray is float[]) {
        DicomRecord.propertySet.setProperty(n, 0, (float[])innerArray, 0, DataAttribute.size());
      }
    }
  }
  /// <summary>
  /// Adds children for new sequence items, then drops children whose data set is no longer an item.
  /// It is synchronized so that two updates cannot interleave their array swaps.
  /// </summary>
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
  private void updateChildren(int n){
    PropertyTrafo dataAttribute = this;
    dataAttribute.adopt(n);
    dataAttribute.abandon(n);
  }
  /// <summary>
  /// For each item index 0..sizeOf(n,0)-1 the aspect factory binds a trafo. A null result is
  /// skipped, and a trafo already present is not added twice.
  /// </summary>
  private void adopt(int n){
    int n2 = this.host().sizeOf(n, 0);
    for (int i = 0; i < n2; ++i) {
      var dataSet = this.host().getDataSetAt(n, i);
      var propertyTrafo = (PropertyTrafo)this.aspectFactory.bind(dataSet);
      if (propertyTrafo != null) {
        int n3;
        for (n3 = 0; n3 < this.children.Length && propertyTrafo != this.children[n3]; ++n3) {
          // loop
        }
        // When the trafo is not found it is prepended: with children [A] and a new B, the array
        // becomes [B, A] and link(B, true) follows.
        if (n3 == this.children.Length) {
          var propertyTrafos = this.children;
          this.children = new PropertyTrafo[propertyTrafos.Length + 1];
          this.children[0] = propertyTrafo;

          Array.Copy(propertyTrafos, 0, this.children, 1, propertyTrafos.Length);
          this.link(propertyTrafo, true);
        }
      }
    }
  }
  /// <summary>
  /// A child is kept only if its host is, by reference, the data set at some item index of sequence
  /// n.
  /// </summary>
  private void abandon(int n){
    int n2 = this.host().sizeOf(n, 0);

    for (var n3 = 0; n3 < this.children.Length; ++n3) {
      var DataSet = this.children[n3].host();
      int n3_ = 0;
      for (; n3_ < n2 && DataSet != this.host().getDataSetAt(n, n3_); ++n3_) {
      }
      // When the child is not found among the n2 items, the array is copied without slot n3 and
      // the removal is announced with link(child, false).
      if (n3_ == n2) {
        var propertyTrafos = this.children;
        var abandoned = propertyTrafos[n3];
        this.children = new PropertyTrafo[propertyTrafos.Length - 1];

        Array.Copy(propertyTrafos, 0, this.children, 0, n3);
        Array.Copy(propertyTrafos, n3 + 1, this.children, n3, propertyTrafos.Length - 1 - n3);
        this.link(abandoned, false);
        // The next child has shifted into slot n3, so that slot is checked again. With children
        // [B, A, C] and only A still an item, the result is [A].
        --n3;
      }
    }
  }
  /// <summary>
  /// Links the child's property set to this one, with n true on adoption and false on abandonment.
  /// </summary>
  [com.ms.vjsharp.cor.JavaFlags(4)]
  public virtual void link(PropertyTrafo propertyTrafo, bool n){
    propertyTrafo.propertySet.link(this.propertySet, n);
  }
  /// <summary>
  /// Always true here, and subclasses can override it to pass a different flag per tag.
  /// </summary>
  [com.ms.vjsharp.cor.JavaFlags(4)]
  public virtual bool isUTF8(int tag){
    var boolean = true;
    return boolean;
  }

  [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
  [com.ms.vjsharp.cor.JavaFlags(4227077)]
  public virtual object MemberwiseClone(){
    var Object = base.MemberwiseClone();
    com.ms.vjsharp.lang.ObjectImpl.clone(this);
    return Object;
  }
  
  [com.ms.vjsharp.cor.JavaFlags(4227073)]
  public override String ToString(){
    return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
  }
  
  [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/PropertyTrafo+Factory;")]
  [com.ms.vjsharp.cor.JavaFlags(32)]
  [com.ms.vjsharp.cor.InnerAttribute]
  public class DefaultGenerator : PropertyTrafo.Factory {
    
    public virtual PropertySet newInstance(Connection connection, String type)
    {
      return new PropertySet(connection, type);
    }
    
    [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [com.ms.vjsharp.cor.JavaFlags(4227077)]
    public virtual object MemberwiseClone(){
      object Anonymous_MemberwiseClone_rv = base.MemberwiseClone();
      com.ms.vjsharp.lang.ObjectImpl.clone(this);
      return Anonymous_MemberwiseClone_rv;
    }
    
    [com.ms.vjsharp.cor.JavaFlags(4227073)]
    public override String ToString() { return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
    
    public DefaultGenerator() {
    }
  }

  [com.ms.vjsharp.cor.JavaFlags(32)]
  [com.ms.vjsharp.cor.InnerAttribute]
  [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
  public class HostListener : StateChangeListener {
    
    [com.ms.vjsharp.cor.JavaFlags(32770)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
   private PropertyTrafo outer;

    [com.ms.vjsharp.cor.JavaFlags(4)]
    public virtual void occurred(object sender, StateChangeEvent stateChangeEvent){
      // Recurrent events are dropped whole. In other events, changes are reflected in event order
      // and non-attribute changes are skipped.
      if (stateChangeEvent.isRecurrent())
        return;
      for (var i = 0; i < stateChangeEvent.size(); ++i) {
        var stateChange = stateChangeEvent.get(i);
        if (!(stateChange is lornevia.data.model.AttributeStateChange))
          continue;

        var attributeStateChange = (lornevia.data.model.AttributeStateChange)stateChange;
        this.outer.reflect(attributeStateChange.tag(), attributeStateChange.transition());
      }
    }

    public HostListener(PropertyTrafo a) {
      this.outer = a;
      if (a == null) 
        com.ms.vjsharp.lang.ObjectImpl.getClass(a);
    }
    
    [com.ms.vjsharp.cor.JavaFlags(4227077)]
    [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    public virtual object MemberwiseClone(){
      object Anonymous_MemberwiseClone_rv = base.MemberwiseClone();
      com.ms.vjsharp.lang.ObjectImpl.clone(this);
      return Anonymous_MemberwiseClone_rv;
    }
    
    [com.ms.vjsharp.cor.JavaFlags(4227073)]
    public override String ToString() { return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
  }
  /// <summary>
  /// Lets a caller choose what PropertySet the constructor creates for the toolkit connection and
  /// type name.
  /// </summary>
  [com.ms.vjsharp.cor.JavaFlags(1545)]
  [com.ms.vjsharp.cor.JavaInterface]
  public interface Factory {
    PropertySet newInstance(Connection connection, String type);
  }
}
}
