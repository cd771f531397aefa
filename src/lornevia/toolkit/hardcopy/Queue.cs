using System;
using lornevia.toolkit.utility;
using lornevia.util;

namespace lornevia.toolkit.hardcopy {
  public class Queue : Single {
    /// <summary>
    /// One Queue is kept for each connection; the association creates it through FACTORY on first
    /// use and returns that same one afterwards.
    /// </summary>
    public static Queue getInstance(HardcopyConnection connection) {
      return (Queue)connection.getAssociation().get(INSTANCE, FACTORY, connection);
    }

    private const string INSTANCE = "..oereserved.lornevia.toolkit.hardcopy.Queue@instance";
    private static readonly Association.Factory FACTORY = new Queue.InstanceFactory();

    public Queue(Connection connection) : base(connection, 506, 1021) {
    }

    // creates the queue instance for a connection
    internal class InstanceFactory : Association.Factory {
      public virtual object newInstance(string key, object arg) {
        return new Queue((Connection)arg);
      }
    }

    private sealed class Specific : Proxy.Specific {
      private Queue queue;

      public Specific(Queue a, int type) : base(a.me(), type) {
        queue = a;
      }
    }

    /// <summary>
    /// Only the job-list reply type is built here; any other type gives null.
    /// </summary>
    public override Proxy.Reply constructReply(int type, ReadBuffer message) {
      if (type == HCQ_REPLY2) {
        return new Queue.JobReply(this, message);
      }
      return null;
    }

    /// 
    /// Change the priority of a queued job.
    /// 
    /// the id of the job to change
    /// the new priority; 0 has the highest priority
    public virtual void setJobPriority(int jobid, int priority) {
      new Queue.Specific(this, HCQ_PRIORITY).pack(jobid).pack(priority).send();
    }

    /// 
    /// Remove a job from the queue.
    /// 
    /// the id of the job to remove
    public virtual void deleteJob(int jobid) {
      new Queue.Specific(this, HCQ_DESTROY).pack(jobid).send();
    }

    /// 
    /// Query for the jobs currently queued for a printer.
    /// 
    /// the listener to receive the job reply
    /// a token determining where replies are routed
    /// the name of the printer whose jobs are listed
    /// @see JobReply
    public virtual void queryJobs(Proxy.Listener listener, object token, string printer) {
      new Queue.Specific(this, HCQ_LIST2).pack(addListener(listener, token)).pack(printer).send();
    }

    /// 
    /// Query for the jobs currently queued for a printer.
    /// 
    /// a token determining where replies are routed
    /// the name of the printer whose jobs are listed
    /// the reply to this query at some future time
    /// @see JobReply
    public virtual AsyncResult queryJobs(object token, string printer) {
      AsyncReply reply = new AsyncReply(this);
      queryJobs(reply, token, printer);
      return reply;
    }

    private const int HCQ_PRIORITY = 701;
    private const int HCQ_DESTROY = 702;
    private const int HCQ_LIST2 = 703;
    private const int HCQ_REPLY2 = 103;

    ///
    /// A JobReply describes a set of jobs. It is usually sent in response to a query for the list of jobs
    /// currently queued in the server. This message is also sent by the server when a new job is entered
    /// into the queue, for the benefit of any monitoring clients.
    /// 
    public class JobReply : Proxy.Reply {
      /// <summary>
      /// The set of jobs current in the queue, in the order
      /// that they occur within the queue.
      /// </summary>
      public readonly Queue.JobReply.Description[] jobs;

      /// <summary>
      /// Constructor for version 2 of this message.
      /// </summary>
      public JobReply(Proxy source, ReadBuffer message) : base(source, message) {
        // The first integer is skipped and the job count follows it; a negative count is rejected
        // and 0 gives an empty array.
        message.skipInt();
        int count = message.getInt();
        int index = 0;
        if (count < 0) {
          throw new java.lang.NegativeArraySizeException();
        }
        jobs = new Queue.JobReply.Description[count];
        for (; index < jobs.Length; index++) {
          jobs[index] = new Queue.JobReply.Description(message);
        }
      }

      /// <summary>
      /// A job description describes the current state of a job that
      /// was calculated the last time this information was requested from the
      /// server.
      /// </summary>
      public class Description {
        /// <summary>
        /// A unique integer id that identifies this job. No other job will ever
        /// have this id.
        /// </summary>
        public readonly int id;

        /// <summary>
        /// The priority of the job. 0 has the highest priority; the higher priority
        /// jobs are those with a smaller number.
        /// </summary>
        public readonly int priority;

        /// <summary>
        /// The user id that submitted the job.
        /// </summary>
        public readonly int uid;

        /// <summary>
        /// The group id that submitted the job.
        /// </summary>
        public readonly int gid;

        /// <summary>
        /// The name of the printer that the job is queued for.
        /// </summary>
        public readonly string printer;
        private const int szCARD32 = 4;
        private const int szHead = 20;

        /// <summary>
        /// A protocol-level constructor used to read a job description from the 
        /// wire.
        /// </summary>
        public Description(ReadBuffer message) {
          // Each record starts with its own total length, so bytes beyond the known fields can be
          // skipped.
          int len = message.getInt();
          id = message.getInt();
          priority = message.getInt();
          uid = message.getInt();
          gid = message.getInt();
          printer = message.getString();
          // The known part is a 20-byte head of five 4-byte integers, plus the printer name and a
          // terminator byte. For example, with len 32 and a 6-character name, 32 - (20 + 6 + 1) =
          // 5 trailing bytes are skipped.
          len -= (((szHead + printer.Length) + 1));
          int index;
          for (index = 0; index < len; index++) {
            message.getByte();
          }
        }
      }
    }
  }
}
