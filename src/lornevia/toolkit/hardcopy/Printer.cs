using System;
using System.Runtime.CompilerServices;
using lornevia.toolkit.utility;
using lornevia.util;

namespace lornevia.toolkit.hardcopy {
  /// <summary>
  /// A Printer is a service provider that can produce a hardcopy output on a device. A printer is normally 
  /// a physical device (as used in the traditional sense of 'hardcopy') but other printer types may also 
  /// be supported by a hardcopy service, such as printing to disk.
  /// </summary>
  ///
  /// This class represents a logical printer only - it may or may not correspond to a valid physical 
  /// printing device being connected. An instance of this class is used to interact with the underlying 
  /// printing device at the protocol level, as defined by the hardcopy device service. This class does 
  /// not describe the physical printing device being used, such as the make, model or screen resolution, since
  /// this information can only be obtained by opening a connection to the hardcopy server and querying
  /// each available printer using the methods in this class.
  /// 
  public partial class Printer {
    ///
    /// This class represents the dynamic state of a printer object. Printers that are not alive are inactive
    /// until they are marked as alive.
    /// 
    public class Status : Ordinal {
      /// <summary>
      /// Each Status registers itself here in declaration order, so lookup maps a wire value to a
      /// Status only while that order matches the server's numbering; inserting or reordering
      /// constants shifts every value after them.
      /// </summary>
      private static java.util.Vector ordinals = new java.util.Vector();

      /// On connection to the printer server, all printers are marked as alive. If a printer dies,
      /// this notification is sent by the server and the status of the printer is affected accordingly.
      /// In addition, printers that are not alive cannot be used, so jobs queued for that printer
      /// will be suspended until it is alive again.
      public readonly static Printer.Status NotAlive = new Printer.Status("NotAlive");
      public readonly static Printer.Status Alive = new Printer.Status("Alive");
      public readonly static Printer.Status Formatting = new Printer.Status("Formatting");
      public readonly static Printer.Status ErrorSuspend = new Printer.Status("ErrorSuspend");
      public readonly static Printer.Status UserSuspend = new Printer.Status("UserSuspend");
      public readonly static Printer.Status Busy = new Printer.Status("Busy");
      public readonly static Printer.Status Unknown = new Printer.Status("Unknown");

      /// <summary>
      /// No explicit value is passed, so Ordinal assigns the value from the registration order in
      /// the shared ordinals vector.
      /// </summary>
      private Status(string name) : base(name, ordinals) {
      }

      /// <summary>
      /// Maps a status integer read from the wire back to one of the constants above.
      /// </summary>
      public static Printer.Status lookup(int value) {
        return (Printer.Status)Ordinal.lookup(value, ordinals);
      }
    }

    ///
    /// This class represents the various types of printer that can be defined.
    /// 
    public class PrinterType : Ordinal {
      /// <summary>
      /// Kept separate from the Status and Monitor vectors so that each ordinal type has its own
      /// value space.
      /// </summary>
      private static java.util.Vector ordinals = new java.util.Vector();

      /// A printer of this type is undefined or unknown.
      public readonly static Printer.PrinterType Null = new Printer.PrinterType("Null", IPR_PT_NULL);
      /// A printer of this type writes its output to a disk file.
      public readonly static Printer.PrinterType Disk = new Printer.PrinterType("Disk", IPR_PT_DISK);
      /// A printer of this type is a DICOM hardcopy printer.
      public readonly static Printer.PrinterType DICOM = new Printer.PrinterType("DICOM", IPR_PT_DICOM);
      /// A printer of this type is a Windows GDI printer.
      public readonly static Printer.PrinterType GDI = new Printer.PrinterType("GDI", IPR_PT_GDI);

      /// <summary>
      /// Unlike Status, each printer type carries an explicit protocol value, so declaration order
      /// does not affect lookup.
      /// </summary>
      private PrinterType(string name, int value) : base(name, value, ordinals) {
      }

      /// 
      /// Determine if the given value is a valid printer type.
      public static Printer.PrinterType lookup(int value) {
        return (Printer.PrinterType)Ordinal.lookup(value, ordinals);
      }
    }

    /// <summary>
    /// Printer type codes of the hardcopy server.
    /// </summary>
    internal const int IPR_PT_NULL = 0;
    internal const int IPR_PT_DISK = 1;
    internal const int IPR_PT_DICOM = 2;
    internal const int IPR_PT_GDI = 3;
    /// <summary>
    /// Monitor types carried in printer events; each is the message type of its event, which is
    /// the key the event is dispatched under.
    /// </summary>
    internal const int IPR_TYPE_MONITOR_FINISH = HCFO_MFINISH;
    internal const int IPR_TYPE_MONITOR_ERROR = HCFO_MERROR;
    internal const int IPR_TYPE_MONITOR_STATUS = HCFO_MSTAT;
    internal const int IPR_TYPE_MONITOR_OPERATOR = HCFO_MOPERATOR;

