/*
 * Keeps an ordered chain of DataScope objects in front of a root DataSource. Each scope is wired
 * through its "#DataSourcePort" port to the next scope, and the last scope is wired to the root.
 * The head is either a DataScope, whose chain getScopes walks, or the root itself when no scope is
 * present. Adding and removing scopes rebuilds the scope list from the ports, so the wiring is the
 * only record of order. In constant mode the head is its own DataScope, which removeScope refuses
 * to remove.
 */
using java.lang;
using java.util;

using lornevia.data;
using lornevia.application.core.exceptions;

namespace lornevia.application.data {
	public class DataScopeChain {

		/// <summary>
		/// When true, head starts as a fresh DataScope and can never be removed.
		/// </summary>
		private bool constantHead;
		private DataSource root;
		private DataSource head;

		public DataScopeChain(DataSource root) 
			: this(root, true) {
		}

		public DataScopeChain(DataSource root, bool constantHead) {
			this.constantHead = constantHead;
			this.root = root;
			// In non-constant mode head starts null, so setRoot takes its else branch and makes
			// the root the head.
			this.head = (constantHead) ? new DataScope() : null;
			this.setRoot(root);
		}

		public virtual void setRoot(DataSource root) {
			if (this.scopeAtHead()) {
				// The list is taken before root is replaced, because getScopes stops its walk at
				// the current root; its last entry is the scope wired to that root.
				List scopes = this.getScopes();
				DataScope head = (DataScope)scopes.get(scopes.size() - 1);
				head.port("#DataSourcePort").clear();
				this.root = root;
				if (this.root != null) {
					head.port("#DataSourcePort").connect(this.root);
				}
			} else {
				this.root = root;
				this.head = root;
			}
		}

		public virtual DataSource getRoot() {
			return this.root;
		}

		public virtual List getScopes() {
			List scopes = new ArrayList();
			if (this.scopeAtHead() == true) {
				DataScope scope = (DataScope)this.head;
				// Follows the first pin of each port. The walk ends at an empty port, a null wire
				// or the root, and the root itself is never added.
				while (true) {
					scopes.add(scope);
					if (scope.port("#DataSourcePort").count() > 0) {
						DataSource source = (DataSource)scope.port("#DataSourcePort").pin(0).wire();
						if (source != null && source != this.root) {
							scope = (DataScope)source;
							continue;
						}
					}
					break;
				}
			}
			return scopes;
		}

		public virtual DataScope getScope() {
			return (this.scopeAtHead()) ? (DataScope)this.head : null;
		}

		public virtual DataSource getSource() {
			return this.head;
		}

		public virtual void addScope(DataScope scope) {
			if (scope == null) {
				throw new AppIllegalArgumentException("Scope cannot be null.");
			}
			if (this.scopeInChain(scope)) {
				throw new AppIllegalArgumentException("Scope is already in chain.");
			}
			scope.port("#DataSourcePort").clear();
			// A new scope goes right after a scope head, not in front of it, so head -> A -> root
			// becomes head -> B -> A -> root.
			if (this.scopeAtHead()) {
				DataScope head = (DataScope)this.head;
				DataSource before = (DataSource)head.port("#DataSourcePort").pin(0).wire();
				head.port("#DataSourcePort").clear();
				if (before != null) {
					scope.port("#DataSourcePort").connect(before);
				}
				head.port("#DataSourcePort").connect(scope);
			} else {
				this.head = scope;
				if (this.root != null) {
					scope.port("#DataSourcePort").connect(this.root);
				}
			}
		}

		public virtual void removeScope(DataScope scope) {
			if (scope == null) {
				throw new AppIllegalArgumentException("Scope cannot be null.");
			}
			if (scope == this.head && this.constantHead) {
				throw new AppIllegalArgumentException("Cannot remove head scope when in constant mode.");
			}
			if (this.scopeInChain(scope) == false) {
				throw new AppIllegalArgumentException("Specified scope is not in chain.");
			}
			// Neighbours come from list positions. A null before means the scope is the head, and
			// a null after means it is the last scope, wired to root.
			DataScope before = this.getScopeBefore(scope);
			DataScope after = this.getScopeAfter(scope);
			scope.port("#DataSourcePort").clear();
			if (before !=  null) {
				before.port("#DataSourcePort").clear();
				if (after != null) {
					before.port("#DataSourcePort").connect(after);
				} else if (this.root != null) {
					before.port("#DataSourcePort").connect(this.root);
				} 
			} else if (this.head == scope) {
				if (after != null) {
					this.head = after;
				} else if (this.root != null) {
					this.head = this.root;
				}
			} else {
				throw new IllegalStateException("Unexpected error, must be head if nothing before it in chain.");
			}
		}

		private bool scopeInChain(DataScope scope) {
			bool result = false;
			Iterator it = this.getScopes().iterator();
			while (it.hasNext()) {
				DataScope cs = (DataScope)it.next();
				if (cs == scope) {
					result = true;
					break;
				}
			}
			return result;
		}

		private DataScope getScopeBefore(DataScope scope) {
			DataScope result = null;
			List list = this.getScopes();
			int ndx = list.indexOf(scope);
			// Index 0 is the head and -1 means not found, and both of these give null.
			if (ndx >= 1) {
				result = (DataScope)list.get(ndx - 1);
			}
			return result;
		}

		private DataScope getScopeAfter(DataScope scope) {
			DataScope result = null;
			List list = this.getScopes();
			int ndx = list.indexOf(scope);
			// The last scope has no scope after it, because its port leads to the root.
			if (ndx < list.size() - 1) {
				result = (DataScope)list.get(ndx + 1);
			}
			return result;
		}

		private bool scopeAtHead() {
			return (this.head != null && this.head is DataScope);
		}

	}

}
