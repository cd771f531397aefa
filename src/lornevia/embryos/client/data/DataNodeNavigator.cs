/*
 * Lets Jaxen XPath queries run over a DataNode tree. compile wraps the query text in an
 * ExpressionImpl, whose navigator hook supplies a DataNodeNavigator bound to that expression.
 * select, evaluate and matches either call such an expression directly or fall back to the
 * entity's own navigator. The navigator treats a DataNode that has a parent as an element, a
 * parentless node named Root as the document, and a DataAttribute as an attribute; the namespace,
 * text, comment and processing-instruction queries report nothing. A JaxenException raised in the
 * four static entry points leaves as an XPathException built from its text.
 */
namespace lornevia.embryos.client.data {
    /// <summary>
    /// Jaxen navigator over the DataNode tree. Nodes are elements and DataAttribute objects are
    /// attributes. There are no namespaces, text, comments or processing instructions.
    /// </summary>
    public class DataNodeNavigator : org.jaxen.DefaultNavigator {
        /// <summary>
        /// Returned by the string-value getters for kinds this tree does not have, and for
        /// elements.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(24)]
        public const string Empty = "";

        /// <summary>
        /// Expression this navigator belongs to; namespace prefix lookups are delegated to it.
        /// </summary>
        private lornevia.xml.xpath.XPathContext.Expression expr;

        public DataNodeNavigator(lornevia.xml.xpath.XPathContext.Expression expr) :
            base() {
            this.expr = expr;
        }

        /// <summary>
        /// Building the ExpressionImpl may throw JaxenException. Only its ToString text is passed
        /// on, so the XPathException does not carry the original exception object.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;lornevia/xml/xpath/XPathException;")]
        public static lornevia.xml.xpath.XPathExpression compile(string xpath, lornevia.xml.xpath.XPathContext context) {
            org.jaxen.JaxenException error;
            try {
                return new DataNodeNavigator.ExpressionImpl(xpath, context);
            }
            catch (org.jaxen.JaxenException ex) {
                error = ex;
                throw new lornevia.xml.xpath.XPathException(error.ToString());
            }
        }

        /// <summary>
        /// A null node or expression gives null, not an empty list. An ExpressionImpl selects
        /// straight from the node and its results are returned as they are. Any other expression
        /// goes through the node's own navigator, whose results are DataNavigator wrappers that are
        /// then swapped for their entities.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;lornevia/xml/xpath/XPathException;")]
        public static java.util.List select(lornevia.data.model.DataNode node, lornevia.xml.xpath.XPathExpression xpath) {
            java.util.List nodes;
            int count, index;
            org.jaxen.JaxenException error;
            try {
                if ((object) node == null || (object) xpath == null) {
                    return null;
                }
                // Checked before the general path because these expressions already yield DataNode
                // and DataAttribute objects.
                if ((object) xpath is DataNodeNavigator.ExpressionImpl) {
                    return ((DataNodeNavigator.ExpressionImpl) (object) xpath).selectNodes((object) node);
                }
                nodes = node.navigator().select(xpath);
                if ((object) nodes == null) {
                    // A missing result becomes the shared immutable empty list.
                    return java.util.Collections.EMPTY_LIST;
                }
                // Items are replaced in place, so the list returned is the navigator's own list.
                // For example, two DataNavigator results become their two dataEntity values at
                // indexes 0 and 1. An item that is not a DataNavigator fails the cast.
                for (count = nodes.size(), index = 0; index < count; index++) {
                    nodes.@set(index, (object) ((lornevia.data.model.DataNavigator) (object) nodes.@get(index)).dataEntity());
                }
                return nodes;
            }
            catch (org.jaxen.JaxenException ex) {
                error = ex;
                throw new lornevia.xml.xpath.XPathException(error.ToString());
            }
        }

        /// <summary>
        /// A null entity or expression gives null. Dispatch works as in select, but the value is
        /// returned without any unwrapping.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;lornevia/xml/xpath/XPathException;")]
        public static object evaluate(lornevia.data.model.DataEntity entity, lornevia.xml.xpath.XPathExpression xpath) {
            org.jaxen.JaxenException error;
            try {
                if ((object) entity == null || (object) xpath == null) {
                    return null;
                }
                if ((object) xpath is DataNodeNavigator.ExpressionImpl) {
                    return ((DataNodeNavigator.ExpressionImpl) (object) xpath).evaluate((object) entity);
                }
                return entity.navigator().evaluate(xpath);
            }
            catch (org.jaxen.JaxenException ex) {
                error = ex;
                throw new lornevia.xml.xpath.XPathException(error.ToString());
            }
        }

