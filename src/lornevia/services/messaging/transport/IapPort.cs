/*
 * Serves the wire protocol on a socket. Each accepted channel gets an IapSession, which collects
 * input in inpbuf, answers a fixed 24-byte handshake and then decodes framed messages in a loop. A
 * frame starts with major and minor shorts and a length field at offset 4. read dispatches on the
 * major code to range allocation, message handling, client removal or event selection, then
 * compacts the buffer past the frame. Outgoing frames are started with iapBegin, filled with ints
 * and finished with iapEnd. Clients link provider endpoints to the socket by writing a 2052 notice
 * whenever their endpoint reports pending data.
 */
using java.nio;
using java.nio.channels;

using lornevia.data.model;

namespace lornevia.services.messaging.transport
{
    public partial class IapPort : SocketPort, IapProtocol
    {
        private partial class IapSession : SocketPort.Session
        {
            /// <summary>
            /// Links a remote id, exthan, to a provider endpoint looked up by name. select adds or
            /// removes the client as a listener on that endpoint.
            /// </summary>
            private class Client : Bus.Listener
            {
                public readonly int exthan;

                public readonly Endpoint endpoint;

                private IapSession session;

                public Client(IapSession session, int exthan, string name) {
                    this.session = session;
                    this.exthan = exthan;
                    endpoint = session.iapPort.provider.endpoint(name);
                }

                public virtual void select(bool add) {
                    if (add)
                        endpoint.addListener(this);
                    else
                        endpoint.removeListener(this);
                }

                public virtual void pending(object sender) {
                    // size(2) reserves the 8-byte header plus two ints, which are exactly the
                    // exthan and the code written below: 16 bytes in all.
                    ByteBuffer buffer = session.iapBegin(session.allocate(session.size(2)), 4, 0);

                    buffer.putInt(exthan);
                    buffer.putInt(2052);
                    session.write(session.iapEnd(buffer));
                }
            }

            private abstract partial class MessageHandler : java.lang.Runnable
            {
                public int code;
                public int exthan;
                public int key;
                public bool success;
                public string input;
                public string respond;

                private IapSession session;

                public abstract void run();

                public virtual void succeeded(bool value) {
                    success = value;
                }

                public virtual bool succeeded() {
                    bool value = success;

                    return value;
                }

                public virtual void reply() {
                    ByteBuffer buffer;

                    // Reserves the 8-byte header plus five ints: 28 bytes. The four ints below
                    // fill four of those slots, and the response text follows through iapAppend.
                    buffer = session.iapBegin(session.allocate(session.size(5)), 12, 0);
                    buffer.putInt(exthan);
                    buffer.putInt(code);
                    buffer.putInt(key);
                    buffer.putInt(success == false ? 0 : 1);
                    session.iapAppend(buffer, respond);
                }
            }

            /// <summary>
            /// True until the handshake bytes have arrived. read uses it to choose between the
            /// handshake and frame decoding.
            /// </summary>
            private bool initiate;

            private ByteBuffer inpbuf;

            /// <summary>
            /// Grows by 0x10000 on each allocation, so every range starts on a 0x10000 boundary.
            /// The first call returns 0x10000.
            /// </summary>
            private int domainBase;

            private int major;

            private int minor;

            private java.util.HashMap clients;

            private readonly object mutex;

            private IapPort iapPort;

            public IapSession(IapPort a, SocketChannel channel) : base(a, channel) {
                iapPort = a;
                initiate = true;
                inpbuf = allocate(bufferSize());
                clients = new java.util.HashMap();
                mutex = new object();
            }

            /// <summary>
            /// Resets the buffer and writes major and minor as shorts. It then moves to offset 8,
            /// which leaves bytes 4 to 7 free for the length that iapEnd fills in.
            /// </summary>
            private ByteBuffer iapBegin(ByteBuffer buffer, int major, int minor) {
                buffer.clear();
                buffer.putShort((short)major);
                buffer.putShort((short)minor);
                buffer.position(8);
                return buffer;
            }

            private ByteBuffer iapEnd(ByteBuffer buffer) {
                // int32size returns a word count, because shifting it left by two gives the byte
                // position. That count is stored at offset 4, and the buffer is flipped so it can
                // be written from the start.
                int length = int32size(buffer.position());

                buffer.putInt(4, length);
                buffer.position(length << 2);
                return (ByteBuffer)buffer.flip();
            }

            /// <summary>
            /// Converts a count of int words into a frame size with an 8-byte header. For example,
            /// size(4) is 8 + 16 = 24 bytes.
            /// </summary>
            private int size(int wordCount) {
                int byteCount = 8 + wordCount * 4;

                return byteCount;
            }

            public virtual int nextRange() {
                lock (mutex) {
                    // replyNextRange calls this while it already holds mutex. C# monitors are
                    // reentrant, so the nested lock does not block.
                    return domainBase += 0x10000;
                }
            }

            private void replyNextRange() {
                ByteBuffer buffer = iapBegin(allocate(size(2)), 6, 0);

                lock (mutex) {
                    int b = nextRange();

                    buffer.putInt(b);
                    // Sends an inclusive range of 0x10000 ids. For example, the second allocation
                    // gives 0x20000 to 0x2FFFF.
                    buffer.putInt(b + 0x10000 - 1);
                }
                write(iapEnd(buffer));
            }

            private int length() {
                // Reads a short at offset 4 and multiplies it by four, which turns a word count
                // into bytes. A value of 6 gives 24 bytes.
                int length = inpbuf.getShort(4) * 4;

                return length;
            }

