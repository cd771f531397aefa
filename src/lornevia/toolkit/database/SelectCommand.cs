/*
 * Builds record queries against one schema table and wraps each in a Result that lists the
 * matching records from a Folder. The select overloads either translate a written expression or
 * join key attributes into a qualification string of terms like @0x<hex tag>=value joined by '&'.
 * The parent and child lookups first map the attribute to the related table's key column. The
 * Result constructor starts the listing at once, and a Sink collects handle batches until one is
 * flagged complete; only then do size, get and iterator return data. After observe, insert and
 * delete events keep the record list and an Observer current.
 */
using System;
using lornevia.data.model;
using java.lang;
using java.util;
using lornevia.toolkit;

namespace lornevia.toolkit.database
{
public class SelectCommand : Command
{
    public SelectCommand(Schema.Table table) : base(table)
    {
    }

    /// <summary>
    /// Passes an empty qualification string; the folder listing starts inside the Result
    /// constructor.
    /// </summary>
    public virtual Result select()
    {
        var res = new Result(table, "");
        return res;
    }

    // <EXPRESSION> ::= <TERM>
    //                | <EXPRESSION> && <TERM>
    //                | <EXPRESSION> || <TERM>
    //
    // <TERM>       ::= <ID> <OP> <LITERAL>
    //                | ! <TERM>
    //                | ( <EXPRESSION> )
    //
    // <OP>         ::= <= | < | > | >= | = | == | !=
    // <LITERAL>    ::= " { <char> | \" } "
    //                | [ - ] <digit> { . | <digit> }
    //                | T | true | F | false
    public virtual Result select(string qual)
    {
        // A null expression is treated as empty so translate can read its length.
        if (qual == null)
            qual = "";

        var res = new Result(table, translate(qual));
        return res;
    }

    public virtual Result select(DataAttribute key)
    {
        // Builds a single term; append throws if the table has no column for the attribute's
        // definition, or if that column is neither a key nor the uid of the table.
        var res = new Result(table, append(table, table.column(key.definition()), key, null).ToString());

        return res;
    }


    public virtual Result select(DataAttribute[] keys)
    {
        if (keys == null || keys.Length == 0)
            throw new IllegalArgumentException();

        // Starts null so append creates the buffer on the first term and prefixes '&' on later
        // ones.
        StringBuffer entire=null;
        for (var i = 0; i < keys.Length; ++i)
            entire = append(table, table.column(keys[i].definition()), keys[i], entire);

        var res = new Result(table, entire.ToString());
        return res;
    }


    /// <summary>
    /// Same as the array form, but it iterates a java.util.Collection whose elements must be
    /// DataAttribute, or the cast throws.
    /// </summary>
    public virtual Result select(Collection keys)
    {
        if (keys.size() == 0)
            throw new IllegalArgumentException();

        StringBuffer entire=null;
        for (var itr = keys.iterator(); itr.hasNext(); )
        {
            var key = (DataAttribute)itr.next();
            entire = append(table, table.column(key.definition()), key, entire);
        }

        var res = new Result(table, entire.ToString());
        return res;
    }


    /// <summary>
    /// creates a parent record from an attribute of this record.
    /// </summary>
    /// <param name="fkey">the foreign key.</param>
    /// <param name="parent">the parent table.</param>
    /// <returns>the result of the parent query. the parent record could miss.</returns>
    public virtual Result selectParent(DataAttribute fkey, Schema.Table parent)
    {
        // The relation is looked up from this table toward the parent; its foreign column is
        // compared against this table's columns and its primary column is used in the parent.
        var relation = table.relation(parent);
        if (relation == null)
            throw new IllegalArgumentException(parent.name + " is not the parent of " + table.name);

        var src = table.column(fkey.definition());
        if (src == null)
            throw new IllegalArgumentException(fkey.name() + " is not the column of " + table.name);

        Schema.Column column;

        // if the actual foreign key is specified, uses the parent primray key with the values.
        // if any other keys are specified, it should be the primary key of this record and the value is the primary
        // key of the parent.
        // if the key is neither of primary key nor foreign key, it's illegal.
        if (src == relation.foreign)
            column = relation.primary;
        else
        {
            // Fallback: the parent's column with the same definition as the source attribute,
            // which must be one of the parent's keys.
            column = parent.column(src.definition);
            if (!parent.keys().contains(column))
                throw new IllegalArgumentException(fkey.name() + " is not the primary key of " + parent.name);
        }

        // Queries the parent table with the source attribute's value against the chosen parent
        // column.
        var res = new Result(parent, append(parent, column, fkey, null).ToString());
        return res;
    }


