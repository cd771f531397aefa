namespace talvetro.jsharp.nio
{
 /// <summary>
 /// A channel that JsSelector can wait on: it hands over its .NET socket and translates the
 /// socket's readiness (read 1, write 4) into its own SelectionKey operations.
 /// </summary>
 public interface JsSelectable : java.nio.channels.Channel
 {
  bool areValidOps(int ops);

  int translateReadyOps(int ops);

  System.Net.Sockets.Socket handle();
 }
}