    //
    //  Limits used while waiting for the server to assign an atom
    //
    private const int FAILSAFE = 30000;
    /// <summary>
    /// The atom wait polls in steps of PACE milliseconds up to FAILSAFE milliseconds in total, so
    /// 30000 / 50 gives at most 600 waits before atom() gives up and returns 0.
    /// </summary>
    private const int PACE = 50;
    /// <summary>
    /// Passed to every connection wait, so the atom poll runs with this value rather than a
    /// per-call setting.
    /// </summary>
    private const bool BLOCKUI = false;

    ///
    /// Common base class for all replies sent via a printer object.
    /// 
    public abstract class Reply : Proxy.Reply {
      /// <summary>
      /// The first integer of a reply is the listener atom that addListener packed into the
      /// request; it is peeked rather than read so the base class still sees the whole message.
      /// </summary>
      protected Reply(Proxy proxy, ReadBuffer message) : base(getPrinter(proxy, Proxy.Reply.peekInt(message, 0)), proxy, message) {
      }

      /// <summary>
      /// Finds the printer that addListener stored under this listener atom; when no entry exists
      /// the reply is built with a null printer.
      /// </summary>
      private static Printer getPrinter(Proxy fmt, int id) {
        string key = fmt.getAssociation().createKey(printerListener, id);
        return (Printer)fmt.getAssociation().get(key);
      }
    }

    ///
    /// An instance of this class is generated on receiving a printer list response from the 
    /// server.
    /// 
    public class PrinterListReply : Proxy.Reply {
      /// The printer objects that were announced by the server in response to a printer list
      /// request.
      public readonly Printer[] printers;

      /// <summary>
      /// Message layout: a leading integer that is skipped, then a count, then count printer
      /// records read one after another from the same buffer.
      /// </summary>
      public PrinterListReply(Proxy source, ReadBuffer message) : base(source, message) {
        message.skipInt();
        int count = message.getInt();
        int index = 0;
        // A negative count from the wire is rejected before any allocation; a count of 0 yields an
        // empty array.
        if (count < 0) {
          throw new java.lang.NegativeArraySizeException();
        }
        printers = new Printer[count];
        for (; index < count; index++) {
          // Each Printer constructor consumes its own record, including alignment padding, so the
          // next record starts at the right offset; every printer also sends its own atom query.
          printers[index] = new Printer((Formatter)source, message);
        }
      }
    }

    ///
    /// An ordinal type representing the current state of a printer.
    /// 
    public sealed class Monitor : Ordinal {
      /// <summary>
      /// Monitor values come from the IPR_TYPE_MONITOR constants, and constructEvent tells event
      /// kinds apart by reference comparison against these instances.
      /// </summary>
      private static java.util.Vector ordinals = new java.util.Vector();

      public readonly static Printer.Monitor Finish = new Printer.Monitor("Finish", IPR_TYPE_MONITOR_FINISH);
      public readonly static Printer.Monitor Error = new Printer.Monitor("Error", IPR_TYPE_MONITOR_ERROR);
      public readonly static Printer.Monitor Status = new Printer.Monitor("Status", IPR_TYPE_MONITOR_STATUS);
      public readonly static Printer.Monitor Operator = new Printer.Monitor("Operator", IPR_TYPE_MONITOR_OPERATOR);

      private Monitor(string name, int value) : base(name, value, ordinals) {
      }

      public static Printer.Monitor lookup(int value) {
        return (Printer.Monitor)Ordinal.lookup(value, ordinals);
      }
    }

    ///
    /// A generic printer status event.
    /// 
    public class Event : Proxy.Event {
      /// The type of this event.
      public readonly Printer.Monitor type;

      /// <summary>
      /// Reads the monitor type and atom fields in order so that subclasses begin reading at their
      /// own payload; the atom value itself is not used here.
      /// </summary>
      public Event(Printer prn, Proxy proxy, ReadBuffer message) : base((object)prn ?? proxy, proxy, message) {
        type = Printer.Monitor.lookup(message.getInt());
        int atom = message.getInt();
        // waits until the printer has been registered under its atom
        if (prn != null) {
          prn.atom();
        }
      }

