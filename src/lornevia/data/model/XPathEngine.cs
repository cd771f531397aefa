using System;
using java.lang;
using Object = System.Object;
using java.util;
using lornevia.xml.xpath;
using org.jaxen;
using org.jaxen.saxpath;

namespace lornevia.data.model {
	public sealed partial class XPathEngine : DefaultNavigator
    {
		/// <summary>
		/// Synthetic root for XPath. Its only child is the top node found by getDocumentNode.
		/// </summary>
		sealed class Document {

			public object node;
			
			public Document(Object node)
            {
				this.node = node;
			}
		}

		/// <summary>
		/// Represents an attribute's text as a single text node. The iterator returns itself once,
		/// and isText recognizes it.
		/// </summary>
		sealed class TextNodeIterator : Iterator {
			public readonly DataAttribute inner;
			public bool pending;

			public TextNodeIterator(DataAttribute inner)
            {
				pending = true;
				this.inner = inner;
			}

			public bool hasNext() {
				return pending;
			}

			/// <summary>
			/// Returns this iterator as the node, so getTextStringValue can reach the wrapped
			/// attribute.
			/// </summary>
			public Object next() {
				if (!pending) {
					throw new NoSuchElementException();
				}
				pending = false;
				return this;
			}

			public void remove() {
				throw new UnsupportedOperationException();
			}
		}

		private const String Empty = "";

		private static Iterator nullIterator = new EmptyIterator();

		private readonly XPathContext.Expression expr;

        /// <summary>
        /// Initializes a new instance of the <see cref="XPathEngine"/> class.
        /// </summary>
        /// <param name="expr">The expr.</param>
		public XPathEngine(XPathContext.Expression expr)
        {
            this.expr = expr;
		}

        /// <summary>
        /// Compiles the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="xpath">The xpath.</param>
        /// <returns>XPathExpression.</returns>
        /// <exception cref="XPathException"></exception>
		public static XPathExpression compile(DataEntity entity, String xpath) 
        {
			try {
				ExpressionImpl expr = new ExpressionImpl(xpath, entity);
				return expr;
			}
			catch (JaxenException ex) {
				JaxenException je = ex;
				throw new XPathException(je.ToString());
			}
		}

        /// <summary>
        /// Compiles the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="xpath">The xpath.</param>
        /// <param name="context">The context.</param>
        /// <returns>XPathExpression.</returns>
        /// <exception cref="XPathException"></exception>
        public static XPathExpression compile(DataEntity entity, String xpath, XPathContext context) 
        {
			try {
				ExpressionImpl expr = new ExpressionImpl(xpath, context);
				return expr;
			}
			catch (JaxenException ex) {
				JaxenException je = ex;
				throw new XPathException(je.ToString());
			}
		}

        /// <summary>
        /// Selects the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="xpath">The xpath.</param>
        /// <returns>List.</returns>
        /// <exception cref="XPathException"></exception>
		public static List select(DataEntity entity, String xpath) 
        {
			try {
				if (entity == null || xpath == null) {
					return null;
				}
				return select(entity, new ExpressionImpl(xpath, entity));
			}
			catch (JaxenException ex) {
				JaxenException je = ex;
				throw new XPathException(je.ToString());
			}
		}

        /// <summary>
        /// Selects the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="xpath">The xpath.</param>
        /// <returns>List.</returns>
        /// <exception cref="XPathException"></exception>
        public static List select(DataEntity entity, XPathExpression xpath) {
			List list;
			int size;
			try {
				if (entity == null || xpath == null) {
					return Collections.EMPTY_LIST;
				}
				// ExpressionImpl selects entities directly; other expressions go through the
				// navigator and need their results unwrapped.
				if (xpath is ExpressionImpl) {
					return ((ExpressionImpl) xpath).selectNodes(entity);
				}
				list = entity.navigator().select(xpath);
				if (list == null) {
					return Collections.EMPTY_LIST;
				}
				size = list.size();
				// Navigator results are DataNavigator wrappers; each one is replaced in place by
				// its DataEntity so callers always get entities.
				for (int i = 0; i < size; i++) {
					list.set(i, ((DataNavigator) list.get(i)).dataEntity());
				}
				return list;
			}
			catch (JaxenException ex) {
				JaxenException je = ex;
				throw new XPathException(je.ToString());
			}
		}

        /// <summary>
        /// Evaluates the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="xpath">The xpath.</param>
        /// <returns>System.Object.</returns>
        /// <exception cref="XPathException"></exception>
        public static Object evaluate(DataEntity entity, String xpath) {
			try {
				if (entity == null || xpath == null) {
					return null;
				}
                return evaluate(entity, new ExpressionImpl(xpath, entity));
			}
			catch (JaxenException ex) {
				JaxenException je = ex;
				throw new XPathException(je.ToString());
			}
		}

