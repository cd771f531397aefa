/*
 * Defines a data set definition with two links: a base chain, walked for the origin and for
 * derivation checks, and a separate parent reference. Every content member answers as empty: no
 * ranked modules or data sets, size zero, no contained attributes, and already reconfigured.
 * Subclasses override the ranked-collection and content methods to supply real data. The two inner
 * iterables ask the owner for its collection on each iterator() call, so they follow overrides and
 * later changes rather than taking a snapshot.
 */
using System.Collections;
using System.ComponentModel;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.data.dicom;
using lornevia.util;
using Stack=java.util.Stack;

namespace lornevia.data.model {
	[JavaFlags(32)]
	[JavaInterfaces("1;lornevia/data/model/ExtendedDataSetDefinition;")]
	public class BasicDataSetDefinition : EntityDefinitionImpl, ExtendedDataSetDefinition {
		/// <summary>
		/// Live view over the owner's ranked module definitions; each iterator() call goes back to
		/// getRankedModuleDefinitions.
		/// </summary>
		[InnerAttribute(), JavaFlags(32)]
		public class RankedModuleIterable : EnumerableIterable {
			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
			private BasicDataSetDefinition owner;

			public override Iterator iterator() {
				return owner.getRankedModuleDefinitions().iterator();
			}

			public RankedModuleIterable(BasicDataSetDefinition owner) {
				this.owner = owner;
				if (owner == null) {
					ObjectImpl.getClass(owner);
				}
			}
		}

		/// <summary>
		/// Live view over the owner's ranked data set definitions; each iterator() call goes back
		/// to getRankedDataSetDefinitions.
		/// </summary>
		[InnerAttribute(), JavaFlags(32)]
		public class RankedDataSetIterable : EnumerableIterable {
			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
			private BasicDataSetDefinition owner;

			public override Iterator iterator() {
				return owner.getRankedDataSetDefinitions().iterator();
			}

			public RankedDataSetIterable(BasicDataSetDefinition owner) {
				this.owner = owner;
				if (owner == null) {
					ObjectImpl.getClass(owner);
				}
			}
		}

		/// <summary>
		/// Shared immutable empty set returned by the default collection methods; subclasses
		/// compare against it by identity to mean nothing has been allocated yet.
		/// </summary>
		[JavaFlags(28)]
		public static readonly Set empty = Collections.EMPTY_SET;

		/// <summary>
		/// Link followed by getOrigin and isDerivedFrom; setBase casts to
		/// ExtendedDataSetDefinition, so a value of another DataSetDefinition type fails on the
		/// cast.
		/// </summary>
		private ExtendedDataSetDefinition _base;

		/// <summary>
		/// Parent reference, independent of the base chain; here it is read only by getParent and
		/// ToString.
		/// </summary>
		private ExtendedDataSetDefinition _parent;

		public BasicDataSetDefinition(Infoset infoset, string name)
			: base(infoset, name) {
		}

		[JavaFlags(17)]
		public DataSetDefinition get_Base() {
			return _base;
		}

		public virtual DataSetDefinition getBase() {
			return get_Base();
		}

		/// <summary>
		/// Follows getBase until it returns null and returns the last definition reached: for A
		/// based on B based on C the result is C, and a definition with no base returns itself.
		/// </summary>
		[JavaFlags(17)]
		public DataSetDefinition get_Origin() {
			DataSetDefinition current = this;
			DataSetDefinition next;
			for (next = current.getBase(); next != null; next = next.getBase()) {
				current = next;
			}
			var origin = current;
			return origin;
		}

		public virtual DataSetDefinition getOrigin() {
			return get_Origin();
		}

		[JavaFlags(0)]
		public virtual void setBase(DataSetDefinition value) {
			_base = (ExtendedDataSetDefinition) value;
		}

		[JavaFlags(17)]
		public DataSetDefinition get_Parent() {
			return _parent;
		}

		public virtual DataSetDefinition getParent() {
			return get_Parent();
		}

		[JavaFlags(0)]
		public virtual void setParent(DataSetDefinition value) {
			_parent = (ExtendedDataSetDefinition) value;
		}

		/// <summary>
		/// Walks the base chain starting at this instance and compares by reference, so a
		/// definition counts as derived from itself; with A based on B, A.isDerivedFrom(B) is true
		/// and B.isDerivedFrom(A) is false.
		/// </summary>
		public virtual bool isDerivedFrom(DataSetDefinition other) {
			ExtendedDataSetDefinition current;
			for (current = this; current != null; current = (ExtendedDataSetDefinition) current.getBase()) {
				if ((object) current == (object) other) {
					return true;
				}
			}
			return false;
		}

		[JavaFlags(17)]
		public Iterable rankedModuleDefinitions() {
			return new RankedModuleIterable(this);
		}

		public IEnumerable RankedModuleDefinitions {
			[JavaFlags(20)]
			get {
				return (IEnumerable) rankedModuleDefinitions();
			}
		}

		/// <summary>
		/// Default with no modules; RankedModuleIterable and the RankedModuleDefinitions property
		/// read through this method, so an override changes them too.
		/// </summary>
		public virtual Collection getRankedModuleDefinitions() {
			return empty;
		}

		[JavaFlags(17)]
		public Iterable rankedDataSetDefinitions() {
			return new RankedDataSetIterable(this);
		}

		public IEnumerable RankedDataSetDefinitions {
			[JavaFlags(20)]
			get {
				return (IEnumerable) rankedDataSetDefinitions();
			}
		}

		public virtual Collection getRankedDataSetDefinitions() {
			return empty;
		}

		/// <summary>
		/// Does nothing here, so a basic definition adds no attributes to the bag.
		/// </summary>
		public virtual void collect(Set set, Stack path) {
		}

		[JavaFlags(17)]
		public int get_Count() {
			return size();
		}

		public virtual int size() {
			return 0;
		}

		public virtual bool contains(AttributeDefinition mad) {
			return false;
		}

		public virtual Iterator iterator() {
			return empty.iterator();
		}

		public virtual IEnumerator GetEnumerator() {
			return new Enumerator(iterator());
		}

		public virtual void reconfigure(Stack path) {
		}

		/// <summary>
		/// Reports true because there is nothing to rebuild; reconfigure and invalidate do nothing
		/// in this class.
		/// </summary>
		public virtual bool isReconfigured() {
			return true;
		}

		public virtual void invalidate() {
		}

		/// <summary>
		/// Builds "&lt;object text&gt;: name/baseName/parentName"; a missing base or parent leaves
		/// its segment empty, e.g. "...: X//P" when there is no base.
		/// </summary>
		public override string ToString() {
			var text = new StringBuffer(ObjectImpl.jloToString(this));
			text.append(": ");
			text.append(getName());
			text.append('/');
			if (getBase() != null) {
				text.append(getBase().getName());
			}
			text.append('/');
			if (getParent() != null) {
				text.append(getParent().getName());
			}
			return text.ToString();
		}
	}
}
