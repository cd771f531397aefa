/*
 * Tests the java.nio layer through its talvetro.jsharp.nio implementations: byte and char buffers,
 * file channels, socket channels, selectors and a UTF-8 decoder. File tests wrap a
 * RandomAccessFile or FileOutputStream of a temp file in JsFileChannel. Socket tests bind a
 * JsServerSocketChannel to loopback port 0, let the system choose a free port, read it back and
 * connect to it. Tests that make a call which may block run it on another thread with a timed
 * wait, so a hang fails the test instead of stalling it.
 */
using System.IO;
using java.nio;
using java.nio.channels;
using talvetro.jsharp.nio;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>008's java.nio, on which the DICOM reading and the network rest: byte order, file channels, sockets.</summary>
    public class JavaNioTests
    {
        [Fact]
        public void ByteBufferReadsAndWritesInItsByteOrder()
        {
            // Eighteen bytes fit exactly: 4 + 4 + 2 relative bytes bring the position to 10, and
            // the absolute long fills bytes 10 to 17.
            ByteBuffer buffer = ByteBuffer.allocateDirect(18);
            Assert.Same(ByteOrder.BIG_ENDIAN, buffer.order());
            // order() returns the buffer itself, so the chain switches to little-endian between
            // the two ints. The absolute putLong leaves the position at 10.
            buffer.putInt(0x01020304).order(ByteOrder.LITTLE_ENDIAN).putInt(0x01020304).putShort((short)-2).putLong(10, 7L);
            // Little-endian -2 as a short is the bytes -2, -1, and little-endian 7L starts with 7
            // then zeros.
            Assert.Equal(new sbyte[] { 1, 2, 3, 4, 4, 3, 2, 1, -2, -1, 7, 0 }, Bytes(buffer, 12));
            // Read back big-endian, the 7 stored in the lowest byte becomes the most significant
            // byte: 7 << 56.
            Assert.Equal(7L << 56, buffer.order(ByteOrder.BIG_ENDIAN).getLong(10));
            // flip sets the limit to the position, 10, so the long at bytes 10 to 17 lies beyond
            // the limit.
            buffer.flip();
            Assert.Equal(0x01020304, buffer.getInt());
            Assert.Equal(0x01020304, buffer.order(ByteOrder.LITTLE_ENDIAN).getInt());
            Assert.Equal((short)-2, buffer.getShort());
            Assert.Equal(10, buffer.position());
            // No bytes remain after 4 + 4 + 2, so a four-byte read underflows, and the position
            // must not move.
            Assert.Throws<BufferUnderflowException>(() => buffer.getInt());
            Assert.Equal(10, buffer.position());
        }

        [Fact]
        public void FileChannelWritesReadsMapsAndTransfersAFile()
        {
            string path = Path.GetTempFileName();
            FileChannel channel = new JsFileChannel(new java.io.RandomAccessFile(path, "rw"));
            // The relative write advances the channel position from 0 to 6.
            Assert.Equal(6, channel.write(ByteBuffer.wrap(new sbyte[] { 1, 2, 3, 4, 5, 6 })));
            ByteBuffer direct = ByteBuffer.allocateDirect(2).put((sbyte)7).put((sbyte)8);
            direct.flip();
            // The absolute write at offset 10 grows the file to 12 bytes, leaves zeros at 6 to 9
            // and keeps the position at 6.
            channel.write(direct, 10L);
            Assert.Equal(12L, channel.size());
            Assert.Equal(6L, channel.position());

            ByteBuffer read = ByteBuffer.allocate(4);
            Assert.Equal(4, channel.position(2L).read(read));
            Assert.Equal(new sbyte[] { 3, 4, 5, 6 }, read.array());
            // Offset 12 equals the file size, so the read reports end of file.
            Assert.Equal(-1, channel.read(ByteBuffer.allocate(1), 12L));

            // The mapping covers file bytes 9 to 11, so index 1 is file byte 10 (7) and index 2 is
            // byte 11 (8). The cast to JsNativeBuffer releases it.
            MappedByteBuffer mapped = channel.map(FileChannel.MapMode.READ_ONLY, 9L, 3L);
            Assert.Equal(7, mapped.get(1));
            Assert.Equal(8, mapped.get(2));
            ((JsNativeBuffer)mapped).dispose();

            string copy = Path.GetTempFileName();
            FileChannel target = new JsFileChannel(new java.io.FileOutputStream(copy));
            // transferFrom reads from the source channel's own position, 2. Only 10 of the 12
            // bytes remain, so 10 come back although 100 were asked.
            Assert.Equal(10L, target.transferFrom(channel.position(2L), 0L, 100L));
            target.close();
            // truncate returns the channel, so it is closed in the same step; any later size()
            // must throw.
            channel.truncate(4L).close();
            // The copy holds file bytes 2 to 11, including the zero gap left by the write at
            // offset 10.
            Assert.Equal(new byte[] { 3, 4, 5, 6, 0, 0, 0, 0, 7, 8 }, File.ReadAllBytes(copy));
            Assert.Equal(4L, new FileInfo(path).Length);
            Assert.Throws<ClosedChannelException>(() => channel.size());
        }

        [Fact]
        public void SocketChannelsTalkOverLoopbackAndWakeASelector()
        {
            // The bind on the next line uses port 0, and the chosen port is read from the socket
            // afterwards.
            ServerSocketChannel server = ServerSocketChannel.open();
            ((JsServerSocketChannel)server).bind(new java.net.InetSocketAddress("127.0.0.1", 0), 0);
            int port = server.socket().getLocalPort();
            SocketChannel client = SocketChannel.open(new java.net.InetSocketAddress("127.0.0.1", port));
            SocketChannel accepted = server.accept();
            Assert.True(client.isConnected());

            Selector selector = Selector.open();
            // A channel must be non-blocking before it can be registered with a selector.
            accepted.configureBlocking(false);
            SelectionKey key = accepted.register(selector, SelectionKey.OP_READ, "peer");
            // Nothing has been sent yet, so no key is ready.
            Assert.Equal(0, selector.selectNow());

            ByteBuffer message = ByteBuffer.allocateDirect(4).putInt(0x0A0B0C0D);
            message.flip();
            Assert.Equal(4, client.write(message));
            Assert.Equal(1, selector.select(5000L));
            Assert.True(key.isReadable());
            Assert.Equal("peer", key.attachment());
            ByteBuffer received = ByteBuffer.allocate(8);
            Assert.Equal(4, accepted.read(received));
            Assert.Equal(0x0A0B0C0D, received.getInt(0));
            // With no data waiting, a non-blocking read returns 0, not -1.
            Assert.Equal(0, accepted.read(received));

            client.close();
            // The peer closing makes the key readable again, and the read then reports end of
            // stream with -1.
            Assert.Equal(1, selector.select(5000L));
            Assert.Equal(-1, accepted.read(received));
            accepted.close();
            server.close();
            selector.close();
        }

        /// <summary>A select with a timeout of zero waits without end: here until a channel is ready.</summary>
        [Fact]
        public void SelectWithZeroTimeoutWaitsForAReadyChannel()
        {
            ServerSocketChannel server = ServerSocketChannel.open();
            ((JsServerSocketChannel)server).bind(new java.net.InetSocketAddress("127.0.0.1", 0), 0);
            SocketChannel client = SocketChannel.open(new java.net.InetSocketAddress("127.0.0.1", server.socket().getLocalPort()));
            SocketChannel accepted = server.accept();
            Selector selector = Selector.open();
            accepted.configureBlocking(false);
            accepted.register(selector, SelectionKey.OP_READ, null);
            // One zero byte written after 300 ms gives the selector something to wake for.
            new System.Threading.Thread(() => { System.Threading.Thread.Sleep(300); client.write(ByteBuffer.allocateDirect(1)); }).Start();
            Assert.Equal(1, selector.select(0L));
            client.close();
            accepted.close();
            server.close();
            selector.close();
        }

        [Fact]
        public void MovingToTheMarkKeepsIt()
        {
            ByteBuffer buffer = ByteBuffer.allocate(8);
            buffer.position(3);
            buffer.mark();
            // Setting the position to exactly the mark must keep the mark, so reset still returns
            // to 3.
            buffer.position(3);
            buffer.position(6);
            buffer.reset();
            Assert.Equal(3, buffer.position());
        }

        [Fact]
        public void CharBufferViewsKeepTheirOffsetCharCountAndKeptChars()
        {
            // wrap with offset 2 and length 4 sets position 2 and limit 6. ToString gives the
            // chars from position to limit, and the read-only copy keeps both.
            CharBuffer tail = CharBuffer.wrap("abcdef".ToCharArray(), 2, 4);
            Assert.Equal("cdef", tail.asReadOnlyBuffer().ToString());

            CharBuffer chars = ByteBuffer.allocate(8).asCharBuffer();
            // Eight bytes seen as two-byte chars give a capacity of 4.
            Assert.Equal(4, chars.duplicate().capacity());
            chars.put('a').put('b').put('c').flip();
            chars.get();
            // After one get, b and c remain. compact moves them to indexes 0 and 1, d follows at
            // 2, and flip bounds the view to "bcd".
            chars.compact().put('d').flip();
            Assert.Equal("bcd", chars.ToString());
        }

        [Fact]
        public void DecoderDecodesEachBufferWhole()
        {
            java.nio.charset.CharsetDecoder decoder = java.nio.charset.Charset.forName("UTF-8").newDecoder();
            // 0xC3 opens a two-byte sequence that never ends, so the decoder yields U+FFFD. The
            // next call shows nothing of it carries over.
            Assert.Equal("A\uFFFD", decoder.decode(ByteBuffer.wrap(new sbyte[] { 0x41, unchecked((sbyte)0xC3) })).ToString());
            Assert.Equal("B", decoder.decode(ByteBuffer.wrap(new sbyte[] { 0x42 })).ToString());
        }

        [Fact]
        public void TransferFromAFileChannelMovesItsPosition()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[] { 1, 2, 3, 4, 5, 6 });
            FileChannel source = new JsFileChannel(new java.io.RandomAccessFile(path, "r"));
            string copy = Path.GetTempFileName();
            FileChannel target = new JsFileChannel(new java.io.FileOutputStream(copy));
            // Starting at source position 1, four bytes (2 to 5) are copied, and the source
            // position moves on to 5.
            Assert.Equal(4L, target.transferFrom(source.position(1L), 0L, 4L));
            Assert.Equal(5L, source.position());
            target.close();
            source.close();
            Assert.Equal(new byte[] { 2, 3, 4, 5 }, File.ReadAllBytes(copy));
        }

        [Fact]
        public void ABlockingReadReturnsTheBytesThatCame()
        {
            ServerSocketChannel server = ServerSocketChannel.open();
            ((JsServerSocketChannel)server).bind(new java.net.InetSocketAddress("127.0.0.1", 0), 0);
            SocketChannel client = SocketChannel.open(new java.net.InetSocketAddress("127.0.0.1", server.socket().getLocalPort()));
            SocketChannel accepted = server.accept();
            ByteBuffer message = ByteBuffer.allocateDirect(4).putInt(0x0A0B0C0D);
            message.flip();
            Assert.Equal(4, accepted.write(message));

            ByteBuffer received = ByteBuffer.allocate(8);
            // Only 4 of the 8 requested bytes arrive, so the read must return what came instead of
            // waiting to fill the buffer. Closing the peer ends the read if it hangs.
            System.Threading.Tasks.Task<int> read = System.Threading.Tasks.Task.Run(() => client.read(received));
            bool returned = read.Wait(10000);
            accepted.close();
            read.Wait(10000);
            client.close();
            server.close();
            Assert.True(returned, "the read waited for more than came");
            Assert.Equal(4, read.Result);
            Assert.Equal(0x0A0B0C0D, received.getInt(0));
        }

        [Fact]
        public void ABlockingAcceptLeavesTheChannelsStateToOtherThreads()
        {
            ServerSocketChannel server = ServerSocketChannel.open();
            ((JsServerSocketChannel)server).bind(new java.net.InetSocketAddress("127.0.0.1", 0), 0);
            int port = server.socket().getLocalPort();
            System.Threading.Tasks.Task<SocketChannel> accept = System.Threading.Tasks.Task.Run(() => server.accept());
            // The pause gives the accept task time to block before isBound and the port are
            // queried from a third task.
            System.Threading.Thread.Sleep(500);
            System.Threading.Tasks.Task<bool> state = System.Threading.Tasks.Task.Run(
                () => ((JsServerSocketChannel)server).isBound() && server.socket().getLocalPort() == port);
            bool returned = state.Wait(5000);
            // The connection lets the blocked accept complete.
            SocketChannel client = SocketChannel.open(new java.net.InetSocketAddress("127.0.0.1", port));
            Assert.True(accept.Wait(10000));
            accept.Result.close();
            client.close();
            server.close();
            Assert.True(returned, "isBound and socket waited for the accept");
            Assert.True(state.Result);
        }

        [Fact]
        public void WakingAClosedSelectorDoesNothing()
        {
            Selector selector = Selector.open();
            selector.close();
            // Passes if wakeup after close throws nothing.
            selector.wakeup();
        }

        /// <summary>
        /// Reads by absolute index, so the buffer's position stays where it is.
        /// </summary>
        private static sbyte[] Bytes(ByteBuffer buffer, int count)
        {
            sbyte[] bytes = new sbyte[count];
            for (int i = 0; i < count; i++)
            {
                bytes[i] = buffer.get(i);
            }
            return bytes;
        }
    }
}
