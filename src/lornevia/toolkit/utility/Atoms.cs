using System;
using System.Windows;
using java.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia;
using lornevia.toolkit;
using lornevia.toolkit.utility;

namespace lornevia.toolkit.utility {
public class Atoms 
{
    public Atoms(
        lornevia.toolkit.Connection connection
    ) {
        this.connection = connection;
    }

    lornevia.toolkit.Connection connection;

    const int DELAY = 2000;

    /// <summary>
    /// Only names the connection has not seen yet are queried. Each missing name gets its own
    /// query, and a null array throws.
    /// </summary>
    public virtual void preload(
        System.String[] names
    ) {
        for (int i = 0; i < names.Length; i++)
        {
            if (connection.hasAtom(names[i]))
            {
                continue;
            }
            connection.queryAtom(names[i], true);
        }
      }

    /// <summary>
    /// The atom of a name, created on the server when it has none. A name the connection has not
    /// seen yet is queried and waited for at most DELAY milliseconds; 0 when it stays unresolved.
    /// </summary>
    public virtual int get(
        System.String name
    ) {
        if (!connection.hasAtom(name))
        {
            lornevia.util.AsyncResult result = connection.queryAtom(name, true);
            connection.flush();
            lock (result)
            {
                if (!result.isCompleted())
                {
                    try
                    {
                        System.Threading.Monitor.Wait(result, DELAY);
                    }
                    catch (System.Threading.ThreadInterruptedException)
                    {
                    }
                }
            }
        }
        return connection.getAtom(name);
    }

    [JavaThrownExceptions(@"1;java/lang/CloneNotSupportedException;")] [JavaFlags(4227077)] public virtual object MemberwiseClone() { ObjectImpl.clone(this); return base.MemberwiseClone(); }
    [JavaFlags(4227073)] public override string ToString() { return ObjectImpl.jloToString(this); }
}
}
