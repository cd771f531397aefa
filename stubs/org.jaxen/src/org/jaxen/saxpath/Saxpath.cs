// Stand-in for Jaxen's SAXPath layer (org.jaxen.saxpath): the reader that parses an XPath expression and reports
// its function calls, name steps and variable references to a handler. The syntax is checked by System.Xml.XPath.
namespace org.jaxen.saxpath
{
    /// <summary>Raised when an expression cannot be read.</summary>
    public class SAXPathException : java.lang.Exception
    {
        public SAXPathException(string message) : base(message)
        {
        }
    }

    /// <summary>Raised when an expression is not well-formed XPath 1.0.</summary>
    public class XPathSyntaxException : SAXPathException
    {
        /// <summary>
        /// This stub's syntax error keeps only a message, here the one System.Xml.XPath gives,
        /// while Jaxen's XPathSyntaxException also carries the expression and the position of the
        /// error.
        /// </summary>
        public XPathSyntaxException(string message) : base(message)
        {
        }
    }

    /// <summary>Told the parts of an expression in the order they are read.</summary>
    public interface XPathHandler
    {
        void startXPath(string xpath);
        void startFunction(string prefix, string functionName);
        void startNameStep(int axis, string prefix, string localName);
        void variableReference(string prefix, string variableName);
        void endXPath();
    }

    public interface XPathReader
    {
        void setXPathHandler(XPathHandler handler);
        void parse(string xpath);
    }

    /// <summary>The axes a name step can be taken on, as reported to startNameStep.</summary>
    public sealed class Axis
    {
        public const int CHILD = 1;
        public const int DESCENDANT = 2;
        public const int PARENT = 3;
        public const int ANCESTOR = 4;
        public const int FOLLOWING_SIBLING = 5;
        public const int PRECEDING_SIBLING = 6;
        public const int FOLLOWING = 7;
        public const int PRECEDING = 8;
        public const int ATTRIBUTE = 9;
        public const int NAMESPACE = 10;
        public const int SELF = 11;
        public const int DESCENDANT_OR_SELF = 12;
        public const int ANCESTOR_OR_SELF = 13;

        private static readonly string[] names =
        {
            null, "child", "descendant", "parent", "ancestor", "following-sibling", "preceding-sibling", "following",
            "preceding", "attribute", "namespace", "self", "descendant-or-self", "ancestor-or-self"
        };

        private Axis()
        {
        }

        public static int lookup(string name)
        {
            int axis = System.Array.IndexOf(names, name);
            return axis < 0 ? 0 : axis;
        }
    }
}

namespace org.jaxen.saxpath.@base
{
    /// <summary>
    /// Reads an expression by the lexical rules of XPath 1.0 (section 3.7), after System.Xml.XPath has found it
    /// well-formed.
    /// </summary>
    public class XPathReader : org.jaxen.saxpath.XPathReader
    {
        private static readonly string[] nodeTypes = { "comment", "text", "processing-instruction", "node" };
        private static readonly string[] operatorNames = { "and", "or", "mod", "div" };

        private XPathHandler handler;

        public virtual void setXPathHandler(XPathHandler handler)
        {
            this.handler = handler;
        }

        public virtual void parse(string xpath)
        {
            try
            {
                System.Xml.XPath.XPathExpression.Compile(xpath);
            }
            catch (System.Xml.XPath.XPathException x)
            {
                throw new XPathSyntaxException(x.Message);
            }
            handler.startXPath(xpath);
            int i = 0;
            int n = xpath.Length;
            // Whether the token before may be followed by an operand, which decides if a name is an operator.
            bool operand = true;
            int axis = Axis.CHILD;
            // Only function calls, name steps and variable references are reported. Predicates,
            // literals, numbers, operators and the abbreviated steps . and .. are skipped here
            // without any call, while Jaxen's reader reports each of them through handler methods
            // of its own.
            while (i < n)
            {
                char c = xpath[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '\'' || c == '"')
                {
                    i = xpath.IndexOf(c, i + 1) + 1;
                    operand = false;
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(xpath[i + 1])))
                {
                    while (i < n && (char.IsDigit(xpath[i]) || xpath[i] == '.'))
                    {
                        i++;
                    }
                    operand = false;
                    continue;
                }
                if (c == '$')
                {
                    string prefix, local;
                    i = qname(xpath, i + 1, out prefix, out local);
                    handler.variableReference(prefix, local);
                    operand = false;
                    continue;
                }
                if (isNameStart(c) && !(c == '*' && !operand))
                {
                    if (!operand && c != '*')
                    {
                        // After an operand a name is an operator name (and, or, mod, div).
                        int end = ncname(xpath, i);
                        if (System.Array.IndexOf(operatorNames, xpath.Substring(i, end - i)) >= 0)
                        {
                            i = end;
                            operand = true;
                            continue;
                        }
                    }
                    string prefix, local;
                    int next = qname(xpath, i, out prefix, out local);
                    int j = skipSpace(xpath, next);
                    if (j + 1 < n && xpath[j] == ':' && xpath[j + 1] == ':')
                    {
                        axis = Axis.lookup(local);
                        i = j + 2;
                        operand = true;
                        continue;
                    }
                    if (j < n && xpath[j] == '(' && local != "*")
                    {
                        // A node-type test such as text(), comment() or node() reaches no handler
                        // method in this stub, while Jaxen's reader reports it as a node-type step
                        // of its own kind.
                        if (prefix != null || System.Array.IndexOf(nodeTypes, local) < 0)
                        {
                            handler.startFunction(prefix, local);
                        }
                        i = j + 1;
                        operand = true;
                        axis = Axis.CHILD;
                        continue;
                    }
                    handler.startNameStep(axis, prefix, local);
                    axis = Axis.CHILD;
                    i = next;
                    operand = false;
                    continue;
                }
                if (c == '@')
                {
                    axis = Axis.ATTRIBUTE;
                    operand = true;
                    i++;
                    continue;
                }
                // Punctuation and operators: an operand may follow all but ')', ']', '.' and '..'.
                operand = !(c == ')' || c == ']' || c == '.');
                i += (c == '.' && i + 1 < n && xpath[i + 1] == '.') ? 2 : 1;
            }
            handler.endXPath();
        }

        private static bool isNameStart(char c)
        {
            return char.IsLetter(c) || c == '_' || c == '*';
        }

        private static bool isNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.';
        }

        private static int skipSpace(string s, int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
            {
                i++;
            }
            return i;
        }

        private static int ncname(string s, int i)
        {
            if (i < s.Length && s[i] == '*')
            {
                return i + 1;
            }
            while (i < s.Length && isNameChar(s[i]))
            {
                i++;
            }
            return i;
        }

        /// <summary>Reads a QName (or prefix:*) at i; the prefix is null when there is none.</summary>
        private static int qname(string s, int i, out string prefix, out string local)
        {
            int end = ncname(s, i);
            prefix = null;
            local = s.Substring(i, end - i);
            if (end + 1 < s.Length && s[end] == ':' && s[end + 1] != ':' && local != "*")
            {
                prefix = local;
                int start = end + 1;
                end = ncname(s, start);
                local = s.Substring(start, end - start);
            }
            return end;
        }
    }
}
