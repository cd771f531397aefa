/*
 * Reads XML into a tree of DataEntity objects: data sets, data nodes and typed attributes. Each
 * static read overload builds a private DataReader and calls doRead, which is not shown; the
 * element-level work is in readEntity. readEntity calls resolveEntityDefinition to find or create
 * the definition for each element, then reads child elements recursively or parses text content
 * with ValueScanner. The resolve step leaves its type and null flag in instance fields, which
 * readEntity uses before reading any child. A RelayImpl wraps the caller's Relay and supplies the
 * id table, text expansion and graft lookup for the whole read.
 */
using cor = com.ms.vjsharp.cor;
using lornevia.xml;
using lornevia.data.dicom;
using lornevia.core;
namespace lornevia.data.model
{
public sealed partial class DataReader
{
 /* . . . . . . . . . . . . . . . . . . . . * Static  * . . . . . . . . . . . .*/
 [cor::JavaThrownExceptions("2;java/text/ParseException;java/io/IOException;")]
 public static DataEntity read(java.io.Reader reader, DataReader.Relay relay, Infospace infospace)
  {
   // Wraps the character stream in an XmlReader so that every overload ends in the XmlReader
   // variant.
   return read(new lornevia.xml.XmlReader(reader), relay, infospace);
  }
 
 [cor::JavaThrownExceptions("2;java/text/ParseException;java/io/IOException;")]
 public static DataEntity read(java.io.Reader reader, Infospace infospace)
  {
   // A null relay is replaced by a default RelayImpl in the constructor.
   return read(reader, null, infospace);
  }
 
 [cor::JavaThrownExceptions("2;java/text/ParseException;java/io/IOException;")]
 public static DataEntity read(java.io.Reader reader, DataReader.Relay relay)
  {
   // A null infospace falls back to the one from ContextBroker in the constructor.
   return read(reader, relay, null);
  }
 
 [cor::JavaThrownExceptions("1;java/text/ParseException;")]
 public static DataEntity read(XmlReader reader, DataReader.Relay relay, Infospace infospace)
  {
   DataReader access;
   DataEntity s;
   // Each call gets its own instance, so the id table, type and null flag are not shared between
   // reads.
   access = new lornevia.data.model.DataReader(reader, relay, infospace);
   s = access.doRead();
   return s;
  }
 
 [cor::JavaThrownExceptions("1;java/text/ParseException;")]
 public static DataEntity read(XmlReader reader, Infospace infospace)
  {
   return read(reader, null, infospace);
  }
 
 [cor::JavaThrownExceptions("1;java/text/ParseException;")]
 public static DataEntity read(XmlReader reader, DataReader.Relay relay)
  {
   return read(reader, relay, null);
  }
 private DataReader(XmlReader reader, DataReader.Relay relay, Infospace infospace)
  { if(reader == null) throw new java.lang.IllegalArgumentException();
    this.reader = reader;
    // A null infospace is allowed and resolves to the context-wide infospace.
    this.infospace = infospace != null ? infospace : lornevia.core.ContextBroker.infospace();
    // The caller's relay is always wrapped, even when null, so later code can call relay methods
    // without null checks.
    this.relay = new RelayImpl(relay);
  }
 
