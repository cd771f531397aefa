/*
 * Builds a move request whose destination AE title is passed into the command through
 * setCommandElements. Each response primitive 20 may carry sub-operation counts, which are added
 * to msgResult. A pending status 0xff00 hands that result to a MovePendingResult and clears
 * msgResult. Any other status confirms the command once no data remains to be received. succeded,
 * isWarning and isCancelled classify the final status code, and a negative code makes each of them
 * return false.
 */
namespace lornevia.data.dicom
{
	using System;
	using lornevia.data.model;
	
	/// <summary>
	/// DcmMoveCmd
	/// </summary>
	public class DcmMoveCmd:DcmMsgDimse
	{
		public const int typeID = 17;
		private System.String moveAE;
		
		public DcmMoveCmd(System.String destinationAE, System.String sopClassUID):base(typeID, sopClassUID)
		{
			dataToSend = true;
			priority = 1;
			moveAE = destinationAE;
		}
		public override System.String getDataSetName()
		{
			return "dicom:CMoveResult";
		}
		public override void  onPrimitive(int prim)
		{
			if (prim != 20)
			{
				base.onPrimitive(prim);
			}
			else
			{
				// Sub-operation counts are added only when the remaining count is 0 or more.
				int status = getConfirmationStatus();
				
				// msgGetMoveInfo fills these four return parameters from the peer message in one
				// call: remaining, completed, failed and warning.
				DcmDicomTk.ReturnParam rem = new DcmDicomTk.ReturnParam();
				DcmDicomTk.ReturnParam comp = new DcmDicomTk.ReturnParam();
				DcmDicomTk.ReturnParam fail = new DcmDicomTk.ReturnParam();
				DcmDicomTk.ReturnParam warn = new DcmDicomTk.ReturnParam();
				DcmDicomTk.msgGetMoveInfo(peer, rem, comp, fail, warn);
				if (rem.getIntValue() >= 0)
				{
					msgResult.add(0x1020, rem.getIntValue()); // Number of Remaining Sub-operations
					msgResult.add(0x1021, comp.getIntValue()); // Number of Completed Sub-operations
					msgResult.add(0x1022, fail.getIntValue()); // Number of Failed Sub-operations
					msgResult.add(0x1023, warn.getIntValue()); // Number of Warning Sub-operations
				}
				// Each pending status passes the current result to a MovePendingResult, and the
				// next one starts fresh.
				if (status == 0xff00)
				{
					new MovePendingResult(msgResult, this);
					// Clearing msgResult leaves the data set now held by the MovePendingResult
					// untouched by later responses.
					msgResult = null;
				}
				else if (!dataToReceive)
				{
					confirm(status);
				}
			}
		}
		
		
		override public void  setCommandElements()
		{
			base.setCommandElements();
			// The destination AE title given to the constructor is set as command element 3.
			DcmDicomTk.msgSetCmdElementString(peer, 3, moveAE);
		}
		
		public override bool isWarning()
		{
			int s = getStatusCode();
			
			if (s < 0)
				return false;
			
			// Only 0xb000 is reported as a warning, and it still counts as success in succeded.
			return s == 0xb000;
		}
		
		/// <summary>
		/// Warning (0xb000) and cancelled (0xfe00) count as success along with 0.
		/// </summary>
		public override bool succeded()
		{
			int s = getStatusCode();
			if (s < 0)
				return false;
			
			switch (s)
			{
				
				case 0: 
				case 0xb000: 
				case 0xfe00: 
					return true;

                default:
                    return false;

            }
        }

        public override bool isCancelled()
        {
            int s = getStatusCode();

            if (s < 0)
                return false;

            return s == 0xfe00;
        }

        public override System.String ToString()
        {
            return "C-Move";
        }

        public class MovePendingResult : PartialResult
        {
            public const int typeID = 19;

            /// <summary>
            /// Completes at once, since the data set it receives already holds the counts.
            /// </summary>
            public MovePendingResult(DataSet res, DcmMsgDimse host)
                : base(typeID, host)
            {
                msgResult = res;
                complete();
            }

            public override System.String ToString()
            {
                // Only counts present in the data set are listed, in the order completed, failed,
                // remaining. The warning count 0x1023 is never shown, and a result with no counts
                // gives just the prefix.
                System.String s = "";
                if (msgResult != null)
                {
                    if (msgResult.contains(0x1021))
                    {
                        s += msgResult.get(0x1021).toDcmString() + " completed, ";
                    }
                    if (msgResult.contains(0x1022))
                    {
                        s += msgResult.get(0x1022).toDcmString() + " failed, ";
                    }
                    if (msgResult.contains(0x1020))
                    {
                        s += msgResult.get(0x1020).toDcmString() + " remaining";
                    }
                }
                return "C-Move pending  " + s;
            }
        }
	}
}