      /// <summary>
      /// The event source is the printer passed to the constructor, which may be null if no printer
      /// was registered under the event's atom.
      /// </summary>
      public virtual Printer getPrinter() {
        return source as Printer;
      }

      /// <summary>
      /// Reads the atom at byte offset 20 without advancing, so constructEvent can find the printer
      /// before the event is parsed.
      /// </summary>
      public static int peekAtom(ReadBuffer message) {
        return message.peekInt(20);
      }

      /// <summary>
      /// Reads the monitor type at byte offset 16, just before the atom, without advancing the
      /// buffer.
      /// </summary>
      public static Printer.Monitor peekType(ReadBuffer message) {
        return Printer.Monitor.lookup(message.peekInt(16));
      }
    }

    ///
    /// A printer finish event, indicating that a printer has finished the given job.
    /// 
    public sealed class FinishEvent : Printer.Event {
      /// The id of the job that finished.
      public readonly int jobid;

      /// <summary>
      /// The job id follows the common event header that the base constructor has already consumed.
      /// </summary>
      public FinishEvent(Printer prn, Proxy proxy, ReadBuffer message) : base(prn, proxy, message) {
        jobid = message.getInt();
      }
    }

    ///
    /// A printer error event, indicating that a printer has failed while performing a job.
    /// 
    public sealed class ErrorEvent : Printer.Event {
      /// A description of the error that resulted in the event.
      public readonly string message;

      /// <summary>
      /// The parameter named message hides the field, so this.message is needed to store the
      /// string.
      /// </summary>
      public ErrorEvent(Printer prn, Proxy proxy, ReadBuffer message) : base(prn, proxy, message) {
        this.message = message.getString();
      }
    }

    ///
    /// An operator event, describing the details of an operator intervention required before a 
    /// printer can continue.
    /// 
    public sealed class OperatorEvent : Printer.Event {
      /// A description of the type of operator intervention required.
      public readonly string message;

      public OperatorEvent(Printer prn, Proxy proxy, ReadBuffer message) : base(prn, proxy, message) {
        this.message = message.getString();
      }
    }

    ///
    /// A printer status update event, describing any change to the printer's status.
    /// 
    public sealed class StatusEvent : Printer.Event {
      /// A description of the new printer status.
      public readonly string message;

      public StatusEvent(Printer prn, Proxy proxy, ReadBuffer message) : base(prn, proxy, message) {
        this.message = message.getString();
      }
    }

    ///
    /// A holder for media reply state - used to aggregate all the types, sizes and formats that may
    /// be reported by each printer type.
    /// 
    public class MediaReply : Proxy.Listener, Proxy.Message {
      /// <summary>
      /// Collects every media format for one printer by walking types, then sizes per type, then
      /// formats per size, and reports to the outer listener once when all replies are in.
      /// </summary>
      public readonly Printer prn;
      private readonly Proxy.Listener outer;
      public readonly object token;
      /// <summary>
      /// Counts the requests still unanswered; it rises before each request is sent and falls once
      /// per reply.
      /// </summary>
      private int outstanding;
      private java.util.Vector formats = new java.util.Vector();
      private static readonly string[] empty = new string[0];

      public MediaReply(Printer prn, Proxy.Listener outer, object token) {
        this.outer = outer;
        this.token = token;
        this.prn = prn;
        outstanding = 0;
      }

      /// <summary>
      /// The increment comes before sending so that outstanding cannot reach zero while the type
      /// query is still pending.
      /// </summary>
      public virtual void query() {
        outstanding++;
        prn.queryMediaTypes(this, null);
      }

      /// <summary>
      /// Each reply first pays off its own request, then adds one for every follow-up query it
      /// starts. For example, 2 types with 3 sizes each makes 1 + 2 + 6 = 9 requests before
      /// completion.
      /// </summary>
      public virtual void occurred(Proxy.Message m) {
        int i;
        outstanding--;
        if (m is Printer.MediaTypesReply) {
          Printer.MediaTypesReply types = (Printer.MediaTypesReply)m;
          for (i = 0; i < types.media.Length; i++) {
            outstanding++;
            prn.queryMediaSizes(this, null, types.media[i]);
          }
        } else if (m is Printer.MediaSizesReply) {
          Printer.MediaSizesReply sizes = (Printer.MediaSizesReply)m;
          for (i = 0; i < sizes.sizes.Length; i++) {
            outstanding++;
            prn.queryMediaFormats(this, null, sizes.type, sizes.sizes[i]);
          }
        } else if (m is Printer.MediaFormatsReply) {
          // Only format replies are kept; the getters below rebuild the type and size lists from
          // these stored replies.
          formats.add(m);
        }
        // If the type list is empty, the count falls to zero on the first reply and the outer
        // listener is told at once with no formats collected.
        if (outstanding == 0) {
          outer.occurred(this);
        }
      }

