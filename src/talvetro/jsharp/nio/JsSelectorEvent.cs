/*
 * Gives Socket.Select a wakeup signal it can watch: a connected pair of loopback TCP sockets,
 * where set writes one byte to source and the sink becomes readable. reset drains the sink and
 * reports whether any byte arrived. After dispose closes both ends, set does nothing and reset
 * reports true.
 */
using System;
using System.Net;
using System.Net.Sockets;
using com.ms.vjsharp.lang;


namespace talvetro.jsharp.nio
{
 public class JsSelectorEvent
 {
  Socket sink;
  Socket source;
  byte[] message;


  public JsSelectorEvent() : base()
  {
   this.message = new byte[1];
   try
   {
    Socket ss = new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
    ss.Bind(new IPEndPoint(IPAddress.Loopback, 0));
    ss.Listen(1);
    this.source = new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
    // The connect is started asynchronously so this same thread can block in Accept for it; the
    // listener is closed after that single connection.
    IAsyncResult result = this.source.BeginConnect(ss.LocalEndPoint, null, null);
    this.sink = ss.Accept();
    this.source.EndConnect(result);
    ss.Close();
   }
   catch (Exception exception)
   {
    throw new JsSelectorEvent.InvalidEventException(exception);
   }
  }




  public Socket handle()
  {
   return this.sink;
  }




  public void set()
  {
   lock (this)
   {
    if (this.source==null)
    {
     return;
    }
    try
    {
     this.source.Send(this.message,0,1,SocketFlags.None);
    }
    catch (Exception exception)
    {
     throw new JsSelectorEvent.InvalidEventException(exception);
    }
   }
  }




  public bool reset()
  {
   lock (this)
   {
    try
    {
     if (this.sink==null)
     {
      // After dispose, reset reports a wakeup, so a select that checks it ends its wait.
      return true;
     }
     bool res = false;
     // Several set calls before one reset are drained together and count as a single wakeup.
     while (this.sink.Available>0)
     {
      res = true;
      this.sink.Receive(this.message,0,1,SocketFlags.None);
     }
     return res;
    }
    catch (Exception exception)
    {
     throw new JsSelectorEvent.InvalidEventException(exception);
    }
   }
  }




  public void dispose()
  {
   lock (this)
   {
    if (this.sink != null)
    {
     try
     {
      this.source.Close();
      this.sink.Close();
     }
     catch (Exception)
     {
     }
     this.sink = null;
     this.source = null;
    }
   }
  }




  public override String ToString()
  {
   return ObjectImpl.jloToString(this);
  }




  public Object MemberwiseClone()
  {
   ObjectImpl.clone(this);
   return base.MemberwiseClone();
  }




  public class InvalidEventException : java.lang.IllegalStateException
  {
   public InvalidEventException(Exception e) : base(e.ToString())
   {
   }

   public override Object MemberwiseClone()
   {
    ObjectImpl.clone(this);
    return base.MemberwiseClone();
   }
  }
 }
}
