/*
 * Carries DICOM connections over .NET sockets, optionally inside TLS. Each DcmSocket forwards to a
 * JoeSocket that is registered in PeerTable and found again by its long handle. A background
 * thread per connection (or per listening port) pushes what comes in into a queue guarded by gate,
 * and pulses it. waitEvent sleeps on that same monitor and turns the queue, the accept queue, eof
 * and the connect result into event bits. TlsContext holds the certificates, runs the handshake
 * when a connection is attached, and decides whether to accept the other side's certificate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace lornevia.data.dicom
{
    /// <summary>
    /// The DcmSocket over .NET sockets: a connection or a listening port, waited on for the
    /// events asked for (connected, readable, writable, accepted, closed). What comes in is taken
    /// by a reader thread of the socket; reads give what is there and never wait, writes send all.
    /// </summary>
    public partial class DcmSocket
    {
        /// <summary>The socket of the last read on this thread (the toolkit's read goes through it).</summary>
        [ThreadStatic]
        internal static DcmSocket lastRead;

        public virtual void connect(int port, string host)
        {
            // The call blocks for up to 30 seconds; success or failure is never thrown but stored,
            // and it comes back from a later waitEvent that asks for EVT_CONNECT.
            this.peer.connect(host, port);
        }

        /// <summary>Listens on the port, on every address of this machine.</summary>
        public virtual void listen(int port)
        {
            // Binds only IPAddress.Any; a port already in use throws from TcpListener.Start to the
            // caller.
            this.peer.listen(port);
        }

        /// <summary>A connection that came in, or null when none waits.</summary>
        public virtual DcmSocket accept()
        {
            // The new DcmSocket wraps the accepted JoeSocket's handle; its TLS context is the
            // listener's.
            JoeSocket s = this.peer.accept();
            return s == null ? null : new DcmSocket(s.peer);
        }

        /// <summary>Copies up to len bytes that came in to buff; 0 when none is there, -1 once closed.</summary>
        public virtual int read(long buff, int len)
        {
            // lastRead is set before reading so code called back on this thread can find the
            // socket being read.
            lastRead = this;
            return this.peer.read(buff, len);
        }

        /// <summary>Sends len bytes at buff; the count sent, -1 when the connection is gone.</summary>
        public virtual int write(long buff, int len)
        {
            return this.peer.write(buff, len);
        }

        /// <summary>
        /// Waits (no longer than timeout milliseconds, without limit when negative) for one of the
        /// events asked for, and answers those that came; EVT_TIMEOUT when none did or the wait was
        /// stopped.
        /// </summary>
        public virtual int waitEvent(int timeout)
        {
            // The lambda rereads the events field on each pass, so setEvent or addEvent from
            // another thread takes effect within the current wait.
            return this.peer.waitEvent(() => this.events, timeout);
        }

        /// <summary>Ends the wait going on, or the next one.</summary>
        public virtual void stopWait()
        {
            this.peer.stopWait();
        }

        public virtual void close()
        {
            this.peer.close();
        }

        /// <summary>The address of the other side: "host:port".</summary>
        public virtual string getAddress()
        {
            // remote is null before a connection is attached, and it is "" when the endpoint is
            // not an IP endpoint.
            return this.peer.remote;
        }

        public virtual void setSSLContext(long context)
        {
            // A handle of 0 turns TLS off. The context must be set before connect or accept, since
            // attach reads tls only at that moment.
            this.peer.tls = context == 0 ? null : PeerTable.get<TlsContext>(context);
        }

        internal void setPendingRead(bool pending)
        {
            // While pending is set, EVT_READ keeps being reported and EVT_CLOSE is held back, even
            // with no bytes buffered.
            this.peer.setPendingRead(pending);
        }

        private void ReleaseNative()
        {
            this.peer.close();
        }
    }

    /// <summary>The toolkit's socket, in place of the native JoeSocket.</summary>
    public sealed class JoeSocket
    {
        /// <summary>
        /// The limit, in milliseconds, for a connect before it is reported as EVT_CONNECT_TIMEOUT.
        /// </summary>
        private const int CONNECT_TIMEOUT = 30000;
        internal readonly long peer;
        internal TlsContext tls;
        internal string remote;
        private Socket socket;
        private TcpListener listener;
        private Stream stream;
        /// <summary>
        /// The gate guards input, inputOffset, available, eof, stop, pendingRead, connectResult and
        /// accepted. Every change is pulsed on it so waitEvent checks again.
        /// </summary>
        private readonly object gate = new object();
        /// <summary>
        /// The writing lock makes one write's bytes go out whole, without interleaving with another
        /// thread's write. It is kept apart from gate so a slow send never blocks reads or waits.
        /// </summary>
        private readonly object writing = new object();
        /// <summary>
        /// Chunks wait here in arrival order; inputOffset counts what has been consumed of the
        /// first one, and available counts all bytes unread. Example: chunks of 10 and 20 bytes
        /// with a read of 15 remove the first chunk, leaving inputOffset 5 and available 15.
        /// </summary>
        private readonly LinkedList<byte[]> input = new LinkedList<byte[]>();
        private int inputOffset;
        private int available;
        private bool eof;
        private bool stop;
        private bool pendingRead;
        /// <summary>
        /// 0 means no connect result waits; connect sets it once, and waitEvent hands it out once.
        /// </summary>
        private int connectResult;
        private readonly Queue<Socket> accepted = new Queue<Socket>();

        internal JoeSocket()
        {
            this.peer = PeerTable.add(this);
        }

        internal void connect(string host, int port)
        {
            int result;
            Socket s = null;
            try
            {
                IPAddress address = null;
                foreach (IPAddress a in Dns.GetHostAddresses(host))
                {
                    if (address == null || (a.AddressFamily == AddressFamily.InterNetwork && address.AddressFamily != AddressFamily.InterNetwork))
                    {
                        address = a;
                    }
                }
                s = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                IAsyncResult ar = s.BeginConnect(new IPEndPoint(address, port), null, null);
                // If the connect is not done within CONNECT_TIMEOUT, the socket is closed and a
                // timeout is reported.
                if (!ar.AsyncWaitHandle.WaitOne(CONNECT_TIMEOUT))
                {
                    s.Close();
                    result = DcmSocket.EVT_CONNECT_TIMEOUT;
                }
                else
                {
                    // EndConnect throws a SocketException for a refused or failed connect; the
                    // handler below maps it to an event.
                    s.EndConnect(ar);
                    // attach answers false only when the TLS handshake fails, which is reported as
                    // an authentication failure.
                    result = this.attach(s, host) ? DcmSocket.EVT_CONNECT : DcmSocket.EVT_CONNECT_AUTH_FAIL;
                }
            }
            catch (SocketException e)
            {
                if (s != null)
                {
                    s.Close();
                }
                // ConnectionRefused and TimedOut get their own events; any other socket error is
                // EVT_CONNECT_FAIL.
                result = e.SocketErrorCode == SocketError.ConnectionRefused ? DcmSocket.EVT_CONNECT_REFUSED : e.SocketErrorCode == SocketError.TimedOut ? DcmSocket.EVT_CONNECT_TIMEOUT : DcmSocket.EVT_CONNECT_FAIL;
            }
            // The result is published under gate and pulsed, so a waiter asking for EVT_CONNECT
            // wakes with it.
            lock (this.gate)
            {
                this.connectResult = result;
                Monitor.PulseAll(this.gate);
            }
        }

        /// <summary>Takes a connected socket: over TLS when a context is set, read by a thread of its own.</summary>
        private bool attach(Socket s, string host)
        {
            // NoDelay sends small PDUs at once instead of holding them back to merge them.
            s.NoDelay = true;
            IPEndPoint ep = s.RemoteEndPoint as IPEndPoint;
            this.remote = ep == null ? "" : ep.Address + ":" + ep.Port;
            // The NetworkStream owns the socket, so disposing the stream (or the SslStream over
            // it) also closes the socket.
            Stream st = new NetworkStream(s, true);
            if (this.tls != null)
            {
                try
                {
                    // host is null for accepted connections, which use the server side of the
                    // handshake.
                    st = this.tls.secure(st, host);
                }
                catch (System.Exception e)
                {
                    st.Dispose();
                    DcmDicomTk.log(2, "socket", "TLS handshake failed with " + this.remote, e.Message);
                    return false;
                }
            }
            // socket and stream are stored only after a successful handshake. Until then write
            // answers -1 and EVT_WRITE is not reported.
            this.socket = s;
            this.stream = st;
            // The reader is a background thread, so it does not keep the process alive.
            Thread reader = new Thread(this.readLoop);
            reader.IsBackground = true;
            reader.Name = "DcmSocket " + this.remote;
            reader.Start();
            return true;
        }

        private void readLoop()
        {
            // The 64 KiB buffer is reused for every read, so each read is copied into a chunk of
            // exactly its size.
            byte[] b = new byte[0x10000];
            try
            {
                // Read answers 0 at end of stream; a reset, or the disposal done by close, throws
                // instead. Either way the loop ends quietly.
                for (int n; (n = this.stream.Read(b, 0, b.Length)) > 0; )
                {
                    byte[] chunk = new byte[n];
                    Array.Copy(b, chunk, n);
                    lock (this.gate)
                    {
                        this.input.AddLast(chunk);
                        this.available += n;
                        Monitor.PulseAll(this.gate);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Bytes already queued stay readable after eof; EVT_CLOSE is reported only once they
            // are drained.
            lock (this.gate)
            {
                this.eof = true;
                Monitor.PulseAll(this.gate);
            }
        }

        internal void listen(int port)
        {
            TcpListener l = new TcpListener(IPAddress.Any, port);
            // ReuseAddress is set before Start, so a port still in TIME_WAIT from an earlier
            // listener can be bound again.
            l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            l.Start();
            this.listener = l;
            Thread t = new Thread(() =>
            {
                try
                {
                    for (; ; )
                    {
                        // AcceptSocket blocks until a connection arrives. Stop() in close makes it
                        // throw, which ends the thread and marks eof.
                        Socket s = l.AcceptSocket();
                        lock (this.gate)
                        {
                            // Sockets are only queued here; the TLS handshake happens later in
                            // accept(), on the caller's thread.
                            this.accepted.Enqueue(s);
                            Monitor.PulseAll(this.gate);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                lock (this.gate)
                {
                    this.eof = true;
                    Monitor.PulseAll(this.gate);
                }
            });
            t.IsBackground = true;
            t.Name = "DcmSocket listener " + port;
            t.Start();
        }

        internal JoeSocket accept()
        {
            Socket s;
            lock (this.gate)
            {
                if (this.accepted.Count == 0)
                {
                    return null;
                }
                s = this.accepted.Dequeue();
            }
            JoeSocket j = new JoeSocket();
            j.tls = this.tls;
            // The handshake runs with no host. If it fails, attach has already disposed the stream
            // and socket; only the handle is left to remove.
            if (!j.attach(s, null))
            {
                PeerTable.remove(j.peer);
                return null;
            }
            return j;
        }

        internal int read(long buff, int len)
        {
            lock (this.gate)
            {
                if (this.available == 0)
                {
                    // A read never blocks: it answers 0 when nothing is buffered, and -1 only once
                    // eof is set and everything has been read.
                    return this.eof ? -1 : 0;
                }
                int done = 0;
                while (done < len && this.input.Count > 0)
                {
                    byte[] chunk = this.input.First.Value;
                    // Each pass copies as much as fits from the first chunk to the native address
                    // buff+done. Example: len 100 over chunks of 64 and 80 copies 64, then 36,
                    // leaving inputOffset 36.
                    int n = Math.Min(len - done, chunk.Length - this.inputOffset);
                    Marshal.Copy(chunk, this.inputOffset, new IntPtr(buff + done), n);
                    done += n;
                    this.inputOffset += n;
                    if (this.inputOffset == chunk.Length)
                    {
                        this.input.RemoveFirst();
                        this.inputOffset = 0;
                    }
                }
                this.available -= done;
                return done;
            }
        }

        internal int write(long buff, int len)
        {
            // The stream is read into a local once, so a close running at the same time, which
            // nulls the field, does not affect this call.
            Stream st = this.stream;
            if (st == null)
            {
                return -1;
            }
            byte[] b = new byte[len];
            Marshal.Copy(new IntPtr(buff), b, 0, len);
            try
            {
                lock (this.writing)
                {
                    st.Write(b, 0, len);
                    st.Flush();
                }
                // A write either sends all len bytes or answers -1; partial counts are never
                // returned.
                return len;
            }
            catch (System.Exception)
            {
                // A failed send marks eof, so waiters see EVT_CLOSE and stop being offered
                // EVT_WRITE.
                lock (this.gate)
                {
                    this.eof = true;
                    Monitor.PulseAll(this.gate);
                }
                return -1;
            }
        }

        /// <summary>
        /// The events asked for are read anew whenever the wait wakes, and at least every 50 ms,
        /// since the caller's other threads may change them while it waits.
        /// </summary>
        internal int waitEvent(Func<int> asked, int timeout)
        {
            // A negative timeout means no deadline. Example: timeout 200 at tick 1000 gives a
            // deadline of 1200.
            long deadline = timeout < 0 ? long.MaxValue : Environment.TickCount + (long)timeout;
            lock (this.gate)
            {
                for (; ; )
                {
                    int events = asked();
                    // A pending connect result is returned alone, not combined with other bits,
                    // and cleared so it is reported once. Its value may be a failure code rather
                    // than EVT_CONNECT.
                    if ((events & DcmSocket.EVT_CONNECT) != 0 && this.connectResult != 0)
                    {
                        int r = this.connectResult;
                        this.connectResult = 0;
                        return r;
                    }
                    int ev = 0;
                    if ((events & DcmSocket.EVT_ACCEPT) != 0 && this.accepted.Count > 0)
                    {
                        ev |= DcmSocket.EVT_ACCEPT;
                    }
                    if ((events & DcmSocket.EVT_READ) != 0 && (this.available > 0 || this.pendingRead))
                    {
                        ev |= DcmSocket.EVT_READ;
                    }
                    // EVT_WRITE is reported whenever the stream is open and eof is not set, so a
                    // caller that asks for it returns at once.
                    if ((events & DcmSocket.EVT_WRITE) != 0 && this.stream != null && !this.eof)
                    {
                        ev |= DcmSocket.EVT_WRITE;
                    }
                    // EVT_CLOSE waits until the buffered bytes are drained and no read is pending,
                    // so the last data is read before the close is seen.
                    if ((events & DcmSocket.EVT_CLOSE) != 0 && this.eof && this.available == 0 && !this.pendingRead)
                    {
                        ev |= DcmSocket.EVT_CLOSE;
                    }
                    if (ev != 0)
                    {
                        return ev;
                    }
                    // stop is looked at only when no event is ready; a stopWait made before a wait
                    // therefore ends the next wait that has nothing to report. It is cleared when
                    // used.
                    if (this.stop)
                    {
                        this.stop = false;
                        return DcmSocket.EVT_TIMEOUT;
                    }
                    long left = deadline == long.MaxValue ? -1 : deadline - Environment.TickCount;
                    if (deadline != long.MaxValue && left <= 0)
                    {
                        return DcmSocket.EVT_TIMEOUT;
                    }
                    // The wait is never longer than 50 ms, so asked() is read again at least that
                    // often. Example: 120 ms left waits 50, 30 ms left waits 30, and no limit
                    // waits 50.
                    Monitor.Wait(this.gate, (int)Math.Min(left < 0 ? 50 : left, 50));
                }
            }
        }

        internal void stopWait()
        {
            lock (this.gate)
            {
                this.stop = true;
                Monitor.PulseAll(this.gate);
            }
        }

        internal void setPendingRead(bool pending)
        {
            lock (this.gate)
            {
                // No pulse is sent here; a waiter picks up the new value at its next check, within
                // 50 ms.
                this.pendingRead = pending;
            }
        }

        internal void close()
        {
            // The fields are taken and nulled first, so later writes answer -1 and a second close
            // finds nothing left to stop or dispose.
            TcpListener l = this.listener;
            Stream st = this.stream;
            this.listener = null;
            this.stream = null;
            if (l != null)
            {
                l.Stop();
            }
            if (st != null)
            {
                try
                {
                    // Shutdown before Dispose lets the other side see an orderly end. Errors from
                    // a connection already gone are ignored.
                    this.socket.Shutdown(SocketShutdown.Both);
                }
                catch (System.Exception)
                {
                }
                // Disposing the stream closes the owned socket, which makes the reader thread's
                // Read fail and set eof.
                st.Dispose();
            }
            lock (this.gate)
            {
                this.eof = true;
                Monitor.PulseAll(this.gate);
            }
            // The handle is removed from PeerTable, so after close it no longer refers to this
            // socket through the table.
            PeerTable.remove(this.peer);
        }
    }

    /// <summary>
    /// A TLS set-up (what CreateSSLHandle made): this side's certificate with its key, the
    /// certificates of the authorities trusted, and whether the other side must show a
    /// certificate they issued. The cipher list is left to the platform.
    /// </summary>
    public sealed class TlsContext
    {
        internal readonly long peer;
        private readonly bool isClient;
        private readonly X509Certificate2 local;
        /// <summary>
        /// These authorities are the only roots validate accepts a peer's chain to end at.
        /// </summary>
        private readonly X509Certificate2Collection authorities = new X509Certificate2Collection();
        private readonly bool authenticatePeer;
        private readonly string where;

        /// <summary>
        /// The CA file and every file in the CA directory are loaded as authorities; errors reading
        /// or decoding them leave the constructor. This side's certificate is the first of the two
        /// paths that loads as PKCS#12 with a private key.
        /// </summary>
        internal TlsContext(bool isClient, string ciphers, string caCertFile, string caCertPath, string localCertPath, string secKeyPath, string secKeyPass, bool authenticatePeer)
        {
            this.isClient = isClient;
            this.authenticatePeer = authenticatePeer;
            if (caCertFile != null && caCertFile.Length > 0)
            {
                this.addAuthorities(caCertFile);
            }
            if (caCertPath != null && caCertPath.Length > 0 && Directory.Exists(caCertPath))
            {
                foreach (string f in Directory.GetFiles(caCertPath))
                {
                    this.addAuthorities(f);
                }
            }
            // this side's certificate and key come as PKCS#12, from either of the two paths
            foreach (string path in new string[] { localCertPath, secKeyPath })
            {
                if (this.local == null && path != null && path.Length > 0 && File.Exists(path))
                {
                    try
                    {
                        // secKeyPass opens the PKCS#12. A wrong password or another format throws
                        // CryptographicException, which is skipped so the other path is tried; a
                        // certificate without a private key is skipped too.
                        X509Certificate2 c = new X509Certificate2(path, secKeyPass, X509KeyStorageFlags.Exportable);
                        if (c.HasPrivateKey)
                        {
                            this.local = c;
                        }
                    }
                    catch (System.Security.Cryptography.CryptographicException)
                    {
                    }
                }
            }
            // where is used only in the message thrown when a server has no certificate.
            this.where = localCertPath + " or " + secKeyPath;
            this.peer = PeerTable.add(this);
        }

        /// <summary>The certificates of a PEM or DER file.</summary>
        private void addAuthorities(string file)
        {
            string text = File.ReadAllText(file);
            const string begin = "-----BEGIN CERTIFICATE-----", end = "-----END CERTIFICATE-----";
            // A file without the PEM begin marker is read whole as one DER certificate; if it
            // fails to parse, it is ignored.
            int at = text.IndexOf(begin);
            if (at < 0)
            {
                try
                {
                    this.authorities.Add(new X509Certificate2(File.ReadAllBytes(file)));
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                }
                return;
            }
            // Each begin marker is paired with the next end marker. A block with no end stops the
            // scan; FromBase64String skips the line breaks inside a block.
            for (; at >= 0; at = text.IndexOf(begin, at + 1))
            {
                int to = text.IndexOf(end, at);
                if (to < 0)
                {
                    break;
                }
                string b64 = text.Substring(at + begin.Length, to - at - begin.Length);
                this.authorities.Add(new X509Certificate2(Convert.FromBase64String(b64)));
            }
        }

        /// <summary>Runs the TLS handshake over the connection, as client or server.</summary>
        internal Stream secure(Stream inner, string host)
        {
            // The inner stream is not left open, so disposing the SslStream disposes the
            // connection. The selection callback always offers local, which may be null, meaning
            // no certificate is shown.
            SslStream ssl = new SslStream(inner, false, this.validate, (sender, target, localCerts, remote, issuers) => this.local);
            // TLS 1.0, 1.1 and 1.2 are offered; certificate revocation is not checked in either
            // role.
            System.Security.Authentication.SslProtocols protocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls;
            if (this.isClient)
            {
                X509CertificateCollection mine = new X509CertificateCollection();
                if (this.local != null)
                {
                    mine.Add(this.local);
                }
                ssl.AuthenticateAsClient(host ?? "", mine, protocols, false);
            }
            else
            {
                if (this.local == null)
                {
                    // The exception is caught in attach, which then reports the handshake as
                    // failed.
                    throw new java.lang.IllegalStateException("No certificate with its private key (PKCS#12) in " + this.where);
                }
                // authenticatePeer makes the server require a client certificate.
                ssl.AuthenticateAsServer(this.local, this.authenticatePeer, protocols, false);
            }
            return ssl;
        }

        /// <summary>
        /// The other side's certificate is taken when it chains to a trusted authority (the names
        /// in it are not checked against the host: DICOM peers are known by certificate); without
        /// authentication of the peer, any is taken.
        /// </summary>
        private bool validate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (!this.authenticatePeer)
            {
                return true;
            }
            // When the peer must be authenticated, showing no certificate is refused.
            if (certificate == null)
            {
                return false;
            }
            // The chain is built anew, and the platform's SslPolicyErrors are not consulted.
            // AllowUnknownCertificateAuthority lets it end at a root the machine does not trust,
            // and the loaded authorities are added to the search.
            X509Chain own = new X509Chain();
            own.ChainPolicy.ExtraStore.AddRange(this.authorities);
            own.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            own.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            if (!own.Build(new X509Certificate2(certificate)))
            {
                return false;
            }
            // The chain is accepted only if its root has the thumbprint of a loaded authority; a
            // chain ending at any other root, even one the machine trusts, is refused.
            X509Certificate2 root = own.ChainElements[own.ChainElements.Count - 1].Certificate;
            foreach (X509Certificate2 a in this.authorities)
            {
                if (a.Thumbprint == root.Thumbprint)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
