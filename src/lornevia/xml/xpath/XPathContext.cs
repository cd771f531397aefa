/*
 * Compiles and evaluates XPath expressions with the Jaxen engine over XPathNavigator trees,
 * resolving prefixes, user functions and variables through an XPathContext. XPathContext wraps a
 * namespace manager and keeps user functions and variables in maps keyed by name-table string
 * instances. Expression parses its text once through AtomizingHandler, so parsed names are those
 * same instances, and it serves as Jaxen's namespace, function and variable context. Skipper is
 * the Jaxen navigator that maps XPathNavigator positions to nodes and axes, and its static helpers
 * compile, evaluate, select and match while turning JaxenException into XPathException. Values
 * crossing into and out of user functions pass through ExpressionImpl.convert, which swaps
 * XPathNavigable objects for navigators.
 */
namespace lornevia.xml.xpath
{
public class XPathContext : XmlNamespaceScope
{
    /// <summary>
    /// Source of the name table and of every prefix and URI lookup; all name-keyed storage in this
    /// class goes through its table.
    /// </summary>
    private XmlNamespaceManager nsman;
    /// <summary>
    /// User functions by namespace and local name, created on the first setFunction call; while it
    /// is still null, lookups return null.
    /// </summary>
    private QNameMap functions;
    private QNameMap variables;

    public XPathContext(XmlNamespaceManager nsman)
    {
        this.nsman=nsman;
    }

    /// <summary>
    /// Quotes a string so it can stand as a literal inside an XPath expression. Text without a
    /// double quote is wrapped in double quotes, otherwise text without a single quote is wrapped
    /// in single quotes, and an empty string gives two double quotes. Text holding both kinds
    /// becomes a concat() of pieces, each delimited by the quote it does not contain.
    /// </summary>
    public static string prepareXPathQueryValue(string val)
    {
        if (val.IndexOf('"')<0)
            return "\"" + val + "\"";
        else
        if (val.IndexOf('\'')<0)
            return "'" + val + "'";
        java.lang.StringBuffer buf=new java.lang.StringBuffer("concat( ");
        // The first delimiter is the quote that occurs later, so the earliest quote in the text
        // sits inside it. For a"b'c the single quote comes later, giving concat( 'a"b',"'c").
        char type=(val.IndexOf('\'')<val.IndexOf('"')) ? '"' : '\'';
        buf.append(type);
        for (int i=0; i<val.Length; i++)
        {
            char ch=val[i];
            // Meeting the current delimiter closes the piece, opens a new piece with the other
            // quote, and then appends the character inside that new piece.
            if (ch==type)
            {
                buf.append(type).append(",");
                type=ch=='"' ? '\'' : '"';
                buf.append(type);
            }
            buf.append(ch);
        }
        buf.append(type).append(")");
        return buf.ToString();
    }

    /// <summary>
    /// Registers or replaces a user function; a null namespace means no namespace. Both names are
    /// added to the name table, so the identity-keyed map stores the shared instances that atomized
    /// parse results will also carry.
    /// </summary>
    public virtual void setFunction(string @namespace, string localName, XPathExpression.Function func)
    {
        if (@namespace==null)
            @namespace="";
        if (functions==null)
            functions=new QNameMap();
        XmlNameTable table=nsman.getNameTable();
        // The callback is wrapped in a Jaxen Function adapter that keeps this context as the owner
        // passed back on each call.
        functions.put(table.add(@namespace), table.add(localName), new Function(this, func));
    }

    /// <summary>
    /// Returns the callback registered with setFunction, unwrapped from its adapter, or null. The
    /// names are looked up in the name table rather than added to it.
    /// </summary>
    public virtual XPathExpression.Function getFunction(string @namespace, string localName)
    {
        if (functions!=null)
        {
            if (@namespace==null)
                @namespace="";
            XmlNameTable table=nsman.getNameTable();
            Function func=(Function)functions.get(table.get(@namespace), table.get(localName));
            return func!=null ? func.outer : null;
        }
        return null;
    }

    /// <summary>
    /// Registers or replaces a variable under the same null-namespace and name-table rules as
    /// setFunction; the variable object is stored directly, without an adapter.
    /// </summary>
    public virtual void setVariable(string @namespace, string localName, XPathExpression.Variable @var)
    {
        if (@namespace==null)
            @namespace="";
        if (variables==null)
            variables=new QNameMap();
        XmlNameTable table=nsman.getNameTable();
        variables.put(table.add(@namespace), table.add(localName), @var);
    }

