// Stand-in for Jaxen (org.jaxen), the XPath engine the program was built against: its navigator model (Navigator,
// DefaultNavigator), the contexts an expression is evaluated with, and its exceptions. Evaluation itself is handed
// on to System.Xml.XPath (see Engine.cs).
namespace org.jaxen
{
    using System;

    /// <summary>Raised when an XPath expression cannot be compiled or evaluated.</summary>
    public class JaxenException : java.lang.Exception
    {
        public JaxenException(string message) : base(message)
        {
        }

        public JaxenException(System.Exception cause) : base(cause)
        {
        }
    }

    /// <summary>Raised when a variable, function or namespace prefix of an expression has no binding.</summary>
    public class UnresolvableException : JaxenException
    {
        public UnresolvableException(string message) : base(message)
        {
        }
    }

    /// <summary>The document model an expression walks: what a node is, its names and values, and its axes.</summary>
    public interface Navigator
    {
        bool isDocument(object o);
        bool isElement(object o);
        bool isAttribute(object o);
        bool isText(object o);
        bool isComment(object o);
        bool isProcessingInstruction(object o);
        bool isNamespace(object o);

        string getElementName(object o);
        string getElementNamespaceUri(object o);
        string getElementQName(object o);
        string getAttributeName(object o);
        string getAttributeNamespaceUri(object o);
        string getAttributeQName(object o);
        string getNamespacePrefix(object o);
        string getProcessingInstructionTarget(object o);

        string getElementStringValue(object o);
        string getAttributeStringValue(object o);
        string getTextStringValue(object o);
        string getCommentStringValue(object o);
        string getNamespaceStringValue(object o);
        string getProcessingInstructionData(object o);

        java.util.Iterator getChildAxisIterator(object contextNode);
        java.util.Iterator getParentAxisIterator(object contextNode);
        java.util.Iterator getAttributeAxisIterator(object contextNode);
        java.util.Iterator getNamespaceAxisIterator(object contextNode);
        object getDocumentNode(object contextNode);
    }

    /// <summary>
    /// Base of the program's navigators. An axis iterator may be null for "no nodes"; a node that is no
    /// processing instruction has no target or data.
    /// </summary>
    public abstract class DefaultNavigator : Navigator
    {
        public abstract bool isDocument(object o);
        public abstract bool isElement(object o);
        public abstract bool isAttribute(object o);
        public abstract bool isText(object o);
        public abstract bool isComment(object o);
        public abstract bool isProcessingInstruction(object o);
        public abstract bool isNamespace(object o);

        public abstract string getElementName(object o);
        public abstract string getElementNamespaceUri(object o);
        public abstract string getElementQName(object o);
        public abstract string getAttributeName(object o);
        public abstract string getAttributeNamespaceUri(object o);
        public abstract string getAttributeQName(object o);
        public abstract string getNamespacePrefix(object o);

        public virtual string getProcessingInstructionTarget(object o)
        {
            return null;
        }

        public abstract string getElementStringValue(object o);
        public abstract string getAttributeStringValue(object o);
        public abstract string getTextStringValue(object o);
        public abstract string getCommentStringValue(object o);
        public abstract string getNamespaceStringValue(object o);

        public virtual string getProcessingInstructionData(object o)
        {
            return null;
        }

        public abstract java.util.Iterator getChildAxisIterator(object contextNode);
        public abstract java.util.Iterator getParentAxisIterator(object contextNode);
        public abstract java.util.Iterator getAttributeAxisIterator(object contextNode);
        public abstract java.util.Iterator getNamespaceAxisIterator(object contextNode);
        public abstract object getDocumentNode(object contextNode);

        public virtual object getDocument(string url)
        {
            return null;
        }

        public virtual string translateNamespacePrefixToUri(string prefix, object element)
        {
            return null;
        }

        public abstract XPath parseXPath(string xpath);

        /// <summary>J#'s clone slot, which the program's navigators override.</summary>
        public new virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }

    /// <summary>A compiled expression, as a navigator's parseXPath returns it.</summary>
    public interface XPath
    {
    }

    /// <summary>Resolves a namespace prefix of an expression to its URI (null when the prefix is unbound).</summary>
    public interface NamespaceContext
    {
        string translateNamespacePrefixToUri(string prefix);
    }

