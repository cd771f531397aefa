namespace lornevia.toolkit
{
  using com.ms.vjsharp.cor;

  /// <summary>
  /// Creates proxies on a connection.
  /// </summary>
  [JavaInterface]
  public interface Factory
  {
    /// <summary>
    /// Creates a proxy of the given class on the connection.
    /// </summary>
    Proxy createProxy(Connection connection, java.lang.Class name);

    /// <summary>
    /// Same as the two-argument form, but also receives an explicit handle.
    /// </summary>
    Proxy createProxy(Connection connection, java.lang.Class name, int handle);
  }
}
