/*
 * Represents an expanded XML name: a local name plus an optional namespace URI, resolved from a
 * prefixed string through an XmlNamespaceManager and its name table. refer only looks names up and
 * returns null when the prefix is unbound or the local name was never interned. The string
 * constructor instead interns the local name and throws on an unbound prefix. Equality compares
 * both parts by reference, so it holds only for names drawn from the same name table; toString
 * maps the namespace back to a prefix for display.
 */
using System;

namespace  lornevia.xml.xpath
{
    /// <summary>  A QName is an immutable data structure consisting of the local part
    /// of a QName and a namespace.
    /// 
    /// </summary>
    public class QName
    {
        public readonly System.String @namespace; // Namespace URI or null.
        public readonly System.String localName;


        private readonly int hashCode;

        public static QName refer(XmlNamespaceManager nsman, System.String qname)
        {
            int i = qname.IndexOf((char)((sbyte)':'));
            // An unprefixed name gets a null namespace; the default namespace is not applied.
            if (i < 0)
            {
                qname = nsman.getNameTable().get(qname);
                if (qname == null)
                    return null;
                return new QName((System.String)null, qname);
            }
            System.String ns = nsman.lookupNamespace(qname.Substring(0, i));
            if (ns == null)
                return null;
            qname = nsman.getNameTable().get(qname.Substring(i + 1));
            if (qname == null)
                return null;
            return new QName(ns, qname);
        }

        public QName(XmlNamespaceManager nsman, System.String qname)
        {
            int i = qname.IndexOf((char)((sbyte)':'));
            if (i < 0)
            {
                this.@namespace = null;
                localName = nsman.getNameTable().add(qname);
            }
            else
            {
                @namespace = nsman.lookupNamespace(nsman.getNameTable().get(qname.Substring(0, i)));
                if (@namespace == null)
                    throw new System.ArgumentException("unresolved prefix");
                localName = nsman.getNameTable().add(qname.Substring(i + 1));
            }
            // Computed once because both fields are readonly; with no namespace the hash is just
            // that of the local name.
            hashCode = localName.GetHashCode() + (@namespace == null ? 0
                                                         : @namespace.GetHashCode() * 37);
        }

        public QName(System.String @namespace, System.String localName)
        {
            this.@namespace = @namespace;
            this.localName = localName;
            hashCode = localName.GetHashCode() + (@namespace == null ? 0
                                                          : @namespace.GetHashCode() * 37);
        }

        public override int GetHashCode()
        {
            return hashCode;
        }

        public override bool Equals(System.Object o)
        {
            if (o is QName)
            {
                QName other = (QName)o;
                // Reference comparison: two QNames built from equal but separately created strings
                // are unequal.
                return (System.Object)localName == (System.Object)other.localName && (System.Object)@namespace == (System.Object)other.@namespace;
            }
            else
            {
                return false;
            }
        }

        public virtual System.String toString(XmlNamespaceManager nsman)
        {
            if (@namespace == null)
                return localName;
            System.String prefix = nsman.lookupPrefix(nsman.getNameTable().get(@namespace));
            if (prefix != null)
                return prefix + ":" + localName;
            // With no prefix in scope the namespace is shown in braces, e.g. namespace urn:x and
            // local name a give {urn:x}:a.
            return "{" + @namespace + "}:" + localName;
        }

    }//-class QName
}//-namespace xml.xpath
