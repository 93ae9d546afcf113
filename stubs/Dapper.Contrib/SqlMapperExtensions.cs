// A stand-in for the Dapper.Contrib package, which this machine's NuGet does not serve: only the
// attributes and the list forms of Insert, Update and Delete that the library calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Dapper.Contrib.Extensions
{
    /// <summary>
    /// Names the table an entity is written to, as the SQL is to spell it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName)
        {
            Name = tableName;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Marks the database-generated key: left out of inserts, used to find the row otherwise.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
    }

    public static class SqlMapperExtensions
    {
        /// <summary>
        /// Inserts every entity and returns the number of rows inserted.
        /// </summary>
        public static long Insert<T>(this IDbConnection connection, IEnumerable<T> entities)
        {
            var columns = Columns<T>(out _);
            return connection.Execute($"insert into {Table<T>()} ({string.Join(", ", columns.Select(c => $"[{c}]"))}) values ({string.Join(", ", columns.Select(c => "@" + c))})", entities);
        }

        /// <summary>
        /// Writes every column but the key of each entity to the row with its key; true when a row changed.
        /// </summary>
        public static bool Update<T>(this IDbConnection connection, IEnumerable<T> entities)
        {
            var columns = Columns<T>(out var key);
            return connection.Execute($"update {Table<T>()} set {string.Join(", ", columns.Select(c => $"[{c}] = @{c}"))} where [{key}] = @{key}", entities) > 0;
        }

        /// <summary>
        /// Deletes the row with each entity's key; true when a row went.
        /// </summary>
        public static bool Delete<T>(this IDbConnection connection, IEnumerable<T> entities)
        {
            Columns<T>(out var key);
            return connection.Execute($"delete from {Table<T>()} where [{key}] = @{key}", entities) > 0;
        }

        private static string Table<T>() => typeof(T).GetCustomAttribute<TableAttribute>().Name;

        private static List<string> Columns<T>(out string key)
        {
            var properties = typeof(T).GetProperties();
            key = properties.Single(p => p.IsDefined(typeof(KeyAttribute))).Name;
            return properties.Where(p => !p.IsDefined(typeof(KeyAttribute))).Select(p => p.Name).ToList();
        }
    }
}
