// Stand-in for Jaxen's evaluator: hands XPath 1.0 evaluation on to System.Xml.XPath. A System.Xml.XPath navigator is
// laid over the caller's org.jaxen.Navigator (NodeNavigator), and the caller's namespace, function and variable
// contexts answer System.Xml.XPath through an XsltContext (Resolver). Values cross over as Jaxen has them: node-sets
// as java.util.List, numbers as java.lang.Double, booleans as java.lang.Boolean.
namespace org.jaxen
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Xml;
    using System.Xml.XPath;
    using System.Xml.Xsl;

    internal static class Engine
    {
        internal const int Child = 0;
        internal const int Attribute = 1;
        internal const int Namespace = 2;

        private sealed class Identity : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(object o)
            {
                return RuntimeHelpers.GetHashCode(o);
            }
        }

        /// <summary>
        /// What the nodes reached in one evaluation share: the navigator, a name table and the document node
        /// found for each top node (so that the document is one node however often it is reached).
        /// </summary>
        internal sealed class Tree
        {
            internal readonly Navigator nav;
            internal readonly NameTable names = new NameTable();
            private readonly Dictionary<object, object> documents = new Dictionary<object, object>(new Identity());

            internal Tree(Navigator nav)
            {
                this.nav = nav;
            }

            internal object document(object top)
            {
                object doc;
                if (!documents.TryGetValue(top, out doc))
                {
                    doc = nav.getDocumentNode(top);
                    documents[top] = doc;
                }
                return doc;
            }
        }

        /// <summary>
        /// A node and where it stands: on which axis of its parent (child, attribute or namespace) and at which
        /// index. For a start node these are found on demand through the navigator's parent axis.
        /// </summary>
        internal sealed class Position
        {
            internal readonly object node;
            internal readonly int axis;
            private Position parent;
            private bool parentKnown;
            private List<object> siblings;
            private int index = -1;
            private bool indexKnown;
            private List<object> children, attributes, namespaces;
            private XPathNodeType type;
            private bool typeKnown;

            internal Position(object node, int axis)
            {
                this.node = node;
                this.axis = axis;
            }

            internal Position(object node, int axis, Position parent, List<object> siblings, int index)
                : this(node, axis)
            {
                this.parent = parent;
                this.parentKnown = true;
                this.siblings = siblings;
                this.index = index;
                this.indexKnown = true;
            }

            internal int Index
            {
                get { return index; }
            }

            internal List<object> Siblings
            {
                get { return siblings; }
            }

            internal Position Parent(Tree tree)
            {
                if (!parentKnown)
                {
                    parentKnown = true;
                    java.util.Iterator it = tree.nav.getParentAxisIterator(node);
                    object p = it != null && it.hasNext() ? it.next() : null;
                    if (p == null && !tree.nav.isDocument(node))
                    {
                        // A top node's parent is the document node, when the navigator has one apart from it.
                        p = tree.document(node);
                        if (ReferenceEquals(p, node))
                        {
                            p = null;
                        }
                    }
                    parent = p == null ? null : new Position(p, Child);
                }
                return parent;
            }

            /// <summary>Finds the index among the siblings; false when the node has none or is not found.</summary>
            internal bool Locate(Tree tree)
            {
                if (!indexKnown)
                {
                    indexKnown = true;
                    Position p = Parent(tree);
                    if (p != null)
                    {
                        List<object> list = axis == Attribute ? p.Attributes(tree)
                            : axis == Namespace ? p.Namespaces(tree) : p.Children(tree);
                        index = list.FindIndex(o => ReferenceEquals(o, node));
                        if (index < 0)
                        {
                            index = list.FindIndex(o => Equals(o, node));
                        }
                        siblings = list;
                    }
                }
                return index >= 0;
            }

            internal XPathNodeType Type(Tree tree)
            {
                if (!typeKnown)
                {
                    typeKnown = true;
                    Navigator nav = tree.nav;
                    type = axis == Attribute ? XPathNodeType.Attribute
                        : axis == Namespace ? XPathNodeType.Namespace
                        : nav.isDocument(node) ? XPathNodeType.Root
                        : nav.isElement(node) ? XPathNodeType.Element
                        : nav.isAttribute(node) ? XPathNodeType.Attribute
                        : nav.isText(node) ? XPathNodeType.Text
                        : nav.isComment(node) ? XPathNodeType.Comment
                        : nav.isProcessingInstruction(node) ? XPathNodeType.ProcessingInstruction
                        : nav.isNamespace(node) ? XPathNodeType.Namespace
                        : XPathNodeType.Element;
                }
                return type;
            }

            internal List<object> Children(Tree tree)
            {
                if (children == null)
                {
                    XPathNodeType t = Type(tree);
                    children = t == XPathNodeType.Element || t == XPathNodeType.Root
                        ? list(tree.nav.getChildAxisIterator(node)) : new List<object>();
                }
                return children;
            }

            internal List<object> Attributes(Tree tree)
            {
                if (attributes == null)
                {
                    attributes = Type(tree) == XPathNodeType.Element
                        ? list(tree.nav.getAttributeAxisIterator(node)) : new List<object>();
                }
                return attributes;
            }

            internal List<object> Namespaces(Tree tree)
            {
                if (namespaces == null)
                {
                    namespaces = Type(tree) == XPathNodeType.Element
                        ? list(tree.nav.getNamespaceAxisIterator(node)) : new List<object>();
                }
                return namespaces;
            }

            private static List<object> list(java.util.Iterator it)
            {
                List<object> nodes = new List<object>();
                while (it != null && it.hasNext())
                {
                    object o = it.next();
                    if (o != null)
                    {
                        nodes.Add(o);
                    }
                }
                return nodes;
            }
        }

        /// <summary>A System.Xml.XPath navigator over the nodes of an org.jaxen.Navigator.</summary>
        internal sealed class NodeNavigator : XPathNavigator
        {
            private Tree tree;
            private Position pos;

            internal NodeNavigator(Tree tree, object node)
            {
                this.tree = tree;
                this.pos = new Position(node,
                    tree.nav.isAttribute(node) && !tree.nav.isElement(node) ? Attribute
                    : tree.nav.isNamespace(node) ? Namespace : Child);
            }

            private NodeNavigator(Tree tree, Position pos)
            {
                this.tree = tree;
                this.pos = pos;
            }

            internal object node()
            {
                return pos.node;
            }

            public override XPathNavigator Clone()
            {
                return new NodeNavigator(tree, pos);
            }

            private bool same(Position a, Position b)
            {
                if (ReferenceEquals(a, b) || ReferenceEquals(a.node, b.node))
                {
                    return true;
                }
                if (a.axis != b.axis || !a.Locate(tree) || !b.Locate(tree) || a.Index != b.Index)
                {
                    return false;
                }
                return same(a.Parent(tree), b.Parent(tree));
            }

            public override bool IsSamePosition(XPathNavigator other)
            {
                NodeNavigator o = other as NodeNavigator;
                return o != null && o.tree.nav == tree.nav && same(pos, o.pos);
            }

            public override bool MoveTo(XPathNavigator other)
            {
                NodeNavigator o = other as NodeNavigator;
                if (o == null || o.tree.nav != tree.nav)
                {
                    return false;
                }
                tree = o.tree;
                pos = o.pos;
                return true;
            }

            private bool first(List<object> nodes, int axis)
            {
                if (nodes.Count == 0)
                {
                    return false;
                }
                pos = new Position(nodes[0], axis, pos, nodes, 0);
                return true;
            }

            private bool step(int axis, int delta)
            {
                if (pos.axis != axis || !pos.Locate(tree))
                {
                    return false;
                }
                int i = pos.Index + delta;
                if (i < 0 || i >= pos.Siblings.Count)
                {
                    return false;
                }
                pos = new Position(pos.Siblings[i], axis, pos.Parent(tree), pos.Siblings, i);
                return true;
            }

            public override bool MoveToFirstChild()
            {
                return first(pos.Children(tree), Child);
            }

            public override bool MoveToNext()
            {
                return step(Child, 1);
            }

            public override bool MoveToPrevious()
            {
                return step(Child, -1);
            }

            public override bool MoveToFirstAttribute()
            {
                return first(pos.Attributes(tree), Attribute);
            }

            public override bool MoveToNextAttribute()
            {
                return step(Attribute, 1);
            }

            public override bool MoveToFirstNamespace(XPathNamespaceScope namespaceScope)
            {
                return first(pos.Namespaces(tree), Namespace);
            }

            public override bool MoveToNextNamespace(XPathNamespaceScope namespaceScope)
            {
                return step(Namespace, 1);
            }

            public override bool MoveToParent()
            {
                Position p = pos.Parent(tree);
                if (p == null)
                {
                    return false;
                }
                pos = p;
                return true;
            }

            public override void MoveToRoot()
            {
                while (MoveToParent())
                {
                }
            }

            /// <summary>
            /// System.Xml.XPath's id() function goes through MoveToId, so in this stub id() always
            /// gives an empty node-set, unlike Jaxen, whose id() asks the navigator's
            /// getElementById for each id.
            /// </summary>
            public override bool MoveToId(string id)
            {
                return false;
            }

            /// <summary>Document order: the path from the top, namespaces before attributes before children.</summary>
            public override XmlNodeOrder ComparePosition(XPathNavigator other)
            {
                NodeNavigator o = other as NodeNavigator;
                if (o == null || o.tree.nav != tree.nav)
                {
                    return XmlNodeOrder.Unknown;
                }
                if (same(pos, o.pos))
                {
                    return XmlNodeOrder.Same;
                }
                List<Position> a = path(pos), b = path(o.pos);
                if (!same(a[0], b[0]))
                {
                    return XmlNodeOrder.Unknown;
                }
                for (int i = 1; ; i++)
                {
                    if (i == a.Count || i == b.Count)
                    {
                        return a.Count < b.Count ? XmlNodeOrder.Before : XmlNodeOrder.After;
                    }
                    if (same(a[i], b[i]))
                    {
                        continue;
                    }
                    if (!a[i].Locate(tree) || !b[i].Locate(tree))
                    {
                        return XmlNodeOrder.Unknown;
                    }
                    int ka = 2 - a[i].axis, kb = 2 - b[i].axis;
                    if (ka != kb)
                    {
                        return ka < kb ? XmlNodeOrder.Before : XmlNodeOrder.After;
                    }
                    return a[i].Index < b[i].Index ? XmlNodeOrder.Before : XmlNodeOrder.After;
                }
            }

            private List<Position> path(Position p)
            {
                List<Position> list = new List<Position>();
                for (; p != null; p = p.Parent(tree))
                {
                    list.Insert(0, p);
                }
                return list;
            }

            public override XmlNameTable NameTable
            {
                get { return tree.names; }
            }

            public override XPathNodeType NodeType
            {
                get { return pos.Type(tree); }
            }

            private string atom(string s)
            {
                return s == null ? string.Empty : tree.names.Add(s);
            }

            public override string LocalName
            {
                get
                {
                    Navigator nav = tree.nav;
                    switch (NodeType)
                    {
                        case XPathNodeType.Element: return atom(nav.getElementName(pos.node));
                        case XPathNodeType.Attribute: return atom(nav.getAttributeName(pos.node));
                        case XPathNodeType.Namespace: return atom(nav.getNamespacePrefix(pos.node));
                        case XPathNodeType.ProcessingInstruction: return atom(nav.getProcessingInstructionTarget(pos.node));
                        default: return string.Empty;
                    }
                }
            }

            public override string Name
            {
                get
                {
                    Navigator nav = tree.nav;
                    switch (NodeType)
                    {
                        case XPathNodeType.Element: return atom(nav.getElementQName(pos.node));
                        case XPathNodeType.Attribute: return atom(nav.getAttributeQName(pos.node));
                        default: return LocalName;
                    }
                }
            }

            public override string NamespaceURI
            {
                get
                {
                    Navigator nav = tree.nav;
                    switch (NodeType)
                    {
                        case XPathNodeType.Element: return atom(nav.getElementNamespaceUri(pos.node));
                        case XPathNodeType.Attribute: return atom(nav.getAttributeNamespaceUri(pos.node));
                        default: return string.Empty;
                    }
                }
            }

            public override string Prefix
            {
                get
                {
                    string name = Name;
                    int i = name.IndexOf(':');
                    return i < 0 ? string.Empty : atom(name.Substring(0, i));
                }
            }

            public override string BaseURI
            {
                get { return string.Empty; }
            }

            public override bool IsEmptyElement
            {
                get { return NodeType == XPathNodeType.Element && pos.Children(tree).Count == 0; }
            }

            /// <summary>The string-value, as the navigator gives it; a document's is that of its first element.</summary>
            public override string Value
            {
                get
                {
                    Navigator nav = tree.nav;
                    object node = pos.node;
                    string value;
                    switch (NodeType)
                    {
                        case XPathNodeType.Element: value = nav.getElementStringValue(node); break;
                        case XPathNodeType.Attribute: value = nav.getAttributeStringValue(node); break;
                        case XPathNodeType.Text: value = nav.getTextStringValue(node); break;
                        case XPathNodeType.Comment: value = nav.getCommentStringValue(node); break;
                        case XPathNodeType.Namespace: value = nav.getNamespaceStringValue(node); break;
                        case XPathNodeType.ProcessingInstruction: value = nav.getProcessingInstructionData(node); break;
                        default:
                            value = null;
                            foreach (object child in pos.Children(tree))
                            {
                                if (nav.isElement(child))
                                {
                                    value = nav.getElementStringValue(child);
                                    break;
                                }
                            }
                            break;
                    }
                    return value ?? string.Empty;
                }
            }
        }

        /// <summary>A node-set handed to System.Xml.XPath.</summary>
        private sealed class NodeIterator : XPathNodeIterator
        {
            private readonly List<XPathNavigator> nodes;
            private int position;

            internal NodeIterator(List<XPathNavigator> nodes)
            {
                this.nodes = nodes;
            }

            public override XPathNodeIterator Clone()
            {
                NodeIterator copy = new NodeIterator(nodes);
                copy.position = position;
                return copy;
            }

            public override XPathNavigator Current
            {
                get { return position == 0 ? null : nodes[position - 1]; }
            }

            public override int CurrentPosition
            {
                get { return position; }
            }

            public override int Count
            {
                get { return nodes.Count; }
            }

            public override bool MoveNext()
            {
                if (position >= nodes.Count)
                {
                    return false;
                }
                position++;
                return true;
            }
        }

        /// <summary>A System.Xml.XPath value as Jaxen has it.</summary>
        internal static object toJaxen(object value)
        {
            if (value is XPathNodeIterator)
            {
                XPathNodeIterator it = (XPathNodeIterator)value;
                java.util.List list = new java.util.ArrayList();
                while (it.MoveNext())
                {
                    NodeNavigator nav = it.Current as NodeNavigator;
                    if (nav != null)
                    {
                        list.add(nav.node());
                    }
                }
                return list;
            }
            if (value is NodeNavigator)
            {
                return ((NodeNavigator)value).node();
            }
            if (value is double)
            {
                return new java.lang.Double((double)value);
            }
            if (value is bool)
            {
                return java.lang.Boolean.valueOf((bool)value);
            }
            return value;
        }

        /// <summary>A Jaxen value as System.Xml.XPath has it; null is the empty node-set, other objects are nodes.</summary>
        internal static object toDotNet(object value, Tree tree)
        {
            if (value is string)
            {
                return value;
            }
            if (value is java.lang.Number)
            {
                return ((java.lang.Number)value).doubleValue();
            }
            if (value is java.lang.Boolean)
            {
                return ((java.lang.Boolean)value).booleanValue();
            }
            List<XPathNavigator> nodes = new List<XPathNavigator>();
            if (value is java.util.List)
            {
                java.util.List list = (java.util.List)value;
                for (int i = 0; i < list.size(); i++)
                {
                    if (list.get(i) != null)
                    {
                        nodes.Add(new NodeNavigator(tree, list.get(i)));
                    }
                }
            }
            else if (value != null)
            {
                nodes.Add(new NodeNavigator(tree, value));
            }
            return new NodeIterator(nodes);
        }

        /// <summary>Answers System.Xml.XPath's questions from the contexts of a Jaxen evaluation.</summary>
        internal sealed class Resolver : XsltContext
        {
            private readonly org.jaxen.expr.Expr expr;
            private readonly ContextSupport support;
            private readonly Tree tree;

            internal Resolver(org.jaxen.expr.Expr expr, ContextSupport support, Tree tree)
            {
                this.expr = expr;
                this.support = support;
                this.tree = tree;
            }

            private string uri(string prefix)
            {
                return support.getNamespaceContext().translateNamespacePrefixToUri(expr.name(prefix));
            }

            public override string LookupNamespace(string prefix)
            {
                if (prefix.Length == 0)
                {
                    return string.Empty;
                }
                string ns = uri(prefix);
                if (ns == null)
                {
                    throw new UnresolvableException("Cannot resolve namespace prefix '" + prefix + "'");
                }
                return ns;
            }

            public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] argTypes)
            {
                Function function = support.getFunctionContext().getFunction(uri(prefix), expr.name(prefix), expr.name(name));
                if (function == null)
                {
                    throw new UnresolvableException("No Such Function " + (prefix.Length == 0 ? name : prefix + ":" + name));
                }
                return new Call(function, support, tree, argTypes);
            }

            public override IXsltContextVariable ResolveVariable(string prefix, string name)
            {
                return new Variable(support, tree, uri(prefix), expr.name(prefix), expr.name(name));
            }

            public override bool Whitespace
            {
                get { return true; }
            }

            public override bool PreserveWhitespace(XPathNavigator node)
            {
                return true;
            }

            public override int CompareDocument(string baseUri, string nextbaseUri)
            {
                return string.CompareOrdinal(baseUri, nextbaseUri);
            }
        }

        /// <summary>A call of a Jaxen function, from the context node of the call.</summary>
        private sealed class Call : IXsltContextFunction
        {
            private readonly Function function;
            private readonly ContextSupport support;
            private readonly Tree tree;
            private readonly XPathResultType[] argTypes;

            internal Call(Function function, ContextSupport support, Tree tree, XPathResultType[] argTypes)
            {
                this.function = function;
                this.support = support;
                this.tree = tree;
                this.argTypes = argTypes;
            }

            public int Minargs
            {
                get { return 0; }
            }

            public int Maxargs
            {
                get { return int.MaxValue; }
            }

            public XPathResultType ReturnType
            {
                get { return XPathResultType.Any; }
            }

            public XPathResultType[] ArgTypes
            {
                get { return argTypes; }
            }

            public object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
            {
                java.util.List list = new java.util.ArrayList();
                foreach (object arg in args)
                {
                    list.add(toJaxen(arg));
                }
                Context context = new Context(support);
                NodeNavigator at = docContext as NodeNavigator;
                if (at != null)
                {
                    context.setNodeSet(new org.jaxen.util.SingletonList(at.node()));
                }
                return toDotNet(function.call(context, list), tree);
            }
        }

        /// <summary>A variable, read from the variable context each time it is used.</summary>
        private sealed class Variable : IXsltContextVariable
        {
            private readonly ContextSupport support;
            private readonly Tree tree;
            private readonly string namespaceURI, prefix, name;

            internal Variable(ContextSupport support, Tree tree, string namespaceURI, string prefix, string name)
            {
                this.support = support;
                this.tree = tree;
                this.namespaceURI = namespaceURI;
                this.prefix = prefix;
                this.name = name;
            }

            public bool IsLocal
            {
                get { return false; }
            }

            public bool IsParam
            {
                get { return false; }
            }

            public XPathResultType VariableType
            {
                get { return XPathResultType.Any; }
            }

            public object Evaluate(XsltContext xsltContext)
            {
                return toDotNet(support.getVariableContext().getVariableValue(namespaceURI, prefix, name), tree);
            }
        }

        /// <summary>Binds $a0, $a1, ... to the arguments of a core function call.</summary>
        private sealed class Arguments : XsltContext
        {
            private readonly object[] values;

            internal Arguments(object[] values)
            {
                this.values = values;
            }

            public override IXsltContextVariable ResolveVariable(string prefix, string name)
            {
                return new Argument(values[int.Parse(name.Substring(1))]);
            }

            public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] argTypes)
            {
                return null;
            }

            public override bool Whitespace
            {
                get { return true; }
            }

            public override bool PreserveWhitespace(XPathNavigator node)
            {
                return true;
            }

            public override int CompareDocument(string baseUri, string nextbaseUri)
            {
                return string.CompareOrdinal(baseUri, nextbaseUri);
            }
        }

        private sealed class Argument : IXsltContextVariable
        {
            private readonly object value;

            internal Argument(object value)
            {
                this.value = value;
            }

            public bool IsLocal
            {
                get { return true; }
            }

            public bool IsParam
            {
                get { return false; }
            }

            public XPathResultType VariableType
            {
                get { return XPathResultType.Any; }
            }

            public object Evaluate(XsltContext xsltContext)
            {
                return value is XPathNodeIterator ? ((XPathNodeIterator)value).Clone() : value;
            }
        }

        /// <summary>
        /// Calls a function of XPath 1.0 as System.Xml.XPath implements it, on Jaxen arguments, from the given
        /// context node (none: an empty document).
        /// </summary>
        internal static object call(string function, Navigator nav, object contextNode, java.util.List args)
        {
            Tree tree = new Tree(nav);
            XPathNavigator at = nav != null && contextNode != null
                ? new NodeNavigator(tree, contextNode) : new XmlDocument().CreateNavigator();
            object[] values = new object[args.size()];
            System.Text.StringBuilder text = new System.Text.StringBuilder(function).Append('(');
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = toDotNet(args.get(i), tree);
                text.Append(i == 0 ? "$a" : ",$a").Append(i);
            }
            XPathExpression x = XPathExpression.Compile(text.Append(')').ToString());
            x.SetContext(new Arguments(values));
            try
            {
                return toJaxen(at.Evaluate(x));
            }
            catch (XPathException e)
            {
                throw new JaxenException(e.Message);
            }
        }

        /// <summary>string(), boolean() or number() of a Jaxen value.</summary>
        internal static object apply(string function, Navigator nav, object value)
        {
            java.util.List args = new java.util.ArrayList();
            args.add(value);
            return call(function, nav, null, args);
        }

        /// <summary>A function of XPath 1.0, for a call written with a prefix bound to no namespace.</summary>
        internal sealed class CoreFunction : Function
        {
            private readonly string name;

            internal CoreFunction(string name)
            {
                this.name = name;
            }

            public object call(Context context, java.util.List args)
            {
                java.util.List nodes = context.getNodeSet();
                object node = nodes != null && nodes.size() > 0 ? nodes.get(0) : null;
                ContextSupport support = context.getContextSupport();
                return Engine.call(name, support == null ? null : support.getNavigator(), node, args);
            }
        }
    }
}
