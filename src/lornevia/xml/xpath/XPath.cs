/*
 * Builds and edits an in-memory XML tree of Root, Element, Attribute and Text nodes, and links it
 * to streaming XML in three ways: Reader turns XmlReader events into the tree, Writer writes the
 * tree through XmlWriter, and Navigator walks it as an XPathNavigator. Each node points up to its
 * container through owner. ParentNode keeps attributes and ordinary children in two separate
 * lists, so every edit and sibling move must pick the list by checking whether the node is an
 * Attribute. Adding a node through add detaches it from its previous parent first, so it is moved
 * rather than shared. Nodes store only namespace URIs, while prefixes live in an
 * XmlNamespaceManager that is passed to Reader, Writer and Navigator.
 */
using System;
using System.Collections;
using lornevia.util;
using com.ms.vjsharp.lang;
using lornevia.xml;

namespace lornevia.xml.xpath 
{
   //// Class XPath 
  public class XPath 
   {

    /// <summary>
    /// Reserved XML and xmlns namespace URIs. The Element and Attribute namespace setters reject
    /// them, and Reader uses them to separate namespace declarations and xml: attributes from
    /// ordinary attributes.
    /// </summary>
    private static readonly  String XML                            = "http://www.w3.org/XML/1998/namespace";
    private static readonly  String XMLNS                          = "http://www.w3.org/2000/xmlns";
      /// <summary>
      /// Setters turn null into BLANK, so node getters return an empty string instead of null.
      /// </summary>
      private  const String BLANK = "";
    public XPath() {
}
  /** Base class for all XPath nodes. */
  public abstract class Node : XPathNavigable
{
  /// <summary>
  /// Parent link, set by ParentNode.add. It is null for a detached node or for the top of a tree,
  /// and root() follows this chain.
  /// </summary>
  public Node owner;
  public Node() {
    owner = null;
  }


  public abstract XPathNodeType type();

  public abstract String value();

  public abstract Node copy();

  /// <summary>
  /// Follows owner links upward until it reaches a node with no owner. That topmost node must be a
  /// ParentNode or the cast throws, so calling this on a detached Attribute or Text fails. For an
  /// Element under a Root, the Root is returned.
  /// </summary>
  public virtual ParentNode root() {
    Node node = this;
    ParentNode parentnode;
    for (;;) {
      if (node.owner == null) {
        parentnode = (ParentNode) node;
        break;
      }
      node = node.owner;
    }
    return parentnode;
  }

  public virtual ParentNode parent() {
    return (ParentNode) owner;
  }

  public virtual XPathNavigator createNavigator() {
    return createNavigator(null);
  }

  /// <summary>
  /// The navigator starts on this node. nsman may be null, and then Navigator.prefix returns null.
  /// </summary>
  public virtual Navigator createNavigator(XmlNamespaceManager nsman) {
    return new Navigator(this, nsman);
  }

  public virtual String name() {
    return BLANK;
  }

  public virtual String @namespace() {
    return BLANK;
  }
};


  /** Base class for parent XPath nodes. */
  public abstract class ParentNode : Node
{
  /// <summary>
  /// Both lists start as the shared EMPTY_LIST, and add replaces each one with an ArrayList on
  /// first use. The reference comparisons with EMPTY_LIST in add rely on this, and nodes without
  /// children or attributes allocate no list.
  /// </summary>
  private java.util.List childList;
  private java.util.List attributeList;
  public ParentNode() {
    childList = java.util.Collections.EMPTY_LIST;
    attributeList = java.util.Collections.EMPTY_LIST;
  }


  public abstract ParentNode dup();

  public abstract bool isValidChild(Node node);

  public virtual java.util.Iterator children() {
    return childList.iterator();
  }

  public virtual Node child(int index) {
    return (Node) childList.@get(index);
  }

  /// <summary>
  /// Matches only a child with no namespace. Non-element nodes report BLANK for both name and
  /// namespace, so child("") can return a Text child.
  /// </summary>
  public virtual Node child(String name) {
    return child(name, BLANK);
  }