        /// <summary>
        /// Evaluates the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="xpath">The xpath.</param>
        /// <returns>System.Object.</returns>
        /// <exception cref="XPathException"></exception>
        public static Object evaluate(DataEntity entity, XPathExpression xpath) {
			try {
				if (entity == null || xpath == null) {
					return null;
				}
				if (xpath is ExpressionImpl) {
					return ((ExpressionImpl) xpath).evaluate(entity);
				}
				return entity.navigator().evaluate(xpath);
			}
			catch (JaxenException ex) {
				JaxenException je = ex;
				throw new XPathException(je.ToString());
			}
		}

        /// <summary>
        /// Determines whether the specified entity matches.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="xpath">The xpath.</param>
        /// <returns>bool.</returns>
        /// <exception cref="XPathException"></exception>
        public static bool matches(DataEntity entity, String xpath) {
			try {
				if (entity == null || xpath == null) {
					return false;
				}
                return matches(entity, new ExpressionImpl(xpath, entity));
			}
			catch (JaxenException ex) {
				JaxenException je = ex;
				throw new XPathException(je.ToString());
			}
		}

        /// <summary>
        /// Determines whether the specified entity matches.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="xpath">The xpath.</param>
        /// <returns>bool.</returns>
        /// <exception cref="XPathException"></exception>
        public static bool matches(DataEntity entity, XPathExpression xpath) {
			try {
				if (entity == null || xpath == null) {
					return false;
				}
				if (xpath is ExpressionImpl) {
					return ((ExpressionImpl) xpath).matches(entity);
				}
				return entity.navigator().matches(xpath);
			}
			catch (JaxenException ex) {
				JaxenException je = ex;
				throw new XPathException(je.ToString());
			}
		}

        /// <summary>
        /// Determines whether the specified object is element.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>bool.</returns>
		public override bool isElement(Object o) {
			return o is DataEntity;
		}

        /// <summary>
        /// Gets the name of the element.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
		public override String getElementName(Object o) {
			return ((DataEntity) o).localName();
		}

        /// <summary>
        /// Gets the element namespace URI.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
		public override String getElementNamespaceUri(Object o) {
			return ((DataEntity) o).@namespace();
		}

        /// <summary>
        /// Gets the element QName.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
		public override String getElementQName(Object o) {
			return ((DataEntity) o).name();
		}

        /// <summary>
        /// Gets the element string value.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
		public override String getElementStringValue(Object o) {
			// An element's string value is its XML serialization rather than the concatenation of
			// its descendants.
			return ((DataEntity) o).toXmlString();
		}

        /// <summary>
        /// Determines whether the specified object is text.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>bool.</returns>
		public override bool isText(Object o) {
			return o is TextNodeIterator;
		}

        /// <summary>
        /// Gets the text string value.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
        public override String getTextStringValue(Object o) {
			// Text value uses the backslash-joined form. For example, values A and B read as
			// "A\B".
			return ((TextNodeIterator) o).inner.toDcmString();
		}

        /// <summary>
        /// Gets the child axis iterator.
        /// </summary>
        /// <param name="contextNode">The context node.</param>
        /// <returns>Iterator.</returns>
		public override Iterator getChildAxisIterator(Object contextNode) 
        {
			Iterator inner;
			if (contextNode is DataSet) {
				Iterator other = null;
				inner = ((DataSet) contextNode).iterator();
				if (contextNode is DataNode) {
					other = inner;
                    inner = ((DataNode)contextNode).children().iterator();
				}
				return new ChildAxisIterator(inner, other);
			}
		    if (contextNode is DataAttribute) {
		        if (contextNode is SequenceAttribute) {
		            return new ChildAxisIterator(((DataAttribute) contextNode).iterator(), null);
		        }
		        return new TextNodeIterator((DataAttribute) contextNode);
		    }
		    // The document's only child is the wrapped root node.
		    if (contextNode is Document) {
		        return new SingleNodeIterator(((Document) contextNode).node);
		    }
		    return nullIterator;
		}

        /// <summary>
        /// Gets the parent axis iterator.
        /// </summary>
        /// <param name="contextNode">The context node.</param>
        /// <returns>Iterator.</returns>
        public override Iterator getParentAxisIterator(Object contextNode) 
        {
            // Only DataNode has a parent; a root returns its null parent, which gives an empty
            // iteration.
            return !(contextNode is DataNode) ? nullIterator : new SingleNodeIterator(((DataNode) contextNode).getParent());
		}

        /// <summary>
        /// Gets the document node.
        /// </summary>
        /// <param name="contextNode">The context node.</param>
        /// <returns>System.Object.</returns>
        public override Object getDocumentNode(Object contextNode) 
        {
		    while(contextNode is DataNode)
		    {
		        var dataNode = (DataNode)contextNode;
                if (dataNode.getParent() == null)
                {
                    break;
                }
		        contextNode = dataNode.getParent();
		    }

		    return new Document(contextNode);
		}