      /// <summary>
      /// Gives the distinct media types in the order their format replies arrived; types with no
      /// size or format reply do not appear.
      /// </summary>
      public virtual string[] getTypes() {
        java.util.Vector types = new java.util.Vector();
        int i;
        Printer.MediaFormatsReply reply;
        for (i = 0; i < this.formats.size(); i++) {
          reply = (Printer.MediaFormatsReply)this.formats.get(i);
          if (types.contains(reply.type)) {
            continue;
          }
          types.addElement(reply.type);
        }
        // The empty array only fixes the element type of the result; a longer list gets a new
        // array.
        return (string[])types.toArray(empty);
      }

      /// <summary>
      /// Gives the distinct sizes for one type, using string equality on the type name.
      /// </summary>
      public virtual string[] getSizes(string type) {
        java.util.Vector sizes = new java.util.Vector();
        int i;
        Printer.MediaFormatsReply reply;
        for (i = 0; i < this.formats.size(); i++) {
          reply = (Printer.MediaFormatsReply)this.formats.get(i);
          if (reply.type.Equals(type)) {
            if (sizes.contains(reply.size)) {
              continue;
            }
            sizes.addElement(reply.size);
          }
        }
        return (string[])sizes.toArray(empty);
      }

      /// <summary>
      /// Joins the format lists of every stored reply for this type and size, so duplicates across
      /// replies are kept.
      /// </summary>
      public virtual string[] getFormats(string type, string size) {
        java.util.Vector all = new java.util.Vector();
        int i;
        Printer.MediaFormatsReply reply;
        int j;
        for (i = 0; i < this.formats.size(); i++) {
          reply = (Printer.MediaFormatsReply)this.formats.get(i);
          if (reply.type.Equals(type) && reply.size.Equals(size)) {
            for (j = 0; j < reply.formats.Length; j++) {
              all.addElement(reply.formats[j]);
            }
          }
        }
        return (string[])all.toArray(empty);
      }
    }

    /// 
    /// Atomic integer identifying this printer on the server.
    /// 
    internal int atomId;

    /// 
    /// Standard read only fields describing this printer object.
    ///
    public readonly string name;
    public readonly int type;
    public readonly Printer.Status status;
    private readonly Formatter fmt;
    private readonly AsyncResult.Listener registrar;

    /// <summary>
    /// Reads one printer record in wire order: type, status, name, then padding to a 4-byte
    /// boundary, so a following record in the same buffer starts aligned.
    /// </summary>
    public Printer(Formatter fmt, ReadBuffer message) {
      // The registrar has to exist before the atom query is sent, since that query's completion
      // hands the result to it.
      registrar = new Printer.AtomRegistrar(this);
      this.atomId = 0;
      this.fmt = fmt;
      type = message.getInt();
      status = Printer.Status.lookup(message.getInt());
      name = message.getString();
      message.align(4);
      // The atom comes back asynchronously; until register runs, atomId stays 0 and atom() has to
      // wait for it.
      fmt.connection.queryAtom(name, true).notify(registrar);
    }

    // associate atoms with printer objects
    internal sealed class AtomRegistrar : AsyncResult.Listener {
      private Printer printer;

      public AtomRegistrar(Printer printer) {
        this.printer = printer;
      }

      /// <summary>
      /// Runs when the atom query completes and stores the server atom so events for this printer
      /// can be routed to it.
      /// </summary>
      public void completed(AsyncResult ar) {
        Connection.Atom atom = (Connection.Atom)ar.state();
        this.printer.register(atom.atom);
      }
    }

