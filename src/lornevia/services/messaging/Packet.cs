/*
 * Packet creates packet data sets and checks them against their definitions. validate walks the
 * model's attributes and tests presence and DB NULL against two bit masks keyed by mandatoriness.
 * It then recurses into sequences, first those the model names and then any others the data set
 * holds. Each sequence item must match one of the nested definitions the sequence allows, and is
 * then validated against its own definition. The first violation stops the walk with a
 * ParseException at offset 0. The nested Query, Respond, Complete, Suspend, Resume and Ack classes
 * each supply their own definition and tags.
 */
namespace lornevia.services.messaging
{
    using System;
    using com.ms.vjsharp.cor;
    using lornevia.util;
    using lornevia.xml;
    using lornevia.data.model;

    /// <summary>
    /// Packet holds the source tag, the factory for packet data sets and the validation of a data
    /// set against its definition.
    /// </summary>
    public class Packet
    {
        /// <summary>
        /// The source tag sits on Packet itself, so Envelope reads it as Packet.source, not through
        /// Message.
        /// </summary>
        public new static readonly int source = Bus.tag("source");
        /// <summary>
        /// Bits are set for _1 and _2. An attribute whose mandatoriness is one of these must be
        /// present.
        /// </summary>
        static readonly int maskIsMandatory = (1 << lornevia.data.dicom.Mandatoriness._1.intValue()) | (1 << lornevia.data.dicom.Mandatoriness._2.intValue());
        /// <summary>
        /// Bits are set for _, _2, _2C and _3. _2 is in both masks, so such an attribute must be
        /// present but may hold DB NULL. _1 must be present and non-null.
        /// </summary>
        static readonly int maskCanBeNull = (1 << lornevia.data.dicom.Mandatoriness._.intValue()) | (1 << lornevia.data.dicom.Mandatoriness._2.intValue()) | (1 << lornevia.data.dicom.Mandatoriness._2C.intValue()) | (1 << lornevia.data.dicom.Mandatoriness._3.intValue());
        [JavaFlags(12)]
        public static DataSet create(DataSetDefinition def)
        {
            // The data set is created in the bus infoset from the given definition.
            return Bus.infoset.createDataSet(def);
        }
        [JavaThrownExceptions("1;java/text/ParseException;")]
        public static void validate(DataSet data)
        {
            // With no model given, the data set is checked against its own definition.
            validate(data, data.definition());
        }
        [JavaThrownExceptions("1;java/text/ParseException;")]
        public static void validate(DataSet data, DataSetDefinition model)
        {
            // A null model falls back to the data set's own definition, so both overloads behave
            // the same in that case.
            if (model == null) model = data.definition();
            // This set records the sequences already validated in the first pass.
            java.util.Set nested = new java.util.HashSet();
            java.util.Iterator i = model.iterator();
            while (i.hasNext())
            {
                ModuleAttributeDefinition mad = (ModuleAttributeDefinition)i.next();
                AttributeDefinition attDef = mad.getAttributeDefinition();
                // The attribute is looked up by the tag of the model's definition. A null result
                // means the data set lacks it.
                DataAttribute attr = data.get(attDef.getTag()); 
                // An absent attribute is an error only when its mandatoriness is flagged in the
                // mandatory mask; a present one holding DB NULL is an error unless the can-be-null
                // mask allows it.
                if (attr == null)
                {
                    // The message reads as prefix:name followed by the reason, built by qname.
                    if (isMandatory(mad)) throw new java.text.ParseException(qname(attDef) + " is a mandatory attribute", 0);
                }
                else if (attr.isDBNull() && !canBeNull(mad)) throw new java.text.ParseException(qname(attDef) + " can't be NULL", 0);
                // Sequences named by the model are checked here and recorded, so the second pass
                // does not check them again.
                if (attr is SequenceAttribute)
                {
                    // A null attr fails the type test, so absent optional attributes skip this
                    // step.
                    validate((SequenceAttribute)attr);
                    nested.add(attr);
                }
            }
            // This second pass also checks sequences that the model does not list.
            java.util.Iterator j = data.iterator();
            while (j.hasNext())
            {
                DataAttribute attr = (DataAttribute)j.next();
                // Sequences already recorded in nested are skipped, so none is validated twice.
                if (attr is SequenceAttribute && !nested.contains(attr)) validate((SequenceAttribute)attr);
            }
        }

        [JavaThrownExceptions("1;java/text/ParseException;")]
        static void validate(SequenceAttribute att)
        {
            // The sequence's own definition lists which item definitions it accepts.
            AttributeDefinition def = att.definition();
            java.util.Iterator i = att.iterator();
            while (i.hasNext())
            {
                // Every item of a sequence is expected to be a DataSet; any other type fails the
                // cast.
                DataSet o = (DataSet)i.next();
                // Each item must have one of the definitions the sequence allows, and its own
                // attributes are then checked recursively.
                if (!belongs(def, o.definition())) throw new java.text.ParseException(qname(def) + " can't contain " + o.name(), 0);
                // Each item is checked against its own definition, and its nested sequences are
                // checked in turn, to any depth.
                validate(o, o.definition());
            }
        }

