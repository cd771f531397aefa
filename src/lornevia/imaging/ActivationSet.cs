/*
 * Keeps a map from each Site (a pin paired with an image node) to the object returned by the
 * abstract activate, driven by the activation items stored under ActivationTag in the sentry's
 * data set. Each item names a pin by PinTag and an image by KeyTag or, failing that, by PointTag,
 * resolved through the pin's DataView. State changes on those tags, pins connecting or
 * disconnecting, and DataView node changes all feed into reconcile or into the incremental add and
 * remove. Subclasses supply activate and deactivate, and reflect is called after every state
 * event.
 */
namespace lornevia.imaging;





using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using java.awt;
using java.awt.geom;
using java.util;

/// <summary>
/// An ActivationSet is a DataDomainSentry that maintains a mapping of
/// {@link Site Site}s to genric Objects in response to the number and
/// contents of {@link DataSet}s in a designated set of state attributes
/// incrementally against a dynamically computed subset of Viewer state
/// changes.
/// </summary>
/// <seealso cref="Port">
/// </seealso>
/// <seealso cref="DataDomainSentry">
/// </seealso>
/// <seealso cref="ActivationSet">
/// </seealso>
public abstract class ActivationSet : DataDomainSentry
{
	/// <summary>
	/// The returned object is stored as the site's value, later returned by getSiteData and handed
	/// back to deactivate.
	/// </summary>
	public abstract object activate(Site site);

	/// <summary>
	/// Called after the site has left the map, with the same object activate returned for it.
	/// </summary>
	public abstract void deactivate(Site site, object cookie) ;

	/// <summary>
	/// A change to any of these four tags makes SentryListener rebuild the whole mapping.
	/// </summary>
	private const int ActivationTag = 1074221088;
	private const int PinTag = 1074221066;
	private const int PointTag = 1074221067;
	private const int KeyTag = 1074221082;

	private readonly Port port;
	/// <summary>
	/// Maps each DataView pin to its listener so disconnecting removes that same listener; the
	/// containsKey checks keep a pin from being registered twice.
	/// </summary>
	private HashMap pins = new HashMap();

	/// <summary>
	/// Site to activation object; its keys are what contains, size and iterator report.
	/// </summary>
	private HashMap inner = new HashMap();

	private StateChangeListener sentryListener;
	private class SentryListener : StateChangeListener
	{
		private ActivationSet outerInstance;
		public SentryListener(ActivationSet outerInstance)
		{
			this.outerInstance = outerInstance;
		}
		public virtual void  occurred(object source, StateChangeEvent @event)
		{
			// At most one reconcile per event, however many tagged changes it holds, because the
			// loop breaks after the first.
			for (int k = 0; k < @event.size(); k++)
			{
				StateChange change = @event.get(k);
				if (change is AttributeStateChange)
				{
					int tag = ((AttributeStateChange) change).tag();
					if (tag == ActivationTag || tag == PinTag || tag == PointTag || tag == KeyTag)
					{
						outerInstance.reconcile();
						break;
					}
				}
			}
			// Runs for every event, including those that caused no reconcile.
			outerInstance.reflect(@event);
		}
	}
	/// <summary>
	/// Returned whenever there is nothing to scan, so activation loops simply do not run.
	/// </summary>
	private static readonly Iterator Empty = new ArrayList().iterator();

	/// <summary>
	/// True only inside setDataSet, so replaying connected or disconnected over every pin does not
	/// reconcile once per pin.
	/// </summary>
	private bool locked = false;

	private Portal.Listener portalListener;
	private class PortalListener : Portal.Listener
	{
		private ActivationSet outerInstance;
		public PortalListener(ActivationSet outerInstance)
		{
			this.outerInstance = outerInstance;
		}
		public virtual void  connected(Pin pin)
		{
			if (pin.wire() is DataView && !outerInstance.pins.containsKey(pin))
			{
				lornevia.imaging.ActivationSet.DataViewListener vl = new DataViewListener(outerInstance, pin);
				outerInstance.pins.put(pin, vl);
				((DataView) pin.wire()).addListener(vl);
				if (!(outerInstance.locked))
					outerInstance.reconcile();
			}
		}
		public virtual void  disconnected(Pin pin)
		{
			if (pin.wire() is DataView)
			{
				lornevia.imaging.ActivationSet.DataViewListener vl = (lornevia.imaging.ActivationSet.DataViewListener) outerInstance.pins.remove(pin);
				if (vl != null)
					((DataView) pin.wire()).removeListener(vl);
				if (!(outerInstance.locked))
					outerInstance.reconcile();
			}
		}
	}

