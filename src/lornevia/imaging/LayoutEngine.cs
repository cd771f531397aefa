/*
 * Lays out named rectangular cells inside a rectangle from a small text description such as
 * column(inset=4 row(cell(name=a) cell(name=b))). Parser fills a list with beads in preorder, and
 * Outline's beads list has that same flat shape: each bead's count covers itself and all its
 * descendants, so siblings are found by skipping counts. Outline can expand a grid shorthand into
 * the full syntax, list and remove cells, and write the tree back as text or XML. LayoutEngine
 * holds the current Outline and notifies ChangeListeners when it is set. Its generate method walks
 * the list, dividing the rectangle among children and passing each cell's bounds to a Resizer.
 */
using lornevia.util;
using lornevia.xml;
using System;
using System.Collections;
using Rectangle = java.awt.Rectangle;
using System.Text;
using System.IO;

namespace lornevia.imaging {
    public partial class LayoutEngine {
        /// <summary>
        /// Kinds of layout node: a column stacks its children vertically and splits the height, a
        /// row places them side by side and splits the width, and a cell is a named leaf.
        /// </summary>
        private sealed class BeadType : IntEnum {
            public static readonly BeadType COLUMN = new BeadType("COLUMN", 1);
            public static readonly BeadType ROW = new BeadType("ROW", 2);
            public static readonly BeadType CELL = new BeadType("CELL", 3);

            BeadType(string name, int value) : base(name, value) {
            }

            /// <summary>
            /// Maps the lowercase keywords of the description to a kind. The match is
            /// case-sensitive, so "Row" raises ArgumentException.
            /// </summary>
            public static BeadType parse(String value) {
                if(value.Equals(("column"))) {
                    return COLUMN;
                }
                if(value.Equals(("row"))) {
                    return ROW;
                }
                if(value.Equals(("cell"))) {
                    return CELL;
                }
                throw new ArgumentException(value);
            }

            public override Object MemberwiseClone() {
                return base.MemberwiseClone();
            }
        }  //BeadType

        /// <summary>
        /// One node of the outline tree in its flat form. count is the number of beads in this
        /// node's subtree including itself, so a cell has 1 and the next sibling of the bead at
        /// index k sits at k + count.
        /// </summary>
        private class Bead {
            internal BeadType type;
            internal String cell;
            internal bool @fixed;
            /// <summary>
            /// Gap in pixels between this container's children. The parser gives each child its
            /// parent's inset as the default.
            /// </summary>
            internal int inset;
            internal float spanValue;
            internal int count;

            internal Bead(BeadType type, int inset) {
                this.type = type;
                cell = ("");
                this.inset = inset;
                spanValue = 1.0f;
                @fixed = false;
                count = 1;
            }

            /// <summary>
            /// Values up to 1.0 are proportional weights shared among siblings. Values above 1.0
            /// mark the bead fixed and are used as a rounded size in pixels. A negative span
            /// becomes 0.5, so "-3" acts as half weight.
            /// </summary>
            internal virtual void span(String v) {
                spanValue = Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture);
                if ((spanValue < 0.0F)) {
                    spanValue = 0.5f;
                }
                @fixed = (spanValue > 1.0);
            }

            public override String ToString() {
                StringBuilder sb = new StringBuilder(type.ToString());
                sb.Append(" '").Append(cell).Append("'");
                sb.Append((!@fixed) ? " " : " fixed ").Append(spanValue).Append(' ').Append(
                    count);
                return sb.ToString();
            }
        }  //Bead

        public partial class Outline {
            public readonly IList beads;

