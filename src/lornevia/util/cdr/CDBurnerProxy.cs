/*
 * Wraps the native burning library CDBurnerProxy.dll in static Java-style methods. Each wrapper
 * turns the library's int results into a bool, where only exactly 1 counts as success, or into a
 * long, and it sends bool arguments as 1 or 0. startASPI, stopASPI and burn hold both the type
 * lock and the lock on classObject, so only one of the three runs at a time; every other wrapper
 * calls straight through with no lock. initLogging gives the library a delegate built from a
 * LogCB. The library calls it back with a message id, which LogCB turns into text through
 * GetLogMessage and hands to a CDWriterLog.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using com.ms.dll;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;

namespace lornevia.util.cdr
{
  public sealed class CDBurnerProxy : object
  {
    [JavaFlags(32778)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    private static Class classObject = Class.FromType(typeof(CDBurnerProxy));
    private const int TRUE = 1;
    private const int FALSE = 0;
    /// <summary>
    /// Holds the LogCB that the current native callback is bound to; each initLogging call replaces
    /// it.
    /// </summary>
    private static CDBurnerProxy.LogCB logger;
    // The native side keeps the function pointer, so the delegate behind it must stay reachable.
    private static Delegate loggerCallback;

    [JavaFlags(265)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "StartASPI")]
    public static extern int StartASPI(string szDllName);

    [JavaFlags(265)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "StopASPI")]
    public static extern int StopASPI();

    [DllImport("CDBurnerProxy.dll", EntryPoint = "AbortBurning")]
    [JavaFlags(265)]
    public static extern void AbortBurning();

    [JavaFlags(265)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "GetDiscFreespace")]
    public static extern int GetDiscFreespace(int[] space);

    [JavaFlags(265)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "Burn")]
    public static extern int Burn(string szDirRoot, string szTempDir, int bEraseRewritable, int bEject, int bVerify);

    [DllImport("CDBurnerProxy.dll", EntryPoint = "CheckDirectories")]
    [JavaFlags(265)]
    public static extern int CheckDirectories(string szDirRoot, string szTempDir);

    [JavaFlags(265)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "GetLastBurnError")]
    public static extern void GetLastBurnError(System.Text.StringBuilder text, int size);

    [DllImport("CDBurnerProxy.dll", EntryPoint = "IsReady")]
    [JavaFlags(265)]
    public static extern int IsReady();

    [JavaFlags(266)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "InitLogging")]
    private static extern void InitLogging(Delegate pLog);

    [DllImport("CDBurnerProxy.dll", EntryPoint = "SetDVDWriteSpeed")]
    [JavaFlags(265)]
    public static extern int SetDVDWriteSpeed(int nSpeed);

    [JavaFlags(265)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "SetCDWriteSpeed")]
    public static extern int SetCDWriteSpeed(int nSpeed);

    [JavaFlags(265)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "EraseCD")]
    public static extern int EraseCD();

    [JavaFlags(265)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "GetDiscType")]
    public static extern int GetDiscType();

    [JavaFlags(265)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "SetDriveLetter")]
    public static extern int SetDriveLetter(sbyte cDrive);

    [JavaFlags(265)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "SetDiscLabel")]
    public static extern int SetDiscLabel(string szLabel);

    [JavaFlags(265)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "ResetLastBurnError")]
    public static extern void ResetLastBurnError(string szError);

    [DllImport("CDBurnerProxy.dll", EntryPoint = "GetLogMessage")]
    [JavaFlags(266)]
    private static extern void GetLogMessage(int messageID, System.Text.StringBuilder text, int size);

    [JavaFlags(266)]
    [DllImport("CDBurnerProxy.dll", EntryPoint = "getDriveType")]
    private static extern int GetDriveType(string rootPathName);

    /// <summary>
    /// Holds both MethodImplOptions.Synchronized and the classObject lock, so it waits while a burn
    /// or stopASPI is still running. The DLL name is passed on unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static bool startASPI(string dllName)
    {
      lock (CDBurnerProxy.classObject)
      {
        return CDBurnerProxy.StartASPI(dllName) == 1;
      }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public static bool stopASPI()
    {
      lock (CDBurnerProxy.classObject)
      {
        return CDBurnerProxy.StopASPI() == 1;
      }
    }

    public static void abortBurning()
    {
      CDBurnerProxy.AbortBurning();
    }

    /// <summary>
    /// The library writes the free space into the one-element array. When the call returns anything
    /// but 1, the array is ignored and -1 is returned; for example, a result of 1 with 700 stored
    /// gives 700L.
    /// </summary>
    public static long getDiscFreespaceKb()
    {
      int[] numArray = new int[1];
      return CDBurnerProxy.GetDiscFreespace(numArray) == 1 ? (long) numArray[0] : -1L;
    }

    /// <summary>
    /// Blocks other startASPI and stopASPI calls for the whole native burn, since it holds the same
    /// two locks until Burn returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static bool burn(string szDirRoot, string szTempDir, bool bEraseRewritable, bool bEject, bool bVerify)
    {
      lock (CDBurnerProxy.classObject)
      {
        // Each flag goes to the library as 1 or 0, so erase=true, eject=false, verify=true sends
        // 1, 0, 1.
        return CDBurnerProxy.Burn(szDirRoot, szTempDir, bEraseRewritable ? 1 : 0, bEject ? 1 : 0, bVerify ? 1 : 0) == 1;
      }
    }

    public static bool checkDirectories(string szDirRoot, string szTempDir)
    {
      return CDBurnerProxy.CheckDirectories(szDirRoot, szTempDir) == 1;
    }

    public static string getLastBurnError()
    {
      // The buffer's capacity of 1024 is passed as the size, which tells the library how much it
      // may write. The result is whatever text it leaves in the buffer.
      System.Text.StringBuilder stringBuffer = new System.Text.StringBuilder(1024);
      CDBurnerProxy.GetLastBurnError(stringBuffer, stringBuffer.Capacity);
      return stringBuffer.ToString();
    }

    public static bool isReady()
    {
      return CDBurnerProxy.IsReady() == 1;
    }

    public static bool setDVDWriteSpeed(int nSpeed)
    {
      return CDBurnerProxy.SetDVDWriteSpeed(nSpeed) == 1;
    }

    public static bool setCDWriteSpeed(int nSpeed)
    {
      return CDBurnerProxy.SetCDWriteSpeed(nSpeed) == 1;
    }

    public static bool eraseCD()
    {
      return CDBurnerProxy.EraseCD() == 1;
    }

    /// <summary>
    /// Returns the library's raw disc type code with no conversion.
    /// </summary>
    public static int getDiscType()
    {
      return CDBurnerProxy.GetDiscType();
    }

    public static bool setDriveLetter(char cDrive)
    {
      // The char is cast to sbyte, so only its low byte reaches the library; for example, 'E'
      // arrives as 69.
      return CDBurnerProxy.SetDriveLetter((sbyte) cDrive) == 1;
    }

    public static bool setDiscLabel(string szLabel)
    {
      return CDBurnerProxy.SetDiscLabel(szLabel) == 1;
    }

    public static void resetLastBurnError(string szError)
    {
      CDBurnerProxy.ResetLastBurnError(szError);
    }

    /// <summary>
    /// Replaces any earlier logger. The delegate is stored in loggerCallback before InitLogging
    /// receives it, so it stays reachable while the native side keeps the pointer. The method
    /// always returns true, whatever the library does.
    /// </summary>
    public static bool initLogging(CDWriterLog log)
    {
      CDBurnerProxy.logger = new CDBurnerProxy.LogCB(log);
      CDBurnerProxy.loggerCallback = CDBurnerProxy.logger.createCallbackHelper();
      CDBurnerProxy.InitLogging(CDBurnerProxy.loggerCallback);
      return true;
    }

    public static int getDriveType(string rootPathName)
    {
      // Returns the library's raw code for the drive at rootPathName, unconverted.
      return CDBurnerProxy.GetDriveType(rootPathName);
    }

    public CDBurnerProxy()
    {
    }

    /// <summary>
    /// Calls ObjectImpl.clone first and discards its result, then returns the runtime's shallow
    /// copy.
    /// </summary>
    [JavaFlags(4227077)]
    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    public object MemberwiseClone()
    {
      ObjectImpl.clone((object) this);
      return base.MemberwiseClone();
    }

    [JavaFlags(4227073)]
    public override string ToString()
    {
      // Delegates to the J# runtime's ObjectImpl.jloToString instead of the .NET default.
      return ObjectImpl.jloToString((object) this);
    }

    /// <summary>
    /// Adapts the native (errFlag, messageID) callback to a CDWriterLog. createCallbackHelper
    /// produces the delegate that initLogging passes to the library.
    /// </summary>
    [JavaFlags(42)]
    private class LogCB : Callback
    {
      private CDWriterLog outerLog;

      public LogCB(CDWriterLog log)
      {
        this.outerLog = log;
      }

      /// <summary>
      /// Looks up the message text by id into a 1024-character buffer. An errFlag of 0 logs it as
      /// progress and any other value logs it as an error; for example, (0, 12) sends message 12 to
      /// logProgress and (1, 12) sends it to logError.
      /// </summary>
      public virtual void callback(int errFlag, int messageID)
      {
        System.Text.StringBuilder stringBuffer = new System.Text.StringBuilder(1024);
        CDBurnerProxy.GetLogMessage(messageID, stringBuffer, stringBuffer.Capacity);
        if (errFlag == 0)
          this.outerLog.logProgress(stringBuffer.ToString());
        else
          this.outerLog.logError(stringBuffer.ToString());
      }

      [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
      [JavaFlags(4227077)]
      public override object MemberwiseClone()
      {
        ObjectImpl.clone((object) this);
        return base.MemberwiseClone();
      }

      [JavaFlags(4227073)]
      public override string ToString()
      {
        return ObjectImpl.jloToString((object) this);
      }

      [JavaFlags(32772)]
      [EditorBrowsable(EditorBrowsableState.Never)]
      public override Delegate createCallbackHelper()
      {
        // Binds a LogHandler to this instance's callback. The delegate keeps this LogCB, and with
        // it outerLog, alive for as long as the delegate itself is held.
        return new CDBurnerProxy.LogCB.LogHandler(this.callback);
      }

      /// <summary>
      /// The delegate signature the native side calls through: errFlag first, then messageID.
      /// </summary>
      [InnerAttribute]
      [JavaFlags(32818)]
      [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
      internal delegate void LogHandler(int errFlag, int messageID);
    }
  }
}
