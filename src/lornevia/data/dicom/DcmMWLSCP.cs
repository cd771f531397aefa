/*
 * Serves worklist find requests by handing each query to a pluggable Storage and passing its
 * answers back. constructIndication creates a Finder for each accepted request. The Finder gives
 * the request data to Storage.queryIndex and keeps the returned id for cancellation, while the
 * storage calls back through IndexResultHandler to add results, fail or finish. setStorage must be
 * called before start, because onStart refuses to run without a storage.
 */
using System;
using com.ms.vjsharp;
using lornevia.core;
using lornevia.data.model;

namespace lornevia.data.dicom
{
	public class DcmMWLSCP : DcmSCP
	{
		private DcmMWLSCP.Storage store;

		public DcmMWLSCP():this(null) 
		{
		
		}

		public DcmMWLSCP(DicomContext ctx): base(ctx, "MWLSCP") 
		{
		
		}

		public virtual void  setStorage(DcmMWLSCP.Storage store) 
		{
			this.store = store;
		}

		public override void onStart() 
		{
			if (store == null) 
			{
				throw new java.lang.IllegalStateException("The storage is not set");
			}
		}

		public override DcmMsgIndication constructIndication(int type, DicomAssociation assoc, System.String sopClassUID) 
		{
			// Only type 14 is handled, and only when no SOP class is given or this service has a
			// presentation context for it; any other request yields null.
			if (type == 14 && (sopClassUID == null || getPC(sopClassUID) != null)) 
			{
				return (new Finder(this, assoc)).getIndication();
			}
			return null;
		}
		private class Finder : DcmMsgIndication.IndicationProcessor, DcmMWLSCP.IndexResultHandler
		{
			public virtual DcmMsgIndication getIndication() 
			{
				return indication;
			}
			private DcmFindInd indication;
			public System.Object id;

			public Finder(DcmMWLSCP enclosingInstance, DicomAssociation assoc)
			{
				InitBlock(enclosingInstance);
				indication = new DcmFindInd(assoc, this);
			}
			private void  InitBlock(DcmMWLSCP enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual void  onIndication(DcmMsgIndication indication)
			{
				// The id is whatever the storage returns; it is kept only so onCancelIndication
				// can hand it back.
				id = enclosingInstance.store.queryIndex(indication.getIndicationData(), this);
			}
			public virtual void  onCancelIndication(DcmMsgIndication indication)
			{
				enclosingInstance.store.cancelQuery(id);
			}
			public virtual void  queryResult(DataSet res, bool partial)
			{
				indication.addResult(res, partial);
			}
			public virtual void  queryFail(System.String reason)
			{
				indication.setResponse(0xC000, reason, null);
			}
			public virtual void  queryFinished()
			{
				// Finishing is signalled by adding a null result with partial set to false.
				indication.addResult(null, false);
			}
			private DcmMWLSCP enclosingInstance;
		}

		public interface Storage
		{
			System.Object queryIndex(DataSet query, DcmMWLSCP.IndexResultHandler result);
			void  cancelQuery(System.Object queryId);
			void  closeStorage();
		}

		public interface IndexResultHandler
		{
			void  queryResult(DataSet res, bool partial);
			void  queryFail(System.String reason);
			void  queryFinished();
		}
	}
}
