/*
 * Acts as the client side of DICOM messaging. Static setup loads application entities, syntax
 * names, services and global association settings from XML into a DicomContext, and can write a
 * context back out using the same element names. Each instance is bound to one named service and
 * one remote application entity. It builds a single association lazily from that service's
 * presentation contexts and caches it. The cache is dropped when the remote title changes, when
 * the association is released or aborted, or when it is found released before a send. Commands go
 * through sendCommand, which copies request attributes, chains each result to the previous one and
 * records it as the current operation; the methods that touch this state are synchronized on the
 * instance.
 */
using System;
using System.Runtime.CompilerServices;

using com.ms.vjsharp.cor;
using java.io;
using java.util;
using lornevia.util;
using lornevia.xml;
using lornevia.data.model;

namespace lornevia.data.dicom
{
    public abstract partial class DcmSCU
    {
        /// <summary>
        /// Context that supplies application entities and messaging services; the constructor sets
        /// it to the default context when it receives null.
        /// </summary>
        [JavaFlags(4)]
        public DicomContext context;
        /// <summary>
        /// Resolved remote application entity title; getAssociation refuses to build an association
        /// while this is null or empty.
        /// </summary>
        [JavaFlags(4)]
        public string remoteAE = null;
        /// <summary>
        /// Cached association to remoteAE; null means the next getAssociation call creates a new
        /// one from the service definition.
        /// </summary>
        private DicomAssociation association = null;
        public const int TRACE_ASSOC = 0;
        public const int TRACE_MESSAGE = 1;
        public const int TRACE_PROTOCOL = 2;
        /// <summary>
        /// Key passed to context.getMessagingService to find the local title and presentation
        /// contexts used for each association this instance builds.
        /// </summary>
        public readonly string serviceName;
        /// <summary>
        /// Every non-null trace destination passed to setTrace is appended here, duplicates
        /// included, so the static list keeps a reference to each one.
        /// </summary>
        private static ArrayList traceIOs = new ArrayList();
        /// <summary>
        /// Most recent result from sendCommand; each new result is linked to it with setPrevious
        /// before it is sent.
        /// </summary>
        private DcmOperationResult currentOperation;

        public static void setTrace(
            int traceLevel,
            bool activate,
            DcmIO destination)
        {
            // A null destination is passed to the toolkit as peer 0 instead of a handle.
            DcmDicomTk.msgSetTrace(
                traceLevel,
                activate,
                (destination != null) ? destination.getPeer() : 0);
            if (destination != null)
            {
                traceIOs.add(destination);
            }
        }

        /// <summary>
        /// Loads service definitions from reader into ctx, or into the default context when ctx is
        /// null. DicomAssociation.init runs before any XML is read, so config elements such as
        /// AssociationTimeout or MaxPDUSize are applied after it.
        /// </summary>
        public static void setServices(
            DicomContext ctx,
            Reader reader)
        {
            DicomAssociation.init();
            if (ctx == null)
            {
                ctx = DicomContext.getContext("DicomDefault");
            }
            // The reader object is not kept, so any loading it does happens while it is
            // constructed.
            new ServiceInfoReader(ctx, reader);
        }

        /// <summary>
        /// Serializes context to writer as XML; nothing is written when either argument is null,
        /// and otherwise writer is closed when done.
        /// </summary>
        [JavaThrownExceptions("1;java/io/IOException;")]
        public static void writeServices(
            DicomContext context,
            Writer writer)
        {
            ServiceInfoWriter writer2 = new ServiceInfoWriter();
            writer2.write(context, writer);
        }

        /// <summary>
        /// The service name is stored as given and only looked up when an association is first
        /// built, so an unknown name fails in getAssociation rather than here.
        /// </summary>
        public DcmSCU(
            DicomContext ctx,
            string serviceName)
        {
            this.serviceName = serviceName;
            if (ctx == null)
            {
                ctx = DicomContext.getContext("DicomDefault");
            }
            context = ctx;
        }

