// Stands in for the qualification expressions of dbserver.exe (the DbS stand-in): the rows a folder
// of lornevia.toolkit.database holds. The grammar is the one SelectCommand writes:
//   expression ::= term { (&& | & | || | |) term }        (left to right)
//   term       ::= id op literal | ! term | ( expression )
//   op         ::= <= | < | > | >= | = | == | !=
//   literal    ::= "text" (\" for a quote) | [-]digits[.digits] | T | true | F | false
//   id         ::= @0x<hex tag> | a column's attribute name (an "infoset:" prefix is dropped)
// Text compares as text (* and ? match any run and any one character); numbers (uid columns too)
// compare as numbers; a row without the value compares as empty text or fails a number test.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Dbs
{
    public abstract class Qualification
    {
        public abstract bool Matches(Row row);

        private sealed class All : Qualification { public override bool Matches(Row row) { return true; } }

        private sealed class Not : Qualification
        {
            public Qualification term;
            public override bool Matches(Row row) { return !term.Matches(row); }
        }

        private sealed class Both : Qualification
        {
            public Qualification left, right;
            public bool and;
            public override bool Matches(Row row) { return and ? left.Matches(row) && right.Matches(row) : left.Matches(row) || right.Matches(row); }
        }

        private sealed class Compare : Qualification
        {
            public Column column;
            public string op;
            public string text;
            public double? number;
            private Regex glob;

            public override bool Matches(Row row)
            {
                if (column == null) return op == "!=";
                int order;
                if (ColumnType.IsNumber(column.type))
                {
                    double? v = row.Number(column);
                    if (!v.HasValue || !number.HasValue) return op == "!=";
                    order = v.Value.CompareTo(number.Value);
                }
                else
                {
                    string v = row.Text(column) ?? "";
                    if ((op == "=" || op == "==" || op == "!=") && (text.IndexOf('*') >= 0 || text.IndexOf('?') >= 0))
                    {
                        if (glob == null)
                            glob = new Regex("^" + Regex.Escape(text).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.Singleline);
                        return glob.IsMatch(v) == (op != "!=");
                    }
                    order = string.CompareOrdinal(v, text);
                }
                switch (op)
                {
                    case "<": return order < 0;
                    case "<=": return order <= 0;
                    case ">": return order > 0;
                    case ">=": return order >= 0;
                    case "!=": return order != 0;
                    default: return order == 0;
                }
            }
        }

        /// <summary>The qualification of text over a table; an empty text takes every row.</summary>
        public static Qualification Parse(string text, Table table)
        {
            Parser p = new Parser { s = text ?? "", table = table };
            p.Blank();
            if (p.i >= p.s.Length) return new All();
            Qualification q = p.Expression();
            p.Blank();
            if (p.i < p.s.Length) throw new FormatException("unexpected '" + p.s.Substring(p.i) + "'");
            return q;
        }

        private sealed class Parser
        {
            public string s;
            public int i;
            public Table table;

            public void Blank() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

            private bool Take(string t)
            {
                Blank();
                if (string.CompareOrdinal(s, i, t, 0, t.Length) != 0) return false;
                i += t.Length;
                return true;
            }

            public Qualification Expression()
            {
                Qualification q = Term();
                for (;;)
                {
                    bool and;
                    if (Take("&&") || Take("&")) and = true;
                    else if (Take("||") || Take("|")) and = false;
                    else return q;
                    q = new Both { left = q, right = Term(), and = and };
                }
            }

            private Qualification Term()
            {
                if (Take("!")) return new Not { term = Term() };
                if (Take("("))
                {
                    Qualification q = Expression();
                    if (!Take(")")) throw new FormatException("')' expected");
                    return q;
                }
                Compare c = new Compare { column = Id() };
                foreach (string op in new[] { "<=", ">=", "==", "!=", "<", ">", "=" })
                    if (Take(op)) { c.op = op; break; }
                if (c.op == null) throw new FormatException("operator expected at " + i);
                c.text = Literal();
                double n;
                if (c.text == "T" || c.text == "true") c.number = 1;
                else if (c.text == "F" || c.text == "false") c.number = 0;
                else if (double.TryParse(c.text, NumberStyles.Float, CultureInfo.InvariantCulture, out n)) c.number = n;
                return c;
            }

            private Column Id()
            {
                Blank();
                int start = i;
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '@' || s[i] == ':' || s[i] == '_')) i++;
                string id = s.Substring(start, i - start);
                if (id.StartsWith("@0x", StringComparison.OrdinalIgnoreCase))
                    return table.Column(Convert.ToInt32(id.Substring(3), 16));
                if (id.Length == 0) throw new FormatException("column expected at " + start);
                id = id.Substring(id.IndexOf(':') + 1);
                return table.columns.Find(c => string.Equals(c.name, id, StringComparison.OrdinalIgnoreCase));
            }

            private string Literal()
            {
                Blank();
                if (i < s.Length && s[i] == '"')
                {
                    StringBuilder sb = new StringBuilder();
                    for (i++; i < s.Length && s[i] != '"'; i++)
                    {
                        if (s[i] == '\\' && i + 1 < s.Length && s[i + 1] == '"') i++;
                        sb.Append(s[i]);
                    }
                    i++;
                    return sb.ToString();
                }
                int start = i;
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.' || s[i] == '-' || s[i] == '+')) i++;
                if (i == start) throw new FormatException("literal expected at " + start);
                return s.Substring(start, i - start);
            }
        }
    }
}
