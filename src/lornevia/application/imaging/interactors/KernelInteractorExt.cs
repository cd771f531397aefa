/*
 * Abstract interactor base that watches, for each Viewer it is wired to, that viewer's currency
 * data set and a data indexer, and turns changes from either into calls of the overridable
 * onNewImage hook. attached builds a DataDomainSentry (only for the "#InteractorPort" role) and a
 * DataIndexer per viewer and records them in three maps. detached looks them up in the same maps
 * to unhook and drop them, so entries exist only between the two calls for a viewer. A single
 * CurrencyListener and a single IndexerListener are shared by every viewer. The static complete
 * helper merges a graft template into a model and is also called by KeyboardRouter.
 */
using System.ComponentModel;
using lornevia.application.imaging.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using java.util;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using System;

namespace lornevia.application.imaging.interactors
{

    public abstract class KernelInteractorExt : KernelInteractor
	{
         /// <summary>
         /// Qualifier given to each currency sentry; belongs accepts every candidate whatever the
         /// parent, so no data set is filtered out.
         /// </summary>
         public class CurrencyQualifier : DataDomainSentry.Qualifier
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private KernelInteractorExt owner;
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }

            public CurrencyQualifier(KernelInteractorExt a)
            {
                owner = a;
                if (a == null)
                { ObjectImpl.getClass(a); }
            }

            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
		