        static bool belongs(AttributeDefinition dad, DataSetDefinition dsd)
        {
            // The definitions accepted as items come from the sequence's attribute definition.
            DataSetDefinition[] nested = dad.getNestedDataSetDefinitions();
            // A sequence that declares no nested definitions accepts items of any definition.
            if (nested.Length == 0) return true;
            // Definitions are compared by reference, so an equal but separate definition object
            // does not match.
            for (int i = 0; i < nested.Length; i++) if (nested[i] == dsd) return true;
            return false;
        }

        static bool isMandatory(ModuleAttributeDefinition mad)
        {
            // Each mandatoriness value selects one bit: a value of 2 tests bit 1 << 2 = 4 of the
            // mask.
            return (maskIsMandatory & 1 << mad.getMandatoriness().intValue()) == 0 ? false : true;
        }

        static bool canBeNull(ModuleAttributeDefinition mad)
        {
            return (maskCanBeNull & 1 << mad.getMandatoriness().intValue()) == 0 ? false : true;
        }

        /// <summary>
        /// For example, an infoset registered with prefix p and a definition named x give p:x.
        /// </summary>
        public static string qname(EntityDefinition edf)
        {
            Infoset infoset;
            // The qualified name takes the form prefix:name, where the prefix is the one the
            // infospace registers for the definition's infoset; a null definition gives null.
            return edf == null ? null : (infoset = edf.getInfoset()).getInfospace().getPrefix(infoset) + ":" + edf.getName();
        }
        public Packet()
        {
        }
        
        #region Query

        /// <summary>
        /// Query adds the query tag on top of the source tag.
        /// </summary>
        [JavaFlags(41)]
        public class Query : Packet
        {
            public new static readonly DataSetDefinition def = Bus.def("Query");
            public new static readonly int query = Bus.tag("query");
            public Query()
                : base()
            {
            }
        }

        #endregion

        #region Respond

        /// <summary>
        /// Respond carries text, number, bool and set tags for the reply values.
        /// </summary>
        [JavaFlags(41)]
        public class Respond : Packet
        {
            public new static readonly DataSetDefinition def = Bus.def("Respond");
            public new static readonly int text = Bus.tag("text");
            public new static readonly int number = Bus.tag("number");
            public new static readonly int @bool = Bus.tag("bool");
            public new static readonly int set = Bus.tag("set");
            public Respond()
                : base()
            {
            }
            
            #region Set
            /// <summary>
            /// Set is not a Packet. It only holds the Set definition used for set values.
            /// </summary>
            [JavaFlags(41)]
            public class Set
            {
                public new static readonly DataSetDefinition def = Bus.def("Set");
                public Set()
                {
                }
                
                [JavaFlags(4227077)]
                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public virtual Object MemberwiseClone()
                {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this); Object result = base.MemberwiseClone();
                    return result;
                }
                
                [JavaFlags(4227073)]
                public override string ToString()
                {
                    return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                }
            }
            #endregion
        }

        #endregion

        #region Complete

        /// <summary>
        /// Complete, Suspend, Resume and Ack each carry a refid tag, and Suspend also has delay.
        /// </summary>
        [JavaFlags(41)]
        public class Complete : Packet
        {
            public new static readonly DataSetDefinition def = Bus.def("Complete");
            public new static readonly int refid = Bus.tag("refid");
            public Complete()
                : base()
            {
            }
        }

        #endregion

        #region Suspend

        [JavaFlags(41)]
        public class Suspend : Packet
        {
            public new static readonly DataSetDefinition def = Bus.def("Suspend");
            public new static readonly int delay = Bus.tag("delay");
            public new static readonly int refid = Bus.tag("refid");
            public Suspend()
                : base()
            {
            }
        }

        #endregion

        #region Resume

        [JavaFlags(41)]
        public class Resume : Packet
        {
            public new static readonly DataSetDefinition def = Bus.def("Resume");
            public new static readonly int refid = Bus.tag("refid");
            public Resume()
                : base()
            {
            }
        }

        #endregion

        #region Ack

        [JavaFlags(41)]
        public class Ack : Packet
        {
            public new static readonly DataSetDefinition def = Bus.def("Ack");
            public new static readonly int refid = Bus.tag("refid");
            public Ack()
                : base()
            {
            }
        }

        #endregion
        /// <summary>
        /// As in the enums, the ObjectImpl.clone result is discarded, and the base shallow copy is
        /// returned.
        /// </summary>
        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this); Object result = base.MemberwiseClone();
            return result;
        }
        /// <summary>
        /// ToString goes through ObjectImpl.jloToString, not a custom format.
        /// </summary>
        [JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
