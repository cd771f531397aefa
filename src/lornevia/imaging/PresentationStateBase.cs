/*
 * Holds the shared presentation-state logic over a host dataset: it looks up values for tags,
 * builds transformer proxies and keeps them in step with the host. A PresentationHub answers tag
 * lookups and coordinate conversions. The child ReflectionTrafo aspects are paired with shared
 * proxies through PresentationTuple keys. Those proxies live in two ProxyMaps stored once per
 * context. When a child is added or removed, childChanged calls initTuple, which swaps
 * reference-counted tuples, fetches or attaches the proxy, and stores it under the child's own
 * tag. A listener on the host's sentry reacts to attribute edits by refreshing the children and
 * re-running the grey level path when the invert attribute changes.
 */
using System;
namespace lornevia.imaging
{
	
	[com.ms.vjsharp.cor.JavaFlags(1056)]
	public abstract class PresentationStateBase:ImagingAspect
	{
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/ProxyMap+Factory;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class GeometricTransformerFactory:ProxyMap.Factory
		{
			/// <summary>
			/// Builds a geometric transformer proxy for a ProxyMap; the connection must be an
			/// ImagingConnection or the cast throws.
			/// </summary>
			public virtual lornevia.toolkit.Proxy newInstance(lornevia.toolkit.Connection connection)
			{
				return lornevia.toolkit.imaging.GeometricTransformer.newInstance((lornevia.toolkit.imaging.ImagingConnection) connection);
			}
			public GeometricTransformerFactory()
			{
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/ProxyMap+Factory;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class GreyLevelTransformerFactory:ProxyMap.Factory
		{
			/// <summary>
			/// Builds a grey level transformer proxy for a ProxyMap; the connection must be an
			/// ImagingConnection or the cast throws.
			/// </summary>
			public virtual lornevia.toolkit.Proxy newInstance(lornevia.toolkit.Connection connection)
			{
				return lornevia.toolkit.imaging.GreyLevelTransformer.newInstance((lornevia.toolkit.imaging.ImagingConnection) connection);
			}
			public GreyLevelTransformerFactory()
			{
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		/// <summary>
		/// Factory instances are handed to the ProxyMaps that the constructor registers in each
		/// context.
		/// </summary>
		private static readonly ProxyMap.Factory GT_FACTORY = new GeometricTransformerFactory();
		private static readonly ProxyMap.Factory GL_FACTORY = new GreyLevelTransformerFactory();
		[com.ms.vjsharp.cor.JavaFlags(56)]
		public sealed class PresentationAspect
		{
			public readonly int sequence;
			public readonly int attribute;
			/// <summary>
			/// Pairs a sequence tag with the hub attribute that initializeAspect reads when that
			/// sequence is initialized.
			/// </summary>
			public PresentationAspect(int sequence, int attribute)
			{
				this.sequence = sequence;
				this.attribute = attribute;
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public static readonly PresentationStateBase.PresentationAspect[] prAspects = new PresentationStateBase.PresentationAspect[]
		{
			// Grey level sequences (modality, VOI, presentation LUT) feed the grey level
			// transformer, preprocessing the filter, spatial and displayed area the geometric
			// transformer, shutters the shutter and annotations the geometry.
			new PresentationStateBase.PresentationAspect(536940648, 1074598151),
			new PresentationStateBase.PresentationAspect(2634000, 1074598151),
			new PresentationStateBase.PresentationAspect(542113808, 1074598151),
			new PresentationStateBase.PresentationAspect(536940651, 1074598149),
			new PresentationStateBase.PresentationAspect(536940650, 1074598150),
			new PresentationStateBase.PresentationAspect(7340122, 1074598150),
			new PresentationStateBase.PresentationAspect(536940649, 1074598166),
			new PresentationStateBase.PresentationAspect(7340033, 1074598153)
		};
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public ToolkitHub hub;
		/// <summary>
		/// Context keys for the two ProxyMaps, so every presentation state bound in one context
		/// shares the same proxies.
		/// </summary>
		private const System.String GT_MAP = "..oereserved.presentationstate.proxymap.geometrictransformer";
		private const System.String GL_MAP = "..oereserved.presentationstate.proxymap.greyleveltransformer";
		[com.ms.vjsharp.cor.JavaFlags(44)]
		public class PresentationTuple
		{
			/// <summary>
			/// Returns the value computed once in the constructor; the fields that feed it are
			/// never reassigned afterwards.
			/// </summary>
			public override System.Int32 GetHashCode()
			{
				int t = hashValue;
				return t;
			}
			/// <summary>
			/// Equality depends only on the cached hash value. Two tuples with the same context,
			/// the same datasets and the same invert flag therefore count as one key in the proxy
			/// maps.
			/// </summary>
			public override bool Equals(System.Object o)
			{
				bool t;
				if (o == null || !(o is PresentationStateBase.PresentationTuple))
					t = false;
				else if (GetHashCode() == (o is System.String?com.ms.vjsharp.lang.StringImpl.hashCode((System.String) o):com.ms.vjsharp.lang.ObjectImpl.hashCode(o)))
					t = true;
				else
					t = false;
				return t;
			}
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			public override System.String ToString()
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder("PresentationTuple: " + transformerClass + "\n");
				
				
				for (int i = 0; i < ds.Length; ++i)
				{
					if (ds[i] == null)
						continue;
					sb.Append(ds[i].name() + "; ");
				}
				sb.Append("\n");
				
				return sb.ToString();
			}
			private System.Int32 hashValue;
			private lornevia.data.model.Context owningContext;
			private lornevia.data.model.DataSet[] ds;
			private System.Object[] specifics;
			private java.lang.Class transformerClass;
			private lornevia.toolkit.Proxy proxy;
			private long refCount;
			/// <summary>
			/// Folds the context, each non-null dataset and each non-null specific into a
			/// 37-multiplier hash seeded with 17. For example, context hash c and a single dataset
			/// hash d give 37*(37*17+c)+d. The specifics loop runs inside the ds check, which
			/// always passes because the constructor sets ds first.
			/// </summary>
			private int hash()
			{
				int result = 17;
				
				result = 37 * result + ((owningContext != null)?(owningContext is System.String?com.ms.vjsharp.lang.StringImpl.hashCode((System.String) (System.Object) owningContext):com.ms.vjsharp.lang.ObjectImpl.hashCode(owningContext)):0);
				if (ds != null)
				{
					for (int i = 0; i < ds.Length; ++i)
					{
						if (ds[i] == null)
							continue;
						result = 37 * result + ds[i].GetHashCode();
					}
					
					for (int i = 0; i < specifics.Length; ++i)
					{
						if (specifics[i] == null)
							continue;
						result = 37 * result + (specifics[i] is System.String?com.ms.vjsharp.lang.StringImpl.hashCode((System.String) specifics[i]):com.ms.vjsharp.lang.ObjectImpl.hashCode(specifics[i]));
					}
				}
				return result;
			}
			/// <summary>
			/// Accepts only a dataset whose name matches the presentation state name, ignoring
			/// case, together with a non-null context; anything else throws
			/// IllegalArgumentException. The transformer class decides which sequences are
			/// captured. For any other class the arrays stay empty, so the hash reflects only the
			/// context.
			/// </summary>
			public PresentationTuple(lornevia.data.model.DataSet ps, lornevia.data.model.Context context, java.lang.Class klass)
			{
				ds = new lornevia.data.model.DataSet[0];
				specifics = new System.Object[0];
				refCount = 0;
				if (ps == null || !com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(ps.name(), lornevia.data.dicom.Dicom.PresentationState) || context == null)
					throw new java.lang.IllegalArgumentException("invalid paramer");
				owningContext = context;
				transformerClass = klass;
				if ((System.Object) klass == (System.Object) java.lang.Class.FromType(typeof(lornevia.toolkit.imaging.GeometricTransformer)))
				{
					ds = new lornevia.data.model.DataSet[]{null, null};
					// These are the same two sequence tags that toImage and toScreen refresh.
					ds[0] = ps.getDataSetAt(7340122, 0, null);
					ds[1] = ps.getDataSetAt(536940650, 0, null);
				}
				else if ((System.Object) klass == (System.Object) java.lang.Class.FromType(typeof(lornevia.toolkit.imaging.GreyLevelTransformer)))
				{
					ds = new lornevia.data.model.DataSet[]{null, null, null};
					ds[0] = ps.getDataSetAt(536940648, 0, null);
					ds[1] = ps.getDataSetAt(2634000, 0, null);
					ds[2] = ps.getDataSetAt(542113808, 0, null);
					// The invert flag is recorded only when sequence 542113808 is absent. It is
					// true when the string at 542113824 equals INVERSE in any case, and a missing
					// value reads as an empty string, so it becomes false.
					if (!ps.contains(542113808))
					{
						specifics = new System.Object[1];
						specifics[0] = new java.lang.Boolean(com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(ps.getStringAt(542113824, 0, ""), "INVERSE"));
					}
				}
				hashValue = hash();
			}
			public virtual java.lang.Class klass()
			{
				return transformerClass;
			}
			public virtual lornevia.data.model.Context context()
			{
				return owningContext;
			}
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public virtual void setProxy(lornevia.toolkit.Proxy p)
			{
				if (proxy != null)
					return ;
				proxy = p;
				
				if (p is lornevia.toolkit.imaging.GreyLevelTransformer)
				{
					if (specifics.Length > 0)
						((lornevia.toolkit.imaging.GreyLevelTransformer) p).setPresentationInvert(((java.lang.Boolean) specifics[0]).booleanValue());
				}
				
				
				for (int i = 0; i < ds.Length; ++i)
				{
					if (ds[i] == null)
						continue;
					// Each captured dataset is bound through the owning context, and the resulting
					// trafo gets the proxy so that it feeds the proxy; datasets that bind to
					// nothing are skipped.
					ImagingAspect aspect = (ImagingAspect) ((lornevia.core.ContextAspectFactory) owningContext).bind(ds[i]);
					if (aspect == null)
						continue;
					((ReflectionTrafo) aspect).addProxy(p);
				}
				
				return ;
			}
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public virtual void dispose()
			{
				// Keeps the proxy attached while any user still holds the tuple or when no proxy
				// was ever set, so setProxy and dispose stay paired.
				if (refCount > 0 || proxy == null)
					return ;
				
				for (int i = 0; i < ds.Length; ++i)
				{
					if (ds[i] == null)
						continue;
					ImagingAspect aspect = (ImagingAspect) ((lornevia.core.ContextAspectFactory) owningContext).bind(ds[i]);
					if (aspect == null)
						continue;
					((ReflectionTrafo) aspect).removeProxy(proxy);
				}
				
				proxy = null;
				
				return ;
			}
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public virtual void use()
			{
				refCount++;
			}
			/// <summary>
			/// Decrements the count, tries to dispose and reports whether the tuple is now unused.
			/// For example, after one use the count is 1; unuse drops it to 0, unregisters the
			/// proxy and returns true, and initTuple then removes the tuple from the map.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public virtual bool unuse()
			{
				refCount--;
				dispose();
				bool t = ((refCount > 0)?0:1) != 0;
				
				return t;
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class PresentationHub:ToolkitHub
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private PresentationStateBase state;
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public override void  changed(int tag)
			{
				// Forwards a changed hub value into the host's aspect set for the same tag, so
				// readers of the host aspects see the hub's current value.
				state.host().aspects(state.factory()).set(tag, state.hub.get(tag));
			}
			public PresentationHub(PresentationStateBase state, lornevia.toolkit.imaging.ImagingConnection connection):base(connection)
			{
				this.state = state;
				if (state == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass(state);
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(1028)]
		public abstract override int[] getCandidateTags();
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class PresentationChangeListener:lornevia.data.model.StateChangeListener
		{
			public virtual void  occurred(System.Object sender, lornevia.data.model.StateChangeEvent e)
			{
				// One event may batch several changes, so the flags collect them and the children
				// are refreshed at most once afterwards.
				bool attrChanged = false;
				bool psInverted = false;
				for (int i = 0; i < e.size(); i++)
				{
					lornevia.data.model.StateChange ce = e.get(i);
					if (ce is lornevia.data.model.AttributeStateChange)
					{
						attrChanged = true;
						// The invert attribute changes which proxy key applies; the viewport
						// colour attribute is pushed straight to the hub as a string, which may be
						// null.
						if (((lornevia.data.model.ContentStateChange) (lornevia.data.model.AttributeStateChange) ce).tag() == 542113824)
							psInverted = true;
						else if (((lornevia.data.model.ContentStateChange) (lornevia.data.model.AttributeStateChange) ce).tag() == 537350293)
							state.hub.setViewportBackgroundColor(state.host().getStringAt(537350293, 0, null));
					}
				}
				if (attrChanged)
				{
					state.updateChildren();
				}
				if (psInverted)
				{
					// Re-running childAdded on the grey level sequence rebuilds its tuple with the
					// new invert flag. Sequence 2634000 takes precedence over 536940648 when both
					// are present.
					if (state.host().contains(2634000))
					{
						state.childAdded((ImagingAspect) state.factory().bind(state.host().getDataSetAt(2634000, 0, null)));
					}
					else if (state.host().contains(536940648))
					{
						state.childAdded((ImagingAspect) state.factory().bind(state.host().getDataSetAt(536940648, 0, null)));
					}
				}
			}
			public PresentationChangeListener(PresentationStateBase state)
			{
				this.state = state;
				if (state == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass(state);
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private PresentationStateBase state;
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		/// <summary>
		/// Returns the candidate tags present in the host, as Integers in candidate order, or an
		/// empty list when there is no host.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual java.util.List getTags()
		{
			java.util.List t;
			if (this.host() == null)
			{
				t = java.util.Arrays.asList(new System.Object[0]);
			}
			else
			{
				java.util.ArrayList al = new java.util.ArrayList(getCandidateTags().Length);
				
				for (int i = 0; i < getCandidateTags().Length; ++i)
				{
					int tag = getCandidateTags()[i];
					if (this.host().contains(tag))
						al.add(new java.lang.Integer(tag));
				}
				
				t = java.util.Arrays.asList(al.toArray());
			}
			
			return t;
		}
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public PresentationStateBase(lornevia.data.model.DataSet host, lornevia.core.ContextAspectFactory factory):base(host, factory)
		{
			gtTuple = null;
			glTuple = null;
			// The hub is created before the maps are checked because it needs this state and the
			// connection.
			hub = new PresentationStateBase.PresentationHub(this, connection());
			// The maps are created only if the context lacks them, so the first presentation state
			// in a context creates them and later ones reuse them.
			if (factory.get(GT_MAP) == null)
			{
				((ImagingContext) factory).set(GT_MAP, new ProxyMap(connection(), GT_FACTORY));
			}
			if (factory.get(GL_MAP) == null)
			{
				((ImagingContext) factory).set(GL_MAP, new ProxyMap(connection(), GL_FACTORY));
			}
			// The sentry is made non-recursive before the listener is added, so the listener sees
			// this host's own attribute changes.
			sentry().setRecursive(false);
			
			sentry().addListener(new PresentationStateBase.PresentationChangeListener(this));
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void  initializeAspect(int tag)
		{
			// Only the first matching sequence is used; reading the hub attribute is done for its
			// effect of initializing that value in the hub.
			for (int i = 0; i < prAspects.Length; i++)
			{
				PresentationStateBase.PresentationAspect pa = prAspects[i];
				if (tag == pa.sequence)
				{
					hub.get(pa.attribute);
					break;
				}
			}
		}
		public override System.Object get(int tag)
		{
			// The hub's value wins; the base lookup is used only when the hub has nothing for the
			// tag.
			System.Object obj = hub.get(tag);
			if (obj == null)
				obj = base.get(tag);
			return obj;
		}
		private void  update(int tag)
		{
			// An absent sequence is ignored. Otherwise its bound trafo reflects its current values
			// before any conversion uses them.
			lornevia.data.model.DataSet ds = this.host().getDataSetAt(tag, 0);
			if (ds == null)
				return ;
			ReflectionTrafo rt = (ReflectionTrafo) this.factory().bind(ds);
			rt.reflect();
			return ;
		}
		public virtual java.awt.geom.Point2D toImage(lornevia.toolkit.Proxy cookie, java.awt.Point p, java.awt.Dimension dim)
		{
			// Both geometric sequences are reflected first so the hub transformer converts with
			// current values; toScreen follows the same order.
			update(7340122);
			update(536940650);
			
			java.awt.geom.Point2D t = hub.transformer().toImage(p, dim, true);
			
			return t;
		}
		public virtual java.awt.Point toScreen(lornevia.toolkit.Proxy cookie, java.awt.geom.Point2D p, java.awt.Dimension dim)
		{
			
			update(7340122);
			update(536940650);
			
			java.awt.Point t = hub.transformer().toScreen(p, dim, true);
			
			
			return t;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void  childAdded(ImagingAspect child)
		{
			childChanged(child);
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void  childRemoved(ImagingAspect child)
		{
			childChanged(child);
		}
		/// <summary>
		/// Adding and removing a child take the same path, because either can change which proxy
		/// applies. The proxy is stored under the child's own tag only when it differs from what
		/// get returns, which avoids redundant sets.
		/// </summary>
		private void childChanged(ImagingAspect child)
		{
			if (child == null || !(child is ReflectionTrafo))
				return ;
			
			ReflectionTrafo rt = (ReflectionTrafo) child;
			lornevia.toolkit.Proxy p = initTuple(rt, this.factory());
			if (p != null && (System.Object) p != get(rt.self()))
			{
				set(rt.self(), p);
			}
			return ;
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual lornevia.toolkit.Proxy initTuple(ReflectionTrafo rt, lornevia.data.model.Context context)
		{
			if (rt == null || context == null)
				return null;
			
			java.util.Map proxies = map(rt, context);
			
			if (proxies == null)
				return null;
			
			PresentationStateBase.PresentationTuple curTuple = getTuple(rt);
			PresentationStateBase.PresentationTuple tuple = new PresentationStateBase.PresentationTuple(this.host(), context, rt.transformer());
			
			// On a change the old tuple is released and dropped from the map once no user is left.
			// The new tuple is then stored and counted before any proxy lookup.
			if (curTuple == null || !curTuple.Equals(tuple))
			{
				// dispose it
				if (curTuple != null && curTuple.unuse())
					proxies.remove(curTuple);
				
				setTuple(rt, tuple);
				tuple.use();
			}
			
			lornevia.toolkit.Proxy p;
			// When the map has no entry for the tuple, the proxy returned by get is attached to
			// the tuple, which registers it with the trafos. An existing entry is returned as it
			// is.
			if (!proxies.containsKey(tuple))
			{
				p = (lornevia.toolkit.Proxy) proxies.get(tuple);
				tuple.setProxy(p);
			}
			else
			{
				p = (lornevia.toolkit.Proxy) proxies.get(tuple);
			}
			return p;
		}
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public virtual java.util.Map map(ReflectionTrafo rt, lornevia.data.model.Context context)
		{
			System.String attr = null;
			if (rt is GlTrafo)
				attr = GL_MAP;
			else if (rt is GeometricTransformationAspect)
				attr = GT_MAP;
			
			if (attr == null)
				return null;
			
			return (java.util.Map) ((ImagingContext) context).get(attr);
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual PresentationStateBase.PresentationTuple getTuple(ReflectionTrafo rt)
		{
			PresentationStateBase.PresentationTuple t = null;
			
			// One tuple is kept per transformer kind. Here the geometric test comes first, the
			// reverse of the order in map.
			if (rt is GeometricTransformationAspect)
				t = gtTuple;
			else if (rt is GlTrafo)
				t = glTuple;
			
			return t;
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void  setTuple(ReflectionTrafo rt, PresentationStateBase.PresentationTuple tuple)
		{
			if (rt is GeometricTransformationAspect)
				gtTuple = tuple;
			else if (rt is GlTrafo)
				glTuple = tuple;
			
			return ;
		}
		/// <summary>
		/// The current tuples, null until initTuple first runs for each kind.
		/// </summary>
		private PresentationStateBase.PresentationTuple gtTuple;
		private PresentationStateBase.PresentationTuple glTuple;
	}
}
