/*
 * Runs a DICOM listener's accept loop on its own thread. It binds the port and then wakes whoever
 * waits on starter, whether or not the bind worked. Each connection accepted becomes a
 * DicomAssociation, handed to an AssocNotifier on a daemon thread. The loop ends when finished is
 * set, when the listening socket reports closed, or when an exception is thrown. In every case the
 * socket is then closed and complete() is called.
 */
namespace lornevia.data.dicom
{
	using System;
	using lornevia.util;

	public partial class DcmListener
	{
		private partial class Worker
		{
			/// <summary>
			/// Listens on the AE's port and starts an association for every connection accepted;
			/// start() is told (through starter) once the port is bound or binding failed.
			/// </summary>
			public virtual void  run()
			{
				try
				{
					socket.listen(port);
					// Only EVT_ACCEPT is asked for, so the waits below return for queued
					// connections, or with EVT_TIMEOUT when stopped.
					socket.setEvent(DcmSocket.EVT_ACCEPT);
				}
				catch (System.Exception e)
				{
					// A failed bind still reaches the notify and the finally block, so start()
					// wakes and can read exception, and complete() runs.
					exception = toException(e);
					finished = true;
				}
				lock (enclosingInstance.starter)
				{
					com.ms.vjsharp.lang.ObjectImpl.notifyAll(enclosingInstance.starter);
				}
				try
				{
					while (!finished)
					{
						// The -1 waits without limit; another thread can end the wait with
						// stopWait, which is why finished is checked again at once.
						int events = socket.waitEvent(-1);
						if (finished)
						{
							break;
						}
						if ((events & DcmSocket.EVT_ACCEPT) != 0)
						{
							DcmSocket accepted = socket.accept();
							// accept answers null when the queue is empty or the connection's TLS
							// handshake failed.
							if (accepted != null)
							{
								DicomAssociation assoc = new DicomAssociation(enclosingInstance.aeTitle, enclosingInstance.context, accepted);
								java.lang.Thread t = new java.lang.Thread(new AssocNotifier(enclosingInstance, assoc));
								t.setDaemon(true);
								t.start();
							}
						}
						if ((events & DcmSocket.EVT_CLOSE) != 0)
						{
							break;
						}
					}
				}
				catch (System.Exception e)
				{
					exception = toException(e);
					Logger.getLogger("lornevia.data.dicom").error(exception);
				}
				finally
				{
					finished = true;
					socket.close();
					complete();
				}
			}

			private static java.lang.Exception toException(System.Exception e)
			{
				java.lang.Exception ex = com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e) as java.lang.Exception;
				// A throwable that does not wrap to a java.lang.Exception is reported as an
				// IllegalStateException carrying the message.
				return (ex != null) ? ex : new java.lang.IllegalStateException(e.Message);
			}
		}
	}
}