        /// <summary>
        /// Keeps an existing association only if it targets the same title and is still open. For
        /// example, switching from title A to B releases the cached association so the next send
        /// builds one for B; calling again with A while it is live keeps it.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void setRemoteAE(
            string remoteAETitle)
        {
            // remoteAE receives the title recorded in the context's entry, not the raw argument.
            DicomContext.AEInfo aEInfo = context.getAE(remoteAETitle);
            string aE = aEInfo.aeTitle;
            if (association != null)
            {
                if (String.CompareOrdinal(aE, remoteAE) != 0
                    || association.released())
                {
                    association.release();
                    association = null;
                }
            }
            remoteAE = aE;
        }

        /// <summary>
        /// Creates the association on first use and returns the cached one afterwards. The local
        /// title comes from the service definition, and every presentation context of that service
        /// is added to the association command at creation time only.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual DicomAssociation getAssociation()
        {
            if (association == null)
            {
                // Checked before any association object is created, so setRemoteAE must have been
                // called first.
                if (remoteAE == null || remoteAE.Length == 0)
                {
                    throw new java.lang.IllegalStateException(
                        "Remote AE title not specified");
                }
                // Looked up on each creation, so a service added to the context after this
                // instance was built is still found.
                DicomContext.ServiceInfo service
                    = context.getMessagingService(serviceName);
                if (service == null)
                {
                    throw new java.lang.IllegalStateException(
                        "Unknown service: " + serviceName);
                }
                association = new DicomAssociation(
                    service.getAETitle(), context);
                association.setRemoteAETitle(remoteAE);
                DcmAssocCmd ac = association.getAssocCommand();
                Iterator presCtxsIter
                    = service.getPresContexts().iterator();
                while (presCtxsIter.hasNext())
                {
                    DicomContext.ServiceInfo.PresentationContext presctx
                        = (DicomContext.ServiceInfo.PresentationContext)
                        presCtxsIter.next();
                    ac.addPresContext(presctx);
                }
            }
            return association;
        }

        /// <summary>
        /// Aborts and drops the cached association; does nothing when none exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void abort()
        {
            if (association != null)
            {
                association.abort();
                association = null;
            }
        }

        /// <summary>
        /// Releases the cached association and returns the resulting async result, or null when
        /// there is nothing to release.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual DcmAsyncResult release()
        {
            DcmAsyncResult result;
            if (association == null)
            {
                result = null;
            }
            else
            {
                // The field is cleared before release is called, so even if release throws, the
                // next getAssociation builds a new association instead of reusing this one.
                DicomAssociation assoc = association;
                association = null;
                result = assoc.release();
            }
            return result;
        }

        /// <summary>
        /// Sends a verification command with no listener and autoRelease true.
        /// </summary>
        public virtual DcmOperationResult echo()
        {
            return echo(null, true);
        }

        /// <summary>
        /// Echo carries no data set; autoRelease is passed through to the operation result.
        /// </summary>
        public virtual DcmOperationResult echo(
            AsyncResult.Listener commandListener,
            bool autoRelease)
        {
            return sendCommand(
                new DcmEchoCmd(),
                null,
                commandListener,
                autoRelease);
        }

        /// <summary>
        /// Same as the four-argument form with autoRelease false.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        [JavaFlags(36)]
        public virtual DcmOperationResult sendCommand(
            DcmMsgDimse cmd,
            DataSet data,
            AsyncResult.Listener progressListener)
        {
            DcmOperationResult operationResult = sendCommand(
                cmd,
                data,
                progressListener,
                false);
            return operationResult;
        }