    /// <summary>
    /// Association key prefix for printers looked up by server atom; the atom is appended to it.
    /// </summary>
    internal const string PRINTER = "..oereserved.hardcopy.printer.";
    /// <summary>
    /// Association key prefix for printers looked up by the listener atom carried in replies.
    /// </summary>
    internal const string printerListener = "..oereserved.listener.printer.";
    internal const int HCFO_SUSPEND = 523;
    internal const int HCFO_RESUME = 524;
    internal const int HCFO_QLIST = 521;
    internal const int HCFO_PLIST = 801;
    internal const int HCFO_QFORMATS = 525;
    internal const int HCFO_FLIST = 807;
    internal const int HCFO_MFINISH = 803;
    internal const int HCFO_MERROR = 804;
    internal const int HCFO_MOPERATOR = 805;
    internal const int HCFO_MSTAT = 806;
    internal const int HCFO_QINFO = 526;
    internal const int HCFO_INFO = 808;
    internal const int HCFO_QSTATUS = 530;
    internal const int HCFO_PSTATUS = 812;
    internal const int HCFO_QMEDIUMTYPES = 527;
    internal const int HCFO_MEDIUMTYPELIST = 809;
    /// <summary>
    /// Keeps the media type of a pending sizes or formats query under its listener atom.
    /// </summary>
    internal const string MEDIA_TYPE = "..oereserved.printer.media.type.";
    internal const int HCFO_QMEDIUMSIZES = 528;
    internal const int HCFO_MEDIUMSIZELIST = 810;
    /// <summary>
    /// Keeps the media size of a pending formats query under its listener atom.
    /// </summary>
    internal const string MEDIA_SIZE = "..oereserved.printer.media.size.";
    internal const int HCFO_QMEDIUMFORMATS = 529;
    internal const int HCFO_MEDIUMFORMATLIST = 811;
    internal const int HCFO_QFRAME = 522;
    internal const int HCFO_FRAME = 802;
    internal const int HCFO_QMEDIUMINFO = 533;
    internal const int HCFO_MEDIUMINFO = 813;

    /// 
    /// Register this printer locally and on the server.
    /// 
    /// server-generated atomic integer identifier for this printer
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void register(int atom) {
      this.atomId = atom;
      fmt.connection.getAssociation().put(new java.lang.StringBuffer().append(PRINTER).append(atom).ToString(), this);
    }

    /// 
    /// Obtain a printer object from its atom identifier.
    /// 
    /// service connection used to locate the printer
    /// atomic integer identifier for the printer
    /// previously registered printer object
    private static Printer lookup(Connection connection, int atom) {
      // Returns null if no printer has registered under this atom yet.
      return (Printer)connection.getAssociation().get(new java.lang.StringBuffer().append(PRINTER).append(atom).ToString());
    }

    /// 
    /// Construct a reply object of the appropriate subclass for the given message type.
    /// 
    /// formatter that initiated the message
    /// message type
    /// message carrying the details of the reply
    /// a subclass of <code>Reply</code>
    public static Proxy.Reply constructReply(Formatter fmt, int type, ReadBuffer message) {
      // Picks the reply class by message type; any type not listed gives null.
      int messageType = type;
      if (messageType == HCFO_PLIST) {
        return new Printer.PrinterListReply(fmt, message);
      } else if (messageType == HCFO_FLIST) {
        return new Printer.FormatReply(fmt, message);
      } else if (messageType == HCFO_INFO) {
        return new Printer.InfoReply(fmt, message);
      } else if (messageType == HCFO_PSTATUS) {
        return new Printer.StatusReply(fmt, message);
      } else if (messageType == HCFO_MEDIUMTYPELIST) {
        return new Printer.MediaTypesReply(fmt, message);
      } else if (messageType == HCFO_MEDIUMSIZELIST) {
        return new Printer.MediaSizesReply(fmt, message);
      } else if (messageType == HCFO_MEDIUMFORMATLIST) {
        return new Printer.MediaFormatsReply(fmt, message);
      } else if (messageType == HCFO_FRAME) {
        return new Printer.FrameReply(fmt, message);
      } else if (messageType == HCFO_MEDIUMINFO) {
        return new Printer.MediumInfoReply(fmt, message);
      } else {
        return null;
      }
    }

    /// 
    /// Associate this printer object with the given event listener. This prevents the
    /// listener from being garbage collected while this printer is alive.
    /// 
    /// the listener to associate with this printer
    /// a token identifying the listener
    /// the unique integer key associated with this printer 
    private int addListener(Proxy.Listener listener, object token) {
      // The listener atom is packed into the outgoing request and returned by the server, which
      // lets Reply find this printer again.
      int atom = fmt.addPrinterListener(listener, token);
      string key = fmt.getAssociation().createKey(printerListener, atom);
      fmt.getAssociation().put(key, this);
      return atom;
    }

    ///
    /// Return the hardcopy server connection used to establish communication with this printer. All
    /// communication between the client and a printer are conducted through this connection.
    /// @return the hardcopy connection associated with this printer.
    /// 
    public virtual HardcopyConnection connection() {
      return (HardcopyConnection)fmt.connection;
    }

    ///
    /// Create a job that may used to initiate a print job on this printer. 
    /// @param options a set of options used to create the job.
    /// @return A newly constructed job object.
    /// @see Job
    /// 
    public virtual Job createJob(Job.Options options) {
      return Job.newInstance((HardcopyConnection)fmt.connection, options);
    }

