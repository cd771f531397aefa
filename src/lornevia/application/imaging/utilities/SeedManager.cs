/*
 * Holds seed points in a list in insertion order, and subclasses create new points for a viewer.
 * updateSeedPoint adds a point only if the list does not already contain it, while addSeedPoint
 * allows duplicates. Points removed or cleared are disposed.
 */
using lornevia.data.model;
using lornevia.imaging.viewer;
using ClassLiteral = java.lang.Class;
namespace lornevia.application.imaging.utilities{
public abstract class SeedManager{
private java.util.ArrayList seedList;
public abstract SeedPoint getNewSeedPoint(Viewer viewer);
public virtual SeedPoint getSeedPoint(int index){
SeedPoint point;
// An index outside 0 to size-1 throws IndexOutOfBoundsException.
point=(SeedPoint)seedList.get(index);
return point;
}
public virtual java.util.Iterator getSeedPointIterator(){
java.util.Iterator result;
result=seedList.iterator();
return result;
}
public virtual void addSeedPoint(SeedPoint point){
seedList.add(point);
}
public virtual void updateSeedPoint(SeedPoint point){
if (!hasSeedPoint(point)){
addSeedPoint(point);
}
}
public virtual void updateSeedPoint(SeedPoint point,DataNode image,DataNode presentation,java.awt.geom.Point2D imagePoint){
// The image, presentation and point arguments are unused here and only matter to overriding
// classes.
updateSeedPoint(point);
}
public virtual void removeSeedPoint(SeedPoint point){
seedList.remove(point);
// dispose runs even when the point was not in the list.
point.dispose();
}
public virtual void clearSeedPoints(){
java.util.Iterator points=seedList.iterator();
while (points.hasNext()){
SeedPoint point=(SeedPoint)points.next();
point.dispose();
}
seedList.clear();
}
public virtual bool hasSeeds(){
bool result;
result=!seedList.isEmpty();
return result;
}
public virtual int getNumberOfSeeds(){
int size;
size=seedList.size();
return size;
}
public virtual bool hasSeedPoint(SeedPoint point){
bool result;
result=seedList.contains(point);
return result;
}
public SeedManager(){
seedList=new java.util.ArrayList();
}
}
}