        /// <summary>
        /// Sends cmd, with the attributes of data if given, on the current association and returns
        /// the result that tracks it.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        [JavaFlags(36)]
        public virtual DcmOperationResult sendCommand(
            DcmMsgDimse cmd,
            DataSet data,
            AsyncResult.Listener progressListener,
            bool autoRelease)
        {
            // When the cached association reports released, abort clears it, and the
            // getAssociation calls below then build a fresh one with the same remote title and
            // service.
            if (getAssociation().released())
            {
                    abort();
            }
            // Each attribute of data is added to the request under its definition's tag; a null
            // data set sends the command without attributes.
            if (data != null)
            {
                Iterator dataIter = data.iterator();
                while (dataIter.hasNext())
                {
                    DataAttribute attrib
                        = (DataAttribute)dataIter.next();
                    cmd.addRequestAttribute(attrib.definition().getTag(), attrib);
                }
            }
            DcmOperationResult result = new DcmOperationResult(autoRelease);
            result.setProgressListener(progressListener);
            // Links to the previous operation, which is null for the first send on this instance.
            result.setPrevious(currentOperation);
            result.addCommand(cmd);
            // getAssociation is called again rather than reusing an earlier reference because the
            // check above may have replaced the association.
            result.send(getAssociation());
            // Recorded only after send returns; if send throws, currentOperation still points to
            // the earlier result.
            currentOperation = result;
            return currentOperation;
        }

        /// <summary>
        /// Sends the association request explicitly, replacing a released association first as
        /// sendCommand does. The request is sent only if the association command has not completed,
        /// so repeated calls on a live association return the same completed command without
        /// sending again.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual DcmAsyncResult associate()
        {
            if (getAssociation().released())
            {
                abort();
            }
            DcmAssocCmd result = getAssociation().getAssocCommand();
            if (!result.isCompleted())
            {
                result.send(getAssociation());
            }
            return result;
        }

        [JavaFlags(42)]
        private partial class ServiceInfoReader
        {
            /// <summary>
            /// XML source shared by read and its helpers; each helper consumes the children of the
            /// element the reader is positioned on.
            /// </summary>
            private lornevia.xml.XmlReader @in;
            private DicomContext ctx;
            /// <summary>
            /// Abstract syntax names declared by abstractSyntax elements, mapped to their UIDs;
            /// consulted before the standard SOP class table.
            /// </summary>
            private Hashtable abs;
            /// <summary>
            /// Transfer syntax names declared by transferSyntax elements, mapped to UIDs; consulted
            /// before the standard transfer syntax table.
            /// </summary>
            private Hashtable tss;
            /// <summary>
            /// Services by their id attribute, so a later service element with the same id starts
            /// as a renamed copy.
            /// </summary>
            private Hashtable services;
            /// <summary>
            /// Presentation contexts by their id attribute, so later references reuse their
            /// transfer syntaxes and role reversal flag.
            /// </summary>
            private Hashtable contexts;