            private static readonly System.Globalization.NumberFormatInfo format = System.Globalization.NumberFormatInfo.InvariantInfo;
            /// <summary>
            /// Expands the grid shorthand "COLSxROWS" or "COLSxROWS/INSET" into the full syntax: a
            /// column holding ROWS rows of COLS cells each, numbered across each row. Text starting
            /// with '&lt;' or a non-digit is returned trimmed and otherwise unchanged.
            /// </summary>
            public static String convert(String description) {
                description = description.Trim();
                if(!description.StartsWith(("<")) && Char.IsDigit(description[0])) {
                    Tokenizer t = new Tokenizer(description, ("x/"), false);
                    int col = Convert.ToInt32(t.nextToken());
                    int row = Convert.ToInt32(t.nextToken());
                    int inset =
                        (!t.hasMoreTokens()) ? 0 : Convert.ToInt32(t.nextToken());
                    // Zero padding one character shorter than the digit count of the largest cell
                    // number. For 4x3 the largest is 11, so the pad is "0".
                    String zeldge = ("0000000000").Substring(0, Convert.ToString(
                        (row * col) - 1).Length - 1);
                    StringBuilder sb = new StringBuilder("column( inset=").Append(
                        inset).Append('\n');
                    int n = 0;
                    for(int r = 0; r < row; r++) {
                        sb.Append("  row(\n");
                        for(int c = 0; c < col; c++) {
                            int num = n++;
                            String s = Convert.ToString(num);
                            // Cuts the pad by the number's own length less one. With pad "0", 7
                            // becomes "07" while 10 gets no prefix, so names run 00 to 11.
                            sb.Append("    cell(name=").Append(zeldge.Substring(Convert.ToString(s).Length - 1)).Append(s).Append(" )\n");
                        }
                        sb.Append("  )\n");
                    }
                    sb.Append(")\n");
                    return sb.ToString();
                }
                return description;
            }

            public static String[] getCellNames(String config) {
                return new Outline(config).getCellNames();
            }

            /// <summary>
            /// Collects cell names in preorder, which for a column of rows is row by row, left to
            /// right. Duplicates are kept, and unnamed cells appear as empty strings.
            /// </summary>
            public virtual String[] getCellNames() {
                System.Collections.ArrayList names = new ArrayList();
                IEnumerator enumerator = beads.GetEnumerator();
                while(enumerator.MoveNext()) {
                    Bead b = (Bead) enumerator.Current;
                    if(b.type == BeadType.CELL) {
                        names.Add(b.cell);
                    }
                }
                int sizeToCreate;
                sizeToCreate = names.Count;
                if((sizeToCreate < 0)) {
                    throw new IndexOutOfRangeException();
                }
                Array tempArray;
                tempArray = Array.CreateInstance(typeof(System.String), sizeToCreate);
                String[] s;
                try {
                    names.CopyTo(tempArray);
                    s = (String[]) tempArray;
                }
                catch(System.InvalidCastException) {
                    throw new ArrayTypeMismatchException();
                }
                return s;
            }

            /// <summary>
            /// Removes the first cell in preorder whose name equals name. Any row or column left
            /// with no children as a result is dropped too, up to the root.
            /// </summary>
            public virtual void removeCell(String name) {
                remove(0, name);
            }

            /// <summary>
            /// Returns a positive value when name is not found in the subtree at pos: that
            /// subtree's bead count, so the caller can skip to the next sibling. When the cell is
            /// found, it returns minus the number of beads removed. Example: for column(row(cell
            /// a)), removing a deletes the cell (-1), the now empty row (-2) and then the column
            /// (-3), leaving the list empty.
            /// </summary>
            private int remove(int pos, String name) {
                Bead b = (Bead) beads[pos];
                if(b.type == BeadType.CELL) {
                    if(name.Equals(b.cell)) {
                        beads.RemoveAt(pos);
                        return -1;
                    }
                    return 1;
                }
                for(int i = 1; i < b.count;) {
                    int count = remove(pos + i, name);
                    if(count < 0) {
                        // count is negative here, so this shrinks the container's subtree size by
                        // the number of beads removed below it.
                        b.count -= -count;
                        if(b.count == 1) {
                            // eliminate useless row or column
                            beads.RemoveAt(pos);
                            // Counts the container itself among the removed beads before reporting
                            // to its parent.
                            count -= 1;
                        }
                        return count;
                    }
                    i += count;
                }
                return b.count;
            }

            private void indent(TextWriter wrt, int count) {
                for(int i = 0; i < count; i++) {
                    wrt.Write(" ");
                }
            }

