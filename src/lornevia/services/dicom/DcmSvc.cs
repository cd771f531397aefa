/*
 * Declares the constants of the DICOM service protocol. An infoset is loaded through Configurator,
 * and for each message kind the DataSet definition and attribute tags are looked up from it by
 * name during static initialization. Store and Commit are requests built on Action, while
 * StoreResult and CommitResult are responses built on Result. CommitTransaction carries a refid
 * and a transaction UID. Status maps result strings onto four fixed codes.
 */
using lornevia.data.model;
using lornevia.services.messaging;
using lornevia.services.utility;
using lornevia.util;

using System;

namespace lornevia.services.dicom
{
    //--- DICOM service protocol interface
	[com.ms.vjsharp.cor.JavaInterface]
	public interface DcmSvc
    {
    	const String prefix = "dcmsvc";

    	///<summary>
    	///Service protocol infoset.
    	///</summary>
    	public static readonly Infoset infoset =
    		Configurator.getInfoset(Resources.infoset);

    	///<summary>
    	///Service namespace.
    	///</summary>
    	public static readonly String @namespace = infoset.@namespace();

    	//--- DICOM SOP common data elements ---------------------
    	[com.ms.vjsharp.cor.JavaFlags(41)]
		public class SopReference
		{
            /// <summary>
            /// Definition and tags for one referenced SOP instance: its class UID, instance UID and
            /// URN.
            /// </summary>
            public static readonly DataSetDefinition def =
                infoset.getDataSetDefinition("SopReference");

            public static readonly int referencedSopClassUid =
                infoset.getAttributeDefinition("referencedSopClassUid").getTag();
            public static readonly int referencedSopInstanceUid =
                infoset.getAttributeDefinition("referencedSopInstanceUid").getTag();
            public static readonly int referencedSopUrn =
                infoset.getAttributeDefinition("referencedSopUrn").getTag();
		}

    	[com.ms.vjsharp.cor.JavaFlags(41)]
		public class SopResult : DcmSvc.SopReference
		{
            /// <summary>
            /// Adds the per-instance outcome to the tags inherited from SopReference; desciption
            /// resolves the description attribute.
            /// </summary>
            public static readonly int status =
                infoset.getAttributeDefinition("status").getTag();
            public static readonly int desciption =
                infoset.getAttributeDefinition("description").getTag();
		}

		// DICOM service module--------------------------------
    	///<summary>
    	///Common action attributes.
    	///</summary>
    	[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Action : Message
		{
            /// <summary>
            /// remoteAE and referencedSopSequence are shared by the Store and Commit requests
            /// through inheritance.
            /// </summary>
            public static readonly int remoteAE =
                infoset.getAttributeDefinition("remoteAE").getTag();
            public static readonly int referencedSopSequence =
                infoset.getAttributeDefinition("referencedSopSequence").getTag();
		}

    	///<summary>
    	///Common result attributes.
    	///</summary>
    	[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Result : Message
		{
            /// <summary>
            /// These look up the same attribute names in the same infoset as SopResult and Action,
            /// so they resolve to the same tags.
            /// </summary>
            public static readonly int status =
                infoset.getAttributeDefinition("status").getTag();
            public static readonly int desciption =
                infoset.getAttributeDefinition("description").getTag();
            public static readonly int referencedSopSequence =
                infoset.getAttributeDefinition("referencedSopSequence").getTag();
		}

    	///<summary>
    	///Store SOP instance.
    	///</summary>
    	[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Store : Action
		{
        	// Request DataSet definition
            public static readonly DataSetDefinition def =
                infoset.getDataSetDefinition("Store");
		}

    	///<summary>
    	///Store response.
    	///</summary>
    	[com.ms.vjsharp.cor.JavaFlags(41)]
		public class StoreResult : Result
		{
        	// Response DataSet definition
            public static readonly DataSetDefinition def =
                infoset.getDataSetDefinition("StoreResult");
		}

    	///<summary>
    	///Commit to store SOP instances.
    	///</summary>
    	[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Commit : Action
		{
        	// Request DataSet definition
            public static readonly DataSetDefinition def =
                infoset.getDataSetDefinition("Commit");
		}

    	///<summary>
    	///Commit response.
    	///</summary>
    	[com.ms.vjsharp.cor.JavaFlags(41)]
		public class CommitResult : Result
		{
        	// Response DataSet definition
            public static readonly DataSetDefinition def =
                infoset.getDataSetDefinition("CommitResult");
		}

    	// DICOM service configuration module-----------------
    	///<summary>
    	///Commit transaction DataSet.
    	///</summary>
    	[com.ms.vjsharp.cor.JavaFlags(41)]
		public class CommitTransaction : Message
		{
        	//--- Message specialization DataSet
            public static readonly DataSetDefinition def =
                infoset.getDataSetDefinition("CommitTransaction");

        	//--- Common tags
            public static readonly int refid =
                infoset.getAttributeDefinition("refid").getTag();
            /// <summary>
            /// Both tags are resolved from this protocol's infoset, as are the other tags.
            /// </summary>
            public static readonly int transactionUid =
                infoset.getAttributeDefinition("transactionUid").getTag();
		}

    	// DICOM Service Enumerations-------------------------
    	///<summary>
    	///DICOM operation status enumeration.
    	///</summary>
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class Status:IntEnum
		{
			// List every enum constant by name and value
			private Status(System.String name, int value)
				: base(name, value)
			{
			}

			// The constants
			public static readonly Status unknown =
				new Status("unknown", 0);
			/// <summary>
			/// The strings passed to the base differ from the field names: succeeded carries
			/// Success, fair carries Warning and failed carries Failure.
			/// </summary>
			public static readonly Status succeeded =
				new Status("Success", 1);
			public static readonly Status fair =
				new Status("Warning", 2);
			public static readonly Status failed =
				new Status("Failure", 3);

			// Utility
			public static Status fromString(string name)
			{
				Status value;

				// Compares name, ignoring case, with each constant's string form in turn. A null
				// name matches nothing and yields unknown, and unknown itself is never tested
				// because the fallback already returns it.
				if (Status.succeeded.ToString().
						Equals(name, StringComparison.OrdinalIgnoreCase)) {
					value = Status.succeeded;

				} else if (Status.fair.ToString().
						Equals(name, StringComparison.OrdinalIgnoreCase)) {
					value = Status.fair;

				} else if (Status.failed.ToString().
						Equals(name, StringComparison.OrdinalIgnoreCase)) {
					value = Status.failed;

				} else {
					value = Status.unknown;
				}

				return value;
			}
		}
	}
}
