/*
 * Runs a non-blocking TCP server. start parses the address, binds a ServerSocketChannel registered
 * for accepts, and starts a daemon selector thread running Runner. Runner turns accepted channels
 * into sessions through newSession and passes ready keys to their Selectable attachment;
 * Session.selected reads input and drains the session's output queue. Worker threads take tasks
 * from workQueue, counted in running, and exit once closing is set and the queue is empty. stop
 * sets closing, wakes the selector and the workers, and joins the selector thread; that thread's
 * finally block closes sessions, channel and selector, then clears selectorThread so start can run
 * again.
 */
namespace lornevia.services.messaging.transport
{
    using java.lang;
    using com.ms.vjsharp.lang;
    using java.util;
    using java.nio.channels;
    using lornevia.util;

    public abstract partial class SocketPort
    {
        /// <summary>
        /// Listens on the configured address ("host:port" or a port alone) and starts the
        /// selector thread that accepts connections and serves the sessions.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override void start()
        {
            // The method is synchronized, so two concurrent start calls cannot both pass this
            // check; a second start while running does nothing.
            if (this.selectorThread != null)
            {
                return;
            }
            string address = this.config.property(Transport.Model.address, DEFAULT_ADDRESS);
            // Splitting at the last colon lets the host part contain colons. "localhost:8080"
            // gives host "localhost" and port 8080, while "8080" gives a null host and binds the
            // wildcard address. A non-numeric port makes parseInt throw.
            int colon = address.LastIndexOf(':');
            string host = colon < 0 ? null : address.Substring(0, colon);
            int port = Integer.parseInt(colon < 0 ? address : address.Substring(colon + 1));
            // closing is cleared before the thread starts; after an earlier stop it would still be
            // true and the loop would end at once.
            this.closing = false;
            this.selector = Selector.open();
            this.serverChannel = ServerSocketChannel.open();
            // A channel must be non-blocking before it can be registered with a selector, or
            // register throws.
            this.serverChannel.configureBlocking(false);
            // The channel's socket is 008's JsServerSocket, which binds the channel (the runtime's ServerSocket is
            // bound when made and has no bind).
            ((talvetro.jsharp.nio.JsServerSocket)this.serverChannel.socket()).bind(host == null ? new java.net.InetSocketAddress(port) : new java.net.InetSocketAddress(host, port));
            // The server key has no attachment, which is why Runner tests isAcceptable before
            // looking at attachments.
            this.serverChannel.register(this.selector, SelectionKey.OP_ACCEPT, null);
            this.selectorThread = new Thread(this.runner, ObjectImpl.getClass(this).getName());
            // As a daemon, the selector thread does not keep the process alive.
            this.selectorThread.setDaemon(true);
            this.selectorThread.setPriority(priority());
            this.selectorThread.start();
        }

        /// <summary>
        /// Closes the port: the selector thread ends, closing every session, and the workers
        /// stop once their tasks are done.
        /// </summary>
        public override void stop()
        {
            Thread thread;
            // The lock is the same monitor that the synchronized start uses. Waking the selector
            // makes a blocked select return so the loop sees closing.
            lock (this)
            {
                thread = this.selectorThread;
                if (thread == null)
                {
                    return;
                }
                this.closing = true;
                this.selector.wakeup();
            }
            // Workers waiting on workQueue are woken so they see closing without waiting out their
            // one-second timeout.
            lock (this.workQueue)
            {
                ObjectImpl.notifyAll(this.workQueue);
            }
            // If stop is called on the selector thread itself, for example from a session, joining
            // would wait forever.
            if (thread != Thread.currentThread())
            {
                thread.join();
            }
        }