        /// <summary>
        /// A null entity or expression gives false rather than an exception. Dispatch works as in
        /// select.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;lornevia/xml/xpath/XPathException;")]
        public static bool matches(lornevia.data.model.DataEntity entity, lornevia.xml.xpath.XPathExpression xpath) {
            org.jaxen.JaxenException error;
            try {
                if ((object) entity == null || (object) xpath == null) {
                    return false;
                }
                if ((object) xpath is DataNodeNavigator.ExpressionImpl) {
                    return ((DataNodeNavigator.ExpressionImpl) (object) xpath).matches((object) entity);
                }
                return entity.navigator().matches(xpath);
            }
            catch (org.jaxen.JaxenException ex) {
                error = ex;
                throw new lornevia.xml.xpath.XPathException(error.ToString());
            }
        }

        /// <summary>
        /// Plain cast with no type check; callers must already know the object is a DataNode.
        /// </summary>
        private lornevia.data.model.DataNode element(object o) {
            return (lornevia.data.model.DataNode) o;
        }

        /// <summary>
        /// Only a DataNode named "Root" counts as the document, whatever its position in the tree.
        /// </summary>
        public override bool isDocument(object o) {
            DataNodeNavigator self = this;
            int flag;
            // A parentless node with any other name is neither a document nor an element, so
            // queries find nothing there.
            if (!(o is lornevia.data.model.DataNode) || !com.ms.vjsharp.lang.StringImpl.equals(self.element(o).localName(), (object) "Root")) {
                flag = 0;
            }
            else {
                flag = 1;
            }
            return flag != 0;
        }

        public override bool isElement(object o) {
            DataNodeNavigator self = this;
            int flag;
            // A node without a parent is never an element, so a top node is seen only as a
            // document or as nothing.
            if (!(o is lornevia.data.model.DataNode) || (object) self.element(o).getParent() == null) {
                flag = 0;
            }
            else {
                flag = 1;
            }
            return flag != 0;
        }

        /// <summary>
        /// Element names and qualified names are both the local name, because no prefixes or
        /// namespaces exist here.
        /// </summary>
        public override string getElementName(object o) {
            DataNodeNavigator self = this;
            return self.element(o).localName();
        }

        public override string getElementNamespaceUri(object o) {
            return null;
        }

        public override string getElementQName(object o) {
            DataNodeNavigator self = this;
            return self.element(o).localName();
        }

        public override string getElementStringValue(object o) {
            // Elements always have an empty string value, so comparisons on element text see "".
            return Empty;
        }

        public override java.util.Iterator getChildAxisIterator(object contextNode) {
            // A null context returns a null iterator. A context that is not a DataNode fails the
            // cast.
            return contextNode == null ? null : ((lornevia.data.model.DataNode) contextNode).children().iterator();
        }

        public override java.util.Iterator getParentAxisIterator(object contextNode) {
            DataNodeNavigator self = this;
            // Yields at most one parent; a parentless node yields none.
            return !(contextNode is lornevia.data.model.DataNode) ? null : new DataNodeNavigator.SingleNodeIterator(self.element(contextNode).getParent());
        }

        public override object getDocumentNode(object contextNode) {
            // The cast has no type test, and a null context fails at the first getParent call.
            lornevia.data.model.DataNode node = (lornevia.data.model.DataNode) contextNode;
            // Climbs to the top node and returns it only if it is the document, otherwise null.
            for (; (object) node.getParent() != null; node = node.getParent());
            return !isDocument((object) node) ? null : (object) node;
        }

        /// <summary>
        /// Plain cast; a wrong type fails here rather than returning null.
        /// </summary>
        private lornevia.data.model.DataAttribute attribute(object o) {
            return (lornevia.data.model.DataAttribute) o;
        }

        /// <summary>
        /// Only the type is tested, so the attribute getters below assume a DataAttribute.
        /// </summary>
        public override bool isAttribute(object o) {
            return o is lornevia.data.model.DataAttribute;
        }

        /// <summary>
        /// Name and qualified name are the same local name, matching the element getters.
        /// </summary>
        public override string getAttributeName(object o) {
            DataNodeNavigator self = this;
            return self.attribute(o).localName();
        }

