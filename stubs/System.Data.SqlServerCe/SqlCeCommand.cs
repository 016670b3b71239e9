// Stand-in for SQL Server Compact's command, parameters and data reader (see SqlCeConnection.cs):
// the given SQL CE statements are translated to SQLite's dialect and run by Mono.Data.Sqlite.
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeCommand : IDisposable
    {
        public SqlCeCommand()
        {
            Parameters = new SqlCeParameterCollection();
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection) : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public SqlCeConnection Connection { get; set; }
        public SqlCeTransaction Transaction { get; set; }
        public SqlCeParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = Prepare())
                return Run(command.ExecuteNonQuery);
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand command = Prepare())
                return SqlCeDataReader.FromSqlite(Run(command.ExecuteScalar));
        }

        public SqlCeDataReader ExecuteReader()
        {
            SqliteCommand command = Prepare();
            return new SqlCeDataReader(Run(command.ExecuteReader));
        }

        private SqliteCommand Prepare()
        {
            var command = new SqliteCommand(Translate(CommandText), Connection.Connection);
            if (Transaction != null)
                command.Transaction = Transaction.Transaction;
            foreach (SqlCeParameter parameter in Parameters.Items)
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value ?? DBNull.Value));
            return command;
        }

        private static T Run<T>(Func<T> execute)
        {
            try
            {
                return execute();
            }
            catch (SqliteException e)
            {
                throw new SqlCeException(e.Message, e);
            }
        }

        /// <summary>
        /// SQL CE's dialect, as far as the given statements use it, in SQLite's: no table name before a
        /// column or index name, TOP(n) as LIMIT n, an int IDENTITY column as SQLite's own row id, and
        /// ALTER COLUMN, which SQLite lacks and needs no more than the column to exist (it keeps no lengths).
        /// </summary>
        internal static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"(\[\w+\]|\b[A-Za-z_]\w*)\.(?=[\[A-Za-z_])", "");
            sql = Regex.Replace(sql, @"\[?\bint\]?\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"^\s*ALTER\s+TABLE\s+(\S+)\s+ALTER\s+COLUMN\s+(\S+).*$", "SELECT $2 FROM $1 LIMIT 0", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match top = Regex.Match(sql, @"(?<=\bSELECT\s+)TOP\s*\(?\s*(\d+)\s*\)?\s*", RegexOptions.IgnoreCase);
            if (top.Success)
                sql = sql.Remove(top.Index, top.Length) + " LIMIT " + top.Groups[1].Value;
            return sql;
        }

        public void Dispose()
        {
        }
    }

    public class SqlCeParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    /// <summary>The command's parameters; SQLite binds each value by its own type.</summary>
    public class SqlCeParameterCollection
    {
        internal readonly List<SqlCeParameter> Items = new List<SqlCeParameter>();

        public SqlCeParameter Add(string parameterName, SqlDbType type)
        {
            var parameter = new SqlCeParameter { ParameterName = parameterName };
            Items.Add(parameter);
            return parameter;
        }
    }

    public class SqlCeDataReader : IDisposable
    {
        private readonly SqliteDataReader reader;

        internal SqlCeDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        /// <summary>SQLite gives integers as 64-bit; the schema's columns are SQL CE's int.</summary>
        internal static object FromSqlite(object value)
        {
            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                return (int)(long)value;
            return value;
        }

        public object this[string name]
        {
            get { return FromSqlite(reader[name]); }
        }

        public bool IsClosed
        {
            get { return reader.IsClosed; }
        }

        public int GetOrdinal(string name)
        {
            return reader.GetOrdinal(name);
        }

        public bool IsDBNull(int ordinal)
        {
            return reader.IsDBNull(ordinal);
        }

        public bool Read()
        {
            return reader.Read();
        }

        public void Close()
        {
            reader.Close();
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
