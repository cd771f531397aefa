/*
 * Builds a data set definition from ranked modules, ranked nested data sets and an optional base,
 * and lazily resolves their attributes into one cached read-only set. Adding a module or data set
 * clears the cache and the configured flag. reconfigure rebuilds the cache on the next collect
 * call, while size, contains and iterator read the cache as it was last built. A Stack of the
 * definitions being resolved travels through collect and reconfigure, so a definition met again on
 * its own path is reported and cut off instead of being followed.
 */
using com.ms.vjsharp.cor;
using java.lang;
using java.util;
using lornevia.data.dicom;
using lornevia.util;

namespace lornevia.data.model {
	[JavaFlags(32)]
	public class InfosetDataSetDefinition : BasicDataSetDefinition {
		/// <summary>
		/// These sets start as the shared empty set and are swapped for a HashSet on the first add,
		/// so an identity match with empty means nothing has been added yet.
		/// </summary>
		private Set modules;

		private Set datasets;

		private Set attributes;

		/// <summary>
		/// Public flag that reconfigure checks first; invalidate and each successful add clear it.
		/// </summary>
		[JavaFlags(0)]
		public bool configured;

		public InfosetDataSetDefinition(Infoset infoset, string name) : base(infoset, name) {
			modules = empty;
			datasets = empty;
			attributes = empty;
			configured = false;
		}

		/// <summary>
		/// A null module throws; after a new entry the cached attributes are dropped so that the
		/// next reconfigure rebuilds them.
		/// </summary>
		public virtual void add(ModuleDefinition module, ModuleRank rank) {
			if (module == null) {
				throw new java.lang.NullPointerException();
			}
			if (modules == empty) {
				modules = new HashSet();
			}
			if (modules.contains(module)) {
				return;
			}
			modules.add(new RankedModuleDefinitionImpl(module, rank));
			configured = false;
			attributes = empty;
		}

		public virtual void add(ExtendedDataSetDefinition dataset, ModuleRank rank) {
			if (dataset == null) {
				throw new java.lang.NullPointerException();
			}
			if (datasets == empty) {
				datasets = new HashSet();
			}
			if (datasets.contains(dataset)) {
				return;
			}
			datasets.add(new RankedModuleDefinitionImpl(dataset, rank));
			configured = false;
			attributes = empty;
		}

		public override Collection getRankedModuleDefinitions() {
			return Collections.unmodifiableSet(modules);
		}

		public override Collection getRankedDataSetDefinitions() {
			return Collections.unmodifiableSet(datasets);
		}

		public override void collect(Set bag, Stack path) {
			reconfigure(path);
			Iterator iterator = attributes.iterator();
			while (iterator.hasNext()) {
				bag.add(iterator.next());
			}
		}

		public override int size() {
			return attributes.size();
		}

		public virtual bool contains(ModuleAttributeDefinition mad) {
			return attributes.contains(mad);
		}

		public override Iterator iterator() {
			return attributes.iterator();
		}

		/// <summary>
		/// Returns at once when already configured. If this definition is already on the path,
		/// which is a cycle, it logs an error and marks itself configured so recursion stops,
		/// keeping its current attributes.
		/// </summary>
		public override void reconfigure(Stack path) {
			if (configured) {
				return;
			}
			if (path.contains(this)) {
				var message = new StringBuffer();
				message.append('[');
				message.append(getInfoset().getNamespace());
				message.append("].");
				message.append(getName());
				message.append(" - transitive closure.");
				Logger.getLogger("lornevia.data.model").error(message);
				configured = true;
				return;
			}
			// Starts from an empty result; with no modules, no data sets and no base, nothing is
			// pushed and the result stays empty.
			attributes = empty;
			if (modules.size() != 0 || datasets.size() != 0 || getBase() != null) {
				// Pushes itself so nested collect calls can detect a return to this definition;
				// the pop below restores the path for the caller.
				path.push(this);
				// Gathers in base, data set, module order into one HashSet, so an attribute
				// reached through several sources is kept once; the cache stays the shared empty
				// set when nothing was found.
				Set collected = new HashSet();
				if (getBase() != null) {
					((Collectable)getBase()).collect(collected, path);
				}
				Iterator iterator;
				for (iterator = datasets.iterator(); iterator.hasNext();) {
					var dataset = (Collectable) iterator.next();
					dataset.collect(collected, path);
				}
				for (iterator = modules.iterator(); iterator.hasNext();) {
					var module = (Collectable) iterator.next();
					module.collect(collected, path);
				}
				if (collected.size() > 0) {
					attributes = Collections.unmodifiableSet(collected);
				}
				path.pop();
			}
			configured = true;
		}

		public override bool isReconfigured() {
			return configured;
		}

		/// <summary>
		/// Only clears the flag; the old attributes stay visible through size and iterator until
		/// the next reconfigure.
		/// </summary>
		public override void invalidate() {
			configured = false;
		}
	}
}
