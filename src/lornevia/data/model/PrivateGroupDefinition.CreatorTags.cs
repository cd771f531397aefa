namespace lornevia.data.model
{
    public sealed partial class PrivateGroupDefinition
    {
        /// <summary>
        /// The block a private creator tag reserves: creator (gggg,00bb) reserves the elements
        /// (gggg,bbxx), so 0x00090010 gives 0x00091000.
        /// </summary>
        public static int groupFromCreatorTag(int tag)
        {
            return (tag & PRIV_GROUP_MASK) | ((tag & PRIV_TAG_MASK) << 8);
        }

        /// <summary>
        /// The creator tag of a group and block: 0x00091000 gives 0x00090010.
        /// </summary>
        public static int creatorTagFromGroup(int group)
        {
            return (group & PRIV_GROUP_MASK) | ((group >> 8) & PRIV_TAG_MASK);
        }
    }
}
