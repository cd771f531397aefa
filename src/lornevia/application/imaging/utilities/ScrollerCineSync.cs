/*
 * Variant of Scroller for viewers driven by a cine synchronizer. Instead of copying offsets among
 * all indexers, it follows one scroll indexer: among the indexers that have a control indexer, the
 * one with the most points. While a CineSynchronizer is attached, choosing that indexer also
 * writes the name of the slave pin wired to its viewer into the synchronizer model's master
 * attribute. A change to the model's current value moves only that indexer.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.viewer;
using ClassLiteral = java.lang.Class;
namespace lornevia.application.imaging.utilities{
public class ScrollerCineSync : Scroller{
private const int MASTER_TAG=1074221601;
private CineSynchronizer synchronizer;
public ScrollerCineSync(){
logger.info("ScrollerCineSync instantiation started.");
logger.info("ScrollerCineSync instantiation completed.");
}
public override void attached(Pin pin){
base.attached(pin);
Portal other=pin.port().actor;
if (other is CineSynchronizer){
// Only the first synchronizer is kept; a second attachment is logged as an error and ignored.
if (synchronizer==null){
logger.info(new java.lang.StringBuffer().append("Attached to cine synchronizer on pin [").append(pin.name()).append("].").ToString());
synchronizer=(CineSynchronizer)other;
}
else {
logger.error("already attached to cine synchronizer.");
}
}
}
public override void detached(Pin pin){
base.detached(pin);
Portal other=pin.port().actor;
if (other is CineSynchronizer){
synchronizer=null;
logger.info(new java.lang.StringBuffer().append("Detached from cine synchronizer on pin [").append(pin.name()).append("].").ToString());
}
}
[JavaFlags(0x4)]
public override void indexerChanged(DataIndexer indexer){
if (enabled()&&!reflecting){
DataIndexer scrollIndexer=getScrollIndexer();
// Changes from other indexers are ignored; no offsets are copied between viewers.
if (indexer==scrollIndexer){
reconfigure();
}
}
}
[JavaFlags(0x4)]
public override void currentUpdated(){
if (enabled()&&!reconfiguring){
DataIndexer indexer;
int current=getModel().getIntAt(Model.current,0,0);
int maximum=getModel().getIntAt(Model.maximum,0,0);
if (current>maximum){
current=maximum;
reconfiguring=true;
getModel().setAt(Model.current,0,current);
reconfiguring=false;
}
indexer=getScrollIndexer();
if (indexer!=null){
// reflecting makes indexerChanged ignore the callback raised by this setOffset.
reflecting=true;
indexer.setOffset(current);
reflecting=false;
}
}
}
[JavaFlags(0x4)]
public override DataIndexer getBaseIndexer(){
return getScrollIndexer();
}
private DataIndexer getScrollIndexer(){
DataIndexer indexer=null;
Viewer viewer=null;
int noffset=0;
java.util.Iterator viewers=viewerToIndexer.keySet().iterator();
while (viewers.hasNext()){
Viewer otherViewer=(Viewer)viewers.next();
DataIndexer otherIndexer=(DataIndexer)viewerToIndexer.get(otherViewer);
// Indexers without a control indexer cannot become the scroll indexer; an equal point count keeps
// the one met first.
if (otherIndexer.controlIndexer()==null){
continue;
}
else if (indexer==null||otherIndexer.getNumPoints()>noffset){
indexer=otherIndexer;
viewer=otherViewer;
noffset=indexer.getNumPoints();
}
}
if (synchronizer!=null&&viewer!=null){
java.util.Iterator pins=synchronizer.port("#SlavePort").pins().iterator();
while (pins.hasNext()){
Pin pin=(Pin)pins.next();
// Finds the slave pin wired to the chosen viewer. Its name is written as master only when it
// differs ignoring case, so repeated reconfigure calls cause no redundant model writes.
if (pin.wire()==viewer){
if (!StringImpl.equalsIgnoreCase(pin.name(),synchronizer.getModel().getStringAt(MASTER_TAG,0,(string)null))){
synchronizer.getModel().setAt(MASTER_TAG,0,pin.name());
}
}
}
}
return indexer;
}
}
}
