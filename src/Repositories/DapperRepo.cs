/*
 * Thin generic wrapper over Dapper, where T is the row or entity type and P is the parameter type
 * used only by ExecuteProcedure. Each method gets a new connection from GetConnection, lets Dapper
 * open it, and disposes it on return, so no connection or transaction is shared between calls.
 * Insert, Update and Delete go through Dapper.Contrib and need [Table] and [Key] on T, while the
 * query methods map result columns onto T by name.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Dapper.Contrib.Extensions;
using Calritra.Core.Domains.Helpers;

namespace Calritra.Core.Domains.Repositories
{
    public class DapperRepo<T, P>
    {
        private readonly AppSettings _appSettings;

        public DapperRepo(AppSettings appSettings)
        {
            _appSettings = appSettings;
        }
        /// <summary>
        /// Contrib skips the [Key] property and, for a list, returns the number of rows inserted
        /// rather than a generated id.
        /// </summary>
        public long Insert(IEnumerable<T> Value)
        {
            using IDbConnection con = GetConnection();
            return con.Insert(Value);
        }

        /// <summary>
        /// Rows are matched by their [Key] value, and the result is true when at least one row
        /// changed.
        /// </summary>
        public bool Update(IEnumerable<T> Value)
        {
            using IDbConnection con = GetConnection();
            return con.Update(Value);
        }

        /// <summary>
        /// Rows are removed by their [Key] value, and the result is true when any row was deleted.
        /// </summary>
        public bool Delete(IEnumerable<T> Value)
        {
            using IDbConnection con = GetConnection();
            return con.Delete(Value);
        }

        public object Execute(string Query, object Params)
        {
            using IDbConnection con = GetConnection();
            return con.Execute(Query, Params);
        }


        /// <summary>
        /// Output parameters in Params hold their values once this returns, and
        /// AttachmentRepo.SaveAttachment reads them at that point.
        /// </summary>
        public void ExecuteProcedure(string Name, P Params)
        {
            using IDbConnection con = GetConnection();
            con.Execute(Name, Params, commandType: CommandType.StoredProcedure);
        }

        public List<T> Query(string Query)
        {
            using IDbConnection con = GetConnection();
            return con.Query<T>(Query).ToList();
        }

        public List<T> Query(string Query, object Params)
        {
            using IDbConnection con = GetConnection();
            return con.Query<T>(Query, Params).ToList();
        }

        /// <summary>
        /// Throws when no row comes back; QueryFirstOrDefault returns default(T) instead.
        /// </summary>
        public T QueryFirst(string Query)
        {
            using IDbConnection con = GetConnection();
            return con.QueryFirst<T>(Query);
        }

        public T QueryFirstOrDefault(string Query)
        {
            using IDbConnection con = GetConnection();
            return con.QueryFirstOrDefault<T>(Query);
        }

        /// <summary>
        /// The Single variants also throw when more than one row comes back.
        /// </summary>
        public T QuerySingle(string Query)
        {
            using IDbConnection con = GetConnection();
            return con.QuerySingle<T>(Query);
        }

        public T QuerySingleOrDefault(string Query)
        {
            using IDbConnection con = GetConnection();
            return con.QuerySingleOrDefault<T>(Query);
        }

        /// <summary>
        /// Returns a new, unopened SqlConnection. Its string is ConnectionString followed directly
        /// by a Password entry built around C, so ConnectionString must end with a ';' for the
        /// entries to parse apart.
        /// </summary>
        public IDbConnection GetConnection()
        {
            return new SqlConnection(_appSettings.ConnectionString + "Password = PASSWORD_PLACEHOLDER" + _appSettings.C + "@;");
        }
    }
}