	/// <summary>
	/// The sentry starts with no data set; a null port throws before any listener is registered.
	/// </summary>
	public ActivationSet(Port port)
		: base(null)
	{
		sentryListener = new SentryListener(this);
		portalListener = new PortalListener(this);
		if (port == null)
			throw new java.lang.IllegalArgumentException();
		this.port = port;
		addListener(sentryListener);

		// Respond to changes in the portal.
		port.addListener(
			new PortListener(this)
		);
	}
	/// <summary>
	/// Registered for the object's lifetime; unlike PortalListener it reconciles on every DataView
	/// connect or disconnect.
	/// </summary>
	private class PortListener : Portal.Listener
	{
		private ActivationSet outerInstance;
		public PortListener(ActivationSet outerInstance)
		{
			this.outerInstance = outerInstance;
		}
		public virtual void  connected(Pin pin)
		{
			if (pin.wire() is DataView && !outerInstance.pins.containsKey(pin))
			{
				lornevia.imaging.ActivationSet.DataViewListener vl = new DataViewListener(outerInstance, pin);
				outerInstance.pins.put(pin, vl);
				((DataView) pin.wire()).addListener(vl);
				outerInstance.reconcile();
			}
		}
		public virtual void  disconnected(Pin pin)
		{
			if (pin.wire() is DataView)
			{
				lornevia.imaging.ActivationSet.DataViewListener vl = (lornevia.imaging.ActivationSet.DataViewListener) outerInstance.pins.remove(pin);
				if (vl != null)
					((DataView) pin.wire()).removeListener(vl);
				outerInstance.reconcile();
			}
		}
	}

	// A data set belongs here when it is an activation item of this sentry's data set.
	public override bool belongs(DataSet dataset, DataSet parent)
	{
		return parent == getDataSet() && dataset.name().Equals(Config.Activation);
	}

	public virtual Port getPort()
	{
		return port;
	}

	public virtual object getSiteData(Site site)
	{
		return inner.get(site);
	}

	/// <summary>
	/// Returns the site only while it is active, so a valid item whose site has not been activated
	/// still gives null.
	/// </summary>
	public virtual Site getSite(DataSet dset)
	{
		if (dset != null && dset.name().Equals(Config.Activation))
		{
			Site site = this.site(dset);
			return (inner.containsKey(site))?site:null;
		}
		else
			return null;
	}

	public virtual DataSet getDataSet(Site site)
	{
		// Linear scan; the first item resolving to an equal site wins, and null means none
		// matched.
		for (Iterator @as = activation(); @as.hasNext(); )
		{
			DataSet dset = (DataSet) @as.next();
			if (site.Equals(this.site(dset)))
				return dset;
		}
		return null;
	}

	// ---- Map -----------------------------------------------------------------

	public virtual bool contains(Site site)
	{
		return inner.keySet().contains(site);
	}

	public virtual int size()
	{
		return inner.size();
	}

	public virtual Iterator iterator()
	{
		// Read-only view, so callers cannot bypass activate and deactivate.
		return Collections.unmodifiableSet(inner.keySet()).iterator();
	}

	// ---- Activation Helpers --------------------------------------------------

	private Iterator activation()
	{
		DataSet dset = getDataSet();
		SequenceAttribute seq;
		// Empty when there is no data set or it has no ActivationTag sequence.
		return (dset == null) ? ActivationSet.Empty : ((seq = (SequenceAttribute) dset.get(ActivationTag)) == null) ? ActivationSet.Empty : seq.iterator();
	}

	private Site site(DataSet dset)
	{
		// Any unresolved step (no pin, no view, no image) yields null, which reconcile skips.
		Pin pin = port.pin(dset.getStringAt(PinTag, 0, null));
		if (pin == null)
			return null;
		DataView view = (DataView) pin.wire();
		if (view == null)
			return null;
		DataNode image = null;
		string key = dset.getStringAt(KeyTag, 0, null);
		// A key takes precedence; the point is read only when KeyTag is absent.
		if (key != null)
			image = view.image(key);
		else
		{
			DataAttribute point = dset.get(PointTag);
			if (point == null)
				return null;
			 image = view.image(new DataPoint((int[]) point.toArray(new int[point.size()])));
		}
		return (image == null) ? null : new Site(pin, image, view.presentation(image));
	}

	// ---- Data Domain Content Listener ----------------------------------------

	private void  add(Pin pin, DataNode image, DataNode presentation)
	{
		if (pin == null)
			return;
		if (image == null)
			return;
		Site site = new Site(pin, image, presentation);
		// Already-active sites are left alone; a new node is activated only if some item resolves
		// to an equal site.
		if (inner.containsKey(site))
			return;
		for (Iterator sid = activation(); sid.hasNext(); )
		{
			DataSet dset = (DataSet) sid.next();
			if (site.Equals(this.site(dset)))
			{
				inner.put(site, activate(site));
				break;
			}
		}
	}