    /// <summary>
    /// Counterpart of setVariable; returns null when nothing matches or no variable was ever set.
    /// </summary>
    public virtual XPathExpression.Variable getVariable(string @namespace, string localName)
    {
        if (variables!=null)
        {
            if (@namespace==null)
                @namespace="";
            XmlNameTable table=nsman.getNameTable();
            return (XPathExpression.Variable)variables.get(table.get(@namespace), table.get(localName));
        }
        return null;
    }

    /// <summary>
    /// Lookup used by Expression during evaluation. Unlike getFunction it skips the name table, so
    /// the arguments must already be name-table instances, as AtomizingHandler makes parsed names,
    /// or the identity comparison in QNameMap will not match.
    /// </summary>
    internal Function getFunctionInternal(string @namespace, string localName)
    {
        if (@namespace==null)
            @namespace="";
        return functions!=null ? (Function)functions.get(@namespace, localName) : null;
    }

    /// <summary>
    /// Same as getFunctionInternal for variables, returning the stored variable object.
    /// </summary>
    internal XPathExpression.Variable getVariableInternal(string @namespace, string localName)
    {
        if (@namespace==null)
            @namespace="";
        return variables!=null ? (XPathExpression.Variable)variables.get(@namespace, localName) : null;
    }

    /// <summary>
    /// Namespace queries are passed unchanged to the wrapped manager.
    /// </summary>
    public virtual bool hasNamespace(string prefix)
    {
        return nsman.hasNamespace(prefix);
    }

    public virtual string lookupPrefix(string uri)
    {
        return nsman.lookupPrefix(uri);
    }

    public virtual string lookupNamespace(string prefix)
    {
        return nsman.lookupNamespace(prefix);
    }

    public virtual XmlNameTable getNameTable()
    {
        return nsman.getNameTable();
    }

    internal XmlNamespaceManager getNamespaceManager()
    {
        return nsman;
    }

    /// <summary>
    /// Adapter that lets Jaxen call a user XPathExpression.Function registered through setFunction.
    /// </summary>
    internal class Function : org.jaxen.Function
    {
        private XPathContext owner;
        /// <summary>
        /// The wrapped user callback; getFunction hands this back.
        /// </summary>
        internal XPathExpression.Function outer;

        public Function(XPathContext owner, XPathExpression.Function inner)
        {
            this.owner=owner;
            this.outer=inner;
        }

        /// <summary>
        /// Converts every argument in place through the calling expression's convert, invokes the
        /// callback with the owning context, the converted arguments and the Jaxen context, then
        /// converts the result the same way. The cast holds because Expression builds its
        /// ContextSupport with itself as the namespace context.
        /// </summary>
        public virtual object call(org.jaxen.Context context, java.util.List args)
        {
            int len=args.size();
            Expression expr=(Expression)context.getContextSupport().getNamespaceContext();
            for (int i=0; i<len; i++)
            {
                args.set(i, expr.convert(args.get(i)));
            }
            return expr.convert(outer.invoke(owner, args, context));
        }
    }

    /// <summary>
    /// Map from namespace and local name to a value, compared by reference. The outer
    /// IdentityHashMap is keyed by the local-name string object, and each entry holds a list of
    /// Items matched by namespace string identity. Two equal strings that are different objects are
    /// different keys, so callers pass name-table instances.
    /// </summary>
    private class QNameMap
    {
        private java.util.IdentityHashMap inner;

        /// <summary>
        /// Replaces the value of an existing Item with the same namespace instance, otherwise
        /// appends a new Item; the per-name list is created on first use.
        /// </summary>
        public virtual void put(string @namespace, string name, object reference)
        {
            java.util.List possibilities=(java.util.List)inner.get(name);
            if (possibilities==null)
                inner.put(name, possibilities=new java.util.ArrayList());
            for (int i=0; i<possibilities.size(); i++)
            {
                Item item=(Item)possibilities.get(i);
                if ((object)item.@namespace==(object)@namespace)
                {
                    item.reference=reference;
                    return;
                }
            }
            possibilities.add(new Item(@namespace, reference));
        }

        /// <summary>
        /// Returns null when the local name has no list or when no Item has the same namespace
        /// instance.
        /// </summary>
        public virtual object get(string @namespace, string name)
        {
            java.util.List possibilities=(java.util.List)inner.get(name);
            if (possibilities==null)
                return null;
            for (int i=0; i<possibilities.size(); i++)
            {
                Item item=(Item)possibilities.get(i);
                if ((object)item.@namespace==(object)@namespace)
                    return item.reference;
            }
            return null;
        }