    /// 
    /// Block to obtain an atomic integer key for this printer. This function will execute
    /// until an atomic integer is obtained or a timeout occurs.
    /// 
    /// the atom assigned to this printer by the server, or 0 on timeout
    public virtual int atom() {
      // Blocks until register has run; a printer whose atom was already set returns without
      // waiting.
      if (this.atomId == 0) {
        int i;
        // Stops as soon as atomId is set, or after FAILSAFE milliseconds, and in that case 0 is
        // returned.
        for (i = 0; (i < FAILSAFE) && (this.atomId == 0); i += PACE) {
          fmt.connection.wait(PACE, BLOCKUI);
        }
      }
      return this.atomId;
    }

    /// 
    /// Send a request to suspend all printing on this printer.
    /// 
    public virtual void suspend() {
      // Printers are named on the wire by name rather than by atom, so suspend does not depend on
      // the atom having arrived.
      new Formatter.Specific(this.fmt, HCFO_SUSPEND).pack(name).send();
    }

    /// 
    /// Send a request to resume printing on this printer.
    /// 
    public virtual void resume() {
      new Formatter.Specific(this.fmt, HCFO_RESUME).pack(name).send();
    }

    /// 
    /// Send a request to the hardcopy server for a list of printers that may be
    /// attached.
    ///
    /// <p>
    /// When the server's reply is available, the listener will be presented 
    /// with an instance of <code>PrinterListReply</code>, which will describe
    /// the list of printers that are currently valid as well as
    /// other data important to the device-dependent formatter.
    /// </p>
    /// @param service The server connection to use for the query.
    /// @param listener To receive the reply to the query.
    /// @param token A token to determine where the reply should be routed.
    /// @see PrinterListReply
    /// 
    public static void queryPrinters(HardcopyConnection service, Proxy.Listener listener, object token) {
      Formatter formatter = Formatter.getInstance(service);
      // The listener atom is created by the formatter itself because no Printer exists yet to
      // associate it with.
      new Formatter.Specific(formatter, HCFO_QLIST).pack(formatter.addPrinterListener(listener, token)).send();
    }

    /// 
    /// Send a request to the hardcopy server for a list of printers that may be
    /// attached.
    ///
    /// <p> 
    /// When the server's reply is available, the reply will located in the
    /// returned asynchronous reply object.
    /// </p>
    /// @param service The server connection to use for the query.
    /// @param token A token to determine where the reply should be routed.
    /// @return The asynchronous result object to capture the reply to this query when it is generated.
    /// @see PrinterListReply
    /// 
    public static AsyncResult queryPrinters(HardcopyConnection service, object token) {
      AsyncReply reply = new AsyncReply(service);
      queryPrinters(service, reply, token);
      return reply;
    }

    /// 
    /// Send a request to the hardcopy server for a list of media formats supported by this printer.
    ///
    /// <p>
    /// When the server's reply is available, the listener will be presented 
    /// with an instance of <code>FormatReply</code>, which will describe
    /// which media formats this printer supports.
    /// </p>
    /// @param listener a receiver to obtain the reply.
    /// @param token A token to determine where the reply should be routed.
    /// @see FormatReply
    /// 
    public virtual void queryFormatList(Proxy.Listener listener, object token) {
      Printer prn = this;
      new Formatter.Specific(fmt, HCFO_QFORMATS).pack(prn.addListener(listener, token)).pack(name).send();
    }

    /// 
    /// Send a request to the hardcopy server for a list of formats supported by this printer.
    ///
    /// <p>
    /// When the server's reply is available, the return object will contain
    /// the details of the media formats supported by this printer.
    /// </p>
    /// @param token A token to determine where the reply should be routed.
    /// @see FormatReply
    /// 
    public virtual AsyncResult queryFormatList(object token) {
      AsyncReply reply = new AsyncReply(this);
      queryFormatList(reply, token);
      return reply;
    }

