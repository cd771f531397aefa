namespace lornevia.xml.xpath
{
   using System;
   using java.util;

   /// <summary>
   /// Defines a XPath data model.
   /// </summary>
   public abstract class XPathNavigator {

      // Accessors that do not change position

      public abstract System.String baseURI();

      /// <summary>
      /// True only if this node is a proper ancestor of nav; a null nav gives false.
      /// </summary>
      public virtual bool isDescendant(XPathNavigator nav) {
         if (nav == null) {
            return false;
         }
         // Works on a copy so that climbing to the root does not move the caller's navigator.
         nav = (XPathNavigator) nav.MemberwiseClone();
         // Checks each ancestor of nav in turn until the root.
         while (nav.moveToParent()) {
            if (isSamePosition(nav)) {
               return true;
            }
         }
         return false;
      }

      public abstract bool hasAttributes();
      public abstract bool hasChildren();
      public abstract bool isEmptyElement();
      public abstract String localName();
      public abstract String name();
      public abstract String namespaceURI();
      public abstract XmlNameTable nameTable();
      public abstract XmlNamespaceManager namespaceManager();
      public abstract XPathNodeType nodeType();
      public abstract String prefix();
      public abstract String value();
      public abstract String xmlLang();

      // Accessors that do not return nodes themselves

      public abstract String getAttribute(String localName, String namespaceURI);
      public abstract String getNamespace(String name);

      // Move absolutely to a position

      public abstract bool moveTo(XPathNavigator other);
      public abstract bool moveToFirst();
      public abstract bool moveToFirstChild();
      public abstract bool moveToId(String id);
      public abstract bool moveToNext();

      // Move to a position only in respect to an attribute

      public abstract bool moveToAttribute(String localName, String namespaceURI);
      public abstract bool moveToFirstAttribute();
      public abstract bool moveToNextAttribute();

      // Move to a position only in respect to a namespace

      public abstract bool moveToNamespace(String name);

      /// <summary>
      /// With no scope given, the All namespace scope is used.
      /// </summary>
      public virtual bool moveToFirstNamespace() {
         return moveToFirstNamespace(XPathNamespaceScope.All);
      }
      public abstract bool moveToFirstNamespace(XPathNamespaceScope namespaceScope);

      /// <summary>
      /// Uses the All scope, the same as moveToFirstNamespace.
      /// </summary>
      public virtual bool moveToNextNamespace() {
         return moveToNextNamespace(XPathNamespaceScope.All);
      }
      public abstract bool moveToNextNamespace(XPathNamespaceScope namespaceScope);

      // Move to a different position

      public abstract bool moveToParent();
      public abstract bool moveToPrevious();
      public abstract void moveToRoot();

      // Factory & utility methods.

      public abstract Object MemberwiseClone();
      public abstract bool isSamePosition(XPathNavigator other);

      /// <summary>
      /// Uses J# object formatting to give a Java-style string.
      /// </summary>
      public override String ToString() {
         return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
      }

      //--<utility methods>--------------------------------------

      /// <summary>
      /// Returns an expression object built from a Xpath statement,
      /// given a native XPath processor.
      /// </summary>
      /// <exception cref="XPathException"> Thrown when the processor fails to evaluate the given
      /// expression.</exception>
      public virtual XPathExpression compile(String xpath) {
         // Compilation goes through XPathContext.Skipper with this navigator as context.
         return XPathContext.Skipper.compile(this, xpath);
      }

      /// <summary>
      /// Returns an expression object built from an Xpath statement, using the given Xpath context,
      /// given a native XPath processor implementation.
      /// </summary>
      /// <return> a native expression object built from an Xpath statement.</return>
      /// <exception cref="lornevia.xml.xpath.XPathException"> Thrown when the processor fails to evaluate the given
      /// expression.</exception>
      public virtual XPathExpression compile(String xpath, XPathContext context) {
         return XPathContext.Skipper.compile(this, xpath, context);
      }

      /// <summary>
      /// Returns the value resulting from evaluating the expression.
      /// </summary>
      /// <return> a value resulting from evaluating the specified XPath expression.</return>
      /// <exception cref="lornevia.xml.xpath.XPathException"> Thrown when the processor fails to evaluate the given
      /// expression.</exception>
      public virtual Object evaluate(String xpath) {
         // A null expression gives null instead of throwing.
         if (xpath == null) {
            return null;
         }
         return evaluate(compile(xpath));
      }
      /// <summary>
      /// Returns the value resulting from evaluating the expression.
      /// </summary>
      /// <return> a value resulting from evaluating the specified XPath expression.</return>
      /// <exception cref="lornevia.xml.xpath.XPathException"> Thrown when the processor fails to evaluate the given
      /// expression</exception>
      public virtual Object evaluate(XPathExpression expr) {
         return evaluate(expr, null);
      }

      /// <summary>
      /// Returns the value resulting from evaluating the expression, using the context node from where the XPath query originates.
      /// </summary>
      /// <return> a value resulting from evaluating the specified XPath expression.</return>
      /// <exception cref="lornevia.xml.xpath.XPathException"> Thrown when the processor fails to evaluate the given
      /// expression</exception>
      public virtual Object evaluate(XPathExpression expr, XPathNavigator context) {
         if (expr == null) {
            return null;
         }
         // When no context navigator is given, evaluation starts from this navigator.
         return XPathContext.Skipper.evaluate(context == null ? this : context, expr);
      }

      /// <summary>
      /// Returns a selection of nodes resulting from evaluating the XPath query.
      /// </summary>
      /// <return> a selection of nodes resulting from the evaluation of the specified XPath expression.</return>
      /// <exception cref="lornevia.xml.xpath.XPathException"> Thrown when the processor fails to evaluate the given
      /// expression</exception>
      public virtual java.util.List select(String xpath) {
         // A null query gives null, not an empty list.
         if (xpath == null) {
            return null;
         }
         return select(compile(xpath));
      }
      /// <summary>
      /// Returns a selection of nodes resulting from evaluating the XPath query.
      /// </summary>
      /// <return> a selection of nodes resulting from the evaluation of the specified XPath expression.</return>
      /// <exception cref="lornevia.xml.xpath.XPathException"> Thrown when the processor fails to evaluate the given
      /// expression</exception>
      public virtual java.util.List select(XPathExpression expr) {
         if (expr == null) {
            return null;
         }
         return XPathContext.Skipper.select(this, expr);
      }

      /// <summary>
      /// Returns whether the node in the Xpath selected from evaluating the XPath query
      /// can match the given XPath pattern.
      /// </summary>
      /// <param name="xslt">The Xpath pattern.</param>
      /// <return>whether a node can match the given Xpath pattern.</return>
      /// <exception cref="lornevia.xml.xpath.XPathException"> Thrown when the processor fails to evaluate the given
      /// expression</exception>
      public virtual bool matches(String xslt) {
         // A null pattern never matches.
         if (xslt == null) {
            return false;
         }
         return matches(compile(xslt));
      }

      /// <summary>
      /// Returns whether the node in the Xpath selected from evaluating the XPath query
      /// can match the given XPath pattern.
      /// </summary>
      /// <param name="expr">The Xpath expression compiling the given Xpath pattern.</param>
      /// <return>whether a node can match the given Xpath pattern.</return>
      /// <exception cref="lornevia.xml.xpath.XPathException"> Thrown when the processor fails to evaluate the given
      /// expression</exception>
      public virtual bool matches(XPathExpression expr) {
         if (expr == null) {
            return false;
         }
         return XPathContext.Skipper.matches(this, expr);
      }
   }
}
