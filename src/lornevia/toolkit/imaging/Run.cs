namespace lornevia.toolkit.imaging
{

using Vector       = java.util.Vector;

using AsyncResult  = lornevia.util.AsyncResult;

using Ordinal      = lornevia.toolkit.utility.Ordinal;
using AsyncReply   = lornevia.toolkit.utility.AsyncReply;

/**
 * The run proxy is a raster server proxy instance.  Operations performed on
 * the server relative to this proxy sustain the resident raster, cache and
 * async behavior of an imaging components of a dortatec system.  No dortatec system
 * will function correctly if the the run association does not exist and is not
 * configured properly.
 */

public sealed class Run : Proxy
{

  /// <summary>
  /// Builds the single Run for a connection the first time its association is asked for INSTANCE.
  /// </summary>
  private class InstanceFactory : Association.Factory
  {
    public virtual object newInstance(string key, object arg)
    {
      return new Run((ImagingConnection)arg);
    }
  }

  private static readonly Association.Factory FACTORY = new InstanceFactory();

  private const string INSTANCE = "..oereserved.lornevia.toolkit.imaging.Run@instance";

  public static Run getInstance(ImagingConnection connection)
  {
    // Returns the one Run stored in this connection's association, creating it on first use.
    return (Run)connection.getAssociation().@get(INSTANCE, FACTORY, connection);
  }

  private const int RUN_SET_RUN_MODE = 2202;
  private const int RUN_QUERY_INFO = 2201;
  private const int RUN_REPLY_INFO = 500;

  public class Mode : Ordinal
  {

    private const int RUN_MODE_NORMAL = 0;
    private const int RUN_MODE_HALTED = 1;

    private static readonly Vector ordinals = new Vector();

    public static readonly Mode Normal = new Mode("Normal", RUN_MODE_NORMAL);
    public static readonly Mode Halted = new Mode("Halted", RUN_MODE_HALTED);

    private Mode(string name, int value) : base(name, value, ordinals)
    {
    }

    public static Mode lookup(int value)
    {
      return (Mode)Ordinal.lookup(value, ordinals);
    }
  }

  /**
   * The info-reply object is parsed from the packed data sent from
   * the server in response to the info query.
   */

  public sealed class InfoReply : Proxy.Reply
  {

    public readonly Mode mode;

    public InfoReply(Proxy source, ReadBuffer message) : base(source, message)
    {
      // The leading int is a version field and is read past unused; the run mode follows it.
      message.skipInt(); /* version, not in use atp */
      this.mode = Mode.lookup(message.getInt());
    }

  }


  /// <summary>
  /// 103 is the proxy identifier handed to the base Proxy.
  /// </summary>
  public Run(Connection connection) : base(connection, 103)
  {
  }

  public override Proxy.Reply constructReply(int type, ReadBuffer message)
  {
    switch (type)
    {
    case RUN_REPLY_INFO:
        return new InfoReply(this, message);
    default:
        // Reply types other than RUN_REPLY_INFO give no Reply object.
        return null;
    }
  }

  public void halt()
  {
    // Sends the mode's own ordinal value, so the numbers on the wire are exactly those in Mode.
    new Proxy.Specific(this, RUN_SET_RUN_MODE).pack(Mode.Halted.value).send();
  }

  public void resume()
  {
    new Proxy.Specific(this, RUN_SET_RUN_MODE).pack(Mode.Normal.value).send();
  }

  public AsyncResult query(object token)
  {
    AsyncReply result = new AsyncReply(this);
    // The listener handle from addListener is packed into the request, so the InfoReply finds its
    // way to this AsyncReply.
    new Proxy.Specific(this, RUN_QUERY_INFO).pack(addListener(result, token)).send();
    return result;
  }

}

} // namespace lornevia.toolkit.imaging
