/*
 * Builds a patient, study, series and image hierarchy in a data repository and finds or removes
 * nodes in it. Each add method fills in a missing identifier for its own level, records it and
 * passes the same attribute set one level up, so the chain ends in addPatient, and only addPatient
 * writes anything. That write sends every attribute with the "dicom" prefix to the repository as
 * one dataset. The caller's attribute set is changed in place. Study and series lookups share one
 * traversal handler with getNode; removeStudy works directly on a cluster's patient and study
 * children.
 */
namespace lornevia.application.data.utilities
{
	using System;
	using Debug = System.Diagnostics.Debug;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.application.core.exceptions;
	using lornevia.application.core.utilities;
	
	/// <summary>  Utility class that provides methods for dealing with repository functions.
	/// </summary>
	/// <see cref="Identifiers">
	/// </see>
	public sealed class Repository
	{
		/// <summary>
		/// Carries the search criteria (local name, tag and expected value) into a tree traversal
		/// as the relay object, so the shared handler needs no state of its own.
		/// </summary>
		private class NodeInfo
		{
			private System.String nodeName;
			private int nodeTag = - 1;
			private System.String nodeValue;
			
			public NodeInfo(System.String localName, int tag, System.String value)
			{
				this.nodeName = null;
				this.nodeTag = - 1;
				this.nodeValue = null;
				this.nodeName = localName;
				this.nodeTag = tag;
				this.nodeValue = value;
			}
			
			public virtual System.String localName()
			{
				return nodeName;
			}
			
			public virtual int tag()
			{
				return nodeTag;
			}
			
			public virtual System.String value()
			{
				return nodeValue;
			}
		}
		
		/// <summary>
		/// Returns the candidate if it is a DataNode whose local name matches case-insensitively
		/// and whose first string value at the tag equals the wanted value exactly, with "" when
		/// the tag is absent. It returns null for every other candidate.
		/// </summary>
		public class NodeSeekerHandler : lornevia.data.model.DataEntity.TraverseHandler
		{
			public virtual System.Object handle(lornevia.data.model.DataEntity candidate, System.Object relay, java.util.List path)
			{
				if (candidate is lornevia.data.model.DataNode)
				{
					Repository.NodeInfo nodeInfo = (Repository.NodeInfo) relay;
					lornevia.data.model.DataNode node = (lornevia.data.model.DataNode) candidate;
					if ((System.String.Equals(node.localName(), nodeInfo.localName(), System.StringComparison.OrdinalIgnoreCase)) && (node.getStringAt(nodeInfo.tag(), 0, "").Equals(nodeInfo.value())))
					{
						return node ;
					}
				}
				return null;
			}
		}
		
		/// <summary>
		/// One handler instance serves every lookup, because all per-call criteria come in through
		/// the relay argument.
		/// </summary>
		private static readonly lornevia.data.model.DataEntity.TraverseHandler nodeSeeker;
		
		/// <summary>
		/// Writes the set as a single dataset: beginDataset, then one addAttribute per attribute
		/// whose infoset prefix is "dicom" (any case), using only its first value, then endDataset.
		/// </summary>
		private static void  addAttributes(lornevia.data.DataSource repository, lornevia.data.model.DataSet attributes, System.String sopClass)
		{
			if (repository == null)
			{
				throw new AppIllegalArgumentException("Null repository specified.");
			}
			
			if (attributes == null)
			{
				throw new AppIllegalArgumentException("Null attributes specified.");
			}
			
			if (!(repository is lornevia.data.DataTransformer))
			{
				throw new AppIllegalArgumentException("The repository must implement DataTransformer.");
			}
			
			// A null, empty or whitespace-only SOP class falls back to the preference value, or to
			// the built-in default when no preference is set.
			if ((sopClass == null) || "".Equals(sopClass.Trim()))
			{
				sopClass = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(Repository)), "DefaultSOPClass", "1.2.840.10008.5.1.4.1.1.4");
			}
			
			lornevia.data.DataTransformer dest = (lornevia.data.DataTransformer) repository;
			dest.beginDataset(sopClass);
			
			{
				java.util.Iterator it = attributes.iterator();
				while (it.hasNext())
				{
					lornevia.data.model.DataAttribute candidate = (lornevia.data.model.DataAttribute) it.next();
					if (System.String.Equals(candidate.infospace().getPrefix(candidate.infoset()), "dicom", System.StringComparison.OrdinalIgnoreCase))
					{
						dest.addAttribute(candidate.tag(), candidate.getAt(0));
					}
				}
			}
			
