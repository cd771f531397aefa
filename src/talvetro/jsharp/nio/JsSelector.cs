/*
 * Implements a java.nio selector on top of Socket.Select. Each select builds read, write and error
 * socket lists from the keys' interest bits and adds the wakeup event's socket. It then loops
 * until a socket is ready, a wakeup arrives or the timeout passes. Ready sockets are mapped back
 * to keys through fd2key, which register and cancellation keep in step with keySet. Locks are
 * taken in the order selectSync, key set, selected set, cancelled set.
 */
#define TRACE

using System;
using System.Net.Sockets;
using java.lang;
using java.nio.channels;
using java.nio.channels.spi;
using java.util;
using com.ms.vjsharp.lang;


namespace talvetro.jsharp.nio
{
 public class JsSelector : AbstractSelector
 {
  public const long INFINITE = 9223372036854775807L;

  public const int PACE = 1073741;

  /// <summary>
  /// 17 is 1|16 (OP_READ|OP_ACCEPT) and 12 is 4|8 (OP_WRITE|OP_CONNECT); a key with any of the four
  /// bits, 29, also goes on the error list.
  /// </summary>
  public const int READ_MASK = 17;

  public const int WRITE_MASK = 12;

  readonly Object selectSync;

  Set selectedSet;
  Set selectedFrozen;
  Set keySet;
  Set keyFrozen;
  /// <summary>
  /// Keyed by each channel's handle, it turns the sockets left by Socket.Select back into keys.
  /// </summary>
  Map fd2key;
  JsSelectorEvent @event;

  public JsSelector(JsSelectorProvider provider) : base(provider)
  {
   selectSync = new Object();
   this.selectedSet = new HashSet();
   this.selectedFrozen =  Collections.unmodifiableSet(this.selectedSet);
   this.keySet = new HashSet();
   this.keyFrozen = Collections.unmodifiableSet(this.keySet);
   this.fd2key = new HashMap();
   this.@event = new JsSelectorEvent();
  }

  public override Set keys()
  {
   return this.keyFrozen;
  }

  public override Set selectedKeys()
  {
   return this.selectedFrozen;
  }

  public override SelectionKey register(AbstractSelectableChannel ch,
                                        int ops,Object attachment)
  {
   if (!(ch is JsSelectable))
   {
    throw new IllegalSelectorException();
   }
   JsSelectable c = (JsSelectable)ch;
   JsSelectionKey selectionKey = new JsSelectionKey(c,this);
   selectionKey.interestOps(ops);
   selectionKey.attach(attachment);
   lock (this.keyFrozen)
   {
    this.keySet.add(selectionKey);
    // Registering a second channel with the same handle adds a second key to keySet, while fd2key
    // keeps only the newer one.
    fd2key.put(c.handle(),selectionKey);
   }
   return selectionKey;
  }

  void processCancelations()
  {
   lock (this.cancelledKeys())
   {
    Iterator it = cancelledKeys().iterator();
    while (it.hasNext())
    {
     JsSelectionKey key = (JsSelectionKey)it.next();
     deregister(key);
     this.selectedSet.remove(key);
     this.keySet.remove(key);
     JsSelectable channel = (JsSelectable)key.channel();
     fd2key.remove(channel.handle());
     it.remove();
    }
   }
  }

  public override void implCloseSelector()
  {
   // Waking first makes a blocked select return and release selectSync, so the locks below can be
   // taken.
   wakeup();
   lock (selectSync)
   {
    lock (this.keys())
    {
     lock (this.selectedKeys())
     {
      lock (this.cancelledKeys())
      {
       Iterator it = this.keySet.iterator();
       while (it.hasNext())
       {
        this.cancel((SelectionKey)it.next());
       }
       this.processCancelations();
       this.keySet.clear();
       this.keySet = null;
       this.keyFrozen = null;
       this.selectedSet.clear();
       this.selectedSet = null;
       this.selectedFrozen = null;
       fd2key.clear();
       fd2key = null;
       @event.dispose();
       @event = null;
      }
     }
    }
   }
  }

  public override Selector wakeup()
  {
   JsSelectorEvent ev = this.@event;
   if (ev!=null)
   {
    ev.set();
   }
   return this;
  }