    /// <summary>
    /// creates children records from an attribute of this record.
    /// </summary>
    /// <param name="pkey">the source attribute which is primary key.</param>
    /// <param name="child">the child table.</param>
    /// <returns>the result of the child query. the parent record could miss.</returns>
    public virtual Result selectChildren(DataAttribute pkey, Schema.Table child)
    {
        // The relation is asked of the child table, so its primary column is compared against this
        // table's columns and its foreign column is used in the child.
        var relation = child.relation(table);
        if (relation == null)
            throw new IllegalArgumentException(child.name + " is not the child of " + table.name);

        var src = table.column(pkey.definition());
        if (src == null)
            throw new IllegalArgumentException(pkey.name() + " is not the column of " + table.name);

        Schema.Column column;

        // if the actual primary key is specified, uses the child foreign key with the values.
        // if any other keys are specified, it should be the foreign key of this record and the value is the
        // foreign key of the child.
        // if the key is neither of primary key nor foreign key, it's illegal.
        if (src == relation.primary)
            column = relation.foreign;
        else
        {
            column = child.column(src.definition);
            if (!child.keys().contains(column))
                throw new IllegalArgumentException(pkey.name() + " is not the foreign key of " + child.name);
        }

        var res = new Result(child, append(child, column, pkey, null).ToString());
        return res;
    }

    /// <summary>
    /// Joins one term per non-null key; null entries are skipped without error, and each key is
    /// mapped to a child column by the same rules as the single-key form.
    /// </summary>
    public virtual Result selectChildren(DataAttribute[] keys, Schema.Table child)
    {
        var relation = child.relation(table);
        if (relation == null)
            throw new IllegalArgumentException(child.name + " is not the child of " + table.name);

        StringBuffer entire=null;
        for (var i = 0; i < keys.Length; ++i)
        {
            if (keys[i] == null)
                continue;

            var src = table.column(keys[i].definition());
            if (src == null)
                throw new IllegalArgumentException(keys[i].name() + " is not the column of " + table.name);

            Schema.Column column;
            // if the actual primary key is specified, uses the child foreign key with the values.
            // if any other keys are specified, it should be the foreign key of this record and the value is the
            // foreign key of the child.
            // if the key is neither of primary key nor foreign key, it's illegal.
            if (src == relation.primary)
                column = relation.foreign;
            else
            {
                column = child.column(src.definition);
                if (!child.keys().contains(column))
                    throw new IllegalArgumentException(keys[i].name() + " is not the foreign key of " + child.name);
            }

            entire = append(child, column, keys[i], entire);
        }

        var res = new Result(child, entire.ToString());
        return res;
    }

    private static StringBuffer append(Schema.Table table, Schema.Column column, DataAttribute att, StringBuffer sb)
    {
        if (column != null && (table.keys().contains(column) || table.uid() == column))
        {
            if (sb == null)
                sb = new StringBuffer();
            else
                sb.append('&');
            sb.append("@0x").append(Integer.toHexString(column.tag)).append('=');
            if (isStringDT(column.type))
                sb.append('"').append(escapeQuotes(att.toDcmString())).append('"');
            else
                sb.append(att.toDcmString());
            return sb;
        }
        throw new IllegalArgumentException("illegal column '" + att.name() + "'");
    }

    private static string escapeQuotes(string value)
    {
        // Null passes through unchanged; otherwise each double quote gets a leading backslash.
        return value == null ? value : value.Replace("\"", "\\\"");
    }