            /// <summary>
            /// Walks the document and dispatches each element by local name. Every element reached
            /// here needs a name attribute, recognized or not, or reading stops with an exception.
            /// Names are resolved as they are met, so abstractSyntax and transferSyntax
            /// declarations must come before the presentation contexts that use them; otherwise
            /// lookup falls back to the standard tables and fails for custom names.
            /// </summary>
            [JavaThrownExceptions("1;java/io/IOException;")]
            private void read()
            {
                while (@in.read())
                {
                    if (@in.nodeType() != XmlNodeType.Element)
                    {
                        continue;
                    }
                    string tag = @in.localName();
                    if (!@in.moveToAttribute("name"))
                    {
                        throw new java.lang.IllegalStateException(
                            "Missing 'name' attribute at line " + @in.line());
                    }
                    string name = @in.value();
                    // id is optional and is only used by service elements in this loop.
                    string id = null;
                    if (@in.moveToAttribute("id"))
                    {
                        id = @in.value();
                    }
                    if (String.CompareOrdinal(tag, "abstractSyntax") == 0)
                    {
                        if (!@in.moveToAttribute("uid"))
                        {
                            throw new java.lang.IllegalStateException(
                                "Missing 'uid' attribute at line " + @in.line());
                        }
                        abs.put(name, @in.value());
                    }
                    else if (String.CompareOrdinal(tag, "transferSyntax") == 0)
                    {
                        if (!@in.moveToAttribute("uid"))
                        {
                            throw new java.lang.IllegalStateException(
                                "Missing 'uid' attribute at line " + @in.line());
                        }
                        tss.put(name, @in.value());
                    }
                    else if (String.CompareOrdinal(tag, "service") == 0)
                    {
                        // With an id registered earlier, the service becomes a copy of that one
                        // under the new name; the copy is added to the context but not stored
                        // under the id, so later references still copy the first service.
                        DicomContext.ServiceInfo service = null;
                        if (id != null)
                        {
                            service = services.get(id) as
                                DicomContext.ServiceInfo;
                            if (service != null)
                            {
                                service = service.createCopy(name);
                                ctx.addMessagingService(service);
                            }
                        }
                        // No earlier service with this id, or no id at all: a new empty service is
                        // registered and stored under its id if it has one.
                        if (service == null)
                        {
                            service = new DicomContext.ServiceInfo(name);
                            ctx.addMessagingService(service);
                            if (id != null)
                            {
                                services.put(id, service);
                            }
                        }
                        // An aetitle attribute is stored as the AETitle parameter, the same
                        // parameter a param child named AETitle sets.
                        if (@in.moveToAttribute("aetitle"))
                        {
                            service.addParam("AETitle", @in.value());
                        }
                        // Children of the service element are consumed here before the outer loop
                        // continues.
                        readService(service);
                    }
                    else if (String.CompareOrdinal(tag, "application") == 0)
                    {
                        readApplication(name);
                    }
                    else if (String.CompareOrdinal(tag, "transportLayerContext") == 0)
                    {
                        readTransportLayerContext(name);
                    }
                    else if (String.CompareOrdinal(tag, "config") == 0)
                    {
                        // Config entries set static DicomAssociation values; names other than the
                        // three handled below are ignored.
                        if (String.CompareOrdinal(name, "AssociationTimeout") == 0)
                        {
                            if (!@in.moveToAttribute("value"))
                            {
                                throw new java.lang.IllegalStateException(
                                    "Missing 'value' attribute at line " + @in.line());
                            }
                            // The value must be a decimal integer; Integer.parseInt throws
                            // NumberFormatException otherwise.
                            DicomAssociation.setAssociationReleaseTimeout(
                                java.lang.Integer.parseInt(@in.value()));
                        }
                        else if (String.CompareOrdinal(name, "Implementation") == 0)
                        {
                            if (!@in.moveToAttribute("UID"))
                            {
                                throw new java.lang.IllegalStateException(
                                    "Missing 'UID' attribute at line " + @in.line());
                            }
                            // Kept in a local because moving to the version attribute changes what
                            // value returns.
                            string implClassUID = @in.value();
                            if (!@in.moveToAttribute("version"))
                            {
                                throw new java.lang.IllegalStateException(
                                    "Missing 'version' attribute at line " + @in.line());
                            }
                            DicomAssociation.setImplementation(implClassUID, @in.value());
                        }
                        else if (String.CompareOrdinal(name, "MaxPDUSize") == 0)
                        {
                            if (!@in.moveToAttribute("value"))
                            {
                                throw new java.lang.IllegalStateException(
                                    "Missing 'value' attribute at line " + @in.line());
                            }
                            // The configured value is in kilobytes: value="16" gives 16 * 1024 =
                            // 16384.
                            DicomAssociation.setMaxPDUSize(java.lang.Integer.parseInt(@in.value()) * 1024);
                        }
                    }
                }
            }

