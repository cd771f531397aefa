/*
 * Builds worklist find requests from a map of attribute tags to match values. setKey stores a
 * value only for tags the infospace defines, and reset clears them all. addKeys copies every
 * stored pair onto an outgoing command. The parameterless find overloads pass a null first
 * argument, and releasing the association defaults to true.
 */
using com.ms.vjsharp;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;
using System;

namespace lornevia.data.dicom
{
	public partial class DcmMWLSCU:DcmSCU
	{
		public const System.String SOPCLASS_MWL_FIND = "1.2.840.10008.5.1.4.31";
		private java.util.HashMap keys;
		private int maxResults;

		public DcmMWLSCU() : this(null) 
		{
		
		}

		public DcmMWLSCU(DicomContext ctx) : base(ctx, "MWLSCU") 
		{
			keys = new java.util.HashMap();
			maxResults = 0;
		}

		public virtual DcmOperationResult find() 
		{
			return find(null, true);
		}

		public virtual DcmOperationResult find(bool releaseOnCompletion) 
		{
			return find(null, releaseOnCompletion);
		}

		public virtual void  setKey(int tag, System.Object value)
		{
			System.Object tagKey = new java.lang.Integer(tag);
			AttributeDefinition attributeDefinition = ContextBroker.infospace().getAttributeDefinition(tag);
			// Tags with no attribute definition are dropped without any error.
			if(attributeDefinition == null) 
			{
				return;
			}

			if (keys.containsKey(tagKey))
			{
				System.Object oldKey = keys.@get(tagKey);
				keys.remove(oldKey);
			}

			keys.put(new java.lang.Integer(tag), value);
		}

		public virtual void  reset()
		{
			keys.clear();
		}

		private void  addKeys(DcmMsgDimse cmd)
		{
			java.util.Iterator it = keys.keySet().iterator();
			while (it.hasNext())
			{
				java.lang.Integer tag = (java.lang.Integer) it.next();
				cmd.addRequestAttribute(tag.intValue(), keys.@get(tag));
			}
		}
	}
}
