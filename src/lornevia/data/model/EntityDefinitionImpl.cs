/*
 * Base for named definitions that belong to an Infoset. The name is stored through the infoset's
 * name table, and the qualified name joins that name with the prefix the infospace gives for the
 * infoset's namespace.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.util;

namespace lornevia.data.model {
	[JavaInterfaces("1;lornevia/data/model/EntityDefinition;")]
	public abstract class EntityDefinitionImpl : EntityDefinition {
		[JavaFlags(28)]
		public const string ANONYMOUS = "";

		private string _name;

		private readonly Infoset _infoset;

		[JavaFlags(4)]
		public EntityDefinitionImpl(Infoset infoset) : this(infoset, "") {
		}

		[JavaFlags(4)]
		public EntityDefinitionImpl(Infoset infoset, string name) {
			if (name == null) {
				throw new IllegalArgumentException("name");
			}
			if (infoset == null) {
				throw new IllegalArgumentException("infoset");
			}
			_infoset = infoset;
			setName(name);
		}

		[JavaFlags(0)]
		public virtual void setName(string value) {
			_name = _infoset.getNameTable().add(value);
		}

		public virtual string getName() {
			return _name;
		}

		public virtual Infoset getInfoset() {
			return _infoset;
		}

		/// <summary>
		/// Looks up the prefix on every call, e.g. prefix "x" and name "Study" give "x:Study".
		/// </summary>
		public virtual string getQName() {
			return new StringBuffer().append(_infoset.getInfospace().getPrefix(_infoset.getNamespace())).append(":").append(_name).ToString();
		}

		/// <summary>
		/// Name gives the qualified form, while LocalName returns the bare stored name.
		/// </summary>
		public string Name {
			[JavaFlags(17)]
			get {
				return getQName();
			}
		}

		public string LocalName {
			[JavaFlags(17)]
			get {
				return _name;
			}
		}

		public Infoset Infoset {
			[JavaFlags(17)]
			get {
				return _infoset;
			}
		}

		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
		public virtual object MemberwiseClone() {
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		public override string ToString() {
			return ObjectImpl.jloToString(this);
		}
	}
}
