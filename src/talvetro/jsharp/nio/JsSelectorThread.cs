/*
 * Runs Socket.Select on a separate daemon thread. select hands the three lists and the timeout to
 * run under runSync, wakes run, then waits on the thread object until run sets ready.
 * Socket.Select trims the caller's own lists in place, so they hold the ready sockets on return.
 * Any failure is kept for exception(). The thread must already be running, since only run sets
 * ready.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using java.lang;
using com.ms.vjsharp.lang;

namespace talvetro.jsharp.nio
{
 public class JsSelectorThread : Thread
 {
  IList read;
  IList write;
  IList error;
  int timeout;

  readonly Object runSync;

  volatile java.lang.Exception e;

  volatile bool ready;

  public JsSelectorThread() : base()
  {
   runSync = new Object();
   this.setDaemon(true);
  }

  public bool isReady()
  {
   lock (this)
   {
    return this.ready;
   }
  }

  public java.lang.Exception exception()
  {
   lock (this)
   {
    return this.e;
   }
  }

  public void select(IList read, IList write, IList error, long timeout)
  {
   lock (this.runSync)
   {
    this.read = read;
    this.write = write;
    this.error = error;
    // The timeout is in milliseconds and converted to microseconds; the infinite value waits
    // without end and values beyond the int range are capped.
    this.timeout = timeout == JsSelector.INFINITE ? -1 : (timeout > int.MaxValue / 1000 ? int.MaxValue : (int)(timeout * 1000));
    this.ready = false;
    ObjectImpl.notifyAll(this.runSync);
   }
   lock (this)
   {
    if (!this.ready)
    {
     ObjectImpl.wait(this);
    }
   }
  }

  public override void run()
  {
   try
   {
    lock (this.runSync)
    {
     while (true)
     {
      // A non-null error list is the only sign of pending work, so select must be given a non-null
      // error list.
      if (this.error != null)
      {
       try
       {
        this.e = null;
        Socket.Select(this.read,this.write,this.error,this.timeout);
        if (this.isInterrupted())
        {
         this.e = new InterruptedException();
         lock (this)
         {
          this.ready = true;
          ObjectImpl.notifyAll(this);
         }
         break;
        }
       }
       catch (System.Exception exception)
       {
        this.e = new java.io.IOException(exception.ToString());
       }
       this.read = null;
       this.write = null;
       this.error = null;
       lock (this)
       {
        this.ready = true;
        ObjectImpl.notifyAll(this);
       }
      }
      // Waiting releases runSync, letting select store the next request.
      ObjectImpl.wait(this.runSync);
     }
    }
   }
   catch (InterruptedException ie)
   {
    this.e = ie;
    lock (this)
    {
     this.ready = true;
     ObjectImpl.notifyAll(this);
    }
   }
  }

  public override Object MemberwiseClone()
  {
   ObjectImpl.clone(this);
   return base.MemberwiseClone();
  }
 }
}
