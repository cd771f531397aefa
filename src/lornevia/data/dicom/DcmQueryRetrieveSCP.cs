/*
 * Answers DICOM find and move requests by handing each query to an external Storage and turning
 * its callbacks into responses. constructIndication picks a Finder or a Mover, and each builds its
 * own indication with itself as processor. Finder forwards every result to its find indication and
 * ends the stream with a null result. Mover gathers instance nodes from its cluster, sends them
 * with a DcmStoreSCU to the requested destination AE, and turns each store callback into progress
 * or a final status. setStorage must be called before the service starts, because onStart throws
 * on a null storage.
 */
using System;
using System.ComponentModel;
using com.ms.vjsharp.cor;
using lornevia.util;
using lornevia.data.model;
namespace lornevia.data.dicom
{
	
	public partial class DcmQueryRetrieveSCP : DcmSCP
	{
		/// <summary>
		/// Shared by every Finder and Mover through enclosing_instance, both to start queries and
		/// to cancel them.
		/// </summary>
		private Storage store;
		
		/// <summary> Constructor</summary>
		public DcmQueryRetrieveSCP():this(null)
		{
		}
		
		/// <summary> Constructor</summary>
		public DcmQueryRetrieveSCP(DicomContext ctx):base(ctx, "QueryRetrieveSCP")
		{
		}

		
		public virtual void setStorage(Storage store)
		{
			this.store = store;
		}
		
		[JavaFlags(0x4)]
		public override void  onStart()
		{
			if (store == null)
			{
				throw new java.lang.IllegalStateException("The storage is not set");
			}
		}
		
		[JavaFlags(4)]
		public override DcmMsgIndication constructIndication(int type, DicomAssociation assoc, System.String sopClassUID)
		{
			// Type 14 yields a Finder and type 18 a Mover, each only when no SOP class UID is
			// given or getPC finds one for it; every other case returns null.
			if (type == 14)
			{
				if (sopClassUID == null || getPC(sopClassUID) != null)
				{
					return new Finder(this, assoc).getIndication();
				}
			}
			else if (type == 18)
			{
				if (sopClassUID == null || getPC(sopClassUID) != null)
				{
					return new Mover(this, assoc).getIndication();
				}
			}
			return null;
		}
		
		
		
		
		[JavaInterfaces("3;lornevia/data/dicom/DcmMsgIndication+IndicationProcessor;" + "lornevia/data/dicom/DcmQueryRetrieveSCP+IndexResultHandler;" + "lornevia/util/AsyncResult+Listener;")]
		[InnerAttribute]
		[JavaFlags(0x22)]
		private partial class Mover : DcmMsgIndication.IndicationProcessor, IndexResultHandler, AsyncResult.Listener
		{
			/// <summary>
			/// A node carrying a SOP Instance UID counts as a leaf: it is added and its children
			/// are not visited, so only the topmost instance-level nodes are collected.
			/// </summary>
			private void  collectChildren(DataNode node)
			{
				if (node.contains(Dicom.sopInstanceUid))
				{
					// SOP Instance UID
					instances.add(node);
				}
				else
				{
					java.util.Iterator it = node.children().iterator();
					while (it.hasNext())
					{
						collectChildren((DataNode) it.next());
					}
				}
			}
			
			/// <summary>
			/// Order follows Hashtable iteration, not the order the instances were added.
			/// </summary>
			private System.String[] getFailedInstanceList()
			{
				System.String[] sopInstFails = new System.String[failedInstances.size()];
				int f = 0;
				java.util.Iterator it = failedInstances.values().iterator();
				while (it.hasNext())
				{
					sopInstFails[f++] = (System.String) it.next();
				}
				
				return sopInstFails;
			}
			
