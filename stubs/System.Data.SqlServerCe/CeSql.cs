// Part of the SQL Server Compact stand-in: turns the T-SQL that SQL Server Compact takes into the
// SQLite dialect (TOP, (max) sizes, IDENTITY, rowversion, @@IDENTITY, @@DBTS, N'..' literals,
// INFORMATION_SCHEMA views, case-insensitive text as Compact compares it). The change notification
// of the data layer (017) reads SQL Server's sys.tables, sys.dm_db_index_usage_stats, db_id() and
// @@DBTS: those are answered from SQLite's tables and a record of each table's last write.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Where SQL Server Compact runs T-SQL in its own engine, this code rewrites each command into
    /// SQLite text first. Translate splits the command into quoted literals and the text between
    /// them, and rewrites only the text between. TOP becomes a trailing LIMIT. A CREATE TABLE is
    /// rebuilt by TranslateCreateTable, which also adds statements to the caller's after list:
    /// unique indexes for named primary keys, triggers for rowversion columns and triggers that
    /// record each table's last write. The caller must run these after the command itself.
    /// </summary>
    internal static class CeSql
    {
        private const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        private const string TablesView =
            "(SELECT name COLLATE NOCASE AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master " +
            "WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_ce!_%' ESCAPE '!')";

        private const string ColumnsView =
            "(SELECT m.name COLLATE NOCASE AS TABLE_NAME, p.name COLLATE NOCASE AS COLUMN_NAME, p.type AS DATA_TYPE, " +
            "p.cid + 1 AS ORDINAL_POSITION, CASE p.\"notnull\" WHEN 0 THEN 'YES' ELSE 'NO' END AS IS_NULLABLE, " +
            "p.dflt_value AS COLUMN_DEFAULT FROM sqlite_master AS m JOIN pragma_table_info(m.name) AS p WHERE m.type = 'table')";

        private const string IndexesView =
            "(SELECT m.tbl_name COLLATE NOCASE AS TABLE_NAME, substr(m.name, instr(m.name, '$') + 1) COLLATE NOCASE AS INDEX_NAME, i.name AS COLUMN_NAME, " +
            "i.seqno + 1 AS ORDINAL_POSITION, CASE WHEN substr(m.name, instr(m.name, '$') + 1) LIKE 'PK!_%' ESCAPE '!' THEN 1 ELSE 0 END AS PRIMARY_KEY " +
            "FROM sqlite_master AS m JOIN pragma_index_info(m.name) AS i WHERE m.type = 'index')";

        private const string SysTablesView =
            "(SELECT rowid AS object_id, name COLLATE NOCASE AS name FROM sqlite_master " +
            "WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_ce!_%' ESCAPE '!')";

        private const string UsageStatsView =
            "(SELECT m.rowid AS object_id, 1 AS database_id, u.last_user_update AS last_user_update " +
            "FROM __ce_usage AS u JOIN sqlite_master AS m ON m.type = 'table' AND m.name = u.name)";

        private static readonly Regex Top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*([@\w]+)\s*\)|([@\w]+))", Opt);
        private static readonly Regex CreateTable = new Regex(@"^\s*CREATE\s+TABLE\s+([\[\]""\w]+)\s*\((.*)\)\s*;?\s*$", Opt);
        private static readonly Regex CreateIndex = new Regex(@"^\s*CREATE\s+(UNIQUE\s+)?(?:(?:NON)?CLUSTERED\s+)?INDEX\s+([\[\]""\w]+)\s+ON\s+([\[\]""\w]+)", Opt);
        private static readonly Regex DropIndex = new Regex(@"^\s*DROP\s+INDEX\s+([\[\]""\w]+)\.([\[\]""\w]+)", Opt);
        private static readonly Regex IdentityInsert = new Regex(@"^\s*SET\s+IDENTITY_INSERT\b.*$", Opt);

        /// <summary>
        /// The SQLite text for one command, plus statements to run after it (indexes for named primary
        /// keys and the triggers that keep rowversion columns).
        /// </summary>
        public static string Translate(string sql, List<string> after)
        {
            // SET IDENTITY_INSERT has no effect here, unlike in SQL Server Compact, where it turns
            // explicit identity values on and off. The statement returned yields no rows, and
            // SQLite accepts explicit values for an AUTOINCREMENT key anyway.
            if (IdentityInsert.IsMatch(sql))
                return "SELECT 1 WHERE 0";
            // index names belong to their table in SQL Server Compact, to the database in SQLite
            sql = CreateIndex.Replace(sql, m => "CREATE " + m.Groups[1].Value + "INDEX " + IndexName(m.Groups[3].Value, m.Groups[2].Value) + " ON " + m.Groups[3].Value);
            sql = DropIndex.Replace(sql, m => "DROP INDEX " + IndexName(m.Groups[1].Value, m.Groups[2].Value));
            Match create = CreateTable.Match(sql);
            if (create.Success)
                return TranslateCreateTable(create.Groups[1].Value, create.Groups[2].Value, after);

            var sb = new StringBuilder();
            string limit = null;
            foreach (var seg in Segments(sql))
            {
                if (seg.Literal)
                {
                    sb.Append(seg.Text);
                    continue;
                }
                string t = seg.Text;
                t = Regex.Replace(t, @"\(\s*max\s*\)", "", Opt);
                t = Regex.Replace(t, @"@@IDENTITY\b", "last_insert_rowid()", Opt);
                t = Regex.Replace(t, @"@@DBTS\b", m => "(SELECT ce_rowversion(v) FROM __ce_dbts)", Opt);
                t = Regex.Replace(t, @"\bINFORMATION_SCHEMA\.TABLES\b", m => TablesView, Opt);
                t = Regex.Replace(t, @"\bsys\.tables\b", m => SysTablesView, Opt);
                t = Regex.Replace(t, @"\bsys\.dm_db_index_usage_stats\b", m => UsageStatsView, Opt);
                t = Regex.Replace(t, @"\bINFORMATION_SCHEMA\.COLUMNS\b", m => ColumnsView, Opt);
                t = Regex.Replace(t, @"\bINFORMATION_SCHEMA\.INDEXES\b", m => IndexesView, Opt);
                t = Regex.Replace(t, @"\bDEFAULT\s+(\w+\s*\(\s*\))", "DEFAULT ($1)", Opt);
                t = Regex.Replace(t, @"(?<![\w'])N$", "", Opt); // N'..' : the N before a literal
                t = Top.Replace(t, m =>
                {
                    limit = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                    return "SELECT" + m.Groups[1].Value;
                });
                sb.Append(t);
            }
            string result = sb.ToString();
            if (limit != null)
                result = Regex.Replace(result, @"\s*;?\s*$", "") + " LIMIT " + limit;
            return result;
        }

        private static string TranslateCreateTable(string table, string body, List<string> after)
        {
            string bare = table.Trim('[', ']', '"');
            var defs = new List<string>();
            foreach (string raw in SplitTopLevel(body))
            {
                string def = Regex.Replace(raw.Trim(), @"\(\s*max\s*\)", "", Opt);
                Match pk = Regex.Match(def, @"CONSTRAINT\s+([\[\]""\w]+)\s+PRIMARY\s+KEY\s*(?:CLUSTERED|NONCLUSTERED)?\s*(\([^)]*\))?", Opt);
                def = Regex.Replace(def, @"\b(NON)?CLUSTERED\b", "", Opt);
                if (Regex.IsMatch(def, @"^(CONSTRAINT|PRIMARY\s+KEY|UNIQUE|FOREIGN\s+KEY|CHECK)\b", Opt))
                {
                    if (pk.Success && pk.Groups[2].Success)
                        after.Add("CREATE UNIQUE INDEX " + IndexName(bare, pk.Groups[1].Value) + " ON [" + bare + "] " + pk.Groups[2].Value);
                    defs.Add(def);
                    continue;
                }
                Match col = Regex.Match(def, @"^([\[\]""\w]+)\s+(\w+)(.*)$", Opt);
                if (!col.Success)
                {
                    defs.Add(def);
                    continue;
                }
                string name = col.Groups[1].Value, type = col.Groups[2].Value.ToLowerInvariant(), rest = col.Groups[3].Value;
                if (pk.Success)
                    after.Add("CREATE UNIQUE INDEX " + IndexName(bare, pk.Groups[1].Value) + " ON [" + bare + "] (" + name + ")");
                if (Regex.IsMatch(rest, @"\bIDENTITY\b", Opt))
                {
                    // Any IDENTITY column becomes SQLite's INTEGER PRIMARY KEY AUTOINCREMENT. The
                    // declared type, any seed and increment, and the rest of the definition are
                    // dropped, unlike Compact, which keeps them.
                    defs.Add(name + " INTEGER PRIMARY KEY AUTOINCREMENT");
                    continue;
                }
                rest = Regex.Replace(rest, @"\bROWGUIDCOL\b", "", Opt);
                rest = Regex.Replace(rest, @"\bDEFAULT\s+(\w+\s*\(\s*\))", "DEFAULT ($1)", Opt);
                if (type == "rowversion" || type == "timestamp")
                {
                    string set = "UPDATE __ce_dbts SET v = v + 1; UPDATE [" + bare + "] SET " + name +
                                 " = (SELECT ce_rowversion(v) FROM __ce_dbts) WHERE rowid = NEW.rowid; END";
                    after.Add("CREATE TRIGGER [__ce_rv_" + bare + "_i] AFTER INSERT ON [" + bare + "] BEGIN " + set);
                    after.Add("CREATE TRIGGER [__ce_rv_" + bare + "_u] AFTER UPDATE ON [" + bare + "] BEGIN " + set);
                }
                // Text columns get NOCASE so that comparisons ignore case, as Compact's default
                // does. SQLite's NOCASE folds only ASCII letters, so other letters still compare
                // by case here, unlike Compact.
                if (CeTypes.IsText(type) && !Regex.IsMatch(rest, @"\bCOLLATE\b", Opt))
                    rest += " COLLATE NOCASE";
                defs.Add(name + " " + col.Groups[2].Value + rest);
            }
            foreach (string op in new[] { "INSERT", "UPDATE", "DELETE" })
                after.Add("CREATE TRIGGER [__ce_use_" + bare + "_" + op + "] AFTER " + op + " ON [" + bare + "] " +
                          "BEGIN INSERT OR REPLACE INTO __ce_usage (name, last_user_update) VALUES ('" + bare + "', GETDATE()); END");
            return "CREATE TABLE " + table + " (" + string.Join(", ", defs) + ")";
        }

        /// <summary>The SQLite name of a table's index: "table$index".</summary>
        public static string IndexName(string table, string index)
        {
            return "[" + table.Trim('[', ']', '"') + "$" + index.Trim('[', ']', '"') + "]";
        }

        private static IEnumerable<string> SplitTopLevel(string body)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < body.Length; i++)
            {
                char c = body[i];
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == ',' && depth == 0)
                {
                    yield return body.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return body.Substring(start);
        }

        private struct Segment
        {
            public string Text;
            public bool Literal;
        }

        /// <summary>Splits SQL into quoted literals and the text between them.</summary>
        private static IEnumerable<Segment> Segments(string sql)
        {
            int i = 0, start = 0;
            while (i < sql.Length)
            {
                if (sql[i] == '\'')
                {
                    if (i > start)
                        yield return new Segment { Text = sql.Substring(start, i - start) };
                    int j = i + 1;
                    while (j < sql.Length)
                    {
                        if (sql[j] == '\'' && j + 1 < sql.Length && sql[j + 1] == '\'') j += 2;
                        else if (sql[j] == '\'') break;
                        else j++;
                    }
                    j = Math.Min(j + 1, sql.Length);
                    yield return new Segment { Text = sql.Substring(i, j - i), Literal = true };
                    i = start = j;
                }
                else
                    i++;
            }
            if (start < sql.Length)
                yield return new Segment { Text = sql.Substring(start) };
        }
    }
}