            /// <summary>
            /// Writes the subtree at node in the same syntax the parser reads, with two spaces of
            /// indent per depth. inset is the parent's inset. The attribute is written only when it
            /// differs, because the parser would give the child the parent's value anyway.
            /// </summary>
            private void write(TextWriter wrt, int node, int inset, int depth) {
                if(node >= beads.Count) {
                    return;
                }
                Bead b = (Bead) beads[node];
                indent(wrt, 2 * depth);
                wrt.Write(b.type.ToString().ToLower());
                wrt.Write("(");
                // The tolerance avoids writing span=1.00 when float error leaves spanValue just off 1.
                if(Math.Abs(b.spanValue - 1f) > 0.00001) {
                    // The "F" format with invariant info writes two decimals, so a span of 0.333
                    // is written as 0.33.
                    wrt.Write(" span=" + b.spanValue.ToString("F", format));
                }
                if(inset != b.inset) {
                    wrt.Write(" inset=" + Convert.ToString(b.inset));
                }
                if(b.type == BeadType.CELL) {
                    wrt.Write(" name='" + b.cell + "'");
                    wrt.Write(" )\n");
                } else {
                    wrt.Write("\n");
                    // Steps from child to child by each child's bead count, leaving grandchildren
                    // to the recursive call.
                    for(int i = 1; i < b.count;) {
                        write(wrt, node + i, b.inset, depth + 1);
                        i += ((Bead) beads[node + i]).count;
                    }
                    indent(wrt, 2 * depth);
                    wrt.Write(")\n");
                }
            }

            /// <summary>
            /// Same walk as the text writer, emitting each bead as an element named by its kind.
            /// span, inset and name become attributes, and children are nested inside.
            /// </summary>
            private void write(XmlWriter wrt, int node, int inset) {
                if(node >= beads.Count) {
                    return;
                }
                Bead b = (Bead) beads[node];
                wrt.writeStartElement(b.type.ToString().ToLower());
                if(Math.Abs(b.spanValue - 1f) > 0.00001) {
                    wrt.writeAttributeString(("span"), b.spanValue.ToString("F",format));
                }
                if(inset != b.inset) {
                    wrt.writeAttributeString(("inset"), Convert.ToString(b.inset));
                }
                if(b.type == BeadType.CELL) {
                    wrt.writeAttributeString(("name"), b.cell);
                } else {
                    for(int i = 1; i < b.count;) {
                        write(wrt, node + i, b.inset);
                        i += ((Bead) beads[node + i]).count;
                    }
                }
                wrt.writeEndElement();
            }
        }  //Outline

        /// <summary>
        /// Tokenizer and recursive-descent reader for the description syntax; it appends beads to
        /// the given list in preorder. A single punctuation character uses its own code as the
        /// token. The codes EOS, STRING and IDENT are taken from the private-use range, away from
        /// those punctuation codes.
        /// </summary>
        private class Parser {
            public const char EOS = '\uE000';
            public const char STRING = '\uE001';
            public const char IDENT = '\uE002';

            IList beads;
            String config;
            int token;
            String value;
            int pos;
            /// <summary>
            /// Start of the current token, used as the excerpt in error messages.
            /// </summary>
            int anc;

            public Parser(IList beads, String config) {
                this.beads = beads;
                this.config = config;
                token = 0;
                value = ("");
                pos = 0;
                // Reads the first token so that parse finds it ready in token and value.
                read();
            }

            public virtual bool eos() {
                return (!((pos < config.Length)));
            }

            char peek() {
                return (eos()) ? EOS : config[pos];
            }

            char next() {
                while(Char.IsWhiteSpace(peek())) {
                    pos++;
                }
                return peek();
            }

            /// <summary>
            /// Skips whitespace and reads one token into token and value. Text in single or double
            /// quotes becomes STRING without the quotes. A run of letters, digits, '+', '-' and '.'
            /// becomes IDENT, so 1.5 and -2 are identifiers. Any other character is its own token.
            /// Returns false at end of input or on an unterminated quote.
            /// </summary>
            bool read() {
                char c = next();
                anc = pos;
                if(c == EOS) {
                    return false;
                }
                if(c == '\"' || c == '\'') {
                    char quote = c;
                    int begin = ++pos;
                    c = peek();
                    while(c != quote) {
                        // EOS is assumed != any ASCII character
                        if(c == EOS) {
                            return false;
                        }
                        pos++;
                        c = peek();
                    }
                    token = STRING;
                    value = config.Substring(begin, pos - begin);
                    pos++;
                } else {
                    int begin = pos;
                    c = peek();
                    // allow for characters '+', '-', '.'
                    while(Char.IsLetterOrDigit(c) || c == '+' || c == '-' || c == '.') {
                        pos++;
                        c = peek();
                    }
                    while(Char.IsLetterOrDigit(peek())) {
                        pos++;
                    }
                    if(begin == pos) {
                        token = c;
                        value = ("");
                        pos++;
                    } else {
                        token = IDENT;
                        value = config.Substring(begin, pos - begin);
                    }
                }
                return true;
            }