  /// <summary>
  /// Scans the children in order and returns the first one whose name and namespace both match
  /// exactly, or null. Later duplicates are never returned.
  /// </summary>
  public virtual Node child(String name, String @namespace) {
    int i = childList.size();
    for (int index = 0; index < i; index++) {
      Node node = (Node) childList.@get(index);
      if (StringImpl.equals(node.name(), (Object) name) && StringImpl.equals(node.@namespace(), (Object) @namespace)) {
        return node;
      }
    }
    return null;
  }

  public virtual int childCount() {
    return childList.size();
  }

  public virtual bool isEmpty() {
    return childList.isEmpty();
  }

  public virtual java.util.Iterator attributes() {
    return attributeList.iterator();
  }

  public virtual Attribute attribute(int index) {
    return (Attribute) attributeList.@get(index);
  }

  public virtual Attribute attribute(String name) {
    return attribute(name, BLANK);
  }

  /// <summary>
  /// Same first-match scan, over the attribute list.
  /// </summary>
  public virtual Attribute attribute(String name, String @namespace) {
    int i = attributeList.size();
    for (int index = 0; index < i; index++) {
      Node node = (Node) attributeList.@get(index);
      if (StringImpl.equals(node.@namespace(), (Object) @namespace) && StringImpl.equals(node.name(), (Object) name)) {
        return (Attribute) node;
      }
    }
    return null;
  }

  public virtual int attrributeCount() {
    return attributeList.size();
  }

  /// <summary>
  /// XOR with true negates isEmpty, so this is true when at least one attribute exists.
  /// </summary>
  public virtual bool hasAttributes() {
    bool flag = true;
    return attributeList.isEmpty() ^ flag;
  }

  /// <summary>
  /// Searches the attribute list for an Attribute and the child list for anything else. Returns -1
  /// when the node belongs to another parent or to none. Navigator's sibling moves depend on this
  /// index.
  /// </summary>
  public virtual int indexOf(Node node) {
    int i;
    if (node.parent() != this) {
      i = -1;
    } else
    if (node is Attribute) {
      i = attributeList.indexOf((Object) node);
    } else {
      i = childList.indexOf((Object) node);
    }
    return i;
  }

  public virtual bool @remove(Node node) {
    bool flag;
    if (node.parent() != this) {
      flag = false;
    } else
    if (node is Attribute) {
      flag = attributeList.@remove((Object) node);
    } else {
      flag = childList.@remove((Object) node);
    }
    return flag;
  }

  /// <summary>
  /// Order matters. Validity is checked before detaching, so a rejected node stays where it was.
  /// The node is then removed from its current parent, appended to the list for its kind, and owner
  /// is set last. A null node or a kind this parent refuses throws IllegalArgumentException.
  /// </summary>
  public virtual Node @add(Node node) {
    if (!isValidChild(node)) {
      throw new java.lang.IllegalArgumentException();
    }
    if (node.parent() != null) {
      node.parent().@remove(node);
    }
    if (node is Attribute) {
      if (attributeList == java.util.Collections.EMPTY_LIST) {
        attributeList = new java.util.ArrayList();
      }
      attributeList.@add((Object) node);
    } else {
      if (childList == java.util.Collections.EMPTY_LIST) {
        childList = new java.util.ArrayList();
      }
      childList.@add((Object) node);
    }
    node.owner = this;
    Node node_1 = node;
    return node_1;
  }

  /// <summary>
  /// Same as add, but inserts at index. The node is detached first, so moving it within the same
  /// parent shifts positions: with children [a, b, c], add(2, a) first leaves [b, c], then inserts
  /// to give [b, c, a]. An index past the list size throws from the list after the node has already
  /// been detached.
  /// </summary>
  public virtual Node @add(int index, Node node) {
    if (!isValidChild(node)) {
      throw new java.lang.IllegalArgumentException();
    }
    if (node.parent() != null) {
      node.parent().@remove(node);
    }
    if (node is Attribute) {
      if (attributeList == java.util.Collections.EMPTY_LIST) {
        attributeList = new java.util.ArrayList();
      }
      attributeList.@add(index, (Object) node);
    } else {
      if (childList == java.util.Collections.EMPTY_LIST) {
        childList = new java.util.ArrayList();
      }
      childList.@add(index, (Object) node);
    }
    node.owner = this;
    Node node_1 = node;
    return node_1;
  }