        /// <summary>
        /// Translates the namespace prefix to URI.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
		public override String translateNamespacePrefixToUri(String prefix, Object o) 
        {
			return translateNamespacePrefixToUri( prefix );
		}

        /// <summary>
        /// Translates the namespace prefix to URI.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <returns>string.</returns>
		public String translateNamespacePrefixToUri(String prefix) {
			return expr.translateNamespacePrefixToUri(prefix);
		}

        /// <summary>
        /// Determines whether the specified object is document.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>bool.</returns>
		public override bool isDocument(Object o) {
			return o is Document;
		}

        /// <summary>
        /// Gets the name of the attribute.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
		public override String getAttributeName(Object o)
        {
		    return "";
		}

        /// <summary>
        /// Gets the attribute namespace URI.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
        public override String getAttributeNamespaceUri(Object o) 
        {
            return "";
		}

        /// <summary>
        /// Gets the attribute QName.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
		public override String getAttributeQName(Object o)
        {
            return "";
		}

        /// <summary>
        /// Gets the attribute string value.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
		public override String getAttributeStringValue(Object o)
        {
            return "";
		}

        /// <summary>
        /// Gets the comment string value.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
		public override String getCommentStringValue( Object o )
        {
            return "";
		}

        /// <summary>
        /// Gets the attribute axis iterator.
        /// </summary>
        /// <param name="contextNode">The context node.</param>
        /// <returns>Iterator.</returns>
		public override Iterator getAttributeAxisIterator(Object contextNode)
        {
            return null;
		}

        /// <summary>
        /// Gets the namespace axis iterator.
        /// </summary>
        /// <param name="contextNode">The context node.</param>
        /// <returns>Iterator.</returns>
		public override Iterator getNamespaceAxisIterator(Object contextNode)
        {
		    return null;
		}

        /// <summary>
        /// Gets the namespace prefix.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
        public override String getNamespacePrefix(Object o) 
        {
            return "";
		}

        /// <summary>
        /// Gets the namespace string value.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>string.</returns>
		public override String getNamespaceStringValue(Object o)
        {
            return "";
		}

        /// <summary>
        /// Determines whether the specified object is attribute.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>bool.</returns>
		public override bool isAttribute(Object o)
        {
            return false;
		}

        /// <summary>
        /// Determines whether the specified object is comment.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>bool.</returns>
		public override bool isComment(Object o) 
        {
            return false;
		}

        /// <summary>
        /// Determines whether the specified object is namespace.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>bool.</returns>
		public override bool isNamespace(Object o)
        {
            return false;
		}

        /// <summary>
        /// Determines whether the specified object is processing instruction.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>bool.</returns>
		public override bool isProcessingInstruction(Object o)
        {
            return false;
		}

        /// <summary>
        /// Parses the XPath.
        /// </summary>
        /// <param name="s">The string.</param>
        /// <returns>XPath.</returns>
        /// <exception cref="SAXPathException"></exception>
		public override org.jaxen.XPath parseXPath(String s) {
			throw new SAXPathException("not supported.");
		}

        #region Nested type: ChildAxisIterator

        /// <summary>
        /// Drains inner first and then switches once to other. For example, a DataNode's children
        /// come before its data set entries.
        /// </summary>
        sealed class ChildAxisIterator : Iterator
        {
			Iterator inner;
			Iterator other;

			public ChildAxisIterator(Iterator inner, Iterator other) {
				this.inner = inner;
				this.other = other;
			}

			public bool hasNext() {
				bool result;
				if (inner.hasNext()) {
					result = true;
				}
                else if (other == null)
                {
                    result = false;
                }
                else
                {
                    // After the switch, other is cleared so the iterator never switches again.
                    inner = other;
                    other = null;
                    result = inner.hasNext();
                }
                return result;
			}

			public Object next() {
				return inner.next();
			}

			public void remove() {
				throw new UnsupportedOperationException();
			}
		}

        #endregion

        #region Nested type: SingleNodeIterator

        /// <summary>
        /// Yields one node, or nothing when constructed with null.
        /// </summary>
        sealed class SingleNodeIterator : Iterator {
			Object node;

			public SingleNodeIterator(Object node) {
				this.node = node;
			}

			public bool hasNext() {
				return node != null;
			}

			public Object next() {
				if (node == null) {
					throw new NoSuchElementException();
				}
				Object result = node;
				node = null;
				return result;
			}

			public void remove() {
				throw new UnsupportedOperationException();
			}
		}

        #endregion

        #region Nested type: EmptyIterator

        /// <summary>
        /// Iterator with no elements; next always throws.
        /// </summary>
        public class EmptyIterator : Iterator 
        {
			public virtual void remove() {
				throw new UnsupportedOperationException();
			}
			
			public virtual bool hasNext() {
				return false;
			}

			public virtual Object next() {
				throw new NoSuchElementException();
			}
		}

        #endregion
	}
}