        public QNameMap()
        {
            inner=new java.util.IdentityHashMap();
        }

        private class Item
        {
            public string @namespace;
            public object reference;

            public Item(string @namespace, object reference)
            {
                this.@namespace=@namespace;
                this.reference=reference;
            }
        }
    }

    /// <summary>
    /// Parse handler that swaps prefixes and names taken from the XPath text for the name table's
    /// own instances, so the built expression carries strings that identity lookups can match.
    /// </summary>
    private class AtomizingHandler : org.jaxen.JaxenHandler
    {
        private XmlNameTable nameTable;

        public AtomizingHandler(XmlNameTable nameTable)
        {
            this.nameTable=nameTable;
        }

        public override void startFunction(string prefix, string functionName)
        {
            AtomizingHandler this_wc=this;
            base.startFunction(this_wc.atomize(prefix), this_wc.atomize(functionName));
        }

        public override void startNameStep(int axis, string prefix, string localName)
        {
            AtomizingHandler this_wc=this;
            base.startNameStep(axis, this_wc.atomize(prefix), this_wc.atomize(localName));
        }

        public override void variableReference(string prefix, string variableName)
        {
            AtomizingHandler this_wc=this;
            base.variableReference(this_wc.atomize(prefix), this_wc.atomize(variableName));
        }

        /// <summary>
        /// Null stays null, as for an absent prefix; a name the table does not hold is kept as
        /// parsed.
        /// </summary>
        private string atomize(string name)
        {
            if (name==null)
                return name;
            string tmp=nameTable.get(name);
            return tmp==null ? name : tmp;
        }
    }

    /// <summary>
    /// Compiled XPath expression that is also its own Jaxen namespace, function and variable
    /// context, resolving each through the XPathContext. Subclasses supply the navigator and the
    /// conversion of values crossing into and out of user functions.
    /// </summary>
    public abstract class Expression : XPathExpression, org.jaxen.XPath, org.jaxen.NamespaceContext, org.jaxen.FunctionContext, org.jaxen.VariableContext
    {
        /// <summary>
        /// Jaxen's standard function library, consulted when no user function matches.
        /// </summary>
        private org.jaxen.FunctionContext functx;
        private XPathContext ctx;
        private XmlNameTable nameTable;
        private string exprText;
        private org.jaxen.expr.XPathExpr expr;
        private org.jaxen.Navigator nav;
        /// <summary>
        /// Evaluation support tying this expression, as namespace, function and variable context,
        /// to the navigator; every Context built in context() uses it.
        /// </summary>
        private org.jaxen.ContextSupport support;
        /// <summary>
        /// Pattern form of the expression, built on the first matches call and reused afterwards.
        /// </summary>
        private org.jaxen.pattern.Pattern pattern;

        /// <summary>
        /// The steps run in order. The name table must be set before parsing, because the handler
        /// atomizes names during parse, and the navigator must exist before the ContextSupport that
        /// holds it. navigator is called while the object is still being constructed, before any
        /// subclass constructor body has run. Parse failures reach the caller as JaxenException
        /// wrapping the parser exception.
        /// </summary>
        protected Expression(string xpath, XPathContext context)
        {
            functx=org.jaxen.XPathFunctionContext.getInstance();
            try
            {
                this.ctx=context;
                nameTable=context.getNameTable();
                exprText=xpath;
                org.jaxen.saxpath.XPathReader reader=new org.jaxen.saxpath.@base.XPathReader();
                AtomizingHandler handler=new AtomizingHandler(nameTable);
                reader.setXPathHandler(handler);
                reader.parse(xpath);
                this.expr=handler.getXPathExpr();
                this.nav=navigator(this);
                this.support=new org.jaxen.ContextSupport(this, this, this, nav);
            }
            catch (org.jaxen.saxpath.XPathSyntaxException x)
            {
                throw new org.jaxen.JaxenException(x);
            }
            catch (org.jaxen.saxpath.SAXPathException x)
            {
                throw new org.jaxen.JaxenException(x);
            }
        }

        /// <summary>
        /// Builds a fresh XPathContext around the manager, so no user functions or variables are
        /// registered.
        /// </summary>
        protected Expression(string xpath, XmlNamespaceManager nsman) : this(xpath, new XPathContext(nsman))
        {
        }

        /// <summary>
        /// Called once from the constructor to create the navigator used for all evaluation.
        /// </summary>
        protected abstract org.jaxen.Navigator navigator(Expression expr);