    /// 
    /// Construct an event object of the appropriate subclass for the message type.
    /// 
    /// proxy that generated the event message
    /// message type
    /// message carrying the details of the reply
    /// a subclass of <code>Reply</code>
    public static Proxy.Event constructEvent(Proxy proxy, int type, ReadBuffer message) {
      // The printer is found by peeking at the atom and type before any field is read, so the
      // event constructor can still read the whole message.
      Printer prn = Printer.lookup(proxy.connection, Event.peekAtom(message));
      Printer.Monitor monitor = Event.peekType(message);
      // Reference comparison works because each Monitor value exists only once; an unknown value
      // leaves monitor as whatever lookup returns and ends in the error branch.
      if ((object)monitor == Monitor.Finish) {
        return new Printer.FinishEvent(prn, proxy, message);
      } else if ((object)monitor == Monitor.Error) {
        return new Printer.ErrorEvent(prn, proxy, message);
      } else if ((object)monitor == Monitor.Operator) {
        return new Printer.OperatorEvent(prn, proxy, message);
      } else if ((object)monitor == Monitor.Status) {
        return new Printer.StatusEvent(prn, proxy, message);
      } else {
        // Unknown event types are logged as fatal and thrown rather than being dropped.
        string label = new java.lang.StringBuffer().append("unexpected event type: ").append(message.ToString()).ToString();
        (Connection.getLogger()).fatal(label);
        throw new java.lang.IllegalStateException(label);
      }
    }

    /// 
    /// Add a listener to a particular type of printer event message. There is no default type of event -
    /// all events (human operator required, hardware error, finish, and status events) must be monitored if
    /// they are desired.
    /// 
    /// a client to monitor printer event messages
    /// the type of event notification to monitor
    public virtual void addEventListener(Proxy.Listener listener, Printer.Monitor type) {
      fmt.addEventListener(this, type, listener);
    }

    /// 
    /// Remove a previously monitored printer event.
    /// 
    /// client previously monitoring events
    /// type of event previously being monitored
    public virtual void removeEventListener(Proxy.Listener listener, Printer.Monitor type) {
      fmt.removeEventListener(this, type, listener);
    }

    /// 
    /// Submit a request to query for the information associated with this printer.
    /// 
    /// notified when the reply is available.
    /// a token that determines where replies are routed
    public virtual void queryInfo(Proxy.Listener listener, object token) {
      Printer prn = this;
      new Formatter.Specific(fmt, HCFO_QINFO).pack(prn.addListener(listener, token)).pack(name).send();
    }

    /// 
    /// Submit a request to query for the informatio associated with this printer.
    /// 
    /// a token that determines where replies are routed
    /// the asynchronous result of any reply.
    public virtual AsyncResult queryInfo(object token) {
      AsyncReply reply = new AsyncReply(this);
      queryInfo(reply, token);
      return reply;
    }

    /// 
    /// Query the status of this printer.
    /// 
    /// the listener to receive the printer status reply
    /// a token determining where replies are routed
    /// @see StatusReply
    public virtual void queryStatus(Proxy.Listener listener, object token) {
      Printer prn = this;
      new Formatter.Specific(fmt, HCFO_QSTATUS).pack(prn.addListener(listener, token)).pack(name).send();
    }

    /// 
    /// Query the status of this printer.
    /// 
    /// a token determining where replies are routed
    /// the reply to this query at some future time
    /// @see StatusReply
    public virtual AsyncResult queryStatus(object token) {
      AsyncReply reply = new AsyncReply(this);
      queryStatus(reply, token);
      return reply;
    }

    /// 
    /// Query for the media types reported by this printer.
    /// 
    /// the listener to receive the media types reply
    /// a token determining where replies are routed
    /// @see MediaTypesReply
    public virtual void queryMediaTypes(Proxy.Listener listener, object token) {
      Printer prn = this;
      new Formatter.Specific(fmt, HCFO_QMEDIUMTYPES).pack(prn.addListener(listener, token)).pack(name).send();
    }

    /// 
    /// Query for the media types supported by this printer.
    /// 
    /// a token determining where replies are routed
    /// the reply to this query at some future time  
    /// @see MediaTypesReply
    public virtual AsyncResult queryMediaTypes(object token) {
      AsyncReply reply = new AsyncReply(this);
      queryMediaTypes(reply, token);
      return reply;
    }

    /// 
    /// Query to find out which media sizes are supported for a specific media type on this printer.
    /// @param listener the listener to receive the media types reply
    /// @param token a token determining where replies are routed
    /// @param type the name of the media type to query for
    /// @see MediaSizesReply
    /// 
    public virtual void queryMediaSizes(Proxy.Listener listener, object token, string type) {
      Printer prn = this;
      int atom = prn.addListener(listener, token);
      // The media type is stored under the listener atom because the sizes reply needs it to
      // report which type its sizes belong to.
      fmt.getAssociation().put(new java.lang.StringBuffer().append(MEDIA_TYPE).append(atom).ToString(), type);
      new Formatter.Specific(fmt, HCFO_QMEDIUMSIZES).pack(atom).pack(name).pack(type).send();
    }

