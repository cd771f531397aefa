/*
 * Routes data-model change events from watched sentries to listeners registered by key. The
 * dispatcher is itself a map from string keys to lists of listeners. A key is either a bare data
 * set name or that name with a numeric tag appended. Every sentry added gets the shared
 * HubListener. For each content change in an event, the hub looks up listeners under the data
 * set's name and under name plus tag, and calls each listener at most once per event.
 * invokeListeners builds a synthetic relayed event and pushes it through the same hub.
 */
namespace lornevia.imaging.volume
{
	
	using DataEntity = lornevia.data.model.DataEntity;
	using DataSentry = lornevia.data.model.DataSentry;
	using DataSet = lornevia.data.model.DataSet;
	using StateChange = lornevia.data.model.StateChange;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	using StateTransition = lornevia.data.model.StateTransition;
	using ArrayList = java.util.ArrayList;
	using HashMap = java.util.HashMap;
	
	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class Dispatcher : HashMap
	{
	    /// <summary>
	    /// Passed into every aspect change that invokeListeners synthesizes.
	    /// </summary>
	    private lornevia.data.model.Context context;
	    /// <summary>
	    /// Sentries this dispatcher has attached its hub to; used only to reject duplicate adds and
	    /// ignore unknown removes.
	    /// </summary>
	    private readonly ArrayList sentryList;
	    /// <summary>
	    /// One listener shared by all sentries; it reads this dispatcher's map through its owner
	    /// reference.
	    /// </summary>
	    [com.ms.vjsharp.cor.JavaFlags(16)]
	    public readonly StateChangeListener listenerHub;
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public Dispatcher(lornevia.data.model.Context context)
	    {
	        this.sentryList = new ArrayList();
			// The hub keeps a reference back to this map, so it sees listeners registered at any
			// later time.
			this.listenerHub = new Dispatcher.HubListener(this);
	        this.context = context;
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  void addSentry(DataSentry sentry)
	    {
	        // A repeated add is ignored, so the hub is never attached twice to one sentry.
	        if (sentryList.contains(sentry))
	        {
	            return ;
	        }

	        sentryList.add(sentry);
	        sentry.setRecursive(true);
	        sentry.addListener(listenerHub);
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  void removeSentry(DataSentry sentry)
	    {
	        // Removing a sentry that was never added does nothing.
	        if (!sentryList.contains(sentry))
	        {
	            return ;
	        }

	        sentryList.remove(sentry);
	        sentry.removeListener(listenerHub);
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  void addListener(string type, int[] tags, StateChangeListener listener)
	    {
		    for (int i = 0; i < tags.Length; i++)
	        {
	            addListener(type, tags[i], listener);
	        }
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  void addListener(string type, int tag, StateChangeListener listener)
	    {
	        // Keys are built by plain string concatenation: type "volume:Series" with tag 2
	        // becomes "volume:Series2". The hub builds the same form from a data set name and a
	        // change tag.
	        add(type + tag, listener);
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  void addListener(string type, StateChangeListener listener)
	    {
	        // A bare type key matches every content change on that data set, whatever its tag.
	        add(type, listener);
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  void removeListener(string type, int[] tags, StateChangeListener listener)
	    {
		    for (int i = 0; i < tags.Length; i++)
	        {
	            removeListener(type, tags[i], listener);
	        }
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  void removeListener(string type, int tag, StateChangeListener listener)
	    {
	        remove(type + tag, listener);
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  void removeListener(string type, StateChangeListener listener)
	    {
	        remove(type, listener);
	    }
		
		private  void add(string key, StateChangeListener listener)
	    {
			// The list for a key is created on first use, and a listener already in it is not
			// added again.
			if (!containsKey(key))
			{
				put(key, new ArrayList());
			}
			
			ArrayList waiting = (ArrayList) get(key);

	        if (waiting != null && !waiting.contains(listener))
	        {
	            waiting.add(listener);
	        }
	    }
		
		private  void remove(string key, StateChangeListener listener)
	    {
			// Removal leaves the key mapped to a list even when that list becomes empty. Unknown
			// keys and listeners are ignored.
			ArrayList waiting = (ArrayList) get(key);

	        if (waiting != null && waiting.contains(listener))
	        {
	            waiting.remove(listener);
	        }
	    }
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
	    public virtual  void invokeListeners(DataSentry sentry, int[] aspectTags, int[] attrTags)
	    {
			DataSet ds = sentry.getDataSet();
			// Without a data set there is no name to key on, so nothing is dispatched.
			if (null == ds)
			{
				return ;
			}
			
			// Null tag arrays are treated as empty, so a caller may relay only aspect tags or only
			// attribute tags.
			if (null == aspectTags)
			{
				aspectTags = new int[0];
			}
			if (null == attrTags)
			{
				attrTags = new int[0];
			}
			// Aspect changes fill the front of the array and attribute changes follow. With two
			// aspect tags and one attribute tag, indexes 0 and 1 hold aspect changes and index 2
			// holds the attribute change.
			StateChange[] changes = new StateChange[aspectTags.Length + attrTags.Length];
			
			for (int i = 0; i < aspectTags.Length; i++)
			{
                changes[i] = new lornevia.data.model.AspectStateChange(StateTransition.Relayed, aspectTags[i], this.context);
			}
			
			for (int i = 0; i < attrTags.Length; i++)
			{
                changes[i + aspectTags.Length] = new lornevia.data.model.AttributeStateChange(StateTransition.Relayed, new lornevia.data.model.AttributeDefinition(ds.infoset(), null, attrTags[i], 0));
			}
			
			// The synthetic event goes through the same hub as real sentry events, so the same key
			// lookup and once-per-event rule apply.
			this.listenerHub.occurred(sentry, new StateChangeEvent(ds, false, changes));
	    }
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class HubListener : StateChangeListener
		{
			public virtual  void occurred(object source, StateChangeEvent e)
			{
				// Only events raised by a sentry are handled, since the key is taken from the
				// sentry's data set.
				if (!(source is DataSentry))
				{
					return ;
				}

				DataSentry sentry = (DataSentry) source;

				// Listeners already called for this event; the list is shared across all keys and
				// all changes in the event.
				ArrayList dirty = new ArrayList();

				string key = "";

                for (int i = 0; i < e.size(); i++)
				{
                    // Changes that are not content changes are skipped and trigger no lookup.
                    if (!(e.get(i) is lornevia.data.model.ContentStateChange))
					{
						continue;
					}

					// Both the name-only key and the name-plus-tag key are tried for each change.
					// For example, a content change with tag 3 on data set "volume:Series" looks
					// up "volume:Series" and then "volume:Series3".
					key = sentry.getDataSet().name();
					invokeListeners(sentry, e, key, dirty);

                    lornevia.data.model.ContentStateChange csc = (lornevia.data.model.ContentStateChange) (e.get(i));
					key = sentry.getDataSet().name() + (csc.tag());
					invokeListeners(sentry, e, key, dirty);
				}

				dirty.clear();
			}
			
			private  void invokeListeners(DataSentry sentry, StateChangeEvent e, string key, ArrayList dirty)
			{
				// Reads the owning dispatcher's live map, so registrations made at any time are
				// seen.
				ArrayList waiting = (ArrayList) (owner.get(key));

				if (waiting == null)
				{
					return ;
				}
				
				// Iterates over a copied array, so a listener that adds or removes listeners
				// during the call does not disturb this loop.
				object[] w = waiting.toArray();
				for (int i = 0; i < w.Length; i++)
				{
					if (!(w[i] is StateChangeListener))
					{
						continue;
					}

					// A listener registered under several keys, or matched by several changes, is
					// called only once per event.
					if (dirty.contains(w[i]))
					{
						continue;
					}

					((StateChangeListener) w[i]).occurred(sentry, e);
					dirty.add(w[i]);
				}
			}
			
			public HubListener(Dispatcher owner)
			{
				this.owner = owner;
			}
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Dispatcher owner;
		}
	}
}
