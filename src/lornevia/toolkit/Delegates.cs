namespace lornevia.toolkit
{
  /// <summary>
  /// Creates the value associated with a key.
  /// </summary>
  public delegate object AssociationFactoryHandler(string key, object arg);

  /// <summary>
  /// Invoked on a connection with the given options.
  /// </summary>
  public delegate string ConnectionInvokeHandler(Connection connection, string options);

  /// <summary>
  /// Receives the raw bytes of a message sent or received on a connection.
  /// </summary>
  public delegate void ConnectionTraceHandler(sbyte[] message, int ofs, int len, bool outgoing);

  /// <summary>
  /// Handles an error reported by a proxy.
  /// </summary>
  public delegate bool ProxyErrorEventHandler(Proxy.Error error);

  /// <summary>
  /// Handles a message delivered to a proxy.
  /// </summary>
  public delegate void ProxyListenerEventHandler(Proxy.Message message);
}