        /// <summary>
        /// Maps values crossing between Jaxen and user functions; Function.call applies it to both
        /// the arguments and the return value.
        /// </summary>
        protected internal abstract object convert(object o);

        /**
         * <p>Set the XPath context.</p>
         *
         * @param context new XPath context
         */
        public virtual void setContext(XPathContext context)
        {
            // Later lookups of functions, variables and prefixes use the new context, while the
            // name table captured at construction is kept.
            this.ctx=context;
        }

        /**
         * <p>Returns the XPath context.</p>
         *
         * @return The XPath context
         */
        public virtual XPathContext getContext()
        {
            return ctx;
        }

        /**
         * @return the XPath expression.
         */
        public virtual string expression()
        {
            return this.exprText;
        }

        /// <summary>
        /// Evaluates against the node after context() turns it into a Context; the result list
        /// comes from the parsed expression tree.
        /// </summary>
        public virtual java.util.List selectNodes(object node)
        {
            org.jaxen.Context context=this.context(node);
            return this.expr.asList(context);
        }

        /**
         * Evaluates the XPath expression.
         *
         * @param node the node, node-set or Context object for evaluation this
         *             XPath expression against.
         * @return the single string, number or boolean result, otherwise the
         *     list of selected nodes.
         * @throws JaxenException if an XPath error occurs during expression
         *     evaluation.
         */
        public virtual object evaluate(object node)
        {
            // A one-item list holding a string, number or boolean is unwrapped to that value. A
            // single node, an empty result or several items come back as the list.
            java.util.List results=selectNodes(node);
            if (results!=null && results.size()==1)
            {
                object result=results.get(0);
                if (result is string)
                    return result;
                else
                if (result is java.lang.Number)
                    return result;
                else
                if (result is java.lang.Boolean)
                    return result;
            }
            return results;
        }

        /**
         * <p>This method tests to see whether an XPath pattern matches node.</p>
         *
         * @param node a node, node-set or Context object against which the XPath
         *             expression is evaluated to see if it matches.
         * @throws JaxenException if an XPath error occurs during expression
         *     evaluation.
         */
        public virtual bool matches(object node)
        {
            return getPattern().matches(node, context(node));
        }

        /// <summary>
        /// An existing Context passes through as is, a List becomes the node-set, and any other
        /// object becomes a one-node set. New contexts share this expression's support.
        /// </summary>
        protected virtual org.jaxen.Context context(object node)
        {
            if (node is org.jaxen.Context)
                return (org.jaxen.Context)node;
            org.jaxen.Context context=new org.jaxen.Context(support);
            if (node is java.util.List)
                context.setNodeSet((java.util.List)node);
            else
                context.setNodeSet(new org.jaxen.util.SingletonList(node));
            return context;
        }

        /// <summary>
        /// A user function registered in the context wins over a standard function of the same
        /// name; the prefix is passed on only to the standard lookup.
        /// </summary>
        public virtual org.jaxen.Function getFunction(string @namespace, string prefix, string name)
        {
            org.jaxen.Function func=ctx.getFunctionInternal(@namespace, name);
            return func!=null ? func : functx.getFunction(@namespace, prefix, name);
        }

        /// <summary>
        /// Only variables from the context exist here, and the variable computes its value against
        /// the context on each reference. An unknown name throws UnresolvableException naming
        /// prefix:name.
        /// </summary>
        public virtual object getVariableValue(string @namespace, string prefix, string name)
        {
            XPathExpression.Variable @var=ctx.getVariableInternal(@namespace, name);
            if (@var!=null)
                return @var.value(ctx);
            throw new org.jaxen.UnresolvableException(prefix+":"+name);
        }

        /// <summary>
        /// The prefix is first mapped to its name-table instance, and an empty URI from the manager
        /// is reported to Jaxen as null, meaning no namespace is bound.
        /// </summary>
        public virtual string translateNamespacePrefixToUri(string prefix)
        {
            string uri=ctx.lookupNamespace(nameTable.get(prefix));
            return "".Equals(uri) ? null : uri;
        }

        /// <summary>
        /// Built lazily from the parsed root expression and then simplified.
        /// </summary>
        private org.jaxen.pattern.Pattern getPattern()
        {
            if (pattern==null)
                pattern=ExprConverter.convert(expr.getRootExpr());
            return pattern;
        }

        public virtual string valueOf(object node)
        {
            return stringValueOf(node);
        }

        /// <summary>
        /// Uses only the first selected item; an empty result gives the empty string.
        /// </summary>
        public virtual string stringValueOf(object node)
        {
            object value=selectSingleNode(node);
            return value==null ? "" : org.jaxen.function.StringFunction.evaluate(value, nav);
        }