			dest.endDataset();
		}
		
		/// <summary>
		/// If the set has no patient ID, a generated one is stored. That ID is then also copied
		/// into tag 0x100010 if that tag is empty, so a bare set ends up with the same value in
		/// both tags. The ID is read back before the write so the caller gets it.
		/// </summary>
		public static System.String addPatient(lornevia.data.DataSource repository, lornevia.data.model.DataSet attributes, System.String sopClass)
		{
			if (attributes == null)
			{
				throw new AppIllegalArgumentException("Null attributes specified in addPatient().");
			}
			
			if (!attributes.contains(0x100020))
			{
				attributes.setAt(0x100020, 0, Identifiers.DICOM.generatePatientID());
			}
			
			System.String patientId = attributes.getStringAt(0x100020, 0, "");
			if (!attributes.contains(0x100010))
			{
				attributes.setAt(0x100010, 0, patientId);
			}
			
			addAttributes(repository, attributes, sopClass);
			return patientId;
		}
		
		/// <summary>
		/// The UID is read before the call to addPatient because addPatient returns the patient ID,
		/// not the study UID.
		/// </summary>
		public static System.String addStudy(lornevia.data.DataSource repository, lornevia.data.model.DataSet attributes, System.String sopClass)
		{
			if (attributes == null)
			{
				throw new AppIllegalArgumentException("Null attributes specified in addStudy().");
			}
			
			if (!attributes.contains(0x20000D))
			{
				attributes.setAt(0x20000D, 0, Identifiers.DICOM.generateUID());
			}
			
			System.String studyUid = attributes.getStringAt(0x20000D, 0, "");
			addPatient(repository, attributes, sopClass);
			return studyUid;
		}
		
		/// <summary>
		/// Throws, as getStudy does, when the repository or UID is null.
		/// </summary>
		public static bool containsStudy(lornevia.data.DataSource repository, System.String studyInstanceUid)
		{
			return getStudy(repository, studyInstanceUid) != null;
		}
		
        public static lornevia.data.model.DataNode getStudy(lornevia.data.DataSource repository, System.String studyInstanceUid)
        {
            return getNode(repository, "study", 0x20000D, studyInstanceUid);
        }
		
		/// <summary>
		/// Accepts only a cluster. It removes the first study whose UID matches from its patient,
		/// and also removes that patient from the root if it has no studies left. Every child at
		/// both levels must be a DataNode.
		/// </summary>
		public static void  removeStudy(lornevia.data.DataSource repository, System.String studyInstanceUid)
		{
			if (repository == null)
			{
				throw new AppIllegalArgumentException("Null repository specified in removeStudy().");
			}
			
			if ((studyInstanceUid == null) || (studyInstanceUid.Length < 1))
			{
				throw new AppIllegalArgumentException("Null item specified in removeStudy().");
			}
			
			if (!(repository is lornevia.data.DataCluster))
			{
				throw new AppIllegalArgumentException("Only DataCluster's handled in removeStudy().");
			}
			
			lornevia.data.model.DataNode target = null;
			lornevia.data.DataCluster cluster = (lornevia.data.DataCluster) repository;
			
			// loop patients
            java.util.Iterator patientIt = cluster.getRoot().children().iterator();
            while ( patientIt.hasNext( ) )
            {
                lornevia.data.model.DataNode patient = ( lornevia.data.model.DataNode ) patientIt.next();
                java.util.Iterator studyIt = patient.children().iterator();
                while ( studyIt.hasNext() )
                {
                    lornevia.data.model.DataNode study = ( lornevia.data.model.DataNode ) studyIt.next();
                    if (study.getStringAt( 0x20000D, 0, "" ).Equals( studyInstanceUid ) )
                    {
                        target = study;
                        break;
                    }
                } // while

                // A match stops the patient loop. target is reset so the outer removal runs only
                // when the emptied patient itself is the target.
                if ( target != null )
                {
                    patient.children().remove( target );
                    target = null;
                    if ( patient.children().size() == 0 )
                    {
                        target = patient;
                    }
                    break;
                }
            } // while

            if ( target != null )
            {
                cluster.getRoot().children().remove( target );
            }
		}
		
		/// <summary>
		/// Same pattern as addStudy, one level lower: a UID is made if missing, then the chain
		/// continues to study and patient.
		/// </summary>
		public static System.String addSeries(lornevia.data.DataSource repository, lornevia.data.model.DataSet attributes, System.String sopClass)
		{
			if (attributes == null)
			{
				throw new AppIllegalArgumentException("Null attributes specified in addSeries().");
			}
			
			if (!attributes.contains(0x20000E))
			{
				attributes.setAt(0x20000E, 0, Identifiers.DICOM.generateUID());
			}
			
			System.String seriesUid = attributes.getStringAt(0x20000E, 0, "");
			addStudy(repository, attributes, sopClass);
			return seriesUid;
		}
		
        public static lornevia.data.model.DataNode getSeries(lornevia.data.DataSource repository, System.String seriesInstanceUid)
        {
            return getNode(repository, "series", 0x20000E, seriesInstanceUid);
        }
		
		/// <summary>
		/// On an empty set this one call generates the image, series and study UIDs and a patient
		/// ID, copies the patient ID into tag 0x100010 and writes everything once.
		/// </summary>
		public static System.String addImage(lornevia.data.DataSource repository, lornevia.data.model.DataSet attributes, System.String sopClass)
		{
			if (attributes == null)
			{
				throw new AppIllegalArgumentException("Null attributes specified in addImage().");
			}
			
			if (!attributes.contains(0x80018))
			{
				attributes.setAt(0x80018, 0, Identifiers.DICOM.generateUID());
			}
			
			System.String imageUid = attributes.getStringAt(0x80018, 0, "");
			addSeries(repository, attributes, sopClass);
			return imageUid;
		}
		
		/// <summary>
		/// A cluster is searched by traversing its root with the shared handler. Any other source
		/// is scanned item by item: from each item the code climbs toward its ancestors, looking
		/// for a node with the wanted name.
		/// </summary>
		private static lornevia.data.model.DataNode getNode(lornevia.data.DataSource repository, System.String localName, int tag, System.String id)
		
		{
			if (repository == null)
			{
				throw new AppIllegalArgumentException("Null repository specified in getNode().");
			}
			
			if (id == null)
			{
				throw new AppIllegalArgumentException("Null instance id specified in getNode().");
			}
			
			if (repository is lornevia.data.DataCluster)
			{
                lornevia.data.DataCluster cluster = ( lornevia.data.DataCluster ) repository;
                lornevia.data.model.DataEntity root = cluster.getRoot();
                lornevia.data.model.DataNode target = ( lornevia.data.model.DataNode ) root.
                    traverse( nodeSeeker, new NodeInfo( localName, tag, id )
                );
                if ( target != null )
                {
                    return target ;
                }
                return null ;
			}
			else
			{
                // loop patients
                java.util.Iterator patientIt = repository.content().iterator();
                while ( patientIt.hasNext() )
                {
                    DataNode next = ( DataNode ) patientIt.next();

                    // Climbs until the node's name is the wanted one or "Root". For example, an
                    // image item searched for "series" stops at its series parent.
                    while (
                        !System.String.Equals( next.localName(), localName, System.StringComparison.OrdinalIgnoreCase ) &&
                        !System.String.Equals( next.localName(), "Root", System.StringComparison.OrdinalIgnoreCase )
                    )
                    {
                        next = next.getParent();
                    }
                    // A climb that ended at "Root", or at a node whose ID differs, goes on to the
                    // next item instead of returning.
                    if (
                        System.String.Equals( next.localName(), localName, System.StringComparison.OrdinalIgnoreCase ) &&
                        next.getStringAt( tag, 0, "" ).Equals( id )
                    )
                    {
                        return next ;
                    }
                }
                return null;
			}
		}
		
		/// <summary>
		/// Returns the first match of the selection, or null when select gives null or an empty
		/// array.
		/// </summary>
		public static lornevia.data.model.DataEntity selectFirst(lornevia.data.model.DataEntity entity, System.String xpath)
		{
			lornevia.data.model.DataEntity[] hit = entity.select(xpath);
			if (hit != null && hit.Length > 0)
			{
				return hit[0];
			}
			return null;
		}
		static Repository()
		{
            nodeSeeker = new Repository.NodeSeekerHandler( );
		}
	}
}
