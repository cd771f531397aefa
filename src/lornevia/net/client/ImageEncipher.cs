/*
 * Translates between query items and attributes of a DICOM image data set, keyed by each item's
 * integer tag. Reading goes through value, which renders the attribute as XML text, and writing
 * goes through decode, which parses text into a new attribute; an item with a negative tag has no
 * attribute and is answered with its default or skipped.
 */
namespace lornevia.net.client
{
	using java.io;
	using java.lang;
	using System = global::System;
	using java.text;
	using java.util;
	
	using com.ms.vjsharp.lang;

	using lornevia.core;
	using lornevia.data;
	using lornevia.data.dicom;
	using lornevia.data.model;
	using lornevia.net.util.codecs;
	
	public class ImageEncipher : SerializableQueryCodec
	{
		public ImageEncipher(Reader reader)
			: base(reader)
		{
		}

		/// <summary>
		/// Virtual so a subclass can change how value finds an attribute; here it is a plain tag
		/// lookup that may return null.
		/// </summary>
		public virtual DataAttribute get(DataSet source, int tag)
		{
			DataAttribute item = source.get(tag);

			return item;
		}

		/// <summary>
		/// The map is not used; every container is a new image data set from the current infospace.
		/// </summary>
		public sealed override object newContainer(Map map)
		{
			return ContextBroker.infospace().createDataSet(Dicom.Image);
		}

		public sealed override System.String value(object state, TaggedQueryCodec.Item item)
		{
			if ((item.tag < 0))
				return item.defval!=null?item.defval:null;

			DataAttribute attr = this.get((DataSet) state, item.tag);
			return (attr!=null? attr.toXmlString():null);
		}

		public sealed override void  decode(object state, TaggedQueryCodec.Item item, System.String value) 
		{
			if ((item.tag < 0))
				return ;

            var host = ((DataSet)state);
			// The attribute is stored even when value is null, so the tag becomes present without
			// a parsed value.
			DataAttribute attr = this.infospace().createDataAttribute(item.tag);

			if (value != null)
			{
				DataReader.readAttributeValue(attr, value);
			}

			host.set(attr);
		}

		/// <summary>Items name their tags in hexadecimal, so a namespace binds nothing here.</summary>
		public override void bind(System.String prefix, System.String uri)
		{
		}

		private Infospace infospace()
		{
			return ContextBroker.infospace();
		}
	}
}
