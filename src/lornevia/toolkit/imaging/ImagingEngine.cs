/*
 * Runs a native entry point on a daemon thread and reports whether it signalled completion. The
 * first invoke creates the single engine, starts its thread and waits up to 10 seconds through the
 * postmaster. run calls nimain with a library name picked by platform bitness, the argument string
 * and a callback whose invoke sets the completed flag. The native return code is mapped to a
 * Status and logged; an exception is logged instead. Later invoke calls only read the flag.
 */
using System;
using java.lang;
using lornevia.util;
using System.Runtime.InteropServices;
using Platform = lornevia.util.Platform;

namespace lornevia.toolkit.imaging
{

public sealed class ImagingEngine : java.lang.Thread, AsyncResult
{
  /// <summary>
  /// Vestigial
  /// </summary>
  private const int BOOTSTRAP_FATAL = -9999;

  private class Status : IntEnum
  {
    public static readonly Status Okay = new Status("okay", 0);
    public static readonly Status ForkError = new Status("cannot create process", unchecked((int)0xffff0bcd));
    public static readonly Status CommError = new Status("cannot map shared memory", unchecked((int)0xffff0bce));
    public static readonly Status LicError = new Status("cannot check out product license", unchecked((int)0xffff0bcf));
    public static readonly Status AcceleratorError = new Status("cannot establish image processing mode", unchecked((int)0xffff0bd0));
    public static readonly Status FatalError = new Status("fatal error", unchecked((int)0xffff0bd1));

    private static readonly Status[] known =
        new Status[] {Okay, ForkError, CommError, LicError, AcceleratorError, FatalError};

    private Status(string name, int value) : base(name, value)
    {
    }

    /// <summary>
    /// Linear search of the known codes. Any other code yields a new Status whose name embeds the
    /// number, so the log line always has a Status.
    /// </summary>
    public static Status lookup(int code)
    {
      for (int i = 0; i < known.Length; i++)
      {
        if (known[i].intValue() == code)
          return known[i];
      }
      return new Status("Unknown Error [" + code + "]", code);
    }
  }

  private class CompletionCallback : ImagingEngineCallback
  {
    private readonly ImagingEngine engine;

    public CompletionCallback(ImagingEngine engine)
    {
      this.engine = engine;
    }

    public override void invoke()
    {
      engine._completed = true;
    }
  }

  [DllImport("ixtevio.dll", EntryPoint = "ImagingEngine_nimain", CharSet=CharSet.Ansi)]
  private static extern int nimain(string path, string args, long callback);

  private readonly string path;
  private readonly string args;

  private readonly ImagingEngineCallback callback;

  private bool _completed = false;

  private ImagingEngine(string args)
      : base("lornevia.toolkit.ENGINE")
  {
    path = Platform.is32Bit() ? "prsCore32" : "prsCore64";
    this.args = args;
    callback = new CompletionCallback(this);
    setDaemon(true);
    setPriority(6);
  }

  public object state()
  {
    return null;
  }

  public object identity()
  {
    return this;
  }

  public bool isCompleted()
  {
    return _completed;
  }

  public void notify(AsyncResult.Listener listener)
  {
    throw new UnsupportedOperationException("not required");
  }

  public override void run()
  {
    try
    {
      // Blocks this thread until the native call returns. The return code is only logged, so
      // callers judge success by isCompleted.
      int rc = nimain(path, args, callback.peer());
      Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(this)).info(Status.lookup(rc));
    }
    catch (System.Exception e)
    {
      Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(this)).error(e);
    }
  }

  private static readonly ImagingEngine[] _singleton = new ImagingEngine[1];

  /// <summary>
  /// Double-checked creation: the unlocked test skips the lock once the engine exists, and the
  /// locked test stops two racing callers from starting two engines. args and postmaster are used
  /// only on the first call.
  /// </summary>
  public static bool invoke(Postmaster postmaster, string args)
  {
    if (_singleton[0] == null)
    {
      lock (_singleton)
      {
        if (_singleton[0] == null)
        {
          _singleton[0] = new ImagingEngine(args);
          _singleton[0].start();
          postmaster.wait(_singleton[0], 10000, true);
        }
      }
    }
    // False if the callback had not fired within the wait; a later call can return true once it
    // has.
    return _singleton[0].isCompleted();
  }
}

} // namespace lornevia.toolkit.imaging
