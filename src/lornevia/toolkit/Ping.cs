/*
 * Tracks ping requests sent over a Connection and pairs them with their replies. Each connection's
 * association holds, under a reserved key, a list of pending pings in creation order. newInstance
 * appends a ping and then sends it; dequeue finds the ping whose id equals a reply's key,
 * completes it and removes it. After each match a Cleaner runs 200 ms later and drops the list
 * from the association if the list is still empty then. newInstance and clear both take the
 * association lock before the list lock.
 */
using java.lang;
using java.util;
using lornevia.util;

namespace lornevia.toolkit
{
	public class Ping : AbstractAsyncResult
	{
	  private readonly int id;
	  private readonly Connection connection;

	  /// <exclude/>
	  private const string KEY = "..oereserved.ping.async.result";

	  /// <exclude/>
	  private const int quiescent = 200; // Wait 200ms after rendezvous before clearing results.

	  /// <summary>
	  /// Called only from newInstance, which already holds the association and list locks, so
	  /// reading the last id and adding the new ping happen together; for example, pending ids 3
	  /// and 4 give 5, and an empty list gives 1.
	  /// </summary>
	  private Ping(Connection connection, bool sync)
	  {
	    this.connection = connection;
	    List list = pending(connection);

	    lock (list)
	    {
		    // The id is one above the last pending ping's (the list keeps the order of creation),
		    // so no two pings in flight share an id.
		    id = list.isEmpty() ? 1 : ((Ping)list.get(list.size() - 1)).id + 1;
	    }
 
	  }

    private static List pending(Connection connection)
    {
      List list = null;
      Association association = connection.getAssociation();

      lock (association)
      {
		  // Creates the list on first use, so callers always get a list. The test and the put
		  // share the association lock.
		  if (!association.containsKey(KEY))
		  {
			association.put(KEY, new ArrayList());
		  }
		  list = (List)association.get(KEY);
      }

		return list;
    }
	
    private static void clear(Connection connection)
    {
      List list = null;
      Association association = connection.getAssociation();

      lock (association)
      {
		  if (association.containsKey(KEY))
		  {
			list = (List)association.get(KEY);
	
			lock (list)
			{
				// Removes the entry only when nothing is pending, so a ping created during the
				// quiescent delay keeps its list.
				if (list.size() == 0)
				{
				  association.remove(KEY);
				}
			}
		  }
      }

    }

    public static Ping newInstance(Connection connection, bool sync)
    {
      Ping instance = null;
      object assoc = connection.getAssociation();
      lock (assoc)
      {
		List list = pending(connection);

		lock (list)
		{
		  instance = new Ping(connection, sync);
		  list.add(instance);
		}
      }

      // Sends once the instance is queued, so the reply always finds its match in dequeue.
      connection.send(new Core.Ping(instance.id, sync));
      return instance;
    }
	
    public static void dequeue(Connection connection, ReadBuffer message)
    {
      Core.PingReply reply = new Core.PingReply(connection, message);
      List list = pending(connection);

		lock (list)
		{
		  // Linear search in which only the first match is completed; a reply whose key matches no
		  // pending ping is ignored.
		  for (int i = 0; i < list.size(); i++)
		  {
			Ping ping = (Ping)list.get(i);
			if (ping.id == reply.key)
			{
			  ping.complete();
			  list.remove(ping);
	
			  new Cleaner(ping).engage();
			  break;
			}
		  }
		}

	}	

    // Runnable.
    private class Cleaner : Runnable
    {
	  readonly Ping _this;

      public Cleaner(Ping _this)
      { this._this = _this; }

		#region Runnable Members

		public virtual void run()
		{
			Ping.clear(_this.connection);
		}
	
		#endregion
	
	    public virtual void engage()
	    {
	      // Runs clear after the quiescent delay rather than clearing at once.
	      _this.connection.postmaster.post(this, quiescent);
		}
	}

	#region AsyncResult Members

	public override object identity()
	{
	  return connection;
	}
	public override object state()
	{
	  return this;
	}

	public virtual void wait(int msec, bool blockUI)
	{
	  connection.wait(this, msec, blockUI);
	}

	#endregion
	}
}
