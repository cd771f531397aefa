 /*
  * Wraps an ImageSequence in a DataView whose data queries, listeners and update brackets are
  * forwarded to an inner Viewlet. The constructor ranks the sequence with a NativeOrder and hands
  * that order to the Viewlet. It then passes every member to admit, which subclasses may override
  * to hold images back. The Viewlet reports its events as coming from the bundle and calls back
  * into the bundle's derive to build presentations.
  */
 using System;
 using java.util;
 using com.ms.vjsharp.cor;
 using com.ms.vjsharp.lang;
 using lornevia.core;
 using lornevia.data.model;
 using lornevia.data.dicom;

namespace lornevia.data
{

[JavaInterfaces("1;lornevia/data/ImageSequence;")]
public class ImageBundle : DataView, ImageSequence {
/// <summary>
/// Ranks members in the sequence's own iteration order, and is shared with the inner Viewlet.
/// </summary>
private readonly AbstractLoadMaster.Order comparator;

[JavaFlags(20)] /* protected final */
public readonly DataViewlet inner;

public ImageBundle(ImageSequence sequence)
{
comparator = new NativeOrder();
inner = new Viewlet(this, comparator);
// Ranking runs after the Viewlet exists but before admit, so every member already has its rank
// when it is put.
comparator.assign(sequence);
admit(sequence.members());
}

[JavaFlags(4)] /* protected */
public virtual void admit(Collection images)
{
// Wrapping the puts in one begin/end pair groups all the additions into a single update.
beginUpdate();
Iterator iterator = images.iterator();
while (iterator.hasNext())
inner.put((DataNode)iterator.next(), null);
endUpdate();
}

public override Collection members()
{
return inner.content();
}

public override int rank()
{
return inner.rank();
}

public override int length(int dimension)
{
return inner.length(dimension);
}

public override DataNode image(DataPoint point)
{
return inner.image(point);
}

public override DataNode image(string sopInstance)
{
return inner.image(sopInstance);
}

public override DataNode presentation(DataPoint point)
{
return inner.presentation(point);
}

public override DataNode presentation(DataNode image)
{
return inner.presentation(image);
}

public override bool contains(DataNode image)
{
return inner.contains(image);
}

public override Infospace infospace()
{
// Comes from the ContextBroker, not from the inner viewlet.
return ContextBroker.infospace();
}

public override DataNode sopInstance(SopReference sopref)
{
return inner.sopInstance(sopref);
}

public override Collection content()
{
return inner.content();
}

public override void addListener(DataSource.ChangeListener listener)
{
            inner.addListener(listener);
}

public override void removeListener(DataSource.ChangeListener listener)
{
            inner.removeListener(listener);
}

public override bool hasListener(DataSource.ChangeListener listener)
{
return inner.hasListener(listener);
}

public override void beginUpdate()
{
            inner.beginUpdate();
}

public override void endUpdate()
{
            inner.endUpdate();
}

[JavaFlags(4)] /* protected */
public virtual DataNode derive(DataNode image)
{
// Subclasses can override this to change how a presentation is built, because the Viewlet's derive
// calls here.
return SoftcopyPresentation.derive(image);
}

[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
[JavaFlags(4227077)]
public virtual System.Object MemberwiseClone() {
ObjectImpl.clone(this);
return base.MemberwiseClone();
}

[InnerAttribute]
[JavaFlags(32)]
public class Viewlet : DataViewlet {
[JavaFlags(32770)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
private ImageBundle bundle;

[JavaFlags(4)] /* protected */
public override DataSource eventOwner()
{
return bundle;
}

[JavaFlags(4)] /* protected */
public override DataNode derive(DataNode image)
{
return bundle.derive(image);
}

public Viewlet(ImageBundle b, Comparator comparator):
  base(comparator)
{
  bundle = b;
  ObjectImpl.getClass(b); /* NPE check */
}

[JavaFlags(4227077)]
[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
public virtual System.Object MemberwiseClone() {
ObjectImpl.clone(this);
return base.MemberwiseClone();
}
// End of inner class lornevia.data.ImageBundle.Viewlet
}

}
}
