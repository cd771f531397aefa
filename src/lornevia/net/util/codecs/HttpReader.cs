/*
 * Implements a small HTTP/1.x client and the byte-level parser behind it, working over channels
 * from a ChannelMaster. get and post build an Exchange, which formats the request bytes, queues
 * itself on the master and hands back its Response as an AsyncResult. The exchange's Parser reads
 * the status line and headers straight out of the receive buffer. A Content object then gathers
 * the body, splitting chunked transfer encoding into data-only buffers. When the body is complete,
 * the exchange stores a completion state and the owner's executor finishes the Response; idle open
 * channels can be kept in a bounded cache through dispose.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using com.ms.vjsharp.lang;
using java.lang;
using java.net;
using java.util;
using java.util.concurrent;
using java.nio;
using java.nio.channels;

using lornevia.core;
using lornevia.net.util;
using lornevia.toolkit.utility;
using lornevia.util;

using lornevia.data.dicom.channels;

using Math = java.lang.Math;
using Object = System.Object;
using String = System.String;

namespace lornevia.net.util.codecs
{
	public partial class HttpReader
	{
		/// <summary>
		/// Each new Exchange is handed to master.execute by its constructor.
		/// </summary>
		public readonly ChannelMaster master;
		/// <summary>
		/// Runs each CompletionTask, so Response.complete happens on this executor. When none is
		/// given, the constructor binds the object registered as "#Postmaster" through
		/// ContextBroker.
		/// </summary>
		public readonly Executor executor;
		/// <summary>
		/// Base for resolving relative queries in get and post. Setting it also sets the Host
		/// header.
		/// </summary>
		private URL contextUrl;
		private HashMap headerMap;
		/// <summary>
		/// Kept within 0..10000 by timeout(int).
		/// </summary>
		private int timeoutMillis = 500;
		private int retryCount = 3;
		/// <summary>
		/// Maximum number of idle channels kept by dispose. It is never negative after
		/// capacity(int).
		/// </summary>
		private int cacheCapacity = 1;

		/// <summary>A new GUID as 32 hex digits (the GUID that joeweb.dll's HttpReader_niguid gave).</summary>
		private static sbyte[] niguid()
		{
			return StringImpl.getBytes(Guid.NewGuid().ToString("N"));
		}

		/// <summary>
		/// Derived as cacheCapacity + retryCount, or 0 when capacity is 0 or less. The constructor
		/// gives 1 + 3 = 4, and retries(int) recomputes it.
		/// </summary>
		private int attempts;
		/// <summary>
		/// Idle open channels, oldest first. Every access in this class locks on the list itself.
		/// </summary>
		private readonly LinkedList cache = new LinkedList();

		// special characters in ascii
		private const char EOS = '\uE000';

		/// <summary>
		/// Masks a byte or char into 0..127 before the ascii table is indexed. Bytes above 127 come
		/// back from peek as negative sbyte values, and the mask keeps the index in range.
		/// </summary>
		private const int ASCII = 0x7F;

		/// <summary>
		/// Equal to the HTTP_SPACE bit; isEndOfLine uses it as that mask.
		/// </summary>
		private const int SP = 32;

		private const int HT = 9;

		private const int LF = 10;

		private const int CR = 13;

		// ascii tokenizing hints
		private const int HTTP_ALPHA = 0x01;

		private const int HTTP_DIGIT = 0x02;

		private const int HTTP_HEXDIGIT = 0x04;

		private const int HTTP_SEPARATOR = 0x08;

		private const int HTTP_CONTROL = 0x10;

		private const int HTTP_SPACE = 0x20;

		/// <summary>
		/// Class bits for each 7-bit code, built once by the static constructor. A code may carry
		/// several bits, e.g. '5' has DIGIT|HEXDIGIT and 'b' has ALPHA|HEXDIGIT.
		/// </summary>
		private static readonly sbyte[] ascii;

		static HttpReader()
		{
			HttpReader.ascii = new sbyte[HttpReader.ASCII + 1];
			int i;
			// Counts down from 31 to 0, marking every code below 32 as control.
			for (i = 32; --i >= 0; )
			{
				HttpReader.ascii[i] = HttpReader.HTTP_CONTROL;
			}
			HttpReader.ascii[9] = HttpReader.HTTP_CONTROL | HttpReader.HTTP_SPACE;
			HttpReader.ascii[10] = HttpReader.HTTP_CONTROL | HttpReader.HTTP_SPACE;
			HttpReader.ascii[13] = HttpReader.HTTP_CONTROL | HttpReader.HTTP_SPACE;
			// Space is both whitespace and a token separator, so nextToken stops at it and
			// isEndOfLine skips it.
			HttpReader.ascii[32] = HttpReader.HTTP_SPACE | HttpReader.HTTP_SEPARATOR;
			for (i = 0; i < 10; ++i)
			{
				HttpReader.ascii[i + '0'] = HttpReader.HTTP_DIGIT | HttpReader.HTTP_HEXDIGIT;
			}
			for (i = 0; i < 26; ++i)
			{
				// i < 6 covers A–F, and a–f on the next line: the letters that also count as hex
				// digits.
				HttpReader.ascii[i + 'A'] = (sbyte)(HttpReader.HTTP_ALPHA | 
					(i < 6
					? HttpReader.HTTP_HEXDIGIT
					: 0));
				HttpReader.ascii[i + 'a'] = (sbyte)(HttpReader.HTTP_ALPHA | 
					(i < 6
					? HttpReader.HTTP_HEXDIGIT
					: 0));
			}
			// These are the token separators. '/' splits "HTTP/1.1" into "HTTP" and "1.1", and ':'
			// ends a header name before its colon. '.' and '-' are not in the set, so "1.1" and
			// "Content-Length" stay whole.
			HttpReader.ascii['('] = 
				HttpReader.ascii[')'] = 
				HttpReader.ascii['<'] = 
				HttpReader.ascii['>'] = 
				HttpReader.ascii[','] = 
				HttpReader.ascii[';'] = 
				HttpReader.ascii[':'] = 
				HttpReader.ascii['\\'] = 
				HttpReader.ascii['"'] = 
				HttpReader.ascii['/'] = 
				HttpReader.ascii['['] = 
				HttpReader.ascii[']'] = 
				HttpReader.ascii['?'] = 
				HttpReader.ascii['='] = 
				HttpReader.ascii['{'] = 
				HttpReader.ascii['}'] = HttpReader.HTTP_SEPARATOR;
			// Runs last, so every code below 32, tab, LF and CR included, ends with only the
			// control bit. The space bit therefore belongs to code 32 alone.
			for (i = 0; i < 32; ++i)
			{
				HttpReader.ascii[i] = HttpReader.HTTP_CONTROL;
			}
		}

		/// <summary>
		/// Status token parseResponse treats as success; any other final status becomes a deferred
		/// RequestError.
		/// </summary>
		public const String OK = "200";

		public const String GET = "GET";

		public const String POST = "POST";

		public const String CRLF = "\r\n";

		public const String UserAgentName = "lornevia.1.0";

		public const String Host = "Host";

		public const String UserAgent = "User-Agent";

		public const String ContentType = "Content-Type";

		/// <summary>
		/// The lowercased forms match the keys Parser.headers stores, since it lowercases every
		/// header name.
		/// </summary>
		public static readonly String ContentTypeKey = ContentType.ToLower();

		public const String ContentLength = "Content-Length";

		public const String ContentRange = "Content-Range";

		public static readonly String ContentLengthKey = ContentLength.ToLower();

		public const String ContentLayout = "X-Content-Layout";

		public static readonly String ContentLayoutKey = ContentLayout.ToLower();

		public const String TransferEncoding = "Transfer-Encoding";

		public static readonly String TransferEncodingKey = TransferEncoding.ToLower();

		public const String Chunked = "chunked";

		public const String SetCookie = "Set-Cookie";

		public static readonly String SetCookieKey = SetCookie.ToLower();

		public const String Colon = ": ";

		public const String Http10 = "HTTP/1.0";
		public const String Http11 = "HTTP/1.1";
		public static readonly String UserAgentLine = HttpReader.UserAgent + HttpReader.Colon + HttpReader.UserAgentName + HttpReader.CRLF;
		/// <summary>This client's token, sent as the ".tk" item of its queries.</summary>
		public static readonly String Xid = StringImpl.createString(HttpReader.niguid());

		public HttpReader(ChannelMaster master) :
			this(master, null)
		{
		}

		/// <summary>
		/// The header map always starts with User-Agent. Host is added only once context(URL) gets
		/// a URL.
		/// </summary>
		public HttpReader(ChannelMaster master, Executor executor)
		{
			this.attempts = cacheCapacity + retryCount;
			this.master = master;
			this.executor = (executor != null)
				? executor
				: (Executor)ContextBroker.bindToObject("#Postmaster");
			this.headerMap = new HashMap(11);
			this.headerMap.put(UserAgent, UserAgentName);
		}

		public virtual URL context()
		{
			return contextUrl;
		}

		/// <summary>
		/// A null URL clears the base but leaves any Host header already in the map.
		/// </summary>
		public virtual void context(URL ctx)
		{
			if (ctx != null)
			{
				contextUrl = ctx;
				headerMap.put(Host, contextUrl.getHost());
			}
			else
			{
				contextUrl = null;
			}
		}

		/// <summary>
		/// query is resolved against contextUrl, so with a null context it has to be a full URL.
		/// The Exchange constructor formats the request and queues itself on master before this
		/// returns.
		/// </summary>
		public virtual AsyncResult get(String query)
		{
			return new Exchange(this, new URL(contextUrl, query), GET, null, null).response;
		}

		/// <summary>
		/// identity is what the result's identity() reports; when it is null, the request URL is
		/// used instead.
		/// </summary>
		public virtual AsyncResult get(String query, Object identity)
		{
			return new Exchange(this, new URL(contextUrl, query), GET, null, identity).response;
		}

		/// <summary>
		/// content is copied from its position to its limit into the request and is left consumed.
		/// </summary>
		public virtual AsyncResult post(String query, ByteBuffer content)
		{
			return new Exchange(this, new URL(contextUrl, query), POST, content, null).response;
		}

		public virtual AsyncResult post(String query, ByteBuffer content, Object identity)
		{
			return new Exchange(this, new URL(contextUrl, query), POST, content, identity).response;
		}

		/// <summary>
		/// Looks up the client's outgoing headers by exact name. Keys here keep the case they were
		/// given, unlike Parser.headerTable.
		/// </summary>
		public virtual String header(String name)
		{
			return StringCasts.genCastToString(headerMap.get(name));
		}

		/// <summary>
		/// Sent with every later request. A Content-Length set here is never sent, since Exchange
		/// writes its own.
		/// </summary>
		public virtual void header(String name, String value)
		{
			headerMap.put(name, value);
		}

		/// <summary>
		/// Returns the live map, so changes made through it affect later requests.
		/// </summary>
		public virtual Map headers()
		{
			return headerMap;
		}

		public virtual int capacity()
		{
			return cacheCapacity;
		}

		/// <summary>
		/// Negative values become 0. Surplus idle channels are closed oldest first until the cache
		/// fits, e.g. 3 cached and a new capacity of 1 closes the first two. retries is then
		/// re-applied so attempts reflects the new capacity.
		/// </summary>
		public virtual void capacity(int value)
		{
			if (cacheCapacity == value)
				return;

			cacheCapacity = value;
			if (cacheCapacity < 0)
				cacheCapacity = 0;

			lock (cache)
			{
				while (cache.size() > cacheCapacity)
				{
					ChannelMaster.Channel channel = (ChannelMaster.Channel)cache.removeFirst();
					channel.close();
				}
			}
			retries(retryCount);
		}

		public virtual int retries()
		{
			return retryCount;
		}

		/// <summary>
		/// Negative counts become 1 and counts above 16 become 16. attempts becomes 0 whenever
		/// caching is off; e.g. capacity 2 and 5 retries give 7.
		/// </summary>
		public virtual void retries(int value)
		{
			if (value < 0)
				value = 1;
			else if (value > 16)
				value = 16;

			retryCount = value;
			attempts = (cacheCapacity <= 0) ? 0 : cacheCapacity + retryCount;
		}

		public virtual int timeout()
		{
			return timeoutMillis;
		}

		/// <summary>
		/// Kept within 0..10000 milliseconds.
		/// </summary>
		public virtual void timeout(int value)
		{
			if (value < 0)
				value = 0;
			else if (value > 10000)
				value = 10000;

			timeoutMillis = value;
		}

		/// <summary>
		/// A channel whose socket is already closed is dropped without being added. An open one is
		/// kept if the cache has room, with its interest set to 0 so the selector reports nothing
		/// for it while idle; otherwise it is closed.
		/// </summary>
		public virtual void dispose(ChannelMaster.Channel channel)
		{
			lock (cache)
			{
				if (!channel.socket().isOpen())
					return;

				if (cache.size() < cacheCapacity)
				{
					channel.interest(0);
					cache.addLast(channel);
				}
				else
				{
					channel.close();
				}
			}
		}

		/// <summary>
		/// Parses the leading decimal digits of the specified string.
		/// </summary>
		/// <returns>The parsed value, or -1 if there are no leading digits.</returns>
		public static int toUInt(String str)
		{
			// Stays -1 until a digit is seen, so "abc", "" and null all give -1. "42; x" gives 42,
			// while " 42" gives -1 because the leading space stops the scan.
			int value = -1;

			if (str == null)
				return value;

			for (int i = 0; i < StringImpl.length(str); i++)
			{
				int c = StringImpl.charAt(str, i) & HttpReader.ASCII;
				if ((HttpReader.ascii[c] & HttpReader.HTTP_DIGIT) == 0)
					break;
				if (value < 0)
					value = 0;
				value = value * 10 + c - '0';
			}
			return value;
		}

		/// <summary>
		/// Parses every run of decimal digits in the specified string.
		/// </summary>
		public static int[] toUIntArray(String str)
		{
			// Each maximal digit run becomes one value: "bytes 0-99/1234" gives {0, 99, 1234}.
			// Null or a digit-free string gives an empty array.
			if (str == null)
				return new int[0];

			// Starts with 16 slots; append grows the array and truncate trims it to count at the
			// end.
			int[] values = new int[16];
			int count = 0;
			int length = StringImpl.length(str);
			bool inNumber = false;
			int value = 0;

			for (int i = 0; i < length; i++)
			{
				int c = StringImpl.charAt(str, i) & HttpReader.ASCII;
				if ((HttpReader.ascii[c] & HttpReader.HTTP_DIGIT) == 0)
				{
					if (inNumber)
					{
						values = append(values, value, count++);
						inNumber = false;
					}
				}
				else if (inNumber)
				{
					value = value * 10 + c - '0';
				}
				else
				{
					value = c - '0';
					inNumber = true;
				}
			}
			// A run that reaches the end of the string has no following non-digit to flush it, so
			// it is added here.
			if (inNumber)
			{
				values = append(values, value, count++);
			}
			return truncate(values, count);
		}

		/// <summary>
		/// Stores val at pos, first growing the array by half when pos is past its end, e.g. 16
		/// slots become 24. Callers pass the next free index each time, so one growth step is
		/// enough.
		/// </summary>
		private static int[] append(int[] arr, int val, int pos)
		{
			if (pos >= arr.Length)
			{
				int[] grown = new int[3 * arr.Length / 2];
				java.lang.System.arraycopy(arr, 0, grown, 0, arr.Length);
				arr = grown;
			}
			arr[pos] = val;
			return arr;
		}

		/// <summary>
		/// Returns the same array when it is exactly full, otherwise a copy of the first pos
		/// values.
		/// </summary>
		private static int[] truncate(int[] arr, int pos)
		{
			if (pos == arr.Length)
				return arr;

			int[] result = new int[pos];
			java.lang.System.arraycopy(arr, 0, result, 0, pos);
			return result;
		}

		[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
		public sealed class RequestError : IllegalStateException
		{
			/// <summary>
			/// Body text which, when set, can replace the status-line message.
			/// </summary>
			private Object content;	// body is the message

			public RequestError(String msg) :
				base(msg)
			{
			}

			/// <summary>
			/// A non-empty string body not starting with '&lt;' is returned trimmed, e.g. "  quota
			/// exceeded\n" gives "quota exceeded". A body starting with '&lt;', a non-string or an
			/// empty content falls back to the message passed to the constructor.
			/// </summary>
			public override String getMessage()
			{
				String str;
				if (StringCasts.isInstanceOfString(
					this.content))
				{
					str = StringCasts.genCastToString(
						this.content);
					str = StringImpl.trim(str);
					if (StringImpl.length(str) > 0 && StringImpl.charAt(str, 0) != '<')
					{
						return str;
					}
				}
				return base.getMessage();
			}

			public void setContent(Object content)
			{
				this.content = content;
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
		public sealed class ProtocolError : IllegalStateException
		{
			public ProtocolError(String msg) :
				base(msg)
			{
			}
		}

		public partial class Parser
		{
			/// <summary>
			/// Buffer being parsed. It stays in fill mode, so the bytes from 0 up to its position
			/// are the data received so far.
			/// </summary>
			[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
			public ByteBuffer stream = null;

			/// <summary>
			/// Backing array of stream. Reads index arr[aof + pos] directly instead of going
			/// through the buffer.
			/// </summary>
			private SByte[] arr = null;

			private int aof = 0;

			/// <summary>
			/// End of readable data, taken from stream.position() at reset time. peek and get
			/// return EOS at or beyond it.
			/// </summary>
			private int eos = 0;

			/// <summary>
			/// Cursor relative to aof. After nextToken it sits at the start of the current token,
			/// which is tsz bytes long; the following nextToken first advances past it.
			/// </summary>
			private int pos = 0;

			/// <summary>
			/// Length of the current token. It is 0 after any line-level call, which makes match
			/// fail.
			/// </summary>
			private int tsz = 0;

			[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Internal.")]
			[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
			public HashMap headerTable = new HashMap();

			private String requestUri;

			private String requestVersion;

			/// <summary>
			/// Position of the first body byte, right after the blank line, once parsing succeeds.
			/// </summary>
			private int contentOffset;

			/// <summary>
			/// Body length from Content-Length, 0 for a request without one, and in chunked mode
			/// the size of the last chunk read.
			/// </summary>
			private int contentLength;

			/// <summary>
			/// Non-200 status recorded by parseResponse, which still returns true so the body can
			/// be read. Callers fetch it through error().
			/// </summary>
			private IllegalStateException deferredError = null;

			private bool chunkedEncoding = false;

			public Parser()
			{
				setup(null);
			}

			public Parser(ByteBuffer input)
			{
				setup(input);
			}

			/// <summary>
			/// Clears all per-message state so one parser can be reused for another buffer.
			/// </summary>
			public virtual void setup(ByteBuffer inpbuf)
			{
				reset(inpbuf);
				this.headerTable.clear();
				this.pos = this.tsz = 0;
				this.contentOffset =
					this.contentLength = 0;
				this.requestVersion =
					this.requestUri = null;
				this.deferredError = null;
				this.chunkedEncoding = false;
			}

			/// <summary>
			/// Repoints the parser at a new buffer without clearing headers or the cursor, so
			/// Content can switch buffers and keep the parse results. Only a null buffer also
			/// zeroes pos and tsz.
			/// </summary>
			public void reset(ByteBuffer input)
			{
				stream = input;

				if (stream != null)
				{
					this.arr = stream.array();
					this.aof = stream.arrayOffset();
					this.eos = stream.position();
				}
				else
				{
					this.arr = null;
					this.aof = this.eos = 0;
					this.pos = this.tsz = 0;
				}
			}

			/// <summary>
			/// Returns the byte as a signed value, so bytes above 127 come back negative; callers
			/// mask with ASCII before using the table.
			/// </summary>
			public int peek()
			{
				return (pos < eos) ? arr[aof + pos] : (int)EOS;
			}

			public int peek(int i)
			{
				return (pos + i < eos) ? arr[aof + pos + i] : (int)EOS;
			}

			public int get()
			{
				return (pos < eos) ? arr[aof + pos++] : (int)EOS;
			}

			public bool isEndOfStream()
			{
				return (peek() == EOS);
			}

			public bool isEndOfLine()
			{
				// Only code 32 carries the space bit, so this skips spaces but not tabs. At EOS
				// the masked index is 0, which has no space bit, and the loop stops.
				while ((ascii[peek() & HttpReader.ASCII] & SP) != 0)
				{
					pos++; // consume spaces
				}
				// False at EOS, so end of line is reported only once the terminator has arrived.
				return ((peek() == CR && peek(1) == LF) || peek() == LF);
			}

			/// <summary>
			///  Continues parsing until the next LF codepoint is encountered.  This method
			/// should be used only when all the "interesting" data in the current line has
			/// been captured via other methods, such as nextToken() or restOfLine().
			/// 
			/// Returns false when there is an insufficient amount of data
			/// in the input stream to satisfy the request.
			/// </summary>
			public bool nextLine()
			{
				// Clears the token so match fails after a line skip.
				tsz = 0;

				for (int c = get(); c != LF; c = get())
					if (c == EOS)
						return false;
				return true;
			}

			/// <summary>
			///  Parses an entire line, returning it as a string.  The terminating
			/// CR-LF and/or LF will not be part of the result.
			/// 
			/// Returns null when there is an insufficient amount of data
			/// in the input stream to satisfy the request.
			/// </summary>
			public String restOfLine()
			{
				tsz = 0;
				StringBuffer sbuf = new StringBuffer();
				// CR bytes are dropped anywhere in the line, not only before the LF.
				for (int c = get(); c != LF; c = get())
				{
					if (c == EOS)
						return null;
					if (c == CR)
						continue;
					sbuf.append((char)c);
				}
				return sbuf.ToString();
			}

			/// <summary>
			///  Is a tokenizer.  It always returns the next token, delimited by separator
			/// or control characters, in the stream.  The return value indicates whether
			/// the token is empty or if EOS was reached before the end of the token.
			/// In either case, match(String) will return false.
			/// </summary>
			public bool nextToken()
			{
				/* skip leading separators */
				pos += tsz;
				// EOS masks to 0, a control code. When only delimiters remain, this loop calls
				// get, sees EOS and reports failure.
				while ((ascii[peek() & HttpReader.ASCII] & (HTTP_SEPARATOR | HTTP_CONTROL)) != 0)
					if (get() == EOS)
						return false;
				int begin; // remember beginning of token
				for (begin = pos; ; )
				{
					int c = get(); // get next byte
					if ((HttpReader.ascii[c & HttpReader.ASCII] & (HTTP_SEPARATOR | HTTP_CONTROL)) != 0 ||
						c == EOS)
						break;
				}
				/* word */
				tsz = pos - begin - 1;
				// For "200 OK", get consumes '2', '0', '0' and the space, leaving pos at 4, so tsz
				// = 4 - 0 - 1 = 3. pos is then rewound to the token start for match and token().
				pos = begin;

				return tsz > 0;
			}

			/// <summary>
			/// Tests whether the upcoming input begins with the specified token.
			/// The comparison is case insensitive.
			/// </summary>
			/// <returns>
			/// True iff the upcoming input begins with the specified token.
			/// </returns>
			public bool startsWith(String token)
			{
				// Bytes past the data read as EOS and match no character, so a partial prefix such
				// as "HTT" at the end of the buffer gives false.
				int n = StringImpl.length(token);
				for (int i = 0; i < n; i++)
				{
					if (Character.toLowerCase((char)peek(i)) !=
						Character.toLowerCase(StringImpl.charAt(token, i)))
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Tests whether the token parsed by nextToken is equal to the specified token.
			/// The comparison is case insensitive.
			/// </summary>
			/// <returns>
			/// True iff the token that was just parsed is equal to the specified token.
			/// </returns>
			public bool match(String token)
			{
				// An empty token never matches, not even an empty string.
				if (tsz == 0)
				{
					return false;
				}
				for (int i = 0; i < tsz; i++)
				{
					if (Character.toLowerCase((char)peek(i)) !=
						Character.toLowerCase(StringImpl.charAt(token, i)))
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Converts the last parsed token to a String.  The returned value should be
			/// ignored if the match() method returns false.
			/// 
			/// To maximize performance, use match() as opposed to token() whenever possible.
			/// </summary>
			/// <returns>Token.</returns>
			[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
			public virtual String token()
			{
				// Bytes are copied from the current token start; converting them to characters is
				// left to StringImpl.createString.
				SByte[] arr = new SByte[tsz];

				for (int i = 0; i < tsz; i++)
					arr[i] = (SByte)peek(i);
				return StringImpl.createString(arr);
			}

			public int position()
			{
				return pos;
			}

			public int remaining()
			{
				return eos - pos;
			}

			/// <summary>
			/// Seeks to the specified new position.
			/// </summary>
			/// <returns>
			/// False if the new position exceeds this parser's available data,
			/// otherwise true.
			/// </returns>
			public bool position(int newpos)
			{
				if (newpos > eos)
				{
					return false;
				}

				pos = newpos;
				return true;
			}

			/// <summary>
			/// Skips the specified quantity of available bytes.
			/// </summary>
			/// <returns>
			/// False if the quantity exceeds this parser's available data,
			/// otherwise true.
			/// </returns>
			public bool skip(int size)
			{
				if (pos + size > eos)
				{
					return false;
				}

				pos += size;
				return true;
			}

			public virtual void compact()
			{
				// Drops everything before pos. The limit marks the received data and the position
				// marks the cursor, then ByteBuffer.compact moves the unread bytes to index 0.
				// E.g. 50 bytes received with pos at 20 leaves 30 bytes, eos 30 and pos 0, with
				// the buffer still in fill mode for more input.
				stream.limit(stream.position());
				stream.position(position());
				stream.compact();
				this.eos = stream.position();
				this.pos = 0;
			}

			/// <summary>
			/// Utility method for printing data in the underlying input stream.
			/// </summary>
			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "stream", Justification = "For internal debugging only.")]
			public void dump(int size)
			{
				Trace.print(Platform.inferCaller(1), stream, 0, Math.min(size, stream.position()));
			}

			/// <summary>Parses the HTTP headers.</summary>
			/// <returns>
			/// False when more input is needed, otherwise true.
			/// </returns>
			public virtual bool headers()
			{
				for (; ; )
				{
					// A blank line ends the header block; spaces before it were consumed by
					// isEndOfLine.
					if (isEndOfLine())
						break;

					if (startsWith(" "))
						continue;

					// The first token is the header name, which ends at the colon. The second
					// nextToken skips the colon and spaces, so restOfLine starts at the first byte
					// of the value; e.g. "Content-Length: 42" stores "content-length" -> "42".
					if (!nextToken())
						return false;

					String key = token();

					if (!nextToken())
						return false;

					String val = restOfLine();

					if (val == null)
						return false;

					headerTable.put(StringImpl.toLowerCase(key), val);
				}
				// Consumes the blank line so position() ends at the first body byte.
				return nextLine();
			}

			/// <summary>
			/// Moves the body data that follows the headers into the specified buffer
			/// and clears the current input stream.
			/// </summary>
			public virtual void compact(ByteBuffer buffer)
			{
				// flip exposes the received bytes, and copying starts at contentOffset so only
				// body bytes reach buffer. Afterwards stream is cleared for reuse and the parser
				// points at its start.
				stream.flip();
				stream.position(contentOffset);
				buffer.put(stream);
				stream.clear();
				position(0);
				contentOffset = 0;
			}

			/// <summary>
			///  Parses the status line and headers of an HTTP response held in the
			/// specified inpbuf.  Lines preceding the status line are skipped, and
			/// interim "100" responses are consumed.  A status other than "200" is
			/// recorded as a RequestError, available through error().
			/// 
			/// Returns false when more input is needed, otherwise true.  Throws a
			/// ProtocolError when the length of the body cannot be determined.
			/// </summary>
			public virtual bool parseResponse(ByteBuffer inpbuf)
			{
				// Everything is reset, so a caller can call this again with the same buffer after
				// more bytes arrive; parsing restarts from the start of the data still in it.
				setup(inpbuf);

				for (; ; )
				{
					// Lines before a status line are dropped with compact so they do not keep
					// filling the buffer.
					if (!startsWith(HttpReader.Http11) && !startsWith(HttpReader.Http10))
					{
						if (!nextLine())
							return false;

						compact();
						continue;
					}
					// For "HTTP/1.1 200 OK" the three tokens are "HTTP", "1.1" and "200", since
					// '/' and space are separators.
					nextToken();
					nextToken();
					if (!nextToken())
						return false;

					if (match(HttpReader.OK))
					{
						if (!nextLine())
							return false;
					}
					else if (match("100"))
					{
						// An interim 100 response is skipped along with its headers, then the loop
						// looks for the final status line.
						if (!nextLine() || !headers())
							return false;
						compact();
						continue;
					}
					else
					{
						// pos is at the status code, so the message holds it and the reason, e.g.
						// "404 Not Found".
						String errorMsg = restOfLine();
						if (errorMsg == null)
							return false;
						deferredError = new RequestError(errorMsg);
					}
					if (!headers())
						return false;

					// A missing or non-numeric Content-Length gives -1. That case then requires
					// Transfer-Encoding: chunked, trimmed and in any case; without it the length
					// is unknown and ProtocolError is thrown.
					contentLength = HttpReader.toUInt(
						StringCasts.genCastToString(
						headerTable.get(HttpReader.ContentLengthKey)));

					if (contentLength < 0)
					{
						String str = StringCasts.genCastToString(
							headerTable.get(HttpReader.TransferEncodingKey));

						chunkedEncoding =
							(str != null &&
							StringImpl.compareToIgnoreCase(Chunked, StringImpl.trim(str)) == 0);

						if (!chunkedEncoding)
							throw new ProtocolError(TransferEncoding);
					}

					// Body bytes already received start here; Content moves them into its own
					// buffer.
					contentOffset = position();
					return true;
				}
			}

			/// <summary>
			/// Parses the chunk-size line of a chunked HTTP response.
			/// </summary>
			/// <returns>
			/// The size of the chunk, or -1 when more input is needed.
			/// </returns>
			public virtual int chunkSize()
			{
				// The chunk-size token is read and converted by hexUInt. The size counts only once
				// the whole line has arrived, including anything after the token; otherwise -1
				// asks for more input.
				if (!nextToken())
					return -1;

				contentLength = this.hexUInt();

				return nextLine() ? contentLength : (int)- 1;
			}

			/// <summary>
			/// Skips trailer lines after the zero-size chunk, up to and including the blank line.
			/// False means the blank line has not arrived yet.
			/// </summary>
			public virtual bool chunkFooter()
			{
				for (; ; )
				{
					if (isEndOfLine())
						return nextLine();

					if (!nextLine())
						return false; // EOS
				}
			}

			/// <summary>
			/// Parses an HTTP GET or POST request held in the specified inpbuf.  Lines
			/// that do not begin a request are skipped.
			/// </summary>
			/// <returns>
			/// True when an entire request message is available,
			/// otherwise false indicating more input is needed.
			/// </returns>
			public virtual bool parseRequest(ByteBuffer inpbuf)
			{
				setup(inpbuf);

				for (; ; )
				{
					contentLength = 0; // assume no body

					if (!startsWith(HttpReader.POST) && !startsWith(HttpReader.GET))
					{
						if (!nextLine())
							return false;

						compact();
						continue;
					}
					nextToken();
					pos += tsz; // the request URI follows the method, "/?a=1" as whole as "/a?b=1"

					// Takes the rest of the line after the method, e.g. " /a?b=1 HTTP/1.1".
					requestUri = restOfLine();
					if (requestUri == null)
						return false;

					// A line without a version is treated as malformed. restOfLine has already
					// consumed it, so compact drops it and the loop looks for the next request.
					int http = StringImpl.indexOf(requestUri, "HTTP/1.");
					if (http < 0)
					{
						compact(); // not well formed
						continue;
					}

					// Takes as many characters as "HTTP/1.0" has, giving e.g. "HTTP/1.1".
					requestVersion = StringImpl.substring(requestUri, http,
						http + StringImpl.length(HttpReader.Http10));

					// For " /a?b=1 HTTP/1.1" the version starts at 8, so characters 0 to 6 give "
					// /a?b=1", which is trimmed to "/a?b=1" before decoding.
					requestUri = UriQueryCodec.decode(
						StringImpl.trim(StringImpl.substring(requestUri, 0, http - 1)));

					if (!headers())
						return false;

					contentLength = HttpReader.toUInt(
						StringCasts.genCastToString(
						headerTable.get(HttpReader.ContentLengthKey)));

					if (contentLength < 0)
					{
						contentLength = 0; // assume no body
					}
					// A body not yet fully received makes this return false. If the buffer could
					// not hold the body even when full, expand is asked first: the base expand
					// does nothing, while ExchangeParser's copies into a larger buffer.
					if (remaining() < contentLength)
					{
						if (stream.capacity() - position() < contentLength)
						{
							expand(position() + contentLength);
						}
						return false;
					}
					contentOffset = position();

					return true;
				}
			}

			public virtual bool chunked()
			{
				return chunkedEncoding;
			}

			public virtual String uri()
			{
				return requestUri; // valid only when !chunked() and parseRequest() == true
			}

			[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
			[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "version")]
			public virtual String version()
			{
				return requestVersion; // valid only when !chunked() and parseRequest() == true
			}

			public virtual String header(String name)
			{
				return StringCasts.genCastToString(
					headerTable.get(name));
			}

			[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
			public virtual int length()
			{
				return contentLength; // length of body
			}

			[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
			public virtual int offset()
			{
				return contentOffset; // position of body
			}

			[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error")]
			[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
			public virtual IllegalStateException error()
			{
				return deferredError; // error delay
			}

			/// <summary>
			/// Expands the input buffer to at least the specified capacity.
			/// 
			/// Returns true iff the buffer was expanded; this implementation
			/// never expands and returns false.
			/// </summary>
			public virtual bool expand(int capacity)
			{
				return false;
			}
		}

		private partial class Exchange : ChannelMaster.Relay, Runnable
		{
			/// <summary>
			/// Host and port of the request URL; port 80 when the URL has none.
			/// </summary>
			public InetSocketAddress address;

			public ChannelMaster.Channel channel;
			/// <summary>
			/// Stays null unless ExchangeParser.expand replaces it with a larger buffer. reading
			/// returns it while the response head is incomplete.
			/// </summary>
			public ByteBuffer inbound = null;
			/// <summary>
			/// Outbound bytes currently being written. writing clears it once drained, and reading
			/// ignores input until then.
			/// </summary>
			public ByteBuffer request = null;
			public Response response;
			/// <summary>
			/// Created once the status line and headers are parsed; from then on it owns the body
			/// buffers.
			/// </summary>
			public Content content = null;
			/// <summary>
			/// The complete request, the head formatted here plus any body, flipped and ready to
			/// write.
			/// </summary>
			public ByteBuffer demand;

			public int attempt = 0;
			[SuppressMessage("Microsoft.Design", "CA2213:DisposableFieldsShouldBeDisposed")]
			public Parser parser;

			[EditorBrowsable(EditorBrowsableState.Never)]
			private HttpReader owner;

			public Exchange(HttpReader d, URL url, String method, ByteBuffer content, Object identity)
			{
				this.owner = d;
				// Dereferencing a null owner throws at once, so a missing owner fails in the
				// constructor.
				if (d == null)
				{
					d.GetType();
				}
				this.parser = new ExchangeParser(this);
				this.response = new Response(this, (identity != null) ? identity : url);

				int port = url.getPort();

				if (port < 0)
					port = 80;

				this.address = new InetSocketAddress(url.getHost(), port);

				String query = Platform.Net.getPath(url);

				// An empty path becomes "." so the request line always has a target.
				if (StringImpl.length(query) == 0)
					query = ".";
				StringBuffer httpRequest = new StringBuffer().append(method).append(' ').append(query);

				String origQuery = url.ToString();
				// The query part, from the first '?' on, is taken from the full URL string and
				// appended after the path.
				int indexOfQuestionMark = StringImpl.indexOf(origQuery, '?');
				if (indexOfQuestionMark > 0)
				{
					httpRequest.append(StringImpl.substring(origQuery, indexOfQuestionMark));
				}
				httpRequest.append(' ').append(Http11).append(CRLF);

				for (Iterator i = d.headerMap.entrySet().iterator(); i.hasNext(); )
				{
					java.util.Map.Entry entry = (java.util.Map.Entry)i.next();

					String key = StringCasts.genCastToString(entry.getKey());

					// A Content-Length in the header map is skipped because the real body length
					// is written below.
					if (StringImpl.compareToIgnoreCase(ContentLength, key) == 0)
						continue;

					httpRequest.append(key).append(Colon). // assumes there's no spaces in
					append(StringCasts.genCastToString(
						entry.getValue())).			// keys, and value spaces are meant
						append(CRLF);										// to be semantically important.
				}

				// Counts content from its position to its limit.
				int contentLength = (content == null) ? 0 : content.remaining();

				httpRequest.append(ContentLength).append(Colon).append(contentLength).append(CRLF);
				httpRequest.append(CRLF);

				SByte[] b = StringImpl.getBytes(httpRequest.ToString());
				// Without a body, the header bytes are wrapped as they are. With one, head and
				// body are copied into a single buffer, which also advances the caller's content
				// to its limit.
				if (contentLength == 0)
				{
					this.demand = ByteBuffer.wrap(b);
				}
				else
				{
					this.demand = ChannelMaster.allocate(httpRequest.length() + contentLength);
					this.demand.put(b);
					this.demand.put(content);
					this.demand.flip();
				}
				// Queues this exchange on the master; the response is returned to the caller after
				// this constructor finishes.
				d.master.execute(this);
			}

			// ---------------------
			// Relay Implementation
			// ---------------------
			public virtual void opened(ChannelMaster.Channel channel)
			{
				// A freshly opened channel first waits to write the request.
				channel.interest(SelectionKey.OP_WRITE);
			}

			public virtual ByteBuffer writing(ChannelMaster.Channel channel)
			{
				// Clearing a drained request ends writing and lets reading start parsing the
				// response.
				if (this.request != null && this.request.remaining() == 0)
				{
					this.request = null; // reset state
				}
				return this.request;
			}

			public virtual ByteBuffer reading(ChannelMaster.Channel channel, ByteBuffer inpbuf)
			{
				// Input arriving while the request is still being sent stays in inpbuf for later.
				if (this.request != null)
				{
					return inpbuf;
				}

				if (this.content == null)
				{
					// parseResponse restarts from the buffer start each time, so a partial head is
					// reparsed as more bytes arrive.
					if (parser.parseResponse(inpbuf))
					{
						this.content = new Content(parser);
					}
					else
					{
						return this.inbound;
					}
				}

				// Until the body is complete, reads go into the buffer content.inner() names, e.g.
				// a chunk buffer after a reallocation.
				if (false == content.parse())
				{
					return content.inner();
				}

				// The body is whole, so the exchange is closed through closed(channel, null).
				closed(channel, null);
				return this.inbound;
			}

			public virtual void complete(Object state)
			{
				// Stored before the task is queued, so state() is already set when
				// Response.complete runs on the owner's executor.
				this.response.completionState = state;

				owner.executor.execute(new CompletionTask(this));
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public class ExchangeParser : Parser
			{
				[EditorBrowsable(EditorBrowsableState.Never)]
				private Exchange exchange;
				[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
				public override bool expand(int capacity)
				{
					// Copies the bytes received so far, from 0 up to the old position, into a new
					// buffer of the requested capacity, leaving it in fill mode for further input.
					// The old stream is left flipped.
					this.exchange.inbound = ChannelMaster.allocate(capacity);
					this.stream.flip(); // set limit to position, position to 0
					this.exchange.inbound.put(this.stream);
					return true;
				}

				public ExchangeParser(Exchange d)
				{
					this.exchange = d;
					if (d == null)
					{
						d.GetType();
					}
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public class CompletionTask : Runnable
			{
				[EditorBrowsable(EditorBrowsableState.Never)]
				private Exchange exchange;
				public virtual void run()
				{
					this.exchange.response.complete();
				}

				public CompletionTask(Exchange d)
				{
					this.exchange = d;
					if (d == null)
					{
						d.GetType();
					}
				}
			}
		}

		/// <summary>
		/// Collects a response body, which is read back through the DcmInputChannel methods. A
		/// fixed-length body is one buffer of exactly that size. For chunked encoding, parse splits
		/// the stream into one data-only slice per chunk plus a working buffer for unparsed bytes.
		/// </summary>
		private class Content : DcmInputChannel
		{
			private Parser parser;
			/// <summary>
			/// Body buffers in order. index is the one being filled during parse and the next to
			/// read during read.
			/// </summary>
			private ByteBuffer[] chunks;
			private int index;

			public Content(Parser parser)
			{
				ByteBuffer buffer;

				this.parser = parser;
				if (parser.chunked())
				{
					// A chunked body has unknown size, so the first buffer holds at least 1024
					// bytes or what already arrived. 16 slots, the value of HTTP_CONTROL, are
					// reserved for chunks.
					buffer = ChannelMaster.allocate(Math.max(1024, parser.remaining()));
					this.chunks = new ByteBuffer[HttpReader.HTTP_CONTROL];
				}
				else
				{
					// A fixed-length body gets one buffer of exactly Content-Length bytes, so it
					// is complete when full.
					buffer = ChannelMaster.allocate(parser.length());
					this.chunks = new ByteBuffer[1];
				}
				this.chunks[this.index = 0] = buffer;
				// Body bytes already received after the head move into the new buffer, and the
				// parser then reads from it.
				parser.compact(buffer);
				parser.reset(buffer);
			}

			/// <summary>
			/// Returns the next buffer to be written to by the enclosing exchange.
			/// </summary>
			public virtual ByteBuffer inner()
			{
				return chunks[index];
			}

			/// <summary>
			/// Parses the current chunk for content.  If a chunk-marker is reached,
			/// the remaining size of the buffer is calculated.  Once this call returns
			/// true, it is known that the Exchange should no longer continue reading.
			/// </summary>
			public virtual bool parse()
			{
				for (; ; )
				{
					ByteBuffer chunk = chunks[index];

					// reset keeps the chunked flag and headers. position(0) restarts at the front,
					// where each working buffer begins with a size line.
					parser.reset(chunk);
					parser.position(0);

					if (parser.chunked())
					{
						int length = parser.chunkSize();
						if (length < 0)
						{
							return false;
						}
						// After the footer, rechunk(index) keeps only the data slices before the
						// working buffer, and index returns to 0 for reading.
						if (length == 0)
						{					// EOF
							if (false == parser.chunkFooter())
							{
								return false;
							}
							rechunk(index);
							index = 0;
							return true;
						}
						else
						{
							int old = parser.position();
							int end = parser.position() + length;

							// The buffer must hold the data plus 16 bytes past it for the line
							// ending that follows; otherwise it is grown and false asks for more
							// input. E.g. a 4000-byte chunk whose data starts at 6 needs 4022
							// bytes.
							if (end + HttpReader.HTTP_CONTROL > chunk.capacity())
							{
								chunks[index] = ChannelMaster.realloc(chunk,
									end + HttpReader.HTTP_CONTROL);
								return false;
							}
							// Not all data bytes have arrived yet.
							if (chunk.position() < end)
							{
								return false;
							}
							parser.position(end);

							// Consumes the CRLF after the data; false means it has not arrived.
							if (false == parser.nextLine())
							{
								return false;
							}

							// Bytes after that CRLF, the start of the next chunk, move to a fresh
							// buffer of the same capacity. The current buffer is then narrowed to
							// old through end and sliced, so it holds data only. E.g.
							// "5\r\nhello\r\n0\r\n\r\n" leaves the slice "hello" and a new buffer
							// starting "0\r\n".
							ByteBuffer hbuf = ChannelMaster.allocate(chunk.capacity());

							chunk.flip();
							chunk.position(parser.position());
							hbuf.put(chunk);
							chunk.limit(end);
							chunk.position(old);

							chunks[index] = chunk.slice();

							// The array grows by half when full, e.g. 16 to 24, before the next
							// slot is used.
							if (index + 1 == chunks.Length)
							{
								rechunk(3 * chunks.Length / 2);
							}
							chunks[++index] = hbuf;
						}
					}
					else
					{
						// A fixed-length body is complete exactly when its buffer is full.
						return chunk.position() == chunk.capacity();
					}
				}
			}

			/// <summary>
			/// Reallocates the chunk array to the new length, keeping as many of
			/// the attached buffers as fit.
			/// </summary>
			private void rechunk(int length)
			{
				// Used both to grow the array and, after the last chunk, to shrink it to the data
				// slices.
				ByteBuffer[] chunks = new ByteBuffer[length];

				java.lang.System.arraycopy(this.chunks, 0, chunks, 0,
					Math.min(chunks.Length, this.chunks.Length));
				this.chunks = chunks;
			}

			public override void implCloseChannel() // Java 1.4 API method stub
			{
			}

			public override int read(ByteBuffer dst) // Java 1.4 API method stub
			{
				// Copies across buffers in order and returns the bytes copied, or -1 when nothing
				// was left. A buffer filled by reading has its position at its end, so it reads as
				// empty until rewind sets the positions back to 0.
				int rem = 0;

				while (dst.remaining() != 0)
				{
					if (index == chunks.Length)
					{
						return rem == 0 ? -1 : rem;
					}
					ByteBuffer src = chunks[index];

					int lim;
					lim = Math.min(src.remaining(), dst.remaining());

					if (lim == 0)
					{
						return rem == 0 ? -1 : rem;
					}
					int fin = src.limit();
					try
					{
						// Limiting src to lim bytes keeps put from overflowing dst. finally
						// restores the real limit even if put throws.
						src.limit(src.position() + lim);
						dst.put(src);
					}
					finally
					{
						src.limit(fin);
					}
					rem += lim;

					if (src.remaining() == 0)
					{	// chunk done
						index++;
					}
				}
				return rem;
			}

			public override String uri()
			{
				return null;
			}

			public override bool canSeek()
			{
				return false;
			}

			public override bool canSkip()
			{
				return false;
			}

			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = "Internal.")]
			public override void position(long newPosition)
			{
				// Only a rewind to the start is supported.
				if (newPosition != 0)
				{
					throw new UnsupportedOperationException();
				}
				rewind();
			}

			public override long skip(long n)
			{
				throw new UnsupportedOperationException();
			}

			[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
			public override long position()
			{
				throw new UnsupportedOperationException();
			}

			public virtual void rewind()
			{
				// Clearing the parser marks the body as finished, which ToString requires.
				parser = null;

				for (int i = 0; i < chunks.Length; ++i)
				{
					chunks[i].position(0);
				}
				index = 0; // reset for sequential read
			}

			[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
			public override long size()
			{
				// Counts what is still unread from index on.
				int size = 0;

				for (int i = index; i < chunks.Length; ++i)
				{
					size += chunks[i].remaining();
				}
				return size;
			}

			/// <summary>
			/// Mainly for debugging.  Combines all remaining buffers to a single string,
			/// leaving the buffer positions unchanged.
			/// </summary>
			[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "i+1")]
			public override String ToString()
			{
				// Returns an empty string while parsing is still going on or when everything has
				// been read.
				if (parser == null && index < chunks.Length)
				{
					SByte[] buf = new SByte[(int)size()];
					int pos = 0;

					for (int i = index; i < chunks.Length; ++i)
					{
						ByteBuffer tmp = chunks[i];
						int idx = tmp.position();
						try
						{
							int len = tmp.remaining();

							tmp.get(buf, pos, len);

							pos += len;
						}
						finally
						{
							tmp.position(idx);
						}
					}
					return StringImpl.createString(buf);
				}
				return "";
			}
		}

		/// <summary>
		/// Result handed back by get and post. It carries the state set by Exchange.complete and
		/// the identity given at request time.
		/// </summary>
		private class Response : AbstractAsyncResult
		{
			[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
			public Object completionState;
			[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
			public Object identityValue;
			[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
			public Exchange exchange;

			public Response(Exchange exchange, Object identity)
			{
				this.exchange = exchange;
				this.identityValue = identity;
			}

			/// <summary>
			/// Returns the object that indicates the status of this call's completion:
			/// null while the operation is in-process, or an instance of RequestError,
			/// or another checked Exception.
			/// </summary>
			[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
			public override Object state()
			{
				return completionState;
			}

			[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
			public override Object identity()
			{
				return identityValue;
			}

			public override void complete()
			{
				// Drops the reference to the exchange and its buffers before the base completion
				// runs.
				exchange = null;
				base.complete();
			}
		}
	}
}