 /* . . . . . . . . . . . . . . .  */
 public interface Relay
 { java.lang.Class root();
   /// <summary>
   /// The map returned here is the id table: readEntity stores every entity that carries an id in
   /// it and looks ids up in it.
   /// </summary>
   java.util.Map scope();
  string expand(AttributeDefinition dad, string value);
  DataSet graft(string token);
 }
 /* . . . . . . . . . . . . */
 public class RelayImpl
 : DataReader.Relay
 { public readonly DataReader.Relay inner;
  /// <summary>
  /// Created once per wrapper. Entities stored in it by one readEntity call are seen by all later
  /// lookups in the same read.
  /// </summary>
  private readonly java.util.Map cb;
  private readonly java.lang.Class cc; 
  public RelayImpl(DataReader.Relay inner)
   { this.inner = inner;
     cb = inner!=null && inner.scope()!=null ? inner.scope() : new java.util.HashMap();
     // When no inner relay gives a root class, the DataReader class itself is used.
     cc = inner!=null && inner.root()!=null ? inner.root() : java.lang.Class.FromType(typeof(DataReader));
   }
  public RelayImpl() : this(null)
   {
   }

  public virtual java.lang.Class root()
   { java.lang.Class s;
     s = cc;
     return s;
   } 
  
  public virtual java.util.Map scope()
   { java.util.Map s;
     s = cb;
     return s;
   } 
  
  public virtual string expand(AttributeDefinition dad, string value)
   { string s;
     // With no inner relay the text is used unchanged.
     s = inner!=null ? inner.expand(dad,value) : value;
     return s;
   } 
  
  public virtual DataSet graft(string token)
   { DataSet s;
     // Only the inner relay decides when one exists. Otherwise getGraft supplies the data set.
     s = inner!=null ? inner.graft(token) : getGraft(token);
     return s;
   } 
 
  [cor::JavaFlags(0x4)]
  public virtual DataSet getGraft(string token)
   { DataSet s;
     // A token found in the id table yields that data set. Any other token is looked up through
     // Preference. Both results are cast to DataSet.
     s = !scope().containsKey(token)
     ? (DataSet)lornevia.util.Preference.getDataEntity(this,null,token)
     : (DataSet)cb.get(token);
     return s;
   } 

 } // DataReader.RelayImpl
 
 /// <summary>
 /// A ParseException whose error offset is always 0.
 /// </summary>
 public class FormatException
 : java.text.ParseException
 { public FormatException(string message)
    : base(message,0)
   {
   }

} // DataReader.FormatException
 
/* ------------ */
 [cor::JavaThrownExceptions("3;java/text/ParseException;lornevia/xml/XmlException;java/io/IOException;")]
 [cor::JavaFlags(0x4)]
 public DataEntity readEntity()
  { DataReader access;
    string id;
    EntityDefinition entityDef;
    DataEntity old;
    DataSet set, data;
    DataSetDefinition dsDef;
    DataEntity entity;
    AttributeDefinition attDef;
    DataAttribute att;
    SequenceAttribute seq;
    access = this;
    // Reads the element under the cursor and everything inside it, leaving the reader on its end
    // tag or on the empty element. The optional id attribute is read first, and the cursor is
    // moved back to the element.
    if(reader.moveToAttribute("id"))
     { id = reader.value();
       reader.moveToElement();
     }
    else
     id = null;
    // This also sets the type and dbnull fields for this element. Both are read below before any
    // recursive call can overwrite them.
    entityDef = access.resolveEntityDefinition();

    if(id!=null)
    { old = (DataEntity)relay.scope().get(id);
      // A repeated id returns the entity read earlier, and the new element's content is skipped.
      // The repeat must use the same definition object.
      if(old != null)
       { if((object)entityDef != (object)old.definition)  throw new FormatException("ID is already associated with a different DataEntity");
         access.skipEntity();
         return old;
       }
    }
         
    if(entityDef is DataSetDefinition)
     { set = null;
       // The graft token is resolved now, but it is merged into the data set only after its
       // children are read.
       if(reader.moveToAttribute("graft"))
        { set = relay.graft(reader.value());
          reader.moveToElement();
        }
        
        dsDef = (DataSetDefinition)entityDef;
        // A definition with a parent gives a DataNode. A top-level one gives a plain DataSet,
        // except for the two reserved names below.
        if(dsDef.getParent()!=null)
          data = new DataNode(dsDef);
        else
         { if(dsDef.getName().Equals("Null")) return null;
           if(dsDef.getName().Equals("Any"))
             throw new FormatException("'Any' is a meta data set definition.");
           data = new DataSet(dsDef);
         }

        // Text, comments and other non-element nodes between children are ignored. The loop ends
        // at this element's end tag or at the end of input.
        if(!reader.isEmptyElement())
         for(;;)
          { if(reader.read())
             { if(reader.nodeType() == lornevia.xml.XmlNodeType.EndElement) break;
               if(reader.nodeType() != lornevia.xml.XmlNodeType.Element) continue;
               entity=access.readEntity();
               // Child attributes are stored in the data set. Child DataNodes are only accepted
               // when this element is itself a DataNode.
               if(entity is DataAttribute)
                { data.set((DataAttribute)entity);
                 continue;
                }
               if(data is DataNode)
                 if(entity==null)
                  { ((DataNode)data).children().add(entity);
                    continue;
                  } 
                 else if(entity is DataNode)
                       { if(entity.localName().Equals("Root"))
                           throw new FormatException("'Root' can not be a child.");
                         ((DataNode)data).children().add(entity);              
                       }
                      else
                        throw new FormatException("Both parent and child must be DataNodes.");
             }
            else 
             break;
          }
       // The id is registered only after all children are read.
       if(id != null) relay.scope().put(id,data);
       if(set != null) data.complete(set);
       return data;
     }
    
    attDef = (AttributeDefinition)entityDef;
    // type holds the code from the element's type attribute, or the definition's own code, as set
    // by resolveEntityDefinition.
    att = infospace.createDataAttribute(attDef,type);   
    // For null="1" any text content is consumed and thrown away, and the attribute gets no value.
    if(dbnull)
     { if(!reader.isEmptyElement()) reader.readString();
       return att;
     }
     
     // An empty element gives an attribute with no items. When zero items are allowed it is marked
     // as holding an empty value instead of a null one.
     if(reader.isEmptyElement())
      { if(att.minOccurs()==0) 
          att.setDBNull(false); // empty attribute means empty value
       return att;
      }
      
    // Children of a sequence must be plain data sets. A DataNode or an attribute child is
    // rejected.
    if(att is SequenceAttribute)
     { if(!reader.isEmptyElement())
        { seq = (SequenceAttribute)att;
          for(;;)
           { if(reader.read())
              { if(reader.nodeType() == lornevia.xml.XmlNodeType.EndElement) break;
                if(reader.nodeType() != lornevia.xml.XmlNodeType.Element) continue;
                entity = access.readEntity();
                if(entity is DataNode || entity is DataAttribute)
                  throw new FormatException("A 'DataSet' expected.");
                seq.add(entity);
              }
             else
              break;
           }
        }
     }
    else
     readAttributeValue(att,relay.expand(attDef,reader.readString()));
     
    if(id != null) relay.scope().put(id,att);
    return att;
  }

