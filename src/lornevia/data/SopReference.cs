using System;
using java.lang;
using lornevia.data.dicom;

namespace lornevia.data
{
	/// <summary> Reference to a SOP instance and one of its frames.</summary>
	public sealed class SopReference
	{
		/// <summary> Indicates invalid SOP instance UID.<br></summary>
		public const System.String InvalidSopInstanceUid = "";

		/// <summary> Invalid frame number.<br></summary>
		public const System.Int32 InvalidFrameNumber = - 1;

		/// <summary> Invalid SOP reference instance.<br></summary>
		public static readonly SopReference InvalidSopReference = new SopReference(InvalidSopInstanceUid, InvalidFrameNumber);

		/// <summary> Hashcode of this instance.</summary>
		private readonly System.Int32 hashcode;

		/// <summary> Indicates SOP instance UID.</summary>
		public readonly System.String sopInstance;
		
		/// <summary> Indicates the frame in SOP instance.<br></summary>
		public readonly System.Int32 frame;
		
		/// <summary> Constructs reference from a given node, which is either a frame
		/// or a SOP instance.</summary>
		public SopReference(lornevia.data.model.DataNode node)
		{
			// A null node gives the invalid reference, with the empty UID and frame -1, so
			// isValid() reports false.
			if (node == null)
			{
                sopInstance = SopReference.InvalidSopInstanceUid;
				frame = SopReference.InvalidFrameNumber;
			}
			else if (node.definition().isDerivedFrom(node.infospace().getDataSetDefinition(Dicom.Frame)))
			{
				// A frame takes its SOP instance UID from the parent dataset and its frame number
				// from its own attribute; without a parent the UID is invalid.
				lornevia.data.model.DataNode parent = node.getParent();
                sopInstance = (parent == null) ? SopReference.InvalidSopInstanceUid : parent.getStringAt(0x00080018, 0, SopReference.InvalidSopInstanceUid);
				frame = node.getIntAt(0x2001107C, 0, SopReference.InvalidFrameNumber);
			}
			else
			{
                // A non-frame node is an instance reference: frame 0 when a UID is present,
                // otherwise -1, so isValid() fails for a missing UID.
                sopInstance = node.getStringAt(0x00080018, 0, SopReference.InvalidSopInstanceUid);
                frame = sopInstance.Equals(SopReference.InvalidSopInstanceUid) ? SopReference.InvalidFrameNumber : 0;
			}
			// The hash is computed once because both fields are readonly; Equals compares it first
			// as a cheap reject.
			this.hashcode = hash();
		}
		
		/// <summary> Constructs reference from its text form, "uid" for the instance or
		/// "uid@frame" for one of its frames; a null or empty text gives the invalid reference.</summary>
		public SopReference(System.String reference)
		{
			int at = (reference == null) ? -1 : reference.IndexOf('@');
			if (reference == null || reference.Length == 0 || at == 0)
			{
				sopInstance = SopReference.InvalidSopInstanceUid;
				frame = SopReference.InvalidFrameNumber;
			}
			else
			{
				sopInstance = (at < 0) ? reference : reference.Substring(0, at);
				frame = (at < 0) ? 0 : java.lang.Integer.parseInt(reference.Substring(at + 1));
			}
			this.hashcode = hash();
		}
		
		/// <summary> Constructs reference with the given parameters.</summary>
		public SopReference(System.String sopInstance, System.Int32 frame)
		{
			this.sopInstance = sopInstance;
			this.frame = frame;
			this.hashcode = hash();
		}

        public override System.Boolean Equals(System.Object o)
        {
            if (this == o)
            {
                return true;
            }
            else if (o is SopReference)
            {
                SopReference reference = (SopReference) o;
                if (hashcode != reference.hashcode)
                {
                    return false;
                }
                if (frame != reference.frame)
                {
                    return false;
                }
                return sopInstance.Equals(reference.sopInstance);
            }
            else if (o is lornevia.data.model.DataNode)
            {
                lornevia.data.model.DataNode n = (lornevia.data.model.DataNode) o;
                // A DataNode compares equal when the reference built from it matches, so equality
                // with nodes holds only in this direction.
                return this.Equals(new SopReference(n));
            }
            return false;
        }
		
		private System.Int32 hash()
		{
			System.Int32 result = 17;
			// For example, with a UID hash of h and frame 2 the result is 37 * (37 * 17 + h) + 2;
			// overflow wraps, which is harmless for a hash.
			result = 37 * result + sopInstance.GetHashCode();
			result = 37 * result + frame;
			return result;
		}

        public override System.Int32 GetHashCode()
        {
            return this.hashcode;
        }
		
		public System.Boolean isValid()
		{
			// Both parts must be valid: a UID with frame -1, or frame 0 with an empty UID, is
			// still invalid.
			return frame != SopReference.InvalidFrameNumber && !sopInstance.Equals(SopReference.InvalidSopInstanceUid);
		}

        public override System.String ToString()
        {
            if (!isValid())
            {
                return "{invalid.reference}";
            }
            System.Text.StringBuilder buf = new System.Text.StringBuilder(sopInstance);
            // Frame 0 means the whole instance, so only positive frames are appended as
            // "uid@frame".
            if (frame > 0)
            {
                buf.Append('@').Append(frame);
            }
            return buf.ToString();
        }
	}
}