        /// <summary>
        /// Also based on the first item only; an empty result gives false.
        /// </summary>
        public virtual bool booleanValueOf(object node)
        {
            object value=selectSingleNode(node);
            return value==null ? false : org.jaxen.function.BooleanFunction.evaluate(value, nav).booleanValue();
        }

        /// <summary>
        /// The first item, or null when nothing is selected, is handed to Jaxen's number function.
        /// </summary>
        public virtual java.lang.Number numberValueOf(object node)
        {
            object value=selectSingleNode(node);
            return org.jaxen.function.NumberFunction.evaluate(value, nav);
        }

        /// <summary>
        /// Evaluates the whole expression and keeps only the first item.
        /// </summary>
        public virtual object selectSingleNode(object node)
        {
            java.util.List answer=selectNodes(node);
            return answer.isEmpty() ? null : answer.get(0);
        }

        /// <summary>
        /// The contexts are fixed to this expression, so this setter and the three that follow all
        /// throw UnsupportedOperationException.
        /// </summary>
        public virtual void addNamespace(string prefix, string uri)
        {
            throw new java.lang.UnsupportedOperationException();
        }

        public virtual void setNamespaceContext(org.jaxen.NamespaceContext namespaceContext)
        {
            throw new java.lang.UnsupportedOperationException();
        }

        public virtual void setFunctionContext(org.jaxen.FunctionContext functionContext)
        {
            throw new java.lang.UnsupportedOperationException();
        }

        public virtual void setVariableContext(org.jaxen.VariableContext variableContext)
        {
            throw new java.lang.UnsupportedOperationException();
        }

        /// <summary>
        /// Each context getter returns this expression, matching the ContextSupport built in the
        /// constructor.
        /// </summary>
        public virtual org.jaxen.NamespaceContext getNamespaceContext()
        {
            return this;
        }

        public virtual org.jaxen.FunctionContext getFunctionContext()
        {
            return this;
        }

        public virtual org.jaxen.VariableContext getVariableContext()
        {
            return this;
        }

        public virtual org.jaxen.Navigator getNavigator()
        {
            return nav;
        }

        /// <summary>
        /// Holder that reuses the inherited convertExpr of Jaxen's PatternParser to turn an
        /// expression tree into a pattern; the private constructor prevents instances.
        /// </summary>
        private sealed class ExprConverter : org.jaxen.pattern.PatternParser
        {
            public static org.jaxen.pattern.Pattern convert(org.jaxen.expr.Expr expr)
            {
                return convertExpr(expr).simplify();
            }

            private ExprConverter()
            {
            }
        }
    }

    /// <summary>
    /// Jaxen navigator over XPathNavigator positions. Nodes are XPathNavigator objects, plus
    /// TextNodeIterator instances that stand for the text of childless elements; the owning
    /// expression answers prefix lookups.
    /// </summary>
    public class Skipper : org.jaxen.DefaultNavigator
    {
        private Expression expr;

        /// <summary>
        /// Shared iterator over an empty list, returned for axes that yield no nodes.
        /// </summary>
        private static readonly java.util.Iterator empty=java.util.Collections.EMPTY_LIST.iterator();

        internal Skipper(Expression expr)
        {
            this.expr=expr;
        }

        /// <summary>
        /// Compiles an expression whose prefixes are those in scope at the given navigator.
        /// </summary>
        public static XPathExpression compile(XPathNavigator model, string xpath)
        {
            try
            {
                return new ExpressionImpl(xpath, model);
            }
            catch (org.jaxen.JaxenException x)
            {
                throw new XPathException(x.ToString());
            }
        }

        /// <summary>
        /// Same as the two-argument compile, but resolves prefixes, functions and variables through
        /// the given context.
        /// </summary>
        public static XPathExpression compile(XPathNavigator model, string xpath, XPathContext context)
        {
            try
            {
                return new ExpressionImpl(xpath, context);
            }
            catch (org.jaxen.JaxenException x)
            {
                throw new XPathException(x.ToString());
            }
        }

        /// <summary>
        /// Evaluates a compiled expression from the given navigator; each expression adapts the
        /// navigator to the nodes of its own engine.
        /// </summary>
        public static object evaluate(XPathNavigator context, XPathExpression expr)
        {
            try
            {
                return ((Expression)expr).evaluate(context);
            }
            catch (org.jaxen.JaxenException x)
            {
                throw new XPathException(x.ToString());
            }
        }

