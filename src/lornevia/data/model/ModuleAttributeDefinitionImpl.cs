using lornevia.data.dicom;
namespace lornevia.data.model
{
    
    
    /// <summary>
    /// Pairs an attribute definition with its mandatoriness in a module. Identity is decided only
    /// by the tag of that attribute.
    /// </summary>
    public class ModuleAttributeDefinitionImpl : EntityDefinitionImpl, ModuleAttributeDefinition
    {
        public AttributeDefinition dad;
        
        public Mandatoriness mandatoriness;
        
        public ModuleAttributeDefinitionImpl(Infoset infoset, AttributeDefinition dad, Mandatoriness mandatoriness) : 
                base(infoset)
        {
            this.dad = dad;
            this.mandatoriness = mandatoriness;
        }
        
        /// <summary>/// Returns the attribute definition.
        /// </summary>
        /// <returns>the attribute definition</returns>
        public virtual AttributeDefinition getAttributeDefinition()
        {
            return this.dad;
        }
        
        /// <summary>/// Returns the mandatoriness of this entity.
        /// </summary>
        /// <returns>the mandatoriness of this entity</returns>
        public virtual Mandatoriness getMandatoriness()
        {
            return this.mandatoriness;
        }
        
        /// <summary>/// Returns the name of the contained data.
        /// </summary>
        /// <returns>the name of the contained data</returns>
        public override string getName()
        {
            return this.dad.getName();
        }
        
        /// <summary>/// The Equals method determines object equivalence as indicated in the class documentation.
        /// </summary>
        /// <param name="obj">An object to compare with</param>
        /// <returns>True or False</returns>
        public override bool Equals(object obj)
        {
            if ((obj is ModuleAttributeDefinition))
            {
                // Comparing with a bare AttributeDefinition of the same tag also returns true. The
                // reverse comparison need not agree, so the equality is not symmetric.
                return (this.dad.getTag() == ((ModuleAttributeDefinition)obj).getAttributeDefinition().getTag());
            }
            else if ((obj is AttributeDefinition))
            {
                return (this.dad.getTag() == ((AttributeDefinition)obj).getTag());
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>/// GetHashCode method is overrriden so that hash key is based on the 
        /// data element's tag
        /// </summary>
        /// <returns>Integer with value of the HashCode</returns>
        public override int GetHashCode()
        {
            // The hash is the tag, to match Equals. A null attribute definition makes this throw.
            return this.dad.getTag();
        }
    }
}
