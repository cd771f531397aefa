/*
 * Keeps a registry of private group definitions, each reachable both by original block plus
 * creator name and by assigned block. getDefinition is the entry point. It reuses the original
 * block when mapping is off, otherwise draws a new block from a downward counter in
 * getNewPrivateGroupTag, and registers the result through add. updateGroupDefinition picks the
 * definition for an AttributeDefinition and attaches it. Lookups lock the map they read,
 * getDefinition holds groupsByOldTagCreator while add locks groupsByNewTag, and groupGenMutex
 * guards the counter.
 */
namespace lornevia.data.model
{
    public class PrivateGroupManager
    {
        public const int FIRST_DPG = -2147287040;
        public const int LAST_DPG = -393472;
        private readonly Infospace infospace;
        /// <summary>
        /// This map is keyed by hex original group-and-block plus creator name. The other map is
        /// keyed by the new group-and-block. An entry must be present in both maps or in neither.
        /// </summary>
        private readonly java.util.Map groupsByOldTagCreator;
        private readonly java.util.Map groupsByNewTag;
        /// <summary>
        /// Lower limit for the downward counter; nothing in this class changes it from FIRST_DPG.
        /// </summary>
        private int nextAppPrivateGr;
        /// <summary>
        /// Next block to hand out, starting at LAST_DPG and moving down in steps of 256.
        /// </summary>
        private int nextDynPrivateGr;
        private readonly object groupGenMutex;
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public PrivateGroupManager(Infospace infospace)
        {
            groupsByOldTagCreator = new java.util.HashMap();
            groupsByNewTag = new java.util.HashMap();
            nextAppPrivateGr = FIRST_DPG;
            nextDynPrivateGr = LAST_DPG;
            groupGenMutex = new object();
            this.infospace = infospace;
        }

        /// <summary>
        /// Rejects a definition that fails validate() or whose key or assigned block is already
        /// taken, logging the reason and returning false.
        /// </summary>
        private bool add(PrivateGroupDefinition pgd)
        {
            if (pgd == null)
            {
                throw new java.lang.IllegalArgumentException();
            }
            if (!validate(pgd))
            {
                java.lang.StringBuffer message = new java.lang.StringBuffer();
                message.append('[');
                message.append(pgd.getInfoset().getNamespace());
                message.append("].");
                message.append(pgd.getName());
                message.append(" - private group is invalid.");
                lornevia.util.Logger.getLogger("lornevia.data.model").error(message);
                return false;
            }
            string key = createKey(pgd.getOriginalGroup(), pgd.getCreatorName());
            java.lang.Integer groupKey = new java.lang.Integer(pgd.getGroup());
            if (groupsByOldTagCreator.containsKey(key) || groupsByNewTag.containsKey(groupKey))
            {
                java.lang.StringBuffer message = new java.lang.StringBuffer();
                message.append('[');
                message.append(pgd.getInfoset().getNamespace());
                message.append("].");
                message.append(pgd.getName());
                message.append(" - private group is already defined.");
                lornevia.util.Logger.getLogger("lornevia.data.model").error(message);
                return false;
            }
            groupsByOldTagCreator.put(key, pgd);
            // The assigned block is checked again under its own lock before it is stored.
            lock (groupsByNewTag)
            {
                if (groupsByNewTag.containsKey(groupKey))
                {
                    return false;
                }
                groupsByNewTag.put(groupKey, pgd);
            }
            return true;
        }

        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual bool validate(PrivateGroupDefinition pgd)
        {
            return pgd.validate();
        }

        private static string createKey(int tag, string creatorName)
        {
            // The group and block (high 24 bits) enter the key. Different blocks of one group with
            // the same creator therefore get separate definitions.
            return new java.lang.StringBuffer().append(java.lang.Integer.toString(tag & -256, 16)).append(creatorName).ToString();
        }

        /// <summary>
        /// Returns the current counter, then steps it down one block. When the block byte falls
        /// below 0x10, the counter jumps two groups down and restarts at block 0xFF: 0xFFF91000 is
        /// returned, the counter becomes 0xFFF90F00 and is rewritten to 0xFFF7FF00. It throws once
        /// the stepped counter is at or below nextAppPrivateGr, compared as signed ints.
        /// </summary>
        private int getNewPrivateGroupTag()
        {
            lock (groupGenMutex)
            {
                int result = nextDynPrivateGr;
                nextDynPrivateGr -= 256;
                if ((nextDynPrivateGr & 65280) < 4096)
                {
                    nextDynPrivateGr = nextDynPrivateGr - 131072 & -65536 | 65280;
                }
                if (nextDynPrivateGr <= nextAppPrivateGr)
                {
                    throw new java.lang.IllegalStateException("Private group tag space is full");
                }
                return result;
            }
        }

