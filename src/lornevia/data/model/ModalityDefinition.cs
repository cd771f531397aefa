using java.util;
namespace lornevia.data.model
{
    
    
    public sealed class ModalityDefinition : EntityDefinitionImpl
    {
        private string sopclass;
        
        private DataSetDefinition composite;
        
        private DataSetDefinition terminal;
        
        /// <summary>
        /// A modality has an empty entity name and is identified by its SOP class instead.
        /// </summary>
        public ModalityDefinition(Infoset infoset, string sopclass) : 
                base(infoset, "")
        {
            this.sopclass = sopclass;
        }
        
        /// <summary>/// Returns the SOP Class of this ModalityDefinition.
        /// </summary>
        /// <returns>the SOP Class </returns>
        public string getSOPClass()
        {
            return this.sopclass;
        }
        
        /// <summary>/// Returns the Composite IOD of this ModalityDefinition.
        /// </summary>
        /// <returns>the Composite IOD</returns>
        public DataSetDefinition getComposite()
        {
            return this.composite;
        }
        
        /// <summary>/// Returns the Terminal IOD of this ModalityDefinition.
        /// </summary>
        /// <returns>the Terminal IOD</returns>
        public DataSetDefinition getTerminal()
        {
            return this.terminal;
        }
        
        /// <summary>/// Sets the Composite IOD of this ModalityDefinition.
        /// </summary>
        /// <param name="composite">the Composite IOD</param>
        public void setComposite(DataSetDefinition composite)
        {
            this.composite = composite;
        }
        
        /// <summary>/// Sets the Terminal IOD of this ModalityDefinition.
        /// </summary>
        /// <param name="terminal">the Terminal IOD</param>
        public void setTerminal(DataSetDefinition terminal)
        {
            this.terminal = terminal;
        }
        
        // Note: This method is used to reassociate an IOD's attribute set when the
        // attribute definitions are redefined.
        public void associate()
        {
            for (DataSetDefinition iod = this.terminal; (iod != null); iod = iod.getParent())
            {
                // Safe way of exiting loop.
                if (iod.getName().Equals("Root"))
                {
                    return ;
                }
                this.associate(iod);
            }
        }
        
        public void associate(DataSetDefinition iod)
        {
            // Each attribute's affinity is tagged with the origin of the IOD that contains it, not
            // with the IOD itself.
            DataSetDefinition origin = iod.getOrigin();
            Iterator it = iod.iterator();
            while (it.hasNext())
            {
                ModuleAttributeDefinition mad = ((ModuleAttributeDefinition)(it.next()));
                mad.getAttributeDefinition().setAffinity(this, origin);
            }
        }
        
        public override string ToString()
        {
            // This throws if no terminal IOD has been set.
            return (com.ms.vjsharp.lang.ObjectImpl.jloToString(this) 
                        + ' ' 
                        + this.getName() 
                        + '/' 
                        + this.sopclass 
                        + '/' 
                        + this.terminal.getName());
        }
    }
}