  /// <summary>
  /// Deep copy. dup makes an empty node of the same kind, and each child and attribute is copied
  /// recursively and attached through add, so the copy gets new owner links and, for Root, its
  /// rootElement. The lists are presized, and because they are no longer EMPTY_LIST, add keeps
  /// them.
  /// </summary>
  public override Node copy() {
    ParentNode parent = dup();
    if (childList.size() > 0) {
      parent.childList = new java.util.ArrayList(childList.size());	int c = childList.size();
      for (int index = 0; index < c; index++) {
        parent.@add(child(index).copy());
      }
    }
    if (attributeList.size() > 0) {
      parent.attributeList = new java.util.ArrayList(attributeList.size());	int c1 = attributeList.size();
      for (int index1 = 0; index1 < c1; index1++) {
        parent.@add(attribute(index1).copy());
      }
    }
    return parent;
  }
};

  /** Represents a root document node. */
  public sealed class Root : ParentNode
{
  /// <summary>
  /// The single Element child. The add and remove overrides below keep it in step with the child
  /// list.
  /// </summary>
  private Element rootElement;
  public Root() {
  }


  /// <summary>
  /// Bitmask of the node types a Root accepts, one bit per type's intValue. Attribute and Root are
  /// not in the mask, so they are refused.
  /// </summary>
  private static readonly  int validChildMask = 1 << XPathNodeType.Text.intValue() | 1 << XPathNodeType.Element.intValue() | 1 << XPathNodeType.ProcessingInstruction.intValue() | 1 << XPathNodeType.Comment.intValue();

  public override XPathNodeType type() {
    return XPathNodeType.Root;
  }

  public Element element() {
    return rootElement;
  }

  /// <summary>
  /// Replaces the document element. The old element is removed first so that the new one passes the
  /// one-element rule in isValidChild. Passing null only clears it, and passing the current element
  /// does nothing.
  /// </summary>
  public void element(Element element) {
    if (rootElement == element) {
    } else {
      if (rootElement != null) {
        @remove(rootElement);
      }
      if (element != null) {
        @add(element);
      }
    }
  }

  public override String value() {
    return rootElement == null ? BLANK : rootElement.value();
  }

  public override ParentNode dup() {
    return new Root();
  }

  /// <summary>
  /// A second Element is refused while one is present. Any other node passes only when its type's
  /// bit is set in validChildMask: a Comment or Text is accepted, an Attribute is not.
  /// </summary>
  public override bool isValidChild(Node node) {
    bool flag;
    if (node == null) {
      flag = false;
    } else if (rootElement != null && node.type() == XPathNodeType.Element) {
      flag = false;
    } else {
      int i;
      if ((validChildMask & 1 << node.type().intValue()) == 0) {
        i = 0;
      } else {
        i = 1;
      }
      flag = i != 0;
    }
    return flag;
  }

  /// <summary>
  /// Clears rootElement only when the base removal succeeded, so removing a node owned by another
  /// parent leaves it unchanged.
  /// </summary>
  public override bool @remove(Node node) {
    bool flag;
    if (base.@remove(node)) {
      if (node == rootElement) {
        rootElement = null;
      }
      flag = true;
    } else {
      flag = false;
    }
    return flag;
  }

  /// <summary>
  /// base.add validates before rootElement changes, so the second-element check still sees the old
  /// value.
  /// </summary>
  public override Node @add(Node node) {
    base.@add(node);
    if (node.type() == XPathNodeType.Element) {
      rootElement = (Element) node;
    }
    Node node_1 = node;
    return node_1;
  }

  public override Node @add(int index, Node node) {
    base.@add(index, node);
    if (node.type() == XPathNodeType.Element) {
      rootElement = (Element) node;
    }
    Node node_1 = node;
    return node_1;
  }

  public static Root read(java.io.Reader reader, XmlNamespaceManager nsman) {
    return read(new XmlReader(reader), nsman);
  }


  /// <summary>
  /// Builds a Root from the whole stream; see Reader.readDocument.
  /// </summary>
  public static Root read(XmlReader reader, XmlNamespaceManager nsman) {
    return new Reader(reader, nsman).readDocument();
  }
};

  /** Represents an element node. */
  public sealed class Element : ParentNode
{
  private String elementName;
  private String elementNamespace;
  public Element(String name) : this(name, BLANK) {}

