using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.embryos.client.data;
using lornevia.embryos.client.imaging;
using lornevia.net.client;
using lornevia.net.util;
using lornevia.util;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// The HTTP client of part 032 as 022's NetContext sets it up: an HttpGateway with the context as
    /// its keeper, pointed by its setting (http.context) at a server on 127.0.0.1, loads the series of a request from
    /// /stack (status, slices, ready) and renders an image from /render. The server is the test's own: it answers in
    /// the wire format the client reads (four little-endian ints then the payload for /stack; the parts' end offsets
    /// in X-Content-Layout and the requested range of an encoded image for /render).
    /// </summary>
    public class HttpClientTests
    {
        private const string SeriesUid = "1.2.3.4", SopUid = "1.2.3.4.5";

        static HttpClientTests()
        {
            ContextBroker.supersede(ContextBroker.DEFAULT_INFOSPACE, java.lang.Class.FromType(typeof(DataSpace)));
            // Reading the slices starts just behind DicomContext's licence check ("oe.dicom.base" 1.0), which the
            // licence stand-in refuses: the context is primed as getContext leaves it once the licence is granted.
            typeof(lornevia.data.dicom.DicomContext).GetField("dicomLic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(lornevia.toolkit.licensing.License)));
            // The postmaster runs its jobs on the message loop of the thread that makes it, as on the program's
            // main thread (unless another test has made it on a thread of its own).
            ManualResetEvent bound = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                ContextBroker.bindToObject(ContextBroker.POSTMASTER);
                bound.Set();
                System.Windows.Forms.Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            bound.WaitOne();
        }

        [Fact]
        public void GatewayLoadsTheSeriesFromStackAndRendersAnImageFromRender()
        {
            // A raw 100 x 100 image of 8 bits, more than one chunk of the provider (8192 bytes).
            byte[] pixels = new byte[100 * 100];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = (byte)(i * 7);
            byte[] encoded = Concat(Ints(5330, 100, 100, 8), pixels);
            using (Server server = new Server(request =>
                request.StartsWith("/stack") ? Stack(2, Get(request, "get") == "slices" ? Slices() : new byte[0])
                : Render(encoded, int.Parse(Get(request, "of")), int.Parse(Get(request, "sz")))))
            {
                Keeper keeper = new Keeper();
                HttpGateway gateway = Gateway(server, keeper);
                try
                {
                    // The load request reaches the gateway as NetContext takes it: through its requestor, which answers a GIF.
                    HttpRequestor requestor = new HttpRequestor(gateway);
                    requestor.open(new java.net.InetSocketAddress("127.0.0.1", 0));
                    byte[] gif = new WebClient().DownloadData("http://127.0.0.1:" + requestor.address().getPort() + "/?host="
                        + Preference.getString(java.lang.Class.FromType(typeof(HttpGateway)), "http.context", null) + "&uid=" + SeriesUid);
                    Assert.Equal("GIF89a", Encoding.ASCII.GetString(gif, 0, 6));
                    Assert.True(keeper.loaded.Wait(20000), keeper.failure?.ToString());
                    Assert.Contains(server.requests, r => r.StartsWith("/stack?") && Get(r, ".tk") == lornevia.net.util.codecs.HttpReader.Xid
                        && Get(r, "get") == "slices" && Get(r, "id") == SeriesUid);

                    DataNode series = gateway.series(SeriesUid);
                    Assert.Same(series, gateway.series().get(0));
                    Assert.True(gateway.is3D(series));
                    DataSet image = (DataSet)series.children().get(0);
                    Assert.Equal(SopUid, image.getStringAt(0x00080018, 0));
                    Assert.Equal("PID5", series.getParent().getParent().getStringAt(0x00100020, 0));

                    // The image's bulk, as a stack view gives it to the images it shows.
                    image.set(0x7FE00010, new TransientBulk(gateway.cache));
                    TransientBulk.State state = gateway.cache.get(image);
                    gateway.cache.promote(image);
                    for (int i = 0; i < 200 && state.incomplete(); i++)
                        Thread.Sleep(100);
                    Assert.False(state.incomplete());
                    Assert.Contains(server.requests, r => r.StartsWith("/render?") && Get(r, "id") == SeriesUid && Get(r, "sop") == SopUid
                        && Get(r, "of") == "0" && Get(r, ".tk") == lornevia.net.util.codecs.HttpReader.Xid);
                    Assert.Contains(server.requests, r => r.StartsWith("/render?") && Get(r, "of") == "8192");
                    Assert.Equal(new lornevia.net.util.codecs.EncodedImage.Geometry(100, 100, 8), state.geometry());
                    java.nio.ByteBuffer decoded = java.nio.ByteBuffer.allocate(pixels.Length);
                    Assert.Equal(pixels.Length, state.decode(decoded));
                    Assert.Equal(pixels, Array.ConvertAll(decoded.array(), b => (byte)b));
                }
                finally
                {
                    gateway.request((HttpGateway.Request)null);
                }
            }
        }

        [Fact]
        public void StackErrorReachesTheKeeperAsARemoteException()
        {
            using (Server server = new Server(request => Stack(-1, Encoding.ASCII.GetBytes("no such series"))))
            {
                Keeper keeper = new Keeper();
                HttpGateway gateway = Gateway(server, keeper);
                gateway.request("?host=" + Preference.getString(java.lang.Class.FromType(typeof(HttpGateway)), "http.context", null) + "&uid=9.9");
                // The failed series is dropped, and with it the request: the keeper is cleared.
                Assert.True(keeper.cleared.Wait(20000));
                Assert.IsType<java.rmi.RemoteException>(keeper.failure);
                Assert.Equal("no such series", keeper.failure.getMessage());
                Assert.Null(gateway.series("9.9"));
            }
        }

        /// <summary>Closing the HTTP connection cache disposes the connection that a service point keeps idle for reuse.</summary>
        [Fact]
        public void ClosedServicePointCacheDisposesTheConnectionsItsPointsKeep()
        {
            lornevia.net.http.ServicePointCache cache = new lornevia.net.http.ServicePointCache(new CallingExecutor());
            ConnectionTaker taker = new ConnectionTaker();
            // The executor runs the worker at once: it takes a connection and returns it to the point, idle.
            cache.servicePoint(new java.net.URL("http://127.0.0.1:1/")).request(taker, null);
            cache.close();
            Assert.Equal(0L, taker.connection.handle);
        }

        private class CallingExecutor : java.util.concurrent.Executor
        {
            public void execute(java.lang.Runnable command) { command.run(); }
        }

        private class ConnectionTaker : lornevia.net.http.ServicePoint.Requestor
        {
            public lornevia.net.http.ServicePoint.Connection connection;

            public void proceed(lornevia.net.http.ServicePoint.Relay relay)
            {
                connection = (lornevia.net.http.ServicePoint.Connection)relay.GetType().GetField("connection").GetValue(relay);
            }
        }

        /// <summary>The gateway as NetContext makes it, its host setting naming the test's server.</summary>
        private static HttpGateway Gateway(Server server, Keeper keeper)
        {
            Preference.setString(java.lang.Class.FromType(typeof(HttpGateway)), "http.context", "http://127.0.0.1:" + server.port);
            HttpGateway gateway = new HttpGateway(keeper);
            Assert.Equal("http://127.0.0.1:" + server.port + "/render", gateway.provider.context().ToString());
            return gateway;
        }

        /// <summary>The keeper, as NetContext is one: it names an image for /render by its series and SOP instance, as 032's StackDataView does.</summary>
        private class Keeper : HttpGateway.Keeper
        {
            public readonly ManualResetEventSlim loaded = new ManualResetEventSlim(), cleared = new ManualResetEventSlim();
            public java.lang.Exception failure;
            private readonly lornevia.net.client.ImageEncipher encipher = new StackDataView.ParentSeriesEncipher(null,
                new java.io.StringReader("<codec><item name=\"id\" tag=\"0020000E\"/><item name=\"sop\" tag=\"00080018\"/></codec>"));

            public void clear() { cleared.Set(); }
            public void ready(DataCluster cluster) { loaded.Set(); }
            public void status(DataStatus status, int count, int total) { }
            public void error(java.lang.Exception e) { failure = e; }
            public bool confirm() { return true; }
            public string cipher(DataSet host) { return (string)encipher.encode(host); }
            public bool current(DataSet host) { return true; }
        }

        private static string Get(string request, string key)
        {
            foreach (string item in request.Substring(request.IndexOf('?') + 1).Split('&'))
                if (item.StartsWith(key + "="))
                    return item.Substring(key.Length + 1);
            return null;
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            byte[] c = new byte[a.Length + b.Length];
            a.CopyTo(c, 0);
            b.CopyTo(c, a.Length);
            return c;
        }

        private static byte[] Ints(params int[] values)
        {
            MemoryStream stream = new MemoryStream();
            foreach (int value in values)
                stream.Write(BitConverter.GetBytes(value), 0, 4);
            return stream.ToArray();
        }

        /// <summary>A /stack answer: status, count, total and the payload's length, then the payload.</summary>
        private static Response Stack(int status, byte[] payload)
        {
            return new Response(null, Concat(Ints(status, 1, 1, payload.Length), payload));
        }

        /// <summary>A /render answer: the requested range of the encoded image, whose one part ends at its length.</summary>
        private static Response Render(byte[] encoded, int offset, int size)
        {
            byte[] range = new byte[Math.Min(size, encoded.Length - offset)];
            Array.Copy(encoded, offset, range, 0, range.Length);
            return new Response("X-Content-Layout: " + encoded.Length + "\r\n", range);
        }

        /// <summary>The slices of the series: one data set, "DICM", explicit little-endian elements, the end-of-set tag.</summary>
        private static byte[] Slices()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("DICM"));
            Element(writer, 0x00080016, "UI", "1.2.840.10008.5.1.4.1.1.7");
            Element(writer, 0x00080018, "UI", SopUid);
            Element(writer, 0x00080060, "CS", "OT");
            Element(writer, 0x00100010, "PN", "Doe^Jane");
            Element(writer, 0x00100020, "LO", "PID5");
            Element(writer, 0x0020000D, "UI", "1.2.3");
            Element(writer, 0x0020000E, "UI", SeriesUid);
            Element(writer, 0x00280010, "US", BitConverter.GetBytes((short)3));
            Element(writer, 0x00280011, "US", BitConverter.GetBytes((short)4));
            Element(writer, unchecked((int)0xFFFFEFEF), "CS", new byte[0]);
            return stream.ToArray();
        }

        private static void Element(BinaryWriter writer, int tag, string vr, string value)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(value.Length % 2 == 0 ? value : value + (vr == "UI" ? "\0" : " "));
            Element(writer, tag, vr, bytes);
        }

        private static void Element(BinaryWriter writer, int tag, string vr, byte[] value)
        {
            writer.Write((short)(tag >> 16));
            writer.Write((short)tag);
            writer.Write(Encoding.ASCII.GetBytes(vr));
            writer.Write((short)value.Length);
            writer.Write(value);
        }

        private class Response
        {
            public readonly string headers;
            public readonly byte[] body;
            public Response(string headers, byte[] body) { this.headers = headers; this.body = body; }
        }

        /// <summary>An HTTP/1.1 server on 127.0.0.1 (a free port), keeping connections open; it records each request line's target.</summary>
        private class Server : IDisposable
        {
            public readonly int port;
            public readonly List<string> requests = new List<string>();
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Func<string, Response> answer;

            public Server(Func<string, Response> answer)
            {
                this.answer = answer;
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                new Thread(Accept) { IsBackground = true }.Start();
            }

            private void Accept()
            {
                try
                {
                    for (; ; )
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }

            private void Serve(TcpClient client)
            {
                using (client)
                {
                    try
                    {
                        NetworkStream stream = client.GetStream();
                        for (string head; (head = Head(stream)) != null; )
                        {
                            string target = head.Split(' ')[1];
                            lock (requests)
                                requests.Add(target);
                            Response response = answer(target);
                            byte[] bytes = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + response.body.Length + "\r\n" + response.headers + "\r\n");
                            stream.Write(bytes, 0, bytes.Length);
                            stream.Write(response.body, 0, response.body.Length);
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            /// <summary>The request line and headers up to the empty line; null at the end of the stream.</summary>
            private static string Head(Stream stream)
            {
                StringBuilder head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n"))
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                        return null;
                    head.Append((char)b);
                }
                return head.ToString();
            }

            public void Dispose()
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ImageCentreStepsAlongARowByTheColumnSpacing()
        {
            // 3 rows 2 mm apart and 5 columns 0.5 mm apart (Pixel Spacing names the row spacing first)
            DataSet image = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Image);
            image.set(0x00200032, new double[] { 10, 20, 30 });
            image.set(0x00200037, new double[] { 1, 0, 0, 0, 1, 0 });
            image.setAt(0x00280010, 0, 3);
            image.setAt(0x00280011, 0, 5);
            image.set(0x00280030, new double[] { 2, 0.5 });
            Assert.Equal(new double[] { 11, 22, 30 }, lornevia.toolkit.utility.Vector.toArray(PlaneUtils.imageCenter(image)));
        }
    }
}
