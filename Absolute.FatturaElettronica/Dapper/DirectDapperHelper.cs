/*
 * Creates connections of the type parameter's ADO.NET class, using a connection string found
 * through configuration, and runs Dapper commands on them. Query and Execute each pass their work
 * to InConnection, which creates a fresh connection, opens it, starts a read-uncommitted
 * transaction and hands both to a lambda. Only Execute asks for a commit. No connection or
 * transaction is kept between calls, so every call opens its own connection and runs in its own
 * transaction.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;

namespace Absolute.FatturaElettronica.Dapper
{

    /// <summary>
    /// The new() constraint lets CreateConnectionInternal create the connection class directly with
    /// its parameterless constructor and then set its ConnectionString.
    /// </summary>
    public class DirectDapperHelper<TTypeDatabase> : IDirectDapperHelper where TTypeDatabase : IDbConnection, new()
    {

        public static IDbConnection CreateConnection()
        {

            return CreateConnection(ConfigurationManager.AppSettings["MainConnectionString"]);
        }

        /// <summary>
        /// The argument is the name of an entry in the connectionStrings section, not a connection
        /// string itself. The parameterless overload reads that name from the MainConnectionString
        /// app setting.
        /// </summary>
        public static IDbConnection CreateConnection(string connectionStringName)
        {
            if (string.IsNullOrEmpty(connectionStringName))
                throw new ArgumentNullException("MainConnectionString non specificata");
            return CreateConnectionInternal(ConfigurationManager.ConnectionStrings[connectionStringName].ConnectionString);
        }

        private static IDbConnection CreateConnectionInternal(string connectionString)
        {

            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException("MainConnectionString non specificata");

            return new TTypeDatabase { ConnectionString = connectionString };
        }

        private static void InConnection(Action<IDbConnection, IDbTransaction> connectionProc, Boolean commit = false)
        {
            using var conn = CreateConnection();
            if (conn == null)
                return;
            conn.Open();
            // Read-uncommitted applies to queries and executes alike, so reads may see rows that
            // other transactions have not yet committed.
            using (var t = conn.BeginTransaction(IsolationLevel.ReadUncommitted))
            {
                // If the action throws, the transaction is disposed without commit and the Close
                // call below is skipped; the connection is still disposed on the way out.
                connectionProc(conn, t);
                // Query passes false, so its transaction is only disposed and never committed.
                if (commit)
                {
                    t.Commit();
                }
            }
            conn.Close();
        }

        public IEnumerable<TType> Query<TType>(string sqlSelect, object param = null)
        {
            var rows = new List<TType>();

            InConnection((connection, transaction) =>
            {
                // buffered is true and ToList copies the result, so all rows are read before
                // InConnection disposes the connection. 180 is the command timeout in seconds.
                rows = connection.Query<TType>(sqlSelect, param, transaction, true, 180).ToList();
            }, false);

            return rows;
        }

        public Int32 Execute(string sqlSelect, Action<IDbConnection, IDbTransaction> extraAction = null, object param = null)
        {
            var ret = -1;
            InConnection((connection, transaction) =>
            {
                // The closure sets ret to the affected-row count that Dapper returns.
                ret = connection.Execute(sqlSelect, param, transaction, 180);
                if (extraAction != null)
                {
                    // extraAction runs on the same connection and transaction, after the statement
                    // and before the commit. If it throws, neither its own work nor the statement
                    // is committed.
                    extraAction(connection, transaction);
                }
            }, true);

            return ret;
        }
    }

    public interface IDirectDapperHelper
    {
        IEnumerable<TType> Query<TType>(string sqlSelect, object param = null);
        int Execute(string sqlSelect, Action<IDbConnection, IDbTransaction> extraAction = null, object param = null);
    }
}
