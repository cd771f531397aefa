using System;
using System.Runtime.CompilerServices;

using java.util;

using lornevia.toolkit.utility;

using lornevia.toolkit;

using lornevia.util;

namespace lornevia.toolkit.database
{
   /// <summary>
   /// A transaction that wraps an agent of the database service.  A transaction is
   /// either a query or an update and ends with a commit or an abort.
   /// </summary>
   public sealed class Transaction : AbstractAsyncResult
   {
      /**
       * The maximum time that the transaction can wait for a highter access level.
       */
      private const int TRANSACTION_MAX_TIMEOUT = 3600;
      /**
       * Constant used for specifying a query transaction.
       */
      private const int TRANSACTION_QUERY = 0;
      /**
       * Constant used for specifying an update transaction.
       */
      private const int TRANSACTION_UPDATE = 1;
      /**
       * Start the transaction.
       */
      private const int DBTA_START = 1501;
      /**
       * Commit the transaction.
       */
      private const int DBTA_COMMIT = 1502;
      /**
       * The server reports the end of the transaction.
       */
      private const int DBTA_TERMINATION = 2502;
      /**
       * The value that holds the result of the transaction.
       */
      private volatile Status mb;
      /**
       * Where to send the actual messages.
       */
      private Inner inner;
      /// <summary>
      /// Queries and updates created without a timeout wait up to TRANSACTION_MAX_TIMEOUT, 3600,
      /// for a higher access level.
      /// </summary>
      public Transaction(DatabaseConnection  connection, Type type):
         this(connection, type, TRANSACTION_MAX_TIMEOUT)
      {
      }
      public Transaction(DatabaseConnection  connection, Type type, int timeout)
      {
         // Inner must exist before start, because start sends through it and Termination later
         // reaches back to this object through it.
         inner = new Inner(connection, this);
         // The start message carries the type ordinal (0 for a query, 1 for an update) and then
         // the timeout, in that order.
         inner.start(type.value, timeout);
      }
      /**
       * Prevent multiple transactions being completed with a commit or abort
       * with a lock on this object.
       */
      [MethodImpl(MethodImplOptions.Synchronized)]
      public void commit()
      {
         // A null mb means no commit or abort has run yet, so only the first of the two calls
         // reaches the server.
         if (mb == null)
         {
            // Unknown marks the transaction as ended by the client until Termination replaces it
            // with the status the server reports.
            mb = Status.Unknown;

            inner.commit();
         }
      }
      /**
       * Prevent multiple transactions being completed with a commit or abort
       * with a lock on this object.
       */
      [MethodImpl(MethodImplOptions.Synchronized)]
      public void abort()
      {
         // As with commit, only the first end call takes effect; an abort after a commit does
         // nothing.
         if (mb == null)
         {
            mb = Status.Unknown;
            // The proxy is disposed before completing, so a termination arriving afterwards should
            // not override Aborted.
            inner.dispose();
            // A termination may already have completed the request; completing again would
            // overwrite the server's status.
            if (!isCompleted())
            {
               complete(Status.Aborted);
            }
         }
      }
      public override Object identity()
      {
         return inner.connection;
      }
      /**
       * Returns the result of the transaction, but only once the request
       * has been completed.
       */
      public override Object state()
      {
         // Before completion mb may hold the Unknown placeholder, so null is returned instead of a
         // status that is not final.
         return isCompleted() ? mb : null;
      }
      /**
       * Returns the status of the request but only if the request is complete.
       * This is a convenience because the alternative is to cast the state to
       * Status.
       */
      public new Status status()
      {
         // Null until the transaction completes, since state() returns null until then.
         return ((Status) state());
      }
      /// <summary>
      /// Synchronized with commit and abort, so the status and completion are set under the same
      /// lock that guards mb.
      /// </summary>
      [MethodImpl(MethodImplOptions.Synchronized)]
      private void complete(Status status)
      {
         mb = status;
         base.complete();
      }
      /**
       * The kind of the transaction: query or update.
       */
      public sealed class Type : Ordinal
      {
         /**
          * To determine the type of the transaction.
          */
         public static readonly Type QUERY = new Type("QUERY", Transaction.TRANSACTION_QUERY);
         /**
          * To determine the type of the transaction.
          */
         public static readonly Type UPDATE = new Type("UPDATE", Transaction.TRANSACTION_UPDATE);
         private Type(String name, int value):
            base(name, value)
         {
         }
      }
      /**
       * To handle the connection with the server.
       */
      sealed private class Inner : DatabaseProxy
      {
         private readonly Transaction outer;
         public Inner(DatabaseConnection  connection, Transaction outer):
            base(connection, 1010)
         {
            this.outer = outer;
         }
         public void start(int type, int timeout)
         {
            // The server replies later with DBTA_TERMINATION, which is how commit and start both
            // end up completing.
            new Specific(this, DBTA_START).pack(type).pack(timeout).send();
         }
         public void commit()
         {
            new Specific(this, DBTA_COMMIT).send();
         }
         /**
          * Get a dependent instance.
          * @param type the type of the message.
          * @param message the message of the event.
          * @return the corresponding response for the event type.
          */
         public override Proxy.Reply constructReply(int type, ReadBuffer message)
         {
            // Only the termination message is understood; any other type yields null.
            switch (type)
            {
               case Transaction.DBTA_TERMINATION:
               {
                  return new Termination(this, message);
               }
               default:
               {
                  return null;
               }
            }
         }
         /**
          * Send a message to the server.
          */
         private class Specific : Proxy.Specific
         {
            public Specific(Proxy proxy, int type):
               base(proxy, type)
            {
            }
         }
         /**
          * The reply for the terminate request.
          */
         private class Termination : lornevia.toolkit.Proxy.Reply
         {
            private readonly Status status;
            public Termination(Proxy source, ReadBuffer message):
               base(source, message)
            {
               // Codes outside 0 to 10 map to Unknown rather than failing.
               status = Status.lookup(message.getInt());
            }
            public override void dispatch()
            {
               ((Inner) source).outer.complete(status);
            }
         }
      }
      /**
       * The outcome of a transaction as reported by the server.
       */
      public class Status : Ordinal
      {
         /**
          * To determine the status of the transaction.
          */
         private const int TRANSACTION_COMMITTED = 0,
                           TRANSACTION_ABORTED = 1,
                           TRANSACTION_SERVER = 2,
                           TRANSACTION_STATE = 3,
                           TRANSACTION_ORDER = 4,
                           TRANSACTION_READONLY = 5,
                           TRANSACTION_TIMEOUT = 6,
                           TRANSACTION_MALLOC = 7,
                           TRANSACTION_SPACE = 8,
                           TRANSACTION_WRITE = 9,
                           TRANSACTION_TYPE = 10,
                           TRANSACTION_UNKNOWN = 11;
         /// <summary>
         /// Ordinals are registered in declaration order, so each status sits at the index equal to
         /// its value; lookup depends on this order.
         /// </summary>
         private static java.util.Vector ordinals = new java.util.Vector();
         public static readonly Status Committed = new Status("Committed", TRANSACTION_COMMITTED);
         public static readonly Status Aborted = new Status("Aborted", TRANSACTION_ABORTED);
         public static readonly Status ServerError = new Status("ServerError", TRANSACTION_SERVER);
         public static readonly Status InvalidState = new Status("InvalidState", TRANSACTION_STATE);
         public static readonly Status InvalidOrder = new Status("InvalidOrder", TRANSACTION_ORDER);
         public static readonly Status ReadonlyError = new Status("ReadonlyError", TRANSACTION_READONLY);
         public static readonly Status TimeoutExpired = new Status("TimeoutExpired", TRANSACTION_TIMEOUT);
         public static readonly Status AllocationError = new Status("AllocationError", TRANSACTION_MALLOC);
         public static readonly Status InsufficientStorage = new Status("InsufficientStorage", TRANSACTION_SPACE);
         public static readonly Status WriteError = new Status("WriteError", TRANSACTION_WRITE);
         public static readonly Status InvalidType = new Status("InvalidType", TRANSACTION_TYPE);
         public static readonly Status Unknown = new Status("Unknown", TRANSACTION_UNKNOWN);
         private Status(String name, int value):
            base(name, value, ordinals)
         {
         }
         public static Status lookup(int sts)
         {
            // An index of 11 or more, or below 0, falls back to Unknown without touching the
            // vector.
            return ((sts >= 0) && (sts < TRANSACTION_UNKNOWN)) ? (Status) ordinals.get(sts): Unknown;
         }
      }
   }
}