			private void  reportProgress()
			{
				// if already finish I can't write reponse !!!
				System.Object locked;
				// Holding the mutex and checking noMoreResults first means only one final response
				// is ever sent, even when a cancel and the last store completion race.
				locked = mutex;
				System.Threading.Monitor.Enter(locked);
				try
				{
					if (noMoreResults)
						return;
					
					if (indication.isCompleted())
					{
						// this happens if user cancels just as last transfer is completed.
						return ;
					}
					
					// generate an appropriate response
					if (cancelled)
					{
						noMoreResults = true;
						System.String[] sopInstFails = getFailedInstanceList();
						// Final counts come from what is left in failedInstances, not from the
						// failed counter, so instances never stored because of the cancel are
						// reported as failures too.
						indication.transferFinished(0xFE00, sopInstFails, null, new DcmMoveInd.MoveProgress(0, fs, sopInstFails.Length, warning));
					}
					else 
					if (remaining == 0)
					{
						noMoreResults = true;
						// For example, with 3 instances where 2 store and 1 fails, the third
						// completion leaves remaining 0 and one UID in failedInstances, so status
						// becomes 0xB000 with one failure listed.
						System.String[] sopInstFails = getFailedInstanceList();
						int status = 0;
						if (sopInstFails.Length > 0)
						{
							status = 0xB000;
						}
						indication.transferFinished(status, sopInstFails, null, new DcmMoveInd.MoveProgress(0, fs, sopInstFails.Length, warning));
					}
					else
					{
						indication.transferProgress(new DcmMoveInd.MoveProgress(remaining, fs, failed, warning));
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(locked);
				}
			}
			
			public virtual void  queryFinished()
			{
				if (cancelled)
				{
					// if a cancel request has been received there is
					// no need to start another sub-operation.
					// leave indication open until response is sent.
					return ;
				}
				
				if (cluster != null)
					collectChildren(cluster.getRoot());
				remaining = instances.size();
				// Called before any store starts, so an empty result goes straight to the final
				// response with status 0 and no StoreSCU is created.
				reportProgress();
				
				if (remaining != 0)
				{
					// start up a StoreSCU for transferring data
					storeSCU = new DcmStoreSCU(enclosing_instance.context);
					storeSCU.setRemoteAE(destinationAE);
					java.util.Iterator it = instances.iterator();
					while (it.hasNext())
					{
						DataNode node = (DataNode) it.next();
						System.String sopInstUid = node.getStringAt(Dicom.sopInstanceUid, 0);
						storeSCU.addImage(node);
						// temporarily use this to track remaining.
						failedInstances.put(sopInstUid, sopInstUid);
					}
					// Passing this Mover as the listener routes each store, association and
					// release result back into completed.
					storeSCU.store(this, true);
				}
			}
			
			public virtual void  completed(AsyncResult result)
			{
				if (cancelled)
				{
					// if we get this after the response has finished, just
					// ignore it.
					return ;
				}
				
				DcmAsyncResult res = (DcmAsyncResult) result;
				// Type 9 is a single store result, type 1 the association attempt, and the release
				// type means the StoreSCU is finished.
				if (res.type == 9)
				{
					remaining--;
					if (res.succeded())
					{
						// A warning still counts as delivered, so its UID is removed from
						// failedInstances, but it is tallied in warning instead of fs.
						if (res.isWarning())
						{
							warning++;
						}
						else
						{
							fs++;
						}
						failedInstances.remove(((DcmStoreCmd) result).getSOPInstanceUID());
					}
					else
					{
						System.String reason = res.getErrorComment();
						// An exception held as the result state takes priority over the error
						// comment in the log.
						if (res.state() is java.lang.Exception)
							reason = ((java.lang.Exception) res.state()).getMessage();
						Logger.getLogger("lornevia.data.dicom").error("Store failed: " + reason);
						failed++;
					}
					reportProgress();
				}
				else if (res.type == 1)
				{
					if (!res.succeded())
					{
						Logger.getLogger("lornevia.data.dicom").error("DcmQueryRetrieveSCP failed to assocaite with " + destinationAE + ", " + res.getErrorComment());
						queryFail("Association with " + destinationAE + " failed");
					}
				}
				else if (res.type == DcmReleaseCmd.typeID)
				{
					storeSCU = null;
				}
			}
			private DcmMoveInd indication;
			
			private int remaining;
			private int warning;
			
			private int fs;
			private int failed;
			private java.util.ArrayList instances;
			
			private java.util.Hashtable failedInstances;
			
			private System.Object queryID;
			private System.String destinationAE;
			
			private DcmReader reader;
			private lornevia.data.DataCluster cluster;
			private DcmStoreSCU storeSCU;
			private bool cancelled;
			
			/// <summary>
			/// Set once a final response has been issued; later reportProgress calls then return at
			/// once.
			/// </summary>
			private bool noMoreResults;
			
			/// <summary>
			/// Guards reportProgress, which can be reached both from store callbacks and from
			/// onCancelIndication.
			/// </summary>
			private readonly System.Object mutex = new System.Object();
			public Mover(DcmQueryRetrieveSCP enclosing_instance, DicomAssociation assoc)
			{
				this.enclosing_instance = enclosing_instance;
				
				//init members
				remaining = 0;
				warning = 0;
				fs = 0;
				failed = 0;
				instances = new java.util.ArrayList();
				failedInstances = new java.util.Hashtable();
				cancelled = false;
				noMoreResults = false;
				
				indication = new DcmMoveInd(assoc, this);
			}
			
			public virtual DcmMsgIndication getIndication()
			{
				return indication;
			}
			
			/// <summary> 
			/// Queries failed
			/// 
			/// </summary>
			/// <param name="reason">
			/// </param>
			public virtual void  queryFail(System.String reason)
			{
				indication.setResponse(0xC000, reason, null);
			}
			
			public virtual void  onIndication(DcmMsgIndication indication)
			{
				destinationAE = ((DcmMoveInd) indication).getMoveDestinationAE();
				
				// A destination equal to the local AE title, or one the context does not know,
				// gets status 0xA801 and no query is started.
				if (System.String.CompareOrdinal(destinationAE, enclosing_instance.getServiceInfo().getAETitle()) == 0)
				{
					// Destination is this very AE, which is not allowed by DICOM !
					indication.setResponse(0xA801, "Destination '" + destinationAE + "' same as local AE", null);
				}
				else 
				if (enclosing_instance.context.getAE(destinationAE) == null)
				{
					indication.setResponse(0xA801, "The destination AE title is unknown, " + destinationAE, null);
				}
				else
				{
					// True asks the storage for instance-level results, which the move needs to
					// find the nodes to send.
					queryID = enclosing_instance.store.queryIndex(indication.getIndicationData(), this, true);
				}
			}
			
			/// <summary> called when the move is cancelled
			/// 
			/// </summary>
			/// <param name="indication">
			/// </param>
			public virtual void  onCancelIndication(DcmMsgIndication indication)
			{
				// stop recieving data (if there is no more data anyway, nothing
				// happens.)
				cancelled = true;
				// Cancelling the query stops further results; reportProgress then sends the 0xFE00
				// final response unless one was already sent or the indication is complete.
				enclosing_instance.store.cancelQuery(queryID);
				
				// check whether the response is ready to be sent
				reportProgress();
				
				// Only a running transfer has a StoreSCU; cancelling its association command stops
				// the remaining sub-operations.
				if (storeSCU != null)
					storeSCU.getAssociation().getAssocCommand().cancel();
			}
			
			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
			private DcmQueryRetrieveSCP enclosing_instance;
		}
		
