// Part of the stand-in for Oracle's EF6 provider for MySQL (MySql.Data.EntityFramework): turns the
// T-SQL that EF6's SQL Server generator writes into the dialect of MySQL/MariaDB.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace MySql.Data.EntityFramework
{
    /// <summary>
    /// Rewrites generated T-SQL for MySQL: bracket quoting, the dbo schema, statement separators,
    /// TOP to LIMIT, DML forms, CAST types and the functions the generator emits.
    /// </summary>
    internal static class MySqlDialect
    {
        private const char LiteralMark = '\u0001';

        private static readonly Regex Top = new Regex(@"\bTOP \(([^()]+)\) ", RegexOptions.IgnoreCase);
        private static readonly Regex Cast = new Regex(@"\bCAST\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex DatePart = new Regex(@"\bDATEPART\s*\(\s*(\w+)\s*,", RegexOptions.IgnoreCase);

        private static readonly Tuple<Regex, string>[] Functions =
        {
            Replacement(@"`dbo`\.", ""),
            Replacement(@"\bscope_identity\(\)", "LAST_INSERT_ID()"),
            Replacement(@"@@ROWCOUNT\b", "ROW_COUNT()"),
            Replacement(@"\bLEN\s*\(", "CHAR_LENGTH("),
            Replacement(@"\bDATALENGTH\s*\(", "LENGTH("),
            Replacement(@"\bCHARINDEX\s*\(", "LOCATE("),
            Replacement(@"\bCOUNT_BIG\s*\(", "COUNT("),
            Replacement(@"\bSysDateTime\s*\(\)", "NOW(6)"),
            Replacement(@"\bSysUtcDateTime\s*\(\)", "UTC_TIMESTAMP(6)"),
            Replacement(@"\bGetDate\s*\(\)", "NOW()"),
            Replacement(@"\bGetUtcDate\s*\(\)", "UTC_TIMESTAMP()"),
            Replacement(@"\bNEWID\s*\(\)", "UUID()"),
        };

        private static Tuple<Regex, string> Replacement(string pattern, string text)
        {
            return Tuple.Create(new Regex(pattern, RegexOptions.IgnoreCase), text);
        }

        public static string Rewrite(string sql)
        {
            var literals = new List<string>();
            string text = Quote(sql, literals).Trim();
            foreach (var function in Functions)
                text = function.Item1.Replace(text, function.Item2);
            text = Statements(text);
            text = Limits(text);
            text = Casts(text);
            text = DateParts(text);
            return Regex.Replace(text, LiteralMark + @"(\d+)" + LiteralMark, m => literals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>
        /// [name] becomes `name`; string literals are set aside (their backslashes doubled, MySQL
        /// reading them as escapes) so that no later step touches them.
        /// </summary>
        private static string Quote(string sql, List<string> literals)
        {
            var text = new StringBuilder(sql.Length);
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    int end = i + 1;
                    while (end < sql.Length && !(sql[end] == '\'' && (end + 1 >= sql.Length || sql[end + 1] != '\'')))
                        end += sql[end] == '\'' ? 2 : 1;
                    literals.Add(sql.Substring(i, Math.Min(end, sql.Length - 1) - i + 1).Replace("\\", "\\\\"));
                    text.Append(LiteralMark).Append(literals.Count - 1).Append(LiteralMark);
                    i = end;
                }
                else if (c == '[')
                {
                    int end = sql.IndexOf(']', i + 1);
                    while (end >= 0 && end + 1 < sql.Length && sql[end + 1] == ']')
                        end = sql.IndexOf(']', end + 2);
                    if (end < 0)
                        end = sql.Length;
                    text.Append('`').Append(sql.Substring(i + 1, end - i - 1).Replace("]]", "]").Replace("`", "``")).Append('`');
                    i = end;
                }
                else
                    text.Append(c);
            }
            return text.ToString();
        }

        /// <summary>
        /// INSERT and DELETE take INTO and FROM; the statements of a batch are separated by ';'.
        /// </summary>
        private static string Statements(string text)
        {
            if (Regex.IsMatch(text, @"^INSERT\s", RegexOptions.IgnoreCase))
            {
                text = Regex.Replace(text, @"^INSERT\s+(?!INTO\b)", "INSERT INTO ", RegexOptions.IgnoreCase);
                text = Regex.Replace(text, @"\bDEFAULT VALUES\b", "() VALUES ()", RegexOptions.IgnoreCase);
            }
            else if (Regex.IsMatch(text, @"^DELETE\s", RegexOptions.IgnoreCase))
                text = Regex.Replace(text, @"^DELETE\s+(?!FROM\b)", "DELETE FROM ", RegexOptions.IgnoreCase);
            if (Regex.IsMatch(text, @"^(INSERT|UPDATE|DELETE)\s", RegexOptions.IgnoreCase))
                text = Regex.Replace(text, @"\s*\n(?=SELECT\b)", ";\n", RegexOptions.IgnoreCase);
            return text;
        }

        /// <summary>
        /// SELECT TOP (n) ... becomes SELECT ... LIMIT n, the LIMIT placed at the end of the
        /// query that the TOP belongs to (the closing parenthesis around it, or the text's end).
        /// </summary>
        private static string Limits(string text)
        {
            Match top;
            while ((top = Top.Match(text)).Success)
            {
                text = text.Remove(top.Index, top.Length);
                int end = ScopeEnd(text, top.Index);
                text = text.Insert(end, (end > 0 && char.IsWhiteSpace(text[end - 1]) ? "" : " ") + "LIMIT " + top.Groups[1].Value.Trim());
            }
            return text;
        }

        /// <summary>The index of the ')' that closes the scope holding position, or of the end.</summary>
        private static int ScopeEnd(string text, int position)
        {
            int depth = 0;
            for (int i = position; i < text.Length; i++)
            {
                if (text[i] == '(')
                    depth++;
                else if (text[i] == ')' && --depth < 0)
                    return i;
                else if (text[i] == ';' && depth == 0)
                    return i;
            }
            return text.Length;
        }

        /// <summary>CAST(x AS t) with a SQL Server type t gets the MySQL type of the same kind.</summary>
        private static string Casts(string text)
        {
            int from = 0;
            Match cast;
            while ((cast = Cast.Match(text, from)).Success)
            {
                int open = cast.Index + cast.Length;
                int close = ScopeEnd(text, open);
                int depth = 0, asAt = -1;
                for (int i = open; i < close; i++)
                {
                    if (text[i] == '(') depth++;
                    else if (text[i] == ')') depth--;
                    else if (depth == 0 && string.Compare(text, i, " AS ", 0, 4, StringComparison.OrdinalIgnoreCase) == 0) asAt = i;
                }
                from = open;
                if (asAt < 0)
                    continue;
                string type = text.Substring(asAt + 4, close - asAt - 4).Trim();
                string name = Regex.Match(type, @"^\w+").Value.ToLowerInvariant();
                string mysqlType;
                switch (name)
                {
                    case "bit": case "tinyint": case "smallint": case "int": case "bigint": mysqlType = "SIGNED"; break;
                    case "float": case "real": mysqlType = "DOUBLE"; break;
                    case "datetime": case "datetime2": case "smalldatetime": mysqlType = "DATETIME"; break;
                    case "datetimeoffset": mysqlType = "DATETIME"; break;
                    case "nvarchar": case "varchar": case "nchar": case "char": case "ntext": case "text": case "uniqueidentifier": mysqlType = "CHAR"; break;
                    case "money": case "smallmoney": mysqlType = "DECIMAL(19,4)"; break;
                    default: mysqlType = type; break;
                }
                text = text.Substring(0, asAt + 4) + mysqlType + text.Substring(close);
            }
            return text;
        }

        /// <summary>DATEPART(unit, x) becomes EXTRACT(unit FROM x), or the function for that unit.</summary>
        private static string DateParts(string text)
        {
            Match call;
            while ((call = DatePart.Match(text)).Success)
            {
                int start = call.Index + call.Length;
                int close = ScopeEnd(text, start);
                string unit = call.Groups[1].Value.ToUpperInvariant();
                string value = text.Substring(start, close - start).Trim();
                string replaced;
                if (unit == "WEEKDAY" || unit == "DAYOFYEAR")
                    replaced = (unit == "WEEKDAY" ? "DAYOFWEEK(" : "DAYOFYEAR(") + value + ")";
                else if (unit == "MILLISECOND")
                    replaced = "(EXTRACT(MICROSECOND FROM " + value + ") DIV 1000)";
                else
                    replaced = "EXTRACT(" + unit + " FROM " + value + ")";
                text = text.Substring(0, call.Index) + replaced + text.Substring(close + 1);
            }
            return text;
        }
    }
}