        public override string getAttributeNamespaceUri(object o) {
            return null;
        }

        public override string getAttributeQName(object o) {
            DataNodeNavigator self = this;
            return self.attribute(o).localName();
        }

        public override string getAttributeStringValue(object o) {
            DataNodeNavigator self = this;
            // An attribute's value is its toDcmString text.
            return self.attribute(o).toDcmString();
        }

        public override java.util.Iterator getAttributeAxisIterator(object contextNode) {
            DataNodeNavigator self = this;
            // The attribute axis walks the node as a DataSet, so the context must be one.
            return self.element(contextNode).iterator();
        }

        public override string translateNamespacePrefixToUri(string prefix, object o) {
            // The node is ignored; prefixes resolve through the expression's context.
            return this.translateNamespacePrefixToUri(prefix);
        }

        /// <summary>
        /// The two-argument override routes here, so every prefix lookup reaches expr.
        /// </summary>
        public virtual string translateNamespacePrefixToUri(string prefix) {
            return expr.translateNamespacePrefixToUri(prefix);
        }

        public override bool isText(object o) {
            return false;
        }

        public override string getTextStringValue(object o) {
            return Empty;
        }

        public override string getCommentStringValue(object o) {
            return Empty;
        }

        /// <summary>
        /// Returns null rather than an empty iterator, because there is no namespace axis.
        /// </summary>
        public override java.util.Iterator getNamespaceAxisIterator(object contextNode) {
            return null;
        }

        public override string getNamespacePrefix(object o) {
            return Empty;
        }

        public override string getNamespaceStringValue(object o) {
            return Empty;
        }

        public override bool isComment(object o) {
            return false;
        }

        public override bool isNamespace(object o) {
            return false;
        }

        public override bool isProcessingInstruction(object o) {
            return false;
        }

        /// <summary>
        /// Queries reach this navigator only through an expression already built by compile.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;org/jaxen/saxpath/SAXPathException;")]
        public override org.jaxen.XPath parseXPath(string s) {
            // Parsing through the navigator is refused; queries are built with compile.
            throw new org.jaxen.saxpath.SAXPathException("not supported.");
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public override object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
        }

        [com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Iterator;")]
        [com.ms.vjsharp.cor.JavaFlags(58)]
        private sealed class SingleNodeIterator : java.util.Iterator {
            /// <summary>
            /// Pending node; next clears it, so at most one node is ever handed out.
            /// </summary>
            private object node;

            public SingleNodeIterator(object node) :
                base() {
                this.node = node;
            }

            /// <summary>
            /// True only while the single node has not yet been taken. A null start means the
            /// iterator is empty from the outset.
            /// </summary>
            public bool hasNext() {
                int flag;
                if (node == null) {
                    flag = 0;
                }
                else {
                    flag = 1;
                }
                return flag != 0;
            }

            /// <summary>
            /// Hands out the node once and clears it. A second call throws, as the Iterator
            /// contract requires.
            /// </summary>
            public object next() {
                if (node == null) {
                    throw new java.util.NoSuchElementException();
                }
                object current = node;
                node = null;
                return current;
            }

            /// <summary>
            /// The tree cannot be changed through this axis.
            /// </summary>
            public void remove() {
                throw new java.lang.UnsupportedOperationException();
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public new object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
            }
        }

        /// <summary>
        /// Ties the shared expression base to this navigator, so compiled queries walk DataNode
        /// trees.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(58)]
        private sealed class ExpressionImpl : lornevia.xml.xpath.XPathContext.Expression {
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;org/jaxen/JaxenException;")]
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public ExpressionImpl(string xpath, lornevia.xml.xpath.XPathContext context) :
                base(xpath, context) {
            }

            /// <summary>
            /// Each call builds a new navigator bound to expr, so prefix lookups use this
            /// expression's context.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            protected override org.jaxen.Navigator navigator(lornevia.xml.xpath.XPathContext.Expression expr) {
                return new DataNodeNavigator(expr);
            }

            /// <summary>
            /// Identity conversion: nodes found are already DataNode or DataAttribute objects. This
            /// is why select and evaluate return them without the dataEntity step.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            protected internal override object convert(object o) {
                return o;
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public new object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone((object) this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString((object) this);
            }
        }
    }
}
