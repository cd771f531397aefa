// Stand-in for Jaxen's compiled expressions (org.jaxen.expr), patterns (org.jaxen.pattern), the XPath string,
// boolean and number conversions (org.jaxen.function) and org.jaxen.util.SingletonList.
namespace org.jaxen.expr
{
    using System.Collections.Generic;
    using XPathException = System.Xml.XPath.XPathException;

    /// <summary>
    /// A parsed expression: its text compiled by System.Xml.XPath, and the names the handler passed on for its
    /// functions, variables and prefixes.
    /// </summary>
    public class Expr
    {
        internal readonly string text;
        internal readonly System.Xml.XPath.XPathExpression compiled;
        private readonly Dictionary<string, string> names;

        internal Expr(string text, Dictionary<string, string> names)
        {
            this.text = text;
            this.names = names;
            this.compiled = System.Xml.XPath.XPathExpression.Compile(text);
        }

        /// <summary>The name as the handler passed it on (the same string instance), or the name itself.</summary>
        internal string name(string s)
        {
            string found;
            return s != null && names.TryGetValue(s, out found) ? found : s;
        }

        /// <summary>
        /// Evaluates the expression from each node of the context. A node-set result is the list of its nodes in
        /// document order; a string, number or boolean result is a one-element list.
        /// </summary>
        internal java.util.List evaluate(Context context)
        {
            ContextSupport support = context.getContextSupport();
            Engine.Tree tree = new Engine.Tree(support.getNavigator());
            java.util.List nodes = context.getNodeSet();
            java.util.List result = new java.util.ArrayList();
            List<Engine.NodeNavigator> found = new List<Engine.NodeNavigator>();
            try
            {
                for (int i = 0; i < nodes.size(); i++)
                {
                    Engine.NodeNavigator start = new Engine.NodeNavigator(tree, nodes.get(i));
                    System.Xml.XPath.XPathExpression x = compiled.Clone();
                    x.SetContext(new Engine.Resolver(this, support, tree));
                    object value = start.Evaluate(x);
                    if (!(value is System.Xml.XPath.XPathNodeIterator))
                    {
                        result.add(Engine.toJaxen(value));
                        return result;
                    }
                    System.Xml.XPath.XPathNodeIterator it = (System.Xml.XPath.XPathNodeIterator)value;
                    while (it.MoveNext())
                    {
                        Engine.NodeNavigator nav = (Engine.NodeNavigator)it.Current;
                        if (nodes.size() == 1 || !found.Exists(nav.IsSamePosition))
                        {
                            found.Add((Engine.NodeNavigator)nav.Clone());
                        }
                    }
                }
            }
            catch (XPathException x)
            {
                throw new JaxenException(x.Message);
            }
            if (nodes.size() > 1)
            {
                found.Sort(delegate(Engine.NodeNavigator a, Engine.NodeNavigator b)
                {
                    System.Xml.XmlNodeOrder order = a.ComparePosition(b);
                    return order == System.Xml.XmlNodeOrder.Before ? -1 : order == System.Xml.XmlNodeOrder.After ? 1 : 0;
                });
            }
            foreach (Engine.NodeNavigator nav in found)
            {
                result.add(nav.node());
            }
            return result;
        }

        /// <summary>Whether the node is one the expression, read as a pattern, matches.</summary>
        internal bool matches(object node, Context context)
        {
            ContextSupport support = context.getContextSupport();
            Engine.Tree tree = new Engine.Tree(support.getNavigator());
            System.Xml.XPath.XPathExpression x = compiled.Clone();
            try
            {
                x.SetContext(new Engine.Resolver(this, support, tree));
                return new Engine.NodeNavigator(tree, node).Matches(x);
            }
            catch (XPathException e)
            {
                throw new JaxenException(e.Message);
            }
        }
    }

    /// <summary>An expression ready to be evaluated.</summary>
    public class XPathExpr
    {
        private readonly Expr root;

        internal XPathExpr(Expr root)
        {
            this.root = root;
        }

        public virtual Expr getRootExpr()
        {
            return root;
        }

        /// <summary>The result as a list: the selected nodes, or the one string, number or boolean.</summary>
        public virtual java.util.List asList(Context context)
        {
            return root.evaluate(context);
        }
    }
}

namespace org.jaxen.pattern
{
    /// <summary>An expression used to test whether a node matches it.</summary>
    public class Pattern
    {
        private readonly org.jaxen.expr.Expr expr;

        internal Pattern(org.jaxen.expr.Expr expr)
        {
            this.expr = expr;
        }

        public virtual Pattern simplify()
        {
            return this;
        }

        public virtual bool matches(object node, Context context)
        {
            return expr.matches(node, context);
        }
    }

    public class PatternParser
    {
        protected PatternParser()
        {
        }

        protected static Pattern convertExpr(org.jaxen.expr.Expr expr)
        {
            return new Pattern(expr);
        }
    }
}

namespace org.jaxen.util
{
    /// <summary>An unmodifiable list of one element.</summary>
    public class SingletonList : java.util.AbstractList
    {
        private readonly object element;

        public SingletonList(object element)
        {
            this.element = element;
        }

        public override object get(int index)
        {
            if (index != 0)
            {
                throw new java.lang.IndexOutOfBoundsException("Index: " + index + ", Size: 1");
            }
            return element;
        }

        public override int size()
        {
            return 1;
        }
    }
}

namespace org.jaxen.function
{
    /// <summary>XPath's string(): the string-value of the first node of a node-set, or the value as a string.</summary>
    public class StringFunction
    {
        public static string evaluate(object obj, Navigator nav)
        {
            return (string)Engine.apply("string", nav, obj);
        }
    }

    /// <summary>XPath's boolean(): whether a node-set or string is non-empty, or a number non-zero.</summary>
    public class BooleanFunction
    {
        public static java.lang.Boolean evaluate(object obj, Navigator nav)
        {
            return (java.lang.Boolean)Engine.apply("boolean", nav, obj);
        }
    }

    /// <summary>XPath's number(): the value as a java.lang.Double (NaN when it is not a number).</summary>
    public class NumberFunction
    {
        public static java.lang.Double evaluate(object obj, Navigator nav)
        {
            return (java.lang.Double)Engine.apply("number", nav, obj);
        }
    }
}
