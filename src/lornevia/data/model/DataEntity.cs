using java.io;
using java.lang;
using java.text;
using java.util;
using java.util.concurrent.atomic;
using lornevia.xml.xpath;

namespace lornevia.data.model
{
	//------no-idl-------

	/**
	 * Base abstract for all data entities.
	 *
	 * @see lornevia.data.model.DataSet
	 * @see lornevia.data.model.DataAttribute
	 * @see lornevia.data.model.DataNamed
	 * @see lornevia.xml.dom.DataDOM
	 *
	 * @since LorneVia 1.0, Schema 1.0
	 **/

	public abstract class DataEntity : AbstractDataEntity, System.ICloneable, XPathNavigable
	{
		/// <summary>
		/// The values must match the positions in domain; parse and fromIntValue search that array
		/// linearly.
		/// </summary>
		public sealed class Property : lornevia.util.IntEnum
		{
			public static readonly Property none = new Property("none", 0);
			public static readonly Property ID = new Property("ID", 1);
			public static readonly Property entity = new Property("entity", 2);
			public static readonly Property @base = new Property("base", 3);
			public static readonly Property parent = new Property("parent", 4);
			public static readonly Property tag = new Property("tag", 5);
			public static readonly Property occurs = new Property("occurs", 6);
			public static readonly Property type = new Property("type", 7);
			public static readonly Property vr = new Property("vr", 8);

			/// <summary>
			/// Count must equal the length of domain.
			/// </summary>
			public const int Count = 9;

			private static readonly Property[] domain =
			{
				none, ID, entity, @base, parent, tag, occurs, type, vr
			};

			private Property(string name, int value) : base(name, value)
			{
			}

			public static Property parse(string format)
			{
				for (int i = 0; i < domain.Length; i++)
				{
					if (domain[i].ToString().Equals(format))
					{
						return domain[i];
					}
				}

				// An unknown name raises a ParseException at offset 0, naming the Property class.
				throw new ParseException(Class.FromType(typeof(Property)).getName(), 0);
			}

			public static Property fromIntValue(int value)
			{
				for (int i = 0; i < domain.Length; i++)
				{
					if (domain[i].intValue() == value)
					{
						return domain[i];
					}
				}

				// Any value outside 0..8 is rejected.
				throw new IllegalArgumentException();
			}
		}


		public interface TraverseHandler
		{
			object handle(DataEntity entity, object relay, List/*<DataEntity>*/ path);
		}



		/// <summary>
		/// A shared sentinel. Handlers compare against this instance; another Integer(1) is not the
		/// same object.
		/// </summary>
		public static readonly object Backtrack = new Integer(1);



		/// <summary>
		/// Shared by all entities in the process. incrementAndGet keeps ordinals unique when
		/// entities are built on several threads.
		/// </summary>
		private static AtomicLong counter = new AtomicLong();



		public readonly EntityDefinition definition;


		/// <summary>
		/// Assigned once in the constructor, so a clone made by MemberwiseClone keeps the ordinal
		/// of its source.
		/// </summary>
		private readonly long bw;




		public DataEntity(EntityDefinition definition)
		{
			// Every accessor below dereferences definition, so a null definition is rejected up
			// front.
			if (definition == null)
			{
				throw new IllegalArgumentException();
			}

			this.definition = definition;
			// The first entity gets 1, and later entities always get a larger value, so ordinals
			// give creation order.
			bw = counter.incrementAndGet();
		}


		public virtual string localName()
		{
			return definition.getName();
		}

		public virtual string LocalName
		{
			get
			{
				return localName();
			}
		}


		public virtual string @namespace()
		{
			return definition.getInfoset().getNamespace();
		}

		public virtual string Namespace
		{
			get
			{
				return @namespace();
			}
		}



		public virtual string name()
		{
			return definition.getQName();
		}

		public virtual string Name
		{
			get
			{
				return name();
			}
		}


		public virtual EntityDefinition entityDefinition()
		{
			return definition;
		}

		public virtual EntityDefinition EntityDefinition
		{
			get
			{
				return entityDefinition();
			}
		}



		public virtual Infoset infoset()
		{
			return definition.getInfoset();
		}


		public virtual Infoset Infoset
		{
			get
			{
				return infoset();
			}
		}



		public virtual Infospace infospace()
		{
			return infoset().getInfospace();
		}

		public virtual Infospace Infospace
		{
			get
			{
				return infospace();
			}
		}



		/**
		 * Returns the "ordinal" or BirthWeight of this entity. Ordinal
		 * numbers are incremental for each object created during 
		 * the same runtime lifecycle.
		 */
		public virtual long ordinal()
		{
			return bw;
		}

		public virtual long Ordinal
		{
			get
			{
				return ordinal();
			}
		}


		public virtual DataNavigator navigator()
		{
			return new DataNavigator(this);
		}

		public virtual DataNavigator Navigator
		{
			get
			{
				return navigator();
			}
		}


		public virtual XPathNavigator createNavigator()
		{
			return new DataNavigator(this);
		}


