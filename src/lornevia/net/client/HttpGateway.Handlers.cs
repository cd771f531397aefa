using System;

using java.io;
using java.lang;
using java.util;
using java.nio;
using java.nio.channels;

using com.ms.vjsharp.lang;

using lornevia.data;
using lornevia.data.dicom.channels;
using lornevia.data.dicom.codec;
using lornevia.data.model;
using lornevia.net.util;
using lornevia.net.util.codecs;
using lornevia.util;

namespace lornevia.net.client
{
    public partial class HttpGateway
    {
        internal partial class Series
        {
            /// <summary>
            /// Polls the server for the state of the series; the answer comes to completed.
            /// Stops once the series is aborted or failed.
            /// </summary>
            public virtual void run()
            {
                if (status == DataStatus.Error)
                {
                    return;
                }
                requestor.read(statusQuery()).notify(this);
            }

            /// <summary>
            /// Takes a status answer: reports the progress, then fetches the stack of the series
            /// once the server has read it, commits it once loaded (or at once when loading is
            /// not enforced), and otherwise polls again.
            /// </summary>
            public virtual void completed(AsyncResult result)
            {
                if (status == DataStatus.Error)
                {
                    return;
                }
                try
                {
                    processStatus(result, true);
                    requestor.status();
                    proceed();
                }
                catch (java.lang.Exception e)
                {
                    error(e);
                }
            }

            private void proceed()
            {
                if (node == null)
                {
                    if (status != DataStatus.Reading)
                    {
                        requestor.read(slicesQuery()).notify(stackListener);
                        return;
                    }
                }
                else if (!ready && (status == DataStatus.Ready || !requestor.enforce()))
                {
                    requestor.read(readyQuery()).notify(commitListener);
                    return;
                }
                requestor.post(this, requestor.timeout(status));
            }

            private partial class StackHandler
            {
                /// <summary>
                /// The payload is the stack of the series: its data sets, which are read into the
                /// cluster of the request.
                /// </summary>
                public virtual void completed(AsyncResult result)
                {
                    if (series.status == DataStatus.Error)
                    {
                        return;
                    }
                    try
                    {
                        ByteBuffer stack = series.processStatus(result, false);
                        new DcmChannelReader().read(series.requestor.cluster, new DcmInputByteBufferChannel(stack));
                        series.node = series.requestor.series(series.uid);
                        if (series.node == null)
                        {
                            throw new IOException("no series " + series.uid);
                        }
                        series.requestor.status();
                        series.proceed();
                    }
                    catch (java.lang.Exception e)
                    {
                        series.error(e);
                    }
                }
            }

            private partial class CommitHandler
            {
                /// <summary>
                /// The payload, when there is one, tells why the series cannot be shown in 3D.
                /// The series is ready then, and its state is pinged from now on.
                /// </summary>
                public virtual void completed(AsyncResult result)
                {
                    if (series.status == DataStatus.Error)
                    {
                        return;
                    }
                    try
                    {
                        ByteBuffer issue = series.processStatus(result, false);
                        string text = null;
                        if (issue.remaining() > 0)
                        {
                            sbyte[] bytes = new sbyte[issue.remaining()];
                            issue.get(bytes);
                            text = StringImpl.createString(bytes);
                        }
                        series.node.setAspect(series.requestor, _issue, text);
                        series.ready = true;
                        series.requestor.status();
                        series.requestor.ready();
                        series.requestor.post(series, series.requestor.timeout(series.status));
                    }
                    catch (java.lang.Exception e)
                    {
                        series.error(e);
                    }
                }
            }
        }

        public partial class Markup
        {
            private readonly Series series;

            /// <summary>
            /// Asks the archive of the request for the markup of the series. Without an archive
            /// there is no markup, and the markup is ready at once.
            /// </summary>
            internal virtual void query()
            {
                if (aborted)
                {
                    return;
                }
                java.net.URL archive = series.request().archive();
                if (archive == null)
                {
                    isReady = true;
                    return;
                }
                httpReader.context(archive);
                httpReader.get(new StringBuffer("?get=markup&id=").append(UriQueryCodec.encode(series.uid))
                    .append("&.tk=").append(HttpReader.Xid).ToString()).notify(queryListener);
            }

            /// <summary>
            /// The whole content of a response, as text.
            /// </summary>
            private static string text(AsyncResult result)
            {
                if (result.state() is java.lang.Exception)
                {
                    throw (java.lang.Exception)result.state();
                }
                DcmInputChannel input = (DcmInputChannel)result.state();
                ByteBuffer buffer = ByteBuffer.allocate((int)input.size());
                input.read(buffer);
                return StringImpl.createString(buffer.array(), 0, buffer.position());
            }

            private partial class QueryHandler
            {
                /// <summary>
                /// The answer is a query: "user", "write" (true or false), "read" and "save" (the
                /// addresses of the markup), and for every other name whether that user may write.
                /// A markup to read is then read.
                /// </summary>
                public virtual void completed(AsyncResult result)
                {
                    if (markup.aborted)
                    {
                        return;
                    }
                    try
                    {
                        Iterator i = new UriQuery(text(result)).map.entrySet().iterator();
                        while (i.hasNext())
                        {
                            Map.Entry entry = (Map.Entry)i.next();
                            string key = UriQueryCodec.decode((string)entry.getKey());
                            string value = UriQueryCodec.decode((string)entry.getValue());
                            if (key.Equals("user"))
                                markup.user = value;
                            else if (key.Equals("write"))
                                markup.canWrite = value.Equals("true");
                            else if (key.Equals("read"))
                                markup.readURL = value;
                            else if (key.Equals("save"))
                                markup.writeURL = value;
                            else
                                markup.permissionMap.put(key, new java.lang.Boolean(value.Equals("true")));
                        }
                        if (markup.readURL == null)
                        {
                            markup.isReady = true;
                        }
                        else
                        {
                            markup.httpReader.get(markup.readURL).notify(markup.readListener);
                        }
                    }
                    catch (java.lang.Exception e)
                    {
                        markup.series.error(e);
                    }
                }
            }

            private partial class ReadHandler
            {
                public virtual void completed(AsyncResult result)
                {
                    if (markup.aborted)
                    {
                        return;
                    }
                    if (result.state() is java.lang.Exception)
                    {
                        markup.series.error((java.lang.Exception)result.state());
                    }
                    else
                    {
                        markup.content = result.state();
                        markup.isReady = true;
                    }
                }
            }
        }
    }
}
