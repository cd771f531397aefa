/*
 * Tracks a batch of DICOM commands sent over one association as a single asynchronous result.
 * Commands are queued with addCommand; send then completes at once when there are none, waits for
 * a previous operation to complete, or activates straight away. activate registers an
 * InnerListener on the association request and on each command. The listener gathers each result
 * into results, forwards it to the progress listener, and completes the operation once every
 * queued command has completed, releasing the association if asked. The result getters read that
 * list only after completion.
 */
using System;
using com.ms.vjsharp;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.data.dicom
{
	public partial class DcmOperationResult : AbstractAsyncResult
	{
		/// <summary>
		/// Command results in arrival order, plus a failed association request; state() returns
		/// this list unless an exception was recorded.
		/// </summary>
		private java.util.ArrayList results;
		private DicomAssociation assoc;
		private AsyncResult.Listener progressListener;
		private bool releaseOnCompletion = false;
		private System.Exception operationException;
		private DcmOperationResult previous;

		private java.util.ArrayList commands;

		public DcmOperationResult(DicomAssociation assoc)
		{
			results = new java.util.ArrayList();
			this.assoc = assoc;
			assoc.setCommandListener(new InnerListener(this));
		}

		public DcmOperationResult()
		{
			results = new java.util.ArrayList();
		}

		public DcmOperationResult(bool releaseOnCompletion)
		{
			results = new java.util.ArrayList();
			this.releaseOnCompletion = releaseOnCompletion;
		}

		public DcmOperationResult(DicomAssociation assoc, bool releaseOnCompletion):this(assoc)
		{
			results = new java.util.ArrayList();
			this.releaseOnCompletion = releaseOnCompletion;
		}

		public virtual void  setPrevious(DcmOperationResult previous)
		{
			this.previous = previous;
		}

		public virtual void  addCommand(DcmMsgCommand cmd)
		{
			if (commands == null)
			{
				commands = new java.util.ArrayList();
			}
			commands.add(cmd);
		}

		public virtual void  send(DicomAssociation assoc)
		{
			// A completed operation cannot be sent again, so send is meant to be called once.
			if (isCompleted()) throw new java.lang.IllegalStateException("Sending a completed operation");
			this.assoc = assoc;
			if (commands == null || commands.size() == 0)
			{
				// With nothing to send, the operation completes immediately with an empty result
				// list.
				complete();
			}
			else if (previous != null)
			{
				// Chains operations: activation waits until the previous operation completes,
				// whatever its outcome, since PreviousCompletionListener ignores the result.
				previous.notify(new PreviousCompletionListener(this));
			}
			else
			{
				activate();
			}
		}

		/// <summary>
		/// Queues the commands on the association, which requests the association first when it
		/// has not been requested yet; every command and every partial result reports to this
		/// operation.
		/// </summary>
		private void  activate()
		{
			try
			{
				InnerListener listener = new InnerListener(this);
				DcmAssocCmd ac = assoc.getAssocCommand();
				// An association without a request command cannot carry commands; the exception is
				// caught below and completes the operation with it as state.
				if (ac == null)
				{
					throw new java.lang.IllegalStateException("The association has no request");
				}
				ac.notify(listener);
				for (int i = 0; i < commands.size(); i++)
				{
					DcmMsgCommand cmd = (DcmMsgCommand) commands.get(i);
					cmd.notify(listener);
					ac.addCommand(cmd);
				}
				// The request is sent only when it is not yet bound to an association, so commands
				// added to a request already under way just join it.
				if (ac.association == null)
				{
					ac.send(assoc);
				}
			}
			catch (System.Exception e)
			{
				// Any failure while queuing is kept, so state() returns it and succeeded() reports
				// false.
				operationException = e;
				complete();
			}
		}

		public virtual void  setProgressListener(AsyncResult.Listener listener)
		{
			lock(this)
			{
				progressListener = listener;
			}
		}

		public override System.Object state()
		{
			if (operationException != null)
				return operationException;
			return results;
		}

		public override System.Object identity()
		{
			return assoc;
		}

		/// <summary>
		/// Aborting an association. Causes to complete unconditionally with abortion
		/// </summary>
		public virtual void  abort()
		{
			if (assoc != null)
				assoc.abort();
			// Completes even when no association exists.
			complete();
		}

		/// <summary>
		/// Sends C command to cancel the operation of saving, find, move or image edit.
		/// Actual cancellation depends on the implementation. If the peer does not support
		/// cancellation the operation will complete normally
		/// </summary>
		public virtual void  cancel()
		{
			// Without an association the call does nothing and the operation stays incomplete.
			if (assoc == null)
				return ;
			DcmMsgCommand ac = assoc.getAssocCommand();
			if (ac != null)
				ac.cancel();
			else
				complete();
		}

		public virtual bool succeeded()
		{
			System.Object temp;
			temp = operationException;
			// True only when no exception was recorded and every collected result succeeded,
			// including any failed association request.
			bool test = (object)temp == null && getFailedResult() == null;

			if (test) return true;
            return false;


		}

		public virtual DcmAsyncResult getFailedResult()
		{
			for (int i = 0; i < results.size(); i++)
			{
				DcmAsyncResult r = (DcmAsyncResult) results.get(i);
				if (!r.succeded()) return r;
			}
			return null;
		}

		public virtual DcmAsyncResult getResult(int typeID)
		{
			// Result lookups return null or empty until the operation has completed, so callers
			// must wait for completion first.
			if (!isCompleted()) return null;
			for (int i = 0; i < results.size(); i++)
			{
				DcmAsyncResult r = (DcmAsyncResult) results.get(i);
				if (r.type == typeID) return r;
			}
			return null;
		}

		public virtual DcmAsyncResult[] getResults(int typeFilter)
		{
			if (!isCompleted()) return new DcmAsyncResult[0];
			// Counts the matches first to size the array exactly, then fills it in list order.
			int n = 0;
			for (int i = 0; i < results.size(); i++)
			{
				if (((DcmAsyncResult) results.get(i)).type == typeFilter)
					n++;
			}
			DcmAsyncResult[] res = new DcmAsyncResult[n];
			n = 0;
			for (int i = 0; i < results.size(); i++)
			{
				DcmAsyncResult r = (DcmAsyncResult) results.get(i);
				if (r.type == typeFilter)
				{
					res[n] = r;
					n++;
				}
			}
			return res;
		}


		public virtual java.util.List getResults(int typeFilter, int[] sortAttributes, bool ascending)
		{
			java.util.ArrayList res = new java.util.ArrayList();
			if (!isCompleted()) return res;
			for (int i = 0; i < results.size(); i++)
			{
				DcmAsyncResult r = (DcmAsyncResult) results.get(i);
				if (r.type == typeFilter) res.add(r);
			}
			java.util.Collections.sort(res, new AttributeComparator(this, sortAttributes, ascending));
			return res;
		}

		public virtual DcmAsyncResult[] getResults()
		{
			if (!isCompleted()) return new DcmAsyncResult[0];
			return (DcmAsyncResult[])results.toArray(new DcmAsyncResult[results.size()]);
		}


		private partial class InnerListener : AsyncResult.Listener
		{
			readonly System.Object mutex = new System.Object();
			private DcmOperationResult enclosingInstance;

			public InnerListener(DcmOperationResult enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			/// <summary>
			/// Collects a command's result (or partial result) and passes it to the progress
			/// listener; a failed association request counts as a result too. The operation
			/// completes, releasing the association when asked, once all its commands are done.
			/// </summary>
			public virtual void  completed(AsyncResult result)
			{
				DcmOperationResult op = enclosingInstance;
				bool done = false;
				AsyncResult.Listener progress;
				lock(mutex)
				{
					// Results arriving after completion, for example after abort, are ignored.
					if (op.isCompleted())
						return ;
					// A successful association request is not a result; only a failed one is
					// recorded, so getFailedResult can report it.
					if (result is DcmAssocCmd)
					{
						if (((DcmAssocCmd) result).succeded())
							return ;
						op.results.add(result);
					}
					else
					{
						op.results.add(result);
					}
					// With no queued commands, done stays false and completion is left to send.
					if (op.commands != null)
					{
						done = true;
						for (int i = 0; i < op.commands.size(); i++)
						{
							if (!((AsyncResult) op.commands.get(i)).isCompleted())
							{
								done = false;
								break;
							}
						}
					}
					progress = op.progressListener;
				}
				// The progress listener is called outside the lock and never receives the
				// association request.
				if (progress != null && !(result is DcmAssocCmd))
					progress.completed(result);
				if (done)
				{
					if (op.releaseOnCompletion && op.assoc != null)
						op.assoc.release();
					op.complete();
				}
			}
		}


		private class AttributeComparator : java.util.Comparator
		{
			private readonly int[] tags;
			private readonly bool ascending;
			public AttributeComparator(DcmOperationResult enclosingInstance, int[] tags, bool ascending)
			{
				InitBlock(enclosingInstance);
				this.tags = tags;
				this.ascending = ascending;
			}
			private void  InitBlock(DcmOperationResult enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			/// <summary>
			/// Compares the DataSet states tag by tag until one differs. For example, in ascending
			/// order a result whose state is not a DataSet sorts before any DataSet result, a
			/// DataSet that has a tag sorts before one lacking it, and when both lack the tag the
			/// next tag decides. Descending order reverses each of these outcomes, and two
			/// non-DataSet states compare equal.
			/// </summary>
			public virtual int compare(System.Object o1, System.Object o2)
			{
				o1 = ((DcmAsyncResult) o1).state();
				o2 = ((DcmAsyncResult) o2).state();
				if (o1 is DataSet)
				{
					if (o2 is DataSet)
					{
						DataSet ds1 = (DataSet) o1;
						DataSet ds2 = (DataSet) o2;
						for (int i = 0; i < tags.Length; i++)
						{
							DataAttribute a1 = ds1.@get(tags[i]);
							DataAttribute a2 = ds2.@get(tags[i]);
							if (a1 != null)
							{
								if (a2 != null)
								{
									int c = a1.compareTo(a2);
									if (c != 0)
										return ascending?c:- c;
								}
								else
									return ascending?- 1:1;
							}
							else if (a2 != null)
								return ascending?1:- 1;
						}
						return 0;
					}
					return ascending?1:- 1;
				}
				else if (o2 is DataSet)
					return ascending?- 1:1;
				else
					return 0;
			}
			private DcmOperationResult enclosingInstance;
		}


		public class PreviousCompletionListener : AsyncResult.Listener
		{
			public PreviousCompletionListener(DcmOperationResult enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public virtual void  completed(AsyncResult result)
			{
				// Activates whether or not the previous operation succeeded.
				enclosingInstance.activate();
			}
			private DcmOperationResult enclosingInstance;
		}
	}
}
