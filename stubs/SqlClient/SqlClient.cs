// Stand-in for the SQL client (Microsoft.Data.SqlClient) and the external database behind it: SqlConnection,
// SqlCommand and SqlException as PendingReporter calls them; EXEC dbo.pEcStandardQuery stores its parameters as a row.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        /// <summary>The rows that dbo.pEcStandardQuery stored, by database (Initial Catalog); a row's id is its position, from 1.</summary>
        public static Dictionary<string, List<Dictionary<string, string>>> Databases { get; } = new Dictionary<string, List<Dictionary<string, string>>>(StringComparer.OrdinalIgnoreCase);

        public SqlConnection(string connectionString)
        {
            foreach (Match m in Regex.Matches(connectionString, @"\s*([^=;]+?)\s*=\s*([^;]*)"))
            {
                string key = m.Groups[1].Value.ToLowerInvariant();
                if (key == "data source" || key == "server") DataSource = m.Groups[2].Value.Trim();
                else if (key == "initial catalog" || key == "database") Database = m.Groups[2].Value.Trim();
            }
        }

        public string DataSource { get; }
        public string Database { get; } = "master";
        public ConnectionState State { get; private set; }

        public void Open()
        {
            if (string.IsNullOrEmpty(DataSource)) throw new SqlException("A network-related error occurred: no server is given.", 0);
            State = ConnectionState.Open;
        }

        public void Close() => State = ConnectionState.Closed;
        public void Dispose() => Close();
    }

    public sealed class SqlCommand : IDisposable
    {
        readonly string _text;
        readonly SqlConnection _connection;

        public SqlCommand(string cmdText, SqlConnection connection) { _text = cmdText; _connection = connection; }

        public object ExecuteScalar()
        {
            if (_connection.State != ConnectionState.Open) throw new InvalidOperationException("ExecuteScalar requires an open connection.");
            var call = Regex.Match(_text, @"^\s*EXEC\s+(\S+)\s*\n((?:[ \t]*,?@\w+\s*=.*\n)*)");
            if (!call.Success || !call.Groups[1].Value.Equals("dbo.pEcStandardQuery", StringComparison.OrdinalIgnoreCase))
                throw new SqlException("Could not find stored procedure '" + (call.Success ? call.Groups[1].Value : _text.Trim()) + "'.", 1);
            // The batch compiles as a whole: a column definition other than "name TYPE" or "name TYPE(size)" fails it.
            foreach (Match column in Regex.Matches(Regex.Match(_text, @"CREATE TABLE[^(]*\(\s*\n((?:.*\n)*?)\s*\)\s*\n").Groups[1].Value, @"^\s*,?(.*?)\s*$", RegexOptions.Multiline))
                if (column.Groups[1].Value != "" && !Regex.IsMatch(column.Groups[1].Value, @"^\w+\s+\w+(\(\w+\))?$"))
                    throw new SqlException("Incorrect syntax near '" + column.Groups[1].Value + "'.", 1);
            var row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match p in Regex.Matches(call.Groups[2].Value, @",?@(\w+)\s*=\s*(.*?)\s*\n"))
                row[p.Groups[1].Value] = Value(p.Groups[2].Value);
            if (!SqlConnection.Databases.TryGetValue(_connection.Database, out var rows)) SqlConnection.Databases[_connection.Database] = rows = new List<Dictionary<string, string>>();
            rows.Add(row);
            return rows.Count;
        }

        /// <summary>An SQL literal's value: NULL, a number, or N'...' parts joined by +CHAR(10)+.</summary>
        static string Value(string literal) => literal == "NULL" ? null
            : Regex.Replace(literal, @"N?'((?:[^']|'')*)'(\+CHAR\(10\)\+)?", m => m.Groups[1].Value.Replace("''", "'") + (m.Groups[2].Success ? "\n" : ""));

        public void Dispose() { }
    }

    public class SqlException : Exception
    {
        internal SqlException(string message, int lineNumber) : base(message) { LineNumber = lineNumber; }
        public int LineNumber { get; }
    }
}
