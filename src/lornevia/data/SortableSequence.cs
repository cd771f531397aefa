 /*
  * Collects the images of a series node into a list that callers may reorder with sort and read
  * through members.
  */
 using System;
 using java.util;
 using com.ms.vjsharp.cor;
 using com.ms.vjsharp.lang;
 using lornevia.data.model;
 using lornevia.data.dicom;

namespace lornevia.data
{

[JavaInterfaces("1;lornevia/data/ImageSequence;")]
public class SortableSequence : ImageSequence {
private List images;

public SortableSequence(DataNode series)
{
// Only a node named Dicom.Series is accepted. Null or any other node throws
// IllegalArgumentException.
if (series == null || !StringImpl.equals(series.name(), Dicom.Series))
throw new java.lang.IllegalArgumentException();

List list = series.children();
images = new ArrayList(list.size());
if (list.size() == 0)
return;

DataNode dataNode = (DataNode)list.get(0);
// Only the first child's name is checked; the remaining children are taken without a check.
if (!StringImpl.equals(dataNode.name(), Dicom.Image))
throw new java.lang.IllegalArgumentException();

images = new ArrayList(list.size());
Iterator iterator = list.iterator();
while (iterator.hasNext())
{
dataNode = (DataNode)iterator.next();
// A child holding pixel data is added as an image itself. Any other child contributes its own
// children instead, one level down and unchecked.
if (dataNode.contains(Dicom.pixelData))
{
images.add(dataNode);
continue;
}

Iterator children = dataNode.children().iterator();
while (children.hasNext())
images.add(children.next());
}
}

public virtual void sort(Comparator comparator)
{
if (comparator != null)
Collections.sort(images, comparator);
}

public virtual Collection members()
{
// Returns a read-only view of the same list, so a later sort shows through it.
return Collections.unmodifiableList(images);
}

[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
[JavaFlags(4227077)]
public virtual System.Object MemberwiseClone() {
ObjectImpl.clone(this);
return base.MemberwiseClone();
}

[JavaFlags(4227073)]
public override System.String ToString() {
return ObjectImpl.jloToString(this);
}
// End of class lornevia.data.SortableSequence
}

}