        /// <summary>
        /// Returns the selected items without the single-value unwrapping that evaluate performs.
        /// </summary>
        public static java.util.List select(XPathNavigator context, XPathExpression expr)
        {
            try
            {
                return ((Expression)expr).selectNodes(context);
            }
            catch (org.jaxen.JaxenException x)
            {
                throw new XPathException(x.ToString());
            }
        }

        /// <summary>
        /// Tests the expression as a pattern against the navigator; Jaxen errors become
        /// XPathException, as in the other helpers.
        /// </summary>
        public static bool matches(XPathNavigator context, XPathExpression expr)
        {
            try
            {
                return ((Expression)expr).matches(context);
            }
            catch (org.jaxen.JaxenException x)
            {
                throw new XPathException(x.ToString());
            }
        }

        /// <summary>
        /// Expressions parsed through this navigator share the owning expression's current context.
        /// </summary>
        public override org.jaxen.XPath parseXPath(string xpath)
        {
            return new ExpressionImpl(xpath, expr.getContext());
        }

        /// <summary>
        /// Each node-type test compares the navigator's node type; other objects answer false,
        /// except in isText.
        /// </summary>
        public override bool isElement(object obj)
        {
            if (obj is XPathNavigator)
            {
                XPathNavigator n=(XPathNavigator)obj;
                return n.nodeType()==XPathNodeType.Element;
            }
            return false;
        }

        public override bool isComment(object obj)
        {
            if (obj is XPathNavigator)
            {
                XPathNavigator n=(XPathNavigator)obj;
                return n.nodeType()==XPathNodeType.Comment;
            }
            return false;
        }

        public override bool isText(object obj)
        {
            if (obj is XPathNavigator)
            {
                XPathNavigator n=(XPathNavigator)obj;
                // An element with no children is no text itself: the child axis gives it a
                // synthetic text child, which stands for its text.
                return n.nodeType()==XPathNodeType.Text;
            }
            // The synthetic text node produced by getChildAxisIterator counts as text.
            return (obj is TextNodeIterator);
        }

        public override bool isAttribute(object obj)
        {
            if (obj is XPathNavigator)
            {
                XPathNavigator n=(XPathNavigator)obj;
                return n.nodeType()==XPathNodeType.Attribute;
            }
            return false;
        }

        public override bool isProcessingInstruction(object obj)
        {
            if (obj is XPathNavigator)
            {
                XPathNavigator n=(XPathNavigator)obj;
                return n.nodeType()==XPathNodeType.ProcessingInstruction;
            }
            return false;
        }

        public override bool isDocument(object obj)
        {
            if (obj is XPathNavigator)
            {
                XPathNavigator n=(XPathNavigator)obj;
                return n.nodeType()==XPathNodeType.Root;
            }
            return false;
        }

        public override bool isNamespace(object obj)
        {
            if (obj is XPathNavigator)
            {
                XPathNavigator n=(XPathNavigator)obj;
                return n.nodeType()==XPathNodeType.Namespace;
            }
            return false;
        }

        /// <summary>
        /// An element with children and a root with children yield their child navigators. An
        /// element without children yields a single synthetic text node holding its value. Anything
        /// else, including that text node, yields no children.
        /// </summary>
        public override java.util.Iterator getChildAxisIterator(object contextNode)
        {
            if (contextNode is XPathNavigator)
            {
                XPathNavigator n=(XPathNavigator)contextNode;
                if (n.nodeType()==XPathNodeType.Element)
                {
                    if (n.hasChildren())
                        return new ChildAxisIterator(n);
                    else
                        return new TextNodeIterator(n);
                }
                else
                if (n.nodeType()==XPathNodeType.Root && n.hasChildren())
                    return new ChildAxisIterator(n);
            }
            return empty;
        }

        /// <summary>
        /// Namespace and attribute axes exist only for elements; other navigators get null instead
        /// of an iterator.
        /// </summary>
        public override java.util.Iterator getNamespaceAxisIterator(object contextNode)
        {
            XPathNavigator n=(XPathNavigator)contextNode;
            return n.nodeType()!=XPathNodeType.Element ? null : new NamespaceAxisIterator(n);
        }

        /// <summary>
        /// Yields at most one node: the parent of a copy of the context navigator, or nothing at
        /// the root.
        /// </summary>
        public override java.util.Iterator getParentAxisIterator(object contextNode)
        {
            return new ParentAxisIterator((XPathNavigator)contextNode);
        }

