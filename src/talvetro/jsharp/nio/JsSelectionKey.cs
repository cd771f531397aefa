/*
 * Holds one channel's interest bits and accumulated ready bits for a JsSelector registration. The
 * selector clears the ready bits and then ORs new ones in on each select. Each accessor here
 * except channel and selector throws CancelledKeyException once the key is invalid.
 */
#define TRACE

using System.Net.Sockets;
using java.lang;
using java.nio.channels;
using java.nio.channels.spi;
using com.ms.vjsharp.lang;


namespace talvetro.jsharp.nio
{
 public class JsSelectionKey : AbstractSelectionKey
 {
  JsSelectable selectable;
  JsSelector owner;
  int interestSet;
  int readySet;

  public JsSelectionKey(JsSelectable channel, JsSelector selector) : base()
  {
   this.selectable = channel;
   this.owner = selector;
  }

  public override SelectableChannel channel()
  {
   return (SelectableChannel)this.selectable;
  }

  public override Selector selector()
  {
   return this.owner;
  }

  public override int interestOps()
  {
   this.assertValid();
   // select holds the selector's selectedKeys set for its whole wait, so locking it makes interest
   // reads and changes wait until a running select returns.
   lock (this.owner.selectedKeys())
   {
    return this.interestSet;
   }
  }

  public override SelectionKey interestOps(int ops)
  {
   this.assertValid();
   lock (this.owner.selectedKeys())
   {
    if (this.selectable.areValidOps(ops))
    {
     this.interestSet = ops;
    }
    else
    {
     throw new IllegalArgumentException();
    }
   }
   return this;
  }

  public override int readyOps()
  {
   this.assertValid();
   return this.readySet;
  }

  public void clearReadyOps()
  {
   this.assertValid();
   this.readySet = 0;
  }

  public void updateReadyOps(int ops)
  {
   this.assertValid();
   // Bits accumulate until clearReadyOps, so a channel found in several result lists keeps every
   // translated bit.
   this.readySet = this.readySet | this.selectable.translateReadyOps(ops);
  }

  void assertValid()
  {
   if (!this.isValid())
   {
    throw new CancelledKeyException();
   }
  }
 }
}