		   /// <summary>
		   /// Shared sink for every viewer's DataIndexer; a change triggers onNewImage only while
		   /// the owner currently has a viewer, so notifications that arrive without one are
		   /// dropped.
		   /// </summary>
		   public class IndexerListener : DataIndexer.ChangeListener
        {
            [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
            private KernelInteractorExt owner;

            public virtual void changed(DataIndexer source)
            {
                if (owner.getViewer() != null)
                {
                    owner.onNewImage();
                }
            }

            public IndexerListener(KernelInteractorExt a)
            {
                owner = a;
                if (a == null)
                { ObjectImpl.getClass(a); }
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
            public new virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

		/// <summary>
		/// Shared sink for every currency sentry; events whose source is not a DataDomainSentry are
		/// ignored, and the rest are forwarded together with their sentry to onCurrencyChanged.
		/// </summary>
		public class CurrencyListener : StateChangeListener
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private KernelInteractorExt owner;

            public virtual void occurred(Object source, StateChangeEvent @event)
            {
                if(!(source is DataDomainSentry)) {
                } else {
                    DataDomainSentry sentry = (DataDomainSentry)source;
                    owner.onCurrencyChanged(sentry, @event);
                }
            }

            public CurrencyListener(KernelInteractorExt a)
            {
                owner = a;
                if (a == null)
                { ObjectImpl.getClass(a); }
            }

            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public new virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }


		   
		   /// <summary>
		   /// Completion tags, read once when the type loads and passed to every complete call.
		   /// </summary>
		   private static readonly int[] UNIQUE = lornevia.util.Preference.getCompletionTags();
        /// <summary>
        /// Maps a viewer to its currency sentry; filled only for "#InteractorPort" pins whose model
        /// has a Currency node.
        /// </summary>
        private Map viewerSentryMap;
        /// <summary>
        /// Maps a sentry to the listener that was added to it, so detached removes exactly that
        /// listener.
        /// </summary>
        private Map sentryListenerMap;
        /// <summary>
        /// Maps a viewer to its indexer; there is at most one per viewer, and it is replaced on
        /// re-attach.
        /// </summary>
        private Map viewerIndexerMap;
        private StateChangeListener currencySink;
        
        private readonly DataIndexer.ChangeListener dataIndexerSink;

		[JavaFlags(12)]
    public static DataSet complete(DataSet model, DataSet graft) {
        model.complete(graft, UNIQUE);
        return model;
    }

    public KernelInteractorExt() {
        this.viewerSentryMap = new HashMap();
        this.sentryListenerMap = new HashMap();
        this.viewerIndexerMap = new HashMap();
        // One listener of each kind is created here and reused for all viewers, so the listener
        // object cannot tell which viewer an event came from.
        this.currencySink = new CurrencyListener(this);
        this.dataIndexerSink = new IndexerListener(this);
    }

    public override void attached(Pin pin) {
        base.attached(pin);
        // Only actors that are Viewers are handled; for other pins only the base behavior runs.
        Portal portal = pin.port().actor;
        if (portal is Viewer) {
            if ("#InteractorPort".Equals(pin.port().role())) {
                Viewer viewer = (Viewer)portal;
                // Takes the first node matched by the Currency path; when it is null no sentry is
                // made, but the indexer below is still created.
                DataSet currency = (DataSet)viewer.getModel().select(".//viewer:Currency")[0];
                if (currency != null) {
                    DataDomainSentry ticker = new DataDomainSentry(new CurrencyQualifier(this));
                    ticker.setDataSet(currency);
                    ticker.addListener(this.currencySink);
                    this.viewerSentryMap.put(viewer, ticker);
                    this.sentryListenerMap.put(ticker, this.currencySink);
                }
            }
            // A second attach on the same viewer replaces the map entry after the earlier indexer's
            // listener is cleared.
            if (this.viewerIndexerMap.containsKey((Viewer)portal)) {
                ((DataIndexer)this.viewerIndexerMap.get((Viewer)portal)).setListener(null);
            }
            // The indexer is built for any Viewer pin, whatever its role, unlike the sentry above.
            DataIndexer index = new DataIndexer((Viewer)portal);
            index.setListener(this.dataIndexerSink);
            this.viewerIndexerMap.put((Viewer)portal, index);
        }
    }

    public override void detached(Pin pin) {
        base.detached(pin);
        Portal portal = pin.port().actor;
        if (portal is Viewer) {
            // The sentry is torn down only for the role that created it, and only if one was
            // recorded.
            if ("#InteractorPort".Equals(pin.port().role()) && this.viewerSentryMap.containsKey((Viewer)portal)) {
                DataDomainSentry ticker = (DataDomainSentry)this.viewerSentryMap.get((Viewer)portal);
                if (this.sentryListenerMap.containsKey(ticker)) {
                    // The listener is removed and the data set cleared before the map entries go,
                    // so the sentry stops reporting to this interactor.
                    ticker.removeListener((StateChangeListener)this.sentryListenerMap.get(ticker));
                    ticker.setDataSet(null);
                    this.sentryListenerMap.remove(ticker);
                }
                this.viewerSentryMap.remove((Viewer)portal);
            }
            if (this.viewerIndexerMap.containsKey((Viewer)portal)) {
                DataIndexer index = (DataIndexer)this.viewerIndexerMap.get((Viewer)portal);
                // Clearing the listener before the map entry is dropped keeps any later change on
                // that indexer from reaching onNewImage.
                index.setListener(null);
                index = null;
                this.viewerIndexerMap.remove((Viewer)portal);
            }
        }
    }

    private void onCurrencyChanged(DataDomainSentry sender, StateChangeEvent e) {
        // Each matching attribute change in the event calls onNewImage once, so an event carrying
        // two such changes triggers it twice.
        for (int i = 0; i < e.size(); i++) {
            StateChange change = e.get(i);
            if (change is AttributeStateChange && ((AttributeStateChange)change).tag() == 1074221068 && this.getViewer() != null) {
                this.onNewImage();
            }
        }
    }

    /// <summary>
    /// Empty hook that subclasses override to react to a new image; both sinks call it only while
    /// getViewer() is non-null.
    /// </summary>
    [JavaFlags(4)]
    public virtual void onNewImage() {
    }

    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
    public override Object MemberwiseClone()
	{
		ObjectImpl.clone(this);
		return base.MemberwiseClone();
	}

	[JavaFlags(4227073)]
	public override String ToString()
	{
		return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
		
	}
}