	private void  remove(Pin pin, DataNode image, DataNode presentation)
	{
		if (pin == null)
			return;
		if (image == null)
			return;
		Site site = new Site(pin, image, presentation);
		// Nodes that were never activated are ignored, so deactivate sees only known cookies.
		if (!inner.containsKey(site))
			return;
		object cookie = inner.remove(site);
		deactivate(site, cookie);
	}

	// ---- Implementation Helpers ----------------------------------------------

	/// <summary> Rebuilds the site mapping from the activation items, activating
	/// new sites and deactivating those that are gone.
	/// </summary>
    private void reconcile()
    {
	    // Example: saved holds A and B, items resolve to B, C and C again; inner becomes B with
	    // its old cookie plus C from one activate call, and A is deactivated afterwards.
	    java.util.Map saved = inner;

	    inner = new java.util.HashMap();

	    for (java.util.Iterator sid = activation(); sid.hasNext(); )
	    {
		    DataSet dset = (DataSet) sid.next();
		    Site site = this.site(dset);
		    // Skipping sites already placed makes duplicate items activate only once.
		    if (site == null || inner.containsKey(site))
			    continue;
		    if (saved.containsKey(site))
		    {
			    object obj = saved.remove(site); inner.put(site, obj);
		    }
		    else
			    inner.put(site, activate(site));
	    }

	    // Nothing vanished, so no deactivation pass is needed.
	    if (saved.isEmpty())
		    return;

	    // Whatever is still in saved matched no item, so it is deactivated only after all new
	    // activations.
	    for (java.util.Iterator sid = saved.entrySet().iterator(); sid.hasNext(); )
	    {
		    java.util.Map.Entry entry = (java.util.Map.Entry) sid.next();
		    Site site = (Site) entry.getKey();
		    deactivate(site, entry.getValue());
	    }
    }

	private sealed class DataViewListener : DataSource.ChangeListener
	{
		private readonly Pin pin;
		private ActivationSet owner;
		public DataViewListener(ActivationSet a, Pin pin) {
			owner = a;
			this.pin = pin;
		}

		public void occurred(DataSource sender, DataSource.ChangeEvent e) {
			for (int k = 0; k < e.size(); k++) {
				DataSource.Change ch = e.get(k);
				DataNode n = ch.node();
				// The presentation is looked up before add or remove because Site stores it.
				DataNode p = ((DataView) sender).presentation(n);
				if(ch.transition() == lornevia.data.model.StateTransition.Added)
					owner.add(pin, n, p);
				else if (ch.transition() == lornevia.data.model.StateTransition.Removed)
					owner.remove(pin, n, p);
				else {
					// Any other transition rebuilds everything, which also covers the remaining
					// changes, so the loop stops.
					owner.reconcile();
					break;
				}
			}
		}
	}

	/// <summary> Sets the activation data set, connecting to or disconnecting from
	/// the port's pins when a data set appears or goes away.
	/// </summary>
	/// <seealso cref="StateChangeListener">
	/// </seealso>
	public override void setDataSet(DataSet activation)
	{
		// Same data set is a no-op; going from none to some attaches PortalListener and replays
		// existing pins, going from some to none replays disconnects and detaches; swapping one
		// data set for another touches no listeners.
		if (getDataSet() == activation)
			return ;
		locked = true;
		if (getDataSet() == null)
		{
			port.addListener(portalListener);
			for (int ix = 0; ix < port.count(); ++ix)
				portalListener.connected(port.pin(ix));
		}
		else if (activation == null)
		{
			for (int ix = 0; ix < port.count(); ++ix)
				portalListener.disconnected(port.pin(ix));
			port.removeListener(portalListener);
		}
		locked = false;

		base.setDataSet(activation);
		relay((Context) null);
	}

	/// <summary>
	/// Empty hook for subclasses, run after each state event.
	/// </summary>
	public virtual void reflect(StateChangeEvent @event)
	{
	}

	// ---- Data Structures -----------------------------------------------------

	public sealed class Site : object
	{
		public readonly Pin pin;
		public readonly DataNode image;
		public readonly DataNode presentation;
		public Site(Pin pin, DataNode image, DataNode presentation) {
			this.pin = pin;
			this.image = image;
			this.presentation = presentation;
			// Hash combines pin and image with 17 and 37 and leaves out presentation, matching
			// Equals.
			int code = 17;
			code = 37 * code + ((pin == null) ? 0 : ((object)pin is string) ? ((string)(object)pin).GetHashCode() : pin.GetHashCode());
			code = 37 * code + ((image == null) ? 0 : image.GetHashCode());
			hashcode = code;
		}
		private readonly int hashcode;
		public override int GetHashCode() {
			return hashcode;
		}
		public override bool Equals(object obj) {
			if (this == obj)
				return true;
			if (!(obj is Site))
				return false;
			Site site = (Site) obj;
			// Reference comparison, so two sites are equal only when they share the same pin and
			// image objects, whatever their presentations.
			return site.pin == pin && site.image == image;
		}
	}
}