  /// <summary>
  /// Both fields start as BLANK and then go through the setters, so null becomes BLANK and a
  /// reserved namespace makes the constructor throw.
  /// </summary>
  public Element(String name, String @namespace) {
    elementName = BLANK;
    elementNamespace = BLANK;
    this.name(name);
    this.@namespace(@namespace);
  }


  public override XPathNodeType type() {
    return XPathNodeType.Element;
  }

  public override String name() {
    return elementName;
  }

  public void name(String value) {
    elementName = value == null ? BLANK : value;
  }

  public override String @namespace() {
    String s = elementNamespace;
    return s;
  }

  public void @namespace(String value) {
    if (StringImpl.equals(XML, (Object) value) || StringImpl.equals(XMLNS, (Object) value)) {
      throw new java.lang.IllegalArgumentException("reserved namespace");
    }
    elementNamespace = value == null ? BLANK : value;
  }

  /// <summary>
  /// With no children the result is BLANK. With one child it is that child's value, recursing for
  /// an Element. With several it is the depth-first concatenation from concat. For example,
  /// &lt;a&gt;x&lt;b&gt;y&lt;/b&gt;z&lt;/a&gt; has three children and gives "xyz".
  /// </summary>
  public override String value() {
    Element element = this;
    int i = childCount();
    String s;
    if (i == 1) {
      s = child(0).value();
    } else
      if (i == 0) {
        s = BLANK;
      } else {
        s = element.concat(new java.lang.StringBuffer()).ToString();
      }
    return s;
  }

  /// <summary>
  /// Appends to one shared buffer, walking the children in order, recursing into each Element and
  /// appending the value of any other node.
  /// </summary>
  private java.lang.StringBuffer concat(java.lang.StringBuffer buffer) {
    int i = childCount();	for (int index = 0; index < i; index++) {
      Node node = child(index);
      if (node is Element) {
        ((Element) node).concat(buffer);
      } else {
        buffer.append(node.value());
      }
    }
    return buffer;
  }

  public override ParentNode dup() {
    return new Element(elementName, elementNamespace);
  }

  /// <summary>
  /// Accepts any node except null and a Root, including Attribute, which add routes to the
  /// attribute list.
  /// </summary>
  public override bool isValidChild(Node node) {
    bool flag;
    if (node == null) {
      flag = false;
    } else {
      int i;
      if (node.type() == XPathNodeType.Root) {
        i = 0;
      } else {
        i = 1;
      }
      flag = i != 0;
    }
    return flag;
  }

  public static Element read(java.io.Reader reader, XmlNamespaceManager nsman) {
    return read(new XmlReader(reader), nsman);
  }


  /// <summary>
  /// Returns the first element in the stream, or null; see Reader.readFragment.
  /// </summary>
  public static Element read(XmlReader reader, XmlNamespaceManager nsman) {
    return new Reader(reader, nsman).readFragment();
  }
};

  /** Represents an attribute node. */
  public sealed class Attribute : Node
{
  private String attrName;
  private String attrNamespace;
  private String attrValue;
  public Attribute(String name) : this(name, BLANK, BLANK) {}

  public Attribute(String localName, String @namespace) : this(localName, @namespace, BLANK) {}

  /// <summary>
  /// Each setter turns null into BLANK, and a reserved namespace throws.
  /// </summary>
  public Attribute(String localName, String @namespace, String value) {
    attrValue = BLANK;
    name(localName);
    this.@namespace(@namespace);
    this.value(value);
  }


  public override String name() {
    return attrName;
  }

  public void name(String value) {
    attrName = value == null ? BLANK : value;
  }

  public override String @namespace() {
    String s = attrNamespace;
    return s;
  }

  public void @namespace(String value) {
    if (StringImpl.equals(XML, (Object) value) || StringImpl.equals(XMLNS, (Object) value)) {
      throw new java.lang.IllegalArgumentException("reserved namespace");
    }
    attrNamespace = value == null ? BLANK : value;
  }

  public override String value() {
    return attrValue;
  }

  public void value(String value) {
    attrValue = value == null ? BLANK : value;
  }

  public override XPathNodeType type() {
    return XPathNodeType.Attribute;
  }

  public override Node copy() {
    return new Attribute(attrName, attrNamespace, attrValue);
  }
};