            /// <summary>
            /// Registers an application entity under name, then reads its param children into the
            /// entity's parameters.
            /// </summary>
            [JavaThrownExceptions("1;java/io/IOException;")]
            private void readApplication(
                string name)
            {
                // Used when the presAddress attribute is absent.
                string presAddress = "localhost:104";
                if (@in.moveToAttribute("presAddress"))
                {
                    presAddress = @in.value();
                }
                DicomContext.AEInfo info = new DicomContext.AEInfo(
                    name, presAddress);
                ctx.addAE(info);
                // Moves back from the attribute to the element so isEmptyElement reports on the
                // element itself; an empty element has no children to read.
                @in.moveToElement();
                if (@in.isEmptyElement())
                {
                    return;
                }
                // Stops at the first end tag node it reads, taken as the end of the application
                // element.
                while (@in.read())
                {
                    if (@in.nodeType() == XmlNodeType.EndElement)
                    {
                        break;
                    }
                    if (@in.nodeType() != XmlNodeType.Element)
                    {
                        continue;
                    }
                    string tag = @in.localName();
                    if (String.CompareOrdinal(tag, "param") != 0)
                    {
                        continue;
                    }
                    if (!@in.moveToAttribute("name"))
                    {
                        throw new java.lang.IllegalStateException(
                            "Missing param's 'name' attribute at line " + @in.line());
                    }
                    string pname = @in.value();
                    // The param's text content becomes the parameter value, keyed by its name
                    // attribute.
                    @in.moveToContent();
                    info.addParam(pname, @in.readString());
                }
            }

            /// <summary>
            /// Transport layer security settings are parsed by DcmTLSContext from the current
            /// reader position and set on the context; the name argument is not used.
            /// </summary>
            [JavaThrownExceptions("1;java/io/IOException;")]
            private void readTransportLayerContext(
                string name)
            {
                DcmTLSContext context = new DcmTLSContext(@in);
                ctx.setTransportLayerSecurityContext(context);
            }

            /// <summary>
            /// Reads a service's presentationContext and param children until the first end tag
            /// node.
            /// </summary>
            [JavaThrownExceptions("1;java/io/IOException;")]
            private void readService(
                DicomContext.ServiceInfo service)
            {
                while (@in.read())
                {
                    if (@in.nodeType() == XmlNodeType.EndElement)
                    {
                        break;
                    }
                    if (@in.nodeType() != XmlNodeType.Element)
                    {
                        continue;
                    }
                    string tag = @in.localName();
                    string id = null;
                    if (@in.moveToAttribute("id"))
                    {
                        id = @in.value();
                    }
                    if (String.CompareOrdinal(tag, "presentationContext") == 0)
                    {
                        if (!@in.moveToAttribute("abstractSyntax"))
                        {
                            throw new java.lang.IllegalStateException(
                                "Missing 'abstractSyntax' attribute at line " + @in.line());
                        }
                        string asName = @in.value();
                        // The reused copy and readPC both store the resolved UID of the abstract
                        // syntax.
                        DicomContext.ServiceInfo.PresentationContext presctx = null;
                        // A known id reuses an earlier context; an unknown or missing id makes
                        // readPC parse this element's children.
                        if (id != null)
                        {
                            presctx = contexts.get(id) as
                                DicomContext.ServiceInfo.PresentationContext;
                        }
                        if (presctx == null)
                        {
                            presctx = readPC(asName, service);
                            // Only newly parsed contexts are stored under the id.
                            if (id != null)
                            {
                                contexts.put(id, presctx);
                            }
                        }
                        else
                        {
                            // A reused context takes the abstract syntax named on this element
                            // together with the earlier context's transfer syntaxes and role
                            // reversal flag. Example: id pc1 first declared for syntax X with
                            // transfer syntaxes t1 and t2, then referenced for syntax Y, yields a
                            // second context for Y with t1 and t2.
                            string asUID = (string)abs.get(asName);
                            if (asUID == null)
                            {
                                asUID = StandardSOPClasses.lookup(asName);
                            }
                            service.addPresContext(
                                new DicomContext.ServiceInfo.PresentationContext(
                                asUID, presctx.ts, presctx.roleReversalSupported));
                        }
                    }
                    else if (String.CompareOrdinal(tag, "param") == 0)
                    {
                        if (!@in.moveToAttribute("name"))
                        {
                            throw new java.lang.IllegalStateException(
                                "Missing param's 'name' attribute at line " + @in.line());
                        }
                        string pname = @in.value();
                        // The param's text content becomes the service parameter value.
                        @in.moveToContent();
                        if (String.CompareOrdinal(pname, "AETitle") == 0)
                        {
                            service.addParam(pname, @in.readString());
                        }
                        else
                        {
                            service.addParam(pname, @in.readString());
                        }
                    }
                }
            }

