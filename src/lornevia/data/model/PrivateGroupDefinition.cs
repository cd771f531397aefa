/*
 * Describes one private group block in two places: originalGroup, where its tags were found, and
 * group, where the model places them. Both are masked to group and block, so only the low element
 * byte carries over between them. translateTag and translateToOriginalTag move tags each way by
 * keeping that byte and replacing the upper bits, while creator tags in dicom mode go through
 * creatorTagFromGroup instead. The entity name is built from the creator name and the hex group,
 * and setCreatorName rebuilds it.
 */
namespace lornevia.data.model
{
    public sealed partial class PrivateGroupDefinition : EntityDefinitionImpl
    {
        public const int PRIV_GROUP_MASK = -65536;
        public const int PRIV_GROUP_BLK_MASK = -256;
        public const int PRIV_TAG_MASK = 255;
        public const string UNKNOWN_CREATOR = "OE Unknown Creator";
        private int originalGroup;
        private int group;
        private string creatorName;
        private bool dicom;
        /// <summary>
        /// The name uses only the upper 16 bits of originalGroup as passed, while the stored fields
        /// keep group and block; validate() is not called here.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public PrivateGroupDefinition(Infoset infoset, int originalGroup, int group, string creatorName, bool dicom)
            : base(infoset, new java.lang.StringBuffer().append(creatorName).append("_").append(java.lang.Integer.toString(originalGroup & -65536, 16)).ToString())
        {
            this.originalGroup = originalGroup & PRIV_GROUP_BLK_MASK;
            this.group = group & PRIV_GROUP_BLK_MASK;
            this.creatorName = creatorName;
            this.dicom = dicom;
        }

        public bool isDicom()
        {
            return this.dicom;
        }

        [com.ms.vjsharp.cor.JavaFlags(0)]
        public void setCreatorName(string creatorName)
        {
            this.creatorName = creatorName;
            // This rename uses the group only, matching the name built by the constructor, so the
            // hex part here carries no block byte.
            base.setName(new java.lang.StringBuffer().append(creatorName).append("_").append(java.lang.Integer.toString(originalGroup & PRIV_GROUP_MASK, 16)).ToString());
        }

        public int getOriginalGroup()
        {
            return originalGroup;
        }

        public int getGroup()
        {
            return group;
        }

        public int getCreatorTag()
        {
            return creatorTagFromGroup(originalGroup);
        }

        /// <summary>
        /// False when both sides share one block, as for definitions created without mapping.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(17)]
        public bool isTagMappable()
        {
            return originalGroup != group;
        }

        /// <summary>
        /// Maps a tag from the assigned block back to the original one; a tag outside group throws
        /// IllegalArgumentException, and an unmapped definition returns false and leaves the tag
        /// alone.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public bool translateToOriginalTag(AttributeDefinition dad)
        {
            if ((dad.getTag() & PRIV_GROUP_BLK_MASK) != group)
            {
                throw new java.lang.IllegalArgumentException();
            }
            bool result;
            if (isTagMappable())
            {
                dad.setTag(translateTag(dad.getTag(), originalGroup));
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Moves an owned tag into the assigned block by rewriting the definition in place; creator
        /// tags become the creator tag of group whatever the dicom flag is. Returns false without
        /// change when unmapped.
        /// </summary>
        public bool translateTag(AttributeDefinition dad)
        {
            if (!isOurTag(dad.getTag()))
            {
                throw new java.lang.IllegalArgumentException();
            }
            bool result;
            if (isTagMappable())
            {
                if (isPrivateCreatorTag(dad.getTag()))
                {
                    dad.setTag(creatorTagFromGroup(group));
                }
                else
                {
                    dad.setTag(translateTag(dad.getTag(), group));
                }
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Same mapping for a bare tag, but an unmapped definition throws instead of returning
        /// false, and creator tags are handled separately only in dicom mode.
        /// </summary>
        public int translateTag(int tag)
        {
            if (!isOurTag(tag))
            {
                throw new java.lang.IllegalArgumentException();
            }
            if (!isTagMappable())
            {
                throw new java.lang.IllegalArgumentException();
            }
            int result;
            if (isPrivateCreatorTag(tag) && this.dicom)
            {
                result = creatorTagFromGroup(group);
            }
            else
            {
                result = translateTag(tag, group);
            }
            return result;
        }

        /// <summary>
        /// Ownership means the masked group and block equal originalGroup, so any element byte
        /// within that block is accepted.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(17)]
        public bool isOurTag(int tag)
        {
            if (isPrivateCreatorTag(tag) && this.dicom)
            {
                tag = groupFromCreatorTag(tag);
            }
            return (tag & PRIV_GROUP_BLK_MASK) == originalGroup;
        }

        /// <summary>
        /// No ownership check here: any tag is rewritten onto originalGroup.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(17)]
        public int translateToOriginalTag(int tag)
        {
            int result;
            if (isPrivateCreatorTag(tag) && this.dicom)
            {
                result = creatorTagFromGroup(originalGroup);
            }
            else
            {
                result = translateTag(tag, originalGroup);
            }
            return result;
        }

        /// <summary>
        /// Tests tag &amp; 0x1FF00 == 0x10000 and non-zero low 16 bits: 0x00090010 passes,
        /// 0x00091010 fails on bits 8 to 15, and 0x00080010 fails on bit 16.
        /// </summary>
        public static bool isPrivateCreatorTag(int tag)
        {
            return (tag & 130816) == 65536 && (tag & 65535) != 0;
        }

        /// <summary>
        /// Keeps the upper 24 bits of newGroup and the low byte of tag: tag 0x00091012 with
        /// newGroup 0x00111000 gives 0x00111012.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(8)]
        public static int translateTag(int tag, int newGroup)
        {
            return newGroup & PRIV_GROUP_BLK_MASK | tag & 255;
        }

        public string getCreatorName()
        {
            return creatorName;
        }

        /// <summary>
        /// Both groups must have bit 16 set and a zero low byte under mask 0x100FF, and the creator
        /// name must be non-empty; 0x00091000 passes and 0x00081000 fails.
        /// </summary>
        public bool validate()
        {
            bool result;
            if ((originalGroup & 65791) != 65536)
            {
                result = false;
            }
            else if ((group & 65791) != 65536)
            {
                result = false;
            }
            else
            {
                result = creatorName != null && com.ms.vjsharp.lang.StringImpl.length(creatorName) != 0;
            }
            return result;
        }

        public override string ToString()
        {
            java.lang.StringBuffer buffer = new java.lang.StringBuffer();
            buffer.append("group:");
            buffer.append(java.lang.Integer.toHexString(group));
            buffer.append(" ,");
            buffer.append("originalGroup:");
            buffer.append(java.lang.Integer.toHexString(originalGroup));
            buffer.append(" ,");
            buffer.append("creatorName:");
            buffer.append(creatorName);
            buffer.append(" ,");
            buffer.append("dicom:");
            buffer.append(this.dicom);
            return buffer.ToString();
        }
    }
}
