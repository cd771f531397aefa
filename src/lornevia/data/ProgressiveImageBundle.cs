 /*
  * Reveals a sequence's images in stages as they finish loading, grouping them by the rank an
  * AbstractLoadMaster.Order gives them. admit only records the full member set, so the inner
  * viewlet starts empty. The constructor builds one Chunk per rank, sorted ascending, followed by
  * a catch-all Latch. Each loaded call files the image as ready or cached and then calls progress,
  * which flushes a complete chunk into the viewlet and posts the Yielder. The Yielder's recharge
  * posts the Recharger with the timeout, and the Recharger sets idle again and retries.
  */
 using System;
 using java.util;
 using com.ms.vjsharp.cor;
 using com.ms.vjsharp.lang;
 using lornevia.core;
 using lornevia.data.model;
 using lornevia.util;
 using lornevia.toolkit;

namespace lornevia.data
{

[JavaInterfaces("1;lornevia/data/AbstractLoadMaster+Listener;")]
public class ProgressiveImageBundle : ImageBundle, AbstractLoadMaster.Listener {
private int timeout;

private readonly bool trace;

private AbstractLoadMaster.Order order;

/// <summary>
/// Every member of the sequence, set by admit during the base constructor. Unlike content(), it
/// includes images not yet shown.
/// </summary>
private Set images;

/// <summary>
/// Loaded images whose rank is above the current chunk's rank, held until a later chunk matches
/// them.
/// </summary>
private readonly Set cache;

/// <summary>
/// Loaded images that match the current chunk and are waiting to be put into the viewlet.
/// </summary>
private readonly Set ready;

/// <summary>
/// False from a flush until the Recharger calls proceed, which blocks further flushes meanwhile.
/// </summary>
private bool idle;

private bool _enabled;

private bool _coalesce;

private bool complete;

private Iterator chunks;

private Chunk chunk;

private readonly java.lang.Runnable yielder;

private Recharger recharger;

public ProgressiveImageBundle(ImageSequence sequence, AbstractLoadMaster.Order order):
  base(sequence)
{
cache = new HashSet();
ready = new HashSet();
idle = true;
_enabled = true;
_coalesce = true;
complete = false;
yielder = new Yielder(this);
this.order = order;
timeout = Preference.getInt(java.lang.Class.FromType(typeof(ProgressiveImageBundle)), "ProgressiveImageBundle.timeout", 500);
trace = Preference.getBoolean(java.lang.Class.FromType(typeof(ProgressiveImageBundle)), "ProgressiveImageBundle.trace", false);
IntHashtable table = new IntHashtable();
// images is already set here because the base constructor's call to admit runs this class's
// override.
Iterator iterator = images.iterator();
while (iterator.hasNext())
{
int level = order.rank(iterator.next());
Chunk found = (Chunk)table.get(level);
if (found == null)
table.put(level, found = new Chunk(this, level));

found.count = found.count + 1;
}
ArrayList list = new ArrayList(table.size());
Iterator values = table.iterator();
while (values.hasNext())
list.add(values.next());

// Chunks are sorted by rank before the Latch is appended, so the Latch always comes last. Example:
// ranks 0, 0, 1 give chunks (rank 0, count 2) and (rank 1, count 1), then the Latch.
Collections.sort(list, new ChunkOrder(this));
list.add(new Latch(this));
chunks = list.iterator();
chunk = (Chunk)chunks.next();
}

[JavaFlags(4)] /* protected */
public override void admit(Collection images)
{
// Only records the members. Nothing is put into the viewlet here, so the bundle starts empty.
this.images = Collections.unmodifiableSet(new HashSet(images));
}

public virtual void loaded(DataNode image)
{
if (image == null)
return;

if (images.contains(image))
{
// An image matches when its rank is at or below the current chunk's rank.
if (chunk.matches(image))
ready.add(image);
else
cache.add(image);
progress();
}
}

public override Collection members()
{
return images;
}

public virtual int remaining()
{
return images.size() - inner.length(0);
}

public virtual int pending()
{
return cache.size() + ready.size();
}

public virtual void progress()
{
if (remaining() == 0)
{
if (!complete)
if (trace)
                        Logger.getLogger(ObjectImpl.getClass(this)).info("complete.");
complete = true;
return;
}

// A flush waits until the ready set holds at least the current chunk's count, so a chunk appears
// whole.
if (_enabled && idle && ready.size() >= chunk.count)
{
beginUpdate();
Iterator readyIterator;
DataNode dataNode;
Iterator cacheIterator;
DataNode cachedNode;
do
{
readyIterator = ready.iterator();
while (readyIterator.hasNext())
{
dataNode = (DataNode)readyIterator.next();
if (!inner.contains(dataNode))
inner.put(dataNode, null);
readyIterator.remove();
}
// This is taken before advancing, so a rank-0 chunk, or a flush with coalescing switched off,
// stops after one chunk.
bool flag = chunk.rank > 0 && _coalesce;
if (chunks.hasNext())
chunk = (Chunk)chunks.next();

cacheIterator = cache.iterator();
while (cacheIterator.hasNext())
{
cachedNode = (DataNode)cacheIterator.next();
if (chunk.matches(cachedNode))
{
ready.add(cachedNode);
cacheIterator.remove();
}
}
// The last chunk takes whatever is still missing as its count, so the final stage fires once every
// remaining image is ready.
if (!chunks.hasNext())
chunk.count = remaining();

// Keeps flushing the following chunks in the same update while they are already fully ready.
// Example: take chunks of rank 1 and rank 2 with counts 3 and 2, all five loaded. Rank 1 is
// flushed, then rank 2's two cached images move to ready. Since 2 >= 2, they are flushed too.
if (!flag || chunk.count == 0 || ready.size() < chunk.count)
break;
}
while (true);
endUpdate();
// Stays false until the posted Yielder, and then the Recharger, bring the bundle back through
// proceed.
idle = false;
Postmaster postmaster = (Postmaster)ContextBroker.bindToObject("#Postmaster");
postmaster.post(yielder);
}
}

public virtual bool enabled()
{
return _enabled;
}

public virtual void enabled(bool val)
{
_enabled = val;
if (_enabled)
progress();
}

public virtual bool coalesce()
{
return _coalesce;
}

public virtual void coalesce(bool val)
{
_coalesce = val;
}

[JavaFlags(4)] /* protected */
public virtual void recharge()
{
// Created once and reused. It holds the bundle only weakly, so a pending post does not keep a
// discarded bundle alive.
if (recharger == null)
recharger = new Recharger(this);

Postmaster postmaster = (Postmaster)ContextBroker.bindToObject("#Postmaster");
postmaster.post(recharger, timeout);
}

[JavaFlags(4)] /* protected */
public virtual void proceed()
{
idle = true;
progress();
}

[InnerAttribute]
[JavaFlags(34)]
private class Chunk {
[JavaFlags(0)]
public int rank;

[JavaFlags(0)]
public int count;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
[JavaFlags(32770)]
private ProgressiveImageBundle owner;

[JavaFlags(0)]
public Chunk(ProgressiveImageBundle b, int rank)
{
  owner = b;
  ObjectImpl.getClass(b); /* NPE check */
this.rank = rank;
}

[JavaFlags(0)]
public virtual bool matches(DataNode node)
{
// Uses the bundle's own order, not the NativeOrder that ranks the viewlet.
return owner.order.rank(node) <= rank;
}

[JavaFlags(4227077)]
[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
public virtual System.Object MemberwiseClone() {
ObjectImpl.clone(this);
return base.MemberwiseClone();
}

[JavaFlags(4227073)]
public override System.String ToString() {
return ObjectImpl.jloToString(this);
}
// End of inner class lornevia.data.ProgressiveImageBundle.Chunk
}

[InnerAttribute]
[JavaFlags(34)]
private class Latch : Chunk {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
[JavaFlags(32770)]
private ProgressiveImageBundle owner;

[JavaFlags(0)]
public Latch(ProgressiveImageBundle b):
  base(b, int.MaxValue)
{
  owner = b;
  ObjectImpl.getClass(b); /* NPE check */
// Rank int.MaxValue and a match-all test make the Latch accept any image. progress replaces this
// count with remaining() once the Latch becomes the last chunk.
count = 128;
}

[JavaFlags(0)]
public override bool matches(DataNode node)
{
return true;
}
// End of inner class lornevia.data.ProgressiveImageBundle.Latch
}

[JavaFlags(42)]
[JavaInterfaces("1;java/lang/Runnable;")]
private class Recharger : java.lang.Runnable {
private readonly java.lang.@ref.WeakReference outer;

[JavaFlags(0)]
public Recharger(ProgressiveImageBundle bundle)
{
outer = new java.lang.@ref.WeakReference(bundle);
}

public virtual void run()
{
ProgressiveImageBundle b = (ProgressiveImageBundle)outer.get();
if (b != null)
b.proceed();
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
// End of inner class lornevia.data.ProgressiveImageBundle.Recharger
}

[InnerAttribute]
[JavaInterfaces("1;java/lang/Runnable;")]
[JavaFlags(32)]
public class Yielder : java.lang.Runnable {
[JavaFlags(32770)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
private ProgressiveImageBundle owner;

public virtual void run()
{
owner.recharge();
}

public Yielder(ProgressiveImageBundle b)
{
  owner = b;
  ObjectImpl.getClass(b); /* NPE check */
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
// End of inner class lornevia.data.ProgressiveImageBundle.Yielder
}

[InnerAttribute]
[JavaInterfaces("1;java/util/Comparator;")]
[JavaFlags(32)]
public class ChunkOrder : Comparator {
[JavaFlags(32770)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
private ProgressiveImageBundle owner;

public virtual int compare(System.Object o1, System.Object o2)
{
return ((ProgressiveImageBundle.Chunk)o1).rank - ((ProgressiveImageBundle.Chunk)o2).rank;
}

public ChunkOrder(ProgressiveImageBundle b)
{
  owner = b;
  ObjectImpl.getClass(b); /* NPE check */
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
// End of inner class lornevia.data.ProgressiveImageBundle.ChunkOrder
}

}
}