        public override java.util.Iterator getAttributeAxisIterator(object contextNode)
        {
            // The synthetic text node has no attributes.
            if (!(contextNode is XPathNavigator))
                return empty;
            XPathNavigator n=(XPathNavigator)contextNode;
            return n.nodeType()!=XPathNodeType.Element ? null : new AttributeAxisIterator(n);
        }

        /// <summary>
        /// Works on a copy, so moving to the root leaves the context navigator where it was.
        /// </summary>
        public override object getDocumentNode(object contextNode)
        {
            XPathNavigator n=(XPathNavigator)contextNode;
            n=(XPathNavigator)n.MemberwiseClone();
            n.moveToRoot();
            return n;
        }

        /// <summary>
        /// The name accessors return the navigator's local name, namespace URI or qualified name,
        /// for elements and attributes alike.
        /// </summary>
        public override string getElementName(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            return n.localName();
        }

        public override string getAttributeName(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            return n.localName();
        }

        public override string getElementNamespaceUri(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            return n.namespaceURI();
        }

        public override string getAttributeNamespaceUri(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            return n.namespaceURI();
        }

        public override string getElementQName(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            return n.name();
        }

        public override string getAttributeQName(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            return n.name();
        }

        public override string getNamespaceStringValue(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            return n.value();
        }

        /// <summary>
        /// The prefix of a namespace node is the navigator's local name, and its string value is
        /// the navigator's value.
        /// </summary>
        public override string getNamespacePrefix(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            return n.localName();
        }

        public override string getElementStringValue(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            return n.value();
        }

        public override string getAttributeStringValue(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            return n.value();
        }

        /// <summary>
        /// Resolution goes to the owning expression, so the node argument plays no part.
        /// </summary>
        public override string translateNamespacePrefixToUri(string prefix, object obj)
        {
            return expr.translateNamespacePrefixToUri(prefix);
        }

        public override object getDocument(string url)
        {
            throw new java.lang.UnsupportedOperationException();
        }

        /// <summary>
        /// The target is the value up to the first space, and empty when there is no space. For a
        /// value of "print now" the target is print and the data is now.
        /// </summary>
        public override string getProcessingInstructionTarget(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            string val=n.value();
            int index=val.IndexOf(' ');
            return index<0 ? "" : val.Substring(0, index);
        }

        /// <summary>
        /// The data is the trimmed text after the first space, and empty when there is none.
        /// </summary>
        public override string getProcessingInstructionData(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            string val=n.value();
            int index=val.IndexOf(' ');
            return index<0 ? "" : val.Substring(index).Trim();
        }

        public override string getCommentStringValue(object obj)
        {
            XPathNavigator n=(XPathNavigator)obj;
            return n.value();
        }

        /// <summary>
        /// A synthetic text node yields its element's value through ToString.
        /// </summary>
        public override string getTextStringValue(object obj)
        {
            if (obj is XPathNavigator)
            {
                XPathNavigator n=(XPathNavigator)obj;
                return n.value();
            }
            return obj.ToString();
        }

        /// <summary>
        /// Concrete expression built by Skipper's compile methods, evaluating over Skipper
        /// navigators.
        /// </summary>
        private class ExpressionImpl : Expression
        {
            public ExpressionImpl(string xpath, XPathContext context) : base(xpath, context)
            {
            }

            /// <summary>
            /// Takes the namespace manager of the model navigator, so prefixes in scope there
            /// resolve in the expression.
            /// </summary>
            public ExpressionImpl(string xpath, XPathNavigator model) : base(xpath, model.namespaceManager())
            {
            }

            protected override org.jaxen.Navigator navigator(Expression expr)
            {
                return new Skipper(expr);
            }

            /// <summary>
            /// XPathNavigable values become navigators, and lists have their XPathNavigable items
            /// replaced; all other values pass through unchanged.
            /// </summary>
            protected internal override object convert(object o)
            {
                if (o is XPathNavigable)
                    return ((XPathNavigable)o).createNavigator();
                else
                if (o is java.util.List)
                {
                    java.util.List src=(java.util.List)o;
                    for (int i=0; i<src.size(); i++)
                    {
                        object tmp=src.get(i);
                        if (tmp is XPathNavigable)
                        {
                            // Copy-on-write: the first replacement copies the list, so the
                            // caller's list is not changed, and a list with nothing to replace is
                            // returned as is.
                            if ((object)src==o)
                                src=new java.util.ArrayList(src);
                            src.set(i, ((XPathNavigable)tmp).createNavigator());
                        }
                    }
                    return src;
                }
                else
                    return o;
            }
        }

