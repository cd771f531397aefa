/*
 * Acts as the SelectorProvider that creates the Js selector, server socket channel and socket
 * channel, passing itself to each constructor.
 */
using java.lang;
using java.nio.channels;
using java.nio.channels.spi;


namespace talvetro.jsharp.nio
{
 public class JsSelectorProvider : SelectorProvider
 {

  public JsSelectorProvider() : base()
  {
  }

  public override AbstractSelector openSelector()
  {
   return new JsSelector(this);
  }

  public override ServerSocketChannel openServerSocketChannel()
  {
   return new JsServerSocketChannel(this);
  }

  public override SocketChannel openSocketChannel()
  {
   return new JsSocketChannel(this);
  }
 }
}
