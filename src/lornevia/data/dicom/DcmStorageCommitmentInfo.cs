/*
 * Wraps a DICOM data set that lists SOP instances for storage commitment, with typed getters and
 * setters over its attributes. The data set either comes from the constructor or is created on the
 * first getDataset call under the name a subclass supplies through getDatasetName, and every other
 * method reaches it through getDataset. Committed instances are appended as ReferencedSOP items to
 * the Referenced SOP Sequence, and failed ones as FailedSOP items with a failure reason to the
 * Failed SOP Sequence. getInstance and getInstanceCount read only the referenced sequence.
 */
using System;
using lornevia.core;
using lornevia.data.model;
using ms = com.ms.vjsharp.lang;

namespace lornevia.data.dicom
{
	/// <summary>
	/// Contains the information about instances to be commmited or commit response returned.
	/// </summary>
	public abstract class DcmStorageCommitmentInfo
	{
		/// <summary>
		/// Reference to one SOP instance that cannot change after construction. The four-argument
		/// constructor sets the media file set ID and UID and leaves the retrieve AE title null;
		/// the three-argument one does the reverse.
		/// </summary>
		public class InstanceReference
		{
			public readonly string sopInstanceUID;
			public readonly string sopClassUID;
			public readonly string mediaFileSetID;
			public readonly string mediaFileSetUID;
			public readonly string retrieveAETitle;

            public InstanceReference(string sopClass, string sopInstance)
                : this(sopClass, sopInstance, null, null) { }

			public InstanceReference(string sopClass, string sopInstance, string mediaFileSetID, string mediaFileSetUID)
			{
				this.sopInstanceUID = sopInstance;
				this.sopClassUID = sopClass;
				this.mediaFileSetID = mediaFileSetID;
				this.mediaFileSetUID = mediaFileSetUID;
				this.retrieveAETitle = null;
			}
	
			public InstanceReference(String sopClass, String sopInstance, String retrieveAE)
			{
				this.sopInstanceUID = sopInstance;
				this.sopClassUID = sopClass;
				this.mediaFileSetID = null;
				this.mediaFileSetUID = null;
				this.retrieveAETitle = retrieveAE;
			}

		}

		#region Data Member
		DataSet dataset;
		#endregion Data Member

		#region Constructor
		public DcmStorageCommitmentInfo()
		{
		}

		public DcmStorageCommitmentInfo(DataSet info)
		{
			dataset = info;
		}
		#endregion Constructor

		public virtual DataSet getDataset()
		{
			if (dataset == null)
			{
				// An object built with the no-argument constructor gets a new data set here on
				// first access, and later calls return that same data set.
				dataset = ContextBroker.infospace().createDataSet(getDatasetName());
			}
			return dataset;
		}

		public abstract string getDatasetName();

		public virtual string getTransactionUID()
		{
			return getDataset().getStringAt(Dicom.TransactionUID, 0, null);
		}

		public virtual void setTransactionUID(string uid)
		{
			addAttribute(Dicom.TransactionUID, uid);
		}

		public virtual void addAttribute(int tag, object value)
		{
			getDataset().add(tag, value);
		}

		public virtual string getStorageMediaID()
		{
			return getDataset().getStringAt(Dicom.StorageMediaFileSetID, 0, null);
		}

		public virtual string getStorageMediaUID()
		{
			return getDataset().getStringAt(Dicom.StorageMediaFileSetUID, 0, null);
		}

		public virtual void setStorageMedia(string id, string uid)
		{
			addAttribute(Dicom.StorageMediaFileSetID, id);
			addAttribute(Dicom.StorageMediaFileSetUID, uid);
		}

		public virtual int getInstanceCount()
		{
			// With no sequence present the count is 0. Entries in the Failed SOP Sequence are not
			// counted.
			DataAttribute seq = getDataset().get(Dicom.ReferencedSOPSequence);
			return seq == null ? 0 : seq.size();
		}

		public virtual InstanceReference getInstance(int index)
		{
			SequenceAttribute seq = (SequenceAttribute)getDataset().get(Dicom.ReferencedSOPSequence);
			// A missing sequence, or an index at or past the item count, yields null instead of
			// throwing.
			if (seq == null || seq.size() <= index)
				return null;
			DataSet ds = seq.get(index);
			InstanceReference instObj = null;
			String instUID = ds.getStringAt(Dicom.ReferencedSOPInstanceUID, 0, null);
			String classUID = ds.getStringAt(Dicom.ReferencedSOPClassUID, 0, null);
			// An item that carries a Retrieve AE Title becomes an AE-based reference, and any
			// media file set attributes in it are ignored. Otherwise the media ID and UID are
			// read, and either may be null.
			if (ds.contains(Dicom.RetrieveAETitle))
				instObj = new InstanceReference(classUID, instUID, ds.getStringAt(Dicom.RetrieveAETitle, 0, null));
			else
				instObj = new InstanceReference(classUID, instUID, ds.getStringAt(Dicom.StorageMediaFileSetID, 0, null), ds.getStringAt(Dicom.StorageMediaFileSetUID, 0, null));

			return instObj;
		}

		public virtual void addInstance(String sopClass, String sopInstance)
		{
			addInstance(new InstanceReference(sopClass, sopInstance), 0);
		}

		public virtual void addInstance(InstanceReference instance)
		{
			addInstance(instance, 0);
		}

		/// <summary>
		/// A reason of 0 builds a ReferencedSOP item that holds whichever location fields are
		/// non-null. Any other value is stored as the Failure Reason, and the item goes to the
		/// Failed SOP Sequence without location attributes.
		/// </summary>
		protected virtual void addInstance(InstanceReference instance, int reason)
		{
			DataSet entry = null;
			int seqTag = Dicom.ReferencedSOPSequence;

			if (reason == 0)
			{
				//Dicom:ReferencedSOP
				entry = ContextBroker.infospace().createDataSet("dicom:ReferencedSOP");
				if (instance.mediaFileSetID != null)
					entry.add(Dicom.StorageMediaFileSetID, instance.mediaFileSetID);
				if (instance.mediaFileSetUID != null)
					entry.add(Dicom.StorageMediaFileSetUID, instance.mediaFileSetUID);
				if (instance.retrieveAETitle != null)
					entry.add(Dicom.RetrieveAETitle, instance.retrieveAETitle);
			}
			else
			{
				//Dicom:FailedSOP
				entry = ContextBroker.infospace().createDataSet("dicom:FailedSOP");
				entry.add(Dicom.FailureReason, reason);
				//Dicom:FailedSOPSequence
				seqTag = Dicom.FailedSOPSequence;
			}

			entry.add(Dicom.ReferencedSOPClassUID, instance.sopClassUID);
			entry.add(Dicom.ReferencedSOPInstanceUID, instance.sopInstanceUID);
			// The public overloads here always pass 0, so a failed entry is built only through a
			// call to this protected overload.
			getDataset().add(seqTag, entry);
		}
	}
}