    /// <summary>Finds the function an expression calls (null when there is none).</summary>
    public interface FunctionContext
    {
        Function getFunction(string namespaceURI, string prefix, string localName);
    }

    /// <summary>Gives the value of a variable an expression reads.</summary>
    public interface VariableContext
    {
        object getVariableValue(string namespaceURI, string prefix, string localName);
    }

    /// <summary>
    /// A function an expression can call. Its arguments and result are Jaxen values: a java.util.List of nodes, a
    /// string, a java.lang.Double or a java.lang.Boolean (or a single node).
    /// </summary>
    public interface Function
    {
        object call(Context context, java.util.List args);
    }

    /// <summary>The nodes an expression is evaluated against, with the contexts and navigator it uses.</summary>
    public class Context
    {
        private readonly ContextSupport support;
        private java.util.List nodeSet;

        public Context(ContextSupport support)
        {
            this.support = support;
            this.nodeSet = java.util.Collections.EMPTY_LIST;
        }

        public virtual void setNodeSet(java.util.List nodeSet)
        {
            this.nodeSet = nodeSet;
        }

        public virtual java.util.List getNodeSet()
        {
            return nodeSet;
        }

        public virtual ContextSupport getContextSupport()
        {
            return support;
        }
    }

    /// <summary>The namespace, function and variable contexts and the navigator of an evaluation.</summary>
    public class ContextSupport
    {
        private readonly NamespaceContext namespaces;
        private readonly FunctionContext functions;
        private readonly VariableContext variables;
        private readonly Navigator navigator;

        public ContextSupport(NamespaceContext namespaceContext, FunctionContext functionContext,
            VariableContext variableContext, Navigator navigator)
        {
            this.namespaces = namespaceContext;
            this.functions = functionContext;
            this.variables = variableContext;
            this.navigator = navigator;
        }

        public virtual NamespaceContext getNamespaceContext()
        {
            return namespaces;
        }

        public virtual FunctionContext getFunctionContext()
        {
            return functions;
        }

        public virtual VariableContext getVariableContext()
        {
            return variables;
        }

        public virtual Navigator getNavigator()
        {
            return navigator;
        }
    }

    /// <summary>
    /// The functions of XPath 1.0, in no namespace. Each is computed by System.Xml.XPath's own implementation
    /// of the function.
    /// </summary>
    public class XPathFunctionContext : FunctionContext
    {
        private static readonly XPathFunctionContext instance = new XPathFunctionContext();

        private static readonly string[] names =
        {
            "last", "position", "count", "id", "local-name", "namespace-uri", "name", "string", "concat",
            "starts-with", "contains", "substring-before", "substring-after", "substring", "string-length",
            "normalize-space", "translate", "boolean", "not", "true", "false", "lang", "number", "sum", "floor",
            "ceiling", "round"
        };

        public static FunctionContext getInstance()
        {
            return instance;
        }

        public virtual Function getFunction(string namespaceURI, string prefix, string localName)
        {
            if (!string.IsNullOrEmpty(namespaceURI) || Array.IndexOf(names, localName) < 0)
            {
                return null;
            }
            return new Engine.CoreFunction(localName);
        }
    }

    /// <summary>
    /// Receives the parts of a parsed expression and builds the compiled expression. A subclass may rewrite the
    /// names it is given (before passing them on); functions and variables are then looked up by the names as
    /// passed on.
    /// </summary>
    public class JaxenHandler : saxpath.XPathHandler
    {
        private string text;
        private System.Collections.Generic.Dictionary<string, string> names;
        private expr.XPathExpr result;

        public virtual void startXPath(string xpath)
        {
            text = xpath;
            names = new System.Collections.Generic.Dictionary<string, string>();
            result = null;
        }

        public virtual void endXPath()
        {
            result = new expr.XPathExpr(new expr.Expr(text, names));
        }

        public virtual void startFunction(string prefix, string functionName)
        {
            remember(prefix);
            remember(functionName);
        }

        public virtual void startNameStep(int axis, string prefix, string localName)
        {
            remember(prefix);
            remember(localName);
        }

        public virtual void variableReference(string prefix, string variableName)
        {
            remember(prefix);
            remember(variableName);
        }

        public virtual expr.XPathExpr getXPathExpr()
        {
            return result;
        }

        private void remember(string name)
        {
            if (name != null)
            {
                names[name] = name;
            }
        }
    }
}
