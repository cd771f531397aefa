/*
 * Builds an AttributeDefinition for an Infoset in steps. A constructor creates the definition,
 * either new from a name and tag or copied from an existing one. Chained setters fill in fields,
 * and a finishing call hands the definition to the Infoset. complete() and updateInfoset() clear
 * the held definition, after which every setter throws IllegalStateException. For private
 * attributes, complete() first attaches a PrivateGroupDefinition chosen by the dicom flag and any
 * creator name.
 */
namespace lornevia.data.model
{
   using lornevia.data.dicom;

   public class AttributeDefintionBuilder
   {
      /// <summary>
      /// Definition under construction; it becomes null once complete() or updateInfoset() has run,
      /// and the setters test for that to reject late changes.
      /// </summary>
      private AttributeDefinition dad;
      /// <summary>
      /// Selects the branch in assignPrivateGroup: true looks a group up by the private creator
      /// name, false uses the fixed unknown-creator group.
      /// </summary>
      private bool dicom;
      /// <summary>
      /// Cleared by complete(), so a creator name set for one definition does not carry over to the
      /// next.
      /// </summary>
      private string privateCreatorName;

      public AttributeDefintionBuilder(Infoset infoset, string name, int tag, bool dicom)
      {
         dad = new AttributeDefinition(infoset);
         dad.setName(name);
         dad.setTag(tag);
         this.dicom = dicom;
      }

      /// <summary>
      /// Copies the source's fields. When the source belongs to a private group, the tag is
      /// translated back to that group's original tag and dicom is taken from the group; otherwise
      /// dicom stays true.
      /// </summary>
      public AttributeDefintionBuilder(Infoset infoset, AttributeDefinition definition)
      {
         dad = new AttributeDefinition(infoset);

         dad.setName(definition.getName());
         dad.setTag(definition.getTag());
         dad.setFamily(definition.getFamily());
         dad.setMaxOccurs(definition.getMaxOccurs());
         dad.setMinOccurs(definition.getMinOccurs());
         dad.setMaxOccursFactor(definition.getMaxOccursFactor());
         dad.setTypeCode(definition.getTypeCode());
         dad.setValueRepresentation(definition.getValueRepresentation());

         dad.setPrivateGroupDefinition(definition.getPrivateGroupDefinition());

         dicom = true;
         if (definition.getPrivateGroupDefinition() != null)
         {
            dad.setTag(definition.getPrivateGroupDefinition().translateToOriginalTag(definition
                 .getTag()));
            dicom = definition.getPrivateGroupDefinition().isDicom();
         }
      }
      /// <summary>
      /// Each setter throws IllegalStateException after completion and returns this, so calls can
      /// be chained.
      /// </summary>
      public virtual AttributeDefintionBuilder family(string value)
      {
         if (dad == null)
         {
            throw new java.lang.IllegalStateException();
         }

         dad.setFamily(value);
         return this;
      }
      public virtual AttributeDefintionBuilder minOccurs(int value)
      {
         if (dad == null)
         {
            throw new java.lang.IllegalStateException();
         }

         dad.setMinOccurs(value);
         return this;
      }
      public virtual AttributeDefintionBuilder maxOccurs(int value)
      {
         if (dad == null)
         {
            throw new java.lang.IllegalStateException();
         }

         dad.setMaxOccurs(value);
         return this;
      }
      public virtual AttributeDefintionBuilder maxOccursFactor(int value)
      {
         if (dad == null)
         {
            throw new java.lang.IllegalStateException();
         }

         dad.setMaxOccursFactor(value);
         return this;
      }
      public virtual AttributeDefintionBuilder typeCode(int value)
      {
         if (dad == null)
         {
            throw new java.lang.IllegalStateException();
         }
         dad.setTypeCode(value);
         return this;
      }
      public virtual AttributeDefintionBuilder valueRepresentation(ValueRepresentation value)
      {
         if (dad == null)
         {
            throw new java.lang.IllegalStateException();
         }

         dad.setValueRepresentation(value);
         return this;
      }


      public virtual AttributeDefinition definition()
      {
         return dad;
      }

      public virtual void setPrivateCreatorName(string privateCreatorName)
      {
         this.privateCreatorName = privateCreatorName;
      }
      
      private void assignPrivateGroup(AttributeDefinition def)
      {
        // With dicom set but no creator name, the definition keeps whatever group it already had,
        // such as one copied by the second constructor.
        if (dicom)
        {
          if (privateCreatorName != null)
          {
            PrivateGroupDefinition group = def.getInfoset().getPrivateGroupDefinition(def.getTag(),
                privateCreatorName, false, dicom);
            def.setPrivateGroupDefinition(group);
          }
        }
        else
        {
          PrivateGroupDefinition unknownCreatorGroup = def.getInfoset().getPrivateGroupDefinition(def.getTag(),"OE Unknown Creator", true, dicom);
          def.setPrivateGroupDefinition(unknownCreatorGroup);
        }
      }
      public virtual AttributeDefinition complete()
      {
         AttributeDefinition def = dad;
         dad = null;   // mark as completed

         // set relationship to PrivateGroupDefinition (if appropriate)
         if (def.isPrivate())
         {
            this.assignPrivateGroup(def);
         }

         // reset these for the next time
         this.privateCreatorName = null;
          
         // Returns null when the Infoset's add refuses the definition; the builder stays completed
         // either way.
         return (def.getInfoset().add(def) ? def : null);
      }

      // allow update of existing Infosets
      public virtual AttributeDefinition updateInfoset()
      {
         // Unlike complete(), this assigns no private group and keeps the creator name; it returns
         // null when update refuses.
         AttributeDefinition def = dad;
         dad = null;   // mark as completed

         return (def.getInfoset().update(def) ? def : null);
      }

      public virtual AttributeDefinition complete(ModuleDefinition module, Mandatoriness mandatoriness)
      {
         // The held definition is not cleared here. When add succeeds, the definition is also
         // registered with the given mandatoriness, but only in a ModuleDefinitionImpl; other
         // module types are left unchanged.
         if (dad.getInfoset().add(dad))
         {
            if (module is ModuleDefinitionImpl)
            {
                ModuleDefinitionImpl mod1 = (ModuleDefinitionImpl)module;
                mod1.add(dad, mandatoriness);
            }

            return dad;
         }

         return null;
      }
   }
}