            /// <summary>
            /// Builds one presentation context from the current element's children and adds it to
            /// service. The abstract syntax name must resolve through the declared names or the
            /// standard table before any child is read; each transferSyntax child is resolved the
            /// same way and added in document order.
            /// </summary>
            [JavaThrownExceptions("1;java/io/IOException;")]
            private DicomContext.ServiceInfo.PresentationContext readPC(
                string @as,
                DicomContext.ServiceInfo service)
            {
                // This local list shadows the field of the same name; the name table is reached
                // through this.tss below.
                ArrayList tss = new ArrayList();
                bool roleReversalSupported = false;
                string asUID = (string)abs.get(@as);
                if (asUID == null)
                {
                    asUID = StandardSOPClasses.lookup(@as);
                }
                if (asUID == null)
                {
                    throw new java.lang.IllegalStateException(
                        "Unknown abstract syntax at line " + @in.line());
                }
                // Ends at the first end tag node, taken as the end of the presentationContext
                // element.
                while (@in.read())
                {
                    if (@in.nodeType() == XmlNodeType.EndElement)
                    {
                        break;
                    }
                    if (@in.nodeType() != XmlNodeType.Element)
                    {

                    }
                    else if (String.CompareOrdinal(@in.localName(), "transferSyntax")
                             == 0)
                    {
                        if (!@in.moveToAttribute("name"))
                        {
                            throw new java.lang.IllegalStateException(
                                "Missing 'name' attribute at line " + @in.line());
                        }
                        string tsName = @in.value();
                        string tsUID = (string)this.tss.get(tsName);
                        if (tsUID == null)
                        {
                            tsUID = StandardTransferSyntaxUID.lookup(tsName);
                        }
                        if (tsUID == null)
                        {
                            throw new java.lang.IllegalStateException(
                                "Unknown transfer syntax at line " + @in.line());
                        }
                        tss.add(tsUID);
                    }
                    else if (String.CompareOrdinal(@in.localName(), "role_reversal")
                             == 0)
                    {
                        // Compared case-insensitively: "TRUE" or "True" enables role reversal, any
                        // other value disables it, and a missing value attribute leaves the flag
                        // unchanged; with several role_reversal children the last one carrying a
                        // value wins.
                        if (@in.moveToAttribute("value"))
                        {
                            roleReversalSupported = String.CompareOrdinal(
                                @in.value().ToLower(), "true") == 0;
                        }
                    }
                }
                // The presized array lets toArray fill and return it as string[]; a context with
                // no transferSyntax children gets an empty array.
                string[] tsArray = new string[tss.size()];
                DicomContext.ServiceInfo.PresentationContext presctx
                    = new DicomContext.ServiceInfo.PresentationContext(
                    asUID, (string[])tss.toArray(tsArray),
                    roleReversalSupported);
                service.addPresContext(presctx);
                return presctx;
            }
        }
        /// <summary>
        /// Writes a DicomContext as XML using the element and attribute names that
        /// ServiceInfoReader reads: applications, then abstract and transfer syntax declarations,
        /// then services with their params and presentation contexts.
        /// </summary>
        [JavaFlags(42)]
        private class ServiceInfoWriter
        {
            private XmlWriter xmlFileWriter;
            private DicomContext dicomContext;
            /// <summary>
            /// Distinct abstract syntax UIDs across all services in first-seen order, filled by
            /// filterAbstractAndTransferSyntaxes.
            /// </summary>
            private ArrayList abstractSyntaxList = new ArrayList();
            /// <summary>
            /// Distinct transfer syntax UIDs across all services in first-seen order.
            /// </summary>
            private ArrayList transferSyntaxList = new ArrayList();