 /* ------------*/
 [cor::JavaThrownExceptions("1;java/io/IOException;")]
 private void skipEntity()
  { DataReader access;
    access = this;
    // Recursion consumes nested elements, so the loop stops only at this element's own end tag.
    if(reader.isEmptyElement())
      return;
    for(;;)
     { if(!reader.read()) break;
       if(reader.nodeType()==XmlNodeType.EndElement) break;
       if(reader.nodeType()==XmlNodeType.Element) access.skipEntity();
     }
  }

 /* ------------*/
 [cor::JavaThrownExceptions("1;java/text/ParseException;")]
 public static void readAttributeValue(DataAttribute att, string value)
  { ValueScanner scan;
    ValueRepresentation vr;
    bool trim;
   
    // Type code 1024 takes no value, so the text is not scanned.
    if(att.typeCode() == 1024) return; // null value
    
    scan = new ValueScanner(value);
    // Numeric types read whitespace-separated numbers until only whitespace remains.
    switch(att.typeCode())
     { case 1: // byte
        while(!scan.isEOS()) ((ByteAttribute)att).add(scan.getInt());
        return;
       case 2: // short
       case 4: // unsigned short
        while(!scan.isEOS()) ((ShortAttribute)att).add(scan.getInt());
        return;
       case 8: // int
       case 16: // unsigned int
        while(!scan.isEOS()) ((IntAttribute)att).add((int)scan.getLong());
        return;
       case 64: // float
        while(!scan.isEOS()) ((FloatAttribute)att).add(scan.getDouble());
        return;
       case 128: // double
        while(!scan.isEOS()) ((DoubleAttribute)att).add(scan.getDouble());
        return;
       case 256: // string
        break;
       default:
        return;
    }

    vr = att.definition().getValueRepresentation();
    // Trimming applies only when the value representation preserves neither all spaces nor leading
    // spaces.
    trim = !vr.preservesSpaces() && !vr.preservesLeadingSpaces(); 
    // isEOSPos does not skip whitespace, so spaces stay part of string items. With a max count
    // above 1, backslashes split the text into items.
    while(!scan.isEOSPos())
     { string item=scan.getString(att.definition().getMaxOccurs());
       att.add(trim ? item.Trim()
                    : item
              );    
      }
  }
 /* ------------*/
 [cor::JavaThrownExceptions("1;java/text/ParseException;")]
 private EntityDefinition resolveEntityDefinition()
  { DataSetDefinition dDef;
    // Maps the current element to an EntityDefinition, or creates and registers a new one in the
    // infoset.
    AttributeDefinition attDef;
    Infoset infoset;
    string name, ns;
    int tag; int[] occurs;
    bool isBase; 
    DataSetDefinition baseDef, parentDef;
    BasicDataSetDefinition newDef;
    EntityDefinition result;
    // Reset for each element so that values from an earlier element don't carry over.
    type = 0;
    dbnull = false;
    name = reader.localName();
    ns = reader.@namespace();
    // The element's namespace picks the infoset. An unknown namespace is loaded through the
    // infospace, and the read fails if that also gives null.
    infoset = infospace.get(ns);
    if(infoset==null)
     { // Load it!
      infoset = infospace.loadInfoset(reader.prefix(), ns);
      if(infoset == null)
       { throw new FormatException("Unresolved namespace.");
       }
     }
  
    // A tag attribute forces the attribute path and a base attribute forces the data set path.
    // Without either, the name must match exactly one kind of definition.
    if(reader.moveToAttribute("tag"))
     { dDef = null;
       attDef = infoset.getAttributeDefinition(name); 
       reader.moveToElement();
       isBase = false;
     }
    else if(reader.moveToAttribute("base")) 
     { dDef = infoset.getDataSetDefinition(name); 
       attDef = null; 
       reader.moveToElement();
       isBase = true;
     }
    else
     { attDef = infoset.getAttributeDefinition(name); 
       dDef = infoset.getDataSetDefinition(name);
       if(attDef != null)
        { if(dDef != null) 
           throw new FormatException("Ambiguous reference ("+name+"): " + "AD[" + attDef + "] ED[" + dDef + "]");   
          isBase = false;
        }
       else if(dDef != null)
        isBase = true;
       else
        { throw new FormatException("Unresolved reference ("+name+")");   
        }
     }
 

   if(isBase) // Infoset definition
     { 
         baseDef = null;
         parentDef = null;
         // base and parent names are looked up in this infoset first, then in the whole infospace.
         if(reader.moveToAttribute("base"))
           { string baseName;
            baseName = reader.value();
            baseDef = infoset.getDataSetDefinition(baseName);
            if(baseDef == null) baseDef=infospace.getDataSetDefinition(baseName);
            reader.moveToElement();
            if(baseDef == null)
               throw new FormatException("Undefined 'base'.");
           } 
         if(reader.moveToAttribute("parent"))
           { string parentName;
             parentName = reader.value();
             parentDef = infoset.getDataSetDefinition(parentName);
             if(parentDef == null) parentDef=infospace.getDataSetDefinition(parentName);
             reader.moveToElement();
             if(parentDef == null)
               throw new FormatException("Undefined 'parent'.");
           } 
       // An existing definition is kept, but any base or parent given must be the same objects it
       // already has.
       if(dDef != null)
         { if(reader.moveToAttribute("base"))
            { reader.moveToElement();
              if(baseDef != dDef.getBase())
                throw new FormatException("Wrong 'base' name.");
            }
           if(reader.moveToAttribute("parent"))
            { reader.moveToElement();
              if(parentDef != dDef.getParent())
               throw new FormatException("Wrong 'parent' name.");
            }           
           result = dDef;
         }
       else
        {
         // An unknown data set name with a base attribute defines a new data set in the infoset,
         // so later elements with that name resolve to it.
         newDef = new BasicDataSetDefinition(infoset, name);
         newDef.setBase(baseDef);
         newDef.setParent(parentDef);
         infoset.add(newDef);
         result = newDef;
        }
      }
    else // Rich attribute
      { 
       tag = 0;
       occurs = null;
       // The finally block returns the cursor to the element when a parse of an attribute value
       // throws while the reader still sits on that attribute.
       try
        { if(reader.moveToAttribute("vr"))
            throw new FormatException("'vr' is not allowed");
          
          if(reader.moveToAttribute("tag"))
             tag = InfosetReader.parseTag(reader.value());
                          
         if(reader.moveToAttribute("type"))
             { type = InfosetReader.parseType(reader.value());
               if(type == 0)
                 throw new FormatException("'type' is unknown");
             } 
           if(reader.moveToAttribute("occurs"))
             occurs = InfosetReader.parseOccurs(reader.value());
          if(reader.moveToAttribute("null"))
             dbnull = "1".Equals(reader.value());
         }
       finally
        { if(reader.nodeType()==XmlNodeType.Attribute) // something happened
             reader.moveToElement();
        }
      // For a known definition, each attribute given must match it. A tag of 0 skips the tag
      // check.
      if(attDef != null) // standard definition / reference
        { if(tag != 0 &&
             attDef.getTag() != tag
            ) // allow tag == 0 for the 'unpredictable' tags
             throw new FormatException("'tag' mismatch.");
          if(type != 0 &&
             !attDef.isCompatibleWith(type)
            ) throw new FormatException("'type' mismatch.");
          if(occurs != null &&
             attDef.getMinOccurs() != occurs[0] 
            ) throw new FormatException("'MinOccurs' mismatch.");
          if(occurs != null &&
             attDef.getMaxOccurs() != occurs[1]
            ) throw new FormatException("'MaxOccurs' mismatch.");
          if(type == 0) type = attDef.getTypeCode();
          result = attDef;
        }
      else
        {
         // A new attribute definition needs a type. Without a tag it gets a fixed default tag. It
         // is registered only if validate succeeds.
         if(type==0) throw new FormatException("'type' is not specified");
         attDef = new AttributeDefinition(infoset);
         attDef.setName(name);
         attDef.setTag(tag!=0 ? tag : -2147418112);
         attDef.setTypeCode(type);
         if(occurs != null)
           { attDef.setMinOccurs(occurs[0]);
             attDef.setMaxOccurs(occurs[1]);
           }
         if(!attDef.validate())
            throw new FormatException("Invalid attribute definition");
         infoset.add(attDef);
         result = attDef;
        }
     }      
   return result;
}

