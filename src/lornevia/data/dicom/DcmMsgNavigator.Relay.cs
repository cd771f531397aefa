namespace lornevia.data.dicom
{
	using System;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.util;
	using java.util;
	using Exception = java.lang.Exception;
	using Integer = java.lang.Integer;
	using Runnable = java.lang.Runnable;

	public partial class DcmMsgNavigator
	{
		public partial class Relay
		{
			/// <summary>
			/// Reads the images below the navigator's node into the destination: with deferred
			/// loading the tree is queried down to the images, which get deferred pixel data;
			/// otherwise the images are moved here (C-MOVE to the store SCP) into the destination.
			/// </summary>
			public virtual void readTo(DcmMsgNavigator navy, DataCluster destination)
			{
				if (!(navy.dataEntity() is DataNode))
				{
					navy = (DcmMsgNavigator) navy.MemberwiseClone();
					while (navy.moveToParent() && !(navy.dataEntity() is DataNode));
				}
				initDicomServices();
				if (this.qrSCU == null)
					return;
				if (this.deferredLoading)
				{
					ArrayList leafs = new ArrayList();
					this.fullExpand((DataNode) navy.dataEntity(), navy, leafs);
					this.transfer(leafs, destination);
					return;
				}
				DcmMsgNavigator.Relay.ReadJob job = new DcmMsgNavigator.Relay.ReadJob(this, destination, navy);
				this.jobPool.queueWorkItem(job);
				this.dicomContext.getPostmaster().wait(job, -1, false);
				job.processResult();
			}

			/// <summary>
			/// The provider of the store SCP that receives the moved images; its target is the
			/// destination of the read in progress.
			/// </summary>
			private DcmStoreSCP.StorageProvider getStorageProvider()
			{
				if (this.storageProvider == null)
					this.storageProvider = new DcmStoreSCP.SerializedStorageProvider();
				return this.storageProvider;
			}

			private partial class QueryJob
			{
				/// <summary>
				/// Finds the children of the node: patients (or, in the study root model, studies
				/// grouped by patient) below the root, otherwise the records of the node's child
				/// definitions, matched on the unique keys of the node and its parents.
				/// </summary>
				public override void run()
				{
					try
					{
						lock (this.mutex)
						{
							if (this.cancelled)
								return;
						}
						IndexRecordDef root = this.owner.dicomContext.getIndexModelRoot();
						this.childDefs.clear();
						if (this.node.getParent() == null)
						{
							this.owner.qrSCU.reset();
							this.owner.matchingKeys = null;
							this.studyRoot = this.owner.useStudyRootModel;
							if (this.studyRoot)
							{
								this.childDefs.add(root.getChildRecords().get(0));
								this.setReturnKeys(root);
							}
							else
								this.childDefs.add(root);
						}
						else
						{
							this.studyRoot = false;
							this.addMatchingKeys(this.node);
							IndexRecordDef def = (IndexRecordDef)node.aspects(this.owner.context).get(2);
							this.childDefs.addAll(def.getChildRecords());
						}
						for (int i = 0; i < this.childDefs.size(); i++)
							this.setReturnKeys((IndexRecordDef) this.childDefs.get(i));
						DcmOperationResult op = this.owner.qrSCU.find(this.owner.useStudyRootModel, null);
						lock (this.mutex)
						{
							this.operation = op;
						}
						if (this.cancelled)
							op.cancel();
						this.owner.dicomContext.getPostmaster().wait(op, -1, false);
					}
					catch (Exception e)
					{
						this.exception = e;
					}
					finally
					{
						this.complete();
					}
				}

				/// <summary>
				/// Asks for every attribute of the definition, matched on the filter value when
				/// one is set for it.
				/// </summary>
				private void setReturnKeys(IndexRecordDef def)
				{
					Iterator it = def.getAllTags().iterator();
					while (it.hasNext())
					{
						Integer tag = (Integer) it.next();
						object filter = (this.owner.filterKeys == null) ? null : this.owner.filterKeys.get((object) tag);
						this.owner.qrSCU.setKey(tag.intValue(), filter);
					}
				}
			}

			private partial class ReadJob
			{
				/// <summary>
				/// Moves the images below the load position to this AE's store SCP, which puts
				/// them into the target.
				/// </summary>
				public override void run()
				{
					bool active = false;
					try
					{
						lock (this.mutex)
						{
							if (this.cancelled)
								return;
						}
						this.owner.getStorageProvider().setTarget(this.target);
						this.owner.storeSCP.activate();
						active = true;
						this.addMatchingKeys((DataNode) this.loadPosition.dataEntity());
						DcmOperationResult op = this.owner.qrSCU.move(this.owner.storeSCP.getServiceInfo().getAETitle(), this.owner.useStudyRootModel, null);
						lock (this.mutex)
						{
							this.operation = op;
						}
						if (this.cancelled)
							op.cancel();
						this.owner.dicomContext.getPostmaster().wait(op, -1, false);
						if (!this.cancelled && this.validateResult(op) == null)
							this.exception = new java.lang.IllegalStateException("The images could not be retrieved from " + this.owner.source);
					}
					catch (Exception e)
					{
						this.exception = e;
					}
					finally
					{
						if (active)
							this.owner.storeSCP.stop();
						this.complete();
					}
				}
			}
		}
	}
}
