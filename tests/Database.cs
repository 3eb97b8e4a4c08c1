using System;
using System.IO;
using Absolute.FatturaElettronica.Dapper;
using Npgsql;

namespace Tests
{
    /// <summary>
    /// Loads Absolute.FatturaElettronica's schema and the sample invoice once into the PostgreSQL that test.sh starts.
    /// </summary>
    public static class Database
    {
        private static readonly Lazy<bool> loaded = new Lazy<bool>(() =>
        {
            var helper = new DirectDapperHelper<NpgsqlConnection>();
            helper.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
            helper.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.sql")));
            return true;
        });

        public static void Load() => _ = loaded.Value;
    }
}
