/*
 * Duplicates wires for printing. For each pin, duplicateWire constructs a new object of the wire's
 * runtime class by name. When the wire is an Actor, the new object gets a copied model with
 * annotation auto-scaling enabled. A Demographic wire supplies its print model from a read-only
 * DemographicMap instead. That map pairs each source activation with an instance selector read
 * from the image at the matching pair of the JoinerSync grids.
 */
using System;
using System.ComponentModel;
namespace lornevia.imaging.hardcopy
{
	
	
	public class PrintJoiner:lornevia.imaging.viewer.Joiner
	{
		
		private static lornevia.util.Logger logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(PrintJoiner)));
		
		/// <summary>
		/// May be null; getDemographicMap then returns an empty map.
		/// </summary>
		private PrintJoiner.JoinerSync sync;
		
		private static System.String[] ignorePorts;
		
		private static java.lang.Class TISSUE_OVERLAY_CLASS;
		public PrintJoiner(PrintJoiner.JoinerSync sync):base()
		{
            this.sync = null; this.sync = sync;
		}
		/// <summary>
		/// exclude is handed unchanged to the base Joiner.
		/// </summary>
		public PrintJoiner(PrintJoiner.JoinerSync sync, java.util.List exclude):base(exclude)
		{
            this.sync = null; this.sync = sync;
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual System.Object duplicateWire(lornevia.core.Pin pin)
		{
			System.String name = com.ms.vjsharp.lang.ObjectImpl.getClass(pin.wire()).getName();
			System.Object obj = (lornevia.core.ContextBroker.construct(name, null));
			
			if (pin.wire() is lornevia.core.Actor)
			{
				lornevia.data.model.DataSet ds = null;
				// Checked before the general Actor branch, so a Demographic takes its model from
				// the demographic map rather than getModel.
				if (pin.wire() is lornevia.imaging.activator.Demographic)
					ds = ((lornevia.imaging.activator.Demographic) pin.wire()).getPrintModel(getDemographicMap());
				else
					ds = ((lornevia.core.Actor) pin.wire()).getModel();
				// A null model leaves the new object with whatever model its construction gave it.
				if (ds != null)
				{
					// Auto-scaling is enabled on the object copy() returned, not on the wire's
					// model. The target then receives a further copy of that adjusted set.
					ds = ((lornevia.data.model.DataSet) ds.copy());
					DataUtilities.enableAnnotationAutoScaling(ds);
					((lornevia.core.Actor) obj).setModel(((lornevia.data.model.DataSet) ds.copy()));
				}
			}
			return obj;
		}
		private java.util.Map getDemographicMap()
		{
			java.util.ArrayList list = new java.util.ArrayList();
			// Returns an empty map when sync is null, when either grid is null, or when there are
			// no source rows.
			if (sync != null && sync.getSourcePairs() != null & sync.getTargetPairs() != null && sync.getSourcePairs().Length > 0)
			{
				PrintJoiner.Pair[][] tpairs = null;
				// The target grid is used only when it has as many rows as the source grid.
				// Otherwise images are read from the source pairs themselves. Each row of tpairs
				// must be at least as long as the matching source row, or the [i][j] indexing
				// throws.
				if (sync.getSourcePairs().Length == sync.getTargetPairs().Length)
					tpairs = sync.getTargetPairs();
				else
					tpairs = sync.getSourcePairs();
				for (int i = 0; i < sync.getSourcePairs().Length; i++)
				{
					for (int j = 0; j < sync.getSourcePairs()[i].Length; j++)
					{
						lornevia.imaging.viewer.Viewer.Activation act = sync.getSourcePairs()[i][j].activation;
						// The pin's wire must be a DataView; the cast throws otherwise.
						lornevia.data.DataView view = (lornevia.data.DataView) tpairs[i][j].pin.wire();
						lornevia.data.model.DataNode img = view.image(tpairs[i][j].point);
						// For example, a value "1.2.3" at that tag gives
						// "[dicom:sopInstanceUid='1.2.3']".
						System.String sopInstanceUid = "[dicom:sopInstanceUid='" + (img.getStringAt(524312, 0)) + "']";
						// Entries keep grid order, row by row. A repeated activation yields
						// several entries, and get returns the first.
						list.add(new System.Object[]{ act, sopInstanceUid });
					}
				}
			}
			return new PrintJoiner.DemographicMap(this, list);
		}

        
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Pair
		{
			public lornevia.core.Pin pin;
			
			public lornevia.data.DataPoint point;
			
			public lornevia.imaging.viewer.Viewer.Activation activation;
            public Pair()
			{
				pin = null;
				point = null;
				activation = null;
			}
			public Pair(lornevia.core.Pin pin, lornevia.data.DataPoint point):base()
			{
                this.pin = null;
                this.point = null;
                activation = null;
                this.pin = pin; this.point = point;
			}
			public Pair(lornevia.core.Pin pin, lornevia.data.DataPoint point, lornevia.imaging.viewer.Viewer.Activation activation):base()
			{
                this.pin = null;
                this.point = null;
                this.activation = null;
                this.pin = pin; this.point = point; this.activation = activation;
			}
		}
		
		[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Map;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class DemographicMap:java.util.Map
		{
			
			/// <summary>
			/// This cache and the two below are built on first request and reused afterwards.
			/// </summary>
			private java.util.HashSet _keySet;
			
			private java.util.ArrayList _values;
			
			private java.util.HashSet _entrySet;
			
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
			private PrintJoiner owner;
			
			[com.ms.vjsharp.cor.JavaFlags(16)]
			public readonly java.util.ArrayList entries;
			public virtual int size()
			{
				return entries.size();
			}
			public virtual bool isEmpty()
			{
				return entries.size() == 0;
			}
			public virtual bool containsKey(object key)
			{
				for (int i = 0; i < entries.size(); i++)
				{
					object[] m = (object[]) entries.get(i);
					if (m[0] == key)
						return true;
				}
				return false;
			}
			public virtual bool containsValue(object value)
			{
				// Only String arguments can match. Comparison uses String.Equals, so it is
				// case-sensitive.
				if (value is System.String)
				{
					for (int i = 0; i < entries.size(); i++)
					{
						System.String v = ((System.String) ((object[]) entries.get(i))[1]);
						if (v.Equals((System.String) value))
							return true;
					}
				}
				return false;
			}
			public virtual object get(object key)
			{
				// Returns the value of the first entry whose key is the same object, or null when
				// none is.
				for (int i = 0; i < entries.size(); i++)
				{
					object[] m = (object[]) entries.get(i);
					if (m[0] == key)
						return ((System.String) m[1]);
				}
				return null;
			}
			public virtual object put(object key, object value)
			{
				// Every mutator throws, keeping the map read-only.
				throw new java.lang.UnsupportedOperationException();
			}
			public virtual object remove(object key)
			{
				throw new java.lang.UnsupportedOperationException();
			}
			public virtual void  putAll(java.util.Map inMap)
			{
				throw new java.lang.UnsupportedOperationException();
			}
			public virtual void  clear()
			{
				throw new java.lang.UnsupportedOperationException();
			}
			public virtual java.util.Set keySet()
			{
				// As a HashSet it collapses repeated keys and compares by hash and Equals, unlike
				// containsKey.
				if (_keySet == null)
				{
					_keySet = new java.util.HashSet();
					for (int i = 0; i < entries.size(); i++)
						_keySet.add(((object[]) entries.get(i))[0]);
				}
				return _keySet;
			}
			public virtual java.util.Collection values()
			{
				// Keeps duplicates and list order.
				if (_values == null)
				{
					_values = new java.util.ArrayList();
					for (int i = 0; i < entries.size(); i++)
						_values.add(((object[]) entries.get(i))[1]);
				}
				return _values;
			}
			public virtual java.util.Set entrySet()
			{
				if (_entrySet == null)
				{
					// Holds one MapEntry per list element.
					_entrySet = new java.util.HashSet();
					for (int i = 0; i < entries.size(); i++)
					{
						object[] m = (object[]) entries.get(i);
						PrintJoiner.DemographicMap.MapEntry e = new PrintJoiner.DemographicMap.MapEntry(this, m[0], m[1]);
						_entrySet.add(((object) e));
					}
				}
				return _entrySet;
			}
			public DemographicMap(PrintJoiner owner, java.util.ArrayList entries):base()
			{
				this.owner = owner;
				this.entries = entries;
				_keySet = null;
				_values = null;
				_entrySet = null;
			}

            [com.ms.vjsharp.cor.InnerAttribute]
            [com.ms.vjsharp.cor.JavaFlags(32)]
            [com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Map+Entry;")]
            public class MapEntry : java.util.Map.Entry
            {
                [com.ms.vjsharp.cor.JavaFlags(0)]
                public  object _key;

                [com.ms.vjsharp.cor.JavaFlags(0)]
                public  object _value;

                [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
                [com.ms.vjsharp.cor.JavaFlags(32770)]
                private DemographicMap owner;

                public MapEntry(DemographicMap owner, object key, object value) : base()
                {
                    this.owner = owner;
                    this._key = null;
                    this._value = null;
                    this._key = key;
                    this._value = value;
                }

                public virtual object getKey()
                {
                    return this._key;
                }

                public virtual object getValue()
                {
                    return this._value;
                }

                public virtual object setValue(object value)
                {
                    throw new java.lang.UnsupportedOperationException();
                }

                /// <summary>
                /// Matches any Map.Entry whose key and value are both Equal to this one's, treating
                /// two nulls as equal. An argument that is not a Map.Entry makes the cast throw.
                /// </summary>
                public override bool Equals(object o)
                {
                    if (this == o)
                        return true;
                    if (o == null)
                        return false;
                    bool key = false;
                    bool value = false;
                    java.util.Map.Entry other = ((java.util.Map.Entry) o);
                    if (other.getKey() == null)
                        key = getKey() == null;
                    else
                        key = other.getKey().Equals(this._key);
                    if (other.getValue() == null)
                        value = getValue() == null;
                    else
                        value = other.getValue().Equals(this._value);
                    return key && value;
                }
            }
		}

        [com.ms.vjsharp.cor.JavaFlags(1545)]
        [com.ms.vjsharp.cor.JavaInterface]
        public interface JoinerSync
        {
            /// <summary>
            /// Rows of the source and target grids are indexed in parallel by getDemographicMap.
            /// </summary>
            PrintJoiner.Pair[][] getSourcePairs();
            PrintJoiner.Pair[][] getTargetPairs();
        }
    }
}