  public sealed class Text : Node
{
  private String textValue;
  /// <summary>
  /// Tells Writer to emit this text as a CDATA section. copy keeps the flag.
  /// </summary>
  private bool isCData;
  public Text(String value) {
    textValue = BLANK;
    this.value(value);
  }

  public Text(String value, bool cdata) {
    textValue = BLANK;
    this.value(value);
    isCData = cdata;
  }


  public override String value() {
    return textValue;
  }

  public void value(String value) {
    textValue = value == null ? BLANK : value;
  }

  public override XPathNodeType type() {
    return XPathNodeType.Text;
  }

  public override Node copy() {
    return new Text(textValue, isCData);
  }

  public bool cdata() {
    return isCData;
  }

  public void cdata(bool value) {
    isCData = value;
  }
};

  /** XML document reader. Reads XML document into composite structure
      of XPath nodes. */
  public class Reader {
    private const String eofError = "unexpected end of stream.";
    private XmlReader reader;
    private XmlNamespaceManager nsman;
    private XmlNameTable nameTable;
    public Reader(XmlReader reader) : this(reader, null) {}

    /// <summary>
    /// A null manager is replaced by a new one. Names read from the stream are passed through this
    /// manager's name table, and the empty string is added to it up front.
    /// </summary>
    public Reader(XmlReader reader, XmlNamespaceManager nsman) {
      this.reader = reader;
      if (nsman == null) {
        nsman = new XmlNamespaceManager();
      }
      this.nsman = nsman;
      nameTable = nsman.getNameTable();
      nameTable.@add("");
    }


    public virtual XmlNamespaceManager namespaceManager() {
      return nsman;
    }

    /// <summary>
    /// Reads the whole stream and adds each top-level element to a new Root, skipping every other
    /// top-level node. A second top-level element makes Root.add throw IllegalArgumentException.
    /// </summary>
    public virtual Root readDocument() {
      Reader reader_ = this;
      Root root = new Root();
      while (reader.read()) {
        if (reader.nodeType() == XmlNodeType.Element) {
          root.@add(reader_.readElement());
        }
      }
      return root;
    }

    /// <summary>
    /// Stops at the first element and returns it as a detached subtree, leaving the reader past
    /// that element's end tag. Returns null if the stream ends first.
    /// </summary>
    public virtual Element readFragment() {
      Reader reader_ = this;
      Element element;
      while (reader.read()) {

        if (reader.nodeType() == XmlNodeType.Element) {

          element = reader_.readElement();
          return element;
        }
      }
      element = null;
      return element;
    }

    /// <summary>
    /// Precondition: the reader is positioned on an element start tag.
    /// </summary>
    private Element readElement() {
      Reader reader_ = this;
      // The element's namespace is registered under the reader's prefix only when the manager has
      // no prefix for it yet, so an existing mapping wins.
      String s = nameTable.@add(reader.@namespace());
      String s_1 = nsman.lookupPrefix(s);
      if (s_1 == null) {
        s_1 = nameTable.@add(reader.prefix());
        nsman.addNamespace(s_1, s);
      }
      String s_2 = nameTable.@add(reader.localName());
      Element element = new Element(s_2, s);
      // For each attribute: an xmlns declaration registers its URI under the declared local name
      // if the URI is not mapped yet. An xml: attribute is dropped, since the Attribute namespace
      // setter would reject it. Every other attribute becomes an Attribute node.
      bool flag = reader.moveToFirstAttribute();
      while (flag) {
        if (StringImpl.equals(reader.@namespace(), (Object) XMLNS)) {
          s = reader.value();
          s_1 = nsman.lookupPrefix(s);
          if (s_1 == null) {
            nsman.addNamespace(reader.localName(), s);
          }
        } else if (!StringImpl.equals(reader.@namespace(), (Object) XML)) {
          element.@add(new Attribute(reader.localName(), reader.@namespace(), reader.value()));
        }
        flag = reader.moveToNextAttribute();
      }
      // Moves the reader back from the last attribute to the element, which isEmptyElement needs.
      reader.moveToElement();
      Element element_1;
      if (reader.isEmptyElement()) {
        element_1 = element;
      } else {
        // Reads content up to the matching end tag and throws IOException if the stream ends
        // first. Comments, processing instructions and other node kinds are skipped.
        for (;;) {
          if (!reader.read()) {
            throw new java.io.IOException(eofError);
          }
          XmlNodeType nodetype = reader.nodeType();
          if (nodetype == XmlNodeType.Element) {
            try {
              // Each nested element gets its own namespace scope. The scope is popped in finally
              // even when reading throws, so declarations found inside do not leak to siblings.
              nsman.pushScope();
              element.@add(reader_.readElement());
            } finally {
              nsman.popScope();
            }
          } else
          if (nodetype == XmlNodeType.CDATA || nodetype == XmlNodeType.Text) {
            String s_3 = reader.value();
            bool flag_1 = nodetype == XmlNodeType.CDATA;
            // Non-CDATA text that is only whitespace, such as indentation between tags, is
            // dropped. Other text, such as " x ", is kept untrimmed.
            if (!flag_1 && StringImpl.length(StringImpl.trim(s_3)) == 0) {
            } else {
              element.@add(new Text(s_3, flag_1));
            }
          } else
            if (nodetype == XmlNodeType.EndElement) {
              // This end tag belongs to the current element, because each nested element consumed
              // its own end tag in the recursive call.
              break;
            }
        }

        element_1 = element;
      }
      return element_1;
    }
  };

