/*
 * Keeps series shown in several views aligned with each other, using a registration data model
 * that arrives on the model port. ModelPortListener builds a Root from that data set. Root,
 * Registration, Activation and Group each wrap their part of the data set in a DataSentry and
 * listen for attribute changes: sequence changes rebuild their object maps, and scale,
 * translation, rotation, enabled and reset changes are passed to the outer instance. Changes to a
 * member's scale, pan, center or orientation are converted through activation transforms into the
 * group's reference member and from there to the other members. The reset entry points from
 * Render2DReset and Render3DReset first call checkForNewSeries, which notices a series change and
 * reloads stored activations from persistence pins or files keyed by "<ref>_<cmp>" pair
 * identifiers, and then compute initial size, center, orientation and displayed area.
 */
using System;

using java.util;

using lornevia.core;
using lornevia.application.core;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.data;
using lornevia.data.model;
using lornevia.application.data.utilities;
using lornevia.imaging;
using lornevia.toolkit;
using lornevia.toolkit.utility;

using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.application.imaging.utilities
{
	
	public partial class DataRegistration:PortalImpl, Actor, Render2DReset, Render3DReset
	{
		
		/// <summary>
		/// Tag numbers and element names of the registration data model. The const tags can serve
		/// as switch labels in the listeners below. The static readonly tags are looked up by
		/// attribute name through Infoset.tag when this type is initialized, so they depend on the
		/// infoset file having loaded.
		/// </summary>
		public sealed class Model
		{
			
			public const int registration = 1695093140;
			public static readonly int pair = DataRegistration.Infoset.tag("pair");
			public sealed class Registration
			{
				public const string Name = "dataregistration:Registration";
				/// <summary>
				/// The name tag has the same number in Registration, Activation, Group and Member.
				/// That is why the reconcile methods read activation and group names with
				/// Model.Registration.name, and applyMemberData reads member names with it too.
				/// </summary>
				public const int name = 1695093141;
				public const int enabled = 1695093142;
				public const int reference = 1695093143;
				/// <summary>
				/// A change to this tag makes RegistrationListener call registrationReset, which
				/// queues a DeferredRegistrationReset rather than resetting inside the callback.
				/// </summary>
				public const int reset = 1695093144;
                /// <summary>
                /// The activation and group tags name the sequences that Registration.reconcile
                /// turns into Activation and Group objects; any change to either one re-runs that
                /// reconcile.
                /// </summary>
                public const int activation = 1695093145;
                public const int group = 1695093146;
                public static readonly int matchModality = DataRegistration.Infoset.tag("matchModality");
                public static readonly int linkDisplayedArea = DataRegistration.Infoset.tag("linkDisplayedArea");
                public static readonly int autoLoad = DataRegistration.Infoset.tag("autoLoad");
				public sealed class Activation
				{
					public const string Name = "dataregistration:Activation";
					public const int name = 1695093141;
					/// <summary>
					/// These are the three values an activation holds. ActivationListener maps a
					/// change of each to activationScaleChanged, activationTranslationChanged or
					/// activationRotationChanged on the owning DataRegistration, unless its notify
					/// flag is off.
					/// </summary>
					public const int scale = 1695093147;
					public const int translation = 1695093148;
					public const int rotation = 1695093149;
				}
				
				public sealed class Group
				{
					public const string Name = "dataregistration:Group";
					public const int name = 1695093141;
					/// <summary>
					/// Read by Group.resample. For a 3D group with this set to "true", reset3dSize
					/// gives every member the smallest pixel spacing; otherwise each member keeps
					/// its own voxel spacing.
					/// </summary>
					public const int resample = 1695093155;
					
					/// <summary>
					/// The member sequence tag; GroupListener reconciles its group only when this
					/// tag changes.
					/// </summary>
					public const int member = 1695093150;
					
					/// <summary>
					/// Read by Group.minimumOutputSize, which defaults to true. It decides whether
					/// setInitial2dDA, calc3dSize and reset3dSize keep the smallest or the largest
					/// extent found among the members.
					/// </summary>
					public const int minimumOutputSize = 1695093109;
					
					public sealed class Member
					{
						public const string Name = "dataregistration:Member";
						public const int name = 1695093141;
						public const int pin = 1695093151;
						/// <summary>
						/// Group.reconcile builds a Member3d for a member entry that contains this
						/// tag and a Member2d for one that does not.
						/// </summary>
						public const int point = 1695093152;
						public const int uses = 1695093153;
						public const int scope = 1695093154;
						public const int seriesID = 1695093156;
					}
				}
			}
			public sealed class Pair
			{
				public const string Name = "dataregistration:Pair";
				public static readonly int referenceSeriesInstanceUid = DataRegistration.Infoset.tag("referenceSeriesInstanceUid");
                public static readonly int compareSeriesInstanceUid = DataRegistration.Infoset.tag("compareSeriesInstanceUid");
			}
		}

        /// <summary>
        /// Holds the reference and compare series UIDs of a stored registration pair. Parse splits
        /// a "&lt;ref&gt;_&lt;cmp&gt;[.xml]" string; combineRef_CmpSeriesUIDs and combineFileName
        /// build it back. The DataRegistration passed to the constructors is not kept.
        /// </summary>
        private class PairID
        {
            private string refSeriesUid;
            private string cmpSeriesUid;
            private const string pairIdSeparator = "_";
            public PairID(DataRegistration dataRegistration, String refSeriesUid, String cmpSeriesUid)
            {
                // The fields are nulled and then overwritten, so the net effect is simply to store
                // the two arguments.
                this.refSeriesUid = null;
                this.cmpSeriesUid = null;
                this.refSeriesUid = refSeriesUid;
                this.cmpSeriesUid = cmpSeriesUid;
            }
            /// <summary>
            /// Creates an empty pair; getRefUid and getCmpUid return null until Parse succeeds.
            /// </summary>
            public PairID(DataRegistration dataRegistration)
            {
                refSeriesUid = null;
                cmpSeriesUid = null;
            }
            /**********************************************************************
             * Parse ref_cmpSeriesUid and set object field.
             * @param ref_cmpSeriesUid Uids string, format like "<ref>_<cmp>[.xml]".
             * @return false - unparsable string. 
             */
            public virtual bool Parse(String ref_cmpSeriesUid)
            {
                // The split point is the first "_" in the raw input, so UIDs that themselves
                // contain "_" split at the first one. For "1.2.3_4.5.6.xml", pos is 5, the
                // stripped text is "1.2.3_4.5.6", the reference is "1.2.3" and the compare UID is
                // "4.5.6". The input must be non-null.
                int pos = ref_cmpSeriesUid.IndexOf(pairIdSeparator);

                // ref_cmpSeriesUid not contain _
                if (pos == -1)
                    return false;

                string ref_cmpSeriesUid2 = null;

                // Everything from the last ".xml" onward is dropped, wherever that text appears in
                // the string, and not only when it is at the end.
                int ifRemoveXml = ref_cmpSeriesUid.LastIndexOf(".xml");

                // ref_cmpSeriesUid with extension ".xml"
                if (ifRemoveXml != -1)
                {
                    ref_cmpSeriesUid2 = ref_cmpSeriesUid.Substring(0, ifRemoveXml);
                }
                else
                {
                    ref_cmpSeriesUid2 = ref_cmpSeriesUid;
                }

                // pos comes from the unstripped string, so the separator must come before the
                // ".xml" text. For "a.xml_b", pos is 5 but the stripped text is "a", and Substring
                // throws ArgumentOutOfRangeException.
                refSeriesUid = ref_cmpSeriesUid2.Substring(0, pos);
                cmpSeriesUid = ref_cmpSeriesUid2.Substring(pos + pairIdSeparator.Length);

                return true;

            }
            public virtual String getRefUid()
            {
                return refSeriesUid;
            }
            public virtual String getCmpUid()
            {
                return cmpSeriesUid;
            }
            /// <summary>
            /// This is the inverse of Parse without the extension: refs "1.2" and "3.4" give
            /// "1.2_3.4". A null field concatenates as an empty string, so an unparsed pair gives
            /// "_".
            /// </summary>
            public virtual String combineRef_CmpSeriesUIDs()
            {
                String simpleName = refSeriesUid + pairIdSeparator + cmpSeriesUid;
                return simpleName;
            }
            /// <summary>
            /// Adds ".xml" to the combined identifier, for example "1.2_3.4.xml", which Parse
            /// accepts back.
            /// </summary>
            public virtual String combineFileName()
            {
                String simpleName = combineRef_CmpSeriesUIDs();
                String fullFilename = simpleName + ".xml";
                return fullFilename;
            }
        }
		/// <summary>
		/// Loads the infoset file once, tied to the DataRegistration type and the
		/// "dataregistration" prefix, when the static field is initialized. tag turns an attribute
		/// name into its numeric tag for the static readonly fields in Model.
		/// </summary>
		public sealed class Infoset
		{
			
			public const string prefix = "dataregistration";
			
			private const string infosetFile = "DataRegistrationInfoset.xml";
			
			private static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(DataRegistration)), prefix, infosetFile);
			
			public static void  init()
			{
			}
			
			/// <summary>
			/// Looks up the attribute definition by name in the loaded infoset and returns its tag.
			/// </summary>
			public static int tag(string name)
			{
				int tag = instance.getAttributeDefinition(name).getTag();
				return tag;
			}

		}
		
		/// <summary>
		/// Port names. The MODEL port's first pin carries the registration data set. PERSISTENCE
		/// pins carry Persistence objects that are tried in order when loading. Disconnecting a pin
		/// on INPUT clears each Registration's stored series UIDs.
		/// </summary>
		public const string MODEL = "#ModelPort";
		
		public const string DATA = "#DataPort";
		
		public const string SCOPE = "#ScopePort";
		public const string PERSISTENCE = "#PersistencePort";
		public const string INPUT = "#InputPort";

        private sealed class MiscInfo
        {
            public const String SyncModalityPreference = "SyncModality";
            public const String EnabledPreference = "RegistrationPersist";
        }

        private Portal.Listener modelPortSink;
        private Portal.Listener persistencePortSink;

        /// <summary>
        /// Accumulator passed through calc3dSize across the members that reset3dSize visits:
        /// imageSize is the chosen square edge length, and minPixelSize is the spacing used when a
        /// group resamples. The constructor argument is ignored.
        /// </summary>
        private class ImageSize
        {
            public double imageSize;
            public double minPixelSize;
            public ImageSize(DataRegistration dataRegistration)
            {
            }
        }
        /// <summary>
        /// Changes both the directory from getSavePath and the persistence key from getIdentifier.
        /// </summary>
        public virtual void setUserID(String userID)
        {
            this.userID = userID;
        }
        /// <summary>
        /// A null or empty userID leaves savePath unchanged. Otherwise the user ID becomes a
        /// subdirectory: savePath "regs" with userID "u1" gives "regs/u1" where the platform
        /// separator is "/".
        /// </summary>
        private String getSavePath()
        {
            String targetDir;

            if (userID == null || userID.Length == 0)
            {
                targetDir = savePath;
            }
            else
            {
                targetDir = savePath + java.io.File.separator + userID;
            }

            return targetDir;
        }

        /// <summary>
        /// Without a user ID this returns the identifier array itself, not a copy. With one, it
        /// returns a new array one element longer with userID at the end: {"a","b"} and "u1" give
        /// {"a","b","u1"}. The result is the key passed to Persistence.load.
        /// </summary>
        private String[] getIdentifier()
        {
            String[] newIdentifier;

            if (userID == null || userID.Length == 0)
            {
                newIdentifier = identifier;
            }
            else
            {
                int length = identifier.Length;
                newIdentifier = new String[length + 1];

                for (int i = 0; i < length; i++)
                    newIdentifier[i] = identifier[i];

                newIdentifier[length] = userID;
            }

            return newIdentifier;
        }

		/// <summary>
		/// Acts only when the registration has just become enabled; disabling does nothing here.
		/// First the 2D members take over the 3D-registered transform. Then each activation's
		/// scale, translation and rotation are reapplied to the non-reference members, and every
		/// member is checkpointed. The registration is saved when saving is on, and only after all
		/// that do 2D members refresh their displayed area, so they use the resynced values.
		/// </summary>
		private void  registrationEnabledChanged(Registration registration)
		{
			DataRegistration outerInstance = this;
			
			if (registration.enabled() == true)
			{
				
				//transfrom 3D registration to 2D registration
				Iterator memberIter = registration.members().iterator();
				Member member;
				while (memberIter.hasNext())
				{
					member = (Member)memberIter.next();
					//copy 3D registration to 2D registration
					if (member is Member2d)
					{
						((Member2d)member).copy3DRegisteredTx();
					}
				}
				
				// if reference member ready,re-sync
				Iterator activationIter = registration.activations().iterator();
				Activation activation;
				while (activationIter.hasNext())
				{
					activation = (Activation)activationIter.next();
					// Rotation goes last because activationRotationChanged also re-translates each
					// member, and that translation uses the activation's current rotation.
					outerInstance.activationScaleChanged(activation);
					outerInstance.activationTranslationChanged(activation);
					outerInstance.activationRotationChanged(activation);
				}
				
                Iterator memberIterator = registration.members().iterator();
                Member aMember;
                while (memberIterator.hasNext())
                {
                    aMember = (Member)memberIterator.next();
                    // Each member is checkpointed only after all activations have been reapplied,
                    // so the checkpoint and any following save reflect the synced state.
                    aMember.checkpoint(false);
                }

                if (saveEnabled)
                {
                    outerInstance.saveRegistration(registration);
                }
                Iterator it = registration.members().iterator();
                while (it.hasNext())
                {
                    Member member1 = (Member)it.next();
                    if (member1 is Member2d)
                    {
                        ((Member2d)member1).updateDisplayedArea();
                    }
                }
            }
        }
        /// <summary>
        /// The reset itself runs later when the postmaster runs the DeferredRegistrationReset, and
        /// not inside the RegistrationListener callback that called this.
        /// </summary>
        private void registrationReset(Registration registration)
        {

            postmaster.post(new DeferredRegistrationReset(this, registration));
        }
		/// <summary>
		/// In every group of the activation's registration whose reference member has a scale, this
		/// rescales each other member that uses this activation and has a scale, converting from
		/// the reference through memberScale. A null activation is ignored.
		/// </summary>
		private void  activationScaleChanged(Activation activation)
		{
			DataRegistration outerInstance = this;
			if (activation != null)
			{
				
				Registration registration = activation.registration();
				Iterator groupIter = registration.groups().iterator();
				Group group;
				Member refMember;
				while (groupIter.hasNext())
				{
					group = (Group)groupIter.next();
					refMember = group.reference();
					if (refMember.scale() != null)
					{
						Iterator memberIter = group.members().iterator();
						Member member;
						while (memberIter.hasNext())
						{
							member = (Member)memberIter.next();
							if (member.activation() == activation && member != refMember && member.scale() != null)
							{
								outerInstance.memberScale(refMember, member);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Same walk as activationScaleChanged, but for centers: each member of this activation
		/// that has a center is re-derived from its group reference's center through
		/// memberTranslate.
		/// </summary>
		private void  activationTranslationChanged(Activation activation)
		{
			DataRegistration outerInstance = this;
			if (activation != null)
			{
				
				Registration registration = activation.registration();
				Iterator groupIter = registration.groups().iterator();
				Group group;
				Member refMember;
				while (groupIter.hasNext())
				{
					group = (Group)groupIter.next();
					refMember = group.reference();
					if (refMember.center() != null)
					{
						Iterator memberIter = group.members().iterator();
						Member member;
						while (memberIter.hasNext())
						{
							member = (Member)memberIter.next();
							if (member.activation() == activation && member != refMember && member.center() != null)
							{
								outerInstance.memberTranslate(refMember, member);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Needs both upvect and normal on the reference and on each target. The member is rotated
		/// and then translated again, because memberTranslate maps the center with the activation's
		/// rotation, and that rotation has just changed.
		/// </summary>
		private void  activationRotationChanged(Activation activation)
		{
			DataRegistration outerInstance = this;
			if (activation != null)
			{
				
				Registration registration = activation.registration();
				Iterator groupIter = registration.groups().iterator();
				Group group;
				Member refMember;
				while (groupIter.hasNext())
				{
					group = (Group)groupIter.next();
					refMember = group.reference();
					if (refMember.upvect() != null && refMember.normal() != null)
					{
						Iterator memberIter = group.members().iterator();
						Member member;
						while (memberIter.hasNext())
						{
							member = (Member)memberIter.next();
							if (member.activation() == activation && member != refMember && member.upvect() != null && member.normal() != null)
							{
								outerInstance.memberRotate(refMember, member);
								outerInstance.memberTranslate(refMember, member);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Spreads a scale change in two passes. Nothing happens until theMember's displayed area
		/// is initialized. Without linked displayed areas, the first pass updates the reference
		/// members of other groups with the same 2D or 3D kind. The second pass updates every other
		/// member of that kind whose group reference is available. Linked, it copies the raw scale;
		/// unlinked, it converts from the member's own, already updated, reference.
		/// </summary>
		private void  memberScaleChanged(Member theMember)
		{
			DataRegistration outerInstance = this;
            Registration registration = theMember.group().registration();
            if (!theMember.isOperationInitialized(Operations.DisplayedArea))
                return;


            // if link displayed area is false, sync the references first.
            if (!registration.linkDisplayedArea())
            {
                //update other 
                Iterator memberIter = registration.members().iterator();
                Member member;
                while (memberIter.hasNext())
                {
                    member = (Member)memberIter.next();
                    if (!(member.isAvailable()))
                        continue;
                    if (member == theMember) continue;

                    // if theMember and member both not 2d or 3d ,continue.
                    if (theMember.group().is2d() != member.group().is2d())
                        continue;

                    //only refs sync scale and center
                    if (!member.isReference())
                        continue;
                    //if is not update others follow reference,do manual sync,continue both enabled and modality not match  
                    if (!registration.enabled() && (!registration.matchModality() || !outerInstance.membersModalityMatch(member, theMember)))
                        continue;
                    // A reference source passes its scale unchanged. A non-reference source is
                    // converted through memberScale, which multiplies by the source activation
                    // scale. memberScale returns without change when the registration is disabled,
                    // so in the modality-matched manual case only a reference theMember reaches
                    // other references here.
                    if (theMember.isReference())
                    {
                        member.beginUpdate();
                        member.scale(theMember.scale());
                        member.endUpdate();
                    }
                    else
                    {
                        outerInstance.memberScale(theMember, member);
                    }
                }
            }
			
			Iterator memberIterator = registration.members().iterator();
			Member aMember;
			while (memberIterator.hasNext())
			{
				aMember = (Member)memberIterator.next();
				
				if (aMember == theMember)
					continue;
                // if theMember and aMember both not 2d or 3d ,continue.
                if (theMember.group().is2d() != aMember.group().is2d())
                    continue;

                //only update the reference available
				if (!aMember.group().reference().isAvailable())
                    continue;

                // With linked displayed areas the raw scale is copied to every other member of the
                // same kind, whatever the enabled and modality settings.
                if (registration.linkDisplayedArea())
                {
                    aMember.beginUpdate();
                    aMember.scale(theMember.scale());
                    aMember.endUpdate();
                }
                else
                {
                    // References were handled in the first pass, so they are skipped here and not
                    // scaled twice.
                    if (aMember.isReference())
                        continue;

                    //if is not update others follow reference,do manual sync,continue both enabled and modality not match  
                    if (!registration.enabled() && (!registration.matchModality() || !outerInstance.membersModalityMatch(aMember, theMember)))
                        continue;
                    // Enabled: the member is derived from its own group reference, which the first
                    // pass already updated. For example, a reference scale of 2.0 and a member
                    // activation scale of 0.5 give 2.0 / 0.5 = 4.0. Disabled but modality-matched:
                    // the raw scale is copied.
                    if (registration.enabled())
                    {
                        outerInstance.memberScale(aMember.group().reference(), aMember);
                    }
                    else
                    {
                        aMember.beginUpdate();
                        aMember.scale(theMember.scale());
                        aMember.endUpdate();
                    }
                }
			}
		}
		
		/// <summary>
		/// Spreads a pan of theMember across its own group only. Nothing happens unless theMember's
		/// displayed area is initialized and the group reference is available. When registration is
		/// enabled and the areas are not linked, a non-reference source first pans the reference.
		/// The other members are then panned from the reference's increment, or receive theMember's
		/// daCenter directly when linked or when the registration is disabled but modalities match.
		/// </summary>
		private void  memberDACenterChanged(Member theMember)
		{
			DataRegistration outerInstance = this;
			
			Group group = theMember.group();
            Registration registration = group.registration();

            // if theMember has no image ,return.
			if (!theMember.isOperationInitialized(Operations.DisplayedArea))
				return;
			
            Member refMember = group.reference();
            if (!refMember.isAvailable())
                return;

			if (refMember != theMember && registration.enabled() && !registration.linkDisplayedArea())
			{
				// The reference's daCenter is checked before it is panned, so that memberPan adds
				// the increment to a checked starting point.
				refMember.checkDaCenter();
				outerInstance.memberPan(theMember, refMember);
			}
			
			Iterator memberIterator = group.members().iterator();
			Member aMember;
			while (memberIterator.hasNext())
			{
				aMember = (Member)memberIterator.next();

                if (!aMember.isAvailable())
                    continue;

                // When linked, every other available member takes theMember's daCenter unchanged,
                // including the reference, and none of the checks below apply.
                if (registration.linkDisplayedArea())
                {
                    if (aMember != theMember)
                    {
                        aMember.beginUpdate();
                        aMember.daCenter(theMember.daCenter());
                        aMember.endUpdate();
                    }
                    continue;

                }

				if (aMember == theMember || aMember == refMember)
					continue;
				
				//if not call registration, no modality match,continue.
				if (!registration.enabled() && (!registration.matchModality() || !outerInstance.membersModalityMatch(aMember, theMember)))
					continue;
                // no need to check daCenter,because not update refMember

				if (registration.enabled())
				{
					// Pans from the reference, using the increment it just received from memberPan
					// above, or its own increment when theMember is the reference, so every member
					// moves in proportion to its scale.
					outerInstance.memberPan(refMember, aMember);
				}
				else
				{
					aMember.beginUpdate();
					aMember.daCenter(theMember.daCenter());
					aMember.endUpdate();
				}
			}
		}

		/// <summary>
		/// Spreads a 3D center change across the group. When enabled, a non-reference source first
		/// moves the reference through memberTranslate. Each other available member is then derived
		/// from the reference. When disabled, members whose modality matches copy the center
		/// directly. Unlike the pan and scale paths, this does not check theMember's own
		/// initialization first.
		/// </summary>
		private void  memberCenterChanged(Member theMember)
		{
			DataRegistration outerInstance = this;
			Group group = theMember.group();
			Registration registration = group.registration();
			Member refMember = group.reference();
			
			// if not refMember, transform to refMember.
			if (refMember != theMember && registration.enabled())
			{
				outerInstance.memberTranslate(theMember, refMember);
			}
			
			// transform all other members by theMember.
			Iterator memberIterator = group.members().iterator();
			while (memberIterator.hasNext())
			{
				Member aMember = (Member)memberIterator.next();
                if (!aMember.isAvailable())
                    continue;

				if (aMember == theMember || aMember == refMember)
					continue;
				
				//not call registration, modality not match,continue
				if (!registration.enabled() && (!registration.matchModality() || !outerInstance.membersModalityMatch(aMember, theMember)))
					continue;
				
				if (registration.enabled())
				{
					// memberTranslate needs the reference's Center operation to be initialized and
					// otherwise leaves aMember unchanged.
					outerInstance.memberTranslate(refMember, aMember);
				}
				else
				{
					aMember.beginUpdate();
					aMember.center(theMember.center());
					aMember.endUpdate();
				}
			}
		}
		/// <summary>
		/// Spreads an orientation change across the group in the same pattern as
		/// memberCenterChanged. When enabled, members are only rotated, not re-translated, which is
		/// unlike activationRotationChanged. When disabled with matching modality, upvect and
		/// normal are copied as a pair inside one update.
		/// </summary>
		private void  memberOrientationChanged(Member theMember)
		{
			DataRegistration outerInstance = this;
			
			Group group = theMember.group();
			Registration registration = group.registration();
			
			Member refMember = group.reference();
			
			if (refMember != theMember && registration.enabled())
			{
				outerInstance.memberRotate(theMember, refMember);
			}
			
			Iterator memberIterator = group.members().iterator();
			Member aMember;
			while (memberIterator.hasNext())
			{
				aMember = (Member)memberIterator.next();
				
				if (aMember == theMember || aMember == refMember)
					continue;
                //member has no series ,continue.
                if (!aMember.isAvailable())
                    continue;

				//if not call registration, no modality match,continue.
				if (!registration.enabled() && (!registration.matchModality() || !outerInstance.membersModalityMatch(aMember, theMember)))
					continue;
				
				if (registration.enabled())
				{
					outerInstance.memberRotate(refMember, aMember);
				}
				else
				{
					
					aMember.beginUpdate();
					aMember.upvect(theMember.upvect());
					aMember.normal(theMember.normal());
					aMember.endUpdate();
				}
			}
		}
		
		/// <summary>
		/// Converts a scale between member space and reference space. The target is a reference:
		/// dst = src × src activation scale. Otherwise: dst = src / dst activation scale. For
		/// example, a member at 3 with activation scale 2 gives a reference scale of 6, and 6 back
		/// to that member gives 3. Nothing changes when the source's registration is disabled or
		/// its displayed area is not initialized.
		/// </summary>
		private void  memberScale(Member src, Member dst)
		{
            // Reads the group's public parentRegistration field, which holds the same object as
            // registration().
            if (!src.group().parentRegistration.enabled())
            {
                return;
            }
            // if src has not loaded ,do nothing.
            if (!src.isOperationInitialized(Operations.DisplayedArea))
                return;

            // beginUpdate and endUpdate bracket the write so the scale is set as one update on
            // dst.
            dst.beginUpdate();
            if (dst.isReference())
            {
                dst.scale(src.scale().doubleValue() * src.activation().scale());
            }
            else
            {
                dst.scale(src.scale().doubleValue() / dst.activation().scale());
            }
            dst.endUpdate();
		}
		
		/// <summary>
		/// Adds src's displayed-area increment to dst's daCenter, rescaled by dst scale / src
		/// scale. For example, an increment of (10, −4) with src scale 2 and dst scale 3 adds (15,
		/// −6). Both branches compute the same value with a different operation order. When dst has
		/// no daCenter or src has no increment, dst is left unchanged but the update bracket still
		/// runs.
		/// </summary>
		private void  memberPan(Member src, Member dst)
		{
            if (!src.group().parentRegistration.enabled())
            {
                return;
            }

            // if src has not loaded ,do nothing.
            if (!src.isOperationInitialized(Operations.DisplayedArea))
                return;

            dst.beginUpdate();
            if (dst.isReference())
            {
                if (dst.daCenter() != null && src.daCenterInc() != null)
                //checkpoint for status of Displayed Area maybe not match with final image,unabled to pan return wrong daCenter,ignore here.
                    dst.daCenter(dst.daCenter().add(
                        new Vector(src.daCenterInc().x() * dst.scale().doubleValue() / src.scale().doubleValue(),
                        src.daCenterInc().y() * dst.scale().doubleValue() / src.scale().doubleValue())));
            }
            else if (dst.daCenter() != null && src.daCenterInc() != null)
            //checkpoint for status of Displayed Area maybe not match with final image,unabled to pan return wrong daCenter,ignore here.
                dst.daCenter(dst.daCenter().add(
                        new Vector(src.daCenterInc().x() / src.scale().doubleValue() * dst.scale().doubleValue(),
                        src.daCenterInc().y() / src.scale().doubleValue() * dst.scale().doubleValue())));

            dst.endUpdate();						
        }
		
		/// <summary>
		/// Moves a center between member and reference space using the activation's rotation R and
		/// translation T. Into a reference: Rsrc·c + Tsrc. Into a member: Rdstᵀ·(c − Tdst), which
		/// undoes the first because the transpose of an orthonormal rotation is its inverse. With
		/// identity R and T = (5,0,0), the member center (1,2,3) maps to (6,2,3) and back.
		/// </summary>
		private void  memberTranslate(Member src, Member dst)
		{
            if (!src.group().registration().enabled())
            {
                return;
            }
            // if src has not center,do nothind;
            if (!src.isOperationInitialized(Operations.Center))
                return;

            dst.beginUpdate();
            if (dst.isReference())
            {
                Matrix srcToReferenceRotation = src.activation().rotation();
                dst.center(
                    new Vector(
                        Vector.add(
                            Vector.multiply(
                                srcToReferenceRotation,
                                src.center()),
                            src.activation().translation()
                            )
                        )
                    );
            }
            else
            {
                Matrix referenceToDstRotation = dst.activation().rotation();
                dst.center(
                    new Vector(
                        Vector.multiply(
                            referenceToDstRotation.transpose(),
                            Vector.subtract(
                                src.center(),
                                dst.activation().translation()
                                )
                            )
                        )
                    );
            }

            dst.endUpdate();
		}
		
		/// <summary>
		/// Returns false when either image is missing or modality sync is off. Otherwise it
		/// compares the same attribute, read from each image's series, ignoring case. The two
		/// default values differ ("1" and "2"), so two series that both lack the attribute do not
		/// count as matching.
		/// </summary>
		private bool membersModalityMatch(Member member1, Member member2)
		{
			DataNode member1Image = member1.image();
			DataNode member2Image = member2.image();
			if (member1Image == null || member2Image == null)
				return false;
			
			if (!syncModality)
				return false;
			
			String member1Modality = DataModelUtil.getSeriesFromImage(member1Image).getStringAt(524384, 0, "1");
			String member2Modality = DataModelUtil.getSeriesFromImage(member2Image).getStringAt(524384, 0, "2");
			return string.Equals(member1Modality, member2Modality, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns a member shown in dv whose image is the same object as image, searching all
		/// registrations. A null image matches any member of dv. Registrations and members come
		/// from HashMap and HashSet values, so when several match, which one is returned is not
		/// defined.
		/// </summary>
		private Member getMember(DataView dv, DataNode image)
		{
			
			Iterator registrationIterator = this.model.registrations().iterator();
			Registration registration;
			Iterator memberIterator;
			Member member;
			while (registrationIterator.hasNext())
			{
				registration = (Registration)registrationIterator.next();
				memberIterator = registration.members().iterator();
				while (memberIterator.hasNext())
				{
					member = (Member)memberIterator.next();
					if (dv != member.dataView())
					{
						continue;
					}
					if (image == null || member.image() == image)
					{
						return member;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null when the member has no image. For 3D it returns the midpoint of the two
		/// corners stored in the bounding box, for example box {0,0,0,10,20,30} gives (5,10,15).
		/// For 2D it takes the midpoint between the first stack image's position and the far corner
		/// of the last stack image.
		/// </summary>
		private Vector calculateCenter(Member theMember)
		{
			Vector retVect = null;
			DataNode image = theMember.image();
			if (image == null)
				return retVect;
			
			if (theMember is Member3d)
			{
				
				// get the center point of the bounding box of the 3D image
				DataSet series = Render3dModel.getSeries(image);
				// box holds two corners, box[0..2] and box[3..5], as the midpoint formula below
				// uses them. is3dImageReady checks that this aspect exists before 3D resets run.
				double[] box = (double[])series.aspects(volumeContext).get(5);
				retVect = new Vector(0.5 * (box[0] + box[3]), 0.5 * (box[1] + box[4]), 0.5 * (box[2] + box[5]));
				
			}
			else
			{
				
				int width = image.getIntAt(2621456, 0, 0);
				int height = image.getIntAt(2621457, 0, 0);
				double[] pixelSpacing = ImagingUtility.getPixelSpacing(image, new double[]{0.0, 0.0});
				
				DataView view = theMember.dataView();
				
				// get the image that is first in the stack
				DataNode topImage = view.image(new DataPoint(0));
				// get the image that is last in the stack
				DataNode bottomImage = view.image(new DataPoint(view.length(0) - 1));
				
				// get the patient positions of these two images
				ImageCalculator calc = new ImageCalculator(topImage);
				ImageCalculator imc2 = new ImageCalculator(bottomImage);
				
				// Element 0 of patientposition() is the point used from each image. For the bottom
				// image, elements 1 and 2 are scaled by height × pixelSpacing[0] and width ×
				// pixelSpacing[1]; with 512×512 pixels at 0.5 each, both are scaled by 256. Width
				// and height come from the member's image, not from the stack ends.
				Vector tlVect = calc.patientposition()[0];
				Vector[] imc2Pos = imc2.patientposition();
				Vector brVect = imc2Pos[0];
				
				brVect = brVect.add(imc2Pos[1].scale(height*pixelSpacing[0]));
				brVect = brVect.add(imc2Pos[2].scale(width*pixelSpacing[1]));
				
				
				// add the two vectors and half to get the center in 3D space
				retVect = tlVect.add(brVect).scale(0.5);
			}
			
			return retVect;
		}

		/// <summary>
		/// Resets the displayed area of every member shown in dv across all registrations. A null
		/// dv returns false. The resetDisplayedArea call is written before "|| success", so it runs
		/// for every member even after one has succeeded.
		/// </summary>
		private bool reset2dDisplayedArea(DataView dv, bool force)
		{
			DataRegistration outerInstance = this;
			
			
			if (dv == null)
			{
				return false;
			}
			
			bool success;
			bool ret;
			
			success = false;
			Iterator it1 = model.registrations().iterator();
			while (it1.hasNext())
			{
				Registration registration = (Registration)it1.next();
				Iterator it2 = registration.members().iterator();
				while (it2.hasNext())
				{
					Member member = (Member)it2.next();
					if (dv == member.dataView())
					{
						success = (outerInstance.resetDisplayedArea(member, force) || success);
					}
				}
			}
			
            ret = success;

			return ret;
		}
		
		/// <summary>
		/// Returns false only when an initial area is needed but the group reference is missing or
		/// unavailable. A member without a group counts as success. When the area is already
		/// initialized and not forced, the existing DisplayedArea operation is re-applied through
		/// resetOperation instead of being recomputed.
		/// </summary>
		private bool resetDisplayedArea(Member theMember, bool force)
		{
			DataRegistration outerInstance = this;
			Group group = theMember.group();
			
			if (group == null)
			{
				return true;
			}
			
			//Make sure to check for a new series before setting this Displayed Area
			//that way we don't set it twice, once for the old series and once for the new one
			outerInstance.checkForNewSeries(group.registration(), theMember);
			
			if (force || !theMember.isOperationInitialized(Operations.DisplayedArea))
			{
                //theMember has cached until refMember has image.
				if (group.reference() != null && group.reference().isAvailable())
				{
					if (group.is2d())
					{
						// The group's kind chooses the initializer: 2D groups get a shared square
						// size, and 3D groups derive scale from the activation.
						outerInstance.setInitial2dDA(theMember);
					}
					else
					{
						outerInstance.setInitial3dDA(theMember);
					}
				}
				else
				{
					//now there's nothing we can do, so getting out of here
					return false;
				}
			}
			else
			{
                 
                 theMember.resetOperation(Operations.DisplayedArea);
			}
			return true;
		}
		
		/// <summary>
		/// Gives every member of the group that has an image the same square displayed area. Center
		/// comes from calculateCenter, scale is 1, pan is zero, and each member is checkpointed.
		/// The edge length is the smallest (minimumOutputSize) or largest physical width among
		/// available members, starting from 3000 or 2 respectively.
		/// </summary>
		private void  setInitial2dDA(Member theMember)
		{
			DataRegistration outerInstance = this;
			
			if (!theMember.isAvailable())
			{
				return;
			}
			bool minimumOutputSize = theMember.group().minimumOutputSize();
            double imageMaxOrMinSize = minimumOutputSize ? DEFAULT_MAX_NUMBER_OF_PIXELS_OF_SHORTEST_EDGE_LOAD : DEFAULT_MIN_NUMBER_OF_PIXELS_OF_SHORTEST_EDGE_LOAD;
			
			//Go through the member images and find the smallest detector size
			
			Iterator memberIter = theMember.group().members().iterator();
				DataNode memberImage;
			while (memberIter.hasNext())
			{
				Member member = (Member)memberIter.next();
				if (!member.isAvailable())
				{
					continue;
				}
				memberImage = member.image();
				if (memberImage == null)
				{
					continue;
				}
				// Physical width is (wid − 1) × spacing: 512 columns at 0.5 give 255.5, and 256 at
				// 0.8 give 204, so the minimum mode picks 204. Members with zero spacing or width
				// are skipped. If none qualify, the start value of 3000 or 2 is kept.
				double pixelSpacing = ImagingUtility.getPixelSpacing(memberImage, new double[]{0.0, 0.0})[0];
				int wid = memberImage.getIntAt(2621456, 0, 0);
				if (pixelSpacing == 0.0 || wid == 0)
				{
					continue;
				}
				double dSize = (wid - 1) * pixelSpacing;
				
				if (minimumOutputSize)
                    imageMaxOrMinSize = Math.Min(imageMaxOrMinSize, dSize);
				else
                    imageMaxOrMinSize = Math.Max(imageMaxOrMinSize, dSize);
			}
			//Take the shortest image size or the minimum size requested
			
			//Go through the member images and set the initialAptPoint
			Iterator memberIterator = theMember.group().members().iterator();
            DataNode image;
			while (memberIterator.hasNext())
			{
                // This loop checks only for an image, not availability, so members skipped while
                // measuring are still initialized with the shared size.
                Member member = (Member)memberIterator.next();
                image = member.image();
				if (image != null)
				{
					member.beginInitialize();
					member.center(outerInstance.calculateCenter(member));
					member.scale(1.0);
					member.daCenter(0, 0);
                    member.size(new Vector(imageMaxOrMinSize, imageMaxOrMinSize));
					member.checkpoint(true);
					member.endInitialize();
				}
			}
		}
		
		/// <summary>
		/// Needs the member to be available and its Size operation initialized, which is why
		/// reset3dSize calls this only after checkpointing Size. Scale is the inverse of the
		/// activation scale, so an activation scale of 2 gives 0.5. For the reference, every other
		/// member of the group is re-initialized too. That recursion goes only one level, because
		/// the other members are not references.
		/// </summary>
		private void  setInitial3dDA(Member theMember)
		{
            if (!theMember.isAvailable())
                return;

            //if size has not set ,do nothing.
            if (!theMember.isOperationInitialized(Operations.Size))
                return;

            DataNode image = theMember.image();
			
            double[] pixelSpacing = ImagingUtility.getPixelSpacing(image, null);
			
			if (pixelSpacing != null)
			{
				
				int imageRowColNum = image.getIntAt(2621456, 0, 0);
				double imageSize = 1.0 / theMember.activation().scale(); // THIS ASSUMES THE VOLUME IS ISOTROPIC
				
				theMember.beginUpdate();
				theMember.scale(imageSize);
				theMember.daCenter(0, 0);
				
				// Only the DisplayedArea operation is checkpointed here; Size stays as reset3dSize
				// left it.
				theMember.checkpoint(Operations.DisplayedArea, true);
				theMember.endUpdate();
				
				// this is the reference member
				if (theMember.isReference())
				{
					Group group = theMember.group();
					Iterator memberLoop = group.members().iterator();
					Member member;
					while (memberLoop.hasNext())
					{
						member = (Member)memberLoop.next();
						if (member != theMember)
						{
							setInitial3dDA(member);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Works in two passes over the members shown in dv, and a null im matches all of them. The
		/// first folds one ImageSize across them through calc3dSize; the second applies it per
		/// member. If no member matches, imageSize stays null and the result is false.
		/// </summary>
		private bool reset3dSize(DataView dv, DataNode im, bool force)
		{
			DataRegistration outerInstance = this;
			bool success = false;
			
			ImageSize imageSize = null;
			Iterator it1 = model.registrations().iterator();
			while (it1.hasNext())
			{
				Registration registration = (Registration)it1.next();
				Iterator it2 = registration.members().iterator();
				while (it2.hasNext())
				{
					Member member = (Member)it2.next();
					if (dv == member.dataView())
					{
						if (im == null || member.image() == im)
						{
							imageSize = outerInstance.calc3dSize(member, imageSize);
						}
					}
				}
			}
			
            Iterator it3;
            Registration registration2;
            Iterator it4;
            Member member2;
            if (imageSize != null)
			{
                it3 = model.registrations().iterator();

				while (it3.hasNext())
				{
                    registration2 = (Registration)it3.next();
                    it4 = registration2.members().iterator();

					while (it4.hasNext())
					{
                        member2 = (Member)it4.next();
                        if (dv == member2.dataView())
						{
                            if (im == null || member2.image() == im)
							{
								success = (outerInstance.reset3dSize(member2, imageSize.imageSize, imageSize.minPixelSize, force) || success);
							}
						}
					}
				}
			}
			
            return success;
		}
		
		/// <summary>
		/// Checks for a new series first, then measures every available member of the group. The
		/// candidate edge is the larger absolute component of the box diagonal along the axes where
		/// the base-plane y and z vectors are largest. The group then keeps the smallest or largest
		/// edge, depending on minimumOutputSize, and the smallest positive pixel spacing, which
		/// starts at 100.
		/// </summary>
		private ImageSize calc3dSize(Member theMember, ImageSize imgSize)
		{
			DataRegistration outerInstance = this;
        
			Group group = theMember.group();
			
			outerInstance.checkForNewSeries(group.registration(), theMember);

            bool minimumOutputSize = group.minimumOutputSize();
            double imageMaxOrMinSize = minimumOutputSize ? DEFAULT_MAX_NUMBER_OF_PIXELS_OF_SHORTEST_EDGE_LOAD : DEFAULT_MIN_NUMBER_OF_PIXELS_OF_SHORTEST_EDGE_LOAD;
            double pixelMinSpacing = DEFAULT_MM_PER_PIXEL_LOAD;

            Iterator memberIterator = group.members().iterator();
			while (memberIterator.hasNext())
			{
                Member member = (Member)memberIterator.next();
                if (!(member.isAvailable()))
                    continue;

				DataNode image = member.image();
				
				DataSet series = Render3dModel.getSeries(image);
				double[] box = (double[])series.aspects(volumeContext).get(5);
				
				Vector diagonal = new Vector(box[0] - box[3], box[1] - box[4], box[2] - box[5]);
				DataSet bPlane = Render3dModel.getBasePlane(image);
				
				Vector x = new Vector((double[])bPlane.get(537350423).toArray());
				Vector y = new Vector((double[])bPlane.get(537350424).toArray());
				// z is the cross product y × x of the two base-plane vectors, so the two extents
				// come from axes in the plane.
				Vector z = new Vector(y.vectorproduct(x));
				
				//  these are the projections onto the plane
				double comp1 = Math.Abs(Vector.toArray(diagonal)[y.largestComponent()]);
				double comp2 = Math.Abs(Vector.toArray(diagonal)[z.largestComponent()]);
				double compMax = Math.Max(comp1, comp2);
				if (compMax > 0.0)
				{
					if (minimumOutputSize)
                        imageMaxOrMinSize = Math.Min(compMax, imageMaxOrMinSize);
					else
                        imageMaxOrMinSize = Math.Max(compMax, imageMaxOrMinSize);
				}
				
				double pxl = ((double[])series.aspects(volumeContext).get(3))[0];
				if (pxl > 0.0)
                    pixelMinSpacing = Math.Min(pxl, pixelMinSpacing);
			}
			
			// When merging into an earlier ImageSize, the edge length is combined with min or max,
			// but minPixelSize is replaced by this call's value and not compared.
			if (imgSize == null)
			{
				imgSize = new ImageSize(this);
				imgSize.imageSize = imageMaxOrMinSize;
				imgSize.minPixelSize = pixelMinSpacing;
			}
			else
			{
				if (minimumOutputSize)
                {
                    if (imgSize.imageSize > imageMaxOrMinSize)
                    {
                        imgSize.imageSize = imageMaxOrMinSize;
                    }
                }
                else if (imgSize.imageSize < imageMaxOrMinSize)
                {
                    imgSize.imageSize = imageMaxOrMinSize;
                }
                imgSize.minPixelSize = pixelMinSpacing;
            }
			
            ImageSize retVal = imgSize;
            return retVal;
        }

		/// <summary>
		/// When theMember is not the reference and the reference already has a Size, the edge is
		/// first combined with the reference's size (min or max) and the spacing lowered to the
		/// reference's. Members whose size and dimensions already match are skipped. The others get
		/// new spacing, dimensions and size, are checkpointed for Size and then go through
		/// setInitial3dDA. Always returns true.
		/// </summary>
		private bool reset3dSize(Member theMember, double imageSize, double minPixelSize, bool force)
		{
			DataRegistration outerInstance = this;
			Group group = theMember.group();
			
			//This is the reference member
			Member refMember = group.reference();
			
			// Find the ImageSize for the biggest requested size for the members in this group.
            bool minimumOutputSize = group.minimumOutputSize();
			if (refMember != theMember && refMember.isAvailable() && refMember.isOperationInitialized(Operations.Size))
			{
				double ISize = refMember.size().x();
                if (minimumOutputSize)
                {
                    if (ISize < imageSize)
                    {
                        imageSize = ISize;
                    }
                }
                else if (ISize > imageSize)
                {
                    imageSize = ISize;
                }
				double aPixel = refMember.pixelSpacing().x();
                if (aPixel < minPixelSize)
                    minPixelSize = aPixel;
			}
			
			Iterator memberIterator = group.members().iterator();
            Member member;
            DataNode image;
            double voxelMinSize;
            double pixelSpacing;
            int numberOfRowsAndColumns;
			while (memberIterator.hasNext())
			{
                member = (Member)memberIterator.next();
                if (!member.isAvailable())
                    continue;

               image = member.image();
                
                voxelMinSize = ((double[])Render3dModel.getSeries(image).aspects(volumeContext).get(3))[0];
                pixelSpacing = (group.resample() ? minPixelSize : voxelMinSize);
				// The count is truncated, then raised to the next even number: edge 300 at spacing
				// 0.7 gives 428.57, so 428; at 0.9 it gives 333, so 334.
				numberOfRowsAndColumns = (int)(imageSize / pixelSpacing);
                if ((numberOfRowsAndColumns % 2) != 0)
                    numberOfRowsAndColumns++;
				
				//If this member doesn't have Size set yet or the size has changed
				if (member.isOperationInitialized(Operations.Size) && member.size().x() == imageSize && member.dimensions().x() == numberOfRowsAndColumns)
					continue;
				
				outerInstance.logger.debug("Member: " + member.name() + ", PixelSpacing=" + System.Convert.ToString(pixelSpacing) + ", Columns&Rows=" + System.Convert.ToString(numberOfRowsAndColumns) + ".");
				
				// Writes the spacing pair and the count into the image's attributes before
				// updateInterpolation, which compares this spacing with the volume's voxel
				// spacing. The casts to short wrap any count above 32767.
				image.set(2621488, new double[]{pixelSpacing, pixelSpacing});

				image.set(2621457, new short[]{(short) numberOfRowsAndColumns});
				image.set(2621456, new short[]{(short) numberOfRowsAndColumns});
				outerInstance.updateInterpolation(image);
				member.dimensions(new Vector(numberOfRowsAndColumns, numberOfRowsAndColumns));
				member.pixelSpacing(new Vector(pixelSpacing,pixelSpacing));
				member.size(new Vector(imageSize, imageSize));
				member.checkpoint(Operations.Size, true);
				outerInstance.setInitial3dDA(member);
			}
			return true;
		}
		
		/// <summary>
		/// Applies the per-member center reset to every member shown in dv, or only to the one
		/// showing im. The result is true if any call reported success.
		/// </summary>
		private bool reset3dCenter(DataView dv, DataNode im, bool force)
		{
			DataRegistration outerInstance = this;
			bool success = false;
			
			Iterator it1 = model.registrations().iterator();
			while (it1.hasNext())
			{
				Registration registration = (Registration)it1.next();
				Iterator it2 = registration.members().iterator();
				while (it2.hasNext())
				{
					Member member = (Member)it2.next();
					if (dv == member.dataView())
					{
						if (im == null || member.image() == im)
						{
							success = (outerInstance.reset3dCenter(member, force) || success);
						}
					}
				}
			}
			
			return success;
		}
		
		/// <summary>
		/// Works only when forced or when Center is uninitialized, and only for an available
		/// member. A reference computes its own center and sets each non-persisted member
		/// translation to refCenter − memberCenter. It is checkpointed before propagating, because
		/// memberTranslate ignores a source whose Center is uninitialized. A non-reference derives
		/// its center from an available reference; otherwise it uses its own and propagates only
		/// when forced.
		/// </summary>
		private bool reset3dCenter(Member theMember, bool force)
		{
			DataRegistration outerInstance = this;
			Group group = theMember.group();
			Registration registration = group.registration();
			
			outerInstance.checkForNewSeries(registration, theMember);
			
			if (force || !theMember.isOperationInitialized(Operations.Center))
			{
				// if member do not have series loaded, will sure add series,and return
				if (theMember.isAvailable())
				{
					// if is ref,set member with ref center or force transform to ref and new name to member.center.
					if (theMember.isReference())
					{
						Vector refCenter = outerInstance.calculateCenter(theMember);
						theMember.center(refCenter);
						
						//set other has center in cache.
						ArrayList addedMembers = new ArrayList();
						
						Iterator memberIterator = group.members().iterator();
						Member member;
						while (memberIterator.hasNext())
						{
							member = (Member)memberIterator.next();
							if (member != theMember)
							{
								if (member.isAvailable())
								{
									addedMembers.add(member);
									// Persisted activations keep the translation loaded by
									// loadActivation, and are not replaced by the center
									// difference.
									if (!member.activation().persisted())
									{
										Vector memberCenter = outerInstance.calculateCenter(member);
										// With refCenter (0,0,100) and memberCenter (0,0,40), the
										// translation is (0,0,60). memberTranslate with identity
										// rotation then returns (0,0,100) − (0,0,60) = (0,0,40),
										// the member's own center.
										Vector translation = new Vector(Vector.subtract(refCenter, memberCenter));
										member.activation().translation(translation);
									}
								}
							}
						}
						
						// The checkpoint must come before memberCenterChanged, so that
						// memberTranslate accepts the reference as a source; the added members are
						// checkpointed only after they have received their derived centers.
						theMember.checkpoint(Operations.Center, true);
						outerInstance.memberCenterChanged(theMember);
						
						Iterator addedMemberIterator = addedMembers.iterator();
						while (addedMemberIterator.hasNext())
						{
							Member addedMember = (Member)addedMemberIterator.next();
							addedMember.checkpoint(Operations.Center, true);
						}
					}
					else
					{
						Member refMember = group.reference();
						if (refMember.isAvailable())
						{	if (!theMember.activation().persisted())
							{
								Vector refcenter = outerInstance.calculateCenter(refMember);
								Vector memberCenter = outerInstance.calculateCenter(theMember);
								
								Vector translation = Vector.subtract(refcenter, memberCenter);
								theMember.activation().translation(translation);
							}
							
							outerInstance.memberTranslate(refMember, theMember);
							theMember.checkpoint(Operations.Center, true);
						}
						else
						{
							Vector memberCenter = outerInstance.calculateCenter(theMember);
							theMember.center(memberCenter);
							
							theMember.checkpoint(Operations.Center, true);
							
							if (force)
							{
								outerInstance.memberCenterChanged(theMember);
							}
						}
					}
				}
			}
			else
			{
                theMember.resetOperation(Operations.Center);
			}
			return true;
		}
		
		/// <summary>
		/// Applies the per-member orientation reset to every member shown in dv, or only to the one
		/// showing im; true if any call succeeded.
		/// </summary>
		private bool reset3dOrientation(DataView dv, DataNode im, bool force)
		{
			DataRegistration outerInstance = this;
			
			bool success = false;
			Iterator it1 = model.registrations().iterator();
			
			while (it1.hasNext())
			{
				Registration registration = (Registration)it1.next();
				Iterator it2 = registration.members().iterator();
				while (it2.hasNext())
				{
					Member member = (Member)it2.next();
					if (dv == member.dataView())
					{
						if (im == null || member.image() == im)
						{
							success = (outerInstance.reset3dOrientation(member, force) || success);
						}
					}
				}
			}
			
			return success;
		}
		
		/// <summary>
		/// Works only when forced or when Orientation is uninitialized. It takes the two
		/// orientation vectors from the member's own dataset, or else from the image's base plane,
		/// and does nothing if neither has both. A reference is checkpointed before
		/// memberOrientationChanged spreads its orientation, and other available members are
		/// checkpointed afterwards. A non-reference is rotated from its group reference.
		/// </summary>
		private bool reset3dOrientation(Member theMember, bool force)
		{
			DataRegistration outerInstance = this;
			
			Group group = theMember.group();
			outerInstance.checkForNewSeries(group.registration(), theMember);
			
			if (force || !theMember.isOperationInitialized(Operations.Orientation))
			{
				if (theMember.isAvailable())
				{
					DataSet bpDs = Render3dModel.getBasePlane(theMember.image());
					DataSet vec = null;
					if (theMember.dataset().contains(537350424) && theMember.dataset().contains(537350423))
					{
						vec = theMember.dataset();
					}
					else
					{
						if (bpDs != null && bpDs.contains(537350424) && bpDs.contains(537350423))
						{
							vec = bpDs;
						}
						else
						{
							vec = null;
						}
					}
					
					if (vec != null)
					{
						// These are the same two attributes calc3dSize reads as y and x: upvect
						// takes the y attribute and normal the x attribute.
						Vector upVect = new Vector((double[])vec.get(537350424).toArray());
						Vector normal = new Vector((double[])vec.get(537350423).toArray());
						
						theMember.beginUpdate();
						theMember.upvect(upVect);
						theMember.normal(normal);
						theMember.endUpdate();
						
						if (theMember.isReference())
						{
							theMember.checkpoint(Operations.Orientation, true);
							outerInstance.memberOrientationChanged(theMember);
							Iterator iterator = group.members().iterator();
							Member member;
							while (iterator.hasNext())
							{
								member = (Member)iterator.next();
								if (member != theMember)
								{
                                    if (member.isAvailable())
                                    {
                                        member.checkpoint(Operations.Orientation, true);
                                    }
                                }
							}
						}
						else
						{
							outerInstance.memberRotate(theMember.group().reference(), theMember);
                            theMember.checkpoint(Operations.Orientation, true);
                        }
					}
				}
			}
			else
			{
                theMember.resetOperation(Operations.Orientation);
            }
			
			return true;
		}
		
		/// <summary>
		/// Like reset2dDisplayedArea but also filtered by image. resetDisplayedArea still picks the
		/// 2D or 3D initializer from the member's group.
		/// </summary>
		private bool reset3dDisplayedArea(DataView dv, DataNode im, bool force)
		{
			DataRegistration outerInstance = this;
			bool success;
			bool ret;
			
			if (dv == null)
			{
				return false;
			}
			
			success = false;
			Iterator it1 = model.registrations().iterator();
			while (it1.hasNext())
			{
				Registration registration = (Registration)it1.next();
				Iterator it2 = registration.members().iterator();
				while (it2.hasNext())
				{
					Member member = (Member)it2.next();
					if (dv == member.dataView())
					{
						if (im == null || member.image() == im)
						{
							success = (outerInstance.resetDisplayedArea(member, force) || success);
						}
					}
				}
			}
			
			ret = success;
			
			return ret;
		}
		
		/// <summary>
		/// True only when dv and pt are non-null, a member shows the image at pt, and that member
		/// has a source image. The public 3D reset entry points are gated on this.
		/// </summary>
		private bool is3dReady(DataView dv, DataPoint pt)
		{
			DataRegistration outerInstance = this;
			if (dv == null || pt == null)
			{
				return false;
			}
			
			Member member = outerInstance.getMember(dv, dv.image(pt));
			if (member == null)
			{
				return false;
			}
            else if (member.sourceImage() == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks that the series and the two volume aspects read by calculateCenter, calc3dSize,
        /// reset3dSize and updateInterpolation are present. It returns false while those aspects
        /// have not yet been computed, so the caller can try again later.
        /// </summary>
        private bool is3dImageReady(DataNode image)
        {
            if (image == null)
            {
                return false;
            }

            //  For a 3D image, we take the original DataSet and see if it is volume
            DataSet series = Render3dModel.getSeries(image);
            if (series == null)
                return false;

            if (series.aspects(volumeContext) == null)
                return false;

            //  If the required aspects have not been calculated yet, we abort for now and come back later
            if (series.aspects(volumeContext).get(5) == null)
                return false;

            if (series.aspects(volumeContext).get(3) == null)
                return false;

            return true;
        }
		
		/// <summary>
		/// Keeps the registration's per-activation series UIDs in step with what each member shows.
		/// When the member is unavailable, or is not the reference while the reference has no
		/// series, the member's state is dropped, and dropping the reference drops every member.
		/// Otherwise a changed series UID is stored and the affected members are cleared. Stored
		/// activations are reloaded when autoLoad or saving is on.
		/// </summary>
		private void  checkForNewSeries(Registration registration, Member member)
		{
			DataRegistration outerInstance = this;
			Activation thisActivation = member.activation();
			
			//if member not available, and member is not activation's ref   or if ref has no refSeriesInstanceUid
            if (!member.isAvailable() || thisActivation != registration.reference() && registration.refSeriesInstanceUid().Equals(""))
			{
                //member must without image , is reference or not(we can not add spacial this one series to sync list).
				member.clear();
				
				//see if we alreday has persisted activation loaded with desired series.
				thisActivation.clear(false);
				thisActivation.persisted(false);
				
				registration.seriesInstanceUid("",member.activation());
				
				//if member is reference,other members is not available,update others registration's seriesInstanceUid to empty.
				if (registration.reference() == thisActivation)
				{
                    // Reference has gone so revert the other members to having an empty string as the series
					Iterator iter = registration.members().iterator();
					while (iter.hasNext())
					{
						Member iterMember = (Member)iter.next();
						if (iterMember != member)
						{
							iterMember.clear();
							iterMember.activation().clear(false);
							iterMember.activation().persisted(false);
							registration.seriesInstanceUid("",iterMember.activation());
						}
					}
				}
			}
            //now member must with image
            else
			{
				DataNode thisImage = member.sourceImage();
				// The series UID is read from the member's source image with "" as default. An
				// unchanged UID returns at once, which is the common case for the resets that call
				// this first.
				String oldSeriesInstanceUid = DataModelUtil.getSeriesFromImage(thisImage).getStringAt(2097166, 0, "");
				String memberSeriesInstanceUid = registration.seriesInstanceUid(member.activation());
				
				// if the series uid, is the same as one you have
				if (oldSeriesInstanceUid.Equals(memberSeriesInstanceUid))
				{
					return ;
				}
				else
				{
					// store the series uid on the registration corresponding to the member(in the member's activation)
					registration.seriesInstanceUid(oldSeriesInstanceUid, member.activation());
					
					// if it's the reference clear all the members
					//   - reset the reference first, and get it's saved data
					//   then clear and set all the others
					if (registration.reference() == member.activation())
					{
						member.clear();
						
						// need to take a list of the activations, so we don't re-load
						// for the same activation.
						ArrayList activationList = new ArrayList();
						
						//Get the other members to reset with new pointers
						
						Iterator memberIter = registration.members().iterator();
						Member aMember;
						while (memberIter.hasNext())
						{
							aMember = (Member)memberIter.next();
							// see if it's the reference and skip that
							if (aMember != member)
							{	
								// assure members are cleared and	
								// create a list of all unique activations
								
								aMember.clear();
								// activationList keeps each available activation once, so an
								// activation shared by several members is reloaded a single time.
								if (aMember.isAvailable() && (!(activationList.contains(aMember.activation()))))
									activationList.add(aMember.activation());
							}
						}
						
						// load all those activations
						// auto load or save is set do the following
						if (registration.autoLoad() || saveEnabled)
						{
							for (int i = 0; i < activationList.size(); i++)
							{
								Activation act = (Activation)activationList.get(i);
								act.clear(false);
								act.persisted(false);
								outerInstance.loadActivation(registration, act);
							}
						}
					}
					else
					{
						// we only had one of the members with a new series on it
						// so we need to make sure the other members containing it
						// are reset with new pointers.
						
						Iterator memberIter = registration.members().iterator();
						while (memberIter.hasNext())
						{
							Member aMember = (Member)memberIter.next();
							if (aMember.activation() == thisActivation)
								aMember.clear();
						}
						// if auto load or save is set, do the following
						if (registration.autoLoad() || saveEnabled)
						{
							// clear the activation and load again
							thisActivation.clear(false);
							thisActivation.persisted(false);
							outerInstance.loadActivation(registration, member.activation());
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces the activation with the last stored transform for (reference series, this
		/// activation's series); if nothing is stored, the activation stays as it is. The x
		/// component of the stored scale is used, and the nine rotation values fill the matrix row
		/// by row, the same layout Activation.rotation writes. Marking it persisted stops
		/// reset3dCenter from overwriting the loaded translation.
		/// </summary>
		private void  loadActivation(Registration registration, Activation activation)
		{
			if (registration == null || activation == null)
				return ;
			String firstSeriesInstanceUId = registration.refSeriesInstanceUid();
			String secondSeriesInstanceUId = registration.seriesInstanceUid(activation);
			
			Xform loadedXform = this.getLastSavedXform(firstSeriesInstanceUId, secondSeriesInstanceUId);
			if (loadedXform == null)
			{
				return ;
			}
			double scale = loadedXform.getScaleXYZ()[0];
			Vector translation = new Vector(loadedXform.getTranslation());
			double[] rot = loadedXform.getRotation();
			
			Matrix rotation = Matrix.identity();
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					rotation.set(i, j, rot[i*3+j]);
				}
			}

			// update is called with notify true, so the listeners spread the loaded values to the
			// members.
			activation.update(scale, translation, rotation, true);
			activation.persisted(true);
		}
		
		/// <summary>
		/// Tries the persistence pins in order. The first pin whose Persistence supports loading
		/// and returns a data set for getIdentifier() plus "&lt;ref&gt;_&lt;cmp&gt;" wins, and
		/// later pins are not asked. Returns null when there are no pins or none returns data.
		/// </summary>
		private DataSet loadFromPERSISTENCE(PairID pairID)
		{
			
			
			java.util.List pins = this.port(PERSISTENCE).pins();
			if (pins.size() == 0)
			{
				return null;
			}
			
			ListIterator iter = pins.listIterator();
			Pin pin;
			Persistence per;
			DataSet loadedDataSet = null;
			while (iter.hasNext())
			{
				pin = (Pin)iter.next();
				per = (Persistence)pin.wire();
				if (per == null || !per.isLoadSupported())
				{
					continue;
				}
				loadedDataSet = per.load(this.getIdentifier(), pairID.combineRef_CmpSeriesUIDs());
				
				if (loadedDataSet == null)
				{
					continue;
				}
				if (loadedDataSet.contains(DataRegistration.Model.Registration.activation))
				{
					logger.info("Found activations in persistence pin [" + pin.name() + "], using.");
				}
				if (loadedDataSet.contains(DataRegistration.Model.Registration.Group.member))
				{
					logger.info("Found members in persistence pin [" + pin.name() + "], using.");
				}
				
				return loadedDataSet;
			}
			return null;
		}

		/// <summary>
		/// Uses persistence pins when any are connected, otherwise loadFromFile. Returns the
		/// activation item only when the loaded set holds exactly one; zero or several give null.
		/// </summary>
		private DataSet loadRegActivation(PairID pairID)
		{
			DataSet retDataSet;
			
			if (this.port(PERSISTENCE).count() > 0)
			{
				retDataSet = this.loadFromPERSISTENCE(pairID);
			}
			else
			{
				retDataSet = this.loadFromFile(pairID);
			}
			
			DataSet tmpActivation;
			if (retDataSet == null)
			{
				tmpActivation = null;
			}
            else if (retDataSet.sizeOf(DataRegistration.Model.Registration.activation, 0) != 1)
			{
				tmpActivation = null;
			}
			else
			{
				logger.info("Found activations in [" + pairID.combineRef_CmpSeriesUIDs() + "], using.");
				tmpActivation = retDataSet.getDataSetAt(DataRegistration.Model.Registration.activation, 0);
			}
			
			return tmpActivation;
		}

		/// <summary>
		/// For each stored member entry, finds the live member by name and applies only to members
		/// whose activation is the registration's reference. Each property present overwrites the
		/// member's value and a missing one leaves it unchanged; the member is then checkpointed.
		/// The arrays must hold as many values as each setter reads.
		/// </summary>
		private void  applyMemberData(Registration registration, SequenceAttribute mems)
		{
			DataRegistration outerInstance = this;
			
			for (int j = 0; j < mems.size(); j++)
			{
				DataSet dsMem = mems.get(j);
				String mapMemName = dsMem.getStringAt(Model.Registration.name, 0, "");
				
				Member mapMem = registration.member(mapMemName);
				if (mapMem == null)
				{
					continue;
				}
				if (mapMem.activation() != registration.reference()) continue;
				
				double[] center = outerInstance.getMemberProperty(dsMem, "center");
				if (center != null)
				{
					mapMem.center(center[0], center[1], center[2]);
				}
				
				double[] size = outerInstance.getMemberProperty(dsMem, "size");
				if (size != null)
				{
					mapMem.size(size[0], size[1]);
				}
				
				double[] dimensions = outerInstance.getMemberProperty(dsMem, "dimensions");
				if (dimensions != null)
				{
					mapMem.dimensions(dimensions[0], dimensions[1]);
				}
				
				double[] pixelSpacing = outerInstance.getMemberProperty(dsMem, "pixelSpacing");
				if (pixelSpacing != null)
				{
					mapMem.pixelSpacing(pixelSpacing[0], pixelSpacing[1]);
				}
				
				double[] upvect = outerInstance.getMemberProperty(dsMem, "upvect");
				if (upvect != null)
				{
					mapMem.upvect(upvect[0], upvect[1], upvect[2]);
				}
				
				double[] normal = outerInstance.getMemberProperty(dsMem, "normal");
				if (normal != null)
				{
					mapMem.normal(normal[0], normal[1], normal[2]);
				}
				
				double[] scale = outerInstance.getMemberProperty(dsMem, "scale");
				if (scale != null)
				{
					mapMem.scale(scale[0]);
				}
				
				double[] da = outerInstance.getMemberProperty(dsMem, "daCenter");
				if (da != null)
				{
					mapMem.daCenter(da[0], da[1]);
				}
				
				mapMem.checkpoint(true);
			}
		}


		/// <summary>
		/// Rebuilds the static graph under a lock on the static pairIdDataSet, which must be
		/// non-null because lock on null throws ArgumentNullException. Each stored pair adds its
		/// two series UIDs as nodes and an edge from reference to compare, passing 2 as the third
		/// argument.
		/// </summary>
		private static void  createRegistrationGraph(DataRegistration dataRegistration)
		{
			object forLock = pairIdDataSet;
			lock (forLock)
			{
				graph = new lornevia.application.core.utilities.Graph();
				ArrayList pairIDs = dataRegistration.getAllPairIDs();
				for (int i = 0; i < pairIDs.size(); ++i)
				{
					PairID pairID = (PairID)pairIDs.get(i);
					graph.addNode(pairID.getRefUid());
					graph.addNode(pairID.getCmpUid());
					graph.addEdge(pairID.getRefUid(), pairID.getCmpUid(), 2);
				}
			}
		}
		
		/// <summary>
		/// Selects "//config:Property[config:name='&lt;name&gt;']" and returns the values of the
		/// first match as doubles. Returns null when nothing matches or the match lacks the value
		/// attribute.
		/// </summary>
		private double[] getMemberProperty(DataSet member, String name)
		{
			DataEntity[] nodes = member.select(new System.Text.StringBuilder().Append("//config:Property[config:name='").Append(name).Append("']").ToString());
			if (nodes != null && nodes.Length > 0)
			{
				DataSet dstmp = (DataSet)nodes[0];
				if (dstmp.contains(1074221079))
				{
					return (double[])dstmp.get(1074221079).toArray();
				}
			}
			return null;
		}
		
		/// <summary>
		/// Exact double comparison: spacing (0.7,0.7) against voxels (0.7,0.7) removes the geometry
		/// attribute, while a resampled 0.5 against 0.7 sets it to "LINEAR". This follows the
		/// spacing that reset3dSize has just written into the image.
		/// </summary>
		private void  updateInterpolation(DataSet image)
		{
			double[] voxels = (double[])Render3dModel.getSeries(image).aspects(volumeContext).get(3);
			double[] pixels = ImagingUtility.getPixelSpacing(image, new double[]{0.0, 0.0});
			DataSet geometry = Render3dModel.getGeometry(image);
			if (voxels[0] == pixels[0] && voxels[1] == pixels[1])
			{
				if (geometry.contains(537350405))
				{
					geometry.remove(537350405);
				}
			}
			else
			{
				geometry.setAt(537350405, 0, "LINEAR");
			}
		}

		/// <summary>
		/// Returns the first pin's wire on the model port, or null when nothing is connected.
		/// </summary>
		public virtual DataSet getModel()
		{
			Port modelPort = this.port(MODEL);
			DataSet model = modelPort.count() <= 0?null:(DataSet)modelPort.pin(0).wire();
			return model;
		}
		
		/// <summary>
		/// Disconnects the current model before connecting the new one. ModelPortListener sets
		/// model to null on disconnect and builds a fresh Root on connect, so existing Registration
		/// objects are not reused. Passing the current model, or null when none is set, changes
		/// nothing.
		/// </summary>
		public virtual void  setModel(DataSet model)
		{
			DataSet currentModel = this.getModel();
			
			if (currentModel == model)
			{
				//  null to null or model to model
				return ;
			}
			
			//  remove the current model, if there is one
			if (currentModel != null)
			{
				this.port(MODEL).disconnect(currentModel);
			}
			
			//  We don't add a null model
			if (model != null)
			{
				this.port(MODEL).connect(model);
			}
		}
		
		/// <summary>
		/// The 2D entry point: resets every member shown in dv, without looking at an image.
		/// </summary>
		public virtual bool resetDisplayedArea(DataView dv, bool force)
		{
			DataRegistration r_dataRegistration = this;
			return r_dataRegistration.reset2dDisplayedArea(dv, force);
		}
		
		/// <summary>
		/// Width/level, rotation, thickness, pixel range, GL transforms and background resets are
		/// declined with false, leaving them to other handlers.
		/// </summary>
		public virtual bool resetWidthLevel(DataView dv)
		{
			return false;
		}
		
		public virtual bool resetRotation(DataView dv)
		{
			return false;
		}
		
		/// <summary>
		/// &amp;&amp; short-circuits, so the size reset runs only after is3dReady has found a
		/// member with a source image; this overload never forces.
		/// </summary>
		public virtual bool resetSize(DataView dv, DataPoint pt)
		{
			DataRegistration r_dataRegistration = this;
			return r_dataRegistration.is3dReady(dv, pt) && r_dataRegistration.reset3dSize(dv, dv.image(pt), false);
		}
		
		public virtual bool resetCenter(DataView dv, DataPoint pt)
		{
			DataRegistration r_dataRegistration = this;
			return r_dataRegistration.is3dReady(dv, pt) && r_dataRegistration.reset3dCenter(dv, dv.image(pt), false);
		}
		
		/// <summary>
		/// Returns true whenever a member shows the image at pt, even if it is not yet 3D-ready;
		/// the reset's own result is discarded.
		/// </summary>
		public virtual bool resetDisplayedArea(DataView dv, DataPoint pt)
		{
			DataRegistration r_dataRegistration = this;
			bool ret;
			
			if (r_dataRegistration.getMember(dv, dv.image(pt)) != null)
			{
				if (r_dataRegistration.is3dReady(dv, pt))
				{
					r_dataRegistration.reset3dDisplayedArea(dv, dv.image(pt), false);
				}
				
				ret = true;
			}
			else
			{
				ret = false;
			}
			
			return ret;
		}
		
		public virtual bool resetOrientation(DataView dv, DataPoint pt)
		{
			DataRegistration r_dataRegistration = this;
			return r_dataRegistration.is3dReady(dv, pt) && r_dataRegistration.reset3dOrientation(dv, dv.image(pt), false);
		}
		
		public virtual bool resetThickness(DataView dv, DataPoint pt)
		{
			return false;
		}
		
		public virtual bool resetPixelRange(DataView dv, DataPoint pt)
		{
			return false;
		}
		
		public virtual bool resetGLTrafos(DataView dv, DataPoint pt)
		{
			return false;
		}
		
		public virtual bool resetBackground(DataView dv, DataPoint pt)
		{
			return false;
		}
		
		/// <summary>
		/// Same as the two-argument resetSize and resetCenter, but passes force through to
		/// reset3dSize or reset3dCenter.
		/// </summary>
		public virtual bool resetSize(DataView dv, DataPoint pt, bool force)
		{
            DataRegistration r_dataRegistration = this;
			return r_dataRegistration.is3dReady(dv, pt) && r_dataRegistration.reset3dSize(dv, dv.image(pt), force);
		}
		
		public virtual bool resetCenter(DataView dv, DataPoint pt, bool force)
		{
			DataRegistration r_dataRegistration = this;
			return r_dataRegistration.is3dReady(dv, pt) && r_dataRegistration.reset3dCenter(dv, dv.image(pt), force);
		}
		
		
		private Logger logger;
		
		
		/// <summary>
		/// Null until a model pin connects; ModelPortListener builds it and clears it again on
		/// disconnect.
		/// </summary>
		private Root model;
		
		/// <summary>
		/// Gates saving after enable and after a deferred reset, and also makes checkForNewSeries
		/// reload stored activations even when autoLoad is off.
		/// </summary>
		private bool saveEnabled;
		private String savePath;
        private String[] identifier;
        private String userID; 
		/// <summary>
		/// When false, membersModalityMatch always returns false, so a disabled registration never
		/// copies values between members.
		/// </summary>
		private bool syncModality;

        private static Graph graph;

        /// <summary>
        /// Its value is used as the lock object in createRegistrationGraph.
        /// </summary>
        private static DataSet pairIdDataSet;

        private static bool saveDirInitialized;
		
		private static readonly ContextAspectFactory volumeContext = Singletons.getVolumeContext();
		private readonly Postmaster postmaster;

		/// <summary>
		/// Start values for the extent search: the max-mode search starts from 2 and the min-mode
		/// search from 3000, so any real member extent replaces them.
		/// </summary>
		private const double DEFAULT_MIN_NUMBER_OF_PIXELS_OF_SHORTEST_EDGE_LOAD = 2.0;
		private const double DEFAULT_MAX_NUMBER_OF_PIXELS_OF_SHORTEST_EDGE_LOAD = 3000.0;

		private const double DEFAULT_MM_PER_PIXEL_LOAD = 100.0; // a big number to find the minimal per pixel
		
		/// <summary>
		/// Only logs connects and disconnects; loadFromPERSISTENCE reads the pins directly each
		/// time.
		/// </summary>
		public class PersistencePortListener:Portal.Listener
		{
			public PersistencePortListener(DataRegistration instance)
			{
				InitBlock(instance);
			}
			private void  InitBlock(DataRegistration instance)
			{
				this.instance = instance;
			}
			private DataRegistration instance;
			public virtual void  connected(Pin pin)
			{
				instance.logger.debug("Persistence connected on pin [" + pin.name() + "].");
			}
			
			public virtual void  disconnected(Pin pin)
			{
				instance.logger.debug("Persistence disconnected from pin [" + pin.name() + "].");
			}
		}
		
		/// <summary>
		/// Wraps the model's root data set in a DataSentry and keeps registrations by name.
		/// RootListener calls reconcile whenever the registration sequence changes.
		/// </summary>
		private class Root
		{
			public virtual DataSet dataset()
			{
				return this.root.getDataSet();
			}
			public virtual java.util.Collection registrations()
			{
				return Collections.unmodifiableCollection(this.registrationMap.values());
			}
            /**********************************************
             * Keep the registrations still in the data model,
             * add those the data model has but the map has not,
             * and replace the map.
             * **********************************************/
            private void reconcile()
            {
                // Keeps existing Registration objects for names still present, so their listeners
                // and cached state survive, builds new ones for new names and drops the rest. When
                // the data set has no registration sequence, the map is left unchanged rather than
                // emptied. With duplicate names, the later entry wins in the map.
                if (root == null)
                {
                    return;
                }

                Map newRegistrations = new HashMap();

                // if corresponding dataset is NOT null
                if (root.getDataSet().contains(Model.registration))
                {
                    // get the seq of registration in dataset
                    SequenceAttribute dataRegisterationSeq
                        = (SequenceAttribute)root.getDataSet().get(DataRegistration.Model.registration);

                    for (int i = 0; i < dataRegisterationSeq.size(); i++)
                    {
                        // get a registration dataset
                        DataSet rDs = dataRegisterationSeq.get(i);

                        // get name value of registration from dataset 
                        String rName = rDs.getStringAt(Model.Registration.name, 0, "");

                        // if registration with this name already known, " keep "
                        if (registrationMap.containsKey(rName))
                        {
                            newRegistrations.put(rName, registrationMap.get(rName));
                        }
                        // if not known, "add" it
                        else
                        {
                            Registration r = new Registration(instance, this, rDs);
                            newRegistrations.put(r.name(), r);
                        }
                        // here, we purposely left them do nothing, therefore the "right" will be removed
                    }

                    // Replace the map with the reconciled registrations
                    registrationMap = newRegistrations;
                }
            }

            private readonly StateChangeListener rootSink;

            /// <summary>
            /// The listener is attached before the first reconcile, so changes made while
            /// registrations are being built are also seen.
            /// </summary>
            public Root(DataRegistration instance, DataSet root)
            {
                InitBlock(instance);
                rootSink = new RootListener(this);
                this.root = new DataSentry(root);
                registrationMap = new HashMap();

                // listens to the underlying data set (the xml file)
                this.root.addListener(rootSink);

                // make sure that everything is in place
                reconcile();
            }
            private lornevia.data.model.DataSentry root;
            private Map registrationMap;
            private DataRegistration instance;
            private void  InitBlock(DataRegistration instance)
            {
                this.instance = instance;
            }
			public class RootListener:StateChangeListener
			{
				public RootListener(Root paramRoot)
				{
					InitBlock(paramRoot);
				}
				private void  InitBlock(Root paramRoot)
				{
					this.paramRoot = paramRoot;
				}
				private Root paramRoot;
				/// <summary>
				/// Each attribute change to the registration sequence triggers its own reconcile;
				/// changes to other tags are ignored.
				/// </summary>
				public virtual void  occurred(object source, StateChangeEvent e)
				{
					
					// Check whether we lost any Registrations that we could use
					
					// The tags, changes is about, give us a clue as to what to click off
					// We know it's either loosing or adding a Registration.
					for (int i = 0; i < e.size(); i++)
					{
						if (e.get(i) is AttributeStateChange)
						{
							AttributeStateChange change = (AttributeStateChange)e.get(i);
							
							int attrChg = change.tag();
							
							// if not change for Registration DataSet
                            if (attrChg != DataRegistration.Model.registration)
							{
								continue;
							}
							else
							{
                                paramRoot.reconcile();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Per-registration state: activations and groups by name, and a series UID per Activation
		/// object. The patient name and study ID are held only in memory. The constructor listens
		/// on this registration's data set and on the INPUT port.
		/// </summary>
		private class Registration
		{
			private Root parentRoot;
			private readonly StateChangeListener registrationSink;
			private DataSentry registration;
			private Map activationMap;
			private Map groupMap;
			private Map seriesInstanceUids;
			private string patientNameValue;
			private string studyIdValue;
			private Portal.Listener inputPortSink;
			private DataRegistration instance;
            public Registration(DataRegistration instance, Root root, DataSet registration)
			{
				this.instance = instance;
				registrationSink = new RegistrationListener(this);
				inputPortSink = new InputPortListener(this);
				parentRoot = root;
				this.registration = new DataSentry(registration);
				activationMap = new HashMap();
				groupMap = new HashMap();
				seriesInstanceUids = new HashMap();
				
				this.registration.addListener(registrationSink);
				instance.port(INPUT).addListener(inputPortSink);
				
				reconcile();
			}
			public virtual DataSet dataset()
			{
				return this.registration.getDataSet();
			}
			
			private Root root()
			{
				return parentRoot;
			}
			
			public virtual string name()
			{
				string o;
			
				if (this.registration != null)
				{
					o = this.registration.getDataSet().getStringAt(Model.Registration.name, 0, null);
				}
				else
				{
					o = null;
				}
				
				return o;
			}
			public virtual bool enabled()
			{
				// A missing enabled value counts as "true"; any value other than "true" (ignoring
				// case) counts as disabled.
				bool rtn;
				if (this.registration != null)
				{
					rtn = string.Equals(this.registration.getDataSet().getStringAt(Model.Registration.enabled, 0, "true"), "true", StringComparison.OrdinalIgnoreCase);
				}
				else
				{
					rtn = false;
				}
				return rtn;
			}
            public virtual bool autoLoad()
            {
                bool rtn;
                // autoLoad defaults to false when absent, so checkForNewSeries reloads only when
                // it is set or saving is on.
                if (this.registration != null)
                {
                    rtn = string.Equals(this.registration.getDataSet().getStringAt(Model.Registration.autoLoad, 0, "false"), "true", StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    rtn = false;
                }
                return rtn;
            }
    
			public virtual void  setEnabled(bool enabled)
			{
				if (this.registration != null)
				{
					this.registration.getDataSet().setAt(DataRegistration.Model.Registration.enabled, 0, enabled?"true":"false");
				}
			}
			
			/// <summary>
			/// Returns the activation named by the reference attribute, or null when that name
			/// matches no activation.
			/// </summary>
			public virtual Activation reference()
			{
				Activation retVal = null;
				
				if (this.registration != null)
				{
					string tmp;
					tmp = this.registration.getDataSet().getStringAt(Model.Registration.reference, 0, "");
					if (activationMap.containsKey(tmp))
					{
						retVal = (Activation)activationMap.get(tmp);
					}
				}
				
				return retVal;
			}
			
			public virtual Activation activation(string name)
			{
				return activationMap.containsKey(name) ? (Activation)activationMap.get(name) : null;
			}
			
			public virtual java.util.Collection activations()
			{
				return Collections.unmodifiableCollection(this.activationMap.values());
			}
			
			public virtual java.util.Collection groups()
			{
				return Collections.unmodifiableCollection(this.groupMap.values());
			}
			/// <summary>
			/// Builds a new set from all groups on each call; its iteration order is not defined,
			/// and callers only iterate or search it.
			/// </summary>
			public virtual java.util.Collection members()
			{
				java.util.Set tmpHashSet;
				tmpHashSet = new HashSet();
				Iterator _iterator = groupMap.values().iterator();
				while (_iterator.hasNext())
				{
					Group g = (Group)_iterator.next();
					tmpHashSet.addAll(g.members());
				}
				
				return Collections.unmodifiableCollection(tmpHashSet);
			}
			
			/// <summary>
			/// Linear search with an ordinal, case-sensitive name comparison; returns null when no
			/// member has that name.
			/// </summary>
			public virtual Member member(string name)
			{
				Iterator mIter = this.members().iterator();
				Member m;
				
				while (mIter.hasNext())
				{
					m = (Member)mIter.next();
					if (string.Equals(m.name(), name))
					{
						return m;
					}
				}
				
				return null;
			}
			
			public virtual string patientName()
			{
                return patientNameValue;
			}
			public virtual void  patientName(string patientName)
			{
				patientNameValue = patientName;
			}

            public virtual String studyId()
            {
                return studyIdValue;
            }
            public virtual void studyId(String studyId)
            {
                studyIdValue = studyId;
            }

            /// <summary>
            /// Returns "" for an activation with no stored UID, which checkForNewSeries compares
            /// against the UID read from the image.
            /// </summary>
            public virtual String seriesInstanceUid(Activation activation)
			{
				const String NO_SERIES = "";
				
				String retSeriesInstanceUid = NO_SERIES;
				if (seriesInstanceUids.containsKey(activation))
				{
					retSeriesInstanceUid = (string)seriesInstanceUids.get(activation);
				}
				
				return retSeriesInstanceUid;
			}
			
			public virtual void  seriesInstanceUid(String seriesInstanceUid, Activation activation)
			{
				if (seriesInstanceUids.containsKey(activation))
				{
					seriesInstanceUids.remove(activation);
				}
				seriesInstanceUids.put(activation, seriesInstanceUid);
			}
			
			/// <summary>
			/// Returns the stored UID of the reference activation, provided some member uses it;
			/// otherwise "". checkForNewSeries treats "" as having no reference series.
			/// </summary>
			public virtual String refSeriesInstanceUid()
			{
				const String NO_SERIES = "";
				
				String retSeriesInstanceUid = NO_SERIES;
				Iterator members = this.members().iterator();
				while (members.hasNext())
				{
					Member member = (Member) members.next();
					if (member.activation() == this.reference())
					{
						retSeriesInstanceUid = this.seriesInstanceUid(member.activation());
						break;
					}
				}
				
				return retSeriesInstanceUid;
			}
            /// <summary>
            /// matchModality defaults to true when the attribute is absent. linkDisplayedArea
            /// defaults to false when absent but returns true when there is no data set.
            /// </summary>
            public virtual bool matchModality()
            {
                bool rtn;

                if (this.registration != null)
                {
                    rtn = string.Equals(this.registration.getDataSet().getStringAt(Model.Registration.matchModality, 0, "true"), "true", StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    rtn = true;
                }
                return rtn;
            }

            public virtual bool linkDisplayedArea()
            {
                bool rtn;

                if (this.registration != null)
                {
                    rtn = string.Equals(this.registration.getDataSet().getStringAt(Model.Registration.linkDisplayedArea, 0, "false"), "true", StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    rtn = true;
                }
                return rtn;
            }
            /***************************************************************************************
             * One needed to be update: the activations of this registration
             * One needed to be update: the groups of this registration
             * Keep those still in the dataset, add those in the dataset but not in the maps,
             * and replace the maps.
             * **************************************************************************************/
            private void reconcile()
            {
                if (this.registration == null)
                {
                    return;
                }
                Map newActivations = new HashMap();
                if (this.registration.getDataSet().contains(Model.Registration.activation))
                {
                    SequenceAttribute activations = (SequenceAttribute)this.registration.getDataSet().get(Model.Registration.activation);
                    for (int i = 0; i < activations.size(); i++)
                    {
                        DataSet dActivation = activations.get(i);
                        String aName = dActivation.getStringAt(Model.Registration.name, 0, "");

                        if (activationMap.containsKey(aName))
                        {
                            newActivations.put(aName, activationMap.get(aName));
                        }
                        else
                        {
                            Activation a = new Activation(this.instance, this, dActivation);
                            newActivations.put(a.name(), a);
                        }
                    }
                    activationMap = newActivations;
                }

                Map newGroups = new HashMap();
                if (this.registration.getDataSet().contains(Model.Registration.group))
                {
                    SequenceAttribute gps = (SequenceAttribute)this.registration.getDataSet().get(Model.Registration.group);
                    for (int i = 0; i < gps.size(); i++)
                    {
                        DataSet dGroup = gps.get(i);
                        String gName = dGroup.getStringAt(Model.Registration.name, 0, "");

                        if (groupMap.containsKey(gName))
                        {
                            newGroups.put(gName, groupMap.get(gName));
                        }
                        else
                        {
                            Group g = new Group(this.instance, this, dGroup);
                            newGroups.put(g.name(), g);
                        }
                    }

                    // When the old map holds more groups than the new one, members of groups whose
                    // names disappeared have removeListeners called.
                    if (groupMap.size() > newGroups.size())
                    {
                        Iterator it = groupMap.values().iterator();
                        while (it.hasNext())
                        {
                            Group g = (Group)it.next();
                            if (!newGroups.containsKey(g.name()))
                            {
                                Iterator groupIter = g.members().iterator();
                                while (groupIter.hasNext())
                                {
                                    ((Member)groupIter.next()).removeListeners();
                                }
                            }
                        }
                    }

                    groupMap = newGroups;
                }
            }
			public class RegistrationListener:StateChangeListener
			{
				public RegistrationListener(Registration paramRegistration)
				{
					InitBlock(paramRegistration);
				}
				private void  InitBlock(Registration paramRegistration)
				{
					this.paramRegistration = paramRegistration;
				}
				private Registration paramRegistration;
				/// <summary>
				/// Activation and group sequence changes re-run reconcile and skip the second
				/// switch. Enabled and reset changes go to the outer instance. Both switches need
				/// const tags as labels.
				/// </summary>
				public virtual void  occurred(object source, StateChangeEvent e)
				{
					
					
					// Check to be sure it's a change for group members
					for (int i = 0; i < e.size(); i++)
					{
						if (e.get(i) is AttributeStateChange)
						{
							AttributeStateChange change = (AttributeStateChange)e.get(i);
							int attrChg = change.tag();
                            switch (attrChg)
                            {
                                // Always check for Activation changes
                                case Model.Registration.activation:
                                    paramRegistration.reconcile();
                                    continue;

                                // Always check for Group changes
                                case Model.Registration.group:
                                    paramRegistration.reconcile();
                                    continue;
                            }
                            // these are already safe to call, they still call the instance.
                            switch (attrChg)
                            {
                                case Model.Registration.enabled:
                                    paramRegistration.instance.registrationEnabledChanged(paramRegistration);
                                    break;
                                case Model.Registration.reset:
                                    paramRegistration.instance.registrationReset(paramRegistration);
                                    break;
                            }
						}
					}
				}
			}
			public class InputPortListener:Portal.Listener
			{
				public InputPortListener(Registration paramRegistration)
				{
					InitBlock(paramRegistration);
				}
				private void  InitBlock(Registration paramRegistration)
				{
					this.paramRegistration = paramRegistration;
				}
				private Registration paramRegistration;
				public virtual void  connected(Pin pin)
				{
				}
				
				/// <summary>
				/// Clearing the stored UIDs makes the next checkForNewSeries treat each member's
				/// series as new and reload accordingly.
				/// </summary>
				public virtual void  disconnected(Pin pin)
				{
					paramRegistration.seriesInstanceUids.clear();
				}
			}
		}
		
		private partial class Activation
		{
			/// <summary>
			/// Wraps one activation's data set. Scale and translation are stored as values and
			/// rotation as nine row-major doubles. The notify flag lets update write all three
			/// without ActivationListener propagating each change, and persistedFlag marks values
			/// that came from storage.
			/// </summary>
			private Registration parentRegistration;
			private readonly StateChangeListener activationSink;
			private DataSentry activation;
			private bool notify;
			private bool persistedFlag;
			private DataRegistration instance;
            public Activation(DataRegistration instance, Registration registration, DataSet activation)
			{
				this.instance = instance;
				activationSink = new ActivationListener(this);
				parentRegistration = registration;
				this.activation = new DataSentry(activation);
				notify = true;
				
				this.activation.addListener(activationSink);
				reconcile();
			}
			public virtual DataSet dataset()
			{
				return this.activation.getDataSet();
			}
			public virtual Registration registration()
			{
				return parentRegistration;
			}
			
			public virtual string name()
			{
				string o;
				if (this.activation != null)
				{
					o = this.activation.getDataSet().getStringAt(Model.Registration.Activation.name, 0, null);
				}
				else
				{
					o = null;
				}
				return o;
			}
			public virtual void  scale(double s)
			{
				
				if (this.activation.getDataSet() != null)
				{
                    instance.logger.debug("Activation: " + name() + ", Scale=" + System.Convert.ToString(s) + ".");
					this.activation.getDataSet().setAt(Model.Registration.Activation.scale, 0, s);
				}
			}
			
			public virtual double scale()
			{
				double o;
				if (this.activation.getDataSet() != null)
				{
					// A missing scale attribute reads as 1.0, which leaves memberScale's multiply
					// and divide unchanged.
					o = this.activation.getDataSet().getDoubleAt(Model.Registration.Activation.scale, 0, 1.0);
				}
				else
				{
					o = 1.0;
				}
				return o;
			}
			
			public virtual Vector translation()
			{
				Vector o;
				if (this.activation.getDataSet() != null)
				{
					o = new Vector((double[])this.activation.getDataSet().get(Model.Registration.Activation.translation).toArray());
				}
				else
				{
					o = new Vector(new double[]{0.0, 0.0, 0.0});
				}
				return o;
			}
			
			public virtual void  translation(Vector t)
			{
				
				if (this.activation.getDataSet() != null)
				{
					// The logged value is the current translation, the one being replaced, not t.
					instance.logger.debug("Activation: " + name() + ", Translation=" + System.Convert.ToString(translation()) + ".");
					this.activation.getDataSet().set(Model.Registration.Activation.translation, Vector.toArray(t));
				}
			}
			
			public virtual void  rotation(Matrix m)
			{
				if (this.activation.getDataSet() != null)
				{
					instance.logger.debug("Activation: " + name() + ", Rotation=" + rotation().ToString() + ".");
					double[] doubleArray = new double[9];
					for (int j = 0; j < 9; j++)
					{
						// Index j goes to row j/3 and column j%3, so index 5 is row 1, column 2.
						// loadActivation reads the same layout back.
						doubleArray[j] = m.get(j/3, j%3);
					}
					this.activation.getDataSet().set(Model.Registration.Activation.rotation, doubleArray);
				}
			}
			
			/// <summary>
			/// Listener callbacks raised while notify is false skip propagation. The flag is set
			/// back to true afterwards whatever was passed, so later single-value changes propagate
			/// again.
			/// </summary>
			public virtual void  update(double newScale, Vector newTranslation, Matrix newRotation, bool notify)
			{
				this.notify = notify;
				
				beginUpdate();
				scale(newScale);
				translation(newTranslation);
				rotation(newRotation);
				endUpdate();
				
				this.notify = true;
			}
			
			public virtual void  beginUpdate()
			{
				this.activation.getDataSet().beginUpdate();
			}
			
			public virtual void  endUpdate()
			{
				this.activation.getDataSet().endUpdate();
			}
            private void reconcile()
            {
                if (this.activation.getDataSet() == null)
                {
                    return;
                }
                //we dont need to reconcile anything!
            }
			public virtual bool persisted()
			{
				return persistedFlag;
			}
			public virtual void  persisted(bool isPersisted)
			{
				persistedFlag = isPersisted;
			}
			
			public class ActivationListener:StateChangeListener
			{
				public ActivationListener(Activation paramActivation)
				{
					InitBlock(paramActivation);
				}
				private void  InitBlock(Activation paramActivation)
				{
					this.paramActivation = paramActivation;
				}
				private Activation paramActivation;
				/// <summary>
				/// Each of the three value tags calls its matching activation*Changed method on the
				/// outer instance, but only while notify is true.
				/// </summary>
				public virtual void  occurred(object source, StateChangeEvent e)
				{
					
					for (int i = 0; i < e.size(); i++)
					{
						if (e.get(i) is AttributeStateChange)
						{
							AttributeStateChange change = (AttributeStateChange)e.get(i);
							switch (change.tag())
							{
								
								// Always check for scale changes
								case Model.Registration.Activation.scale:
									if (paramActivation.notify)
									{
										paramActivation.instance.activationScaleChanged(paramActivation);
									}
									break;
								
								// Always check for translation changes
								case Model.Registration.Activation.translation:
									if (paramActivation.notify)
									{
										paramActivation.instance.activationTranslationChanged(paramActivation);
									}
									break;
								
								// Always check for rotation changes
								case Model.Registration.Activation.rotation:
									if (paramActivation.notify)
									{
										paramActivation.instance.activationRotationChanged(paramActivation);
									}
									break;
							}
							
						}
					}
				}
			}
		}
		/// <summary>
		/// Wraps one group's data set and its members by name. Once reconcile has built a Member3d
		/// the group counts as 3D, and nothing in this class sets it back to 2D.
		/// </summary>
		private class Group
		{
			public Registration parentRegistration;
			private readonly StateChangeListener groupSink;
			private DataSentry group;
			private Map memberMap;
			private bool isThreeD;
			private DataRegistration instance;
            public Group(DataRegistration instance, Registration registration, DataSet group)
			{
				this.instance = instance;
				groupSink = new GroupListener(this);
				parentRegistration = registration;
				this.group = new DataSentry(group);
				memberMap = new HashMap();
				isThreeD = false;
				this.group.addListener(groupSink);
				reconcile();
			}
			public virtual DataSet dataset()
			{
				return this.group.getDataSet();
			}
			public virtual Registration registration()
			{
				return parentRegistration;
			}
			
			public virtual string name()
			{
				string o;
				if (this.group.getDataSet() != null)
				{
					o = this.group.getDataSet().getStringAt(Model.Registration.Group.name, 0, null);
				}
				else
				{
					o = null;
				}
				return o;
			}
			
			public virtual java.util.Collection members()
			{
				return Collections.unmodifiableCollection(this.memberMap.values());
			}
			
			public virtual bool is2d()
			{
				return !isThreeD;
			}
			
			public virtual bool is3d()
			{
				return isThreeD;
			}
			
			/// <summary>
			/// 2D groups never resample. 3D groups resample only when the attribute reads "true",
			/// and it defaults to false.
			/// </summary>
			public virtual bool resample()
			{
                //interpolation is dependent on the data model.
                bool rtn;
                if (this.is2d())
                {
                    rtn = false;
                }
                else
                {
                    rtn = string.Equals(this.dataset().getStringAt(Model.Registration.Group.resample, 0, "false"), "true", StringComparison.OrdinalIgnoreCase);
                }
                return rtn;
			}
			
			public virtual bool minimumOutputSize()
			{
				return string.Equals(this.dataset().getStringAt(Model.Registration.Group.minimumOutputSize, 0, "true"), "true", StringComparison.OrdinalIgnoreCase);
			}
			
			/// <summary>
			/// Returns the first member that reports itself as reference, or null when there is
			/// none; with several, which one is returned is not defined.
			/// </summary>
			public virtual Member reference()
			{
				Iterator mIter = this.members().iterator();
				Member m;
				
				while (mIter.hasNext())
				{
					m = (Member)mIter.next();
					if (m.isReference())
					{
						return m;
					}
				}
				
				return null;
			}

            /***************************************************************
             * Keep the members still in the dataset, add those the dataset
             * has but the map has not, and replace the map.
             * **************************************************************/
            private void reconcile()
            {
                if (this.group.getDataSet() == null)
                {
                    return;
                }

                Map newMembers = new HashMap();

                //if the set gop has set 
                if (this.group.getDataSet().contains(Model.Registration.Group.member))
                {
                    SequenceAttribute memberSeq =
                        (SequenceAttribute)group.getDataSet().get(Model.Registration.Group.member);

                    for (int i = 0; i < memberSeq.size(); i++)
                    {
                        DataSet mData = memberSeq.get(i);

                        // Get member name
                        String mName = mData.getStringAt(Model.Registration.Group.Member.name, 0, "");

                        // if it is already in the map, keep it
                        if (memberMap.containsKey(mName))
                        {
                            newMembers.put(mName, memberMap.get(mName));
                        }
                        // if not in the map, add it
                        else
                        {
                            // if .member doest not have .point , it is 2D
                            if (!mData.contains(Model.Registration.Group.Member.point))
                            {
                                Member2d m = new Member2d(instance, this, mData);
                                newMembers.put(m.name(), m);
                            }
                            // otherwise it is 3D
                            else
                            {
                                Member3d m = new Member3d(instance, this, mData);
                                newMembers.put(m.name(), m);
                                isThreeD = true;
                            }
                        }
                    } // end for

                    // remove listener from those members no longer in .member
                    Iterator memberIter = members().iterator();
                    while (memberIter.hasNext())
                    {
                        Member m = (Member)memberIter.next();
                        if (!newMembers.containsKey(m.name()))
                        {
                            m.removeListeners();
                        }
                    }

                    // update the member map
                    memberMap = newMembers;
                    
                }
            } 
			
			public class GroupListener:StateChangeListener
			{
				public GroupListener(Group paramGroup)
				{
					InitBlock(paramGroup);
				}
				private void  InitBlock(Group paramGroup)
				{
					this.paramGroup = paramGroup;
				}
				private Group paramGroup;
				public virtual void  occurred(object source, StateChangeEvent e)
				{
					
					
					// Check to be sure it's a change for group members
					for (int i = 0; i < e.size(); i++)
					{
						if (e.get(i) is AttributeStateChange)
						{
							AttributeStateChange change = (AttributeStateChange)e.get(i);
							int attrChg = change.tag();
							
							if (attrChg == Model.Registration.Group.member)
							{
								paramGroup.reconcile();
								continue;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Operation keys passed to isOperationInitialized, checkpoint and resetOperation. The
		/// reset paths use them to tell whether a member's size, center, orientation or displayed
		/// area has been set yet.
		/// </summary>
		private sealed class Operations
		{
			public const string DisplayedArea = "DisplayedArea";
			public const string Orientation = "Orientation";
			public const string Size = "Size";
			public const string Center = "Center";
		}
		
		public class ModelPortListener:Portal.Listener
		{
			public ModelPortListener(DataRegistration instance)
			{
				InitBlock(instance);
			}
			private void  InitBlock(DataRegistration instance)
			{
				this.instance = instance;
			}
			private DataRegistration instance;
			/// <summary>
			/// A connect with a null wire is logged but leaves the model as it was.
			/// </summary>
			public virtual void  connected(Pin pin)
			{
				instance.logger.info("Model set.");
				DataSet dataSetRoot = (DataSet)pin.wire();
				if (dataSetRoot == null)
				{
					return ;
				}
				
				instance.model = new Root(instance,dataSetRoot);
			}
			
			public virtual void  disconnected(Pin pin)
			{
				instance.logger.info("Model unset.");
				instance.model = null;
			}
		}
		
		private class DeferredRegistrationReset:java.lang.Runnable
		{

			private Registration registration;
			public DeferredRegistrationReset(DataRegistration instance, Registration registration)
			{
				InitBlock(instance);
				this.registration = registration;
			}
			private void  InitBlock(DataRegistration instance)
			{
				this.instance = instance;
			}
			/// <summary>
			/// Temporarily enables the registration so that memberScale, memberPan and
			/// memberTranslate do not return early, and restores the previous state at the end. It
			/// clears the activations and their persisted marks so that reset3dCenter recomputes
			/// the translations. It clears checkpoints and then force-resets each member, and saves
			/// afterwards when saving is on.
			/// </summary>
			public virtual void  run()
			{
				bool wasEnabled = registration.enabled();
				if (!wasEnabled)
				{
					registration.setEnabled(true);
				}
                // Make sure we do not re-use persisted values, we've just recalculated
				Iterator activationIter = registration.activations().iterator();
				Activation activation;
				while (activationIter.hasNext())
				{
					activation = (Activation)activationIter.next();
					activation.persisted(false);
					activation.clear(false);
				}
				
				Iterator memberIter = registration.members().iterator();
				while (memberIter.hasNext())
				{
					Member member = (Member) memberIter.next();
					member.clearCheckpoints(false);
				    bool force = true;
                    DataView dv = member.dataView();
                    if (member is Member2d)
				    {
                        instance.reset2dDisplayedArea(dv, force);
                    } else
                    {
                        DataNode im = member.image();
                        // Order matters: Size must be set before the displayed area, because
                        // setInitial3dDA does nothing until Size is initialized. Each call covers
                        // every member of the view that shows this image.
                        instance.reset3dOrientation(dv, im, force);
                        instance.reset3dSize(dv, im, force);
                        instance.reset3dCenter(dv, im, force);
                        instance.reset3dDisplayedArea(dv, im, force);
                    }

				}
				
				if (!wasEnabled)
				{
					registration.setEnabled(false);
				}
				
				if (instance.saveEnabled)
				{
					instance.saveRegistration(registration);
				}
			}
			private DataRegistration instance;
		}
	}
}
