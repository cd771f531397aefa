/*
 * Runs one DICOM association and the commands sent over it. Proposed presentation contexts are
 * collected first, written into the native peer by setPeer, and matched against the peer's answer
 * in accepted or rejected, which confirm the association's own result. Commands added with
 * addCommand wait in a queue, and next sends them one at a time only after the association has
 * completed. The cancelled flag, the current command and the queue are shared between addCommand,
 * cancel, next and isLastResult, mostly under the object's lock.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.util;

namespace lornevia.data.dicom
{
	
	public class DcmAssocCmd : DcmMsgCommand
	{
		
		/// <summary>
		/// Same value the constructor passes to the base class as its type.
		/// </summary>
		public const int typeID = 1;
		
		[JavaFlags(68)]
		public volatile System.String remoteAE;
		
		[JavaFlags(68)]
		public volatile System.String remoteAddress;
		
		/// <summary>
		/// Commands waiting to run on this association, in the order they were added.
		/// </summary>
		private readonly LinkedList commandQueue;
		
		private DcmMsgCommand currentCommand;
		
		private bool cancelled;
		
		/// <summary>
		/// Role-reversal request set by requestRoleReversal and passed to every presentation
		/// context in setPeer.
		/// </summary>
		private bool eo;
		
		private bool rejectTransient;
		
		/// <summary>
		/// Stops a nested or concurrent call to next from starting a second loop over the queue.
		/// </summary>
		private bool doingNext;
		
		[JavaFlags(4)]
		public ArrayList presentationContexts;
		
		public DcmAssocCmd(System.String remoteAETitle, System.String remoteAddress) : base(1)
		{
			commandQueue = new LinkedList();
			cancelled = false;
			eo = false;
			rejectTransient = false;
			doingNext = false;
			presentationContexts = new ArrayList();
			this.remoteAE = remoteAETitle;
			this.remoteAddress = remoteAddress;
		}
		
		public virtual void  requestRoleReversal(bool requestRR)
		{
			eo = requestRR;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void  addCommand(DcmMsgCommand cmd)
		{
			// A new command clears an earlier cancel, so it is sent rather than cancelled.
			cancelled = false;
			cmd.setParent(this);
			commandQueue.addLast(cmd);
			if (isCompleted())
			{
				next();
			}
		}
		
		public override void  onPrimitive(int prim)
		{
			
			switch (prim)
			{
				
				case 4: 
					accepted();
					break;
				
				case 6: 
					rejected();
					break;
				
				default: 
					base.onPrimitive(prim);
					break;
				
			}
		}
		
		public override void  cancel()
		{
			// Before the association completes, cancelling aborts it and fails it with status
			// 49152; afterwards only the running command is cancelled.
			if (!isCompleted())
			{
				association.abort();
				confirm(49152, "Association operation cancelled");
			}
			else if (!isLastResult())
			{
				cancelled = true;
				lock (this)
				{
					if ((System.Object) currentCommand != null && !currentCommand.isCompleted())
					{
						currentCommand.cancel();
					}
				}
			}
		}
		
		[JavaFlags(4)]
		public override void  next()
		{
			if (!isCompleted())
			{
				// do nothing
			}
			else if (!doingNext)
			{
				doingNext = true;
				try
				{
					// Each pass takes a new command only when no current command is still running.
					// Otherwise cmd stays null and the loop ends, so at most one queued command is
					// in flight.
					while (true)
					{
						DcmMsgCommand cmd = null;
						lock (this)
						{
							if ((System.Object) currentCommand == null || currentCommand.isCompleted())
							{
								if (commandQueue.size() == 0)
								{
									doingNext = false;
									return ;
								}
								currentCommand = (DcmMsgCommand) commandQueue.removeFirst();
								cmd = currentCommand;
							}
						}
						if ((System.Object) cmd == null)
						{
							break;
						}
						// Queued commands are failed if the association did not succeed. After a
						// cancel they are cancelled, except those of type 51, which are still
						// sent.
						if (!succeded())
						{
							cmd.confirm(49152, "The association is not active");
						}
						else if (cancelled && cmd.type != 51)
						{
							cmd.cancel();
						}
						else
						{
							cmd.send(association);
						}
					}
				}
				finally
				{
					doingNext = false;
				}
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public override bool isLastResult()
		{
			// More results are expected only while the association succeeded, no cancel is
			// pending, and a command is queued or still running.
			return !succeded() || cancelled || (commandQueue.size() == 0 && ((System.Object) currentCommand == null || currentCommand.isCompleted()));
		}
		
		public virtual void  conenctionFailed(System.String msg)
		{
			// A failed connection is always reported as transient through isFailureTransient.
			rejectTransient = true;
			confirm(49152, msg);
		}
		
		[JavaFlags(4)]
		public virtual void  rejected()
		{
			DcmDicomTk.ReturnParam result = new DcmDicomTk.ReturnParam();
			DcmDicomTk.ReturnParam source = new DcmDicomTk.ReturnParam();
			DcmDicomTk.ReturnParam reason = new DcmDicomTk.ReturnParam();
			DcmDicomTk.msgGetAssocReject(peer, result, source, reason);
			// Only a result string equal to "Transient" marks the reject as transient;
			// isFailureTransient reports this flag.
			rejectTransient = System.String.CompareOrdinal(result.ToString(), "Transient") == 0;
			association.abort();
			confirm(49152, "Reject: source " + source + ", reason " + reason + ", result " + result);
		}
		
		[JavaFlags(4)]
		public virtual void  accepted()
		{
			// The peer must answer for exactly as many contexts as were proposed, because results
			// are read back by position. For example, three proposed contexts need a count of
			// three, and then contexts 0 to 2 each read their result.
			int pcCount = DcmDicomTk.msgGetPresContextCnt(peer);
			if (pcCount != presentationContexts.size())
			{
				throw new IllegalStateException("Presentation Context count missmatch");
			}
			for (int i = 0; i < pcCount; i++)
			{
				((DcmPresentationContext) presentationContexts.get(i)).setResult(peer);
			}
			confirm(0);
		}
		
		
		public override void  setPeer(long peer)
		{
			// Called-side info and every context must be written before the base class takes the
			// peer. Sending with no context is refused.
			DcmDicomTk.msgSetCalledInfo(peer, remoteAE, remoteAddress);
			if (presentationContexts.size() == 0)
			{
				throw new IllegalStateException("No presentation context");
			}
			for (int i = 0; i < presentationContexts.size(); i++)
			{
				((DcmPresentationContext) presentationContexts.get(i)).set(peer, eo);
			}
			base.setPeer(peer);
		}
		
		public virtual DcmPresentationContext getPresentationContext(System.String sopClass, System.String transferSyntax)
		{
			for (int i = 0; i < presentationContexts.size(); i++)
			{
				DcmPresentationContext pc = (DcmPresentationContext) presentationContexts.get(i);
				if (!pc.accepted())
				{
					continue;
				}
				// With no SOP class, the first accepted context is returned. A null transfer
				// syntax matches any accepted transfer syntax.
				if (sopClass == null)
				{
					return pc;
				}
				if (sopClass.CompareTo(pc.pc.abstractSyntax) == 0)
				{
					if (transferSyntax == null || transferSyntax.CompareTo(pc.getAcceptedTS()) == 0)
					{
						return pc;
					}
				}
			}
			return null;
		}
		
		public virtual DcmPresentationContext[] getPresentationContexts()
		{
			// Copies into a new typed array, so changing the array leaves the list unchanged.
			var arr = new DcmPresentationContext[presentationContexts.size()];
			System.Array.Copy(presentationContexts.toArray(), arr, arr.Length);
			return arr;
		}
		
		public virtual void  addPresContext(DicomContext.ServiceInfo.PresentationContext pc)
		{
			for (int i = 0; i < presentationContexts.size(); i++)
			{
				DcmPresentationContext dpc = (DcmPresentationContext) presentationContexts.get(i);
				// A context is a duplicate when its abstract syntax and its transfer syntax list
				// match in the same order. Duplicates are ignored without error.
				if (pc.abstractSyntax.CompareTo(dpc.pc.abstractSyntax) == 0 && pc.ts.Length == dpc.pc.ts.Length)
				{
					bool same = true;
					for (int j = 0; j < pc.ts.Length; j++)
					{
						if (pc.ts[j].CompareTo(dpc.pc.ts[j]) != 0)
						{
							same = false;
							break;
						}
					}
					if (same)
						return ;
				}
			}
			// The check runs before adding, so the list can grow to 128 entries. Adding to a list
			// of 128 throws.
			if (presentationContexts.size() > 127)
			{
				throw new IllegalStateException("The maximum number of presentation contexts is exceded.");
			}
			presentationContexts.add(new DcmPresentationContext(pc));
		}
		
		public override bool isFailureTransient()
		{
			return rejectTransient;
		}
		
		public override System.String ToString()
		{
			return "Association";
		}
	}
}