  /** XML document writer. Writes XPath composite node structure
      to a XML document. */
  public class Writer {
    private XmlWriter writer;
    private XmlNamespaceManager nsman;
    /// <summary>
    /// Counter that numbers generated prefixes. It starts at zero and increases per Writer.
    /// </summary>
    private int ipfx;
    public Writer(XmlWriter writer, XmlNamespaceManager nsman) {
      this.writer = writer;
      this.nsman = nsman == null ? new XmlNamespaceManager() : nsman;
    }


    public virtual XmlNamespaceManager namespaceManager() {
      return nsman;
    }

    /// <summary>
    /// A Root writes document start and end around its children. An Element writes its start tag,
    /// then its attributes, each with a prefix from prefix(), then its children recursively, then
    /// its end tag. A Text is written as CDATA or as a plain string. Any other node, including an
    /// Attribute passed directly, writes nothing.
    /// </summary>
    public virtual void write(Node node) {
      if (node.type() == XPathNodeType.Root) {
        writer.writeStartDocument();
        java.util.Iterator iterator = ((Root) node).children();
        while (iterator.hasNext()) {
          write((Node) iterator.next());
        }
        writer.writeEndDocument();
      } else
        if (node.type() == XPathNodeType.Element) {
          Element element = (Element) node;
          String s = prefix(element.@namespace());
          writer.writeStartElement(s, element.name(), element.@namespace());
          if (element.hasAttributes()) {
            java.util.Iterator iterator1 = element.attributes();
            while (iterator1.hasNext()) {
              Attribute attribute = (Attribute) iterator1.next();
              s = prefix(attribute.@namespace());
              writer.writeAttributeString(s, attribute.name(), attribute.@namespace(), attribute.value());
            }
          }
          java.util.Iterator iterator2 = element.children();
          while (iterator2.hasNext()) {
            write((Node) iterator2.next());
          }
          writer.writeEndElement();
        } else
          if (node.type() == XPathNodeType.Text) {
            if (((Text) node).cdata()) {
              writer.writeCData(node.value());
            } else {
              writer.writeString(node.value());
            }
          }
    }


    /// <summary>
    /// The empty namespace gets an empty prefix, and a known namespace reuses the manager's prefix.
    /// An unknown namespace gets "ns" plus the counter and is registered, so later uses reuse it.
    /// For example, the first unknown URI gives "ns0" and ipfx becomes 1, and the next gives "ns1".
    /// </summary>
    public virtual String prefix(String @namespace) {
      String s;
      String s_1;
      if (StringImpl.equals(@namespace, (Object) (""))) {
        s_1 = "";
      } else {
        s = nsman.lookupPrefix(@namespace);
        if (s == null) {
          java.lang.StringBuffer stringbuffer = new java.lang.StringBuffer().append("ns");
          int i;
          ipfx = (i = ipfx) + 1;
          s = stringbuffer.append(i).ToString();
          nsman.addNamespace(s, @namespace);
        }
        s_1 = s;
      }
      return s_1;
    }
  };

