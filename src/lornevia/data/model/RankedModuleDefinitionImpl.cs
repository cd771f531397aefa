/*
 * Pairs one module definition with a rank and hands both back through properties and Java-style
 * getters, the getters reading through the properties. Equality and hashing look at the module
 * alone, and collection is passed on to the module, so the rank only matters to callers that read
 * it.
 */
namespace lornevia.data.model {
    [com.ms.vjsharp.cor.JavaFlags(32)]
    [com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/data/model/RankedModuleDefinition;lornevia/data/model/Collectable;")]
    public class RankedModuleDefinitionImpl : RankedModuleDefinition, Collectable
    {
        /// <summary>
        /// Public and writable, so it can be swapped after construction; doing so changes Equals
        /// and GetHashCode, so it must stay fixed while the instance sits in a hash-based set.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public ModuleDefinition _module;
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public lornevia.data.dicom.ModuleRank _rank;

        #region Constructors
        /// <summary>
        /// Neither argument is checked, so a null module or rank is stored as given.
        /// </summary>
        public RankedModuleDefinitionImpl(ModuleDefinition module, lornevia.data.dicom.ModuleRank rank)
        {
            _module = module;
            _rank = rank;
        }
        #endregion


        #region Public Properties
        public lornevia.data.dicom.ModuleRank Rank
        {
            [com.ms.vjsharp.cor.JavaFlags(20)]
            get{
                return _rank;
            }
        }

        public ModuleDefinition ModuleDefinition
        {
            [com.ms.vjsharp.cor.JavaFlags(20)]
            get{
                return _module;
            }
        }

        #endregion

        #region Public Methods
        public virtual lornevia.data.dicom.ModuleRank getRank()
        {
            // Returns the same field as the Rank property.
            return Rank;
        }

        public virtual ModuleDefinition getModuleDefinition()
        {
            return this.ModuleDefinition;
        }

        /// <summary>
        /// Collection is delegated to the wrapped module, which must implement Collectable or the
        /// cast throws; the rank contributes nothing.
        /// </summary>
        public virtual void collect(java.util.Set @set, java.util.Stack path)
        {
            ((Collectable)(object)_module).collect(@set, path);
        }

        public override bool Equals(object obj)
        {
            // The as cast also accepts subclasses, so a subclass instance with an equal module
            // compares equal.
            RankedModuleDefinitionImpl other = obj as RankedModuleDefinitionImpl;
            if (other == null)
            {
                return false;
            }
            // Rank is ignored here, matching GetHashCode; a null _module makes this throw.
            return _module.Equals(other._module);
        }

        public override int GetHashCode()
        {
            object module = _module;
            // Hashes only _module so that equal instances, which share a module, hash alike.
            return module is string
                ? com.ms.vjsharp.lang.StringImpl.hashCode((string)module)
                : com.ms.vjsharp.lang.ObjectImpl.hashCode(module);
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            // The copy is a shallow member-wise one, so the clone shares the same module and rank
            // objects with this instance.
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
        #endregion
    } // class RankedModuleDefinitionImpl
} // namespace lornevia.data.model