   private readonly XmlReader reader;
   private readonly Infospace infospace;
   private readonly RelayImpl relay;
   /// <summary>
   /// Set by resolveEntityDefinition and read by readEntity for the same element: the type code,
   /// and whether null="1" was given.
   /// </summary>
   private int type;
   private bool dbnull;
/* ============================================================================ */
  public static string[] fromXmlString(string src, int maxCount)
   { string[] result;
     java.util.ArrayList list;
     ValueScanner scan;
     int count;
     string item;
     // Null or empty input gives an empty array instead of one empty item.
     if(src == null || src.Length==0) return new string[0];
     list = new java.util.ArrayList();
     scan = new ValueScanner(src);
     // Example with maxCount 2: "a\b" gives "a" and "b". "a\" gives "a" and then "", through the
     // trailing-empty flag in ValueScanner.
     while(!scan.isEOSPos())
       { item = scan.getString(maxCount);
         list.add(item);
       }
     count = list.size();
     result = new string[count];
     result = (string[])list.toArray(result);
     return result;  
   }
#region ValueScanner
 /// <summary>
 /// A cursor over one string that reads numbers and backslash-separated strings. EOS is returned
 /// once the position passes the end.
 /// </summary>
 [cor::JavaFlags(0x3A)]
 private sealed class ValueScanner
  { public const char EOS = '\uE000';
    private string stream;
    private int pos;
    private string value;
    private java.lang.StringBuffer buffer;
    /// <summary>
    /// Set when a backslash is the last character, so that one more empty item is reported before
    /// the end.
    /// </summary>
    private bool hasEmptyLastValue;
    private static bool isHexDigit(char digit)
     { return "0123456789abcdef".IndexOf(java.lang.Character.toLowerCase(digit)) >= 0 ? true : false; 
     }

