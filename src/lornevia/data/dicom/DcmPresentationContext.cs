/*
 * Holds one proposed presentation context and the peer's answer to it. set writes the abstract
 * syntax, each transfer syntax and, when asked for and supported, a role reversal proposal into a
 * message through DcmDicomTk. setResult later reads the outcome back from the peer message and
 * records the accepted transfer syntax and the role reversal answer. The getters and properties
 * report these values.
 */
using System;
using com.ms.vjsharp;

namespace lornevia.data.dicom
{
	public class DcmPresentationContext
	{
		//outcome reasons
		public const int ACCEPTED = 0;
		public const int ABSTRACT_SYNTAX_NOT_SUPPORTED = 1;
		public const int TRANSFER_SYNTAX_NOT_SUPPORTED = 2;
		public const int USER_REJECTION = 3;
		public const int NO_REASON = 4;

		/*accessible fields and methods*/
		public readonly DicomContext.ServiceInfo.PresentationContext pc;
		/// <summary>
		/// Starts as NO_REASON, so accepted() is false until setResult reads an ACCEPTED outcome.
		/// </summary>
		private int result;
		private System.String acceptedTS;
		private bool roleReversalResult = false;
		/// <summary>
		/// Remembered from set, so that setResult only asks for a role reversal answer when one was
		/// proposed.
		/// </summary>
		private bool requestRoleReversal = false;

		public override System.String ToString()
		{
			System.Text.StringBuilder res = new System.Text.StringBuilder();
			if (accepted())
				res.Append("Accepted[").Append(StandardTransferSyntaxUID.getName(acceptedTS)).Append("]");
			else
				res.Append("Rejected[").Append(getRejectReason()).Append("]");
			res.Append(", ").Append(pc.ToString());
			return res.ToString();
		}

		public DcmPresentationContext(DicomContext.ServiceInfo.PresentationContext pc)
		{
			result = NO_REASON;
			this.pc = pc;
		}

		public virtual void set(long peer, bool requestRoleReversal)
		{
			this.requestRoleReversal = requestRoleReversal;
			DcmDicomTk.msgAddPresCtx(peer, pc.abstractSyntax);
			for (int i = 0; i < pc.ts.Length; i++)
			{
				DcmDicomTk.msgSetTransferSyntax(peer, pc.ts[i]);
			}
			if (requestRoleReversal && pc.roleReversalSupported)
			{
				DcmDicomTk.msgProposeRoleReversal(peer, pc.abstractSyntax);
			}
		}

		public virtual void  setResult(long peer)
		{
			DcmDicomTk.ReturnParam pc = new DcmDicomTk.ReturnParam();
			DcmDicomTk.ReturnParam ts = new DcmDicomTk.ReturnParam();
			// The local pc and ts receive the abstract syntax and transfer syntax from the peer
			// message; the local pc shadows the field pc.
			result = DcmDicomTk.msgGetPresContextResult(peer, pc, ts);
			System.String absSyntax = pc.ToString();
			// An outcome for a different abstract syntax raises an exception, after result has
			// already been overwritten.
			if (System.String.CompareOrdinal(this.pc.abstractSyntax, absSyntax) != 0)
			{
				throw new java.lang.IllegalStateException("Presentation context missmatch - " + absSyntax);
			}
			if (result == ACCEPTED)
			{
				acceptedTS = ts.ToString();
				if (requestRoleReversal && this.pc.roleReversalSupported)
				{
					roleReversalResult = DcmDicomTk.msgRoleReversalResult(peer, absSyntax);
				}
			}
		}

		public virtual System.String getRejectReason()
		{
			// ACCEPTED and any code not listed fall to the default.
			switch (result)
			{
				
				case ABSTRACT_SYNTAX_NOT_SUPPORTED:  return "Abstract syntax not supported"; 
				case TRANSFER_SYNTAX_NOT_SUPPORTED:  return "Transfer Syntax not supported"; 
				case USER_REJECTION:  return "User rejection"; 
				default:  return "No reason"; 
				
			}
		}

		public virtual System.String RejectReason
		{
			get
			{
				return this.getRejectReason();
			}
		}

		public virtual System.String getAcceptedTS()
		{
			return acceptedTS;
		}

		public virtual System.String AcceptedTransferSyntax
		{
			get
			{
				return this.getAcceptedTS();
			}
		}

		public virtual bool accepted()
		{
			return result == ACCEPTED;
		}

		public virtual bool IsAccepted
		{
			get
			{
				return this.accepted();
			}
		}

		public virtual bool roleReversalAccepted()
		{
			return roleReversalResult;
		}

		public virtual bool IsRoleReversalAccepted
		{
			get
			{
				return roleReversalAccepted();
			}
		}
	}
}
