/*
 * Acts as a DICOM service provider that turns incoming MPPS messages into indication objects and
 * hands them all to one processor. constructIndication maps N-CREATE and N-SET on the MPPS SOP
 * class, and N-GET on the MPPS retrieve SOP class, to create, set and get indications. Each
 * indication receives the association and the processor chosen at construction. The default
 * processor is the nested handler.
 */
using System;
using System.ComponentModel;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;

namespace lornevia.data.dicom
{
	using lornevia.core;
	using lornevia.data.model;
	
	/// DICOM Modality Performed Procedure Step SCP
	public class DcmMPPSSCP : DcmSCP
	{
		/// <summary>
		/// Passed to every indication this service builds; it is assigned only in the constructors.
		/// </summary>
		private DcmMsgIndication.IndicationProcessor processor;
		
		public DcmMPPSSCP(DicomContext ctx) : base(ctx, "MPPSSCP")
		{
			processor = new MppsHandler(this);
		}
		
		public DcmMPPSSCP(DicomContext ctx, DcmMsgIndication.IndicationProcessor processor) : 
			base(ctx, "MPPSSCP")
		{
			this.processor = processor;
		}
		
		public DcmMPPSSCP(DicomContext ctx, System.String serviceName, DcmMsgIndication.IndicationProcessor processor) : 
			base(ctx, serviceName)
		{
			this.processor = processor;
		}
		
		[JavaFlags(0x4)]
		public override void  onStart()
		{
		}
		
		[JavaFlags(0x4)]
		public override DcmMsgIndication constructIndication(int type, DicomAssociation assoc, System.String sopClassUID)
		{
			DcmMsgIndication indication;
			
			// UIDs must match exactly (ordinal comparison), and each message type is tied to one
			// SOP class.
			if (type == DcmMsgCommand.NCREATE_IND && String.CompareOrdinal(sopClassUID, DcmMPPSSCU.SOPCLASS_MPPS) == 0)
			{
				indication = new DcmCreateInd(assoc, processor);
			}
			else if (type == DcmMsgCommand.NSET_IND && String.CompareOrdinal(sopClassUID, DcmMPPSSCU.SOPCLASS_MPPS) == 0)
			{
				indication = new DcmSetInd(assoc, processor);
			}
			else if (type == DcmMsgCommand.NGET_IND && String.CompareOrdinal(sopClassUID, DcmMPPSSCU.SOPCLASS_MPPS_RETRIEVE) == 0)
			{
				indication = new DcmGetInd(assoc, processor);
			}
			else
			{
				// Any other type and class pair, for example N-SET on the retrieve class, yields
				// null.
				indication = null;
			}
			
			return (indication);
		}
		
		/// An example implementation of standard DICOM MPPS SCP
		/// N-CREATE returns success
		[InnerAttribute]
		public class MppsHandler : DcmMsgIndication.IndicationProcessor
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			private DcmMPPSSCP enclosingInstance;
			
			public virtual void  onCancelIndication(DcmMsgIndication indication)
			{
			}
			
			public virtual void  onIndication(DcmMsgIndication indication)
			{
				
				// Set and get indications are ignored here, so this handler never calls
				// setResponse on them.
				if (indication is DcmCreateInd)
				{
					DcmCreateInd ind = ((DcmCreateInd) indication);
					ind.setResponse(0, null, null);
				}
			}
			
			[JavaFlags(0x4)]
			public MppsHandler(DcmMPPSSCP enclosing_instance)
			{
				if (enclosing_instance == null)
				{
					ObjectImpl.getClass(enclosing_instance);
				}
				
				enclosingInstance = enclosing_instance;
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(0x40000005)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(0x40000001)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
	}
}
