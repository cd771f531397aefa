 /*
  * Exposes whatever DataView is wired to its single "#Input" port as its own data, so downstream
  * code sees one stable view while the source changes. InputListener reacts to the port being
  * connected or disconnected by calling reconnect. reconnect moves the ChangeRelay from the old
  * source to the new one and records a Reset. ChangeRelay copies each change event of the current
  * source into this view and raises it. With nothing wired, queries go to a shared empty viewlet.
  */
 using System;
 using java.util;
 using com.ms.vjsharp.cor;
 using com.ms.vjsharp.lang;
 using lornevia.core;
 using lornevia.data.model;
 using lornevia.toolkit;

namespace lornevia.data
{

[JavaInterfaces("1;lornevia/core/Portal;")]
public class PassThrough : DataView, Portal {
/// <summary>
/// Same text as the port name given to the PortalImpl in the constructor.
/// </summary>
public const string INPUT = "#Input";

private readonly PortalImpl portal;

/// <summary>
/// Shared by all instances and tested by reference, so the relay listener is never added to or
/// removed from it.
/// </summary>
private static DataViewlet Empty = new DataViewlet();

private DataView inner;

private readonly DataSource.ChangeListener proxy;

public PassThrough()
{
portal = new PortalImpl(this, new Port.Definition[] {new Port.Definition("#Input", false, 1, new java.lang.Class[] {java.lang.Class.FromType(typeof(DataView))})});
inner = Empty;
proxy = new ChangeRelay(this);
portal.port("#Input").addListener(new InputListener(this));
}

private void reconnect(DataView input)
{
// The whole switch runs inside one update, and pending changes from the old source are cleared
// before a single Reset is recorded. Listeners therefore get that Reset instead of stale changes.
beginUpdate();
if (!(inner == Empty))
                inner.removeListener(proxy);

// A null input, as sent on disconnect, falls back to Empty.
inner = input != null ? input : Empty;
if (!(inner == Empty))
                inner.addListener(proxy);

clearChanges();
recordChange(StateTransition.Reset, null);
endUpdate();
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

/// <summary>
/// Comes from the ContextBroker, whichever source is wired.
/// </summary>
public override Infospace infospace()
{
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

public virtual Iterator ports()
{
return portal.ports();
}

public virtual Port port(string name)
{
return portal.port(name);
}

public virtual void addPort(Port.Definition defn)
{
portal.addPort(defn);
}

public virtual bool containsPort(string role)
{
return portal.containsPort(role);
}

public virtual void clear()
{
portal.clear();
}

public virtual void addListener(Portal.Listener listener)
{
portal.addListener(listener);
}

public virtual void removeListener(Portal.Listener listener)
{
portal.removeListener(listener);
}

[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
[JavaFlags(4227077)]
public virtual System.Object MemberwiseClone() {
ObjectImpl.clone(this);
return base.MemberwiseClone();
}

[InnerAttribute]
[JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
[JavaFlags(32)]
public class ChangeRelay : DataSource.ChangeListener {
[JavaFlags(32770)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
private PassThrough owner;

public virtual void occurred(DataSource sender, DataSource.ChangeEvent e)
{
// Records the source's event on the owner before raising, so the owner's listeners see it as this
// view's change.
owner.recordChange(e);
owner.raise();
}

public ChangeRelay(PassThrough b)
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
// End of inner class lornevia.data.PassThrough.ChangeRelay
}

[InnerAttribute]
[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
[JavaFlags(32)]
public class InputListener : Portal.Listener {
[JavaFlags(32770)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
private PassThrough owner;

public virtual void connected(Pin pin)
{
// The wired object is cast to DataView, the class named in the port definition.
owner.reconnect((DataView)pin.wire());
}

public virtual void disconnected(Pin pin)
{
owner.reconnect(null);
}

public InputListener(PassThrough b)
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
// End of inner class lornevia.data.PassThrough.InputListener
}

}
}
