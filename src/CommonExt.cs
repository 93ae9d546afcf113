/*
 * Extension helpers used by the repositories: logging an exception as a database row, rendering
 * values as SQL literal text, number-to-string conversion handed to Persian, and mapping status
 * strings from stored procedures onto TjResultCodes. Logging builds its own ExtentionsRepo for
 * each call, so nothing is shared between calls apart from the AppSettings passed in.
 */
using System;
using System.Data.SqlClient;
using Dapper;
using Dapper.Contrib.Extensions;
using Calritra.Core.Domains.Entities;
using Calritra.Core.Domains.Helpers;
using Calritra.Core.Domains.Repositories;

namespace Calritra.Core.Domains
{
    public static class CommonExt
    {
        public static void LogException(this Exception ex, long PIId, AppSettings settings)
        {
            ExtentionsRepo repo = new ExtentionsRepo(settings);
            // Each call inserts one ErrorLogs row on its own new connection, and nothing here
            // catches errors, so an exception thrown while logging reaches the caller.
            repo.SaveLogException(ex, PIId);
        }
        /// <summary>
        /// Renders text as a SQL literal: "" gives null, "abc" gives 'abc', "O'Brien" gives
        /// 'O''Brien' (quotes doubled), and a null input gives ''.
        /// </summary>
        public static string NullIfEmpty(this string val)
        {
            return val == "" ? "null" : $"'{val?.Replace("'", "''")}'";
        }

        public static string NullIfNull(this long? val)
        {
            // A null value gives the bare word null for SQL text, and 42 gives 42 without quotes.
            return val == null ? "null" : $"{val}";
        }

        public static string NumberToString(this string number)
        {
            return Persian.GetNumberToPersianString(number);
        }
        
        public static CustomActionResult.TjResultCodes ToTjResult(this string result)
        {
            // Matching is exact and case-sensitive, so "ok", null or any other text falls to the
            // default arm and becomes Error.
            return result switch
            {
                "Ok" => CustomActionResult.TjResultCodes.Ok,
                "Error" => CustomActionResult.TjResultCodes.Error,
                "Warning" => CustomActionResult.TjResultCodes.Warning,
                "Info" => CustomActionResult.TjResultCodes.Info,
                _ => CustomActionResult.TjResultCodes.Error
            };
        }

    }
}