    ///
    /// Submit a query to find out which media sizes are supported by this printer.
    /// @param token a token determining where replies are routed
    /// @param type the name of the media type to query for
    /// @return the reply to this query at some future time
    /// @see MediaSizesReply
    public virtual AsyncResult queryMediaSizes(object token, string type) {
      AsyncReply reply = new AsyncReply(this);
      queryMediaSizes(reply, token, type);
      return reply;
    }

    /// 
    /// Query to find out which media formats are supported on this printer.
    /// @param listener a receiver to obtain the reply
    /// @param token a token determining where replies are routed
    /// @param type the name of the media type to query for
    /// @param size the name of the media size to query for
    /// @see MediaFormatsReply
    /// 
    public virtual void queryMediaFormats(Proxy.Listener listener, object token, string type, string size) {
      Printer prn = this;
      int atom = prn.addListener(listener, token);
      // Both type and size are stored so the formats reply can name the pair it answers.
      fmt.getAssociation().put(new java.lang.StringBuffer().append(MEDIA_TYPE).append(atom).ToString(), type);
      fmt.getAssociation().put(new java.lang.StringBuffer().append(MEDIA_SIZE).append(atom).ToString(), size);
      new Formatter.Specific(fmt, HCFO_QMEDIUMFORMATS).pack(atom).pack(name).pack(type).pack(size).send();
    }

    /// 
    /// Submit a query to find out which media formats are supported by this printer.
    /// @param token a token determining where replies are routed
    /// @param type the name of the media type to query for
    /// @param size the name of the media size to query for
    /// @return the reply to this query at some future time.
    /// @see MediaFormatsReply
    /// 
    public virtual AsyncResult queryMediaFormats(object token, string type, string size) {
      AsyncReply reply = new AsyncReply(this);
      queryMediaFormats(reply, token, type, size);
      return reply;
    }

    /// 
    /// Query for all formats supported on this printer.
    /// 
    /// the listener to receive the media types reply
    /// a token determining where replies are routed
    /// @see MediaReply
    public virtual void queryMedia(Proxy.Listener listener, object token) {
      (new Printer.MediaReply(this, listener, token)).query();
    }

    /// 
    /// Query the information associated with a given frame of a print job.
    /// @param listener To receive the reply to the query.
    /// @param token A token to determine where the reply should be routed.
    /// @param job the job containing the frame
    /// @param frame the frame for which information is desired
    /// @see FrameReply
    /// 
    public virtual void queryFrame(Proxy.Listener listener, object token, Job job, Frame frame) {
      Printer prn = this;
      // The frame query sends job and frame handles rather than the printer name.
      new Formatter.Specific(fmt, HCFO_QFRAME).pack(prn.addListener(listener, token)).pack(job.handle).pack(frame.handle).send();
    }

    /// 
    /// Query the information associated with a given frame of a print job.
    /// @param token a token determining where replies are routed
    /// @param job the job containing the frame
    /// @param frame the frame for which information is desired
    /// @see FrameReply
    /// @return the reply to the query
    /// 
    public virtual AsyncResult queryFrame(object token, Job job, Frame frame) {
      AsyncReply reply = new AsyncReply(this);
      queryFrame(reply, token, job, frame);
      return reply;
    }

    /// 
    /// Query the information associated with the given medium.
    /// @param listener to receive the reply to the query.
    /// @param token a token to determine where the reply should be routed.
    /// @param mediumType the type of the medium
    /// @param mediumSize the size of the medium
    /// @param format Output format
    /// @see MediumInfoReply
    /// 
    public virtual void queryMediumInfo(Proxy.Listener listener, object token, string mediumType, string mediumSize, int format) {
      Printer prn = this;
      // The format code is packed before the printer name, so the field order here does not follow
      // the argument order.
      new Formatter.Specific(fmt, HCFO_QMEDIUMINFO).pack(prn.addListener(listener, token)).pack(format).pack(name).pack(mediumType).pack(mediumSize).send();
    }

    /// 
    /// Query the information associated with the given medium.
    /// @param token a token to determine where the reply should be routed
    /// @param mediumType the type of the medium
    /// @param mediumSize the size of the medium
    /// @param format Output format
    /// @return Reply to the query
    /// @see MediumInfoReply
    /// 
    public virtual AsyncResult queryMediumInfo(object token, string mediumType, string mediumSize, int format) {
      AsyncReply reply = new AsyncReply(this);
      queryMediumInfo(reply, token, mediumType, mediumSize, format);
      return reply;
    }
  }
}
