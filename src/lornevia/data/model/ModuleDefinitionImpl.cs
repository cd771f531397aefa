/*
 * Holds a named module's attribute entries in a map keyed by their attribute definition, so adding
 * an entry for a definition already present replaces the earlier one. Every add invalidates the
 * owning infoset, and collect copies all entries into a caller's set. A null or empty name is
 * refused in the constructor.
 */
using java.lang;
using java.util;
using lornevia.data.dicom;
namespace lornevia.data.model
{
    
    
    public class ModuleDefinitionImpl : EntityDefinitionImpl, ModuleDefinition, MutableModuleDefinition, Collectable
    {
        /// <summary>
        /// Keyed by AttributeDefinition, so the key's equality decides duplicates; values are the
        /// ModuleAttributeDefinition entries.
        /// </summary>
        public HashMap attributes;
        
        public ModuleDefinitionImpl(Infoset infoset, string name) : 
                base(infoset, name)
        {
            if (((name == null) 
                        || name.Equals("")))
            {
                throw new IllegalArgumentException();
            }
            this.attributes = new HashMap();
        }
        
        public virtual void @add(ModuleAttributeDefinition mad)
        {
            if ((mad == null))
            {
                throw new IllegalArgumentException();
            }
            this.attributes.put(mad.getAttributeDefinition(), mad);
            // The owning infoset is invalidated after each add, whether the entry was new or
            // replaced one.
            this.getInfoset().invalidate();
        }
        
        // -------------------------------------------------------------------------
        public virtual int size()
        {
            return this.attributes.size();
        }
        
        public int get_Count()
        {
            return this.size();
        }
        
        public virtual bool contains(AttributeDefinition dad)
        {
            return this.attributes.containsKey(dad);
        }
        
        public virtual Iterator iterator()
        {
            // Read-only view over the map's values; order follows the HashMap, not insertion.
            return Collections.unmodifiableCollection(this.attributes.values()).iterator();
        }
        
        public virtual void @add(AttributeDefinition dad, Mandatoriness mandatoriness)
        {
            // Wraps the pair in a ModuleAttributeDefinitionImpl of this module's infoset and adds
            // it.
            this.@add(new ModuleAttributeDefinitionImpl(this.getInfoset(), dad, mandatoriness));
        }
        
        public virtual void collect(Set set, Stack path)
        {
            Iterator it = this.attributes.values().iterator();
            while (it.hasNext())
            {
                set.@add(it.next());
            }
        }
    }
}