            /// <summary>
            /// Writes the whole document only when both arguments are non-null; otherwise returns
            /// without output and without closing writer.
            /// </summary>
            [JavaThrownExceptions("1;java/io/IOException;")]
            public virtual void write(
                DicomContext context,
                Writer writer)
            {
                if ((context != null) && (writer != null))
                {
                    this.dicomContext = context;
                    this.xmlFileWriter = new lornevia.xml.XmlWriter(writer);
                    this.xmlFileWriter.writeStartDocument();
                    this.xmlFileWriter.writeStartElement("ServiceList");
                    this.xmlFileWriter.writeAttributeString(
                        "name", this.dicomContext.name);
                    // Order matters: the filter pass must fill the syntax lists before
                    // addAbstractSyntaxes and addTransferSyntaxes iterate them, and addServices
                    // clears those lists, so it comes last.
                    this.addApplicationEntities();
                    this.filterAbstractAndTransferSyntaxes();
                    this.addAbstractSyntaxes();
                    this.addTransferSyntaxes();
                    this.addServices();
                    this.xmlFileWriter.writeEndElement();
                    this.xmlFileWriter.writeEndDocument();
                    // Both the XML writer and the caller's writer are closed, so writer cannot be
                    // used after this call.
                    this.xmlFileWriter.close();
                    writer.close();
                }
            }

            [JavaThrownExceptions("1;java/io/IOException;")]
            private void addApplicationEntities()
            {
                Iterator appEnum = dicomContext.getAEs().iterator();
                while (appEnum.hasNext())
                {
                    DicomContext.AEInfo currentApp
                        = (DicomContext.AEInfo)appEnum.next();
                    xmlFileWriter.writeStartElement("application");
                    xmlFileWriter.writeAttributeString(
                        "name", currentApp.aeTitle);
                    xmlFileWriter.writeAttributeString(
                        "presAddress", currentApp.presAddress);
                    xmlFileWriter.writeEndElement();
                }
            }

            /// <summary>
            /// Each abstractSyntax element pairs the standard SOP class name with the UID, which
            /// lets the reader map that name back to this UID.
            /// </summary>
            [JavaThrownExceptions("1;java/io/IOException;")]
            private void addAbstractSyntaxes()
            {
                Iterator abs
                    = abstractSyntaxList.iterator();
                while (abs.hasNext())
                {
                    string uid = (string)abs.next();
                    xmlFileWriter.writeStartElement("abstractSyntax");
                    xmlFileWriter.writeAttributeString(
                        "name", StandardSOPClasses.getName(uid));
                    xmlFileWriter.writeAttributeString("uid", uid);
                    xmlFileWriter.writeEndElement();
                }
            }

            [JavaThrownExceptions("1;java/io/IOException;")]
            private void addTransferSyntaxes()
            {
                Iterator transSynEnum
                    = transferSyntaxList.iterator();
                while (transSynEnum.hasNext())
                {
                    string uid = (string)transSynEnum.next();
                    xmlFileWriter.writeStartElement("transferSyntax");
                    // Only standard transfer syntaxes get name and uid attributes; any other UID
                    // produces a transferSyntax element without attributes.
                    if (StandardTransferSyntaxUID.isValid(uid))
                    {
                        xmlFileWriter.writeAttributeString(
                            "name",
                            StandardTransferSyntaxUID.getName(uid));
                        xmlFileWriter.writeAttributeString("uid", uid);
                    }
                    xmlFileWriter.writeEndElement();
                }
            }