  /** Implementation of lornevia.xml.XPathNavigator which operates
      on XPathNode navigable structure. */
  public class Navigator : XPathNavigator {
    /// <summary>
    /// The node the cursor is on. Moves replace it, and the tree itself is never changed by the
    /// navigator.
    /// </summary>
    private Node current;
    private XmlNamespaceManager nsman;
    public Navigator(Node node, XmlNamespaceManager nsman) {
      current = node;
      this.nsman = nsman;
    }


    public virtual Node node() {
      return current;
    }

    /// <summary>
    /// Returns the namespace of the topmost node. When that node is a Root, the inherited
    /// Node.namespace gives BLANK.
    /// </summary>
    public override String baseURI() {
      return current.root().@namespace();
    }

    public override bool hasAttributes() {
      int i;
      if (!(current is Element) || !((Element) current).hasAttributes()) {
        i = 0;
      } else {
        i = 1;
      }
      return i != 0;
    }

    public override bool hasChildren() {
      int i;
      if (!(current is ParentNode) || ((ParentNode) current).isEmpty()) {
        i = 0;
      } else {
        i = 1;
      }
      return i != 0;
    }

    /// <summary>
    /// True only for an Element with no children; attributes do not count.
    /// </summary>
    public override bool isEmptyElement() {
      int i;
      if (!(current is Element) || !((Element) current).isEmpty()) {
        i = 0;
      } else {
        i = 1;
      }
      return i != 0;
    }

    public override String localName() {
      return current.name();
    }

    /// <summary>
    /// Always includes the colon, so a node whose prefix is "" gives ":name".
    /// </summary>
    public override String name() {
      return new java.lang.StringBuffer().append(prefix()).append(":").append(current.name()).ToString();
    }

    public override String namespaceURI() {
      return current.@namespace();
    }

    public override XmlNameTable nameTable() {
      return null;
    }

    public override XmlNamespaceManager namespaceManager() {
      return nsman;
    }

    public virtual void namespaceManager(XmlNamespaceManager nsman) {
      this.nsman = nsman;
    }

    public override XPathNodeType nodeType() {
      return current.type();
    }

    /// <summary>
    /// With no manager the prefix is null.
    /// </summary>
    public override String prefix() {
      return nsman == null ? null : nsman.lookupPrefix(current.@namespace());
    }

    public override String value() {
      return current.value();
    }

    public override String xmlLang() {
      return BLANK;
    }

    public override String getAttribute(String localName, String namespaceURI) {
      String s;
      if (current is Element) {
        Attribute attribute = ((Element) current).attribute(localName, namespaceURI);
        s = attribute == null ? BLANK : attribute.value();
      } else {
        s = BLANK;
      }
      return s;
    }

    public override String getNamespace(String name) {
      return nsman.lookupNamespace(name);
    }

    /// <summary>
    /// Takes both the node and the manager from another Navigator. Any other navigator type is
    /// refused and the position does not change.
    /// </summary>
    public override bool moveTo(XPathNavigator other) {
      bool flag;
      if (other is Navigator) {
        current = ((Navigator) other).current;
        nsman = ((Navigator) other).nsman;
        flag = true;
      } else {
        flag = false;
      }
      return flag;
    }

    /// <summary>
    /// Moves to the first sibling in the current node's own list: an attribute goes to the parent's
    /// first attribute, and anything else goes to the first child. Returns false at the top of the
    /// tree.
    /// </summary>
    public override bool moveToFirst() {
      bool flag;
      if (current.parent() != null) {
        current = current is Attribute == false ? current.parent().child(0) : current.parent().attribute(0);
        flag = true;
      } else {
        flag = false;
      }
      return flag;
    }
    public override bool moveToFirstChild() {
      bool flag;
      if (current is ParentNode) {
        ParentNode parentnode = (ParentNode) current;
        if (parentnode.childCount() == 0) {
          flag = false;
        } else {
          current = parentnode.child(0);
          flag = true;
        }
      } else {
        flag = false;
      }
      return flag;
    }

    /// <summary>
    /// IDs are not modelled, so this always fails.
    /// </summary>
    public override bool moveToId(String id) {
      return false;
    }