        /// <summary>
        /// The key masks origTag to group and block, so any element of the block finds the same
        /// entry.
        /// </summary>
        public virtual bool isDefined(int origTag, string creatorName)
        {
            string key = createKey(origTag, creatorName);
            lock (groupsByOldTagCreator)
            {
                return groupsByOldTagCreator.containsKey(key);
            }
        }

        /// <summary>
        /// Masks off the element byte and looks up by assigned block; returns null when none is
        /// registered.
        /// </summary>
        public virtual PrivateGroupDefinition findDefinition(int translatedTag)
        {
            java.lang.Integer groupKey = new java.lang.Integer(translatedTag & -256);
            lock (groupsByNewTag)
            {
                return (PrivateGroupDefinition)groupsByNewTag.get(groupKey);
            }
        }

        /// <summary>
        /// Shorthand with mapping on and dicom creator-tag handling on.
        /// </summary>
        public virtual PrivateGroupDefinition getDefinition(Infoset infoset, int origTag, string creatorName)
        {
            return getDefinition(infoset, origTag, creatorName, false, true);
        }

        /// <summary>
        /// A dicom creator tag takes its creator name from the definition's name. Any other tag is
        /// first looked up by its block among assigned blocks, and only if none is found is a
        /// definition made for it under the placeholder creator.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual void updateGroupDefinition(AttributeDefinition dad, bool noMapping, bool dicom)
        {
            PrivateGroupDefinition definition;
            if (PrivateGroupDefinition.isPrivateCreatorTag(dad.getTag()) && dicom)
            {
                definition = getDefinition(dad.getInfoset(), dad.getTag(), dad.getName(), noMapping, dicom);
            }
            else
            {
                definition = findDefinition(dad.getTag());
                if (definition == null)
                {
                    definition = getDefinition(dad.getInfoset(), dad.getTag(), "OE Unknown Creator", noMapping, dicom);
                }
            }
            dad.setPrivateGroupDefinition(definition);
        }

        /// <summary>
        /// Looks up or creates the definition for a block and creator. With mapping on, a new key
        /// gets a freshly allocated block, while an existing key returns its definition whatever
        /// the other arguments are. Creation throws IllegalStateException when add rejects the new
        /// definition.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual PrivateGroupDefinition getDefinition(Infoset infoset, int origTag, string creatorName, bool noMapping, bool dicom)
        {
            if (PrivateGroupDefinition.isPrivateCreatorTag(origTag))
            {
                if (dicom)
                {
                    origTag = PrivateGroupDefinition.groupFromCreatorTag(origTag);
                }
            }
            string key = createKey(origTag, creatorName);
            // Without mapping, the original block is also the new block. An existing owner of that
            // block is returned when it is already the definition for this key, and adopted while it
            // still has the placeholder creator; otherwise the clash throws.
            if (noMapping)
            {
                PrivateGroupDefinition existing = findDefinition(origTag);
                if (existing != null)
                {
                    lock (groupsByOldTagCreator)
                    {
                        if (groupsByOldTagCreator.get(key) == existing)
                        {
                            return existing;
                        }
                    }
                    // This compares references; it matches when the stored name is the interned
                    // literal instance, as the placeholder passed by updateGroupDefinition is.
                    if ((object)existing.getCreatorName() == (object)"OE Unknown Creator")
                    {
                        lock (groupsByOldTagCreator)
                        {
                            // The key contains the creator name, so a rename removes the old key
                            // and stores under the new one; the assigned block is unchanged, so
                            // groupsByNewTag needs no update.
                            groupsByOldTagCreator.remove(createKey(existing.getOriginalGroup(), existing.getCreatorName()));
                            existing.setCreatorName(creatorName);
                            groupsByOldTagCreator.put(createKey(existing.getOriginalGroup(), creatorName), existing);
                        }
                        return existing;
                    }
                    throw new java.lang.IllegalStateException(new java.lang.StringBuffer().append("Private group space conflict with\n existing group").append(existing.ToString()).append("\n and: tag:").append(java.lang.Integer.toHexString(origTag)).append("creator:").append(creatorName).ToString());
                }
            }
            lock (groupsByOldTagCreator)
            {
                if (!groupsByOldTagCreator.containsKey(key))
                {
                    // getNewPrivateGroupTag is called only here, under groupsByOldTagCreator, so
                    // each newly created mapped key consumes one block.
                    PrivateGroupDefinition created = new PrivateGroupDefinition(infoset, origTag, !noMapping ? getNewPrivateGroupTag() : origTag, creatorName, dicom);
                    if (!add(created))
                    {
                        throw new java.lang.IllegalStateException();
                    }
                    return created;
                }
                return (PrivateGroupDefinition)groupsByOldTagCreator.get(key);
            }
        }

        /// <summary>
        /// A shallow copy: the clone shares the same maps and mutex objects, so definitions
        /// registered through either are seen by both, while the counters are copied as values.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
