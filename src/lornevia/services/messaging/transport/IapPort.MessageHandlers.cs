/*
 * Serves service messages on the server side of an IAP session and answers them. The
 * MessageHandler constructor reads the object handle, the reply key and a NUL-terminated string
 * argument from fixed offsets in the session's input buffer. TransactHandler creates a Client for
 * that handle and stores it in the owner's clients map. TransactInHandler looks the Client up
 * under owner.mutex, parses the argument as XML into a DataSet, runs it at the client's endpoint
 * and puts the written result into respond. Both handlers call reply() on every path, and
 * iapAppend closes an outgoing PDU with a string and writes it.
 */
using java.nio;
using java.nio.channels;
using com.ms.vjsharp.lang;

using lornevia.data.model;

namespace lornevia.services.messaging.transport
{
    public partial class IapPort
    {
        private partial class IapSession
        {
            /// <summary>
            /// Number of 32-bit words that hold the given number of bytes.
            /// </summary>
            private static int int32size(int bytes)
            {
                // Rounds up to whole words: 5 bytes give (5+3)>>2 = 2, 8 bytes give 11>>2 = 2, and
                // 0 bytes give 0.
                return (bytes + 3) >> 2;
            }

            /// <summary>
            /// Ends a PDU with a NUL-terminated string and sends it.
            /// </summary>
            private void iapAppend(ByteBuffer buffer, string text)
            {
                // A null text is sent as an empty string, so only the terminating NUL is added.
                sbyte[] bytes = text == null ? new sbyte[0] : StringImpl.getBytes(text);
                // The room needed covers the bytes already written, the text, its NUL and 3 spare
                // bytes; at position 20 with 5 text bytes, need is 29.
                int need = buffer.position() + bytes.Length + 1 + 3;
                if (buffer.capacity() < need)
                    buffer = realloc((ByteBuffer)buffer.flip(), need);
                buffer.put(bytes);
                buffer.put((sbyte)0);
                // The buffer is finished by iapEnd, and what iapEnd returns is written.
                write(iapEnd(buffer));
            }

            private abstract partial class MessageHandler
            {
                /// <summary>
                /// Takes the object handle, the reply key and the string argument of the service
                /// message in the session's input buffer.
                /// </summary>
                protected MessageHandler(IapSession session, int code)
                {
                    this.session = session;
                    this.code = code;
                    ByteBuffer inp = session.inpbuf;
                    // Absolute gets leave the buffer position unchanged. The handle is at byte 8,
                    // the key at byte 16, and the string starts at byte 20.
                    exthan = inp.getInt(8);
                    key = inp.getInt(16);
                    int end = session.length();
                    int stop = 20;
                    // The loop scans for the NUL, bounded by session.length(). With length 26 and
                    // "hello" at bytes 20 to 24 followed by a NUL, stop is 25: the string has 5
                    // bytes and success is true.
                    while (stop < end && inp.get(stop) != 0)
                        stop++;
                    sbyte[] bytes = new sbyte[stop - 20];
                    for (int i = 0; i < bytes.Length; i++)
                        bytes[i] = inp.get(20 + i);
                    input = StringImpl.createString(bytes);
                    // If no NUL is found before the end, stop equals end. input then holds every
                    // byte up to the end, and the message is marked invalid.
                    success = stop < end;
                    respond = success ? "" : "invalid message";
                }
            }

            private partial class TransactHandler
            {
                /// <summary>
                /// Binds the client's object to the endpoint it names.
                /// </summary>
                public override void run()
                {
                    // A Client whose endpoint is null means the name in input matched no endpoint.
                    Client client = new Client(owner, exthan, input);
                    if (client.endpoint == null)
                    {
                        succeeded(false);
                        respond = "unknown endpoint '" + input + "'";
                    }
                    else
                    {
                        lock (owner.mutex)
                        {
                            // The client is stored under the object handle, boxed as an Integer;
                            // TransactInHandler later looks it up with the same key.
                            owner.clients.put(new java.lang.Integer(exthan), client);
                        }
                        succeeded(true);
                        respond = "";
                    }
                    // The reply is sent on both paths, carrying the success flag and respond.
                    reply();
                }
            }

            private partial class TransactInHandler
            {
                /// <summary>
                /// Carries out the packet (XML) at the bound endpoint and answers with the
                /// response packet, or with the failure.
                /// </summary>
                public override void run()
                {
                    // Every failure becomes a failed reply with the exception's message, including
                    // an unbound handle, a parse error, verify and the endpoint's transact.
                    try
                    {
                        Client client;
                        lock (owner.mutex)
                        {
                            client = (Client)owner.clients.get(new java.lang.Integer(exthan));
                        }
                        if (client == null)
                            throw new java.lang.IllegalStateException("not bound");
                        lornevia.xml.XmlSecureReader reader = Endpoint.reader(input);
                        // The packet is read through the reader first, and verify then runs on
                        // that same reader.
                        DataSet packet = (DataSet)DataReader.read(reader, lornevia.core.ContextBroker.infospace());
                        client.endpoint.verify(reader);
                        DataSet result = client.endpoint.transact(packet);
                        // A null result is answered with an empty string, not with a written
                        // packet.
                        respond = result == null ? "" : client.endpoint.write(result);
                        succeeded(true);
                    }
                    catch (java.lang.Exception e)
                    {
                        succeeded(false);
                        respond = e.getMessage();
                    }
                    reply();
                }
            }
        }
    }
}