    /// <summary>
    /// The index comes from indexOf in the list for the node's kind, so attributes step only to
    /// attributes and children only to children. At the last sibling it returns false without
    /// moving.
    /// </summary>
    public override bool moveToNext() {
      if (current.parent() != null) {
        ParentNode parentnode = current.parent();
        int i = parentnode.indexOf(current) + 1;
        if (current is Attribute) {
          if (i < parentnode.attrributeCount()) {
            current = parentnode.attribute(i);
            return true;
          }
        }
        else
          if (i < parentnode.childCount()) {
            current = parentnode.child(i);
            return true;
          }
      }
      return false;
    }

    /// <summary>
    /// Returns false at the first sibling or at the top of the tree, leaving current unchanged.
    /// </summary>
    public override bool moveToPrevious() {
      bool flag;
      if (current.parent() != null) {
        ParentNode parentnode = current.parent();
        int i = parentnode.indexOf(current) - 1;
        if (i < 0) {
          flag = false;
        } else
          if (current is Attribute) {
            current = parentnode.attribute(i);
            flag = true;
          } else {
            current = parentnode.child(i);
            flag = true;
          }
      } else {
        flag = false;
      }
      return flag;
    }

    public override bool moveToAttribute(String localName, String namespaceURI) {
      bool flag;
      if (current is Element) {
        Attribute attribute = ((Element) current).attribute(localName, namespaceURI);
        if (attribute == null) {
          flag = false;
        } else {
          current = attribute;
          flag = true;
        }
      } else {
        flag = false;
      }
      return flag;
    }

    public override bool moveToFirstAttribute() {
      bool flag;
      if (current is Element) {
        Element element = (Element) current;
        if (element.attrributeCount() == 0) {
          flag = false;
        } else {
          current = element.attribute(0);
          flag = true;
        }
      } else {
        flag = false;
      }
      return flag;
    }

    /// <summary>
    /// Steps only from one attribute to the next. Starting on an element it returns false, so use
    /// moveToFirstAttribute first.
    /// </summary>
    public override bool moveToNextAttribute() {
      bool flag;
      if (current.parent() != null) {
        ParentNode parentnode = current.parent();
        int i = parentnode.indexOf(current) + 1;
        if (current is Attribute && i < parentnode.attrributeCount()) {
          current = parentnode.attribute(i);
          flag = true;
        } else {
          flag = false;
        }
      } else {
        flag = false;
      }
      return flag;
    }

    /// <summary>
    /// Namespace nodes are not modelled, so this and the two methods below always return false.
    /// </summary>
    public override bool moveToNamespace(String name) {
      return false;
    }

    public override bool moveToFirstNamespace(XPathNamespaceScope namespaceScope) {
      return false;
    }
    public override bool moveToNextNamespace(XPathNamespaceScope namespaceScope) {
      return false;
    }

    public override bool moveToParent() {
      bool flag;
      if (current.parent() == null) {
        flag = false;
      } else {
        current = current.parent();
        flag = true;
      }
      return flag;
    }

    /// <summary>
    /// Moves to the topmost node, with the same precondition as Node.root.
    /// </summary>
    public override void moveToRoot() {
      current = current.root();
    }

    /// <summary>
    /// Returns a new navigator on the same node and manager. It moves independently of this one but
    /// shares the tree.
    /// </summary>
    public override Object MemberwiseClone() {
      return new Navigator(current, nsman);
    }

    /// <summary>
    /// Compares current nodes by reference, not by structure.
    /// </summary>
    public override bool isSamePosition(XPathNavigator other) {
      bool flag;
      if (other is Navigator) {
        flag = current == ((Navigator) other).current ? true : false;
      } else {
        flag = false;
      }
      return flag;
    }

    /// <summary>
    /// A parent node is written as XML indented by 2 through Writer, using this navigator's manager
    /// or a new one when that is null. Generated prefixes are added to that manager. An IOException
    /// gives its message instead, and any other node gives its value.
    /// </summary>
    public override String ToString() {
      String s;
      if (current is ParentNode) {
        try {
          java.io.StringWriter stringwriter = new java.io.StringWriter();
          XmlWriter xmlWriter = new XmlWriter(stringwriter);
          xmlWriter.setIndentation(2);
          new Writer(xmlWriter, nsman).write(current);
          s = stringwriter.ToString();
        } catch (java.io.IOException ioexception) {
          java.io.IOException e = ioexception;
          s = e.getMessage();
        }
      } else {
        s = value();
      }
      return s;
    }
  };
};
}