   public ValueScanner(string input)
    { hasEmptyLastValue = false;
      value = "";
      stream = input;
      pos = 0;
   }
 
   public char peekChar()
    { return pos < stream.Length ? stream[pos] : EOS;
    }
   [cor::JavaFlags(0x0)]
   public char getChar()
    { return pos < stream.Length ? stream[pos++] : EOS;
    }
  [cor::JavaFlags(0x0)]
   public void skipWhiteSpaces()
    { while(java.lang.Character.isWhitespace(peekChar())) pos++;
    }

  public bool isEOS()
   { skipWhiteSpaces();
     return (peekChar() == EOS);
   }

   public bool isEOSPos()
   { return (hasEmptyLastValue ? false : peekChar() == EOS);
   }
   public string getString(int maxCount)
    { char next;
      // The buffer is reused between calls. A pending trailing empty item is returned before
      // anything more is read.
      if(buffer == null) 
          buffer = new java.lang.StringBuffer();
        else
          buffer.setLength(0);
      if(hasEmptyLastValue)
       { hasEmptyLastValue = false;
         return "";
       } 
      for(;;)
        { next = getChar();
          if(next==EOS) break;
          // With a max count of 1 or less, the backslash is kept as an ordinary character and the
          // whole rest of the text is one item.
          if(maxCount>1 && next==0x5C) // backslash 
            { hasEmptyLastValue = isEOSPos();
              break;
            }
          buffer.append(next);
        } 

       return buffer.ToString();
    }
    [cor::JavaThrownExceptions("1;java/text/ParseException;")]
    public int parseInt()
     { int start;
       
       // Sets value to the digits found and returns their radix: "0x1F" gives "1F" and 16, and
       // "-12" gives "-12" and 10.
       char s;
       value = "";
       skipWhiteSpaces();    
       start = pos; s=getChar();
         
       if(s == '-') 
        { s = getChar();
         
        } else if(s == '0' &&
                  java.lang.Character.toLowerCase(peekChar()) == 'x')
        { getChar();
          start = pos;
          while(isHexDigit(peekChar())) pos++;
          value = stream.Substring(start,pos-start);
          return 16;
        }
       
       // Anything that does not start with a digit, after an optional minus, is a parse error.
       if(!java.lang.Character.isDigit(s))
          throw new lornevia.data.model.DataReader.FormatException("");
       
       while(java.lang.Character.isDigit(peekChar())) pos++;
       
       value = stream.Substring(start,pos-start);
      return 10;
     } 
   
    [cor::JavaThrownExceptions("1;java/text/ParseException;")]
    public int getInt()
     { int radix;
       // Integer.parseInt throws NumberFormatException when the digits exceed the int range.
       radix = parseInt();
       return java.lang.Integer.parseInt(value,radix);  
      }
     
    [cor::JavaThrownExceptions("1;java/text/ParseException;")]
    public long getLong()
     { int radix;
       radix = parseInt();
       return java.lang.Long.parseLong(value,radix);  
      }
       
    public double getDouble()
     { int start;
       // Takes the next run of non-whitespace characters and leaves sign and format checks to
       // Double.parseDouble.
       skipWhiteSpaces();
       start = pos;
       while(peekChar() != EOS && 
             !java.lang.Character.isWhitespace(peekChar())
            ) pos++;     
       return java.lang.Double.parseDouble(stream.Substring(start,pos-start)); 
     }
  } // DataReader.ValueScanner
#endregion ValueScanner
}
} // namespace lornevia.data.model