    // <id> <eq> <arg>
    private static string translate(string inp)
    {
        // Single pass that rewrites the expression: words become attribute tags, boolean literals
        // and all other characters (operators, spaces, digits) pass through, and quoted strings
        // are re-emitted in double quotes.
        var len = inp.Length;
        var sb = new StringBuffer();

        for (var i = 0; i < len; ++i)
        {
            var c = inp[i];
            if (Character.isLetter(c))
            {
                // An identifier runs over letters, digits, ':' and '_'; e stops on the first other
                // character, and setting i to e - 1 lets the loop's ++i resume there.
                var e = i;
                while (++e < len)
                {
                    var d = inp[e];
                    if (!Character.isLetterOrDigit(d) && d != ':' && d != '_')
                        break;
                }

                var id = inp.Substring(i, e - i);
                i = e - 1;

                // Boolean literals are kept as written, so a column named T, true, F or false
                // cannot be used in an expression.
                if (id == "T" || id == "true" || id == "F" || id == "false")
                {
                    sb.append(id);
                    continue;
                }

                // Other identifiers are resolved through the shared attribute dictionary and
                // emitted as @0x plus the hex tag, so a tag of 255 becomes @0xff; unknown names
                // throw.
                var attdef = lornevia.core.ContextBroker.infospace().getAttributeDefinition(id);
                if (attdef == null)
                    throw new IllegalArgumentException("undefined column '" + id + "'");

                sb.append("@0x").append(Integer.toHexString(attdef.getTag()));
            }
            else if (c == '"' || c == '\'')
            {
                // Either quote may open a string and only the same quote closes it. The output
                // always uses double quotes, and a missing closing quote still gets one appended
                // at the end of input.
                var delim = c;

                sb.append('"');
                while (++i < len)
                {
                    c = inp[i];
                    // A backslash is copied together with the character after it, so \' inside
                    // '...' does not end the string; a backslash as the last character is copied
                    // alone.
                    if (c == '\\' && i + 1 < len)
                    {
                        sb.append(c);
                        c = inp[++i];
                    }
                    else if (c == delim)
                        break;
                    sb.append(c);
                }
                sb.append('"');
            }
            else
                sb.append(c);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Result of one query. It stays incomplete until the listing's final batch arrives, and after
    /// observe it follows inserts and deletes.
    /// </summary>
    public sealed new class Result : CommandResult
    {
        private readonly Sink sink;
        private readonly Folder folder;
        /// <summary>
        /// Mixed list of Integer handles and Record objects. It is null until the first batch, then
        /// filled by Sink and changed by the listeners.
        /// </summary>
        private java.util.List records;
        Observer observer;
        Proxy.Listener added=null, removed=null;

        /// <summary>
        /// Receives the folder listing: construct parses each reply batch into records, and
        /// occurred marks the Result complete when a reply flagged complete is dispatched.
        /// </summary>
        class Sink : Proxy.Listener, DatabaseProxy.ReplyConstructor
        {
            Result result;
            public void occurred(Proxy.Message message)
            {
                var rep = (InternalReply)message;
                if (rep.complete)
                    result.complete();
            }
            
            internal Sink(Result a)
            {
                result = a;
            }

            /// <summary>
            /// Reads one batch of the listing: the handles of the matching records, kept as
            /// integers until they are asked for; the last batch is flagged complete.
            /// </summary>
            public virtual Proxy.Reply construct(DatabaseProxy proxy, ReadBuffer message)
            {
                InternalReply reply = new InternalReply(proxy, message);
                // Reply layout after the skipped leading int: a record count, a complete flag
                // (non-zero means the last batch), then count handles.
                message.skipInt();
                int count = message.getInt();
                reply.complete = message.getInt() != 0;
                // Locking the Result serialises batch appends. Batches accumulate into one list,
                // whose initial capacity is the first batch's count.
                lock (result)
                {
                    if (result.records == null)
                        result.records = new java.util.ArrayList(count);
                    for (int i = 0; i < count; i++)
                        result.records.add(new Integer(message.getInt()));
                }
                return reply;
            }
        }

        private class InternalReply : Proxy.Reply
        {
            public bool complete;

            internal InternalReply(DatabaseProxy source, ReadBuffer message) : base(source, message)
            {
                // Defaults to complete; construct overwrites it from the reply.
                complete = true;
            }

			public override void dispatch()
			{
			    // Partial batches stop here, so only the final reply is passed on to base
			    // dispatch; earlier ones were only parsed into records.
			    if (this.complete)
			        base.dispatch();
			}

        }

        /// <summary>
        /// Walks records by index through Result.get and reads the size anew on each hasNext, so
        /// rows added or removed by listeners during iteration shift what it sees.
        /// </summary>
        class RecordIterator : java.util.Iterator
        {
            private int cursor;
            Result result;
            public void @remove()
            {
                throw new UnsupportedOperationException();
            }

            public bool hasNext()
            {
                return cursor < result.records.size();
            }

            public object next()
            {
                return result.get(cursor++);
            }

            internal RecordIterator(Result a)
            {
                result = a;
                cursor = 0;
            }
        }

        public java.util.Iterator iterator()
        {
            // Returns null while the listing is incomplete, since state gives no iterator until
            // then.
            return (java.util.Iterator)state();
        }

        private lornevia.util.Logger logger()
        {
            return lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(SelectCommand)));
        }

        public Result(Schema.Table table, string qual) : base(table, null)
        {
            // Starts the listing right away on a static folder with the given qualification;
            // records then arrive through sink.
            sink = new Sink(this);
            folder = new Folder(table);
            folder.setFolderType(Folder.Type.Static);
			
            folder.setQualification(qual);
            folder.list(sink, null);
        }

        public override void complete()
        {
            base.complete();
        }

        public override object state()
        {
            return isCompleted() ? new RecordIterator(this) : null;
        }

        public Record get(int i)
        {
            // Returns null before completion. A handle is turned into a Record on first access and
            // stored back, so later calls return the same object.
            if (isCompleted())
            {
                var r = records.get(i);
                if (r is Integer)
                {
                    r = Record.newInstance(table, ((Integer)r).intValue());
                    records.set(i, r);
                }
                return (Record)r;
            }
            return null;
        }

        public int size()
        {
            // Reports 0, not the partial count, until the final batch arrives.
            return isCompleted() ? records.size() : 0;
        }

        public void observe(Observer value, bool all)
        {
            // The first call switches the folder to dynamic and registers insert and delete
            // listeners, using the 2 variants when all is set. Later calls only replace the
            // observer and keep the first choice of all.
            observer = value;

            if (added == null)
            {
                folder.setFolderType(Folder.Type.Dynamic);
                
                added = new InsertListener(this);
                
                if (all)
                    folder.addInsert2Listener(added);
                else
                    folder.addInsertListener(added);
                
                removed = new DeleteListener(this);
                
                if (all)
                    folder.addDelete2Listener(removed);
                else
                    folder.addDeleteListener(removed);
            }
        }

		/// <summary>
		/// Appends a Record for each inserted handle, but only once records exists; the observer is
		/// told either way.
		/// </summary>
		public class InsertListener : Proxy.Listener
		{
			private Result result;
			public void occurred(Proxy.Message message)
            {
                var e = (Folder.InsertEvent)message;
                var rec = Record.newInstance(result.table, e.handle);
                lock (result.folder)
                    if (result.records != null)
                        result.records.add(rec);
                if (result.observer != null)
                    result.observer.added(rec);
            }
			public InsertListener(Result a)
			{
			result = a;
			}
		};

		public class DeleteListener : Proxy.Listener
		{
			private Result result;
			public void occurred(Proxy.Message message)
            {
                // A linear search compares handles whether an entry is still an Integer or already
                // a Record, and removes the first match only. The observer gets the handle even
                // when no entry matched.
                var e = (Folder.DeleteEvent)message;
                lock (result.folder)
                    if (result.records != null)
                        for (var i = 0; i < result.records.size(); ++i)
                        {
                            var r = result.records.get(i);
                            var k = r is Integer ? ((Integer)r).intValue() : ((Record)r).handle;
                            if (k == e.handle)
                            {
                                result.records.remove(i);
                                break;
                            }
                        }
                if (result.observer != null)
                    result.observer.removed(e.handle);
            }
			public DeleteListener(Result a)
			{
			result = a;
			}
		}
    }

    /// <summary>
    /// Callback set by observe: added receives the new Record, removed only the handle of the
    /// deleted record.
    /// </summary>
    public interface Observer
    {
        void added(Record record);
        void removed(int exthan);
    }
}
}
