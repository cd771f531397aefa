/*
 * Runs the client side of a C-FIND. onPrimitive handles confirmation primitive 16. Each pending
 * status 0xff00 or 0xff01 opens a new FindResult, and receiveData fills that result until its
 * dataset is read completely. Any other status confirms the command. When maxResults is positive
 * it counts down the pending responses, and reaching zero cancels the command.
 */
namespace lornevia.data.dicom
{
	using System;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.core;
	using lornevia.imaging;
	using lornevia.util;
	
	/// <summary>
	/// DcmFindCmd
	/// </summary>
	public class DcmFindCmd:DcmMsgDimse
	{
		public const int typeID = 13;
		private int maxResults;
		
		public DcmFindCmd(System.String sopClassUID):base(typeID, sopClassUID)
		{
			// Zero means no limit.
			maxResults = 0;
			priority = 1;
			dataToSend = true;
		}
		
		
		
		
		/// <summary>  A value 0 will cause the SCP to not impose any limit on the number of matches
		/// returned.
		/// </summary>
		public virtual void  setMaxResults(int results)
		{
			maxResults = results;
		}
		public override void  onPrimitive(int prim)
		{
			if (prim != 16)
			{
				base.onPrimitive(prim);
				return ;
			}
			int status = getConfirmationStatus();
			
			// Any previous result still open is completed first, so each pending response yields a
			// separate FindResult.
			if (status == 0xff00 || status == 0xff01)
			{
				if (currentResult != null && !currentResult.isCompleted())
				{
					currentResult.complete();
				}
				currentResult = new FindResult((status == 0xff01), this);
				
				// With maxResults 2, the second pending response brings it to 0 and cancel is
				// called. A value of 0 is never decremented.
				if (maxResults > 0)
				{
					if (--maxResults == 0)
					{
						cancel();
					}
				}
			}
			else
			{
				confirm(status);
			}
		}
		
		public override System.String getDataSetName()
		{
			return "dicom:CFindResult";
		}
		private FindResult currentResult;
		
		/// <summary>
		/// Data arriving before any pending response throws. Once the result is complete it is
		/// cleared, so the next pending response starts a fresh one.
		/// </summary>
		public override void  receiveData(DcmIO source)
		{
			if (currentResult == null)
			{
				throw new java.lang.IllegalStateException("Got data without result");
			}
			
			currentResult.receiveData(source);
			
			//get a flag when receive is complete
			if (currentResult.isCompleted())
			{
				dataToReceive = false;
				currentResult = null;
			}
		}
		
		/// <summary>
		/// Status 0 and cancel status 0xfe00 both count as success. Negative and all other values
		/// count as failure.
		/// </summary>
		public override bool succeded()
		{
			int s = getStatusCode();
			if (s < 0)
				return false;
			
			switch (s)
			{
				
				case 0: 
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
			return "CFind";
		}
		
		public class FindResult:PartialResult
		{
			private DcmReader.DcmReaderStatus readStatus = null;
			
			private bool partialMatch = false;
			
			public const int typeID = 15;
			
			/// <summary>
			/// Status element 0x0900 is preset to the pending code the result was created for.
			/// </summary>
			public FindResult(bool partialMatch, DcmMsgDimse host):base(typeID, host)
			{
				this.partialMatch = partialMatch;
				msgResult = new DataSet(lornevia.core.ContextBroker.infospace().getDataSetDefinition("dicom:CFindResult"));
				msgResult.set(0x0900, new java.lang.Integer(partialMatch ? 0xff01 : 0xff00)); // Status
			}
			public override bool isWarning()
			{
				return partialMatch;
			}
			
			/// <summary>
			/// The reader is created on the first chunk, and the same readStatus continues across
			/// chunks. An exception state is rethrown before complete is reached; otherwise the
			/// source is disposed.
			/// </summary>
			public virtual void  receiveData(DcmIO source)
			{
				if (readStatus == null)
				{
					DcmReader reader = new DcmReader();
					readStatus = reader.readDataSet(msgResult, source, host.getTransferSyntax());
				}
				
				if (readStatus.read())
				{
					if (readStatus.state() is java.lang.RuntimeException)
					{
						throw (java.lang.RuntimeException) readStatus.state();
					}
					else
					{
						source.dispose();
						readStatus = null;
					}
					complete();
				}
			}
			
			public override System.String ToString()
			{
				return (partialMatch?"C-Find pending (partial match) ":"C-Find pending ");
			}
		}
	}
}