            /// <summary>
            /// The message is the rest of the input from the start of the offending token, or
            /// "premature end" when the input is used up.
            /// </summary>
            private void raise() {
                throw new FormatException((!eos()) ? config.Substring(anc) : "premature end");
            }

            /// <summary>
            /// Parses one whole description. The root's count must equal the list size, which holds
            /// only when the list started empty. Anything other than whitespace after the closing
            /// parenthesis is an error.
            /// </summary>
            public virtual void parse() {
                if(parse(0) != beads.Count) {
                    throw new InvalidOperationException();
                }
                if(next() != EOS) {
                    raise();
                }
            }

            /// <summary>
            /// Parses kind(attributes children) starting at the current IDENT and returns the
            /// subtree's bead count. The bead is added before its children so the list stays in
            /// preorder. Attributes must come before any child, so an inset attribute is already
            /// set when children take it as their default.
            /// </summary>
            int parse(int inset) {
                if(token != IDENT) {
                    raise();
                }
                Bead b = new Bead(BeadType.parse(value), inset);
                beads.Add(b);
                int count = 1;
                if(!read() || token != '(') {
                    raise();
                }
                bool bb = false;
                while(true) {
                    if(!read()) {
                        raise();
                    }
                    if(token == IDENT) {
                        String name = value;
                        // An identifier followed by '=' is an attribute; otherwise it names a
                        // child bead, and cells may not have children.
                        if(next() == '=') {
                            // Consumes the '=' token; the next read fetches the value.
                            read();
                            if(bb || !read() || (token != IDENT
                                                 && token != STRING)) {
                                raise();
                            }
                            // Unknown attribute names, and name on a row or column, are read and
                            // then ignored.
                            if(name.Equals(("span"))) {
                                b.span(value);
                            } else if(name.Equals(("inset"))) {
                                b.inset = Convert.ToInt32(value);
                            } else if(name
                                       .Equals(("name"))
                                       && b.type == BeadType.CELL) {
                                b.cell = value;
                            }
                        } else if(b.type != BeadType.CELL) {
                            count += parse(b.inset);
                            bb = true;
                        } else {
                            raise();
                        }
                    } else if(token == ')') {
                        break;
                    } else {
                        raise();
                    }
                }
                b.count = count;
                return count;
            }
        }  //Parser

        /// <summary>
        /// Notified with the engine each time its outline is set or reconfigure is called.
        /// </summary>
        public interface ChangeListener : java.util.EventListener {
            void occurred(LayoutEngine sender);
        }

        /// <summary>
        /// Receives the name and computed bounds of each cell during generate. Unnamed cells arrive
        /// with an empty name.
        /// </summary>
        public interface Resizer {
            void resize(LayoutEngine engine, String cell, Rectangle bounds);
        }

        /// <summary>
        /// Current outline. While it is null, reconfigure and generate do nothing.
        /// </summary>
        private Outline config;

        /// <summary>
        /// Created when the first listener is added and set back to null when the last one is
        /// removed.
        /// </summary>
        private EventMulticaster multicaster;

        public virtual void setOutline(Outline value) {
            config = value;
            reconfigure();
        }

        public virtual void setOutline(String value) {
            setOutline(new Outline(value));
        }

        public virtual Outline getOutline() {
            return config;
        }

        public virtual void reconfigure() {
            if(config == null) {
                return;
            }
            if(multicaster != null) {
                foreach(ChangeListener chngLstnr in multicaster.invocations()) {
                    chngLstnr.occurred(this);
                }
            }
        }

        public virtual void addListener(ChangeListener listener) {
            if(listener == null) {
                return;
            }
            if(multicaster == null) {
                multicaster = new EventMulticaster();
            }
            multicaster.add(listener);
        }