        /// <summary>
        /// Iterates a navigator's children by moving a private copy with moveToFirstChild and
        /// moveToNext. current tells whether the copy sits on a child not yet returned; hasNext
        /// advances only when it does not, and next hands out a copy so later moves leave returned
        /// nodes where they are.
        /// </summary>
        private class ChildAxisIterator : java.util.Iterator
        {
            private XPathNavigator inner;
            private bool current;

            public ChildAxisIterator(XPathNavigator n)
            {
                if (n.hasChildren())
                {
                    inner=(XPathNavigator)n.MemberwiseClone();
                    current=inner.moveToFirstChild();
                    if (!current)
                        inner=null;
                }
                else
                    inner=null;
            }

            public virtual bool hasNext()
            {
                if (!current && inner!=null)
                    current=inner.moveToNext();
                return current;
            }

            public virtual object next()
            {
                // Calling next without hasNext still advances first; with no node left it throws
                // IllegalStateException.
                if (!current && !hasNext())
                    throw new java.lang.IllegalStateException();
                current=false;
                return inner.MemberwiseClone();
            }

            public virtual void remove()
            {
                throw new java.lang.UnsupportedOperationException();
            }
        }

        /// <summary>
        /// Yields itself exactly once, serving both as the iterator and as the synthetic text node
        /// whose string is the element's value.
        /// </summary>
        private class TextNodeIterator : java.util.Iterator
        {
            private XPathNavigator inner;
            private bool available;

            internal TextNodeIterator(XPathNavigator inner)
            {
                available=true;
                this.inner=inner;
            }

            public virtual bool hasNext()
            {
                return available;
            }

            public virtual object next()
            {
                if (!available)
                    throw new java.lang.IllegalStateException();
                available=false;
                return this;
            }

            public virtual void remove()
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public override string ToString()
            {
                return inner.value();
            }
        }

        /// <summary>
        /// Same look-ahead scheme as ChildAxisIterator, over namespace nodes, using
        /// moveToFirstNamespace and moveToNextNamespace.
        /// </summary>
        private class NamespaceAxisIterator : java.util.Iterator
        {
            private XPathNavigator inner;
            private bool current;

            public NamespaceAxisIterator(XPathNavigator x)
            {
                inner=(XPathNavigator)x.MemberwiseClone();
                current=inner.moveToFirstNamespace();
                if (!current)
                    inner=null;
            }

            public virtual bool hasNext()
            {
                if (!current && inner!=null)
                    current=inner.moveToNextNamespace();
                return current;
            }

            public virtual object next()
            {
                if (!current && !hasNext())
                    throw new java.lang.IllegalStateException();
                current=false;
                return inner.MemberwiseClone();
            }

            public virtual void remove()
            {
                throw new java.lang.UnsupportedOperationException();
            }
        }

        /// <summary>
        /// Returns the single parent once; the moved copy itself is returned rather than a further
        /// copy, since it is never moved again.
        /// </summary>
        private class ParentAxisIterator : java.util.Iterator
        {
            private XPathNavigator inner;
            private bool current;

            public ParentAxisIterator(XPathNavigator x)
            {
                inner=(XPathNavigator)x.MemberwiseClone();
                current=inner.moveToParent();
                if (!current)
                    inner=null;
            }

            public virtual bool hasNext()
            {
                return current;
            }

            public virtual object next()
            {
                if (!current)
                    throw new java.lang.IllegalStateException();
                current=false;
                return inner;
            }

            public virtual void remove()
            {
                throw new java.lang.UnsupportedOperationException();
            }
        }

        /// <summary>
        /// Same look-ahead scheme as ChildAxisIterator, over attributes, using moveToFirstAttribute
        /// and moveToNextAttribute.
        /// </summary>
        private class AttributeAxisIterator : java.util.Iterator
        {
            private XPathNavigator inner;
            private bool current;

            public AttributeAxisIterator(XPathNavigator x)
            {
                inner=(XPathNavigator)x.MemberwiseClone();
                current=inner.moveToFirstAttribute();
                if (!current)
                    inner=null;
            }

            public virtual bool hasNext()
            {
                if (!current && inner!=null)
                    current=inner.moveToNextAttribute();
                return current;
            }

            public virtual object next()
            {
                if (!current && !hasNext())
                    throw new java.lang.IllegalStateException();
                current=false;
                return inner.MemberwiseClone();
            }

            public virtual void remove()
            {
                throw new java.lang.UnsupportedOperationException();
            }
        }
    }
}
}
