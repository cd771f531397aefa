/*
 * An exception that carries a message, a fault code and an inner throwable. Null values are
 * replaced on construction, so the getters and ToString never meet null. Each new instance writes
 * its ToString text to System.Diagnostics.Trace.
 */
using System;

namespace lornevia.application.c4.services.util
{
	
	/// <summary> Exception class specifieng all required information 
	/// for transfering to SOAP exception which therafter 
	/// could be reversed to the actual exception
	/// 
	/// </summary>
	public class ServiceException:java.lang.Exception
	{
		public const System.String NOT_AUTHORIZED = "User not authorized to execute this operation";
		public const System.String INVALID_ARGUMENTS = "Missing or invalid argument(s) for this operation";
		
		private readonly java.lang.Throwable internalException;
		private readonly System.String faultCode;
		
		/// <summary>
		/// This delegates with an empty fault code and a null cause, and the cause then becomes a
		/// new java.lang.Exception.
		/// </summary>
		public ServiceException(System.String error):this(error, "", null)
		{
		}
		
		public ServiceException(System.String error, System.String faultCode, java.lang.Throwable excp):base(error)
		{
			if (faultCode == null)
				this.faultCode = "";
			else
				this.faultCode = faultCode;
			
			if (excp == null)
				internalException = new java.lang.Exception();
			else
				internalException = excp;
			
            // This runs only after both fields are set, because ToString reads them.
            System.Diagnostics.Trace.WriteLine(this.ToString());
		}
		
		public virtual java.lang.Throwable getInternalException()
		{
			return internalException;
		}
		
		public virtual System.String getFaultCode()
		{
			return faultCode;
		}
		
		public override System.String ToString()
		{
			// For message "x" and fault code "F" the text begins
			// "ServiceException\nMessage:x\nFault code:F\nInternal exception:", followed by the
			// inner exception's ToString.
			java.lang.StringBuffer theString = new java.lang.StringBuffer("ServiceException\n");
			
			theString.append("Message:");
			theString.append(getMessage());
			theString.append('\n');
			
			theString.append("Fault code:");
			theString.append(faultCode);
			theString.append('\n');
			
			theString.append("Internal exception:");
			theString.append(internalException.ToString());
			
			return theString.ToString();
		}
    } // END class ServiceException
} // END namespace lornevia.application.c4.services.util
