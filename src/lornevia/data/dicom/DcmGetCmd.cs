/*
 * Builds a get request for one SOP instance. Attribute tags are gathered through
 * addRequestAttribute or addAttributeTags into an ordered list. setCommandElements copies that
 * list into the request, and onPrimitive handles confirmation primitive 30.
 */
namespace lornevia.data.dicom
{
	using System;
	using java.util;
	using lornevia.util;
	using lornevia.data.model;
	using lornevia.core;
	
	/// <summary>
	/// DcmGetCmd
	/// </summary>
	public class DcmGetCmd:DcmMsgDimse
	{
		public const int typeID = 27;
		
		private java.util.ArrayList tags;
		
		public DcmGetCmd(System.String sopClassUID, System.String sopInstanceUID):base(typeID, sopClassUID)
		{
			tags = new java.util.ArrayList();
			this.sopInstanceUID = sopInstanceUID;
		}
		override public void  setCommandElements()
		{
			base.setCommandElements();
			// With no tags added, msgSetAttributeList is not called at all.
			if (tags.size() > 0)
			{
				int[] attr = new int[tags.size()];
				for (int x = 0; x < tags.size(); x++)
				{
					attr[x] = ((java.lang.Integer) tags.get(x)).intValue();
				}
				DcmDicomTk.msgSetAttributeList(peer, 6, attr);
			}
		}
		
		/// <summary>
		/// Keeps the tag list sorted in ascending order with no duplicates; the value is ignored.
		/// </summary>
		public override void  addRequestAttribute(int tag, System.Object value)
		{
			// Example: with tags [0x10, 0x30], adding 0x20 stops at index 1, where 0x30 is larger,
			// and inserts there to give [0x10, 0x20, 0x30]. Adding 0x40 finds no larger entry and
			// is appended by the call after the loop.
			for (int x = 0; x < tags.size(); x++)
			{
				int i = ((java.lang.Integer) tags.get(x)).intValue();
				if (i == tag)
				{
					return ;
				}
				else if (i > tag)
				{
					tags.add(x, new java.lang.Integer(tag));
					return ;
				}
			}
			tags.add(new java.lang.Integer(tag));
		}
		public virtual void  addAttributeTags(int[] tagList)
		{
			for (int x = 0; x < tagList.Length; x++)
			{
				addRequestAttribute(tagList[x], null);
			}
		}
		
		
		public override System.String getDataSetName()
		{
			return "dicom:DcmMsgResult";
		}
		public override void  onPrimitive(int prim)
		{
			if (prim != 30)
			{
				base.onPrimitive(prim);
			}
			else
			{
				int status = getConfirmationStatus();
				// The confirmation waits while data is still to come.
				if (!dataToReceive)
				{
					confirm(status);
				}
			}
		}
		public override System.String ToString()
		{
			return "NGet";
		}
	}
}