            [JavaThrownExceptions("1;java/io/IOException;")]
            private void addServices()
            {
                // The syntax lists have already been written, so they are cleared here; nothing
                // below uses them.
                this.abstractSyntaxList.clear();
                this.transferSyntaxList.clear();
                Iterator servEnum
                    = dicomContext.getMessagingServices().iterator();
                while (servEnum.hasNext())
                {
                    DicomContext.ServiceInfo currentService
                        = (DicomContext.ServiceInfo)servEnum.next();
                    this.xmlFileWriter.writeStartElement("service");
                    this.xmlFileWriter.writeAttributeString(
                        "name", currentService.name);
                    // Every parameter, AETitle included, is written as a param element with its
                    // value as text, which readService reads back into the same parameter.
                    Iterator paramKeyEnum =
                        currentService.getParamList().iterator();
                    while (paramKeyEnum.hasNext())
                    {
                        string paramName = (string)paramKeyEnum.next();
                        this.xmlFileWriter.writeStartElement("param");
                        this.xmlFileWriter.writeAttributeString(
                            "name", paramName);
                        this.xmlFileWriter.writeString((string)(

                            currentService).getParam(paramName));
                        this.xmlFileWriter.writeEndElement();
                    }
                    Iterator pcsEnum
                        = currentService.getPresContexts().iterator();
                    while (pcsEnum.hasNext())
                    {
                        DicomContext.ServiceInfo.PresentationContext pc = (
                            DicomContext.ServiceInfo.PresentationContext)
                            pcsEnum.next();
                        this.xmlFileWriter.writeStartElement(
                            "presentationContext");
                        // Presentation contexts and their transfer syntaxes are written by
                        // standard name, not UID; the reader resolves them through the declared
                        // names or the standard tables.
                        this.xmlFileWriter.writeAttributeString(
                            "abstractSyntax",
                            StandardSOPClasses.getName(pc.abstractSyntax));
                        for (int i = 0; i <= pc.ts.Length - 1; i++)
                        {
                            string ts = pc.ts[i];
                            this.xmlFileWriter.writeStartElement(
                                "transferSyntax");
                            this.xmlFileWriter.writeAttributeString(
                                "name",
                                StandardTransferSyntaxUID.getName(ts));
                            this.xmlFileWriter.writeEndElement();
                        }
                        this.xmlFileWriter.writeEndElement();
                    }
                    this.xmlFileWriter.writeEndElement();
                }
            }

            /// <summary>
            /// Collects the distinct abstract and transfer syntax UIDs of all presentation contexts
            /// in every service, keeping first-seen order. Example: contexts (A, [t1, t2]) and (A,
            /// [t2, t3]) give abstract list [A] and transfer list [t1, t2, t3].
            /// </summary>
            private void filterAbstractAndTransferSyntaxes()
            {
                this.abstractSyntaxList.clear();
                this.transferSyntaxList.clear();
                Iterator servEnum = dicomContext.getMessagingServices().iterator();
                while (servEnum.hasNext())
                {
                    DicomContext.ServiceInfo currService
                        = (DicomContext.ServiceInfo)servEnum.next();
                    Iterator presenctxEnum = currService.getPresContexts().iterator();
                    while (presenctxEnum.hasNext())
                    {
                        DicomContext.ServiceInfo.PresentationContext currPc
                            = (DicomContext.ServiceInfo.PresentationContext)
                            presenctxEnum.next();
                        // contains is a linear search, so this pass grows quadratically with the
                        // number of distinct UIDs.
                        if (!this.abstractSyntaxList.contains(
                            currPc.abstractSyntax))
                        {
                            this.abstractSyntaxList.add(
                                currPc.abstractSyntax);
                        }
                        for (int i = 0; i <= currPc.ts.Length - 1; i++)
                        {
                            string ts = currPc.ts[i];
                            if (!this.transferSyntaxList.contains(ts))
                            {
                                this.transferSyntaxList.add(ts);
                            }
                        }
                    }
                }
            }

            [JavaFlags(2)]
            public ServiceInfoWriter()
            {
            }
        }
    }
}