            /// <summary>
            /// Takes the bytes at offsets 4 and 8 as major and minor. flip, position and compact
            /// then discard the first 24 bytes and move any extra bytes to the start of the buffer.
            /// </summary>
            private void handshake() {
                initiate = false;
                major = inpbuf.get(0 + 4);
                minor = inpbuf.get(0 + 8);

                inpbuf.flip();
                inpbuf.position(8 + 16);
                inpbuf.compact();

                // Both reply frames name the same new range, from start to start + 0xFFFF.
                int start = nextRange();
                ByteBuffer buffer = iapBegin(allocate(size(4)), 1, 2);

                buffer.putInt(major);
                buffer.putInt(minor);
                buffer.putInt(start);
                buffer.putInt(256 * 1024);

                ByteBuffer identity = iapBegin(allocate(size(4)), 2, 2);

                identity.putInt(start);
                identity.putInt(start + 0x10000 - 1);
                identity.putInt(0);
                identity.putInt(0);

                // Holding writeSync keeps any other frame from landing between the two handshake
                // replies.
                lock (writeSync()) {
                    write(iapEnd(buffer));
                    write(iapEnd(identity));
                }
            }

            private void select() {
                // The frame body holds the client id at offset 8, an on/off flag at 12 and an
                // event code at 16. Unknown ids, and codes other than 2052, are ignored.
                int id = inpbuf.getInt(8);
                Client client = (Client)clients.get(new java.lang.Integer(id));

                if (client == null)
                    return;

                int value = inpbuf.getInt(12);
                int command = inpbuf.getInt(16);

                if (command == 2052)
                    client.select(value != 0 ? true : false);
            }

            private void destroy() {
                int id = inpbuf.getInt(8);
                // Removes the client and unsubscribes it from its endpoint. An unknown id is
                // ignored, so repeating a destroy has no effect.
                Client client = (Client)clients.remove(new java.lang.Integer(id));

                if (client == null)
                    return;
                client.select(false);
            }

            public override void read() {
                if (channel == null)
                    return;

                // A negative count means end of stream, so the session closes with
                // ClosedChannelException.
                if (channel.read(inpbuf) < 0) {
                    close(new ClosedChannelException());
                    return;
                }

                // The handshake waits until 24 bytes are buffered. Any bytes past them remain in
                // inpbuf and are decoded on the next read call.
                if (initiate == true) {
                    if (inpbuf.position() >= (8 + 16))
                        handshake();
                    return;
                }

                // Decodes as many whole frames as are buffered. When only part of a header or body
                // is present, the loop breaks and waits for more input.
                for (;;) {
                    if (inpbuf.position() < 8)
                        break;

                    major = inpbuf.getShort(0);
                    minor = inpbuf.getShort(2);

                    int l = length();

                    // A length below the 8-byte header would never move the buffer forward, and
                    // the loop would repeat forever. The session is closed instead.
                    if (l < 8) {
                        iapPort.logger.error("invalid message length: " + l);
                        close();
                        return;
                    }

                    // A frame larger than the buffer first grows it to l bytes. Without that, the
                    // position check below could never pass.
                    if (inpbuf.capacity() < l)
                        inpbuf = realloc((ByteBuffer)inpbuf.flip(), l);
                    if (inpbuf.position() < l)
                        break;

                    // 101 and 303 are taken without action, and unknown codes are logged. In both
                    // cases the frame is still consumed below.
                    if (major == 110) {
                        replyNextRange();
                    }
                    else if (major == 106) {
                        message();
                    }
                    else if (major == 102) {
                        destroy();
                    }
                    else if (major == 104) {
                        select();
                    }
                    else if (major == 101 || major == 303) {
                    }
                    else if (major == 301) {
                        close();
                    }
                    else {
                        iapPort.logger.error("unsupported command: " + major + "," + minor);
                    }

                    // Discards the l bytes just handled and moves any following bytes to the front
                    // for the next pass.
                    inpbuf.flip();
                    inpbuf.position(l);
                    inpbuf.compact();
                }
            }

            private partial class TransactHandler : MessageHandler
            {
                private IapSession owner;

                public TransactHandler(IapSession a, int code) : base(a, code) {
                    owner = a;
                }
            }

            private partial class TransactInHandler : MessageHandler
            {
                private IapSession owner;

                public TransactInHandler(IapSession a, int code) : base(a, code) {
                    owner = a;
                }
            }

            public virtual void message() {
                // The sub-code at offset 12 picks the handler, and other sub-codes are ignored.
                // 2048 runs on the reading thread, while 2050 is handed to iapPort.schedule. A
                // handler that is not marked as succeeded answers at once through reply.
                switch (inpbuf.getInt(12)) {
                case 2048:
                    MessageHandler request = new TransactHandler(this, 2049);

                    if (request.succeeded())
                        request.run();
                    else
                        request.reply();
                    break;

                case 2050:
                    MessageHandler input = new TransactInHandler(this, 2051);

                    if (input.succeeded())
                        iapPort.schedule(input);
                    else
                        input.reply();
                    break;
                }
            }

            public virtual void error(int exthan, int major, int minor, string errmsg) {
                // The error frame holds exthan, a zero, the failing major and minor, and then the
                // text added by iapAppend.
                ByteBuffer buffer = iapBegin(allocate(size(5)), 5, 0);

                buffer.putInt(exthan);
                buffer.putInt(0);
                buffer.putInt(major);
                buffer.putInt(minor);
                iapAppend(buffer, errmsg);
            }
        }

        public IapPort(Provider provider, DataSet config) : base(provider, config) {
        }

        public IapPort(Provider provider, int port) : base(provider, null) {
            // Starts with no config, then writes the port number as text into the address field of
            // the config the base class holds.
            config.getDataSet().set(Transport.Model.address, java.lang.Integer.toString(port));
        }

        public override SocketPort.Session newSession(SocketChannel channel) {
            IapSession session = new IapSession(this, channel);

            return session;
        }
    }
}
