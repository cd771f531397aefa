namespace lornevia.xml
{
    /// <summary>
    /// The XML namespaces that the application has loaded: those of the infosets in the context
    /// broker's infospace, each with its prefix.
    /// </summary>
    public sealed class XmlNSMan
    {
        public static readonly java.util.List LOADED_NAME_SPACES = loadNameSpaces();

        private XmlNSMan()
        {
        }

        private static java.util.List loadNameSpaces()
        {
            java.util.List nameSpaces = new java.util.ArrayList();
            lornevia.data.model.Infospace infospace = lornevia.core.ContextBroker.infospace();
            for (int i = 0; i < infospace.size(); i++)
            {
                lornevia.data.model.Infoset infoset = infospace.get(i);
                nameSpaces.add(new NameSpaceInfo(infospace.getPrefix(infoset), infoset.@namespace()));
            }
            return nameSpaces;
        }
    }

    /// <summary>
    /// A namespace and its prefix.
    /// </summary>
    public class NameSpaceInfo
    {
        public readonly string NS_PREFIX;
        public readonly string NAME_SPACE;

        public NameSpaceInfo(string prefix, string nameSpace)
        {
            NS_PREFIX = prefix;
            NAME_SPACE = nameSpace;
        }
    }
}
