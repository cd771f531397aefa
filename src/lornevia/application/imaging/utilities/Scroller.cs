/*
 * Keeps a scroll-bar data set (maximum, current, pagesize, tolerance, enabled) in step with the
 * viewers wired to this actor. Each attached viewer gets a DataIndexer, stored in viewerToIndexer.
 * When one indexer's offset changes, the other indexers take the same offset, and the model is
 * rewritten from the indexer with the most points. A change to the model's current value goes the
 * other way, into that base indexer's offset. The reflecting and reconfiguring flags stop these
 * two directions from re-entering each other.
 */
using System;
using com.ms.vjsharp;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.viewer;
using ClassLiteral = java.lang.Class;
namespace lornevia.application.imaging.utilities{
[JavaInterfaces("2;lornevia/core/Actor;lornevia/core/Attachable;")]
public partial class Scroller : PortalImpl,Actor,Attachable{
/// <summary>
/// Declares the single port, Ports.MODEL, whose wires must be DataSet instances; the constructor
/// and getModel look it up by the same literal name.
/// </summary>
private static Port.Definition[] portDefinitions = new Port.Definition[]{new Port.Definition(Ports.MODEL,true,1,new ClassLiteral[]{ClassLiteral.FromType(typeof(DataSet))})};
private Portal.Listener modelPortSink;
private readonly DataSentry model;
private readonly StateChangeListener modelSink;
private readonly DataIndexer.ChangeListener dataIndexerSink;
[JavaFlags(0x14)]
public readonly Logger logger;
/// <summary>
/// Maps each attached Viewer to its DataIndexer. Entries are added in addViewer and removed in
/// removeViewer. As a HashMap it has no defined iteration order, which decides ties in
/// getBaseIndexer.
/// </summary>
[JavaFlags(0x4)]
public java.util.Map viewerToIndexer;
/// <summary>
/// True while indexerChanged copies one offset to the other indexers, so change callbacks caused by
/// those copies are ignored.
/// </summary>
[JavaFlags(0x4)]
public bool reflecting;
/// <summary>
/// True while this class writes the model itself, so currentUpdated ignores the echo of its own
/// writes.
/// </summary>
[JavaFlags(0x4)]
public bool reconfiguring;
public Scroller() : base(portDefinitions){
{
modelPortSink=new ModelPortListener(this);
}
model=new DataDomainSentry(new ModelQualifier(this));
modelSink=new ModelStateListener(this);
dataIndexerSink=new IndexerListener(this);
{
logger = Log.getLogger(this);
}
logger.info("Scroller instantiation started.");
port("#ModelPort").addListener(modelPortSink);
viewerToIndexer = new java.util.HashMap();
reconfiguring = false;
reflecting = false;
model.addListener(modelSink);
{
Infoset.init();
}
logger.info("Scroller instantiation completed.");
}
[JavaFlags(0x4)]
public virtual void setControlModel(DataSet model){
// Only a non-null set is completed against a fresh template copy; null is passed straight to the
// sentry when the model is disconnected.
if (model!=null){
model.complete(Model.template());
}
this.model.setDataSet(model);
reconfigure();
}
[JavaFlags(0x4)]
public virtual DataIndexer createIndexer(Viewer viewer){
DataIndexer indexer=new DataIndexer(viewer);
return indexer;
}
[JavaFlags(0x4)]
public virtual void addViewer(Viewer viewer){
DataIndexer indexer;
indexer=createIndexer(viewer);
// The indexer reports its offset changes back to indexerChanged through dataIndexerSink.
viewerToIndexer.put(viewer,indexer);
indexer.setListener(dataIndexerSink);
reconfigure();
}
[JavaFlags(0x4)]
public virtual void removeViewer(Viewer viewer){
DataIndexer indexer;
// The viewer must have been added before; otherwise get returns null and the next line throws
// NullPointerException.
indexer=((DataIndexer)viewerToIndexer.get(viewer));
// Detaching the listener stops the removed indexer from driving the remaining ones.
indexer.setListener(null);
indexer=null;
viewerToIndexer.remove(viewer);
reconfigure();
}
[JavaFlags(0x4)]
public virtual void indexerChanged(DataIndexer indexer){
// Skipped when disabled, or when the change comes from the setOffset calls in the loop below.
if (enabled()&&!reflecting){
reflecting=true;
java.util.Iterator indexers=viewerToIndexer.values().iterator();
while (indexers.hasNext()){
DataIndexer otherIndexer=(DataIndexer)indexers.next();
// Every indexer except the source takes the source's offset. For example, if one of three viewers
// moves to 12, the other two are set to 12, and any callback they raise returns early because
// reflecting is true.
if (otherIndexer!=indexer){
otherIndexer.setOffset(indexer.getOffset());
}
}
reflecting=false;
// Once all offsets match, the model is refreshed from the base indexer.
reconfigure();
}
}
[JavaFlags(0x4)]
public virtual void currentUpdated(){
if (enabled()&&!reconfiguring){
DataIndexer indexer;
int current=getModel().getIntAt(Model.current,0,0);
int maximum=getModel().getIntAt(Model.maximum,0,0);
// Clamp: current 15 with maximum 10 is written back as 10. The flag keeps the resulting change
// event from re-entering this method.
if (current>maximum){
current=maximum;
reconfiguring=true;
getModel().setAt(Model.current,0,current);
reconfiguring=false;
}
// Only the base indexer is moved; its own change callback then spreads the offset to the others.
indexer=getBaseIndexer();
if (indexer!=null){
indexer.setOffset(current);
}
}
}
[JavaFlags(0x4)]
public virtual void maximumUpdated(){
}
[JavaFlags(0x4)]
public virtual void pagesizeUpdated(){
}
[JavaFlags(0x4)]
public virtual void toleranceUpdated(){
reconfigure();
}
[JavaFlags(0x4)]
public virtual void enabledUpdated(){
reconfigure();
}
[JavaFlags(0x4)]
public virtual void reconfigure(){
// Defaults used when disabled or with no viewers: maximum 0, current 0, pagesize 1.
int npoints=0;
int offset=0;
int psize=1;
DataIndexer indexer=getBaseIndexer();
if (getModel()==null){
return ;
}
reconfiguring=true;
if (enabled()&&indexer!=null){
// Maximum is the last valid offset: 50 points give maximum 49, and current is clamped to at most
// 49. Zero points give 0 rather than -1.
npoints=java.lang.Math.max(0,indexer.getNumPoints()-1);
offset=java.lang.Math.min(indexer.getOffset(),npoints);
psize=getPageSize(indexer);
}
// The three writes are batched, and reconfiguring makes currentUpdated ignore the current change
// they produce.
getModel().beginUpdate();
getModel().setAt(Model.maximum,0,npoints);
getModel().setAt(Model.current,0,offset);
getModel().setAt(Model.pagesize,0,psize);
getModel().endUpdate();
reconfiguring=false;
}
[JavaFlags(0x4)]
public virtual int getPageSize(DataIndexer indexer){
int count=indexer.getViewer().cellCount();
return count;
}
[JavaFlags(0x4)]
public virtual DataIndexer getBaseIndexer(){
// Picks the indexer with the most points, and an equal count keeps the one met first. An empty map
// returns null.
DataIndexer baseIndexer=null;
int npoints=0;
java.util.Iterator indexers=viewerToIndexer.values().iterator();
while (indexers.hasNext()){
DataIndexer indexer=(DataIndexer)indexers.next();
if (baseIndexer==null||indexer.getNumPoints()>npoints){
baseIndexer=indexer;
npoints=baseIndexer.getNumPoints();
}
}
return baseIndexer;
}
[JavaFlags(0x4)]
public virtual bool enabled(){
if (getModel()==null){
return false;
}
// Enabled unless the attribute equals "false" ignoring case. A missing attribute defaults to
// "true", so only values like "FALSE" disable scrolling.
return !StringImpl.equalsIgnoreCase(getModel().getStringAt(Model.enabled,0,"true"),"false");
}
public virtual DataSet getModel(){
Port modelPort;
modelPort=port("#ModelPort");
// The model is whatever is wired to pin 0 of the model port; with no connection the result is
// null.
if (modelPort.count()>0){
return (DataSet)modelPort.pin(0).wire();
}
return null;
}
public virtual void setModel(DataSet model){
DataSet oldModel;
oldModel=getModel();
if (oldModel==model){
return ;
}
if (oldModel!=null){
port("#ModelPort").disconnect(oldModel);
}
if (model!=null){
port("#ModelPort").connect(model);
}
}
public virtual void attached(Pin pin){
Portal other=pin.port().actor;
// Only viewers are tracked here, and other actors on the pin are ignored.
if (other is Viewer){
logger.info(new java.lang.StringBuffer().append("Attached to viewer on pin [").append(pin.name()).append("].").ToString());
Viewer viewer=(Viewer)other;
addViewer(viewer);
}
}
public virtual void detached(Pin pin){
Portal other=pin.port().actor;
if (other is Viewer){
Viewer viewer=(Viewer)other;
removeViewer(viewer);
logger.info(new java.lang.StringBuffer().append("Detached from viewer on pin [").append(pin.name()).append("].").ToString());
}
}
[JavaFlags(0x39)]
public sealed class Ports{
public const string MODEL="#ModelPort";
public Ports(){
}
}
[JavaFlags(0x39)]
public sealed partial class Model{
private static DataSet templateDataSet;
/// <summary>
/// Each tag is looked up by attribute name in the loaded infoset when Model is first initialized.
/// </summary>
public static readonly int maximum=getTag("maximum");
public static readonly int current=getTag("current");
public static readonly int pagesize=getTag("pagesize");
public static readonly int tolerance=getTag("tolerance");
public static readonly int enabled=getTag("enabled");
/// <summary>
/// A copy of the empty Scroller data set that completes a connected model, made once.
/// </summary>
public static DataSet template(){
// The class lock guards the one-time creation of the template set; every call returns a copy of
// it.
lock (ClassLiteral.FromType(typeof(Model))){
if (templateDataSet==null){
templateDataSet=ContextBroker.infospace().createDataSet(Infoset.prefix+":Scroller");
}
}
return (DataSet)templateDataSet.copy();
}
private static int getTag(string name){
int tag=Infoset.instance.getAttributeDefinition(name).getTag();
return tag;
}
public Model(){
}
}
[JavaFlags(0x39)]
public sealed class Infoset{
public const string prefix="scroller";
/// <summary>
/// Loads ScrollerInfoset.xml relative to the Scroller type. infosetFile is a const, so it is usable
/// here even though it is declared below.
/// </summary>
public static readonly lornevia.data.model.Infoset instance=lornevia.data.xml.XmlInfoset.load(ClassLiteral.FromType(typeof(Scroller)),prefix,infosetFile);
private const string infosetFile="ScrollerInfoset.xml";
public static void init(){
}
public Infoset(){
}
}
[InnerAttribute]
[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
[JavaFlags(0x20)]
public class ModelPortListener : Portal.Listener{
private Scroller scroller;
public virtual void connected(Pin pin){
scroller.logger.info("Model set.");
scroller.setControlModel((DataSet)pin.wire());
}
public virtual void disconnected(Pin pin){
scroller.logger.info("Model unset.");
scroller.setControlModel(null);
}
public ModelPortListener(Scroller scroller){
this.scroller=scroller;
}
}
[JavaFlags(0x20)]
[InnerAttribute]
[JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
public class ModelQualifier : DataDomainSentry.Qualifier{
private Scroller scroller;
public virtual bool belongs(DataSet candidate,DataSet parent){
// Every candidate data set is accepted.
bool result=true;
return result;
}
public ModelQualifier(Scroller scroller){
this.scroller=scroller;
}
}
[JavaFlags(0x20)]
[InnerAttribute]
[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
public class ModelStateListener : StateChangeListener{
private Scroller scroller;
public virtual void occurred(object source,StateChangeEvent e){
// One event can carry several changes. Each attribute change is dispatched by tag, and other kinds
// of change are skipped.
for (int index=0;index<e.size();index++){
if (e.get(index) is AttributeStateChange){
AttributeStateChange change=(AttributeStateChange)e.get(index);
if (change.tag()==Model.current){
scroller.currentUpdated();
}
if (change.tag()==Model.maximum){
scroller.maximumUpdated();
}
if (change.tag()==Model.pagesize){
scroller.pagesizeUpdated();
}
if (change.tag()==Model.tolerance){
scroller.toleranceUpdated();
}
if (change.tag()==Model.enabled){
scroller.enabledUpdated();
}
}
}
}
public ModelStateListener(Scroller scroller){
this.scroller=scroller;
}
}
[JavaFlags(0x20)]
[InnerAttribute]
[JavaInterfaces("1;lornevia/application/imaging/utilities/DataIndexer+ChangeListener;")]
public class IndexerListener : DataIndexer.ChangeListener{
private Scroller scroller;
public virtual void changed(DataIndexer source){
scroller.indexerChanged(source);
}
public IndexerListener(Scroller scroller){
this.scroller=scroller;
}
}
}
}