        public virtual void removeListener(ChangeListener listener) {
            if(listener == null || multicaster == null) {
                return;
            }
            multicaster.remove(listener);
            if(multicaster.isEmpty()) {
                multicaster = null;
            }
        }

        /// <summary>
        /// Lays the outline out inside rc, calling handler once for each cell in the tree.
        /// </summary>
        public virtual void generate(Resizer handler, Rectangle rc) {
            if(config == null) {
                return;
            }
            generate(handler, 0, rc);
        }

        /// <summary>
        /// Divides rc among the children of the bead at node. Fixed children get their rounded span
        /// in pixels, and the insets between children are set aside. What remains is shared among
        /// the other children in proportion to their spans. Example: a row 100 wide with inset 4
        /// and children span=20, span=1 and span=1 has 100 - 8 - 20 = 72 to share, giving widths
        /// 20, 36 and 36 at x offsets 0, 24 and 64.
        /// </summary>
        private void generate(Resizer handler, int node, Rectangle rc) {
            if(node >= config.beads.Count) {
                return;
            }
            Bead b = (Bead) config.beads[node];
            // The last bead in the list has no children, so a cell there gets the whole rectangle.
            // This includes an outline that is a single cell.
            if(node == config.beads.Count - 1) {
                if(b.type == BeadType.CELL) {
                    handler.resize(this, b.cell, rc);
                }
                return;
            }
            int nonFloat = 0;
            // Starting at minus one inset and adding one per child gives the total of the gaps
            // between children: three children with inset 4 give 8.
            int totalInset = (b.count > 1) ? -b.inset : 0;
            float totalFloat = 0.0F;
            for(int i = 1; i < b.count;) {
                Bead b1 = (Bead) config.beads[node + i];
                if(b1.@fixed) {
                    nonFloat += (int) Math.Round(b1.spanValue, MidpointRounding.AwayFromZero);
                } else {
                    totalFloat += b1.spanValue;
                }
                totalInset += b.inset;
                i += b1.count;
            }
            // Keeps the division below from dividing by zero when every child is fixed.
            if(totalFloat <= 1e-10F) {
                totalFloat = 1e-10F;
            }
            int available = (b.type == BeadType.COLUMN) ? rc.height : rc.width;
            available -= totalInset + nonFloat;
            if(available < 0) {
                available = 0;
            }
            int pos = 0;
            for(int i = 1; i < b.count;) {
                Bead b1 = (Bead) config.beads[node + i];
                int size = (b1.@fixed)
                           ? (int) Math.Round(b1.spanValue, MidpointRounding.AwayFromZero)
                           : com.ms.vjsharp.util.Utilities.floatToInt((available * b1.spanValue) / totalFloat);
                // i now points past this child, so i >= b.count means this is the last child.
                i += b1.count;
                Rectangle rc1 = new Rectangle(rc);
                if(b.type == BeadType.COLUMN) {
                    rc1.y = rc1.y + pos;
                    if(!b1.@fixed) {
                        // A proportional child that would overrun the parent's far edge is cut to
                        // fit. The last proportional child is always stretched or shrunk to that
                        // edge, which absorbs the rounding left by the division. Fixed children
                        // keep their size even if they overrun.
                        if(i >= b.count || rc1.y + size > rc.y + rc.height) {
                            size = (rc.y + rc.height) - rc1.y; // force it to fit
                        }
                        if(size < 0) {
                            size = 0;
                        }
                    }
                    rc1.height = size;
                } else {
                    rc1.x = rc1.x + pos;
                    if(!b1.@fixed) {
                        if(i >= b.count || rc1.x + size > rc.x + rc.width) {
                            size = (rc.x + rc.width) - rc1.x; // force it to fit
                        }
                        if(size < 0) {
                            size = 0;
                        }
                    }
                    rc1.width = size;
                }
                if(b1.type == BeadType.CELL) {
                    handler.resize(this, b1.cell, rc1);
                } else {
                    // node + i - b1.count is this child's own index, since i was already advanced
                    // past it.
                    generate(handler, node + i - b1.count, rc1);
                }
                // Offsets are relative to the parent's origin, with one inset after every child.
                pos += size + b.inset;
            }
        }
    }  //LayoutEngine
}
