// Stand-in for Microsoft SQL Server: each catalog is one SQLite file in the data folder, and the T-SQL
// forms that the project's SQL uses and SQLite lacks are rewritten before SQLite runs the statement.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class Catalogs
    {
        public readonly object Lock = new object();
        readonly string dir;

        public Catalogs(string dir)
        {
            this.dir = Path.GetFullPath(dir);
            Directory.CreateDirectory(this.dir);
        }

        static bool IsMaster(string name) => name.Equals("master", StringComparison.OrdinalIgnoreCase);

        string PathOf(string name) => Path.Combine(dir, name.ToLowerInvariant() + ".db");

        public bool Exists(string name) => IsMaster(name) || File.Exists(PathOf(name));

        public IEnumerable<string> Names() =>
            new[] { "master" }.Concat(Directory.GetFiles(dir, "*.db").Select(Path.GetFileNameWithoutExtension));

        public void Create(string name)
        {
            if (!Regex.IsMatch(name, @"^\w+$")) throw new ArgumentException("Invalid database name '" + name + "'.");
            if (Exists(name)) return;
            using (var conn = new SqliteConnection("Data Source=" + PathOf(name))) conn.Open();
        }

        public SqliteConnection Open(string name)
        {
            var conn = new SqliteConnection(IsMaster(name) ? "Data Source=:memory:" : "Data Source=" + PathOf(name) + ";Mode=ReadWrite");
            conn.Open();
            if (IsMaster(name))
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "create table sysdatabases(name text collate nocase)";
                    cmd.ExecuteNonQuery();
                }
            return conn;
        }

        public static IEnumerable<string> SplitBatches(string script) =>
            Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim() != "");

        const RegexOptions IC = RegexOptions.IgnoreCase;

        public static string Rewrite(string sql)
        {
            // odd parts are string literals, left as they are
            string[] parts = Regex.Split(sql, @"('(?:[^']|'')*')");
            for (int i = 0; i < parts.Length; i += 2)
            {
                string c = parts[i];
                c = Regex.Replace(c, @"\bmaster\s*\.\s*(dbo)?\s*\.\s*sysdatabases\b", "sysdatabases", IC);
                c = Regex.Replace(c, @"\bisnull\s*\(", "ifnull(", IC);
                c = Regex.Replace(c, @"\bgetdate\s*\(\s*\)", "datetime('now','localtime')", IC);
                c = Regex.Replace(c, @"\binsert\s+(?!into\b)", "insert into ", IC);
                c = Regex.Replace(c, @"\bdelete\s+(?!from\b)", "delete from ", IC);
                c = Regex.Replace(c, @"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)(\s+primary\s+key)?", "integer primary key autoincrement", IC);
                c = Regex.Replace(c, @"\(\s*max\s*\)", "", IC);
                if (i > 0) c = Regex.Replace(c, @"^\s*\+", "||");
                if (i + 1 < parts.Length) c = Regex.Replace(c, @"\+\s*$", "||");
                parts[i] = c;
            }
            sql = string.Concat(parts);
            Match top = Regex.Match(sql, @"\bselect\s+top\s+(\d+)\s", IC);
            if (top.Success)
                sql = sql.Remove(top.Index, top.Length).Insert(top.Index, "select ").TrimEnd().TrimEnd(';') + " limit " + top.Groups[1].Value;
            return sql;
        }
    }

    public class Result
    {
        public string[] Names;
        public char[] Kinds;   // i int, l bigint, f float, d datetime, s nvarchar
        public List<object[]> Rows;
        public int Count;
        public string Error;
    }

    /// <summary>One client's connection: its catalog and the SQLite connection that does the work.</summary>
    public class Session : IDisposable
    {
        readonly Catalogs catalogs;
        readonly string catalog;
        readonly SqliteConnection conn;

        public Session(Catalogs catalogs, string catalog)
        {
            this.catalogs = catalogs;
            this.catalog = catalog;
            conn = catalogs.Open(catalog);
        }

        public void Dispose() => conn.Dispose();

        public List<Result> Execute(string sql, IDictionary<string, object> parameters)
        {
            var results = new List<Result>();
            lock (catalogs.Lock)
            {
                try
                {
                    Match create = Regex.Match(sql, @"^\s*create\s+database\s+\[?(\w+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);
                    if (create.Success)
                    {
                        if (catalogs.Exists(create.Groups[1].Value))
                            throw new InvalidOperationException("Database '" + create.Groups[1].Value + "' already exists. Choose a different database name.");
                        catalogs.Create(create.Groups[1].Value);
                        results.Add(new Result { Count = -1 });
                        return results;
                    }
                    if (catalog.Equals("master", StringComparison.OrdinalIgnoreCase)) ListCatalogs();
                    if (Regex.IsMatch(sql, @"\brow_number\s*\(\s*\)\s*over\s*\(\s*\)", RegexOptions.IgnoreCase))
                        throw new InvalidOperationException("The function 'ROW_NUMBER' must have an OVER clause with ORDER BY.");
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = Catalogs.Rewrite(sql);
                        if (parameters != null)
                            foreach (var p in parameters) cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                        using (var reader = cmd.ExecuteReader())
                        {
                            do
                            {
                                if (reader.FieldCount > 0) results.Add(ReadRows(reader));
                            } while (reader.NextResult());
                            if (reader.RecordsAffected >= 0 || results.Count == 0)
                                results.Add(new Result { Count = reader.RecordsAffected });
                        }
                    }
                }
                catch (Exception e) when (e is SqliteException || e is InvalidOperationException || e is ArgumentException)
                {
                    results.Add(new Result { Error = e.Message });
                }
            }
            return results;
        }

        void ListCatalogs()
        {
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "delete from sysdatabases";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "insert into sysdatabases(name) values(@name)";
                var name = cmd.Parameters.Add("@name", SqliteType.Text);
                foreach (string n in catalogs.Names())
                {
                    name.Value = n;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        static Result ReadRows(SqliteDataReader reader)
        {
            int n = reader.FieldCount;
            var r = new Result { Names = new string[n], Kinds = new char[n], Rows = new List<object[]>() };
            var declared = new string[n];
            for (int i = 0; i < n; i++)
            {
                r.Names[i] = reader.GetName(i);
                declared[i] = reader.GetDataTypeName(i).ToUpperInvariant();
            }
            while (reader.Read())
            {
                var row = new object[n];
                reader.GetValues(row);
                r.Rows.Add(row);
            }
            r.Count = r.Rows.Count;
            for (int i = 0; i < n; i++) r.Kinds[i] = Kind(declared[i], r.Rows.Select(row => row[i]).Where(v => v != DBNull.Value).ToList());
            return r;
        }

        // The type SQL Server would send: the declared type for datetime columns, else the narrowest that holds every value.
        static char Kind(string declared, List<object> values)
        {
            DateTime unused;
            if ((declared.Contains("DATE") || declared.Contains("TIME"))
                && values.All(v => DateTime.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out unused)))
                return 'd';
            if (values.Count == 0)
                return declared.Contains("INT") ? 'i' : 's';
            if (values.All(v => v is long))
                return values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? 'i' : 'l';
            return values.All(v => v is long || v is double) ? 'f' : 's';
        }
    }
}