		/**
		 * Selects the entities that an XPath query finds from this entity,
		 * in document order; the prefixes are those of the infospace.
		 *
		 * @see lornevia.data.model.XPathEngine#select
		 **/
		public virtual DataEntity[] select(XPathExpression xpath)
		{
			List list = XPathEngine.select(this, xpath);
			DataEntity[] entities = new DataEntity[list.size()];

			for (int i = 0; i < entities.Length; i++)
			{
				entities[i] = (DataEntity)list.get(i);
			}
			return entities;
		}

		/**
		 * Compiles an XPath query for this entity's data model, with the functions,
		 * variables and prefixes of the given context.
		 **/
		public virtual XPathExpression compile(string xpath, XPathContext context)
		{
			return XPathEngine.compile(this, xpath, context);
		}

		/**
		 * Evaluates a compiled query from this entity: the selected entities as a
		 * list, or the string, number or boolean it gives.
		 **/
		public virtual object evaluate(XPathExpression xpath)
		{
			return XPathEngine.evaluate(this, xpath);
		}

		public virtual DataEntity[] select(string xpath)
		{
			List list = XPathEngine.select(this, xpath);
			DataEntity[] entities = new DataEntity[list == null ? 0 : list.size()];

			for (int i = 0; i < entities.Length; i++)
			{
				entities[i] = (DataEntity)list.get(i);
			}
			return entities;
		}


		/**
		 * Reads a data entity from a text reader. The reader must provide an 
		 * accurate <code>FormatTextEditor</code>. Optionally with a relay 
		 * delegate for extra processing during the iterative consumption,
		 * and an inforpace that can be used as a resolver for namespaces.
		 *
		 * @see lornevia.text.FormatTextEditor
		 * @see lornevia.text.InputRelay
		 * @see lornevia.data.model.Infospace
		 * @see lornevia.data.model.DataReader
		 **/
		public static DataEntity fromReader(
		   Reader textReader, DataReader.Relay relay, Infospace infospace)
		{
			return DataReader.read(textReader, relay, infospace);
		}

		public static DataEntity fromReader(
			Reader textReader, DataReader.Relay relay)
		{
			return DataReader.read(textReader, relay, null);
		}

		public static DataEntity fromReader(
			Reader textReader, Infospace infospace)
		{
			// A null relay is passed, so this matches the three-argument overload with no relay.
			return fromReader(textReader, null, infospace);
		}


		public static DataEntity fromReader(
			Reader textReader)
		{
			return DataReader.read(textReader, null, null);
		}


		public static DataEntity fromString(string str, DataReader.Relay relay)
		{
			return DataReader.read(new StringReader(str), relay, null);
		}

		public static DataEntity fromString(string str)
		{
			return DataReader.read(new StringReader(str), null, null);
		}



		/**
		 * Traverse the entity recursively, <br>applying its tree branches to a
		 * traverse handler. The purpose of the mechanism is to acquire access to
		 * all entities which correspond to a particular XPath query/matching or
		 * what ever condition which may be desirable to resolve.<br> The object relay
		 * is a typical accumulator to be filled b y the recieving hander... 
		 * To interrupt the process the handler should return <code>Backtrack</code
		 * which will cause the recursion to terminate.
		 *
		 * @param handler The traverse handger object
		 * @param relay The accumulator channel of the traverse
		 * @since 1.3
		 **/
		public virtual object traverse(TraverseHandler handler, object relay)
		{
			// Each call starts with a fresh empty ancestry path.
			return traverse(handler, relay, new LinkedList());
		}


		/**
		 * Traverses the tree branching down, starting with this entity.<br>
		 * The handler is invoked on this entity and recursively a long with
		 * it proceeds with subsequent data sets and attributes in a complete 
		 * depth first manner.The path is maintained to express the ancestry of
		 * each entity being traversed.<br>
		 * If the handler object returns a non null result, the traverse is
		 * interrupted and the result (object)is returned.<br>
		 * If the intended result is from the depth of the traversal that means
		 * the handler should simply return a value to the effect of:
		 * return entity
		 * when the targeted entity has been reached.
		 * In traversals were the value will be a collected list, 
		 * the approach would have to be based on a prior data entity and the value of 
		 * the handler should be null (to continue to process all entities). 
		 * @see lornevia.brander.query.Query
		 **/
		public abstract object traverse(TraverseHandler handler, object relay, List/*<DataEntity>*/ path);



		public override string ToString()
		{
			// The prefix is resolved through the infospace, so ToString fails if the infoset has
			// no infospace.
			StringBuffer buf = new StringBuffer(infospace().getPrefix(@namespace()));

			buf.append(':');
			buf.append(localName());

			buf.append('[');
			buf.append(com.ms.vjsharp.lang.ObjectImpl.getClass(this).getName());
			buf.append('@');
			// The ordinal is shown in hex. For example, ordinal 255 renders as "ff", giving
			// "p:name[Class@ff]".
			buf.append(Long.toHexString(bw));
			buf.append(']');

			return buf.ToString();
		}


		public abstract bool contains(object value);

		public abstract new object MemberwiseClone();

		object System.ICloneable.Clone()
		{
			return MemberwiseClone();
		}

		public abstract DataEntity copy();

		public abstract string toXmlString();
	}
}