  public override int select(long timeout)
  {
   if (timeout<(long)0)
   {
    throw new IllegalArgumentException("negative timeout");
   }
   // A timeout of zero waits without end, as select() does.
   if (timeout==0L)
   {
    timeout = INFINITE;
   }
   lock (this.selectSync)
   {
    if (!this.isOpen())
    {
     throw new ClosedSelectorException();
    }
    // A wakeup pending since the last select is consumed here and makes this call a single poll:
    // timeout 0 gives abortAt equal to now, so the loop ends after one pass.
    if (this.@event.reset())
    {
     timeout = 0L;
    }
    lock (this.keys())
    {
     lock (this.selectedKeys())
     {
      long abortAt = (timeout==INFINITE)
                     ? long.MaxValue
                     : java.lang.System.currentTimeMillis()+timeout;
      // Now plus a very large timeout overflows to a negative value, which is clamped to
      // long.MaxValue so the wait stays unbounded.
      if (abortAt<(long)0)
      {
       abortAt = long.MaxValue;
      }
      System.Collections.IList r;
      System.Collections.IList w;
      System.Collections.IList e;
      while (true)
      {
       this.processCancelations();
       r = new System.Collections.ArrayList(this.keySet.size()+1);
       w = new System.Collections.ArrayList(this.keySet.size());
       e = new System.Collections.ArrayList(this.keySet.size());
       Iterator it = this.keySet.iterator();
       while (it.hasNext())
       {
        JsSelectionKey key = (JsSelectionKey)it.next();
        JsSelectable channel = (JsSelectable)key.channel();
        // Closed or missing channels stay out of all three lists, so their keys keep old ready
        // bits and are not selected.
        if (channel==null || !channel.isOpen())
        {
        }
        else
        {
         key.clearReadyOps();
         int ops = key.interestOps();
         if ((ops & READ_MASK)!=0)
         {
          r.Add(channel.handle());
         }
         if ((ops & WRITE_MASK)!=0)
         {
          w.Add(channel.handle());
         }
         if ((ops & 29)!=0)
         {
          e.Add(channel.handle());
         }
        }
       }
       // The event's sink becomes readable when wakeup writes a byte; fd2key has no entry for it,
       // so the result loops skip it.
       r.Add(this.@event.handle());
       Object obj = abortAt-java.lang.System.currentTimeMillis();
       long timeoutms = (long)obj;
       // Each Socket.Select waits at most 1073741 ms, which becomes 1,073,741,000 microseconds and
       // fits in an int. A remaining 5000 ms becomes 5,000,000. Longer waits loop again, with the
       // remaining time recomputed from abortAt.
       if (timeoutms>1073741L)
       {
        timeoutms = 1073741L;
       }
       else
       if (timeoutms<0L)
       {
        timeoutms = 0L;
       }
       try
       {
        // Socket.Select removes sockets that are not ready from the three lists in place, so
        // afterwards they hold only ready handles.
        Socket.Select(r,w,e,(int)timeoutms*1000);
       }
       catch (System.Exception exception)
       {
        throw new IllegalSelectorException(exception.ToString());
       }
       if (!this.isOpen())
       {
        throw new ClosedSelectorException();
       }
       if (this.@event.reset())
       {
        break;
       }
       if (r.Count>0 || w.Count>0 || e.Count>0)
       {
        break;
       }
       if (java.lang.System.currentTimeMillis()>=abortAt)
       {
        break;
       }
      }
      this.processCancelations();
      this.selectedSet.clear();
      int usable = r.Count;
      for (int i = 0; i<usable; i++)
      {
       Socket h = (Socket)r[i];
       JsSelectionKey key = (JsSelectionKey)this.fd2key.get(h);
       if (key==null)
       {
        continue;
       }
       // Read, write and error hits pass 1, 4 and 5 to updateReadyOps; a key found in several
       // lists is added to selectedSet once.
       key.updateReadyOps(1);
       this.selectedSet.add(key);
      }
      usable = w.Count;
      for (int i = 0; i<usable; i++)
      {
       Socket h = (Socket)w[i];
       JsSelectionKey key = (JsSelectionKey)this.fd2key.get(h);
       if (key==null)
       {
        continue;
       }
       key.updateReadyOps(4);
       this.selectedSet.add(key);
      }
      usable = e.Count;
      for (int i = 0; i<usable; i++)
      {
       Socket h = (Socket)e[i];
       JsSelectionKey key = (JsSelectionKey)this.fd2key.get(h);
       if (key==null)
       {
        continue;
       }
       key.updateReadyOps(5);
       this.selectedSet.add(key);
      }
      return this.selectedSet.size();
     }
    }
   }
  }

  public override int select()
  {
   return this.select(INFINITE);
  }

  public override int selectNow()
  {
   // Holding selectSync, no other select takes this wakeup, which makes the select non-blocking.
   lock (this.selectSync)
   {
    this.wakeup();
    return this.select(INFINITE);
   }
  }
 }
}
