namespace lornevia.net.util
{
    using System;
    using com.ms.vjsharp.lang;
    using java.lang;
    using System = global::System;
    using java.io;
    using java.net;
    using java.nio;
    using java.nio.channels;
    using java.util;
    using lornevia.util;

    public partial class ChannelMaster
    {
        static ChannelMaster()
        {
            // The byte order of every buffer the master hands out, and so of the binary headers
            // its peers exchange.
            byteOrder = ByteOrder.LITTLE_ENDIAN;
            newLine = java.lang.System.getProperty("line.separator");
        }

        /// <summary>
        /// The worker: runs the tasks that are due, then waits on the selector until the next task
        /// is due (at most pacing milliseconds) and hands each selected key to its Selectable.
        /// It ends when close() clears the flag, closing the selector and its channels.
        /// </summary>
        public override void run()
        {
            while (enabled)
            {
                try
                {
                    long wait = runDue();
                    if (!enabled)
                    {
                        break;
                    }
                    if (wait <= 0)
                    {
                        selector.selectNow();
                    }
                    else
                    {
                        selector.select(wait);
                    }
                    if (probe != null)
                    {
                        probe.probe();
                    }
                    // The selector gives a new selected set at each select, so the keys are
                    // only read here.
                    Iterator keys = selector.selectedKeys().iterator();
                    while (keys.hasNext())
                    {
                        SelectionKey key = (SelectionKey) keys.next();
                        if (key.isValid())
                        {
                            ((Selectable) key.attachment()).selected(key);
                        }
                    }
                }
                catch (java.lang.Exception e)
                {
                    logger().error(e);
                }
            }
            try
            {
                Iterator keys = selector.keys().iterator();
                while (keys.hasNext())
                {
                    ((SelectionKey) keys.next()).channel().close();
                }
                selector.close();
            }
            catch (java.io.IOException e)
            {
                logger().error(e);
            }
        }

        /// <summary>
        /// Runs, in order, every queued task that is due and answers with the milliseconds until
        /// the next one (pacing when none is queued). A task that throws is logged and does not
        /// stop the others.
        /// </summary>
        private long runDue()
        {
            for (;;)
            {
                Runnable task;
                long wait;
                lock (this.dequeLock)
                {
                    if (deque == null)
                    {
                        return pacing;
                    }
                    wait = deque.time - java.lang.System.currentTimeMillis();
                    if (wait > 0)
                    {
                        return java.lang.Math.min(wait, (long) pacing);
                    }
                    Entry entry = deque;
                    deque = entry.next;
                    task = entry.@event;
                    free(entry);
                }
                try
                {
                    task.run();
                }
                catch (java.lang.Exception e)
                {
                    logger().error(e);
                }
            }
        }

        public partial class RegisterTask
        {
            public virtual void run()
            {
                try
                {
                    channel.register(owner.selector, flags, attachment);
                }
                catch (java.lang.Exception e)
                {
                    owner.logger().error(e);
                }
            }
        }

        public partial class RevokeTask
        {
            /// <summary>Cancels every key the attachment is registered with.</summary>
            public virtual void run()
            {
                Iterator keys = owner.selector.keys().iterator();
                while (keys.hasNext())
                {
                    SelectionKey key = (SelectionKey) keys.next();
                    if (key.attachment() == attachment)
                    {
                        key.cancel();
                    }
                }
            }
        }

        private partial class SpinProbe
        {
            private void report()
            {
                master.logger().warn(new StringBuffer("selector spins: ").append(count).append(" selects less than ")
                    .append(delta).append(" ms apart").append(newLine).append(master.getName()).ToString());
            }
        }

        public partial class Channel
        {
            static Channel()
            {
                EXTENT = 8192;
            }

            /// <summary>
            /// Handles the readiness of the socket: completes a pending connect, reads into the
            /// input buffer and hands it to the relay (which answers with the buffer for the next
            /// read), and writes what the relay has to send. End of stream or a failure
            /// disconnects the channel.
            /// </summary>
            public virtual void selected(SelectionKey key)
            {
                try
                {
                    if (key.isConnectable())
                    {
                        inner.finishConnect();
                        connected();
                        return;
                    }
                    if (key.isReadable())
                    {
                        int count = inner.read(input);
                        if (count < 0)
                        {
                            disconnect(new EOFException());
                            return;
                        }
                        Relay relay = attached;
                        if (relay != null)
                        {
                            ByteBuffer next = relay.reading(this, input);
                            if (next != null)
                            {
                                input = next;
                            }
                        }
                    }
                    if (key.isValid() && key.isWritable())
                    {
                        write();
                    }
                }
                catch (java.lang.Exception e)
                {
                    disconnect(e);
                }
            }

            private void connected()
            {
                interest(SelectionKey.OP_READ);
                Relay relay = attached;
                if (relay != null)
                {
                    relay.opened(this);
                }
            }

            /// <summary>
            /// Closes the socket, drops its registration and tells the relay why (null for an
            /// orderly close). Runs on the master thread.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(17)]
            public void disconnect(java.lang.Exception e)
            {
                SelectionKey key = inner.keyFor(cm.selector);
                if (key != null)
                {
                    key.cancel();
                }
                try
                {
                    inner.close();
                }
                catch (java.io.IOException x)
                {
                    logger().debug(x);
                }
                if (outbuf != null)
                {
                    Platform.Nio.dispose(outbuf);
                    outbuf = null;
                }
                Relay relay = attached;
                attached = null;
                if (relay != null)
                {
                    relay.closed(this, e);
                }
            }

            public partial class ConnectRequest
            {
                public virtual void run()
                {
                    try
                    {
                        owner.inner.configureBlocking(false);
                        if (owner.inner.connect(address))
                        {
                            owner.register(SelectionKey.OP_READ);
                            owner.connected();
                        }
                        else
                        {
                            owner.register(SelectionKey.OP_CONNECT);
                        }
                    }
                    catch (java.lang.Exception e)
                    {
                        owner.disconnect(e);
                    }
                }
            }
        }
    }
}
