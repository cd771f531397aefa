/*
 * Handles an incoming association request on the accepting side. setPeer reads the calling and
 * called AE titles and every proposed presentation context from the peer handle into
 * ProposedPresentationContext entries. processIndication then lets an optional handler act first,
 * negotiates each context still marked unknown against the locally supported contexts added
 * through addPresContext, writes each result back to the peer, and then either accepts or rejects
 * the association. Negotiation is pluggable: a ContextNegotiator sets each proposed context's
 * result, and the default one asks a PresentationContextMatcher for candidate supported contexts
 * and a shared transfer syntax. setPeer must run before processIndication, because proposedPCs is
 * null until then.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.net;
using java.util;
using lornevia.util;

namespace lornevia.data.dicom
{
	
	public class DcmAssocInd:DcmMsgIndication
	{
		public const int typeID = 2;
		
		/// <summary>
		/// Locally supported contexts in the order they were added; processIndication turns them
		/// into the candidate array, so with the default matcher earlier entries are tried first.
		/// </summary>
		private ArrayList presentationContexts;
		private System.String callingAETitle;
		private System.String calledAETitle;
		/// <summary>
		/// One entry per context the peer proposed, in peer order; null until setPeer fills it.
		/// </summary>
		private ProposedPresentationContext[] proposedPCs;
		/// <summary>
		/// DefaultNegotiator reads this field on every negotiation, so replacing the matcher also
		/// changes how the default negotiator matches.
		/// </summary>
		private PresentationContextMatcher pcMatcher;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void  setPcMatcher(PresentationContextMatcher pcMatcher)
		{
			this.pcMatcher = pcMatcher;
		}
		/// <summary>
		/// Decides results for contexts still marked unknown; the setter below refuses null, so
		/// processIndication can always call it.
		/// </summary>
		private ContextNegotiator _negotiator;
		
		/// <summary>
		/// Shared zero-length array used as the toArray type argument, so processIndication needs
		/// no new array just to name the element type.
		/// </summary>
		private static readonly DicomContext.ServiceInfo.PresentationContext[] empty = new DicomContext.ServiceInfo.PresentationContext[0];
		
		/// <summary>
		/// Reject result codes that reject() chooses between through its permanent flag.
		/// </summary>
		private const int REJRLT_PERMANENT = 0;
		
		private const int REJRLT_TRANSIENT = 1;
		
		/// <summary>
		/// Reason codes passed to reject(); processIndication itself only uses REJRSN_NO_REASON.
		/// </summary>
		public const int REJRSN_NO_REASON = 0;
		
		public const int REJRSN_CONTEXT_NOT_SUPPORTED = 1;
		
		public const int REJRSN_CALLING_AE_TITLE_NOT_REC = 2;
		
		public const int REJRSN_CALLED_AE_TITLE_NOT_REC = 3;
		
		public const int REJRSN_VERSION_NOT_SUPPORTED = 4;
		
		public const int REJRSN_TEMPORARY_CONGESTION = 5;
		
		public const int REJRSN_LOCAL_LIMIT_EXECEEDED = 6;
		
		/// <summary>
		/// A plain context is wrapped in SingleIterator, while a context that is already an
		/// Iterator is walked as it is; a null candidate becomes an iterator with no items, so the
		/// negotiator ends with abstract syntax not supported.
		/// </summary>
		private static Iterator asIterator(DicomContext.ServiceInfo.PresentationContext candidate)
		{
			Iterator it;
			if (candidate is Iterator)
			{
				it = (Iterator) candidate;
			}
			else
			{
				it = new SingleIterator(candidate);
			}
			return it;
		}
		
		[JavaFlags(32)]
		[InnerAttribute()]
		[JavaInterfaces("1;java/util/Iterator;")]
		public class SingleIterator:Iterator
		{
			public SingleIterator(DicomContext.ServiceInfo.PresentationContext candidate)
			{
				this.candidate = candidate;
			}
			
			[JavaFlags(0)]
			public int index;
			[JavaFlags(16)]
			public readonly DicomContext.ServiceInfo.PresentationContext candidate;
			
			public virtual bool hasNext()
			{
				// This yields the single candidate once; a null candidate yields nothing.
				return candidate != null && index < 1;
			}
			
			public virtual System.Object next()
			{
				index++;
				return candidate;
			}
			
			public virtual void  remove()
			{
				throw new java.lang.UnsupportedOperationException();
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(41)]
		public class ProposedPresentationContext
		{
		    [JavaFlags(2)]
			public System.String acceptedTS;
			
			public readonly DicomContext.ServiceInfo.PresentationContext pc;
			
			private int result;
			
			/// <summary>
			/// Reason.fromValue turns the numeric result into its named Reason, so the debug log in
			/// processIndication shows a readable cause.
			/// </summary>
			public override System.String ToString()
			{
				java.lang.StringBuffer buf = new java.lang.StringBuffer(this.pc.ToString());
				buf.append(", reason [").append(Reason.fromValue(this.result)).append("]");
				return buf.ToString();
			}
			
			/// <summary>
			/// This value is never written to the peer; processIndication sends PCRES_ACCEPTANCE
			/// for it and grants role reversal by a separate call.
			/// </summary>
			public const int PCRES_ACCEPTANCE_WITH_ROLE_REVERSAL = - 1;
			
			public const int PCRES_ACCEPTANCE = 0;
			
			public const int PCRES_ABSTRACT_SYNTAX_NOT_SUPPORTED = 1;
			
			public const int PCRES_TRANSFER_SYNTAX_NOT_SUPPORTED = 2;
			
			public const int PCRES_USER_REJECTION = 3;

            public const int PCRES_NO_REASON = 4;

		    /// <summary>
		    /// If a context still holds this value after negotiation, processIndication sends it to
		    /// the peer as a non-accepted result.
		    /// </summary>
		    public const int PCRES_UNKNOWN = 5;

            [JavaFlags(2)]
			public ProposedPresentationContext(DicomContext.ServiceInfo.PresentationContext pc)
			{
				// Contexts start as unknown, which tells processIndication that negotiation is
				// still needed.
				this.result = PCRES_UNKNOWN;
				this.acceptedTS = null;
				this.pc = pc;
			}
			
			/// <summary>
			/// Called by the negotiator or by the indication handler; a result other than unknown
			/// stops processIndication from negotiating that context again.
			/// </summary>
			public virtual void  setResult(int status, System.String transferSyntax)
			{
				result = status;
				acceptedTS = transferSyntax;
			}
			
			/// <summary>
			/// Both acceptance codes count, so role reversal acceptance still counts as accepted.
			/// </summary>
			public virtual bool isAccepted()
			{
				return result == PCRES_ACCEPTANCE || result == PCRES_ACCEPTANCE_WITH_ROLE_REVERSAL;
			}

		    public virtual int getResult()
			{
				return result;
			}
			
			public virtual System.String getAcceptedTS()
			{
				return acceptedTS;
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(41)]
			public class Reason:IntEnum
			{
				[JavaFlags(4)]
				public Reason(System.String name, int value) : base(name, value)
				{
				}
				
				public static Reason fromValue(int value)
				{
					return (Reason) IntEnum.fromValue(_all, value);
				}
				
				public static readonly Reason AcceptedWithRoleReversal = new Reason("Acceptance with role reversal", ProposedPresentationContext.PCRES_ACCEPTANCE_WITH_ROLE_REVERSAL);
				public static readonly Reason Accepted = new Reason("Acceptance", PCRES_ACCEPTANCE);
				public static readonly Reason AbstractSyntaxNotSupported = new Reason("Abstract Syntax Not Supported", PCRES_ABSTRACT_SYNTAX_NOT_SUPPORTED);
				public static readonly Reason TransferSyntaxNotSupported = new Reason("Transfer Syntax Not Supported", PCRES_TRANSFER_SYNTAX_NOT_SUPPORTED);
				public static readonly Reason UserRejection = new Reason("User Rejection", PCRES_USER_REJECTION);
				public static readonly Reason NoReason = new Reason("No Reason (Provider Writer Test)", PCRES_NO_REASON);
				public static readonly Reason Unknown = new Reason("Unknown (Provider Writer Test)", PCRES_UNKNOWN);

				/// <summary>
				/// This array must stay below the seven fields it lists, because static
				/// initializers run in textual order and an earlier position would capture null
				/// entries.
				/// </summary>
				private static readonly Reason[] _all = new[]{
				                                             	AcceptedWithRoleReversal,
				                                             	Accepted, 
				                                             	AbstractSyntaxNotSupported,
				                                             	TransferSyntaxNotSupported,
				                                             	UserRejection,
				                                             	NoReason,
				                                             	Unknown};
				
				[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[JavaFlags(4227077)]
				public override System.Object MemberwiseClone()
				{
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
			}
		}
		
		[JavaFlags(42)]
		[JavaInterfaces("1;java/util/Iterator;")]
		private class PresentationContextIterator:DicomContext.ServiceInfo.PresentationContext, Iterator
		{
			private readonly DicomContext.ServiceInfo.PresentationContext[] _supported;
			
			/// <summary>
			/// Position of the next entry to check; hasNext moves it forward and next steps past
			/// the entry it returns.
			/// </summary>
			private int _index;
			
			public PresentationContextIterator(System.String abstractSyntax, DicomContext.ServiceInfo.PresentationContext[] supported) : base(abstractSyntax)
			{
				_supported = supported;
			}
			
			public virtual bool hasNext()
			{
				// hasNext moves _index to the next supported entry with the same abstract syntax,
				// and next returns that entry and steps past it.
				for (int i = _index; i < _supported.Length; i++)
				{
					if (_supported[i].abstractSyntax.CompareTo(abstractSyntax) == 0)
					{
						_index = i;
						return true;
					}
				}
				return false;
			}
			
			public virtual System.Object next()
			{
				// The post-increment returns the current entry and moves past it, so the next
				// hasNext search starts after it; in the example above _index goes 0, 1, then 2,
				// 3.
				int pos = _index++;
				return _supported[pos];
			}
			
			public virtual void  remove()
			{
				throw new java.lang.UnsupportedOperationException();
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}
		
		/// <summary>
		/// Both default strategies are bound to this instance, and the indication registers itself
		/// with the association.
		/// </summary>
		public DcmAssocInd(DicomAssociation assoc, IndicationProcessor handler) : base(assoc, typeID, handler)
		{
			presentationContexts = new ArrayList();
			proposedPCs = null;
			pcMatcher = new DefaultMatcher(this);
			_negotiator = new DefaultNegotiator(this);
			assoc.setAssocIndication(this);
		}
		
		/// <summary>
		/// The remote side is the caller, so its title is the calling AE title read in setPeer.
		/// </summary>
		public virtual System.String getRemoteAETitle()
		{
			return callingAETitle;
		}
		
		public virtual System.String getRemotePresAddress()
		{
			return assoc.getRemotePresentationAddress();
		}
		
		public virtual System.String getCalledAETitle()
		{
			return calledAETitle;
		}
		
		/// <summary>
		/// Returns the live array, so a handler may call setResult on entries before negotiation
		/// and processIndication keeps those results.
		/// </summary>
		public virtual ProposedPresentationContext[] getProposedPCs()
		{
			return proposedPCs;
		}

		public override void  setPeer(long peer)
		{
			this.peer = peer;
			DcmDicomTk.ReturnParam called = new DcmDicomTk.ReturnParam();
			DcmDicomTk.ReturnParam calling = new DcmDicomTk.ReturnParam();
			// Fills the calling and called titles from the peer handle.
			DcmDicomTk.msgGetAEInfo(peer, calling, called);
			calledAETitle = called.ToString();
			callingAETitle = calling.ToString();
			// The association learns the remote title here, before any negotiation.
			assoc.setRemoteAETitle(callingAETitle);
			int count = DcmDicomTk.msgGetPresContextCnt(peer);
			// The proposed contexts are read here in peer order, so later per-index results line
			// up with the peer's own order.
			proposedPCs = new ProposedPresentationContext[count];
			for (int i = 0; i < count; i++)
			{
				DcmDicomTk.ReturnParam abstractSyntax = new DcmDicomTk.ReturnParam();
				// Reads the next proposed context's abstract syntax and returns how many transfer
				// syntaxes it carries.
				int ctsCount = DcmDicomTk.msgGetPresContext(peer, abstractSyntax);
				System.String absSyn = abstractSyntax.ToString();
				// Role reversal is asked for per abstract syntax and stored with the proposal.
				bool roleReversal = DcmDicomTk.msgRoleReversalProposed(peer, absSyn);
				System.String[] ctsArr = new System.String[ctsCount];
				for (int j = 0; j < ctsCount; j++)
				{
					// Called once per count with no index, so each call yields the next transfer
					// syntax of the context just read.
					ctsArr[j] = DcmDicomTk.msgGetTransferSyntax(peer);
				}
				proposedPCs[i] = new ProposedPresentationContext(new DicomContext.ServiceInfo.PresentationContext(absSyn, ctsArr, roleReversal));
			}
			base.setPeer(peer);
		}
		
		/// <summary>
		/// Write-only; the value is read only inside processIndication.
		/// </summary>
		public virtual ContextNegotiator PresentationContextNegotiator
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				if (value == null) {
					throw new java.lang.IllegalArgumentException(
						"negotiator must be non-null");
				}
				this._negotiator = value;
			}
			
		}
		
		[JavaFlags(4)]
		public override void  processIndication()
		{
			// Makes repeated calls harmless once the association was accepted or rejected.
			if (isCompleted())
			{
				return ;
			}
			if (handler != null)
			{
				handler.onIndication(this);
				// The handler may accept or reject the association itself, and then automatic
				// negotiation is skipped.
				if (isCompleted())
				{
					return ;
				}
			}
			// The empty array only provides the element type for toArray.
			DicomContext.ServiceInfo.PresentationContext[] supported = (DicomContext.ServiceInfo.PresentationContext[]) presentationContexts.toArray(empty);
			// Set once any context is accepted, and it decides between acceptance and rejection
			// below.
			bool acceptedPC = false;
			int ctx_sta = ProposedPresentationContext.PCRES_ACCEPTANCE;
			int pccount = DcmDicomTk.msgGetPresContextCnt(peer);
			
			for (int i = 0; i < proposedPCs.Length; ++i)
			{
				ProposedPresentationContext ppc = proposedPCs[i];
				DcmDicomTk.ReturnParam abstractSyntax = new DcmDicomTk.ReturnParam();
				// This read walks the peer's context cursor in step with proposedPCs; its value is
				// not used.
				DcmDicomTk.msgGetPresContext(peer, abstractSyntax);
				// The negotiator runs only for contexts still marked unknown, so results set by
				// the indication handler are kept.
				if (ppc.getResult() == ProposedPresentationContext.PCRES_UNKNOWN)
				{
					_negotiator.negotiate(this, ppc, supported);
				}
				ctx_sta = ppc.getResult();
				if (ppc.isAccepted())
				{
					// Role reversal is still sent as plain acceptance here; it is granted
					// separately below only if the proposal asked for it.
					DcmDicomTk.msgSetPresContextResult(peer, ProposedPresentationContext.PCRES_ACCEPTANCE, ppc.acceptedTS);
					acceptedPC = true;
					if (ppc.pc.roleReversalSupported && ctx_sta == ProposedPresentationContext.PCRES_ACCEPTANCE_WITH_ROLE_REVERSAL)
					{
						DcmDicomTk.msgAcceptRoleReversal(peer, ppc.pc.abstractSyntax);
					}
				}
				else
				{
					// Non-accepted contexts are logged with their reason name at debug level.
					Logger log = Logger.getLogger(ObjectImpl.getClass(this));
					log.debug(ppc);
					// A non-accepted context is sent with its own result code and no transfer
					// syntax.
					DcmDicomTk.msgSetPresContextResult(peer, ctx_sta, null);
				}
			}
			
			// If no proposed context was accepted, the whole association is rejected permanently
			// with no reason given.
			if (!acceptedPC)
			{
				reject(REJRSN_NO_REASON, true);
			}
			else
			{
				// Sent only after every context result has been written to the peer.
				DcmDicomTk.msgSendAssocPrimitive(peer, 3);
				complete();
			}
		}
		
		[JavaFlags(4)]
		public override int getResponsePrimitive()
		{
			return 0;
		}
		
		/// <summary>
		/// Public so the indication handler can reject from onIndication; complete() then makes
		/// processIndication return early.
		/// </summary>
		public virtual void  reject(int reason, bool permanent)
		{
			// The reject result field carries 0 for permanent and 1 for transient.
			DcmDicomTk.msgSetAssocReject(peer, permanent ? REJRLT_PERMANENT : REJRLT_TRANSIENT, reason);
			DcmDicomTk.msgSendAssocPrimitive(peer, 5);
			complete();
		}
		
		/// <summary>
		/// No duplicate check is done here; the order of calls sets the preference order used by
		/// the default matcher.
		/// </summary>
		public virtual void  addPresContext(DicomContext.ServiceInfo.PresentationContext pc)
		{
			presentationContexts.add(pc);
		}
		
		public override System.String ToString()
		{
			return "Assoc Indication";
		}
		
		[JavaInterface]
		[JavaFlags(1545)]
		public interface PresentationContextMatcher
		{
			/// <summary>
			/// Returns one candidate, or a candidate that is also an Iterator over several; null
			/// means no candidate.
			/// </summary>
			DicomContext.ServiceInfo.PresentationContext matchAbstractSyntax(DcmAssocInd ind, DicomContext.ServiceInfo.PresentationContext[] supported, System.String abstractSyntax);
			
			/// <summary>
			/// Returns the transfer syntax to accept, or null when none is shared.
			/// </summary>
			System.String matchTransferSyntax(DcmAssocInd ind, System.String abstractSyntax, System.String[] ppc, System.String[] suppc);
		}

        [JavaInterface]
        [JavaFlags(1545)]
        public interface ContextNegotiator
        {
            /// <summary>
            /// Is expected to call setResult on the proposed context; a result left unknown is sent
            /// to the peer as it stands.
            /// </summary>
            void negotiate(DcmAssocInd ind, ProposedPresentationContext proposedPC, DicomContext.ServiceInfo.PresentationContext[] supported);
        }

		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/dicom/DcmAssocInd+PresentationContextMatcher;")]
		[InnerAttribute()]
		public class DefaultMatcher:PresentationContextMatcher
		{
			[JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DcmAssocInd outer;
			
			/// <summary>
			/// Never returns null, but the returned iterator may yield nothing when no supported
			/// entry has this abstract syntax.
			/// </summary>
			public virtual DicomContext.ServiceInfo.PresentationContext matchAbstractSyntax(DcmAssocInd ind, DicomContext.ServiceInfo.PresentationContext[] supported, System.String abstractSyntax)
			{
				return new PresentationContextIterator(abstractSyntax, supported);
			}
			
			/// <summary>
			/// For example, with supported [A, B] and proposed [B, A], A is returned because the
			/// outer loop walks the supported list.
			/// </summary>
			public virtual System.String matchTransferSyntax(DcmAssocInd ind, System.String abstractSyntax, System.String[] ppc, System.String[] suppc)
			{
				// The local order wins: the first supported syntax that the peer also proposed is
				// chosen, whatever order the peer used.
				for (int i = 0; i < suppc.Length; i++)
				{
					for (int j = 0; j < ppc.Length; j++)
					{
						if (suppc[i].CompareTo(ppc[j]) == 0)
						{
							return suppc[i];
						}
					}
				}
				return null;
			}

            public DefaultMatcher(DcmAssocInd a)
			{
				this.outer = a;
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[JavaFlags(32)]
		[InnerAttribute()]
		[JavaInterfaces("1;lornevia/data/dicom/DcmAssocInd+PresentationContextNegotiator;")]
		public class DefaultNegotiator:ContextNegotiator
		{
			[JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DcmAssocInd outer;

            /// <summary>
            /// Example: supported CT with [X] and no role reversal, then CT with [Y] and role
            /// reversal; a proposal of CT with [Y] fails the first candidate, so result is transfer
            /// syntax not supported, then the second matches Y and the result becomes acceptance
            /// with role reversal.
            /// </summary>
            public virtual void negotiate(DcmAssocInd ind, ProposedPresentationContext ppc, DicomContext.ServiceInfo.PresentationContext[] supported)
			{
				int result = ProposedPresentationContext.PCRES_ABSTRACT_SYNTAX_NOT_SUPPORTED;
				System.String ts = null;
				// A matcher may return a plain context or one that also implements Iterator; both
				// are walked as a sequence of candidates.
				Iterator it = DcmAssocInd.asIterator(outer.pcMatcher.matchAbstractSyntax(ind, supported, ppc.pc.abstractSyntax));
				for (; it.hasNext(); )
				{
					// Once any candidate matches the abstract syntax, the failure becomes a
					// transfer syntax mismatch instead of an unsupported abstract syntax.
					result = ProposedPresentationContext.PCRES_TRANSFER_SYNTAX_NOT_SUPPORTED;
					DicomContext.ServiceInfo.PresentationContext nextCandidate = (DicomContext.ServiceInfo.PresentationContext) it.next();
					ts = outer.pcMatcher.matchTransferSyntax(ind, ppc.pc.abstractSyntax, ppc.pc.ts, nextCandidate.ts);
					if (ts != null)
					{
						// The first candidate whose transfer syntax matches is taken, and its role
						// reversal flag selects which acceptance code is used.
						result = nextCandidate.roleReversalSupported?ProposedPresentationContext.PCRES_ACCEPTANCE_WITH_ROLE_REVERSAL:ProposedPresentationContext.PCRES_ACCEPTANCE;
						break;
					}
				}
				// The transfer syntax is non-null only when a candidate matched, because a failed
				// matchTransferSyntax call leaves ts null.
				ppc.setResult(result, ts);
			}

		    public DefaultNegotiator(DcmAssocInd a)
			{
				outer = a;
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
	}
}