        public partial class Runner
        {
            /// <summary>
            /// The selector loop: new connections become sessions, ready sessions are served.
            /// </summary>
            public virtual void run()
            {
                try
                {
                    while (!owner.closing)
                    {
                        // This call blocks until a key is ready or wakeup is called.
                        owner.selector.select();
                        Iterator it = owner.selector.selectedKeys().iterator();
                        while (it.hasNext())
                        {
                            SelectionKey key = (SelectionKey)it.next();
                            // Selected keys are not cleared by the selector. Without this removal,
                            // the same key would be handled again in the next round.
                            it.remove();
                            // A key can already be cancelled, for example when its session was
                            // closed earlier in the same round.
                            if (!key.isValid())
                            {
                                continue;
                            }
                            if (key.isAcceptable())
                            {
                                // A non-blocking accept returns null when no connection is
                                // pending.
                                SocketChannel channel = owner.serverChannel.accept();
                                if (channel != null)
                                {
                                    owner.newSession(channel);
                                }
                            }
                            else if (key.attachment() is Selectable)
                            {
                                ((Selectable)key.attachment()).selected(key);
                            }
                        }
                    }
                }
                catch (global::System.Exception e)
                {
                    // Any exception ends the loop; the finally block still shuts everything down.
                    owner.logger.error(e);
                }
                finally
                {
                    // Every session still registered is closed before the server channel and the
                    // selector.
                    Iterator keys = owner.selector.keys().iterator();
                    while (keys.hasNext())
                    {
                        object attachment = ((SelectionKey)keys.next()).attachment();
                        if (attachment is Session)
                        {
                            ((Session)attachment).close();
                        }
                    }
                    owner.serverChannel.close();
                    owner.selector.close();
                    lock (owner)
                    {
                        // Clearing the field under the owner's lock lets a later start create a
                        // new selector thread.
                        owner.selectorThread = null;
                    }
                }
            }
        }

        private partial class Worker
        {
            /// <summary>
            /// Runs scheduled tasks until the port closes.
            /// </summary>
            public override void run()
            {
                for (;;)
                {
                    Runnable task;
                    lock (owner.workQueue)
                    {
                        // The wait has a one-second timeout, so a worker rechecks the queue and
                        // closing even if it misses a notify.
                        while (owner.workQueue.isEmpty() && !owner.closing)
                        {
                            ObjectImpl.wait(owner.workQueue, 1000L);
                        }
                        // An empty queue at this point means closing is set. Tasks queued before
                        // stop are therefore still run before the worker removes itself and exits.
                        if (owner.workQueue.isEmpty())
                        {
                            owner.workThreads.remove(this);
                            return;
                        }
                        task = (Runnable)owner.workQueue.removeFirst();
                        // running counts the tasks in progress and is only changed under the
                        // workQueue lock.
                        owner.running++;
                    }
                    try
                    {
                        task.run();
                    }
                    catch (global::System.Exception e)
                    {
                        // A failing task is logged, and the worker goes on to the next one.
                        owner.logger.error(e);
                    }
                    finally
                    {
                        lock (owner.workQueue)
                        {
                            owner.running--;
                        }
                    }
                }
            }
        }

        public abstract partial class Session
        {
            /// <summary>
            /// The selector found the channel ready: incoming data is read, queued output is
            /// written as far as the channel takes it.
            /// </summary>
            public virtual void selected(SelectionKey key)
            {
                // Each check repeats isValid, because the key may have been cancelled during read.
                if (key.isValid() && key.isReadable())
                {
                    read();
                }
                if (key.isValid() && key.isWritable())
                {
                    lock (this.output)
                    {
                        while (!this.output.isEmpty())
                        {
                            java.nio.ByteBuffer buffer = (java.nio.ByteBuffer)this.output.getFirst();
                            // A write may be partial; the break leaves the rest at the head of the
                            // queue so the next writable event continues from there.
                            this.channel.write(buffer);
                            if (buffer.hasRemaining())
                            {
                                break;
                            }
                            this.output.removeFirst();
                            dispose(buffer);
                        }
                        // reset is passed OP_WRITE only once the whole queue has been written;
                        // while bytes remain, it is not called.
                        if (this.output.isEmpty())
                        {
                            reset(SelectionKey.OP_WRITE);
                        }
                    }
                }
            }

            /// <summary>
            /// Ends the session; the cause, if any, is logged.
            /// </summary>
            public virtual void close(global::System.Exception cause)
            {
                if (cause != null)
                {
                    this.port.logger.debug(cause);
                }
                // Cancelling the key keeps the selector from handing this session any more events.
                // Queued output is then dropped under its lock before the channel closes.
                this.key.cancel();
                lock (this.output)
                {
                    this.output.clear();
                }
                this.channel.close();
            }
        }
    }
}
