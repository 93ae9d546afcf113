// A stand-in for SQL Server's engine: runs what the TDS server receives on an in-memory SQLite
// database made by schema.sql. Procedures are SQLite text kept in its Procedures table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Calritra.Stubs.SqlServer
{
    public record Parameter(string Name, object Value, bool Output = false);

    /// <summary>
    /// One statement's rows, or, where Columns is null, the rows that the statements changed.
    /// </summary>
    public record Result(string[] Columns, List<object[]> Rows, int Affected);

    public sealed class Database
    {
        private static readonly Regex Exec = new(@"^\s*exec(?:ute)?\s+([\w.\[\]]+)(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Argument = new(@"(@\w+)\s*=\s*('(?:[^']|'')*'|[^\s,]+)");
        private readonly SqliteConnection connection = new("Data Source=:memory:");

        public Database()
        {
            connection.Open();
            using var schema = new StreamReader(typeof(Database).Assembly.GetManifestResourceStream("schema.sql"));
            using var command = connection.CreateCommand();
            command.CommandText = schema.ReadToEnd();
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs a procedure by name, or SQL text: text of the form "EXEC name @a = @b, @c = 15"
        /// calls the procedure with the values of the arguments, and other text runs as written.
        /// </summary>
        public List<Result> Execute(string procedure, string sql, IReadOnlyList<Parameter> arguments)
        {
            if (procedure == null)
            {
                var call = Exec.Match(Regex.Replace(sql, "--[^\n]*", ""));
                if (call.Success)
                {
                    procedure = call.Groups[1].Value;
                    // Only arguments written as @name = value are picked up; SQL Server also takes
                    // positional EXEC arguments, which this stub drops, so the procedure runs
                    // without them.
                    arguments = Argument.Matches(call.Groups[2].Value)
                        .Select(a => new Parameter(a.Groups[1].Value, Literal(a.Groups[2].Value, arguments))).ToList();
                }
            }
            // The lock lets one request run at a time over every connection, whereas SQL Server
            // runs sessions concurrently.
            lock (connection)
            {
                return Run(procedure == null ? sql : Body(procedure.Replace("[", "").Replace("]", "")), arguments);
            }
        }

        private static object Literal(string text, IReadOnlyList<Parameter> arguments)
        {
            if (text.StartsWith('@'))
            {
                return arguments.First(a => string.Equals(a.Name, text, StringComparison.OrdinalIgnoreCase)).Value;
            }
            if (text.StartsWith('\''))
            {
                return text[1..^1].Replace("''", "'");
            }
            if (text.Equals("null", StringComparison.OrdinalIgnoreCase))
            {
                return DBNull.Value;
            }
            return long.TryParse(text, out var number) ? number : text;
        }

        private string Body(string procedure)
        {
            using var command = connection.CreateCommand();
            command.CommandText = "select Body from Procedures where Name = @Name";
            command.Parameters.AddWithValue("@Name", procedure);
            return command.ExecuteScalar() as string
                ?? throw new InvalidOperationException($"Could not find stored procedure '{procedure}'.");
        }

        private List<Result> Run(string sql, IReadOnlyList<Parameter> arguments)
        {
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var argument in arguments)
            {
                command.Parameters.AddWithValue(argument.Name, argument.Value);
            }
            var results = new List<Result>();
            using var reader = command.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0)
                {
                    continue;
                }
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                results.Add(new Result(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray(), rows, rows.Count));
            }
            while (reader.NextResult());
            if (reader.RecordsAffected >= 0)
            {
                // Rows changed by all statements come back as one total after the row sets,
                // whereas SQL Server reports a count after each statement.
                results.Add(new Result(null, null, reader.RecordsAffected));
            }
            return results;
        }
    }
}