		[JavaInterfaces("2;lornevia/data/dicom/DcmMsgIndication+IndicationProcessor;" + "lornevia/data/dicom/DcmQueryRetrieveSCP+IndexResultHandler;")]
		[InnerAttribute]
		[JavaFlags(0x22)]
		private class Finder : DcmMsgIndication.IndicationProcessor, IndexResultHandler
		{
			private DcmFindInd indication;
			
			[JavaFlags(0)]
			public System.Object id;
			
			public Finder(DcmQueryRetrieveSCP enclosing_instance, DicomAssociation assoc)
			{
				this.enclosing_instance = enclosing_instance;
				indication = new DcmFindInd(assoc, this);
			}
			
			
			
			
			public virtual DcmMsgIndication getIndication()
			{
				return indication;
			}
			
			public virtual void  onIndication(DcmMsgIndication indication)
			{
				// False, unlike Mover, so results are not forced down to instance level; the
				// returned id is what onCancelIndication passes to cancelQuery.
				id = enclosing_instance.store.queryIndex(indication.getIndicationData(), this, false);
			}
			
			public virtual void  onCancelIndication(DcmMsgIndication indication)
			{
				enclosing_instance.store.cancelQuery(id);
			}

			
			public virtual void  queryResult(DataSet res, bool @partial)
			{
				indication.addResult(res, @partial);
			}
			
			public virtual void  queryFail(System.String reason)
			{
				indication.setResponse(0xC000, reason, null);
			}
			
			public virtual void  queryFinished()
			{
				// add a null object to signal ending
				indication.addResult(null, false);
			}
			
			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
			private DcmQueryRetrieveSCP enclosing_instance;
		}
		
		/// <summary> Interface for dealing with result from the external
		/// storage of indexed data
		/// </summary>
		[JavaInterface]
		[JavaFlags(0x601)]
		public interface IndexResultHandler
		{
			// partial true dataset is partial
			void  queryResult(DataSet res, bool @partial);
			
			void  queryFail(System.String reason);
			
			void  queryFinished();
			DcmMsgIndication getIndication();
		}
		
		
		/// <summary> Interface defining external storage
		/// 
		/// </summary>
		[JavaInterface]
		[JavaFlags(0x601)]
		public interface Storage
		{
			//actual query could be aborted if queryId
			object queryIndex(DataSet query, IndexResultHandler result, bool instance);
			void  cancelQuery(System.Object queryId);
			void  closeStorage();
		}
	}
}
